using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /* 
     * GridBase class which handles all data manipulation and storage information for the individual tab.
     */
    public class ShrubPrimary : GridBase<ShrubPrimaryRep>, IFuelbedTab
    {
        /// <summary>
        /// These paths point at the primary shrub layer, but the needle drape path sits beside it
        /// under shrubs rather than inside primary_layer.
        /// </summary>
        private const string _xpathCover = "/FCCS_file/fuelbed/shrubs/primary_layer/percent_cover";
        private const string _xpathHeight = "/FCCS_file/fuelbed/shrubs/primary_layer/height";
        private const string _xpathPercentLive = "/FCCS_file/fuelbed/shrubs/primary_layer/percent_live";
        private const string _xpathNeedleDrape = "/FCCS_file/fuelbed/shrubs/needle_drape/is_sufficient_to_affect_fire_behavior";
        private const string _xpathLoading = "/FCCS_file/fuelbed/shrubs/primary_layer/loading";
        private const string _xpathSpeciesTSN = "/FCCS_file/fuelbed/shrubs/primary_layer/species/species_description/tsn";
        private const string _xpathSpeciesRelCover = "/FCCS_file/fuelbed/shrubs/primary_layer/species/species_description/relative_cover";

        /* 
         * Initial values to be shown in the tooltips.
         */
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // The height unit is read from the first fuelbed only, so every fuelbed in the tab is
            // assumed to store height in the same unit. That element must carry a unit attribute.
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
        public ShrubPrimary(Dictionary<string, string> tsnToSciName,
            Dictionary<string, string> sciNameToTSN,
            List<Fuelbed> fbs, bool isMetric)
            : base(sciNameToTSN, fbs, isMetric, _xpathSpeciesRelCover, _xpathSpeciesTSN)
        {
            // First throws on an empty list, so the tab needs at least one fuelbed.
            InitLookup(isMetric, fbs.First());
            // Get all data from each fuelbed and store it in desingated variables
            foreach (Fuelbed fb in fbs)
            {
                // This array order must match the order ShrubPrimaryRep reads its input: name,
                // cover, height, percent live, needle drape, loading, species. Cover is passed as
                // stored, with no unit handling.
                ShrubPrimaryRep rep = new ShrubPrimaryRep(new string[]
                {
                     GetFuelbed(fb.FuelbedFileName), fb[_xpathCover],            
                     FBUtils.GetVal(fb.GetFatValue(_xpathHeight), isMetric),         
                     FBUtils.GetVal(fb.GetFatValue(_xpathPercentLive), isMetric),         
                     FBUtils.GetVal(fb.GetFatValue(_xpathNeedleDrape), isMetric),         
                     FBUtils.GetVal(fb.GetFatValue(_xpathLoading), isMetric),
                     AddSpeciesData(fb, tsnToSciName)
                }, isMetric);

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
            var isYesNo = new ConstantItems(EditorConstants.GetYesNo());

            foreach (var row in _rows)
            {
                // Reference fuelbeds are never written from this tab, even when their row reports
                // a change.
                if (row.IsChanged && !row.Readonly)
                {
                    // GetValidChanges also resets the tracked originals, so a second save without
                    // new edits finds nothing to write.
                    var valids = row.GetValidChanges();
                    // Rows hold a short name, and the fuelbed of that name receives the values.
                    var curr = EditorUtils.FindFuelbed(_fbs, valids.fuelbedName);
                    if (curr != null)
                    {
                        var changes = valids.changedIndices;

                        if (changes[(int)PrimaryShrub.Cover])
                        {
                            curr[_xpathCover] = row.PercentCover;
                        }
                        if (changes[(int)PrimaryShrub.Height])
                        {
                            // Height is converted back with the tab's unit flag, so the file keeps
                            // feet even when the grid shows meters.
                            curr[_xpathHeight] = Conversions.MeterToFeet(_isMetric, row.Height);
                        }
                        if (changes[(int)PrimaryShrub.PercentLive])
                        {
                            curr[_xpathPercentLive] = row.PercentLive;
                        }
                        if (changes[(int)PrimaryShrub.NeedleDrape])
                        {
                            // This stores the number for the chosen yes/no description, not the
                            // description text.
                            curr[_xpathNeedleDrape] = isYesNo.NumFromDesc(row.NeedleDrapeSelected);
                        }
                        if (changes[(int)PrimaryShrub.Loading])
                        {
                            // A loading of exactly "0" removes the element instead of writing a
                            // zero. A value such as "0.0" is still written.
                            if (row.Loading == "0")
                            {
                                curr.removeElement(_xpathLoading);
                                // The removal path marks the fuelbed as modified itself.
                                curr.Modified = true;
                            }
                            else curr[_xpathLoading] =
                                Conversions.MgHaToTonsPA(_isMetric, row.Loading);
                        }

                        if (changes[(int)PrimaryShrub.Species])
                        {
                            RetrieveSpeciesData(curr, row.Species);
                        }
                    }
                }
            }
        }
    }
}
