/*
 * Dialog for editing a newline-separated list of change agents. CreateEditor is the only way to
 * build one: it records the incoming text, loads it into the Chosen list, and fills ChooseFrom
 * with descriptions from ConstantItems. Mouse clicks on the pick list add entries and the Delete
 * key removes them. After the window closes, Changed reports the new text, or null if nothing
 * differs.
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
    public partial class EditChangeAgent : Window, ISpecialEdit
    {
        private ObservableCollection<String> _changeAgents = null;
        private String _incoming;

        private EditChangeAgent() : base()
        {
            InitializeComponent();
        }

        public static EditChangeAgent CreateEditor(String current)
        {
            EditChangeAgent editor = new EditChangeAgent();
            editor._incoming = current;
            editor.InitCollection(current);
            editor.Chosen.ItemsSource = editor._changeAgents;

            ConstantItems ci = new ConstantItems(EditorConstants.GetChangeAgentItems());
            editor.ChooseFrom.ItemsSource = ci.Items();

            return editor;
        }

        /// <summary>
        /// An empty string gives an empty collection rather than one blank entry.
        /// </summary>
        private void InitCollection(String current)
        {
            this._changeAgents = new ObservableCollection<string>();
            if (current.Length > 0)
            {
                String[] splits = current.Split('\n');
                foreach (String s in splits)
                {
                    this._changeAgents.Add(s);
                }
            }
        }

        /// <summary>
        /// Joins the current entries with '\n' and compares the result with the incoming text. For
        /// example, "A\nB" plus C returns "A\nB\nC". Removing C and adding it back in the same
        /// place returns null.
        /// </summary>
        public String Changed
        {
            get
            {
                String changed = String.Join("\n", this._changeAgents);
                return !this._incoming.Equals(changed) ? changed : null;
            }
        }

        /// <summary>
        /// Adds the selected pick-list item only if it is not already chosen, so duplicates never
        /// appear. OK is enabled only while at least one entry remains.
        /// </summary>
        private void AddChangeAgent(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            if (-1 != lb.SelectedIndex && !this._changeAgents.Contains((String)lb.SelectedItems[0]))
            {
                this._changeAgents.Add((String)lb.SelectedItems[0]);
            }
            this.OK.IsEnabled = this._changeAgents.Count > 0;
        }

        /// <summary>
        /// Only the Delete key acts. It removes the first selected entry and re-checks whether OK
        /// may stay enabled.
        /// </summary>
        private void RemoveOnDelete(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ListBox lb = (ListBox)sender;
                if (-1 != lb.SelectedIndex)
                {
                    this._changeAgents.Remove((String)lb.SelectedItems[0]);
                }
                this.OK.IsEnabled = this._changeAgents.Count > 0;
            }
        }

        /// <summary>
        /// Rebuilds the collection from the incoming text, so Changed returns null after a cancel.
        /// </summary>
        private void Cancel(object sender, RoutedEventArgs e)
        {
            this.InitCollection(this._incoming);
            this.Close();
        }

        /// <summary>
        /// The edits stay in the collection, which is what Changed reads after closing.
        /// </summary>
        private void ClickOK(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
