/*
 * A SignalR client reconnect policy that keeps retrying forever. Every attempt waits the same
 * fixed delay, however many attempts have already failed and however long the connection has been
 * down.
 */
namespace Velrirex.Console.ClusterServices.RobotClient
{
    using Microsoft.AspNetCore.SignalR.Client;

    using System;

    internal class InfiniteRetryPolicy : IRetryPolicy
    {
        readonly TimeSpan interval;

        public InfiniteRetryPolicy(int intervalSeconds)
        {
            this.interval = TimeSpan.FromSeconds(intervalSeconds);
        }

        /// <summary>
        /// this is default retry policy for the provided robot base (retry forever at 10 seconds interval)
        /// </summary>
        public static InfiniteRetryPolicy CreateDefault()
        {
            return CreatePolicy(10);
        }

        public static InfiniteRetryPolicy CreatePolicy(int intervalSeconds)
        {
            {
                return new InfiniteRetryPolicy(intervalSeconds);
            }
        }

        /// <summary>
        /// Never returns null, so the client never gives up reconnecting, and the retry context is
        /// ignored.
        /// </summary>
        public TimeSpan? NextRetryDelay(RetryContext retryContext)
        {
            return this.interval;
        }
    }
}
