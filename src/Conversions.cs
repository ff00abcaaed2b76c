/*
 * Converts measurement values between US customary and metric units, and labels them. The string
 * overloads go through Converter, which parses text in the current culture, multiplies it by a
 * fixed factor and returns the product as current-culture text, or "0.0" when the text is empty or
 * does not parse. The float overloads multiply directly. Overloads taking isMetric convert only
 * when it is true and otherwise hand back their input. CvtToMetric picks a conversion from a unit
 * key and rounds the result through FormatNumber, while GetUnitString and AddUnitsToColumn map the
 * same keys to the unit labels shown to the user, the latter by rewriting DataGrid column headers.
 */
using System.Windows.Controls;
using System.Globalization;
using System;

namespace FFT
{
    public class Conversions
    {

        public static string Converter(string convertMe, float conversionFactor)
        {
            // The fallback "0.0" is returned both for empty text and for text that fails to parse,
            // since the catch below leaves retval untouched.
            string retval = "0.0";
            if (convertMe.Length > 0)
            {
                try { 

                // For a float to be read correctly, it must be read using the NumberFormat provided by the running CurrentCulture.  Because the program will be running 
                // in different cultures in different countries, setting it to use the Invariant culture would prevent it from reading correctly, because the Invariant culture
                // would use "." as a decimal separator instead of what is expected in that country.
                // so we get current culture info and use it.
                float val = float.Parse(convertMe, CultureInfo.CurrentCulture.NumberFormat);
                // The product is written with float ToString in the current culture, so a
                // comma-decimal culture gives text such as "5,08" for "2" times 2.54. Callers that
                // parse this back must use the same culture.
                retval = (val * conversionFactor).ToString();
            }
                catch (Exception)
                {
                }

            }
            return retval;
        }

        public static string ConverterWithIntegerRound(string convertMe, float conversionFactor)
        {
            // same as converter, but round and only show the whole number
            string retval = "0.0";
            // Empty or unparseable text still returns "0.0", not a whole number, so callers get
            // the same fallback as from Converter.
            if (convertMe.Length > 0)
            {
                try
                {

                    // For a float to be read correctly, it must be read using the NumberFormat provided by the running CurrentCulture.  Because the program will be running 
                    // in different cultures in different countries, setting it to use the Invariant culture would prevent it from reading correctly, because the Invariant culture
                    // would use "." as a decimal separator instead of what is expected in that country.
                    // so we get current culture info and use it.
                    double val = double.Parse(convertMe, CultureInfo.CurrentCulture.NumberFormat);
                    // Math.Round with no mode rounds halves to even, so 2.5 becomes 2 and 3.5
                    // becomes 4. For "100" kph, the product of about 62.1371 gives "62". The float
                    // factor is widened to double, so it carries only float precision.
                    retval = (Math.Round((val * conversionFactor))).ToString();
                }
                catch (Exception)
                {
                }
            }
            return retval;
        }

        /// <summary>
        /// The float overloads skip text parsing and the "0.0" fallback entirely.
        /// </summary>
        public static float ConverterF(float convertMe, float conversionFactor)
        {
            return convertMe * conversionFactor;
        }

        public static string InchesToCm(string convertMe)
        {
            return Conversions.Converter(convertMe, 2.54f);
        }

        public static float InchesToCm(bool isMetric, float convertMe)
        {
            return isMetric?Conversions.ConverterF(convertMe, 2.54f):convertMe;
        }

        public static string CmToInches(string convertMe)
        {
            return Conversions.Converter(convertMe, 0.3937f);
        }

        public static string CmToInches(bool isMetric, string convertMe)
        {
            return isMetric?Conversions.Converter(convertMe, 0.3937f):convertMe;
        }

        public static string FeetToMeter(bool isMetric, string convertMe)
        {
            return isMetric?FeetToMeter(convertMe):convertMe;
        }
        
        public static string FeetToMeter(string convertMe)
        {
            return Conversions.Converter(convertMe, 0.3048f);
        }

        public static float FeetToMeter(bool isMetric, float convertMe)
        {
            return isMetric?Conversions.ConverterF(convertMe, 0.3048f):convertMe;
        }

        public static string MeterToFeet(string convertMe)
        {
            return Conversions.Converter(convertMe, 3.2808f);
        }

        public static string MeterToFeet(bool isMetric, string convertMe)
        {
            return isMetric?Conversions.Converter(convertMe, 3.2808f):convertMe;
        }

