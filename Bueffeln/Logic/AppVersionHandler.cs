/*
 * Supplies the app version from the configuration handler and can compare two dotted version
 * strings.
 */
using System;
using Bueffeln.Interfaces;
using Version = System.Version;

namespace Bueffeln.Logic
{
    public class AppVersionHandler : IAppVersionHandler
    {
        public string GetVersionFromConfig()
        {
            var cfgHandler = BueffelnHelper.GetService<IConfigurationHandler>(false);
            return cfgHandler.GetAppVersion();
        }

        /// <summary>
        /// Compares numerically via System.Version, so "1.10" beats "1.9"; if either string fails
        /// to parse, a background exception is reported and false is returned.
        /// </summary>
        private bool CheckIsNewVersionLarger(string oldVersionString, string newVersionString)
        {
            if (Version.TryParse(oldVersionString, out var oldVersion) &&
                Version.TryParse(newVersionString, out var newVersion)) return newVersion > oldVersion;

            ExceptionHandler.ReportBackgroundException(
                new Exception(
                    $"Die Versionen in der Config ('{oldVersionString}') und im WebService ('{newVersionString}') haben nicht den gleichen Aufbau!"), "");
            return false;
        }
    }
}
