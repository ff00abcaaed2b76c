/*
 * Holds per-property change-tracking and validation state, and builds composed string validators.
 * PropertyProxy keeps a property's original text in Original: WindowUtils.UpdateTrackedValues
 * writes it, WindowUtils.Changed compares the current value against it, and
 * WindowUtils.SetTrackerValidation sets DoValidation across a whole tracker dictionary.
 * ComposedValidator returns delegates that give an error message, or null when the value passes.
 */
using FFT.Annotations;
using System;

namespace FFT
{
    public class PropertyProxy
    {
        private string _origValue;
        public bool valid;
        public Func<string, string> predicate;

        /// <summary>
        /// Original stays null here until UpdateTrackedValues fills it. Changed never reads a null
        /// current value, so a proxy in this state always counts as changed.
        /// </summary>
        public PropertyProxy()
        {
            this.valid = true;
            this.DoValidation = false;
            this.predicate = null;
        }
        public PropertyProxy(bool valid, Func<string, string> predicate)
        {
            this.valid = valid;
            this.DoValidation = true;
            this.predicate = predicate;
        }
        /// <summary>
        /// Passing the original value up front lets Changed compare values without a prior
        /// UpdateTrackedValues call.
        /// </summary>
        public PropertyProxy(bool isEditable, string original, Func<string, string> predicate)
        {
            this.valid = isEditable;
            _origValue = original;
            this.DoValidation = true;
            this.predicate = predicate;
        }
        public string Original
        {
            get
            {
                return this._origValue;
            }
            set
            {
                this._origValue = value;
            }
        }

        public bool DoValidation { get; set; }
    }

    public class PropertyProxyP
    {
        public bool valid;
        public bool doValidation;
        public bool taggedInvalid;
        public Func<string, string> predicate;

        public PropertyProxyP(bool valid, Func<string,string> predicate)
        {
            this.doValidation = true;
            this.taggedInvalid = false;
            this.valid = valid;
            this.predicate = predicate;
        }
    }
    public class ComposedValidator
    {
        public ComposedValidator()
        {
        }
        /// <summary>
        /// Returns a function that'll give the total validation errors for a string as a percent with a type checker
        /// </summary>
        /// <param name="funcPctChecker"></param>
        /// <param name="rowChecker"></param>
        /// <returns></returns>
        public static Func<string, string> GetPctRangeChecker(Func<string, string> funcPctChecker, Func<string> rowChecker)
        {
            // A null result means no error. The row check runs only when the value check passes:
            // if funcPctChecker returns "Out of range", that message is returned and rowChecker is
            // never called. When both return null, the delegate returns null.
            Func<string, string> temp = delegate (string val)
            {
                string result = null;
                result = funcPctChecker(val);
                if (result == null)
                {
                    result = rowChecker();
                }
                return result;
            };
            return temp;
        }
        /// <summary>
        /// Simply returns a range checker
        /// </summary>
        /// <param name="funcRangeChecker"></param>
        /// <param name="rowChecker"></param>
        /// <returns></returns>
        public static Func<string, string> GetRangeChecker(Func<string, string> funcRangeChecker, Func<string> rowChecker)
        {
            // Same composition as GetPctRangeChecker: the value check runs first, and the row
            // check runs only when the value check returns null.
            Func<string, string> temp = delegate (string val)
            {
                string result = null;
                result = funcRangeChecker(val);
                if (result == null)
                {
                    result = rowChecker();
                }
                return result;
            };
            return temp;
        }
    }
}
