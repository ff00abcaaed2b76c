/*
 * Provides an editable grid of squirrel midden values, with one row per fuelbed, and writes edits
 * back into the fuelbeds. SquirrelMiddens reads depth, radius, density and loading from each
 * Fuelbed by XPath into a five-entry array for a SquirrelMiddensRep. The rep tracks each value
 * with a range checker. On save, GetValidChanges flags the changed columns, and SaveValidChanges
 * writes only those to the fuelbed the row names, converting values back with _isMetric. A loading
 * of "0" removes the element instead of storing a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// The inputData order is name, depth, radius, density and loading, and the five changedIndices
    /// follow it.
    /// </summary>
    public class SquirrelMiddensRep : GridRepBase, ITabRepType, IReadonly
    {
        public SquirrelMiddensRep(string[] inputData, bool isMetric)
        {

            Fuelbed = inputData[0];

            Depth = inputData[1];
            // The bounds are 200, 50, 40 and 150, each passed through the matching Conversions
            // helper with isMetric.
            _tracker.Add("Depth", new PropertyProxy(true, Depth, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 200))));

            Radius = inputData[2];
            _tracker.Add("Radius", new PropertyProxy(true, Radius, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 50))));

            Density = inputData[3];
            _tracker.Add("Density", new PropertyProxy(true, Density, Validators.GetRangeChecker(0, Conversions.NumberPerAcreToNumberPerHectare(isMetric, 40))));

            Loading = inputData[4];
            _tracker.Add("Loading", new PropertyProxy(true, Loading, Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            SetPresent(inputData, null);
        }

        // Readonly duplicated
        // User input back for simpler and consistent access from xaml binding
        public string Fuelbed { get; set; }
        public string Depth { get; set; }
        public string Radius { get; set; }
        public string Density { get; set; }
        public string Loading { get; set; }

        /// <summary>
        /// Reads as empty and discards writes, so this grid carries no species.
        /// </summary>
        public string Species
        {
            // Included for iter on FuelbedEditor
            get { return ""; }
            set { }
        }

        /// <summary>
        /// Fuelbed is kept so that a blanked row can still find its fuelbed.
        /// </summary>
        public void MakeEmpty()
        {
            Depth = "";
            Radius = "";
            Density = "";
            Loading = "";
        }

        #region Validation methods
        /// <summary>
        /// This row has five columns, so the flag array has five entries and index 4 is Loading. A
        /// row that is not Present is blanked first, so each non-empty original is flagged.
        /// Comparisons are on text, so "3" against "3.0" counts as a change, and they run before
        /// UpdateTrackedValues is given the tracker.
        /// </summary>
        public Changes GetValidChanges()
        {
            Changes changes = new Changes();
            changes.changedIndices = new bool[5];
            if (!Present)
                MakeEmpty();

            changes.fuelbedName = Fuelbed;
            changes.changedIndices[0] = false;
            changes.changedIndices[1] = (Depth != _tracker["Depth"].Original);
            changes.changedIndices[2] = (Radius != _tracker["Radius"].Original);
            changes.changedIndices[3] = (Density != _tracker["Density"].Original);
            changes.changedIndices[4] = (Loading != _tracker["Loading"].Original);

            WindowUtils.UpdateTrackedValues<SquirrelMiddensRep>(this, _tracker);

            return changes;
        }
        #endregion
    }



    public class SquirrelMiddens : GridBase<SquirrelMiddensRep>, IFuelbedTab
    {
        /// <summary>
        /// Each path is shared by the constructor read and the SaveValidChanges write.
        /// </summary>
        private const string _xpathDepth = "/FCCS_file/fuelbed/ground_fuel/squirrel_middens/depth";
        private const string _xpathRadius = "/FCCS_file/fuelbed/ground_fuel/squirrel_middens/radius";
        private const string _xpathDensity = "/FCCS_file/fuelbed/ground_fuel/squirrel_middens/number_per_unit_area";
        private const string _xpathLoading = "/FCCS_file/fuelbed/ground_fuel/squirrel_middens/loading";

        /// <summary>
        /// Labels come from the first fuelbed's unit attributes. If one is missing, Find returns
        /// null and reading Value throws.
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

            // The Loading label depends only on isMetric.
            _unitLookup.Add("Loading", isMetric?"Mg/ha":"tons/acre");
        }

        /// <summary>
        /// The base gets no species map and empty species paths, which fits this grid having no
        /// species column. fbs.First() throws if the list is empty.
        /// </summary>
        public SquirrelMiddens(List<Fuelbed> fbs, bool isMetric) : base(null, fbs, isMetric, "", "")
        {
            InitLookup(isMetric, fbs.First());
            _rows = new System.Collections.ObjectModel.ObservableCollection<SquirrelMiddensRep>();
            SquirrelMiddensRep newRep;
            foreach (Fuelbed fb in fbs)
            {
                // Checked getter could not be used as column order 
                // can be moved without affecting XAML and this needs to work with local OR listed FCCS files
                newRep = new SquirrelMiddensRep(new string[]{GetFuelbed(fb.FuelbedFileName), 
                                                             FBUtils.GetVal(fb.GetFatValue(_xpathDepth), isMetric),  
                                                             FBUtils.GetVal(fb.GetFatValue(_xpathRadius), isMetric),
                                                             FBUtils.GetVal(fb.GetFatValue(_xpathDensity), isMetric),
                                                             FBUtils.GetVal(fb.GetFatValue(_xpathLoading), isMetric)},
                                                isMetric);
                // Reference fuelbeds produce Readonly rows.
                newRep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(newRep);
            }
        }

        // place all valid changes (as specified by the GetValidChanges method of the rep) back into the Fuelbed object managed by the parent FuelbedEditor
        public void SaveValidChanges()
        {
            Fuelbed match;
            bool[] matchTo;
            foreach (SquirrelMiddensRep rep in _rows)
            {
                // Rows are selected by IsChanged, and GetValidChanges runs once for each of them
                // per save.
                if (rep.IsChanged)
                {
                    Changes changes = rep.GetValidChanges();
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
                        // Index 4 is Loading here, not 5 as in BasalAccumulation.
                        if (matchTo[4])
                        {
                            // Only the exact text "0" removes the element, with Modified set by
                            // hand. Any other text, such as "0.0", is converted and stored.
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
