/*
 * Holds a license's activation time and expiry time.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class License
    {
        public DateTime ExpireTime { get; set; }

        public DateTime ActivateTime { get; set; }
    }
}
