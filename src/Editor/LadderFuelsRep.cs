using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// Grid line for one fuelbed's ladder fuels: two drop-down choices and a height range. There is
    /// no species column.
    /// </summary>
    public class LadderFuelsRep : GridRepBase, ITabRepType, IReadonly
    {
        public LadderFuelsRep(String[] inputData, bool isMetric)
        {
            // Constant Setup Code
            ConstantItems yesNes = new ConstantItems(EditorConstants.GetYesNo());
            ConstantItems fuelTypes = new ConstantItems(EditorConstants.GetLadderFuelTypes());

            // Create the underlying strings for data element representation.
            this.Fuelbed = inputData[0];

            VertCon = yesNes.Items();
            // The stored value is a numeric code, but the row holds its description, so tracking
            // and change checks compare descriptions.
            VertConSelected = yesNes.DescFromNum(inputData[1]);
            _tracker.Add("VertConSelected", new PropertyProxy(true, VertConSelected, Validators.GetNullValidator()));

            Type = fuelTypes.Items();
            TypeSelected = fuelTypes.DescFromNum(inputData[2]);
            _tracker.Add("TypeSelected", new PropertyProxy(true, TypeSelected, Validators.GetNullValidator()));

            HeightMin = inputData[3];
            // Upper limits are 75 ft for the minimum height and 300 ft for the maximum, about 22.9
            // m and 91.4 m in metric display.
            _tracker.Add("HeightMin", new PropertyProxy(true, HeightMin, 
                Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 75))));

            HeightMax = inputData[4];
            _tracker.Add("HeightMax", new PropertyProxy(true, HeightMax,
                Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 300))));

            SetPresent(inputData, null);
        }

        public string Fuelbed { get; set; }
        public List<string> VertCon { get; set; }
        public string VertConSelected { get; set; }
        public List<string> Type { get; set; }
        public string TypeSelected { get; set; }
        public string HeightMin { get; set; }
        public string HeightMax { get; set; }

        // Reset the object to an empty state.
        public void MakeEmpty()
        {
            // Blanking the selections makes them differ from any non-empty original description.
            VertConSelected = "";
            TypeSelected = "";
            HeightMin = "";
            HeightMax = "";
        }

        /// <summary>
        /// Ladder fuels have no species: reads always return an empty string and writes are
        /// ignored.
        /// </summary>
        public string Species
        {
            get { return ""; }
            set{}
        }

        // Constructing the list of valid changes from a line.
        // No input filter for this kind of thing.
        public Changes GetValidChanges()
        {
            // The changes are valid, as returned by the line.
            Changes returnval = new Changes();
            // Five slots: 0 fuelbed name (never marked), 1 vertical continuity, 2 type, 3 minimum
            // height, 4 maximum height.
            returnval.changedIndices = new bool[5];

            // If the row has been flagged as "absent", then the row should be emptied out.
            if (!Present)
            {
                // Must come before the comparisons, so an absent row reports each non-empty field
                // as changed.
                MakeEmpty();
            }

            // Track which fields have changed in this function.
            returnval.fuelbedName = this.Fuelbed;
            returnval.changedIndices[0] = false;
            returnval.changedIndices[1] = (VertConSelected != this._tracker["VertConSelected"].Original);
            returnval.changedIndices[2] = (TypeSelected != this._tracker["TypeSelected"].Original);
            returnval.changedIndices[3] = (HeightMin != this._tracker["HeightMin"].Original);
            returnval.changedIndices[4] = (HeightMax != this._tracker["HeightMax"].Original);

            // Update all the properties to their new values.
            WindowUtils.UpdateTrackedValues<LadderFuelsRep>(this, _tracker);

            return returnval;
        }
    }
}
