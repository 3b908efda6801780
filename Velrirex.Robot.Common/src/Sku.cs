/*
 * Product editions, passed to telemetry as a nullable edition; None is zero.
 */
namespace Velrirex.Robot.Common
{
    public enum Sku
    {
        None = 0,
        Community = 1,
        Enterprise = 2
    }
}
