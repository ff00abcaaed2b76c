/*
 * Represents one pile-group row of the save file. It converts between the file's per-acre counts
 * and decimal feet and the metric units used when the main window is set to metric. It also
 * resolves each species TSN to a scientific name and a density in the matching unit through the
 * main window's species dictionary. Every setter stores its raw string and reruns IsValid, which
 * caches whether the fields required by the pile type and shape are present.
 * ReturnCommaDelimitedRow reverses the conversions to write the row back out.
 */
using System.Collections.Generic;

namespace FFT.Editor
{
    /// <summary>
    /// Data object used to store an edited row from the save file using including all applicable information gleaned from the master species list.
    /// </summary>
    public class PileRowRep
    {
        /// <summary>
        /// Result of the latest IsValid call; each setter refreshes it.
        /// </summary>
        private bool _valid;

        /// <summary>
        /// Read once from the main window, so a later unit change there does not reconvert this
        /// row.
        /// </summary>
        private bool _useMetric;
        /// <summary>
        /// Species records keyed by TSN, obtained from the main window at construction.
        /// </summary>
        private Dictionary <string, SpeciesData> _speciesDataList;

        #region private vars

        private string _pileGroupID;
        private string _pileGroupName;

        private string _numPiles;

        private string _pileType;
        private string _pileShape;

        private string _W1;
        private string _L1;
        private string _H1;
        private string _W2;
        private string _L2;
        private string _H2;

        private string _soilPercent;
        private string _packingRatio;

        private string _handPileSpecies;

        private string _species1_TSN;
        private string _species1_Name;
        private string _species1_Density;
        private string _species1_Percent;
        
        private string _species2_TSN;
        private string _species2_Name;
        private string _species2_Density;
        private string _species2_Percent;

        private string _pileQuality;
        
        /// <summary>
        /// Chooses the metric or English density according to the captured unit flag. An empty TSN
        /// yields an empty string, a null TSN throws on the Equals call, and a non-empty TSN absent
        /// from the dictionary throws KeyNotFoundException.
        /// </summary>
        private string GetDensity(string tsn)
        {
            string _retVal = "";
            if (!tsn.Equals(""))
            {
                _retVal = _useMetric ? _speciesDataList[tsn].metricDensity : _speciesDataList[tsn].engDensity;
            }
            return _retVal;
        }

        /// <summary>
        /// Follows the same lookup rules as GetDensity but returns the scientific name.
        /// </summary>
        private string GetSpeciesName(string tsn)
        {
            string _retVal = "";
            if (!tsn.Equals(""))
            {
                return _speciesDataList[tsn].scientificName;
            }
            return _retVal;
        }
        
        /// <summary>
        /// A field counts as filled when it is non-null and non-empty; whitespace alone counts as
        /// filled.
        /// </summary>
        private bool Chk(string s)
        {
            return null != s && s.Length > 0;
        }
        
        /// <summary>
        /// Checks only that required fields are present, not their numeric ranges. Pile type and
        /// shape go through int.Parse, so a non-numeric value in either throws FormatException. A
        /// type other than 1 or 2 leaves the row invalid and skips the shape check.
        /// </summary>
        private bool IsValid()
        {
            bool _retVal = false;
            if (Chk(_pileType))
            {
                // A hand pile needs only a count and the species it is built from.
                if (1 == int.Parse(_pileType))
                {
                    _retVal = Chk(_numPiles) && Chk (_handPileSpecies);
                } else if (2 == int.Parse(_pileType))
                {
                    _retVal = Chk (_numPiles) && 
                              Chk(_soilPercent) && 
                              Chk(_packingRatio) && 
                              Chk(_species1_TSN) && 
                              Chk(_species1_Percent);
                    // A first-species percent containing "100", such as "100.0", means one species
                    // fills the pile. Otherwise, for example "50.0", the second species TSN and
                    // percent must also be present.
                    if (_retVal && !_species1_Percent.Contains("100"))
                    {
                        _retVal = Chk(_species2_TSN) && Chk(_species2_Percent);
                    }
                }
                // Dimensions are checked only when the type checks passed and a shape is set. A
                // missing shape leaves the row valid on the type checks alone, and an unlisted
                // shape code keeps the type result.
                if (_retVal && Chk(_pileShape))
                {
                    // Required dimensions per shape: half-sphere needs H1; paraboloid needs W1 and
                    // H1; half cylinder and half ellipsoid need W1, H1 and L1; half cone and cone
                    // need W1, H1 and W2; irregular solid needs all six.
                    switch ((PileCalcMain.Shapes) int.Parse(_pileShape))
                    {
                        case PileCalcMain.Shapes.eHalfSphere:
                            _retVal = Chk(_H1);
                            break;  // Hemisphere
                        case PileCalcMain.Shapes.eParaboloid:
                            _retVal = Chk(_W1) && Chk(_H1);
                            break; // Paraboloid
                        case (PileCalcMain.Shapes.eHalfCylinder):
                            _retVal = Chk(_W1) && 
                                Chk(_H1) && 
                                Chk(_L1);
                            break; // Half Cylinder
                        case (PileCalcMain.Shapes.eHalfCone):
                            _retVal = Chk(_W1) &&
                                Chk(_H1) && 
                                Chk(_W2);
                            break; // Half-cone,
                        case (PileCalcMain.Shapes.eCone):
                            _retVal = Chk(_W1) && 
                                Chk(_H1) &&
                                Chk(_W2);
                            break;  // Full cone,
                        case (PileCalcMain.Shapes.eHalfEllipsoid):
                            _retVal = Chk(_W1) && 
                                Chk(_H1) && 
                                Chk(_L1);
                            break;
                        case PileCalcMain.Shapes.eIrregSolid:
                            _retVal = Chk(_W1) && 
                                Chk(_H1) && 
                                Chk(_L1) && 
                                Chk(_W2) && 
                                Chk(_H2) && 
                                Chk(_L2);
                            break;
                    }
                }
            }
            _valid = _retVal;
            return _retVal;
        } // IsValid
        
