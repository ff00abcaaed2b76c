/*
 * Builds a two-way lookup between codes and descriptions from entries of the form "code ~
 * description". It also converts comma-separated code lists to newline-separated description lists
 * and back. The editor windows fill their pick lists from Items().
 */
using System;
using System.Collections.Generic;

namespace FFT.Editor
{
    internal class ConstantItems
    {
        private Dictionary<String, String> _numToDesc;
        private Dictionary<String, String> _descToNum;

        /// <summary>
        /// Each entry is split on '~' and both halves trimmed, so "3 ~ Grass" maps 3 to Grass and
        /// Grass to 3. An entry without '~' throws, and a repeated code or description throws on
        /// Add.
        /// </summary>
        public ConstantItems(List<String> items)
        {
            _numToDesc = new Dictionary<String, String>();
            _descToNum = new Dictionary<String, String>();
            foreach (String rep in items)
            {
                String[] bits = rep.Split('~');
                String num = bits[0].Trim();
                String desc = bits[1].Trim();
                _numToDesc.Add(num, desc);
                _descToNum.Add(desc, num);
            }
        }

        public List<String> Items()
        {
            return new List<string>(_numToDesc.Values);
        }

        /// <summary>
        /// An empty description yields an empty string. An unknown non-empty one throws
        /// KeyNotFoundException.
        /// </summary>
        public String NumFromDesc(String desc)
        {
            if (desc.Length > 0) return _descToNum[desc];
            return "";
        }

        /// <summary>
        /// Empty input, input starting with '-', and unknown codes all yield an empty string rather
        /// than throwing.
        /// </summary>
        public String DescFromNum(String num)
        {
            if (num.Length > 0 && !num.StartsWith("-"))
            {
                if (_numToDesc.ContainsKey(num))
                {
                    return _numToDesc[num];
                }
            }
            return "";
        }

        /// <summary>
        /// Turns "1, 3" into the descriptions of codes 1 and 3 on separate lines, with the last
        /// newline trimmed. An unknown code throws.
        /// </summary>
        public String CreateMultilineString(String items)
        {
            String rv = "";
            if (items.Length > 0 && !items.StartsWith("-"))
            {
                String[] bits = items.Split(',');
                System.Text.StringBuilder builder = new System.Text.StringBuilder();
                foreach (String item in bits)
                {
                    String num = item.Trim();
                    builder.Append(String.Format("{0}\n", _numToDesc[num]));
                }
                rv = builder.ToString().TrimEnd('\n');
            }
            return rv;
        }

        /// <summary>
        /// Reverses CreateMultilineString. Every line must be a known description, so an empty
        /// input splits into one empty line and throws.
        /// </summary>
        public String ReduceMultilineString(String items)
        {
            String[] lines = items.Split('\n');
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            foreach (String line in lines)
            {
                builder.Append(String.Format("{0},", _descToNum[line]));
            }
            return builder.ToString().TrimEnd(',');
        }
    }
}
