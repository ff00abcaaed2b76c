using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Xml.Linq;

namespace FFT
{
    /// <summary>
    /// One fuelbed as the selector lists it: its file, number, names, filter codes and list colour.
    /// Two of them are equal when they stand for the same file, so a fuelbed read again from its
    /// file (a browsed one) is found in a list that holds the first reading.
    /// </summary>
    public class FBFilterable : NotifyPropertyChangedBase
    {
        public static string ColorDefault = "Black";
        public static string ColorChosen = "Blue";

        private string _color = ColorDefault;

        public string FileName { get; set; }

        /// <summary>
        /// The fuelbed_number, such as "52" or "52u1".
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The file's name, which tells copies of one fuelbed apart.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// "number: fuelbed_name", as the burn unit form shows a fuelbed.
        /// </summary>
        public string DisplayName { get; set; }

        public string Color
        {
            get { return _color; }
            set
            {
                _color = value;
                this.FireNotifyPropertyChanged(o => o.Color);
            }
        }

        public List<int> Ecoregion { get; set; }
        public List<int> VegetationForm { get; set; }
        public List<int> CoverType { get; set; }
        public List<int> StructuralClass { get; set; }
        public List<int> ChangeAgent { get; set; }

        public override bool Equals(object obj)
        {
            FBFilterable other = obj as FBFilterable;
            return null != other && FileName == other.FileName;
        }

