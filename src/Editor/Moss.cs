/*
 * Builds one editable grid row per fuelbed for moss cover, depth, moss type and loading, and
 * writes edits back into the fuelbed documents. The moss type is stored in the file as a number.
 * MossRep turns that number into a description for its dropdown, and SaveValidChanges turns the
 * chosen description back into a number through the same ConstantItems lookup. Each row tracks its
 * original values, so only the fields that changed are written, and read-only rows are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor {
    public class Moss : GridBase<MossRep>, IFuelbedTab {
        const string _xpathCover = "/FCCS_file/fuelbed/moss_lichen_litter/moss/percent_cover";
        const string _xpathDepth = "/FCCS_file/fuelbed/moss_lichen_litter/moss/depth";
        const string _xpathType = "/FCCS_file/fuelbed/moss_lichen_litter/moss/type";
        const string _xpathLoading = "/FCCS_file/fuelbed/moss_lichen_litter/moss/loading";

        /// <summary>
        /// fbs must not be empty, because its first fuelbed sets the depth unit label. The array
        /// order is fuelbed, cover, depth, type number, loading, matching MossRep.
        /// </summary>
        public Moss(List<Fuelbed> fbs, bool isMetric) : base(null, fbs, isMetric, "","") {

            InitLookup(isMetric, fbs.First());            
            foreach (Fuelbed fb in fbs) {
                MossRep rep = new MossRep(new string[] {
                    GetFuelbed(fb.FuelbedFileName), fb[_xpathCover], FBUtils.GetVal(fb.GetFatValue(_xpathDepth), isMetric), fb[_xpathType], FBUtils.GetVal(fb.GetFatValue(_xpathLoading),isMetric) }, isMetric);

                rep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(rep);
            }
        }

        /// <summary>
        /// The depth label comes from the first fuelbed's depth unit attribute; loading gets a
        /// fixed label.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb) {
            string units = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDepth).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Depth", units);

            units = isMetric ? "Mg/ha" : "tons/acre";
            _unitLookup.Add("Loading", units);
        }

        public void SaveValidChanges() {
            foreach (MossRep rep in _rows) {
                if (rep.IsChanged && !rep.Readonly) {
                    Changes c = rep.GetValidChanges();
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, c.fuelbedName);
                    // A new moss-type lookup is built for each changed row and maps the selected
                    // description back to its stored number.
                    ConstantItems mosses = new ConstantItems(EditorConstants.GetMossType());
                    if (fb != null) {
                        bool[] changedIndices = c.changedIndices;
                        // Index 1 is cover, 2 depth, 3 type and 4 loading, as
                        // MossRep.GetValidChanges sets them.
                        if (changedIndices[1])
                            fb[_xpathCover] = rep.PercentCover;
                        if (changedIndices[2])
                            fb[_xpathDepth] = Conversions.CmToInches(_isMetric, rep.Depth);
                        if (changedIndices[3])
                            fb[_xpathType] = mosses.NumFromDesc(rep.TypeSelected);
                        if (changedIndices[4]) {
                            // Only the exact string "0" removes the loading element, and Modified
                            // is set by hand on that path.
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

    public class MossRep : GridRepBase, ITabRepType, IReadonly {
        public MossRep(string[] inputData, bool isMetric) {
            ConstantItems conItems = new ConstantItems(EditorConstants.GetMossType());

            // Fuelbed
            this.Fuelbed = inputData[0];

            // Percent cover
            this.PercentCover = inputData[1];
            _tracker.Add("PercentCover", new PropertyProxy(true, this.PercentCover, Validators.PercentRangeChecker()));

            // Depth
            this.Depth = inputData[2];
            _tracker.Add("Depth", new PropertyProxy(true, this.Depth, Validators.GetRangeChecker(0,Conversions.InchesToCm(isMetric, 30))));

            // Type of moss
            this.Type = conItems.Items();
            this.TypeSelected = conItems.DescFromNum(inputData[3]);
            _tracker.Add("TypeSelected", new PropertyProxy(true, this.TypeSelected, Validators.GetNullValidator()));

            // Loading
            this.Loading = inputData[4];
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

        public List<string> Type {
            get;
            set;
        }

        public string TypeSelected {
            get;
            set;
        }

        public string Loading {
            get;
            set;
        }

        /// <summary>
        /// Only the values are cleared; the Type option list stays, so the dropdown still has its
        /// choices.
        /// </summary>
        public void MakeEmpty() {
            PercentCover = "";
            Depth = "";
            TypeSelected = "";
            Loading = "";
        }

        /// <summary>
        /// Species always reads as empty and ignores writes.
        /// </summary>
        public string Species {
            get { return ""; }
            set { }
        }

        public Changes GetValidChanges() {
            Changes c = new Changes();
            c.changedIndices = new bool[5];
            // A row that is not Present is blanked first, so every field with a non-empty original
            // counts as changed.
            if (!Present)
                MakeEmpty();

            c.fuelbedName = this.Fuelbed;
            c.changedIndices[0] = false;                                                // Fuelbed
            c.changedIndices[1] = this.PercentCover != _tracker["PercentCover"].Original;   // Percent cover
            c.changedIndices[2] = this.Depth != _tracker["Depth"].Original;             // Depth
            c.changedIndices[3] = this.TypeSelected != _tracker["TypeSelected"].Original;         // Type of moss
            c.changedIndices[4] = this.Loading != _tracker["Loading"].Original; // Loading
            // This runs after the comparisons, so they still see the originals from before this
            // save.
            WindowUtils.UpdateTrackedValues(this, _tracker);

            return c;
        }
    }
}
