using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FFT
{
    /// <summary>
    /// A burn unit: its description and the fuelbeds it holds, keyed by fuelbed file path. Saved as
    /// a .bu file under UserFiles.
    /// </summary>
    public class BurnUnit
    {
        private Dictionary<string, FuelbedProperties> _fuelbeds;
        private List<string> _ordering;

        /// <summary>
        /// A unit not saved yet: no file name, no size and no fuelbeds.
        /// </summary>
        public BurnUnit()
        {
            Filename = null;
            UnitName = "";
            UnitSize = null;
            _fuelbeds = new Dictionary<string, FuelbedProperties>();
            _ordering = new List<string>();
        }

        public Dictionary<string, FuelbedProperties> Fuelbeds
        {
            get { return _fuelbeds; }
            set { _fuelbeds = value; }
        }

        /// <summary>
        /// The fuelbed paths in a fixed order: paths keep their place, removed ones drop out and
        /// new ones are appended, whether the dictionary was edited or replaced.
        /// </summary>
        public List<string> Ordering
        {
            get
            {
                _ordering.RemoveAll(x => !_fuelbeds.ContainsKey(x));
                _ordering.AddRange(_fuelbeds.Keys.Where(x => !_ordering.Contains(x)).ToList());
                return _ordering;
            }
        }

        public string Filename { get; set; }

        public string UnitName { get; set; }

        /// <summary>
        /// Always in acres.
        /// </summary>
        public string UnitSize { get; set; }

        public string BurnDate { get; set; }

        public string PermitNo { get; set; }

        public string Project { get; set; }

        public string BurnType { get; set; }

        public string Notes { get; set; }

        public bool Changed { get; set; }

        public bool UseMetric { get; set; }

        /// <summary>
        /// Writes the unit, and its fuelbeds in Ordering, to Filename. The written unit holds no
        /// unsaved changes.
        /// </summary>
        public void WriteBurnUnitFile()
        {
            XElement root = new XElement("BurnUnit",
                new XElement("UnitName", UnitName),
                new XElement("BurnDate", BurnDate),
                new XElement("PermitNo", PermitNo),
                new XElement("Project", Project),
                new XElement("BurnType", BurnType),
                new XElement("Notes", Notes));
            if (null != UnitSize)
            {
                root.Add(new XElement("UnitSize", UnitSize));
            }
            XElement fuelbeds = new XElement("Fuelbeds");
            foreach (string path in Ordering)
            {
                FuelbedProperties fp = _fuelbeds[path];
                fuelbeds.Add(new XElement("Fuelbed",
                    new XAttribute("path", path),
                    new XAttribute("fuelbedNumber", fp.fuelbedNumber ?? ""),
                    new XAttribute("percentOfUnit", fp.percentOfUnit ?? ""),
                    new XAttribute("treatmentType", fp.treatmentType ?? "")));
            }
            root.Add(fuelbeds);
            new XDocument(root).Save(Filename);
            Changed = false;
        }

        /// <summary>
        /// Reads a unit from a .bu file. A file that is missing or can't be read still gives a
        /// unit with that file name, named after the file and holding no fuelbeds, so the list
        /// shows it and the user can delete it.
        /// </summary>
        public static BurnUnit ReadBurnUnitFile(string filename)
        {
            BurnUnit bu = new BurnUnit();
            bu.Filename = filename;
            try
            {
                XElement root = XDocument.Load(filename).Root;
                bu.UnitName = (string)root.Element("UnitName") ?? "";
                bu.UnitSize = (string)root.Element("UnitSize");
                bu.BurnDate = (string)root.Element("BurnDate");
                bu.PermitNo = (string)root.Element("PermitNo");
                bu.Project = (string)root.Element("Project");
                bu.BurnType = (string)root.Element("BurnType");
                bu.Notes = (string)root.Element("Notes");
                foreach (XElement fb in root.Element("Fuelbeds").Elements("Fuelbed"))
                {
                    bu.Fuelbeds.Add((string)fb.Attribute("path"), new FuelbedProperties((string)fb.Attribute("fuelbedNumber"),
                        (string)fb.Attribute("treatmentType"), (string)fb.Attribute("percentOfUnit")));
                }
            }
            catch (Exception ex)
            {
                WindowUtils.FTTrace(String.Format("Can't read burn unit {0}: {1}", filename, ex.Message));
                bu.UnitName = System.IO.Path.GetFileNameWithoutExtension(filename) ?? "";
                bu.Fuelbeds.Clear();
            }
            return bu;
        }
    }

    /// <summary>
    /// What a burn unit holds for each of its fuelbeds.
    /// </summary>
    public class FuelbedProperties
    {
        public FuelbedProperties(string fuelbedNumber, string treatmentType, string percentOfUnit)
        {
            this.fuelbedNumber = fuelbedNumber;
            this.treatmentType = treatmentType;
            this.percentOfUnit = percentOfUnit;
        }

        public string fuelbedNumber;
        public string treatmentType;
        public string percentOfUnit;
    }

    /// <summary>
    /// The choices the burn unit form offers.
    /// </summary>
    public static class BurnUnitConstants
    {
        public static List<string> BurnTypes = new List<string> { "Prescribed" };

        /// <summary>
        /// The consumption equations Consume is run with.
        /// </summary>
        public static List<string> TreatmentTypes = new List<string>
        {
            Constants.CONSUME_NATURAL_W,
            Constants.CONSUME_NATURAL_S,
            Constants.CONSUME_NATURAL_B,
            Constants.CONSUME_ACTIVITY
        };
    }
}
