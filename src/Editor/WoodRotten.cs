using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /* 
     * GridBase class which handles all data manipulation and storage information for the individual tab.
     */
    public class WoodRotten : GridBase<WoodRottenRep>, IFuelbedTab
    {
        /// <summary>
        /// Only the rotten wood classes over three inches are edited in this tab.
        /// </summary>
        private const string _xpathThousandHour = "/FCCS_file/fuelbed/woody_fuel/rotten_wood/loadings_greater_than_three_inches/three_to_nine_inches";
        private const string _xpathTenThousandHour = "/FCCS_file/fuelbed/woody_fuel/rotten_wood/loadings_greater_than_three_inches/nine_to_twenty_inches";
        private const string _xpathTenThousandHourPlus = "/FCCS_file/fuelbed/woody_fuel/rotten_wood/loadings_greater_than_three_inches/greater_than_twenty_inches";
        private const string _xpathSpeciesTSN = "/FCCS_file/fuelbed/woody_fuel/rotten_wood/all_rotten_wood/species/species_description/tsn";
        private const string _xpathSpeciesRelCover = "/FCCS_file/fuelbed/woody_fuel/rotten_wood/all_rotten_wood/species/species_description/relative_cover";

        /* 
         * Initial values to be shown in the tooltips.
         */
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // Units come from the first fuelbed only. Each element must carry a unit attribute,
            // and all fuelbeds are assumed to use the same units.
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
        public WoodRotten(Dictionary<string, string> tsnToSciName,
            Dictionary<string, string> sciNameToTSN,
            List<Fuelbed> fbs, bool isMetric)
            : base(sciNameToTSN, fbs, isMetric, _xpathSpeciesRelCover, _xpathSpeciesTSN)
        {
            // First throws on an empty list, so the tab needs at least one fuelbed.
            InitLookup(isMetric, fbs.First());
            // Get all data from each fuelbed and store it in desingated variables
            foreach (Fuelbed fb in fbs)
            {
                // The order must match what WoodRottenRep reads: name, 1000-hr, 10000-hr, over
                // 10000-hr, species.
                WoodRottenRep rep = new WoodRottenRep(new string[] {
                     GetFuelbed(fb.FuelbedFileName),    
                     FBUtils.GetVal(fb.GetFatValue(_xpathThousandHour), isMetric),
                     FBUtils.GetVal(fb.GetFatValue(_xpathTenThousandHour), isMetric),
                     FBUtils.GetVal(fb.GetFatValue(_xpathTenThousandHourPlus), isMetric),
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
            foreach (var row in _rows)
            {
                if (row.IsChanged)
                {
                    // GetValidChanges resets the tracked originals, so a repeated save writes
                    // nothing new.
                    var valids = row.GetValidChanges();
                    // The fuelbed the row is named after receives the values.
                    var curr = EditorUtils.FindFuelbed(_fbs, valids.fuelbedName);
                    if (curr != null)
                    {
                        var changes = valids.changedIndices;

                        if (changes[(int)WoodRottenEnum.ThousandHour])
                        {
                            // This is converted to tons/acre when the grid is metric. A zero
                            // loading is written rather than removed.
                            curr[_xpathThousandHour] = Conversions.MgHaToTonsPA(_isMetric, row.ThousandHour);
                        }
                        if (changes[(int)WoodRottenEnum.TenThousandHour])
                        {
                            curr[_xpathTenThousandHour] = Conversions.MgHaToTonsPA(_isMetric, row.TenThousandHour);
                        }
                        if (changes[(int)WoodRottenEnum.TenThousandHourPlus])
                        {
                            curr[_xpathTenThousandHourPlus] = Conversions.MgHaToTonsPA(_isMetric, row.TenThousandHourPlus);
                        }
                        
                        // Species are written through the relative cover and TSN paths given to
                        // the base.
                        if(changes[(int)WoodRottenEnum.Species])
                        {
                            RetrieveSpeciesData(curr, row.Species);
                        }
                    }
                }
            }
        }
    }
}
