/*
 * Window for picking ecoregions, stored as newline-separated text. CreateEditor keeps the incoming
 * text, turns it into the Chosen list, and lists ConstantItems descriptions in ChooseFrom. A mouse
 * action on the pick list adds an ecoregion and the Delete key removes one. After closing, Changed
 * holds the new text, or null when it matches the original.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;

namespace FFT.Editor
{
    public partial class EditEcoregion : Window, ISpecialEdit
    {
        private ObservableCollection<String> _ecoregions = null;
        private String _incoming;

        public EditEcoregion() : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets _incoming before Changed can be read, and binds Chosen to the same collection that
        /// the handlers edit.
        /// </summary>
        public static EditEcoregion CreateEditor(String current)
        {
            EditEcoregion editor = new EditEcoregion();
            editor._incoming = current;
            editor.InitCollection(current);
            editor.Chosen.ItemsSource = editor._ecoregions;

            ConstantItems ci = new ConstantItems(EditorConstants.GetEcoregionItems());
            editor.ChooseFrom.ItemsSource = ci.Items();

            return editor;
        }

        /// <summary>
        /// No split is done for empty text, so an empty selection is an empty collection.
        /// </summary>
        private void InitCollection(String current)
        {
            this._ecoregions = new ObservableCollection<string>();
            if (current.Length > 0)
            {
                String[] splits = current.Split('\n');
                foreach (String s in splits)
                {
                    this._ecoregions.Add(s);
                }
            }
        }

        /// <summary>
        /// The result is the entries joined by '\n'. For example, "North" plus "South" returns
        /// "North\nSouth", while an untouched list returns null.
        /// </summary>
        public String Changed
        {
            get
            {
                String changed = String.Join("\n", this._ecoregions);
                return !this._incoming.Equals(changed) ? changed : null;
            }
        }

        /// <summary>
        /// Skips items already chosen, so each ecoregion appears once. OK stays enabled only while
        /// something is chosen.
        /// </summary>
        private void AddEcoregion(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            if (-1 != lb.SelectedIndex && !this._ecoregions.Contains((String)lb.SelectedItems[0]))
            {
                this._ecoregions.Add((String)lb.SelectedItems[0]);
            }
            this.OK.IsEnabled = this._ecoregions.Count > 0;
        }

        /// <summary>
        /// Ignores every key but Delete. The first selected entry is removed and OK is
        /// re-evaluated.
        /// </summary>
        private void RemoveOnDelete(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ListBox lb = (ListBox)sender;
                if (-1 != lb.SelectedIndex)
                {
                    this._ecoregions.Remove((String)lb.SelectedItems[0]);
                }
                this.OK.IsEnabled = this._ecoregions.Count > 0;
            }
        }

        /// <summary>
        /// Reloads the original entries, so a cancelled dialog reports null from Changed.
        /// </summary>
        private void Cancel(object sender, RoutedEventArgs e)
        {
            this.InitCollection(this._incoming);
            this.Close();
        }

        /// <summary>
        /// The edited collection survives the close for Changed to read.
        /// </summary>
        private void ClickOK(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
