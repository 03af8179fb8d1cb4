namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// A licensing error as it is reported to the vendor (sent as JSON).
    /// </summary>
    public class LicenseErrorModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
        public string ProductTitle { get; set; }
        public ActivationStatusCode Code { get; set; }
        public string Details { get; set; }
        public string AdditionalDetails { get; set; }
    }
}
