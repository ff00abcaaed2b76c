namespace FFT.Editor
{
    /// <summary>
    /// This class and a view related to it fall into the Proxy pattern. They can rattle away making invalid changes and only at the end of the process (when something is saved) 
    /// is the original model updated with these, valid, changes.
    /// A TSN, SciName combo box is displayed in the grid. TSN is the key piece. SciName is a display name. Any name change needs to get the TSN and save that...and take care of editing everywhere.
    /// Proxy pattern also used to hold defaults and the original values. If the original values are different a save is done. If the edits match the original there is no need to do any work.
    /// </summary>
    public partial class OverstoryRep : GridRepBase, ITabRepType, IReadonly
    {
        /// <summary>
        /// inputData is indexed by REC_DATA. It must line up with the array Overstory builds: name,
        /// total cover, overstory cover, height, height to live crown, density, DBH, species.
        /// </summary>
        public OverstoryRep(string[] inputData, bool isMetric)
        {
            Fuelbed = inputData[(int)REC_DATA.eFBNAME];

            OverstoryPercentCover = inputData[(int)REC_DATA.eOVERSTORY_PERCENT];
            // Both percent fields carry the same cross-check, CheckCPCVsOPC. OverstoryPercentCover
            // holds trees/total_percent_cover; CanopyPercentCover holds overstory/percent_cover.
            _tracker.Add("OverstoryPercentCover", new PropertyProxy(true, OverstoryPercentCover, ComposedValidator.GetPctRangeChecker(Validators.PercentRangeChecker(), CheckCPCVsOPC))  );

            CanopyPercentCover = inputData[(int)REC_DATA.ePERCENT_COVER];
            _tracker.Add("CanopyPercentCover", new PropertyProxy(true, CanopyPercentCover, ComposedValidator.GetPctRangeChecker(Validators.PercentRangeChecker(), CheckCPCVsOPC)));

            // if heigh is included it needs to be valid -- allowed to have zeros -- we have seen cases where they are there
            // metric? put in same range that feet does, converted to meters
            Height = inputData[(int)REC_DATA.eHEIGHT];
            // The bound is 0 to 400 ft; in metric it becomes the metre equivalent, about 121.9 m.
            _tracker.Add("Height", new PropertyProxy(true, Height, ComposedValidator.GetRangeChecker(Validators.GetRangeChecker(0,Conversions.FeetToMeter(isMetric,400)), CheckHVsHLC)));

            HtToLiveCrown = inputData[(int)REC_DATA.eHT_TO_LIVE_CROWN];
            _tracker.Add("HtToLiveCrown", new PropertyProxy(true, HtToLiveCrown, ComposedValidator.GetRangeChecker(Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 300)), CheckHVsHLC)));

            StemDensity = inputData[(int)REC_DATA.eSTEM_DENSITY];
            _tracker.Add("StemDensity", new PropertyProxy(true, StemDensity, Validators.GetRangeChecker(0,Conversions.NumberPerAcreToNumberPerHectare(isMetric, 50000)) ) ); // there has been no discussion that the upper limit would change in the future.

            DBH = inputData[(int)REC_DATA.eDBH];
            // The bound is 0 to 500 in; in metric it becomes about 1270 cm.
            _tracker.Add("DBH", new PropertyProxy(true, DBH, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 500)) ) );

            Species = inputData[(int)REC_DATA.eSPECIES];
            // Species is only null-checked, not matched against the species list.
            _tracker.Add("Species", new PropertyProxy(true, Species, Validators.GetNullValidator()));

            SetPresent(inputData);
        }

        public string Fuelbed { get; set; }
        public string OverstoryPercentCover { get; set; }
        public string CanopyPercentCover { get; set; }

        public string Height { get; set; }
        public string HtToLiveCrown { get; set; }
        public string StemDensity { get; set; }
        public string DBH { get; set; }

        public string Species { get; set; }

        /// <summary>
        /// Returns null when the row is absent, either field is empty, or either value fails to
        /// parse. Returns a message only when HLC is greater than height: height 100 with HLC 120
        /// fails, while equal values pass.
        /// </summary>
        public string CheckHVsHLC()
        {
            string result = null;
            if (Present && HtToLiveCrown.Length > 0 && Height.Length > 0)
            {
                try
                {
                    double hlc = double.Parse(HtToLiveCrown);
                    double h = double.Parse(Height);
                    if (hlc > h)
                    {
                        result = "Height to live crown cannnot exceed Height!";
                    }
                }
                catch (System.Exception) // if the values aren't doubles a 0 will be used in validity checks
                {

                }
            }
            return result;
        }

        /// <summary>
        /// CPC holds the overstory cover and OPC the total cover. For example, overstory 60 with
        /// total 50 fails, while 50 with 50 passes.
        /// </summary>
        private string CheckCPCVsOPC()
        {
            string result = null;
            if (Present && CanopyPercentCover.Length > 0 && OverstoryPercentCover.Length > 0)
            {
                try
                {
                    double CPC = double.Parse(CanopyPercentCover);
                    double OPC = double.Parse(OverstoryPercentCover);
                    if (CPC > OPC)
                    {
                        result = "“Overstory percent cover cannot exceed Total Canopy percent cover”";
                    }
                }
                catch (System.Exception) // if the values aren't doubles a 0 will be used in validity checks
                {

                }
            }
            return result;
        }

        /// <summary>
        /// The cover check runs first, and the height check runs only if the cover check passes, so
        /// at most one message is returned.
        /// </summary>
        public string CheckRowValidity2()
        {
            string result = CheckCPCVsOPC();
            if (result == null)
            {
                result = CheckHVsHLC();
            }
            return result;
        }

        /// <summary>
        /// An absent row is judged only by IsValid. A present row also needs every field non-empty
        /// and both cross-checks passing.
        /// </summary>
        public bool CheckTabValidity()
        {
            bool result = IsValid;

            if (result && Present)
            {
                if (OverstoryPercentCover.Length <= 0 || CanopyPercentCover.Length <= 0 || Height.Length <= 0 || HtToLiveCrown.Length <= 0 || StemDensity.Length <= 0 || DBH.Length <= 0 || Species.Length <= 0)
                {
                    result = false;
                }
                if (result)
                {
                    result = (null == CheckRowValidity2());
                }
            }
            return result;
        }

        public void MakeEmpty()
        {
            OverstoryPercentCover = "";
            CanopyPercentCover = "";
            Height = "";
            HtToLiveCrown = "";
            StemDensity = "";
            DBH = "";
            Species = "";
        }

        /// <summary>
        /// A row no longer present is emptied first, so every originally non-empty field compares
        /// as changed and is written back empty.
        /// </summary>
        public Changes GetValidChanges()
        {
            Changes result;
            result.changedIndices = new bool[(int)REC_DATA.COUNT];
            result.fuelbedName = Fuelbed;

            if (Present == false)
            {
                MakeEmpty();
            }

            // The fuelbed name is never reported as changed, so it is never written.
            result.changedIndices[(int)REC_DATA.eFBNAME] = false;
            result.changedIndices[(int)REC_DATA.eOVERSTORY_PERCENT] = OverstoryPercentCover != _tracker["OverstoryPercentCover"].Original;
            result.changedIndices[(int)REC_DATA.ePERCENT_COVER] = !CanopyPercentCover.Equals(_tracker["CanopyPercentCover"].Original);
            result.changedIndices[(int)REC_DATA.eHEIGHT] = Height != _tracker["Height"].Original;
            result.changedIndices[(int)REC_DATA.eHT_TO_LIVE_CROWN] = HtToLiveCrown != _tracker["HtToLiveCrown"].Original;
            result.changedIndices[(int)REC_DATA.eSTEM_DENSITY] = StemDensity != _tracker["StemDensity"].Original;
            result.changedIndices[(int)REC_DATA.eDBH] = DBH != _tracker["DBH"].Original;
            result.changedIndices[(int)REC_DATA.eSPECIES] = Species != _tracker["Species"].Original;

            // Runs only after the comparisons above, which read the tracker's Original values.
            WindowUtils.UpdateTrackedValues(this, _tracker);

            return result;
        }
    }
}
