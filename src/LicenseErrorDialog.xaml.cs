/*
 * Shows an activation or licensing error with contact text and offers an email report. The caller
 * sets ErrorMessage, Code, and optionally Bag and DetailsProvider before showing the dialog. The
 * email button builds a LicenseErrorModel whose name and email fields prefer a non-empty Bag entry
 * over the DetailsProvider value. A plain-text diagnostic report from GetDetails goes into
 * Details. The dialog closes with true either from Close or after the email dialog returns true.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;

using Newtonsoft.Json;

using TELTATRO.WpfKit;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.LicensingKit;
using TELTATRO.ActivationCommonKit;

namespace TELTATRO.LicensingWpfKit
{
	/// <summary>
	/// Interaction logic for LicenseErrorDialog.xaml
	/// </summary>
	public partial class LicenseErrorDialog : WpfDialog
	{
		/// <summary>
		/// This writes straight to the XAML text block, so it works only after the constructor has
		/// run InitializeComponent.
		/// </summary>
		public string ErrorMessage
		{
			get => ErrorBlock.Text;
			set { ErrorBlock.Text = value; }
		}

		public ActivationStatusCode Code
		{
			get;
			set;
		}

		/// <summary>
		/// Optional. When it is null, every GetModelValue lookup falls back to the DetailsProvider
		/// value.
		/// </summary>
		public PropertyBag Bag
		{
			get;
			set;
		}

		public ILicenseErrorDetailsProvider DetailsProvider
		{
			get;
			set;
		}

		public LicenseErrorDialog()
		{
			InitializeComponent();
			this.HelpSystemCSHID = "";
		}

		#region WpfDialog Override
		protected override void InitializeStrings()
		{
			this.Title = S.Get(288, "Activation/Licensing Error");
			this.ContactUsEmailBlock.Text = S.Get(308, "If you continue to have issues with your product key or activation, please contact Northwind Tools Support at licensing@northwind.example or click the email button below.");
			this.EmailActivation.Content = S.Get(290, "Email Activation Information");
			this.ContactUsPhoneBlock.Text = S.Get(309, "If you are unable to email us for any reason, please contact Northwind Tools via phone: +1-555-010-0199.");
			this.CloseButton.Content = S.Get(292, "Close");
		}
		#endregion

		#region UI Handling
		private void EmailActivation_Click(object sender, RoutedEventArgs e)
		{
			LicenseErrorModel model = new LicenseErrorModel();
			// The ?. yields null when no provider is set, so a field stays null unless Bag
			// supplies it.
			model.FirstName = GetModelValue("FirstName", this.DetailsProvider?.FirstName);
			model.LastName = GetModelValue("LastName", this.DetailsProvider?.LastName);
			model.EmailAddress = GetModelValue("EmailAddress", this.DetailsProvider?.EmailAddress);
			model.ProductTitle = GlobalVariables.ProgramTitle;
			model.Code = this.Code;
			model.Details = GetDetails();
			// Left empty so the user's own comments start blank in the email dialog.
			model.AdditionalDetails = string.Empty;

			// The match is exact and case-sensitive. A field holding "evaluationuser" is cleared,
			// so the email dialog's required-field checks make the user type a real value.
			if (model.FirstName == "evaluationuser")
			{
				model.FirstName = string.Empty;
			}

			if (model.LastName == "evaluationuser")
			{
				model.LastName = string.Empty;
			}

			if (model.EmailAddress == "evaluationuser")
			{
				model.EmailAddress = string.Empty;
			}

			// This dialog closes only if the email dialog reports true. Cancelling the email
			// returns the user here with the error still shown.
			using (LicenseEmailErrorDialog dialog = new LicenseEmailErrorDialog())
			{
				dialog.Model = model;
				dialog.Owner = this;
				dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

				var response = dialog.ShowDialog();
				if (response == true)
				{
					this.DialogResult = true;
				}
			}
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
		}
		#endregion

		#region Helpers
		/// <summary>
		/// Examples: Bag null gives defaultValue. Bag holding "" for the property gives
		/// defaultValue. Bag holding "Ann" gives "Ann". The result is null when both sources are
		/// missing.
		/// </summary>
		private string GetModelValue(string property, string defaultValue)
		{
			string value = null;
			if (this.Bag != null)
			{
				value = this.Bag.GetString(property);
			}

			if (string.IsNullOrEmpty(value))
			{
				value = defaultValue;
			}

			return value;
		}

		private string GetDetails()
		{
			StringBuilder sb = new StringBuilder();

			string key = GetModelValue("LicenseKey", this.DetailsProvider?.LicenseKeyValue);

			// The application name always comes from the entry assembly. The version comes from
			// the shared application when one exists, otherwise from the assembly.
			var executingAssemblyName = Assembly.GetEntryAssembly().GetName();
			var appName = executingAssemblyName.Name;
			var appVersion = AppKit.Application.Shared != null ? AppKit.Application.Shared.ApplicationVersionString : executingAssemblyName.Version.ToString();

			// The plugin section is written only when the provider is a PluginLicenseController.
			// Any other provider, or null, leaves the cast null and skips it.
			PluginLicenseController pluginProvider = this.DetailsProvider as PluginLicenseController;

			// Dashed rules split the report into sections: code, key and machine; optional plugin;
			// application; operating system and runtime.
			sb.AppendLine(this.Code.ToString());
			sb.AppendLine("-----------------------------------------------------");
			sb.AppendLine(string.Format("License Key: {0}", key));
			sb.AppendLine(string.Format("MachineID: {0}", AppKit.Application.Shared.LicenseController.MachineID));
			sb.AppendLine("-----------------------------------------------------");

			if (pluginProvider != null)
			{
				sb.AppendLine(string.Format("Plugin: {0}", pluginProvider.ProgramTitle));
				sb.AppendLine(string.Format("Plugin Version: {0}", pluginProvider.Version));
				sb.AppendLine("-----------------------------------------------------");
			}

			sb.AppendLine(string.Format("Application: {0}", appName));
			sb.AppendLine(string.Format("Application Version: {0}", appVersion));
			sb.AppendLine(string.Format("Application Process Type: {0}", Environment.Is64BitProcess ? "64-bit" : "32-bit"));
			sb.AppendLine(string.Format("Application Release Status: {0}", AppKit.Application.Shared.ReleaseStatus.ToString()));

			sb.AppendLine("-----------------------------------------------------");
			sb.AppendLine(string.Format("OS Architecture: {0}", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit"));
			sb.AppendLine(string.Format("OS Version: {0}", Environment.OSVersion.ToString()));
			sb.AppendLine(string.Format("Framework Version: {0}", Environment.Version.ToString()));
			sb.AppendLine(string.Format("IsVirtual: {0}", NetworkHelpers.IsVirtualMachine()));

			return sb.ToString();
		}
		#endregion
	}
}
