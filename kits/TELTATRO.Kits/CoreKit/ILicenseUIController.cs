using TELTATRO.LicensingKit;

namespace TELTATRO.CoreKit
{
    /// <summary>
    /// The user interface a licence controller shows: its wizard and its error dialog.
    /// </summary>
    public interface ILicenseUIController
    {
        ILicenseController Controller { get; set; }

        IUrl WizardIcon { get; set; }

        /// <summary>
        /// Folder of the wizard's theme images.
        /// </summary>
        IUrl WizardThemePath { get; set; }

        string WizardColorTheme { get; set; }

        /// <summary>
        /// Shows the licence wizard; true when the program may run.
        /// </summary>
        bool RunDialog(object refw);

        void ShowErrorDialog(string errorMessage, object refw, object activationError);
    }
}
