using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// Grid line for the class 1 conifer-with-foliage snags of one fuelbed. The third value is
    /// height to crown base, not height to live crown.
    /// </summary>
    public class SnagRep : GridRepBase, ITabRepType, IReadonly
    {
        public SnagRep(String[] inputData, bool isMetric)
        {
            // Create the underlying strings for data element representation.
            this.Fuelbed = inputData[0];
         
            SnagPercentCover = inputData[1];
            // Tracker keys must match the property names, because GetValidChanges reads the
            // originals back by these keys.
            _tracker.Add("SnagPercentCover", new PropertyProxy(true, SnagPercentCover, Validators.PercentRangeChecker()));

            Height = inputData[2];
            // Limits are given in feet and inches and are converted for metric display. 400 ft is
            // about 121.9 m.
            _tracker.Add("Height", new PropertyProxy(true, Height, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 400))));

            HtToCrownBase = inputData[3];
            // 300 ft is about 91.4 m when metric is shown.
            _tracker.Add("HtToCrownBase", new PropertyProxy(true, HtToCrownBase, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 300))));

            StemDensity = inputData[4];
            _tracker.Add("StemDensity", new PropertyProxy(true, StemDensity, Validators.GetRangeChecker(0, Conversions.NumberPerAcreToNumberPerHectare(isMetric, 50000))));
     
            DBH = inputData[5];
            // 500 in is 1270 cm when metric is shown.
            _tracker.Add("DBH", new PropertyProxy(true, DBH, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 500))));

            Species = inputData[6];
            // Species text gets only a null check.
            _tracker.Add("Species", new PropertyProxy(true, Species, Validators.GetNullValidator()));

            SetPresent(inputData, null);
        }

        public string Fuelbed { get; set; }
        public string SnagPercentCover { get; set; }
        public string Height { get; set; }
        public string HtToCrownBase { get; set; }
        public string StemDensity { get; set; }
        public string DBH { get; set; }
        public string Species { get; set; }

        // Empty the row 
        public void MakeEmpty()
        {
            // Fuelbed is kept so the row still maps to its fuelbed. The other fields are blanked,
            // so each non-empty original now counts as changed.
            SnagPercentCover = "";
            Height = "";
            HtToCrownBase = "";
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
            // Seven slots in column order: 0 fuelbed name (never marked), 1 cover, 2 height, 3
            // crown base height, 4 density, 5 diameter, 6 species.
            returnval.changedIndices = new bool[7];

            // If the row has been flagged as "absent", then the row should be emptied out.
            if (!Present)
            {
                // Has to come before the comparisons, or an absent row would report no changes and
                // its old values would stay in the fuelbed.
                MakeEmpty();
            }


            // Track which fields have changed in this function.
            returnval.fuelbedName = this.Fuelbed;
            returnval.changedIndices[0] = false;
            // Plain string comparison: "10" against an original "10.0" is reported as changed.
            returnval.changedIndices[1] = (SnagPercentCover != this._tracker["SnagPercentCover"].Original);
            returnval.changedIndices[2] = (Height != this._tracker["Height"].Original);
            returnval.changedIndices[3] = (HtToCrownBase != this._tracker["HtToCrownBase"].Original);
            returnval.changedIndices[4] = (StemDensity != this._tracker["StemDensity"].Original);
            returnval.changedIndices[5] = (DBH != this._tracker["DBH"].Original);
            returnval.changedIndices[6] = (Species != this._tracker["Species"].Original);

            // Update all the properties to their new values.
            WindowUtils.UpdateTrackedValues<SnagRep>(this, _tracker);

            return returnval;
        }
    }

    /// <summary>
    /// Snag tab for class 1 conifers with foliage. The other snag classes are edited through
    /// SnagClass.
    /// </summary>
    public class Snag : GridBase<SnagRep>, IFuelbedTab
    {
        private const string xpathTSN = "/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/species/species_description/tsn";
        private const string xpathRelativeCover = "/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/species/species_description/relative_cover";

       // Set the descriptive text for units to the correct string in the dictionary '_unitLookup'
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // Determine the units for Snag Height from the first fatValue
            string DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/height").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            // Labels are read from the first fuelbed only and apply to every row.
            this._unitLookup.Add("Height", DescUnits);

            // Determine the units for Snag HeightToCrownBase from the first fatValue 
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/height_to_crown_base").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            // Keyed "HCB" here, where the tree layers use "HLC".
            this._unitLookup.Add("HCB", DescUnits);

            // Determine the units for Snag Density from the first fatValue
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/stem_density").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("Density", DescUnits);

            // Determine the units for Snag DBH from the first fatValue
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/diameter").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            // The stored element is "diameter", but the label is keyed "DBH" like the other tabs.
            this._unitLookup.Add("DBH", DescUnits);
        }

        /// <summary>
        /// fbs must hold at least one fuelbed, because the units are read from fbs.First(), which
        /// throws on an empty list.
        /// </summary>
        public Snag(Dictionary<String, String> tsnToSciName, Dictionary<String, String> sciNameToTSN,
                List<Fuelbed> fbs, bool isMetric)
            : base( sciNameToTSN, fbs, isMetric, Snag.xpathRelativeCover, Snag.xpathTSN)
        {
            
            // Setup the unit information. Use the first Fuelbed for the unit information. 
            InitLookup(isMetric, fbs.First());

            // Create all of the fuelbed-specific rows.
            foreach (Fuelbed fb in fbs)
            {
                // Need to build a line for every fuelbed under consideration. 
                // First, the fuelbed name and raw text ...
                SnagRep row = new SnagRep(new string[]{
                                                  GetFuelbed(fb.FuelbedFileName),
                                                  fb["/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/percent_cover"],
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/height"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/height_to_crown_base"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/stem_density"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/diameter"), isMetric),
                                                  this.AddSpeciesData(fb, tsnToSciName) },
                                                  isMetric);

                // Set the readonly flag depending on the tab and the fuelbed into the row.
                row.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);

                // Now add the row to the list.
                _rows.Add(row);
            }
        }

        public void SaveValidChanges()
        {
            // The changes are implemented in terms of rows being changed. For every row
            // in the grid...
            foreach (SnagRep row in _rows)
            {
                // ... if the row was changed ...
                if (row.IsChanged)
                {
                    // ... find the changes represented in the row, and the fuelbed that they belong
                    // to.
                    bool[] changedIndices;
                    // Only rows flagged as changed get here. An absent row is blanked inside this
                    // call first.
                    Changes changes = row.GetValidChanges();
                    // With no match, this row writes nothing.
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);

                    // If the fuelbed does exist...
                    if (fb != null)
                    {
                        // ... get the array of changes for accessibility and implement the changes.
                        changedIndices = changes.changedIndices;
                        if (changedIndices[1])
                        {
                            // Percent cover is stored as typed, with no conversion.
                            fb["/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/percent_cover"] = row.SnagPercentCover;
                        }
                        if (changedIndices[2])
                        {
                            // In metric mode, heights go back to feet: 10 m is written as about
                            // 32.8 ft.
                            fb["/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/height"] = FFT.Conversions.MeterToFeet(_isMetric, row.Height);
                        }
                        if (changedIndices[3])
                        {
                            fb["/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/height_to_crown_base"] = FFT.Conversions.MeterToFeet(_isMetric, row.HtToCrownBase);
                        }
                        if (changedIndices[4])
                        {
                            // In metric mode, 100 stems/ha is written as about 40.5 stems/ac.
                            fb["/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/stem_density"] = FFT.Conversions.NumberPerHectareToNumberPerAcre(_isMetric, row.StemDensity);
                        }
                        if (changedIndices[5])
                        {
                            // Written to "diameter". In metric mode, 25.4 cm becomes 10 in.
                            fb["/FCCS_file/fuelbed/canopy/snags/class_1_conifers_with_foliage/diameter"] = FFT.Conversions.CmToInches(_isMetric, row.DBH);
                        }
                        if (changedIndices[6])
                        {
                            // Species text is written through the base class using the class 1
                            // conifer species xpaths.
                            this.RetrieveSpeciesData(fb, row.Species );
                        }
                    }
                }
            }
        }
    }
}
