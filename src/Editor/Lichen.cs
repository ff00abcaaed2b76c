/*
 * Builds one editable grid row per fuelbed for ground lichen cover, depth and loading, and writes
 * edited values back into the fuelbed documents. Lichen reads the three values from fixed paths
 * and puts each fuelbed's values into a LichenRep. The LichenRep keeps each value's original in
 * its tracker, together with a range check for that field. SaveValidChanges asks each changed row
 * which fields differ from their originals and writes only those back, passing depth and loading
 * through the conversion helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor {
    public class Lichen : GridBase<LichenRep>, IFuelbedTab {
        const string _xpathCover = "/FCCS_file/fuelbed/moss_lichen_litter/ground_lichen/percent_cover";
        const string _xpathDepth = "/FCCS_file/fuelbed/moss_lichen_litter/ground_lichen/depth";
        const string _xpathLoading = "/FCCS_file/fuelbed/moss_lichen_litter/ground_lichen/loading";

        /// <summary>
        /// The first fuelbed in fbs sets the depth unit label for the whole grid, so fbs must not
        /// be empty. The input array is ordered fuelbed, cover, depth, loading, which is the order
        /// LichenRep reads.
        /// </summary>
        public Lichen(List<Fuelbed> fbs, bool isMetric) : base(null, fbs, isMetric, "","") {

            InitLookup(isMetric, fbs.First());            
            foreach (Fuelbed fb in fbs) {
                LichenRep rep = new LichenRep(new string[] {
                    GetFuelbed(fb.FuelbedFileName), fb[_xpathCover], FBUtils.GetVal(fb.GetFatValue(_xpathDepth), isMetric), FBUtils.GetVal(fb.GetFatValue(_xpathLoading),isMetric) }, isMetric);

                // Rows for fuelbeds that EditorUtils.IsReferenceFB flags are marked read-only.
                rep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(rep);
            }
        }

        /// <summary>
        /// The depth label comes from the unit attribute on the first fuelbed's depth value, so
        /// that attribute must be present. Loading gets a fixed label for the chosen unit system.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb) {
            string units = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDepth).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Depth", units);

            units = isMetric ? "Mg/ha" : "tons/acre";
            _unitLookup.Add("Loading", units);
        }

        public void SaveValidChanges() {
            foreach (LichenRep rep in _rows) {
                if (rep.IsChanged) {
                    Changes c = rep.GetValidChanges();
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, c.fuelbedName);
                    if (fb != null) {
                        bool[] changedIndices = c.changedIndices;
                        // Index 1 is cover, 2 is depth and 3 is loading, as
                        // LichenRep.GetValidChanges sets them; index 0 is always false.
                        if (changedIndices[1])
                            fb[_xpathCover] = rep.PercentCover;
                        if (changedIndices[2])
                            fb[_xpathDepth] = Conversions.CmToInches(_isMetric, rep.Depth);
                        if (changedIndices[3]) {
                            // Only the exact string "0" removes the loading element; any other
                            // text, such as "0.0", is converted and written. Modified is set by
                            // hand on the removal path.
                            if (rep.Loading == "0") {
                                fb.removeElement(_xpathLoading);
                                fb.Modified = true;
                            } else
                                fb[_xpathLoading] = Conversions.MgHaToTonsPA(_isMetric, rep.Loading);
                        }
                    }
                }
            }
        }
    }

    public class LichenRep : GridRepBase, ITabRepType, IReadonly {
        public LichenRep(string[] inputData, bool isMetric) {
            // Read-only
            this.Fuelbed = inputData[0];

            // Percent cover
            this.PercentCover = inputData[1];
            _tracker.Add("PercentCover", new PropertyProxy(true, this.PercentCover, Validators.PercentRangeChecker()));

            // Depth
            this.Depth = inputData[2];
            // The upper limits are 30 for depth and 150 for loading in the file's units. They are
            // passed through the conversion helpers with isMetric so the check uses the same units
            // as the displayed values.
            _tracker.Add("Depth", new PropertyProxy(true, this.Depth, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 30))));

            // Loading
            this.Loading = inputData[3];
            _tracker.Add("Loading", new PropertyProxy(true, this.Loading, Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            SetPresent(inputData, null);
        }

        public string Fuelbed {
            get;
            set;
        }

        public string PercentCover {
            get;
            set;
        }

        public string Depth {
            get;
            set;
        }

        public string Loading {
            get;
            set;
        }

        public void MakeEmpty() {
            PercentCover = "";
            Depth = "";
            Loading = "";
        }

        public string Species {
            get { return ""; }
            set { }
        }

        public Changes GetValidChanges() {
            Changes c = new Changes();
            c.changedIndices = new bool[4];
            // A row that is not Present is blanked first, so every field with a non-empty original
            // counts as changed.
            if (!Present)
                MakeEmpty();

            c.fuelbedName = this.Fuelbed;
            c.changedIndices[0] = false;                                    // Fuelbed
            c.changedIndices[1] = this.PercentCover != _tracker["PercentCover"].Original;   // Percent cover
            c.changedIndices[2] = this.Depth != _tracker["Depth"].Original; // Depth
            c.changedIndices[3] = this.Loading != _tracker["Loading"].Original; // Loading
            // This runs after the comparisons, so they still see the originals from before this
            // save.
            WindowUtils.UpdateTrackedValues(this, _tracker);

            return c;
        }
    }
}
