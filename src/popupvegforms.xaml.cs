/*
 * Shows a clickable map of vegetation forms and writes the clicked form back to the owning
 * FuelbedSelector's cboVegetationForm. On load, each tagged child canvas of the vegforms canvas is
 * matched against the combo's current items through PopupCommon.GetFilterItems. Matching canvases
 * get hover and click handlers; the others get a no-entry cursor and a tooltip saying they are
 * unavailable. Hovering highlights one canvas at a time, tracked by name in lastSelected, and a
 * click sets the combo's index and closes the window. Owner must be a FuelbedSelector before the
 * window loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Data;

namespace FFT
{
    public partial class PopupVegforms : Window
    {
        private FuelbedSelector fsform;
        /// <summary>
        /// Holds the name of the highlighted canvas; while it is empty, ResetLastSelected has
        /// nothing to clear.
        /// </summary>
        string lastSelected = string.Empty;

        public PopupVegforms()
        {
            InitializeComponent();
        }

        void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void VegetationForms_Loaded(object sender, RoutedEventArgs e)
        {
            fsform = this.Owner as FuelbedSelector;
            IEnumerable<KV> fromFilter = this.fsform.cboVegetationForm.ItemsSource as IEnumerable<KV>;
            List<string> filterItems = PopupCommon.GetFilterItems(fromFilter);

            Canvas vf = this.FindName("vegforms") as Canvas;
            // The foreach casts every child to Canvas. Only tagged canvases take part, and the Tag
            // holds the vegetation form ID that is checked against the filter and looked up in the
            // CSV.
            foreach (Canvas c in vf.Children)
            {
                if (c.Tag != null)
                {
                    string vID = Convert.ToString(c.Tag);
                    // getName reloads the embedded CSV each time it is called, so this runs once
                    // per tagged canvas.
                    string vName = getName(vID);

                    if (filterItems.Contains(vID))
                    {
                        c.Cursor = Cursors.Hand;
                        ToolTip tt = new ToolTip() { Content = vName };
                        c.SetValue(ToolTipService.ToolTipProperty, tt);
                        // Handlers are attached only to forms in the filtered list, so unavailable
                        // forms cannot be picked.
                        c.MouseMove += new MouseEventHandler(c_MouseMove);
                        c.MouseLeftButtonUp += new MouseButtonEventHandler(c_MouseLeftButtonUp);
                    }
                    else
                    {
                        // update tooltip to indicate
                        c.Cursor = Cursors.No;
                        ToolTip t = new ToolTip() { Content = vName + " N/A for currently filtered subset of fuelbeds." };
                        c.SetValue(ToolTipService.ToolTipProperty, t);
                    }
                }
            }
        }

        void c_MouseMove(object sender, MouseEventArgs e)
        {
            Canvas s = sender as Canvas;
            // Clearing the previous highlight first keeps at most one canvas highlighted. Unnamed
            // canvases are neither highlighted nor recorded, because ResetLastSelected finds the
            // canvas again through FindName by its name.
            ResetLastSelected();
            if (!String.IsNullOrEmpty(s.Name))
            {
                this.lastSelected = s.Name;
                SetCanvasColor(s, Colors.White, 1, Colors.Black);
            }
        }
        /// <summary>
        /// sets color of shape
        /// </summary>
        /// <param name="c">container</param>
        /// <param name="setColor">fill color for container</param>
        /// <param name="strokeThickness">set the thickness of potential outline for container</param>
        /// <param name="stroke">color of potential outline for container</param>
        private void SetCanvasColor(Canvas c, Color setColor, double strokeThickness, Color stroke)
        {
            // The canvas's first child must be a Shape. The fill is drawn at 0.3 opacity.
            Shape sec = c.Children[0] as Shape;
            sec.Opacity = 0.3;
            sec.Fill = new SolidColorBrush(setColor);
            sec.Stroke = new SolidColorBrush(stroke);
            sec.StrokeThickness = strokeThickness;
        }

        private void ResetLastSelected()
        {
            if (!String.IsNullOrEmpty(this.lastSelected))
            {
                Canvas c = this.FindName(this.lastSelected) as Canvas;
                //reset the color
                SetCanvasColor(c, Colors.Transparent, 1, Colors.Transparent);
            }
        }

        void c_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // capture click event and save user selection.
            Canvas s = sender as Canvas;
            if (!String.IsNullOrEmpty(s.Name))
            {
                // The Tag ID is mapped to its position in the combo's items, and that index
                // becomes the selector's choice. Marking the event handled stops it from routing
                // further before the window closes.
                this.fsform.cboVegetationForm.SelectedIndex = PopupCommon.GetIndexForSelectedItem((string)s.Tag, this.fsform.cboVegetationForm.ItemsSource as IEnumerable<KV>);

                e.Handled = true;
                this.Close();
            }
        }

        /// <param name="id">get the string name for the input id</param>
        private string getName(string id)
        {
            string rslt;
            DataTable dt = WindowUtils.ReadEmbeddedCSV("FFT.files.vegetation_form.csv");

            // Quotes in the ID are doubled so the filter expression stays one string literal.
            // rows[0] requires at least one match, and the second column is taken as the name.
            DataRow[] rows = dt.Select("vegetation_formID ='" + (id ?? string.Empty).Replace("'", "''") + "'");
            
            // only 1 row is allowed
            rslt = Convert.ToString(rows[0][1]);

            return rslt;
        }
    }
}
