/*
 * Runs a WPF dialog where the user builds a list of pile groups and gets them back as
 * comma-delimited rows. Each group has a shape, dimensions and pile type, and machine piles also
 * have species, soil, packing and quality. The form's fields bind to _pg, its DataContext, which
 * validates them. insertRowFromForm copies the form into a PileRowRep and adds it to _pileInputs,
 * which backs gridInputs; double-clicking a grid row moves it back into the form for editing. The
 * radio handlers and the two BecameSet overloads keep the enabled text boxes, _pg's active
 * validations and the string IDs selectedShapeID and selectedPileTypeID in step, and Done
 * serializes every remaining row for GetPileRows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace FFT.Editor
{
    public partial class PileCalcMain
    {
        /// <summary>
        /// Members start at 1 so each value equals the string BecameSet(PileTypes) stores in
        /// selectedPileTypeID: hand is "1", machine is "2".
        /// </summary>
        public enum PileTypes
        {
            eHandPile = 1,
            eMachinePile
        }

        private const string INPUT_FILENAME_PILES = "pileGroupInputs.csv";
        /// <summary>
        /// Static, so it is resolved from the process's current directory when the type is first
        /// initialized, not when each dialog opens.
        /// </summary>
        private static string results_dir = Path.Combine(Directory.GetCurrentDirectory(), Constants.RESULTS_DIR_PILES);
        /// <summary>
        /// populateFormFromRow compares a row's pileType with this text to pick the hand radio; any
        /// other value is loaded as a machine pile.
        /// </summary>
        public static readonly string HAND = "Hand";
        public static readonly string MACHINE = "Machine";
        /// <summary>
        /// Created in the constructor before formReset, because every BecameSet call enables,
        /// disables or marks validations on it.
        /// </summary>
        private PileGroup _pg;
        /// <summary>
        /// Written only by the shape Checked handlers, as the integer of the checked Shapes member,
        /// and copied into each new row.
        /// </summary>
        private string selectedShapeID;
        /// <summary>
        /// "1" for hand, "2" for machine; set by BecameSet(PileTypes) and read by insertRowFromForm
        /// and getPileQuality.
        /// </summary>
        private string selectedPileTypeID;
        private bool _useMetric;
        private Dictionary<String, SpeciesData> _speciesDataList;
        /// <summary>
        /// Sorted list shared by both species combos, so a combo's SelectedIndex is a position in
        /// this list.
        /// </summary>
        private List<SpeciesTSN> _speciesNames;
        /// <summary>
        /// An ObservableCollection, so Add and RemoveAt show up in gridInputs at once.
        /// </summary>
        private ObservableCollection<PileRowRep> _pileInputs;
        /// <summary>
        /// Null until Done is clicked, then one comma-delimited string per row in _pileInputs
        /// order.
        /// </summary>
        private List<String> _PileRowsOutput;
        private string input_path = Path.Combine(results_dir, INPUT_FILENAME_PILES);
        private string output_path = Path.Combine(results_dir, Constants.RESULTS_FILENAME_PILES);

        /// <summary>
        /// The values 0 to 6 are the strings stored in selectedShapeID, which populateFormFromRow
        /// parses back with Int32.Parse and casts to this enum.
        /// </summary>
        public enum Shapes
        {
            eHalfSphere = 0,
            eParaboloid,
            eHalfCylinder,
            eHalfCone,
            eCone,
            eHalfEllipsoid,
            eIrregSolid
        } ;

        /// <summary>
        /// InitializeComponent must run first because every later step touches its controls. The
        /// species combos and unit labels both read _useMetric, so the constructor sets it before
        /// calling this. Done starts disabled even when rows are loaded.
        /// </summary>
        private void Init()
        {
            InitializeComponent();
            _PileRowsOutput = null;
            populateSpeciesCombos();
            reflectUnitSystem();
            cmdDone.IsEnabled = false;
        }

        /// <summary>
        /// pileGroups holds data lines without a header. The order matters: rows are loaded, then
        /// the grid is bound, then _pg is created before formReset uses it.
        /// </summary>
        public PileCalcMain(List<string> pileGroups, bool useMetric)
        {
            _useMetric = useMetric;
            Init();
            LoadPileFile(pileGroups);
            gridInputs.ItemsSource = _pileInputs;
            _pg = new PileGroup();
            // The panel is shown only when rows came in; formReset collapses it again whenever the
            // grid has no items.
            if (_pileInputs.Count > 0)
            {
                stackPanelGridInputs.Visibility = System.Windows.Visibility.Visible;
            }
            mainGrid.DataContext = _pg;
            formReset();
        }

        public bool UseMetric
        {
            get { return _useMetric; }
        }

        public Dictionary<string, SpeciesData> SpeciesData
        {
            get { return _speciesDataList; }
        }

        public PileGroup ThePile
        {
            get { return _pg; }
        }

        /// <summary>
        /// Returns null if the dialog closed without Done, and an empty list if Done was clicked
        /// with no rows.
        /// </summary>
        public List<String> GetPileRows()
        {
            return _PileRowsOutput;
        }

        /// <summary>
        /// Fills both species combos from the embedded wood-density CSV. Each entry's text is the
        /// scientific name followed by its density in the current unit system (metric or English).
        /// </summary>
        private void populateSpeciesCombos()
        {
            _speciesDataList = EditorUtils.ReadEmbeddedCSVPopulateDictionary("FFT.files.speciesWoodDensities.csv", 0);
            _speciesNames = new List<SpeciesTSN>();
            string name;
            foreach (string key in _speciesDataList.Keys)
            {
                name = String.Format("{0} ({1})", _speciesDataList[key].scientificName,
                                     _useMetric ? _speciesDataList[key].metricDensity : _speciesDataList[key].engDensity);
                _speciesNames.Add(new SpeciesTSN(name, key));
            }
            // sort by scientific name (or at least the combined string)
            _speciesNames = _speciesNames.OrderBy(i => i.Name).ToList();
            // combos
            cboSpecies1.ItemsSource = _speciesNames;
            cboSpecies2.ItemsSource = _speciesNames;
        }

        /// <summary>
        /// Writes unit names into the dimension and species labels, using m and g/cm3 for metric or
        /// ft and lb/ft3 for English.
        /// </summary>
        private void reflectUnitSystem()
        {
            string str;
            Label lbl = lblPileDimensions;
            str = "Pile Dimensions (";
            str += _useMetric ? "m" : "ft";
            str += "):";
            lbl.Content = str;
            // i = 1 fills the primary species label and i = 2 the secondary, with the same density
            // unit.
            for (int i = 1; i < 3; ++i)
            {
                lbl = i == 1 ? lblSp1 : lblSp2;
                str = i == 1 ? "Primary" : "Secondary";
                str += " species (wood density in ";
                str += _useMetric ? "g/cm3" : "lb/ft3";
                str += "):";
                lbl.Content = str;
            }
            string content = (string)lblNumberOfPiles.Content;
            // The Content must be a string holding the placeholder UNIT. After the first
            // replacement the placeholder is gone, so a second call would change nothing.
            lblNumberOfPiles.Content = content.Replace("UNIT", _useMetric ? "hectare" : "acre");
        }

        /// <summary>
        /// Clears all text inputs and sets the defaults: a hand pile with a half-sphere shape, plus
        /// the machine-only choices.
        /// </summary>
        private void formReset()
        {
            txtPileGroupID.Clear();
            txtPileGroupName.Clear();
            txtNumberOfPiles.Clear();
            txtH1.Clear();
            txtL1.Clear();
            txtW1.Clear();
            txtH2.Clear();
            txtL2.Clear();
            txtW2.Clear();
            txtPercentSoil.Clear();
            txtSpeciesPercent1.Clear();
            txtSpeciesPercent2.Clear();
            pileTypeHand.IsChecked = true;
            halfSphere.IsChecked = true;
            // Setting IsChecked on a radio that is already checked raises no Checked event, so
            // BecameSet is called directly to apply the field states anyway.
            BecameSet(Shapes.eHalfSphere);
            BecameSet(PileTypes.eHandPile);
            packingRatio10.IsChecked = true;
            pileQualityClean.IsChecked = true;
            pileCompConifer.IsChecked = true;
            // hide the input data grid ?
            if (gridInputs.Items.Count == 0)
            {
                stackPanelGridInputs.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Builds a PileRowRep from the current form and adds it to the grid's collection.
        /// </summary>
        private void insertRowFromForm()
        {
            PileRowRep row = new PileRowRep(this);
            row.pileGroupID = txtPileGroupID.Text;
            row.pileGroupName = txtPileGroupName.Text;
            row.numPiles = txtNumberOfPiles.Text;
            row.pileType = selectedPileTypeID;
            row.pileShape = selectedShapeID;
            // Disabled boxes give "", so a value typed for an earlier shape is not stored for a
            // shape that does not use it.
            row.W1 = txtW1.IsEnabled ? txtW1.Text : "";
            row.L1 = txtL1.IsEnabled ? txtL1.Text : "";
            row.H1 = txtH1.IsEnabled ? txtH1.Text : "";
            row.W2 = txtW2.IsEnabled ? txtW2.Text : "";
            row.L2 = txtL2.IsEnabled ? txtL2.Text : "";
            row.H2 = txtH2.IsEnabled ? txtH2.Text : "";
            // Hand rows get only a composition code: "1" for conifer, "2" otherwise. Machine rows
            // get species, soil and packing instead.
            if (selectedPileTypeID.Equals("1"))
            {
                row.handPileSpecies = pileCompConifer.IsChecked.Value ? "1" : "2";
            }
            else if (selectedPileTypeID.Equals("2"))
            {
                // A species must be selected: SelectedIndex -1 would make ElementAt throw.
                row.species1_TSN = _speciesNames.ElementAt(cboSpecies1.SelectedIndex).ID;
                row.species1_Percent = txtSpeciesPercent1.Text;
                // This is a text test. For example, "100" or "100.0" leaves species 2 empty, while
                // "60" stores it.
                if (!txtSpeciesPercent1.Text.Contains("100"))
                {
                    row.species2_TSN = _speciesNames.ElementAt(cboSpecies2.SelectedIndex).ID;
                    row.species2_Percent = txtSpeciesPercent2.Text;
                }
                row.soilPercent = txtPercentSoil.Text;
                // Stays "" when no packing radio is checked.
                string packVal = "";
                if (packingRatio10.IsChecked.Value)
                {
                    packVal = "10";
                }
                else if (packingRatio20.IsChecked.Value)
                {
                    packVal = "20";
                }
                else if (packingRatio25.IsChecked.Value)
                {
                    packVal = "25";
                }
                row.packingRatio = packVal;
            }
            // getPileQuality returns "" for hand piles, so only machine rows carry a quality code.
            row.pileQuality = getPileQuality();
            _pileInputs.Add(row);
            cmdDone.IsEnabled = true;
        }

        /// <summary>
        /// Loads row rowToUse into the form for editing. The row is removed from _pileInputs here,
        /// so adding it again puts it at the end, and Discard leaves it out.
        /// </summary>
        private void populateFormFromRow(int rowToUse)
        {
            {
                PileRowRep row = _pileInputs[rowToUse];
                _pileInputs.RemoveAt(rowToUse);
                txtPileGroupID.Text = row.pileGroupID;
                txtPileGroupName.Text = row.pileGroupName;
                txtNumberOfPiles.Text = row.numPiles;
                string tmp = row.pileShape;
                // Int32.Parse throws on a non-integer. An integer outside 0 to 6 matches no case
                // and leaves the current shape checked.
                Shapes shape = (Shapes)Int32.Parse(tmp);
                switch (shape)
                {
                    case Shapes.eHalfSphere:
                        // Checking a shape radio runs its Checked handler, which updates the
                        // picture, the enabled dimension boxes and selectedShapeID.
                        halfSphere.IsChecked = true;
                        break;
                    case Shapes.eParaboloid:
                        paraboloid.IsChecked = true;
                        break;
                    case Shapes.eHalfCylinder:
                        halfCylinder.IsChecked = true;
                        break;
                    case Shapes.eHalfCone:
                        halfCone.IsChecked = true;
                        break;
                    case Shapes.eCone:
                        cone.IsChecked = true;
                        break;
                    case Shapes.eHalfEllipsoid:
                        halfEllipsoid.IsChecked = true;
                        break;
                    case Shapes.eIrregSolid:
                        irregSolid.IsChecked = true;
                        break;
                }
                // All six boxes get text, even disabled ones; insertRowFromForm ignores the
                // disabled ones on the next add.
                txtW1.Text = row.W1;
                txtL1.Text = row.L1;
                txtH1.Text = row.H1;
                txtW2.Text = row.W2;
                txtL2.Text = row.L2;
                txtH2.Text = row.H2;
                if (row.pileType == HAND)
                {
                    pileTypeHand.IsChecked = true;
                    // Mirrors insertRowFromForm: "1" is conifer, and any other value selects
                    // shrub.
                    if (row.handPileSpecies.Equals("1"))
                    {
                        pileCompConifer.IsChecked = true;
                    }
                    else
                    {
                        pileCompShrub.IsChecked = true;
                    }
                }
                else
                {
                    // The machine radio's handler re-enables species 2. The double-click handler
                    // then calls checkSumSpeciesPercents, which disables it again when percent 1
                    // is 100.
                    pileTypeMachine.IsChecked = true;
                    txtPercentSoil.Text = row.soilPercent;
                    switch (row.packingRatio)
                    {
                        case "10":
                            packingRatio10.IsChecked = true;
                            break;
                        case "20":
                            packingRatio20.IsChecked = true;
                            break;
                        case "25":
                            packingRatio25.IsChecked = true;
                            break;
                        // An unknown packing value leaves the previously checked packing radio as
                        // it was.
                        default:
                            break;
                    }
                    // FindIndex returns -1 when the TSN is not in the list, which clears the
                    // combo's selection.
                    cboSpecies1.SelectedIndex = _speciesNames.FindIndex(x => x.ID.Equals(row.species1_TSN));
                    txtSpeciesPercent1.Text = row.species1_Percent;
                    // Uses the same text rule as insertRowFromForm, so the two stay symmetric.
                    if (!row.species1_Percent.Contains("100"))
                    {
                        cboSpecies2.SelectedIndex = _speciesNames.FindIndex(x => x.ID.Equals(row.species2_TSN));
                        txtSpeciesPercent2.Text = row.species2_Percent;
                    }
                }
                // Hand rows carry "", which matches no case, so the quality radios keep their
                // reset state.
                switch (row.pileQuality)
                {
                    case "1":
                        pileQualityClean.IsChecked = true;
                        break;
                    case "2":
                        pileQualityDirty.IsChecked = true;
                        break;
                    case "3":
                        pileQualityVDirty.IsChecked = true;
                        break;
                }
            }
        }

        private void cmdAddPileGroup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // _pg's rules, run by the bindings, must all pass, and the species percents must
            // sum to 100 if they are filled in
            if (!_pg.IsValid)
            {
                System.Windows.MessageBox.Show("Some inputs are invalid. Please correct invalid cells.", "Invalid input!");
            }
            else if (testSumTo100())
            {
                // The panel is shown first so the grid is visible once the row lands in it.
                stackPanelGridInputs.Visibility = System.Windows.Visibility.Visible;
                insertRowFromForm();
                gridInputs.IsEnabled = true;
                // Resets the form for the next group; the row just added keeps its values.
                formReset();
            }
            else
            {
                System.Windows.MessageBox.Show("Species percents must sum to 100.", "Invalid input!");
            }
        }

        /// <summary>
        /// Shows the picture for the checked shape. file is the radio's Tag, used as a base name
        /// under ../Images with a .gif extension.
        /// </summary>
        private void LoadSpecifiedImage(string file)
        {
            BitmapImage image = new BitmapImage();
            // BitmapImage properties such as UriSource only take effect when set between BeginInit
            // and EndInit.
            image.BeginInit();
            image.UriSource = new Uri("../Images/" + file + ".gif", UriKind.Relative);
            image.EndInit();
            imgPileShape.Source = image;
        }

        /// <summary>
        /// Every shape handler does the same three steps: show the picture, switch the dimension
        /// fields, and store the enum's integer as text ("0" here).
        /// </summary>
        private void halfSphere_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadSpecifiedImage(halfSphere.Tag as string);
            BecameSet(Shapes.eHalfSphere);
            selectedShapeID = "0";
        }


        private void paraboloid_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadSpecifiedImage(paraboloid.Tag as string);
            BecameSet(Shapes.eParaboloid);
            selectedShapeID = "1";
        }

        private void halfCylinder_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadSpecifiedImage(halfCylinder.Tag as string);
            BecameSet(Shapes.eHalfCylinder);
            selectedShapeID = "2";
        }

        private void halfCone_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadSpecifiedImage(halfCone.Tag as string);
            BecameSet(Shapes.eHalfCone);
            selectedShapeID = "3";
        }

        private void cone_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadSpecifiedImage(cone.Tag as string);
            BecameSet(Shapes.eCone);
            selectedShapeID = "4";
        }

        private void halfEllipsoid_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadSpecifiedImage(halfEllipsoid.Tag as string);
            BecameSet(Shapes.eHalfEllipsoid);
            selectedShapeID = "5";
        }

        private void irregSolid_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            LoadSpecifiedImage(irregSolid.Tag as string);
            BecameSet(Shapes.eIrregSolid);
            selectedShapeID = "6";
        }


        /// <summary>
        /// Both pile-type handlers delegate to BecameSet, which also sets selectedPileTypeID.
        /// </summary>
        private void pileTypeHand_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            BecameSet(PileTypes.eHandPile);
        }

        private void pileTypeMachine_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            BecameSet(PileTypes.eMachinePile);
        }


        /// <summary>
        /// Text that does not parse changes nothing. Exactly 100 disables species 2 and its
        /// validation. Any other number re-enables them and runs the sum check through
        /// checkSumSpeciesPercents.
        /// </summary>
        private void txtSpeciesPercent1_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            double pctl;
            if (Double.TryParse(txtSpeciesPercent1.Text, out pctl))
            {
                if (pctl == 100)
                {
                    cboSpecies2.IsEnabled = false;
                    _pg.DisableValidation("Sp2");
                    _pg.setValid("Sp2");
                    txtSpeciesPercent2.IsEnabled = false;
                    _pg.DisableValidation("P2");
                    _pg.setValid("P2");
                }
                else
                {
                    cboSpecies2.IsEnabled = true;
                    _pg.EnableValidation("Sp2");
                    txtSpeciesPercent2.IsEnabled = true;
                    _pg.EnableValidation("P2");
                    checkSumSpeciesPercents();
                }
            }
        }

        /// <summary>
        /// Re-checks the sum whenever the second percent loses focus.
        /// </summary>
        private void txtSpeciesPercent2_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            checkSumSpeciesPercents();
        }

        /// <summary>
        /// Opens a row for editing when the user double-clicks a data cell.
        /// </summary>
        private void gridInputs_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.IInputElement element = e.MouseDevice.DirectlyOver;
            if (element != null && element is System.Windows.FrameworkElement)
            {
                // Only clicks on an element whose parent is a DataGridCell count, so double-clicks
                // on headers or empty space do nothing.
                if (((System.Windows.FrameworkElement)element).Parent is DataGridCell)
                {
                    DataGrid grid = sender as DataGrid;
                    // Acts only when exactly one row is selected.
                    if (grid != null && grid.SelectedItems != null && grid.SelectedItems.Count == 1)
                    {
                        if (grid.SelectedItem is PileRowRep)
                        {
                            // The clicked row is found in the backing list, whose order differs
                            // from the grid's once a column has been sorted.
                            populateFormFromRow(_pileInputs.IndexOf((PileRowRep)grid.SelectedItem));
                            // Re-applies the species-2 state for the loaded percents; it may show
                            // the "must sum to 100" message if the row's percents do not add up.
                            checkSumSpeciesPercents();
                            // Done is disabled when the row taken out was the last one.
                            cmdDone.IsEnabled = _pileInputs.Count > 0;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Clears the form. A row opened by double-click was already removed, so discarding drops
        /// it.
        /// </summary>
        private void cmdDiscardPileGroup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            formReset();
        }

        private void cmdCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes with DialogResult false only if the user confirms with OK.
            if (System.Windows.MessageBox.Show("Close without saving changes?", "Confirm close", System.Windows.MessageBoxButton.OKCancel)
                == System.Windows.MessageBoxResult.OK)
            {
                DialogResult = false;
                this.Close();
            }
        }

        /// <summary>
        /// Serializes every row still in the grid into _PileRowsOutput, which GetPileRows returns.
        /// </summary>
        private void cmdDone_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _PileRowsOutput = new List<string>();
            foreach (PileRowRep row in _pileInputs)
            {
                _PileRowsOutput.Add(row.ReturnCommaDelimitedRow());
            }
            // True only when at least one row exists, so an empty list closes as false.
            DialogResult = _PileRowsOutput.Count > 0;
            this.Close();
        }

        /// <summary>
        /// Parses percent 1; if it does not parse, nothing changes. At 100, species 2 is disabled
        /// and marked valid. Otherwise species 2 is enabled and the sum is tested: a failed sum
        /// shows a message and tags P1 and P2 invalid, and a passing sum tags both valid.
        /// </summary>
        public void checkSumSpeciesPercents()
        {
            double pctl;
            if (Double.TryParse(txtSpeciesPercent1.Text, out pctl))
            {
                if (pctl == 100)
                {
                    cboSpecies2.IsEnabled = false;
                    _pg.DisableValidation("Sp2");
                    _pg.setValid("Sp2");
                    txtSpeciesPercent2.IsEnabled = false;
                    _pg.DisableValidation("P2");
                    _pg.setValid("P2");
                }
                else
                {
                    cboSpecies2.IsEnabled = true;
                    _pg.EnableValidation("Sp2");
                    txtSpeciesPercent2.IsEnabled = true;
                    _pg.EnableValidation("P2");
                    //   test sum to 100 
                    if (!testSumTo100())
                    {
                        System.Windows.MessageBox.Show("Species percents must sum to 100.", "Invalid input!");
                        _pg.tagInvalid("P1");
                        _pg.tagInvalid("P2");
                    }
                    else
                    {
                        _pg.tagValid("P1");
                        _pg.tagValid("P2");
                    }
                }
            }
        }

        /// <summary>
        /// Returns false only when both percents parse and their sum is not exactly 100, with no
        /// tolerance. For example, 70 and 30 pass, 70 and 20 fail, and 70 with a blank second
        /// percent passes.
        /// </summary>
        public bool testSumTo100()
        {
            bool isOk = true;
            double p1, p2;
            if (Double.TryParse(txtSpeciesPercent1.Text, out p1) && Double.TryParse(txtSpeciesPercent2.Text, out p2) && p1 + p2 != 100)
            {
                isOk = false;
            }
            return isOk;
        }

        public void LoadPileFile(string fileName)
        {
            // A missing file does nothing and leaves _pileInputs as it was.
            if(File.Exists(fileName))
            {
                List<string> pileGroups = new List<string>();

                using (StreamReader reader = new StreamReader(File.OpenRead(fileName)))
                {
                    // The first line is skipped as a header; every later line, blank ones
                    // included, is passed on.
                    reader.ReadLine(); // header line
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        pileGroups.Add(line);
                    }
                }

                LoadPileFile(pileGroups);
            }
       }

        /// <summary>
        /// Builds a new collection, one PileRowRep per line. The constructor binds the grid to it
        /// after this call.
        /// </summary>
        public void LoadPileFile(List<string> pileGroups)
        {
            _pileInputs = new ObservableCollection<PileRowRep>();
            foreach (string line in pileGroups)
            {
                _pileInputs.Add(new PileRowRep(this, line));
            }
        }

        /// <summary>
        /// Enables only the dimensions each shape uses. Half cylinder and half ellipsoid use W1, H1
        /// and L1. Paraboloid uses W1 and H1. Half sphere uses H1 alone. Cone and half cone use W1,
        /// L1 and W2. Irregular solid uses all six.
        /// </summary>
        public void BecameSet(Shapes shape)
        {
            switch (shape)
            {
                case Shapes.eHalfCylinder:
                case Shapes.eHalfEllipsoid:
                    txtW1.IsEnabled = true;
                    _pg.EnableValidation("W1");
                    txtH1.IsEnabled = true;
                    _pg.EnableValidation("H1");
                    txtL1.IsEnabled = true;
                    _pg.EnableValidation("L1");
                    txtW2.IsEnabled = false;
                    _pg.DisableValidation("W2");
                    // Each disabled field has its validation turned off and is also passed to
                    // setValid; the same pairing is repeated for every disabled field below.
                    _pg.setValid("W2");
                    txtH2.IsEnabled = false;
                    _pg.DisableValidation("H2");
                    _pg.setValid("H2");
                    txtL2.IsEnabled = false;
                    _pg.DisableValidation("L2");
                    _pg.setValid("L2");
                    break;
                case Shapes.eParaboloid:
                    txtW1.IsEnabled = true;
                    _pg.EnableValidation("W1");
                    txtH1.IsEnabled = true;
                    _pg.EnableValidation("H1");
                    txtL1.IsEnabled = false;
                    _pg.DisableValidation("L1");
                    _pg.setValid("L1");
                    txtW2.IsEnabled = false;
                    _pg.DisableValidation("W2");
                    _pg.setValid("W2");
                    txtH2.IsEnabled = false;
                    _pg.DisableValidation("H2");
                    _pg.setValid("H2");
                    txtL2.IsEnabled = false;
                    _pg.DisableValidation("L2");
                    _pg.setValid("L2");
                    break;
                case Shapes.eHalfSphere:
                    txtW1.IsEnabled = false;
                    _pg.DisableValidation("W1");
                    _pg.setValid("W1");
                    txtH1.IsEnabled = true;
                    _pg.EnableValidation("H1");
                    txtL1.IsEnabled = false;
                    _pg.DisableValidation("L1");
                    _pg.setValid("L1");
                    txtW2.IsEnabled = false;
                    _pg.DisableValidation("W2");
                    _pg.setValid("W2");
                    txtH2.IsEnabled = false;
                    _pg.DisableValidation("H2");
                    _pg.setValid("H2");
                    txtL2.IsEnabled = false;
                    _pg.DisableValidation("L2");
                    _pg.setValid("L2");
                    break;
                case Shapes.eHalfCone:
                case Shapes.eCone:
                    txtW1.IsEnabled = true;
                    _pg.EnableValidation("W1");
                    txtH1.IsEnabled = false;
                    _pg.DisableValidation("H1");
                    _pg.setValid("H1");
                    txtL1.IsEnabled = true;
                    _pg.EnableValidation("L1");
                    txtW2.IsEnabled = true;
                    _pg.EnableValidation("W2");
                    txtH2.IsEnabled = false;
                    _pg.DisableValidation("H2");
                    _pg.setValid("H2");
                    txtL2.IsEnabled = false;
                    _pg.DisableValidation("L2");
                    _pg.setValid("L2");
                    break;
                case Shapes.eIrregSolid: // all
                    txtW1.IsEnabled = true;
                    _pg.EnableValidation("W1");
                    txtH1.IsEnabled = true;
                    _pg.EnableValidation("H1");
                    txtL1.IsEnabled = true;
                    _pg.EnableValidation("L1");
                    txtW2.IsEnabled = true;
                    _pg.EnableValidation("W2");
                    txtH2.IsEnabled = true;
                    _pg.EnableValidation("H2");
                    txtL2.IsEnabled = true;
                    _pg.EnableValidation("L2");
                    break;
            }
        }

        /// <summary>
        /// Sets selectedPileTypeID and switches between the hand-only and machine-only parts of the
        /// form.
        /// </summary>
        public void BecameSet(PileTypes ptype)
        {
            switch (ptype)
            {
                case PileTypes.eHandPile:
                    // Grid rows 5 to 8 hold the machine-only inputs and row 9 the hand-only ones.
                    // The casts need those rows declared as RowDefinitionExtended, or they throw.
                    selectedPileTypeID = "1";
                    // hide the packing and species stuff
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[5]).Visible = false;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[6]).Visible = false;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[7]).Visible = false;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[8]).Visible = false;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[9]).Visible = true;
                    txtPercentSoil.IsEnabled = false;
                    _pg.DisableValidation("PercentSoil");
                    _pg.setValid("PercentSoil");
                    cboSpecies1.IsEnabled = false;
                    _pg.DisableValidation("Sp1");
                    _pg.setValid("Sp1");
                    txtSpeciesPercent1.IsEnabled = false;
                    _pg.DisableValidation("P1");
                    _pg.setValid("P1");
                    cboSpecies2.IsEnabled = false;
                    _pg.DisableValidation("Sp2");
                    _pg.setValid("Sp2");
                    txtSpeciesPercent2.IsEnabled = false;
                    _pg.DisableValidation("P2");
                    _pg.setValid("P2");
                    break;
                case PileTypes.eMachinePile:
                    selectedPileTypeID = "2";
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[5]).Visible = true;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[6]).Visible = true;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[7]).Visible = true;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[8]).Visible = true;
                    ((Extended.RowDefinitionExtended)mainGrid.RowDefinitions[9]).Visible = false;
                    txtPercentSoil.IsEnabled = true;
                    _pg.EnableValidation("PercentSoil");
                    cboSpecies1.IsEnabled = true;
                    _pg.EnableValidation("Sp1");
                    txtSpeciesPercent1.IsEnabled = true;
                    _pg.EnableValidation("P1");
                    // Species 2 is enabled here whatever percent 1 holds; checkSumSpeciesPercents
                    // turns it off again when percent 1 is 100.
                    cboSpecies2.IsEnabled = true;
                    _pg.EnableValidation("Sp2");
                    txtSpeciesPercent2.IsEnabled = true;
                    _pg.EnableValidation("P2");
                    break;
            }
        }

        /// <summary>
        /// Machine piles get "1" for clean, "2" for dirty and "3" otherwise. Hand piles get "",
        /// matching no case in populateFormFromRow.
        /// </summary>
        private string getPileQuality()
        {
            if (selectedPileTypeID.Equals("2")) // machine
            {
                if (pileQualityClean.IsChecked.Value)
                {
                    return "1";
                }
                else if (pileQualityDirty.IsChecked.Value)
                {
                    return "2";
                }
                else
                {
                    // "3" covers the very-dirty radio and also the case where no quality radio is
                    // checked.
                    return "3";
                }
            }
            return ""; // wasn't set
        }
    }
}
