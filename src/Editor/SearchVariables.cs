namespace FFT.Editor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Linq;
    using System.Collections.ObjectModel;

    /// <summary>
    /// used as row in search variables grid for the ViewModel
    /// </summary>
    public class SearchVariablesRep : NotifyPropertyChangedBase, IDataErrorInfo, IReadonly
    {
        // change tracker and validator
        Dictionary<string, PropertyProxy> _tracker;

        /// <summary>
        /// added for csv files as reference fuelbeds.
        /// </summary>
        bool _readonly;

        /// <summary>
        /// ctor basically.
        /// </summary>
        /// <param name="inputData"></param>
        public SearchVariablesRep(string[] inputData)
        {
            // for combobox
            ConstantItems cItems = new ConstantItems(EditorConstants.GetEcoregionItems());
            // Each table maps the numbers stored in the file to the descriptions shown. cItems2 is
            // structural class and cItems3 is cover type, the same pairing SaveValidChanges uses.
            ConstantItems cItems1 = new ConstantItems(EditorConstants.GetVegFormItems());
            ConstantItems cItems2 = new ConstantItems(EditorConstants.GetStructuralClassItems());
            ConstantItems cItems3 = new ConstantItems(EditorConstants.GetCoverTypeItems());
            ConstantItems cItems4 = new ConstantItems(EditorConstants.GetChangeAgentItems());
            ConstantItems cItems5 = new ConstantItems(EditorConstants.GetFireRegimeItems());
            ConstantItems cItems6 = new ConstantItems(EditorConstants.GetConditionClassItems());
            // inputData order is 0 fuelbed name, 1 ecoregion, 2 vegetation form, 3 cover type, 4
            // change agent, 5 structural class, 6 fire regime, 7 condition class, 8 fuelbed
            // confidence. This order is fixed by the SearchVariables constructor and lines up with
            // changedIndices.
            ConstantItems cItems7 = new ConstantItems(EditorConstants.GetDataRankingItems());

            // tracker for change events
            _tracker = new Dictionary<string, PropertyProxy>();

            // save fuelbed no
            this.Fuelbed = inputData[0];

            // Ecoregion
            this.Ecoregion = cItems.CreateMultilineString(inputData[1]);
            // Ecoregion, cover type and change agent can hold several values. Each is shown as one
            // multiline string and kept as free text rather than as a combobox selection.
            _tracker.Add("Ecoregion", new PropertyProxy(isEditable: true, original: Ecoregion, predicate: Validators.GetNullValidator()));

            // VegForm
            this.VegForm = cItems1.Items();
            // Combobox columns keep the full list in one property and the chosen description in
            // its Selected partner. The tracker holds the description, not the file number.
            this.VegFormSelected = cItems1.DescFromNum(inputData[2]);
            _tracker.Add("VegFormSelected", new PropertyProxy(isEditable: true, original: VegFormSelected, predicate: Validators.GetNullValidator()));

            //CoverType
            this.CoverType = cItems3.CreateMultilineString(inputData[3]);
            _tracker.Add("CoverType", new PropertyProxy(isEditable: true, original: CoverType, predicate: Validators.GetNullValidator()));

            // ChangeAgent
            this.ChangeAgent = cItems4.CreateMultilineString(inputData[4]);
            _tracker.Add("ChangeAgent", new PropertyProxy(isEditable: true, original: ChangeAgent, predicate: Validators.GetNullValidator()));

            // StructClass
            this.StructClass = cItems2.Items();
            this.StructClassSelected = cItems2.DescFromNum(inputData[5]);
            _tracker.Add("StructClassSelected", new PropertyProxy(isEditable: true, original: StructClassSelected, predicate: Validators.GetNullValidator()));

            // FireRegime
            this.FireRegime = cItems5.Items();
            this.FireRegimeSelected = cItems5.DescFromNum(inputData[6]);
            _tracker.Add("FireRegimeSelected", new PropertyProxy(isEditable: true, original: FireRegimeSelected, predicate: Validators.GetNullValidator()));

            // ConditionClass
            this.ConditionClass = cItems6.Items();
            this.ConditionClassSelected = cItems6.DescFromNum(inputData[7]);
            _tracker.Add("ConditionClassSelected", new PropertyProxy(isEditable: true, original: ConditionClassSelected, predicate: Validators.GetNullValidator()));

            // DataRanking
            this.DataRanking = cItems7.Items();
            this.DataRankingSelected = cItems7.DescFromNum(inputData[8]);
            _tracker.Add("DataRankingSelected", new PropertyProxy(isEditable: true, original: DataRankingSelected, predicate: Validators.GetNullValidator()));
        }

        /// <summary>
        /// the name, { "fuelbedNo", "FCCS_{0}" }, accessed via view binding
        /// </summary>
        public string Fuelbed { get; set; }

        /// <summary>
        /// the description accessed via view binding
        /// </summary>
        public string Ecoregion { get; set; }

        /// <summary>
        /// the description accessed via view binding
        /// </summary>
        public string CoverType { get; set; }

        /// <summary>
        /// vegetation form name => string binding
        /// </summary>
        public List<string> VegForm { get; private set; }

        /// <summary>
        /// vegetation form selection
        /// </summary>
        public string VegFormSelected { get; set; }

        /// <summary>
        /// description accessed via view binding
        /// </summary>
        public string ChangeAgent { get; set; }

        /// <summary>
        /// for Structural Class
        /// </summary>
        public List<string> StructClass { get; private set; }

        /// <summary>
        /// selection for Structural Class
        /// </summary>
        public string StructClassSelected { get; set; }

        /// <summary>
        /// for Fire regime
        /// </summary>
        public List<string> FireRegime { get; set; }

        /// <summary>
        /// selection for fire regime
        /// </summary>
        public string FireRegimeSelected { get; set; }

        /// <summary>
        /// fixed values
        /// </summary>
        public List<string> ConditionClass { get; set; }

        /// <summary>
        /// selection for Condition Class
        /// </summary>
        public string ConditionClassSelected { get; set; }

        /// <summary>
        /// fixed values
        /// </summary>
        public List<string> DataRanking { get; set; }

        /// <summary>
        /// selection for DataRanking
        /// </summary>
        public string DataRankingSelected { get; set; }

        // returns changes for the rep and resynchs so it is no longer
        // changed and turns button off.
        public Changes GetValidChanges()
        {
            // The flags must be computed before UpdateTrackedValues resyncs the originals below,
            // otherwise every flag would read false.
            Changes newChanges = new Changes();
            // There is one slot per inputData element. Slot 0 is the Fuelbed column and is never
            // set. Slots 1 to 8 must line up with the writes in SearchVariables.SaveValidChanges.
            newChanges.changedIndices = new bool[9];
            newChanges.fuelbedName = this.Fuelbed;
            newChanges.changedIndices[0] = false;
            // Equals is called on the current values, so none of these properties may be null when
            // this runs.
            newChanges.changedIndices[1] = (!this.Ecoregion.Equals(_tracker["Ecoregion"].Original));
            newChanges.changedIndices[2] = (!this.VegFormSelected.Equals(_tracker["VegFormSelected"].Original));
            newChanges.changedIndices[3] = (!this.CoverType.Equals(_tracker["CoverType"].Original));
            newChanges.changedIndices[4] = (!this.ChangeAgent.Equals(_tracker["ChangeAgent"].Original));
            newChanges.changedIndices[5] = (!this.StructClassSelected.Equals(_tracker["StructClassSelected"].Original));
            newChanges.changedIndices[6] = (!this.FireRegimeSelected.Equals(_tracker["FireRegimeSelected"].Original));
            newChanges.changedIndices[7] = (!this.ConditionClassSelected.Equals(_tracker["ConditionClassSelected"].Original));
            newChanges.changedIndices[8] = (!this.DataRankingSelected.Equals(_tracker["DataRankingSelected"].Original));

            // we use the feature of the rep as a change tracker to figure out what has been been changed since it was last set.
            WindowUtils.UpdateTrackedValues(this, _tracker);
            return newChanges;
        }

        /// <summary>
        /// Gets if valid
        /// </summary>
        public bool IsValid { get { return EditorUtils.IsValid(_tracker); } }

        /// <summary>
        /// Gets if changed
        /// </summary>
        public bool IsChanged { get { return WindowUtils.Changed(this, _tracker); } }

        /// <summary>
        /// Gets/Sets readonly
        /// </summary>
        public bool Readonly
        {
            get { return _readonly; }
            set { _readonly = value; }
        }



        #region Validation Support

        /// <summary>
        /// Gets indexer
        /// </summary>
        /// <param name="itemName"></param>
        /// <returns></returns>
        public string this[string itemName]
        {
            get
            {
                if (_tracker.ContainsKey(itemName))
                {
                    // Only tracked properties are validated. The value is read by property name
                    // through WindowUtils.
                    string value = WindowUtils.GetPropValueFromString(this, itemName);
                    string result = _tracker[itemName].predicate(value);
                    // A null message means valid. Storing it and re-raising IsValid lets bound
                    // controls refresh.
                    _tracker[itemName].valid = (result == null);
                    this.FireNotifyPropertyChanged(o => o.IsValid);

                    return result;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets error
        /// </summary>
        public string Error { get { throw new System.NotSupportedException(); } }

        #endregion
    }

    /// <summary>
    /// corresponds to tab
    /// </summary>
    public class SearchVariables : IFuelbedTab
    {
        /// <summary>
        /// all fuelbeds associated with episode
        /// </summary>
        List<Fuelbed> _fbs;

        /// <summary>
        /// data for the grid
        /// </summary>
        ObservableCollection<SearchVariablesRep> _rows;

        /// <summary>
        /// Extracts uncertainty fbs/fccs number from full path of fuelbed file.
        /// </summary>
        /// <param name="fullpath"></param>
        /// <returns></returns>
        private string GetFuelbed(string fullpath)
        {
            // Strips directory and extension, so "fuelbeds/FCCS_52.xml" becomes "FCCS_52". This
            // short name is what SaveValidChanges and the Modify methods look up.
            return Path.GetFileNameWithoutExtension(fullpath);
        }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="fbs"></param>
        public SearchVariables(List<Fuelbed> fbs)
        {
            _fbs = fbs;
            _rows = new ObservableCollection<SearchVariablesRep>();
            foreach (Fuelbed xFuelbed in fbs)
            {
                SearchVariablesRep svr = new SearchVariablesRep(new string[] 
                        {                          
                            GetFuelbed(xFuelbed.FuelbedFileName),
                            xFuelbed["/FCCS_file/ecoregion"],
                            xFuelbed["/FCCS_file/vegetation_form"],
                            xFuelbed["/FCCS_file/cover_type"],
                            xFuelbed["/FCCS_file/change_agent"],
                            xFuelbed["/FCCS_file/structural_class"],
                            xFuelbed["/FCCS_file/natural_fire_regime"],
                            xFuelbed["/FCCS_file/condition_class"],
                            xFuelbed["/FCCS_file/fuelbed_confidence"]
                        });
                // Rows from reference fuelbeds are read-only and are skipped by SaveValidChanges.
                svr.Readonly = EditorUtils.IsReferenceFB(xFuelbed.FuelbedFileName);
                _rows.Add(svr);
            }
        }

        /// <summary>
        /// this is neccesary so VM can alter view cell when split/merge is invoked
        /// </summary>
        /// <param name="fb"></param>
        /// <param name="newChangeAgents"></param>
        public void ModifyChangeAgentAssociatedWithFuelbed(string fb, string newChangeAgents)
        {
            // Matches the exact short name held in Fuelbed. The tracker's original is left as is,
            // so GetValidChanges later flags the new value as a change.
            SearchVariablesRep rep = _rows.FirstOrDefault(x => x.Fuelbed.Equals(fb));

            // this updates them in both a model and data sense in the view.
            rep.ChangeAgent = newChangeAgents;
        }

        /// <summary>
        /// this is neccesary so VM can alter view cell when split/merge is invoked
        /// </summary>
        /// <param name="fb"></param>
        /// <param name="newEcoregions"></param>
        public void ModifyEcoregionAssociatedWithFuelbed(string fb, string newEcoregions)
        {
            // Same lookup as for change agents. The new ecoregion text differs from the tracked
            // original, so it is flagged when changes are collected.
            SearchVariablesRep rep = _rows.FirstOrDefault(x => x.Fuelbed.Equals(fb));

            // this updates them in both a model and data sense in the view.
            rep.Ecoregion = newEcoregions;
        }

        /// <summary>
        /// this is neccesary so VM can alter view cell when split/merge is invoked
        /// </summary>
        /// <param name="fb"></param>
        /// <param name="newCtype"></param>
        public void ModifyCoverTypeAssociatedWithFuelbed(string fb, string newCtype)
        {
            // Same lookup as above. The new cover type is flagged against the tracked original
            // when changes are collected.
            SearchVariablesRep rep = _rows.FirstOrDefault(x => x.Fuelbed.Equals(fb));

            // this updates them in both a model and data sense in the view.
            rep.CoverType = newCtype;
        }

        /// <summary>
        /// Checks that every row of the grid holds valid values
        /// </summary>
        /// <returns></returns>
        public bool IsValid()
        {
            bool isValid = true;
            foreach (SearchVariablesRep cur in _rows)
            {
                if (!cur.IsValid)
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// update internal fuelbed objects.
        /// </summary>
        public void SaveValidChanges()
        {
            // for combobox selections, this to map from num to string descriptions.
            // next xml integer mapped to string for drop down
            ConstantItems cItems = new ConstantItems(EditorConstants.GetEcoregionItems());
            // Each description must map back through the same table that produced it in
            // SearchVariablesRep, so keep these pairings in step with that constructor.
            ConstantItems cItems1 = new ConstantItems(EditorConstants.GetVegFormItems());
            ConstantItems cItems3 = new ConstantItems(EditorConstants.GetCoverTypeItems());
            ConstantItems cItems2 = new ConstantItems(EditorConstants.GetStructuralClassItems());
            ConstantItems cItems4 = new ConstantItems(EditorConstants.GetChangeAgentItems());
            ConstantItems cItems5 = new ConstantItems(EditorConstants.GetFireRegimeItems());
            ConstantItems cItems6 = new ConstantItems(EditorConstants.GetConditionClassItems());
            ConstantItems cItems7 = new ConstantItems(EditorConstants.GetDataRankingItems());

            foreach (var svr in _rows)
            {
                if (svr.IsChanged && !svr.Readonly)
                {
                    // This call resyncs the row's tracker, so the same edits are not reported on
                    // the next save.
                    Changes changes = svr.GetValidChanges();

                    // now find fuelbed associated with changes struct we just made
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, changes.fuelbedName);
                    // With no match, nothing is written for this row.
                    if (fb != null)
                    {
                        var indices = changes.changedIndices;

                        // convert multiline to pipe deliminated strings if need be
                        if (indices[1]) { fb["/FCCS_file/ecoregion"] = cItems.ReduceMultilineString(svr.Ecoregion); }
                        // Single-choice columns are written back as the number for the chosen
                        // description.
                        if (indices[2]) { fb["/FCCS_file/vegetation_form"] = cItems1.NumFromDesc(svr.VegFormSelected); }
                        if (indices[3]) { fb["/FCCS_file/cover_type"] = cItems3.ReduceMultilineString(svr.CoverType); }
                        if (indices[4]) { fb["/FCCS_file/change_agent"] = cItems4.ReduceMultilineString(svr.ChangeAgent); }
                        if (indices[5]) { fb["/FCCS_file/structural_class"] = cItems2.NumFromDesc(svr.StructClassSelected); }
                        if (indices[6]) { fb["/FCCS_file/natural_fire_regime"] = cItems5.NumFromDesc(svr.FireRegimeSelected); }
                        if (indices[7]) { fb["/FCCS_file/condition_class"] = cItems6.NumFromDesc(svr.ConditionClassSelected); }
                        if (indices[8]) { fb["/FCCS_file/fuelbed_confidence"] = cItems7.NumFromDesc(svr.DataRankingSelected); }
                    }
                }
            }
        }

        /// <summary>
        /// Provides access to rows for view binding
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<SearchVariablesRep> Rows() { return _rows; }
    }
}
