using System;
using System.Xml.Linq;

namespace FFT
{
    /// <summary>
    /// Checks a fuelbed file after it has been written. No schema ships with the program, so a
    /// file passes when Fuelbed.ReadFile can read it back: well-formed XML whose root is FCCS_file.
    /// </summary>
    public class ValidateXML
    {
        /// <summary>
        /// False for a missing or unreadable file, text that is not XML, or another root element.
        /// </summary>
        public static bool Validate(string filename)
        {
            try
            {
                XDocument doc = XDocument.Load(filename);
                return doc.Root.Name == "FCCS_file";
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
