namespace FFT.Editor
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents row in lower duff
    /// </summary>
    public class LowerDuffRep : GridRepBase, ITabRepType, IReadonly
    {
        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="isMetric"></param>
        public LowerDuffRep(string[] inputData, bool isMetric)
        {
            // for combobox.
            ConstantItems cItems = new ConstantItems(EditorConstants.GetLowerDuffType());

            // save fuelbedNo and species
            this.Fuelbed = inputData[0];

            // percent cover
            this.PercentCover = inputData[1];
            // PercentRangeChecker bounds the cover value. The range checks below use limits
            // expressed in the display unit.
            _tracker.Add("PercentCover", new PropertyProxy(isEditable: true,
                original: PercentCover, predicate: Validators.PercentRangeChecker()));

            // depth
            this.Depth = inputData[2];
            // Lower duff depth is capped at 30 inches, converted when metric: 30 in × 2.54 = 76.2
            // cm.
            _tracker.Add("Depth", new PropertyProxy(isEditable: true,
                original: Depth, predicate: Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 30))));

            // type
            this.Type = cItems.Items();
            this.TypeSelected = cItems.DescFromNum(inputData[3]);
            _tracker.Add("TypeSelected", new PropertyProxy(isEditable: true,
                original: TypeSelected, predicate: Validators.GetNullValidator()));

            // tons/acre or megagrams/hectare
            this.Loading = inputData[4];
            // Loading is capped at 150 tons/acre. TonsPAToMgHa puts the bound in the same unit as
            // the displayed value.
            _tracker.Add("Loading", new PropertyProxy(isEditable: true,
                original: Loading, predicate: Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            SetPresent(inputData, null);
        }

        /// <summary>
        /// the name, { "fuelbedNo", "FCCS_{0}" }, accessed via view binding
        /// </summary>
        public string Fuelbed { get; set; }

        /// <summary>
        /// used for view binding
        /// </summary>
        public string PercentCover { get; set; }

        /// <summary>
        /// used for view binding
        /// </summary>
        public string Depth { get; set; }

        /// <summary>
        /// estimated or measured.
        /// </summary>
        public List<string> Type { get; set; }

        /// <summary>
        /// selection for Type
        /// </summary>
        public string TypeSelected { get; set; }

        /// <summary>
        /// used for view binding
        /// </summary>
        public string Loading { get; set; }

        /// <summary>
        /// for setting unit lookups
        /// </summary>
        public string Species { get { return ""; } set { } }

        /// <summary>
        /// turns off inputs and clears the values.
        /// </summary>
        public void MakeEmpty()
        {
            // Clears every editable field. For rows that are not Present, each previously filled
            // field then differs from its original and is flagged as changed.
            PercentCover = "";
            Depth = "";
            TypeSelected = "";
            Loading = "";
        }

        /// <summary>
        /// returns changes for the rep and resynchs so it is no longer 
        /// changed and turns button off.
        /// </summary>
        /// <returns></returns>
        public Changes GetValidChanges()
        {
            Changes newChanges = new Changes();
            newChanges.changedIndices = new bool[5];
            // Clearing has to come before the comparisons below so that the emptied values are
            // what get flagged.
            if (!Present) { MakeEmpty(); }
            newChanges.fuelbedName = this.Fuelbed;
            newChanges.changedIndices[0] = false;
            // Slots 1 to 4 match the writes in LowerDuff.SaveValidChanges. Slot 0 is the Fuelbed
            // column and is never set.
            newChanges.changedIndices[1] = (PercentCover != _tracker["PercentCover"].Original);
            newChanges.changedIndices[2] = (Depth != _tracker["Depth"].Original);
            newChanges.changedIndices[3] = (TypeSelected != _tracker["TypeSelected"].Original);
            newChanges.changedIndices[4] = (Loading != _tracker["Loading"].Original);

            // we use the feature of the rep as a change tracker to figure out what has been been changed since it was last set.
            WindowUtils.UpdateTrackedValues(this, _tracker);
            return newChanges;
        }
    }

    /// <summary>
    /// corresponds to tab
    /// </summary>
    public class LowerDuff : GridBase<LowerDuffRep>, IFuelbedTab
    {
        // xpaths
        const string _xpathCover = "/FCCS_file/fuelbed/ground_fuel/duff/lower/percent_cover";
        const string _xpathDepth = "/FCCS_file/fuelbed/ground_fuel/duff/lower/depth";
        const string _xpathType = "/FCCS_file/fuelbed/ground_fuel/duff/lower/derivation";
        const string _xpathLoading = "/FCCS_file/fuelbed/ground_fuel/duff/lower/loading";

        /// <summary>
        /// create unit lookup values
        /// </summary>
        /// <param name="isMetric"></param>
        /// <param name="fb"></param>
        private void InitLookup(bool isMetric, Fuelbed fb)
        {
            // units: find unit attr from each lineItem and store away.
            string u = Conversions.GetUnitString(
                isMetric,
                fb.GetFatValue(_xpathDepth).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            // The depth unit comes from the first fuelbed only, so all fuelbeds are assumed to
            // share it. The loading label is chosen from isMetric alone.
            _unitLookup.Add("Depth", u);

            u = isMetric ? "Mg/ha" : "tons/acre";
            _unitLookup.Add("Loading", u);
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="fbs"></param>
        /// <param name="isMetric"></param>
        public LowerDuff(List<Fuelbed> fbs, bool isMetric)
            : base(null, fbs, isMetric, "", "")
        {
            // held in dictionary so as to enforce unity between presented
            // version and unit type.
            InitLookup(isMetric, fbs.First());

            // populate data grid
            _rows = new System.Collections.ObjectModel.ObservableCollection<LowerDuffRep>();
            foreach (Fuelbed xFuelbed in fbs)
            {
                // Cover and type are passed as stored. Depth and loading go through GetVal with
                // isMetric so the grid shows them in the display unit.
                LowerDuffRep swd = new LowerDuffRep(new string[] 
                        {                          
                            GetFuelbed(xFuelbed.FuelbedFileName),
                            xFuelbed[_xpathCover],
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathDepth), isMetric),                            
                            xFuelbed[_xpathType],
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathLoading), isMetric),
                        }, isMetric);
                // Reference fuelbeds are read-only and are left out of SaveValidChanges.
                swd.Readonly = EditorUtils.IsReferenceFB(xFuelbed.FuelbedFileName);
                _rows.Add(swd);
            }
        }

        /// <summary>
        /// save valid changes made to grid
        /// </summary>
        public void SaveValidChanges()
        {
            // next xml integer mapped to string for drop down            
            ConstantItems cItems = new ConstantItems(EditorConstants.GetLowerDuffType());

            foreach (var uls in _rows)
            {
                if (uls.IsChanged && !uls.Readonly)
                {
                    // This call resyncs the row's tracker, so these edits are not reported again
                    // on a later save.
                    Changes changes = uls.GetValidChanges();

                    // now find fuelbed associated with changes struct we just made
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    // If none matches, nothing is written for this row.
                    if (fb != null)
                    {
                        var indices = changes.changedIndices;
                        if (indices[1]) { fb[_xpathCover] = uls.PercentCover; }
                        // Metric depths are converted back to inches before they are written.
                        if (indices[2]) { fb[_xpathDepth] = Conversions.CmToInches(_isMetric, uls.Depth); }
                        if (indices[3]) { fb[_xpathType] = cItems.NumFromDesc(uls.TypeSelected); }

                        if (indices[4])
                        {
                            // Only the exact string "0" removes the element. Other zero spellings
                            // or an empty value are written through the conversion below.
                            if (uls.Loading == "0")
                            {
                                // no present and empty values make us remove the element
                                fb.removeElement(_xpathLoading);
                                // Set explicitly so the fuelbed still counts as modified after the
                                // element is removed.
                                fb.Modified = true;
                            }
                            else
                            {
                                // convert to !fccs units
                                fb[_xpathLoading] = Conversions.MgHaToTonsPA(_isMetric, uls.Loading); ;
                            }
                        }
                    }
                }
            }
        }
    }
}
