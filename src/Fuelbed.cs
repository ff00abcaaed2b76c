using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Linq;
using System.IO;

namespace FFT
{

    /// <summary>
    /// Object that tracks modifications to the fuelbed
    /// allows for GUI elements to be pre-populated and retrieves only populated xml elements
    /// this is a programming design ploy by the developer-- pay attention to the order of operations
    /// and be minndful that this is design to retain non-UI values
    /// </summary>
	public class Fuelbed
    {

        /// <value>XML fuelbed attributes</value>
        /// <remarks>
        /// XML fuelbed attributes e.g. schema location
        /// </remarks>
        private IEnumerable<XAttribute> _rootAttrs;
        /// <value>path+filename for Fuelbed</value>
        private string _fuelbedFileName;
        /// <value>Values for Fuelbed</value>
        private ValuePointers _xpathsAndValues;
        /// <summary>
        /// Set by the indexer setter and the two list setters. ReadFile and WriteFile leave it as
        /// is, so callers clear it themselves.
        /// </summary>
        private bool _modified;

        #region Constructor
        /// <summary>
        /// constructor <c>Fuelbed></c> Using C# to make XML FCCS fuelbeds a little bit less random
        /// </summary>
        /// 
        /// <param name="name"><c>string</c> file path+name of Fuelbed</param>
        public Fuelbed(string name)
        {
            _fuelbedFileName = name;
            _xpathsAndValues = new ValuePointers();
            _modified = false;

        }
        #endregion

        #region PublicProperties
        /// <value><c>FuelbedFileName</c> get or set the Fuelbed object path+filename </value>
        public string FuelbedFileName
        {
            get { return _fuelbedFileName; }
            set { _fuelbedFileName = value; }
        }

        /// <value><c>FuelbedDescriptiveName</c> get or set the Fuelbed object descriptive name </value>
        public string FuelbedDescriptiveName
        {
            get { return this["/FCCS_file/fuelbed_name"]; }
            set { this["/FCCS_file/fuelbed_name"] = value; }
        }

