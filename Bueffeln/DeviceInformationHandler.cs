/*
 * Builds a plain-text block of device facts for error reports. GetDeviceInformationString reads
 * the static DeviceInformation property and writes one "Name: value" line per field, each ending
 * in Environment.NewLine. ExceptionHandler.GetDeviceInfo appends this block just before the
 * current app state, inside its own try block, so an exception here only drops the device block.
 */
using Bueffeln.Dtos.Gui;
using System;
using System.Globalization;

namespace Bueffeln
{
    /// <summary>
    /// DeviceInformation is set from outside; while it is null the string is empty.
    /// </summary>
    public static class DeviceInformationHandler
    {
        /// <summary>
        /// The property is read anew on each call, so a value assigned later shows up in the next
        /// report.
        /// </summary>
        public static DeviceInformation DeviceInformation { get; set; }

        public static string GetDeviceInformationString()
        {
            string result = "";
            if (DeviceInformation != null)
            {
                result += "DeviceFamily: " + DeviceInformation.DeviceFamily + System.Environment.NewLine;
                result += "SystemVersion: " + DeviceInformation.SystemVersion + System.Environment.NewLine;
                result += "DeviceManufacturer: " + DeviceInformation.DeviceManufacturer + System.Environment.NewLine;
                result += "DeviceModel: " + DeviceInformation.DeviceModel + System.Environment.NewLine;
                result += "OperatingSystem: " + DeviceInformation.OperatingSystem + System.Environment.NewLine;
                result += "HardwareVersion: " + DeviceInformation.HardwareVersion + System.Environment.NewLine;
                result += "FirmwareVersion: " + DeviceInformation.FirmwareVersion + System.Environment.NewLine;
                result += "ScreenWidth: " + DeviceInformation.ScreenWidth.ToString() + System.Environment.NewLine;
                result += "ScreenHeight: " + DeviceInformation.ScreenHeight.ToString() + System.Environment.NewLine;
                result += "ScaleFactor: " + DeviceInformation.ScaleFactor.ToString() + System.Environment.NewLine;
                // Language and region come from the running culture, not from DeviceInformation.
                result += "DeviceLanguage: " + CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + System.Environment.NewLine;
                // With the null-conditional, a null CurrentRegion leaves the value after the label
                // empty instead of throwing.
                result += "CurrentRegion: " + System.Globalization.RegionInfo.CurrentRegion?.ToString() + System.Environment.NewLine;
            }
            return result;
        }
    }
}
