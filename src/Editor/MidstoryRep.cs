using System.Windows.Controls;

namespace FFT.Editor
{
    /// <summary>
    /// This class and a view related to it fall into the Proxy pattern. They can rattle away making invalid changes and only at the end of the process (when something is saved) 
    /// is the original model updated with these, valid, changes.
    /// A TSN, SciName combo box is displayed in the grid. TSN is the key piece. SciName is a display name. Any name change needs to get the TSN and save that...and take care of editing everywhere.
    /// Proxy pattern also used to hold defaults and the original values. If the original values are different a save is done. If the edits match the original there is no need to do any work.
    /// </summary>
    public partial class MidstoryRep : GridRepBase, ITabRepType, IReadonly
    {
        /// <summary>
        /// ePROPERTY_1 to ePROPERTY_4 hold height, height to live crown, stem density and DBH.
        /// </summary>
        public MidstoryRep(string[] inputData, bool isMetric)
        {
            Fuelbed = inputData[(int)REC_DATA.eFBNAME];

            MidstoryPercentCover = inputData[(int)REC_DATA.eMIDSTORY_PERCENT];
            // Midstory cover has only a range check. There is no cross-field check as in
            // OverstoryRep.
            _tracker.Add("MidstoryPercentCover", new PropertyProxy(true, MidstoryPercentCover, Validators.PercentRangeChecker()));

            Height = inputData[(int)REC_DATA.ePROPERTY_1];
            // Uses the same bounds as overstory: 400 ft for height and 300 ft for height to live
            // crown.
            _tracker.Add("Height", new PropertyProxy(true, Height, Validators.GetRangeChecker(0,Conversions.FeetToMeter(isMetric,400))));

            HtToLiveCrown = inputData[(int)REC_DATA.ePROPERTY_2];
            _tracker.Add("HtToLiveCrown", new PropertyProxy(true, HtToLiveCrown, Validators.GetRangeChecker(0,Conversions.FeetToMeter(isMetric,300))));

            StemDensity = inputData[(int)REC_DATA.ePROPERTY_3]; // there has been no discussion that the upper limit would change in the future.
            _tracker.Add("StemDensity", new PropertyProxy(true, StemDensity, Validators.GetRangeChecker(0,Conversions.NumberPerAcreToNumberPerHectare(isMetric, 50000))));

            DBH = inputData[(int)REC_DATA.ePROPERTY_4];
            _tracker.Add("DBH", new PropertyProxy(true, DBH, Validators.GetRangeChecker(0,Conversions.InchesToCm(isMetric,500))));

            Species = inputData[(int)REC_DATA.eSPECIES];
            _tracker.Add("Species", new PropertyProxy(true, Species, Validators.GetNullValidator()));

            SetPresent(inputData);
        }

        public string Fuelbed { get; set; }
        public string MidstoryPercentCover { get; set; }

        public string Height { get; set; }
        public string HtToLiveCrown { get; set; }
        public string StemDensity { get; set; }
        public string DBH { get; set; }

        public string Species { get; set; }

        public void MakeEmpty()
        {
            MidstoryPercentCover = "";
            Height = "";
            HtToLiveCrown = "";
            StemDensity = "";
            DBH = "";
            Species = "";
        }

        /// <summary>
        /// Follows the same rule as OverstoryRep: fields are compared against the tracker's
        /// originals before UpdateTrackedValues runs.
        /// </summary>
        public Changes GetValidChanges()
        {
            Changes result;
            result.changedIndices = new bool[(int)REC_DATA.COUNT];
            if (Present == false)
            {
                MakeEmpty(); // all valid values are now empty...avoids special case. Save has to be done though because this last row we are looking at is dirty ( not present, originally there).
            }
            result.fuelbedName = Fuelbed;

            result.changedIndices[(int)REC_DATA.eFBNAME] = false; // for consistency's sake
            result.changedIndices[(int)REC_DATA.eMIDSTORY_PERCENT] = MidstoryPercentCover != _tracker["MidstoryPercentCover"].Original;
            result.changedIndices[(int)REC_DATA.ePROPERTY_1] = Height != _tracker["Height"].Original;
            result.changedIndices[(int)REC_DATA.ePROPERTY_2] = HtToLiveCrown != _tracker["HtToLiveCrown"].Original;
            result.changedIndices[(int)REC_DATA.ePROPERTY_3] = StemDensity != _tracker["StemDensity"].Original;
            result.changedIndices[(int)REC_DATA.ePROPERTY_4] = DBH != _tracker["DBH"].Original;
            result.changedIndices[(int)REC_DATA.eSPECIES] = Species != _tracker["Species"].Original;

            WindowUtils.UpdateTrackedValues(this, _tracker);
            return result;
        }
    }
}
