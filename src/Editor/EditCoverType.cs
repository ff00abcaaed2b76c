/*
 * Dialog for choosing cover types, kept as text with one type per line. CreateEditor stores the
 * incoming text, loads it into the Chosen list, and offers the ConstantItems descriptions in
 * ChooseFrom. The user adds items with the mouse and drops them with Delete. Once the window
 * closes, Changed returns the joined list if it differs from the input, otherwise null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FFT.Editor
{
    public partial class EditCoverType : Window, ISpecialEdit
    {
        private ObservableCollection<String> _ctypes = null;
        private String _incoming;

        private EditCoverType() : base()
        {
            InitializeComponent();
        }

        public static EditCoverType CreateEditor(String current)
        {
            EditCoverType editor = new EditCoverType();
            editor._incoming = current;
            editor.InitCollection(current);
            editor.Chosen.ItemsSource = editor._ctypes;

            ConstantItems ci = new ConstantItems(EditorConstants.GetCoverTypeItems());
            editor.ChooseFrom.ItemsSource = ci.Items();

            return editor;
        }

        /// <summary>
        /// Splitting happens only for non-empty text, so "" becomes an empty list instead of one
        /// blank line.
        /// </summary>
        private void InitCollection(String current)
        {
            this._ctypes = new ObservableCollection<string>();
            if (current.Length > 0)
            {
                String[] splits = current.Split('\n');
                foreach (String s in splits)
                {
                    this._ctypes.Add(s);
                }
            }
        }

        /// <summary>
        /// Builds the '\n'-joined text of the current list. Given incoming "X", adding "Y" returns
        /// "X\nY", while leaving the list as it was returns null.
        /// </summary>
        public String Changed
        {
            get
            {
                String changed = String.Join("\n", this._ctypes);
                return !this._incoming.Equals(changed) ? changed : null;
            }
        }

        /// <summary>
        /// The Contains check keeps each cover type at most once. The OK button follows whether the
        /// list is non-empty.
        /// </summary>
        private void AddCoverType(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = (ListBox)sender;
            if (-1 != lb.SelectedIndex && !this._ctypes.Contains((String)lb.SelectedItems[0]))
            {
                this._ctypes.Add((String)lb.SelectedItems[0]);
            }
            this.OK.IsEnabled = this._ctypes.Count > 0;
        }

        /// <summary>
        /// Reacts only to Delete, removing the first selected entry, and then updates whether OK is
        /// enabled.
        /// </summary>
        private void RemoveOnDelete(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                ListBox lb = (ListBox)sender;
                if (-1 != lb.SelectedIndex)
                {
                    this._ctypes.Remove((String)lb.SelectedItems[0]);
                }
                this.OK.IsEnabled = this._ctypes.Count > 0;
            }
        }

        /// <summary>
        /// Restoring the incoming entries makes Changed report null, just as if nothing was edited.
        /// </summary>
        private void Cancel(object sender, RoutedEventArgs e)
        {
            this.InitCollection(this._incoming);
            this.Close();
        }

        /// <summary>
        /// Closing leaves the edited list in place for Changed to read.
        /// </summary>
        private void ClickOK(object sender, RoutedEventArgs e)
        {
            this.Close();
        }  
    }
}