        /// <value><c>FuelbedId</c> get or set the Fuelbed object ID </value>
        public string FuelbedId
        {
            get { return this["/FCCS_file/fuelbed_number"]; }
            set { this["/FCCS_file/fuelbed_number"] = value; }
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// method <c>removeElement</c> remove an item for a fuelbed
        /// </summary>
        /// <param name="xpathKey"><c>string</c> xpath string used to look up the value and attribute structure</param>
        public void removeElement(string xpathKey)
        {
            _xpathsAndValues.Remove(xpathKey);
        }

        // return ValueAndAttribute object based on xpath string
        /// <summary>
        /// method <c>GetFatValue</c> look up the values and attributes of an item for a fuelbed
        /// </summary>
        /// <param name="xpathKey"><c>string</c> xpath string used to look up the value and attribute structure</param>
        /// <returns><c>ValsAttrs</c> which is a tuple containing a <c>List<string></c> and <c>List<XAttribute></c> that "stores" values and units</returns>
        public ValsAttrs GetFatValue(string xpathKey)
        {
            return _xpathsAndValues.GetDataAndAttrs(xpathKey);
        }

        // find value based on xpath string
        /// <summary>
        /// method <c>List<string> this[]</c> return the first item in the data collection by its xpath key
        /// </summary>
        /// <param name="key"><c>string</c> xpath string used to look up the value and attribute structure</param>
        public string this[string key]
        {
            get
            {
                List<string> ls = _xpathsAndValues[key];
                if (ls == null)
                    return "";
                // Only the first value is returned; list entries such as species need
                // GetSpeciesItems. A missing key reads as an empty string.
                return ls.First();
            }
            set
            {
                // Replaces the whole entry with this one value and marks the fuelbed modified even
                // when the value is unchanged.
                _xpathsAndValues.SetSingleValue(key, value);
                _modified = true;
            }
        }

        // value is a string so '%' or '.'
        /// <summary>
        /// method GetSpeciesItems gets partialXpath/value for directly-inserted values.
        /// </summary>
        /// <param name="key"><c>string</c> xpath string used to look up the value and attribute structure</param>
        public List<string> GetSpeciesItems(string key)
        {
            return _xpathsAndValues[key];
        }

        /// <value><c>Modified</c> property that notes if a change has been made to any propert or nested element. If it has been flipped to false
        /// it is the responsibility of the program to insure that all values are also spec-compliant and complete before
        /// writing file.
        /// </value>
        public bool Modified
        { get { return _modified; } set { _modified = value; } }

        /// <summary>
        /// method SetSpeciesItems method to set a list of values for directly-inserted values. Used when add/removing items to a list.
        /// </summary>
        /// <param name="key"><c>string</c> xpath string used to look up the value and attribute structure</param>
        /// <param name="spItems"><c>List<string></c> List of strings >0</param>
        public void SetSpeciesItems(string key, List<string> spItems)
        {
            _xpathsAndValues.SetMultipleValue(key, spItems);
            _modified = true;
        }

        /// <summary>
        /// method SetPileGroupItems method to set a list of values for directly-inserted values. Used when add/removing items to a list.
        /// </summary>
        /// <param name="key"><c>string</c> xpath string used to look up the value and attribute structure</param>
        /// <param name="spItems"><c>List<string></c> List of strings >0</param>
        public void SetPileGroupItems(string key, List<string> spItems)
        {
            _xpathsAndValues.SetMultipleValue(key, spItems);
            _modified = true;
        }

        /// <summary>
        /// method ReadFile reads the file held by the fuelbed object and collects the element's parent and value-of-element or parent and list-of-element data
        /// </summary>
        public void ReadFile()
        {
            string fileName = _fuelbedFileName;

            XDocument doc = XDocument.Load(fileName);
            // store the fuelbed file so that it can be re-added when the file is written
            _rootAttrs = doc.Root.Attributes();
            // Descendants yields the root and then every element in document order. Parents are
            // therefore stored before their children, and tsn before relative_cover within each
            // species_description. WriteFile and AddSpeciesData rely on this order.
            IEnumerable<XElement> allElements = doc.Descendants();

            foreach (XElement element in allElements)
            {
                // create a delimited path to the element
                string tag = GetXpath(element);
                IEnumerable<XAttribute> attrs = element.Attributes();

                // no children mean just add a new one
                if (element.DescendantNodes().Count() == 0)
                {
                    // An element with no content is kept with an empty value and its attributes,
                    // so empty elements are written back.
                    ValuePointer valAndAts = new ValuePointer();
                    valAndAts.AddNew(tag, "", attrs.ToList());
                    _xpathsAndValues.Add(valAndAts);
                }

                // if there's is ONE value, add it to the tree
                if (1 == element.DescendantNodes().Count())
                {
                    // GetXpath adds no position index, so repeated siblings share one path. The
                    // second and later occurrences append their value to the first entry, and
                    // their attributes are dropped. Two species give one tsn entry with two
                    // values, followed by one relative_cover entry with two values.
                    if (_xpathsAndValues.Keys.Contains(tag))
                        _xpathsAndValues.AddToThis(tag, element.Value);
                    else
                    {
                        ValuePointer valAndAts = new ValuePointer();
                        valAndAts.AddNew(tag, element.Value, attrs.ToList());
                        _xpathsAndValues.Add(valAndAts);
                    }
                }
                // ignore any element that has more than one child
                // these "collection" nodes don't have values stored, since they conatin only
                // marketup to things that do have values

            }
        }
        /// <summary>
        /// method WriteFile Be cautious of module or gui elements that share a tag but have different attributes, or worse have other gui elements that 
        /// share a tag and have the same attributes. It is the responsibility of the program to insure that all values are
        /// also spec-compliant and complete before writing file. ValuePointers map has a way to allow for multiple keys:vals
        /// that allows this but this objects class owner does not.
        /// </summary>
        public void WriteFile()
        {

            // Traces Good when the target lies under the user fuelbed directory and Error
            // otherwise. The file is written either way.
            WindowUtils.FTTrace(String.Format("{0} : {1}", _fuelbedFileName.StartsWith(Constants.FUELBED_DIR_USER) ? "Good" : "Error", _fuelbedFileName));

            XDocument outFormattedDataOutput = new XDocument(); // everything from beginning to FCCS_file -- so go back and throw on if it doesn't exist already
            List<ValuePointer> data = _xpathsAndValues.Data;
            // Every path created is recorded, so each distinct path is created once and later
            // entries that share a prefix reuse it.
            HashSet<string> elementsCreated = new HashSet<string>();

            // add header
            outFormattedDataOutput.AddFirst(new XElement("FCCS_file"));
            elementsCreated.Add("/FCCS_file");
            XElement cursor = outFormattedDataOutput.Root;
            // _rootAttrs comes from ReadFile, so ReadFile must have run on this object before
            // WriteFile.
            foreach (XAttribute attr in _rootAttrs)
            {
                cursor.SetAttributeValue(attr.Name, attr.Value);
            }
            
            int i=0;
            // Entries are written in list order, which ReadFile left in document order, so each
            // parent path is built before any child is added beneath it.
            for (i = 0; i < data.Count; i++)
            {
                // both species and pilegroup cases will be handled within their checking sub-blocks exclusively via an exit for-loop then there will be no need for a skip iterator
                if (data[i].VPKey.EndsWith("tsn"))
                {
                    // AddSpeciesData consumes this entry and the relative_cover entry after it. It
                    // returns the index of the latter, so the loop's increment moves past both.
                    i = AddSpeciesData(i, data, outFormattedDataOutput, elementsCreated);
                    continue;
                }
                if (data[i].VPKey.EndsWith("pileGroup"))
                {
                    // A pile group list is a single entry, so only this index is consumed.
                    AddPileGroupData(i, data, outFormattedDataOutput, elementsCreated);
                    continue;
                }

                
                // Dropping the leading slash avoids an empty first chunk.
                // "/FCCS_file/fuelbed_name" gives FCCS_file and fuelbed_name, whose partial paths
                // are "/FCCS_file" and "/FCCS_file/fuelbed_name".
                string[] chunks = data[i].VPKey.Substring(1).Split('/');
                
                // The first chunk resolves to the root, which is already recorded, so each later
                // level is added under the element found for the level above. Keys are expected to
                // start with /FCCS_file.
                for (int j = 0; j < chunks.Length; j++)
                {
                    string path = GetPartialXpath(j, chunks);
                    if (!elementsCreated.Contains(path))
                    {
                        cursor.Add(new XElement(chunks[j]));
                        elementsCreated.Add(path);
                    }

                    // Re-selecting by path moves the cursor down one level for the next chunk and
                    // leaves it on the deepest element for AddValue.
                    cursor = outFormattedDataOutput.XPathSelectElement(path);
                    
                }
                AddValue(cursor, chunks[chunks.Length-1], data[i]);
            }

            // The whole document is built before the file is opened, so a failure while building
            // leaves the existing file as it was. Opening the file here overwrites it.
            StreamWriter sw = new StreamWriter(_fuelbedFileName);                
            outFormattedDataOutput.Save(sw);
            sw.Close();
            
        }

        #endregion

        #region PrivateMethods
        /// <summary>
        /// method AddData private setter for a ValuePointers object providing space for the XPath-to-and-contained-value
        /// of this objects fuelbed file
        /// </summary>
        /// <param name="data"><c>ValuePointers</c> the xpath/value collection to use</param>
        private void AddData(ValuePointers data)
        {
            _xpathsAndValues = data;
        }
        /// <summary>
        /// Method <c>GetXpath</c> produces a delimited path to the element so that the element can be looked up and saved if needed
        /// </summary>
        /// <param name="element"><c>XElement</c> xml element</param> 
        /// <returns><c>string</c> the xpath to the element</returns>
        private string GetXpath(XElement element)
        {
            StringBuilder path = new StringBuilder("/");
            // Ancestors runs from parent to root, so it is reversed to build the path root first.
            // For <FCCS_file><fuelbed_name> this gives "/FCCS_file/fuelbed_name" for every
            // fuelbed_name sibling.
            IEnumerable<XElement> elementsAbove = element.Ancestors().Reverse();
            foreach (XElement ancestor in elementsAbove)
            {
                path.Append( string.Format("{0}/", ancestor.Name) );
            }
            path.Append(element.Name);
            return path.ToString();

        }
        /// <summary>
        /// Method <c>GetPartialXpath</c>
        /// </summary>
        /// <param name="i"><c>int</c>just a number</param>
        /// <param name="chunks"> array  of xml nodes</param>
        private string GetPartialXpath(int i, string[] chunks)
        {
            StringBuilder path = new StringBuilder("/");
            for (int j = 0; j <= i; j++)
            {
                path.Append(string.Format("{0}/", chunks[j]));
            }
            // i is inclusive and the trailing slash is cut. Chunks FCCS_file, a, b with i = 1 give
            // "/FCCS_file/a".
            return path.ToString().Substring(0, path.Length-1);
        }
        /// <summary>
        /// Method <c>AddValue</c> appends a childless element to the tree, pushing on a value-attribute pair
        /// from an object that has already been collected
        /// </summary>
        /// <param name="cursor"> Cursor</param>
        /// <param name="selector"> string used to move the cursor along a list</param> 
        /// <param name="vp"> retrieved and saved in the data list</param> 
        /// <returns>void</returns>
        private void AddValue(XElement cursor, string selector, ValuePointer vp)
        {
            if (vp.VPAttrs.Count() > 0)
            {
                foreach (XAttribute attr in vp.VPAttrs)
                {
                    cursor.SetAttributeValue(attr.Name, attr.Value);
                }
            }
            cursor.Value = vp.VPValue.First();

        }
        /// <summary>
        /// Method <c>CombineToo</c> private method builds up a partial xpath from delimted element names base on limit parameter named chunks
        /// </summary>
        /// <param name="chunks"><c>array string</c> the xpath 'broken down' and stored in this array as individual strings limit</param>
        /// <param name="combineThisMany" ><c>int</c>by this number</param>
        /// <returns>xpath built up to specified length</returns>
        private string CombineToo(string[] chunks, int combineThisMany)
        {
            // Joins the first combineThisMany chunks without adding a leading slash. A key split
            // on '/' begins with an empty chunk, so "/FCCS_file/a/b" splits into four pieces, and
            // combining 3 of them gives "/FCCS_file/a".
            StringBuilder compressedPath = new StringBuilder(chunks[0]);
            for (int i = 1; i < combineThisMany; i++)
            {
                compressedPath.Append(string.Format( "/{0}", chunks[i]));
            }
            return compressedPath.ToString();
        }

        /// <summary>
        /// Method <c>EnsureXpathToHere</c> an xpath may 'hang' a a certain position in the tree. This method
        /// increases the position so that the element can be added to it at the correct position
        /// 
        /// Assumption: Code requires caller to have found the element that the element should be added to
        /// and passed in that output in the form of the vp parameter.
        /// </summary>
        /// <param name="vp"><c>ValuePointer</c> an xpath and value</param>
        /// <param name="outfile"><c>XDocument</c> partially built file</param>
        /// <param name="startPoint"><c>int</c>number of trailing nodes of the xpath split array that are not ensured</param>
        /// <returns>xpath built up to specified length</returns>
        private string EnsureXpathToHere(ValuePointer vp,  XDocument outfile, HashSet<string> elementsCreated, int startPoint = 3)
        {
            
            string[] xpath = vp.VPKey.Split('/');
            // startPoint trailing segments are left off to reach the element the list container
            // hangs under. "/FCCS_file/a/species/species_description/tsn" splits into six pieces,
            // and dropping 3 targets "/FCCS_file/a".
            int length = xpath.Length - startPoint;

            string compressedPath = CombineToo(xpath, length);
            XElement output = outfile.XPathSelectElement(compressedPath);
            if (output == null)
            {
                // work backwards -- to find a point in the tree
                // that exists---the elements that don't have any
                // values will have to be figured out and created along the way
                int i = length - 1;
                // Shortens the path until an existing element is found. The decrement after the
                // match leaves i one below it, which the increment below undoes.
                for (; i > 0 && output == null; i--)
                {
                    compressedPath = CombineToo(xpath, i);
                    output = outfile.XPathSelectElement(compressedPath);
                }
                i++;
                // Creates each missing level under the last one found, recording its path so the
                // main loop reuses it, and re-selecting after each add so the next level goes
                // under the new element.
                while (i < length)
                {
                    output.Add(new XElement(xpath[i]));
                    i++;
                    compressedPath = CombineToo(xpath, i);
                    elementsCreated.Add(compressedPath);
                    output = outfile.XPathSelectElement(compressedPath);
                }
            }
            return compressedPath;
        }
      
        /// <summary>
        /// Method <c>AddSpeciesData</c> specific data handling method for species lists
        /// converts list of single species values that were gathered under keys such as
        ///     '/FCCS_file/fuelbed_strata_description[1]/description/groundcover/0/tsn',
        ///     '/FCCS_file/fuelbed_strata_description[1]/description/groundcover/1/tsn'
        /// to this-that
        ///    
        ///     '/FCCS_file/fuelbed_strata_description[1]/description/groundcover/species[ species_description[ tsn, relative_cover ]',
        ///     '/FCCS_file/fuelbed_strata_description[1]/description/groundcover/species[ species_description[ tsn, relative_cover ]'
        /// assumption:
        /// this told code that this is a species element and turned it into a species value
        /// using the relative cover appended to the '.../tsn' xpath (it is assumed to immediate follow)
        ///             
        /// </summary>
        /// <param name="idx"><c>int</c>list position</param>
        /// <param name="fbdata"><c>List<ValuePointer></c> the collected xpaths and values</param>
        /// <param name="outfile"><c>XDocument</c> extended xml document objct containing the "builder" pattern in gathering all of the xml being w/i app"</param>
        /// <param name="elementsCreated"><c>string</c> the elementsCreated will be updated with this call</param>
        /// <returns>the position of the last item consumed from fbdata</returns>
        private int AddSpeciesData(int idx, List<ValuePointer> fbdata, XDocument outfile, HashSet<string> elementsCreated)
        {
            ValuePointer vp = fbdata[idx];
            // The next entry must be the relative_cover list for these species, with at least as
            // many values as there are tsn values. The two lists are paired by position.
            ValuePointer relCovVp = fbdata[idx+1];
            string compressedPath = EnsureXpathToHere(fbdata[idx], outfile, elementsCreated);

            XElement cursor = outfile.XPathSelectElement(compressedPath);
            // Species and their container are built only here, because the main loop skips the tsn
            // and relative_cover entries.
            cursor.Add(new XElement("species"));

            
            XElement speciesCursor = outfile.XPathSelectElement(string.Format("{0}/{1}", compressedPath, "species"));
            // One species_description is created per tsn value. With no values, an empty species
            // element is written.
            for (int i = 0; i < vp.VPValue.Count(); i++)
            {
                cursor = speciesCursor;
                cursor.Add(new XElement("species_description"));
            }
            
            int count = 0;
            // Fills the descriptions in document order. With tsn values t1, t2 and covers r1, r2,
            // the first gets t1 and r1 and the second gets t2 and r2.
            foreach (XElement e in outfile.XPathSelectElements(String.Format("{0}/{1}", compressedPath, "species/species_description")))
            {
               
 
                    XElement tsn = new XElement("tsn");
                    tsn.Value = vp.VPValue[count];
                    e.Add(tsn);
                    XElement rel = new XElement("relative_cover");
                    rel.Value = relCovVp.VPValue[count];
                    e.Add(rel);
                    count++;

            }
           // This is the index of the relative_cover entry, the last one consumed.
           return idx+1;
       }

        /// <summary>
        /// Method <c>AddPileGroupData</c>
        /// </summary>
        /// <param name="idx"><c>int</c>list position</param>
        /// <param name="fbdata"><c>List<ValuePointer></c> the collected xpaths and values</param>
        /// <param name="outfile"><c>XDocument</c> extended xml document objct containing the "builder" pattern in gathering all of the xml being w/i app"</param>
        /// <param name="elementsCreated"><c>string</c> the elementsCreated will be updated with this call</param>

        private void AddPileGroupData(int idx, List<ValuePointer> fbdata, XDocument outfile, HashSet<string> elementsCreated)
        {
            ValuePointer vp = fbdata[idx];
            int specialNodeOffset = 2; // extra odd irregular node in the hierarchy unlike it is in the others rel and tsn hand off location
            // Two trailing segments, pileGroups and pileGroup, are dropped here, so
            // "/FCCS_file/b/pileGroups/pileGroup" resolves to "/FCCS_file/b". Species drop three
            // because of their extra species_description level.
            string compressedPath = EnsureXpathToHere(fbdata[idx], outfile, elementsCreated, specialNodeOffset);
            XElement cursor = outfile.XPathSelectElement(compressedPath);
            cursor.Add(new XElement("pileGroups"));
           
            
           XElement pileGroupCursor = outfile.XPathSelectElement(string.Format("{0}/{1}", compressedPath, "pileGroups"));
           // One pileGroup element is written per stored value, in list order, as plain text.
           for (int i = 0; i < vp.VPValue.Count(); i++)
            {
                cursor = pileGroupCursor;
                XElement pileGroup = new XElement("pileGroup");
                pileGroup.Value = vp.VPValue[i];
                cursor.Add(pileGroup);
            }

        }

        #endregion



    }
}
