/*
 * Orders strings in natural order by cutting each one into alternating runs of text and numbers.
 * Numeric runs compare by parsed value, text runs compare as strings, and the first pair of runs
 * that differs decides the result. Compare wraps the static Comparer so the class can be used
 * wherever an IComparer<string> is expected. Results depend on culture: numbers parse with the
 * current culture first and en-US second, and text uses string.CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Melradex.Software.Shared.Cad.Common.Comparer
{
    public class AlphaNumericComparer : IComparer<String>
    {
        /// <summary>
        /// Returns 0 when either argument is null, so null ties with every string. Otherwise it
        /// returns a negative or positive value. Example: "2" against "10" gives two numeric runs,
        /// and 2.0.CompareTo(10.0) is negative, so "2" sorts first even though ordinal order puts
        /// "10" first.
        /// </summary>
        public static int Comparer(string x, string y)
        {
            string s1 = x;
            if (s1 == null)
            {
                return 0;
            }

            string s2 = y;
            if (s2 == null)
            {
                return 0;
            }

            int len1 = s1.Length;
            int len2 = s2.Length;
            int marker1 = 0;
            int marker2 = 0;

            // Walk through two the strings with two markers.
            while (marker1 < len1 && marker2 < len2)
            {
                char ch1 = s1[marker1];
                char ch2 = s2[marker2];

                // Some buffers we can build up characters in for each chunk.
                char[] space1 = new char[len1];
                int loc1 = 0;
                // Both buffers are sized to their whole string so any run fits. They are rebuilt
                // for each run pair, and their unused tail stays filled with '\0' characters.
                char[] space2 = new char[len2];
                int loc2 = 0;

                double ch1Val = double.NaN;
                double ch2Val = double.NaN;

                string ch1String = string.Empty;
                string ch2String = string.Empty;

                // Walk through all following characters that are digits or
                // characters in BOTH strings starting at the appropriate marker.
                // Collect char arrays.
                bool continueChunk = true;
                // A run that starts with a digit keeps taking the next character for as long as
                // the text so far still parses as a number, so a decimal or thousands separator
                // can join it. A run that starts with anything else stops before the next digit.
                do
                {
                    space1[loc1++] = ch1;
                    marker1++;

                    if (marker1 < len1)
                    {
                        ch1 = s1[marker1];
                    }
                    else
                    {
                        // At the end of the string a text run simply stops. A numeric run still
                        // needs the parse below, so only the loop flag is cleared.
                        if (!char.IsDigit(space1[0]))
                        {
                            break;
                        }

                        continueChunk = false;
                    }

                    if (char.IsDigit(space1[0]))
                    {
                        // digits are always preceded by ints/decimal numbers
                        ch1String = new string(space1);
                        double parsedValue = double.NaN;
                        if (double.TryParse(ch1String, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, CultureInfo.CurrentCulture.NumberFormat, out parsedValue))
                        {
                            ch1Val = parsedValue;
                        }
                        else if (double.TryParse(ch1String, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, new CultureInfo("en-US").NumberFormat, out parsedValue))
                        {
                            ch1Val = parsedValue;
                        }
                        else
                        {
                            // The character just added made the number unparseable, so the marker
                            // steps back to let the next run start with it, and the value parsed
                            // before it stays in ch1Val. Example: for "12a", "12" parses and "12a"
                            // fails, so ch1Val is 12 and the next run begins at 'a'.
                            marker1--;
                            continueChunk = false;
                        }
                    }
                    else
                    {
                        // A text run goes on only while the next character is also not a digit.
                        // When a digit follows, the marker already points at it, so the next run
                        // starts there.
                        continueChunk = char.IsDigit(ch1) == char.IsDigit(space1[0]);
                    }
                }
                while (continueChunk);

                continueChunk = true;
                // Runs the same scan as above on the second string, with the same stepping back on
                // a failed parse.
                do
                {
                    space2[loc2++] = ch2;
                    marker2++;

                    if (marker2 < len2)
                    {
                        ch2 = s2[marker2];
                    }
                    else
                    {
                        if (!char.IsDigit(space2[0]))
                        {
                            break;
                        }

                        continueChunk = false;
                    }

                    if (char.IsDigit(space2[0]))
                    {
                        // digits are always preceded by ints/decimal numbers
                        ch2String = new string(space2);
                        double parsedValue = double.NaN;
                        if (double.TryParse(ch2String, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, CultureInfo.CurrentCulture.NumberFormat, out parsedValue))
                        {
                            ch2Val = parsedValue;
                        }
                        else if (double.TryParse(ch2String, NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands, new CultureInfo("en-US").NumberFormat, out parsedValue))
                        {
                            ch2Val = parsedValue;
                        }
                        else
                        {
                            marker2--;
                            continueChunk = false;
                        }
                    }
                    else
                    {
                        continueChunk = char.IsDigit(ch2) == char.IsDigit(space2[0]);
                    }
                }
                while (continueChunk);

                int result;
                // Only two numeric runs compare by value. A numeric run against a text run, or two
                // text runs, compare as strings built from the whole buffers.
                if (char.IsDigit(space1[0]) && char.IsDigit(space2[0]))
                {
                    result = ch1Val.CompareTo(ch2Val);
                }
                else
                {
                    ch1String = new string(space1);
                    ch2String = new string(space2);
                    result = ch1String.CompareTo(ch2String);
                }

                if (result != 0)
                {
                    return result;
                }
            }

            // Every compared run pair tied and at least one string ran out, so the total lengths
            // decide. Example: "7" against "07" ties at 7 and returns 1 - 2 = -1.
            return len1 - len2;
        }

        public int Compare(string x, string y)
        {
            // Instance entry point for sorting APIs, with the same null and ordering rules as the
            // static method.
            return AlphaNumericComparer.Comparer(x, y);
        }
    }
}
