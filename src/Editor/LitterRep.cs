/*
 * Holds one fuelbed's litter values for an editable grid row: percent cover, depth, an arrangement
 * chosen from a fixed list, a type string and loading. Each value is registered in _tracker with
 * its starting text and a validator. GetValidChanges later flags which of them differ, using the
 * inputData order.
 */
using System;
using System.Collections.Generic;

namespace FFT.Editor
{
    public class LitterRep : GridRepBase, ITabRepType, IReadonly
    {

        public LitterRep(string[] inputData, bool isMetric)
        {
            ConstantItems itemsSource = new ConstantItems(EditorConstants.GetLitterArrangements());

            Fuelbed = inputData[0];

            PercentCover = inputData[1];
            _tracker.Add("PercentCover", new PropertyProxy(true, PercentCover, Validators.PercentRangeChecker()));

            Depth = inputData[2];
            _tracker.Add("Depth", new PropertyProxy(true, Depth, Validators.GetRangeChecker(0, Conversions.InchesToCm(isMetric, 30))));

            // Arrangement is the option list. ArrangementSelected is the stored number turned into
            // its description by DescFromNum.
            Arrangement = itemsSource.Items();
            ArrangementSelected = itemsSource.DescFromNum(inputData[3]);
            _tracker.Add("ArrangementSelected", new PropertyProxy(true, ArrangementSelected, Validators.GetNullValidator()));

            Type = inputData[4];
            _tracker.Add("Type", new PropertyProxy(true, Type, Validators.GetNullValidator()));

            Loading = inputData[5];
            _tracker.Add("Loading", new PropertyProxy(true, Loading, Validators.GetRangeChecker(0, Conversions.TonsPAToMgHa(isMetric, 150))));

            // The set given to SetPresent holds index 4, which is the Type entry of inputData.
            HashSet<int> nones = new HashSet<int>();
            nones.Add(4);


            SetPresent(inputData, nones);
        }

        #region ITabRepType Members

        public string Fuelbed {get; set;}

        public string PercentCover { get; set; }

        public string Depth { get; set; }

        public List<string> Arrangement { get; set; }
        public string ArrangementSelected { get; set; }

        public string Type { get; set; }

        public string Loading { get; set; }

        /// <summary>
        /// Fuelbed is not cleared, so a blanked row still names its fuelbed.
        /// </summary>
        public void MakeEmpty()
        {
            PercentCover = "";
            Depth = "";
            ArrangementSelected = "";
            Type = "";
            Loading = "";
        }

        public string Species
        {
            // Included for iter on FuelbedEditor
            get { return ""; }
            set { }
        }

        #endregion

        #region Validation methods
        /// <summary>
        /// A row that is not Present is blanked first, so any non-empty original is flagged. Index
        /// 0 is never flagged, and indices 1 to 5 follow the inputData order: cover, depth,
        /// arrangement, type and loading.
        /// </summary>
        public Changes GetValidChanges()
        {
            Changes changes = new Changes();
            changes.changedIndices = new bool[6];
            if (!Present)
                MakeEmpty();

            changes.fuelbedName = Fuelbed;
            changes.changedIndices[0] = false;
            changes.changedIndices[1] = (PercentCover != _tracker["PercentCover"].Original);
            changes.changedIndices[2] = (Depth != _tracker["Depth"].Original);
            changes.changedIndices[3] = (ArrangementSelected != _tracker["ArrangementSelected"].Original);
            changes.changedIndices[4] = (Type != _tracker["Type"].Original);
            changes.changedIndices[5] = (Loading != _tracker["Loading"].Original);

            WindowUtils.UpdateTrackedValues<LitterRep>(this, _tracker);

            return changes;
        }
        #endregion
        
    }
}
