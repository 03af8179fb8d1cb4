/*
 * Fills in the wizard's finish page when it loads: a headline chosen by whether the bag's license
 * key extends a trial, and an expiration line worded by the controller's expiration type. Back is
 * disabled and Finish enabled unconditionally, so the wizard can only be closed from here.
 */
using TELTATRO.ActivationCommonKit;
using TELTATRO.LicensingKit;
using TELTATRO.WpfKit;
using System;
using System.Windows;

namespace TELTATRO.LicensingWpfKit
{
	/// <summary>
	///     Finish page of the Activation wizard.
	/// </summary>
	public partial class PluginActivationCompletePage : PluginWizardPageControl
	{
		public PluginActivationCompletePage()
		{
			InitializeComponent();
		}

		public override bool IsBackEnabled()
		{
			return false;
		}

		public override bool IsFinishEnabled()
		{
			return true;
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

		private void WizardPageControl_Initialized(object sender, EventArgs e)
		{

		}

		private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
		{
			mActivationCompleteText.Text = string.Empty;
			mActivationCompleteText.Text = string.Empty;

			if (LicenseKey.IsTrialExtendingKey(WizardDialog.Bag.GetString("LicenseKey")))
				mActivationCompleteText.Text = S.Get(338, "Trial Extended");
			else
				mActivationCompleteText.Text = S.Get(339, "Activation Complete");

			DateTime? expires = WizardDialog.LicenseController.ExpirationUI;
			// With no expiration date, the expiration line is hidden rather than shown empty.
			if (!expires.HasValue)
			{
				mExpirationMessageText.Visibility = Visibility.Hidden;
			}
			else
			{
				if (WizardDialog.LicenseController.ExpirationType == ExpirationType.Maintenance)
				{
					// Compares dates without time, so a maintenance date equal to today reads as
					// expiring, not expired; {0:d} prints the short date.
					if (expires.Value.Date < DateTime.Now.Date)
					{
						mExpirationMessageText.Text = string.Format(S.Get(340, "Maintenance Expired: {0:d}"), expires);
					}
					else
					{
						mExpirationMessageText.Text = string.Format(S.Get(341, "Maintenance Expires: {0:d}"), expires);
					}
				}
				else if (WizardDialog.LicenseController.ExpirationType == ExpirationType.Subscription)
				{
					mExpirationMessageText.Text = string.Format(S.Get(342, "Subscription Expires: {0:d}"), expires);
				}
				else if (WizardDialog.LicenseController.ExpirationType == ExpirationType.Evaluation)
				{
					mExpirationMessageText.Text = string.Format(S.Get(343, "Evaluation Expires: {0:d}"), expires);
				}
				else
				{
					// An expiration type outside the three handled ones hides the line even though
					// a date exists.
					mExpirationMessageText.Visibility = Visibility.Hidden;
				}
			}
		}
	}
}
