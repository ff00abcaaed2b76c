namespace FFT.Editor
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System;

    /// <summary>
    /// used as row in description grid for the ViewModel
    /// </summary>
    public class DescriptionRep : NotifyPropertyChangedBase, IDataErrorInfo, IReadonly
    {
        /// <summary>
        /// change tracker and related validator
        /// </summary>
        Dictionary<string, PropertyProxy> _tracker;

        // added for csv files as reference fuelbeds.
        bool _readonly;

        /// <summary>
        /// acts both like CTOR and a sort of factory method.
        /// </summary>
        /// <param name="inputData"></param>
        public DescriptionRep(string[] inputData)
        {
            // Each tracked entry holds the value loaded from the file, and change checks compare
            // the current property against it. Fuelbed is not tracked, so it never registers as a
            // change.
            _tracker = new Dictionary<string, PropertyProxy>();

            // save fuelbed no
            this.Fuelbed = inputData[0];

            // FuelbedName
            this.FuelbedName = inputData[1];
            _tracker.Add("FuelbedName", new PropertyProxy(isEditable: true, original: FuelbedName, predicate: Validators.GetNullValidator()));

            // FuelbedDescription
            this.FuelbedDescription = inputData[2];
            _tracker.Add("FuelbedDescription", new PropertyProxy(isEditable: true, original: FuelbedDescription, predicate: Validators.GetNullValidator()));
        }

        /// <summary>
        /// the name, { "fuelbedNo", "FCCS_{0}" }, accessed via view binding
        /// </summary>
        public string Fuelbed { get; set; }

        /// <summary>
        /// the name accessed via view binding
        /// </summary>
        public string FuelbedName { set; get; }

        /// <summary>
        /// the description accessed via view binding
        /// </summary>
        public string FuelbedDescription { set; get; }

        // returns changes for the rep and resynchs so it is no longer 
        // changed and turns button off.
        public Changes GetValidChanges()
        {
            // The flags must be computed before UpdateTrackedValues resyncs the originals below.
            // After that every field equals its original and all flags would read false.
            Changes newChanges = new Changes();
            newChanges.changedIndices = new bool[3];
            newChanges.fuelbedName = this.Fuelbed;
            newChanges.changedIndices[0] = false;
            // Slot 0 stands for the Fuelbed column and is never set. Slots 1 and 2 must match the
            // writes in Description.SaveValidChanges.
            newChanges.changedIndices[1] = (this.FuelbedName != _tracker["FuelbedName"].Original);
            // Equals is called on the current value, so FuelbedDescription must not be null here.
            // The name check uses != and tolerates null.
            newChanges.changedIndices[2] = (!this.FuelbedDescription.Equals(_tracker["FuelbedDescription"].Original));

            // we use the feature of the rep as a change tracker to figure out what has been been changed since it was last set.
            WindowUtils.UpdateTrackedValues(this, _tracker);
            return newChanges;
        }

        /// <summary>
        /// Gets if valid
        /// </summary>
        public bool IsValid { get { return EditorUtils.IsValid(_tracker); } }

        /// <summary>
        /// Gets if changed
        /// </summary>
        public bool IsChanged { get { return WindowUtils.Changed(this, _tracker); } }

        /// <summary>
        /// Gets/Sets readonly
        /// </summary>
        public bool Readonly 
        {
            get { return _readonly; }
            set { _readonly = value; }
        }



        #region Validation Support

        /// <summary>
        /// Gets indexer
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public string this[string itemName]
        {
            get
            {
                // Only tracked properties are validated. Any other column reports no error.
                if (_tracker.ContainsKey(itemName))
                {
                    // Reflection reads the property named by the key and casts it to string, so
                    // every tracked key must name a string property of this class.
                    var prop = this.GetType().GetProperty(itemName);
                    string value = (string)prop.GetValue(this, null);
                    string result = _tracker[itemName].predicate(value);
                    // A null message means valid. The result is stored on the tracker, and IsValid
                    // is re-raised so bindings read it again.
                    _tracker[itemName].valid = (result == null);
                    this.FireNotifyPropertyChanged(o => o.IsValid);

                    return result;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets error
        /// </summary>
        public string Error { get { throw new System.NotSupportedException();} } 

        #endregion
    }

    /// <summary>
    /// corresponds to tab
    /// </summary>
    public class Description : IFuelbedTab
    {
        /// <summary>
        /// all fuelbeds associated with episode
        /// </summary>
        List<Fuelbed> _fbs;

        /// <summary>
        /// data for the grid
        /// </summary>
        ObservableCollection<DescriptionRep> _rows;

        /// <summary>
        /// Extracts uncertainty fbs/fccs number from full path of fuelbed file.
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        private string GetFuelbed(string fullpath)
        {
            // Drops directory and extension, so "fuelbeds/FCCS_52.xml" gives "FCCS_52".
            // SaveValidChanges later matches this name against FuelbedFileName.
            return Path.GetFileNameWithoutExtension(fullpath);
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="fbs"></param>
        public Description(List<Fuelbed> fbs)
        {
            _fbs = fbs;
            _rows = new ObservableCollection<DescriptionRep>();
            foreach (Fuelbed xFuelbed in fbs)
            {
                DescriptionRep ufr = new DescriptionRep(new string[] 
                        {                          
                            GetFuelbed(xFuelbed.FuelbedFileName),
                            xFuelbed["/FCCS_file/fuelbed_name"],
                            xFuelbed["/FCCS_file/fuelbed_description"]
                        });
                // Reference fuelbeds are flagged read-only for the view.
                ufr.Readonly = EditorUtils.IsReferenceFB(xFuelbed.FuelbedFileName);
                _rows.Add(ufr);
            }
        }

        /// <summary>
        /// Checks that every row of the grid holds valid values
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            bool isValid = true;
            foreach (DescriptionRep cur in _rows)
            {
                if (!cur.IsValid)
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Saves any chantes made during the course of the edit.
        /// </summary>
        public void SaveValidChanges()
        {
            foreach (var ufr in _rows)
            {
                if (ufr.IsChanged)
                {
                    // This call resyncs the row's tracker, so the same edits are not reported on a
                    // later save.
                    Changes changes = ufr.GetValidChanges();

                    // now find fuelbed associated with changes struct we just made
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    // With no match, nothing is written for this row.
                    if(fb != null)
                    {
                        var indices = changes.changedIndices;
                        if (indices[1]) { fb["/FCCS_file/fuelbed_name"] = ufr.FuelbedName; }
                        if (indices[2]) { fb["/FCCS_file/fuelbed_description"] = ufr.FuelbedDescription; }
                    }
                }
            }
        }

        /// <summary>
        /// Provides access to rows for view binding
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<DescriptionRep> Rows() { return _rows; }
    }
}
