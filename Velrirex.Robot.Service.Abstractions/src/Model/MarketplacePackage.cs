/*
 * Identifies a marketplace package by id, name and version string.
 */
namespace Velrirex.Robot.Service.Abstractions.Model
{
    public class MarketplacePackage
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Version { get; set; }
    }
}
