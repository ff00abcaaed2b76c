using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows;

namespace FFT
{
    /// <summary>
    /// Definitions for reusable validation methods.
    /// </summary>
    public class Validators
    {
        /// <summary>
        /// Check whether the value passed is a number in the range from "min" to "max".
        /// </summary>
        /// <param name="min">The minimum value for the range, inclusive.</param>
        /// <param name="max">The maximum value for the range, inclusive.</param>
        /// <param name="item">The string held in the editor.</param>
        /// <returns>True only when the value is a numeric string in the given range.</returns>
        private static bool CheckRange(double min, double max, string item)
        {
            // Any parse failure, including a null or empty item, makes the value out of range
            // instead of throwing into the editor.
            double val;
            try
            {
                // Double.Parse reads the text in the current culture, so the decimal separator
                // follows the user's regional settings.
                val = Double.Parse(item);
            }
            catch (Exception)
            {
                return false;
            }

            // Both ends are inclusive. A parsed NaN fails both comparisons, so it is rejected.
            return min <= val && val <= max;
        }

        /// <summary>
        /// Get a closure that parses a string passed and returns a non-null result if the string does not represent
        /// a number in the range from "min" to "max".
        /// </summary>
        /// <param name="min">The minimum value for the range, inclusive.</param>
        /// <param name="max">The maximum value for the range, inclusive.</param>
        /// <returns>A function that parses a string and returns a non-null result if the string does not represent
        /// a number in the range from "min" to "max".</returns>
        public static Func<string, string> GetRangeChecker(double min, double max)
        {
            // Validators here return null when the value is valid and the message to show
            // otherwise. min and max are captured, so the message always names the bounds this
            // checker was built with.
            Func<string, string> temp =
                delegate(string val)
                {
                    string retVal = null;
                    if (!CheckRange(min, max, val))
                    {
                        retVal = String.Format("Number must be between {0} and {1}", min, max);
                    }
                    return retVal;
                };

            return temp;
        }

        /// <summary>
        /// Pass a regular expression as a string and get a function that returns non-null results if the string fails to match.
        /// </summary>
        /// <param name="regex">The regial expression to match.</param>
        public static Func<string, string> GetRegexValidator(string regex)
        {
            // The regex is built once per validator, not on each call. Unless the pattern has its
            // own anchors, a match anywhere in the value passes.
            var checker = new Regex(regex);
            Func<string, string> temp =
                delegate(string val)
                {
                    string retVal = null;
                    if(!checker.Match(val).Success)
                    {
                        // Every failure gives this same message, whatever the pattern checks.
                        retVal = String.Format("Invalid path");
                    }
                    return retVal;
                };

            return temp;
        }
        /// <summary>
        /// Get a function that parses a string passed to it and returns a non-null result if the string does not
        /// represent a percentage between 0 and 100, inclusive.
        /// </summary>
        /// <returns>A function that parses a string passed to it and returns a non-null result if the string does not
        /// represent a percentage between 0 and 100, inclusive.</returns>
        public static Func<string, string> PercentRangeChecker()
        {
            Func<string, string> temp =
                delegate(string val)
                {
                    string retVal = null;
                    // Works like GetRangeChecker(0, 100) but returns fixed message text.
                    if (!CheckRange(0, 100, val))
                    {
                        retVal = "Number must be between 0 and 100";
                    }
                    return retVal;
                };

            return temp;
        }

        /// <summary>
        /// Get a validator that always passes (returns null).
        /// </summary>
        /// <returns>A validator that always returns null.</returns>
        public static Func<string, string> GetNullValidator()
        {
            // For editors that need a validator but accept any text.
            Func<string, string> temp =
                delegate(string val)
                {
                    return null;
                };

            return temp;
        }

        public static Func<string, string> GetNonEmptyStringValidator()
        {
            Func<string, string> temp =
                delegate(string val)
                {
                    // Null and empty both fail, but whitespace-only text passes.
                    return isNotNull(val);
                };

            return temp;
        }

        public static String isNumeric(String textEntered)
        {
            String err = null;
            Double r;

            // TryParse never throws, and a null input simply fails.
            if (!Double.TryParse(textEntered, out r))
            {
                err = "Value must be numeric";
            }
            return err;
        }

        public static String isNotNull(String textEntered)
        {
            String err = null;
            if(String.IsNullOrEmpty(textEntered))
            {
                err = "Value is required";
            }
            return err;
        }

