/*
 * Carries one video file name, like RunInstanceResult.VideoFileName.
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.DTO
{
    public class VideoFileDto
    {
        public string VideoFileName { get; set; }
    }
}
