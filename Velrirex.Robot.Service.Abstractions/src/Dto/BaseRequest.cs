/*
 * Paging base for requests, whose constructor sets PageIndex to 1 and PageSize to 10.
 */
namespace Velrirex.Robot.Service.Abstractions.Dto
{
    public class BaseRequest
    {
        public BaseRequest()
        {
            this.PageIndex = 1;
            this.PageSize = 10;
        }

        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}
