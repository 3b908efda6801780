/*
 * Carries the run instance and user IDs sent with IRobotCallback.AcquireImpersonationToken.
 */
using System;

namespace RobotServices.Sdk.Interface.DTO.Request
{
    public class AcquireImpersonationTokenRequestDTO
    {
        public Guid RunInstanceId { get; set; }

        public Guid UserId { get; set; }
    }
}
