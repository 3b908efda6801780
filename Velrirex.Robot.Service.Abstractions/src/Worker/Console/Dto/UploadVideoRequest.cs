/*
 * Asks to upload a job's video from VideoPath, with the upload details in an UploadFileModel.
 */
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Dto
{
    public class UploadVideoRequest
    {
        public string JobId { get; set; }

        public string VideoPath { get; set; }

        public UploadFileModel UploadFileModel { get; set; }
    }
}
