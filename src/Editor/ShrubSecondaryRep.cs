using System.Linq;

namespace FFT.Editor
{
    /*
     * This GridRep defines what will be shown in the grid for this individual tab.
     * The names stored in the list _headerValues should correspond to the names
     * of the properties in the class.
     */
    public class ShrubSecondaryRep : GridRepBase, ITabRepType, IReadonly
    {
        /*
         * This constructor initializes the data and defines the set of default validators to each 
         * item in the grid. The DataTracker variable _tracker can be initialized in a while loop
         * as is done here, or individually.
         * 
         * @params inputData should not be null. This rep also requires units to check the validators.
         */
        public ShrubSecondaryRep(string[] inputData, bool isMetric)
        {
            // inputData needs six entries in this order: fuelbed, cover, height, percent live,
            // loading, species. The fuelbed name gets no tracker entry, so it never counts as
            // changed.
            Fuelbed = inputData[0];
            PercentCover = inputData[1];
            _tracker.Add("PercentCover", new PropertyProxy(true, PercentCover,
                Validators.PercentRangeChecker()));
            Height = inputData[2];
            // The upper bound is 75 ft, converted when the grid is metric to about 22.86 m.
            _tracker.Add("Height", new PropertyProxy(true, Height,
                Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 75))));
            PercentLive = inputData[3];
            _tracker.Add("PercentLive", new PropertyProxy(true, PercentLive,
                Validators.PercentRangeChecker()));
            Loading = inputData[4];
            // The cap is 150 tons/acre, about 336.3 Mg/ha in metric.
            _tracker.Add("Loading", new PropertyProxy(true, Loading,
                Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));
            Species = inputData[5];
            _tracker.Add("Species", new PropertyProxy(true, Species,
                Validators.GetNullValidator()));

            SetPresent(inputData);
        }

        public string Fuelbed { get; set; }

        public string PercentCover { get; set; }

        public string Height { get; set; }

        public string PercentLive { get; set; }

        public string Loading { get; set; }

        public string Species { get; set; }

        public void MakeEmpty()
        {
            PercentCover = "";
            Height = "";
            PercentLive = "";
            Loading = "";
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
            // There is one slot per ShrubSecond position, so the size must grow with that enum.
            // Index 0 is always false.
            valids.changedIndices = new bool[6];

            // If the row isn't checked, don't save the changes. Simply fill it in with empty strings
            // in case someone commits the suicide of checking the box after the application has been
            // started.
            if (!Present)
            {
                // After blanking, every field whose original was not empty is flagged as changed,
                // so the save writes empty values.
                MakeEmpty();
            }

            valids.fuelbedName = Fuelbed;
            valids.changedIndices[(int)ShrubSecond.FuelbedNumber] = false;
            // The comparison is by string, so "5" and "5.0" count as a change.
            valids.changedIndices[(int)ShrubSecond.Cover] =
                PercentCover != _tracker["PercentCover"].Original;
            valids.changedIndices[(int)ShrubSecond.Height] =
                Height != _tracker["Height"].Original;
            valids.changedIndices[(int)ShrubSecond.PercentLive] =
                PercentLive != _tracker["PercentLive"].Original;
            valids.changedIndices[(int)ShrubSecond.Loading] =
                Loading != _tracker["Loading"].Original;
            valids.changedIndices[(int)ShrubSecond.Species] =
                Species != _tracker["Species"].Original;


            // Pushes all of the new values into the original values.
            // Primarily used for preventing the user from needlessly clicking "save"
            // thinking that there are actual changes. There aren't.
            WindowUtils.UpdateTrackedValues<ShrubSecondaryRep>(this, _tracker);
            return valids;
        }
    }
}
