using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace FFT
{
    /// <summary>
    /// One environmental scenario as EVForm leaves it: text values, wind in mph and temperature in
    /// °F. A .ev file holds one element per text member that has a value, named after the member,
    /// evName included.
    /// </summary>
    public class EnvironmentalVariablesScenario
    {
        public string evName;
        public string fm_herb;
        public string fm_shrub;
        public string fm_crown;
        public string fm_1hr;
        public string fm_10hr;
        public string fm_100hr;
        public string slope;
        public string windspeed;
        public string fm_1000hr;
        public string fm_duff;
        public string fm_litter;
        public string con_shrub;
        public string con_canopy;
        public string con_piles;
        public string season;
        public string duff_pct_available;
        public string sound_pct_available;
        public string rotten_pct_available;
        public string dayssincerain;
        public string ignition_length;
        public string source_fm_1000hr;
        public string harvested;
        public string temp_min;
        public string temp_max;
        public string rh_min;
        public string rh_max;
        public string midflame_windspeed_min;
        public string midflame_windspeed_max;
        public string transport_windspeed_min;
        public string transport_windspeed_max;
        public string fireShape;
        public string sunrise;
        public string midday;
        public string sunset;
        public string firestart;
        public string firestop;

        /// <summary>
        /// The file the scenario was read from; null for canned and new scenarios.
        /// </summary>
        public EVFile evFile;

        /// <summary>
        /// A new scenario holding only its name.
        /// </summary>
        public EnvironmentalVariablesScenario(string evName)
        {
            this.evName = evName;
        }

        /// <summary>
        /// A canned scenario, read from its embedded resource.
        /// </summary>
        public EnvironmentalVariablesScenario(Stream s)
        {
            ReadScenario(XDocument.Load(s).Root);
        }

        /// <summary>
        /// A saved scenario, read from its .ev file.
        /// </summary>
        public EnvironmentalVariablesScenario(EVFile evFile)
        {
            this.evFile = evFile;
            ReadScenario(XDocument.Load(evFile.FullFilePath).Root);
        }

        /// <summary>
        /// The text members in the order they are declared. Their names are the element names of
        /// a .ev file.
        /// </summary>
        internal static FieldInfo[] TextMembers()
        {
            return typeof(EnvironmentalVariablesScenario).GetFields().Where(f => f.FieldType == typeof(string)).ToArray();
        }

        /// <summary>
        /// A member missing from the file stays null.
        /// </summary>
        private void ReadScenario(XElement root)
        {
            foreach (FieldInfo f in TextMembers())
            {
                f.SetValue(this, (string)root.Element(f.Name));
            }
        }

        /// <summary>
        /// Writes the scenario to filename, replacing any file there. Null members are left out.
        /// </summary>
        public void writeEVFile(string filename)
        {
            XElement root = new XElement("EnvironmentalScenario");
            foreach (FieldInfo f in TextMembers())
            {
                string value = (string)f.GetValue(this);
                if (null != value)
                {
                    root.Add(new XElement(f.Name, value));
                }
            }
            new XDocument(root).Save(filename);
        }
    }

    /// <summary>
    /// A saved .ev file.
    /// </summary>
    public class EVFile
    {
        public EVFile(string path)
        {
            FullFilePath = Path.GetFullPath(path);
        }

        public string FullFilePath { get; private set; }
    }
}
