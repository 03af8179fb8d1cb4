using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using TELTATRO.WpfKit;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;

namespace TELTATRO.LicensingWpfKit
{
	/// <summary>
	///     Page of the Activation Wizard that is used to activate the product.
	/// </summary>
	public partial class PluginActivateProductPage : PluginWizardPageControl
	{
		/// <summary>
		/// GoNext from ProcessActivationStatus leads to the "End" page.
		/// </summary>
		public override string NextPage
		{
			get { return "End"; }
		}

		/// <summary>
		///     The result of the activation request.
		///     Stays null if the activation request did not return a result.
		/// </summary>
		private AppActivation mActivationStatus;

		/// <summary>
		///     If not null, will indicate an exception occurred during activation.
		/// </summary>
		private Exception mActivationException;

		/// <summary>
		///     Determines if an activation is in-progress.
		///     We start in "active" mode and disable the Back button.
		/// </summary>
		private bool mInActivation = true;

		public PluginActivateProductPage()
		{
			InitializeComponent();

		}

		public override bool IsBackEnabled()
		{
			// Back stays disabled while the request runs, so the user cannot leave mid-activation.
			if (mInActivation)
				return false;

			// After a finished attempt, Back is allowed only when there is no result or the result
			// was not a success.
			if (mActivationStatus == null || (mActivationStatus.Status != ActivationStatusCode.Success &&
				mActivationStatus.Status != ActivationStatusCode.TrialCodeSuccess))
				return true;

			return false;
		}

		public override bool IsNextEnabled()
		{
			// Next is never enabled; on success the page moves on by itself through
			// WizardDialog.GoNext.
			return false;
		}

		public override void LoadContentBag()
		{
		}

		/// <summary>
		///     Saves information in the content bag needed to be passed between the pages.
		/// </summary>
		public override void SaveContentBag()
		{
		}

		/// <summary>
		///     Validate the user input before proceeding to the next page. Called when NextButton is clicked.
		/// </summary>
		/// <returns> True if input validates. </returns>
		public override bool ValidateInput()
		{
			// We can change pages if a background activation is not in progress
			if (WizardDialog.IsActivated)
				return true;

			// Leaving the page is refused while the background request is running.
			return !mInActivation;
		}

		private void WizardPageControl_Initialized(object sender, EventArgs e)
		{

		}

		private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Show the progress erg wheel
			mProgress.Visibility = Visibility.Visible;

			// A new activation request starts every time the page loads, including when the user
			// returns to it.
			StartBackgroundTask();
		}

