using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FFT
{
    /// <summary>
    /// The ecoregion map: a click on an ecoregion sets the selector's ecoregion filter. Must be
    /// shown with a FuelbedSelector as its Owner.
    /// </summary>
    public partial class PopupEcoregions : Window
    {
        private FuelbedSelector _fsform;

        public PopupEcoregions()
        {
            InitializeComponent();
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Each tagged canvas is an ecoregion whose Tag is its code. Only codes in the owner's
        /// current ecoregion list can be clicked.
        /// </summary>
        private void Ecoregions_Loaded(object sender, RoutedEventArgs e)
        {
            _fsform = this.Owner as FuelbedSelector;
            List<string> filterItems = PopupCommon.GetFilterItems(_fsform.cboEcoregion.ItemsSource as IEnumerable<KV>);
            Dictionary<int, string> names = new SelectorConstants().EcoregionDict;

            foreach (Canvas c in ecoregions.Children)
            {
                if (c.Tag != null)
                {
                    string id = Convert.ToString(c.Tag);
                    string name = names[Convert.ToInt32(id)];
                    if (filterItems.Contains(id))
                    {
                        c.Cursor = Cursors.Hand;
                        c.ToolTip = name;
                        c.MouseLeftButtonUp += new MouseButtonEventHandler(c_MouseLeftButtonUp);
                    }
                    else
                    {
                        c.Cursor = Cursors.No;
                        c.ToolTip = name + " N/A for currently filtered subset of fuelbeds.";
                    }
                }
            }
        }

        private void c_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Canvas c = sender as Canvas;
            _fsform.cboEcoregion.SelectedIndex = PopupCommon.GetIndexForSelectedItem((string)c.Tag, _fsform.cboEcoregion.ItemsSource as IEnumerable<KV>);
            e.Handled = true;
            this.Close();
        }
    }
}
