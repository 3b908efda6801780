/*
 * Runs a saved shortcut chosen by Id. PipSessionId defaults to 0, while TargetSessionId stays null
 * unless set.
 */
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto
{
    public class ExecuteShortcutRequest: UserRequestBase
    {
        public ExecuteShortcutRequest(string windowsUserName, string sid): base(windowsUserName,sid){
        }
        public string Id { get; set; }
        public uint PipSessionId { get; set; }
        public uint? TargetSessionId { get; set; }

    }
}
