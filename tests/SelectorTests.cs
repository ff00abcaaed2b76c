/*
 * Checks the fuelbed selector. ActOnFilterable scans the given folders for fuelbed XML, sorting
 * files into filterable entries or an invalid list, and builds filter code sets from a chosen
 * subset. Other facts cover equality of entries built from one file, sorting by fuelbed number,
 * and mapping a code to a combo index. Several facts read the fuelbeds placed beside the test
 * binaries under FCCS/fuelbeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using FFT;
using Xunit;

namespace FFT.Tests
{
    public class SelectorTests
    {
        /// <summary>
        /// The first fact expects exactly three valid fuelbeds in this folder.
        /// </summary>
        private static readonly string ShippedFuelbeds = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FCCS", "fuelbeds");

        /// <summary>
        /// Only ID and file name are set, which is enough for sorting.
        /// </summary>
        private static FBFilterable Numbered(string id)
        {
            return new FBFilterable { ID = id, FileName = id };
        }

        [Fact]
        public void ShippedReferenceFuelbedsAreListedWithTheirCodes()
        {
            ActOnFilterable creator = new ActOnFilterable(new List<string> { ShippedFuelbeds });

            // Each valid fuelbed yields one entry and one ID, and its display name starts with its
            // ID and a colon.
            Assert.Equal(3, creator.FilterableFBs.Count);
            Assert.Empty(creator.InvalidFuelbeds);
            Assert.Equal(3, creator.FuelbedIDs.Count);
            foreach (FBFilterable fb in creator.FilterableFBs)
            {
                Assert.Contains(@"FCCS", fb.FileName);
                Assert.StartsWith(fb.ID + ": ", fb.DisplayName);
                Assert.NotEmpty(fb.Ecoregion);
                Assert.NotEmpty(fb.VegetationForm);
                Assert.NotEmpty(fb.CoverType);
                Assert.NotEmpty(fb.StructuralClass);
                Assert.NotEmpty(fb.ChangeAgent);
            }
        }

        [Fact]
        public void ReducedFilterSetsHoldOnlyTheCodesOfTheGivenFuelbeds()
        {
            ActOnFilterable creator = new ActOnFilterable(new List<string> { ShippedFuelbeds });
            FBFilterable one = creator.FilterableFBs[0];

            // The reduced sets for one fuelbed must hold exactly its own codes in each category.
            // Both sides are sorted, so order does not matter.
            var reduced = creator.GetReducedFilterSets(new ObservableCollection<FBFilterable> { one });

            Assert.Equal(one.Ecoregion.OrderBy(x => x), reduced["Ecoregion"].Select(x => x.Value).OrderBy(x => x));
            Assert.Equal(one.VegetationForm.OrderBy(x => x), reduced["VegetationForm"].Select(x => x.Value).OrderBy(x => x));
            Assert.Equal(one.CoverType.OrderBy(x => x), reduced["CoverType"].Select(x => x.Value).OrderBy(x => x));
            Assert.Equal(one.StructuralClass.OrderBy(x => x), reduced["StructuralClass"].Select(x => x.Value).OrderBy(x => x));
            Assert.Equal(one.ChangeAgent.OrderBy(x => x), reduced["ChangeAgent"].Select(x => x.Value).OrderBy(x => x));
        }

        [Fact]
        public void FilesThatAreNotFuelbedsAreListedAsInvalid()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // An unclosed document and a well-formed file with another root are both rejected. The
            // file in the subfolder shows that subfolders are scanned too.
            File.WriteAllText(Path.Combine(dir, "broken.xml"), "<FCCS_file><fuelbed_number>1</fuelbed_number>");
            File.WriteAllText(Path.Combine(dir, "sub", "other.xml"), "<configuration/>");

            ActOnFilterable creator = new ActOnFilterable(new List<string> { dir });
            // The scan runs in the constructor, so the folder can be removed before the
            // assertions.
            Directory.Delete(dir, true);

            Assert.Empty(creator.FilterableFBs);
            Assert.Equal(2, creator.InvalidFuelbeds.Count);
        }

        [Fact]
        public void BrowsedFuelbedIsFoundInTheSelectedList()
        {
            string file = Directory.GetFiles(ShippedFuelbeds, "*.xml")[0];
            ObservableCollection<FBFilterable> selected = new ObservableCollection<FBFilterable>
            {
                ActOnFilterable.CreateFilterableFromFilename(file)
            };

            // Remove succeeds only if two entries built from the same file compare equal, which is
            // how a browsed fuelbed is matched in the list.
            Assert.True(selected.Remove(ActOnFilterable.CreateFilterableFromFilename(file)));
        }

        [Fact]
        public void FuelbedsSortByBaseNumberThenCopyNumber()
        {
            // IDs sort by their numeric part, then by the number after "u". So 52u2 precedes
            // 52u10, the reverse of plain text order.
            var sorted = FBSort.Sort(new ObservableCollection<FBFilterable> { Numbered("52u10"), Numbered("52u2"), Numbered("7"), Numbered("52") });

            Assert.Equal(new[] { "7", "52", "52u2", "52u10" }, sorted.Select(x => x.ID));
        }

        [Fact]
        public void PopupTagSelectsTheComboIndexOfItsCode()
        {
            var structuralClasses = new SelectorConstants().StructuralClass;

            // Code "3" maps to index 2 of the structural class list, and an unknown code gives -1.
            Assert.Equal(2, PopupCommon.GetIndexForSelectedItem("3", structuralClasses));
            Assert.Equal(-1, PopupCommon.GetIndexForSelectedItem("OMS", structuralClasses));
        }
    }
}