        public static string AcreToHectare(string convertMe)
        {
            return Conversions.Converter(convertMe, 0.4047f);
        }

        public static float AcreToHectare(bool isMetric, float convertMe)
        {
            return isMetric?Conversions.ConverterF(convertMe, 0.4047f):convertMe;
        }

        public static string HectareToAcre(string convertMe)
        {
            return Conversions.Converter(convertMe, 2.471f);
        }

        public static string HectareToAcre(bool isMetric, string convertMe)
        {
            return isMetric?Conversions.Converter(convertMe, 2.471f):convertMe;
        }

        public static string NumberPerAcreToNumberPerHectare(string convertMe)
        {
            return Conversions.Converter(convertMe, 2.471f);
        }

        public static float NumberPerAcreToNumberPerHectare(bool isMetric, float convertMe)
        {
            return isMetric?Conversions.ConverterF(convertMe, 2.471f):convertMe;
        }

        public static string NumberPerHectareToNumberPerAcre(string convertMe)
        {
            return Conversions.Converter(convertMe, 0.4047f);
        }

        public static string NumberPerHectareToNumberPerAcre(bool isMetric, string convertMe)
        {
            return isMetric?Conversions.Converter(convertMe, 0.4047f):convertMe;
        }

        public static string TonsPAToMgHa(string convertMe)
        {
            return Conversions.Converter(convertMe, 2.2416f);
        }

        public static float TonsPAToMgHa(bool isMetric, float convertMe)
        {
            return isMetric?Conversions.ConverterF(convertMe, 2.2416f):convertMe;
        }

        public static string MgHaToTonsPA(string convertMe)
        {
            return Conversions.Converter(convertMe, 0.4461f);
        }

        public static string MgHaToTonsPA(bool isMetric, string convertMe)
        {
            return isMetric?Conversions.Converter(convertMe, 0.4461f):convertMe;
        }

        public static string MphToKph(string convertMe)
        {
            return Conversions.Converter(convertMe, 1.60934f);
        }

        public static string MphToKph(bool isMetric, string convertMe)
        {
            return isMetric?Conversions.Converter(convertMe, 1.60934f):convertMe;
        }

        public static string KphToMph(string convertMe)
        {
            return Conversions.Converter(convertMe, 0.621371f);
        }

        public static string KphToMphIntegral(string convertMe)
        {
            return Conversions.ConverterWithIntegerRound(convertMe, 0.621371f);
        }

        public static string KphToMph(bool isMetric, string convertMe)
        {
            return isMetric?Conversions.Converter(convertMe, 0.621371f):convertMe;
        }

        public static string FToC(string convertMe)
        {
            // This parse sits outside any try, so unlike Converter an empty or unparseable value
            // raises its exception to the caller. For "212": 212 - 32 = 180, and 180 times 0.55556
            // gives about 100.0008.
            float val = float.Parse(convertMe, CultureInfo.CurrentCulture.NumberFormat);
            val -= 32.0f;
            // val is written back out in the current culture so that Converter, which parses with
            // the current culture, reads it correctly.
            return Conversions.Converter(val.ToString(), 0.55556f);
        }

        public static string FToC(bool isMetric, string convertMe)
        {
            // With no conversion wanted the value is passed back as it is, unparsed.
            if (!isMetric)
            {
                return convertMe;
            }
            // As in FToC(string), the 32 offset is taken off before scaling, and a parse failure
            // here is not caught.
            float val = float.Parse(convertMe, CultureInfo.CurrentCulture.NumberFormat);
            val -= 32.0f;
            return Conversions.Converter(val.ToString(), 0.55556f);
        }

        public static string CToF(string convertMe)
        {
            // Scaling comes before adding 32, so "100" becomes 180 and then 212. Converter's text
            // is parsed back with the same culture that wrote it.
            string valC = Conversions.Converter(convertMe, 1.8f);
            float valF = float.Parse(valC, CultureInfo.CurrentCulture.NumberFormat);
            valF += 32.0f;
            return valF.ToString();
        }

        public static string CToF(bool isMetric, string convertMe)
        {
            // The conversion runs even when isMetric is false; only the returned value depends on
            // the flag.
            string valC = Conversions.Converter(convertMe, 1.8f);
            float valF = float.Parse(valC, CultureInfo.CurrentCulture.NumberFormat);
            valF += 32.0f;
            return isMetric?valF.ToString():convertMe;
        }

