namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// The activation service's answer. The program's pages and the plug-in pages use their own
    /// names for the same values.
    /// </summary>
    public enum ActivationStatusCode
    {
        /// <summary>The key was activated and an activation code sent.</summary>
        Pass = 0,
        Success = Pass,

        /// <summary>A trial-extending key: the trial restarts with the answer's expiry date.</summary>
        ResetTrial = 1,
        TrialCodeSuccess = ResetTrial,

        /// <summary>The service could not be reached or did not answer.</summary>
        Unknown = 2,
        WebException = Unknown,

        /// <summary>The key or the activation is refused.</summary>
        Error = 3,
        ActivationCodeInvalid = Error,

        /// <summary>The evaluation key has expired.</summary>
        Trial = 4,
        EvaluationExpired = Trial,

        /// <summary>The subscription has expired.</summary>
        Expired = 5,
        SubscriptionExpired = Expired
    }

    /// <summary>
    /// Why the purchase page is opened.
    /// </summary>
    public enum PurchaseMessageType
    {
        None = 0,
        General = 1,
        Default = General,
        Expired = 2,
        SubscriptionExpired = Expired,
        Trial = 3,
        EvaluationExpired = Trial
    }
}
