/*
 * Shows the primary herbaceous layer as an editable grid with one row per fuelbed and writes
 * edited cells back. HerbPrimary reads cover, height, percent live, loading and a species string
 * from each Fuelbed. The base class receives the scientific-name-to-TSN map and the species TSN
 * and relative-cover paths. HerbPrimaryRep tracks each value with a validator, and its
 * GetValidChanges reports per-column change flags. SaveValidChanges writes only the flagged
 * columns to the fuelbed the row names and sends species through RetrieveSpeciesData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// The inputData order is name, percent cover, height, percent live, loading and species, and
    /// changedIndices uses the same positions.
    /// </summary>
    public class HerbPrimaryRep : GridRepBase, ITabRepType, IReadonly
    {

        public HerbPrimaryRep(string[] inputData, bool isMetric)
        {

            Fuelbed = inputData[0];

            PercentCover = inputData[1];
            // Percent cover and percent live use PercentRangeChecker with no unit conversion.
            _tracker.Add("PercentCover", new PropertyProxy(true, PercentCover, Validators.PercentRangeChecker()));

            Height = inputData[2];
            // The height bound of 75 goes through Conversions.FeetToMeter with the isMetric flag
            // the value was read with.
            _tracker.Add("Height", new PropertyProxy(true, Height, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 75))));

            PercentLive = inputData[3];
            _tracker.Add("PercentLive", new PropertyProxy(true, PercentLive, Validators.PercentRangeChecker()));

            Loading = inputData[4];
            _tracker.Add("Loading", new PropertyProxy(true, Loading, Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            Species = inputData[5];
            // Species holds the text built by AddSpeciesData and is checked with GetNullValidator
            // rather than a range.
            _tracker.Add("Species", new PropertyProxy(true, Species, Validators.GetNullValidator()));

            SetPresent(inputData, null);
        }


        #region ITabRepType Members
        // Readonly duplicated
        // User input back for simpler and consistent access from xaml binding
        public string Fuelbed {get; set;}

        public string PercentCover { get; set; }

        public string Height { get; set; }

        public string PercentLive { get; set; }

        public string Loading { get; set; }

        public string Species { get; set; }

        /// <summary>
        /// Fuelbed is left as is, so a blanked row can still be matched to its fuelbed on save.
        /// </summary>
        public void MakeEmpty()
        {
            PercentCover = "";
            Height = "";
            PercentLive = "";
            Loading = "";
            Species = "";
        }
        #endregion

        #region Validation methods
        /// <summary>
        /// Compares each column's current text with its tracked Original. A row that is not Present
        /// is blanked first, so any column with a non-empty original is flagged; for example, an
        /// original Species string turns index 5 true. The comparison is on strings, so "5" against
        /// "5.0" counts as a change. It runs before the tracker goes to UpdateTrackedValues.
        /// </summary>
        public Changes GetValidChanges()
        {
            Changes changes = new Changes();
            changes.changedIndices = new bool[6];
            if (!Present)
                MakeEmpty();

            changes.fuelbedName = Fuelbed;
            changes.changedIndices[0] = false;
            changes.changedIndices[1] = (PercentCover != _tracker["PercentCover"].Original);
            changes.changedIndices[2] = (Height != _tracker["Height"].Original);
            changes.changedIndices[3] = (PercentLive != _tracker["PercentLive"].Original);
            changes.changedIndices[4] = (Loading != _tracker["Loading"].Original); 
            changes.changedIndices[5] = (Species != _tracker["Species"].Original);

            WindowUtils.UpdateTrackedValues<HerbPrimaryRep>(this, _tracker);

            return changes;
        }
        #endregion
        
    }

    public class HerbPrimary : GridBase<HerbPrimaryRep>, IFuelbedTab
    {
        private const string _xpathCover = "/FCCS_file/fuelbed/herbaceous/primary_layer/percent_cover";
        private const string _xpathHeight = "/FCCS_file/fuelbed/herbaceous/primary_layer/height";
        private const string _xpathPercentLive = "/FCCS_file/fuelbed/herbaceous/primary_layer/percent_live";
        private const string _xpathLoading = "/FCCS_file/fuelbed/herbaceous/primary_layer/loading";
        private const string _xpathSpeciesTSN = "/FCCS_file/fuelbed/herbaceous/primary_layer/species/species_description/tsn";
        private const string _xpathSpeciesRelCover = "/FCCS_file/fuelbed/herbaceous/primary_layer/species/species_description/relative_cover";

        /// <summary>
        /// Both unit labels come from the first fuelbed's height and loading elements. If the unit
        /// attribute is missing, Find returns null and reading Value throws.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            string unit;
            unit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathHeight).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Height", unit);

            unit = unit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathLoading).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Loading", unit);
        }

        public HerbPrimary(Dictionary<string, string> tsnToSciName, Dictionary<string, string> sciNameToTSN, List<Fuelbed> fbs, bool isMetric) : base(sciNameToTSN, fbs, isMetric, _xpathSpeciesRelCover, _xpathSpeciesTSN)
        {
            // fbs.First() throws on an empty list.
            InitLookup(isMetric, fbs.First());
            HerbPrimaryRep newRep;
            // Percent cover is read raw with the indexer, bypassing FBUtils.GetVal and its
            // isMetric handling. The species column is the text AddSpeciesData builds using
            // tsnToSciName.
            foreach (Fuelbed fb in fbs)
            {
                // Checked getter could not be used as column order 
                // can be moved without affecting XAML and this needs to work with local OR listed FCCS files
                newRep = new HerbPrimaryRep(new string[]{GetFuelbed(fb.FuelbedFileName), 
                                                         fb[_xpathCover],
                                                         FBUtils.GetVal(fb.GetFatValue(_xpathHeight), isMetric),
                                                         FBUtils.GetVal(fb.GetFatValue(_xpathPercentLive), isMetric),
                                                         FBUtils.GetVal(fb.GetFatValue(_xpathLoading), isMetric),
                                                         AddSpeciesData(fb, tsnToSciName)},
                                            isMetric);
                // Reference fuelbeds are marked Readonly through EditorUtils.IsReferenceFB.
                newRep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(newRep);
            }
        }

        // place all valid changes (as specified by the GetValidChanges method of the rep) back into the Fuelbed object managed by the parent FuelbedEditor
        public void SaveValidChanges()
        {

            Fuelbed match;
            bool[] matchTo;
            foreach (HerbPrimaryRep rep in _rows)
            {
                // Rows are selected by IsChanged. GetValidChanges both returns the flags and
                // passes the tracker on, so it runs once per selected row on each save.
                if (rep.IsChanged)
                {
                    Changes changes = rep.GetValidChanges();
                    // The fuelbed the row is named after receives the changes.
                    match = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    if (match != null)
                    {
                        // Matches with index values from GetValidChanges and constructor order
                        // Only place values if they have been changed
                        matchTo = changes.changedIndices;
                        // Cover and percent live are stored as typed. Height and loading pass back
                        // through the Conversions helpers with _isMetric.
                        if (matchTo[1])
                            match[_xpathCover] = rep.PercentCover;
                        if (matchTo[2])
                            match[_xpathHeight] = Conversions.MeterToFeet(_isMetric, rep.Height);
                        if (matchTo[3])
                            match[_xpathPercentLive] = rep.PercentLive;
                        if (matchTo[4])
                            match[_xpathLoading] = Conversions.MgHaToTonsPA(_isMetric, rep.Loading);
                        // Species goes through RetrieveSpeciesData with the matched fuelbed and
                        // the edited text, not through a single XPath write.
                        if (matchTo[5])
                            RetrieveSpeciesData(match,rep.Species);
                    }
                }
            }
        }
      
    }
}
