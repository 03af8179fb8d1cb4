/*
 * Implements ILicenseUIController for WPF. RunDialog shows the license wizard modally and copies
 * its trial and free-review state back to Controller. ShowErrorDialog shows LicenseErrorDialog for
 * an activation error. Controller must be set before RunDialog, which also hands it to two shared
 * image helpers.
 */
using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using System;
using System.Windows.Controls;
using System.Windows;

namespace TELTATRO.LicensingWpfKit
{
	public class WpfLicenseUIController : ILicenseUIController
	{
		#region ILicenseUIController Members

		public ILicenseController Controller
		{
			get;
			set;
		}

		/// <summary>
		/// File System location of the icon to be used for the wizard.
		/// </summary>
		public IUrl WizardIcon
		{
			get;
			set;
		}

		/// <summary>
		/// File System location of the theme path from the App.xaml
		/// </summary>
		public IUrl WizardThemePath
		{
			get;
			set;
		}

		/// <summary>
		/// Name of the color filter set in App.xaml for WizardThemePath
		/// </summary>
		public String WizardColorTheme
		{
			get;
			set;
		}
		/// <summary>
		/// Returns true only when the wizard is accepted and the user is in trial, in free review,
		/// or has an OK license on an activated controller. A cancelled wizard returns false and
		/// leaves Controller's flags unchanged.
		/// </summary>
		public bool RunDialog(object refw)
		{
			Control refControl = refw as Control;

			// The cast gives null if Controller does not implement ITrialDaysLeftController.
			DaysLeftImageConverter.Instance.Controller = this.Controller as ITrialDaysLeftController;
			LicenseDialogImageLoader.Instance.Controller = this;

			var wiz = new LicenseWizard();
			// The main window becomes the owner only when a Control is passed and that window is
			// visible. In every other case the wizard is centred on screen and kept on top.
			if (refControl != null)
			{
				if (System.Windows.Application.Current != null && System.Windows.Application.Current.MainWindow.IsVisible)
				{
					wiz.Owner = System.Windows.Application.Current.MainWindow;
				}
				else
				{
					wiz.WindowStartupLocation = WindowStartupLocation.CenterScreen;
					wiz.Topmost = true;
				}
			}
			else
			{
				wiz.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				wiz.Topmost = true;
			}

			wiz.LicenseController = this.Controller as LicenseController;
			if (wiz.ShowDialog() == true)
			{
				this.Controller.InTrial = wiz.IsInTrial;
				this.Controller.InFreeReview = wiz.InFreeReview;

				return wiz.IsInTrial || wiz.InFreeReview || (wiz.IsLicenseOk && this.Controller.IsActivated);
			}

			return false;
		}

		public void ShowErrorDialog(string errorMessage, object refw, object activationError)
		{
			Window refWindow = refw as Window;

			using (LicenseErrorDialog dialog = new LicenseErrorDialog())
			{
				dialog.ErrorMessage = errorMessage;
				// Unboxing requires activationError to be a boxed ActivationStatusCode. Any other
				// type or null throws.
				dialog.Code = (ActivationStatusCode)activationError;
				// Bag is left unset here, so the error dialog pre-fills its fields from this
				// provider alone.
				dialog.DetailsProvider = AppKit.Application.Shared.LicenseController;

				if (refWindow == null)
				{
					dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
				}
				else
				{
					dialog.Owner = refWindow;
					dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				}

				dialog.ShowDialog();
			}
		}
		#endregion
	}
}
