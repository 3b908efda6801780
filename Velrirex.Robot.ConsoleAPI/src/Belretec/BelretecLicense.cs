/*
 * Reads a license string made of three dash-separated parts. It checks the RSA signature of the
 * middle part against a public key written into the code, then decodes that part into a license
 * record. The record is rejected if it names a product other than "robot" or has expired. A null
 * or empty string yields null, and each failed check throws ArgumentException with a message
 * naming the cause.
 */
using System.Text;
using System.Security.Cryptography;
using System;
using Newtonsoft.Json;

namespace Velrirex.Robot.ConsoleAPI.Belretec
{
    internal class BelretecLicense
    {
        public string ProductName { get; set; } 
        public string LicensedTo { get; set; } 
        public DateTime LicensedTime { get; set; } 
        /// <summary>
        /// Null means the license never expires; GetLicenseInfo checks the date only when a value
        /// is present.
        /// </summary>
        public DateTime? ExpiredTime { get; set; } 
    }

    internal class BelretecLicenseHelper
    {
        public static BelretecLicense GetLicenseInfo(string licenseStr) 
        {
            if (string.IsNullOrEmpty(licenseStr)) 
            {
                return null;
            }

            // Base64 text contains no dashes, so the dashes only separate the parts. The first
            // part is split off but never read.
            string[] strArray = licenseStr.Split('-');
            if (strArray.Length != 3) 
            {
                throw new ArgumentException("invalid license");
            }

            string payload = strArray[1].Trim();
            string signature = strArray[2].Trim();

            // The signature covers the payload's Base64 text, not its decoded bytes. A signature
            // that is not valid Base64 makes Convert throw FormatException here, before Verify
            // runs.
            if (Verify(payload, Convert.FromBase64String(signature))) 
            {
                // The decoded payload bytes are read as UTF-16 (Encoding.Unicode), while Verify
                // hashes the Base64 text as UTF-8.
                BelretecLicense belretecLicense = JsonConvert.DeserializeObject<BelretecLicense>(Encoding.Unicode.GetString(Convert.FromBase64String(payload)));

                if (belretecLicense == null || belretecLicense.ProductName == null) 
                {
                    throw new ArgumentException("invalid license content");
                }

                if (!belretecLicense.ProductName.Equals("robot", StringComparison.OrdinalIgnoreCase)) 
                {
                    throw new ArgumentException("invalid license product");
                }

                if (belretecLicense.ExpiredTime.HasValue) 
                {
                    // Compared against local time; an ExpiredTime exactly equal to now still
                    // passes.
                    if (belretecLicense.ExpiredTime.Value < DateTime.Now)
                    {
                        throw new ArgumentException("the license is expired");
                    }
                }
                return belretecLicense;
            }
            throw new ArgumentException("invalid license signature");
        }

        /// <summary>
        /// Any exception inside, such as a signature of the wrong length, becomes false, which
        /// GetLicenseInfo reports as an invalid signature.
        /// </summary>
        private static bool Verify(string text, byte[] signature) 
        {
            try
            {
                using (RSACryptoServiceProvider csp = new RSACryptoServiceProvider())
                {
                    csp.FromXmlString("<RSAKeyValue><Modulus>2riWBEW8RDAUVhMSqGQExSt8UHOf0ZnskrJZI1u3qmm42b955mewQJsbTy9QJ65DtZPhiIS12QYzjtwdP+RiwRdrWaDAHEV91gUXE+Xbdv8FTtovPSx/5I1e5oN2TwMLUNikgSOAK2bmd36H7I2k38INNfZdREBCvX0FLT6twGk=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
                    using (SHA256CryptoServiceProvider cryptoServiceProvider = new SHA256CryptoServiceProvider())
                    {
                        byte[] hash = cryptoServiceProvider.ComputeHash(Encoding.UTF8.GetBytes(text));
                        // VerifyHash on RSACryptoServiceProvider checks a PKCS#1 v1.5 signature
                        // over the SHA-256 digest, named here by its OID.
                        return csp.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA256"), signature);
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
