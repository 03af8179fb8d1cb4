/*
 * The first wizard page, where the user picks a trial, enters a license key, or uses a free-review
 * option that is always hidden here. With a key, NextPage routes evaluation and trial-extender
 * keys to "SelectMethod" and every other key to "UserInfo". A trial selection finishes the wizard
 * instead. ValidateInput accepts a key only if the controller verifies it and its type is neither
 * perpetual nor an unsupported floating kind. SaveContentBag stores the key, a trial flag, and
 * placeholder user details for evaluation keys. The Loaded handler fills in the welcome text, the
 * purchase link and the trial state, and the other handlers keep the license option and the
 * validity icons in step with the key box.
 */
using TELTATRO.AppKit;
using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Navigation;
using PropertyPath = TELTATRO.CoreKit.PropertyPath;

namespace TELTATRO.LicensingWpfKit
{
    /// <summary>
    /// Interaction logic for PluginEnterLicenseCodePage.xaml
    /// </summary>
    public partial class PluginEnterLicenseCodePage : PluginWizardPageControl
    {
        #region Properties

        public override string NextPage
        {
            get
            {
                if (mLicenseOption.IsChecked.GetValueOrDefault())
                {
                    string licenseKey = this.mLicenseKey.Text;
                    // Evaluation and trial-extender keys skip "UserInfo". For evaluation keys,
                    // SaveContentBag fills that page's name and email entries with placeholders.
                    if (WizardDialog.LicenseController.IsEvaluationKey(licenseKey) || WizardDialog.LicenseController.IsTrialExtender(licenseKey))
                    {
                        return "SelectMethod";
                    }
                    else
                    {
                        return "UserInfo";
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region Constructors

        public PluginEnterLicenseCodePage()
        {
            this.InitializeComponent();
            // Attached in code so that focusing the key box selects the license option; see
            // mLicenseKey_IsKeyboardFocusedChanged.
            this.mLicenseKey.IsKeyboardFocusedChanged += this.mLicenseKey_IsKeyboardFocusedChanged;
        }

        #endregion

        #region Base Method Overrides

        public override bool IsNextEnabled()
        {
            return this.mLicenseOption.IsChecked.GetValueOrDefault();
        }

        public override bool IsFinishEnabled()
        {
            // Finish is available for the trial or free-review options. The free-review option is
            // collapsed in WizardPageControl_Initialized.
            return (this.mTrialOption.IsChecked.GetValueOrDefault() || this.mFreeReviewOption.IsChecked.GetValueOrDefault());

        }

        public override void LoadContentBag()
        {
            string licenseKey = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("LicenseKey"), string.Empty);
            this.mLicenseKey.Text = licenseKey;
            // An empty stored key leaves the options unchanged. WizardPageControl_Loaded then
            // checks the trial option when the key box is empty.
            if (!string.IsNullOrEmpty(licenseKey))
            {
                this.mLicenseOption.IsChecked = true;
            }
        }

        public override void SaveContentBag()
        {
            if (this.mLicenseOption.IsChecked.GetValueOrDefault())
            {
                // The trimmed key is stored only when the license option is chosen.
                WizardDialog.Bag["LicenseKey"] = this.mLicenseKey.Text.Trim();
            }
            if (this.mTrialOption.IsChecked.GetValueOrDefault())
            {
                // The bag key is the controller's InTrialString. The value is the string "True",
                // and the dialog's IsInTrial flag is set as well.
                WizardDialog.Bag[WizardDialog.LicenseController.InTrialString] = true.ToString();
                WizardDialog.IsInTrial = true;
            }

            // This check reads the key box whichever option is selected. Text typed there before
            // choosing trial can still be recognized as an evaluation key.
            string licenseKey = this.mLicenseKey.Text.Trim();

            if (WizardDialog.LicenseController.IsEvaluationKey(licenseKey))
            {
                WizardDialog.Bag["FirstName"] = "evaluationuser";
                WizardDialog.Bag["LastName"] = "evaluationuser";
                WizardDialog.Bag["EmailAddress"] = "evaluationuser";
            }
        }


        public override bool ValidateInput()
        {
            // Trial and free-review selections pass without any checks.
            if (mLicenseOption.IsChecked.GetValueOrDefault())
            {
                string licenseKey = this.mLicenseKey.Text.Trim();
                if (!WizardDialog.LicenseController.VerifyUserKey(licenseKey))
                {
                    MessageBox.Show(S.Get(69, "Please enter a valid license key"), S.Get(287, "License Key"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // The type is read only after VerifyUserKey accepts the key. Perpetual keys and
                // floating types flagged by PluginLicenseController.IsUnsupportedFloatingKey are
                // rejected with a message box.
                LicenseType licenseType = LicenseKey.GetLicenseType(licenseKey);
                if (licenseType == LicenseType.Perpetual)
                {
                    MessageBox.Show(S.Get(322, "Perpetual license keys are disabled for TorbeTra plugins."), S.Get(287, "License Key"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                if (PluginLicenseController.IsUnsupportedFloatingKey(licenseType))
                {
                    MessageBox.Show(S.Get(323, "Floating license keys are disabled for TorbeTra plugins."), S.Get(287, "License Key"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // Set only after every check passes. This method never sets it back to false.
                WizardDialog.IsLicenseOk = true;
            }

            return true;
        }

        #endregion


        #region Event Handlers


        private void WizardPageControl_Initialized(object sender, EventArgs e)
        {
            string requestQuote = Strings.RequestQuote + " ";
            string email = Strings.SalesEmail;

            // binding hack because, the UI control value may not be sufficient to control the html link predictably
            Binding b = new Binding();
            b.ElementName = nameof(mTrialOption);
            b.Path = new System.Windows.PropertyPath(nameof(RadioButton.IsChecked));
            b.TargetNullValue = false;

            Hyperlink link = new Hyperlink(new Run(email));
            link.NavigateUri = new Uri("mailto:" + email);
            link.RequestNavigate += link_RequestNavigate;
            BindingOperations.SetBinding(link, UIElement.IsEnabledProperty, b);

            // Clearing Text removes the markup content before the quote text and sales mail link
            // are appended.
            this.mSalesText.Text = string.Empty;
            this.mSalesText.Inlines.Add(new Run(requestQuote));
            this.mSalesText.Inlines.Add(link);

            // The free-review option stays collapsed, so IsFinishEnabled can be true in practice
            // only through the trial option.
            this.mFreeReviewOption.Visibility = Visibility.Collapsed;  // always hide the review button for PW
        }


        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {
            mProductActivationWelcome.Text = string.Format(S.Get(335, "Welcome! Please activate your copy of {0}"), WizardDialog.LicenseController.ProgramTitle);

            string requestPurchase = Strings.PurchaseOnline + " ";
            string purchaseUrl = "vendor.example";

            Binding b = new System.Windows.Data.Binding();
            // Same binding as in WizardPageControl_Initialized: the purchase link is enabled only
            // while the trial option is checked, and a null IsChecked disables it.
            b.ElementName = nameof(mTrialOption);
            b.Path = new System.Windows.PropertyPath(nameof(RadioButton.IsChecked));
            b.TargetNullValue = false;

            Hyperlink purchaseLink = new Hyperlink(new Run(purchaseUrl));
            // The product code is appended as a query value, so the purchase page receives the
            // controller's ProductCode.
            purchaseLink.NavigateUri = new Uri("https://activation.vendor.example/websiteintegration/purchase?product=" + WizardDialog.LicenseController.ProductCode);
            purchaseLink.RequestNavigate += link_RequestNavigate;
            BindingOperations.SetBinding(purchaseLink, UIElement.IsEnabledProperty, b);

            this.mPurchaseText.Text = string.Empty;
            this.mPurchaseText.Inlines.Add(new Run(requestPurchase));
            this.mPurchaseText.Inlines.Add(purchaseLink);

            // Zero or negative days both count as expired. With -3 days left, the trial option is
            // disabled, the license option is checked and "0" is shown.
            if (WizardDialog.LicenseController.TrialDaysLeft < 1)
            {
                mTrialOption.Content = S.Get(233, "Your trial has expired");
                mTrialOption.IsChecked = false;
                mTrialOption.IsEnabled = false;
                this.mLicenseOption.IsChecked = true;
                this.mTrialDaysLeftText.Text = "0";
            }
            else
            {
                // The trial option is checked only when the key box is empty. A key already in the
                // box clears the trial selection.
                this.mTrialOption.IsChecked = string.IsNullOrEmpty(mLicenseKey.Text);
                this.mTrialDaysLeftText.Text = WizardDialog.LicenseController.TrialDaysLeft.ToString();
            }

            this.mTrialWarningText.Text = WizardDialog.LicenseController.TrialLimitations;
        }

        private void mLicensePurchase_Click(object sender, RoutedEventArgs e)
        {
            WizardDialog.LicenseController.PurchaseLicenseKey(PurchaseMessageType.None, null);
        }

        private void mLicenseKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Uses LicenseKey.VerifyLicenseKey on the untrimmed text for the live icon.
            // ValidateInput applies the controller's VerifyUserKey to the trimmed key. Hidden
            // keeps the hidden icon's layout space, so the row does not shift.
            if (LicenseKey.VerifyLicenseKey(this.mLicenseKey.Text))
            {
                mLicenseKeyValid.Visibility = Visibility.Visible;
                mLicenseKeyInvalid.Visibility = Visibility.Hidden;
            }
            else
            {
                mLicenseKeyInvalid.Visibility = Visibility.Visible;
                mLicenseKeyValid.Visibility = Visibility.Hidden;
            }
        }

        private void mLicenseKey_IsKeyboardFocusedChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool? focusGotten = null;
            try
            {
                // If NewValue is not a bool, the cast throws and is swallowed. focusGotten then
                // stays null and is treated as losing focus.
                focusGotten = (bool)e.NewValue;
            }
            catch { }

            if (focusGotten.GetValueOrDefault())
            {
                // Only gaining focus matters. Leaving the box never changes the selected option.
                if (!this.mLicenseOption.IsChecked.GetValueOrDefault())
                {
                    this.mLicenseOption.IsChecked = true;
                }
            }
        }

        private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
        #endregion
    }
}
