namespace FFT.Editor
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// ladder fuels info
    /// </summary>
    public class LadderFuels : GridBase<LadderFuelsRep>, IFuelbedTab
    {
        // xpaths
        const string _xpathVertCon = "/FCCS_file/fuelbed/canopy/ladder_fuels/is_vertically_contiguous";
        const string _xpathType = "/FCCS_file/fuelbed/canopy/ladder_fuels/type";
        const string _xpathHeightMin = "/FCCS_file/fuelbed/canopy/ladder_fuels/minimum_height";
        const string _xpathHeightMax = "/FCCS_file/fuelbed/canopy/ladder_fuels/maximum_height";

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="sciNameToTSN"></param>
        /// <param name="fbs"></param>
        /// <param name="isMetric"></param>
        public LadderFuels(Dictionary<string, string> sciNameToTSN, List<Fuelbed> fbs, bool isMetric)
            : base(sciNameToTSN, fbs, isMetric, "", "")
        {
            // held in dictionary so as to enforce unity between presented
            // version and unit type, and to simplify string keys
            InitLookup(isMetric, fbs.First());

            // populate data grid
            foreach (Fuelbed xFuelbed in fbs)
            {
                // Element order is the row's column order: name, vertical contiguity, type,
                // minimum height, maximum height. SaveValidChanges reads changedIndices 1 to 4 in
                // this same order.
                LadderFuelsRep lfr = new LadderFuelsRep(new string[] 
                        {                          
                            GetFuelbed(xFuelbed.FuelbedFileName),
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathVertCon), isMetric),
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathType), isMetric),
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathHeightMin), isMetric),
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathHeightMax), isMetric),
                        }, isMetric);
                // Reference fuelbeds are marked read-only here and are skipped by
                // SaveValidChanges.
                lfr.Readonly = EditorUtils.IsReferenceFB(xFuelbed.FuelbedFileName);
                _rows.Add(lfr);
            }
        }

        /// <summary>
        /// save valid changes made to grid
        /// </summary>
        public void SaveValidChanges()
        {
            // next xml integer mapped to string for drop down
            ConstantItems cItems = new ConstantItems(EditorConstants.GetYesNo());
            // Yes/no and ladder type are shown as descriptions. NumFromDesc turns them back into
            // the numbers stored in the file.
            ConstantItems cItems2 = new ConstantItems(EditorConstants.GetLadderFuelTypes());

            foreach (var lfr in _rows)
            {
                if (lfr.IsChanged && !lfr.Readonly)
                {
                    // This call resyncs the row's tracker, so the same edits are not reported
                    // again on the next save.
                    Changes changes = lfr.GetValidChanges();

                    // now find fuelbed associated with changes struct we just made
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    if (fb != null)
                    {
                        var indices = changes.changedIndices;
                        if (indices[1]) { fb[_xpathVertCon] = cItems.NumFromDesc(lfr.VertConSelected); }
                        if (indices[2]) { fb[_xpathType] = cItems2.NumFromDesc(lfr.TypeSelected); }
                        // Heights are shown in metres when metric and are written back in feet.
                        if (indices[3]) { fb[_xpathHeightMin] = Conversions.MeterToFeet(_isMetric, lfr.HeightMin); }
                        if (indices[4]) { fb[_xpathHeightMax] = Conversions.MeterToFeet(_isMetric, lfr.HeightMax); }
                    }
                }
            }
        }

        /// <summary>
        /// create unit look up values
        /// </summary>
        /// <param name="isMetric"></param>
        /// <param name="fb"></param>
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // units: find unit attr from each fatValue and store away.
            string u = Conversions.GetUnitString(
                isMetric,
                fb.GetFatValue(_xpathHeightMin).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            // Units are read from the first fuelbed only, so every fuelbed is assumed to use its
            // height units. If the unit attribute is missing, Find returns null and reading Value
            // throws.
            _unitLookup.Add("Height(min)", u);

            u = Conversions.GetUnitString(
                isMetric,
                fb.GetFatValue(_xpathHeightMax).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Height(max)", u);
        }
    }
}
