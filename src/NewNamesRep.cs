/*
 * Binding source for the copy-fuelbed dialog: it holds the original file name and description and
 * validates the proposed ones through IDataErrorInfo. Each proposed property is registered in
 * _tracker with a validator; the indexer runs it and records the outcome, and IsValid combines the
 * outcomes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace FFT
{
    public class NewNamesRep : NotifyPropertyChangedBase, IDataErrorInfo
    {
        public NewNamesRep(string filename, string fileDesc)
        {
            this.FuelbedOrig = filename;
            this.FuelbedDescOrig = fileDesc;

            this.FuelbedProposed = "";
            // Accepts letters, digits, underscores and hyphens, optionally ending in .xml and
            // optionally preceded by one folder and a backslash, as in "my_fb", "my_fb.xml" or
            // "dir\my_fb.xml"; the empty starting value does not match.
            string regex = @"(^[a-zA-Z0-9_-]+\.xml$)|(^[a-zA-Z0-9_-]+$)|(^[a-zA-Z0-9_-]+\\[a-zA-Z0-9_-]+\.xml$)|(^[a-zA-Z0-9_-]+\\[a-zA-Z0-9_-]+$)";
            _tracker.Add("FuelbedProposed", new PropertyProxy(true, FuelbedProposed, Validators.GetRegexValidator(regex)));

            this.FuelbedDescProposed = "";
            _tracker.Add("FuelbedDescProposed", new PropertyProxy(true, FuelbedDescProposed, Validators.GetNonEmptyStringValidator()));
        }

        public string FuelbedOrig { get; set; }
        public string FuelbedDescOrig { get; set; }

        public string FuelbedProposed { get; set; }
        public string FuelbedDescProposed { get; set; }

        Dictionary<string, PropertyProxy> _tracker = new Dictionary<string, PropertyProxy>();
        /// <summary>
        /// Unlike EditorUtils.IsValid, every proxy counts here whatever its DoValidation flag.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool result = true;
                foreach (PropertyProxy proxy in _tracker.Values)
                {
                    result = result && proxy.valid;
                }
                return result;
            }
        }

        /// <summary>
        /// Reads the named property by reflection as a string, runs its validator, stores valid as
        /// whether the result is null, and raises IsValid changed; untracked names return null.
        /// </summary>
        public string this[string itemName]
        {
            get
            {
                if (_tracker.ContainsKey(itemName))
                {

                    string propValue = (string)(this.GetType().GetProperty(itemName).GetValue(this, null));
                    var result = _tracker[itemName].predicate(propValue);

                    // update the tracker
                    _tracker[itemName].valid = result == null;
                    this.FireNotifyPropertyChanged(o => o.IsValid);

                    return result;
                }
                return null;
            }
        }
        public string Error
        {
            get { throw new System.NotSupportedException(); }
        }
    } // NewNamesRep
} // FFT
