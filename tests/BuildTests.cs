/*
 * Checks resources embedded in the program: two lookup tables are searched by their ID column, and
 * the version triple is read from its embedded file.
 */
using System.Data;
using FFT;
using Xunit;

namespace FFT.Tests
{
    public class BuildTests
    {
        [Fact]
        public void PopupLookupTablesFindNamesByID()
        {
            DataTable veg = WindowUtils.ReadEmbeddedCSV("FFT.files.vegetation_form.csv");
            // Select filters on the ID column as text; [0][1] is the second column of the first
            // matching row.
            Assert.Equal("Grassland", veg.Select("vegetation_formID ='3'")[0][1]);
            DataTable sc = WindowUtils.ReadEmbeddedCSV("FFT.files.structural_class.csv");
            Assert.Equal("Stand Initiation", sc.Select("structural_classID ='5'")[0][1]);
        }

        [Fact]
        public void VersionComesFromTheEmbeddedFile()
        {
            var version = WindowUtils.ReadEmbeddedVersion();
            Assert.Equal("1", version.Item1);
            Assert.Equal("0", version.Item2);
            Assert.NotEqual("???", version.Item3);
        }
    }
}
