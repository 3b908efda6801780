using System;

namespace BraleVex.CommonLib
{
    /// <summary>
    /// Maps error codes to negative process exit codes and back again.
    /// </summary>
    public class ExitCodeHelper
    {
        /// <summary>
        /// 将错误码转为退出代码
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static int ConvertToExitCode(ErrorCodes errorCode)
        {
            // Negates the code, for example error 5 becomes exit code -5; error 0 stays 0.
            return -(int)errorCode;
        }

        /// <summary>
        /// 将退出代码转为错误码
        /// </summary>
        /// <param name="exitCode"></param>
        /// <returns></returns>
        public static ErrorCodes ConvertToErrorCode(int exitCode)
        {
            // Takes the absolute value, so -5 and 5 both become error 5. int.MinValue throws
            // OverflowException.
            return (ErrorCodes)Math.Abs(exitCode);
        }
    }
}
