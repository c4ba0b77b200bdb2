namespace IXMENEX
{
   /// <summary>
    /// Specifies the license types for the Evdarex Library.
    /// </summary>
    public enum LicenseKeyType
    {
        /// <summary>
        /// The license key is not valid.
        /// </summary>
        None,

        /// <summary>
        /// This key enables internal resistance testing, sdefchange, all AutoMate commands and the Battery Diagnostics Test.
        /// </summary>
        Extended,

        /// <summary>
        /// This key enables multiple analyzers per PC/AutoMate session.
        /// </summary>
        Multi
    };
}
