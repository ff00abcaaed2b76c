/*
 * Presents one overstory grid row per fuelbed and writes the valid edits back into those fuelbeds.
 * The constructor takes unit labels from the first fuelbed. It then reads each fuelbed's canopy
 * covers, tree measurements and species into an OverstoryRep, and marks rows for reference
 * fuelbeds read-only. SaveValidChanges walks the changed rows, asks each for its changed fields,
 * and writes only those fields back to the matching fuelbed, using the same paths the constructor
 * read from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FFT.Editor
{
    public class Overstory : GridBase<OverstoryRep>, IFuelbedTab
    {
        /// <summary>
        /// Both paths go to the GridBase constructor together with the scientific-name-to-TSN map.
        /// </summary>
        private const string xpathRelativeCover = "/FCCS_file/fuelbed/canopy/trees/overstory/species/species_description/relative_cover"; // the associated tsn is one up from this but I avoid hard coded paths
        private const string xpathTSN = "/FCCS_file/fuelbed/canopy/trees/overstory/species/species_description/tsn";

        // need to map attribute values to friendly names (this used to be defined in 1.3.2 code)
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // Only the first fuelbed's unit attributes are read, so every row in the grid is
            // labelled with that fuelbed's units. That fuelbed must carry a unit attribute on each
            // of these four elements. Height, HLC, Density and DBH are the keys the labels are
            // stored under.
            string xpathU = Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/height").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Height", xpathU);
            xpathU = Conversions.GetUnitString(isMetric, (fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/height_to_live_crown").Attrs.Find(x => x.Name.LocalName == "unit").Value));
            _unitLookup.Add("HLC", xpathU);
            xpathU = Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/stem_density").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Density", xpathU);
            xpathU = Conversions.GetUnitString(isMetric, fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/diameter_at_breast_height").Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("DBH", xpathU); 
        }

        public Overstory(Dictionary<string, string> tsnToSciName, Dictionary<string, string> sciNameToTSN, List<Fuelbed> fbs, bool isMetric) : base(sciNameToTSN, fbs, isMetric, xpathRelativeCover, xpathTSN)
        {
            // fbs.First() throws on an empty list, so at least one fuelbed is required.
            InitLookup(isMetric, fbs.First());
            foreach (Fuelbed fb in fbs)
            {
                // The tree total_percent_cover becomes the row's OverstoryPercentCover and the
                // overstory percent_cover becomes its CanopyPercentCover. SaveValidChanges writes
                // them back to the same two paths, so this pairing must stay the same on both
                // sides.
                var tOverstoryPercent = fb["/FCCS_file/fuelbed/canopy/trees/total_percent_cover"];
                var tCoverPercent = fb["/FCCS_file/fuelbed/canopy/trees/overstory/percent_cover"];
                // The four measurements are read through FBUtils.GetVal with isMetric.
                // SaveValidChanges passes the edited values through Conversions with the same flag
                // before writing them.
                var h = FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/height"), isMetric);
                var hlc = FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/height_to_live_crown"), isMetric);
                var density = FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/stem_density"), isMetric);
                var dbh = FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/diameter_at_breast_height"), isMetric);

                // OverstoryRep reads this array by REC_DATA index, so the order here must follow
                // that enum: name, total cover, overstory cover, height, height to live crown,
                // stem density, DBH, species.
                OverstoryRep or = new OverstoryRep(new[] { GetFuelbed(fb.FuelbedFileName),
                                                tOverstoryPercent, tCoverPercent,
                                                h, hlc, density, dbh,
                                                AddSpeciesData(fb,tsnToSciName)
                                            }, isMetric);

                // Reference fuelbeds still get a row, but EditorUtils.IsReferenceFB, judging by
                // the file name, flags it Readonly.
                or.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(or);
            }
        }

        public void SaveValidChanges()
        {
            Fuelbed fb;
            bool[] ar;
            foreach (OverstoryRep toc in _rows)
            {
                // Unchanged rows are skipped. GetValidChanges also refreshes the row's tracked
                // original values, so a second save with no new edits reports nothing changed. A
                // row that is no longer Present is emptied there, so its fields are written back
                // as empty strings.
                if (toc.IsChanged)
                {
                    var changes = toc.GetValidChanges();
                    // No write happens when none matches.
                    fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    if (fb != null)
                    {
                        ar = changes.changedIndices;
                        
                        // Each field is written only when its changedIndices flag is set, so
                        // values the user did not touch stay as they are in the fuelbed.
                        if ( ar[(int)OverstoryRep.REC_DATA.eOVERSTORY_PERCENT] )
                        {
                            fb["/FCCS_file/fuelbed/canopy/trees/total_percent_cover"] = toc.OverstoryPercentCover;
                        }
                        if (ar[(int)OverstoryRep.REC_DATA.ePERCENT_COVER])
                        {
                            fb["/FCCS_file/fuelbed/canopy/trees/overstory/percent_cover"] = toc.CanopyPercentCover;
                        }
                        if ( ar[(int)OverstoryRep.REC_DATA.eHEIGHT] )
                        {
                            // Height, height to live crown, stem density and DBH go through
                            // Conversions with _isMetric before writing. The two percent covers
                            // are written as entered.
                            fb["/FCCS_file/fuelbed/canopy/trees/overstory/height"] = Conversions.MeterToFeet(_isMetric, toc.Height);
                        }
                        if (ar[(int)OverstoryRep.REC_DATA.eHT_TO_LIVE_CROWN])
                        {
                            fb["/FCCS_file/fuelbed/canopy/trees/overstory/height_to_live_crown"] = Conversions.MeterToFeet(_isMetric, toc.HtToLiveCrown);
                        }
                        if ( ar[(int)OverstoryRep.REC_DATA.eSTEM_DENSITY] )
                        {
                            fb["/FCCS_file/fuelbed/canopy/trees/overstory/stem_density"] = Conversions.NumberPerHectareToNumberPerAcre(_isMetric, toc.StemDensity);
                        }
                        if (ar[(int)OverstoryRep.REC_DATA.eDBH])
                        {
                            fb["/FCCS_file/fuelbed/canopy/trees/overstory/diameter_at_breast_height"] = Conversions.CmToInches(_isMetric, toc.DBH);
                        }
                        if (ar[(int)OverstoryRep.REC_DATA.eSPECIES])
                        {
                            // A species change is not written to a single path. It is handed to
                            // RetrieveSpeciesData with the row's Species value.
                            RetrieveSpeciesData(fb, toc.Species);
                        }
                    }
                }
            }
        }
    }
}
