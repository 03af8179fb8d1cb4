/*
 * Wizard page that collects proxy server settings: address, port, and optional authentication
 * credentials. LoadContentBag copies string values from the wizard's shared Bag into the controls.
 * SaveContentBag writes the trimmed control values back under the same keys. ValidateInput rejects
 * the page with a message box at the first missing or invalid entry. The two flags travel through
 * the bag as text and are parsed on load.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PropertyPath = TELTATRO.CoreKit.PropertyPath;

namespace TELTATRO.LicensingWpfKit
{
    /// <summary>
    /// Interaction logic for EnterProxyInformationPage.xaml
    /// </summary>
    public partial class EnterProxyInformationPage : WizardPageControl
    {
        /// <summary>
        /// Names the page the wizard moves to after this one, which for the proxy step is always
        /// product activation.
        /// </summary>
        public override string NextPage
        {
            get
            {
                return "ActivateProduct";
            }
        }

        public EnterProxyInformationPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Next is never disabled here; incomplete input is caught by ValidateInput instead.
        /// </summary>
        public override bool IsNextEnabled()
        {
            return true;
        }

        public override void LoadContentBag()
        {
            // Each setting is read with a fallback for a missing key: empty text for the fields,
            // and "false" for the two flags so they parse to unchecked.
            string proxyAddress = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyAddress"), string.Empty);
            string proxyPort = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyPort"), string.Empty);

            string enableAuthentication = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyEnableAuthentication"), "false");
            string authenticationUsername = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyUsername"), string.Empty);
            string authenticationPassword = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyPassword"), string.Empty);
            string saveCredentials = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("SaveCredentials"), "false");

            mProxyServerAddress.Text = proxyAddress;
            mProxyServerPort.Text = proxyPort;

            // TryParse ignores case and leaves the result false on unparsable text. So the "True"
            // written by SaveContentBag reads back as checked, while an empty or garbled value
            // becomes unchecked.
            bool enableAuthenticationParsed = false;
            bool.TryParse(enableAuthentication, out enableAuthenticationParsed);
            mEnableAuthentication.IsChecked = enableAuthenticationParsed;

            mAuthenticationUsername.Text = authenticationUsername;
            mAuthenticationPassword.Password = authenticationPassword;

            bool saveCredentialsParsed = false;
            bool.TryParse(saveCredentials, out saveCredentialsParsed);
            mAuthenticationSaveCredentials.IsChecked = saveCredentialsParsed;
        }

        public override void SaveContentBag()
        {
            WizardDialog.Bag["ProxyAddress"] = mProxyServerAddress.Text.Trim();
            WizardDialog.Bag["ProxyPort"] = mProxyServerPort.Text.Trim();
            // GetValueOrDefault maps an indeterminate (null) checkbox to false, and bool.ToString
            // stores "True" or "False", the text LoadContentBag parses.
            WizardDialog.Bag["ProxyEnableAuthentication"] = mEnableAuthentication.IsChecked.GetValueOrDefault().ToString();

            // Credentials are written only when authentication is on; otherwise any username,
            // password and save flag already in the bag stay as they were.
            if (mEnableAuthentication.IsChecked.GetValueOrDefault())
            {
                WizardDialog.Bag["ProxyUsername"] = mAuthenticationUsername.Text.Trim();
                // The password is stored as typed, without trimming, so leading or trailing spaces
                // remain part of it.
                WizardDialog.Bag["ProxyPassword"] = mAuthenticationPassword.Password;
                WizardDialog.Bag["SaveCredentials"] = mAuthenticationSaveCredentials.IsChecked.GetValueOrDefault().ToString();
            }
        }

        public override bool ValidateInput()
        {
            // Checks run in order and stop at the first failure, so the user sees one message per
            // attempt; an address of only spaces counts as empty.
            if (string.IsNullOrEmpty(mProxyServerAddress.Text.Trim()))
            {
                MessageBox.Show(S.Get(234, "Enter the proxy server address."), S.Get(235, "Proxy Settings Error"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // The trimmed port text must pass the integer validator; a failure shows the port
            // message and blocks the page.
            if (!new TELTATRO.AppKit.IntegerValidator("Port", false).TryValidate(mProxyServerPort.Text.Trim()))
            {
                MessageBox.Show(S.Get(236, "Enter a proxy server port."), S.Get(235, "Proxy Settings Error"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Username and password are required only when authentication is checked, matching
            // what SaveContentBag writes.
            if (mEnableAuthentication.IsChecked.GetValueOrDefault())
            {
                if (string.IsNullOrEmpty(mAuthenticationUsername.Text.Trim()))
                {
                    MessageBox.Show(S.Get(237, "Enter a user name for the proxy server."), S.Get(235, "Proxy Settings Error"),
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // Unlike the username, the password is not trimmed, so a password made only of
                // spaces passes this check.
                if (string.IsNullOrEmpty(mAuthenticationPassword.Password))
                {
                    MessageBox.Show(S.Get(238, "Enter a password for the proxy server."), S.Get(235, "Proxy Settings Error"),
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        private void WizardPageControl_Initialized(object sender, EventArgs e)
        {

        }

        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
