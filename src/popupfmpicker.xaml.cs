using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Data;

namespace FFT
{
    /// <summary>
    /// Interaction logic for PopupFMPicker.xaml
    /// </summary>
    public partial class PopupFMPicker : Window
    {
        /// <summary>
        /// Rebuilt from the embedded CSV each time the window loads.
        /// </summary>
        private DataTable _fmTable;
        public PopupFMPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The table must be read before the grid is bound, because populateGrid uses its
        /// DefaultView.
        /// </summary>
        private void FMPicker_Loaded(object sender, RoutedEventArgs e)
        {
            populateFMTable();
            populateGrid(this.gridInputs, _fmTable);
        }

        /// <summary>
        /// Method loads the CSV containing FMs
        /// </summary>
        public void populateFMTable()
        {
            // Gives "FFT.files.moistureScenarios.csv", which must match the embedded resource name
            // exactly.
            string path = string.Format("FFT.files.{0}.csv", "moistureScenarios");
            _fmTable = WindowUtils.ReadEmbeddedCSV(path);
        }
        /// <summary>
        /// method populates "name" grid with data from "name" DataTable
        /// </summary>
        /// <param name="gridName"></param>
        /// <param name="dtName"></param>
        public void populateGrid(DataGrid gridName, DataTable dtName)
        {
            // Binding the DefaultView lets grid sorting act on the view. Columns come from the CSV
            // header.
            gridName.ItemsSource = dtName.DefaultView;
            gridName.AutoGenerateColumns = true;
        }

        private void gridInputs_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // capture the row that user double clicks-
            // code adjusted to avoid crash if user double clicks outside
            // a row. (this should only select a row but is not at the moment.)
            IInputElement element = e.MouseDevice.DirectlyOver;
            // Acts only when the element under the pointer sits in a DataGridCell, so
            // double-clicks on headers or blank space are ignored.
            if ((element != null) && (element is FrameworkElement) && (((FrameworkElement)element).Parent is DataGridCell))
            {
                DataGrid grid = sender as DataGrid;
                if ((grid != null) && (grid.SelectedItems != null) && (grid.SelectedItems.Count == 1))
                {
                    DataRowView rowview = grid.SelectedItem as DataRowView;
                    this.loadFMScenario(rowview);
                }
            }
        }
        private void loadFMScenario(DataRowView drv)
        {
            if (drv != null)
            {
                // determine row of data table that was picked. Was seeing odd results
                // on filtered lists.
                DataRow selectRow = this._fmTable.DefaultView.ToTable().Rows[this.gridInputs.Items.IndexOf(drv)];
                // Owner must be an EVForm. The CSV header must contain these exact column names,
                // or the indexer throws. An empty cell becomes empty text.
                EVForm f = this.Owner as EVForm;
                f.txt_fm_herb.Text = Convert.ToString(selectRow["Herb"]);
                f.txt_fm_shrub.Text = Convert.ToString(selectRow["Shrub"]);
                f.txt_fm_crown.Text = Convert.ToString(selectRow["Crown"]);
                f.txt_fm_1hr.Text = Convert.ToString(selectRow["1-hr"]);
                f.txt_fm_10hr.Text = Convert.ToString(selectRow["10-hr"]);
                f.txt_fm_100hr.Text = Convert.ToString(selectRow["100-hr"]);
                this.Close();                
            }
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        private void cmdSelectFM_Click(object sender, RoutedEventArgs e)
        {
            loadFMScenario(gridInputs.SelectedItem as DataRowView);
        }

        /// <summary>
        /// Enabled on the first selection and never disabled again. Select with nothing chosen
        /// passes null, which loadFMScenario ignores.
        /// </summary>
        private void gridInputs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cmdSelectFM.IsEnabled = true;
        }
    }
}
