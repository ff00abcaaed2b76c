/*
 * Hosts the fuelbed editing window. The constructor reads each named fuelbed file into one shared
 * Fuelbed list, and a tab manager builds grid views over that list as tabs are visited. Tab
 * selection events first validate the grid being left, bouncing back to it when a present row
 * holds invalid values. They then initialize the newly shown tab and record it in _tabState, which
 * the edit, validation and coloring handlers all read. Edits on species, litter type,
 * search-variable and pile cells open modal pickers or the pile calculator, and accepted values
 * are written back through the tab objects. Saving lets the user choose which modified fuelbeds to
 * write, swaps the saved ones into the list and rebuilds the tabs; closing saves the same way and
 * records the window placement.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FFT.Utils;

namespace FFT.Editor
{
    /// <summary>
    /// Interaction logic for FBEditor.xaml
    /// </summary>
    public partial class FBEditor : Window
    {
        /// <summary>
        /// Loaded fuelbeds in the order of the constructor's file list. Save pairs these indexes
        /// with the save dialog's tracked list and replaces entries in place, so the order must
        /// stay fixed while the window is open.
        /// </summary>
        private List<Fuelbed> _fbs;
        /// <summary>
        /// Species lists by category, shared with the tab manager and read by the species picker.
        /// </summary>
        private SciNameData _sciNameData;
        /// <summary>
        /// Selects metric display; handed to the tab manager and the pile calculator, and used to
        /// convert the displayed pile total.
        /// </summary>
        private bool _isMetric;
        /// <summary>
        /// Null until DoClose finishes a successful save; then it holds "left,top,width,height".
        /// </summary>
        private string _windowDimensions;
        /// <summary>
        /// Builds and caches the tab objects over _fbs; each GetTab result is cast to the concrete
        /// tab type a handler needs.
        /// </summary>
        private TabObjectManager _tabManager;
        /// <summary>
        /// For each tab id, the inner TabControl and the top-level TabItem that must be re-selected
        /// to return to that tab.
        /// </summary>
        private Dictionary<TabIds, TCAncestors> _tabitemParent;
        /// <summary>
        /// Ids passed to the save dialog; Save adds the id of every fuelbed written.
        /// </summary>
        private HashSet<string> _fuelbedIds;
        /// <summary>
        /// Current grid, tab id and species category. The constructor and TabSelection set it;
        /// validation, editing and coloring read it.
        /// </summary>
        private TabState _tabState;
        /// <summary>
        /// True between a bounce-back in CheckTabValidity and the selection change that the bounce
        /// itself raises.
        /// </summary>
        private bool _bounced;
        /// <summary>
        /// Set the first time OnSystemClosed runs, so its close-and-save path runs once.
        /// </summary>
        private bool _seenClosed;

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each TabIds value appears once.
        /// CheckTabValidity indexes this map with the current tab id, so every id the constructor
        /// or TabSelection puts in _tabState needs an entry here.
        /// </summary>
        private void BuildTabItemParentLookup()
        {
            _tabitemParent = new Dictionary<TabIds, TCAncestors>();
            _tabitemParent.Add(TabIds.Description, new TCAncestors(tcGroundFuel, tiGeneral_Description));
            _tabitemParent.Add(TabIds.SearchVariables, new TCAncestors(tcGroundFuel, tiGeneral_SearchVariables));
            _tabitemParent.Add(TabIds.Overstory, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.Midstory, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.Understory, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.Snag, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.SnagClass1, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.SnagClass2, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.SnagClass3, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.LadderFuels, new TCAncestors(tcCanopy, tiCanopy));
            _tabitemParent.Add(TabIds.ShrubPrimary, new TCAncestors(tcShrub, tiShrub));
            _tabitemParent.Add(TabIds.ShrubSecondary, new TCAncestors(tcShrub, tiShrub));
            _tabitemParent.Add(TabIds.HerbPrimary, new TCAncestors(tcHerb, tiHerb));
            _tabitemParent.Add(TabIds.HerbSecondary, new TCAncestors(tcHerb, tiHerb));
            _tabitemParent.Add(TabIds.WoodSound, new TCAncestors(tcWood, tiWood));
            _tabitemParent.Add(TabIds.WoodRotten, new TCAncestors(tcWood, tiWood));
            _tabitemParent.Add(TabIds.StumpSound, new TCAncestors(tcWood, tiWood));
            _tabitemParent.Add(TabIds.StumpRotten, new TCAncestors(tcWood, tiWood));
            _tabitemParent.Add(TabIds.StumpLighteredPitchy, new TCAncestors(tcWood, tiWood));
            _tabitemParent.Add(TabIds.Piles, new TCAncestors(tcWood, tiWood));
            _tabitemParent.Add(TabIds.Lichen, new TCAncestors(tcLLM, tiLLM));
            _tabitemParent.Add(TabIds.Litter, new TCAncestors(tcLLM, tiLLM));
            _tabitemParent.Add(TabIds.Moss, new TCAncestors(tcLLM, tiLLM));
            _tabitemParent.Add(TabIds.UpperDuff, new TCAncestors(tcGroundFuel, tiGroundFuel));
            _tabitemParent.Add(TabIds.LowerDuff, new TCAncestors(tcGroundFuel, tiGroundFuel));
            _tabitemParent.Add(TabIds.BasalAccumulation, new TCAncestors(tcGroundFuel, tiGroundFuel));
            _tabitemParent.Add(TabIds.SquirrelMiddens, new TCAncestors(tcGroundFuel, tiGroundFuel));
        }

        // colors
        private Brush _defaultBackground = EditorConstants.BRUSH_GRID_DEFAULT;
        /// <summary>
        /// ColorRow applies _defaultBackground when a row's checkbox is checked and this brush when
        /// it is cleared.
        /// </summary>
        private Brush _NotPresentBackground = EditorConstants.BRUSH_NOT_PRESENT;

        /// <summary>
        /// Create editor window for the fuelbeds with filenames in the "fuelbeds" parameter.
        /// </summary>
        /// <param name="fuelbeds"></param>
        public FBEditor(List<string> fuelbeds, bool isMetric, HashSet<string> fuelbedIds, string windowDimensions = "")
        {
            // Must run first, because the named grids, tab items and tab controls used below are
            // set up from the XAML here.
            InitializeComponent();

            string[] dimen;
            // windowDimensions must not be null. An empty string means no saved placement, and the
            // single-argument overload is used instead.
            if (windowDimensions.Length > 0)
            {
                // Expects the "left,top,width,height" string that DoClose produces; fewer than
                // four fields throws IndexOutOfRangeException here.
                dimen = windowDimensions.Split(',');
                WindowUtils.SetWindowStartupPosSize(this, dimen[0], dimen[1], dimen[2], dimen[3]);
            }
            else
            {
                WindowUtils.SetWindowStartupPosSize(this, 90);
            }
            
            _fbs = new List<Fuelbed>();
            // Each file is read eagerly, in list order, before any tab is built.
            foreach (string f in fuelbeds)
            {
                Fuelbed fb = new Fuelbed(f);
                fb.ReadFile();
                _fbs.Add(fb);
            }
            _isMetric = isMetric;
            _bounced = false;
            _sciNameData = new SciNameData();
            _tabManager = new TabObjectManager(_sciNameData, this, _fbs, _isMetric);
            // Copied, so the ids added on save do not change the caller's set.
            _fuelbedIds = new HashSet<string>(fuelbedIds);
            BuildTabItemParentLookup();
            // Seeds _tabState with the Description grid, so validation and edit handlers have a
            // current grid before the first tab change.
            _tabState.Set(gridDescription, TabIds.Description, SciNameData.SPECIES_CATAGORY.eNONE);
        }

        /// <summary>
        /// Map fuelbed file name to a descriptive field that also has 
        /// fuelbed ID number inside of it.
        /// </summary>
        /// <returns></returns>
        public List<FuelbedFilterRow> GetFilenameMap()
        {
            // Returns one row per fuelbed in _fbs order. Save swaps in the saved Fuelbed objects,
            // so a call made after a save reports their file names and ids.
            List<FuelbedFilterRow> fdn = new List<FuelbedFilterRow>();
            foreach (Fuelbed f in _fbs)
            {
                FuelbedFilterRow row = new FuelbedFilterRow();
                row.filename = f.FuelbedFileName;
                row.fuelbed_name = f.FuelbedDescriptiveName;
                row.fuelbed_number = f.FuelbedId;
                fdn.Add(row);
            }

            return fdn;
        }

        public string GetWindowDimensions()
        {
            // Null until DoClose has saved successfully.
            return _windowDimensions;
        }

        /// <summary>
        /// Show the pick one species from the list. Initialize with currently selected species.
        /// </summary>
        /// <param name="species"></param>
        /// <param name="what"></param>
        /// <returns>the selected species if one was selected; otherwise null</returns>
        private string InvokeEditSpecies(string species, SciNameData.SPECIES_CATAGORY what)
        {
            string retval = null;
            EditSpecies sw = null;
            try
            {
                // Offers only the species of the given category, and returns the dialog's Changed
                // value as it stands once the dialog closes. Any exception is reported and yields
                // null, which callers treat the same as no selection.
                sw = new EditSpecies(species, _sciNameData.GetSpeciesList(what));
                sw.Owner = this;
                sw.ShowDialog();
                retval = sw.Changed;
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("EditSpecies exception", ex);
            }

            return retval;
        }

        /// <summary>
        /// Get the updated change agent (or not)
        /// </summary>
        /// <param name="ca"></param>
        /// <returns></returns>
        private string InvokeEditChangeAgent(string ca)
        {
            // The three Invoke wrappers differ only in the editor they create; each returns null
            // when nothing changed or the dialog failed.
            return InvokeSpecialEditor(EditChangeAgent.CreateEditor(ca));
        }

        private string InvokeEditEcoregion(string eco)
        {
            return InvokeSpecialEditor(EditEcoregion.CreateEditor(eco));
        }

        private String InvokeEditCoverType(string ctype)
        {
            return InvokeSpecialEditor(EditCoverType.CreateEditor(ctype));
        }

        /// <summary>
        /// Shared driver for any window that implements ISpecialEdit. It shows the window modally,
        /// owned by this editor, then reads Changed. Exceptions are reported and give null.
        /// </summary>
        private string InvokeSpecialEditor<T>(T editor) where T : Window, ISpecialEdit
        {
            String retval = null;
            try
            {
                editor.Owner = this;
                editor.ShowDialog();
                retval = editor.Changed;
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("Fuelbed editor exception", ex);
            }

            return retval;
        }

        /// <summary>
        /// Check if the contents of the grid is valid
        /// </summary>
        /// <returns></returns>
        private bool IsCurrentTabValid()
        {
            // Returns true unless some row of the current grid is a GridRepBase whose IsValid is
            // false. Rows of other types are ignored, and an empty grid counts as valid.
            // ItemsSource must be set, because foreach over null throws.
            bool retval = true;

            System.Collections.IEnumerable items = _tabState.currentGrid.ItemsSource;
            foreach (object item in items)
            {
                GridRepBase irt = item as GridRepBase;
                if (irt != null && !irt.IsValid)
                {
                    // tab content is not valid
                    retval = false;
                    break;
                }
            }

            return retval;
        }

        /// <summary>
        /// Save all fuelbed changes back to disk
        /// </summary>
        private bool Save(bool optionalIgnoreNoChanges = false)
        {
            // Save returns false only when the current grid has invalid rows. It returns true even
            // when nothing changed or the dialog was cancelled.
            if (IsCurrentTabValid())
            {
                // The tab manager's save step runs before the Modified flags are read below.
                _tabManager.SaveChanges();
                bool tabSaveNeeded = false;
                // Pairs each fuelbed with a flag, all false at first, in _fbs order. Example: for
                // three fuelbeds with only the second modified, the list becomes (false, fb0),
                // (true, fb1), (false, fb2).
                TrackedList<bool, Fuelbed> tl = new TrackedList<bool, Fuelbed>(false, _fbs);
                for (int i = 0; i < _fbs.Count; i++)
                {
                    if (_fbs[i].Modified)
                    {
                        tl.SetIndex(i, true);
                        tabSaveNeeded = true;
                    }
                }

                if (tabSaveNeeded)
                {
                    // bring up the dialog so that you can save individually
                    SaveChanged sc = new SaveChanged(tl, _fuelbedIds);
                    // Owner is set only while this window is active; otherwise the dialog is shown
                    // without an owner.
                    sc.Owner = IsActive ? this : null; ;
                    sc.ShowDialog();
                    if (sc.DialogResult == true)
                    {
                        // Index i of the returned list pairs with index i of _fbs. Each entry the
                        // user checked replaces the fuelbed at the same position and adds its id
                        // to the known set.
                        List<Tuple<bool, Fuelbed>> savedFBs = sc.GetTrackedList().GetList();
                        for (int i = 0; i < savedFBs.Count; i++)
                        {
                            if (savedFBs[i].Item1)
                            {
                                _fbs[i] = savedFBs[i].Item2;
                                _fuelbedIds.Add(savedFBs[i].Item2.FuelbedId);
                            }
                        }

                        // Rebuilds every built tab, the visible one included, from the replaced
                        // fuelbeds, so rows take the new file names and later edits find them.
                        _tabManager.InitBuiltTabs(_fbs);
                    }
                    else
                    {
                        // changes were not saved; clear the modified flags
                        foreach (Fuelbed fbDiscard in _fbs)
                        {
                            // Every fuelbed is cleared, including ones that were never flagged, so
                            // the next Save finds no changes.
                            fbDiscard.Modified = false;
                        }
                    }
                }
                else
                {
                    // DoClose passes true, so closing with no edits shows no message.
                    if (!optionalIgnoreNoChanges)
                    {
                        MessageBox.Show(@"No files have been changed", "Info...");
                    }
                }

            }
            else
            {
                MessageBox.Show("Some inputs are invalid. Please correct invalid cells.", "Error...");
                return false;
            }

            return true;

        }

        #region Event Handlers

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
           
            // Save's result is ignored here; its message boxes report the outcome.
            Save();
        }

        /// <summary>
        /// Closes only after Save(true) returns true, so invalid rows keep the window open.
        /// Placement is captured before closing, so GetWindowDimensions still has it after the
        /// window is gone.
        /// </summary>
        private void DoClose()
        {
            if (Save(true))
            {
                // Invariant culture keeps '.' as the decimal separator; a culture that writes
                // decimals with commas would add fields and break the constructor's comma split. A
                // maximized window is stored as the full primary screen, starting at 0,0.
                _windowDimensions = WindowState == WindowState.Maximized
                    ? string.Format(CultureInfo.InvariantCulture, "0,0,{0},{1}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight)
                    : string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", this.Left, this.Top, this.Width, this.Height);
                // Close is called only while the window is active.
                if (this.IsActive) Close();
            }
        }

        // for testing crash mechanisms
        private void CrashMe(object sender, RoutedEventArgs e)
        {
            // Always throws, with the current time and the machine name in the message.
            throw new Exception(
                string.Format(@"This is a test exception to check out problem reports - {0} : {1}", 
                    DateTime.Now.ToString(), Environment.MachineName));
        }

        private void BackToFBSelector_Click(object sender, RoutedEventArgs e)
        {
            DoClose();
        }

        /// <summary>
        /// Fires when window is closed with or without the close command in the UI.
        /// 
        /// In my code _seenClosed is needed to prevent double close
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSystemClosed(object sender, EventArgs e)
        {
            // The flag makes this path run once, so if closing raises this handler again, Save and
            // its dialogs are not repeated.
            if (!_seenClosed)
            {
                _seenClosed = true;
                DoClose();
            }
        }

        /// <summary>
        /// Decide whether editing of the selected row must be cancelled (row is readonly or not present)
        /// </summary>
        /// <param name="dg"></param>
        /// <returns></returns>
        private bool CancelEdit(DataGrid dg)
        {
            // Checks the selected row, not the row being edited. No selection, or a row with no
            // generated container, gives false. An IReadonly item that is Readonly cancels.
            // Otherwise an ITabRepType item cancels when Present is false, and items of neither
            // type stay editable.
            bool cancelEdit = false;

            int nRowIndex = dg.SelectedIndex;
            if (nRowIndex >= 0)
            {
                DataGridRow dgRow = dg.ItemContainerGenerator.ContainerFromIndex(nRowIndex) as DataGridRow;
                if (null != dgRow)
                {
                    IReadonly readonlyRow = dgRow.Item as IReadonly;
                    if (readonlyRow != null && readonlyRow.Readonly)
                    {
                        // do not allow editing
                        cancelEdit = true;
                    }
                    else
                    {
                        ITabRepType tabRowItem = dgRow.Item as ITabRepType;
                        if (tabRowItem != null)
                        {
                            cancelEdit = tabRowItem.Present ? false : true;
                        }
                    }
                }
            }

            return cancelEdit;
        }

        /// <summary>
        ///  Do whatever to edit a species
        /// </summary>
        /// <param name="dg"></param>
        /// <param name="e"></param>
        /// <returns>returns true when the species has been updated; otherwise false.</returns>
        private bool EditSpecies(TabIds tabId, SciNameData.SPECIES_CATAGORY catagory, DataGridBeginningEditEventArgs e)
        {
            bool retval = false;

            // Only columns whose header text contains "Species" are handled; others return false.
            // The row item must implement ITabRepType and the tab for tabId must implement
            // IEditSpecies, or the casts throw.
            if (e.Column.Header.ToString().Contains("Species"))
            {
                string item = ((ITabRepType)(e.Row.Item)).Species;
                string fuelbed = ((ITabRepType)(e.Row.Item)).Fuelbed;

                // now that we have an item we do action on it
                string newSp = InvokeEditSpecies(item, catagory);
                // Null means the dialog was cancelled or failed. The cell is not edited directly;
                // the change goes through the tab object, keyed by the row's fuelbed.
                if (newSp != null)
                {
                    ((IEditSpecies)_tabManager.GetTab(tabId)).ChangeSpeciesAssociatedWithFuelbed(fuelbed, newSp);
                    retval = true;
                }
            }

            return retval;
        }

        private void CheckForSpeciesGeneric(object sender, DataGridBeginningEditEventArgs e)
        {
            // Relies on _tabState naming the tab now shown, because both the grid and the species
            // category come from it.
            e.Cancel = CancelEdit(_tabState.currentGrid);
            if (!e.Cancel && (e.Column.Header.ToString().Contains("Species")))
            {
                bool bEdit = EditSpecies(_tabState.tabId, _tabState.cat, e);
                // Cancels grid editing when no species was chosen, so the cell keeps its value.
                if (!bEdit)
                {
                    e.Cancel = true;
                }
            }

        }

        private void CheckForLitterType(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = CancelEdit(_tabState.currentGrid);
            // Matches the column by reference rather than by header text. The row item must be a
            // LitterRep.
            if (!e.Cancel && LitterTypeColumn == e.Column)
            {
                string item = ((LitterRep)(e.Row.Item)).Type;
                string fuelbed = ((LitterRep)(e.Row.Item)).Fuelbed;
                EditLitterType ss = new EditLitterType(item);
                ss.Owner = this;
                ss.ShowDialog();
                string newLitterType = ss.Changed;
                // Unlike the species path, e.Cancel is left as CancelEdit set it, whether or not a
                // type was chosen.
                if (newLitterType != null)
                {
                    ((Litter)_tabManager.GetTab(TabIds.Litter)).ChangeTypesAssociatedWithFuelbed(fuelbed, newLitterType);
                }
            }
        }

        private void SearchVarsEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            e.Cancel = CancelEdit(_tabState.currentGrid);
            if (!e.Cancel)
            {
                // Header text must match exactly, and other columns fall through to normal grid
                // editing. Each branch reads the row's current value, shows its picker and writes
                // a non-null result through the SearchVariables tab for that row's fuelbed.
                string ctag = e.Column.Header.ToString();
                if ("Change agent" == ctag)
                {
                    string item = ((SearchVariablesRep)(e.Row.Item)).ChangeAgent;
                    string fuelbed = ((SearchVariablesRep)(e.Row.Item)).Fuelbed;
                    string newCA = InvokeEditChangeAgent(item);
                    if (newCA != null)
                    {
                        ((SearchVariables)_tabManager.GetTab(TabIds.SearchVariables)).ModifyChangeAgentAssociatedWithFuelbed(fuelbed, newCA);
                        return;
                    }
                }
                else if ("Ecoregion" == ctag)
                {
                    string item = ((SearchVariablesRep)(e.Row.Item)).Ecoregion;
                    string fuelbed = ((SearchVariablesRep)(e.Row.Item)).Fuelbed;
                    string neweco = InvokeEditEcoregion(item);
                    if (neweco != null)
                    {
                        ((SearchVariables)_tabManager.GetTab(TabIds.SearchVariables)).ModifyEcoregionAssociatedWithFuelbed(fuelbed, neweco);
                        return;
                    }
                }
                else if ("Cover type" == ctag)
                {
                    string item = ((SearchVariablesRep)(e.Row.Item)).CoverType;
                    string fuelbed = ((SearchVariablesRep)(e.Row.Item)).Fuelbed;
                    string newCT = InvokeEditCoverType(item);
                    if (newCT != null)
                    {
                        ((SearchVariables)_tabManager.GetTab(TabIds.SearchVariables)).ModifyCoverTypeAssociatedWithFuelbed(fuelbed, newCT);
                        return;
                    }
                }
            }
 
        }

        /// <summary>
        /// Top level tab control...so fires in two directions.
        /// 1. First going to next selected tab
        /// 2. Second when going back to tab that is being exited. 
        /// 
        /// Seems better to paint on the outbound selection as that is when the user is likely to notice it best.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabSelection(object sender, SelectionChangedEventArgs e)
        {
            // A change with no removed item, such as a first selection, is ignored; only a switch
            // from one item to another is checked and initialized.
            if (e.AddedItems.Count != 0 && e.RemovedItems.Count != 0)
            {
                // Runs before the blocks below, so it validates the tab being left while _tabState
                // still names it.
                CheckTabValidity(sender, e);

                // A nested tab item keeps IsSelected while its parent tab is not shown, so each
                // sub-tab check also asks for its top-level tab item.
                if (tiGeneral.IsSelected && tiGeneral_Description.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Description, _fbs, false);
                    _tabState.Set(gridDescription, TabIds.Description, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiGeneral.IsSelected && tiGeneral_SearchVariables.IsSelected)
                {
                    _tabManager.InitTab(TabIds.SearchVariables, _fbs, false);
                    _tabState.Set(gridSearch, TabIds.SearchVariables, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                // A top-level tab item selects the layer of its first sub-tab. A later sub-tab
                // check overrides it when that sub-tab is the selected one.
                if (tiCanopy.IsSelected)
                {
                    // Example: choosing Canopy while its Snag sub-tab is selected first
                    // initializes Overstory and makes it current. The Snag block then initializes
                    // Snag and replaces _tabState, so Snag ends up current and Overstory has still
                    // been built.
                    _tabManager.InitTab(TabIds.Overstory, _fbs, false);
                    _tabState.Set(gridOverstory, TabIds.Overstory, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiCanopy.IsSelected && tiCanopy_Midstory.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Midstory, _fbs, false);
                    _tabState.Set(gridMidstory, TabIds.Midstory, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiCanopy.IsSelected && tiCanopy_Understory.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Understory, _fbs, false);
                    _tabState.Set(gridUnderstory, TabIds.Understory, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiCanopy.IsSelected && tiCanopy_Snag.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Snag, _fbs, false); ;
                    _tabState.Set(gridSnag, TabIds.Snag, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiCanopy.IsSelected && tiCanopy_SnagClass1.IsSelected)
                {
                    _tabManager.InitTab(TabIds.SnagClass1, _fbs, false);
                    _tabState.Set(gridSnagClass1, TabIds.SnagClass1, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiCanopy.IsSelected && tiCanopy_SnagClass2.IsSelected)
                {
                    _tabManager.InitTab(TabIds.SnagClass2, _fbs, false);
                    _tabState.Set(gridSnagClass2, TabIds.SnagClass2, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiCanopy.IsSelected && tiCanopy_SnagClass3.IsSelected)
                {
                    _tabManager.InitTab(TabIds.SnagClass3, _fbs, false);
                    _tabState.Set(gridSnagClass3, TabIds.SnagClass3, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiCanopy.IsSelected && tiCanopy_LadderFuels.IsSelected)
                {
                    _tabManager.InitTab(TabIds.LadderFuels, _fbs, false);
                    _tabState.Set(gridLadderFuels, TabIds.LadderFuels, SciNameData.SPECIES_CATAGORY.eCANOPY);
                }
                if (tiShrub.IsSelected)
                {
                    _tabManager.InitTab(TabIds.ShrubPrimary, _fbs, false);
                    _tabState.Set(gridShrubPrimary, TabIds.ShrubPrimary, SciNameData.SPECIES_CATAGORY.eSHRUB);
                }
                if (tiShrub.IsSelected && tiShrub_Secondary.IsSelected)
                {
                    _tabManager.InitTab(TabIds.ShrubSecondary, _fbs, false);
                    _tabState.Set(gridShrubSecondary, TabIds.ShrubSecondary, SciNameData.SPECIES_CATAGORY.eSHRUB);
                }
                if (tiHerb.IsSelected)
                {
                    _tabManager.InitTab(TabIds.HerbPrimary, _fbs, false);
                    _tabState.Set(gridHerbPrimary, TabIds.HerbPrimary, SciNameData.SPECIES_CATAGORY.eHERB);
                }
                if (tiHerb.IsSelected && tiHerb_Secondary.IsSelected)
                {
                    _tabManager.InitTab(TabIds.HerbSecondary, _fbs, false);
                    _tabState.Set(gridHerbSecondary, TabIds.HerbSecondary, SciNameData.SPECIES_CATAGORY.eHERB);
                }
                if (tiWood.IsSelected)
                {
                    _tabManager.InitTab(TabIds.WoodSound, _fbs, false);
                    _tabState.Set(gridWoodSound, TabIds.WoodSound, SciNameData.SPECIES_CATAGORY.eWOODY);
                }
                if (tiWood.IsSelected && tiWood_Rotten.IsSelected)
                {
                    _tabManager.InitTab(TabIds.WoodRotten, _fbs, false);
                    _tabState.Set(gridWoodRotten, TabIds.WoodRotten, SciNameData.SPECIES_CATAGORY.eWOODY);
                }
                if (tiWood.IsSelected && tiStump_Sound.IsSelected)
                {
                    _tabManager.InitTab(TabIds.StumpSound, _fbs, false);
                    _tabState.Set(gridStumpSound, TabIds.StumpSound, SciNameData.SPECIES_CATAGORY.eWOODY);
                }
                if (tiWood.IsSelected && tiStump_Rotten.IsSelected)
                {
                    _tabManager.InitTab(TabIds.StumpRotten, _fbs, false);
                    _tabState.Set(gridStumpRotten, TabIds.StumpRotten, SciNameData.SPECIES_CATAGORY.eWOODY);
                }
                if (tiWood.IsSelected && tiStump_LighteredPitchy.IsSelected)
                {
                    _tabManager.InitTab(TabIds.StumpLighteredPitchy, _fbs, false);
                    _tabState.Set(gridStumpLighteredPitchy, TabIds.StumpLighteredPitchy, SciNameData.SPECIES_CATAGORY.eWOODY);
                }
                if (tiWood.IsSelected && tiPiles.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Piles, _fbs, false);
                    _tabState.Set(gridPiles, TabIds.Piles, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiLLM.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Litter, _fbs, false);
                    _tabState.Set(gridLitter, TabIds.Litter, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiLLM.IsSelected && tiLLM_Lichen.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Lichen, _fbs, false);
                    _tabState.Set(gridLichen, TabIds.Lichen, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiLLM.IsSelected && tiLLM_Moss.IsSelected)
                {
                    _tabManager.InitTab(TabIds.Moss, _fbs, false);
                    _tabState.Set(gridMoss, TabIds.Moss, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiGroundFuel.IsSelected)
                {
                    _tabManager.InitTab(TabIds.UpperDuff, _fbs, false);
                    _tabState.Set(gridUpperDuff, TabIds.UpperDuff, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiGroundFuel.IsSelected && tiGroundFuel_LowerDuff.IsSelected)
                {
                    _tabManager.InitTab(TabIds.LowerDuff, _fbs, false);
                    _tabState.Set(gridLowerDuff, TabIds.LowerDuff, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiGroundFuel.IsSelected && tiGroundFuel_BasalAccumulation.IsSelected)
                {
                    _tabManager.InitTab(TabIds.BasalAccumulation, _fbs, false);
                    _tabState.Set(gridBasalAccumulations, TabIds.BasalAccumulation, SciNameData.SPECIES_CATAGORY.eNONE);
                }
                if (tiGroundFuel.IsSelected && tiGroundFuel_SquirrelMiddens.IsSelected)
                {
                    _tabManager.InitTab(TabIds.SquirrelMiddens, _fbs, false);
                    _tabState.Set(gridSquirrelMiddens, TabIds.SquirrelMiddens, SciNameData.SPECIES_CATAGORY.eNONE);
                }
            }
        }

        /// <summary>
        /// The sender must be a CheckBox whose IsChecked is not null, or the cast or .Value throws.
        /// It acts only when a cell is current and the selected row has a generated container.
        /// </summary>
        private void ColorRow(object sender, RoutedEventArgs e)
        {
            if (null != _tabState.currentGrid.CurrentColumn)
            {
                int nRowIndex = _tabState.currentGrid.SelectedIndex;
                if (nRowIndex >= 0)
                {
                    DataGridRow dgRow = _tabState.currentGrid.ItemContainerGenerator.ContainerFromIndex(nRowIndex) as DataGridRow;
                    if (null != dgRow)
                    {
                        Brush br;
                        string ctag;
                        // Tag records which brush was applied alongside the background itself.
                        if (((CheckBox)sender).IsChecked.Value)
                        {
                            br = _defaultBackground;
                            ctag = "DefaultBackground";
                        }
                        else
                        {
                            br = _NotPresentBackground;
                            ctag = "ChangedBackground";
                        }
                        dgRow.Background = br;
                        dgRow.Tag = ctag;
                    }
                }
            }
        }

        /// <summary>
        /// see if this is the same tab item we came from
        /// </summary>
        /// <param name="addItems"></param>
        /// <param name="remoItem"></param>
        /// <returns></returns>
        private bool SameTabItem(System.Collections.IList addItems, System.Collections.IList remoItem)
        {
            // Returns false only when the last added and last removed items both have the exact
            // type name "TabItem", that is, a switch between tabs; anything else returns true.
            // Because SelectionChanged is a routed event, changes from nested selectors such as
            // grid rows can arrive here. Example: Shrub to Herb gives false; picking another grid
            // row gives true.
            Type T1 = addItems[addItems.Count - 1].GetType();
            Type T2 = remoItem[remoItem.Count - 1].GetType();

            return (T1.Name.Equals("TabItem") && T2.Name.Equals("TabItem")) ? false : true;
        }

        /// <summary>
        /// Called for each tab. 
        /// When a row marked as present holds invalid values, notify the user and go back to the tab that is being left.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private void CheckTabValidity(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0 && e.RemovedItems.Count > 0 && !SameTabItem(e.AddedItems, e.RemovedItems))
            {
                // A failed check re-selects the old tab, which raises SelectionChanged again.
                // _bounced lets that next tab switch through unchecked.
                if (!_bounced)
                {
                    bool tabIsValid = IsCurrentTabValid();
                    if (!tabIsValid)
                    {
                        // Handled stops the routed event from bubbling further.
                        e.Handled = true;
                        _bounced = true;

                        // Uses the lookup to re-select the left item in its inner tab control and
                        // the matching top-level tab item, so the user returns to the grid with
                        // invalid rows.
                        TCAncestors a = _tabitemParent[_tabState.tabId];
                        TabControl p = a.tcParent;
                        p.SelectedItem = e.RemovedItems[0];
                        toplevelTabCtrl.SelectedItem = a.tiGrandParent;

                        MessageBox.Show(@"Any row marked ""present"" must include valid values for every column", @"Invalid row!!!");
                    }
                }
                else
                {
                    // Clears after one skipped check, so the next switch is validated again.
                    _bounced = false;
                }
            }
        }

        private string WriteTempPilefile(List<string> piledata)
        {
            // Returns the path of a new temporary file holding the lines joined with CRLF, or an
            // empty string when creating or writing fails. The caller deletes the file.
            string tempfile = "";
            try
            {
                // GetTempFileName creates the empty file itself under a unique name.
                string temp = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(temp, string.Join("\r\n", piledata));
                tempfile = temp;
            }
            catch (Exception e) 
            {
                WindowUtils.FFTHandleException("WriteTempPilefile exception", e);
            }

            return tempfile;
        }

        private void CreateEditPileClick(object sender, RoutedEventArgs e)
        {
            if (!CancelEdit(gridPiles))     // no editing if row is readonly or marked not present
            {
                DataGrid dg = gridPiles;
                // Works only when exactly one row is selected and it is also the current item.
                if (1 == dg.SelectedItems.Count && null != dg.CurrentItem)
                {
                    try
                    {
                        // PileData pairs a leading line (Item1) with the pile rows (Item2); only
                        // the rows go to the dialog.
                        PilesRep p = ((PilesRep)dg.CurrentItem);
                        PileCalcMain pm = new PileCalcMain(p.PileData.Item2, _isMetric);
                        pm.Owner = this;
                        bool? buildpile = pm.ShowDialog();
                        // ShowDialog returns bool?; only an explicit true runs the calculator.
                        if (null != buildpile && buildpile.Value)
                        {
                            // The file holds the leading line followed by the dialog's rows, in
                            // that order.
                            List<string> piles = new List<string>();
                            piles.Add(p.PileData.Item1);
                            piles.AddRange(pm.GetPileRows());

                            string tempfile = WriteTempPilefile(piles);
                            // The first three results are taken as component loadings. The setter
                            // returns the total in editing units, and that total goes to the tab
                            // object.
                            string[] loadings = RunCalculator.RunPileCalculator(tempfile);
                            System.IO.File.Delete(tempfile);

                            string tLoadingInEditUnits = p.SetComponentLoadingsAndRetrieveTotal(loadings[0].Trim(), loadings[1].Trim(), loadings[2].Trim());
                            ((Piles)_tabManager.GetTab(TabIds.Piles)).ChangePileLoadingAssociatedWithFuelbed(p.Fuelbed, tLoadingInEditUnits);
                            // Rebuilt from the same list, so it keeps the leading line plus the
                            // new rows. Example: for header, r1, r2, GetRange(1, 2) gives r1, r2,
                            // and reopening the dialog shows those rows.
                            p.PileData = new Tuple<string, List<string>>(piles[0], piles.GetRange(1, piles.Count - 1));
                            // Only the displayed total is converted when metric; the value passed
                            // to the tab object above is the unconverted one.
                            p.TotalLoading = _isMetric ? Conversions.TonsPAToMgHa(tLoadingInEditUnits) : tLoadingInEditUnits;                            
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure on this path, including a calculator result with fewer than
                        // three entries, is reported here.
                        WindowUtils.FFTHandleException("Run pile calculator exception", ex, this);
                    }
                }
            }
        }

        private void DeletePileClick(object sender, RoutedEventArgs e)
        {
            if (!CancelEdit(gridPiles))     // no editing if row is readonly or marked not present
            {
                DataGrid dg = gridPiles;
                if (1 == dg.SelectedItems.Count && null != dg.CurrentItem)
                {
                    try
                    {
                        PilesRep p = ((PilesRep)dg.CurrentItem);
                        // float.Parse uses the current culture, and a non-numeric total throws
                        // into the catch. A zero total needs no change.
                        if (float.Parse(p.TotalLoading) != 0)
                        {
                            // Only need to do something if the columns were previously non-zero
                            string zero = "0.0";
                            ((Piles)_tabManager.GetTab(TabIds.Piles)).ChangePileLoadingAssociatedWithFuelbed(p.Fuelbed, p.SetComponentLoadingsAndRetrieveTotal(zero, zero, zero));
                        }
                    }
                    catch (Exception ex)
                    {
                        WindowUtils.FFTHandleException("Run pile calculator exception", ex);
                    }
                }
            }
        }
        #endregion
        private void cmdHelp(object sender, RoutedEventArgs e)
        {
            // Marked handled first so the command stops here, then F1 is sent to this window.
            e.Handled = true;
            WindowUtils.SendF1ForHelp(this);
        }

        private void cmdDPS(object sender, RoutedEventArgs e)
        {
            // The constant is handed to Process.Start, and the routed event is then marked
            // handled.
            Process.Start(Constants.URL_DIGITAL_PHOTO_SERIES);
            e.Handled = true;
        }
    }
}
