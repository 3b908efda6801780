/*
 * Carries a business error as a code and message, with optional extra data of any type. The empty
 * constructor leaves all three unset.
 */
using System;
using System.ComponentModel;

namespace Velrirex.Console.DataAbstractions
{
	public class BusinessErrorDTO
	{
		public BusinessErrorDTO()
		{
		}

		/// <summary>
		/// extData defaults to null, so a caller can pass just a code and a message.
		/// </summary>
		public BusinessErrorDTO(string code, string message, object extData = null)
		{
			Code = code;
			Message = message;
			ExtData = extData;
		}



		#region Public Properties

		/// <summary>
		/// 错误码
		/// </summary>
		[Description("error code")]
		public string Code { get; set; }

		/// <summary>
		/// 错误信息
		/// </summary>
		[Description("error message")]
		public string Message { get; set; }

		/// <summary>
		/// 错误扩展数据（可选）
		/// </summary>
		[Description("error ext data")]
		public object ExtData { get; set; }

		#endregion


	}
}
