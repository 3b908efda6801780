/*
 * Activation sources; None is zero, the default for an unset value.
 */
namespace Velrirex.Robot.Common.Enums
{
    public enum ActivateType
    {
        None = 0,
        Local = 1,
        Console = 2,
    }
}
