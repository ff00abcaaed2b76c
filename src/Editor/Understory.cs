using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// One editable grid line for a fuelbed's understory layer. All values are strings, and each
    /// tracked field keeps its original text and a validator.
    /// </summary>
    public class UnderstoryRep : GridRepBase, ITabRepType, IReadonly
    {
        public UnderstoryRep(String[] inputData, bool isMetric)
        {
            // Create the underlying strings for data element representation.
            this.Fuelbed = inputData[0];

            UnderstoryPercentCover = inputData[1];
            // Tracker keys must match the property names, because GetValidChanges looks the
            // originals up by these keys.
            _tracker.Add("UnderstoryPercentCover", new PropertyProxy(true, UnderstoryPercentCover, Validators.PercentRangeChecker()));

            Height = inputData[2];
            // Limits are given in imperial units and converted when metric is shown. 400 ft is
            // about 121.9 m.
            _tracker.Add("Height", new PropertyProxy(true, Height, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 400))));

            HtToLiveCrown = inputData[3];
            // 300 ft is about 91.4 m in metric display.
            _tracker.Add("HtToLiveCrown", new PropertyProxy(true, HtToLiveCrown, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 300))));

            StemDensity = inputData[4];
            _tracker.Add("StemDensity", new PropertyProxy(true, StemDensity, Validators.GetRangeChecker(0, Conversions.NumberPerAcreToNumberPerHectare(isMetric, 50000))));

            DBH = inputData[5];
            // 500 in is 1270 cm in metric display.
            _tracker.Add("DBH", new PropertyProxy(true, DBH, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 500))));

            Species = inputData[6];
            // Species text gets only a null check, with no range.
            _tracker.Add("Species", new PropertyProxy(true, Species, Validators.GetNullValidator()));

            SetPresent(inputData, null);
        }


        public string Fuelbed { get; set; }
        public string UnderstoryPercentCover { get; set; }
        public string Height { get; set; }
        public string HtToLiveCrown { get; set; }
        public string StemDensity { get; set; }
        public string DBH { get; set; }
        public string Species { get; set; }


        // Empty this line out.
        public void MakeEmpty()
        {
            // Fuelbed is left alone so the row still finds its fuelbed on save. Every other field
            // is blanked, so any non-empty original now differs.
            UnderstoryPercentCover = "";
            Height = "";
            HtToLiveCrown = "";
            StemDensity = "";
            DBH = "";
            Species = "";
        }

       // Constructing the list of valid changes from a line.
        // No input filter for this kind of thing.
        public Changes GetValidChanges()
        {
            // The changes are valid, as returned by the line.
            Changes returnval = new Changes();
            // Seven slots, one per column in input order. Slot 0 is the fuelbed name and is never
            // marked.
            returnval.changedIndices = new bool[7];

            // If the row has been flagged as "absent", then the row should be emptied out.
            if (!Present )
            {
                // Must run before the comparisons, so an absent row reports every non-empty field
                // as changed and blanks are written back.
                MakeEmpty();
            }

            // Track which fields have changed in this function.
            returnval.fuelbedName = this.Fuelbed;
            returnval.changedIndices[0] = false;
            // Changes are found by plain string comparison, so "10" against an original "10.0"
            // counts as a change even though the numbers are equal.
            returnval.changedIndices[1] = (UnderstoryPercentCover != this._tracker["UnderstoryPercentCover"].Original);
            returnval.changedIndices[2] = (Height != this._tracker["Height"].Original);
            returnval.changedIndices[3] = (HtToLiveCrown != this._tracker["HtToLiveCrown"].Original);
            returnval.changedIndices[4] = (StemDensity != this._tracker["StemDensity"].Original);
            returnval.changedIndices[5] = (DBH != this._tracker["DBH"].Original);
            returnval.changedIndices[6] = (Species != this._tracker["Species"].Original);

            // Update all the properties to their new values.
            WindowUtils.UpdateTrackedValues<UnderstoryRep>(this, _tracker);

            return returnval;
        }

    }
    /// <summary>
    /// Understory tab. Rows, unit labels and save steps follow the same column order as
    /// UnderstoryRep.
    /// </summary>
    public class Understory : GridBase<UnderstoryRep>, IFuelbedTab
    {
        private const string xpathRelativeCover = "/FCCS_file/fuelbed/canopy/trees/understory/species/species_description/relative_cover";
        private const string xpathTSN = "/FCCS_file/fuelbed/canopy/trees/understory/species/species_description/tsn";

        // Set the descriptive text for units to the correct string in the dictionary '_unitLookup'
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // Determine the units for Understory Height from the first fatValue
            string DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/height").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            // Labels come only from the first fuelbed in the list and are shared by all rows. The
            // constructor's fbs.First() throws on an empty list.
            this._unitLookup.Add("Height", DescUnits);

            // Determine the units for Understory Height_to_live_crown from the first fatValue 
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/height_to_live_crown").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("HLC", DescUnits);

            // Determine the units for Understory Density from the first fatValue
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/stem_density").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("Density", DescUnits);

            // Determine the units for Understory DBH from the first fatValue
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/diameter_at_breast_height").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("DBH", DescUnits);
        }

        // The constructor for the editor.
        public Understory(Dictionary<String, String> tsnToSciName, Dictionary<String, String> sciNameToTSN,
                        List<Fuelbed> fbs, bool isMetric)
            : base( sciNameToTSN, fbs, isMetric, Understory.xpathRelativeCover, Understory.xpathTSN)
        {

            // Setup the unit information. Use the first Fuelbed for the unit information. 
            InitLookup(isMetric, fbs.First());

            // Create all of the fuelbed-specific rows.
            foreach (Fuelbed fb in fbs)
            {
                // Need to build a line for every fuelbed under consideration. 
                // First, the fuelbed name and raw text ...
                UnderstoryRep row = new UnderstoryRep(new string[]{
                                                  GetFuelbed(fb.FuelbedFileName),
                                                  fb["/FCCS_file/fuelbed/canopy/trees/understory/percent_cover"],
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/height"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/height_to_live_crown"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/stem_density"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/understory/diameter_at_breast_height"), isMetric),
                                                  this.AddSpeciesData(fb, tsnToSciName) },
                                                  isMetric);

                // Set the readonly flag depending on the tab and the fuelbed into the row.
                row.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);

                // Now add the row to the list.
                _rows.Add(row);
            }
        }

        // Save anything that was changed.
        public void SaveValidChanges()
        {

            // The changes are implemented in terms of rows being changed. For every row
            // in the grid...
            foreach (UnderstoryRep row in _rows)
            {
                // ... if the row was changed ...
                if (row.IsChanged)
                {
                    // ... find the changes represented in the row, and the fuelbed that they belong
                    // to.
                    bool[] changedIndices;
                    // Called only when the row reports a change. An absent row is blanked in here
                    // before the comparison.
                    Changes changes = row.GetValidChanges();
                    // If none matches, nothing is written for this row.
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);

                    // If the fuelbed does exist...
                    if (fb != null)
                    {
                        // ... get the array of changes for accessibility and implement the changes.
                        changedIndices = changes.changedIndices;
                        if (changedIndices[1])
                        {
                            // Percent cover needs no unit conversion and is stored as typed.
                            fb["/FCCS_file/fuelbed/canopy/trees/understory/percent_cover"] = row.UnderstoryPercentCover;
                        }

                        if (changedIndices[2])
                        {
                            // Edited values are in display units and are converted back to the
                            // stored units. In metric mode, 10 m is written as about 32.8 ft.
                            fb["/FCCS_file/fuelbed/canopy/trees/understory/height"] = FFT.Conversions.MeterToFeet(_isMetric, row.Height);
                        }

                        if (changedIndices[3])
                        {
                            fb["/FCCS_file/fuelbed/canopy/trees/understory/height_to_live_crown"] = FFT.Conversions.MeterToFeet(_isMetric, row.HtToLiveCrown);
                        }

                        if (changedIndices[4])
                        {
                            // In metric mode, density goes from per hectare back to per acre: 100
                            // stems/ha becomes about 40.5 stems/ac.
                            fb["/FCCS_file/fuelbed/canopy/trees/understory/stem_density"] = FFT.Conversions.NumberPerHectareToNumberPerAcre(_isMetric, row.StemDensity);
                        }

                        if (changedIndices[5])
                        {
                            // In metric mode, 25.4 cm of DBH is written as 10 in.
                            fb["/FCCS_file/fuelbed/canopy/trees/understory/diameter_at_breast_height"] = FFT.Conversions.CmToInches(_isMetric, row.DBH);
                        }

                        if (changedIndices[6])
                        {
                            // Species text goes through the base class, which was given the
                            // understory species xpaths.
                            this.RetrieveSpeciesData(fb, row.Species );
                        }
                    }
                }
            }
        }
    }
}
