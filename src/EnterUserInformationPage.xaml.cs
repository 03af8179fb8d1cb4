/*
 * Wizard page that collects the user's first name, last name and email address. LoadContentBag
 * fills the text boxes from the wizard's shared Bag. SaveContentBag writes the trimmed values back
 * under FirstName, LastName and EmailAddress. ValidateInput blocks the page with a message box at
 * the first empty or malformed entry. Control captions are set from localized strings when the
 * page initializes.
 */
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using System;
using System.Windows;
using System.Windows.Controls;
using PropertyPath = TELTATRO.CoreKit.PropertyPath;

namespace TELTATRO.LicensingWpfKit
{
    /// <summary>
    /// Interaction logic for EnterUserInformationPage.xaml
    /// </summary>
    public partial class EnterUserInformationPage : WizardPageControl
    {
        /// <summary>
        /// After this page the wizard moves to the page named SelectMethod.
        /// </summary>
        public override string NextPage
        {
            get
            {
                return "SelectMethod";
            }
        }

        public EnterUserInformationPage()
        {
            InitializeComponent();
        }

        public override bool IsNextEnabled()
        {
            return true;
        }

        public override void LoadContentBag()
        {
            // Missing keys fall back to empty text, so a first visit shows blank fields.
            string firstName = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("FirstName"), string.Empty);
            string lastName = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("LastName"), string.Empty);
            string email = (string)WizardDialog.Bag.TryGetProperty(new PropertyPath("EmailAddress"), string.Empty);

            mFirstname.Text = firstName;
            mLastname.Text = lastName;
            mEmail.Text = email;
        }

        /// <summary>
        /// Values are trimmed before saving, matching the trimmed text that ValidateInput checks.
        /// </summary>
        public override void SaveContentBag()
        {
            WizardDialog.Bag["FirstName"] = mFirstname.Text.Trim();
            WizardDialog.Bag["LastName"] = mLastname.Text.Trim();
            WizardDialog.Bag["EmailAddress"] = mEmail.Text.Trim();
        }

        public override bool ValidateInput()
        {
            // Names consisting only of spaces are treated as empty.
            if (string.IsNullOrEmpty(mFirstname.Text.Trim()))
            {
                MessageBox.Show(S.Get(245, "Enter your first name."), S.Get(246, "Required Entry"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (string.IsNullOrEmpty(mLastname.Text.Trim()))
            {
                MessageBox.Show(S.Get(247, "Enter your last name."), S.Get(246, "Required Entry"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // The email is trimmed once, and that same text is used for the empty check, the
            // format validation and the error message.
            string trimmedEmail = mEmail.Text.Trim();

            if (string.IsNullOrEmpty(trimmedEmail))
            {
                MessageBox.Show(S.Get(248, "Enter your email address."), S.Get(246, "Required Entry"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Format checking runs only after the empty check, so a blank field gets the "Enter
            // your email" message rather than the invalid-characters one; the message quotes the
            // trimmed text.
            if (!new TELTATRO.AppKit.EmailAddressValidator(S.Get(38, "Email Address"), false, false).TryValidate(trimmedEmail))
            {
                MessageBox.Show(string.Format(S.Get(249, "The entered email address contains invalid characters: \"{0}\""), trimmedEmail),
                    S.Get(250, "Invalid Email Address"),
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces the captions with strings from S.Get, which receives an id and English text for
        /// each.
        /// </summary>
        private void WizardPageControl_Initialized(object sender, EventArgs e)
        {
            mEnterInformationText.Text = S.Get(381, "Enter Your Information");
            mFirstnameText.Content = S.Get(382, "First Name");
            mLastnameText.Content = S.Get(383, "Last Name");
            mEmailText.Content = S.Get(384, "Email");
        }

        private void WizardPageControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
