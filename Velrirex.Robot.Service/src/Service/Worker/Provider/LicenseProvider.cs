using BraleVex.DataContract.Robot;

namespace Velrirex.Robot.Service.Worker.Provider
{
    /// <summary>
    /// Reads a licence text. A licence is signed by its issuer and is read only with the issuer's
    /// key; this project holds no such key and makes none, so every licence text is refused and no
    /// licence is valid here.
    /// </summary>
    internal sealed class LicenseProvider : ILicenseProvider
    {
        public bool TryGet(string license, string machinecode, string sid, out LicenseInfo licenseInfo)
        {
            licenseInfo = null;
            return false;
        }
    }
}
