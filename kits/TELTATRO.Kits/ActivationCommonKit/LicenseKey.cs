using System;
using System.Xml;

namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// The kinds of licence key.
    /// </summary>
    public enum LicenseType
    {
        Unknown,
        Perpetual,
        Subscription,
        Evaluation,
        TrialExtender,
        FloatingPerpetual,
        FloatingSubscription
    }

    /// <summary>
    /// Licence keys are the vendor's signed XML:
    /// &lt;LicenseKey Serial="..." Product="..." Type="Subscription"&gt;&lt;Signature .../&gt;&lt;/LicenseKey&gt;.
    /// A key that is not signed by the vendor is no key: it verifies as false and has no type.
    /// </summary>
    public static class LicenseKey
    {
        public static bool VerifyLicenseKey(string licenseKeyXml)
        {
            return Read(licenseKeyXml) != null;
        }

        public static LicenseType GetLicenseType(string licenseKeyXml)
        {
            XmlElement key = Read(licenseKeyXml);
            return key != null ? Enum.Parse<LicenseType>(key.GetAttribute("Type")) : LicenseType.Unknown;
        }

        public static bool IsEvaluationKey(string licenseKeyXml)
        {
            return GetLicenseType(licenseKeyXml) == LicenseType.Evaluation;
        }

        public static bool IsTrialExtendingKey(string licenseKeyXml)
        {
            return GetLicenseType(licenseKeyXml) == LicenseType.TrialExtender;
        }

        /// <summary>
        /// The key's element when the vendor signed it and it names a serial, a product and a known
        /// type; null otherwise.
        /// </summary>
        internal static XmlElement Read(string licenseKeyXml)
        {
            XmlElement key = VendorSignature.Read(licenseKeyXml, "LicenseKey");
            if (key == null || key.GetAttribute("Serial").Length == 0 || key.GetAttribute("Product").Length == 0
                || !Enum.TryParse(key.GetAttribute("Type"), out LicenseType type) || !Enum.IsDefined(type) || type == LicenseType.Unknown)
            {
                return null;
            }

            return key;
        }
    }

    /// <summary>
    /// Activation codes are the vendor's signed XML, bound to one key, machine, email, product and
    /// version: &lt;ActivationCode Serial="..." Fingerprint="..." Email="..." Product="..." Major="2"
    /// Minor="1" ExpirationType="Subscription" Expires="2027-01-31"&gt;&lt;Signature .../&gt;&lt;/ActivationCode&gt;.
    /// </summary>
    public static class ActivationCode
    {
        /// <summary>
        /// The version of the activation request this client sends.
        /// </summary>
        public const int CurrentActivationRequestVersion = 3;

        /// <summary>
        /// The code's element when the vendor signed it; null otherwise.
        /// </summary>
        internal static XmlElement Read(string activationCodeXml)
        {
            return VendorSignature.Read(activationCodeXml, "ActivationCode");
        }
    }
}
