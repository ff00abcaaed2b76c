/*
 * Lets the user build a burn unit, which is a set of fuelbed files picked from a reference list,
 * narrowed by five combo-box filters and saved to .bu files. The constructor loads every
 * filterable fuelbed from the base and user fuelbed directories through ActOnFilterable, reads the
 * saved units from the user files folder, and reads the metric flag and window size from the
 * config file. Fuelbeds move between the matching list (_filteredFuelbeds) and the selected list
 * (_selectedFuelbeds), and the current BurnUnit's Fuelbeds dictionary, keyed by file name, is kept
 * in step with them. The unit's Changed flag decides when a save prompt appears on switching units
 * or starting a new one. Copy, upload, editor and Landfire paths all pass new fuelbeds through
 * AddToFuelbedCollection and AddFuelbedsToSelected, and closing the window writes the metric flag
 * and window sizes back to config.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using System.ComponentModel;
using Microsoft.Win32;

using Com.StellmanGreene.CSVReader;
using FFT.Editor;
using static FFT.Editor.EditorUtils;

using KeyValueClass = FFT.KV;
using System.Reflection;

namespace FFT
{
    /// <summary>
    /// Interaction logic for FuelbedSelector.xaml
    /// </summary>
    public sealed partial class FuelbedSelector : Window
    {
        /// <summary>
        /// Static, so it is computed once on first use of the type and needs Application.Current to
        /// already be the App with FFTRootDirectory set. The upload check uses it as a path prefix,
        /// and MakeCopiesFB uses it to resolve non-user fuelbeds.
        /// </summary>
        private static string PATH_TO_FUELBEDS = System.IO.Path.Combine(((App)Application.Current).FFTRootDirectory, Constants.FUELBED_DIR);
        private static string PATH_TO_USERFILES = System.IO.Path.Combine(((App)Application.Current).FFTRootDirectory, Constants.USERFILES_DIR);


        /// <summary>
        /// Maps a fuelbed's first ecoregion code to the treatment type stored when the fuelbed is
        /// added to a unit. GetTreatmentTypeFromEcoregion falls back to "Natural (Western)" for any
        /// code not listed here.
        /// </summary>
        private static readonly Dictionary<int, string> _eco2Treatment = new Dictionary<int, string>
        {
            { 120, "Natural (Boreal)" },
            { 130, "Natural (Boreal)" },
            { 210, "Natural (Western)" },
            { 220, "Natural (Western)" },
            { 230, "Natural (Southern)" },
            { 240, "Natural (Western)" },
            { 250, "Natural (Western)" },
            { 260, "Natural (Western)" },
            { 310, "Natural (Western)" },
            { 320, "Natural (Southern)" },
            { 330, "Natural (Western)" },
            { 340, "Natural (Western)" },
            { 410, "Natural (Southern)" },
            { 420, "Natural (Western)" }
        };

        #region instance vars
        /// <summary>
        /// Value read from the config file at startup; it only seeds the checkbox, which is read
        /// directly afterwards.
        /// </summary>
        private bool _useMetricInitial = false;
        /// <summary>
        /// Keeps the invalid-fuelbed message to a single showing for the lifetime of the window.
        /// </summary>
        private bool _fbErrorsShown = false;
        /// <summary>
        /// Set from the editor window each time RunFuelbedEditor finishes and written out again in
        /// SaveAppConfiguration; it stays null until the editor has been run.
        /// </summary>
        private string _fbeditorWindowDimensions;
        private Tuple<string, string, string> _fftVersion;

        // Collections
        private ObservableCollection<BurnUnit> _burnUnits;
        /// <summary>
        /// The unit being edited. It is replaced on load, on new unit and on reread from file, and
        /// the constructor sets it to an empty BurnUnit, so later code can read UnitName and
        /// Changed without a null check.
        /// </summary>
        private BurnUnit _currentBurnUnit;
        /// <summary>
        /// Owns the full set of fuelbeds (FilterableFBs), their IDs and the invalid-file list;
        /// filtering always starts from this full set.
        /// </summary>
        private ActOnFilterable _creator;
        /// <summary>
        /// Whatever the matching list shows: either the full collection from _creator itself or a
        /// new filtered collection built from it.
        /// </summary>
        private ObservableCollection<FBFilterable> _filteredFuelbeds;
        /// <summary>
        /// FBSort.Sort returns a collection that is reassigned here, so every change is followed by
        /// lbSelectedFuelbeds_CollectionChanged, which rebinds the list box.
        /// </summary>
        private ObservableCollection<FBFilterable> _selectedFuelbeds; // all selected fuelbeds, some times across multiple burn units

        // Filters
        private SelectorConstants _filterConstants;
        /// <summary>
        /// Pairs each filter combo box with the FBFilterable property name that ApplyFilter reads
        /// by reflection. It is null until the constructor builds it, and FiltersChanged and
        /// SetFilterBoxesDefault test for that.
        /// </summary>
        private List<ComboAndFilterKey> _cbAll;
        // Keeps track of which boxes have an applied filter
        private Dictionary<ComboBox, bool> _filterStatus;
        #endregion



        #region initialization
        /// <summary>
        /// The order matters. _creator must exist before SetFilterBoxesDefault reads its
        /// collection, and _cbAll is built after that call, so the call skips its reset loop and
        /// any early SelectionChanged returns at the null check in FiltersChanged.
        /// </summary>
        public FuelbedSelector()
        {
            InitializeComponent();

            // Runs before any data is loaded, so the window opens at its saved size and position.
            SetWindowLocation();

            _creator = new ActOnFilterable(GetFuelbedDirectories());
            _filteredFuelbeds = _creator.FilterableFBs;
            lbMatchingFuelbeds.ItemsSource = _filteredFuelbeds;
            // No filter is active yet, so the count is the whole reference set.
            UpdateFuelbedCount(_creator.FilterableFBs.Count);

            _selectedFuelbeds = new ObservableCollection<FBFilterable>();
            lbSelectedFuelbeds.ItemsSource = _selectedFuelbeds;

            _filterConstants = new SelectorConstants();

            SetFilterBoxesDefault();
            _cbAll = new List<ComboAndFilterKey>
            {
                new ComboAndFilterKey(cboEcoregion, "Ecoregion"),
                new ComboAndFilterKey(cboVegetationForm, "VegetationForm"),
                new ComboAndFilterKey(cboCoverType, "CoverType"),
                new ComboAndFilterKey(cboChangeAgent, "ChangeAgent"),
                new ComboAndFilterKey(cboStructuralClass, "StructuralClass")
            };
            // All five filters start off; AreFuelbedsFiltered reads these flags.
            _filterStatus = new Dictionary<ComboBox, bool>();
            foreach (ComboAndFilterKey cb in _cbAll)
            {
                _filterStatus.Add(cb.CB, false);
            }

            _useMetricInitial = InitUseMetric();
            chkUseMetric.IsChecked = _useMetricInitial;

            // The three parts of the embedded version are shown joined by dots in the version
            // label.
            _fftVersion = WindowUtils.ReadEmbeddedVersion();
            lblVersion.Content = String.Format("Version: {0}.{1}.{2}", _fftVersion.Item1, _fftVersion.Item2, _fftVersion.Item3);

            // _burnUnits must exist before loadBurnUnits clears it, and _currentBurnUnit gives
            // updateLabels and the Changed checks an object before any unit is chosen.
            _burnUnits = new ObservableCollection<BurnUnit>();
            _currentBurnUnit = new BurnUnit();
            loadBurnUnits();

            DoDebugActions();
        }

        private void DoDebugActions()
        {
        }

        /// <summary>
        /// Returns the base fuelbed folder first and the user fuelbed folder second, both under the
        /// program root; ActOnFilterable loads from both.
        /// </summary>
        private List<string> GetFuelbedDirectories()
        {
            return new List<string>
            {
                System.IO.Path.Combine(((App)Application.Current).FFTRootDirectory, Constants.FUELBED_DIR),
                System.IO.Path.Combine(((App)Application.Current).FFTRootDirectory, Constants.FUELBED_DIR_USER)
            };
        }

        /// <summary>
        /// The config value has the form "left,top,width,height", written by SaveAppConfiguration,
        /// and at least four comma-separated parts are expected. An empty value falls back to
        /// WindowUtils' sizing with the argument 90.
        /// </summary>
        private void SetWindowLocation()
        {
            string fbselectorDimensions = WindowUtils.GetAppConfigElement(Constants.CONFIG_FBSELECTOR_DIMENSIONS);
            if (0 < fbselectorDimensions.Length)
            {
                string[] dims = fbselectorDimensions.Split(',');
                WindowUtils.SetWindowStartupPosSize(this, dims[0], dims[1], dims[2], dims[3]);
            }
            else
            {
                WindowUtils.SetWindowStartupPosSize(this, 90);
            }
        }

        /// <summary>
        /// Saves three entries: the metric flag as "1" or "0", this window's bounds and the
        /// editor's bounds. InvariantCulture keeps '.' as the decimal mark, so commas only separate
        /// fields, which SetWindowLocation's Split(',') depends on.
        /// </summary>
        private void SaveAppConfiguration(bool useMetric)
        {
            List<Tuple<string, string>> configuration = new List<Tuple<string, string>>();
            configuration.Add(Tuple.Create(Constants.CONFIG_USEMETRIC, useMetric ? "1" : "0"));

            string selectorDimensions;
            if (WindowState == WindowState.Maximized)
            {
                // A maximized window is stored as the origin plus the primary screen size rather
                // than its restore bounds, so the next start covers the screen.
                selectorDimensions = String.Format(CultureInfo.InvariantCulture, "0,0,{0},{1}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
            }
            else
            {
                selectorDimensions = String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Width, Height);
            }
            configuration.Add(Tuple.Create(Constants.CONFIG_FBSELECTOR_DIMENSIONS, selectorDimensions));
            configuration.Add(Tuple.Create(Constants.CONFIG_FBEDITOR_DIMENSIONS, _fbeditorWindowDimensions));
            WindowUtils.SaveConfigElements(configuration);
        }

        /// <summary>
        /// Reads the element named by CONFIG_USEMETRIC under the root of the config file. Only the
        /// exact text "1" gives true; a missing file or element gives false.
        /// </summary>
        private bool InitUseMetric()
        {
            bool useMetric = false;
            if (File.Exists(Constants.CONFIG_FILE))
            {
                XDocument doc = XDocument.Load(Constants.CONFIG_FILE);
                XElement root = doc.Root;
                XElement elemUseMetric = root.XPathSelectElement(Constants.CONFIG_USEMETRIC);
                useMetric = (null != elemUseMetric) && ("1".Equals(elemUseMetric.Value));
            }
            return useMetric;
        }

        /// <summary>
        /// Same lookup as InitUseMetric but for the editor's saved bounds. It returns an empty
        /// string when the file or element is absent, and the string is passed to FBEditor.
        /// </summary>
        private string GetFBEditorWindowParameter()
        {
            string fbeditorDimensions = "";
            if (File.Exists(Constants.CONFIG_FILE))
            {
                XDocument doc = XDocument.Load(Constants.CONFIG_FILE);
                XElement root = doc.Root;
                XElement elemFBEditorDimensions = root.XPathSelectElement(Constants.CONFIG_FBEDITOR_DIMENSIONS);
                if (elemFBEditorDimensions != null)
                {
                    fbeditorDimensions = elemFBEditorDimensions.Value;
                }
            }
            return fbeditorDimensions;
        }
        #endregion

        // This method is used to fill filter boxes initially and when
        //  filters are cleared by the 'Clear Filters' button.
        private void SetFilterBoxesDefault()
        {
            // Restores the full option lists, replacing any reduced lists that SetFilterBoxes put
            // in place.
            cboEcoregion.ItemsSource = _filterConstants.Ecoregion;
            cboVegetationForm.ItemsSource = _filterConstants.VegForm;
            cboStructuralClass.ItemsSource = _filterConstants.StructuralClass;
            cboCoverType.ItemsSource = _filterConstants.CoverType;
            cboChangeAgent.ItemsSource = _filterConstants.ChangeAgent;
            // _cbAll is null on the constructor's call, so the selection reset is skipped there.
            if (_cbAll != null)
            {
                foreach (ComboAndFilterKey cb in _cbAll)
                {
                    cb.CB.SelectedIndex = -1;
                }
            }

            // Points the matching list at _creator's own collection, not a copy, so later
            // additions to it appear without rebinding.
            _filteredFuelbeds = _creator.FilterableFBs;
            lbMatchingFuelbeds.ItemsSource = _filteredFuelbeds;
            UpdateFuelbedCount(_creator.FilterableFBs.Count);
        }

        /// <summary>
        /// Only boxes with nothing selected get the reduced option lists; a box with a selection
        /// keeps its list so the chosen item stays in it. reducedFilters must hold every FilterKey
        /// in _cbAll, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void SetFilterBoxes(Dictionary<string, ObservableCollection<KV>> reducedFilters)
        {
            object item;
            foreach (ComboAndFilterKey cb in _cbAll)
            {
                item = cb.CB.SelectedItem;
                if (item == null)
                {
                    cb.CB.ItemsSource = reducedFilters[cb.FilterKey];
                }
            }
        }

        #region FuelbedSelector
        /// <summary>
        /// Not an event handler: it is called after every change to _selectedFuelbeds and rebinds
        /// the list because FBSort.Sort returns a new collection. Clearing the matching list's
        /// selection stops a later click from adding the same fuelbeds again.
        /// </summary>
        private void lbSelectedFuelbeds_CollectionChanged()
        {
            bool activeFuelbeds = lbSelectedFuelbeds.Items.Count > 0;

            cmdEditFuelbeds.IsEnabled = activeFuelbeds;
            cmdSaveBurnUnit.IsEnabled = activeFuelbeds;

            lbSelectedFuelbeds.ItemsSource = _selectedFuelbeds;
            lbMatchingFuelbeds.SelectedIndex = -1;

            updateLabels();
        }
        #endregion


        #region Burn Unit

        /// <summary>
        /// Rescans recursively for *.bu files under the user files folder of the executable's base
        /// directory, not FFTRootDirectory. Every file found is parsed into a BurnUnit in the order
        /// FindFiles returns them, and a null result leaves the list empty.
        /// </summary>
        public void loadBurnUnits()
        {
            _burnUnits.Clear();
            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            string[] files = WindowUtils.FindFiles(System.IO.Path.Combine(di.FullName, Constants.USERFILES_DIR), "*.bu", SearchOption.AllDirectories);
            if (null != files)
            {
                foreach (string f in files)
                {
                    _burnUnits.Add(BurnUnit.ReadBurnUnitFile(f));
                }
            }

            lbBurnUnits.ItemsSource = _burnUnits;
            lbBurnUnits.SelectedIndex = -1;
        }

        #endregion // Burn Unit

        #region Methods

        // This removes the selected fuelbeds from the pool of selected fuelbeds, as well as
        //  makes sure to remove the selected fuelbeds from the actual burn unit & display the correct
        //  updated units.
        private void RemoveSelectedFuelbeds()
        {
            // With nothing selected there is nothing to remove, and neither the unit nor its
            // Changed flag is touched.
            if (0 != lbSelectedFuelbeds.SelectedItems.Count)
            {

                // The selection is copied first because removing items from _selectedFuelbeds
                // changes SelectedItems while it is being enumerated.
                List<FBFilterable> removeThese = new List<FBFilterable>();
                FBFilterable d;
                foreach (var want in lbSelectedFuelbeds.SelectedItems)
                {
                    d = want as FBFilterable;
                    removeThese.Add(d);
                }

                // Dictionary keys are fuelbed file names, which match FBFilterable.FileName.
                Dictionary<string, FuelbedProperties> fuelbeds = new Dictionary<string, FuelbedProperties>(_currentBurnUnit.Fuelbeds);

                foreach (FBFilterable f in removeThese)
                {
                    _selectedFuelbeds.Remove(f);
                    SetColorDefault(f.FileName);
                    fuelbeds.Remove(f.FileName); // should not modify enumerable, hence a copy
                }
                _currentBurnUnit.Fuelbeds = fuelbeds;
                // Marks the unit so that switching away or starting a new unit asks to save.
                _currentBurnUnit.Changed = true;
                _selectedFuelbeds = FBSort.Sort(_selectedFuelbeds);
                lbSelectedFuelbeds_CollectionChanged();
            }
        }

        // This method clears the fuelbeds selected for the selected burn unit
        private void ClearChosenFuelbeds()
        {
            // Snapshots the items because removing from the source collection while enumerating it
            // would throw. This overload does not touch the unit's dictionary and does not rebind
            // the list.
            List<FBFilterable> wantThese = new List<FBFilterable>();
            FBFilterable c;
            foreach (var want in lbSelectedFuelbeds.Items)
            {
                c = want as FBFilterable;
                wantThese.Add(c);
            }

            foreach (var want in wantThese)
            {
                // First throws InvalidOperationException unless every listed fuelbed has an entry
                // with the same Name in the full collection.
                _creator.FilterableFBs.First(x => want.Name == x.Name).Color = FBFilterable.ColorDefault;
                _selectedFuelbeds.Remove(want);
            }
        }

        /// <summary>
        /// Removes by file name, but only names found in _filteredFuelbeds are affected.
        /// RunFuelbedEditor is called after SetFilterBoxesDefault, so there _filteredFuelbeds is
        /// the full set.
        /// </summary>
        private void ClearChosenFuelbeds(List<string> removeThese)
        {
            FBFilterable fb;
            foreach (string filename in removeThese)
            {
                fb = _filteredFuelbeds.FirstOrDefault(x => x.FileName == filename);
                if (null != fb)
                {
                    fb.Color = FBFilterable.ColorDefault;
                    _selectedFuelbeds.Remove(fb);
                }
            }
            _selectedFuelbeds = FBSort.Sort(_selectedFuelbeds);
            lbSelectedFuelbeds_CollectionChanged();
        }

        private void makeNewUnit()
        {
            // The default is No, so when nothing is listed or the unit is unchanged the reset goes
            // ahead without a prompt. Yes saves and then resets, No discards, and Cancel keeps
            // everything.
            MessageBoxResult userChoice = MessageBoxResult.No;

            if (lbSelectedFuelbeds.Items.Count > 0 && _currentBurnUnit.Changed)
            {
                string messageBoxText = string.Format("Do you want to save changes to \"{0}\"?", _currentBurnUnit.UnitName);
                userChoice = MessageBox.Show(messageBoxText, "Save unit?", System.Windows.MessageBoxButton.YesNoCancel);

                if (userChoice == MessageBoxResult.Yes)
                    loadSaveBurnUnitForm();
            }

            if (userChoice != MessageBoxResult.Cancel)
            {
                // Uncolors and empties the selected list before the new empty unit replaces the
                // old one.
                ClearChosenFuelbeds();
                _currentBurnUnit = new BurnUnit();
                // A save above selects the saved unit; the new unit is shown with none selected.
                lbBurnUnits.SelectedIndex = -1;
                updateLabels();
            }
        }

        /// <summary>
        /// Refreshes the selected-list label, the window title and the button states from
        /// _currentBurnUnit and the list count. UnitName must not be null, since its Length is
        /// read.
        /// </summary>
        public void updateLabels()
        {
            // Info above the course to fuelbed list boxes
            lblSelectedFuelbeds.Content = _currentBurnUnit.UnitName.Length > 0
                                            ? String.Format("{0}'s fuelbeds: {1}", 
                                                                WindowUtils.UppercaseFirst(_currentBurnUnit.UnitName), 
                                                                _selectedFuelbeds.Count)
                                            : String.Format("Selected fuelbeds: {0}", _selectedFuelbeds.Count);
            // An unnamed unit gives a title ending in the separator alone.
            this.Title = " Fuelbed Selector -- " + _currentBurnUnit.UnitName;

            // Clear, save, and edit buttons dependant on selected fuelbeds
            cmdDeleteUnit.IsEnabled = _currentBurnUnit != null && _currentBurnUnit.Filename != null;
            // Delete needs a file on disk, while save and edit only need at least one listed
            // fuelbed.
            cmdSaveBurnUnit.IsEnabled = lbSelectedFuelbeds.Items.Count > 0;
            cmdEditFuelbeds.IsEnabled = lbSelectedFuelbeds.Items.Count > 0;
        }

        // This method adds the fuelbeds contents from the selected burn unit, using the 
        //  fuelbed number to sort through the available fuelbeds
        private void AddContentsOfCurrentlySelectedBurnUnit()
        {
            // A selected index of -1 means no unit is chosen, as after a new unit or a
            // deselection, so nothing loads.
            if (-1 != lbBurnUnits.SelectedIndex)
            {
                // The filters are reset first so _filteredFuelbeds is the full set; otherwise
                // fuelbeds hidden by a filter would be reported as missing.
                SetFilterBoxesDefault();
                List<string> nonexistent = new List<string>();
                // Clears the previous unit's list and colors before the selected unit becomes
                // current.
                ClearChosenFuelbeds();

                _currentBurnUnit = lbBurnUnits.SelectedItem as BurnUnit;

                List<FBFilterable> addThese = new List<FBFilterable>();
                FBFilterable fb;
                // Each entry is matched by fuelbed number (ID), not by its file-name key, and the
                // key is what gets reported when no match exists. For example, a unit with three
                // entries, one of whose numbers is absent, lists that entry's key in the message
                // and adds the other two.
                foreach (var fuelbed in _currentBurnUnit.Fuelbeds)
                {
                    string fbNum = fuelbed.Value.fuelbedNumber;
                    fb = _filteredFuelbeds.FirstOrDefault(x => x.ID == fbNum);
                    if (null != fb)
                    {
                        addThese.Add(fb);
                    }
                    else
                    {
                        nonexistent.Add(fuelbed.Key);
                    }
                }

                if (nonexistent.Count > 0)
                {
                    string listOfMissing = "Error: The following fuelbed files are not present.\n\n";
                    foreach (string f in nonexistent)
                    {
                        listOfMissing += string.Format("    {0}   \n", f);
                    }

                    MsgBox mbox = new MsgBox("Invalid burn unit: missing fuelbed files", listOfMissing);
                    mbox.Show();
                }
                // addToUnit is false because these entries already exist in the unit's dictionary;
                // adding them again would also set Changed.
                AddFuelbedsToSelected(addThese, false);

                updateLabels();
            }
        }

        // This method calls AddContentsOfCurrentlySelectedBurnUnit when the 
        //  selected burn unit is changed
        private void loadBurnUnitFBs(bool noPriorSelection)
        {
            // A first selection, or leaving an unchanged unit, loads the new selection directly
            // with no prompt.
            if (noPriorSelection || !_currentBurnUnit.Changed)
            {
                AddContentsOfCurrentlySelectedBurnUnit();
                return;
            }

            // The changed unit selected again, after Cancel below, keeps its edits and has
            // nothing to load.
            if (lbBurnUnits.SelectedItem == _currentBurnUnit)
            {
                return;
            }

            MessageBoxResult result = MessageBoxResult.No;
            // The newly clicked unit (null for none), which a save below deselects.
            object clicked = lbBurnUnits.SelectedItem;
            // The save prompt only appears when fuelbeds are listed; otherwise result stays No and
            // the unsaved edits are dropped below.
            if (lbSelectedFuelbeds.Items.Count > 0)
            {
                result = MessageBox.Show(String.Format("Do you want to save changes to \"{0}\"?", _currentBurnUnit.UnitName), 
                                            "Save unit?", MessageBoxButton.YesNoCancel);
                if (MessageBoxResult.Yes == result)
                    loadSaveBurnUnitForm();
            }

            // Cancel keeps the current unit and its edits, and selects it again.
            if (MessageBoxResult.Cancel == result)
            {
                // Setting SelectedItem raises SelectionChanged again, and that call stops at the
                // same-unit check above.
                lbBurnUnits.SelectedItem = _currentBurnUnit;
                return;
            }

            // A unit left unsaved is reread from its file so its unsaved in-memory edits are
            // dropped. The reloaded copy is appended, so it moves to the end of the list.
            if (_currentBurnUnit.Changed)
            {
                string filename = _currentBurnUnit.Filename;
                _burnUnits.Remove(_currentBurnUnit);
                _currentBurnUnit = BurnUnit.ReadBurnUnitFile(filename);
                _burnUnits.Add(_currentBurnUnit);
            }
            // A save selects the saved unit; selecting the clicked one again loads it through
            // this handler. Otherwise the clicked unit is still selected and loads here.
            if (clicked != lbBurnUnits.SelectedItem)
            {
                lbBurnUnits.SelectedItem = clicked;
                return;
            }
            AddContentsOfCurrentlySelectedBurnUnit();
            updateLabels();
        }

        /// <summary>
        /// Returns unit file names without folder or extension; they are passed to BurnUnitForm and
        /// EVForm.
        /// </summary>
        private List<string> GetExistingBurnUnitFilenames()
        {
            return _burnUnits.Select(x => Path.GetFileNameWithoutExtension(x.Filename)).ToList();
        }

        /// <summary>
        /// Opens the save form only when at least one fuelbed is listed. The original file name is
        /// captured before the dialog because the form can change _currentBurnUnit.Filename, which
        /// is how a rename is detected.
        /// </summary>
        private void loadSaveBurnUnitForm()
        {
            if (lbSelectedFuelbeds.Items.Count > 0)
            {
                bool useMetric = chkUseMetric.IsChecked ?? false;
                SetFilterBoxesDefault();
                string originalFilename = _currentBurnUnit.Filename;
                List<string> burnunits = GetExistingBurnUnitFilenames();
                BurnUnitForm BUF = new BurnUnitForm(_currentBurnUnit, burnunits, useMetric);
                try
                {
                    BUF.Owner = this;
                    if (BUF.ShowDialog() ?? false)
                    {
                        // The saved unit is reread from disk and appended. Selecting the reread
                        // copy raises lbBurnUnits_SelectionChanged, which goes through
                        // loadBurnUnitFBs.
                        string filename = _currentBurnUnit.Filename;
                        _burnUnits.Remove(_currentBurnUnit);
                        _burnUnits.Add(BurnUnit.ReadBurnUnitFile(filename));
                        lbBurnUnits.SelectedIndex = _burnUnits.IndexOf(_burnUnits.FirstOrDefault(x => x.Filename == filename));
                        updateLabels();
                        // Windows file names ignore case, so a rename by case alone names the
                        // file just written.
                        if (null != originalFilename && !String.Equals(originalFilename, filename, StringComparison.OrdinalIgnoreCase))
                        {
                            // The old file is only deleted once the new one exists. For example,
                            // renaming "a.bu" to "b.bu" deletes "a.bu", while "A.bu" to "a.bu"
                            // compares equal and deletes nothing.
                            if (File.Exists(filename))
                            {
                                File.Delete(originalFilename);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    WindowUtils.FFTHandleException("BurnUnitForm exception", ex);
                }
            }
        }

        /// <summary>
        /// Collects FileName from each list item; every item must be an FBFilterable.
        /// </summary>
        private List<string> GetFuelbedsFromSelected(ItemCollection items)
        {
            List<string> filenames = new List<string>();
            foreach (object filename in items)
            {
                filenames.Add((filename as FBFilterable).FileName);
            }
            return filenames;
        }

        /// <summary>
        /// Builds the file name for a copy with a new generated number, padded to at least two
        /// digits ("3" becomes "03", "123" stays "123"). A name already ending in separator, digits
        /// and ".xml" has its trailing number swapped and keeps its folder. Any other name gets the
        /// separator and number appended and is placed in the user fuelbed folder under the current
        /// directory.
        /// </summary>
        private string GetCopiedFuelbedName(string currentName, string newFBNumber)
        {
            string fbFilename = "";
            string sepChar = string.Format("{0}", FuelbedNumber.GetSepChar());
            if (Regex.IsMatch(currentName, string.Format(".+{0}\\d+.xml$", sepChar)))
            {
                // For "x<sep>4<sep>07.xml" only the last separator is used, giving "x<sep>4<sep>"
                // followed by the new number.
                int lastSepChar = currentName.LastIndexOf(sepChar);
                fbFilename = string.Format("{0}{1}{2}.xml", 
                                            currentName.Substring(0, lastSepChar),  //{0}
                                            sepChar,                                //{1}
                                            newFBNumber.PadLeft(2, '0'));           //{2}
            }
            else
            {
                string componentFilename = string.Format("{0}{1}{2}.xml",
                                                            Path.GetFileNameWithoutExtension(currentName),  //{0}
                                                            sepChar,                                        //{1}
                                                            newFBNumber.PadLeft(2, '0'));                   //{2}
                fbFilename = string.Format("{0}\\{1}\\{2}", 
                                            Directory.GetCurrentDirectory(),    //{0}
                                            Constants.FUELBED_DIR_USER,         //{1}
                                            componentFilename);                 //{2}
            }
            return fbFilename;
        }

        private bool AreFuelbedsFiltered()
        {
            // True when any of the five filter flags is set.
            return _filterStatus.Any(x => x.Value);
        }

        #region Fuelbed File Methods
        /// <summary>
        /// Returns user fuelbed paths with the first FFTRootDirectory.Length characters cut off,
        /// which makes them relative to the root. MakeFBCopy passes this set to its dialog, and the
        /// dialog's result is rejoined to the root.
        /// </summary>
        private HashSet<string> GetExistingFuelbedFilenames()
        {
            HashSet<string> existing = new HashSet<string>();
            string rootUserfiles = System.IO.Path.Combine(((App)Application.Current).FFTRootDirectory, Constants.FUELBED_DIR_USER);
            int fftRootDirectoryLength = ((App)Application.Current).FFTRootDirectory.Length;
            string[] userfiles = WindowUtils.FindFiles(rootUserfiles, "*.xml", SearchOption.AllDirectories);
            string suffix;
            foreach (string userfile in userfiles)
            {
                suffix = userfile.Substring(fftRootDirectoryLength);
                existing.Add(suffix);
            }
            return existing;
        }

        /// <summary>
        /// One Fuelbed model is read once and rewritten for each copy, so every copy has the base
        /// file's content with its own number and file name.
        /// </summary>
        private void CopyFuelbedXXTimes(int numCopies, string filename)
        {
            // Set up
            List<FBFilterable> newFiles = new List<FBFilterable>();

            // Read the fuelbed to copy
            Fuelbed baseModel = new Fuelbed(filename);
            baseModel.ReadFile();
            // The fuelbed number is read by its element path within the file.
            string baseFuelbedNumber = baseModel["/FCCS_file/fuelbed_number"];

            // Get ID existing
            HashSet<string> IDsExisting = _creator.FuelbedIDs;

            // Save base file 'numCopies' times
            for (int i = 0; i < numCopies; ++i)
            {
                // Each new composite number is added to IDsExisting, so the next GetFbNumber call
                // sees it and picks a different one.
                FuelbedNumber fbNumberNext = EditorUtils.GetFbNumber(baseFuelbedNumber, IDsExisting);

                // Add new fuelbed number to HashSet of existing fuelbeds
                IDsExisting.Add(fbNumberNext.GetComposite());

                // Save new fuelbed context model
                baseModel["/FCCS_file/fuelbed_number"] = fbNumberNext.GetComposite();
                // The generated part of the number goes into the file name, while the composite
                // number goes into the file's content.
                baseModel.FuelbedFileName = GetCopiedFuelbedName(filename, fbNumberNext.GetGenerated());
                baseModel.WriteFile();

                // Update data structures
                newFiles.Add(ActOnFilterable.CreateFilterableFromFilename(baseModel.FuelbedFileName));
            }

            // The copies join the reference list (still filtered, if filters are on) and then the
            // selected list and the unit, since addToUnit is true.
            AddToFuelbedCollection(newFiles);
            AddFuelbedsToSelected(newFiles, true);
        }

        /// <summary>
        /// Registers the new fuelbeds with _creator. With any filter on, all five filters are
        /// reapplied to a copy of the full set; an unset box returns its input unchanged, so the
        /// fixed order gives the same result as FiltersChanged.
        /// </summary>
        private void AddToFuelbedCollection(List<FBFilterable> newFiles)
        {
            _filteredFuelbeds = _creator.AddFilterableToCollection(newFiles);
            if (AreFuelbedsFiltered())
            {
                ObservableCollection<FBFilterable> newFilterableFuelbedCollection = new ObservableCollection<FBFilterable>(_creator.FilterableFBs);
                newFilterableFuelbedCollection = ApplyFilter(newFilterableFuelbedCollection, cboEcoregion, "Ecoregion");
                newFilterableFuelbedCollection = ApplyFilter(newFilterableFuelbedCollection, cboVegetationForm, "VegetationForm");
                newFilterableFuelbedCollection = ApplyFilter(newFilterableFuelbedCollection, cboCoverType, "CoverType");
                newFilterableFuelbedCollection = ApplyFilter(newFilterableFuelbedCollection, cboStructuralClass, "StructuralClass");
                _filteredFuelbeds = ApplyFilter(newFilterableFuelbedCollection, cboChangeAgent, "ChangeAgent");
            }
            UpdateFuelbedCount(_filteredFuelbeds.Count);
            lbMatchingFuelbeds.ItemsSource = _filteredFuelbeds;
        }
        #endregion

        #region uploadbtn
        private OpenFileDialog InitOpenFileDialog(OpenFileDialog openFileDialog)
        {
            // Reset clears what a previous use left behind, since the upload handler reinitializes
            // the same dialog after each rejected pick.
            openFileDialog.Reset();
            openFileDialog.Multiselect = true;
            openFileDialog.DefaultExt = ".xml";
            openFileDialog.Filter = "(*.xml, *.lf) | *.xml;*.lf";
            openFileDialog.InitialDirectory = PATH_TO_USERFILES;
            openFileDialog.Title = "Browse to fuelbeds";
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            return openFileDialog;
        }

        /// <summary>
        /// Only acts when exactly one fuelbed is selected. A new number is reserved before the
        /// dialog opens, and the dialog gets the root-relative names of existing user files.
        /// </summary>
        private void MakeFBCopy(object sender, RoutedEventArgs e)
        {
            ListBox fuelbedList = lbMatchingFuelbeds;
            if (1 == fuelbedList.SelectedItems.Count)
            {
                List<FBFilterable> newFiles = new List<FBFilterable>();

                string filenameSelected = (fuelbedList.SelectedItems[0] as FBFilterable).FileName;
                Fuelbed baseModel = new Fuelbed(filenameSelected);
                baseModel.ReadFile();
                string baseFuelbedNumber = baseModel["/FCCS_file/fuelbed_number"];

                // Get ID existing
                HashSet<string> IDsExisting = _creator.FuelbedIDs;
                HashSet<string> existingFilenames = GetExistingFuelbedFilenames();

                FuelbedNumber fbNumberNext = EditorUtils.GetFbNumber(baseFuelbedNumber, IDsExisting);
                IDsExisting.Add(fbNumberNext.GetComposite());
                baseModel["/FCCS_file/fuelbed_number"] = fbNumberNext.GetComposite();

                MakeFBCopy dlg = new MakeFBCopy(Path.GetFileName(filenameSelected), baseModel.FuelbedDescriptiveName, existingFilenames);
                dlg.ShowDialog();

                // On cancel newFiles stays empty, so the two calls below add nothing to the
                // selected list.
                if (dlg.DialogResult.Value)
                {
                    // The dialog's name is relative to the program's root; fuelbeds are keyed by full path.
                    baseModel.FuelbedFileName = Path.Combine(((App)Application.Current).FFTRootDirectory, dlg.Filename);
                    baseModel.FuelbedDescriptiveName = dlg.Description;
                    baseModel.WriteFile();
                    newFiles.Add(ActOnFilterable.CreateFilterableFromFilename(baseModel.FuelbedFileName));
                }

                AddToFuelbedCollection(newFiles);
                AddFuelbedsToSelected(newFiles, true);
            }
        }

        /// <summary>
        /// The clicked menu item sets the copy count (1, 2, 3 or 5); any other sender leaves 0, and
        /// no copies are written.
        /// </summary>
        private void MakeCopiesFB(object sender, RoutedEventArgs e)
        {
            ListBox fuelbedList = lbMatchingFuelbeds;
            if (1 == fuelbedList.SelectedItems.Count)
            {
                int i = 0;
                MenuItem mi = sender as MenuItem;
                if (mi1Copies == mi)
                {
                    i = 1;
                }
                else if (mi2Copies == mi)
                {
                    i = 2;
                }
                else if (mi3Copies == mi)
                {
                    i = 3;
                }
                else if (mi5Copies == mi)
                {
                    i = 5;
                }

                // A name starting with the user files folder is taken as relative to the root, a
                // name containing it elsewhere is used as written, and any other fuelbed is taken
                // from the base fuelbed folder by its bare file name.
                if ((fuelbedList.SelectedItems[0] as FBFilterable).FileName.StartsWith(Constants.USERFILES_DIR))
                {
                    CopyFuelbedXXTimes(i, Path.Combine(((App)Application.Current).FFTRootDirectory, (fuelbedList.SelectedItems[0] as FBFilterable).FileName));
                }
                else if ((fuelbedList.SelectedItems[0] as FBFilterable).FileName.Contains(Constants.USERFILES_DIR))
                {
                    CopyFuelbedXXTimes(i, (fuelbedList.SelectedItems[0] as FBFilterable).FileName);
                }
                else
                {
                    CopyFuelbedXXTimes(i, System.IO.Path.Combine(PATH_TO_FUELBEDS, Path.GetFileName((fuelbedList.SelectedItems[0] as FBFilterable).FileName)));
                }
            }
        }
        #endregion
        #endregion



        /// <summary>
        /// Opens the fuelbed editor on the selected files, then rebuilds the unit's dictionary from
        /// the editor's results, carrying over each fuelbed's percent and treatment by list
        /// position.
        /// </summary>
        private void RunFuelbedEditor()
        {
            bool useMetric = chkUseMetric.IsChecked ?? false;

            // With add/remove & reinit of fbeditor, keep a list of all filenames so both the filename list used for
            // editor and the list of fuelbedproperties used for the BU file will be in sync
            List<Tuple<string, FuelbedProperties>> beforeEditing = new List<Tuple<string, FuelbedProperties>>();
            Dictionary<string, FuelbedProperties> fuelbeds = _currentBurnUnit.Fuelbeds;
            KeyValuePair<string, FuelbedProperties> kvp;
            foreach (FBFilterable item in _selectedFuelbeds)
            {
                // Needs every selected fuelbed's ID to appear in the unit's dictionary, or First
                // throws. beforeEditing follows _selectedFuelbeds' order, which is the same order
                // the editor receives.
                kvp = fuelbeds.First(x => x.Value.fuelbedNumber == item.ID);
                beforeEditing.Add(new Tuple<string, FuelbedProperties>(item.FileName, kvp.Value));
            }

            // FuelbedEditor will modify the fuelbed files, so one needs to re-add to all observable collections
            FBEditor fbeditor = new FBEditor(GetFuelbedsFromSelected(lbSelectedFuelbeds.Items), useMetric, _creator.FuelbedIDs, GetFBEditorWindowParameter());
            try
            {
                fbeditor.Owner = this;
                fbeditor.ShowDialog();

                // The editor's bounds are saved here and again on window close.
                _fbeditorWindowDimensions = fbeditor.GetWindowDimensions();
                WindowUtils.SaveConfigElement(Constants.CONFIG_FBEDITOR_DIMENSIONS, _fbeditorWindowDimensions);
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("Exception in fuelbed editor", ex);
            }

            // This is the updated list from the FBEditor; it is also in the same order as the beforeEditing list
            try
            {
                // This runs even if the editor threw above, and any failure while rebuilding is
                // reported by the catch below.
                List<FuelbedFilterRow> afterEditing = fbeditor.GetFilenameMap();

                // This builds a new fuelbeds dictionary based on the results of the FB editor
                Dictionary<string, FuelbedProperties> tempDict = new Dictionary<string, FuelbedProperties>();
                List<int> differentIndices = new List<int>();
                for (int i = 0; i < afterEditing.Count; i++)
                {
                    // These constructor values are placeholders; the number, percent and treatment
                    // are all overwritten below.
                    FuelbedProperties fp = new FuelbedProperties("", "Natural (Western)", "0.000");
                    fp.fuelbedNumber = afterEditing[i].fuelbed_number;
                    fp.percentOfUnit = beforeEditing[i].Item2.percentOfUnit;
                    fp.treatmentType = beforeEditing[i].Item2.treatmentType;
                    // Add throws on a repeated file name, which is why AddFuelbedsToSelected keeps
                    // duplicates out of the list.
                    tempDict.Add(afterEditing[i].filename, fp);
                    // A changed file name at the same position means the editor saved that fuelbed
                    // under a new name.
                    if (beforeEditing[i].Item1 != afterEditing[i].filename)
                    {
                        differentIndices.Add(i);
                    }
                }

                _currentBurnUnit.Fuelbeds = tempDict;
                // A unit that has never been saved has no file, so it is only updated in memory.
                if (null != _currentBurnUnit.Filename)
                {
                    _currentBurnUnit.WriteBurnUnitFile();
                }

                // Add any new fuelbeds to current unit
                List<FBFilterable> changedFuelbeds = new List<FBFilterable>(
                                                            differentIndices.Select(x => afterEditing[x].filename).ToList()
                                                                            .Select(x => ActOnFilterable.CreateFilterableFromFilename(x)));
                // For example, with A and B listed and B saved as C, differentIndices is [1]: C is
                // added and selected, and B is removed from the selected list.
                AddToFuelbedCollection(changedFuelbeds);
                AddFuelbedsToSelected(changedFuelbeds, false);
                ClearChosenFuelbeds(differentIndices.Select(x => beforeEditing[x].Item1).ToList());
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("Exception modifying unit", ex);
            }
        }

        #region filtermethods


        /// <summary>
        /// Opens the next step without a modal loop and hides this window; the EV form is owned by
        /// this window.
        /// </summary>
        private void ShowChooseEV()
        {
            try
            {
                bool useMetric = chkUseMetric.IsChecked ?? false;
                EVForm updateEV = new EVForm(_currentBurnUnit, GetExistingBurnUnitFilenames(), useMetric);
                updateEV.Owner = this;
                updateEV.Show();
                Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("Exception in EVform", ex);
            }
        }

        #region filter
        private void UpdateFuelbedCount(int count)
        {
            lblMatchingFuelbeds.Content = String.Format("Reference fuelbeds: {0}", count);
        }

        /// <summary>
        /// Keeps fuelbeds whose property named propertyName, which must be a List&lt;int&gt;,
        /// contains the selected KV's Value. For example, Ecoregion [240, 310] is kept when 310 is
        /// selected. With no selection the input collection itself is returned, not a copy.
        /// </summary>
        private ObservableCollection<FBFilterable> ApplyFilter(ObservableCollection<FBFilterable> startFrom, ComboBox cb, string propertyName)
        {
            ObservableCollection<FBFilterable> tempFiles = new ObservableCollection<FBFilterable>();
            KeyValueClass item = cb.SelectedItem as KeyValueClass;
            if (null != item)
            {
                KeyValueClass kv = cb.SelectedItem as KeyValueClass;
                foreach (FBFilterable fuelbed in startFrom)
                {
                    List<Int32> prop = (List<Int32>)fuelbed.GetType().GetProperty(propertyName).GetValue(fuelbed, null);
                    if (prop.Contains(kv.Value))
                    {
                        tempFiles.Add(fuelbed);
                    }
                }
            }
            else
            {
                return startFrom;
            }

            return tempFiles;
        }

        /// <summary>
        /// A selection is any index other than -1.
        /// </summary>
        private bool ComboBoxItemSelected(ComboBox cb)
        {
            bool isSelected = true;
            if (-1 == cb.SelectedIndex)
            {
                isSelected = false;
            }
            return isSelected;
        }

        private void clearFilters_Click(object sender, RoutedEventArgs e)
        {
            SetFilterBoxesDefault();
        }

        private void cboEcoregion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each filter handler records whether its box now has a selection and then rebuilds
            // the matching list from all active filters.
            _filterStatus[cboEcoregion] = ComboBoxItemSelected(sender as ComboBox);
            FiltersChanged(sender, e);
        }

        private void cboVegetationForm_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _filterStatus[cboVegetationForm] = ComboBoxItemSelected(sender as ComboBox);
            FiltersChanged(sender, e);
        }

        private void cboCoverType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _filterStatus[cboCoverType] = ComboBoxItemSelected(sender as ComboBox);
            FiltersChanged(sender, e);
        }

        private void cboStructuralClass_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _filterStatus[cboStructuralClass] = ComboBoxItemSelected(sender as ComboBox);
            FiltersChanged(sender, e);
        }

        private void cboChangeAgent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _filterStatus[cboChangeAgent] = ComboBoxItemSelected(sender as ComboBox);
            FiltersChanged(sender, e);
        }

        private void cmdUndoFilterER_Click(object sender, RoutedEventArgs e)
        {
            // Setting SelectedIndex to -1 raises the box's SelectionChanged handler, which
            // rebuilds the list; that handler also recomputes this flag.
            _filterStatus[cboEcoregion] = false;
            cboEcoregion.SelectedIndex = -1;
        }

        private void cmdUndoFilterVF_Click(object sender, RoutedEventArgs e)
        {
            _filterStatus[cboVegetationForm] = false;
            cboVegetationForm.SelectedIndex = -1;
        }

        private void cmdUndoFilterCT_Click(object sender, RoutedEventArgs e)
        {
            _filterStatus[cboCoverType] = false;
            cboCoverType.SelectedIndex = -1;
        }

        private void cmdUndoFilterSC_Click(object sender, RoutedEventArgs e)
        {
            _filterStatus[cboStructuralClass] = false;
            cboStructuralClass.SelectedIndex = -1;
        }

        private void cmdUndoFilterCA_Click(object sender, RoutedEventArgs e)
        {
            _filterStatus[cboChangeAgent] = false;
            cboChangeAgent.SelectedIndex = -1;
        }

        private void FiltersChanged(object sender, SelectionChangedEventArgs e)
        {
            // 'SelectionChanged' fires before 'Loaded', *sigh*
            if (null == _cbAll) { return; }
            // Active filters are chained starting from a copy of the full set, so a fuelbed must
            // match every selected value. For example, with Ecoregion and CoverType set, only
            // fuelbeds matching both remain.
            if (AreFuelbedsFiltered())
            {
                ObservableCollection<FBFilterable> newFilterableFuelbedCollection = new ObservableCollection<FBFilterable>(_creator.FilterableFBs);
                foreach (var filter in _filterStatus)
                {
                    if (filter.Value)
                    {
                        newFilterableFuelbedCollection = ApplyFilter(newFilterableFuelbedCollection, 
                                                                      filter.Key, 
                                                                      _cbAll.Find(x => x.CB == filter.Key).FilterKey);
                    }
                }
                _filteredFuelbeds = newFilterableFuelbedCollection;
                lbMatchingFuelbeds.ItemsSource = _filteredFuelbeds;
                UpdateFuelbedCount(_filteredFuelbeds.Count);
                // Narrows the option lists of the unset boxes to the values present in the current
                // result.
                SetFilterBoxes(_creator.GetReducedFilterSets(_filteredFuelbeds));
            }
            else
            {
                // With every filter off, the full set and full option lists come back.
                SetFilterBoxesDefault();
            }
        }
        #endregion filter

        #endregion

        #region unitselector
        private void AddFuelbedsToSelected()
        {
            // With no selection nothing happens; otherwise the selected items are copied out and
            // added to the list and the unit.
            if (0 < lbMatchingFuelbeds.SelectedItems.Count)
            {
                List<FBFilterable> addThese = new List<FBFilterable>();
                foreach (var newf in lbMatchingFuelbeds.SelectedItems)
                {
                    addThese.Add(newf as FBFilterable);
                }
                AddFuelbedsToSelected(addThese, true);
            }
        }

        /// <summary>
        /// For example, 230 gives "Natural (Southern)", while a code not in the table, including 0
        /// from an empty ecoregion list, gives "Natural (Western)".
        /// </summary>
        private string GetTreatmentTypeFromEcoregion(int ecoId)
        {
            string treatmentType = "Natural (Western)";
            if (_eco2Treatment.ContainsKey(ecoId))
            {
                treatmentType = _eco2Treatment[ecoId];
            }
            return treatmentType;
        }

        private void AddFuelbedsToSelected(List<FBFilterable> addThese, bool addToUnit = false)
        {
            if (0 < addThese.Count)
            {
                // Duplicates are detected by DisplayName, both against fuelbeds already listed and
                // within addThese itself.
                HashSet<string> existingMatchingDisplayName = new HashSet<string>(_selectedFuelbeds.Select(x => x.DisplayName));
                foreach (var want in addThese)
                {
                    // Need to avoid adding dups that will cause FB editor to stop during Save()
                    if (!existingMatchingDisplayName.Contains(want.DisplayName))
                    {
                        _selectedFuelbeds.Add(want);
                        SetColorChosen(want.FileName);
                        existingMatchingDisplayName.Add(want.DisplayName);
                        if (addToUnit)
                        {
                            // A new unit entry starts at percent "0.000", with a treatment taken
                            // from the fuelbed's first ecoregion.
                            string treatmentType = GetTreatmentTypeFromEcoregion(want.Ecoregion.FirstOrDefault());
                            // Dictionary.Add throws if the unit already has this file name as a
                            // key.
                            _currentBurnUnit.Fuelbeds.Add(want.FileName, new FuelbedProperties(want.ID, treatmentType, "0.000"));
                            _currentBurnUnit.Changed = true;
                        }
                    }
                }
                _selectedFuelbeds = FBSort.Sort(_selectedFuelbeds);
                lbSelectedFuelbeds_CollectionChanged();
            }
        }

        private void SetColorDefault(string filename)
        {
            SetColor(filename, FBFilterable.ColorDefault);
        }

        private void SetColorChosen(string filename)
        {
            SetColor(filename, FBFilterable.ColorChosen);
        }
        /// <summary>
        /// Looks in the matching list first and falls back to the full collection, so a fuelbed
        /// hidden by a filter still changes color.
        /// </summary>
        private void SetColor(string filename, string colorToSet)
        {
            FBFilterable fuelbed = _filteredFuelbeds.FirstOrDefault(x => x.FileName == filename);
            if (null != fuelbed)
            {
                fuelbed.Color = colorToSet;
            }
            else
            {
                fuelbed = _creator.FilterableFBs.FirstOrDefault(x => x.FileName == filename);
                if (null != fuelbed)
                {
                    fuelbed.Color = colorToSet;
                }
            }
        }

        #endregion





        private void cmdSelectFuelbed_Click(object sender, RoutedEventArgs e)
        {
            AddFuelbedsToSelected();
        }

        private void lbMatchingFuelbeds_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click only adds when exactly one fuelbed is selected.
            if (1 == lbMatchingFuelbeds.SelectedItems.Count)
            {
                AddFuelbedsToSelected();
            }
        }

        private void cmdRemoveFuelbed_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelectedFuelbeds();
        }

        private void lbSelectedFuelbeds_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RemoveSelectedFuelbeds();
        }

        /// <summary>
        /// Keeps asking until the chosen file lies under the base fuelbed folder or the user files
        /// folder, or the user cancels. Only the first file name is checked when several are
        /// picked.
        /// </summary>
        private void cmdUploadFBs_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog = InitOpenFileDialog(openFileDialog);
            string pathUserfiles = System.IO.Path.Combine(((App)Application.Current).FFTRootDirectory, Constants.USERFILES_DIR);
            Nullable<bool> retVal = null;
            try
            {
                retVal = openFileDialog.ShowDialog(this);

                if (retVal ?? false)
                {
                    while (!openFileDialog.FileName.StartsWith(PATH_TO_FUELBEDS) && !openFileDialog.FileName.StartsWith(pathUserfiles) && (retVal ?? false))
                    {
                        MessageBox.Show("Please select fuelbeds within the FFT fuelbeds or UserFiles folder",
                                            "Wrong folder", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        openFileDialog = InitOpenFileDialog(openFileDialog);
                        retVal = openFileDialog.ShowDialog(this);
                    }

                    if (retVal ?? false)
                    {
                        // A single .lf file is read as a Landfire list and turned into fuelbed
                        // file names; otherwise the chosen files are used directly. Either way
                        // they are added to the unit.
                        List<string> fbNums = IsLandfireFile(openFileDialog.FileNames) 
                                                ? GetLandfireFBList(openFileDialog.FileNames[0])
                                                : openFileDialog.FileNames.ToList<string>();
                        AddFuelbedsToSelected(fbNums.Select(x => ActOnFilterable.CreateFilterableFromFilename(x)).ToList(), true);
                    }
                }
            }
            catch (Exception exc)
            {
                System.Windows.MessageBox.Show(String.Format("OpenFileDialog exception: {0}", exc.Message));
            }
        }

        private void newUnit_Click(object sender, RoutedEventArgs e)
        {
            // With nothing listed, it only deselects and shows a hint.
            if (lbSelectedFuelbeds.Items.Count == 0)
            {
                lbBurnUnits.SelectedIndex = -1;
                MessageBox.Show("Add fuelbeds from the list on the left. When you have finished selecting fuelbeds, choose \"Save/edit this unit\".", "Information");

            }
            else
            {
                lbBurnUnits.SelectedIndex = -1;
                // Cancel at the prompt this deselection raises selects the unit again and keeps it.
                if (-1 == lbBurnUnits.SelectedIndex)
                {
                    makeNewUnit();
                }
            }
        }

        private void lbBurnUnits_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty RemovedItems means nothing was selected before this change.
            bool noPriorSelection = 0 == e.RemovedItems.Count;
            loadBurnUnitFBs(noPriorSelection);
        }

        private void cmdSaveBurnUnit_Click(object sender, RoutedEventArgs e)
        {
            WindowUtils.RunProvidedHideExisting(this, loadSaveBurnUnitForm);
        }

        private void cmdEditFuelbeds_Click(object sender, RoutedEventArgs e)
        {
            if (lbSelectedFuelbeds.HasItems)
            {
                // Filters are reset first so ClearChosenFuelbeds(list), which runs after editing,
                // finds renamed fuelbeds in the full set.
                SetFilterBoxesDefault();
                WindowUtils.RunProvidedHideExisting(this, RunFuelbedEditor);
            }
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (lbSelectedFuelbeds.HasItems)
            {
                // A saved unit whose list changed has to go through the save form again, so its
                // percents can be readjusted; an unsaved new unit goes straight to the EV form.
                if (null != _currentBurnUnit.Filename && _currentBurnUnit.Changed)
                {
                    MessageBox.Show("Since you changed your fuelbed list for this unit, please readjust your fuelbed percents.", "Need to resave unit");
                    WindowUtils.RunProvidedHideExisting(this, loadSaveBurnUnitForm);
                }
                else
                {
                    ShowChooseEV();
                }
            }
            else
            {
                MessageBox.Show("Please select 1 or more fuelbeds to continue.", "No fuelbeds selected");
            }
        }

        private void chkUseMetric_Click(object sender, RoutedEventArgs e)
        {
            // Copies the checkbox state onto every loaded unit; IsChecked must not be null.
            foreach (BurnUnit unit in _burnUnits)
            {
                unit.UseMetric = chkUseMetric.IsChecked.Value;
            }
        }

        private void cmdClose(object sender, EventArgs e)
        {
            // Runs on close and writes the metric flag and the window sizes to config.
            SaveAppConfiguration(chkUseMetric.IsChecked.Value);
        }

        #region .bp
        private void clearSelected_Click(object sender, RoutedEventArgs e)
        {
            if (lbSelectedFuelbeds.Items.Count > 0)
            {
                // Every listed fuelbed leaves the list, as every one leaves the unit.
                lbSelectedFuelbeds.SelectAll();
                RemoveSelectedFuelbeds();
                // RemoveSelectedFuelbeds has replaced the dictionary; this also drops entries
                // whose fuelbed was never in the list.
                _currentBurnUnit.Fuelbeds.Clear();
            }
        }

        private void cmdDeleteBurnUnit_Click(object sender, RoutedEventArgs e)
        {
            if (_currentBurnUnit.Filename != null)
            {
                string filename = _currentBurnUnit.Filename;
                // The initial OK is always overwritten by the dialog's answer.
                MessageBoxResult result = MessageBoxResult.OK;
                string msg = String.Format("Delete \"{0}\"?", _currentBurnUnit.UnitName);
                result = System.Windows.MessageBox.Show(msg, "Confirm deletion", MessageBoxButton.OKCancel);
                if (MessageBoxResult.OK == result && File.Exists(filename))
                {
                    try
                    {

                        // Removes by the list's selected index, so the current unit must be the
                        // selected one. Its changes go with it, so leaving it asks nothing.
                        _currentBurnUnit.Changed = false;
                        _burnUnits.RemoveAt(lbBurnUnits.SelectedIndex);
                        ClearChosenFuelbeds();
                        File.Delete(filename);
                        // Selecting the first remaining unit loads it with no prompt, since
                        // Changed is false. With none left, makeNewUnit finds an empty list and
                        // resets without asking.
                        if (0 < _burnUnits.Count)
                        {
                            lbBurnUnits.SelectedIndex = 0;
                        }
                        else
                        {
                            makeNewUnit();
                        }
                    }
                    catch (Exception ex)
                    {
                        WindowUtils.FFTHandleException("Exception in DeleteBurnUnit", ex);
                    }
                }
            }
        }
        #endregion

        #region Help
        /// <summary>
        /// Shows a non-modal window of type T owned by this window; msg is only used in the
        /// exception text.
        /// </summary>
        private void RunPopup<T>(string msg) where T : Window, new()
        {
            T popup = new T();
            try
            {
                popup.Owner = this;
                popup.Show();
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException(string.Format("Exception in {0}", msg), ex);
            }
        }

        private void txtEcoregion_Click(object sender, RoutedEventArgs e)
        {
            RunPopup<PopupEcoregions>("PopupEcoregions");
        }

        private void txtVegform_Click(object sender, RoutedEventArgs e)
        {
            RunPopup<PopupVegforms>("PopupVegforms");
        }

        private void txtStructuralClass_Click(object sender, RoutedEventArgs e)
        {
            RunPopup<PopupForestStructures>("PopupForestStructures");
        }
        #endregion


        #region Landfire
        /// <summary>
        /// True only for exactly one file whose name ends in .lf, in any letter case; several files
        /// are always treated as fuelbed XML.
        /// </summary>
        private bool IsLandfireFile(string[] fileNames)
        {
            bool isLandfire = false;
            if (1 == fileNames.Length)
            {
                isLandfire = fileNames[0].ToLower().EndsWith(".lf");
            }
            return isLandfire;
        }

        /// <summary>
        /// Returns the first of three spellings of the value column that exists, or null, in which
        /// case GetLandfireFBList collects nothing.
        /// </summary>
        private string GetColumnName(DataTable dt)
        {
            string columnName = null;
            string[] possibleColumnNames = { "Value", "value", "VALUE" };
            foreach (var pcn in possibleColumnNames)
            {
                if (dt.Columns.Contains(pcn))
                {
                    columnName = pcn;
                    break;
                }
            }
            return columnName;
        }

        private List<string> GetLandfireFBList(string filename)
        {
            List<string> fbNums = new List<string>();
            CSVReader csvReader = new CSVReader(new System.IO.FileInfo(filename));
            DataTable dt = csvReader.CreateDataTable(true);
            string colName = GetColumnName(dt);
            if (null != colName)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // The value is kept as written once it parses to an integer from 1 to
                    // MAX_LANDFIRE_NUMBER. For example, "12" is kept while "0" and "abc" are
                    // skipped. It is then matched to IDs by string equality.
                    string fbNum = dt.Rows[i][colName].ToString();
                    int fbNumInt = 0;
                    if (int.TryParse(fbNum, out fbNumInt) && 0 < fbNumInt && fbNumInt <= Constants.MAX_LANDFIRE_NUMBER)
                    {
                        fbNums.Add(fbNum);
                    }
                }
            }

            // Map back to .xml filenames
            return _filteredFuelbeds.Where(x => fbNums.Contains(x.ID)).Select(x => x.FileName).ToList();
        }
        #endregion


        private void DoDebug(object sender, MouseButtonEventArgs e)
        {
            // Throws on purpose when the debug item is selected, to exercise exception reporting.
            if (dbgFBRW.IsSelected)
            {
                throw new Exception("Test error reporting");
            }
        }

        private void ShowFBErrors()
        {
            if (!_fbErrorsShown)
            {
                _fbErrorsShown = true;
                // Lists every file _creator could not load as a fuelbed, one per line, in a
                // non-modal message box.
                if (_creator.InvalidFuelbeds.Count > 0)
                {
                    string invalids = string.Join("\n", _creator.InvalidFuelbeds);
                    invalids += "\n";
                    MsgBox mbox = new MsgBox("Error: invalid fuelbed(s)", String.Format("Error: The following are not valid fuelbeds. Move or delete these files to avoid this message in the future.\n\n{0}", invalids));
                    mbox.Show();
                }
            }
        }

        private void cmdHelp(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            WindowUtils.SendF1ForHelp(this);
        }

        #region component versions

        private void ShowComponentVersions(object sender, MouseButtonEventArgs e)
        {
            string fccsVersion = GetFCCSVersion();
            string consumeVersion = GetConsumeVersion();
            string fepsVersion = GetFEPSVersion();
            MessageBox.Show(string.Format("================ Component versions: ================\nFCCS:\t\t{0}\nConsume:\t\t{1}\nFEPS:\t\t{2}",
                                            fccsVersion, consumeVersion, fepsVersion), "Component Version Information:");
        }

        private string GetConsumeVersion()
        {
            // Runs a python one-liner from the Consume app folder, with the interpreter path given
            // relative to that folder.
            string consume = "..\\bin\\python.exe";
            string args = " -c \"import consume; print(consume.get_version())\"";
            return GetAppVersion(consume, args, Constants.APP_DIR_CONSUME, false);
        }

        private string GetFCCSVersion()
        {
            string jarArgs = " -cp fuelbed.jar com.sti.fuelbed.util.GetManifestVersion";
            return GetAppVersion(RunCalculator.JavaExe(), jarArgs, Constants.APP_DIR_FCCS, false);
        }

        private string GetFEPSVersion()
        {
            string simbleauArgs = "feps.exe";
            string fepsReturn = GetAppVersion(simbleauArgs, "", Constants.APP_DIR_FEPS, true);
            // Takes the first output line and returns the trimmed text after its first '-', so a
            // line such as "name - X" gives "X". A line without '-' makes the index throw.
            string fepsFirstLine = fepsReturn.Split('\n')[0];
            return fepsFirstLine.Split('-')[1].Trim();
        }

        /// <summary>
        /// Temporarily makes the app's folder under the current directory the process's working
        /// directory, runs the program, restores the previous directory and returns its trimmed
        /// standard output.
        /// </summary>
        private string GetAppVersion(string exe, string args, string dir, bool ignoreReturn = false)
        {
            ProcessStartInfo psi = new ProcessStartInfo(exe, args);
            string curDir = Directory.GetCurrentDirectory();
            psi.WorkingDirectory = string.Format("{0}\\{1}", curDir, dir);
            Directory.SetCurrentDirectory(psi.WorkingDirectory);

            RunProcess process = new RunProcess();
            process.Run(psi, ignoreReturn, false);
            Directory.SetCurrentDirectory(curDir);

            return process.StdOut.Trim();
        }
        #endregion // component versions

        /// <summary>
        /// Event-signature wrapper so the window can call ShowFBErrors from an event.
        /// </summary>
        private void ShowFBErrors(object sender, EventArgs e)
        {
            ShowFBErrors();
        }
    }
}
