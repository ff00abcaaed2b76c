/*
 * Dialog for splitting litter among a fixed set of types by percentage, kept as lines such as "40
 * = Grass". LTypeWrapper parses the text into one LTRep row per litter type, sums the percentages
 * into Total, and validates through IDataErrorInfo. OKClick writes the non-zero rows back out in
 * the same line format, and RowEdit keeps the shown total current as rows are edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace FFT.Editor
{
    public partial class EditLitterType : Window
    {
        /// <summary>
        /// Sets the order of rows in the grid and of lines written by OKClick. Incoming names that
        /// are not in this list are dropped.
        /// </summary>
        public static string[] LITTER_TYPES = { "Short needle pine", "Long needle pine", "Other conifer",
                                                  "Broadleaf deciduous", "Broadleaf evergreen", "Palm frond", "Grass" };

        /// <summary>
        /// Stays null until OK is clicked, so a cancelled dialog reports null.
        /// </summary>
        private String _changed;
        private LTypeWrapper _ltwrapper;
        
        /// <summary>
        /// tbTotal is written directly here and in RowEdit because UpdateTotal raises no change
        /// notification.
        /// </summary>
        public EditLitterType(String typeContents) : base()
        {
            this.InitializeComponent();
            this._ltwrapper = new LTypeWrapper(typeContents);
            this.gridTypes.ItemsSource = this._ltwrapper.Data;
            this.tbTotal.DataContext = this._ltwrapper;
            tbTotal.Text = _ltwrapper.Total;
            this.OK.DataContext = this._ltwrapper;
        }

        public String Total
        {
            get { return this._ltwrapper.Total; }
        }

        public String Changed
        {
            get { return this._changed; }
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Writes "percentage = name" for each row whose text is not exactly "0". With Palm frond
        /// 40 and Grass 60 it produces "40 = Palm frond\nGrass" order, that is "40 = Palm frond\n60
        /// = Grass". The Substring call then drops the trailing newline.
        /// </summary>
        private void OKClick(object sender, RoutedEventArgs e)
        {
            StringBuilder builder = new StringBuilder();
            foreach (LTRep bits in this._ltwrapper.Data)
            {
                if (!bits.Percentage.Equals("0"))
                {
                    String entry = String.Format("{0} = {1}", bits.Percentage, bits.Name);
                    builder.Append(String.Format("{0}\n", entry));
                }
            }
            String c = builder.ToString();
            this._changed = c.Substring(0, c.Length - 1);
            this.Close();
        }

        /// <summary>
        /// Recomputes the sum as each row edit ends and copies it to the text block.
        /// </summary>
        private void RowEdit(object sender, DataGridRowEditEndingEventArgs e)
        {
            this._ltwrapper.UpdateTotal();
            tbTotal.Text = _ltwrapper.Total;
        }
    }

    /// <summary>
    /// Holds the row collection and the summed percentage text. Total is checked by
    /// Validators.is100 through the indexer below.
    /// </summary>
    public class LTypeWrapper : NotifyPropertyChangedBase, IDataErrorInfo
    {
        private Dictionary<String, PropertyProxy> _tracker;
        private ObservableCollection<LTRep> _contents;
        private string _total;
        private bool _changed;

        /// <summary>
        /// Maps name to percentage, so "40 = Grass" gives Grass → "40". Empty input gives an empty
        /// map. A line without '=' throws, and a repeated name throws on Add.
        /// </summary>
        private Dictionary<String, String> GetContentsMap(string incoming)
        {
            Dictionary<String, String> rv = new Dictionary<String, String>();
            
            if (incoming.Length > 0)
            {
                String[] nameValues = incoming.Split('\n');
                foreach (String nameValue in nameValues)
                {
                    String[] contents = nameValue.Split('=');
                    rv.Add(contents[1].Trim(), contents[0].Trim());
                }
            }
            return rv;
        }

        /// <summary>
        /// Each litter type takes its mapped percentage through EditorUtils.GetIntPercentage, or
        /// "0" if it is absent. Text that fails to parse adds 0 to the total, because TryParse sets
        /// pc to 0.
        /// </summary>
        private void BuildContents(string incoming)
        {
            Double total = 0d;
            Dictionary<String, String> map = GetContentsMap(incoming);
            String percent;
            Double pc;
            foreach (String t in EditLitterType.LITTER_TYPES)
            {
                percent = map.ContainsKey(t) ? EditorUtils.GetIntPercentage(map[t]) : "0";
                this._contents.Add(new LTRep() { Name = t, Percentage = percent });
                Double.TryParse(percent, out pc);
                total += pc;
            }
            this._total = total.ToString();
        }

        /// <summary>
        /// Total is still null when its proxy is created. The indexer later validates the live
        /// value read by reflection.
        /// </summary>
        public LTypeWrapper(String typeContents)
        {
            this._changed = false;
            this._tracker = new Dictionary<string, PropertyProxy>();
            this._tracker.Add("Total", new PropertyProxy(true, this.Total, Validators.is100));
            this._contents = new ObservableCollection<LTRep>();
            this.BuildContents(typeContents);
        }

        public bool Changed
        {
            get { return this._changed; }
        }

        /// <summary>
        /// Uses the same rule as BuildContents: any percentage that fails to parse counts as 0.
        /// </summary>
        public void UpdateTotal()
        {
            Double total = 0d;
            Double pc;
            foreach (LTRep ltr in this._contents)
            {
                Double.TryParse(ltr.Percentage, out pc);
                total += pc;
            }
            this._total = total.ToString();
        }

        public ObservableCollection<LTRep> Data
        {
            get { return this._contents; }
        }

        /// <summary>
        /// The setter discards values, so only BuildContents and UpdateTotal change the total.
        /// </summary>
        public string Total
        {
            get { return this._total; }
            set {; }
        }

        /// <summary>
        /// True only when every tracked proxy and every row is valid. These flags change only when
        /// the indexers run, so this reflects the last validation rather than a fresh check.
        /// </summary>
        public Boolean IsValid
        {
            get
            {
                Boolean valid = true;
                foreach (PropertyProxy proxy in this._tracker.Values)
                {
                    valid &= proxy.valid;
                }
                foreach (LTRep ltr in this._contents)
                {
                    valid &= ltr.IsValid;
                }
                return valid;
            }
        }

        /// <summary>
        /// For a tracked name, reads the property by reflection and runs its predicate, where null
        /// means valid. It stores the flag and raises an IsValid change. Untracked names return
        /// null.
        /// </summary>
        public String this[String itemName]
        {
            get
            {
                if (this._tracker.ContainsKey(itemName))
                {
                    String thing = (String)this.GetType().GetProperty(itemName).GetValue(this, null);
                    String msg = this._tracker[itemName].predicate(thing);
                    this._tracker[itemName].valid = (msg == null);
                    this.FireNotifyPropertyChanged(o => o.IsValid);
                    return msg;
                }
                return null;
            }
        }

        /// <summary>
        /// Reading Error throws NotSupportedException.
        /// </summary>
        public String Error
        {
            get { throw new NotSupportedException(); }
        }

    }

    /// <summary>
    /// One grid row, holding a litter type name and its percentage text, checked by
    /// Validators.GetRangeChecker(0, 100).
    /// </summary>
    public class LTRep : NotifyPropertyChangedBase, IDataErrorInfo 
    {
        private Dictionary<String, PropertyProxy> _tracker;

        public LTRep()
        {
            this._tracker = new Dictionary<string, PropertyProxy>();
            // Name is still null here because object initializers run after the constructor.
            this._tracker.Add("Percentage", new PropertyProxy(true, this.Name, Validators.GetRangeChecker(0, 100)));
        }

        public String Name { get; set; }
        public String Percentage { get; set; }

        public Boolean IsValid
        {
            get
            {
                Boolean valid = true;
                foreach (PropertyProxy proxy in this._tracker.Values)
                {
                    valid &= proxy.valid;
                }
                return valid;
            }
        }

        /// <summary>
        /// Validates only Percentage, by the same steps as the wrapper's indexer, and raises an
        /// IsValid change for this row.
        /// </summary>
        public String this[String itemName]
        {
            get
            {
                if (this._tracker.ContainsKey(itemName))
                {
                    String thing = (String)this.GetType().GetProperty(itemName).GetValue(this, null);
                    String msg = this._tracker[itemName].predicate(thing);
                    this._tracker[itemName].valid = (msg == null);
                    this.FireNotifyPropertyChanged(o => o.IsValid);
                    return msg;
                }
                return null;
            }
        }

        public String Error
        {
            get { throw new NotSupportedException(); }
        }

    }
}
