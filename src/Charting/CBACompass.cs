namespace IXMENEX.Charting
{
    /// <summary>
    /// The type of compass used for locating labels.
    /// This order should NEVER be changed!
    /// </summary>
    public enum CBACompass
    {
        /// <summary>
        /// Values are positional from zero; inserting a member renumbers every later one.
        /// </summary>
        North,
        NorthEast,
        East,
        SouthEast,
        South,
        SouthWest,
        West,
        NorthWest,
        Radial,
        Orthogonal,
        Auto,
        RadialText
    }
}
