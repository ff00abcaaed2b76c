using System.Linq;

namespace FFT.Editor
{
    /*
     * This GridRep defines what will be shown in the grid for this individual tab.
     * The names stored in the list _headerValues should correspond to the names
     * of the properties in the class.
     */
    public class WoodRottenRep : GridRepBase, ITabRepType, IReadonly
    {
        /*
         * This constructor initializes the data and defines the set of default validators to each 
         * item in the grid. The DataTracker variable _tracker can be initialized in a while loop
         * as is done here, or individually.
         * 
         * @params inputData should not be null. This rep also requires units to check the validators.
         */
        public WoodRottenRep(string[] inputData, bool isMetric)
        {
            // inputData needs five entries: fuelbed, 1000-hr, 10000-hr, over 10000-hr, species.
            // Rotten wood tracks no cover or depth.
            Fuelbed = inputData[0];
            ThousandHour = inputData[1];
            // The cap is 500 tons/acre, about 1120.9 Mg/ha in metric.
            _tracker.Add("ThousandHour", new PropertyProxy(true, ThousandHour,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 500))));
            TenThousandHour = inputData[2];
            _tracker.Add("TenThousandHour", new PropertyProxy(true, TenThousandHour,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 1000))));
            TenThousandHourPlus = inputData[3];
            // This has the same 1000 tons/acre cap as the 10000-hr class, about 2241.7 Mg/ha in
            // metric.
            _tracker.Add("TenThousandHourPlus", new PropertyProxy(true, TenThousandHourPlus,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 1000))));
            Species = inputData[4];
            _tracker.Add("Species", new PropertyProxy(true, Species,
                Validators.GetNullValidator()));
            SetPresent(inputData);
        }

        public string Fuelbed { get; set; }

        public string ThousandHour { get; set; }

        public string TenThousandHour { get; set; }

        public string TenThousandHourPlus { get; set; }

        public string Species { get; set; }

        /// <summary>
        /// Fuelbed is left as is, so the blanked row can still be matched on save.
        /// </summary>
        public void MakeEmpty()
        {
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
         * correctly, then averyth should be fine.
         */
        public Changes GetValidChanges()
        {
            var valids = new Changes();
            // There are five slots, one per WoodRottenEnum position. Index 0 is the fuelbed name
            // and is always false.
            valids.changedIndices = new bool[5];

            // If the row isn't checked, don't save the changes. Simply fill it in with empty strings
            // in case someone commits the suicide of checking the box after the application has been
            // started.
            if (!Present)
            {
                // After blanking, each field with a non-empty original is flagged and saved as
                // empty.
                MakeEmpty();
            }

            valids.fuelbedName = Fuelbed;
            valids.changedIndices[(int)WoodRottenEnum.FuelbedNumber] = false;
            valids.changedIndices[(int)WoodRottenEnum.ThousandHour] =
                ThousandHour != _tracker["ThousandHour"].Original;
            valids.changedIndices[(int)WoodRottenEnum.TenThousandHour] =
                TenThousandHour != _tracker["TenThousandHour"].Original;
            valids.changedIndices[(int)WoodRottenEnum.TenThousandHourPlus] =
                TenThousandHourPlus != _tracker["TenThousandHourPlus"].Original;
            valids.changedIndices[(int)WoodRottenEnum.Species] =
                Species != _tracker["Species"].Original;


            // Pushes all of the new values into the original values.
            // Primarily used for preventing the user from needlessly clicking "save"
            // thinking that there are actual changes. There aren't.
            WindowUtils.UpdateTrackedValues<WoodRottenRep>(this, _tracker);
            return valids;
        }
    }
}
