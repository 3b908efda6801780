/*
 * Holds one user's robot settings, with defaults for retention limits, screenshots and clipboard
 * sharing. The culture default is taken from Cultures.DefaultCulture when an instance is created.
 * A copy constructor duplicates an instance. Equals compares most settings field by field.
 * GetHashCode combines a subset of those same fields, so configs that compare equal always hash
 * alike. LastUpdateTime and UnlockUserName take part in neither.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Common
{ 
    public class UserConfig
    {
        /// <summary>
        /// Marked obsolete with error set to true, so any code that reads or writes this property
        /// fails to compile. That is also why the copy constructor leaves it out.
        /// </summary>
        [Obsolete("不再需要在配置文件中记录用户名，该字段仅做兼容性保留", true)]
        public string USER_NAME { get; set; }
        public bool EnableLogStorageByDay { get; set; }
        public bool EnableVideoStorageByDay { get; set; }
        public bool EnableVideoStorageBySize { get; set; }
        public bool STARTUP { get; set; }
        public bool MinimizeWhenExecuting { get; set; }
        public bool EnableProgressNotice { get; set; }
        public bool RdpSessionHold { get; set; }
        public string PrimaryScreenResolution { get; set; }
        public bool ConsoleSessionHold { get; set; }

        public string UnlockUserName { get; set; }
        public DateTime LastUpdateTime { get; set; }

        public string ConfigId { get; set; }
        /// <summary>
        /// Replaces ConfigId with a new random GUID string. Because Equals compares ConfigId, the
        /// config then differs from any copy taken earlier.
        /// </summary>
        public void GenerateConfigId()
        {
            this.ConfigId = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Reading Cultures.DefaultCulture here means every new UserConfig triggers the one-time
        /// culture setup, and an invalid culture setting makes construction throw.
        /// </summary>
        public string CULTURE_NAME { get; set; } = Cultures.DefaultCulture.Name;
        /// <summary>
        /// Defaults that apply to new configs: logs and videos are kept three days, and videos are
        /// limited to 10 by size.
        /// </summary>
        public int LogStorageMaxDay { get; set; } = 3;
        public int VideoStorageMaxDay { get; set; } = 3;
        public int VideoStorageMaxG { get; set; } = 10;
        public const bool DefaultEnableErrorLogScreenshot = true;
        public const bool DefaultEnablePipShareClipboard = true;
        /// <summary>
        /// The public const defaults let other code read the default values without creating a
        /// config.
        /// </summary>
        public bool EnableErrorLogScreenshot { get; set; } = DefaultEnableErrorLogScreenshot;
        public bool EnablePipShareClipboard { get; set; } = DefaultEnablePipShareClipboard;

        /// <summary>
        /// Leaves every setting at its declared default. Flags without an initializer start as
        /// false, and strings without one start as null.
        /// </summary>
        public UserConfig()
        {
        }
        /// <summary>
        /// Copies every setting, CULTURE_NAME included. A copy of a config therefore compares
        /// equal to its source.
        /// </summary>
        public UserConfig(UserConfig config)
        {
            this.PrimaryScreenResolution = config.PrimaryScreenResolution;
            this.LastUpdateTime = config.LastUpdateTime;
            this.LogStorageMaxDay = config.LogStorageMaxDay;
            this.VideoStorageMaxDay = config.VideoStorageMaxDay;
            this.VideoStorageMaxG = config.VideoStorageMaxG;
            this.MinimizeWhenExecuting = config.MinimizeWhenExecuting;
            this.EnableErrorLogScreenshot = config.EnableErrorLogScreenshot;
            this.EnablePipShareClipboard = config.EnablePipShareClipboard;
            this.STARTUP = config.STARTUP;
            this.EnableLogStorageByDay = config.EnableLogStorageByDay;
            this.EnableProgressNotice = config.EnableProgressNotice;
            this.EnableVideoStorageByDay = config.EnableVideoStorageByDay;
            this.EnableVideoStorageBySize = config.EnableVideoStorageBySize;
            this.RdpSessionHold = config.RdpSessionHold;
            this.ConsoleSessionHold = config.ConsoleSessionHold;
            this.UnlockUserName = config.UnlockUserName;
            this.ConfigId = config.ConfigId;
            this.CULTURE_NAME = config.CULTURE_NAME;
        }
        /// <summary>
        /// Compares sixteen settings. It leaves out LastUpdateTime and UnlockUserName, so two
        /// configs that differ only in those count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // A null argument, or an object of another type, fails the cast and yields false.
            var p = obj as UserConfig;
            return p != null &&
                   this.CULTURE_NAME == p.CULTURE_NAME &&
                   this.LogStorageMaxDay == p.LogStorageMaxDay &&
                   this.VideoStorageMaxDay == p.VideoStorageMaxDay &&
                   this.VideoStorageMaxG == p.VideoStorageMaxG &&
                   this.EnableLogStorageByDay == p.EnableLogStorageByDay &&
                   this.EnableVideoStorageByDay == p.EnableVideoStorageByDay &&
                   this.EnableVideoStorageBySize == p.EnableVideoStorageBySize &&
                   this.STARTUP == p.STARTUP &&
                   this.MinimizeWhenExecuting == p.MinimizeWhenExecuting &&
                   this.EnableErrorLogScreenshot == p.EnableErrorLogScreenshot &&
                   this.EnablePipShareClipboard == p.EnablePipShareClipboard &&
                   this.EnableProgressNotice == p.EnableProgressNotice &&
                   this.RdpSessionHold == p.RdpSessionHold &&
                   this.PrimaryScreenResolution == p.PrimaryScreenResolution &&
                   this.ConsoleSessionHold == p.ConsoleSessionHold &&
                   this.ConfigId == p.ConfigId;
        }
        /// <summary>
        /// Hashes only thirteen of the sixteen fields that Equals compares. Leaving fields out
        /// keeps equal configs hashing equal. Strings go through EqualityComparer, so a null
        /// CULTURE_NAME or ConfigId hashes without throwing.
        /// </summary>
        public override int GetHashCode()
        {
            // Arithmetic is unchecked by default in C#, so overflow in the multiply-and-add chain
            // wraps around instead of throwing.
            var hashCode = 1737268633;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.CULTURE_NAME);
            hashCode = hashCode * -1521134295 + this.LogStorageMaxDay.GetHashCode();
            hashCode = hashCode * -1521134295 + this.VideoStorageMaxDay.GetHashCode();
            hashCode = hashCode * -1521134295 + this.VideoStorageMaxG.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EnableLogStorageByDay.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EnableVideoStorageByDay.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EnableVideoStorageBySize.GetHashCode();
            hashCode = hashCode * -1521134295 + this.STARTUP.GetHashCode();
            hashCode = hashCode * -1521134295 + this.MinimizeWhenExecuting.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EnableErrorLogScreenshot.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EnablePipShareClipboard.GetHashCode();
            hashCode = hashCode * -1521134295 + this.EnableProgressNotice.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.ConfigId);
            return hashCode;
        }
    }
}
