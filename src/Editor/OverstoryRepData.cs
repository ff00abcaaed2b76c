namespace FFT.Editor
{
    public partial class OverstoryRep
    {
        /// <summary>
        /// Positions in the input array Overstory builds and in Changes.changedIndices; COUNT is
        /// the array length.
        /// </summary>
        public enum REC_DATA
        {
            eFBNAME = 0, eOVERSTORY_PERCENT, ePERCENT_COVER, eHEIGHT, eHT_TO_LIVE_CROWN, eSTEM_DENSITY,
            eDBH, eSPECIES, COUNT
        }
    }
}
