/*
 * Loads and saves configuration objects as JSON text. It builds an index from the type name and
 * hands the text to a storage provider; the parameterless constructor stores it in local files.
 */
using Velrirex.Robot.Config.Helper;

namespace Velrirex.Robot.Config;

public class ConfigContext
{
    public readonly IConfigProvider ConfigService;

    public ConfigContext(IConfigProvider configService)
    {
        ConfigService = configService;
    }

    public ConfigContext() : this(new LocalFileConfigService())
    {
    }

    public virtual T Get<T>(string index = null) where T : class, new()
    {
        index = ConfigService.CreateIndex<T>(index);
        var txt = ConfigService.GetConfig(index);
        // Empty or missing text returns null rather than a new instance, so callers must check the
        // result.
        if (!string.IsNullOrEmpty(txt))
            return SerializeHelper.Deserialize<T>(txt.Trim());
        return null;
    }

    public virtual string GetByIndex<T>(string index = null) where T : class, new()
    {
        return ConfigService.GetByIndex<T>(index);
    }

    public virtual void Save<T>(T configGroup, string index = null, bool isFormatted = false)
        where T : class, new()
    {
        index = ConfigService.CreateIndex<T>(index);
        ConfigService.SaveConfig(index, SerializeHelper.Serialize(configGroup, isFormatted));
    }
}
