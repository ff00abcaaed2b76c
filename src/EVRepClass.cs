/*
 * Holds the text of every scenario field in one dictionary keyed by property name, and checks each
 * field on demand through a PropertyProxy rule. A text property's setter stores the text and
 * raises its change, the binding then reads the indexer for that name, and the indexer runs the
 * rule, records the result in the proxy and raises IsValid and IsValidConsume. IsValid only sums
 * these recorded results, so it reflects the last check of each field, not the current text.
 * UpdateTrackedValues takes a snapshot of the current values, and Changed later compares against
 * that snapshot. Harvested is a bool with no entry in _track, so its snapshot and comparison are
 * handled apart from the text fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FFT
{
    /// <summary>
    /// DataContext of EVForm. Every text box binds to a text property here and is checked through
    /// the indexer; a field whose validation is disabled counts as valid. Values are the text the
    /// form shows, in the user's units.
    /// </summary>
    public class EVRepClass : NotifyPropertyChangedBase, IDataErrorInfo
    {
        /// <summary>
        /// Keys must equal property names, because the indexer and the change tracking read each
        /// value by reflection on the key.
        /// </summary>
        private Dictionary<string, PropertyProxy> _track;
        /// <summary>
        /// Text by property name. A property that was never set has no entry here.
        /// </summary>
        private Dictionary<string, string> _values;
        /// <summary>
        /// Harvested is kept out of _track, so its tracked copy is _harvestedTracked and Changed
        /// compares the two directly.
        /// </summary>
        private bool _harvested;
        private bool _harvestedTracked;
        private bool _validUnit;
        private bool _fccsClicked;
        private bool _consumeClicked;
        private bool _fepsClicked;

        /// <summary>
        /// Each rule is the one the code states for the same quantity: the FEPS form's ranges for
        /// duff moisture, weather and hours, the percent checker for percents.
        /// </summary>
        public EVRepClass()
        {
            _values = new Dictionary<string, string>();
            // The delegates are named once and shared by several keys, so fields that measure the
            // same quantity get the same rule.
            Func<string, string> moisture = Validators.isNonNegativeNumber;
            Func<string, string> percent = Validators.PercentRangeChecker();
            Func<string, string> wind = Validators.GetRangeChecker(0, 100);
            Func<string, string> hour = Validators.GetRangeChecker(1, 23);
            // Harvested has no key here, so the indexer never validates it and IsValid ignores it.
            _track = new Dictionary<string, PropertyProxy>
            {
                {"EVName", new PropertyProxy(true, Validators.isNotNull)},
                {"FMHerb", new PropertyProxy(true, moisture)},
                {"FMShrub", new PropertyProxy(true, moisture)},
                {"FMCrown", new PropertyProxy(true, moisture)},
                {"FM1hr", new PropertyProxy(true, moisture)},
                {"FM10hr", new PropertyProxy(true, moisture)},
                {"FM100hr", new PropertyProxy(true, moisture)},
                {"Slope", new PropertyProxy(true, Validators.isNonNegativeNumber)},
                {"Windspeed", new PropertyProxy(true, wind)},
                {"FM1000hr", new PropertyProxy(true, moisture)},
                {"FMDuff", new PropertyProxy(true, Validators.GetRangeChecker(1, 100))},
                {"FMLitter", new PropertyProxy(true, moisture)},
                {"ConShrub", new PropertyProxy(true, percent)},
                {"ConCanopy", new PropertyProxy(true, percent)},
                {"ConPiles", new PropertyProxy(true, percent)},
                {"Season", new PropertyProxy(true, Validators.isNotNull)},
                {"DuffPctAvail", new PropertyProxy(true, percent)},
                {"SoundPctAvail", new PropertyProxy(true, percent)},
                {"RottenPctAvail", new PropertyProxy(true, percent)},
                {"DaysSinceRain", new PropertyProxy(true, Validators.isNonNegativeNumber)},
                {"IgnitionLength", new PropertyProxy(true, Validators.isNonNegativeNumber)},
                {"SourceFM1000hr", new PropertyProxy(true, Validators.isNotNull)},
                {"TempMin", new PropertyProxy(true, Validators.GetRangeChecker(-30, 140))},
                {"TempMax", new PropertyProxy(true, Validators.GetRangeChecker(-30, 140))},
                {"RhMin", new PropertyProxy(true, Validators.GetRangeChecker(1, 100))},
                {"RhMax", new PropertyProxy(true, Validators.GetRangeChecker(1, 100))},
                {"MFWindMin", new PropertyProxy(true, wind)},
                {"MFWindMax", new PropertyProxy(true, wind)},
                {"TPWindMin", new PropertyProxy(true, wind)},
                {"TPWindMax", new PropertyProxy(true, wind)},
                {"FireShape", new PropertyProxy(true, Validators.isNotNull)},
                {"Sunrise", new PropertyProxy(true, hour)},
                {"Midday", new PropertyProxy(true, hour)},
                {"Sunset", new PropertyProxy(true, hour)},
                {"FireStart", new PropertyProxy(true, hour)},
                {"FireStop", new PropertyProxy(true, hour)}
            };
        }

        /// <summary>
        /// CallerMemberName gives the calling property's name as the key. For a name with no entry,
        /// TryGetValue leaves value at its default, so an unset field reads as null rather than "".
        /// </summary>
        private string GetText([CallerMemberName] string name = null)
        {
            string value;
            _values.TryGetValue(name, out value);
            return value;
        }

        /// <summary>
        /// The change is raised after the text is stored, so the indexer that the binding calls
        /// next reads the new text.
        /// </summary>
        private void SetText(string value, [CallerMemberName] string name = null)
        {
            _values[name] = value;
            this.InternalFireNotifyPropertyChanged(name);
        }

        /// <summary>
        /// Each setter stores the text exactly as typed. Nothing is parsed or converted here; only
        /// the indexer's rules look at the content.
        /// </summary>
        public string EVName { get { return GetText(); } set { SetText(value); } }
        public string FMHerb { get { return GetText(); } set { SetText(value); } }
        public string FMShrub { get { return GetText(); } set { SetText(value); } }
        public string FMCrown { get { return GetText(); } set { SetText(value); } }
        public string FM1hr { get { return GetText(); } set { SetText(value); } }
        public string FM10hr { get { return GetText(); } set { SetText(value); } }
        public string FM100hr { get { return GetText(); } set { SetText(value); } }
        public string Slope { get { return GetText(); } set { SetText(value); } }
        public string Windspeed { get { return GetText(); } set { SetText(value); } }
        public string FM1000hr { get { return GetText(); } set { SetText(value); } }
        public string FMDuff { get { return GetText(); } set { SetText(value); } }
        public string FMLitter { get { return GetText(); } set { SetText(value); } }
        public string ConShrub { get { return GetText(); } set { SetText(value); } }
        public string ConCanopy { get { return GetText(); } set { SetText(value); } }
        public string ConPiles { get { return GetText(); } set { SetText(value); } }
        public string Season { get { return GetText(); } set { SetText(value); } }
        public string DuffPctAvail { get { return GetText(); } set { SetText(value); } }
        public string SoundPctAvail { get { return GetText(); } set { SetText(value); } }
        public string RottenPctAvail { get { return GetText(); } set { SetText(value); } }
        public string DaysSinceRain { get { return GetText(); } set { SetText(value); } }
        public string IgnitionLength { get { return GetText(); } set { SetText(value); } }
        public string SourceFM1000hr { get { return GetText(); } set { SetText(value); } }
        public string TempMin { get { return GetText(); } set { SetText(value); } }
        public string TempMax { get { return GetText(); } set { SetText(value); } }
        public string RhMin { get { return GetText(); } set { SetText(value); } }
        public string RhMax { get { return GetText(); } set { SetText(value); } }
        public string MFWindMin { get { return GetText(); } set { SetText(value); } }
        public string MFWindMax { get { return GetText(); } set { SetText(value); } }
        public string TPWindMin { get { return GetText(); } set { SetText(value); } }
        public string TPWindMax { get { return GetText(); } set { SetText(value); } }
        public string FireShape { get { return GetText(); } set { SetText(value); } }
        public string Sunrise { get { return GetText(); } set { SetText(value); } }
        public string Midday { get { return GetText(); } set { SetText(value); } }
        public string Sunset { get { return GetText(); } set { SetText(value); } }
        public string FireStart { get { return GetText(); } set { SetText(value); } }
        public string FireStop { get { return GetText(); } set { SetText(value); } }

        /// <summary>
        /// Changing Harvested raises no validity change, because it has no rule.
        /// </summary>
        public bool Harvested
        {
            get { return _harvested; }
            set { _harvested = value; this.FireNotifyPropertyChanged(o => o.Harvested); }
        }

        /// <summary>
        /// True when the burn unit is saved with a size, which Consume and FEPS need.
        /// </summary>
        public bool ValidUnit
        {
            // IsValidConsume is derived from this value, so its change is raised here too, or
            // anything bound to it would keep the old result.
            get { return _validUnit; }
            set { _validUnit = value; this.FireNotifyPropertyChanged(o => o.ValidUnit); this.FireNotifyPropertyChanged(o => o.IsValidConsume); }
        }

        public bool FCCSClicked
        {
            get { return _fccsClicked; }
            set { _fccsClicked = value; this.FireNotifyPropertyChanged(o => o.FCCSClicked); }
        }

        public bool ConsumeClicked
        {
            get { return _consumeClicked; }
            set { _consumeClicked = value; this.FireNotifyPropertyChanged(o => o.ConsumeClicked); }
        }

        public bool FEPSClicked
        {
            get { return _fepsClicked; }
            set { _fepsClicked = value; this.FireNotifyPropertyChanged(o => o.FEPSClicked); }
        }

        /// <summary>
        /// The key must be in _track, or the dictionary indexer throws. Raising the item's change
        /// makes the binding read the indexer again, which reruns its rule.
        /// </summary>
        public void EnableValidation(string item)
        {
            _track[item].DoValidation = true;
            this.InternalFireNotifyPropertyChanged(item);
        }

        /// <summary>
        /// Once disabled, the indexer returns null for this item, so the raised change clears any
        /// error the form shows. IsValid also skips the item, whatever its recorded result is.
        /// </summary>
        public void DisableValidation(string item)
        {
            _track[item].DoValidation = false;
            this.InternalFireNotifyPropertyChanged(item);
        }

        /// <summary>
        /// Forces an item valid until the indexer next checks it.
        /// </summary>
        public void SetValid(string item)
        {
            // The raised change can make the binding call the indexer again. If validation is
            // enabled, the rule then overwrites this forced result.
            _track[item].valid = true;
            this.InternalFireNotifyPropertyChanged(item);
        }

        /// <summary>
        /// Makes the current values the ones Changed compares against.
        /// </summary>
        public void UpdateTrackedValues()
        {
            // WindowUtils snapshots only the keys in _track, so Harvested's snapshot is taken
            // here.
            WindowUtils.UpdateTrackedValues(this, _track);
            _harvestedTracked = Harvested;
        }

        public bool Changed()
        {
            // Either a tracked text field differing from the snapshot or a changed Harvested makes
            // the form count as changed.
            return WindowUtils.Changed(this, _track) || Harvested != _harvestedTracked;
        }

        /// <summary>
        /// Reflects each enabled item's last check.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Example: an enabled item whose last check failed sets valid to false, while a
                // disabled item whose last check failed leaves valid true. An enabled item never
                // checked contributes whatever valid value its proxy holds.
                bool valid = true;
                foreach (PropertyProxy p in _track.Values)
                {
                    valid &= (!p.DoValidation || p.valid);
                }
                return valid;
            }
        }

        /// <summary>
        /// Consume also needs a saved burn unit.
        /// </summary>
        public bool IsValidConsume
        {
            // Computed on every read; nothing is stored.
            get { return ValidUnit && IsValid; }
        }

        public string this[string itemName]
        {
            get
            {
                // A name that isn't tracked, or whose validation is disabled, returns null, which
                // WPF treats as no error.
                if (_track.ContainsKey(itemName) && _track[itemName].DoValidation)
                {
                    // Reflection reads the property whose name equals the key, which is why each
                    // key must match a property name.
                    string value = (string)this.GetType().GetProperty(itemName).GetValue(this, null);
                    // A rule returns null when the text is acceptable, and otherwise returns the
                    // message the form shows.
                    string error = _track[itemName].predicate(value);
                    // The result is stored so IsValid can sum all fields without running every
                    // rule again.
                    _track[itemName].valid = error == null;
                    // Both totals can change with any single check, so both are raised after each
                    // one.
                    this.FireNotifyPropertyChanged(o => o.IsValid);
                    this.FireNotifyPropertyChanged(o => o.IsValidConsume);
                    return error;
                }
                return null;
            }
        }

        public string Error
        {
            // Only per-field errors through the indexer are offered. Any code that reads Error
            // gets an exception.
            get { throw new NotSupportedException(); }
        }
    }
}
