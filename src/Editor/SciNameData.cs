/*
 * Loads the TSN and scientific-name table embedded in the assembly as a CSV and builds two
 * dictionaries that map between TSN and scientific name in both directions. The constructor reads
 * the whole table once and keeps it in _dt. GetSpeciesList later filters that same table by a
 * category column, sorts it by scientific name, and caches the result per category. Later calls
 * for that category get back the same list object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace FFT.Editor
{
    /// <summary>
    /// Loads a list of names and TSN's that are embedded as resources. This class holds them in lookup tables.
    /// </summary>
    public class SciNameData
    {

        /// <summary>
        /// MapString gives eNONE no column name.
        /// </summary>
        public enum SPECIES_CATAGORY { eCANOPY = 0, eHERB, eSHRUB, eWOODY, eNONE };

        private Dictionary<string, string> _tsnToSciName, _sciNameToTSN;

        private Dictionary<SPECIES_CATAGORY, List<SpeciesNamesTSN>> _speciesLists;

        private DataTable _dt;

        public SciNameData()
        {
            _dt = WindowUtils.ReadEmbeddedCSV("FFT.files.TSN_SciName.csv");

            Dictionary<string, string> ddTSNtoSci = new Dictionary<string, string>();
            Dictionary<string, string> ddSciToTSN = new Dictionary<string, string>();

            _speciesLists = new Dictionary<SPECIES_CATAGORY, List<SpeciesNamesTSN>>();

            DataRow[] aRows = _dt.Select();

            foreach (DataRow dr in aRows)
            {
                // Rows with an empty TSN in the third column are skipped. The second column holds
                // the scientific name.
                if (dr[2] != null && ((string)dr[2]).Length > 0)
                {
                    string key = (dr[2] as string).Trim();
                    string val = (dr[1] as string).Trim();
                    // Dictionary.Add throws on a duplicate key. A repeated TSN therefore adds
                    // nothing to either map. A repeated scientific name paired with a new TSN
                    // keeps the TSN-to-name entry but gets no reverse entry. Either error is
                    // traced and loading moves on to the next row.
                    try
                    {
                        ddTSNtoSci.Add(key, val);
                        ddSciToTSN.Add(val, key);
                    }
                    catch (Exception exp)
                    {
                        string err = string.Format("{0}: Keys {1}, {2}", exp.Message, (string)dr[2], (string)dr[1]);
                        WindowUtils.FTTrace(err);
                    }
                }
            }

            _tsnToSciName = new Dictionary<string, string>(ddTSNtoSci);
            _sciNameToTSN = new Dictionary<string, string>(ddSciToTSN);
        }

        /// <summary>
        /// Returns the CSV column name for a category. eNONE, or any value without a case, gives an
        /// empty string.
        /// </summary>
        private string MapString(SPECIES_CATAGORY cat)
        {
            string result = "";
            switch(cat)
            {
                case SPECIES_CATAGORY.eCANOPY:
                    result = "canopy";
                    break;
                case SPECIES_CATAGORY.eHERB:
                    result = "nonwoody";
                    break;
                case SPECIES_CATAGORY.eSHRUB:
                    result = "shrub";
                    break;
                case SPECIES_CATAGORY.eWOODY: // in CSV "woody" stands for woody, midstory, understory and shrub
                    result = "woody";
                    break;
            }
            return result;
        }

        public List<SpeciesNamesTSN> GetSpeciesList(SPECIES_CATAGORY what)
        {
            // A category's list is built on its first request and stored in _speciesLists. Later
            // requests return that stored list, so any change a caller makes to it is seen by
            // every later caller.
            if (!_speciesLists.ContainsKey(what) )
            {
                string cat = MapString(what);
                string query = string.Format("{0} = 1", cat);  // we want the rows that that have a 1 for the category. The table headings are: CommonName,ScientificName,TSN,Woody,Nonwoody,Shrub,Canopy
                DataRow[] aRows = _dt.Select(query, "ScientificName ASC"); // catalog by sci name

                List<SpeciesNamesTSN> aList = new List<SpeciesNamesTSN>();

                foreach (DataRow dr in aRows)
                {
                    // Uses the same empty-TSN filter as the constructor. The first column supplies
                    // the common name.
                    if (dr[2] != null && ((string)dr[2]).Length > 0)
                    {
                        string key = (dr[2] as string).Trim();
                        string sciName = (dr[1] as string).Trim();
                        string common = (dr[0] as string).Trim();
                        try
                        {
                            SpeciesNamesTSN obj = new SpeciesNamesTSN(common, sciName, key);
                            aList.Add(obj);
                        }
                        catch(Exception exp)
                        {
                            WindowUtils.FTTrace(exp.Message);
                        }
                    }
                }

                _speciesLists.Add(what, aList);
            }

            return _speciesLists[what];
        }

        public Dictionary<string, string> TSNToSciName { get { return _tsnToSciName; } }
        public Dictionary<string, string> SciNameToTSN { get { return _sciNameToTSN; } }
    }
}
