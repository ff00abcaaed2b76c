/*
 * Builds one editable grid row per fuelbed for litter cover, depth, arrangement, litter types and
 * loading, and writes edits back into the fuelbed documents. The seven litter-type relative covers
 * are folded into one multi-line text per fuelbed, with lines of "cover = description" whose
 * descriptions come from EditLitterType.LITTER_TYPES. RetrieveTypeData parses that same text back
 * into the seven cover paths when it is saved. ChangeTypesAssociatedWithFuelbed lets other code
 * replace a row's type text before SaveValidChanges runs. Read-only rows are never written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace FFT.Editor {

    public class Litter : GridBase<LitterRep>, IFuelbedTab  {
        const string _xpathCover = "/FCCS_file/fuelbed/moss_lichen_litter/litter/percent_cover";
        const string _xpathDepth = "/FCCS_file/fuelbed/moss_lichen_litter/litter/depth";
        const string _xpathArrangement = "/FCCS_file/fuelbed/moss_lichen_litter/litter/arrangement";
        const string _xpathType = "/FCCS_file/fuelbed/moss_lichen_litter/litter/type";
        const string _xpathLoading = "/FCCS_file/fuelbed/moss_lichen_litter/litter/loading";

        const string _xpathLTShortPine = "/FCCS_file/fuelbed/moss_lichen_litter/litter/litter_type/short_needle_pine/relative_cover";
        const string _xpathLTLongPine = "/FCCS_file/fuelbed/moss_lichen_litter/litter/litter_type/long_needle_pine/relative_cover";
        const string _xpathLTConifer = "/FCCS_file/fuelbed/moss_lichen_litter/litter/litter_type/other_conifer/relative_cover";
        const string _xpathLTBroadleafDecid = "/FCCS_file/fuelbed/moss_lichen_litter/litter/litter_type/broadleaf_deciduous/relative_cover";
        const string _xpathLTBroadleafGreen = "/FCCS_file/fuelbed/moss_lichen_litter/litter/litter_type/broadleaf_evergreen/relative_cover";
        const string _xpathLTPalmFrond = "/FCCS_file/fuelbed/moss_lichen_litter/litter/litter_type/palm_frond/relative_cover";
        const string _xpathLTGrass = "/FCCS_file/fuelbed/moss_lichen_litter/litter/litter_type/grass/relative_cover";

        /// <summary>
        /// fbs must not be empty, because its first fuelbed sets the depth unit label. Each row's
        /// array is ordered fuelbed, cover, depth, arrangement, litter-type text, loading.
        /// </summary>
        public Litter(List<Fuelbed> fbs, bool isMetric) 
            : base(null, fbs, isMetric, "","") {

            InitLookup(isMetric, fbs.First());            
            foreach (Fuelbed fb in fbs) {
                LitterRep rep = new LitterRep(new string[] {
                    GetFuelbed(fb.FuelbedFileName), fb[_xpathCover], FBUtils.GetVal(fb.GetFatValue(_xpathDepth), isMetric),
                    FBUtils.GetVal(fb.GetFatValue(_xpathArrangement), isMetric), GetLitterTypes(fb), FBUtils.GetVal(fb.GetFatValue(_xpathLoading),isMetric) }, isMetric);

                rep.Readonly = EditorUtils.IsReferenceFB(fb.FuelbedFileName);
                _rows.Add(rep);
            }
        }
        // Get the string for the litter types present for a given fuelbed
        private string GetLitterTypes(Fuelbed fb) {
            // Each of the seven covers is kept only when the text returned by GetIntPercentage
            // starts with a digit. A kept cover becomes a line "<cover> = <description>", using
            // the LITTER_TYPES entry at the same position. For example, covers of 60 for short
            // needle pine and 40 for grass give two lines: the first names LITTER_TYPES[0] and the
            // second names LITTER_TYPES[6].
            string matchPattern = @"^\d\d*";
            StringBuilder s = new StringBuilder();

            // Short needle pine
            string cov = EditorUtils.GetIntPercentage(fb[_xpathLTShortPine]);
            if (Regex.IsMatch(cov, matchPattern))
                s.Append(String.Format("{0} = {1}\n", cov, EditLitterType.LITTER_TYPES[0]));
            // Long needle pine
            cov = EditorUtils.GetIntPercentage(fb[_xpathLTLongPine]);
            if (Regex.IsMatch(cov, matchPattern))
                s.Append(String.Format("{0} = {1}\n", cov, EditLitterType.LITTER_TYPES[1]));
            // Other conifer
            cov = EditorUtils.GetIntPercentage(fb[_xpathLTConifer]);
            if (Regex.IsMatch(cov, matchPattern))
                s.Append(String.Format("{0} = {1}\n", cov, EditLitterType.LITTER_TYPES[2]));
            // Broadleaf deciduous
            cov = EditorUtils.GetIntPercentage(fb[_xpathLTBroadleafDecid]);
            if (Regex.IsMatch(cov, matchPattern))
                s.Append(String.Format("{0} = {1}\n", cov, EditLitterType.LITTER_TYPES[3]));
            // Broadleaf evergreen
            cov = EditorUtils.GetIntPercentage(fb[_xpathLTBroadleafGreen]);
            if (Regex.IsMatch(cov, matchPattern))
                s.Append(String.Format("{0} = {1}\n", cov, EditLitterType.LITTER_TYPES[4]));
            // Palm/frond
            cov = EditorUtils.GetIntPercentage(fb[_xpathLTPalmFrond]);
            if (Regex.IsMatch(cov, matchPattern))
                s.Append(String.Format("{0} = {1}\n", cov, EditLitterType.LITTER_TYPES[5]));
            // Grass
            cov = EditorUtils.GetIntPercentage(fb[_xpathLTGrass]);
            if (Regex.IsMatch(cov, matchPattern))
                s.Append(String.Format("{0} = {1}\n", cov, EditLitterType.LITTER_TYPES[6]));

            // The last newline is dropped so a split on '\n' gives no empty final line; when no
            // type matches, the result is empty.
            if (s.Length > 0)
                return s.ToString().Substring(0, s.Length - 1);
            else
                return "";
        }

        /// <summary>
        /// The depth label comes from the unit attribute of the first fuelbed's depth value;
        /// loading gets a fixed label.
        /// </summary>
        private void InitLookup(bool isMetric, Fuelbed fb) {
            string units = Conversions.GetUnitString(isMetric, fb.GetFatValue(_xpathDepth).Attrs.Find(x => x.Name.LocalName == "unit").Value);
            _unitLookup.Add("Depth", units);

            units = isMetric ? "Mg/ha" : "tons/acre";
            _unitLookup.Add("Loading", units);
        }

        /// <summary>
        /// The seven type-cover paths, in the same order as LITTER_TYPES; RetrieveTypeData sets
        /// each to "0" before applying new data.
        /// </summary>
        string[] _ltypesAll = new string[]{
                _xpathLTShortPine,  _xpathLTLongPine, _xpathLTConifer, _xpathLTBroadleafDecid , _xpathLTBroadleafGreen, _xpathLTPalmFrond, _xpathLTGrass
                };

        /// <summary>
        /// Replaces the type text of the first row whose Fuelbed equals fb, so a row with that name
        /// must exist.
        /// </summary>
        public void ChangeTypesAssociatedWithFuelbed(string fb, string newTypes) {
            LitterRep rep = _rows.FirstOrDefault(x => x.Fuelbed.Equals(fb));
            rep.Type = newTypes;
        }
        // Sets the litter type cover values of a given fuelbed from 'type' data
        public void RetrieveTypeData(Fuelbed fb, string typeData) {
            // First set all types to zero, then update based on typeData
            foreach (string ltype in _ltypesAll)
                fb[ltype] = "0";

            // Iterate over the data to find matching type and % cover
            if (typeData.Length > 0) {
                // typeData must follow the format GetLitterTypes produces, and every line must
                // contain '='. The trimmed text before '=' is the cover and the trimmed text after
                // it is the description. A description that matches no LITTER_TYPES entry is
                // ignored. If a description repeats, the later cover overwrites the earlier one.
                string[] vals = typeData.Split('\n');
                foreach (string val in vals) {
                    string desc = val.Split('=')[1].Trim();
                    string cov = val.Split('=')[0].Trim();

                    if (EditLitterType.LITTER_TYPES[0].Equals(desc)) // Short needle pine
                        fb[_xpathLTShortPine] = cov;
                    if (EditLitterType.LITTER_TYPES[1].Equals(desc)) // Long needle pine
                        fb[_xpathLTLongPine] = cov;
                    if (EditLitterType.LITTER_TYPES[2].Equals(desc)) // Other conifer
                        fb[_xpathLTConifer] = cov;
                    if (EditLitterType.LITTER_TYPES[3].Equals(desc)) // Broadleaf deciduous
                        fb[_xpathLTBroadleafDecid] = cov;
                    if (EditLitterType.LITTER_TYPES[4].Equals(desc)) // Broadleaf evergreen
                        fb[_xpathLTBroadleafGreen] = cov;
                    if (EditLitterType.LITTER_TYPES[5].Equals(desc)) // Palm/frond
                        fb[_xpathLTPalmFrond] = cov;
                    if (EditLitterType.LITTER_TYPES[6].Equals(desc)) // Grass
                        fb[_xpathLTGrass] = cov;
                }
            }
        }

        public void SaveValidChanges() {
            // The arrangement lookup is built once per save and maps each selected description
            // back to the number stored in the file.
            ConstantItems arrangements = new ConstantItems(EditorConstants.GetLitterArrangements());
            foreach (LitterRep rep in _rows) {
                // Read-only rows are skipped even when they have been edited.
                if (rep.IsChanged && !rep.Readonly) {
                    Changes c = rep.GetValidChanges();
                    Fuelbed fb = EditorUtils.FindFuelbed(_fbs, c.fuelbedName);
                    if (fb != null) {
                        bool[] changedIndices = c.changedIndices;
                        // The indices are read as 1 cover, 2 depth, 3 arrangement, 4 litter types
                        // and 5 loading; index 0 is the fuelbed name.
                        if (changedIndices[1])
                            fb[_xpathCover] = rep.PercentCover;
                        if (changedIndices[2])
                            fb[_xpathDepth] = Conversions.CmToInches(_isMetric, rep.Depth);
                        if (changedIndices[3])
                            fb[_xpathArrangement] = arrangements.NumFromDesc(rep.ArrangementSelected);
                        // A type change rewrites all seven covers, so any type missing from
                        // rep.Type ends up as "0".
                        if (changedIndices[4])
                            RetrieveTypeData(fb, rep.Type);
                        if (changedIndices[5]) {
                            // Only the exact string "0" deletes the loading element, and Modified
                            // is set by hand on that path.
                            if (rep.Loading == "0") {
                                fb.removeElement(_xpathLoading);
                                fb.Modified = true;
                            } else
                                fb[_xpathLoading] = Conversions.MgHaToTonsPA(_isMetric, rep.Loading);
                        }
                    }
                }
            }
        }
    }
}
