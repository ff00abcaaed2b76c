/*
 * Lets the user pick, edit, save and delete environmental scenarios for one burn unit, and run the
 * FCCS, Consume and FEPS calculators with the chosen scenario. Scenarios are listed in
 * _evCollection: embedded resources come first, then every .ev file found under the application
 * folder. Selecting a scenario copies its fields into _evRep, the form's data context, converting
 * wind and temperature to metric when asked; saving copies them back into _formEV in mph and °F
 * and writes a file. The mode switches enable field groups and their validation, and Consume or
 * FEPS first require a burn unit with a size. Each run saves a changed or unsaved scenario, checks
 * that result files are not locked, runs the calculators in order and shows the results window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Reflection;
using System.IO;

namespace FFT
{
    public partial class EVForm : System.Windows.Window
    {
        /// <summary>
        /// Names of the embedded scenarios; populateEVCollection turns each name into the resource
        /// "FFT.files.&lt;name&gt;.ev" and lists these before any file on disk.
        /// </summary>
        public readonly string[] CANNED_SCENARIOS = new string[]
        {
            "FCCS_Benchmark_Inputs",
        };
        /// <summary>
        /// Bound object behind every field on the form (set as DataContext); it also holds the mode
        /// flags, per-field validation switches and the tracked values used by Changed().
        /// </summary>
        private EVRepClass _evRep;
        /// <summary>
        /// Scenario being edited; null after clearForm, so the next save builds a new scenario.
        /// When set, it is the same object held in _evCollection, so updateEVObject edits that
        /// entry directly.
        /// </summary>
        private EnvironmentalVariablesScenario _formEV;
        /// <summary>
        /// Source of the scenario list box; Item1 is the scenario name, which overwriteok compares
        /// when checking whether a save would overwrite.
        /// </summary>
        private ObservableCollection<Tuple<string, EnvironmentalVariablesScenario>> _evCollection;
        public BurnUnit _bu;
        private bool _useMetric;
        /// <summary>
        /// True when no fuelbed of the unit has treatment type "Activity"; it decides whether
        /// Consume's activity fields start enabled.
        /// </summary>
        private bool _noActivity;
        private bool _hasSouthern;
        /// <summary>
        /// Passed unchanged to BurnUnitForm each time it is opened.
        /// </summary>
        private List<string> _existingBUNames;

        /// <summary>
        /// The order matters: _evRep must exist before reflectBurnUnitStatus sets ValidUnit on it,
        /// and the list must be filled before index 0 is selected and loaded. Embedded scenarios
        /// are added first, so index 0 is the first canned scenario. FCCS mode is set before
        /// loading, and loadSelectedEV may then switch to FEPS or Consume if the scenario holds
        /// values for them.
        /// </summary>
        public EVForm(BurnUnit bu, List<string> existingBUNames, Boolean useMetric)
        {
            InitializeComponent();
            _evRep = new EVRepClass();
            _bu = bu;
            _useMetric = useMetric;
            _hasSouthern = HasSouthern(bu.Fuelbeds);
            _existingBUNames = existingBUNames;
            reflectBurnUnitStatus();

            _evCollection = new ObservableCollection<Tuple<string, EnvironmentalVariablesScenario>>();
            populateEVCollection();
            lbSavedEVFiles.ItemsSource = _evCollection;
            cbo_sourceFM1000hr.ItemsSource = get1000HrFMSources();
            cbo_season.ItemsSource = getSeasons();
            cbo_season.SelectedItem = Constants.SEASON_FALL;
            cbo_fireshape.ItemsSource = getFireShapes();
            setFormUnits();
            DataContext = _evRep;
            lbSavedEVFiles.Focus();
            _evRep.FCCSClicked = true;
            lbSavedEVFiles.SelectedIndex = 0;
            loadSelectedEV(_evCollection[0].Item2);
        }
        /// <summary>
        /// Returns true as soon as one fuelbed has treatment type "Natural (Southern)", and false
        /// for an empty dictionary.
        /// </summary>
        private bool HasSouthern(System.Collections.Generic.Dictionary<string, FuelbedProperties> fuelbeds)
        {
            foreach (KeyValuePair<string, FuelbedProperties> kvp in fuelbeds)
            {
                if ("Natural (Southern)" == kvp.Value.treatmentType) return true;
            }
            return false;
        }

        /// <summary>
        /// Runs from the constructor and again after the burn unit form closes, so the title, label
        /// and activity flag follow any change to the unit. _noActivity is recomputed from scratch:
        /// it becomes false if any single fuelbed is "Activity". The activity fields are only
        /// touched in Consume or FEPS mode, because in FCCS mode disableConsume keeps them off
        /// anyway.
        /// </summary>
        private void reflectBurnUnitStatus()
        {
            _evRep.ValidUnit = isValidUnit();
            Title = "Environmental Inputs -- " + _bu.UnitName;
            lblSelectEV.Content = "Select Environmental Scenario for '" + _bu.UnitName + "'";
            lblSelectEV.Content += (_evRep.ValidUnit ? ":" : " (an FCCS-only unit):");

            Dictionary<String, FuelbedProperties> fuelbeds = _bu.Fuelbeds;
            _noActivity = true;
            foreach (KeyValuePair<String, FuelbedProperties> entry in fuelbeds)
            {
                if (entry.Value.treatmentType.Equals("Activity")) _noActivity = false;
            }

            if (_evRep.ConsumeClicked || _evRep.FEPSClicked) {
                if (_noActivity)
                {
                    lbl_enableActivity.Visibility = System.Windows.Visibility.Visible;
                    disableConsumeActivityFields();
                }
                else
                {
                    lbl_enableActivity.Visibility = System.Windows.Visibility.Collapsed;
                    enableConsumeActivityFields();
                }
            }
        }

        /// <summary>
        /// A unit counts as valid, meaning saved, only when UnitSize is non-null; Consume and FEPS
        /// both need this.
        /// </summary>
        private bool isValidUnit()
        {
            return !(null == _bu.UnitSize);
        }

        /// <summary>
        /// Rebuilds the whole list, so it runs after every save and delete to pick up the change on
        /// disk. Clearing the collection empties the list box's selection, which OnSelectionChanged
        /// ignores.
        /// </summary>
        private void populateEVCollection()
        {
            _evCollection.Clear();
            foreach (var name in CANNED_SCENARIOS)
            {
                // For example, "FCCS_Benchmark_Inputs" becomes the resource name
                // "FFT.files.FCCS_Benchmark_Inputs.ev".
                string filepath = string.Format(@"FFT.files.{0}.ev",name);
                using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(filepath))
                {
                    EnvironmentalVariablesScenario evs = new EnvironmentalVariablesScenario(s);
                    _evCollection.Add(new Tuple<string,EnvironmentalVariablesScenario>(evs.evName, evs));
                }
            }

            DirectoryInfo di = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Searches all subdirectories of the application folder, so a scenario saved anywhere
            // below it is listed, and two files with the same scenario name both appear.
            string[] fileList = WindowUtils.FindFiles(Path.Combine(di.FullName), "*.ev", SearchOption.AllDirectories);
            foreach (string files in fileList)
            {
                EVFile evFile = new EVFile(files);
                EnvironmentalVariablesScenario et = new EnvironmentalVariablesScenario(evFile);
                _evCollection.Add(new Tuple<string, EnvironmentalVariablesScenario>(et.evName, et));
            }
        }

        /// <summary>
        /// Choices for the fire shape box; clearForm and enableFEPS fall back to "linear", the
        /// first of them.
        /// </summary>
        private List<string> getFireShapes()
        {
            string[] fireShapes = new string[] { "linear", "ellipse" };
            return fireShapes.ToList();
        }

        private List<string> getSeasons() 
        {
            return new List<string> { Constants.SEASON_FALL, Constants.SEASON_WINTER, Constants.SEASON_SPRING, Constants.SEASON_SUMMER };
        }

        /// <summary>
        /// Choices for the 1000-hr moisture source; "MEAS-Th" is the default in clearForm and
        /// enableConsumeActivityFields.
        /// </summary>
        private List<string> get1000HrFMSources()
        {
            string[] sources = new string[]{"MEAS-Th","NFDRS-Th"};
            return sources.ToList();
        }

        /// <summary>
        /// Only the labels change here; the values themselves are converted in loadSelectedEV and
        /// updateEVObject.
        /// </summary>
        private void setFormUnits()
        {
            lblWindspeed.Content = _useMetric ? "Windspeed (kph):" : "Windspeed (mph):";
            lbl_mfwind.Content = _useMetric ? "Midflame Windspeed (kph):" : "Midflame Windspeed (mph):";
            lbl_tpwind.Content = _useMetric ? "Transport Windspeed (kph):" : "Transport Windspeed (mph):";
            lblTemp.Content = _useMetric ? "Air Temp (°C):" : "Air Temp (°F):";
        }

        // Formatting
        private bool isPopulated(string val)
        {
            // Null, empty and whitespace-only strings all count as not populated.
            return null != val && !val.Trim().Equals("");
        }

        /// <summary>
        /// Copies every scenario field into _evRep, replacing a missing value with "", except
        /// season, which falls back to fall. Wind speeds are stored in mph and temperatures in °F;
        /// in metric mode they are converted first, then rounded by precision1orNone.
        /// </summary>
        private void loadSelectedEV(EnvironmentalVariablesScenario selectedEV)
        {            
            _formEV = selectedEV;
            lblEditTitle.Content = "Edit Selected Environmental Scenario:";
            _evRep.EVName = isPopulated(selectedEV.evName) ? selectedEV.evName : "";
            _evRep.FMHerb = isPopulated(selectedEV.fm_herb) ? selectedEV.fm_herb : "";
            _evRep.FMShrub = isPopulated(selectedEV.fm_shrub) ? selectedEV.fm_shrub : "";
            _evRep.FMCrown = isPopulated(selectedEV.fm_crown) ? selectedEV.fm_crown : "";
            _evRep.FM1hr = isPopulated(selectedEV.fm_1hr) ? selectedEV.fm_1hr : "";
            _evRep.FM10hr = isPopulated(selectedEV.fm_10hr) ? selectedEV.fm_10hr : "";
            _evRep.FM100hr = isPopulated(selectedEV.fm_100hr) ? selectedEV.fm_100hr : "";
            _evRep.Slope = isPopulated(selectedEV.slope) ? selectedEV.slope : "";
            String ws;
            if (isPopulated(selectedEV.windspeed))
            {
                // Example in imperial mode: a stored "7.25" is not converted, and precision1orNone
                // shows it as "7.2".
                ws = _useMetric ? Conversions.MphToKph(selectedEV.windspeed) : selectedEV.windspeed;
                _evRep.Windspeed = precision1orNone(ws);
            }
            else _evRep.Windspeed = "";
            _evRep.FM1000hr = isPopulated(selectedEV.fm_1000hr) ? selectedEV.fm_1000hr : "";
            _evRep.FMDuff = isPopulated(selectedEV.fm_duff) ? selectedEV.fm_duff : "";
            _evRep.FMLitter = isPopulated(selectedEV.fm_litter) ? selectedEV.fm_litter : "";
            _evRep.ConShrub = isPopulated(selectedEV.con_shrub) ? selectedEV.con_shrub : "";
            _evRep.ConCanopy = isPopulated(selectedEV.con_canopy) ? selectedEV.con_canopy : "";
            _evRep.ConPiles = isPopulated(selectedEV.con_piles) ? selectedEV.con_piles : "";
            _evRep.Season = isPopulated(selectedEV.season) ? selectedEV.season : Constants.SEASON_FALL;
            _evRep.DuffPctAvail = isPopulated(selectedEV.duff_pct_available) ? selectedEV.duff_pct_available : "";
            _evRep.SoundPctAvail = isPopulated(selectedEV.sound_pct_available) ? selectedEV.sound_pct_available : "";
            _evRep.RottenPctAvail = isPopulated(selectedEV.rotten_pct_available) ? selectedEV.rotten_pct_available : "";
            _evRep.DaysSinceRain = isPopulated(selectedEV.dayssincerain) ? selectedEV.dayssincerain : "";
            _evRep.IgnitionLength = isPopulated(selectedEV.ignition_length) ? selectedEV.ignition_length : "";
            _evRep.SourceFM1000hr = isPopulated(selectedEV.source_fm_1000hr) ? selectedEV.source_fm_1000hr : "";
            // Harvested is stored as text: empty or "0" means false, and any other value, such as
            // "1" written by updateEVObject, means true.
            if (!isPopulated(selectedEV.harvested) || selectedEV.harvested.Equals("0"))
                _evRep.Harvested = false;
            else
                _evRep.Harvested = true;

            if (isPopulated(selectedEV.temp_min)) {
                String tempMin = _useMetric ? Conversions.FToC(selectedEV.temp_min) : selectedEV.temp_min;
                _evRep.TempMin = precision1orNone(tempMin);
            } else {
                _evRep.TempMin = "";
            }

            if (isPopulated(selectedEV.temp_max)) {
                String tempMax = _useMetric ? Conversions.FToC(selectedEV.temp_max) : selectedEV.temp_max; 
                _evRep.TempMax = precision1orNone(tempMax);
            } else {
                _evRep.TempMax = "";
            }

            _evRep.RhMin = isPopulated(selectedEV.rh_min) ? selectedEV.rh_min : "";
            _evRep.RhMax = isPopulated(selectedEV.rh_max) ? selectedEV.rh_max : "";

            if (isPopulated(selectedEV.midflame_windspeed_min)) {
                String midflameMin = _useMetric ? Conversions.MphToKph(selectedEV.midflame_windspeed_min) : selectedEV.midflame_windspeed_min;
                _evRep.MFWindMin = precision1orNone(midflameMin);
            } else {
                _evRep.MFWindMin = "";
            }

            if (isPopulated(selectedEV.midflame_windspeed_max)) {
                String midflameMax = _useMetric ? Conversions.MphToKph(selectedEV.midflame_windspeed_max) : selectedEV.midflame_windspeed_max;
                _evRep.MFWindMax = precision1orNone(midflameMax);
            } else {
                _evRep.MFWindMax = "";
            }

            if (isPopulated(selectedEV.transport_windspeed_min)) {
                String transportMin = _useMetric ? Conversions.MphToKph(selectedEV.transport_windspeed_min) : selectedEV.transport_windspeed_min;
                _evRep.TPWindMin = precision1orNone(transportMin);
            } else {
                _evRep.TPWindMin = "";
            }

            if (isPopulated(selectedEV.transport_windspeed_max)) {
                String transportMax = _useMetric ? Conversions.MphToKph(selectedEV.transport_windspeed_max) : selectedEV.transport_windspeed_max;
                _evRep.TPWindMax = precision1orNone(transportMax);
            } else {
                _evRep.TPWindMax = "";
            }
            
            _evRep.Sunrise = isPopulated(selectedEV.sunrise) ? selectedEV.sunrise : "";
            _evRep.Midday = isPopulated(selectedEV.midday) ? selectedEV.midday : "";
            _evRep.Sunset = isPopulated(selectedEV.sunset) ? selectedEV.sunset : "";
            _evRep.FireShape = isPopulated(selectedEV.fireShape) ? selectedEV.fireShape : "";
            _evRep.FireStart = isPopulated(selectedEV.firestart) ? selectedEV.firestart : "";
            _evRep.FireStop = isPopulated(selectedEV.firestop) ? selectedEV.firestop : "";

            // Runs after every field has been assigned, as clearForm and saveEV also do after
            // changing fields in bulk, so the tracked values match what the form now shows.
            _evRep.UpdateTrackedValues();
            
            // Picks the mode from the loaded data: a minimum temperature means FEPS, otherwise a
            // 1000-hr moisture means Consume. With neither, the current mode stays as it is.
            if (hasFEPSVars()) _evRep.FEPSClicked = true;
            else if (hasConsumeVars()) _evRep.ConsumeClicked = true;
        }

        /// <summary>
        /// Rounds to one decimal and drops a trailing ".0". Traces: "12.34" rounds to 12.3 and
        /// returns "12.3"; "12.04" rounds to 12.0, splits into "12" and "0", and returns "12"; "12"
        /// has no dot and is returned as it is. Math.Round on decimal rounds halves to even, so
        /// "2.25" gives "2.2". Text that is not a number makes Convert.ToDecimal throw.
        /// </summary>
        private String precision1orNone(String val) 
        {
            String result = Convert.ToString(Math.Round(Convert.ToDecimal(val), 1));
            String[] numSplit = result.Split('.');
            if (1 == numSplit.Length) return numSplit[0];
            else if ("0" == numSplit[1]) return numSplit[0];
            else return result;
        }

        /// <summary>
        /// Checks the form value, already converted, rather than the scenario, so it reflects what
        /// loadSelectedEV just assigned.
        /// </summary>
        private bool hasFEPSVars()
        {
            return null != _evRep.TempMin && !_evRep.TempMin.Trim().Equals("");
        }

        private bool hasConsumeVars()
        {
            return null != _evRep.FM1000hr && !_evRep.FM1000hr.Trim().Equals("");
        }

        /// <summary>
        /// Sets _formEV to null so a later save creates a new scenario instead of changing the
        /// selected one. The defaults match the first entries of the season, source and fire shape
        /// lists.
        /// </summary>
        private void clearForm()
        {
            _formEV = null;
            lblEditTitle.Content = "Define New Environmental Scenario:";
            
            _evRep.EVName = "";
            _evRep.FMHerb = "";
            _evRep.FMShrub = "";
            _evRep.FMCrown = "";
            _evRep.FM1hr = "";
            _evRep.FM10hr = "";
            _evRep.FM100hr = "";
            _evRep.Slope = "";
            _evRep.Windspeed = "";
            _evRep.FM1000hr = "";
            _evRep.FMDuff = "";
            _evRep.FMLitter = "";
            _evRep.ConShrub = "";
            _evRep.ConCanopy = "";
            _evRep.ConPiles = "";
            _evRep.Season = Constants.SEASON_FALL;
            _evRep.DaysSinceRain = "";
            _evRep.IgnitionLength = "";
            _evRep.SourceFM1000hr = "MEAS-Th";
            _evRep.Harvested = false;
            _evRep.TempMin = "";
            _evRep.TempMax = "";
            _evRep.RhMin = "";
            _evRep.RhMax = "";
            _evRep.MFWindMin = "";
            _evRep.MFWindMax = "";
            _evRep.TPWindMin = "";
            _evRep.TPWindMax = "";
            _evRep.FireShape = "linear";
            _evRep.Sunrise = "";
            _evRep.Midday = "";
            _evRep.Sunset = "";
            _evRep.FireStart = "";
            _evRep.FireStop = "";
            
            _evRep.UpdateTrackedValues();
        }

        private void fccs_Checked(object sender, RoutedEventArgs e)
        {
            BecameSet(Tools.FCCS);
        }
        
        /// <summary>
        /// Consume and FEPS both go through the saved-unit check; FCCS needs no unit size and is
        /// applied directly.
        /// </summary>
        private void consume_Checked(object sender, RoutedEventArgs e)
        {
            CheckForValidUnit(Tools.Consume);
        }

        private void feps_Checked(object sender, RoutedEventArgs e)
        {
            CheckForValidUnit(Tools.FEPS);
        }
        
        /// <summary>
        /// If the user cancels the prompt, or closes the burn unit form without giving the unit a
        /// size, the mode falls back to FCCS by setting FCCSClicked.
        /// </summary>
        private void CheckForValidUnit(Tools tool)
        {
            MessageBoxResult result = CheckAndSaveUnit();
            if (MessageBoxResult.OK == result && isValidUnit()) BecameSet(tool);
            else _evRep.FCCSClicked = true;
        }
        
        /// <summary>
        /// Returns OK without asking when the unit is already valid. Otherwise it returns the
        /// user's answer, and after OK the burn unit form has been shown modally, so the caller can
        /// check isValidUnit again.
        /// </summary>
        private MessageBoxResult CheckAndSaveUnit()
        {
            MessageBoxResult result = MessageBoxResult.OK;
            if (!isValidUnit())
            {
                result = MessageBox.Show(
                    this,
                    "Consume and FEPS each require a saved burn unit to run.\n\nI want to save this burn unit.",
                    "Save burn unit?",
                    MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    openBurnUnitForm();
                }
            }
            return result;
        }
        
        /// <summary>
        /// FEPS enables the Consume fields as well, because a FEPS run also runs FCCS and Consume
        /// first (see cmdRunFeps_Click). Leaving FCCS clears the reserved name so that the scenario
        /// must be renamed before it is saved.
        /// </summary>
        public void BecameSet(Tools tool)
        {
            switch (tool)
            {
                case Tools.FCCS:
                    disableConsume();
                    disableFEPS();
                    break;
                case Tools.Consume:
                    enableConsume();
                    disableFEPS();
                    clearReservedScenarioName();
                    break;
                case Tools.FEPS:
                    enableConsume();
                    enableFEPS();
                    clearReservedScenarioName();
                    break;
            }
        }
        /// <summary>
        /// Blanks the name only when it equals the reserved name and Consume or FEPS is checked.
        /// EVName is never null here, because loadSelectedEV and clearForm always assign a string.
        /// </summary>
        private void clearReservedScenarioName()
        {
            if(_evRep.EVName.Equals(RESERVED_NAMES[0]))
            {
                if( true == consume.IsChecked || 
                    true == feps.IsChecked)
                {
                    _evRep.EVName = "";
                }
            }
        }
        /// <summary>
        /// Each control is enabled together with its validation, so that fields which are off never
        /// block IsValid.
        /// </summary>
        private void enableConsume()
        {
            txt_fm_1000hr.IsEnabled = true; _evRep.EnableValidation("FM1000hr");
            txt_fm_duff.IsEnabled = true; _evRep.EnableValidation("FMDuff");
            txt_con_shrub.IsEnabled = true; _evRep.EnableValidation("ConShrub");
            txt_con_canopy.IsEnabled = true; _evRep.EnableValidation("ConCanopy");
            txt_con_piles.IsEnabled = true; _evRep.EnableValidation("ConPiles");
            cbo_season.IsEnabled = true; _evRep.EnableValidation("Season");
            txt_duff_pct_available.IsEnabled = true; _evRep.EnableValidation("DuffPctAvail");
            txt_sound_pct_available.IsEnabled = true; _evRep.EnableValidation("SoundPctAvail");
            txt_rotten_pct_available.IsEnabled = true; _evRep.EnableValidation("RottenPctAvail");
            txt_fm_litter.IsEnabled = true; _evRep.EnableValidation("FMLitter");

            // A unit without activity fuelbeds keeps the activity fields off and shows the label
            // offering to enable them; enableActivity_Click handles that link.
            if (_noActivity)
            {
                lbl_enableActivity.Visibility = System.Windows.Visibility.Visible;
                disableConsumeActivityFields();
            }
            else
            {
                lbl_enableActivity.Visibility = System.Windows.Visibility.Collapsed;
                enableConsumeActivityFields();
            }
        }

        /// <summary>
        /// The harvested checkbox has no validation to switch. An empty moisture source is given
        /// "MEAS-Th" so that the newly validated box is not left blank.
        /// </summary>
        private void enableConsumeActivityFields()
        {
            txt_dayssincerain.IsEnabled = true; _evRep.EnableValidation("DaysSinceRain");
            txt_ignition_length.IsEnabled = true; _evRep.EnableValidation("IgnitionLength");
            chk_harvested.IsEnabled = true;
            cbo_sourceFM1000hr.IsEnabled = true; _evRep.EnableValidation("SourceFM1000hr");
            if(_evRep.SourceFM1000hr == "")
            {
                _evRep.SourceFM1000hr  = "MEAS-Th";
            }
        }

        /// <summary>
        /// Also turns the activity fields off and hides their enable label, since they belong to
        /// Consume.
        /// </summary>
        private void disableConsume()
        {
            txt_fm_1000hr.IsEnabled = false; _evRep.DisableValidation("FM1000hr");
            txt_fm_duff.IsEnabled = false; _evRep.DisableValidation("FMDuff");
            txt_fm_litter.IsEnabled = false; _evRep.DisableValidation("FMLitter");
            txt_con_shrub.IsEnabled = false; _evRep.DisableValidation("ConShrub");
            txt_con_canopy.IsEnabled = false; _evRep.DisableValidation("ConCanopy");
            txt_con_piles.IsEnabled = false; _evRep.DisableValidation("ConPiles");
            cbo_season.IsEnabled = false; _evRep.DisableValidation("Season");
            txt_duff_pct_available.IsEnabled = false; _evRep.DisableValidation("DuffPctAvail");
            txt_sound_pct_available.IsEnabled = false; _evRep.DisableValidation("SoundPctAvail");
            txt_rotten_pct_available.IsEnabled = false; _evRep.DisableValidation("RottenPctAvail");

            lbl_enableActivity.Visibility = System.Windows.Visibility.Collapsed;

            disableConsumeActivityFields();
        }

        /// <summary>
        /// Besides switching validation off, SetValid is called for each field so that no earlier
        /// error remains once it is off. The two notifications then make the bindings read
        /// IsValidConsume and IsValid again.
        /// </summary>
        private void disableConsumeActivityFields()
        {
            txt_dayssincerain.IsEnabled = false; _evRep.DisableValidation("DaysSinceRain"); _evRep.SetValid("DaysSinceRain");
            txt_ignition_length.IsEnabled = false; _evRep.DisableValidation("IgnitionLength"); _evRep.SetValid("IgnitionLength");
            cbo_sourceFM1000hr.IsEnabled = false; _evRep.DisableValidation("SourceFM1000hr"); _evRep.SetValid("SourceFM1000hr");
            chk_harvested.IsEnabled = false;
            _evRep.InternalFireNotifyPropertyChanged("IsValidConsume");
            _evRep.InternalFireNotifyPropertyChanged("IsValid");
        }

        private void enableFEPS()
        {
            txt_temp_min.IsEnabled = true; _evRep.EnableValidation("TempMin");
            txt_temp_max.IsEnabled = true; _evRep.EnableValidation("TempMax");
            txt_rh_min.IsEnabled = true; _evRep.EnableValidation("RhMin");
            txt_rh_max.IsEnabled = true; _evRep.EnableValidation("RhMax");
            txt_mfwind_min.IsEnabled = true; _evRep.EnableValidation("MFWindMin");
            txt_mfwind_max.IsEnabled = true; _evRep.EnableValidation("MFWindMax");
            txt_tpwind_min.IsEnabled = true; _evRep.EnableValidation("TPWindMin");
            txt_tpwind_max.IsEnabled = true; _evRep.EnableValidation("TPWindMax");
            cbo_fireshape.IsEnabled = true; _evRep.EnableValidation("FireShape");
            // A scenario without FEPS values loads an empty fire shape; "linear" fills it so the
            // validated box has a value.
            if(_evRep.FireShape == "")
            {
                _evRep.FireShape = "linear";
            }
            txt_sunrise.IsEnabled = true; _evRep.EnableValidation("Sunrise");
            txt_midday.IsEnabled = true; _evRep.EnableValidation("Midday");
            txt_sunset.IsEnabled = true; _evRep.EnableValidation("Sunset");
            txt_firestart.IsEnabled = true; _evRep.EnableValidation("FireStart");
            txt_firestop.IsEnabled = true; _evRep.EnableValidation("FireStop");
        }

        private void disableFEPS()
        {
            txt_temp_min.IsEnabled = false; _evRep.DisableValidation("TempMin");
            txt_temp_max.IsEnabled = false; _evRep.DisableValidation("TempMax");
            txt_rh_min.IsEnabled = false; _evRep.DisableValidation("RhMin");
            txt_rh_max.IsEnabled = false; _evRep.DisableValidation("RhMax");
            txt_mfwind_min.IsEnabled = false; _evRep.DisableValidation("MFWindMin");
            txt_mfwind_max.IsEnabled = false; _evRep.DisableValidation("MFWindMax");
            txt_tpwind_min.IsEnabled = false; _evRep.DisableValidation("TPWindMin");
            txt_tpwind_max.IsEnabled = false; _evRep.DisableValidation("TPWindMax");
            cbo_fireshape.IsEnabled = false; _evRep.DisableValidation("FireShape");
            txt_sunrise.IsEnabled = false; _evRep.DisableValidation("Sunrise");
            txt_midday.IsEnabled = false; _evRep.DisableValidation("Midday");
            txt_sunset.IsEnabled = false; _evRep.DisableValidation("Sunset");
            txt_firestart.IsEnabled = false; _evRep.DisableValidation("FireStart");
            txt_firestop.IsEnabled = false; _evRep.DisableValidation("FireStop");
        }

        /// <summary>
        /// Inverse of loadSelectedEV: copies form values back and converts metric wind to mph and
        /// metric temperature to °F, so files always hold imperial units. Empty fields are copied
        /// as they are, without conversion.
        /// </summary>
        private void updateEVObject()
        {
            if (null == _formEV) _formEV = new EnvironmentalVariablesScenario(_evRep.EVName);

            _formEV.evName = _evRep.EVName;
            _formEV.fm_herb = _evRep.FMHerb;
            _formEV.fm_shrub = _evRep.FMShrub;
            _formEV.fm_crown = _evRep.FMCrown;
            _formEV.fm_1hr = _evRep.FM1hr;
            _formEV.fm_10hr = _evRep.FM10hr;
            _formEV.fm_100hr = _evRep.FM100hr;
            _formEV.slope = _evRep.Slope;
            String windspeed = isPopulated(_evRep.Windspeed) && _useMetric ? Conversions.KphToMphIntegral(_evRep.Windspeed) : _evRep.Windspeed;
            _formEV.windspeed = windspeed;
            _formEV.fm_1000hr = _evRep.FM1000hr;
            _formEV.fm_duff = _evRep.FMDuff;
            _formEV.fm_litter = _evRep.FMLitter;
            _formEV.con_shrub = _evRep.ConShrub;
            _formEV.con_canopy = _evRep.ConCanopy;
            _formEV.con_piles = _evRep.ConPiles;
            _formEV.season = _evRep.Season;
            _formEV.duff_pct_available = _evRep.DuffPctAvail;
            _formEV.sound_pct_available = _evRep.SoundPctAvail;
            _formEV.rotten_pct_available = _evRep.RottenPctAvail;
            _formEV.dayssincerain = _evRep.DaysSinceRain;
            _formEV.ignition_length = _evRep.IgnitionLength;
            _formEV.source_fm_1000hr = _evRep.SourceFM1000hr;
            // Written as "1" or "0", the values loadSelectedEV reads back.
            _formEV.harvested = _evRep.Harvested ? "1" : "0";
            
            _formEV.temp_min = isPopulated(_evRep.TempMin) && _useMetric ? Conversions.CToF(_evRep.TempMin) : _evRep.TempMin;
            _formEV.temp_max = isPopulated(_evRep.TempMax) && _useMetric ? Conversions.CToF(_evRep.TempMax) : _evRep.TempMax;
            _formEV.rh_min = _evRep.RhMin;
            _formEV.rh_max = _evRep.RhMax;

            String windMin = isPopulated(_evRep.MFWindMin) && _useMetric ? Conversions.KphToMph(_evRep.MFWindMin) : _evRep.MFWindMin;
            _formEV.midflame_windspeed_min = windMin;

            String windMax = isPopulated(_evRep.MFWindMax) && _useMetric ? Conversions.KphToMph(_evRep.MFWindMax) : _evRep.MFWindMax;
            _formEV.midflame_windspeed_max = windMax;

            String transportMin = isPopulated(_evRep.TPWindMin) && _useMetric ? Conversions.KphToMph(_evRep.TPWindMin) : _evRep.TPWindMin;
            _formEV.transport_windspeed_min = transportMin;

            String transportMax = isPopulated(_evRep.TPWindMax) && _useMetric ? Conversions.KphToMph(_evRep.TPWindMax) : _evRep.TPWindMax;
            _formEV.transport_windspeed_max = transportMax;

            _formEV.fireShape = _evRep.FireShape;
            _formEV.sunrise = _evRep.Sunrise;
            _formEV.midday = _evRep.Midday;
            _formEV.sunset = _evRep.Sunset;
            _formEV.firestart = _evRep.FireStart;
            _formEV.firestop = _evRep.FireStop;
        }

        /// <summary>
        /// Returns false without writing anything if overwriteok refuses, for example for a
        /// reserved name or a declined overwrite. The file name is derived from the scenario name.
        /// After writing, the list is rebuilt and the entry with the same name is selected again;
        /// if several match, the last one wins. That selection fires OnSelectionChanged, which
        /// reloads the form from the saved scenario.
        /// </summary>
        private bool saveEV(bool saveSilently = false)
        {
            bool answer = false;
            if (overwriteok(txt_evName.Text))
            {
                string oldEVName = _evRep.EVName;
                updateEVObject();
                string filename = WindowUtils.GetSafeFileName(oldEVName)+".ev";
                _formEV.writeEVFile(filename);
                _evRep.UpdateTrackedValues();
                if(!saveSilently) MessageBox.Show("Environmental scenario '" + txt_evName.Text + "' saved to file " + filename + ".", "Environmental Scenario Saved");
                populateEVCollection();
                int index = 0;
                foreach (Tuple<string, EnvironmentalVariablesScenario> t in _evCollection)
                {
                    EnvironmentalVariablesScenario evt = t.Item2;
                    if (evt.evName.Equals(oldEVName))
                    {
                        lbSavedEVFiles.SelectedIndex = index;
                    }
                    ++index;
                }
                answer = true;
            }
            return answer;
         }

        /// <summary>
        /// Scenario names that can never be saved; clearReservedScenarioName checks only index 0.
        /// </summary>
        public static readonly string[] RESERVED_NAMES = new string[1]
        {
            "FCCS Benchmark Inputs",
        };
        /// <summary>
        /// A reserved name is cleared and focus moves to the name box so the user can type a new
        /// one. Otherwise the trimmed name is compared with each listed name; the first match asks
        /// Yes/No, and only No stops the save. A name not in the list is always accepted.
        /// </summary>
        private bool overwriteok(string evName)
        {
            if (RESERVED_NAMES.Contains(evName))
            {
                _evRep.EVName = "";
                txt_evName.Focus();
                return false;
            }
            foreach (Tuple<string, EnvironmentalVariablesScenario> t in _evCollection)
            {
                if (t.Item1.Equals(_evRep.EVName.Trim()))
                {
                    string msg = "Overwrite exisiting scenario '" + evName + "'?\n If no, rename to save as new scenario.";
                    MessageBoxResult result = MessageBox.Show(msg, "Confirm overwrite", MessageBoxButton.YesNo);
                    return result != MessageBoxResult.No;
                }
            }
            return true;
        }
        /// <summary>
        /// Shown modally. Afterwards the unit's status is read again here and the owner, which must
        /// be a FuelbedSelector, reloads its burn units. Any exception is passed to
        /// FFTHandleException rather than being raised.
        /// </summary>
        private void openBurnUnitForm()
        {
            BurnUnitForm buForm = new BurnUnitForm(_bu, _existingBUNames, _useMetric);
            try
            {
                buForm.Owner = this;
                buForm.ShowDialog();
                reflectBurnUnitStatus();
                ((FuelbedSelector)this.Owner).loadBurnUnits();
            }
            catch (Exception ex)
            {
                WindowUtils.FFTHandleException("BurnUnitForm exception", ex);
            }
        }

        // Tie into Results
        private void WriteEVDataShowResults(Results.ResultsType rt)
        {
            // Each results helper first writes the report data for this unit and scenario, then
            // opens a modal Results window of the requested type.
            EVReportData et = new EVReportData(_useMetric, _bu, _formEV);
            et.WriteEVReportData();
            Results r = new Results(_useMetric, rt);
            r.Owner = this;
            r.ShowDialog();
        }
        private void WriteEVDataShowFCCSResults()
        {
            Results.ResultsType thisType = Results.ResultsType.eRESULTS_FCCS;
            EVReportData et = new EVReportData(_useMetric, _bu, _formEV);
            et.WriteEVReportData();
            Results r = new Results(_useMetric, thisType);
            r.Owner = this;
            r.ShowDialog();
        }

        private void WriteEVDataShowConsumeResults()
        {
            Results.ResultsType thisType = Results.ResultsType.eRESULTS_CONSUME;
            EVReportData et = new EVReportData(_useMetric, _bu, _formEV);
            et.WriteEVReportData();
            Results r = new Results(_useMetric, thisType);
            r.Owner = this;
            r.ShowDialog();
        }

        private void WriteEVDataShowFEPSResults()
        {
            Results.ResultsType thisType = Results.ResultsType.eRESULTS_FEPS;
            EVReportData et = new EVReportData(_useMetric, _bu, _formEV);
            et.WriteEVReportData();
            Results r = new Results(_useMetric, thisType);
            r.Owner = this;
            // FEPS results get the stop hour plus one, so "17" is passed as "18". The hour is
            // parsed as a number, as its validator reads it, so a valid "17.5" gives "18.5".
            r.FireStop = (Double.Parse(_formEV.firestop) + 1).ToString();
            r.ShowDialog();
        }

        #region EventHandlers
        private void saveBurnUnit(object sender, RoutedEventArgs e)
        {
            openBurnUnitForm();
        }

        /// <summary>
        /// Returns false only when a needed save was refused, which stops the caller's run. It
        /// saves silently when the form differs from its tracked values, or when the scenario has
        /// no file on disk. An unchanged scenario with a reserved name and no file runs without
        /// being saved.
        /// </summary>
        private Boolean goRun()
        {
            Boolean ok = true;
            if (_evRep.Changed())
            {
                ok = saveEV(true);
            }
            else if ((null == _formEV || null == _formEV.evFile) && !RESERVED_NAMES.Contains(_evRep.EVName))
            {
                ok = saveEV(true);
            }
            return ok;
        }

        /// <summary>
        /// Saves without the confirmation message; overwrite and reserved-name prompts still
        /// appear.
        /// </summary>
        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            saveEV(true);
        }
        
        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            clearForm();
        }
        
        /// <summary>
        /// Only scenarios loaded from a file can be deleted; scenarios without one are reported as
        /// reference scenarios. After a successful delete the list is rebuilt. If the delete throws
        /// an IOException, a message is shown and the method returns before clearForm, so the form
        /// keeps its values.
        /// </summary>
        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            if(null != _formEV)
            {
                if (_formEV.evFile != null)
                {
                    string fileToDelete = _formEV.evFile.FullFilePath;
                    MessageBoxResult result = MessageBoxResult.OK;
                    result = MessageBox.Show("Delete '" + _formEV.evName + "'?", "Confirm deletion", MessageBoxButton.OKCancel);
                    if (result == MessageBoxResult.OK && File.Exists(fileToDelete))
                    {
                        try
                        {
                            File.Delete(fileToDelete);
                            populateEVCollection();
                        }
                        catch (IOException ex)
                        {
                            MessageBox.Show(String.Format("'{0}' could not be deleted: {1}", _formEV.evName, ex.Message), "Scenario not deleted");
                            return;
                        }
                    }
                    clearForm();
                }
                else
                {
                    MessageBox.Show("This reference scenario cannot be deleted.", _formEV.evName+" cannot be deleted");
                    return;
                }
            }
            else
            {
                MessageBox.Show("Current scenario has not been saved. Please select a scenario to delete.", "No scenario to delete");
            }
        }
        private void selectFM_Click(object sender, RoutedEventArgs e)
        {
            PopupFMPicker popup = new PopupFMPicker();
            try
            {
                popup.Owner = this;
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("EV Selector exception: {0}", ex.Message));
            }
        }

        private void selectFM2_Click(object sender, RoutedEventArgs e)
        {
            PopupFM2Picker popup = new PopupFM2Picker();
            try
            {
                popup.Owner = this;
                popup.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("EV Selector exception: {0}", ex.Message));
            }
        }
        /// <summary>
        /// FCCS runs on the keys of the unit's fuelbeds, and only if its results file is not
        /// locked.
        /// </summary>
        private void cmdRunFCCS_Click(object sender, RoutedEventArgs e)
        {
            if (goRun())
            {
                if (!WindowUtils.IsFileLocked(new FileInfo(Constants.RESULTS_FILENAME_FCCS_FULLPATH)))
                {
                    bool result = RunCalculator.RunFCCS(_bu.Fuelbeds.Keys.ToList<string>(), _formEV);
                    if (result)
                    {
                        WindowUtils.RunProvidedHideExisting(this, WriteEVDataShowFCCSResults);
                    }
                }
                else
                {
                    WindowUtils.ShowFileInUseMessageBox(Constants.RESULTS_FILENAME_FCCS_FULLPATH);
                }
            }
        }
        /// <summary>
        /// FCCS runs first, here on _bu.Ordering, and Consume runs only if FCCS succeeded and the
        /// Consume results file is not locked. The message about the Consume file appears only when
        /// FCCS succeeded, because result is false otherwise.
        /// </summary>
        private void cmdRunConsume_Click(object sender, RoutedEventArgs e)
        {
            if (goRun())
            {
                if (!WindowUtils.IsFileLocked(new FileInfo(Constants.RESULTS_FILENAME_FCCS_FULLPATH)))
                {
                    bool result = RunCalculator.RunFCCS(_bu.Ordering, _formEV);
                    bool consumeFree = result && !WindowUtils.IsFileLocked(new FileInfo(Constants.RESULTS_FILENAME_CONSUME_FULLPATH));
                    if (consumeFree)
                    {
                        // Waits one second between the FCCS and Consume runs.
                        Thread.Sleep(1000);
                        bool consumeResult = RunCalculator.RunConsume(_bu.Fuelbeds, _bu.UnitSize, _formEV);
                        if (consumeResult)
                        {
                            WindowUtils.RunProvidedHideExisting(this, WriteEVDataShowConsumeResults);
                        }
                    }
                    else if (result)
                    {
                        WindowUtils.ShowFileInUseMessageBox(Constants.RESULTS_FILENAME_CONSUME_FULLPATH);
                    }
                }
                else
                {
                    WindowUtils.ShowFileInUseMessageBox(Constants.RESULTS_FILENAME_FCCS_FULLPATH);
                }
            }
        }
        /// <summary>
        /// Same chain as Consume without the pause. The &amp;&amp; stops FEPS from running when
        /// Consume fails, and results show only when both succeed.
        /// </summary>
        private void cmdRunFeps_Click(object sender, RoutedEventArgs e)
        {
            if (goRun())
            {
                if (!WindowUtils.IsFileLocked(new FileInfo(Constants.RESULTS_FILENAME_FCCS_FULLPATH)))
                {
                    bool result = RunCalculator.RunFCCS(_bu.Ordering, _formEV);
                    bool consumeFree = result && !WindowUtils.IsFileLocked(new FileInfo(Constants.RESULTS_FILENAME_CONSUME_FULLPATH));
                    if (consumeFree)
                    {
                        bool consumeResult = RunCalculator.RunConsume(_bu.Fuelbeds, _bu.UnitSize, _formEV);
                        if (consumeResult && RunCalculator.RunFeps(_formEV, _bu))
                        {
                            WindowUtils.RunProvidedHideExisting(this, WriteEVDataShowFEPSResults);
                        }
                    }
                    else if (result)
                    {
                        WindowUtils.ShowFileInUseMessageBox(Constants.RESULTS_FILENAME_CONSUME_FULLPATH);
                    }
                }
                else
                {
                    WindowUtils.ShowFileInUseMessageBox(Constants.RESULTS_FILENAME_FCCS_FULLPATH);
                }
            }
        }
        /// <summary>
        /// Runs FEPS only from the three files picked in the dialog, and only when the dialog
        /// returns true.
        /// </summary>
        private void cmdRunFepsFiles_Click(object sender,RoutedEventArgs e)
        {
            FepsAdvanced popup = new FepsAdvanced();
            popup.ShowDialog();
            if (popup.DialogResult == true)
            {
                Tuple<string, string, string> sendFiles = popup.Files;
                bool result = RunCalculator.RunFepsStandalone(sendFiles.Item1, sendFiles.Item2, sendFiles.Item3);
                if (result)
                {
                    // The files, not the scenario, drove this run, so the scenario's fire stop
                    // (empty outside a FEPS scenario) is not handed on.
                    WindowUtils.RunProvidedHideExisting(this, () => WriteEVDataShowResults(Results.ResultsType.eRESULTS_FEPS));
                }
            }
        }
        /// <summary>
        /// Lets the owner, which must be a FuelbedSelector, refresh its labels before this window
        /// closes; Window_Closed then makes the owner visible again.
        /// </summary>
        private void linkBack_Click(object sender, RoutedEventArgs e)
        {
            FuelbedSelector fuelselect = (FuelbedSelector)this.Owner;
            fuelselect.updateLabels();
            this.Close();
        }

        /// <summary>
        /// The link text holds the state: "Enable" means the fields are off now, and after each
        /// click the text shows the opposite action.
        /// </summary>
        private void enableActivity_Click(object sender, RoutedEventArgs e)
        {
            if (this.enableLinkText.Text.Equals("Enable"))
            {
                enableConsumeActivityFields();
                this.enableLinkText.Text = "Disable";
            }
            else
            {
                disableConsumeActivityFields();
                this.enableLinkText.Text = "Enable";
            }
        }

        /// <summary>
        /// An empty selection, as happens while populateEVCollection clears the list, is ignored.
        /// Otherwise the chosen scenario replaces every form value, so unsaved edits are lost.
        /// </summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lbSavedEVFiles.SelectedItems.Count != 0)
            {
                ListBox lb = sender as ListBox;
                Tuple<string, EnvironmentalVariablesScenario> t = lb.SelectedItem as Tuple<string, EnvironmentalVariablesScenario>;
                loadSelectedEV(t.Item2);
                clearReservedScenarioName();
            }
        }

        private void cmdHelp(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            WindowUtils.SendF1ForHelp(this);
        }

        /// <summary>
        /// Moves a window that opened above the top of the screen back down to 0.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (0 > this.Top) this.Top = 0;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Owner.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reloads the selected scenario in the same way as OnSelectionChanged, so a double-click
        /// throws away edits made since it was selected.
        /// </summary>
        private void lbSavedEVFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lbSavedEVFiles.SelectedItems.Count != 0)
            {
                ListBox lb = sender as ListBox;
                Tuple<string, EnvironmentalVariablesScenario> t = lb.SelectedItem as Tuple<string, EnvironmentalVariablesScenario>;
                loadSelectedEV(t.Item2);
                clearReservedScenarioName();
            }
        }
        #endregion EventHandlers
    }
}
