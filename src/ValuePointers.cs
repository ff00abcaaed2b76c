using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

namespace FFT
{
    /// <summary>
    /// ValuePointer consists of an xpath-like string of characters that identifies an element within some hierarchy
    /// pointing to either null, a single value or a list of values
    /// </summary>
    public class ValuePointers
    {
        /// <summary>
        /// _keys mirrors the VPKey of every entry in _xpathsAndData, in the same order. Every
        /// method that adds or removes an entry changes both lists together, and Keys hands out
        /// this list itself.
        /// </summary>
        private List<string> _keys;
        // implements a list of a list, Key is the xpath to an item in the fuelbed f format
        // Value is either null if the key is not a leaf that contains only a value, or
        // it contains a single string if it is a leaf item (e.g. a single value),
        // or it contains multiple strings, if it is a list item (Species and PileGroups are the only lists currently)
        private List<ValuePointer> _xpathsAndData;
        /// <summary>
        /// Built on first use by GetUnitAttrType and kept for the life of this collection; null
        /// means not built yet.
        /// </summary>
        private Dictionary<string, string> _unitAttrMap;

        /// <summary>
        /// method <c>ValuesPointers</c> constructor initializes empty collection
        /// </summary>
        public ValuePointers()
        {
            // Initialization
            _xpathsAndData = new List<ValuePointer>();
            _keys = new List<string>();
            _unitAttrMap = null;
        }

        /// <summary>
        /// method <c>Add</c> adds a value pointer to the collection
        /// </summary>
        /// <param name="vp"><c>ValuePointer</c> pair to add to collection</param>
        public void Add(ValuePointer vp)
        {
            _xpathsAndData.Add(vp);
            _keys.Add(vp.VPKey);
        }

        /// <summary>
        /// method <c>Remove</c> remove find value pointer based on key to remove
        /// </summary>
        /// <param name="key"><c>ValuePointer</c> -key to the item to remove</param>
        public void Remove(string key)
        {
            // Only the first entry with this key is removed from each list. An absent key leaves
            // both lists unchanged, because Find yields null and removing null matches nothing.
            _xpathsAndData.Remove(_xpathsAndData.Find(x => x.VPKey.Equals(key)));
            _keys.Remove(key);
        }

        // this only supported for XXX_relative_cover values
        /// <summary>
        /// method <c>AddToThis</c> appends a value to an existing item
        /// </summary>
        /// <param name="key"><c>string</c> xpath string used to look up the value and attribute structure</param>
        /// <param name="value"><c>string</c> value to append</param>
        public void AddToThis(string key, string value)
        {
            // The key must already exist, or Find returns null and the call throws. ReadFile uses
            // this to gather repeated sibling elements, such as several relative_cover elements,
            // into one entry.
            _xpathsAndData.Find(x => x.VPKey.Equals(key)).AddTo(value);
        }

        // find value based on item key
        /// <summary>
        /// method <c>List<string> this[]</c> lookup a <c>List<string></c> based on key
        /// </summary>
        /// <param name="key"><c>string</c> xpath string used to look up the value and attribute structure</param>
        public List<string> this[string key]
        {
            get
            {
                ValuePointer vp = _xpathsAndData.Find(x => x.VPKey.Equals(key));
                // An absent key gives null rather than an empty list. Fuelbed's indexer turns that
                // into an empty string.
                if (vp == null)
                    return null;
                return vp.VPValue;
            }
        }

        // return ValueAndAttribute object based on xpath string
        /// <summary>
        /// method <c>GetDataAndAttrs</c> lookup a <c>ValsAttrs</c> based on key
        /// </summary>
        /// <param name="key"><c>string</c> xpathKey string used to look up the value and attribute structure</param>
        /// <returns><c>ValsAttrs</c> which is a tuple containing a <c>List<string></c> and <c>List<XAttribute></c> that "stores" values and units</returns>
        public ValsAttrs GetDataAndAttrs(string key)
        {
            ValuePointer vp = _xpathsAndData.Find(x => x.VPKey.Equals(key));
            if (vp == null)
                return null;
            return vp.VPAll;
        }

        // this makes for faster searching because the flat file don't have to be searched each time
        public void SetSingleValue(string key, string value)
        {
            List<string> newVal = new List<string>();
            newVal.Add(value);
            // An existing entry only has its value replaced, so it gets no unit attribute and no
            // ancestor is pruned. Only a new key goes through AddNonExistingItem, which does both.
            if (_xpathsAndData.Find(x => x.VPKey.Equals(key)) != null)
                // it could be that the item has already been added, so just reset the value
                _xpathsAndData.Find(x => x.VPKey.Equals(key)).VPValue = newVal;
            else
                AddNonExistingItem(key, value);
        }

        /// <summary>
        /// method <c>SetMultipleValue</c> setter for an entire list of values
        /// </summary>
        public void SetMultipleValue(string key, List<string> values)
        {
            // Same rule as SetSingleValue: the given list replaces the stored one, and only a new
            // key gets a unit attribute and ancestor pruning.
            if (_xpathsAndData.Find(x => x.VPKey.Equals(key)) != null)
                // it could be that the item has already been added, so reset the fuels
                // SetMultipleValues is only for the species and pilegroup lists that are not yet in FCCS flatfile
                _xpathsAndData.Find(x => x.VPKey.Equals(key)).VPValue = values;
            else
                AddNonExistingItem(key, values);
        }

        // returns keys
        /// <summary>
        /// property <c>Keys</c> retrieve keys
        /// </summary>
        /// <returns><c>List<string></c> list of keys based on <c>ValuePointers</c></returns>
        public List<string> Keys
        {
            get { return _keys; }
        }

