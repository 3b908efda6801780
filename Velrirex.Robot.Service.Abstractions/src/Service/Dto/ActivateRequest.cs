/*
 * Activation request whose sid comes from the model itself; a null model throws
 * NullReferenceException while the base arguments are evaluated.
 */
using Velrirex.Robot.Service.Abstractions.Model;

namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public class ActivateRequest : UserRequestBase
    {
        public ActivateRequest(string windowsUserName, ActivateRequestModel activateModel) : base(windowsUserName,activateModel.Sid)
        {
            ActivateModel = activateModel;
        }

        public ActivateRequestModel ActivateModel { get; }
    }
}
