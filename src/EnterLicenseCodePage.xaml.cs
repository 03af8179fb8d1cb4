/*
 * First wizard page, where the user picks a trial, enters a license key or, for one brand, picks a
 * free review. Next is offered only for the license key option. It goes to "SelectMethod" for
 * evaluation and trial-extender keys and to "UserInfo" for other keys, while trial and free review
 * end the wizard with Finish. The key is checked live for its icon and fully verified by the
 * license controller in ValidateInput. On load, the trial option is disabled when no trial days
 * remain; otherwise it is preselected from the current key and earlier trial state.
 */
namespace TELTATRO.LicensingWpfKit
{
    using TELTATRO.ActivationCommonKit;
    using TELTATRO.CoreKit;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Navigation;

    public partial class EnterLicenseCodePage : WizardPageControl
    {
        public override string NextPage
        {
            get
            {
                if (mLicenseOption.IsChecked == true)
                {
                    // Uses the untrimmed text, whereas SaveContentBag and ValidateInput trim it.
                    var key = mLicenseKey.Text;
                    if (WizardDialog.LicenseController.IsEvaluationKey(key)
                        || WizardDialog.LicenseController.IsTrialExtender(key))
                    {
                        return "SelectMethod";
                    }

                    return "UserInfo";
                }
                else
                {
                    return null;
                }
            }
        }

        public EnterLicenseCodePage()
        {
            InitializeComponent();

            // Subscribed in code so that keyboard focus on the key box switches the selection to
            // the license option.
            mLicenseKey.IsKeyboardFocusedChanged += mLicenseKey_IsKeyboardFocusedChanged;
        }

        public override bool IsNextEnabled()
        {
            return mLicenseOption.IsChecked == true;
        }

        public override bool IsFinishEnabled()
        {
            if (mTrialOption.IsChecked == true)
            {
                return true;
            }

            return mFreeReviewOption.IsChecked == true;
        }

        public override void LoadContentBag()
        {
            var licenseKey = (string)WizardDialog.Bag.TryGetProperty(new TELTATRO.CoreKit.PropertyPath("LicenseKey"), string.Empty);
            mLicenseKey.Text = licenseKey;

            // A saved key preselects the license option. An empty one leaves the radio buttons
            // alone, and WizardPageControl_Loaded may still change them.
            if (!string.IsNullOrEmpty(licenseKey))
            {
                mLicenseOption.IsChecked = true;
            }
        }

        public override void SaveContentBag()
        {
            if (mLicenseOption.IsChecked == true)
            {
                WizardDialog.Bag["LicenseKey"] = mLicenseKey.Text.Trim();
            }

            if (mTrialOption.IsChecked == true)
            {
                // The trial flag goes into the bag under the controller's InTrialString name as
                // the text "True".
                WizardDialog.Bag[WizardDialog.LicenseController.InTrialString] = true.ToString();
                WizardDialog.IsInTrial = true;
            }

            // Free review is recorded only for the brand where that option is visible, and this
            // page only ever sets the flag to true.
            if (Branding.Name == Brand.RadStudio)
            {
                if (mFreeReviewOption.IsChecked == true)
                {
                    WizardDialog.InFreeReview = true;
                }
            }

            // NextPage sends evaluation keys past the user info page, so their name and email
            // entries get fixed placeholder values here.
            var key = mLicenseKey.Text.Trim();
            if (WizardDialog.LicenseController.IsEvaluationKey(key))
            {
                WizardDialog.Bag["FirstName"] = "evaluationuser";
                WizardDialog.Bag["LastName"] = "evaluationuser";
                WizardDialog.Bag["EmailAddress"] = "evaluationuser";
            }
        }

