using System;

namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// The activation service's answer to an activation request.
    /// </summary>
    public class AppActivation
    {
        public ActivationStatusCode Status { get; set; }

        /// <summary>
        /// For ResetTrial, the new end of the trial.
        /// </summary>
        public DateTime? ExpiredDate { get; set; }

        /// <summary>
        /// For Pass, the signed activation code XML.
        /// </summary>
        public string ActivationCode { get; set; }

        public int? WarnSubscriptionDaysLeft { get; set; }

        public int? EvaluationOnlineActivationChecks { get; set; }
    }

    /// <summary>
    /// An activation request as ActivationClient sends it to the service.
    /// </summary>
    public class ActivationRequest
    {
        public string LicenseKey { get; set; }
        public string ProductCode { get; set; }
        public string Version { get; set; }
        public string MachineFingerprint { get; set; }
        public string MachineName { get; set; }
        public string Domain { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string IpAddress { get; set; }
        public int RequestVersion { get; set; }
    }

    /// <summary>
    /// The version of the product an activation is asked for.
    /// </summary>
    public class UpdateVersion
    {
        readonly Version mVersion;

        public UpdateVersion(Version version)
        {
            mVersion = version;
        }

        public override string ToString()
        {
            return mVersion.ToString();
        }
    }
}
