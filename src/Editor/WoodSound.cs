/*
 * Builds one editable grid row of downed sound wood values per fuelbed and writes edited values
 * back into those fuelbeds. The constructor fills the base class's tooltip unit lookup from the
 * first fuelbed, then reads each fuelbed's values at the fixed paths below into a WoodSoundRep and
 * marks reference fuelbeds read only. SaveValidChanges walks the same rows, asks each changed row
 * which fields differ, finds the fuelbed by the row's name and stores only those fields, passing
 * numbers through Conversions with the tab's metric flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /* 
     * GridBase class which handles all data manipulation and storage information for the individual tab.
     */
    public class WoodSound : GridBase<WoodSoundRep>, IFuelbedTab
    {
        /// <summary>
        /// Cover and depth are read from the all_downed_woody_fuel element, not from the sound_wood
        /// element that holds the loading paths below.
        /// </summary>
        private const string _xpathCover = "/FCCS_file/fuelbed/woody_fuel/all_downed_woody_fuel/total_percent_cover";
        private const string _xpathDepth = "/FCCS_file/fuelbed/woody_fuel/all_downed_woody_fuel/depth";
        /// <summary>
        /// The three loadings up to three inches; the paths name each size class by diameter, while
        /// the rest of this class names it by hour class.
        /// </summary>
        private const string _xpathOneHour = "/FCCS_file/fuelbed/woody_fuel/sound_wood/loadings_zero_to_three_inches/zero_to_quarter_inch";
        private const string _xpathTenHour = "/FCCS_file/fuelbed/woody_fuel/sound_wood/loadings_zero_to_three_inches/quarter_inch_to_one_inch";
        private const string _xpathHundredHour = "/FCCS_file/fuelbed/woody_fuel/sound_wood/loadings_zero_to_three_inches/one_to_three_inches";
        /// <summary>
        /// Loadings above three inches, under sound_wood rather than rotten_wood.
        /// </summary>
        private const string _xpathThousandHour = "/FCCS_file/fuelbed/woody_fuel/sound_wood/loadings_greater_than_three_inches/three_to_nine_inches";
        private const string _xpathTenThousandHour = "/FCCS_file/fuelbed/woody_fuel/sound_wood/loadings_greater_than_three_inches/nine_to_twenty_inches";
        private const string _xpathTenThousandHourPlus = "/FCCS_file/fuelbed/woody_fuel/sound_wood/loadings_greater_than_three_inches/greater_than_twenty_inches";
        /// <summary>
        /// These two paths are only handed to the base constructor; species reading and writing go
        /// through AddSpeciesData and RetrieveSpeciesData.
        /// </summary>
        private const string _xpathSpeciesTSN = "/FCCS_file/fuelbed/woody_fuel/sound_wood/all_sound_wood/species/species_description/tsn";
        private const string _xpathSpeciesRelCover = "/FCCS_file/fuelbed/woody_fuel/sound_wood/all_sound_wood/species/species_description/relative_cover";

        /* 
         * Initial values to be shown in the tooltips.
         */
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // The unit comes from the first fuelbed's attribute named unit and labels the whole
            // column, so every fuelbed in the tab is shown with that one unit.
            var depthUnit = fb.GetFatValue(_xpathDepth).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var depthUnitDisplay = Conversions.GetUnitString(isMetric, depthUnit);
            // Percent cover gets no entry here; only the depth and loading columns have units.
            _unitLookup.Add("Depth", depthUnitDisplay);

            // Each loading class repeats the same lookup, conversion and add with its own path and
            // label.
            var oneHourUnit = fb.GetFatValue(_xpathOneHour).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var oneHourUnitDisplay = Conversions.GetUnitString(isMetric, oneHourUnit);
            _unitLookup.Add("1-hr", oneHourUnitDisplay);
            var tenHourUnit = fb.GetFatValue(_xpathTenHour).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var tenHourUnitDisplay = Conversions.GetUnitString(isMetric, tenHourUnit);
            _unitLookup.Add("10-hr", tenHourUnitDisplay);
            var hundredHourUnit = fb.GetFatValue(_xpathHundredHour).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var hundredHourUnitDisplay = Conversions.GetUnitString(isMetric, hundredHourUnit);
            _unitLookup.Add("100-hr", hundredHourUnitDisplay);
            var thousandHourUnit = fb.GetFatValue(_xpathThousandHour).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var thousandHourUnitDisplay = Conversions.GetUnitString(isMetric, thousandHourUnit);
            _unitLookup.Add("1000-hr", thousandHourUnitDisplay);
            var tenThousandHourUnit = fb.GetFatValue(_xpathTenThousandHour).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var tenThousandHourUnitDisplay = Conversions.GetUnitString(isMetric, tenThousandHourUnit);
            _unitLookup.Add("10000-hr", tenThousandHourUnitDisplay);
            var tenThousandHourPlusUnit = fb.GetFatValue(_xpathTenThousandHourPlus).Attrs
                .Find(x => x.Name.LocalName == "unit").Value;
            var tenThousandHourPlusUnitDisplay = Conversions.GetUnitString(isMetric, tenThousandHourPlusUnit);
            _unitLookup.Add(">10000-hr", tenThousandHourPlusUnitDisplay);
        }

        /*
         * This method initializes all of the data for the tab. 
         * 
         * @params tsnToSciName and sciNameToTSN map species codes to names. fbs are the fuelbeds shown in the tab.
         */
        public WoodSound(Dictionary<string, string> tsnToSciName,
            Dictionary<string, string> sciNameToTSN,
            List<Fuelbed> fbs, bool isMetric)
            : base(sciNameToTSN, fbs, isMetric, _xpathSpeciesRelCover, _xpathSpeciesTSN)
        {
            // First throws on an empty fuelbed list, so the tab cannot be built without at least
            // one fuelbed.
            InitLookup(isMetric, fbs.First());
            // Get all data from each fuelbed and store it in desingated variables
            foreach (Fuelbed fb in fbs)
            {
                // Array order must match the indices WoodSoundRep reads: name, cover, depth, six
                // loadings, species. Cover is taken as stored, while the others go through
                // FBUtils.GetVal with the metric flag.
                WoodSoundRep rep = new WoodSoundRep(new string[] {
                     GetFuelbed(fb.FuelbedFileName), fb[_xpathCover],            
                     FBUtils.GetVal(fb.GetFatValue(_xpathDepth), isMetric),
                     FBUtils.GetVal(fb.GetFatValue(_xpathOneHour), isMetric),
                     FBUtils.GetVal(fb.GetFatValue(_xpathTenHour), isMetric),
                     FBUtils.GetVal(fb.GetFatValue(_xpathHundredHour), isMetric),
                     FBUtils.GetVal(fb.GetFatValue(_xpathThousandHour), isMetric),         
                     FBUtils.GetVal(fb.GetFatValue(_xpathTenThousandHour), isMetric),         
                     FBUtils.GetVal(fb.GetFatValue(_xpathTenThousandHourPlus), isMetric),         
                     AddSpeciesData(fb, tsnToSciName)
                }, isMetric);
                // Checks if the fuelbed is a reference fuelbed and sets
                // readonly if so.
                rep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                // Rows follow fuelbed order, but saving finds each fuelbed by name, not by
                // position.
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
            // Unlike ShrubPrimary, this loop does not test row.Readonly.
            foreach (var row in _rows)
            {
                // Unchanged rows are skipped before GetValidChanges, so their tracked originals
                // stay as they were.
                if (row.IsChanged)
                {
                    // GetValidChanges blanks the row's fields if the row is not present and copies
                    // current values into the tracked originals, so a second call reports no
                    // changes.
                    var valids = row.GetValidChanges();
                    // The fuelbed the row is named after receives the values.
                    var curr = EditorUtils.FindFuelbed(_fbs, valids.fuelbedName);
                    // If no fuelbed matches the name, nothing is written, yet the row's originals
                    // were already updated above.
                    if (curr != null)
                    {
                        // Indexed by WoodSoundEnum; the FuelbedNumber slot is always false, so the
                        // name is never written back.
                        var changes = valids.changedIndices;

                        if (changes[(int)WoodSoundEnum.PercentCoverWoodSound])
                        {
                            // Stored as entered, with no unit conversion.
                            curr[_xpathCover] = row.PercentCoverWoodSound;
                        }
                        if (changes[(int)WoodSoundEnum.Depth])
                        {
                            // Uses the same _isMetric flag that was used when the value was read,
                            // so a value read and saved without edits goes back in the file's
                            // units.
                            curr[_xpathDepth] = Conversions.CmToInches(_isMetric, row.Depth);
                        }
                        if (changes[(int)WoodSoundEnum.OneHour])
                        {
                            // A loading of "0" is written as a value here, where the shrub tabs
                            // remove the element instead.
                            curr[_xpathOneHour] = Conversions.MgHaToTonsPA(_isMetric, row.OneHour);
                        }
                        if (changes[(int)WoodSoundEnum.TenHour])
                        {
                            curr[_xpathTenHour] = Conversions.MgHaToTonsPA(_isMetric, row.TenHour);
                        }
                        if (changes[(int)WoodSoundEnum.HundredHour])
                        {
                            curr[_xpathHundredHour] = Conversions.MgHaToTonsPA(_isMetric, row.HundredHour);
                        }
                        if (changes[(int)WoodSoundEnum.ThousandHour])
                        {
                            curr[_xpathThousandHour] = Conversions.MgHaToTonsPA(_isMetric, row.ThousandHour);
                        }
                        if (changes[(int)WoodSoundEnum.TenThousandHour])
                        {
                            curr[_xpathTenThousandHour] = Conversions.MgHaToTonsPA(_isMetric, row.TenThousandHour);
                        }
                        if (changes[(int)WoodSoundEnum.TenThousandHourPlus])
                        {
                            curr[_xpathTenThousandHourPlus] = Conversions.MgHaToTonsPA(_isMetric, row.TenThousandHourPlus);
                        }

                        // Species are saved last, through the base class's species paths.
                        if (changes[(int)WoodSoundEnum.Species])
                        {
                            RetrieveSpeciesData(curr, row.Species);
                        }
                    }
                }
            }
        }
    }
}
