/*
 * Holds one pile group's fields as strings for a data-bound editor form and reports per-field
 * errors through IDataErrorInfo. A dictionary keyed by property name pairs each checked field with
 * a proxy that carries its predicate and three flags: whether to validate, a forced-invalid tag,
 * and the last stored validity. The indexer, which the binding calls once per field, runs the
 * predicate, stores the outcome and raises a change for IsValid, which ANDs the stored outcomes.
 * The remaining public methods flip those flags by key and re-raise the change for that field so
 * the binding queries it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using FFT.Editor;

namespace FFT.Editor
{
    /// <summary>
    /// Structure for the pile group data.
    /// </summary>
    public class PileGroup : NotifyPropertyChangedBase, IDataErrorInfo
    {
        /// <summary>
        /// Keys must match property names exactly, because the indexer reads each value by
        /// reflection using the key. PileGroupID has no entry, so it is never checked and never
        /// counts toward IsValid.
        /// </summary>
        private Dictionary<string, PropertyProxyP> _track;

        public PileGroup ()
        {
            // Each predicate returns null for an acceptable value and a message otherwise, because
            // the indexer treats only a null result as valid.
            _track = new Dictionary<string, PropertyProxyP>
            {
                {"PileGroupName", new PropertyProxyP(true, Validators.GetNullValidator())},
                {"NumberOfPiles", new PropertyProxyP(true, Validators.isPositiveNumber)},
                {"W1", new PropertyProxyP(true, Validators.isPositiveNumber)},
                {"W2", new PropertyProxyP(true, Validators.isPositiveNumber)},
                {"L1", new PropertyProxyP(true, Validators.isPositiveNumber)},
                {"L2", new PropertyProxyP(true, Validators.isPositiveNumber)},
                {"H1", new PropertyProxyP(true, Validators.isPositiveNumber)},
                {"H2", new PropertyProxyP(true, Validators.isPositiveNumber)},
                {"PercentSoil", new PropertyProxyP(true, Validators.PercentRangeChecker())},
                {"Sp1", new PropertyProxyP(true, Validators.spValid)},
                {"P1", new PropertyProxyP(true, Validators.PercentRangeChecker())},
                {"Sp2", new PropertyProxyP(true, Validators.spValid)},
                {"P2", new PropertyProxyP(true, Validators.PercentRangeChecker())}
            };
        } // ctor
        
        /// <summary>
        /// Copies the editable fields from a loaded row. Sp1 and Sp2 receive the species names the
        /// row resolved from its TSNs, not the TSNs themselves. Pile type, shape, packing ratio,
        /// hand-pile species and quality are not carried over.
        /// </summary>
        public PileGroup(PileRowRep row) : this()
        {
            PileGroupName = row.pileGroupName;
            PileGroupID = row.pileGroupID;
            NumberOfPiles = row.numPiles;
            W1 = row.W1;
            W2 = row.W2;
            L1 = row.L1;
            L2 = row.L2;
            H1 = row.H1;
            H2 = row.H2;
            PercentSoil = row.soilPercent;
            Sp1 = row.species1_Name;
            P1 = row.species1_Percent;
            Sp2 = row.species2_Name;
            P2 = row.species2_Percent;
        }

        /// <summary>
        /// Resets every field, including PileGroupID, to an empty string. The stored validity flags
        /// keep their values until the indexer next evaluates each field.
        /// </summary>
        public void Clear()
        {
            PileGroupName = "";
            PileGroupID = "";
            NumberOfPiles = "";
            W1 = "";
            W2 = "";
            L1 = "";
            L2 = "";
            H1 = "";
            H2 = "";
            PercentSoil = "";
            Sp1 = "";
            P1 = "";
            Sp2 = "";
            P2 = "";
        }

        // Disable validation for the specific item.
        public void DisableValidation(string item)
        {
            // While doValidation is false, the indexer returns null without touching valid, so
            // IsValid keeps the outcome last stored for this field. An item with no entry in
            // _track throws KeyNotFoundException here and in the methods below.
            _track[item].doValidation = false;
            this.InternalFireNotifyPropertyChanged(item);
        }

        // Enable validation for the specific item
        public void EnableValidation(string item)
        {
            _track[item].doValidation = true;
            this.InternalFireNotifyPropertyChanged(item);
        }

        // Sets the specific item as internal *always* invalid.  
        public void tagInvalid(string item)
        {
            // The tag outlasts later edits. The indexer ANDs it into valid and replaces any
            // message with "Invalid input.", and IsValid also checks it directly.
            _track[item].taggedInvalid = true;
            this.InternalFireNotifyPropertyChanged(item);
        }

        // Removes the internal invalid tag from the specific item.
        public void tagValid(string item)
        {
            _track[item].taggedInvalid = false;
            this.InternalFireNotifyPropertyChanged(item);
        }
        
        // Forcibly set an item to valid regardless of the tagging or validations.
        public void setValid(string item)
        {
            // The override lasts only until the indexer next runs for this item with validation
            // on, since that recomputes valid. A taggedInvalid item still makes IsValid false.
            this._track[item].valid = true;
            this.InternalFireNotifyPropertyChanged(item);
        }
        
        // Forcibly set an item to invalid regardless of the tagging or validations.
        public void setInvalid(string item)
        {
            this._track[item].valid = false;
            this.InternalFireNotifyPropertyChanged(item);
        }
        
        // -- a bunch of simple properties.
        public String PileGroupName { get; set; }
        public String PileGroupID { get; set; }
        public String NumberOfPiles { get; set; }
        public String W1 { get; set; }
        public String W2 { get; set; }
        public String L1 { get; set; }
        public String L2 { get; set; }
        public String H1 { get; set; }
        public String H2 { get; set; }
        public String PercentSoil { get; set; }
        public String Sp1 { get; set; }
        public String P1 { get; set; }
        public String Sp2 { get; set; }
        public String P2 { get; set; }

        /// <summary>
        /// Reflects only outcomes stored by earlier indexer calls or setValid/setInvalid, not the
        /// current property values. Example: if every field is valid except Sp2, which is tagged
        /// invalid, the loop computes true &amp; … &amp; false = false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                bool _retVal = true;
                foreach (var key in _track.Keys)
                {
                    var t = _track[key];
                    _retVal &= (t.valid && !t.taggedInvalid);
                }
                return _retVal;
            }
        }
        
        public string this[string itemName]
        {
            get
            {
                if (_track[itemName].doValidation)
                {
                    // The key doubles as the property name, and the cast requires the property to
                    // be a string.
                    string value = (string) this.GetType().GetProperty(itemName).GetValue(this, null);
                    var result = _track[itemName].predicate(value);

                    // Stores the outcome before raising the IsValid change, so listeners see the
                    // field that was just checked.
                    _track[itemName].valid = (null == result && !_track[itemName].taggedInvalid);
                    NotifyPropertyChangedBaseExtensions.FireNotifyPropertyChanged(this, o => o.IsValid);
                    // A tagged field reports a fixed message even when its predicate passed.
                    result = _track[itemName].taggedInvalid ? "Invalid input." : result;
                    return result;
                }
                else
                {
                    NotifyPropertyChangedBaseExtensions.FireNotifyPropertyChanged(this, o => o.IsValid);
                    return null;
                }
            }
        } // this
        
        public string Error
        {
            // Whole-object errors are not supported; errors come only from the per-field indexer.
            get {throw new NotSupportedException();}
        }

    } // PileGroup
}// namespace
