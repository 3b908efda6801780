/*
 * Looks up localized strings in two resource sets and uses Cultures.DefaultCulture when no culture
 * is given. Error text is keyed as "Exception_" plus the numeric code, so the enum overload and
 * the WorkerException overload both come down to the same integer key. A missing key gives
 * whatever the resource manager returns, which is normally null.
 */
using System.Globalization;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Worker;
using LocalizationResource = Velrirex.Robot.Localization.Properties.Resource;
using ServiceResource = Velrirex.Robot.Resource.Properties.Resource;
namespace Velrirex.Robot.Service.Manager;

internal class ResourceManager
{
    public static string GetErrorMessage(BraleVex.CommonLib.ErrorCodes errorCode, CultureInfo cultureInfo = null)
        => GetErrorMessage((int)errorCode, cultureInfo);

    public static string GetErrorMessage(int errorCode, CultureInfo cultureInfo = null)
    {
        return LocalizationResource.ResourceManager.GetString($"Exception_{errorCode}",
            cultureInfo ?? Cultures.DefaultCulture);
    }
    public static string GetErrorMessage(WorkerException ex, CultureInfo cultureInfo = null)
    {
        // Same key rule as the integer overload, so error code 5 reads "Exception_5"; ErrorData
        // then fills the {0}, {1}... placeholders of that text.
        var message = LocalizationResource.ResourceManager.GetString($"Exception_{(int)ex.ErrorCode}",
            cultureInfo ?? Cultures.DefaultCulture);

        if (ex.ErrorData != null)
        {
            message = string.Format(message, ex.ErrorData);
        }

        return message;
    }

    public static string GetLocalizationString(string resourceKey, CultureInfo cultureInfo = null)
    {
        return LocalizationResource.ResourceManager.GetString(resourceKey,
            cultureInfo ?? Cultures.DefaultCulture);
    }
    public static string GetDefaultRobotName(CultureInfo cultureInfo = null)
    {
        // Read from the service resource set, not the localization set the other lookups use.
        return ServiceResource.ResourceManager.GetString("RobotNameDefault",
            cultureInfo ?? Cultures.DefaultCulture);
    }
}
