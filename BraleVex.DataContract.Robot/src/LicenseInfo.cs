/*
 * LicenseInfo holds a full license: its validity window, requester details and products.
 * LicenseInfoDto is a reduced view built from it; the converting constructor copies only NotBefore
 * and NotAfter into ActivateDate and ExpireDate, leaving Raw null.
 */
using System;
using System.Collections.Generic;

namespace BraleVex.DataContract.Robot
{
    public class LicenseInfoDto
    {
        public DateTime ActivateDate { get; set; }

        public DateTime ExpireDate { get; set; }

        public string Raw { get; set; }

        public LicenseInfoDto()
        {
        }

        /// <summary>
        /// The license is dereferenced without a check, so passing null throws
        /// NullReferenceException.
        /// </summary>
        public LicenseInfoDto(LicenseInfo license)
        {
            ActivateDate = license.NotBefore;
            ExpireDate = license.NotAfter;
        }
    }

    public class LicenseInfo
    {
        public string MachineKey { get; set; }

        public string LicenseId { get; set; }

        public string SchemaVersion { get; set; }

        public string RequestedBy { get; set; }

        public DateTime RequestedAt { get; set; }

        public DateTime NotBefore { get; set; }

        public DateTime NotAfter { get; set; }

        public string LicensedTo { get; set; }

        public List<ProductInfo> Products { get; set; }
    }

    public class ProductInfo
    {
        public string Name { get; set; }

        public int Amount { get; set; }

        public string Sku { get; set; }
    }
}
