using System.Globalization;
using System.Net.Mail;

namespace TELTATRO.AppKit
{
    /// <summary>
    /// Checks that a field holds a whole number.
    /// </summary>
    public class IntegerValidator
    {
        readonly string mName;
        readonly bool mAllowEmpty;

        /// <param name="name">The field's name, as shown to the user.</param>
        /// <param name="allowEmpty">Whether an empty field passes.</param>
        public IntegerValidator(string name, bool allowEmpty)
        {
            mName = name;
            mAllowEmpty = allowEmpty;
        }

        public string Name
        {
            get { return mName; }
        }

        public bool TryValidate(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return mAllowEmpty;
            }

            return int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _);
        }
    }

    /// <summary>
    /// Checks that a field holds an email address, or several separated by ';'.
    /// </summary>
    public class EmailAddressValidator
    {
        readonly string mName;
        readonly bool mAllowEmpty;
        readonly bool mAllowMultiple;

        /// <param name="name">The field's name, as shown to the user.</param>
        /// <param name="allowEmpty">Whether an empty field passes.</param>
        /// <param name="allowMultiple">Whether several addresses separated by ';' pass.</param>
        public EmailAddressValidator(string name, bool allowEmpty, bool allowMultiple)
        {
            mName = name;
            mAllowEmpty = allowEmpty;
            mAllowMultiple = allowMultiple;
        }

        public string Name
        {
            get { return mName; }
        }

        public bool TryValidate(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return mAllowEmpty;
            }

            foreach (string address in mAllowMultiple ? text.Split(';') : new[] { text })
            {
                string trimmed = address.Trim();
                // The address alone, with a dotted domain: no display name, no spaces.
                if (!MailAddress.TryCreate(trimmed, out MailAddress parsed) || parsed.Address != trimmed
                    || parsed.DisplayName.Length > 0 || !parsed.Host.Contains('.'))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
