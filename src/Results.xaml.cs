/*
 * Builds a window of buttons for one run's result files, picked by the ResultsType given, and sets
 * a matching title. The constructor calls AddResultFile for each candidate path in a fixed order,
 * so buttons stack in that order, and a path with no file on disk adds nothing. Each path carries
 * its own trim function, held by its button's click handler and handed with the path and file name
 * to a new CsvViewer when clicked. For eRESULTS_CONSUME the output file is produced first, inside
 * the constructor, so the existence check that follows can find it.
 */
using System;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace FFT
{
    /// <summary>
    /// Lists the result files of a run, one button each; a button shows its file in a CsvViewer.
    /// Files that don't exist get no button.
    /// </summary>
    public partial class Results : Window
    {
        public enum ResultsType
        {
            eRESULTS_FCCS,
            eRESULTS_CONSUME,
            eRESULTS_FEPS
        }

        /// <summary>
        /// Consume's consume_all.csv is made here from the run's natural and activity results, in
        /// the user's units.
        /// </summary>
        public Results(bool useMetric, ResultsType rt)
        {
            InitializeComponent();
            // There is no default branch: a value outside the three cases leaves the title as the
            // window had it and adds no buttons.
            switch (rt)
            {
                case ResultsType.eRESULTS_FCCS:
                    Title = "FCCS Results";
                    AddResultFile(Constants.RESULTS_FILENAME_FCCS_FULLPATH, ResultsHelpers.IDTrim);
                    if (useMetric)
                    {
                        // Offered only when useMetric is set, and placed second, after the main
                        // file.
                        AddResultFile(Constants.RESULTS_DIR_FCCS + @"\" + Constants.RESULTS_FILENAME_FCCS_METRIC, ResultsHelpers.IDTrim);
                    }
                    AddResultFile(Constants.RESULTS_FILENAME_FCCS_ALL_FULLPATH, ResultsHelpers.IDTrim);
                    AddResultFile(Constants.RESULTS_FILENAME_FCCS_FUELCHAR_FULLPATH, ResultsHelpers.IDTrim);
                    AddResultFile(Constants.RESULTS_FILENAME_FCCS_POTENTIALS_FULLPATH, ResultsHelpers.IDTrim);
                    AddResultFile(Constants.RESULTS_FILENAME_FCCS_SFB_FULLPATH, ResultsHelpers.IDTrim);
                    AddResultFile(Constants.RESULTS_FILENAME_FCCS_LOADINGS_FULLPATH, ResultsHelpers.IDTrim);
                    break;
                case ResultsType.eRESULTS_CONSUME:
                    Title = "Consume Results";
                    // Must come before the AddResultFile below, which adds a button only when the
                    // file already exists.
                    ResultsHelpers.CreateConsumeOutput(useMetric);
                    AddResultFile(Constants.RESULTS_FILENAME_CONSUME_FULLPATH, ResultsHelpers.IDTrim);
                    break;
                case ResultsType.eRESULTS_FEPS:
                    Title = "FEPS Results";
                    // The trim passed here is the function TrimAtThreshold returns from
                    // TrimFEPSOutput and the FEPS_CO2_CUTOFF_PERCENTAGE value.
                    AddResultFile(Constants.RESULTS_FILENAME_FEPS_FULLPATH,
                        ResultsHelpers.TrimAtThreshold(ResultsHelpers.TrimFEPSOutput, Constants.FEPS_CO2_CUTOFF_PERCENTAGE));
                    break;
            }
        }

        /// <summary>
        /// The FEPS fire stop hour plus one, as EVForm hands it over.
        /// </summary>
        public string FireStop { get; set; }

        private void AddResultFile(string path, Func<DataTable, DataTable> trim)
        {
            if (File.Exists(path))
            {
                string name = Path.GetFileName(path);
                Button b = new Button();
                b.Content = name;
                b.Margin = new Thickness(0, 0, 0, 4);
                // The lambda captures path, name and trim; each click opens another viewer owned
                // by this window, so several can be open at once and WPF closes them along with
                // it.
                b.Click += (sender, e) =>
                {
                    CsvViewer viewer = new CsvViewer();
                    viewer.Owner = this;
                    viewer.LoadFile(path, name, trim);
                    viewer.Show();
                };
                panelFiles.Children.Add(b);
            }
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
