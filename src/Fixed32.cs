namespace IXMENEX
{
    /// <summary>
    /// struct to allow you to use fixed32 point values, using them as if they were doubles - ish!
    /// it retains a resolution of 6 digits after the "decimal" point.
    /// to initialize use simple statements with "=" such as:
    /// Fixed32 num = 5.4;
    /// </summary>
    public struct Fixed32
    {
        /// <summary>
        /// number of raw units per whole number (6 digits after the decimal point), called micros.
        /// </summary>
        private const int FixedPoint = 1000000;
        /// <summary>
        /// the raw value, in micros.
        /// </summary>
        public int micro { get; set; }

        /// <summary>
        /// The argument is taken as micros, e.g. 1250000 is 1.25. The int range limits values to
        /// about ±2147.483647.
        /// </summary>
        public Fixed32(int raw)
        {
            micro = raw;
        }

        public static implicit operator double(Fixed32 f)
        {
            return (f.micro / (double)FixedPoint);
        }

        public static implicit operator Fixed32(double d)
        {
            // The product is rounded to the nearest micro, so any digits past the sixth decimal
            // place are rounded off, e.g. 1.25 becomes 1250000.
            return new Fixed32((int)System.Math.Round(d * FixedPoint));
        }

        public static Fixed32 operator *(Fixed32 multiplicator, Fixed32 Multiplicand)
        {
            // The product is taken in long so it cannot overflow before scaling back, e.g. 2.0 *
            // 3.0 gives 2000000 * 3000000 / 1000000 = 6000000.
            Fixed32 m = new Fixed32((int)((long)multiplicator.micro * Multiplicand.micro / FixedPoint));

            return m;
        }

        public static Fixed32 operator /(Fixed32 quotient, Fixed32 dividend)
        {
            // The left operand is scaled up first to keep six decimals, e.g. 1.0 / 4.0 gives
            // 1000000 * 1000000 / 4000000 = 250000. A zero right operand throws
            // DivideByZeroException.
            Fixed32 m = new Fixed32((int)((long)quotient.micro * FixedPoint / dividend.micro));

            return m;
        }

        public static Fixed32 operator +(Fixed32 First, Fixed32 Second)
        {
            Fixed32 f = new Fixed32(First.micro + Second.micro);

            return f;
        }

        public static Fixed32 operator -(Fixed32 First, Fixed32 Second)
        {
            Fixed32 f = new Fixed32(First.micro - Second.micro);

            return f;
        }

        public static Fixed32 operator %(Fixed32 First, Fixed32 Second)
        {
            Fixed32 f = new Fixed32(First.micro % Second.micro);

            return f;
        }

        public static bool operator ==(Fixed32 First, Fixed32 Second)
        {
            return (First.micro == Second.micro);
        }

        public static bool operator !=(Fixed32 First, Fixed32 Second)
        {
            return (!(First.micro == Second.micro));
        }

        public static bool operator >=(Fixed32 First, Fixed32 Second)
        {
            return (First.micro >= Second.micro);
        }

        public static bool operator <=(Fixed32 First, Fixed32 Second)
        {
            return (First.micro <= Second.micro);
        }

        public static bool operator >(Fixed32 First, Fixed32 Second)
        {
            return (First.micro > Second.micro);
        }

        public static bool operator <(Fixed32 First, Fixed32 Second)
        {
            return (First.micro < Second.micro);
        }

        public double ToDouble()
        {
            return (this.micro / (double)FixedPoint);
        }

        public override string ToString()
        {
            return this.ToDouble().ToString();
        }

        public string ToString(string s)
        {
            return this.ToDouble().ToString(s);
        }
    }
}
