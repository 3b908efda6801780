/*
 * Argument directions with implicit values, running from In at 0 to Property at 3.
 */
namespace Velrirex.Robot.Service.Abstractions.Service.Dto
{
    public enum Direction
    {
        In,
        Out,
        InOut,
        Property
    }
}
