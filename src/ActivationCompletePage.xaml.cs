/*
 * Shows the last wizard page once activation has finished. On load it picks a heading by whether
 * the bag's license key is a trial extender. It then builds an expiration line from the license
 * controller's ExpirationUI date and ExpirationType. Back is disabled, Finish is enabled, and the
 * page neither reads nor writes the wizard's content bag.
 */
namespace TELTATRO.LicensingWpfKit
{
    using System;
    using System.Windows;
    using TELTATRO.LicensingKit;

    /// <summary>
    /// Interaction logic for ActivationCompletePage.xaml
    /// </summary>
    public partial class ActivationCompletePage : WizardPageControl
    {
        public ActivationCompletePage()
        {
            InitializeComponent();
        }

        public override bool IsBackEnabled()
        {
            return false;
        }

        public override bool IsFinishEnabled()
        {
            return true;
        }

        public override void LoadContentBag()
        { }

        public override void SaveContentBag()
        { }

        private void WizardPageControl_Initialized(object sender, EventArgs e)
        {
        }

        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {
            mActivationCompleteText.Text = string.Empty;
            mActivationCompleteText.Text = string.Empty;

            var licenseKey = WizardDialog.Bag.GetString("LicenseKey");
            if (WizardDialog.LicenseController.IsTrialExtender(licenseKey))
            {
                mActivationCompleteText.Text = S.Get(374, "Trial Extended");
            }
            else
            {
                mActivationCompleteText.Text = S.Get(205, "Activation Complete");
            }

            // ExpirationUI is nullable. A null value hides the expiration line, and the
            // ExpirationType branches below run only when a date exists.
            var dt = WizardDialog.LicenseController.ExpirationUI;

            if (dt == null)
            {
                mExpirationMessageText.Visibility = Visibility.Hidden;
            }
            else if (WizardDialog.LicenseController.ExpirationType == ExpirationType.Maintenance)
            {
                // Only maintenance tells past from future. Comparing dates rather than times means
                // a date equal to today still reads "Expires": expiring today shows "Maintenance
                // Expires".
                if (dt.Value.Date < DateTime.Now.Date)
                {
                    // The {0:d} format prints the short date pattern of the current culture.
                    mExpirationMessageText.Text = string.Format(S.Get(375, "Maintenance Expired: {0:d}"), dt.Value);
                }
                else
                {
                    mExpirationMessageText.Text = string.Format(S.Get(376, "Maintenance Expires: {0:d}"), dt.Value);
                }
            }
            else if (WizardDialog.LicenseController.ExpirationType == ExpirationType.Subscription)
            {
                mExpirationMessageText.Text = string.Format(S.Get(377, "Subscription Expires: {0:d}"), dt.Value);
            }
            else if (WizardDialog.LicenseController.ExpirationType == ExpirationType.Evaluation)
            {
                mExpirationMessageText.Text = string.Format(S.Get(378, "Evaluation Expires: {0:d}"), dt.Value);
            }
            else
            {
                // Any other ExpirationType hides the line even though a date exists.
                mExpirationMessageText.Visibility = Visibility.Hidden;
            }
        }
    }
}
