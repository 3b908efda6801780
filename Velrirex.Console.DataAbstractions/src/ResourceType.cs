/*
 * Each member has an explicit value, so adding or reordering members keeps existing numbers.
 * Values are spread over separate ranges, such as 100–104 and 10_000–10_002.
 */
using System;
using System.ComponentModel;

namespace Velrirex.Console.DataAbstractions
{
	public enum ResourceType : int
	{
		Company = 1,

		Department = 2,

		CompanyUser = 3,

		Robot = 100,

		Workflow = 101,

		Queue = 102,

		RunInstance = 103,

		Dashboard = 104,

		DataQueue = 602,

		Asset = 701,

		App = 801,

		AppVersion = 802,

		DataConnection = 901,

		DataSource = 902,

		SamplePackage = 10_000,

		Package = 10_001,

		PackageVersion = 10_002,

		/// <summary>
		/// 使用机器人中心的 License 的绑定关系
		/// </summary>
		RpaLicenseBinding = 10_100,

		/// <summary>
		/// 任务队列，基于个体执行容器做虚拟化
		/// </summary>
		TaskQueue = 10_101,
	}

}