		/// <summary>
		/// Initializes and starts the background task used to activate the product.
		/// </summary>
		private void StartBackgroundTask()
		{
			// The fields are reset first so a result or exception from an earlier attempt cannot
			// be seen by this one.
			mInActivation = true; // disable Back button
			mActivationStatus = null;
			mActivationException = null;

			// Start the background task using TPL continuation syntax. The continuation runs on the UI thread.
			Task.Factory.StartNew(() => ActivateProduct()).ContinueWith(_ => this.OnBackgroundTaskFinished(),
				System.Threading.CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		///     Event method called when the background task is finished.
		/// </summary>
		private void OnBackgroundTaskFinished()
		{
			// mInActivation is cleared in finally so that an exception in processing cannot leave
			// Back disabled forever.
			try
			{
				this.ProcessActivationStatus();
			}
			finally
			{
				mInActivation = false;

				// Reset the activation status, if activation failed since we will
				// need to reactivate anyway.
				if (!WizardDialog.IsActivated)
				{
					// A failed result is dropped so that Back becomes enabled through the null
					// check in IsBackEnabled.
					mActivationStatus = null;
				}
			}
		}

		/// <summary>
		///     This method runs in the background thread and will perform the activation.
		/// </summary>
		private void ActivateProduct()
		{
			// Runs on a worker thread; every exception is caught and stored, and the task itself
			// never faults.
			try
			{
				// Get the license key
				string licenseKey = WizardDialog.Bag.GetString("LicenseKey");

				// Get the email address \ login
				string emailAddress = WizardDialog.Bag.GetString("EmailAddress");

				// The first name associated with the license key
				string firstName = WizardDialog.Bag.GetString("FirstName");

				// The last name associated with the license key
				string lastName = WizardDialog.Bag.GetString("LastName");

				// Get the IP address
				string ipAddress = NetworkHelpers.GetIPAddress();

				// Get the machine name
				string machineName = Environment.MachineName;

				// Get the machine fingerprint
				string machineFingerprint = LicenseController.MachineFingerprint;

				// Get the current network domain, if any
				string domainName = NetworkHelpers.GetNetworkDomainName();

				// Get product
				string productCode = WizardDialog.LicenseController.ProductCode;

				// Get version
				UpdateVersion version = new UpdateVersion(WizardDialog.LicenseController.Version);

				bool useProxyConnection = WizardDialog.Bag.GetBoolean("UseProxyConnection", false);
				WebProxy proxy = null;

				// Create the proxy used by the activation client, if requested
				if (useProxyConnection)
				{
					string proxyAddress = WizardDialog.Bag.GetString("ProxyAddress");
					string port = WizardDialog.Bag.GetString("ProxyPort");
					bool useCredentials = WizardDialog.Bag.GetBoolean("ProxyEnableAuthentication", false);

					string username = null;
					string password = null;

					int portNumber = 80;
					// A missing or non-numeric port falls back to 80, for example "abc" gives port
					// 80.
					if (!int.TryParse(port, out portNumber))
						portNumber = 80;

					proxy = new WebProxy(proxyAddress, portNumber);
					if (useCredentials)
					{
						username = WizardDialog.Bag.GetString("ProxyUsername");
						password = WizardDialog.Bag.GetString("ProxyPassword");

						proxy.Credentials = new NetworkCredential(username, password);
					}
				}

				// Create a client to the activation service
				using (ActivationClient client = new ActivationClient(WizardDialog.LicenseController.ServiceClient.Path, proxy))
				{
					// Use .Result to call the Async method synchronously. This is fine because it is running on the background task.
					mActivationStatus = client.ActivateProduct(licenseKey, productCode, version, machineFingerprint,
							machineName, domainName, emailAddress, firstName, lastName, ipAddress,
							ActivationCode.CurrentActivationRequestVersion).Result;
				}

				// Reinitialize the client to use the proxy that was just used
				if (proxy != null)
				{
					// Only after the request succeeds without throwing does the shared service
					// client switch to this proxy, so a failing proxy is not kept.
					WizardDialog.LicenseController.ServiceClient.ReinitializeClient(proxy);
				}
			}
			catch (Exception ex)
			{
				// This exception is not shown; ProcessActivationStatus sees a null result and
				// reports a generic network failure.
				mActivationException = ex;
			}
		}

		/// <summary>
		///     Performs activation logic to present activation code.
		/// </summary>
		/// <remarks>
		///     Important: If the activation code fails verification, the license key is NOT stored, and the product
		///     will be in trial mode on the next run.
		/// </remarks>
		private void ProcessActivationStatus()
		{
			// Runs on the UI thread through the continuation scheduler, so controls may be touched
			// here.
			mInActivation = false;
			mProgress.Visibility = Visibility.Hidden;

			if (mActivationStatus == null) // activate product?
			{
				// No activation result was received
				string message = S.Get(313, "Failed to activate product. The problem could be network related, please try again later. You can run the product in trial mode until you are able to activate.");
				// WebException is passed only to choose the generic error dialog rather than the
				// expiry dialog.
				ShowLicenseErrorDialog(message, ActivationStatusCode.WebException);
				return;
			}

			if (mActivationStatus.Status != ActivationStatusCode.Success &&
				mActivationStatus.Status != ActivationStatusCode.TrialCodeSuccess)
			{
				// Any status other than the two success codes marks the license as not OK before
				// the error is shown.
				WizardDialog.IsLicenseOk = false;

				// Failed activation - too few installs etc.
				string errorMessage = WizardDialog.LicenseController.GetActivationErrorMessage(mActivationStatus.Status);

				// Display the error message that occurred
				ShowLicenseErrorDialog(errorMessage, mActivationStatus.Status);
				return;
			}

			// Must be a trial code (which usually gets extended)
			if (mActivationStatus.Status == ActivationStatusCode.TrialCodeSuccess)
			{
				WizardDialog.IsLicenseOk = true;
				WizardDialog.IsInTrial = true;

				// A trial success only resets the trial values with the server's expiry date; no
				// activation code is verified or stored.
				WizardDialog.LicenseController.ResetTrialKeyValues(mActivationStatus.ExpiredDate);
				
				// Move to next page
				WizardDialog.GoNext();
				return;
			}

			// Verify the activation code
			string licenseKeyXml = WizardDialog.Bag.GetString("LicenseKey");
			string email = WizardDialog.Bag.GetString("EmailAddress");
			string productCode = WizardDialog.LicenseController.ProductCode;

			string activationCodeXml = mActivationStatus.ActivationCode;

			// The server's code is checked locally against this machine, key, email and version;
			// if that fails nothing is stored.
			if (
				!WizardDialog.LicenseController.VerifyActivationCode(activationCodeXml, licenseKeyXml, LicenseController.MachineFingerprint,
					email, productCode, WizardDialog.LicenseController.Version.Major, WizardDialog.LicenseController.Version.Minor))
			{
				// If the activation code returned from app server doesn't verify, we will NOT store the license key

				// Possible problems could be tampering activation code
				// Assembly version doesn't match activation code assembly version
				string message = S.Get(307, "Received an activation code from vendor.example but the code is not correct.");
				ShowLicenseErrorDialog(message, ActivationStatusCode.ActivationCodeInvalid);
				return;
			}

			// Set some extra member variables before we write the file
			WizardDialog.LicenseController.DataFile.LicenseKey = licenseKeyXml;
			// The key and code are stored only after verification, so a bad reply leaves the
			// product unactivated.
			WizardDialog.LicenseController.DataFile.ActivationCodeXml = mActivationStatus.ActivationCode;

			// Support the WarnSubscriptionDaysLeft flag sent back when someone is on a subscription
			if (mActivationStatus.WarnSubscriptionDaysLeft.HasValue)
			{
				WizardDialog.LicenseController.DataFile.WarnSubscriptionDaysLeft = mActivationStatus.WarnSubscriptionDaysLeft;
			}

			if (mActivationStatus.EvaluationOnlineActivationChecks.HasValue)
			{
				WizardDialog.LicenseController.DataFile.EvaluationOnlineActivationChecks = mActivationStatus.EvaluationOnlineActivationChecks;
				// The online activation counter starts at 1 because this activation counts as the
				// first check.
				WizardDialog.LicenseController.DataFile.EvaluationOnlineActivationCount = 1;
			}

			WizardDialog.LicenseController.DataFile.ActivationDate = DateTime.Now;
			// Set before GoNext so that ValidateInput lets the wizard leave the page even if
			// mInActivation were still set.
			WizardDialog.IsActivated = true;
			WizardDialog.LicenseController.InTrial = false;

			// Move to next page
			WizardDialog.GoNext();
		}

		/// <summary>
		/// Show a dialog the user can use to continue.
		/// </summary>
		private void ShowLicenseErrorDialog(string errorMessage, ActivationStatusCode status)
		{
			// Only the two expiry statuses get the purchase dialog; every other status uses the
			// generic license error dialog.
			if (status == ActivationStatusCode.EvaluationExpired ||
				status == ActivationStatusCode.SubscriptionExpired)
			{

				using (SubscriptionExpiringDialog dialog = new SubscriptionExpiringDialog())
				{
					dialog.InitLocalizedStrings();

					PurchaseMessageType purchaseMessageType = PurchaseMessageType.Default;

					// Set subscription / evaluation expired
					if (status == ActivationStatusCode.SubscriptionExpired)
					{
						dialog.SetExpiredStrings(true);
						dialog.Message = string.Format(S.Get(325, "Your subscription license key for {0} has expired. \n\nTo purchase a new subscription, click Buy Now or contact Sales: \n\n\t+1-555-0100 Option 1 \n\tsales@vendor.example"), WizardDialog.LicenseController.ProgramTitle);
						purchaseMessageType = PurchaseMessageType.SubscriptionExpired;
					}
					else if (status == ActivationStatusCode.EvaluationExpired)
					{
						dialog.SetExpiredStrings(false);
						dialog.Message = string.Format(S.Get(326, "Your evaluation license key for {0} has expired. \n\nIf you need more time to evaluate or if you are ready to purchase, click Buy Now or contact Sales: \n\n\t+1-555-0100 Option 1 \n\tsales@vendor.example"), WizardDialog.LicenseController.ProgramTitle);
						purchaseMessageType = PurchaseMessageType.EvaluationExpired;
					}

					dialog.SetClosedString();

					// The expiry dialog is a Windows Forms dialog, so the WPF wizard is wrapped as
					// its Win32 owner.
					System.Windows.Forms.IWin32Window win32 = WpfIntegration.GetWin32Window(WizardDialog);
					dialog.Run(win32);

					if (dialog.BuyNowClicked)
					{
						// Get the license key
						string licenseKey = WizardDialog.Bag.GetString("LicenseKey");

						// The purchase type tells whether the subscription or the evaluation
						// expired.
						WizardDialog.LicenseController.PurchaseLicenseKey(purchaseMessageType, licenseKey);
					}
				}
			}
			else
			{
				using (LicenseErrorDialog dlg = new LicenseErrorDialog())
				{
					dlg.Owner = WizardDialog;
					dlg.Bag = this.WizardDialog.Bag;
					dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
					dlg.ErrorMessage = errorMessage;
					dlg.Code = status;
					dlg.DetailsProvider = WizardDialog.LicenseController;
					dlg.ShowDialog();
				}
			}
		}
	}
}
