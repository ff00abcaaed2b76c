/*
 * Popup showing forest structures as canvases: hovering highlights one, and clicking it selects
 * the matching structural class in the owning FuelbedSelector's combo box and closes. On Loaded,
 * each tagged canvas under forest__structures is checked against the classes the owner's combo
 * currently offers. Offered ones get a hand cursor, a name tooltip and mouse handlers; the others
 * get a No cursor and an N/A tooltip without handlers. lastSelected keeps the name of the
 * highlighted canvas so the next hover can clear it.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Shapes;
using System.Windows.Media;

namespace FFT
{

    public partial class PopupForestStructures : Window
    {
        private FuelbedSelector fsform;
        private string lastSelected = string.Empty;

        public PopupForestStructures()
        {
            InitializeComponent();

        }

        private void ForestStructures_Loaded(object sender, RoutedEventArgs e)
        {
            fsform = this.Owner as FuelbedSelector;
            List<string> f = PopupCommon.GetFilterItems(fsform.cboStructuralClass.ItemsSource as IEnumerable<KV>);

            // The loop casts every child to Canvas, so the container must hold only canvases, and
            // each tagged one causes a CSV read through getName.
            foreach (Canvas c in (FindName("forest__structures") as Canvas).Children)
            {
                if (c.Tag != null)
                {
                    string id = Convert.ToString(c.Tag);
                    string name = getName(id);
                    if (f.Contains(id))
                    {
                        c.Cursor = Cursors.Hand;
                        ToolTip tip = new ToolTip { Content = name };
                        c.SetValue(ToolTipService.ToolTipProperty, tip);
                        c.MouseMove += new System.Windows.Input.MouseEventHandler(c_MouseMove);                  //highlight forest structure overview changes when hovering over current item
                        c.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(c_MouseLeftButtonUp);
                    }
                    else
                    {
                        c.Cursor = Cursors.No;
                        ToolTip tip = new ToolTip { Content = name + " N/A for currently filtered subset of fuelbeds." };
                        c.SetValue(ToolTipService.ToolTipProperty, tip);
                    }

                }
            }
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clears the previous highlight before drawing the new one, so at most one canvas is
        /// highlighted.
        /// </summary>
        private void c_MouseMove(object sender, MouseEventArgs e)
        {
            Canvas p = sender as Canvas;
            ResetLastSelected();
            if (!String.IsNullOrEmpty(p.Name))
            {
                lastSelected = p.Name;
                SetCanvasColor(p, Colors.White, 1, Colors.Black);
            }
        }

        /// <summary>
        /// Styles the canvas's first child, which must be a Shape. Opacity is always 0.3, so a
        /// transparent fill and stroke are what hide the highlight.
        /// </summary>
        private void SetCanvasColor(Canvas c, Color setColor, double strokeThickness, Color stroke)
        {
            Shape s = c.Children[0] as Shape;
            s.Opacity = .3;
            s.Fill = new SolidColorBrush { Color = setColor };
            s.Stroke = new SolidColorBrush { Color = stroke };
            s.StrokeThickness = strokeThickness;

        }

        private void ResetLastSelected()
        {
            if (!String.IsNullOrEmpty(lastSelected))
            {
                Canvas c = FindName(lastSelected) as Canvas;
                SetCanvasColor(c, Colors.Transparent, 1, Colors.Transparent);
            }
        }

        /// <summary>
        /// Only named canvases respond; the Tag serves as the class ID that gives the combo index.
        /// </summary>
        private void c_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Canvas p = sender as Canvas;
            if (!String.IsNullOrEmpty(p.Name))
            {
                fsform.cboStructuralClass.SelectedIndex = PopupCommon.GetIndexForSelectedItem((string)(p.Tag), fsform.cboStructuralClass.ItemsSource as IEnumerable<KV>);
                e.Handled = true;
                Close();
            }
        }
        /// <summary>
        /// Looks up a class name by ID in the structural class CSV, doubling single quotes so the
        /// filter expression stays valid, and returns the second column of the first match; an ID
        /// with no row throws.
        /// </summary>
        private string getName(string id)
        {
            string result;
            DataTable dt = WindowUtils.ReadEmbeddedCSV("FFT.files.structural_class.csv");
            DataRow[] drary = dt.Select("structural_classID ='" + id.Replace("'", "''") + "'");
            result = Convert.ToString(drary[0][1]);
            return result;
        }
    }
}
