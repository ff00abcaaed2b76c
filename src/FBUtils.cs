/*
 * Helpers for reading fuelbed values. GetVal returns the first stored value of a value/attribute
 * pair, and passes it through metric conversion when a unit attribute is present. GetCharPos lists
 * each index where a character occurs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FFT
{
    class FBUtils
    {

        private static Predicate<XAttribute> ge;

        /// <summary>
        /// method <c>GetVal</c> returns the first value, converted to metric when it carries a unit
        /// </summary>
        /// 
        public static string GetVal(ValsAttrs va, bool isMetric)
        {
            // A missing entry yields the text "0" rather than null.
            if (va == null)
                return "0";

            XAttribute xa = va.Attrs.Find(x => x.Name.LocalName == "unit");
            
            if (xa != null)
            {
                return Conversions.CvtToMetric(isMetric, xa.Value, va.Vals.First());
            }
           
             return va.Vals.First();
            
        }

        /// <summary>
        /// For example, "/a/b" searched for '/' returns [0, 2].
        /// </summary>
        public static int[] GetCharPos(string s, char c)
        {
            List<int> positions = new List<int>();
            for (int i = 0; i < s.Count(); i++)
                if (s[i].Equals(c))
                    positions.Add(i);

            return positions.ToArray();

        }
    }

}
