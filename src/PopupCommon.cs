using System.Collections.Generic;
using System.Linq;

namespace FFT
{
    /// <summary>
    /// What the picture pop-ups share: their areas are tagged with the codes the selector's combo
    /// boxes hold.
    /// </summary>
    public static class PopupCommon
    {
        /// <summary>
        /// The codes of the combo box's choices, as text.
        /// </summary>
        public static List<string> GetFilterItems(IEnumerable<KV> items)
        {
            return items.Select(x => x.Value.ToString()).ToList();
        }

        /// <summary>
        /// The position in the combo box of the choice whose code is the tag; -1 when there is none.
        /// </summary>
        public static int GetIndexForSelectedItem(string tag, IEnumerable<KV> items)
        {
            return GetFilterItems(items).IndexOf(tag);
        }
    }
}
