/*
 * Provides the grid for the secondary herbaceous layer, one row per fuelbed, and mirrors
 * HerbPrimary with paths under secondary_layer. HerbSecondary reads cover, height, percent live,
 * loading and the species text from each Fuelbed into a HerbSecondaryRep. The rep tracks the
 * starting text of each value along with a validator. On save, GetValidChanges flags which columns
 * changed. Only those columns are written to the fuelbed named by the row, with height and loading
 * passed through Conversions and species through RetrieveSpeciesData.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace FFT.Editor
{
    /// <summary>
    /// Positions in inputData are name, cover, height, percent live, loading and species, and
    /// SaveValidChanges relies on that order.
    /// </summary>
    public class HerbSecondaryRep : GridRepBase, ITabRepType, IReadonly
    {
        public HerbSecondaryRep(string[] inputData, bool isMetric)
        {

            Fuelbed = inputData[0];

            PercentCover = inputData[1];
            // Both percentage columns validate with PercentRangeChecker and are not
            // unit-converted.
            _tracker.Add("PercentCover", new PropertyProxy(true, PercentCover, Validators.PercentRangeChecker()));

            Height = inputData[2];
            // The 75 bound is passed through FeetToMeter with isMetric, matching how the height
            // was read.
            _tracker.Add("Height", new PropertyProxy(true, Height, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 75))));

            PercentLive = inputData[3];
            _tracker.Add("PercentLive", new PropertyProxy(true, PercentLive, Validators.PercentRangeChecker()));

            Loading = inputData[4];
            // The loading limit of 150 is handed to TonsPAToMgHa with the same flag.
            _tracker.Add("Loading",  new PropertyProxy(true, Loading, Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            Species = inputData[5];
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
        /// Only value columns are cleared; Fuelbed stays so the row can still be matched on save.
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
        /// Only indices 0 to 5 are written, following the inputData order, and index 0 is always
        /// false. A row that is not Present is blanked first, so each column whose original text
        /// was non-empty shows as changed. Because the check compares strings, "10" against "10.0"
        /// is a change. The flags are computed before UpdateTrackedValues is given the tracker.
        /// </summary>
        public Changes GetValidChanges()
        {
            Changes changes = new Changes();
            changes.changedIndices = new bool[8];
            if (!Present)
                MakeEmpty();

            changes.fuelbedName = Fuelbed;
            changes.changedIndices[0] = false;
            changes.changedIndices[1] = (PercentCover != _tracker["PercentCover"].Original);
            changes.changedIndices[2] = (Height != _tracker["Height"].Original);
            changes.changedIndices[3] = (PercentLive != _tracker["PercentLive"].Original);
            changes.changedIndices[4] = (Loading != _tracker["Loading"].Original);
            changes.changedIndices[5] = (Species != _tracker["Species"].Original);

            WindowUtils.UpdateTrackedValues<HerbSecondaryRep>(this, _tracker);

            return changes;
        }
        #endregion
        
    }

    public class HerbSecondary : GridBase<HerbSecondaryRep>, IFuelbedTab
    {
        private const string _xpathCover = "/FCCS_file/fuelbed/herbaceous/secondary_layer/percent_cover";
        private const string _xpathHeight = "/FCCS_file/fuelbed/herbaceous/secondary_layer/height";
        private const string _xpathPercentLive = "/FCCS_file/fuelbed/herbaceous/secondary_layer/percent_live";
        private const string _xpathLoading = "/FCCS_file/fuelbed/herbaceous/secondary_layer/loading";
        private const string _xpathSpeciesTSN = "/FCCS_file/fuelbed/herbaceous/secondary_layer/species/species_description/tsn";
        private const string _xpathSpeciesRelCover = "/FCCS_file/fuelbed/herbaceous/secondary_layer/species/species_description/relative_cover";

        /// <summary>
        /// Unit labels are read from the first fuelbed alone. A height or loading element without a
        /// unit attribute makes Find return null, and Value then throws.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            string unit;
            unit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathHeight).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Height", unit);

            unit = unit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathLoading).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Loading", unit);
        }

        public HerbSecondary(Dictionary<string, string> tsnToSciName, Dictionary<string, string> sciNameToTSN, List<Fuelbed> fbs, bool isMetric) : base(sciNameToTSN, fbs, isMetric, _xpathSpeciesRelCover, _xpathSpeciesTSN)
        {
            // The list must hold at least one fuelbed for First() to succeed.
            InitLookup(isMetric,fbs.First());
            HerbSecondaryRep newRep;
            // Cover is read with the raw indexer and is stored raw on save. The other measured
            // values go through FBUtils.GetVal with isMetric.
            foreach (Fuelbed fb in fbs)
            {
                // Checked getter could not be used as column order 
                // can be moved without affecting XAML and this needs to work with local OR listed FCCS files
                newRep = new HerbSecondaryRep(new string[]{GetFuelbed(fb.FuelbedFileName), 
                                                           fb[_xpathCover],
                                                           FBUtils.GetVal(fb.GetFatValue(_xpathHeight), isMetric),
                                                           FBUtils.GetVal(fb.GetFatValue(_xpathPercentLive), isMetric),
                                                           FBUtils.GetVal(fb.GetFatValue(_xpathLoading), isMetric),
                                                           AddSpeciesData(fb, tsnToSciName)},
                                              isMetric);
                // Rows for reference fuelbeds are flagged Readonly.
                newRep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(newRep);
            }
        }

        // place all valid changes (as specified by the GetValidChanges method of the rep) back into the Fuelbed object managed by the parent FuelbedEditor
        public void SaveValidChanges()
        {
            Fuelbed match;
            bool[] matchTo;
            foreach (HerbSecondaryRep rep in _rows)
            {
                // GetValidChanges is called only for rows that report IsChanged.
                if (rep.IsChanged)
                {
                    Changes changes = rep.GetValidChanges();
                    // With no match, the changes are not written anywhere.
                    match = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    if (match != null)
                    {
                        // Matches with index values from GetValidChanges and constructor order
                        // Only place values if they have been changed
                        matchTo = changes.changedIndices;
                        // Index 1 is cover, 2 is height, 3 is percent live, 4 is loading and 5 is
                        // species, as in the rep's constructor.
                        if (matchTo[1])
                            match[_xpathCover] = rep.PercentCover;
                        if (matchTo[2])
                            match[_xpathHeight] = Conversions.MeterToFeet(_isMetric,rep.Height);
                        if (matchTo[3])
                            match[_xpathPercentLive] = rep.PercentLive;
                        if (matchTo[4])
                            match[_xpathLoading] = Conversions.MgHaToTonsPA(_isMetric, rep.Loading);
                        // Species is handed to RetrieveSpeciesData instead of being written to one
                        // path.
                        if (matchTo[5])
                            RetrieveSpeciesData(match, rep.Species);
                    }
                }
            }
        }
    }
}
