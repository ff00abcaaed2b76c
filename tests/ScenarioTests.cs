/*
 * Exercises environmental-variable scenarios, the report data file, the preset moisture tables,
 * FEPS output trimming, and the validation and change tracking of the input reps. Scenario facts
 * round-trip string values through an .ev file in the temp folder. Report facts write into a
 * throwaway working directory and read the CSV back, restoring the current directory afterwards.
 * Each fact builds its own objects, so none depends on another's state.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using Com.StellmanGreene.CSVReader;
using FFT;
using Xunit;

namespace FFT.Tests
{
    public class ScenarioTests
    {
        [Fact]
        public void SavedScenarioIsReadBackWithEveryMember()
        {
            EnvironmentalVariablesScenario ev = new EnvironmentalVariablesScenario("Dry: late fall");
            // Every public string field except evName gets its own name plus "1", so a field named
            // X is expected back as "X1". A field dropped on write or on read then fails with a
            // distinct expected value.
            FieldInfo[] fields = typeof(EnvironmentalVariablesScenario).GetFields();
            foreach (FieldInfo f in fields)
            {
                // evName is excluded here and asserted on its own below, since it also builds the
                // file name.
                if (f.Name != "evName" && f.FieldType == typeof(string)) f.SetValue(ev, f.Name + "1");
            }
            string file = Path.Combine(Path.GetTempPath(), WindowUtils.GetSafeFileName(ev.evName) + ".ev");
            ev.writeEVFile(file);

            // Reading back goes through EVFile, so the loaded scenario records its source path in
            // evFile. The file is deleted before the assertions so a failing assertion does not
            // leave it behind.
            EnvironmentalVariablesScenario read = new EnvironmentalVariablesScenario(new EVFile(file));
            File.Delete(file);

            Assert.Equal(file, read.evFile.FullFilePath);
            Assert.Equal("Dry: late fall", read.evName);
            foreach (FieldInfo f in fields)
            {
                if (f.Name != "evName" && f.FieldType == typeof(string)) Assert.Equal(f.Name + "1", f.GetValue(read));
            }
        }

        [Fact]
        public void CannedScenarioLoadsUnderItsReservedNameForFCCSOnly()
        {
            // The benchmark scenario comes from an embedded resource stream, not a file, which is
            // why evFile is expected to be null.
            Stream s = typeof(EVRepClass).Assembly.GetManifestResourceStream("FFT.files.FCCS_Benchmark_Inputs.ev");
            EnvironmentalVariablesScenario ev = new EnvironmentalVariablesScenario(s);
            Assert.Equal("FCCS Benchmark Inputs", ev.evName);
            Assert.Null(ev.evFile);
            // Parsing the 1-hr moisture proves the stream was really read, since Double.Parse
            // throws on a null value instead of merely failing the comparison.
            Assert.True(Double.Parse(ev.fm_1hr) > 0);
            Assert.NotNull(ev.windspeed);
            // No 1000-hr moisture or temperature, so EVForm keeps FCCS selected.
            Assert.Null(ev.fm_1000hr);
            Assert.Null(ev.temp_min);
        }

        /// <summary>
        /// Writes the report in a fresh working directory and reads it back through the project's
        /// CSV reader.
        /// </summary>
        private static DataRow WriteReport(bool useMetric, BurnUnit bu, EnvironmentalVariablesScenario ev)
        {
            // The current directory is saved and restored in finally because the report is written
            // relative to it. Without the restore, later facts would run inside a deleted folder.
            string cwd = Directory.GetCurrentDirectory();
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Only the top folder name is random; the results subfolder is created up front so the
            // writer finds it.
            Directory.CreateDirectory(Path.Combine(dir, Constants.RESULTS_DIR));
            try
            {
                Directory.SetCurrentDirectory(dir);
                new EVReportData(useMetric, bu, ev).WriteEVReportData();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
            DataTable dt = CSVReader.ReadCSVFile(Path.Combine(dir, Constants.RESULTS_DIR, Constants.EVREPORT_DATA), true);
            Directory.Delete(dir, true);
            // One unit with one scenario must give exactly one row.
            Assert.Single(dt.Rows);
            return dt.Rows[0];
        }

        [Fact]
        public void ReportDataIsWrittenBesideTheResultsInMetricUnits()
        {
            BurnUnit bu = new BurnUnit();
            bu.UnitName = "North ridge";
            bu.UnitSize = "100";
            // The quotes and comma here, and the comma in the next fact's unit name, check that
            // CSV quoting survives the write and read.
            EnvironmentalVariablesScenario ev = new EnvironmentalVariablesScenario("Dry, \"late\" fall");
            ev.windspeed = "10";
            ev.temp_min = "212";
            ev.temp_max = "";
            // Metric values are compared against the same conversion helpers, so this checks that
            // each conversion is applied, not its arithmetic.
            DataRow row = WriteReport(true, bu, ev);
            Assert.Equal("North ridge", row["unit_name"]);
            Assert.Equal(Conversions.AcreToHectare("100"), row["unit_size"]);
            Assert.Equal("Dry, \"late\" fall", row["evName"]);
            Assert.Equal(Conversions.MphToKph("10"), row["windspeed"]);
            Assert.Equal(Conversions.FToC("212"), row["temp_min"]);
            // An empty temperature stays empty instead of being converted.
            Assert.Equal("", row["temp_max"]);
        }

        [Fact]
        public void ReportWithNoScenarioHoldsTheUnit()
        {
            BurnUnit bu = new BurnUnit();
            bu.UnitName = "North, ridge";
            bu.UnitSize = "100";
            // With useMetric false the size is written unchanged, and a null scenario still
            // produces the unit's row.
            DataRow row = WriteReport(false, bu, null);
            Assert.Equal("North, ridge", row["unit_name"]);
            Assert.Equal("100", row["unit_size"]);
        }

        [Fact]
        public void PresetTablesHoldThePickersColumns()
        {
            // The first embedded table holds live fuel and 1- to 100-hr moistures. The second
            // holds 1000-hr, duff, litter and the availability percentages.
            DataTable fm = WindowUtils.ReadEmbeddedCSV("FFT.files.moistureScenarios.csv");
            DataTable fm2 = WindowUtils.ReadEmbeddedCSV("FFT.files.moistureScenarios2.csv");
            Assert.NotEmpty(fm.Rows);
            Assert.NotEmpty(fm2.Rows);
            foreach (string c in new string[] { "Herb", "Shrub", "Crown", "1-hr", "10-hr", "100-hr" })
            {
                // The column name is the failure message, so a missing column is named in the
                // output.
                Assert.True(fm.Columns.Contains(c), c);
            }
            foreach (string c in new string[] { "1000-hr", "Duff", "Litter", "DuffPctAvailable", "SoundCwdPctAvailable", "RottenCwdPctAvailable" })
            {
                Assert.True(fm2.Columns.Contains(c), c);
            }
        }

        /// <summary>
        /// Builds one CO2 column of "100", with "0" at each listed row index; for example,
        /// FepsTable(4, 1) gives 100, 0, 100, 100.
        /// </summary>
        private static DataTable FepsTable(int rows, params int[] lowRows)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("CO2");
            for (int i = 0; i < rows; i++)
            {
                dt.Rows.Add(Array.IndexOf(lowRows, i) >= 0 ? "0" : "100");
            }
            return dt;
        }

        [Fact]
        public void FepsOutputIsCutAtTheFirstLowRowFrom23On()
        {
            // A low row at 5 is ignored and all 30 rows remain. With low rows at 25 and 27 the
            // table ends before row 25, leaving 25. An empty table stays empty.
            Func<DataTable, DataTable> trim = ResultsHelpers.TrimAtThreshold(ResultsHelpers.TrimFEPSOutput, Constants.FEPS_CO2_CUTOFF_PERCENTAGE);
            Assert.Equal(30, trim(FepsTable(30, 5)).Rows.Count);
            Assert.Equal(25, trim(FepsTable(30, 5, 25, 27)).Rows.Count);
            Assert.Empty(trim(FepsTable(0)).Rows);
        }

        [Fact]
        public void FepsFileBoxKeepsATypedMissingPathAndIsInvalid()
        {
            string file = Path.GetTempFileName();
            FepsAdvancedRep rep = new FepsAdvancedRep();
            // All three inputs point at an existing temp file, which makes the rep valid.
            rep.MainInputFile = rep.DiurnalInputFile = rep.GrowthInputFile = file;
            Assert.True(rep.IsValid);
            // A typed path that does not exist is kept as entered rather than cleared, yet it
            // makes the rep invalid.
            rep.MainInputFile = file + ".missing";
            File.Delete(file);
            Assert.Equal(file + ".missing", rep.MainInputFile);
            Assert.False(rep.IsValid);
        }

        [Fact]
        public void EnabledEmptyRequiredFieldIsAnErrorAndADisabledOneIsNot()
        {
            EVRepClass rep = new EVRepClass();
            rep.SourceFM1000hr = "";
            // The indexer gives non-null error text for a property that fails validation.
            Assert.NotNull(rep["SourceFM1000hr"]);
            Assert.False(rep.IsValid);

            // Disabling validation for a field removes both its error and its effect on IsValid.
            rep.DisableValidation("SourceFM1000hr");
            Assert.Null(rep["SourceFM1000hr"]);
            Assert.True(rep.IsValid);
        }

        [Fact]
        public void ChangedComparesWithTheValuesLastTracked()
        {
            EVRepClass rep = new EVRepClass();
            rep.FMHerb = "60";
            // UpdateTrackedValues takes a snapshot, and Changed compares current values with it.
            // The boolean Harvested counts as well as text fields.
            rep.UpdateTrackedValues();
            Assert.False(rep.Changed());

            rep.FMHerb = "70";
            Assert.True(rep.Changed());
            rep.UpdateTrackedValues();
            rep.Harvested = true;
            Assert.True(rep.Changed());
        }

        [Fact]
        public void ASavedUnitRefreshesTheConsumeRunButtons()
        {
            EVRepClass rep = new EVRepClass();
            string raised = "";
            // The handler collects every raised name, so the fact shows that setting ValidUnit
            // also raises IsValidConsume for the buttons bound to it.
            rep.PropertyChanged += (sender, e) => raised += e.PropertyName + ";";
            rep.ValidUnit = true;
            Assert.Contains("IsValidConsume;", raised);
        }
    }
}
