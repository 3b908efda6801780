/*
 * Looks up license details from a license, machine code and sid, returning whether it succeeded.
 */
using BraleVex.DataContract.Robot;

namespace Velrirex.Robot.Service.Worker.Provider
{
    public interface ILicenseProvider
    {
        bool TryGet(string license, string machinecode, string sid, out LicenseInfo licenseInfo);
    }
}
