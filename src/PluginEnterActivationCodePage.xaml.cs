using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using TELTATRO.WpfKit;
using Microsoft.Win32;
using System;
using System.Windows;

namespace TELTATRO.LicensingWpfKit
{
	/// <summary>
	///     The Interaction logic for the Enter Activation Code page.
	/// </summary>
	public partial class PluginEnterActivationCodePage : PluginWizardPageControl
	{
		/// <summary>
		/// Next always leads to the "End" page; there is no intermediate page after an offline
		/// activation.
		/// </summary>
		public override string NextPage
		{
			get { return "End"; }
		}

		public PluginEnterActivationCodePage()
		{
			InitializeComponent();
		}

		/// <summary>
		///     Logic to determine if the next button is enabled.
		/// </summary>
		public override bool IsNextEnabled()
		{
			// Only checks for non-empty text; the code itself is verified in ValidateInput when
			// Next is clicked.
			return !string.IsNullOrEmpty(mActivationCode.Text);
		}

		/// <summary>
		///     Loads and sets information in the content bag needed to be passed between the pages.
		/// </summary>
		public override void LoadContentBag()
		{
			base.LoadContentBag();

		}

		/// <summary>
		///     Saves information in the content bag needed to be passed between the pages.
		/// </summary>
		public override void SaveContentBag()
		{
			// Trimmed here, while ValidateInput verifies and stores the untrimmed text, so the two
			// can differ by surrounding whitespace.
			WizardDialog.Bag["ActivationCode"] = mActivationCode.Text.Trim();
		}

		/// <summary>
		///     Validate the user input before proceeding to the next page. Called when NextButton is clicked.
		/// </summary>
		/// <returns> True if input validates. </returns>
		public override bool ValidateInput()
		{
			if (string.IsNullOrEmpty(mActivationCode.Text))
			{
				MessageBox.Show(S.Get(209, "Please enter an activation code"), S.Get(67, "Activation Code"),
					MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			// Validate the entered activation code is valid!
			string licenseKeyXml = WizardDialog.Bag.GetString("LicenseKey");
			string email = WizardDialog.Bag.GetString("EmailAddress");
			string actCode = mActivationCode.Text;

			// Verification is offline and bound to this machine's fingerprint, the bag's license
			// key and email, and the product's major and minor version; a code made for another
			// machine or version fails here.
			if (
				!WizardDialog.LicenseController.VerifyActivationCodeOffline(actCode, licenseKeyXml, LicenseController.MachineFingerprint,
					email, WizardDialog.LicenseController.ProductCode, WizardDialog.LicenseController.Version.Major, WizardDialog.LicenseController.Version.Minor))
			{
				MessageBox.Show(S.Get(71, "Please enter a valid activation code"), S.Get(67, "Activation Code"),
					MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			// Nothing is written to the data file until verification has passed, so a rejected
			// code leaves the stored activation unchanged.
			WizardDialog.LicenseController.DataFile.ActivationCodeXml = mActivationCode.Text;
			WizardDialog.LicenseController.LastActivation = DateTime.Now;

			// For evaluation keys the online check counter restarts at zero after a successful
			// manual activation.
			if (LicenseKey.IsEvaluationKey(licenseKeyXml))
			{
				// Reset the online activation checks
				WizardDialog.LicenseController.DataFile.EvaluationOnlineActivationChecks = 0;
			}

			WizardDialog.LicenseController.DataFile.ActivationDate = DateTime.Now;
			// Runs last, so values in the bag are applied after the fields set above.
			WizardDialog.LicenseController.DataFile.SetFromPropertyBag(WizardDialog.Bag);
			return true;
		}

		private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Triggered when page is being viewed.

		}

		private void mLoadActivationCode_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.DefaultExt = ".txt";
			dlg.Filter = "Text Files (.txt)|*.txt";
			dlg.Title = S.Get(262, "Select Activation Code File");

			if (dlg.ShowDialog(WizardDialog) == true)
			{
				// An empty or unreadable file leaves the current text as it is.
				string activationCode = FileSystem.Shared.TryReadStringFromDisk(new Url(dlg.FileName));
				if (!string.IsNullOrEmpty(activationCode))
				{
					mActivationCode.Text = activationCode.Trim();
				}
			}
		}


	}
}
