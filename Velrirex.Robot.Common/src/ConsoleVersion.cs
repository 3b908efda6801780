namespace Velrirex.Robot.Common
{
    /// <summary>
    /// Belretec uses 100001, far from V1 to V4, so new numbered versions do not collide with it.
    /// </summary>
    public enum ConsoleVersion
    {
        None = 0,
        V1 = 1,
        V2 = 2,
        V3 = 3,
        V4 = 4,
        Belretec = 100001
    }
}
