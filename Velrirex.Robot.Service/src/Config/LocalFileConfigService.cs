/*
 * Stores each configuration as a .json file named by its index, inside a Config folder under the
 * application base directory; reads return null when the file does not exist.
 */
namespace Velrirex.Robot.Config;

public sealed class LocalFileConfigService : IConfigProvider
{
    private readonly string _configFolder;

    public LocalFileConfigService()
    {
        _configFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config");
    }

    public string GetConfig(string name)
    {
        var filePath = GetFilePath(name);
        if (File.Exists(filePath))
            return File.ReadAllText(filePath);
        return null;
    }

    public void SaveConfig(string name, string content)
    {
        var filePath = GetFilePath(name);
        File.WriteAllText(filePath, content);
    }

    public string GetByIndex<T>(string index = null)
        where T : class, new()
    {
        return Path.Combine(_configFolder, CreateIndex<T>(index)) + ".json";
    }

    private string GetFilePath(string name)
    {
        // The folder is created on demand, so both reads and writes may create it.
        if (!Directory.Exists(_configFolder))
            Directory.CreateDirectory(_configFolder);
        return Path.Combine(_configFolder, name + ".json");
    }

    public string CreateIndex<T>(string index)
        where T : class, new()
    {
        var typeName = typeof(T).Name;
        // For example, type AppSettings with index "a" gives AppSettings_a, while a null or empty
        // index gives AppSettings.
        return string.IsNullOrEmpty(index) ? typeName : typeName + "_" + index;
    }
}
