using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FFT.Editor
{
    /*
     * This GridRep defines what will be shown in the grid for this individual tab.
     * The names stored in the list _headerValues should correspond to the names
     * of the properties in the class.
     */
    public class Stump123 : GridRepBase, ITabRepType, IReadonly
    {
        /*
         * This constructor initializes the data and defines the set of default validators to each 
         * item in the grid. The DataTracker variable _tracker can be initialized in a while loop
         * as is done here, or individually.
         * 
         * @params inputData should not be null. This rep also requires units to check the validators.
         */
        public Stump123(string[] inputData, bool isMetric)
        {
            // inputData needs five entries in this order: fuelbed, height, stem density, diameter,
            // species.
            Fuelbed = inputData[0];
            Height = inputData[1];
            // Height is capped at 5 ft, about 1.524 m when the grid is metric.
            _tracker.Add("Height", new PropertyProxy(true, Height,
                Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 5))));
            StemDensity = inputData[2];
            _tracker.Add("StemDensity", new PropertyProxy(true, StemDensity,
                Validators.GetRangeChecker(0, Conversions.NumberPerAcreToNumberPerHectare(isMetric, 50000))));
            // Diameter is capped at 500 inches, 1270 cm when the grid is metric.
            Diameter = inputData[3];
            _tracker.Add("Diameter", new PropertyProxy(true, Diameter,
                Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 500))));
            Species = inputData[4];
            _tracker.Add("Species", new PropertyProxy(true, Species,
                Validators.GetNullValidator()));
            SetPresent(inputData);
        }

        public string Fuelbed { get; set; }

        public string Height { get; set; }

        public string StemDensity { get; set; }

        public string Diameter { get; set; }

        public string Species { get; set; }

        /// <summary>
        /// Fuelbed is kept, so the blanked row can still be matched to its file on save.
        /// </summary>
        public void MakeEmpty()
        {
            Height = "";
            StemDensity = "";
            Diameter = "";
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
            // There are five slots, one per Stump123Enum position. Index 0 is the fuelbed name and
            // is always false.
            valids.changedIndices = new bool[5];

            // If the row isn't checked, don't save the changes. Simply fill it in with empty strings
            // in case someone commits the suicide of checking the box after the application has been
            // started.
            if (!Present)
            {
                // After blanking, each field whose original was not empty counts as changed and is
                // saved empty.
                MakeEmpty();
            }

            valids.fuelbedName = Fuelbed;
            valids.changedIndices[(int)Stump123Enum.FuelbedNumber] = false;
            // The comparison is by string, so "3" and "3.0" count as a change.
            valids.changedIndices[(int)Stump123Enum.Height] =
                Height != _tracker["Height"].Original;
            valids.changedIndices[(int)Stump123Enum.StemDensity] =
                StemDensity != _tracker["StemDensity"].Original;
            valids.changedIndices[(int)Stump123Enum.Diameter] =
                Diameter != _tracker["Diameter"].Original;
            valids.changedIndices[(int)Stump123Enum.Species] =
                Species != _tracker["Species"].Original;


            // Pushes all of the new values into the original values.
            // Primarily used for preventing the user from needlessly clicking "save"
            // thinking that there are actual changes. There aren't.
            WindowUtils.UpdateTrackedValues<Stump123>(this, _tracker);
            return valids;
        }
    }
}
