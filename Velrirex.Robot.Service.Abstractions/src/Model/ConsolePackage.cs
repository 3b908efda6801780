namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class ConsolePackage
    {
        /// <summary>
        /// 包Id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 包名
        /// </summary>
        public string Name { get; set; }
    }
}
