using IXMENEX;

namespace IXMENEX
{
    /// <summary>
    /// The LedColor can be used to activate/deactive the two status LEDs on the analyzer.
    /// </summary>
    public enum LedColor
    {
        /// <summary>
        /// The Red LED (when on means something is connected).
        /// </summary>
        Red,
        /// <summary>
        /// The Green LED.
        /// </summary>
        Green
    }
}
