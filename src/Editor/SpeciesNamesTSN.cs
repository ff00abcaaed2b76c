using System;

namespace FFT.Editor
{
    /// <summary>
    /// Holds names (scientific, common) and TSN. Can also store a string that will override default (scientific and common) display
    /// </summary>
    public class SpeciesNamesTSN
    {
        /// <summary>
        /// Names and TSN are fixed at construction. Only the display function can change
        /// afterwards.
        /// </summary>
        private string _commonName, _sciName, _TSN;
        private Func<SpeciesNamesTSN, string> _displayFunc; 
        
        private string FormatDisplayName(string sA, string sB)
        {
            return string.Format("{0} : {1}", sA, sB); // not used by client but shows the formatting
        }

        private string DisplayDefault()
        {
            return FormatDisplayName(SciName, CommonName);
        }

        /// <summary>
        /// With a null displayFunc, ToString falls back to "SciName : CommonName". For example, sci
        /// name A and common name B display as "A : B".
        /// </summary>
        public SpeciesNamesTSN(string commonName, string sciName, string TSN, Func<SpeciesNamesTSN, string> displayFunc = null)
        {
            _commonName = commonName;
            _sciName = sciName;
            _TSN = TSN;
            _displayFunc = displayFunc;
        }

        public string CommonName { get { return _commonName; } }
        public string SciName { get { return _sciName; } }
        public string TSN { get { return _TSN; } }

        // for default setting in the editor so that the combo box is populated.
        public string DefaultDisplay { get { return DisplayDefault(); } }

        /// <summary>
        /// Passing null here restores the default display.
        /// </summary>
        public void SetDisplayFunc(Func<SpeciesNamesTSN, string> displayFunc)
        {
            _displayFunc = displayFunc;
        }

        // tries the local delegate fist, otherwise the default
        public override string ToString()
        {
            if ( _displayFunc != null)
            {
                return _displayFunc.Invoke(this);
            }
            return DisplayDefault();             
        }
    }
}
