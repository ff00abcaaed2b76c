using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;

namespace FFT
{
    /// <summary>
    /// Reference to the files containing overlay and selected lookup data, as well as whether they exist or not.
    /// </summary>
    struct FileFlag
    {
        /// <summary>
        /// exists is kept separately from file, so callers check it instead of the path.
        /// </summary>
        public String file;
        public bool exists;        
    }

    /// <summary>
    /// Names of fuelbed database columns
    /// </summary>
    static class FilterKeys
    {
        /// <summary>
        /// The values must match the fuelbed database column names exactly.
        /// </summary>
        internal const string Ecoregion = "Ecoregion";
        internal const string VegetationForm = "VegetationForm";
        internal const string CoverType = "CoverType";
        internal const string StructuralClass = "StructuralClass";
        internal const string ChangeAgent = "ChangeAgent";
    }

    /// <summary>
    /// Lightweight object that represents the fuelbed database resulting from a user filtering fuelbeds.
    /// </summary>
    public struct FuelbedFilterRow
    {
        public string filename;
        public string fuelbed_number;
        public string fuelbed_name;
    }

    /// <summary>
    /// Provides a vocabulary for communicating the names of the 3 programs FFT can launch.
    /// </summary>
    public enum Tools
    {
        /// <summary>
        /// The numbers are set explicitly so they stay the same if members are reordered.
        /// </summary>
        FCCS = 0,
        Consume = 1,
        FEPS = 2
    }

    /// <summary>
    /// Anything that implements this interface maintains a dictionary of short unit codes
    /// and definitions for the units.
    /// </summary>
    public interface IUnitLookup
    {
        /// <summary>
        /// Keys are the short unit codes, and values are their definitions.
        /// </summary>
        Dictionary<string, string> UnitLookup
        {
            get;
        }
    }
}
