/*
 * Holds the fixed strings the robot service shares: hub routes for the original and /v2 endpoints,
 * each with its own long-polling route, plus a client hub route on /v2. It also holds the license
 * SKU name lists and the key names used for headers and connection info.
 */
using Velrirex.Console.ClusterServices.RobotService.Enums;
using System.Collections.Generic;

namespace Velrirex.Console.ClusterServices.RobotService
{
    public class Consts
    {
        public const string HubUrl = "/robothub";
        public const string HubLongpollingUrl = "/robothublongpolling";

        public const string HubUrlV2 = "/v2/robothub";
        public const string HubLongpollingUrlV2 = "/v2/robothublongpolling";
        public const string ClientHubUrlV2 = "/v2/clienthub";


        /// <summary>
        /// Built from enum names with ToString, so each entry reads exactly as the member name,
        /// e.g. "Enterprise_basic". A lookup with List.Contains uses default string equality and is
        /// therefore case-sensitive.
        /// </summary>
        public static readonly List<string> PermanentLicenseSkus = new List<string>()
        {
            RpaLicenseSku.Enterprise.ToString(), RpaLicenseSku.Enterprise_basic.ToString(), RpaLicenseSku.Enterprise_pro.ToString()
        };

        /// <summary>
        /// These are the three SKUs of PermanentLicenseSkus plus Enterprise_Floating, so a floating
        /// license counts as enterprise but not as permanent.
        /// </summary>
        public static readonly List<string> EnterpriseLicenseSkus = new List<string>()
        {
            RpaLicenseSku.Enterprise.ToString(), RpaLicenseSku.Enterprise_basic.ToString(),
            RpaLicenseSku.Enterprise_pro.ToString(), RpaLicenseSku.Enterprise_Floating.ToString()
        };

        public static readonly List<string> CommunityLicenseSkus = new List<string>()
        {
            RpaLicenseSku.Community.ToString()
        };

        public class HeaderKeys
        {
            public const string MachineCode = "MachineCode";
            public const string SdkVersion = "SdkVersion";
        }

        /// <summary>
        /// These three key strings equal the names of the Endpoint, MachineCode and SdkVersion
        /// properties on RobotConnection.
        /// </summary>
        public class RobotConnectionInfoKeys
        {
            public const string Endpoint = "Endpoint";
            public const string MachineCode = "MachineCode";
            public const string SdkVersion = "SdkVersion";
        }
    }
}
