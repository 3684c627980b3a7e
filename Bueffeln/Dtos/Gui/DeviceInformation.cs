/*
 * Plain record of screen metrics, device and OS identifiers, and capability flags for embedded
 * HTML video, swipe and menu animation, and a notch; its setters don't call RaisePropertyChanged.
 */
using System;

namespace Bueffeln.Dtos.Gui
{
    public class DeviceInformation : DtoBase
    {
        public double ScreenWidth { get; set; }

        public double ScreenHeight { get; set; }

        public double ScaleFactor { get; set; }

        public string DeviceFamily { get; set; }

        public string SystemVersion { get; set; }

        public string DeviceManufacturer { get; set; }

        public string DeviceModel { get; set; }

        public string OperatingSystem { get; set; }

        public string HardwareVersion { get; set; }

        public int Versionnumber { get; set; }

        public string FirmwareVersion { get; set; }


        /// <summary>
        /// The Can flags and HasNotch stay false until something sets them.
        /// </summary>
        public bool CanPlayEmbeddedHtmlVideo { get; set; }

        public bool CanSwipeAnimation { get; set; }

        public bool CanAnimateMenu { get; set; }

        public bool HasNotch { get; set; }
    }
}
