using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// One grid row per fuelbed for the midstory tree layer. The species xpaths are handed to the
    /// base class, which reads and writes the species text through them.
    /// </summary>
    public class Midstory : GridBase<MidstoryRep>, IFuelbedTab
    {
        private const string xpathRelativeCover = "/FCCS_file/fuelbed/canopy/trees/midstory/species/species_description/relative_cover";
        private const string xpathTSN = "/FCCS_file/fuelbed/canopy/trees/midstory/species/species_description/tsn";

        /// <summary>
        /// Fills the unit labels keyed "Height", "HLC", "Density" and "DBH" from each element's
        /// "unit" attribute, shown in the chosen unit system.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb)
        {

            // Determine the units for Midstory Height from the first fatValue
            string DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/height").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            // Labels come only from the fuelbed passed in, which is the first in the list, so
            // every row shares them. fbs.First() throws on an empty list.
            this._unitLookup.Add("Height", DescUnits);

            // Determine the units for Midstory Height_to_live_crown from the first fatValue 
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/height_to_live_crown").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("HLC", DescUnits);

            // Determine the units for Midstory Density from the first fatValue
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/stem_density").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("Density", DescUnits);

            // Determine the units for Midstory DBH from the first fatValue
            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/diameter_at_breast_height").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("DBH", DescUnits);
        }

        // The constructor for the editor.
        public Midstory(Dictionary<String, String> tsnToSciName, Dictionary<String, String> sciNameToTSN,
                        List<Fuelbed> fbs, bool isMetric)
            : base( sciNameToTSN, fbs, isMetric, xpathRelativeCover, xpathTSN)
        {
            // Setup the unit information. Use the first Fuelbed for the unit information. 
            InitLookup(isMetric, fbs.First());

            // Create all of the fuelbed-specific rows.
            foreach (Fuelbed fb in fbs)
            {
                // The array order fixes the column indices used by MidstoryRep and by
                // changedIndices below: 0 fuelbed, 1 percent cover, 2 height, 3 height to live
                // crown, 4 stem density, 5 DBH, 6 species.
                MidstoryRep row = new MidstoryRep(new string[]{
                                                  GetFuelbed( fb.FuelbedFileName ),
                                                  fb["/FCCS_file/fuelbed/canopy/trees/midstory/percent_cover"],
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/height"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/height_to_live_crown"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/stem_density"), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/midstory/diameter_at_breast_height"), isMetric),
                                                  this.AddSpeciesData(fb, tsnToSciName) },
                                                  isMetric);

                // Set the readonly flag depending on the tab and the fuelbed into the row.
                row.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);

                // Now add the row to the list.
                _rows.Add(row);
            }
        }

        // Save the changes made in the window into the fuelbeds
        public void SaveValidChanges()
        {

            // The changes are implemented in terms of rows being changed. For every row
            // in the grid...
            foreach (MidstoryRep row in _rows)
            {
                // ... if the row was changed ...
                if (row.IsChanged)
                {
                    // ... find the changes represented in the row, and the fuelbed that they belong
                    // to.
                    bool[] changedIndices;
                    // Called only for changed rows. Absent rows are cleared in here, so their
                    // blanks are what gets written.
                    Changes changes = row.GetValidChanges();
                    // With no match, the row writes nothing.
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);

                    // If the fuelbed does exist...
                    if (fb != null)
                    {
                        // ... get the array of changes for accessibility and implement the changes.
                        changedIndices = changes.changedIndices;
                        if (changedIndices[1])
                        {
                            // Percent cover is written as typed, with no unit conversion.
                            fb["/FCCS_file/fuelbed/canopy/trees/midstory/percent_cover"] = row.MidstoryPercentCover;
                        }
                        if (changedIndices[2])
                        {
                            // Edited heights are in display units and go back to stored units. In
                            // metric mode, 10 m is written as about 32.8 ft.
                            fb["/FCCS_file/fuelbed/canopy/trees/midstory/height"] = FFT.Conversions.MeterToFeet(_isMetric, row.Height);
                        }
                        if (changedIndices[3])
                        {
                            fb["/FCCS_file/fuelbed/canopy/trees/midstory/height_to_live_crown"] = FFT.Conversions.MeterToFeet(_isMetric, row.HtToLiveCrown);
                        }
                        if (changedIndices[4])
                        {
                            // In metric mode, density goes back from per hectare to per acre: 100
                            // stems/ha becomes about 40.5 stems/ac.
                            fb["/FCCS_file/fuelbed/canopy/trees/midstory/stem_density"] = FFT.Conversions.NumberPerHectareToNumberPerAcre(_isMetric, row.StemDensity);
                        }
                        if (changedIndices[5])
                        {
                            // In metric mode, DBH goes back from centimetres to inches: 25.4 cm
                            // becomes 10 in.
                            fb["/FCCS_file/fuelbed/canopy/trees/midstory/diameter_at_breast_height"] = FFT.Conversions.CmToInches(_isMetric, row.DBH);
                        }
                        if (changedIndices[6])
                        {
                            // Species text is written by the base class using this tab's species
                            // xpaths.
                            this.RetrieveSpeciesData(fb, row.Species );
                        }
                    }
                }
            }
        }
    }
}
