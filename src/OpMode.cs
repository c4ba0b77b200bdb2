namespace IXMENEX
{
    /// <summary>
    /// For internal use only.
    /// </summary>
    public enum OpMode
    {
        /// <summary>
        /// The Standard operating mode.
        /// </summary>
        Standard = 0,

        /// <summary>
        /// A mode especially for use with the magic script.
        /// </summary>
        FastTests = 1,

        /// <summary>
        /// An internal enum (not for public use).
        /// </summary>
        Extended = 2,

        /// <summary>
        /// An internal enum (not for public use).
        /// </summary>
        Multi = 3
    };
}
