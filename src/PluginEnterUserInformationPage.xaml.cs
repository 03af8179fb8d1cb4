/*
 * A plug-in wizard page that collects the user's first name, last name and email address in
 * WizardDialog.Bag. LoadContentBag fills the fields from the bag, ValidateInput holds the user on
 * the page until all three fields are valid, and SaveContentBag writes the trimmed values back
 * under the same keys. The Next button is always enabled, so ValidateInput alone checks the input,
 * and the page always continues to "SelectMethod". Labels take their text from Strings when the
 * control is initialized.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using System;
using System.Windows;
using PropertyPath = TELTATRO.CoreKit.PropertyPath;

namespace TELTATRO.LicensingWpfKit
{
    /// <summary>
    /// Interaction logic for PluginEnterUserInformationPage.xaml
    /// </summary>
    public partial class PluginEnterUserInformationPage : PluginWizardPageControl
    {
        #region Properties

        /// <summary>
        /// The user's details always lead on to the choice of activation method.
        /// </summary>
        public override string NextPage
        {
            get { return "SelectMethod"; }
        }

        #endregion

        #region Constructors

        public PluginEnterUserInformationPage()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Base Method Overrides

        /// <summary>
        /// Next stays enabled even with empty fields, because ValidateInput catches them and shows
        /// a message that names the field.
        /// </summary>
        public override bool IsNextEnabled()
        {
            return true;
        }

        public override void LoadContentBag()
        {
            // Missing entries show as empty fields.
            this.mFirstname.Text = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("FirstName"), string.Empty);
            this.mLastname.Text = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("LastName"), string.Empty);
            this.mEmail.Text = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("EmailAddress"), string.Empty);
        }

        /// <summary>
        /// Stores the trimmed text, the same text ValidateInput checks.
        /// </summary>
        public override void SaveContentBag()
        {
            // These keys match those LoadContentBag reads, so coming back to the page shows the
            // saved values.
            WizardDialog.Bag["FirstName"] = this.mFirstname.Text.Trim();
            WizardDialog.Bag["LastName"] = this.mLastname.Text.Trim();
            WizardDialog.Bag["EmailAddress"] = this.mEmail.Text.Trim();
        }

        /// <summary>
        /// First name, last name, then email presence and format; the first failure shows its
        /// message and keeps the wizard on this page.
        /// </summary>
        public override bool ValidateInput()
        {
            // Trimming first means a name of only spaces, such as "  ", becomes "" and is refused
            // as missing.
            if (string.IsNullOrEmpty(this.mFirstname.Text.Trim()))
            {
                MessageBox.Show(S.Get(245, "Enter your first name."), S.Get(246, "Required Entry"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (string.IsNullOrEmpty(this.mLastname.Text.Trim()))
            {
                MessageBox.Show(S.Get(247, "Enter your last name."), S.Get(246, "Required Entry"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // The trimmed address is checked here, quoted in the error message, and written by
            // SaveContentBag.
            string email = this.mEmail.Text.Trim();
            if (string.IsNullOrEmpty(email))
            {
                MessageBox.Show(S.Get(248, "Enter your email address."), S.Get(246, "Required Entry"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            var emailValidator = new EmailAddressValidator(S.Get(38, "Email Address"), false, false);
            if (emailValidator.TryValidate(email) == false)
            {
                MessageBox.Show(string.Format(S.Get(249, "The entered email address contains invalid characters: \"{0}\""), email), S.Get(250, "Invalid Email Address"), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Runs on Initialized, so the labels have their text before the page is first shown.
        /// </summary>
        private void WizardPageControl_Initialized(object sender, EventArgs e)
        {
            this.mEnterInformationText.Text = Strings.EnterUserInfoHeader;
            this.mFirstnameText.Content = Strings.FirstName;
            this.mLastnameText.Content = Strings.LastName;
            this.mEmailText.Content = Strings.Email;
        }

        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion
    }
}
