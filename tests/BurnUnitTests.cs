/*
 * Tests BurnUnit: a .bu file written and read back returns every field and the fuelbeds in order,
 * Ordering follows a replaced Fuelbeds dictionary, and reading a missing file yields an empty
 * unit.
 */
using System.Collections.Generic;
using System.IO;
using FFT;
using Xunit;

namespace FFT.Tests
{
    public class BurnUnitTests
    {
        [Fact]
        public void SavedUnitIsPickedAgainWithEveryFieldAndItsFuelbedOrder()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bu");
            BurnUnit bu = new BurnUnit();
            bu.Filename = file;
            bu.UnitName = "North ridge";
            bu.UnitSize = "120.5";
            bu.BurnDate = "2026-10-01";
            bu.PermitNo = "P-17";
            bu.Project = "Ridge thinning";
            bu.BurnType = BurnUnitConstants.BurnTypes[0];
            bu.Notes = "line one\nline two";
            // Fuelbeds is keyed by fuelbed file path; FuelbedProperties takes the number,
            // treatment and percent of unit, all as text.
            bu.Fuelbeds.Add(@"FCCS\fuelbeds\FB_0052.xml", new FuelbedProperties("52", Constants.CONSUME_NATURAL_S, "60"));
            bu.Fuelbeds.Add(@"UserFiles\FB_0007u1.xml", new FuelbedProperties("7u1", Constants.CONSUME_ACTIVITY, "40"));
            bu.Changed = true;
            bu.WriteBurnUnitFile();
            Assert.False(bu.Changed);

            BurnUnit read = BurnUnit.ReadBurnUnitFile(file);
            // Deleted straight after reading, before any assert can fail and leave the file in the
            // temp folder.
            File.Delete(file);

            Assert.Equal(file, read.Filename);
            Assert.Equal("North ridge", read.UnitName);
            Assert.Equal("120.5", read.UnitSize);
            Assert.Equal("2026-10-01", read.BurnDate);
            Assert.Equal("P-17", read.PermitNo);
            Assert.Equal("Ridge thinning", read.Project);
            // The value written was the first entry of BurnTypes, which this expects to read back
            // as "Prescribed".
            Assert.Equal("Prescribed", read.BurnType);
            Assert.Equal("line one\nline two", read.Notes);
            Assert.False(read.Changed);
            // Ordering lists the paths in the order they were added.
            Assert.Equal(new List<string> { @"FCCS\fuelbeds\FB_0052.xml", @"UserFiles\FB_0007u1.xml" }, read.Ordering);
            FuelbedProperties second = read.Fuelbeds[@"UserFiles\FB_0007u1.xml"];
            Assert.Equal("7u1", second.fuelbedNumber);
            // The treatment constant CONSUME_ACTIVITY comes back as the text "Activity".
            Assert.Equal("Activity", second.treatmentType);
            Assert.Equal("40", second.percentOfUnit);
        }

        [Fact]
        public void OrderingKeepsPlacesWhenFuelbedsAreReplaced()
        {
            BurnUnit bu = new BurnUnit();
            bu.Fuelbeds.Add("a", new FuelbedProperties("1", Constants.CONSUME_NATURAL_W, "0"));
            bu.Fuelbeds.Add("b", new FuelbedProperties("2", Constants.CONSUME_NATURAL_W, "0"));
            bu.Fuelbeds.Add("c", new FuelbedProperties("3", Constants.CONSUME_NATURAL_W, "0"));
            Assert.Equal(new List<string> { "a", "b", "c" }, bu.Ordering);

            Dictionary<string, FuelbedProperties> replaced = new Dictionary<string, FuelbedProperties>();
            replaced.Add("d", new FuelbedProperties("4", Constants.CONSUME_NATURAL_W, "0"));
            replaced.Add("c", bu.Fuelbeds["c"]);
            replaced.Add("a", bu.Fuelbeds["a"]);
            // Replaced in one assignment: surviving keys keep their earlier relative order, so a
            // stays before c although the new dictionary holds c first; b, absent now, drops out;
            // the new key d goes at the end, giving a, c, d.
            bu.Fuelbeds = replaced;

            Assert.Equal(new List<string> { "a", "c", "d" }, bu.Ordering);
        }

        [Fact]
        public void MissingUnitFileGivesAnEmptyUnitNamedAfterIt()
        {
            string file = Path.Combine(Path.GetTempPath(), "no such unit.bu");
            BurnUnit bu = BurnUnit.ReadBurnUnitFile(file);
            Assert.Equal(file, bu.Filename);
            // The unit name is the file name without its .bu extension.
            Assert.Equal("no such unit", bu.UnitName);
            Assert.Empty(bu.Fuelbeds);
        }
    }
}
