/*
 * Shared helpers for the fuelbed editor grids: they compose unique fuelbed numbers, convert
 * species lists between fuelbed XML items and an editable "cover = name" text block, load species
 * data from an embedded CSV, and decide whether a row holds any data. GridRepBase is the base for
 * a grid row. It keeps a per-property validation tracker that its IDataErrorInfo indexer updates
 * and that IsValid reads through EditorUtils.IsValid. GridBase holds one tab's rows, the XPaths
 * and the name-to-TSN map, and passes species conversion to EditorUtils with those XPaths, so text
 * made by AddSpeciesData is what RetrieveSpeciesData later parses back.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Reflection;
using Com.StellmanGreene.CSVReader;

namespace FFT.Editor
{
    public class EditorUtils
    {
        /// <summary>
        /// Pairs a base fuelbed number with a generated suffix, which are joined by the separator
        /// character in the composite.
        /// </summary>
        public class FuelbedNumber
        {
            /// <summary>
            /// Separator placed between the base and generated parts of a composite; it is shared
            /// by all instances and returned by GetSepChar.
            /// </summary>
            private static char _sepChar = 'u';

            private string _baseNumber;
            private string _generatedNumber;

            public FuelbedNumber(string baseNum, string genNum)
            {
                _baseNumber = baseNum;
                _generatedNumber = genNum;
            }

            /// <summary>
            /// An empty generated part yields only the base, so ("123", "") gives "123" while
            /// ("123", "2") gives "123u2".
            /// </summary>
            public string GetComposite()
            {
                if (_generatedNumber.Length > 0)
                {
                    return string.Format("{0}{1}{2}", _baseNumber, _sepChar, _generatedNumber);
                }
                return _baseNumber;
            }

            public static char GetSepChar()
            {
                return _sepChar;
            }

            public string GetBase()
            {
                return _baseNumber;
            }

            public string GetGenerated()
            {
                return _generatedNumber;
            }
        }

        /// <summary>
        /// Drops the fractional part of a decimal string as text, without rounding, so "42.7" gives
        /// "42". Input with no dot, with more than one dot, or empty is returned unchanged, so
        /// "1.2.3" stays as it is.
        /// </summary>
        public static string GetIntPercentage(string inValue)
        {
            if (inValue.Length > 0)
            {
                var ary = inValue.Split('.');
                if (2 == ary.Length)
                {
                    return ary[0];
                }
            }
            return inValue;
        }

        /// <summary>
        /// The fuelbed whose file name, without folder and extension, equals a row's fuelbedName,
        /// so "burn" finds burn.xml and not burn2.xml. Null when none does.
        /// </summary>
        public static Fuelbed FindFuelbed(List<Fuelbed> fbs, string fuelbedName)
        {
            return fbs.Find(fb => Path.GetFileNameWithoutExtension(fb.FuelbedFileName) == fuelbedName);
        }

        /// <summary>
        /// True when the name contains the reference fuelbed folder name anywhere in the string.
        /// </summary>
        public static bool IsReferenceFB(string fbName)
        {
            return fbName.Contains(Constants.FUELBED_DIR);
        }


        /// <summary>
        /// Loads an embedded CSV resource into a dictionary keyed by the column at keyIndex, with
        /// one SpeciesData per data row.
        /// </summary>
        public static Dictionary<string, SpeciesData> ReadEmbeddedCSVPopulateDictionary(string file, int keyIndex)
        {
            Dictionary<string, SpeciesData> result = new Dictionary<string, SpeciesData>();

            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(file);
            using (StreamReader sr = new StreamReader(stream))
            {
                string csvdata = sr.ReadToEnd();
                CSVReader csvReader = new CSVReader(csvdata);
                // skip header
                csvReader.ReadRow();

                // Each row after the header becomes one entry, and reading stops when
                // ReadRowAsStrings returns null; Dictionary.Add throws ArgumentException when two
                // rows share a key, so the key column must be unique.
                string[] nextLine = csvReader.ReadRowAsStrings();
                // while nextLine exists...
                while (nextLine != null)
                {
                    // nextLine[keyIndex] is the key in the dictionary when adding.
                    var key = nextLine[keyIndex];

                    // make the speciesData from the nextLine ... 
                    SpeciesData species = new SpeciesData(nextLine);

                    // add ...
                    result.Add(key, species);

                    nextLine = csvReader.ReadRowAsStrings();  // iterate...
                }
            }

            return result;
        }

        /// <summary>
        /// Proposes the first free composite number for a fuelbed. Regex.Split on runs of
        /// non-digits keeps the leading digit group as the base, so "123abc45" gives base "123",
        /// while a name starting with a non-digit gives an empty base. Suffixes are tried from 1
        /// upward: if fbIds holds "123u1" and "123u2", the result is "123u3". A suffix is always
        /// included, never the bare base.
        /// </summary>
        public static FuelbedNumber GetFbNumber(string fbnumber, HashSet<string> fbIds)
        {
            int genNum = 1;
            string[] idAry = Regex.Split(fbnumber, "[^0-9]+");
            FuelbedNumber proposedId = new FuelbedNumber(idAry[0], genNum.ToString());

            while (fbIds.Contains(proposedId.GetComposite()))
            {
                ++genNum;
                proposedId = new FuelbedNumber(idAry[0], genNum.ToString());
            }

            return proposedId;
        }


        /// <summary>
        /// Builds the species text for a grid cell, one "cover = name" line per TSN item. The cover
        /// is cut to its integer part, and the TSN is replaced by its scientific name when the map
        /// has one, else kept. Covers are read by the same index as tsns, so there must be at least
        /// as many. Example: tsns ["1","2"], covers ["40.0","60"], map {"1":"A"} gives "40 = A\n60
        /// = 2". Null TSN items give "".
        /// </summary>
        public static string AddSpeciesData(Fuelbed fb, Dictionary<string, string> tsnToSciName, string xpathRelativeCover, string xpathTSN)
        {

            string result = "";

            var sb = new StringBuilder();

            // get the species tsns
            List<string> tsns = fb.GetSpeciesItems(xpathTSN);
            if (null != tsns)
            {
                // get the relative covers from their respective path
                List<string> covers = fb.GetSpeciesItems(xpathRelativeCover);

                // species tsns are for all the species
                for (int i = 0; i < tsns.Count; i++)
                {
                    // use the tsn that is a valid key ...
                    var key = tsnToSciName.ContainsKey(tsns[i]) ? tsnToSciName[tsns[i]] : tsns[i];

                    // look up the scientific name for each tsn
                    var composite = string.Format("{0} = {1}", EditorUtils.GetIntPercentage(covers[i]), key);
                    sb.Append(string.Format("{0}\n", composite));
                }

                // An empty builder uses length 1, so the Substring below becomes Substring(0, 0)
                // and returns "" instead of throwing on a length of -1.
                int length = (sb.Length > 0) ? sb.Length : 1;

                // trim off last carriage return and set
                result = sb.ToString().Substring(0, length - 1);
            }

            return result;
        }

        /// <summary>
        /// Parses text in the AddSpeciesData format back into the fuelbed's TSN and cover items.
        /// Blank lines are skipped. Each other line is split on '='; the trimmed left side is the
        /// cover, and the right side up to the first '(' is trimmed and looked up in sciNameToTSN,
        /// so "40 = Pinus (x)" stores cover "40" and the TSN for "Pinus". A name missing from the
        /// map throws KeyNotFoundException, and a line without '=' throws IndexOutOfRangeException.
        /// </summary>
        public static void RetrieveSpeciesData(Fuelbed fb, Dictionary<string, string> sciNameToTSN, string speciesData, string xpathReltiveCover, string xpathTSN)
        {
            var lines = speciesData.Split('\n');

            List<string> covers = new List<string>();
            List<string> tsn = new List<string>();

            foreach (var line in lines)
            {
                if (line.Length > 0)
                {
                    // split on "="
                    var terms = line.Split('=');
                    covers.Add(terms[0].Trim());

                    // [tsn] (sciName) takes care of sci-name-(sub-name) composites
                    tsn.Add(sciNameToTSN[terms[1].Split('(')[0].Trim()]);
                }
            }

            // assign the values to the return fbSpeciesItems
            fb.SetSpeciesItems(xpathTSN, tsn);
            // Both lists are built in the same order, so index i in each refers to the same
            // species.
            fb.SetSpeciesItems(xpathReltiveCover, covers);
        }

        /// <summary>
        /// True when any field after index 0 holds something other than empty, "0", "0.0" or
        /// "0.00"; indexes in ignoreMe are skipped, and the loop stops at the first such field.
        /// Example: ["fb1", "0", "", "3.5"] returns true at index 3. "0.000" also counts as
        /// present, since only those three zero spellings are excluded.
        /// </summary>
        public static bool CheckPresent(string[] inputData, HashSet<int> ignoreMe = null)
        {
            ignoreMe = ignoreMe == null ? new HashSet<int>() : ignoreMe;

            int sum = 0;
            // start at 1 if you want to skip fuelbed number
            for (int i = 1; i < inputData.Length && sum == 0; ++i)
            {
                if (!ignoreMe.Contains(i))
                {
                    sum += (inputData[i].Length == 0 || inputData[i] == "0" || inputData[i] == "0.0" || inputData[i] == "0.00") ? 0 : 1;
                }

            }

            if (sum != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Combines the valid flags of proxies that have DoValidation set. Proxies with it off
        /// don't affect the result, and an empty tracker gives true.
        /// </summary>
        public static bool IsValid(Dictionary<string, PropertyProxy> tracker)
        {
            bool result = true;
            foreach (PropertyProxy proxy in tracker.Values)
            {
                if (proxy.DoValidation)
                {
                    result = result && proxy.valid;
                }
            }
            return result;
        }

    } // class EditorUtils

    /// <summary>
    /// Base for grid row representations; derived rows register proxies in _tracker under their
    /// property names so the indexer can find and validate them.
    /// </summary>
    public abstract class GridRepBase : NotifyPropertyChangedBase, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Keys must be public property names, because the indexer reads each one by reflection.
        /// </summary>
        protected Dictionary<string, PropertyProxy> _tracker;
        protected bool _readonly;
        protected bool _present;

        protected GridRepBase()
            : base()
        {
            _tracker = new Dictionary<string, PropertyProxy>();
            _readonly = false;
        }

        public bool IsValid
        {
            get { return EditorUtils.IsValid(_tracker); }
        }

        public bool IsChanged
        {
            get { return WindowUtils.Changed(this, _tracker); }
        }

        /// <summary>
        /// Computes presence from the row's raw input, then registers a "Present" proxy;
        /// Dictionary.Add throws on a second call, so call this once per row. When no data is
        /// found, SetTrackerValidation is given false along with the tracker.
        /// </summary>
        protected void SetPresent(string[] inputData, HashSet<int> ignoreMe = null)
        {
            _present = EditorUtils.CheckPresent(inputData, ignoreMe);
            _tracker.Add("Present", new PropertyProxy(true, this.Present.ToString(), Validators.GetNullValidator()));

            if (!this.Present)
            {
                WindowUtils.SetTrackerValidation(_present, _tracker);
            }
        }

        public bool CheckTabValidity()
        {
            return true;
        }

        /// <summary>
        /// Each set passes the new value and the tracker to WindowUtils.SetTrackerValidation.
        /// </summary>
        public bool Present
        {
            get { return _present; }
            set 
            { 
                _present = value; 
                WindowUtils.SetTrackerValidation(_present, _tracker);
            }
        }

        public bool Readonly
        {
            get { return _readonly; }
            set {  _readonly = value; }
        }

        /// <summary>
        /// IDataErrorInfo lookup for a tracked property with validation on. It reads the property
        /// by reflection, which needs a public string property of that name, runs the predicate,
        /// stores valid as whether the result is null, and raises IsValid changed so bindings to it
        /// refresh. Returns the predicate's message, or null when the property is untracked or not
        /// validated.
        /// </summary>
        public string this[string itemName]
        {
            get
            {
                if (_tracker.ContainsKey(itemName) && _tracker[itemName].DoValidation)
                {
                    string propValue = (string)(this.GetType().GetProperty(itemName).GetValue(this, null));
                    var result = _tracker[itemName].predicate(propValue);

                    // update the tracker
                    _tracker[itemName].valid = result == null;
                    this.FireNotifyPropertyChanged(o => o.IsValid);

                    return result;
                }
                return null;
            }
        }

        /// <summary>
        /// Only the per-property indexer reports errors; reading the whole-object Error throws
        /// NotSupportedException.
        /// </summary>
        public string Error
        {
            get { throw new System.NotSupportedException(); }
        }
    } // abstract GridRepBase

    /// <summary>
    /// Base for one editor tab's grid; it holds the rows and the XPaths that the species helpers
    /// pass to EditorUtils for reading and writing species items.
    /// </summary>
    public abstract class GridBase<T> : IUnitLookup, IEditSpecies
    {
        

        protected string _xpathRelativeCover;
        protected string _xpathTSN;
        protected bool _isMetric;
        protected Dictionary<string, string> _sciNameToTSN;
        protected Dictionary<string, string> _unitLookup;
        protected List<Fuelbed> _fbs;
        protected ObservableCollection<T> _rows;

        /// <summary>
        /// Reduces a path to its file name without folder or extension, the same form that
        /// FindFuelbed compares against.
        /// </summary>
        protected string GetFuelbed(string fullpath)
        {
            return Path.GetFileNameWithoutExtension(fullpath);
        }

        protected string AddSpeciesData(Fuelbed fb, Dictionary<string, string> tsnToSciName)
        {
            return EditorUtils.AddSpeciesData(fb, tsnToSciName, _xpathRelativeCover, _xpathTSN);
        }

        protected void RetrieveSpeciesData(Fuelbed fb, string speciesData)
        {
            EditorUtils.RetrieveSpeciesData(fb, _sciNameToTSN, speciesData, _xpathRelativeCover, _xpathTSN);
        }

        public GridBase(Dictionary<string, string> sciNameToTSN, List<Fuelbed> fbs, bool isMetric, string xpathRelativeCover, string xpathTSN)
        {
            _xpathRelativeCover = xpathRelativeCover;
            _xpathTSN = xpathTSN;
            _isMetric = isMetric;
            _fbs = fbs;
            _sciNameToTSN = sciNameToTSN;

            // prepopulate the lookup
            _unitLookup = new Dictionary<string, string>();

            // default constructor to gen the _rows member
            _rows = new ObservableCollection<T>();
        }

        /// <summary>
        /// Finds the first row whose Fuelbed equals fb and replaces its Species text. Each row must
        /// implement ITabRepType, and a matching row must exist, since no match yields default(T).
        /// </summary>
        public void ChangeSpeciesAssociatedWithFuelbed(string fb, string newSpeciesData)
        {
            // go to the collection for this tab and change the species for the row that
            // has the fuelbed in it
            T row = _rows.FirstOrDefault(x => ((ITabRepType)x).Fuelbed.Equals(fb));

            ((ITabRepType)row).Species = newSpeciesData;
        }


        public Dictionary<string, string> UnitLookup 
        {
            get { return _unitLookup; }
        }

        /// <summary>
        /// Returns the collection itself, so changes made by callers appear in any grid bound to
        /// it.
        /// </summary>
        public ObservableCollection<T> Rows()
        {
            return _rows;
        }
    } // abstract GridBase
} // namespace FFT.Editor
