namespace IXMENEX.Charting.Component1
{
    /// <summary>
    /// Clipping constants
    /// </summary>
    internal enum ClipCondition //Used as Return Values
    {
        /// <summary>
        /// Outcomes of clipping a line: keep whole, drop whole, or cut at edges.
        /// </summary>
        TrivAccept = 0, //Trivial Accept
        TrivReject = 1, //Trivial Reject
        Clip = 2     //Clipping
    }
}
