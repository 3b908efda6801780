/*
 * Contract for reading and saving named configuration strings, and for type-parameterized index
 * lookup and creation.
 */
namespace Velrirex.Robot.Config
{
    public interface IConfigProvider
    {
        string GetConfig(string name);
        void SaveConfig(string name, string content);
        string GetByIndex<T>(string index = null) where T : class, new();
        string CreateIndex<T>(string index) where T : class, new();
    }
}
