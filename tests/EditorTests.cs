/*
 * Tests the fuelbed editor on shipped fuelbed files and copies of them: a tab object is built over
 * a list of Fuelbeds, its rows are edited, SaveValidChanges copies valid edits into the fuelbeds,
 * and WriteFile then ReadFile shows what reached disk. Other tests cover row validation, copy
 * numbering, the species line format "cover = scientific name", the species tables, file
 * validation and number formatting under another culture. Shipped files are read from the test's
 * own output folder; files written go to randomly named temporary files or folders that the test
 * deletes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using FFT;
using FFT.Editor;
using Xunit;

namespace FFT.Tests
{
    public class EditorTests
    {
        /// <summary>
        /// Paths of the overstory's species lists; GetSpeciesItems returns each as a list in file
        /// order, TSNs in one and relative covers in the other, paired by position.
        /// </summary>
        private const string OverstoryTSN = "/FCCS_file/fuelbed/canopy/trees/overstory/species/species_description/tsn";
        private const string OverstoryCover = "/FCCS_file/fuelbed/canopy/trees/overstory/species/species_description/relative_cover";

        /// <summary>
        /// An empty name yields the fuelbeds folder itself, which the species-table test lists.
        /// </summary>
        private static string Shipped(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FCCS", "fuelbeds", name);
        }

        /// <summary>
        /// Writes the text to a new randomly named .xml file in the temp folder and returns its
        /// path; an empty text just reserves a path to write to later.
        /// </summary>
        private static string TempFile(string text)
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void OverstoryEditIsSavedUnderANewNumberAndNameAndReadBack()
        {
            Fuelbed fb = new Fuelbed(Shipped("FB_0052_FCCS.xml"));
            fb.ReadFile();
            SciNameData names = new SciNameData();
            Overstory tab = new Overstory(names.TSNToSciName, names.SciNameToTSN, new List<Fuelbed> { fb }, false);
            // Rows() holds one row per fuelbed, in the order of the list given to the tab.
            OverstoryRep row = tab.Rows()[0];
            Assert.Equal("180", row.Height);
            // The tab shows each species as "cover = scientific name", one per line.
            Assert.Equal("70 = Pseudotsuga menziesii\n20 = Tsuga heterophylla\n10 = Thuja plicata", row.Species);

            row.Height = "150";
            row.Species = "80 = Pseudotsuga menziesii\n20 = Tsuga heterophylla";
            // Copies the edited row into the fuelbed: the fuelbed becomes Modified and the row no
            // longer counts as changed.
            tab.SaveValidChanges();
            Assert.True(fb.Modified);
            Assert.False(row.IsChanged);

            // What SaveChanged does for a reference fuelbed: a new number, then write and check.
            fb.FuelbedId = EditorUtils.GetFbNumber(fb.FuelbedId, new HashSet<string> { "52u1" }).GetComposite();
            fb.FuelbedFileName = TempFile("");
            fb.WriteFile();
            Assert.True(ValidateXML.Validate(fb.FuelbedFileName));

            Fuelbed read = new Fuelbed(fb.FuelbedFileName);
            read.ReadFile();
            File.Delete(fb.FuelbedFileName);
            // Base 52 with u1 already in the taken set given to GetFbNumber yields the next free
            // suffix, u2.
            Assert.Equal("52u2", read.FuelbedId);
            Assert.Equal("150", read["/FCCS_file/fuelbed/canopy/trees/overstory/height"]);
            // The edit changed only the height value; its unit attribute, the single one on the
            // element, is kept.
            Assert.Equal("feet", read.GetFatValue("/FCCS_file/fuelbed/canopy/trees/overstory/height").Attrs.Single().Value);
            // The TSNs follow the edited lines in order, the first being Pseudotsuga menziesii's
            // as the species-table test confirms; the dropped third species is gone from both
            // lists.
            Assert.Equal(new List<string> { "183424", "183400" }, read.GetSpeciesItems(OverstoryTSN));
            Assert.Equal(new List<string> { "80", "20" }, read.GetSpeciesItems(OverstoryCover));
            // Values the tab did not touch come through unchanged.
            Assert.Equal("137,134", read["/FCCS_file/cover_type"]);
            Assert.Equal("40", read["/FCCS_file/fuelbed/canopy/trees/overstory/diameter_at_breast_height"]);
        }

        [Fact]
        public void EditsOfFuelbedsWhoseNamesShareAPrefixLandInTheirOwnFiles()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            List<Fuelbed> fbs = new List<Fuelbed>();
            // "burn" is a prefix of "burn2"; with the longer name first, row 0 belongs to burn2
            // and row 1 to burn, and each edit must reach only its own file.
            foreach (string name in new[] { "burn2.xml", "burn.xml" })
            {
                File.Copy(Shipped("FB_0052_FCCS.xml"), Path.Combine(dir, name));
                fbs.Add(new Fuelbed(Path.Combine(dir, name)));
                fbs.Last().ReadFile();
            }
            SciNameData names = new SciNameData();
            Overstory tab = new Overstory(names.TSNToSciName, names.SciNameToTSN, fbs, false);
            tab.Rows()[0].Height = "150";
            tab.Rows()[1].Height = "120";
            tab.SaveValidChanges();
            // Built after the overstory save over the same fuelbed objects, so both tabs' edits
            // are in memory before the single write.
            SquirrelMiddens middens = new SquirrelMiddens(fbs, false);
            middens.Rows()[1].Present = true;
            middens.Rows()[1].Depth = "2";
            middens.SaveValidChanges();
            fbs.ForEach(fb => fb.WriteFile());

            Fuelbed burn2 = new Fuelbed(Path.Combine(dir, "burn2.xml"));
            Fuelbed burn = new Fuelbed(Path.Combine(dir, "burn.xml"));
            burn2.ReadFile();
            burn.ReadFile();
            Directory.Delete(dir, true);
            Assert.Equal("150", burn2["/FCCS_file/fuelbed/canopy/trees/overstory/height"]);
            Assert.Equal("120", burn["/FCCS_file/fuelbed/canopy/trees/overstory/height"]);
            // burn2 keeps the shipped middens depth of 0; only burn's row was edited.
            Assert.Equal("0", burn2["/FCCS_file/fuelbed/ground_fuel/squirrel_middens/depth"]);
            Assert.Equal("2", burn["/FCCS_file/fuelbed/ground_fuel/squirrel_middens/depth"]);
        }

        [Fact]
        public void AfterSaveAsTheRebuiltDescriptionTabSavesToTheRenamedFile()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            File.Copy(Shipped("FB_0052_FCCS.xml"), Path.Combine(dir, "burn.xml"));
            Fuelbed fb = new Fuelbed(Path.Combine(dir, "burn.xml"));
            fb.ReadFile();
            List<Fuelbed> fbs = new List<Fuelbed> { fb };
            // Built before the rename, so its rows still name burn.xml.
            Description tab = new Description(fbs);

            // Save As, as SaveChanged does for an own fuelbed: a new name in its folder, written.
            fb.FuelbedFileName = Path.Combine(dir, "burn_v2.xml");
            fb.WriteFile();
            fb.Modified = false;
            // The rows built before the rename name no fuelbed now, so FBEditor has
            // TabObjectManager.InitBuiltTabs rebuild every built tab from the fuelbeds.
            Assert.Null(EditorUtils.FindFuelbed(fbs, tab.Rows()[0].Fuelbed));
            // The rebuilt rows name burn_v2.xml, so the edit finds the fuelbed again.
            tab = new Description(fbs);
            tab.Rows()[0].FuelbedDescription = "Edited after Save As";
            tab.SaveValidChanges();
            Assert.True(fb.Modified);
            // Writes to the new path; the read below opens that path, not the old one.
            fb.WriteFile();

            Fuelbed read = new Fuelbed(Path.Combine(dir, "burn_v2.xml"));
            read.ReadFile();
            Directory.Delete(dir, true);
            Assert.Equal("Edited after Save As", read["/FCCS_file/fuelbed_description"]);
        }

        [Fact]
        public void DescriptionTabIsValidAfterAValidEdit()
        {
            Fuelbed fb = new Fuelbed(Shipped("FB_0052_FCCS.xml"));
            fb.ReadFile();
            Description description = new Description(new List<Fuelbed> { fb });
            description.Rows()[0].FuelbedName = "Renamed";
            // The row's indexer takes a property name and returns its error text; null means the
            // new name passed.
            Assert.Null(description.Rows()[0]["FuelbedName"]);
            Assert.True(description.IsValid());
        }

        [Fact]
        public void ASpeciesListFirstInItsLayerIsWrittenIntoTheOneLayerElement()
        {
            XDocument doc = XDocument.Load(Shipped("FB_0052_FCCS.xml"));
            XElement overstory = doc.Descendants("overstory").Single();
            XElement species = overstory.Element("species");
            // Moving species to be the first child of overstory puts the species list ahead of
            // height and the other layer values.
            species.Remove();
            overstory.AddFirst(species);
            Fuelbed fb = new Fuelbed(TempFile(doc.ToString()));
            fb.ReadFile();
            fb.WriteFile();

            List<XElement> written = XDocument.Load(fb.FuelbedFileName).Descendants("overstory").ToList();
            File.Delete(fb.FuelbedFileName);
            // Reading and writing back still gives one overstory element holding both the height
            // and all three species.
            Assert.Single(written);
            Assert.Equal("180", written[0].Element("height").Value);
            Assert.Equal(3, written[0].Descendants("tsn").Count());
        }

        [Fact]
        public void MetricStemDensityIsCheckedAgainstTheAcreLimitInHectares()
        {
            // 20000 stems/ha is about 8100 stems/acre, well under the 50000/acre limit.
            OverstoryRep row = new OverstoryRep(new[] { "52", "85", "60", "54.86", "21.34", "20000", "101.6", "100 = Pseudotsuga menziesii" }, true);
            Assert.Null(row["StemDensity"]);
            // 130000 stems/ha is about 52600 stems/acre (130000 × 0.4047), over the 50000 limit,
            // so the row now reports an error.
            row.StemDensity = "130000";
            Assert.NotNull(row["StemDensity"]);
            // The understory row accepts the same 20000 stems/ha.
            Assert.Null(new UnderstoryRep(new[] { "52", "20", "6.1", "1.52", "20000", "12.7", "100 = Tsuga heterophylla" }, true)["StemDensity"]);
        }

        [Fact]
        public void CopyNumberIsTheFirstUnusedSuffixOnTheBaseNumber()
        {
            // With no numbers taken, the first copy of 148 is 148u1.
            Assert.Equal("148u1", EditorUtils.GetFbNumber("148", new HashSet<string>()).GetComposite());
            // A copy of a copy counts on from the base, skipping numbers already taken.
            Assert.Equal("148u3", EditorUtils.GetFbNumber("148u1", new HashSet<string> { "148u1", "148u2" }).GetComposite());
        }

        [Fact]
        public void SpeciesTextRoundTripsThroughTheDialogsLineFormat()
        {
            SciNameData names = new SciNameData();
            Fuelbed fb = new Fuelbed(Shipped("FB_0305_FCCS.xml"));
            fb.ReadFile();
            // Builds the text from the cover and TSN lists at the given paths, one line per
            // species in file order.
            string text = EditorUtils.AddSpeciesData(fb, names.TSNToSciName, OverstoryCover, OverstoryTSN);
            Assert.Equal("40 = Quercus alba\n35 = Quercus rubra\n25 = Liriodendron tulipifera", text);

            // Held only in memory: this name is never read or written here; RetrieveSpeciesData
            // fills its lists from the text.
            Fuelbed copy = new Fuelbed("copy.xml");
            // A "(...)" tail after the name, as a display name may carry, is cut before the lookup.
            EditorUtils.RetrieveSpeciesData(copy, names.SciNameToTSN, text.Replace("Quercus rubra", "Quercus rubra (northern red oak)"), OverstoryCover, OverstoryTSN);
            // Parsing the text back gives the same TSNs and covers, in the same order, as the
            // source file.
            Assert.Equal(fb.GetSpeciesItems(OverstoryTSN), copy.GetSpeciesItems(OverstoryTSN));
            Assert.Equal(fb.GetSpeciesItems(OverstoryCover), copy.GetSpeciesItems(OverstoryCover));

            // A TSN missing from the table is shown as the TSN itself.
            Dictionary<string, string> withoutWhiteOak = names.TSNToSciName.Where(x => x.Key != "19290").ToDictionary(x => x.Key, x => x.Value);
            Assert.StartsWith("40 = 19290\n35 = Quercus rubra", EditorUtils.AddSpeciesData(fb, withoutWhiteOak, OverstoryCover, OverstoryTSN));
        }

        [Fact]
        public void LayerSpeciesListsComeFromTheTableAndCoverTheShippedFuelbeds()
        {
            SciNameData names = new SciNameData();
            List<string> canopy = names.GetSpeciesList(SciNameData.SPECIES_CATAGORY.eCANOPY).Select(x => x.SciName).ToList();
            List<string> herb = names.GetSpeciesList(SciNameData.SPECIES_CATAGORY.eHERB).Select(x => x.SciName).ToList();
            List<string> shrub = names.GetSpeciesList(SciNameData.SPECIES_CATAGORY.eSHRUB).Select(x => x.SciName).ToList();
            List<string> woody = names.GetSpeciesList(SciNameData.SPECIES_CATAGORY.eWOODY).Select(x => x.SciName).ToList();
            // The canopy list comes sorted in ordinal string order.
            Assert.Equal(canopy.OrderBy(x => x, StringComparer.Ordinal), canopy);
            Assert.Contains("Pseudotsuga menziesii", canopy);
            Assert.DoesNotContain("Artemisia tridentata", canopy);
            Assert.Contains("Artemisia tridentata", shrub);
            Assert.Contains("Bromus tectorum", herb);
            Assert.DoesNotContain("Bromus tectorum", woody);
            // Every canopy and shrub species also appears in the woody list.
            Assert.Empty(canopy.Concat(shrub).Except(woody));
            Assert.Equal("183424", names.GetSpeciesList(SciNameData.SPECIES_CATAGORY.eCANOPY).Single(x => x.SciName == "Pseudotsuga menziesii").TSN);

            // Every species of the shipped fuelbeds has a name, and every pile species is a known tree.
            foreach (string file in Directory.GetFiles(Shipped("")))
            {
                foreach (XElement tsn in XDocument.Load(file).Descendants("tsn"))
                {
                    Assert.True(names.TSNToSciName.ContainsKey(tsn.Value), tsn.Value);
                }
            }
            // Wood density rows, keyed by their first column; each species must be a canopy
            // species whose TSN agrees with the name table.
            foreach (SpeciesData pile in EditorUtils.ReadEmbeddedCSVPopulateDictionary("FFT.files.speciesWoodDensities.csv", 0).Values)
            {
                Assert.Contains(pile.scientificName, canopy);
                Assert.Equal(names.SciNameToTSN[pile.scientificName], pile.TSN);
            }
        }

        [Fact]
        public void ValidationRefusesFilesThatAreNotFuelbeds()
        {
            string notXml = TempFile("fuelbed_number,52");
            string otherRoot = TempFile("<BurnUnit><UnitName>x</UnitName></BurnUnit>");
            Assert.False(ValidateXML.Validate(notXml));
            Assert.False(ValidateXML.Validate(otherRoot));
            // A path with no file behind it also gives false, through the catch.
            Assert.False(ValidateXML.Validate(notXml + ".missing"));
            File.Delete(notXml);
            File.Delete(otherRoot);
        }

        [Fact]
        public void FileValuesKeepTheirDecimalPointUnderACommaCulture()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // This culture writes decimals with a comma, so formatting that followed the
                // thread culture would give "1,5".
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Fuelbed fb = new Fuelbed(Shipped("FB_0052_FCCS.xml"));
                fb.ReadFile();
                // What each tab shows for a value with a unit.
                Assert.Equal("1.5", FBUtils.GetVal(fb.GetFatValue("/FCCS_file/fuelbed/moss_lichen_litter/moss/depth"), false));
            }
            finally
            {
                // Restored in finally so the changed culture cannot reach other tests run on this
                // thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
