/*
 * Builds the list of per-part upload progress entries, either empty or derived from a multi-part
 * upload response.
 */
using System.Collections.Generic;
using System.Linq;
using Velrirex.Console.ClusterServices.StorageService;

namespace Velrirex.Robot.ConsoleAPI.V4.Dto;

internal class UploadProgressData
{
    public List<MultiPartProgress> MultiPartProgress { get; set; }

    /// <summary>
    /// The default constructor starts with an empty list rather than null.
    /// </summary>
    public UploadProgressData()
    {
        MultiPartProgress = new List<MultiPartProgress>();
    }

    public UploadProgressData(MultiUploadSasUri data)
    {
        // Only Block items that carry PartContent become entries, each marked unfinished and
        // copying that part's start, length and number; a null data or null Uris gives an empty
        // list.
        MultiPartProgress = data?.Uris?
                                .Where(p => p.Type == MultiUploadSasUriItemType.Block && p.PartContent != null)
                                .Select(p =>
                                    new MultiPartProgress()
                                    {
                                        IsFinished = false,
                                        Length = p.PartContent.Length,
                                        PartNumber = p.PartContent.PartNumber,
                                        StartPos = p.PartContent.StartPos
                                    }).ToList()
                            ?? new List<MultiPartProgress>();
    }
}
