using System;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.LicensingKit
{
    /// <summary>
    /// The licence data of one program or plug-in: its key, activation code and trial.
    /// SetFromPropertyBag, which the wizards call last, writes the file.
    /// </summary>
    public class LicenseDataFile : XmlDataFile
    {
        /// <summary>
        /// The name the trial flag is kept under, in the file and in the wizards' bag.
        /// </summary>
        internal const string InTrialName = "InTrial";

        static readonly Dictionary<string, string> smBagKeys = new[] { "LicenseKey", "EmailAddress", "FirstName", "LastName", InTrialName }
            .ToDictionary(key => key);

        internal LicenseDataFile(IUrl sourceUrl)
            : base(sourceUrl)
        {
        }

        public string LicenseKey
        {
            get { return GetValue("LicenseKey"); }
            set { SetValue("LicenseKey", value); }
        }

        public string ActivationCodeXml
        {
            get { return GetValue("ActivationCode"); }
            set { SetValue("ActivationCode", value); }
        }

        public int? WarnSubscriptionDaysLeft
        {
            get { return GetInteger("WarnSubscriptionDaysLeft"); }
            set { SetInteger("WarnSubscriptionDaysLeft", value); }
        }

        public int? EvaluationOnlineActivationChecks
        {
            get { return GetInteger("EvaluationOnlineActivationChecks"); }
            set { SetInteger("EvaluationOnlineActivationChecks", value); }
        }

        public int? EvaluationOnlineActivationCount
        {
            get { return GetInteger("EvaluationOnlineActivationCount"); }
            set { SetInteger("EvaluationOnlineActivationCount", value); }
        }

        public DateTime? ActivationDate
        {
            get { return GetDate("ActivationDate"); }
            set { SetDate("ActivationDate", value); }
        }

        internal DateTime? LastActivation
        {
            get { return GetDate("LastActivation"); }
            set { SetDate("LastActivation", value); }
        }

        internal DateTime? TrialEnd
        {
            get { return GetDate("TrialEnd"); }
            set { SetDate("TrialEnd", value); }
        }

        internal bool InTrial
        {
            get { return GetBoolean(InTrialName); }
            set { SetValue(InTrialName, value.ToString()); }
        }

        /// <summary>
        /// Takes the key, the user's details and the trial flag from the bag (entries it lacks stay
        /// as they were) and writes the file.
        /// </summary>
        public void SetFromPropertyBag(PropertyBag bag)
        {
            SetFromBagAndSave(bag, smBagKeys);
        }
    }

    /// <summary>
    /// The user's licence attributes (key, name, email, activation method), kept per user.
    /// </summary>
    public class UserLicenseRegistry : XmlDataFile
    {
        internal UserLicenseRegistry(IUrl sourceUrl)
            : base(sourceUrl)
        {
        }

        /// <summary>
        /// The attribute, or null when it is not stored.
        /// </summary>
        public string GetAttributeString(string name)
        {
            return GetValue(name);
        }

        /// <summary>
        /// Stores each mapped bag entry under its attribute name (entries the bag lacks stay as
        /// they were) and writes the store.
        /// </summary>
        public void Set(PropertyBag bag, Dictionary<string, string> bagKeyToName)
        {
            SetFromBagAndSave(bag, bagKeyToName);
        }
    }

    /// <summary>
    /// Where the activation service is, and the proxy it was last reached through.
    /// </summary>
    public class ActivationServiceClient
    {
        internal ActivationServiceClient(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public System.Net.WebProxy Proxy { get; private set; }

        public void ReinitializeClient(System.Net.WebProxy proxy)
        {
            Proxy = proxy;
        }
    }
}
