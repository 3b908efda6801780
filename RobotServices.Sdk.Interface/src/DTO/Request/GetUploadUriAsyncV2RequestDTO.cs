/*
 * Upload request for GetUploadUriAsyncV2; IsNewFile stays true unless the caller clears it.
 */
using System;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class GetUploadUriAsyncV2RequestDTO
    {
        public string FileName { get; set; }

        public long FileSize { get; set; }

        public Guid RunInstanceId { get; set; }

        public bool IsNewFile { get; set; } = true;
    }
}