        #endregion

        /// <summary>
        /// Starts invalid and captures the unit flag and species dictionary that the species
        /// setters and conversions rely on.
        /// </summary>
        public PileRowRep(PileCalcMain mainRef)
        {
            _valid = false;
            _useMetric = mainRef.UseMetric;
            _speciesDataList = mainRef.SpeciesData;
        }
        
        /// <summary>
        /// Builds a row from a comma-separated line of the save file.
        /// 
        /// NOTE: The save file always holds lengths as decimal feet.
        /// 
        /// </summary>
        /// <param name="mainRef">Main window providing the unit setting and species list.</param>
        /// <param name="input">Comma-separated row from the save file.</param>
        public PileRowRep(PileCalcMain mainRef, string input) : this(mainRef)
        {
            //1.	         10000.0	            Number of piles per acre 
            //2.	             2	                Pile type (1: Hand, 2: Machine)
            //3.	             2	                Pile shape
            //4.	          0.1600	            Feet for W1
            //5.	          0.2800	            Feet for L1
            //6.	          0.9600	            Feet for H1
            //7.	          1.1075	            Feet for W2
            //8.	          2.8035	            Feet for L2
            //9.	          3.6885	            Feet for H2
            //10.	        70.0	   Percent soil in pile
            //11.	        0.55	   Packing ratio
            //12.	12418	That is, SYP	              Hand-constructed pile only: tree number of species to construct pile	-- 1
            //13.	203	        Machine-constructed pile only: tree number of 1st most abundant pile species (-88 if NA)	-- 2
            //14.	        50.0	   Machine-constructed pile only: Percent of 1st most abundant pile species	-- 3
            //15.	122	        Machine-constructed pile only: tree number of 2nd most abundant pile species (-88 if NA)	-- 4
            //16.	        50.0	   Machine-constructed pile only: Percent of 2nd most abundant species	-- 5

            var temp = input.Split(',');
            // The split must yield at least 19 fields, or indexing throws
            // IndexOutOfRangeException. temp[0] and temp[1] are the group ID and name, the
            // numbered list above maps to temp[2] through temp[17], and temp[18] is pile quality.
            // The chained constructor has already set the unit flag and dictionary these setters
            // need.
            pileGroupID = temp[0];
            pileGroupName = temp[1];
            // The file holds counts per acre; they are converted to per hectare only when metric
            // is on.
            numPiles = _useMetric ? Conversions.NumberPerAcreToNumberPerHectare(temp[2]) : temp[2];
            pileType = temp[3];
            pileShape = temp[4];
            // The unit flag is passed to the converter, which leaves the value in feet unless
            // metric is on.
            W1 = Conversions.FeetToMeter(_useMetric, temp[5]);
            L1 = Conversions.FeetToMeter(_useMetric, temp[6]);
            H1 = Conversions.FeetToMeter(_useMetric, temp[7]);
            W2 = Conversions.FeetToMeter(_useMetric, temp[8]);
            L2 = Conversions.FeetToMeter(_useMetric, temp[9]);
            H2 = Conversions.FeetToMeter(_useMetric, temp[10]);
            soilPercent = temp[11];
            packingRatio = temp[12];
            handPileSpecies = temp[13];
            // Each species setter also resolves the name and density, so a non-empty TSN missing
            // from the dictionary throws here.
            species1_TSN = temp[14];
            species1_Percent = temp[15];
            species2_TSN = temp[16];
            species2_Percent = temp[17];
            pileQuality = temp[18];
            IsValid();
        }
        
        /// <summary>
        /// Getter refing only functor here provided for debugging support.
        /// </summary>
        /// <param name="s">string value to get</param>
        /// <returns>The value passed in.</returns>
        private string GetForThis (string s)
        {
            // Identity pass-through that every getter routes its field through.
            return s;
        }
        
