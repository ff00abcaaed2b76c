/*
 * Dialog that lists the fuelbeds flagged in a TrackedList, lets the user choose which to save and
 * under what file and descriptive names, and writes the chosen ones to disk. Each listed fuelbed
 * becomes a SaveFilesRep row that remembers its position in the tracked list. The rows report
 * validation errors through IDataErrorInfo, and the window counts those errors to enable or
 * disable the save button. Saving writes each marked fuelbed and clears the flag of each unmarked
 * one, so the caller can read the result through GetTrackedList. ShrubPrimaryRep is a separate
 * grid row type for primary shrub values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using FFT.Utils;


namespace FFT.Editor {
    /// <summary>
    /// Interaction logic for SaveChanged.xaml
    /// </summary>
    public partial class SaveChanged : Window {
        TrackedList<bool, Fuelbed> _fuelbeds;
        ObservableCollection<SaveFilesRep> _items;
        HashSet<string> _fbIds;
        int _errorCount;

        /// <summary>
        /// A fuelbed outside the base directory keeps its file name. A base fuelbed gets
        /// "&lt;name&gt;uNN.xml", where NN runs from 01 to 99 and is the first number with no such
        /// file in the user directory under the current working directory. For example, "X.xml"
        /// becomes "Xu01.xml", or "Xu02.xml" if "Xu01.xml" already exists.
        /// </summary>
        private string GenerateFBName(string inName) {
            string fileDir = System.IO.Path.GetDirectoryName(inName);
            bool isBaseFB = fileDir.EndsWith(Constants.FUELBED_DIR);
            if (!isBaseFB)
                return System.IO.Path.GetFileName(inName);

            string fname = String.Empty;
            for (int i = 1; i < 100; i++) {
                fname = String.Format("{0}u{1}.xml", System.IO.Path.GetFileNameWithoutExtension(inName), i.ToString().PadLeft(2, '0'));
                string xx = System.IO.Path.Combine(Directory.GetCurrentDirectory(), Constants.FUELBED_DIR_USER, fname);
                if (!File.Exists(xx))
                    break;
            }
            // If all 99 names are taken, the loop ends on the u99 name and that name is returned.
            return fname;
        }

        /// <summary>
        /// Only fuelbeds whose flag (Item1) is true get a row. The row's last field is the
        /// fuelbed's position in the tracked list, which SaveMarkedItems uses to find it again.
        /// </summary>
        public SaveChanged(TrackedList<bool, Fuelbed> fuelbeds, HashSet<string> fuelbedIds) {
            InitializeComponent();

            string _t = String.Format("{0}  {1}", Title, System.IO.Path.Combine(Directory.GetCurrentDirectory(), Constants.FUELBED_DIR_USER));
            Title = _t;

            _fuelbeds = fuelbeds;
            _fbIds = fuelbedIds;
            _items = new ObservableCollection<SaveFilesRep>();
            List<Tuple<bool, Fuelbed>> currentFuelbeds = _fuelbeds.GetList();
            for (int i = 0; i < fuelbeds.Count(); i++) {
                if (currentFuelbeds[i].Item1) {
                    Fuelbed fbTokens = currentFuelbeds[i].Item2;
                    _items.Add(new SaveFilesRep(new string[] {
                        System.IO.Path.GetFileNameWithoutExtension(fbTokens.FuelbedFileName),
                        GenerateFBName(fbTokens.FuelbedFileName),
                        fbTokens["/FCCS_file/fuelbed_name"],
                        i.ToString()
                    }));
                }
            }

            dgSaveChanged.ItemsSource = _items;
            // Validation errors raised by bindings inside the window reach OnErrorEvent, which
            // keeps the error count used to enable saving.
            AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnErrorEvent));
        }

        public TrackedList<bool, Fuelbed> GetTrackedList() {
            return _fuelbeds;
        }

        /// <summary>
        /// Each Added increments the count and each Removed decrements it; the save button is
        /// enabled only while the count is zero.
        /// </summary>
        void OnErrorEvent(object sender, RoutedEventArgs e) {
            var binding = e as ValidationErrorEventArgs;
            if (binding == null) { throw new Exception("Unexpected event args"); };
            switch (binding.Action) {
                case ValidationErrorEventAction.Added:
                    _errorCount++;
                    break;
                case ValidationErrorEventAction.Removed:
                    _errorCount--;
                    break;
                default:
                    throw new Exception("Unknown action");
            }
            btnSaveMarked.IsEnabled = _errorCount == 0;
        }

        void SaveMarkedItems(object sender, RoutedEventArgs e) {
            foreach (SaveFilesRep saveItem in _items) {
                if (saveItem.SaveThis) {
                    Fuelbed fb = _fuelbeds[saveItem.Index].Item2;
                    string fileDir = System.IO.Path.GetDirectoryName(fb.FuelbedFileName);
                    bool isBaseFB = fileDir.EndsWith(Constants.FUELBED_DIR);

                    EditorUtils.FuelbedNumber FBNum = new EditorUtils.FuelbedNumber(fb["/FCCS_file/fuelbed_number"], "");
                    // A base fuelbed gets a number from EditorUtils.GetFbNumber, checked against
                    // the known ids in _fbIds, and its composite form is written into the file.
                    // Other fuelbeds keep their number.
                    if (isBaseFB) {
                        FBNum = EditorUtils.GetFbNumber(fb["/FCCS_file/fuelbed_number"], _fbIds);
                        fb["/FCCS_file/fuelbed_number"] = FBNum.GetComposite();
                    }
                    fb["/FCCS_file/fuelbed_name"] = saveItem.FuelbedDescriptiveName;

                    string currentFBDirectory = System.IO.Path.GetDirectoryName(fb.FuelbedFileName);
                    // A base fuelbed is written to the relative user directory, which resolves
                    // against the current directory just as GenerateFBName's existence check does.
                    // Other fuelbeds are saved next to their current file under the proposed name.
                    string fbFilename = isBaseFB ? String.Format(@"{0}\{1}", Constants.FUELBED_DIR_USER, saveItem.FuelbedProposed) : String.Format(@"{0}\{1}", currentFBDirectory, saveItem.FuelbedProposed);
                    fb.FuelbedFileName = fbFilename;

                    fb.WriteFile();
                    // Validation runs on the file already written. A failure only shows a message;
                    // Modified is still cleared and the loop goes on.
                    bool isValid = ValidateXML.Validate(fbFilename);
                    if (!isValid) {
                        string errorTxt = String.Format("Fuelbed validation error for \"{0}\"\n", fbFilename);
                        var msgBox = new MsgBox("Error:", errorTxt);
                        msgBox.ShowDialog();
                    }
                    fb.Modified = false;
                } else
                    _fuelbeds.SetIndex(saveItem.Index, false);
            }

            DialogResult = true;
            Close();
        }

        void SaveNone(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }
    }

    // This class implements representation and validation of data for saving files
    public class SaveFilesRep : NotifyPropertyChangedBase, IDataErrorInfo {
        // Columns
        private Dictionary<string, PropertyProxy> _tracker;
        /// <summary>
        /// Only FuelbedProposed must be non-empty. Index is parsed as a short, so a position above
        /// 32767 would fail to parse.
        /// </summary>
        public SaveFilesRep(string[] inputData) {
            _tracker = new Dictionary<string, PropertyProxy>();

            // Fuelbed name, save fuelbed, descriptive name
            this.FuelbedOriginal = inputData[0];
            this.FuelbedProposed = inputData[1];
            _tracker.Add("FuelbedProposed", new PropertyProxy(true, this.FuelbedProposed, Validators.GetNonEmptyStringValidator()));
            this.FuelbedDescriptiveName = inputData[2];
            _tracker.Add("FuelbedDescriptiveName", new PropertyProxy(true, this.FuelbedDescriptiveName, Validators.GetNullValidator()));
            this.SaveThis = true;
            this.Index = short.Parse(inputData[3]);
        }

        public string FuelbedOriginal { get; set; }
        public string FuelbedProposed { get; set; }
        public string FuelbedDescriptiveName { get; set; }
        public bool SaveThis { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// True only when every tracked field's last check passed.
        /// </summary>
        public bool IsValid {
            get {
                bool _isValid = true;
                foreach (PropertyProxy _prop in _tracker.Values) {
                    _isValid &= _prop.valid;
                }
                return _isValid;
            }

        }

        /// <summary>
        /// Binding calls this with a property name. The property's value is read by reflection and
        /// passed to that field's predicate, where null means valid and any other string is the
        /// error text. The valid flag is stored, and IsValid is re-raised so anything bound to it
        /// updates.
        /// </summary>
        public string this[string itemName] {
            get {
                if (_tracker.ContainsKey(itemName)) {
                    // Get value
                    string val = (string)GetType().GetProperty(itemName).GetValue(this, null);

                    // Call predicate function with value
                    string chk = _tracker[itemName].predicate(val);

                    // Update valid state
                    _tracker[itemName].valid = (chk == null);
                    this.FireNotifyPropertyChanged(snip => snip.IsValid);
                    return chk;
                } else
                    return null;
            }
        }

        /// <summary>
        /// Reading Error throws NotSupportedException.
        /// </summary>
        public string Error {
            get { throw new NotSupportedException(); }
        }
    }

    /// <summary>
    /// Grid row for primary shrub values in the order fuelbed, cover, height, percent live, needle
    /// drape code, loading, species. Unlike the lichen and moss rows, Species here is a real
    /// tracked field.
    /// </summary>
    public class ShrubPrimaryRep : GridRepBase, ITabRepType, IReadonly {
        public ShrubPrimaryRep(string[] inputData, bool isMetric) {
            ConstantItems conItems = new ConstantItems(EditorConstants.GetYesNo());

            // Fuelbed
            this.Fuelbed = inputData[0];

            // Percent cover
            this.PercentCover = inputData[1];
            _tracker.Add("PercentCover", new PropertyProxy(true, this.PercentCover, Validators.PercentRangeChecker()));

            // Height
            this.Height = inputData[2];
            // Height is limited to 0 through 75 in the file's units, and loading to 0 through 150,
            // both converted when isMetric is true.
            _tracker.Add("Height", new PropertyProxy(true, this.Height, Validators.GetRangeChecker(0, Conversions.FeetToMeter(isMetric, 75))));

            // Percent live
            this.PercentLive = inputData[3];
            _tracker.Add("PercentLive", new PropertyProxy(true, this.PercentLive, Validators.PercentRangeChecker()));

            // Needle drape
            this.NeedleDrape = conItems.Items();
            this.NeedleDrapeSelected = conItems.DescFromNum(inputData[4]);
            _tracker.Add("NeedleDrapeSelected", new PropertyProxy(true, this.NeedleDrapeSelected, Validators.GetNullValidator()));

            // Loading
            this.Loading = inputData[5];
            _tracker.Add("Loading", new PropertyProxy(true, this.Loading, Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            // Species
            this.Species = inputData[6];
            _tracker.Add("Species", new PropertyProxy(true, this.Species, Validators.GetNullValidator()));

            SetPresent(inputData, null);
        }

        public string Fuelbed {
            get;
            set;
        }

        public string PercentCover {
            get;
            set;
        }

        public string Height { get; set; }

        public string PercentLive { get; set; }

        public List<string> NeedleDrape { get; set; }

        public string NeedleDrapeSelected { get; set; }

        public string Loading { get; set; }

        public string Species { get; set; }

        public void MakeEmpty() {
            PercentCover = "";
            Height = "";
            PercentLive = "";
            NeedleDrapeSelected = "";
            Loading = "";
            Species = "";
        }
        public Changes GetValidChanges() {
            Changes c = new Changes();
            c.changedIndices = new bool[7];
            // A row that is not Present is blanked first, so every field with a non-empty original
            // is reported as changed.
            if (!Present)
                MakeEmpty();

            c.fuelbedName = this.Fuelbed;
            c.changedIndices[0] = false;                                                            // Fuelbed
            c.changedIndices[1] = this.PercentCover != _tracker["PercentCover"].Original;           // Percent Cover
            c.changedIndices[2] = this.Height != _tracker["Height"].Original;                       // Height
            c.changedIndices[3] = this.PercentLive != _tracker["PercentLive"].Original;             // Percent live
            c.changedIndices[4] = this.NeedleDrapeSelected != _tracker["NeedleDrapeSelected"].Original; // Needle drape
            c.changedIndices[5] = this.Loading != _tracker["Loading"].Original;                     // Loading
            c.changedIndices[6] = this.Species != _tracker["Species"].Original;                     // Species
            WindowUtils.UpdateTrackedValues(this, _tracker);

            return c;
        }
    }
}
