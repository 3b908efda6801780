/*
 * The plural names share the singular values 0, 1 and 2.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public enum WorkflowExecutionTimeout : int
	{
		Second = 0,

		Minute = 1,

		Hour = 2,

		Seconds = Second,

		Minutes = Minute,

		Hours = Hour,
	}
}
