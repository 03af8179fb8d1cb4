/*
 * Lets the user choose internet activation, optionally through a proxy, or manual activation, and
 * routes Next to "Proxy", "ActivateProduct" or "ActivationCode". The choice round-trips through
 * the wizard bag as ActivationMethod ("Internet" or "Phone") and UseProxyConnection.
 * Trial-extender keys force internet activation. For the manual option it builds a header whose
 * mail link is enabled only while that option is checked. On load it shows the product version,
 * the license key cached by LoadContentBag and the machine fingerprint.
 */
namespace TELTATRO.LicensingWpfKit
{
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

    public partial class EnterActivationMethodPage : WizardPageControl
    {
        /// <summary>
        /// Set from the bag by LoadContentBag and displayed by UserControl_Loaded.
        /// </summary>
        private string mLicenseKey;

        public override string NextPage
        {
            get
            {
                if (mInternetActivationOption.IsChecked == true)
                {
                    if (mUseProxyOption.IsChecked == true)
                    {
                        return "Proxy";
                    }
                    else
                    {
                        return "ActivateProduct";
                    }
                }
                else if (mManualActivationOption.IsChecked == true)
                {
                    return "ActivationCode";
                }
                else
                {
                    // With neither option checked there is no next page; IsNextEnabled keeps Next
                    // disabled in that case.
                    return null;
                }
            }
        }

        public EnterActivationMethodPage()
        {
            InitializeComponent();
        }

        public override bool IsNextEnabled()
        {
            return mInternetActivationOption.IsChecked == true || mManualActivationOption.IsChecked == true;
        }

        /// <summary>
        /// Either option is accepted without further checks. False only when nothing is selected.
        /// </summary>
        public override bool ValidateInput()
        {
            if (mInternetActivationOption.IsChecked == true)
            {
                return true;
            }
            else if (mManualActivationOption.IsChecked == true)
            {
                return true;
            }

            return false;
        }

        public override void LoadContentBag()
        {
            mLicenseKey = (string)WizardDialog.Bag.TryGetProperty(new TELTATRO.CoreKit.PropertyPath("LicenseKey"), string.Empty);
            // Trial-extender keys skip the saved method and select internet activation; the proxy
            // box keeps its current state.
            if (WizardDialog.LicenseController.IsTrialExtender(mLicenseKey))
            {
                mInternetActivationOption.IsChecked = true;
                return;
            }

            // The method defaults to "Internet". A stored value other than "Internet" or "Phone"
            // changes neither option.
            var activationMethod = (string)WizardDialog.Bag.TryGetProperty(new TELTATRO.CoreKit.PropertyPath("ActivationMethod"), "Internet");
            if (activationMethod == "Internet")
            {
                // The flag is stored as text. If it can't be parsed, TryParse yields false and the
                // proxy box is cleared.
                var useProxy = (string)WizardDialog.Bag.TryGetProperty(new TELTATRO.CoreKit.PropertyPath("UseProxyConnection"), "false");
                bool useProxyValue;
                bool.TryParse(useProxy, out useProxyValue);

                mInternetActivationOption.IsChecked = true;
                mUseProxyOption.IsChecked = useProxyValue;
            }
            else if (activationMethod == "Phone")
            {
                mManualActivationOption.IsChecked = true;
            }
        }

        public override void SaveContentBag()
        {
            // Any state other than manual is saved as "Internet", including when nothing is
            // checked.
            var activationMethod = "Internet";
            if (mManualActivationOption.IsChecked == true)
            {
                activationMethod = "Phone";
            }

            WizardDialog.Bag["ActivationMethod"] = activationMethod;

            // The proxy flag is written only for internet activation, so choosing manual keeps any
            // earlier UseProxyConnection value in the bag.
            if (mInternetActivationOption.IsChecked == true)
            {
                WizardDialog.Bag["UseProxyConnection"] = (mUseProxyOption.IsChecked == true).ToString();
            }
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            var prefix = S.Get(379, "Copy and paste the information below and email to ");
            var emailAddress = "customerservice@vendor.example";
            var postfix = S.Get(380, "Please include the end user's email address.");

            // Guarantees one space between the localized prefix and the link, e.g. a prefix ending
            // in "to" gets a trailing space.
            if (!prefix.EndsWith(" "))
            {
                prefix += " ";
            }

            // Binds the link's IsEnabled to the manual option's IsChecked. TargetNullValue maps a
            // null IsChecked to false, so the link is disabled until manual activation is
            // selected.
            var binding = new Binding();
            binding.ElementName = "mManualActivationOption";
            binding.Path = new System.Windows.PropertyPath("IsChecked");
            binding.TargetNullValue = false;

            mManualActivationHeaderText.Inlines.Clear();
            mManualActivationHeaderText.Inlines.Add(new Run(prefix));
            var link = new Hyperlink(new Run(emailAddress));
            link.NavigateUri = new Uri(string.Format("mailto:{0}", emailAddress));
            link.RequestNavigate += link_RequestNavigate;
            BindingOperations.SetBinding(link, Hyperlink.IsEnabledProperty, binding);
            mManualActivationHeaderText.Inlines.Add(link);
            mManualActivationHeaderText.Inlines.Add(new Run("\n"));
            mManualActivationHeaderText.Inlines.Add(new Bold(new Run(postfix)));
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // These are the details the user copies and sends for manual activation.
            mManualActivationProductVersion.Text = TELTATRO.AppKit.Application.Shared.Version.ToString();
            mManualActivationLicenseCode.Text = mLicenseKey;
            mManualActivationMachineID.Text = LicenseController.MachineFingerprint;
        }

        private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute lets the system's default handler open the mailto URI.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
