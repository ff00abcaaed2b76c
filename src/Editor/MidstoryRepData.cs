namespace FFT.Editor
{
    public partial class MidstoryRep
    {
        /// <summary>
        /// Positions in the input array Midstory builds and in Changes.changedIndices;
        /// ePROPERTY_1 to ePROPERTY_4 are height, height to live crown, stem density and DBH, and
        /// COUNT is the array length.
        /// </summary>
        public enum REC_DATA
        {
            eFBNAME = 0, eMIDSTORY_PERCENT, ePROPERTY_1, ePROPERTY_2, ePROPERTY_3, ePROPERTY_4, eSPECIES,
            COUNT
        }
    }
}
