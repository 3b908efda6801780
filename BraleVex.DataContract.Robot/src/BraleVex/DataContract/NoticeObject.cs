namespace BraleVex.DataContract
{
    /// <summary>
    /// 发给客户端的通知. It passes through the proxy unread.
    /// </summary>
    public class NoticeObject
    {
    }
}
