using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using TELTATRO.ActivationCommonKit;
using TELTATRO.CoreKit;

namespace TELTATRO.LicensingKit
{
    /// <summary>
    /// The licence of one program: its trial, its key and activation, and where they are stored.
    /// Everything is kept in the data folder given when it is created, and a new controller over
    /// the same folder reads back what an earlier one stored.
    /// </summary>
    public class LicenseController : ILicenseController, ITrialDaysLeftController, ILicenseErrorDetailsProvider
    {
        #region Fields

        static readonly Lazy<string> smMachineFingerprint = new Lazy<string>(() => ComputeFingerprint(ReadMachineIdentity()));

        readonly int mTrialDays;
        bool mInTrial;

        #endregion

        #region Constructor

        /// <param name="dataFolder">Where the licence data and the user's attributes are kept.</param>
        /// <param name="productCode">The product code of the program, as licence keys name it.</param>
        /// <param name="programTitle">The program's title.</param>
        /// <param name="version">The program's version; activation codes are bound to its major and minor.</param>
        /// <param name="trialDays">How long the trial runs from the first start.</param>
        /// <param name="servicePath">The activation service's address.</param>
        public LicenseController(string dataFolder, string productCode, string programTitle, Version version, int trialDays, string servicePath)
        {
            ProductCode = productCode;
            ProgramTitle = programTitle;
            Version = version;
            mTrialDays = trialDays;

            DataFile = new LicenseDataFile(new Url(Path.Combine(dataFolder, "License.xml")));
            UserLicenseRegistry = new UserLicenseRegistry(new Url(Path.Combine(dataFolder, "UserLicense.xml")));
            ServiceClient = new ActivationServiceClient(servicePath);
            WasInTrial = DataFile.InTrial;

            // The trial starts the first time a controller finds none stored.
            if (!DataFile.TrialEnd.HasValue)
            {
                DataFile.TrialEnd = DateTime.Now.AddDays(trialDays);
                DataFile.Save();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Identifies this machine: the same on every call and every run, different on another
        /// machine.
        /// </summary>
        public static string MachineFingerprint
        {
            get { return smMachineFingerprint.Value; }
        }

        public string MachineID
        {
            get { return MachineFingerprint; }
        }

        public string ProductCode { get; }

        public string ProgramTitle { get; }

        public Version Version { get; }

        public ILicenseUIController UIController { get; set; }

        public UserLicenseRegistry UserLicenseRegistry { get; }

        public LicenseDataFile DataFile { get; }

        public ActivationServiceClient ServiceClient { get; }

        public string LicenseKeyName
        {
            get { return "LicenseKey"; }
        }

        public string RegistryEmailAddress
        {
            get { return "EmailAddress"; }
        }

        public string RegistryFirstName
        {
            get { return "FirstName"; }
        }

        public string RegistryLastName
        {
            get { return "LastName"; }
        }

        public string RegistryProductKey
        {
            get { return "ProductKey"; }
        }

        public string RegistryActivationMethod
        {
            get { return "ActivationMethod"; }
        }

        /// <summary>
        /// The bag entry the wizards set to "True" when the user chooses the trial.
        /// </summary>
        public string InTrialString
        {
            get { return LicenseDataFile.InTrialName; }
        }

        /// <summary>
        /// Whether the user chose the trial this run; setting it stores it for WasInTrial.
        /// </summary>
        public bool InTrial
        {
            get
            {
                return mInTrial;
            }
            set
            {
                mInTrial = value;
                DataFile.InTrial = value;
                DataFile.Save();
            }
        }

        /// <summary>
        /// Whether the user had chosen the trial when this controller was created.
        /// </summary>
        public bool WasInTrial { get; }

        public bool InFreeReview { get; set; }

        public int TrialDaysLeft
        {
            get { return (int)Math.Ceiling((DataFile.TrialEnd.Value - DateTime.Now).TotalDays); }
        }

        public string TrialLimitations
        {
            get { return string.Format("The trial runs for {0} days from the first start, with every feature. After that a license key is needed.", mTrialDays); }
        }

        public string FreeReviewLimitations
        {
            get { return "Free review is for reviewing work only: your changes cannot be saved without a license key."; }
        }

        public DateTime? LastActivation
        {
            get { return DataFile.LastActivation; }
            set { DataFile.LastActivation = value; }
        }

        public bool IsActivated
        {
            get { return ReadStoredCode() != null; }
        }

        /// <summary>
        /// The date the stored activation ends, or null when none is stored or it has none.
        /// </summary>
        public DateTime? ExpirationUI
        {
            get
            {
                XmlElement code = ReadStoredCode();
                return code != null && DateTime.TryParse(code.GetAttribute("Expires"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime expires)
                    ? expires : (DateTime?)null;
            }
        }

        public ExpirationType ExpirationType
        {
            get
            {
                XmlElement code = ReadStoredCode();
                return code != null && Enum.TryParse(code.GetAttribute("ExpirationType"), out ExpirationType type) ? type : ExpirationType.None;
            }
        }

        public string FirstName
        {
            get { return UserLicenseRegistry.GetAttributeString(RegistryFirstName); }
        }

        public string LastName
        {
            get { return UserLicenseRegistry.GetAttributeString(RegistryLastName); }
        }

        public string EmailAddress
        {
            get { return UserLicenseRegistry.GetAttributeString(RegistryEmailAddress); }
        }

        public string LicenseKeyValue
        {
            get { return DataFile.LicenseKey ?? UserLicenseRegistry.GetAttributeString(LicenseKeyName); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Moves the end of the trial to the date given; without a date it stays as it was.
        /// </summary>
        public void ResetTrialKeyValues(DateTime? trialEnd)
        {
            if (trialEnd.HasValue)
            {
                DataFile.TrialEnd = trialEnd;
                DataFile.Save();
            }
        }

        public bool IsEvaluationKey(string licenseKeyXml)
        {
            return LicenseKey.IsEvaluationKey(licenseKeyXml);
        }

        public bool IsTrialExtender(string licenseKeyXml)
        {
            return LicenseKey.IsTrialExtendingKey(licenseKeyXml);
        }

        /// <summary>
        /// True for a key the vendor signed for this product.
        /// </summary>
        public bool VerifyUserKey(string licenseKeyXml)
        {
            XmlElement key = LicenseKey.Read(licenseKeyXml);
            return key != null && key.GetAttribute("Product") == ProductCode;
        }

        /// <summary>
        /// Checks a code the activation service sent; the same check as for a typed code.
        /// </summary>
        public bool VerifyActivationCode(string activationCodeXml, string licenseKeyXml, string fingerprint, string email, string productCode, int major, int minor)
        {
            return VerifyActivationCodeOffline(activationCodeXml, licenseKeyXml, fingerprint, email, productCode, major, minor);
        }

        /// <summary>
        /// True for a code the vendor signed for this key, machine, email, product and version,
        /// where the key is the vendor's too.
        /// </summary>
        public bool VerifyActivationCodeOffline(string activationCodeXml, string licenseKeyXml, string fingerprint, string email, string productCode, int major, int minor)
        {
            return IsCodeFor(ActivationCode.Read(activationCodeXml), licenseKeyXml, fingerprint, email, productCode, major, minor);
        }

        public string GetActivationErrorMessage(ActivationStatusCode status)
        {
            switch (status)
            {
                case ActivationStatusCode.Pass:
                    return "The product is activated.";
                case ActivationStatusCode.ResetTrial:
                    return "The trial has been extended.";
                case ActivationStatusCode.Unknown:
                    return "The activation service could not be reached. Check your network connection and try again.";
                case ActivationStatusCode.Error:
                    return "The activation service refused the license key. Check that the key is entered as it was sent to you.";
                case ActivationStatusCode.Trial:
                    return "The evaluation license key has expired.";
                case ActivationStatusCode.Expired:
                    return "The subscription of this license key has expired.";
                default:
                    return string.Format("Activation failed ({0}).", status);
            }
        }

        /// <summary>
        /// Opens the product's purchase page in the browser, saying why and for which key.
        /// </summary>
        public void PurchaseLicenseKey(PurchaseMessageType messageType, string licenseKeyXml = null)
        {
            string url = "https://activation.vendor.example/websiteintegration/purchase?product=" + Uri.EscapeDataString(ProductCode)
                + "&reason=" + (int)messageType;
            XmlElement key = LicenseKey.Read(licenseKeyXml);
            if (key != null)
            {
                url += "&serial=" + Uri.EscapeDataString(key.GetAttribute("Serial"));
            }

            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        /// <summary>
        /// The stored activation code when it verifies for the stored key, this machine, the
        /// product and its version. Its email was checked when it was received or typed, so it is
        /// held to its own.
        /// </summary>
        XmlElement ReadStoredCode()
        {
            XmlElement code = ActivationCode.Read(DataFile.ActivationCodeXml);
            return IsCodeFor(code, DataFile.LicenseKey, MachineFingerprint, code?.GetAttribute("Email"), ProductCode, Version.Major, Version.Minor) ? code : null;
        }

        /// <summary>
        /// True when the code (already read with its signature checked; null for none) is for this
        /// key, machine, email, product and version, and the key is the vendor's too.
        /// </summary>
        static bool IsCodeFor(XmlElement code, string licenseKeyXml, string fingerprint, string email, string productCode, int major, int minor)
        {
            XmlElement key = LicenseKey.Read(licenseKeyXml);

            return code != null && key != null
                && key.GetAttribute("Product") == productCode
                && code.GetAttribute("Product") == productCode
                && code.GetAttribute("Serial") == key.GetAttribute("Serial")
                && code.GetAttribute("Fingerprint") == fingerprint
                && string.Equals(code.GetAttribute("Email"), email, StringComparison.OrdinalIgnoreCase)
                && code.GetAttribute("Major") == major.ToString(CultureInfo.InvariantCulture)
                && code.GetAttribute("Minor") == minor.ToString(CultureInfo.InvariantCulture);
        }

        internal static string ComputeFingerprint(string machineIdentity)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(machineIdentity));
            string hex = Convert.ToHexString(hash, 0, 10);
            return string.Join("-", hex.Substring(0, 5), hex.Substring(5, 5), hex.Substring(10, 5), hex.Substring(15, 5));
        }

        static string ReadMachineIdentity()
        {
            if (OperatingSystem.IsWindows())
            {
                return Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string ?? Environment.MachineName;
            }

            foreach (string path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(path))
                {
                    return File.ReadAllText(path).Trim();
                }
            }

            return Environment.MachineName;
        }

        #endregion
    }
}
