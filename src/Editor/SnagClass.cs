using System;
using System.Linq;
using System.Collections.Generic;

namespace FFT.Editor
{
    /// <summary>
    /// Grid line shared by the snag class 1, 2 and 3 tabs, which have the same fields. There is no
    /// cover or crown-height column.
    /// </summary>
    public class Snag123 : GridRepBase, ITabRepType, IReadonly
    {
        public Snag123(String[] inputData, bool isMetric)
        {
            // Create the underlying strings for data element representation.
            this.Fuelbed = inputData[0];

            Height = inputData[1];
            // The height limit is 400 ft, about 121.9 m in metric display.
            _tracker.Add("Height", new PropertyProxy(true, Height, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 400))));

            StemDensity = inputData[2];
            _tracker.Add("StemDensity", new PropertyProxy(true, StemDensity, Validators.GetRangeChecker(0, Conversions.NumberPerAcreToNumberPerHectare(isMetric, 50000))));

            DBH = inputData[3];
            // The DBH limit is 500 in, 1270 cm in metric display.
            _tracker.Add("DBH", new PropertyProxy(true, DBH, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 500))));

            Species = inputData[4];
            _tracker.Add("Species", new PropertyProxy(true, Species, Validators.GetNullValidator()));

            SetPresent(inputData, null);
        }

        public string Fuelbed { get; set; }
        public string Height { get; set; }
        public string StemDensity { get; set; }
        public string DBH { get; set; }
        public string Species { get; set; }

        // Set the row to an empty state.
        public void MakeEmpty()
        {
            // Blanking makes every non-empty original count as changed, while Fuelbed stays so the
            // row still maps to its fuelbed.
            Height = "";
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
            // Five slots: 0 fuelbed name (never marked), 1 height, 2 density, 3 diameter, 4
            // species.
            returnval.changedIndices = new bool[5];

            // If the row has been flagged as "absent", then the row should be emptied out.
            if (!Present)
            {
                // Must come before the comparisons, so an absent row writes blanks for each field
                // that held a value.
                MakeEmpty();
            }

            // Track which fields have changed in this function.
            returnval.fuelbedName = this.Fuelbed;
            returnval.changedIndices[0] = false;
            // String comparison: "10" against an original "10.0" is reported as a change.
            returnval.changedIndices[1] = (Height != this._tracker["Height"].Original);
            returnval.changedIndices[2] = (StemDensity != this._tracker["StemDensity"].Original);
            returnval.changedIndices[3] = (DBH != this._tracker["DBH"].Original);
            returnval.changedIndices[4] = (Species != this._tracker["Species"].Original);

            // Update all the properties to their new values.
            WindowUtils.UpdateTrackedValues<Snag123>(this, _tracker);

            return returnval;
        }
    }
    /// <summary>
    /// One tab class serves snag classes 1, 2 and 3. The SnagType given at construction fixes every
    /// xpath it reads and writes.
    /// </summary>
    public class SnagClass : GridBase<Snag123>, IFuelbedTab
    {
        SnagType _st;
        string _xpathHeight;
        string _xpathDensity;
        string _xpathDiameter;
        string _xpathSpeciesTSN;
        string _xpathSpeciesRelCover;

        // The constructor for the editor.
        public SnagClass(Dictionary<String, String> tsnToSciName, Dictionary<String, String> sciNameToTSN,
                        List<Fuelbed> fbs, SnagType snagType, bool isMetric)
            : base(sciNameToTSN, fbs, isMetric, "", "")
        {
            // Set the snag type.
            _st = snagType;
            // Must run before InitLookup and the row loop, since both read the xpath fields it
            // fills.
            InitXpaths(snagType);

            // The species xpaths are only known after the base constructor has run.
            _xpathRelativeCover = _xpathSpeciesRelCover;
            // Set before any row is built, so each row's species text comes from this snag class.
            _xpathTSN = _xpathSpeciesTSN;

            // Setup the units lookup table.
            InitLookup(isMetric, fbs.First());

            // Create all of the fuelbed-specific rows.
            foreach (Fuelbed fb in fbs)
            {
                // Need to build a line for every fuelbed under consideration. 
                // First, the fuelbed name and raw text ...
                Snag123 row = new Snag123(new string[]{
                                                  GetFuelbed(fb.FuelbedFileName),
                                                  FBUtils.GetVal(fb.GetFatValue(_xpathHeight), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue(_xpathDensity), isMetric),
                                                  FBUtils.GetVal(fb.GetFatValue(_xpathDiameter), isMetric),
                                                  this.AddSpeciesData(fb, tsnToSciName) },
                                                  isMetric);

                // Set the readonly flag depending on the tab and the fuelbed into the row.
                row.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);

                // Now add the row to the list.
                _rows.Add(row);
            }
        }

        // Carry out the changes to the fuelbeds.
        public void SaveValidChanges()
        {
            // The changes are implemented in terms of rows being changed. For every row
            // in the grid...
            foreach (Snag123 row in _rows)
            {
                // ... if the row was changed ...
                if (row.IsChanged)
                {
                    // ... find the changes represented in the row, and the fuelbed that they belong
                    // to.
                    bool[] changedIndices;
                    Changes changes = row.GetValidChanges();
                    // With no match, nothing is written.
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);

                    // If the fuelbed does exist...
                    if (fb != null)
                    {
                        // ... get the array of changes for accessibility and implement the changes.
                        changedIndices = changes.changedIndices;
                        if (changedIndices[1])
                        {
                            // Written to the class chosen at construction. In metric mode, 10 m
                            // goes back as about 32.8 ft.
                            fb[_xpathHeight] = FFT.Conversions.MeterToFeet(_isMetric, row.Height);
                        }

                        if (changedIndices[2])
                        {
                            // In metric mode, 100 stems/ha goes back as about 40.5 stems/ac.
                            fb[_xpathDensity] = FFT.Conversions.NumberPerHectareToNumberPerAcre(_isMetric, row.StemDensity);
                        }

                        if (changedIndices[3])
                        {
                            // In metric mode, 25.4 cm goes back as 10 in.
                            fb[_xpathDiameter] = FFT.Conversions.CmToInches(_isMetric, row.DBH);
                        }

                        if (changedIndices[4])
                        {
                            this.RetrieveSpeciesData(fb, row.Species );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only three labels, since these snag classes have no crown-height column. They come from
        /// the first fuelbed only.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            string DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathHeight).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("Height", DescUnits);

            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDensity).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("Density", DescUnits);

            DescUnits = FFT.Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDiameter).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            this._unitLookup.Add("DBH", DescUnits);
        }

        private void InitXpaths(SnagType st)
        {
            string lookupString = "";
            switch (st)
            {
                case SnagType.SnagClass1:
                    {
                        // Class 1 here is "class_1_all_others". Class 1 conifers with foliage are
                        // edited on the Snag tab.
                        lookupString = "class_1_all_others";
                        break;
                    }
                case SnagType.SnagClass2:
                    {
                        lookupString = "class_2";
                        break;
                    }
                case SnagType.SnagClass3:
                    {
                        lookupString = "class_3";
                        break;
                    }
            }
            // The paths differ only in the class segment. For example, SnagClass2 gives
            // "/FCCS_file/fuelbed/canopy/snags/class_2/height".
            _xpathHeight = string.Format("/FCCS_file/fuelbed/canopy/snags/{0}/height", lookupString);
            _xpathDensity = string.Format("/FCCS_file/fuelbed/canopy/snags/{0}/stem_density", lookupString);
            _xpathDiameter = string.Format("/FCCS_file/fuelbed/canopy/snags/{0}/diameter", lookupString);
            _xpathSpeciesTSN = string.Format("/FCCS_file/fuelbed/canopy/snags/{0}/species/species_description/tsn", lookupString);
            _xpathSpeciesRelCover = string.Format("/FCCS_file/fuelbed/canopy/snags/{0}/species/species_description/relative_cover", lookupString);
        }
    }
}
