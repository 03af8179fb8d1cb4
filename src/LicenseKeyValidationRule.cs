/*
 * WPF validation rule for a license key field: blank or whitespace-only text fails, and anything
 * else is accepted only if LicenseKey.VerifyLicenseKey approves it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELTATRO.ActivationCommonKit;
using TELTATRO.AppKit;
using System.Globalization;

namespace TELTATRO.LicensingWpfKit
{
    public class LicenseKeyValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string validationKey = value.ToString();

            // Both failures return the same localized message, so the user cannot tell a blank key
            // from a rejected one.
            if (string.IsNullOrEmpty(validationKey) || string.IsNullOrWhiteSpace(validationKey))
            {
                return new ValidationResult(false, S.Get(254, "Invalid License Key"));
            }

            bool isKeyValid = LicenseKey.VerifyLicenseKey(validationKey);
            if (isKeyValid == true)
                return new ValidationResult(true, null);

            return new ValidationResult(false, S.Get(254, "Invalid License Key"));
        }
    }

}
