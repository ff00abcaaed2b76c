using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Windows.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using Microsoft.Win32;

namespace FFT
{
    /// <summary>
    /// Interaction logic for FepsAdvanced.xaml
    /// </summary>
    public partial class FepsAdvanced : Window
    {
        FepsAdvancedRep _rep;
        /// <summary>
        /// Names the text box that the single Browse button fills. It starts on the main file.
        /// </summary>
        string _browseFrom;

        public FepsAdvanced()
        {
            InitializeComponent();
            _rep = new FepsAdvancedRep();
            // Set on the grid so that every binding in the dialog, including IsValid on OK,
            // resolves against _rep.
            FepsAdvancedGrid.DataContext = _rep;

            _browseFrom = "fepsMain";
        }

        private void OnOK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        public Tuple<string, string, string> Files
        {
            // Reads the paths as shown in the boxes; OK is enabled only while all three were
            // existing files when last typed or browsed.
            get { return new Tuple<string, string, string>(_rep.MainInputFile, _rep.DiurnalInputFile, _rep.GrowthInputFile); }
        }

        private void OnBrowse(object sender, RoutedEventArgs e)
        {
            // Try to add files from Results dir
            var openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.Multiselect = false;
            openFileDlg.DefaultExt = ".csv"; 
            openFileDlg.Filter = "FEPS files | *.csv"; // Filter files by extension 
            openFileDlg.InitialDirectory = System.IO.Path.Combine(System.IO.Directory.GetCurrentDirectory(),Constants.RESULTS_DIR_FEPS);
            Nullable<bool> result = null;

            try
            {
                // Show open file dialog box 
                result = openFileDlg.ShowDialog(this);

                if (result == true)
                {
                    // An unknown name matches no case and leaves every box unchanged.
                    switch (_browseFrom)
                    {
                        case "fepsMain": fepsMain.Text = openFileDlg.FileName; break;
                        case "fepsDiurnal": fepsDiurnal.Text = openFileDlg.FileName; break;
                        case "fepsGrowth": fepsGrowth.Text = openFileDlg.FileName; break;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("OpenFileDialog exception: {0}", ex.Message));
            }
        }

        /// <summary>
        /// Clicking Browse takes focus from the box the user was in, so this runs before OnBrowse
        /// and tells it which box to fill.
        /// </summary>
        private void LeftFileBox(object sender, RoutedEventArgs e)
        {
            if (fepsMain == sender)
            {
                _browseFrom = "fepsMain";
            }
            else if (fepsDiurnal == sender)
            {
                _browseFrom = "fepsDiurnal";
            }
            else
            {
                // Any sender other than the first two is treated as the growth box.
                _browseFrom = "fepsGrowth";
            }
        }


    }

    class FepsAdvancedRep : NotifyPropertyChangedBase, IDataErrorInfo
    {
        FileFlag _mainInputFile;

        FileFlag _diurnalFile;

        FileFlag _growthFile;

        /// <summary>
        /// Defaults point at the FEPS results folder under the current directory. A default that is
        /// not on disk is shown but flagged missing, so OK stays disabled.
        /// </summary>
        public FepsAdvancedRep()
        {
            string r = Directory.GetCurrentDirectory();

            string fepsResultsDir = Path.Combine(r, Constants.RESULTS_DIR_FEPS);

            MainInputFile = Path.Combine(fepsResultsDir, Constants.FEPS_INPUT);
            DiurnalInputFile = Path.Combine(fepsResultsDir, Constants.FEPS_DIURNAL);
            GrowthInputFile = Path.Combine(fepsResultsDir, Constants.FEPS_GROWTH);
        }

        public string MainInputFile
        {
            get { return _mainInputFile.file; }
            set
            {
                // Every path is stored, so the one used is the one shown; one that does not exist
                // clears its flag and with it OK.
                _mainInputFile.file = value;
                _mainInputFile.exists = File.Exists(value);
            }
        }

        public string DiurnalInputFile
        {
            get { return _diurnalFile.file; }
            set
            {
                _diurnalFile.file = value;
                _diurnalFile.exists = File.Exists(value);
            }
        }

        public string GrowthInputFile
        {
            get { return _growthFile.file; }
            set
            {
                _growthFile.file = value;
                _growthFile.exists = File.Exists(value);
            }
        }

        public bool IsValid {
            get
            {
                // The OK button is enabled only when the path last set in each box is an existing
                // file.
                return _mainInputFile.exists && _diurnalFile.exists && _growthFile.exists;
            }
        }

        #region IDataErrorInfo
        /// <summary>
        /// WPF calls this for each bound property when it validates. A null return means no error.
        /// </summary>
        public string this[string itemName]
        {
            get
            {
                if (itemName.Equals("MainInputFile") || itemName.Equals("DiurnalInputFile") || itemName.Equals("GrowthInputFile"))
                {
                    // The item name must match a property name exactly, because the value is
                    // looked up by reflection.
                    string fileName = (string)this.GetType().GetProperty(itemName).GetValue(this, null);

                    string errMes = "File does not exist";

                    if (fileName != null && fileName.Length > 0)
                    {
                        if (File.Exists(fileName))
                        {
                            errMes = null;
                        }
                    }

                    // The existence check can change the outcome at any time, so IsValid is
                    // re-announced on every validation to refresh the OK button.
                    this.FireNotifyPropertyChanged(o => o.IsValid);

                    return errMes;
                }

                return null;
            }
        }

        public string Error
        {
            get { throw new NotSupportedException(); }
        }
        #endregion
    }
}
