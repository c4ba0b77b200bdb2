namespace IXMENEX.Charting.Component1
{
    /// <summary>
    /// Clipping constants
    /// </summary>
    internal enum ClippingOpCodes //Used as flags
    {
        /// <summary>
        /// One bit per edge, so codes combine; above-left is 0x9.
        /// </summary>
        Top = 0x8,   //1000
        Bottom = 0x4,   //0100
        Right = 0x2,   //0010
        Left = 0x1,   //0001
        None = 0x0    //0000
    }
}
