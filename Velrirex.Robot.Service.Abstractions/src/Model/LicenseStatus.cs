/*
 * Expired is the zero value, so a default LicenseStatus reads as Expired.
 */
namespace Velrirex.Robot.Service.Abstractions.Model
{
    public enum LicenseStatus
    {
        Expired = 0,
        InvalidType = 1,
        Invalid = 2,
        Valid = 3
    }
}
