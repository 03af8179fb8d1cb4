/*
 * A wizard page where the user chooses between activating over the internet (optionally through a
 * proxy) and activating manually. NextPage turns that choice into the key of the next page.
 * LoadContentBag restores the choice from the shared WizardDialog.Bag, and SaveContentBag writes
 * it back as plain strings. The Initialized handler builds the manual-activation header, including
 * a mail link. The Loaded handler fills the manual-activation fields with the product version, the
 * license key cached by LoadContentBag, and the machine fingerprint.
 */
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
    /// Interaction logic for PluginEnterActivationMethodPage.xaml
    /// </summary>
    public partial class PluginEnterActivationMethodPage : PluginWizardPageControl
    {
        #region Fields

        /// <summary>
        /// License key read from the bag in LoadContentBag. UserControl_Loaded copies whatever
        /// value was last stored here into the manual-activation license field.
        /// </summary>
        private string mLicenseKey;

        #endregion

        #region Properties

        /// <summary>
        /// Internet activation goes to "Proxy" when the proxy box is ticked and to
        /// "ActivateProduct" otherwise. Manual activation goes to "ActivationCode". If neither
        /// radio button is checked, the result is null.
        /// </summary>
        public override string NextPage
        {
            get
            {
                // A null IsChecked counts as unchecked because of GetValueOrDefault. The same
                // applies to every other IsChecked read on this page.
                if (this.mInternetActivationOption.IsChecked.GetValueOrDefault())
                {
                    if (this.mUseProxyOption.IsChecked.GetValueOrDefault())
                    {
                        return "Proxy";
                    }
                    else
                    {
                        return "ActivateProduct";
                    }
                }
                else if (this.mManualActivationOption.IsChecked.GetValueOrDefault())
                {
                    return "ActivationCode";
                }
                else
                {
                    return null;
                }
            }
        }

        #endregion

        #region Constructors

        public PluginEnterActivationMethodPage()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Base Method Overrides

        public override bool IsNextEnabled()
        {
            return (this.mInternetActivationOption.IsChecked.GetValueOrDefault() ||
                this.mManualActivationOption.IsChecked.GetValueOrDefault());
        }


        /// <summary>
        /// Uses the same condition as IsNextEnabled, so validation passes exactly when one of the
        /// two activation options is selected.
        /// </summary>
        public override bool ValidateInput()
        {
            return (this.mInternetActivationOption.IsChecked.GetValueOrDefault() ||
                   this.mManualActivationOption.IsChecked.GetValueOrDefault());
        }


        public override void LoadContentBag()
        {
            this.mLicenseKey = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("LicenseKey"), string.Empty);
            // Trial-extender keys force internet activation. The early return skips the stored
            // method and proxy flag, so the proxy box keeps its current state.
            if (WizardDialog.LicenseController.IsTrialExtender(this.mLicenseKey))
            {
                this.mInternetActivationOption.IsChecked = true;
                return;
            }

            string method = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ActivationMethod"), "Internet");
            // A stored method other than "Internet" or "Phone" leaves both radio buttons as they
            // are.
            if (method == "Internet")
            {
                string useProxy = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("UseProxyConnection"), "false");
                bool proxyValue = false;
                // If parsing fails, proxyValue stays false. "True" or "true" parse, but something
                // like "yes" leaves the proxy box unticked.
                bool.TryParse(useProxy, out proxyValue);

                this.mInternetActivationOption.IsChecked = true;
                this.mUseProxyOption.IsChecked = proxyValue;
            }
            else if (method == "Phone")
            {
                this.mManualActivationOption.IsChecked = true;
            }
        }

        public override void SaveContentBag()
        {
            // "Internet" is written even when no option is checked. Only a checked manual option
            // changes the value to "Phone".
            string method = "Internet";
            if (this.mManualActivationOption.IsChecked.GetValueOrDefault())
            {
                method = "Phone";
            }
            WizardDialog.Bag["ActivationMethod"] = method;

            // The proxy flag is saved only for internet activation. Choosing manual leaves any
            // earlier "UseProxyConnection" value in the bag. bool.ToString writes "True" or
            // "False", which bool.TryParse in LoadContentBag reads back.
            if (this.mInternetActivationOption.IsChecked.GetValueOrDefault())
            {
                WizardDialog.Bag["UseProxyConnection"] = this.mUseProxyOption.IsChecked.GetValueOrDefault().ToString();
            }
        }
        #endregion


        #region Event Handlers


        private void UserControl_Initialized(object sender, EventArgs e)
        {
            string prefix = S.Get(336, "Copy and paste the information below and email to ");
            string email = "customerservice@vendor.example";
            string suffix = S.Get(337, "Please include the end user's email address.");
            // Makes sure there is a space between the prefix text and the mail link that follows
            // it.
            if (!prefix.EndsWith(" "))
            {
                prefix += " ";
            }

            // Binds the link's IsEnabled to the manual option's IsChecked. TargetNullValue false
            // disables the link when IsChecked is null.
            Binding b = new Binding();
            b.ElementName = nameof(mManualActivationOption);
            b.Path = new System.Windows.PropertyPath(nameof(RadioButton.IsChecked));
            b.TargetNullValue = false;

            // Replaces any inlines set in markup with the prefix, link, line break and bold suffix
            // built here.
            this.mManualActivationHeaderText.Inlines.Clear();
            this.mManualActivationHeaderText.Inlines.Add(new Run(prefix));

            Hyperlink link = new Hyperlink(new Run(email));
            link.NavigateUri = new Uri(string.Format("mailto:{0}", email));
            link.RequestNavigate += link_RequestNavigate;
            BindingOperations.SetBinding(link, UIElement.IsEnabledProperty, b);

            this.mManualActivationHeaderText.Inlines.Add(link);
            this.mManualActivationHeaderText.Inlines.Add(new Run("\n"));
            this.mManualActivationHeaderText.Inlines.Add(new Bold(new Run(suffix)));
        }


        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            this.mManualActivationProductVersion.Text = WizardDialog.LicenseController.Version.ToString();
            this.mManualActivationLicenseCode.Text = this.mLicenseKey;
            this.mManualActivationMachineID.Text = LicenseController.MachineFingerprint;
        }

        private void link_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute true lets the operating system open the mailto URI with its default
            // handler. Marking the event handled stops further processing of the navigation.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        #endregion
    }
}
