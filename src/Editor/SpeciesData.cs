using System;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// Mapping object used for relating the species name/id/etc used in the save file (TSN) and the actual species data
    /// </summary>
    public class SpeciesData
    {
        /// <summary>
        /// Create a SpeciesData from one row of the species list.
        /// </summary>
        /// <param name="input">Fields of the row: TSN, scientific name, common name, English density and label, metric density and label.</param>
        public SpeciesData(String [] input)
        {
            // Expects at least seven fields in this order, or indexing throws. Densities and
            // labels are kept as text.
            this.TSN = input[0];
            this.scientificName  = input[1];
            this.commonName = input[2];
            this.engDensity = input[3];
            this.engLabel = input[4];
            this.metricDensity = input[5];
            this.metricLabel = input[6];
        }
        
        public string TSN { get; set; }
        public string scientificName { get; set; }
        public string commonName { get; set; }
        public string engDensity { get; set; }
        public string engLabel { get; set; }
        public string metricDensity { get; set; }
        public string metricLabel { get; set; }
    } // SpeciesData
}// namespace
