/*
 * Response envelope for API results: ErrorCode and Message describe the outcome, BaseResponse<T>
 * adds a Result payload, and ListResponse<T> adds PageCount.
 */
namespace Velrirex.Robot.Common.Models
{
    public class BaseResponse
    {
        public string Message { get; set; }

        public int ErrorCode { get; set; }

        public BaseResponse()
        {
        }

        /// <summary>
        /// Both Failed overloads change this instance and return it, so the call can be chained; a
        /// response never marked failed keeps ErrorCode 0.
        /// </summary>
        public BaseResponse Failed(string message)
        {
            ErrorCode = -1;
            Message = message;
            return this;
        }

        public BaseResponse Failed(int errorCode, string message  = null)
        {
            ErrorCode = errorCode;
            Message = message;
            return this;
        }
    }

    public class BaseResponse<T> : BaseResponse
    {
        public T Result { get; set; }

        public BaseResponse(T obj)
        {
            Result = obj;
        }

        public BaseResponse()
        {
        }
    }

    public class ListResponse<T> : BaseResponse<T>
    {
        public int PageCount { get; set; }

        public ListResponse()
        {
        }
    }
}