        public static String isPositiveNumber(String textEntered)
        {
            String err = null;
            Double r;
            // Zero is rejected here. TryParse runs first, so r is set before the comparison.
            if (!Double.TryParse(textEntered, out r) || r <= 0.0)
            {
                err = "Value must be a positive number";
            }
            return err;
        }

        public static String isNonNegativeNumber(String textEntered)
        {
            String err = null;
            Double r;
            // Zero is accepted here.
            if (!Double.TryParse(textEntered, out r) || r < 0.0)
            {
                err = "Value must be a positive number";
            }
            return err;
        }

        public static String is100(String textEntered)
        {
            String err = null;
            
            // When parsing fails r is 0, so unreadable text also gets the sum message. The
            // comparison is exact, so a sum of 99.9999 fails and sums built elsewhere must come
            // out at exactly 100.
            Double.TryParse(textEntered, out Double r);

            if (r != 100.0)
            {
                err = String.Format("Percents must sum to 100.");
            }
            return err;
        }

        public static String spValid(String textEntered)
        {
            String err = null;
            int r;
            // Needs a whole number above 0. "0", "-3" and "1.5" are all rejected.
            if (!(Int32.TryParse(textEntered, out r) && r > 0) || String.IsNullOrEmpty(textEntered))
            {
                err = "This is a required field";
            }
            return err;
        }

        /// <summary>
        /// Accepts one number, a list separated by spaces or commas, or a range such as "10 - 20",
        /// each number within min to max.
        /// </summary>
        public static Func<string, string> GetRangeValidator(int min, int max)
        {
            // Only digit runs match, so negative and decimal numbers never pass any of the three
            // forms.
            const string NUM_REGEX = @"\d+";
            const string SINGLE_REGEX = "^" + NUM_REGEX + "$";
            // Not anchored: it only needs two numbers joined by separators somewhere, such as
            // "1,2" or "1, 2", so the anchored single form must be tested first.
            const string LIST_REGEX = NUM_REGEX + "[ ,]+" + NUM_REGEX;
            const string RANGE_REGEX = "^" + NUM_REGEX + @"\s?-\s?" + NUM_REGEX + "$";

            var num = new Regex(NUM_REGEX);
            var singleNum = new Regex(SINGLE_REGEX);
            var listNum = new Regex(LIST_REGEX);
            var rangeNum = new Regex(RANGE_REGEX);

            var sep = new char[] { ' ', ',' };

            Func<string, string> temp =
                delegate(string val)
                {
                    string retVal = null;
                    // Empty text gets a usage hint. A null value throws here.
                    if(val.Length > 0)
                    {
                        if (singleNum.IsMatch(val))
                        {
                            if (!(CheckRange(min, max, val)))
                            {
                                retVal = String.Format("Number must be between {0} and {1}", min, max);
                            }
                        }
                        else if (listNum.IsMatch(val))
                        {
                            // Splitting "1, 2" on both separators yields an empty item between the
                            // comma and the space, and that item is skipped below.
                            var items = val.Split(sep);
                            foreach (string item in items)
                            {
                                if (item.Length > 0 && !CheckRange(min, max, item))
                                {
                                    retVal = String.Format("Number must be between {0} and {1}", min, max);
                                    // The first out-of-range item stops the scan.
                                    break;
                                }
                            }
                        }
                        else
                        {
                            bool matched = false;
                            var m = rangeNum.Match(val);
                            if (m.Success)
                            {
                                // The anchored range pattern allows exactly two digit runs, so
                                // this count is 2 whenever the match succeeded.
                                var nums = num.Matches(val);
                                if (2 == nums.Count)
                                {
                                    if (CheckRange(min, max, nums[0].Value) && CheckRange(min, max, nums[1].Value))
                                    {
                                        matched = true;
                                    }
                                    else
                                    {
                                        retVal = String.Format("Number must be between {0} and {1}", min, max);
                                    }
                                }
                            }
                            // If retVal is already set the bounds failed, so the format message
                            // must not replace it.
                            if (!matched && null == retVal)
                            {
                                retVal = "Incorrect range format: use \"### - ###\"";
                            }
                        }
                    }
                    else
                    {
                        retVal = "Specify a single fuelbed number, a list of fuelbed numbers, or a range.";
                    }

                    return retVal;
                }
            ;
            return temp;
        }
    }
}