        public static string GetUnitString(bool isMetric, string inUnit)
        {

            // Keys not listed in either switch fall through to the return below and come back
            // unchanged. In US units, "inches" and "feet" serve as their own labels.
            if (!isMetric)
            {
                switch (inUnit) {
                   case "inches": case "feet": return inUnit;
                   case "number": return "#";
                   case "number_per_acre": return "#/acre";
                   case "tons_per_acre": return "tons/acre";
                }
            } else {
                switch (inUnit)
                {
                    case "inches": return "cm";
                    case "feet": return "m";
                    case "number": return "#";
                    case "number_per_acre": return "#/ha";
                    case "tons_per_acre": return "Mg/ha";
                }
            }
            return inUnit;
        }

        /// <summary>
        /// Only '.' is treated as the decimal separator, whatever the culture, and the result
        /// keeps it. Text without one, or with an empty side such as "12." or ".5", is returned
        /// as is.
        /// </summary>
        public static string FormatNumber(string num)
        {
            if (num.Contains("."))
            {
                // Only the first two pieces are used, so for text with several dots, such as
                // "1.2.3", the rest is dropped and "1.2" is rounded.
                string[] numParts = num.Split('.');
                if (numParts[0].Length > 0 && numParts[1].Length > 0)
                {
                    int digits = numParts[1].Length;
                    int sigDigits = 0;
                    // Counts the zeros right after the dot; for "0.000456" this is 3.
                    for (int i = 0; i < digits && '0' == numParts[1][i]; i++)
                    {
                        sigDigits += 1;
                    }
                    // A value below one with a non-zero fraction keeps two digits past its leading
                    // zeros, so "0.000456" rounds to 5 places, giving "0.00046". A negative such
                    // as "-0.05" has "-0" before the dot and takes the two-place path.
                    if (numParts[0] == "0" && sigDigits != digits)
                    {
                        sigDigits += 2;
                        // Parsing uses the invariant culture to match the split on '.'. Text that
                        // is not numeric on either side throws here.
                        num = Math.Round(double.Parse(string.Format("{0}.{1}", numParts[0], numParts[1]), CultureInfo.InvariantCulture), sigDigits).ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Other values round to two places, for instance "12.3456" to "12.35". An
                        // all-zero fraction such as "0.0" gives "0", since trailing zeros are not
                        // written.
                        num = Math.Round(double.Parse(string.Format("{0}.{1}", numParts[0], numParts[1]), CultureInfo.InvariantCulture), 2).ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
            return num;
        }

        public static string CvtToMetric(bool isMetric, string inUnit, string valToConvert)
        {
            // Unlisted units, including "number", and every value when isMetric is false pass
            // through unconverted but are still rounded by FormatNumber.
            string retval = valToConvert;

            if (isMetric)
            {
                switch (inUnit)
                {
                    case "inches": retval = InchesToCm(valToConvert); break;
                    case "feet": retval = FeetToMeter(valToConvert); break;
                    case "number_per_acre": retval = NumberPerAcreToNumberPerHectare(valToConvert); break;
                    case "tons_per_acre": retval = TonsPAToMgHa(valToConvert); break;
                };
            }
            // Converted text comes from Converter in the current culture, so FormatNumber rounds
            // it only when that culture writes '.' as the decimal point. Unparseable input in
            // metric mode becomes "0.0" and then "0".
            return (FormatNumber(retval));
        }

        /// <summary>
        /// Headers marked with '~' get their unit label appended. The key is the first
        /// space-separated word of the text before the first '~'. For example, a header "Depth~x"
        /// yields the key "Depth", and if the lookup maps it to "cm" the header becomes "Depth
        /// (cm)".
        /// </summary>
        public static void AddUnitsToColumn(DataGrid dg, IUnitLookup data)
        {
            var unitLookup = data.UnitLookup;

            foreach (var col in dg.Columns)
            {
                // Non-null headers are cast to string, so this expects text headers. A rewritten
                // header has no '~', so calling this again leaves it alone, while a header whose
                // key is not found keeps its '~' text.
                if (col.Header != null && ((string)col.Header).Contains("~"))
                {
                    string hdr = ((string)col.Header).Split('~')[0];
                    string key = hdr.Split(' ')[0];
                    if (unitLookup.ContainsKey(key))
                    {
                        col.Header = string.Format("{0} ({1})", hdr, unitLookup[key]);
                    }
                }
            }
        }
    }
}
