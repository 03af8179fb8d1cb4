/*
 * Runs product activation for a wizard page. When the page loads it shows a progress indicator and
 * starts a background task. That task reads the license key, user details and optional proxy
 * settings from the wizard's shared bag and sends them, with machine data, to an activation
 * service. The result is stored in a field and handed back to the UI thread through a
 * continuation, which hides the progress indicator and then shows an error dialog, resets the
 * trial, or verifies and saves the activation code before moving the wizard on. A flag that stays
 * true while the request runs disables Back and blocks validation until the request finishes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using TELTATRO.CoreKit;
using TELTATRO.WpfKit;
using TELTATRO.LicensingKit;
using TELTATRO.AppKit;
using TELTATRO.ActivationCommonKit;

namespace TELTATRO.LicensingWpfKit
{
    /// <summary>
    /// Interaction logic for ActivateProductPage.xaml
    /// </summary>
    public partial class ActivateProductPage : WizardPageControl
    {
        /// <summary>
        /// Result of the last service call. It is null both before a call finishes and when the
        /// call threw, and ProcessActivationStatus treats that as a network failure.
        /// </summary>
        private AppActivation mActivationStatus = null;
        /// <summary>
        /// Set by ActivateProduct when any exception escapes the request, and cleared at each
        /// start.
        /// </summary>
        private Exception mActivationException = null;       
        /// <summary>
        /// Always names the end page. The page never enables Next, so the wizard advances only
        /// through the GoNext calls in ProcessActivationStatus.
        /// </summary>
        public override string NextPage
        {
            get { return "End"; }
        }
        /// <summary>
        /// Starts true, so Back stays disabled and validation fails from construction until the
        /// first background request completes.
        /// </summary>
        private bool mInActivation = true;
        public ActivateProductPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Back is enabled only after the request has finished and there is either no status or a
        /// status that is neither Pass nor ResetTrial. Because OnBackgroundTaskFinished clears the
        /// status unless the wizard is activated, a failed or trial-reset run leaves Back enabled
        /// afterwards.
        /// </summary>
        public override bool IsBackEnabled()
        {
            if(mInActivation)
            {
                return false;
            }
            if ((mActivationStatus == null) || ((mActivationStatus.Status != ActivationStatusCode.Pass) && (mActivationStatus.Status != ActivationStatusCode.ResetTrial)))
            {
                return true;
            }
            return false;
        }

        public override bool IsNextEnabled()
        {
            return false;
        }

        public override void LoadContentBag()
        {
        }

        public override void SaveContentBag()
        {
        }
        /// <summary>
        /// Accepts when the wizard is already activated, and otherwise only after the request has
        /// finished, whatever its outcome.
        /// </summary>
        public override bool ValidateInput()
        {
            if(WizardDialog.IsActivated)
            {
                return true;
            }
            return !mInActivation;
        }

        //-----------------------------------------------------------------------------
        //     Methods
        //-----------------------------------------------------------------------------
        #region Methods

        private void WizardPageControl_Initialized(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Each Loaded event starts a new request.
        /// </summary>
        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {
            mProgress.Visibility = Visibility.Visible;
            StartBackgroundTask();
        }

        private void StartBackgroundTask()
        {
            // Shared state is reset before the worker starts so that results from an earlier run
            // are not read.
            mInActivation = true;
            mActivationStatus = null;
            mActivationException = null;
            Action longWorkAction = new Action(ActivateProduct);
            Task t = Task.Factory.StartNew(longWorkAction);
            // Captured here on the UI thread, because this runs from Loaded, so the continuation
            // also runs on that thread and may touch controls and show dialogs. The continuation
            // runs whether the task completed or faulted, but ActivateProduct catches its own
            // exceptions.
            TaskScheduler currentSynchScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            t.ContinueWith((_) => OnBackgroundTaskFinished(), CancellationToken.None,TaskContinuationOptions.None,currentSynchScheduler);
        }

        private void OnBackgroundTaskFinished()
        {
            try
            {
                ProcessActivationStatus();
            }
            finally
            {
                // Placed in finally so the flag clears even if processing or a dialog throws.
                mInActivation = false;
                // Unless activation fully succeeded, the status is dropped, which lets
                // IsBackEnabled allow going back.
                if(!WizardDialog.IsActivated)
                {
                    mActivationStatus = null;
                }
            }
        }

        /// <summary>
        /// This method runs in background task.
        /// </summary>
        private void ActivateProduct()
        {
            // Everything here, including reading the bag, is wrapped so no exception escapes the
            // task. On failure mActivationStatus stays null.
            try
            {
                string licenseKey = WizardDialog.Bag.GetString("LicenseKey");
                string email = WizardDialog.Bag.GetString("EmailAddress");
                string firstName = WizardDialog.Bag.GetString("FirstName");
                string lastName = WizardDialog.Bag.GetString("LastName");
                string ipAddress = NetworkHelpers.GetIPAddress();
                string machine = Environment.MachineName;
                string fingerprint = LicenseController.MachineFingerprint;
                string domain = NetworkHelpers.GetNetworkDomainName();
                string productCode = Branding.GetProductCodeForBrand(Branding.Name);
                UpdateVersion version = new UpdateVersion(TELTATRO.AppKit.Application.Shared.Version);

                // proxy info
                bool useProxyConnection = WizardDialog.Bag.GetBoolean("UseProxyConnection", false);
                WebProxy proxy = null;
                if (useProxyConnection)
                {
                    string proxyAddress = WizardDialog.Bag.GetString("ProxyAddress");
                    string proxyPortString = WizardDialog.Bag.GetString("ProxyPort");
                    bool proxyUseAuthentication = WizardDialog.Bag.GetBoolean("ProxyEnableAuthentication", false);

                    string proxyUserName = null;
                    string proxyPassword = null;
                    int proxyPortNumber = 80;
                    // The port falls back to 80 when the text does not parse. For example, "8080"
                    // gives 8080, while "", null or "80a" give 80.
                    if (!int.TryParse(proxyPortString, out proxyPortNumber))
                    {
                        proxyPortNumber = 80;
                    }

                    proxy = new WebProxy(proxyAddress, proxyPortNumber);

                    // Credentials are attached only when authentication is enabled; otherwise the
                    // proxy is used without credentials.
                    if (proxyUseAuthentication)
                    {
                        proxyUserName = WizardDialog.Bag.GetString("ProxyUsername");
                        proxyPassword = WizardDialog.Bag.GetString("ProxyPassword");

                        proxy.Credentials = new NetworkCredential(
                            proxyUserName, proxyPassword);
                    }
                }

                // The proxy is null when proxy use is off. The client is disposed once the call
                // returns.
                using (ActivationClient client = new ActivationClient(WizardDialog.LicenseController.ServiceClient.Path, proxy))
                {
                    // Result blocks this background thread until the service answers. A fault
                    // surfaces as an exception and is caught below.
                    mActivationStatus = client.ActivateProduct(licenseKey, productCode, version, 
                        fingerprint, machine, domain, email, firstName, lastName, 
                        ipAddress, ActivationCode.CurrentActivationRequestVersion).Result;
                }

                if (proxy != null)
                {
                    // the proxy may have changed... so to make sure the serviceurl we got back is still good..
                    // reinitialize it
                    WizardDialog.LicenseController.ServiceClient.ReinitializeClient(proxy);
                }
            }
            catch( Exception ex )
            {
                mActivationException = ex;
            }
        }

        /// <summary>
        /// Runs on the UI thread and handles four outcomes. No status shows a generic network error
        /// with code Unknown. Any status other than Pass or ResetTrial clears IsLicenseOk and shows
        /// the controller's message for that code. ResetTrial resets the trial to the returned
        /// expiry date and advances. Pass verifies and stores the activation code, then advances.
        /// </summary>
        private void ProcessActivationStatus()
        {
            mInActivation = false;
            mProgress.Visibility = Visibility.Hidden;
            if( mActivationStatus == null)
            {
                string m = S.Get(313, "Failed to activate product. The problem could be network related, please try again later. You can run the product in trial mode until you are able to activate.");
                ShowLicenseErrorDialog(m, ActivationStatusCode.Unknown);
            }
            else if ((mActivationStatus.Status != ActivationStatusCode.Pass) && (mActivationStatus.Status != ActivationStatusCode.ResetTrial))
            {
                WizardDialog.IsLicenseOk = false;
                String errorMessage = WizardDialog.LicenseController.GetActivationErrorMessage(mActivationStatus.Status);
                ShowLicenseErrorDialog(errorMessage, mActivationStatus.Status);
            }
            else if (mActivationStatus.Status == ActivationStatusCode.ResetTrial)
            {
                WizardDialog.IsLicenseOk = true;
                WizardDialog.IsInTrial = true;
                WizardDialog.LicenseController.ResetTrialKeyValues(mActivationStatus.ExpiredDate);
                WizardDialog.GoNext();
            }
            else
            {
                String licenseKey = WizardDialog.Bag.GetString("LicenseKey");
                String email = WizardDialog.Bag.GetString("EmailAddress");
                string productCode = Branding.GetProductCodeForBrand(Branding.Name);

                // before anything else, make sure that the code is correct
                String activationCode = mActivationStatus.ActivationCode;
                // The returned code is checked against the key, fingerprint, email, product code
                // and major and minor version before anything is saved, so a code that fails
                // leaves the data file untouched.
                if (!WizardDialog.LicenseController.VerifyActivationCode(activationCode, licenseKey, LicenseController.MachineFingerprint, email, productCode,
                    TELTATRO.AppKit.Application.Shared.Version.Major,
                    TELTATRO.AppKit.Application.Shared.Version.Minor))
                {
                    string m = S.Get(307, "Received an activation code from vendor.example but the code is not correct.");
                    ShowLicenseErrorDialog(m, ActivationStatusCode.Error);
                    return;
                }

                WizardDialog.LicenseController.DataFile.LicenseKey = licenseKey;
                WizardDialog.LicenseController.DataFile.ActivationCodeXml = mActivationStatus.ActivationCode;
                // Optional server values overwrite the stored ones only when present. When
                // EvaluationOnlineActivationChecks is present, its counter is also restarted at 1.
                if (mActivationStatus.WarnSubscriptionDaysLeft.HasValue)
                {
                    WizardDialog.LicenseController.DataFile.WarnSubscriptionDaysLeft = mActivationStatus.WarnSubscriptionDaysLeft;
                }

                if (mActivationStatus.EvaluationOnlineActivationChecks.HasValue)
                {
                    WizardDialog.LicenseController.DataFile.EvaluationOnlineActivationChecks = mActivationStatus.EvaluationOnlineActivationChecks;
                    WizardDialog.LicenseController.DataFile.EvaluationOnlineActivationCount = 1;
                }

                // The local clock time is recorded, not a server time.
                WizardDialog.LicenseController.DataFile.ActivationDate = DateTime.Now;

                // Setting IsActivated here keeps the status from being cleared in
                // OnBackgroundTaskFinished and lets ValidateInput pass.
                WizardDialog.IsActivated = true;
                WizardDialog.IsInTrial = false;
                WizardDialog.LicenseController.InTrial = false;
                WizardDialog.GoNext();
            }
        }

        /// <summary>
        /// Trial and Expired codes open a subscription dialog, owned through a Win32 handle of the
        /// wizard, whose Buy Now path starts a purchase for the current key. Every other code opens
        /// the modal license error dialog centred on the wizard, including Unknown and Error from
        /// ProcessActivationStatus.
        /// </summary>
        private void ShowLicenseErrorDialog(string errorMessage, ActivationStatusCode status)
        {
            if ((status == ActivationStatusCode.Trial) || (status == ActivationStatusCode.Expired))
            {
                using (SubscriptionExpiringDialog d = new SubscriptionExpiringDialog())
                {
                    d.InitLocalizedStrings();
                    // Because of the outer check, one of the two branches below always replaces
                    // this default.
                    PurchaseMessageType purchaseMessageType = PurchaseMessageType.General;
                    if (status == ActivationStatusCode.Expired)
                    {
                        d.SetExpiredStrings(true);
                        d.Message = String.Format(S.Get(330, "Your subscription license key for {0} has expired. \n\nTo purchase a new subscription, click Buy Now or contact Sales: \n\n\t+1-555-0100 Option 1 \n\tsales@vendor.example"), GlobalVariables.ProgramTitle);
                        purchaseMessageType = PurchaseMessageType.Expired;
                    }
                    else if (status == ActivationStatusCode.Trial)
                    {
                        d.SetExpiredStrings(false);
                        d.Message = String.Format(S.Get(331, "Your evaluation license key for {0} has expired. \n\nIf you need more time to evaluate or if you are ready to purchase, click Buy Now or contact Sales: \n\n\t+1-555-0100 Option 1 \n\tsales@vendor.example"), GlobalVariables.ProgramTitle);
                        purchaseMessageType = PurchaseMessageType.Trial;
                    }
                    d.SetClosedString();
                    // The subscription dialog is shown with a Win32 owner, so the WPF wizard is
                    // wrapped to supply that handle.
                    System.Windows.Forms.IWin32Window owner = WpfIntegration.GetWin32Window(WizardDialog);
                    d.Run(owner);
                    if (d.BuyNowClicked)
                    {
                        // The key is read from the bag again here rather than passed in, so it is
                        // whatever the wizard currently holds.
                        string licenseKey = WizardDialog.Bag.GetString("LicenseKey");
                        WizardDialog.LicenseController.PurchaseLicenseKey(purchaseMessageType, licenseKey);
                    }
                }
            }
            else
            {
                using (LicenseErrorDialog ld = new LicenseErrorDialog())
                {
                    // Setting the owner and centring on it keeps the modal error dialog tied to
                    // the wizard window, and the dialog receives the same shared bag the wizard
                    // uses.
                    ld.Owner = WizardDialog;
                    ld.Bag = WizardDialog.Bag;
                    ld.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    ld.ErrorMessage = errorMessage;
                    ld.Code = status;
                    ld.DetailsProvider = WizardDialog.LicenseController;
                    ld.ShowDialog();
                }
            }            
        }

        #endregion
    }
}
