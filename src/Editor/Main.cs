/*
 * Shared vocabulary for the fuelbed editor: enums that name editor tabs, snag classes and stump
 * types; structs that carry per-fuelbed change data; and interfaces for the tabs' saving,
 * read-only state, validity and species edits.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Windows.Controls;
using System.Security.Cryptography;
using System.Windows;
using System.Xml.Xsl;

namespace FFT.Editor
{
    public enum TabIds
    {
        Description, SearchVariables, Overstory, Midstory, Understory, Snag, SnagClass1, SnagClass2,
        SnagClass3, LadderFuels, ShrubPrimary, ShrubSecondary, HerbPrimary, HerbSecondary, WoodSound, WoodRotten, StumpSound, StumpRotten,
        StumpLighteredPitchy, Piles, Litter, Lichen, Moss, UpperDuff, LowerDuff, BasalAccumulation, SquirrelMiddens
    }

    /// <summary>
    /// These values share names with members of TabIds but are numbered separately:
    /// TabIds.SnagClass1 is 6 while SnagType.SnagClass1 is 0. Converting between the two therefore
    /// needs a name or an explicit map, not a cast.
    /// </summary>
    public enum SnagType
    {
        SnagClass1, SnagClass2, SnagClass3
    }

    public enum StumpType
    {
        Sound, Rotten, LighteredPitchy
    }

    public struct Changes
    {
        public String fuelbedName;
        public Boolean[] changedIndices;
    }

    public struct ChangedPileData
    {
        public String fuelbedName;
        public String cleanLoading;
        public String dirtyLoading;
        public String verydirtyLoading;
        public String header;
        public List<String> pileRows;
    }

    public interface IFuelbedTab
    {
        void SaveValidChanges();
    }

    public interface IReadonly
    {
        Boolean Readonly { get; set; }
    }

    /// <summary>
    /// Extends IReadonly, so each implementer also carries the read-only flag; Fuelbed can only be
    /// read, while Species and Present can also be set.
    /// </summary>
    public interface ITabRepType : IReadonly
    {
        string Fuelbed { get; }
        string Species { get; set; }
        Boolean Present { get; set; }

        void MakeEmpty();
        Boolean CheckTabValidity();
    }

    public interface ISpecialEdit
    {
        String Changed { get; }
    }

    public interface IEditSpecies
    {
        void ChangeSpeciesAssociatedWithFuelbed(String fb, String changed);
    }
}
