namespace FFT.Editor
{
    /// <summary>
    /// A hash for mapping a species name onto its savefile identifier (TSN).
    /// </summary>
    public class SpeciesTSN
    {
        /// <summary>
        /// Pairs a display name with its save-file TSN; neither is checked.
        /// </summary>
        public SpeciesTSN(string name, string id)
        {
            Name = name;
            ID = id;
        }

        public string Name { get; set; }
        public string ID { get; set; }
    }
}
