using System;
using System.Drawing;
using TELTATRO.LicensingKit;

namespace TELTATRO.AppKit
{
    /// <summary>
    /// The host program as the kits see it. The host creates one and sets Shared at start.
    /// </summary>
    public class Application
    {
        public static Application Shared { get; set; }

        /// <summary>
        /// The program's icon; the wizards use it when no WPF main window has one.
        /// </summary>
        public Icon Icon { get; set; }

        public LicenseController LicenseController { get; set; }

        public Version Version { get; set; }

        public ReleaseStatus ReleaseStatus { get; set; }

        /// <summary>
        /// The version as shown to the user, such as "2.1.0.5 Beta".
        /// </summary>
        public string ApplicationVersionString
        {
            get
            {
                return ReleaseStatus == ReleaseStatus.Release ? Version?.ToString() : string.Format("{0} {1}", Version, ReleaseStatus);
            }
        }
    }

    public enum ReleaseStatus
    {
        Development,
        Beta,
        Release
    }
}
