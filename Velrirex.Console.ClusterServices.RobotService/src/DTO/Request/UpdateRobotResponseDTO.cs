/*
 * Wraps the updated robot together with a message to show the user when the update succeeds.
 */
using System.ComponentModel.DataAnnotations;
using Velrirex.Console.ClusterServices.RobotService.Entity;
using Velrirex.Console.ClusterServices.RobotService.Enums;
using Velrirex.Console.Localization;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request;

public class UpdateRobotResponseDTO
{
    public RobotDTO Data { get; set; }

    /// <summary>
    /// 修改成功时提醒用户
    /// </summary>
    public string Message { get; set; }
}
