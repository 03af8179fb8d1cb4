namespace TELTATRO.ActivationCommonKit
{
    /// <summary>
    /// The brands the program ships under.
    /// </summary>
    public enum Brand
    {
        Standard,
        RadStudio
    }

    /// <summary>
    /// The brand of the running program, set by the host at start, and its product code.
    /// </summary>
    public static class Branding
    {
        public static Brand Name { get; set; }

        public static string GetProductCodeForBrand(Brand brand)
        {
            return brand == Brand.RadStudio ? "TTRS" : "TTST";
        }
    }
}
