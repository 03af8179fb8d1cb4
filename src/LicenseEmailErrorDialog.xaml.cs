/*
 * Collects a reporter's name, email, optional company and comments into a LicenseErrorModel and
 * posts that model as JSON to a license-error reporting service. Setting Model also makes it the
 * DataContext, so the XAML fields edit the same object that is later serialized. Model must be set
 * before Send is clicked. Close returns false. Send returns true once a request has been
 * attempted, and the calling error dialog uses that result to close itself.
 */
using System;
using System.Net.Http;
using System.Windows;

using Newtonsoft.Json;

using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.WpfKit;
using TELTATRO.ActivationCommonKit;

namespace TELTATRO.LicensingWpfKit
{
	/// <summary>
	/// Interaction logic for LicenseEmailErrorDialog.xaml
	/// </summary>
	public partial class LicenseEmailErrorDialog : WpfDialog
	{
		LicenseErrorModel mModel = null;
		public LicenseErrorModel Model
		{
			get => mModel;
			// Swapping in a new model rebinds every field at once, because the bindings read from
			// the DataContext.
			set
			{
				mModel = value;
				DataContext = mModel;
			}
		}

		public LicenseEmailErrorDialog()
		{
			InitializeComponent();

			this.HelpSystemCSHID = "";
			this.Title = S.Get(314, "Email Activation Information");
		}

		#region WpfDialog Override
		protected override void InitializeStrings()
		{
			this.FirstNameLabel.Content = S.Get(293, "First Name:");
			this.LastNameLabel.Content = S.Get(294, "Last Name:");
			this.EmailLabel.Content = S.Get(295, "Email:");
			this.CompanyLabel.Content = S.Get(296, "Company: (optional)");
			this.AdditionalCommentsLabel.Content = S.Get(297, "Additional Comments or Information:");
			this.DetailsLabel.Content = S.Get(298, "Details:");
			this.CloseButton.Content = S.Get(299, "Close");
			this.InfoBar.Text = S.Get(333, "Please provide us with any additional information regarding your license key, registration, or activation issue that you think is appropriate.");
			this.SendButton.Content = S.Get(334, "Send");
		}
		#endregion

		#region UI Handling
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		/// <summary>
		/// Checks run in order (first name, last name, email presence, email format) and stop at
		/// the first failure. Only one message appears and the dialog stays open for correction.
		/// </summary>
		private async void SendButton_Click(object sender, RoutedEventArgs e)
		{
			if (mModel == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(mModel.FirstName))
			{
				MessageBox.Show(S.Get(300, "Enter your first name."), S.Get(301, "Value Missing"), MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			if (string.IsNullOrEmpty(mModel.LastName))
			{
				MessageBox.Show(S.Get(302, "Enter your last name."), S.Get(303, "Value Missing"), MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			if (string.IsNullOrEmpty(mModel.EmailAddress))
			{
				MessageBox.Show(S.Get(304, "Enter your email address."), S.Get(305, "Value Missing"), MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}

			// The checks above only test for empty text, so an address such as "abc" gets this far
			// and is rejected here.
			if (!new EmailAddressValidator(null, false, false).TryValidate(mModel.EmailAddress))
			{
				MessageBox.Show(S.Get(315, "Enter a valid email address"));
				return;
			}

			string serviceUrl = "https://activation.northwind.example/Service.ReportLicenseError/";

			try
			{
				using (var client = HttpClientFactory.Shared.CreateClient(serviceUrl, null))
				{
					// The whole model, including the Details report built by the error dialog,
					// becomes the request body, encoded as UTF-16.
					var content = new StringContent(JsonConvert.SerializeObject(mModel), System.Text.Encoding.Unicode, "application/json");

					// The endpoint is the service base plus a relative path, so the base string
					// must end with '/' for the two to join correctly.
					using (var response = await client.PostAsync(serviceUrl + "api/ReportError", content))
					{
						if (response.IsSuccessStatusCode)
						{
							MessageBox.Show(S.Get(310, "Email successfully sent to Northwind Tools."));
						}
						else
						{
							MessageBox.Show(S.Get(311, "Failed to send email to Northwind Tools: ") + response.ReasonPhrase);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Non-release builds show the full exception text. Release builds show a short
				// message and write the details to the console.
				if (AppKit.Application.Shared.ReleaseStatus != ReleaseStatus.Release)
				{
					MessageBox.Show("Error sending mail: " + ex.ToString());
				}
				else
				{
					MessageBox.Show(S.Get(312, "Failed to send email to Northwind Tools"));

					Console.WriteLine(ex.ToString());
				}
			}

			// This is reached after success, after a non-success status and after a caught
			// exception. Only a null model or a failed check returns early and leaves the dialog
			// open.
			this.DialogResult = true;
		}
		#endregion
	}
}
