using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;

using System.Collections.ObjectModel;
using System.ComponentModel;

namespace FFT
{
    /// <summary>
    /// Interaction logic for BurnUnitForm.xaml
    /// </summary>
    public sealed partial class BurnUnitForm : Window
    {
        BurnUnitValidator _buv;
        BurnUnit _bu;
        private bool _useMetric;

        // Store the list of all BUs in the directory so we can do a duplicate check on save
        private List<String> _existingBUFilenames;

        /// <summary>
        /// Sizes arrive in acres. When useMetric is true the form shows hectares and converts back
        /// to acres on save, so the file always holds acres.
        /// </summary>
        public BurnUnitForm(BurnUnit bu, List<String> existingFilenames, bool useMetric)
        {
            InitializeComponent();
            _useMetric = useMetric; // need to know whether the incoming BU is in metric or english.
            _bu = bu;

            // Set up the dup-check for saving
            _existingBUFilenames = existingFilenames;

            // BurnUnitValidator is the DataContext for the entire screen
            _buv = new BurnUnitValidator(_bu, _useMetric);

            // label unit size correctly
            lblbuSize.Content = (_useMetric == true) ? "*Size (ha.):" : "*Size (ac.):";

            // load up the burning types and select the current default
            cboBurnType.ItemsSource = BurnUnitConstants.BurnTypes;

            // look to see if the Burn Type has been set and if not set it to a default.
            if (_buv.BurnType == "" || _buv.BurnType == null)
            {
                // The default is set before the DataContext is assigned, so the combo box opens on
                // this value.
                _buv.BurnType = "Prescribed";
            }

            // set the burn date and permit no separately because they are not validation-bound
            txtBurnDate.Text = _bu.BurnDate;
            // Burn date, permit, project and notes are copied in here and read back from the text
            // boxes on save. They go through no validation.
            txtPermitNo.Text = _bu.PermitNo;
            txtProject.Text = _bu.Project;

            // set up the default Consumption Equation Override
            cboConsumptionEquationOverride.ItemsSource = BurnUnitConstants.TreatmentTypes;
            cboConsumptionEquationOverride.SelectedValue = 0;

            // set up notes
            txtNotes.Text = _bu.Notes;

            // set up DataContext using currently loaded BU
            this.DataContext = _buv; // for BurnUnit stuff

            // set up DataGrid using default FB grid    
            dgFBs.ItemsSource = _buv.Data;

            // set up DataContext for the percent textfield
            txtPercentTotal.DataContext = _buv;
            // Total raises no change notification, so the text box is set by hand here and after
            // every recount.
            txtPercentTotal.Text = _buv.Total;

            // set button to depend on BurnUnitValidator
            cmdSave.DataContext = _buv;

            // set paste handler
            DataObject.AddPastingHandler(txtBurnUnitName, new DataObjectPastingEventHandler(buName_PasteHandler));

            // put cursor initially in unit name
            txtBurnUnitName.Focus();
        }

        public String Total => _buv.Total; // pulls the total from the BurnUnitValidator when asked.

        /// <summary>
        /// Returns the share for every fuelbed but one, and the share for the one that takes the
        /// remainder. n-1 copies of Item1 plus one Item2 total 100. For 3 fuelbeds, 100/3 truncates
        /// to 33.333 and the remainder is 100 - 3 × 33.333 = 0.001, giving ("33.333", "33.334").
        /// numfbs must be at least 1.
        /// </summary>
        public static Tuple<String, String> GetDefaultPercents(int numfbs) // straight Tuple item
        {
            // Tuple is returning the percents as Strings so I can take it directly to the BurnUnitValidator.
            double defpct = Math.Truncate(1000 * (100 / (double)numfbs)) / 1000;
            // Truncating before formatting keeps the three-decimal string from rounding up, so
            // numfbs copies never exceed 100.
            string firstpct = string.Format("{0:0.###}", defpct);

            // compute, not assume, last element
            double last_pct = ((100.0) - (double.Parse(firstpct) * numfbs));
            // The remainder is taken from the reparsed string, so it matches exactly the value
            // that gets stored.
            double last_percent = (double.Parse(firstpct) + last_pct);
            string lastpct = string.Format("{0:0.###}", last_percent);

            Tuple<String, String> retvals = new Tuple<String, String>(firstpct, lastpct);
            return retvals;
        }

