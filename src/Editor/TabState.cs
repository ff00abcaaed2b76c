using System.Windows.Controls;

namespace FFT.Editor
{
    /// <summary>
    /// The tab FBEditor shows: its grid, its id and the species category its species dialog lists.
    /// FBEditor keeps one in a field and calls Set on every tab switch, so it is a struct.
    /// </summary>
    public struct TabState
    {
        public DataGrid currentGrid;
        public TabIds tabId;
        public SciNameData.SPECIES_CATAGORY cat;

        public void Set(DataGrid grid, TabIds id, SciNameData.SPECIES_CATAGORY category)
        {
            currentGrid = grid;
            tabId = id;
            cat = category;
        }
    }

    /// <summary>
    /// Where a grid's tab sits: the nested tab control that holds it and the top-level tab item
    /// that holds that control. FBEditor selects both to bring an invalid tab back into view.
    /// </summary>
    public struct TCAncestors
    {
        public TabControl tcParent;
        public TabItem tiGrandParent;

        public TCAncestors(TabControl parent, TabItem grandParent)
        {
            tcParent = parent;
            tiGrandParent = grandParent;
        }
    }
}
