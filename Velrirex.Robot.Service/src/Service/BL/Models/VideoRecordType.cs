/*
 * Enumerates the three video recording modes: No, OnlyFail and Always.
 */
namespace Velrirex.Robot.Service.BL.Models
{
    public enum VideoRecordType
    {
        No,
        OnlyFail,
        Always
    }
}
