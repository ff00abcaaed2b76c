/*
 * Backs the FEPS settings window, which binds its grid to a FepsConfiguration holding emission,
 * fire timing and weather inputs as strings, each paired with a range check. Through
 * IDataErrorInfo a binding can ask the indexer about a property by name. The indexer runs that
 * property's check, stores the result and raises a change for IsValid, which holds only while
 * every tracked check last passed. WriteWeatherFile writes the timing, humidity, temperature and
 * wind values to a text file. ValsAttrs and ValuePointer pair lists of values with XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace FFT
{
    /// <summary>
    /// Interaction logic for FEPS.xaml
    /// </summary>
    public partial class FEPS : Window
    {
        FepsConfiguration _feps;
        
        public FEPS()
        {
            InitializeComponent();

            _feps = new FepsConfiguration();
            // Setting DataContext connects the XAML bindings to this configuration instance.
            gridFeps.DataContext = _feps;
        }

    }

    public class FepsConfiguration : NotifyPropertyChangedBase, IDataErrorInfo
    {
        /// <summary>
        /// Maps a property name to its validity flag and check. Each key must equal the name of a
        /// public string property, because the indexer reads the value by reflection under that
        /// name.
        /// </summary>
        private Dictionary<string, PropertyProxy> _track;

        public FepsConfiguration()
        {
            _track = new Dictionary<string, PropertyProxy>();

            // Ranges by group are: consumption 1 to 1000, duff moisture 1 to 100, emission values
            // 0 to 10, fire size 1 to 10,000,000, times 1 to 23, air temperature -30 to 140,
            // humidity 1 to 100 and wind 0 to 100. EmNH3 has no entry, so the indexer returns null
            // for it and it never affects IsValid.
            _track.Add("FlamingCons", new PropertyProxy(true, Validators.GetRangeChecker(1,1000)));
            _track.Add("SmolderCons", new PropertyProxy(true, Validators.GetRangeChecker(1, 1000)));
            _track.Add("ResidualCons", new PropertyProxy(true, Validators.GetRangeChecker(1, 1000)));
            _track.Add("DuffCons", new PropertyProxy(true, Validators.GetRangeChecker(1, 1000)));

            _track.Add("DuffFM", new PropertyProxy(true, Validators.GetRangeChecker(1, 100)));
            _track.Add("EmPM25", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));
            _track.Add("EmPM10", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));
            _track.Add("EmCO", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));
            _track.Add("EmCO2", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));
            _track.Add("EmCH4", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));
            _track.Add("EmNOX", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));
            _track.Add("EmSO2", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));
            _track.Add("EmVOC", new PropertyProxy(true, Validators.GetRangeChecker(0, 10)));


            _track.Add("FireSize", new PropertyProxy(true, Validators.GetRangeChecker(1, 10000000)));
            _track.Add("Sunrise", new PropertyProxy(true, Validators.GetRangeChecker(1,23)));
            _track.Add("Midday", new PropertyProxy(true, Validators.GetRangeChecker(1,23)));
            _track.Add("Sunset", new PropertyProxy(true, Validators.GetRangeChecker(1,23)));

            _track.Add("AirTempMin", new PropertyProxy(true, Validators.GetRangeChecker(-30,140)));
            _track.Add("AirTempMax", new PropertyProxy(true, Validators.GetRangeChecker(-30, 140)));
            _track.Add("HumidityMin", new PropertyProxy(true, Validators.GetRangeChecker(1,100)));
            _track.Add("HumidityMax", new PropertyProxy(true, Validators.GetRangeChecker(1,100)));
            _track.Add("WindMFMin", new PropertyProxy(true, Validators.GetRangeChecker(0,100)));
            _track.Add("WindMFMax", new PropertyProxy(true, Validators.GetRangeChecker(0,100)));
            _track.Add("WindTransMin", new PropertyProxy(true, Validators.GetRangeChecker(0,100)));
            _track.Add("WindTransMax", new PropertyProxy(true, Validators.GetRangeChecker(0,100)));

            // The other three consumption values take FlamingCons' default, so all four start at
            // 1.
            FlamingCons = "1";
            SmolderCons = FlamingCons;
            ResidualCons = FlamingCons;
            DuffCons = FlamingCons;

            DuffFM = "50";
            EmPM25 = "0";
            EmPM10 = "0";
            EmCO = "0";
            EmCO2 = "0";
            EmCH4 = "0";
            EmNOX = "0";
            EmNH3 = "0";
            EmSO2 = "0";
            EmVOC = "0";

            FireSize = "1";
            Sunrise = "4";
            Midday = "11";
            // Hours are on the 24-hour scale the validators use (1 to 23), so 7 p.m. is 19.
            Sunset = "19";

            AirTempMin = "0";
            AirTempMax = "0";
            HumidityMin = "20";
            HumidityMax = "80";
            WindMFMin = "0";
            WindMFMax = "0";
            WindTransMin = "0";
            WindTransMax = "0";

            // FireShape exposes this fixed two-entry list with no setter.
            _fireShape = new ObservableCollection<string>();
            _fireShape.Add("Oval (wildfire)");
            _fireShape.Add("Linear (prescribed fire)");

        }

        // emission config
        public string FlamingCons { get; set; }
        public string SmolderCons { get; set; }
        public string ResidualCons { get; set; }
        public string DuffCons { get; set; }

        public string DuffFM { get; set; }
        public string EmPM25 { get; set; }
        public string EmPM10 { get; set; }
        public string EmCO { get; set; }
        public string EmCO2 { get; set; }
        public string EmCH4 { get; set; }
        public string EmNOX { get; set; }
        public string EmNH3 { get; set; }
        public string EmSO2 { get; set; }
        public string EmVOC { get; set; }

        // featurestime
        public string FireSize { get; set; }
        ObservableCollection<string> _fireShape;
        public ObservableCollection<string> FireShape { get { return _fireShape; } }
        public string Sunrise { get; set; }
        public string Midday { get; set; }
        public string Sunset { get; set; }

        // weather
        public string AirTempMin { get; set; }
        public string AirTempMax { get; set; }
        public string HumidityMin { get; set; }
        public string HumidityMax { get; set; }
        public string WindMFMin { get; set; }
        public string WindMFMax { get; set; }
        public string WindTransMin { get; set; }
        public string WindTransMax { get; set; }

        public void WriteWeatherFile()
        {
            // The relative name puts the file in the process's current working directory, and
            // FileMode.Create overwrites any existing file. Disposing the writer also closes fout.
            Stream fout = File.Open("feps_weather.in", FileMode.Create);
            using (StreamWriter writer = new StreamWriter(fout))
            {
                // Writes eleven key=value lines straight from the string properties, even when a
                // range check has failed; with the defaults the first line is predawnTime=4.
                // Sunrise goes out under the predawnTime key.
                writer.WriteLine(String.Format("predawnTime={0}", Sunrise));
                writer.WriteLine(String.Format("middayTime={0}", Midday));
                writer.WriteLine(String.Format("sunsetTime={0}", Sunset));
                writer.WriteLine(String.Format("minHumid={0}", HumidityMin));
                writer.WriteLine(String.Format("maxHumid={0}", HumidityMax));

                writer.WriteLine(String.Format("minTemp={0}", AirTempMin));
                writer.WriteLine(String.Format("maxTemp={0}", AirTempMax));

                writer.WriteLine(String.Format("minWindAtFlame={0}", WindMFMin));
                writer.WriteLine(String.Format("maxWindAtFlame={0}", WindMFMax));

                writer.WriteLine(String.Format("minWindAloft={0}", WindTransMin));
                writer.WriteLine(String.Format("maxWindAloft={0}", WindTransMax));
            }
        }

        public bool IsValid
        {
            get
            {
                // Starts true and ANDs every tracked flag, so one failing property makes the whole
                // configuration invalid. A flag changes only when the indexer is asked about that
                // property.
                var result = true;
                foreach (var item in _track.Values)
                {
                    result &= item.valid;
                }
                return result;
            }
        }

        public string this[string itemName]
        {
            get
            {
                // Names with no tracker entry report no error.
                if(_track.Keys.Contains(itemName))
                {
                    // Reflection reads the current value, and the predicate returns an error
                    // message or null; null counts as valid and is also what the indexer returns.
                    var val = (string)GetType().GetProperty(itemName).GetValue(this, null);

                    var error = _track[itemName].predicate(val);
                    _track[itemName].valid = error == null;

                    // Raising IsValid here lets controls bound to it refresh after each check.
                    this.FireNotifyPropertyChanged(x => x.IsValid);

                    return error;
                }
                return null;
            }
        }

        public string Error
        {
            // No object-level error is provided; only the per-property indexer reports errors.
            get { throw new NotSupportedException(); }
        }
    }

    /// <summary>
    /// Pairs a list of string values with the XML attributes of the same element. The value list
    /// can be replaced, but the attribute list can only be read.
    /// </summary>
    public class ValsAttrs
    {
        // these comprise one piletype/row
        private List<string> _vals;
        private List<XAttribute> _attrs;
    
        public ValsAttrs(List<string> vals, List<XAttribute> attrs)
        {
            _vals = vals;
            _attrs = attrs;
        }

        public List<string> Vals
        {
            get { return _vals; }
            set { _vals = value; }
        }

        public List<XAttribute> Attrs
        {
            get { return _attrs; }
        }
    }

    public class ValuePointer
    {
        string _key;
        ValsAttrs _data;

        /// <summary>
        /// Replaces any earlier key and data instead of adding to them. A single value becomes a
        /// one-element list, and null attributes become an empty list, so VPAttrs then gives an
        /// empty list rather than null.
        /// </summary>
        public void AddNew(string key, string value, List<XAttribute> attrs)
        {
            _key = key;

            var tmp = new List<string>();
            tmp.Add(value);
            _data = new ValsAttrs(tmp,attrs == null ? new List<XAttribute>() : attrs);
        }


        public void AddNew(string key, List<string> values, List<XAttribute> attrs)
        {
            _key = key;
            // The given list is kept as is, so later changes through VPValue or AddTo also change
            // the caller's list.
            _data = new ValsAttrs(values, attrs == null ? new List<XAttribute>() : attrs);
        }


        /// <summary>
        /// Appends to the current value list. AddNew must have been called first, because _data
        /// starts unset.
        /// </summary>
        public void AddTo(string value)
        {
            _data.Vals.Add(value);
        }

        public string VPKey
        {
            get { return _key; }
        }

        public List<string> VPValue
        {
            get { return _data.Vals; }
            set { _data.Vals = value; }
        }

        public List<XAttribute> VPAttrs
        {
            get { return _data.Attrs; }
        }

        public ValsAttrs VPAll
        {
            get { return _data; }
        }
    }

}
