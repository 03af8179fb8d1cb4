/*
 * Wizard page for entering an activation code by hand or loading it from a .txt file. The code is
 * verified offline against the bag's license key and email, the machine fingerprint, the product
 * code for the current brand, and the application's major and minor version. Only when
 * verification passes does validation record the code and activation times in the license
 * controller's data file and copy the wizard bag into it. Next always leads to the "End" page.
 */
namespace TELTATRO.LicensingWpfKit
{
    using System;
    using System.IO;
    using System.Windows;
    using Microsoft.Win32;
    using TELTATRO.CoreKit;
    using TELTATRO.LicensingKit;
    using TELTATRO.ActivationCommonKit;

    /// <summary>
    /// Interaction logic for EnterActivationCodePage.xaml
    /// </summary>
    public partial class EnterActivationCodePage : WizardPageControl
    {
        public override string NextPage
        {
            get
            {
                return "End";
            }
        }

        public EnterActivationCodePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Next is enabled as soon as the box holds any text, including whitespace alone.
        /// ValidateInput does the actual verification.
        /// </summary>
        public override bool IsNextEnabled()
        {
            return !string.IsNullOrEmpty(mActivationCode.Text);
        }

        public override void LoadContentBag()
        {
            base.LoadContentBag();
        }

        public override void SaveContentBag()
        {
            // Stores the trimmed text under "ActivationCode"; ValidateInput works on the untrimmed
            // text.
            WizardDialog.Bag["ActivationCode"] = mActivationCode.Text.Trim();
        }

        public override bool ValidateInput()
        {
            if (string.IsNullOrEmpty(mActivationCode.Text))
            {
                MessageBox.Show(S.Get(209, "Please enter an activation code"), S.Get(67, "Activation Code"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // These values come from earlier pages. For evaluation keys, the license key page
            // fills EmailAddress with a placeholder.
            var key = WizardDialog.Bag.GetString("LicenseKey");
            var email = WizardDialog.Bag.GetString("EmailAddress");
            var activationCode = mActivationCode.Text;

            var activationVerified = WizardDialog.LicenseController.VerifyActivationCodeOffline(
                            activationCode,
                            key,
                            LicenseController.MachineFingerprint,
                            email,
                            Branding.GetProductCodeForBrand(Branding.Name),
                            TELTATRO.AppKit.Application.Shared.Version.Major,
                            TELTATRO.AppKit.Application.Shared.Version.Minor);

            if (activationVerified == false)
            {
                MessageBox.Show(S.Get(71, "Please enter a valid activation code"), S.Get(67, "Activation Code"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // These writes happen only after verification succeeds, so a rejected code leaves the
            // data file unchanged.
            WizardDialog.LicenseController.DataFile.ActivationCodeXml = mActivationCode.Text;
            WizardDialog.LicenseController.LastActivation = DateTime.Now;

            // Evaluation keys have their online activation check counter reset to 0 on each
            // successful manual activation.
            if (LicenseKey.IsEvaluationKey(key))
            {
                WizardDialog.LicenseController.DataFile.EvaluationOnlineActivationChecks = 0;
            }

            WizardDialog.LicenseController.DataFile.ActivationDate = DateTime.Now;
            // Copies the wizard's collected values into the data file after the activation fields
            // above are set.
            WizardDialog.LicenseController.DataFile.SetFromPropertyBag(WizardDialog.Bag);
            return true;
        }

        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void mLoadActivationCode_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                DefaultExt = ".txt",
                Filter = @"Text Files (.txt)|*.txt",
                Title = S.Get(262, "Select Activation Code File")
            };

            // Show open file dialog box
            if (dlg.ShowDialog(WizardDialog) == true)
            {
                // The chosen path is wrapped in Url for FileSystem. A null or empty read result
                // leaves the current text in the box unchanged.
                var activationFilePath = new Url(dlg.FileName);
                var activationCode = FileSystem.Shared.TryReadStringFromDisk(activationFilePath);
                if (!string.IsNullOrEmpty(activationCode))
                {
                    mActivationCode.Text = activationCode.Trim();
                }
            }
        }
    }
}