        /// <summary>
        /// property <c>Data</c> getter for internal associative data collection
        /// </summary>
        public List<ValuePointer> Data
        {
            get { return _xpathsAndData; }
            private set { _xpathsAndData = value; }
        }

        // an element is found that has children in the file but not children in the
        // xml -- the predecessor must be removed from the keys/data collections
        /// <summary>
        /// method <c>FindNonValueSubkey</c> looks for for nested element in the subkey
        /// </summary>
        /// <param name="key"><c>string</c> lookup key</param>
        // this creates a problem because we don't know the relationship between name-of-element... and relative_cover
        private void FindNonValueSubkey(string key)
        {
            // Walks the ancestor paths from deepest to shallowest and removes only the first one
            // that is stored. For "/FCCS_file/a/b" the slashes are at 0, 10 and 12, so it tries
            // "/FCCS_file/a", then "/FCCS_file", then the empty string.
            int[] cursor = FBUtils.GetCharPos(key, '/');
            ValuePointer vp = null;
            for (int i = cursor.Length - 1; i >= 0; i--)
            {
                string substr = key.Substring(0, cursor[i]);

                vp = _xpathsAndData.Find(x => x.VPKey.Equals(substr));
                if (vp != null)
                {
                    _xpathsAndData.Remove(vp);
                    _keys.Remove(substr);
                    return;
                }
            }
        }
        /// <summary>
        /// method <c>AddNonExistingItem</c> adds to a list of names xpath/value pairs based on key.
        /// This usually means that the value will be singluar and not multiple, so that a new List does not
        /// have to be passed in (see AddNonExistingItem below)
        /// </summary>
        /// <param name="key"><c>string</c> lookup key</param>
        /// <param name="value"><c>string</c> value at key</param>
        private void AddNonExistingItem(string key, string value)
        {
            List<string> al = new List<string>();
            al.Add(value);
            AddNonExistingItem(key, al);
        }

        // this is the method that does the checking whether it is an item whose element has children and depth of 2, rather than depth of 3 or more
        /// <summary>
        /// method <c>AddNonExistingItem</c> Adds to a list of names xpath/values pairs based on key
        /// This is the method that does the checking whether it is an item whose element has children and depth of 2, rather than depth of 3 or more
        /// </summary>
        /// <param name="key"><c>string</c> lookup key</param>
        /// <param name="values"><c>string</c> value at key</param>
        private void AddNonExistingItem(string key, List<string> values)
        {

            // This runs before the new entry is stored. A childless element read from the file was
            // kept as its own entry, and once a key is added beneath it that entry must go so
            // WriteFile does not also write it as a value.
            FindNonValueSubkey(key); // fix the collections in _data and keys

            ValuePointer newVP = new ValuePointer();

            List<XAttribute> attrList = null; 
            // An empty type means the last path segment has no known unit, and the entry is stored
            // with a null attribute list.
            string type = GetUnitAttrType(key);
            // see if this is one of the xpath items that has a unit to worry about
            if (type.Length > 0)
            {
                XAttribute unit = new XAttribute("unit", type);
                attrList = new List<XAttribute>();
                attrList.Add(unit);
            }
            newVP.AddNew(key, values, attrList);
            _xpathsAndData.Add(newVP);
            _keys.Add(key);
        }

        /// <summary>
        /// method <c>GetUnitAttrType</c> Because unit type metric is associated with xpath the code read must know what
        /// xpaths may need added. It does this by storing as a key the xpath end value and the unit attribute value as data.
        /// The key list building is only done the first time and stored thereafter. 
        /// </summary>
        /// <param name="xpath"><c>string</c> xpath</param>
        /// <returns><c>string</c>empty or unit type</returns>
        private string GetUnitAttrType(string xpath)
        {
            string[] unitAttrs = {"depth~inches", "diameter~inches", "diameter_at_breast_height~inches", "height~feet", "height_to_live_crown~feet", "length~feet", "maximum_height~feet",  "radius~feet",
                          "minimum_height~feet", "width~feet", "percent_cover~number", "percent_live~number", "percent_rotten~number", "live_foliar_moisture_content~number", "total_percent_cover~number", 
                          "loading~tons_per_acre", "clean_loading~tons_per_acre", "dirty_loading~tons_per_acre", "verydirty_loading~tons_per_acre", 
                          "one_to_three_inches~tons_per_acre", "nine_to_twenty_inches~tons_per_acre", "quarter_inch_to_one_inch~tons_per_acre", "zero_to_quarter_inch~tons_per_acre",  
                          "three_to_nine_inches~tons_per_acre", "greater_than_twenty_inches~tons_per_acre", 
                          "number_per_unit_area~number_per_acre", "stem_density~number_per_acre"
            };
            if (_unitAttrMap == null)
            {
                _unitAttrMap = new Dictionary<string, string>();
                // Each entry must hold exactly one '~', and each name may occur only once, because
                // Dictionary.Add throws on a repeated name.
                foreach (string us in unitAttrs)
                {
                    string[] x = us.Split('~');
                    _unitAttrMap.Add(x[0], x[1]);
                }
            }
            // Only the last segment is matched, so any element named height gets "feet" whatever
            // its parent. "/FCCS_file/a/height" yields "feet" and "/FCCS_file/a/name" yields "".
            string xpathEnd = xpath.Split('/').Last();
            if (_unitAttrMap.Keys.Contains(xpathEnd))
                return _unitAttrMap[xpathEnd];
            return "";
        }
    }
}
