/*
 * Holds license state as Info, Status, MachineCode and the raw license text. Set stores new text
 * and takes a throwException flag that defaults to false, Validate checks text, and Clear removes
 * the license. OnLicenseExpiredEvent passes a DateTime and a string.
 */
using System;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Model;
using System.Security.Cryptography;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public interface ILicenseService : IService
    {
        License? Info { get; }
        LicenseStatus Status { get; }
        string MachineCode { get; }
        string LicenseText { get; }
        void Set(string licenseText, bool throwException = false);
        void Validate(string licenseText);
        void Clear();

        void Start();
        bool VerifyLicense();
        event Action<DateTime, string> OnLicenseExpiredEvent;
    }
}
