/*
 * Event data pairing the server SKU held before a heartbeat reply with the new one; either may be
 * null.
 */
using System;

namespace Velrirex.Console.ClusterServices.RobotClient
{
    public class ServerSkuChangedEventArgs : EventArgs
    {
        public ServerSkuChangedEventArgs(string oldSku, string newSku)
        {
            this.OldSku = oldSku;
            this.NewSku = newSku;
        }

        public string OldSku { get; }

        public string NewSku { get; }
    }
}
