namespace TELTATRO.LicensingKit
{
    /// <summary>
    /// What the program asks of its licence.
    /// </summary>
    public interface ILicenseController
    {
        /// <summary>
        /// Set after the wizard closes: the user runs the program in trial.
        /// </summary>
        bool InTrial { get; set; }

        /// <summary>
        /// Set after the wizard closes: the user runs the program in free review.
        /// </summary>
        bool InFreeReview { get; set; }

        /// <summary>
        /// True when a verified activation code for this machine is stored.
        /// </summary>
        bool IsActivated { get; }
    }

    public interface ITrialDaysLeftController
    {
        /// <summary>
        /// Days to the end of the trial; below 1 once it has passed.
        /// </summary>
        int TrialDaysLeft { get; }
    }

    /// <summary>
    /// The user's details sent with a licensing error report.
    /// </summary>
    public interface ILicenseErrorDetailsProvider
    {
        string FirstName { get; }
        string LastName { get; }
        string EmailAddress { get; }
        string LicenseKeyValue { get; }
    }

    /// <summary>
    /// What the date of an activation ends.
    /// </summary>
    public enum ExpirationType
    {
        None,
        Maintenance,
        Subscription,
        Evaluation
    }
}
