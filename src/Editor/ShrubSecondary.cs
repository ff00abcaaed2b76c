using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /* 
     * GridBase class which handles all data manipulation and storage information for the individual tab.
     */
    public class ShrubSecondary : GridBase<ShrubSecondaryRep>, IFuelbedTab
    {
        /// <summary>
        /// These paths point at the secondary shrub layer, which has no needle drape column.
        /// </summary>
        private const string _xpathCover = "/FCCS_file/fuelbed/shrubs/secondary_layer/percent_cover";
        private const string _xpathHeight = "/FCCS_file/fuelbed/shrubs/secondary_layer/height";
        private const string _xpathPercentLive = "/FCCS_file/fuelbed/shrubs/secondary_layer/percent_live";
        private const string _xpathLoading = "/FCCS_file/fuelbed/shrubs/secondary_layer/loading";
        private const string _xpathSpeciesTSN = "/FCCS_file/fuelbed/shrubs/secondary_layer/species/species_description/tsn";
        private const string _xpathSpeciesRelCover = "/FCCS_file/fuelbed/shrubs/secondary_layer/species/species_description/relative_cover";

        /* 
         * Initial values to be shown in the tooltips.
         */
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // Units come from the first fuelbed only, so all fuelbeds are assumed to store height
            // in the same unit. That element must carry a unit attribute.
            var heightUnit = fb.GetFatValue(_xpathHeight).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var heightUnitDisplay = Conversions.GetUnitString(isMetric, heightUnit);
            _unitLookup.Add("Height", heightUnitDisplay);
            // No feet version for this value, so no need for conversions
            var loadingUnitDisplay = isMetric ? "Mg/ha" : "tons/acre";
            _unitLookup.Add("Loading", loadingUnitDisplay);
        }

        /*
         * This method initializes all of the data for the tab. 
         * 
         * @params tsnToSciName and sciNameToTSN map species codes to names. fbs are the fuelbeds shown in the tab.
         */
        public ShrubSecondary(Dictionary<string, string> tsnToSciName,
            Dictionary<string, string> sciNameToTSN,
            List<Fuelbed> fbs, bool isMetric)
            : base(sciNameToTSN, fbs, isMetric, _xpathSpeciesRelCover, _xpathSpeciesTSN)
        {
            // First throws on an empty list, so the tab needs at least one fuelbed.
            InitLookup(isMetric, fbs.First());
            // Get all data from each fuelbed and store it in desingated variables
            foreach (Fuelbed fb in fbs)
            {
                // The array order must match what ShrubSecondaryRep reads: name, cover, height,
                // percent live, loading, species.
                ShrubSecondaryRep rep = new ShrubSecondaryRep(new string[] {
                     GetFuelbed(fb.FuelbedFileName), fb[_xpathCover],            
                     FBUtils.GetVal(fb.GetFatValue(_xpathHeight), isMetric),         
                     FBUtils.GetVal(fb.GetFatValue(_xpathPercentLive), isMetric),         
                     FBUtils.GetVal(fb.GetFatValue(_xpathLoading), isMetric),
                     AddSpeciesData(fb, tsnToSciName)}, isMetric);
                // Checks if the fuelbed is a reference fuelbed and sets
                // readonly if so.
                rep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(rep);
            }
        }

        /*
         * This method must be well defined as it will be called by EditorWindow.SaveTabChanges().
         * This method should use the valid changes, update them, and push the changes back into the 
         * fuelbed objects.
         */
        public void SaveValidChanges()
        {
            foreach (var row in _rows)
            {
                if (row.IsChanged)
                {
                    // GetValidChanges resets the tracked originals, so each edit is written once
                    // and a repeated save finds nothing.
                    var valids = row.GetValidChanges();
                    // The fuelbed the row is named after is the one updated.
                    var curr = EditorUtils.FindFuelbed(_fbs, valids.fuelbedName);
                    if (curr != null)
                    {
                        var changes = valids.changedIndices;

                        // FiveInts positions must line up with the ShrubSecond positions the rep
                        // fills in, or fields land in the wrong element.
                        if (changes[(int)FiveInts.Cover])
                        {
                            curr[_xpathCover] = row.PercentCover;
                        }
                        if (changes[(int)FiveInts.Height])
                        {
                            // Height goes back to feet when the grid is metric, because the file
                            // keeps feet.
                            curr[_xpathHeight] = Conversions.MeterToFeet(_isMetric, row.Height);
                        }
                        if (changes[(int)FiveInts.PercentLive])
                        {
                            curr[_xpathPercentLive] = row.PercentLive;
                        }
                        if (changes[(int)FiveInts.Loading])
                        {
                            // A loading of exactly "0" deletes the element rather than storing
                            // zero. Other spellings of zero are still written.
                            if (row.Loading == "0")
                            {
                                curr.removeElement(_xpathLoading);
                                curr.Modified = true;
                            }
                            else curr[_xpathLoading] =
                                Conversions.MgHaToTonsPA(_isMetric, row.Loading);
                        }

                        if (changes[(int)FiveInts.SpeciesList])
                        {
                            RetrieveSpeciesData(curr, row.Species);
                        }
                    }
                }
            }
        }
    }
}
