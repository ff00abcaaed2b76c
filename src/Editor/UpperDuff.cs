namespace FFT.Editor
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Represents row in upper duff
    /// </summary>
    public class UpperDuffRep : GridRepBase, ITabRepType, IReadonly
    {
         /// <summary>
        /// ctor
        /// </summary>
        /// <param name="inputData"></param>
        /// <param name="isMetric"></param>
        public UpperDuffRep(string[] inputData, bool isMetric)
        {
            // for combobox.
            ConstantItems cItems = new ConstantItems(EditorConstants.GetUpperDuffType());

            // save fuelbedNo and species
            this.Fuelbed = inputData[0];

            // percent cover
            this.PercentCover = inputData[1];
            // PercentRangeChecker bounds the cover value. The range checks below use limits
            // expressed in the display unit.
            _tracker.Add("PercentCover", new PropertyProxy(isEditable:true, 
                original:PercentCover, predicate:Validators.PercentRangeChecker()));

            // depth
            this.Depth = inputData[2];
            // The upper limit is 200 inches. It is converted when metric so it matches the
            // displayed depth: 200 in × 2.54 = 508 cm.
            _tracker.Add("Depth", new PropertyProxy(isEditable: true,
                original: Depth, predicate: Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 200))));

            // type
            this.Type = cItems.Items();
            this.TypeSelected = cItems.DescFromNum(inputData[3]);
            _tracker.Add("TypeSelected", new PropertyProxy(isEditable: true,
                original: TypeSelected, predicate: Validators.GetNullValidator()));
            
            // tons/acre or megagrams/hectare
            this.Loading = inputData[4];
            // Loading is capped at 150 tons/acre. The cap is passed through TonsPAToMgHa so the
            // bound follows the display unit.
            _tracker.Add("Loading", new PropertyProxy(isEditable: true,
                original: Loading, predicate: Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric,150))));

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
        public string Species { get { return ""; }  set { } }

         /// <summary>
        /// turns off inputs and clears the values.
        /// </summary>
        public void MakeEmpty()
        {
            // Clears every editable field. GetValidChanges calls this for rows that are not
            // Present, so each previously filled field then differs from its original and is
            // flagged.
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
            // Clearing must happen before the comparisons below so that the emptied values are the
            // ones flagged.
            if (!Present) { MakeEmpty(); }
            newChanges.fuelbedName = this.Fuelbed;
            newChanges.changedIndices[0] = false;
            // Slots 1 to 4 match the writes in UpperDuff.SaveValidChanges. Slot 0 is the Fuelbed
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
    public class UpperDuff : GridBase<UpperDuffRep>, IFuelbedTab
    {
        // xpaths
        const string _xpathCover = "/FCCS_file/fuelbed/ground_fuel/duff/upper/percent_cover";
        const string _xpathDepth = "/FCCS_file/fuelbed/ground_fuel/duff/upper/depth";
        const string _xpathType = "/FCCS_file/fuelbed/ground_fuel/duff/upper/derivation";
        const string _xpathLoading = "/FCCS_file/fuelbed/ground_fuel/duff/upper/loading";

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
            // The depth unit is read from the first fuelbed only, so all fuelbeds are assumed to
            // share it. The loading label depends only on isMetric.
            _unitLookup.Add("Depth", u);

            u = isMetric ? "Mg/ha" : "tons/acre";
            _unitLookup.Add("Loading", u);
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="fbs"></param>
        /// <param name="isMetric"></param>
        public UpperDuff(List<Fuelbed> fbs, bool isMetric) 
            : base(null, fbs, isMetric, "", "")
        {
            // held in dictionary so as to enforce unity between presented
            // version and unit type.
            InitLookup(isMetric, fbs.First());
            
            // populate data grid
            foreach (Fuelbed xFuelbed in fbs)
            {
                // Cover and type are read as stored. Depth and loading are read through GetVal
                // with isMetric, so they arrive in the display unit.
                UpperDuffRep swd = new UpperDuffRep(new string[] 
                        {                          
                            GetFuelbed(xFuelbed.FuelbedFileName),
                            xFuelbed[_xpathCover],
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathDepth), isMetric),                            
                            xFuelbed[_xpathType],
                            FBUtils.GetVal(xFuelbed.GetFatValue(_xpathLoading), isMetric),
                        }, isMetric);
                // Reference fuelbeds are read-only and are skipped when saving.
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
            ConstantItems cItems = new ConstantItems(EditorConstants.GetUpperDuffType());

            foreach (var uls in _rows)
            {
                if (uls.IsChanged && !uls.Readonly)
                {
                    // This call resyncs the row's tracker, so the same edits are not reported on
                    // the next save.
                    Changes changes = uls.GetValidChanges();

                    // now find fuelbed associated with changes struct we just made
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    if (fb != null)
                    {
                        var indices = changes.changedIndices;
                        if (indices[1]) { fb[_xpathCover] = uls.PercentCover; }
                        // Metric depths are converted back to inches before writing.
                        if (indices[2]) { fb[_xpathDepth] = Conversions.CmToInches(_isMetric, uls.Depth); }
                        if (indices[3]) { fb[_xpathType] = cItems.NumFromDesc(uls.TypeSelected); }

                        if (indices[4])
                        {
                            // Only the exact string "0" removes the element. "0.0" or an empty
                            // value goes through the conversion below instead.
                            if (uls.Loading == "0")
                            {
                                // no present and empty values make us remove the element
                                fb.removeElement(_xpathLoading);
                                // Set by hand so the fuelbed still counts as modified after the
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
