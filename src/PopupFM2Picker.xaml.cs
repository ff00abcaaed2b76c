/*
 * Dialog that lists fuel moisture scenarios from an embedded CSV and copies the chosen one into
 * the fuel moisture and percent-available boxes of the owning EVForm. The table is loaded and
 * bound on Loaded. A double-click on a cell or the select button passes the selected row to
 * loadFMScenario, which fills the owner's boxes and closes the dialog.
 */
using System;
using System.Data;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FFT
{
    public partial class PopupFM2Picker : Window
    {
        private DataTable _fmTable;

        public PopupFM2Picker()
        {
            InitializeComponent();
        }

        private void FM2Picker_Loaded(object sender, RoutedEventArgs e)
        {
            populateFMTable();
            populateGrid(gridInputs, _fmTable);
        }

        public void populateFMTable()
        {
            _fmTable = WindowUtils.ReadEmbeddedCSV(string.Format("FFT.files.{0}.csv", "moistureScenarios2"));
        }

        public void populateGrid(DataGrid gridName, DataTable dtName)
        {
            gridName.ItemsSource = dtName.DefaultView;
            gridName.AutoGenerateColumns = true;
        }

        private void gridInputs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //ignore empty row double clicks
            System.Windows.IInputElement source = e.MouseDevice.DirectlyOver;

            // Only double-clicks on an element inside a DataGridCell count, so clicks on headers
            // or empty space are ignored.
            if (source != null && source is FrameworkElement && ((FrameworkElement)source).Parent is DataGridCell)
            {
                DataGrid grd = sender as DataGrid;

                if (grd != null && grd.SelectedItems != null && grd.SelectedItems.Count == 1)
                {
                    // cast to base DataRowView to access members
                    DataRowView drv = grd.SelectedItem as DataRowView;
                    loadFMScenario(drv);
                }
            }
        }

        private void loadFMScenario(DataRowView drv)
        {
            if (drv != null)
            {
                // The selected item's position in the grid's Items is used as the row index into a
                // table copied from the view, and six named columns are then copied; the owner
                // must be an EVForm.
                DataRow dr = _fmTable.DefaultView.ToTable().Rows[gridInputs.Items.IndexOf(drv)];
                EVForm eV = this.Owner as EVForm;
                eV.txt_fm_1000hr.Text = Convert.ToString(dr["1000-hr"]);
                eV.txt_fm_duff.Text = Convert.ToString(dr["Duff"]);
                eV.txt_fm_litter.Text = Convert.ToString(dr["Litter"]);
                eV.txt_duff_pct_available.Text = Convert.ToString(dr["DuffPctAvailable"]);
                eV.txt_sound_pct_available.Text = Convert.ToString(dr["SoundCwdPctAvailable"]);
                eV.txt_rotten_pct_available.Text = Convert.ToString(dr["RottenCwdPctAvailable"]);
                Close();
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void cmdSelectFM2_Click(object sender, RoutedEventArgs e)
        {
            DataRowView drv = gridInputs.SelectedItem as DataRowView;
            loadFMScenario(drv);
        }

        private void gridInputs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change enables the select button.
            cmdSelectFM2.IsEnabled = true;
        }
    }
}
