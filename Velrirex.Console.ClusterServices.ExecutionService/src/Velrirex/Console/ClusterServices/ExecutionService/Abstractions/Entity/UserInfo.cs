/*
 * Describes a user by id, names and contact details; the Entity RunInstance holds one as
 * TriggeredBy, which is NotMapped.
 */
using System;

namespace Velrirex.Console.ClusterServices.ExecutionService.Abstractions.Entity
{
    public class UserInfo
    {
        public Guid UserId { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string UserExtensionInfo { get; set; }
    }
}