        /// <summary>
        /// Gives every fuelbed an equal share and puts the remainder share on the first row.
        /// </summary>
        private void recalcPercents() // just reset the DataContext and update the total
        {
            // clear DataContext
            dgFBs.ItemsSource = null;
            dgFBs.ItemsSource = _buv.Data;

            // One share per grid row; a fuelbed whose file is missing has no row.
            var pcts = GetDefaultPercents(_buv.Data.Count);
            // put in new percents
            foreach (FuelbedValidator row in _buv.Data)
            {
                row.FbPercentArea = pcts.Item1;
            }
            // Overwrites the first row's share set in the loop. The list must hold at least one
            // row.
            _buv.Data[0].FbPercentArea = pcts.Item2;
            // FuelbedValidator properties raise no change events, so the total is recounted and
            // the grid is refreshed by hand.
            _buv.UpdateTotal();
            txtPercentTotal.Text = _buv.Total;

            // resets the DataContext to the default values
            dgFBs.Items.Refresh();
        }

        /// <summary>
        /// Returns true only when the unit file was written. False leaves the dialog open.
        /// </summary>
        private bool savebu(bool overwrite = true)
        {
            // Check to see if a burn unit with this name exists
            string oldFbname = System.IO.Path.GetFileNameWithoutExtension(_bu.Filename);
            // Names are compared without the .bu extension, and keeping the unit's own current
            // name is allowed. For a unit with no filename yet, GetFileNameWithoutExtension
            // returns null, so every listed name counts as taken.
            if (_existingBUFilenames.Contains(txtBurnUnitName.Text) && (oldFbname != txtBurnUnitName.Text))
            {
                MessageBox.Show("The filename already exists, please choose a different filename.", "Error: Duplicate filename", MessageBoxButton.OK);
                return false;
            }

            // The file name comes from the sanitized name, while UnitName keeps the typed text.
            string sanitized_buname = WindowUtils.GetSafeFileName(txtBurnUnitName.Text) + ".bu";

            DirectoryInfo appDir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            // Unit files go under UserFiles in the application base directory, not the working
            // directory.
            String full_filename = System.IO.Path.Combine(appDir.FullName, Constants.USERFILES_DIR, sanitized_buname);

            // Saving an existing unit under its own name always reaches this prompt, because its
            // file already exists.
            if (System.IO.File.Exists(full_filename))
            {
                var dr = MessageBox.Show("Do you want to overwrite existing " + txtBurnUnitName.Text + "?", "Confirm overwrite", MessageBoxButton.YesNo);
                if (dr == MessageBoxResult.No)
                {
                    overwrite = false;
                }
            }
            if (overwrite)
            {
                _bu.UnitName = txtBurnUnitName.Text;
                _bu.Filename = full_filename;
                // Converts hectares back to acres so the stored size is always in acres.
                string size = (_useMetric == true) ? Conversions.HectareToAcre(txtBurnUnitSize.Text) : txtBurnUnitSize.Text;
                _bu.UnitSize = size;
                _bu.BurnDate = txtBurnDate.Text;
                _bu.PermitNo = txtPermitNo.Text;
                _bu.Project = txtProject.Text;
                _bu.BurnType = (string)cboBurnType.SelectedValue;
                _bu.Notes = txtNotes.Text;

                // we know the list is up to date (if Save is enabled) so we can just slap in the 
                // percentages and treatment types in _buv right to the _bu. 
                if (_bu.Fuelbeds == null)
                {
                    _bu.Fuelbeds = new Dictionary<String, FuelbedProperties>();
                }

                foreach (FuelbedValidator fb in _buv.Data)
                {
                    // brand-new (created internally) BUs are missing Fuelbed properties, so we
                    // need to reach waaay back to fill them in.
                    FuelbedProperties holdprops;
                    // Each entry is rebuilt from a fresh object. The constructor values are only
                    // starting values; share, equation and number are overwritten below.
                    FuelbedProperties conprops = new FuelbedProperties("", Constants.CONSUME_NATURAL_W, "0.000");

                    conprops.percentOfUnit = fb.FbPercentArea;
                    conprops.treatmentType = fb.FbTreatmentType;

                    // but please don't go back further than fuelbeds and numnames!!
                    conprops.fuelbedNumber = fb.Numname.Split(':')[0]; // in case it's not there, we don't want to overwrite.

                    // Entries are keyed by fuelbed file path. Fuelbeds skipped on load because
                    // their file was missing keep their old entry untouched.
                    if (_bu.Fuelbeds.TryGetValue(fb.Filename, out holdprops)) // if something exists with that same filename
                        _bu.Fuelbeds[fb.Filename] = conprops;
                    else
                        _bu.Fuelbeds.Add(fb.Filename, conprops);
                }
                // Written only after every field above is copied, so the file reflects the whole
                // form.
                _bu.WriteBurnUnitFile();

                return true;
            }
            return false;
        }

