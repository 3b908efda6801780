namespace Velrirex.Robot.Common.Enums
{
    /// <summary>
    /// The explicit values mark the package kind; do not reorder them.
    /// </summary>
    public enum PackageType
    {
        /// <summary>
        /// 启明星包
        /// </summary>
        VelrirexDgs = 0,

        /// <summary>
        /// 点灯人包
        /// </summary>
        Clicknium = 1,
    }
}