        public override int GetHashCode()
        {
            return (FileName ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// Reads the fuelbeds the selector lists and narrows the filter choices to them.
    /// </summary>
    public class ActOnFilterable
    {
        private ObservableCollection<FBFilterable> _filterableFBs;
        private SelectorConstants _constants;

        /// <summary>
        /// Reads every fuelbed *.xml below the given folders. Files that are not fuelbeds are listed
        /// in InvalidFuelbeds.
        /// </summary>
        public ActOnFilterable(List<string> dirs)
        {
            _filterableFBs = new ObservableCollection<FBFilterable>();
            _constants = new SelectorConstants();
            FuelbedIDs = new HashSet<string>();
            InvalidFuelbeds = new List<string>();
            foreach (string dir in dirs)
            {
                string[] files = WindowUtils.FindFiles(dir, "*.xml", SearchOption.AllDirectories);
                if (null == files)
                {
                    continue;
                }
                foreach (string file in files)
                {
                    try
                    {
                        FBFilterable fb = CreateFilterableFromFilename(file);
                        _filterableFBs.Add(fb);
                        FuelbedIDs.Add(fb.ID);
                    }
                    catch (Exception ex)
                    {
                        WindowUtils.FTTrace(String.Format("Not a fuelbed: {0}: {1}", file, ex.Message));
                        InvalidFuelbeds.Add(file);
                    }
                }
            }
        }

        /// <summary>
        /// The master list; always the same instance.
        /// </summary>
        public ObservableCollection<FBFilterable> FilterableFBs
        {
            get { return _filterableFBs; }
        }

        public HashSet<string> FuelbedIDs { get; private set; }

        public List<string> InvalidFuelbeds { get; private set; }

        /// <summary>
        /// Reads one fuelbed file. A relative path, such as UserFiles\a.xml, is read from the
        /// current directory, the program's folder. Throws when the file is not a fuelbed.
        /// </summary>
        public static FBFilterable CreateFilterableFromFilename(string filename)
        {
            XElement root = XDocument.Load(filename).Root;
            if ("FCCS_file" != root.Name.LocalName)
            {
                throw new InvalidDataException(String.Format("{0} is not a fuelbed file", filename));
            }
            FBFilterable fb = new FBFilterable();
            fb.FileName = filename;
            fb.Name = Path.GetFileName(filename);
            fb.ID = ((string)root.Element("fuelbed_number") ?? "").Trim();
            fb.DisplayName = String.Format("{0}: {1}", fb.ID, ((string)root.Element("fuelbed_name") ?? "").Trim());
            fb.Ecoregion = ReadCodes(root, "ecoregion");
            fb.VegetationForm = ReadCodes(root, "vegetation_form");
            fb.CoverType = ReadCodes(root, "cover_type");
            fb.StructuralClass = ReadCodes(root, "structural_class");
            fb.ChangeAgent = ReadCodes(root, "change_agent");
            return fb;
        }

        /// <summary>
        /// Reads an element's comma-separated codes; a missing or empty element gives none.
        /// </summary>
        private static List<int> ReadCodes(XElement root, string element)
        {
            string codes = (string)root.Element(element) ?? "";
            return codes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => Int32.Parse(x)).ToList();
        }

        /// <summary>
        /// Appends new fuelbeds to the master list and returns it.
        /// </summary>
        public ObservableCollection<FBFilterable> AddFilterableToCollection(List<FBFilterable> newFiles)
        {
            foreach (FBFilterable fb in newFiles)
            {
                _filterableFBs.Add(fb);
            }
            return _filterableFBs;
        }

        /// <summary>
        /// For each filter key, the choices whose codes occur in the given fuelbeds.
        /// </summary>
        public Dictionary<string, ObservableCollection<KV>> GetReducedFilterSets(ObservableCollection<FBFilterable> fuelbeds)
        {
            Dictionary<string, ObservableCollection<KV>> result = new Dictionary<string, ObservableCollection<KV>>();
            result.Add(FilterKeys.Ecoregion, Reduce(_constants.Ecoregion, fuelbeds.SelectMany(x => x.Ecoregion)));
            result.Add(FilterKeys.VegetationForm, Reduce(_constants.VegForm, fuelbeds.SelectMany(x => x.VegetationForm)));
            result.Add(FilterKeys.CoverType, Reduce(_constants.CoverType, fuelbeds.SelectMany(x => x.CoverType)));
            result.Add(FilterKeys.StructuralClass, Reduce(_constants.StructuralClass, fuelbeds.SelectMany(x => x.StructuralClass)));
            result.Add(FilterKeys.ChangeAgent, Reduce(_constants.ChangeAgent, fuelbeds.SelectMany(x => x.ChangeAgent)));
            return result;
        }

        private static ObservableCollection<KV> Reduce(ObservableCollection<KV> choices, IEnumerable<int> present)
        {
            HashSet<int> codes = new HashSet<int>(present);
            return new ObservableCollection<KV>(choices.Where(x => codes.Contains(x.Value)));
        }
    }

    /// <summary>
    /// A filter combo box and the FBFilterable property it filters on.
    /// </summary>
    public class ComboAndFilterKey
    {
        public ComboAndFilterKey(ComboBox cb, string filterKey)
        {
            CB = cb;
            FilterKey = filterKey;
        }

        public ComboBox CB { get; private set; }

        public string FilterKey { get; private set; }
    }

    /// <summary>
    /// Orders fuelbeds by number: the numeric base first, then the copy suffix ("7", "52", "52u1",
    /// "52u2").
    /// </summary>
    public static class FBSort
    {
        public static ObservableCollection<FBFilterable> Sort(ObservableCollection<FBFilterable> fuelbeds)
        {
            return new ObservableCollection<FBFilterable>(fuelbeds.OrderBy(x => NumberPart(x.ID, 0))
                                                                  .ThenBy(x => NumberPart(x.ID, 1))
                                                                  .ThenBy(x => x.ID));
        }

        /// <summary>
        /// The index-th run of digits in the number as an integer; 0 when there is none.
        /// </summary>
        private static long NumberPart(string id, int index)
        {
            MatchCollection digits = Regex.Matches(id ?? "", "[0-9]+");
            long value = 0;
            if (index < digits.Count)
            {
                Int64.TryParse(digits[index].Value, out value);
            }
            return value;
        }
    }
}
