/*
 * Settles the process-wide default culture and converts between CultureInfo and the two supported
 * languages. DefaultCulture is created on first read. It calls RefreshDefaultCultureByConfig,
 * which takes the DefaultCulture app setting once and falls back to zh-CN. After that the name is
 * fixed for the life of the process. The extension methods map cultures to the SupportedLanguages
 * enum and back through one shared dictionary.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.ComponentModel;

namespace Velrirex.Robot.Common
{
    /// <summary>
    /// 语言相关
    /// </summary>
    public static class Cultures
    {
        /// <summary>
        /// 缺省语言
        /// <para>此属性延迟加载，静态构造时不进行初始化，避免在某些只读取静态字段的场景下额外读取AppSetting</para>
        /// </summary>
        private static string DefaultCultureName;

        /// <summary>
        /// Cache for DefaultCulture. It stays null until a CultureInfo has been created
        /// successfully.
        /// </summary>
        private static CultureInfo _defaultCulture;
        /// <summary>
        /// The first read fixes the culture name and builds the CultureInfo. An app setting that is
        /// not a known culture name makes the CultureInfo constructor throw, and the throw repeats
        /// on every read because the cache is never filled.
        /// </summary>
        public static CultureInfo DefaultCulture
        {
            get
            {
                if (_defaultCulture == null)
                {
                    RefreshDefaultCultureByConfig();
                    _defaultCulture = new CultureInfo(DefaultCultureName);
                }

                return _defaultCulture;
            }
        }

        static readonly object _lock = new object();

        /// <summary>
        /// 此方法将刷新缺省语言设置
        /// 如果本次运行期间，设置发生变化，此方法将决定设置是否生效
        /// </summary>
        public static void RefreshDefaultCultureByConfig()
        {
            // Once a name is set, every later call returns here, so a changed setting never
            // replaces the first value.
            if (DefaultCultureName != null) { return; }
            lock (_lock)
            {
                // Checked a second time inside the lock because another thread may have set the
                // name while this one was waiting.
                if (DefaultCultureName != null) { return; }

                // An app setting that is missing, empty or whitespace falls through to the zh-CN
                // default.
                var cultureName = ConfigurationManager.AppSettings["DefaultCulture"];
                if (!string.IsNullOrWhiteSpace(cultureName))
                {
                    DefaultCultureName = cultureName;
                    return;
                }

                DefaultCultureName = "zh-CN";
            }
        }

        /// <summary>
        /// The only source of supported culture names. IsSupport and ToCulture both read it.
        /// </summary>
        static readonly Dictionary<string, SupportedLanguages> SupportedLanguage = new Dictionary<string, SupportedLanguages> {
            { "en-US", SupportedLanguages.English },
            { "zh-CN", SupportedLanguages.SimpleChinese },
        };

        /// <summary>
        /// 是否为支持的语言
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static bool IsSupport(this CultureInfo culture)
        {
            // Needs an exact name match, so "en-GB" or the neutral "en" returns false.
            return SupportedLanguage.ContainsKey(culture.Name);
        }

        /// <summary>
        /// 支持语言枚举
        /// </summary>
        public enum SupportedLanguages
        {
            [Description("English")]
            English,
            [Description("SimpleChinese")]
            SimpleChinese,
        }

        /// <summary>
        /// 转化为枚举
        /// </summary>
        /// <param name="culture"></param>
        /// <returns></returns>
        public static SupportedLanguages ToEnum(this CultureInfo culture)
        {
            switch (culture.Name)
            {
                case "en-US":
                    return SupportedLanguages.English;
                case "zh-CN":
                    return SupportedLanguages.SimpleChinese;
                // Any culture that is not listed maps to English. For example, "fr-FR" gives
                // SupportedLanguages.English, even though IsSupport returns false for it.
                default:
                    return SupportedLanguages.English;
            }
        }

        /// <summary>
        /// 转化为CultureInfo
        /// </summary>
        /// <param name="languages"></param>
        /// <returns></returns>
        public static CultureInfo ToCulture(this SupportedLanguages languages)
        {
            // Finds the key by searching the values. An enum value that is not in the dictionary
            // gives a default pair with a null key, and the CultureInfo constructor rejects that.
            return new CultureInfo(SupportedLanguage.FirstOrDefault(p => p.Value == languages).Key);
        }
    }
}
