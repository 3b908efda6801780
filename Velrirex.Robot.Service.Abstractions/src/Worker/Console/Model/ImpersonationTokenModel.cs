/*
 * Holds a job's impersonation token; the token's age counts from object creation, in local time.
 */
using System;

namespace Velrirex.Robot.Service.Abstractions.Worker.Console.Model
{
    public class ImpersonationTokenModel
    {
        public string Token { get; set; }

        public string JobId { get; set; }

        public int ExpireIn { get; set; }

        public DateTime AcquiredTime { get; }

        public ImpersonationTokenModel()
        {
            AcquiredTime = DateTime.Now;
        }

        public bool IsValid(string jobId)
        {
            if (string.IsNullOrWhiteSpace(this.Token) ||
                !string.Equals(jobId, this.JobId, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }


            const int maxDelaySeconds = 30; //避免出现token假失效的情况，最大延迟30秒
            var diff = (DateTime.Now - AcquiredTime).TotalSeconds;

            // Keeps 30 seconds in hand. With ExpireIn 3600, age 3560 gives 3590 < 3600, so the
            // token is valid; age 3571 gives 3601, so it is invalid. An ExpireIn of 30 or less
            // never passes.
            return diff + maxDelaySeconds < ExpireIn;
        }
    }
}
