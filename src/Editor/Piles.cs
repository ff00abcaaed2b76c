/*
 * Builds the pile grid. For each fuelbed it reads the clean, dirty and very dirty pile loadings
 * and the pile-group rows, wraps them in one PilesRep row, and later writes edited rows back into
 * the matching fuelbed. The constructor fills _rows once, and
 * ChangePileLoadingAssociatedWithFuelbed sets a row's total from outside. SaveValidChanges copies
 * each changed row's loadings, header and pile-group rows into the fuelbed found by that row's
 * name. Rows for reference fuelbeds are marked read-only.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace FFT.Editor
{
    public class Piles : GridBase<PilesRep>, IFuelbedTab
    {
        private const string _xpathPiles = @"/FCCS_file/fuelbed/woody_fuel/piles";
        private const string _xpathClean = @"/FCCS_file/fuelbed/woody_fuel/piles/clean_loading";
        private const string _xpathDirty = @"/FCCS_file/fuelbed/woody_fuel/piles/dirty_loading";
        private const string _xpathVDirty = @"/FCCS_file/fuelbed/woody_fuel/piles/verydirty_loading";

        private const string _xpathPileDataHeader = @"/FCCS_file/fuelbed/woody_fuel/piles/pileData/header";

        private const string _xpathPileDataPileGroups = @"/FCCS_file/fuelbed/woody_fuel/piles/pileData/pileGroups/pileGroup";

        // same for CRMInputs
        private static readonly string _header = "pileGroupID,pileGroupName,numPiles,pileType,pileShape,W1,L1,H1,W2,L2,H2,soilPercent,packingRatio,handPileSpecies,species1_TSN,species1_percent,species2_TSN,species2_percent,pileQuality,percentConsumed";

        // vector contains all elements in a _xpathPileDataPileGroups element
        private Tuple<string, List<string>> GetPileData(Fuelbed fb)
        {
            // The header returned is always the fixed _header constant and is never read from the
            // fuelbed; only the rows come from the file. A fuelbed with no pile groups yields an
            // empty row list rather than null.
            var pileDataVec = fb.GetFatValue(_xpathPileDataPileGroups);
            return new Tuple<string, List<string>>(_header, pileDataVec == null ? new List<string>() : pileDataVec.Vals);
        }

        private void InitLookup(bool isMetric)
        {
            var loadingUnit = Conversions.GetUnitString(isMetric, "tons_per_acre");
            // Registers one display unit under the key Loading, chosen from tons_per_acre by the
            // metric flag.
            _unitLookup.Add("Loading", loadingUnit);
        }

       public Piles(Dictionary<string, string> sciNameToTSN, List<Fuelbed> fbs, bool isMetric) :
           base(sciNameToTSN, fbs, isMetric, null, null)
        {
            InitLookup(isMetric);
            Tuple<string, List<string>> choppedPileData;
            PilesRep foo;
            foreach (var item in fbs)
            {
                choppedPileData = GetPileData(item);
                // PilesRep reads this array by position: index 0 is the file name, then the clean,
                // dirty and very dirty loadings.
                foo = new PilesRep
                    (
                        new[] {item.FuelbedFileName,
                            FBUtils.GetVal(item.GetFatValue(_xpathClean),isMetric),
                            FBUtils.GetVal(item.GetFatValue(_xpathDirty),isMetric),
                            FBUtils.GetVal(item.GetFatValue(_xpathVDirty),isMetric)
                        }, choppedPileData
                     );
                foo.Readonly = EditorUtils.IsReferenceFB(item.FuelbedFileName);
                _rows.Add(foo);
            }
        }

        public void ChangePileLoadingAssociatedWithFuelbed(string fb, string loading)
        {
            // The caller must pass a name that has a row. The match compares against
            // PilesRep.Fuelbed, which holds the file name without its extension.
            var targetRow = _rows.FirstOrDefault(x => x.Fuelbed.Equals(fb));
            int foo = _rows.IndexOf(targetRow);
            _rows.ElementAt(foo).TotalLoading = loading;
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
                        // All three loadings are written whenever the row is marked changed,
                        // whichever one was edited.
                        fbM[_xpathClean] = changes.cleanLoading;
                        fbM[_xpathDirty] = changes.dirtyLoading;
                        fbM[_xpathVDirty] = changes.verydirtyLoading;

                        // The header written is the constant supplied by GetPileData, so saving
                        // puts that header into the file.
                        fbM[_xpathPileDataHeader] = changes.header;
                        fbM.SetPileGroupItems(_xpathPileDataPileGroups, changes.pileRows);
                    }
                }
            }
        }
    }
}