        public override bool ValidateInput()
        {
            // Only the license option is verified; trial and free review pass unconditionally.
            if (mLicenseOption.IsChecked == true)
            {
                var key = mLicenseKey.Text.Trim();
                var verifyLicenseKey = WizardDialog.LicenseController.VerifyUserKey(key);
                if (verifyLicenseKey == false)
                {
                    MessageBox.Show(S.Get(69, "Please enter a valid license key"), S.Get(287, "License Key"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // Set only on success; this page doesn't reset it if the key is later changed.
                WizardDialog.IsLicenseOk = true;
            }

            return true;
        }

        private void WizardPageControl_Initialized(object sender, EventArgs e)
        {
            mTrialWarningText.Text = string.Empty;

            // Both sales links bind IsEnabled to the trial option's IsChecked, so they are
            // clickable only while the trial is selected. A null IsChecked maps to false.
            var binding = new Binding();
            binding.ElementName = "mTrialOption";
            binding.Path = new System.Windows.PropertyPath("IsChecked");
            binding.TargetNullValue = false;

            var msg = Strings.RequestQuote + " ";
            var emailAddress = Strings.SalesEmail;
            var link = new Hyperlink(new Run(emailAddress));
            link.NavigateUri = new Uri("mailto:" + emailAddress);
            link.RequestNavigate += link_RequestNavigate;
            BindingOperations.SetBinding(link, Hyperlink.IsEnabledProperty, binding);

            mSalesText.Text = string.Empty;
            mSalesText.Inlines.Add(new Run(msg));
            mSalesText.Inlines.Add(link);

            msg = Strings.PurchaseOnline + " ";
            var link2 = new Hyperlink(new Run("vendor.example"));
            // The purchase link carries the current brand's product code as a query parameter.
            link2.NavigateUri = new Uri("https://activation.vendor.example/websiteintegration/purchase?product=" + Branding.GetProductCodeForBrand(Branding.Name));
            link2.RequestNavigate += link_RequestNavigate;
            BindingOperations.SetBinding(link2, Hyperlink.IsEnabledProperty, binding);

            mPurchaseText.Text = string.Empty;
            mPurchaseText.Inlines.Add(new Run(msg));
            mPurchaseText.Inlines.Add(link2);

            // Hidden, unlike Collapsed, still reserves the option's layout space.
            if (Branding.Name == Brand.RadStudio)
            {
                mFreeReviewOption.Visibility = Visibility.Visible;
            }
            else
            {
                mFreeReviewOption.Visibility = Visibility.Hidden;
            }
        }

        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {
            // With fewer than one day left, the trial option is disabled, the license option is
            // forced on, and the days text shows "0" even for negative values.
            if (WizardDialog.LicenseController.TrialDaysLeft < 1)
            {
                mTrialOption.Content = S.Get(233, "Your trial has expired");
                mTrialOption.IsChecked = false;
                mTrialOption.IsEnabled = false;
                mLicenseOption.IsChecked = true;
                mTrialDaysLeftText.Text = "0";
            }
            else
            {
                // A fresh start with no key and no earlier trial defaults to the trial. Otherwise
                // the option follows WasInTrial, so a key loaded from the bag with WasInTrial
                // false leaves the trial unchecked.
                if (string.IsNullOrEmpty(mLicenseKey.Text) && (WizardDialog.LicenseController.WasInTrial == false))
                {
                    mTrialOption.IsChecked = true;
                }
                else
                {
                    mTrialOption.IsChecked = WizardDialog.LicenseController.WasInTrial;
                }

                mTrialDaysLeftText.Text = WizardDialog.LicenseController.TrialDaysLeft.ToString();
            }
            mTrialWarningText.Text = WizardDialog.LicenseController.TrialLimitations;

            if (Branding.Name == Brand.RadStudio)
            {
                mFreeReviewWarningText.Text = WizardDialog.LicenseController.FreeReviewLimitations;
            }
        }

        private void mLicensePurchase_Click(object sender, RoutedEventArgs e)
        {
            WizardDialog.LicenseController.PurchaseLicenseKey(PurchaseMessageType.None);
        }

        private void mLicenseKey_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This check on the raw text only switches the valid and invalid icons. ValidateInput
            // separately calls the controller's VerifyUserKey on the trimmed key.
            if (LicenseKey.VerifyLicenseKey(mLicenseKey.Text))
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
            // NewValue arrives as object. The guarded cast leaves newValue null for a non-bool
            // value, and then nothing happens.
            bool? newValue = null;
            try
            {
                newValue = (bool)e.NewValue;
            }
            catch
            { }

            if (newValue == true)
            {
                // Acts only on focus gain; losing focus never unchecks anything.
                if (mLicenseOption.IsChecked != true)
                {
                    mLicenseOption.IsChecked = true;
                }
            }
        }

        private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the system's default handler open the mailto or web URI.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
