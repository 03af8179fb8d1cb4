/*
 * A wizard page that collects the proxy address, port and optional authentication credentials. It
 * always leads to "ActivateProduct". LoadContentBag fills the controls from string values in
 * WizardDialog.Bag, falling back to empty or "false". SaveContentBag writes trimmed values back,
 * and ValidateInput requires an address, a port accepted by an IntegerValidator, and credentials
 * when authentication is enabled.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.WpfKit;
using System.Windows;
using PropertyPath = TELTATRO.CoreKit.PropertyPath;


namespace TELTATRO.LicensingWpfKit
{

    /// <summary>
    /// Interaction logic for PluginEnterProxyInformationPage.xaml
    /// </summary>
    public partial class PluginEnterProxyInformationPage : PluginWizardPageControl
    {

        public override string NextPage
        {
            // The only destination, reached whether or not authentication is used.
            get { return "ActivateProduct"; }
        }


        public PluginEnterProxyInformationPage()
        {
            this.InitializeComponent();
        }


        #region Base Class Overrides


        public override bool IsNextEnabled()
        {
            // Next is always enabled. ValidateInput is what blocks incomplete proxy settings.
            return true;
        }


        public override void LoadContentBag()
        {
            string address = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyAddress"), string.Empty);
            string port = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyPort"), string.Empty);
            string enableAuthentication = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyEnableAuthentication"), "false");
            string username = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyUsername"), string.Empty);
            string password = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("ProxyPassword"), string.Empty);
            string saveCredentials = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("SaveCredentials"), "false");

            this.mProxyServerAddress.Text = address;
            this.mProxyServerPort.Text = port;

            bool enableProxyAuth = false;
            // Unparsable text leaves authentication off. "True" and "true" turn it on.
            bool.TryParse(enableAuthentication, out enableProxyAuth);
            this.mEnableAuthentication.IsChecked = enableProxyAuth;

            this.mAuthenticationUsername.Text = username;
            this.mAuthenticationPassword.Password = password;

            bool saveProxyCreds = false;
            // Same fallback as above: anything bool.TryParse rejects leaves the save-credentials
            // box unticked.
            bool.TryParse(saveCredentials, out saveProxyCreds);
            this.mAuthenticationSaveCredentials.IsChecked = saveProxyCreds;
        }


        public override void SaveContentBag()
        {
            // Address and port are always saved, trimmed, even when empty.
            WizardDialog.Bag["ProxyAddress"] = this.mProxyServerAddress.Text.Trim();
            WizardDialog.Bag["ProxyPort"] = this.mProxyServerPort.Text.Trim();
            WizardDialog.Bag["ProxyEnableAuthentication"] = mEnableAuthentication.IsChecked.GetValueOrDefault().ToString();

            // Username, password and the save-credentials flag are written only with
            // authentication enabled. Otherwise any earlier values stay in the bag.
            if (mEnableAuthentication.IsChecked.GetValueOrDefault())
            {
                WizardDialog.Bag["ProxyUsername"] = this.mAuthenticationUsername.Text.Trim();
                // The password is stored as typed, without trimming, so leading or trailing spaces
                // are kept.
                WizardDialog.Bag["ProxyPassword"] = this.mAuthenticationPassword.Password;
                WizardDialog.Bag["SaveCredentials"] = mAuthenticationSaveCredentials.IsChecked.GetValueOrDefault().ToString();
            }
        }


        public override bool ValidateInput()
        {
            // Checks run in order, and the first failure shows its message and returns false, so
            // the user sees one error at a time.
            if (string.IsNullOrEmpty(mProxyServerAddress.Text.Trim()))
            {
                MessageBox.Show(S.Get(234, "Enter the proxy server address."), S.Get(235, "Proxy Settings Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            var portValidator = new IntegerValidator("Port", false);
            // The port is trimmed before validation. Any text the validator rejects stops the
            // wizard with the port message.
            if (portValidator.TryValidate(mProxyServerPort.Text.Trim()) == false)
            {
                MessageBox.Show(S.Get(236, "Enter a proxy server port."), S.Get(235, "Proxy Settings Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (mEnableAuthentication.IsChecked.GetValueOrDefault())
            {
                if (string.IsNullOrEmpty(mAuthenticationUsername.Text.Trim()))
                {
                    MessageBox.Show(S.Get(237, "Enter a user name for the proxy server."), S.Get(235, "Proxy Settings Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }

                // The password is checked untrimmed, so a password made only of spaces passes.
                if (string.IsNullOrEmpty(mAuthenticationPassword.Password))
                {
                    MessageBox.Show(S.Get(238, "Enter a password for the proxy server."), S.Get(235, "Proxy Settings Error"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            return true;
        }

        #endregion


        #region Internal Methods


        /// <summary>
        /// Empty handlers. The controls are filled only by LoadContentBag.
        /// </summary>
        private void WizardPageControl_Initialized(object sender, System.EventArgs e)
        {
        }


        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }




}
