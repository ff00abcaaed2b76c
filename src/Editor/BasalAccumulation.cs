/*
 * Builds an editable grid of basal accumulation values, with one row per fuelbed, and writes
 * edited cells back into the fuelbeds. BasalAccumulation reads depth, radius, density, type and
 * loading from each Fuelbed by XPath. It packs them with the fuelbed name into a six-entry string
 * array for a BasalAccumulationRep, which registers each value in _tracker with its starting text
 * and a validator. On save, each changed row that is not read-only reports per-column flags from
 * GetValidChanges. Only flagged columns are written to the fuelbed the row names, passed back
 * through the Conversions helpers with _isMetric.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// The inputData order is name, depth, radius, density, type number and loading, and
    /// changedIndices uses these same positions.
    /// </summary>
    public class BasalAccumulationRep : GridRepBase, ITabRepType, IReadonly
    {
        public BasalAccumulationRep(string[] inputData, bool isMetric)
        {
            // The type options come from a fixed list. DescFromNum turns the stored type number
            // into the description shown, and SaveValidChanges reverses it with NumFromDesc.
            ConstantItems itemsSource = new ConstantItems(EditorConstants.GetBasalAccumulationType());

            Fuelbed = inputData[0];

            Depth = inputData[1];
            // The upper bound starts from 50 and is run through Conversions.InchesToCm with the
            // same isMetric flag the value was read with.
            _tracker.Add("Depth", new PropertyProxy(true, Depth, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 50))));

            Radius = inputData[2];
            _tracker.Add("Radius", new PropertyProxy(true, Radius, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 20))));

            Density = inputData[3];
            _tracker.Add("Density", new PropertyProxy(true, Density, Validators.GetRangeChecker(0, Conversions.NumberPerAcreToNumberPerHectare(isMetric, 50000))));

            Type = itemsSource.Items();
            TypeSelected = itemsSource.DescFromNum(inputData[4]);
            _tracker.Add("TypeSelected", new PropertyProxy(true, TypeSelected, Validators.GetNullValidator()));

            Loading = inputData[5];
            _tracker.Add("Loading", new PropertyProxy(true, Loading, Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            // No indices are excluded here. GetValidChanges later reads Present to decide whether
            // to blank the row.
            SetPresent(inputData, null);
        }

        #region ITabRepType Members
        // Readonly duplicated
        // User input back for simpler and consistent access from xaml binding
        public string Fuelbed {get; set;}
        public string Depth { get; set; }
        public string Radius { get; set; }
        public string Density { get; set; }
        public List<string> Type { get; set; }
        public string TypeSelected { get; set; }
        public string Loading { get; set; }

        /// <summary>
        /// Species always reads as empty and drops writes, so this row has no species data to save.
        /// </summary>
        public string Species
        {
            // Included for iter on FuelbedEditor
            get{return "";}
            set {}
        }

        /// <summary>
        /// Fuelbed is kept, so a blanked row still names the fuelbed its changes go to.
        /// </summary>
        public void MakeEmpty()
        {
            Depth = "";
            Radius  = "";
            Density = "";
            TypeSelected = "";
            Loading  = "";
        }
        #endregion

        #region Validation methods
        /// <summary>
        /// Reports which columns differ from their tracked Original. A row that is not Present is
        /// blanked first, so every column with a non-empty original is flagged; for example, an
        /// original Loading of "2.5" becomes "" and index 5 turns true. Index 0 is the name and is
        /// never flagged. The comparison is on text, so "1.0" against "1" counts as a change.
        /// Comparisons run before the tracker is handed to WindowUtils.UpdateTrackedValues, so they
        /// see the originals held before this call.
        /// </summary>
        public Changes GetValidChanges()
        {
            Changes changes = new Changes();
            changes.changedIndices = new bool[6];
            if (!Present)
                MakeEmpty();

            changes.fuelbedName = Fuelbed;
            changes.changedIndices[0] = false;
            changes.changedIndices[1] = (Depth != _tracker["Depth"].Original);
            changes.changedIndices[2] = (Radius != _tracker["Radius"].Original);
            changes.changedIndices[3] = (Density != _tracker["Density"].Original);
            changes.changedIndices[4] = (TypeSelected != _tracker["TypeSelected"].Original);
            changes.changedIndices[5] = (Loading != _tracker["Loading"].Original);

            WindowUtils.UpdateTrackedValues<BasalAccumulationRep>(this, _tracker);

            return changes;
        }
        #endregion
    }



    public class BasalAccumulation : GridBase<BasalAccumulationRep>, IFuelbedTab
    {
        /// <summary>
        /// Each path is used both to read in the constructor and to write in SaveValidChanges.
        /// </summary>
        private const string _xpathDepth = "/FCCS_file/fuelbed/ground_fuel/basal_accumulation/depth";
        private const string _xpathRadius = "/FCCS_file/fuelbed/ground_fuel/basal_accumulation/radius";
        private const string _xpathDensity = "/FCCS_file/fuelbed/ground_fuel/basal_accumulation/number_per_unit_area";
        private const string _xpathType = "/FCCS_file/fuelbed/ground_fuel/basal_accumulation/type";
        private const string _xpathLoading = "/FCCS_file/fuelbed/ground_fuel/basal_accumulation/loading";

        /// <summary>
        /// Unit labels are taken only from the first fuelbed passed in. Its depth, radius and
        /// density elements must carry a unit attribute, or Find returns null and reading Value
        /// throws.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            string unit;
            unit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDepth).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Depth", unit);

            unit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathRadius).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Radius", unit);

            unit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDensity).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Density", unit);

            // The Loading label is fixed by isMetric instead of being read from the file.
            _unitLookup.Add("Loading", isMetric?"Mg/ha":"tons/acre");
        }

        public BasalAccumulation(List<Fuelbed> fbs, bool isMetric) : base(null, fbs, isMetric, "", "")
        {
            // fbs.First() throws on an empty list, so at least one fuelbed is required.
            InitLookup(isMetric, fbs.First());
            _rows = new System.Collections.ObjectModel.ObservableCollection<BasalAccumulationRep>();
            BasalAccumulationRep newRep;
            // The type is read raw with the indexer because the rep maps its number to a
            // description. The measured values go through FBUtils.GetVal with isMetric.
            foreach (Fuelbed fb in fbs)
            {
                // Checked getter could not be used as column order 
                // can be moved without affecting XAML and this needs to work with local OR listed FCCS files
                newRep = new BasalAccumulationRep(new string[]{GetFuelbed(fb.FuelbedFileName), 
                                                              FBUtils.GetVal(fb.GetFatValue(_xpathDepth), isMetric),  
                                                              FBUtils.GetVal(fb.GetFatValue(_xpathRadius), isMetric),
                                                              FBUtils.GetVal(fb.GetFatValue(_xpathDensity), isMetric),
                                                              fb[_xpathType],  
                                                              FBUtils.GetVal(fb.GetFatValue(_xpathLoading), isMetric)},
                                                isMetric);
                // Reference fuelbeds give Readonly rows, which SaveValidChanges skips even when
                // edited.
                newRep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(newRep);
            }
        }

        // place all valid changes (as specified by the GetValidChanges method of the rep) back into the Fuelbed object managed by the parent FuelbedEditor
        public void SaveValidChanges()
        {
            // Built from the same list the reps used, so NumFromDesc maps the shown description
            // back to its number.
            ConstantItems itemsSource = new ConstantItems(EditorConstants.GetBasalAccumulationType());

            Fuelbed match;
            bool[] matchTo;
            foreach (BasalAccumulationRep rep in _rows)
            {
                // GetValidChanges runs only for these rows, so the trackers of other rows are left
                // untouched.
                if (rep.IsChanged && !rep.Readonly)
                {
                    Changes changes = rep.GetValidChanges();
                    // If no fuelbed matches, the row's changes are dropped.
                    match = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    if (match != null)
                    {
                        // Matches with index values from GetValidChanges and constructor order
                        // Only place values if they have been changed
                        matchTo = changes.changedIndices;
                        if (matchTo[1])
                            match[_xpathDepth] = Conversions.CmToInches(_isMetric, rep.Depth);
                        if (matchTo[2])
                            match[_xpathRadius] = Conversions.MeterToFeet(_isMetric, rep.Radius);
                        if (matchTo[3])
                            match[_xpathDensity] = Conversions.NumberPerHectareToNumberPerAcre(_isMetric, rep.Density);
                        if (matchTo[4])
                            match[_xpathType] = itemsSource.NumFromDesc(rep.TypeSelected);
                        if (matchTo[5])
                        {
                            // An exact "0" removes the loading element instead of storing zero,
                            // and Modified is set by hand on this path. The test is on text, so
                            // "0.0" takes the conversion branch and is stored.
                            if (rep.Loading == "0")
                            {
                                match.removeElement(_xpathLoading);
                                match.Modified = true;
                            }
                            else
                            {
                                match[_xpathLoading] = Conversions.MgHaToTonsPA(_isMetric, rep.Loading);
                            }
                        }
                    }
                }
            }
        }
    }
}
