using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FFT.Editor
{
    /// <summary>
    /// Picks a layer's species and their relative covers. The text in and out has one "cover =
    /// scientific name" line per species, as EditorUtils.AddSpeciesData writes it and
    /// EditorUtils.RetrieveSpeciesData reads it.
    /// </summary>
    public partial class EditSpecies : Window
    {
        private ObservableCollection<LTRep> _species;
        private String _changed;

        public EditSpecies(String currentSpecies, List<SpeciesNamesTSN> choices) : base()
        {
            InitializeComponent();
            this._species = new ObservableCollection<LTRep>();
            if (currentSpecies.Length > 0)
            {
                foreach (String line in currentSpecies.Split('\n'))
                {
                    String[] terms = line.Split('=');
                    this._species.Add(new LTRep() { Name = terms[1].Trim(), Percentage = terms[0].Trim() });
                }
            }
            // Rows removed with the Delete key leave the collection, so the total follows them.
            this._species.CollectionChanged += (sender, e) => UpdateTotal();
            this.gridSpecies.ItemsSource = this._species;
            this.ChooseFrom.ItemsSource = choices;
            UpdateTotal();
        }

        /// <summary>
        /// The species lines after OK; null when the dialog was cancelled.
        /// </summary>
        public String Changed
        {
            get { return this._changed; }
        }

        /// <summary>
        /// OK stays enabled only while every cover is valid and the covers add up to 100.
        /// </summary>
        private void UpdateTotal()
        {
            Double total = 0d;
            Double pc;
            Boolean valid = true;
            foreach (LTRep sp in this._species)
            {
                Double.TryParse(sp.Percentage, out pc);
                total += pc;
                valid &= sp.IsValid;
            }
            this.tbTotal.Text = total.ToString();
            this.OK.IsEnabled = valid && Validators.is100(this.tbTotal.Text) == null;
        }

        private void AddSpecies(object sender, MouseButtonEventArgs e)
        {
            SpeciesNamesTSN chosen = ((ListBox)sender).SelectedItem as SpeciesNamesTSN;
            // A species already in the grid is not added twice.
            if (chosen != null && !this._species.Any(x => x.Name.Equals(chosen.SciName)))
            {
                this._species.Add(new LTRep() { Name = chosen.SciName, Percentage = "0" });
            }
        }

        private void RowEdit(object sender, DataGridRowEditEndingEventArgs e)
        {
            UpdateTotal();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Writes one "cover = scientific name" line per row, in the grid's order, without a final
        /// newline.
        /// </summary>
        private void OKClick(object sender, RoutedEventArgs e)
        {
            List<String> lines = new List<String>();
            foreach (LTRep sp in this._species)
            {
                lines.Add(String.Format("{0} = {1}", sp.Percentage, sp.Name));
            }
            this._changed = String.Join("\n", lines);
            this.Close();
        }
    }
}
