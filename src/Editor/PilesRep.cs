/*
 * Holds one fuelbed's pile data as a grid row: the three component loadings, their summed total,
 * and the pile-group table as a header plus row strings. The constructor splits the input array,
 * computes the total and registers the four loadings with the change tracker. GetValidChanges
 * packages the current values for Piles.SaveValidChanges and then refreshes the tracked values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace FFT.Editor
{
    public class PilesRep : GridRepBase, ITabRepType, IReadonly
    {
        // tuple with header and rows
        Tuple<string, List<string>> _pileData;
        string _totalLoading;
        string _cleanLoading;
        string _dirtyLoading;
        string _verydirtyLoading;


        public PilesRep(string[] inputData, Tuple<string, List<string>> pileData)
        {
            // Only the file name without directory or extension is kept, and Piles matches rows
            // against that form.
            this.Fuelbed = Path.GetFileNameWithoutExtension(inputData[0]);
            // This call also fills the three component fields directly, and it must come before
            // the tracker entries below, which are given those loaded values.
            TotalLoading = SetComponentLoadingsAndRetrieveTotal(inputData[1], inputData[2], inputData[3]);

            _tracker.Add("TotalLoading", new PropertyProxy (true,TotalLoading,Validators.GetNullValidator ()));
            _tracker.Add("CleanLoading", new PropertyProxy (true, CleanLoading, Validators.GetNullValidator()));
            _tracker.Add("DirtyLoading", new PropertyProxy(true, DirtyLoading, Validators.GetNullValidator()));
            _tracker.Add("VDirtyLoading", new PropertyProxy(true, VDirtyLoading, Validators.GetNullValidator()));

            _pileData = pileData;

            Present = true;
        }



        #region Normal interface

        public string Fuelbed { get; set; }
        public string TotalLoading 
        { 
            get
            {
                return _totalLoading;
            }
            set
            {
                _totalLoading = value;
                // Only TotalLoading raises a change notification; the three component setters
                // below do not.
                InternalFireNotifyPropertyChanged("TotalLoading");
            }
        }

        public Tuple<string, List<string>> PileData
        {
            get { return _pileData; }
            set { _pileData = value; }
        }

        public string CleanLoading 
        { 
            get
            {
                return _cleanLoading;
            }
            set
            {
                _cleanLoading = value;
            }
        }

        public string DirtyLoading
        { 
            get
            {
                return _dirtyLoading;
            }
            set
            {
                _dirtyLoading = value;
            }
        }

        public string VDirtyLoading 
        { 
            get
            {
                return _verydirtyLoading;
            }
            set
            {
                _verydirtyLoading = value;
            }
        }

        public string SetComponentLoadingsAndRetrieveTotal(string clean, string dirty, string vdirty)
        {
            // Unparsable or null inputs are skipped by the empty catch, so "1.5", "2", "" sums to
            // 3.5 and returns "3.5", while a sum of zero or less returns "0.0". The fields get the
            // raw strings, and _totalLoading gets the unformatted sum, which the constructor then
            // overwrites with the returned value.
            string result = "0.0";

            float tmp = 0.0f;
            List<string> fbs = new List<string>();
            fbs.Add(clean);
            fbs.Add(dirty);
            fbs.Add(vdirty);
            foreach (var item in fbs)
            {
                try
                {
                    tmp += float.Parse(item);
                }
                catch (Exception)
                {
                }
            }

            _cleanLoading = clean;
            _dirtyLoading = dirty;
            _verydirtyLoading = vdirty;
            _totalLoading = tmp.ToString();

            if (tmp > 0)
            {
                result = String.Format("{0}", tmp);
            }

            
            return result;
        }

        /// <summary>
        /// Pile rows carry no species here: reading gives an empty string and assignments are
        /// ignored.
        /// </summary>
        public string Species
        {
            get { return ""; }
            set { ; }
        }

        public void MakeEmpty()
        {
        }
        #endregion

        public ChangedPileData GetValidChanges()
        {
            var foo = new ChangedPileData();

            foo.fuelbedName = Fuelbed;
            foo.cleanLoading = _cleanLoading;
            foo.dirtyLoading = _dirtyLoading;
            foo.verydirtyLoading = _verydirtyLoading;
            // The header and row list are handed over as the same objects held in _pileData, not
            // copies.
            foo.header = _pileData.Item1;
            foo.pileRows = _pileData.Item2;

            // needs to be called last
            WindowUtils.UpdateTrackedValues<PilesRep>(this, _tracker);

            return foo;
        }
    }
}
