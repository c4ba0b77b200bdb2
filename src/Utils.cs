/*
 * Static helpers that strip "#digits" tags from text, check that a path resolves and has a real
 * root, round numbers to whole tenths and format a seconds count for display.
 */
namespace IXMENEX {
    using System;
    using System.Text.RegularExpressions;

    internal static class Utils {
        public static string RemoveSerial(string input) {
            // Removes every '#' followed by 1 to 10 digits, so "AIU #12345 ok" becomes "AIU  ok";
            // with eleven digits the last digit is left behind.
            var regex = new Regex(@"(#\d{1,10})", RegexOptions.IgnoreCase |
                                                  RegexOptions.Compiled |
                                                  RegexOptions.CultureInvariant);
            return regex.Replace(input, string.Empty);
        }

        /***
         * isValidPath - returns true if the (file or dir) path is valid, false otherwise.
         * See link below for more detail.
         * https://stackoverflow.com/questions/5419935/is-there-a-fast-way-to-validate-paths-in-net
         ***/
        public static bool IsValidPath(string path, bool allowRelativePaths = false) {
            bool isValid = true;

            try {
                // GetFullPath throws on null, empty or badly formed input, and the catch turns
                // that into false.
                string fullPath = System.IO.Path.GetFullPath(path);

                // In this branch the result is only whether the path is rooted, so "data\x" gives
                // false.
                if (allowRelativePaths) {
                    isValid = System.IO.Path.IsPathRooted(path);
                } else {
                    // The root must hold something besides slashes: "C:\data" passes, while
                    // "\data" has root "\" and fails. Where '/' separates, "/" is a full root.
                    string root = System.IO.Path.GetPathRoot(path);
                    isValid = string.IsNullOrEmpty(root.Trim(new char[] { '\\', '/' })) == false
                              || (root == "/" && System.IO.Path.DirectorySeparatorChar == '/');
                }
            } catch (Exception ex) {
                isValid = false;
            }
            return isValid;
        }

        public static int ToIntegerTenths(double number) {
            // Math.Round rounds halves to even by default: 1.25 becomes 12, 1.75 becomes 18.
            return (int)(Math.Round(number * 10));
        }

        /// <summary>
        /// Drops the fractional seconds. Only values above 60 become minutes with two-digit
        /// seconds, so 125 gives "2", the separator and "05 minutes", while 60 gives "60 seconds".
        /// </summary>
        internal static string ConvertToMinutesSeconds(decimal duration) {
            var rtTime = (long)duration;

            string Output = "";

            if (rtTime > 60) {
                string seconds = "";
                if ((rtTime % 60) < 10)
                    seconds = "0" + (rtTime % 60).ToString();
                else
                    seconds = (rtTime % 60).ToString();

                Output = Output + (rtTime / 60).ToString() + Program.OSColonVariant() + seconds + " minutes";
            } else
                Output = Output + rtTime.ToString() + " seconds";

            return Output;
        }
    }
}
