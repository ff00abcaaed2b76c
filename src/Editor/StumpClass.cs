/*
 * Builds the grid for one stump class (sound, rotten or lightered pitchy). The constructor derives
 * that class's XPaths, reads display units from the first fuelbed, and creates one Stump123 row
 * per fuelbed holding height, stem density, diameter and species. SaveValidChanges then writes
 * back only the fields a changed row flags, passing each value through Conversions with the metric
 * flag before storing it. The XPaths must be set before units or rows are read, because both use
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace FFT.Editor
{
    public class StumpClass : GridBase<Stump123>, IFuelbedTab
    {
        private StumpType _st;

        private string _xpathHeight;
        private string _xpathDensity;
        private string _xpathDiameter;
        private string _xpathSpeciesTSN;
        private string _xpathSpeciesRelCover;

        public StumpClass(Dictionary<string,string> tsnToSciName,
            Dictionary<string, string> sciNameToTSN, List<Fuelbed> fbs, StumpType snagType, bool isMetric):
            base(sciNameToTSN, fbs, isMetric, "", "")
        {
            _st = snagType;

            InitXpaths(snagType);
            // InitXpaths has to run first because InitLookup reads the height, density and
            // diameter paths, and _fbs.First() needs at least one fuelbed in the list.
            InitLookup(isMetric, _fbs.First());

            // The base class's species paths are pointed at this stump class before any row is
            // built.
            _xpathRelativeCover = _xpathSpeciesRelCover;
            _xpathTSN = _xpathSpeciesTSN;
            

            _rows = new ObservableCollection<Stump123>();
            // populate
            foreach (var item in fbs)
            {
                // SaveValidChanges reads changedIndices in this array's order: 1 is height, 2
                // density, 3 diameter and 4 species. The name at index 0 is never written.
                var foo = new Stump123(new[] 
                { GetFuelbed(item.FuelbedFileName), 
                  FBUtils.GetVal(item.GetFatValue(_xpathHeight),isMetric),
                  FBUtils.GetVal(item.GetFatValue(_xpathDensity),isMetric),
                  FBUtils.GetVal(item.GetFatValue(_xpathDiameter),isMetric),
                  AddSpeciesData(item,tsnToSciName)
                }, isMetric);

                foo.Readonly = EditorUtils.IsReferenceFB(item.FuelbedFileName);

                _rows.Add(foo);
            }
        }

        public void SaveValidChanges()
        {
            foreach (var item in _rows)
            {
                if (item.IsChanged)
                {
                    var changes = item.GetValidChanges();
                    // A row with no match is not saved.
                    var fbM = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);

                    if (fbM != null)
                    {
                        var indices = changes.changedIndices;
                        // Each flag gates one field, so an unedited field keeps the value already
                        // in the fuelbed. With the metric flag set, a value shown in meters, for
                        // example, is turned back into feet before it is stored.
                        if (indices[1])
                        {
                            fbM[_xpathHeight] = Conversions.MeterToFeet(_isMetric, item.Height);
                        }
                        if (indices[2])
                        {
                            fbM[_xpathDensity] = Conversions.NumberPerHectareToNumberPerAcre(_isMetric, item.StemDensity);
                        }
                        if (indices[3])
                        {
                            fbM[_xpathDiameter] = Conversions.CmToInches(_isMetric, item.Diameter);
                        }
                        if (indices[4])
                        {
                            RetrieveSpeciesData(fbM, item.Species);
                        }
                    }
                }
            }
        }


        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // Each unit comes from the element's unit attribute in the first fuelbed and is shared
            // by all rows. Find returns null when that attribute is absent, so each of the three
            // elements needs one.
            var heightUnit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathHeight).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Height", heightUnit);

            var densityUnit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDensity).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Density", densityUnit);

            var diameterUnit = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDiameter).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Diameter", diameterUnit);
        }


        private void InitXpaths(StumpType st)
        {
            string foo = "";
            // Each handled type maps to one path segment that all five paths below share; for
            // example, Rotten gives /FCCS_file/fuelbed/woody_fuel/stumps/rotten/height.
            switch (st)
            {
                case StumpType.Sound:
                    foo = "sound";
                    break;
                case StumpType.Rotten:
                    foo = "rotten";
                    break;
                case StumpType.LighteredPitchy:
                    foo = "lightered_pitchy";
                    break;
            }

            _xpathHeight = String.Format("/FCCS_file/fuelbed/woody_fuel/stumps/{0}/height", foo);
            _xpathDensity = String.Format("/FCCS_file/fuelbed/woody_fuel/stumps/{0}/stem_density", foo);
            _xpathDiameter = String.Format("/FCCS_file/fuelbed/woody_fuel/stumps/{0}/diameter", foo);
            _xpathSpeciesTSN = String.Format("/FCCS_file/fuelbed/woody_fuel/stumps/{0}/species/species_description/tsn", foo);
            _xpathSpeciesRelCover = String.Format("/FCCS_file/fuelbed/woody_fuel/stumps/{0}/species/species_description/relative_cover", foo); ;
        }

    }



}
