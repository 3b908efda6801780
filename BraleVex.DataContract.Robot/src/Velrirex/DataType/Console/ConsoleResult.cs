namespace Velrirex.DataType.Console
{
    /// <summary>
    /// Console API调用结果; the text data and the raw bytes are both carried.
    /// </summary>
    public class ConsoleResult
    {
        public string Data { get; set; }
        public bool IsSuccessful { get; set; }
        public string ErrorMessage { get; set; }
        public byte[] RawBytes { get; set; }
    }
}
