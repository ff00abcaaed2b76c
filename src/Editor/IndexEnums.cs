namespace FFT.Editor
{
    /// <summary>
    /// Positions in WoodSoundRep's input array and in its Changes.changedIndices, in the order
    /// WoodSound builds the array.
    /// </summary>
    public enum WoodSoundEnum
    {
        FuelbedNumber = 0, PercentCoverWoodSound, Depth, OneHour, TenHour, HundredHour, ThousandHour,
        TenThousandHour, TenThousandHourPlus, Species
    }

    /// <summary>
    /// Positions in WoodRottenRep's input array and in its Changes.changedIndices.
    /// </summary>
    public enum WoodRottenEnum
    {
        FuelbedNumber = 0, ThousandHour, TenThousandHour, TenThousandHourPlus, Species
    }

    /// <summary>
    /// Positions in Stump123's input array and in its Changes.changedIndices.
    /// </summary>
    public enum Stump123Enum
    {
        FuelbedNumber = 0, Height, StemDensity, Diameter, Species
    }

    /// <summary>
    /// Positions in ShrubSecondaryRep's input array and in its Changes.changedIndices.
    /// </summary>
    public enum ShrubSecond
    {
        FuelbedNumber = 0, Cover, Height, PercentLive, Loading, Species
    }

    /// <summary>
    /// The positions ShrubSecondary reads from ShrubSecondaryRep's changes; the same values as
    /// ShrubSecond.
    /// </summary>
    public enum FiveInts
    {
        Cover = 1, Height, PercentLive, Loading, SpeciesList
    }

    /// <summary>
    /// Positions in ShrubPrimaryRep's input array and in its Changes.changedIndices.
    /// </summary>
    public enum PrimaryShrub
    {
        Cover = 1, Height, PercentLive, NeedleDrape, Loading, Species
    }
}
