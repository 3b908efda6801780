/*
 * Asks for one saved shortcut, chosen by Id, for the given user and sid.
 */
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto
{
    public class GetShortcutRequest: UserRequestBase
    {
        public GetShortcutRequest(string windowsUserName, string sid): base(windowsUserName,sid){
        }
        public string Id { get; set; }
    }
}
