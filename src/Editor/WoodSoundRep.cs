using System.Linq;

namespace FFT.Editor
{
    /*
     * This GridRep defines what will be shown in the grid for this individual tab.
     * The names stored in the list _headerValues should correspond to the names
     * of the properties in the class.
     */
    public class WoodSoundRep : GridRepBase, ITabRepType, IReadonly
    {
        /*
         * This constructor initializes the data and defines the set of default validators to each 
         * item in the grid. The DataTracker variable _tracker can be initialized in a while loop
         * as is done here, or individually.
         * 
         * @params inputData should not be null. This rep also requires units to check the validators.
         */
        public WoodSoundRep(string[] inputData, bool isMetric)
        {
            // inputData needs ten entries: fuelbed, cover, depth, then the six size classes from
            // 1-hr to over 10000-hr, then species.
            Fuelbed = inputData[0];
            PercentCoverWoodSound = inputData[1];
            _tracker.Add("PercentCoverWoodSound", new PropertyProxy(true, PercentCoverWoodSound,
                Validators.PercentRangeChecker()));
            Depth = inputData[2];
            // Depth is capped at 120 inches, about 304.8 cm when the grid is metric.
            _tracker.Add("Depth", new PropertyProxy(true, Depth,
                Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 120))));
            OneHour = inputData[3];
            // Loading caps rise with size class: 50, 100, 200 and 500 tons/acre, then 1000 for
            // both largest classes. In metric, 50 tons/acre is about 112.1 Mg/ha.
            _tracker.Add("OneHour", new PropertyProxy(true, OneHour,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 50))));
            TenHour = inputData[4];
            _tracker.Add("TenHour", new PropertyProxy(true, TenHour,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 100))));
            HundredHour = inputData[5];
            _tracker.Add("HundredHour", new PropertyProxy(true, HundredHour,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 200))));
            ThousandHour = inputData[6];
            _tracker.Add("ThousandHour", new PropertyProxy(true, ThousandHour,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 500))));
            TenThousandHour = inputData[7];
            _tracker.Add("TenThousandHour", new PropertyProxy(true, TenThousandHour,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 1000))));
            TenThousandHourPlus = inputData[8];
            // This shares the 1000 tons/acre cap with the 10000-hr class, about 2241.7 Mg/ha in
            // metric.
            _tracker.Add("TenThousandHourPlus", new PropertyProxy(true, TenThousandHourPlus,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 1000))));
            Species = inputData[9];
            _tracker.Add("Species", new PropertyProxy(true, Species,
                Validators.GetNullValidator()));
            SetPresent(inputData);
        }

        public string Fuelbed { get; set; }

        public string PercentCoverWoodSound { get; set; }

        public string Depth { get; set; }

        public string OneHour { get; set; }

        public string TenHour { get; set; }

        public string HundredHour { get; set; }

        public string ThousandHour { get; set; }

        public string TenThousandHour { get; set; }

        public string TenThousandHourPlus { get; set; }

        public string Species { get; set; }

        /// <summary>
        /// Fuelbed is left as is, so a blanked row can still be matched to its file on save.
        /// </summary>
        public void MakeEmpty()
        {
            PercentCoverWoodSound = "";
            Depth = "";
            OneHour = "";
            TenHour = "";
            HundredHour = "";
            ThousandHour = "";
            TenThousandHour = "";
            TenThousandHourPlus = "";
            Species = "";
        }

        /*
         * This method returns the changed values. This method must be well defined as it will 
         * be called by EditorWindow.SaveTabChanges() which calls GridBase.SaveValidChanges(), 
         * which will call this method. 
         * 
         * This method is designed to be as general as possibe to simplify the process of
         * extending this class in the future. As long as the changedIndices values correspond
         * correctly, then everything should be fine.
         */
        public Changes GetValidChanges()
        {
            var valids = new Changes();
            // There are ten slots, one per WoodSoundEnum position, and the size must grow with
            // that enum.
            valids.changedIndices = new bool[10];

            // If the row isn't checked, don't save the changes. Simply fill it in with empty strings
            // in case someone commits the suicide of checking the box after the application has been
            // started.
            if (!Present)
            {
                // Blanking makes every non-empty original differ, so all nine value fields are
                // saved as empty.
                MakeEmpty();
            }

            valids.fuelbedName = Fuelbed;

            // The name is only the lookup key on save, never a value to write.
            valids.changedIndices[(int)WoodSoundEnum.FuelbedNumber] = false;
            valids.changedIndices[(int)WoodSoundEnum.PercentCoverWoodSound] = 
                PercentCoverWoodSound != _tracker["PercentCoverWoodSound"].Original;
            valids.changedIndices[(int)WoodSoundEnum.Depth] =
                Depth != _tracker["Depth"].Original;
            valids.changedIndices[(int)WoodSoundEnum.OneHour] =
                OneHour != _tracker["OneHour"].Original;
            valids.changedIndices[(int)WoodSoundEnum.TenHour] =
                TenHour != _tracker["TenHour"].Original;
            valids.changedIndices[(int)WoodSoundEnum.HundredHour] =
                HundredHour != _tracker["HundredHour"].Original;
            valids.changedIndices[(int)WoodSoundEnum.ThousandHour] =
                ThousandHour != _tracker["ThousandHour"].Original;
            valids.changedIndices[(int)WoodSoundEnum.TenThousandHour] =
                TenThousandHour != _tracker["TenThousandHour"].Original;
            valids.changedIndices[(int)WoodSoundEnum.TenThousandHourPlus] =
                TenThousandHourPlus != _tracker["TenThousandHourPlus"].Original;
            valids.changedIndices[(int)WoodSoundEnum.Species] =
                Species != _tracker["Species"].Original;


            // Pushes all of the new values into the original values.
            // Primarily used for preventing the user from needlessly clicking "save"
            // thinking that there are actual changes. There aren't.
            WindowUtils.UpdateTrackedValues<WoodSoundRep>(this, _tracker);
            return valids;
        }
    }
}
