/*
 * Shows a CSV file in a grid window. The file is read into a DataTable, passed through a transform
 * the caller supplies, and the default view of the result becomes the grid's source.
 */
using Com.StellmanGreene.CSVReader;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;

namespace FFT
{
    public partial class CsvViewer : Window
    {
        public CsvViewer()
        {
            InitializeComponent();
        }

        public void LoadFile(string fileName, String titleText, Func<DataTable, DataTable> action)
        {
            // Whatever table the transform returns, whether the same one or a new one, is what
            // gets displayed.
            DataTable dataTable = action(CSVReader.ReadCSVFile(fileName, true));
            this.Title = titleText;
            csvGrid.ItemsSource = dataTable.DefaultView;
            csvGrid.AutoGenerateColumns = true;
        }
    }
}
