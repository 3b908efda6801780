/*
 * Encodes a log entry's index offset, content offset and content length as comma-separated text
 * and parses that text back; LogEntryWrappper pairs a log entry with its FileRowKey.
 */
namespace Velrirex.Console.ClusterServices.ExecutionService.Entity
{
    public class LogEntryIndex
    {
        public long IndexOffset { get; set; }
        public long ContentOffset { get; set; }
        public int ContentLength { get; set; }

        public string AsIndex() => $"{IndexOffset},{ContentOffset},{ContentLength}";
        public static LogEntryIndex ConvertToIndex(string indexStr)
        {
            var splitIndex = indexStr?.Split(',');
            // Null input or fewer than three parts yields null; any parts after the third are
            // ignored.
            if (splitIndex != null && splitIndex.Length >=3)
            {
                // A part that fails to parse also yields null, e.g. "12,x,5"; "12,40,5" as written
                // by AsIndex round-trips.
                if (long.TryParse(splitIndex[0], out var indexOffset)
                    && long.TryParse(splitIndex[1], out var contentOffset)
                    && int.TryParse(splitIndex[2], out var contentLength))
                {
                    return new LogEntryIndex
                    {
                        IndexOffset = indexOffset,
                        ContentOffset = contentOffset,
                        ContentLength = contentLength
                    };
                }
            }
            return null;
        }
    }
    public class LogEntryWrappper
    {
        public RunInstanceLogEntryV2 Log { get; set; }
        public FileRowKey RowKey { get; set; }
    }
}
