using System;
using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;

namespace TELTATRO.LicensingKit
{
    /// <summary>
    /// The licence of a plug-in: a LicenseController with the plug-in's own product, title,
    /// version and data folder, and the resource dictionary its wizard is themed from.
    /// </summary>
    public class PluginLicenseController : LicenseController
    {
        /// <param name="wizardResourcePath">A XAML resource dictionary with the plug-in's
        /// "logoDrawingImage" and "icon_checkDrawingImage".</param>
        public PluginLicenseController(string dataFolder, string productCode, string programTitle, Version version, int trialDays, string servicePath, IUrl wizardResourcePath)
            : base(dataFolder, productCode, programTitle, version, trialDays, servicePath)
        {
            WizardResourcePath = wizardResourcePath;
        }

        public IUrl WizardResourcePath { get; set; }

        /// <summary>
        /// The user interface shared by every plug-in's wizard.
        /// </summary>
        public static new ILicenseUIController UIController { get; set; }

        /// <summary>
        /// Plug-ins take no floating keys.
        /// </summary>
        public static bool IsUnsupportedFloatingKey(LicenseType licenseType)
        {
            return licenseType == LicenseType.FloatingPerpetual || licenseType == LicenseType.FloatingSubscription;
        }
    }
}