        private Boolean IsAlphabetic(String s)
        {
            // Matches one or more letters, digits, hyphens or underscores. An empty string does
            // not match.
            Regex alphaRegex = new Regex("^[a-zA-Z0-9-_]+$");
            return alphaRegex.IsMatch(s);
        }

        private void buName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects each typed character that falls outside the allowed set.
            if (!IsAlphabetic(e.Text))
                e.Handled = true;
        }

        // added preveiw-keydown here only because of a weird spacebar bug.
        private void buName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // A TextBox consumes Space before PreviewTextInput sees it, so Space is blocked at
            // key-down instead.
            if (e.Key == Key.Space)
                e.Handled = true;
        }

        private void buName_PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            Boolean isText = false;
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = e.DataObject.GetData(typeof(String)) as String;
                if (IsAlphabetic(text))
                    isText = true;
            }

            // A paste with any disallowed character, or with no text, is rejected as a whole
            // rather than filtered.
            if (!isText) e.CancelCommand();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            if (savebu())
            {
                // Only a successful write reports true to the caller. Cancel leaves DialogResult
                // unset.
                DialogResult = true;
                this.Close();
            }
        }

        private void RowEdit(object sender, System.Windows.Controls.DataGridRowEditEndingEventArgs e)
        {
            // Recounts after each row edit so the Total check and the Save button follow the new
            // shares.
            _buv.UpdateTotal();
            txtPercentTotal.Text = _buv.Total;
        }

        private void cboConsumptionEquationOverride_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MessageBoxResult mbr;
            string overtype = (string)cboConsumptionEquationOverride.SelectedValue;

            // Cancelling keeps the new combo selection but leaves every row's equation unchanged.
            mbr = MessageBox.Show("Overwrite all consumption equations with " + overtype + "?", "Update all fuelbeds?", MessageBoxButton.OKCancel);
            if (mbr == MessageBoxResult.OK)
            {
                foreach (FuelbedValidator fb in _buv.Data)
                    fb.FbTreatmentType = overtype;

                // Rows raise no change events, so the grid is redrawn to show the new equations.
                dgFBs.Items.Refresh();
            }
        }

        private void cmdHelp(object sender, RoutedEventArgs e)
        {
            // Marking the click handled stops it routing further before F1 is sent.
            e.Handled = true;

            WindowUtils.SendF1ForHelp(this);
        }

        private void cmdRepercent_Click(object sender, RoutedEventArgs e)
        {
            recalcPercents();
        }

        // These select all to make it easier to edit BU names

        private void SelectAllWithFocus(object sender, RoutedEventArgs e)
        {
            txtBurnUnitName.SelectAll();
        }

        private void SelectAll(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selecting on focus lets typing replace the whole name.
            txtBurnUnitName.SelectAll();
        }
    }

    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// The empty handler means PropertyChanged is never null, so firing it needs no subscriber
        /// check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, e) => { };

        internal void InternalFireNotifyPropertyChanged(string propertyName)
        {
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// DataContext for the whole form. IsValid is the AND of the latest result of each check, and
    /// each result is refreshed only when a binding reads the indexer.
    /// </summary>
    public class BurnUnitValidator : NotifyPropertyChangedBase, IDataErrorInfo
    {
        private Dictionary<string, PropertyProxy> _track;
        private ObservableCollection<FuelbedValidator> _contents;
        private string _total;
        private bool _changed;

        public BurnUnitValidator(BurnUnit bu, bool useMetric)
        {
            _track = new Dictionary<String, PropertyProxy>();
            _track.Add("BurnUnitName", new PropertyProxy(true, BurnUnitName, Validators.isNotNull));
            _track.Add("BurnUnitSize", new PropertyProxy(true, BurnUnitSize, Validators.isPositiveNumber));
            _track.Add("BurnType", new PropertyProxy(true, BurnType, Validators.isNotNull));
            // Save stays disabled unless the fuelbed shares sum to 100.
            _track.Add("Total", new PropertyProxy(true, Total, Validators.is100));
            _changed = false;

            BurnUnitName = bu.UnitName;
            // The size is held in acres and converted to hectares here for metric display. A
            // missing size becomes an empty string.
            BurnUnitSize = (bu.UnitSize != null) ? ((useMetric == true) ? Conversions.ConverterWithIntegerRound(Conversions.AcreToHectare(bu.UnitSize), 1f) : bu.UnitSize) : "";

            BurnType = bu.BurnType;

            _contents = new ObservableCollection<FuelbedValidator>();
            double checkTotal = 0;

            // let's take a look and see if any percents are zero - if so, we need to fix them (won't happen for anything created since May 20, 2016).
            var pcts = BurnUnitForm.GetDefaultPercents(bu.Fuelbeds.Count);
            // Counts loaded fuelbeds so that the first one loaded is the one that can take the
            // remainder share.
            int fbcount = 0;

            foreach (KeyValuePair<string, FuelbedProperties> pairs in bu.Fuelbeds)
            {
                // Fuelbeds whose file is missing are left out of the grid and the total, but still
                // count toward pcts above.
                if (File.Exists(pairs.Key)) // make sure the fuelbed actually exists on disk!
                {
                    Fuelbed fb = new Fuelbed(pairs.Key);
                    fb.ReadFile();

                    String Numname = pairs.Value.fuelbedNumber + ": " + fb.FuelbedDescriptiveName;
                    // percentOfUnit must parse as a number in the current culture, or Double.Parse
                    // throws.
                    Double fbPercent = Double.Parse(pairs.Value.percentOfUnit);
                    if (fbPercent == 0)
                    {
                        // A zero share is replaced by the default, with the first loaded fuelbed
                        // taking the remainder. Only when every share is zero does this fill come
                        // out at exactly 100.
                        fbPercent = (fbcount == 0) ? Double.Parse(pcts.Item2) : Double.Parse(pcts.Item1);
                    }
                    String fbPct = string.Format("{0:0.###}", fbPercent);
                    _contents.Add(new FuelbedValidator(Numname, pairs.Key, fbPct, pairs.Value.treatmentType));
                    // Negative shares are left out of this starting total.
                    checkTotal += (fbPercent > 0) ? fbPercent : 0;
                    fbcount += 1;
                }
            }

            _total = checkTotal.ToString();
        }

        public string BurnUnitName { get; set; }

        public string BurnUnitSize { get; set; }

        public string BurnType { get; set; }

        public Boolean Changed { get { return _changed; } }

        /// <summary>
        /// Sums every share. Text that does not parse counts as zero.
        /// </summary>
        public void UpdateTotal()
        {
            double checkTotal = 0;
            foreach (FuelbedValidator fb in _contents)
            {
                double holder;
                Double.TryParse(fb.FbPercentArea, out holder);
                checkTotal += holder;
            }
            // Rounding to three places absorbs float error. Adding 33.333, 33.333 and 33.334 in
            // binary floating point can land a hair off 100, and rounding gives 100.
            _total = Math.Round(checkTotal, 3).ToString();
        }

        public ObservableCollection<FuelbedValidator> Data
        {
            get { return _contents; }
        }

        public String Total
        {
            get { return _total; }
            // Writes from the two-way bound text box are discarded. Only UpdateTotal changes the
            // value.
            set { }
        }

        // see, only adding to the 'valid' dictionary should only ever be permitted for successful propertyproxies
        public bool IsValid
        {
            get
            {
                bool valid = true;
                foreach (PropertyProxy p in _track.Values)
                {
                    valid &= p.valid;
                }

                foreach (var q in _contents)
                {
                    valid &= q.IsValid;
                }

                return valid;
            }
        }

        public String this[string itemName]
        {
            get
            {
                // Every name bound with ValidatesOnDataErrors on this object must be in _track, or
                // this lookup throws.
                if (_track[itemName].DoValidation == true)
                {
                    // Reflection reads the property by name, so each tracked name must match a
                    // string property of this class.
                    String value = (String)this.GetType().GetProperty(itemName).GetValue(this, null);
                    string error = _track[itemName].predicate(value);
                    _track[itemName].valid = error == null ? true : false;
                    // Tells the Save button to re-read IsValid after each check.
                    this.FireNotifyPropertyChanged(o => this.IsValid);

                    return error;
                }
                else
                {
                    this.FireNotifyPropertyChanged(o => this.IsValid);

                    return null;
                }
            }
        }

        public String Error
        {
            get { throw new NotSupportedException(); }

        }
        
    }

    /// <summary>
    /// One grid row. Its share must lie between 0.001 and 100.
    /// </summary>
    public class FuelbedValidator : NotifyPropertyChangedBase, IDataErrorInfo
    {
        private Dictionary<string, PropertyProxy> _tracker;

        public FuelbedValidator(String numname, String filename, String pctArea, String treatType)
        {
            // extra data
            Numname = numname;
            Filename = filename;
            FbPercentArea = pctArea;

            // match fueltype is special
            fbTreatmentTypes = BurnUnitConstants.TreatmentTypes;
            // The match is exact and case-sensitive. A stored equation not in the list leaves
            // FbTreatmentType null and the cell blank.
            FbTreatmentType = fbTreatmentTypes.Find(x => x.Equals(treatType));

            _tracker = new Dictionary<String, PropertyProxy>();
            _tracker.Add("FbPercentArea", new PropertyProxy(true, Validators.GetRangeChecker(0.001, 100.0)));
            // _tracker must exist before this call. Running the check now sets the row's valid
            // flag from its starting share before any binding reads it.
            _ = this["FbPercentArea"]; // check to see if this is valid on-the-fly, so that the total forces it to be valid
        }

        // these belong to the _fuelbedlist control
        public String Numname { get; set; }

        public String Filename { get; set; }

        public String FbPercentArea { get; set; }

        public String FbTreatmentType { get; set; }

        public List<String> fbTreatmentTypes { get; set; }

        // see, only adding to the 'valid' dictionary should only ever be permitted for successful propertyproxies
        public Boolean IsValid
        {
            get
            {
                bool valid = true;
                foreach (PropertyProxy p in _tracker.Values)
                {
                    valid &= p.valid;
                }

                return valid;
            }
        }

        public String this[string itemName]
        {
            get
            {
                // Untracked names report no error here instead of throwing.
                if (_tracker.ContainsKey(itemName))
                {
                    String value = (String)this.GetType().GetProperty(itemName).GetValue(this, null);
                    string error = _tracker[itemName].predicate(value);
                    _tracker[itemName].valid = error == null ? true : false;
                    this.FireNotifyPropertyChanged(o => this.IsValid);

                    return error;
                }
                return null;
            }
        }

        public String Error
        {
            get { throw new NotSupportedException(); }
        }
    }
}
