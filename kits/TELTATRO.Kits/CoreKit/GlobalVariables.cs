namespace TELTATRO.CoreKit
{
    /// <summary>
    /// Values the host program sets once at start and every kit reads.
    /// </summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// The host program's title, shown in the licensing dialogs.
        /// </summary>
        public static string ProgramTitle { get; set; }
    }
}