        /// <summary>
        /// Output the current state of all the pile properties as a row of fft-formatted data.
        /// </summary>
        /// <returns>The comma-delimited row.</returns>
        public string ReturnCommaDelimitedRow ()
        {
            // The field order must mirror the columns the constructor reads.
            string [] myPile = new string [] {
                _pileGroupID, _pileGroupName, _useMetric ? Conversions.NumberPerHectareToNumberPerAcre(_numPiles) : _numPiles,
                _pileType, _pileShape,
                Conversions.MeterToFeet(_useMetric, _W1), Conversions.MeterToFeet(_useMetric, _L1), Conversions.MeterToFeet(_useMetric, _H1),
                Conversions.MeterToFeet(_useMetric, _W2), Conversions.MeterToFeet(_useMetric, _L2), Conversions.MeterToFeet(_useMetric, _H2),                
                _soilPercent, _packingRatio, _handPileSpecies,
                _species1_TSN, _species1_Percent, _species2_TSN, _species2_Percent,
                _pileQuality};
            // The fixed trailing field of 90 is the header's percentConsumed column.
            return string.Format("{0},90", string.Join(",", myPile, 0, myPile.Length));
        }

        #region properties
        /// <summary>
        /// Every setter below stores the raw string and then reruns IsValid, so _valid follows the
        /// latest field values. Getters return the stored string unchanged, except pileType.
        /// </summary>
        public string pileGroupID{
            get { return GetForThis (_pileGroupID); }
            set
            {
                _pileGroupID = value;
                IsValid();
            }}
        public string pileGroupName {
            get { return GetForThis(_pileGroupName); }
            set
            {
                _pileGroupName = value;
                IsValid();
            }}
        public string numPiles {
            get { return GetForThis(_numPiles); }
            set
            {
                _numPiles = value;
                IsValid();
            }}
        public string pileType {
            get { 
                // Returns a label rather than the stored code: "1" maps to HAND, and any other
                // value, including empty or null, maps to MACHINE. The raw code is what
                // ReturnCommaDelimitedRow writes back.
                if ("1" == GetForThis(this._pileType))
                    return PileCalcMain.HAND;
                else 
                    return PileCalcMain.MACHINE;
            }
            set
            {
                _pileType = value;
                IsValid();
            }}
        public string pileShape {
            get { return GetForThis(_pileShape); }
            set
            {
                _pileShape = value;
                IsValid();
            }}
        public string W1 {
            get { return GetForThis(_W1); }
            set
            {
                _W1 = value;
                IsValid();
            }}
        public string L1 {
            get { return GetForThis(_L1); }
            set
            {
                _L1 = value;
                IsValid();
            }}
        public string H1 {
            get { return GetForThis(_H1); }
            set
            {
                _H1 = value;
                IsValid();
            }}
        public string W2 {
            get { return GetForThis(_W2); }
            set
            {
                _W2 = value;
                IsValid();
            }}
        public string L2 {
            get { return GetForThis(_L2); }
            set
            {
                _L2 = value;
                IsValid();
            }}
        public string H2 {
            get { return GetForThis(_H2); }
            set
            {
                _H2 = value;
                IsValid();
            }}
        public string soilPercent {
            get { return GetForThis(_soilPercent); }
            set
            {
                _soilPercent = value;
                IsValid();
            }}
        public string packingRatio {
            get { return GetForThis(_packingRatio); }
            set
            {
                _packingRatio = value;
                IsValid();
            }}

        public string handPileSpecies {
            get { return GetForThis(_handPileSpecies); }
            set
            {
                _handPileSpecies = value;
                IsValid();
            }}

        public string species1_TSN {
            get { return GetForThis(_species1_TSN); }
            set
            {
                _species1_TSN = value;
                // Name and density are derived from the TSN here and have no setters of their own,
                // so they change only through this setter. The density uses the unit captured at
                // construction.
                this._species1_Name = GetSpeciesName(value);
                this._species1_Density = GetDensity(value);
                IsValid();
            }}
        public string species1_Name { 
            get{return GetForThis(_species1_Name);}
        }
        public string species1_Density{
            get { return GetForThis(_species1_Density); }
        }
        public string species1_Percent {
            get { return GetForThis(_species1_Percent); }
            set
            {
                _species1_Percent = value;
                IsValid();
            }}

        public string species2_TSN {
            get { return GetForThis(_species2_TSN); }
            set
            {
                _species2_TSN = value;
                // Resolved the same way as species 1, with the same exception for an unknown
                // non-empty TSN.
                this._species2_Name = GetSpeciesName(value);
                this._species2_Density = GetDensity(value);
                IsValid();
            }}
        public string species2_Name { 
            get
            {
                return GetForThis(_species2_Name);
            }}
        public string species2_Density {
            get { return GetForThis(_species2_Density); }
        }
        public string species2_Percent {
            get { return GetForThis(_species2_Percent); }
            set
            {
                _species2_Percent = value;
                IsValid();
            }}

        public string pileQuality {
            get { return GetForThis(_pileQuality); }
            set
            {
                _pileQuality = value;
                IsValid();
            }}
        #endregion
    }
}
