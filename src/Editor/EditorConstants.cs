/*
 * Supplies the fixed pick-lists an editor shows in its drop-downs, each built from a string array
 * where every entry is a numeric code, a tilde and a readable label. Every Get method is static,
 * keeps no state and can be called in any order, building a fresh array and copying it into a new
 * List on each call. Two static brushes sit beside the lists as shared grid colours. Codes within
 * a list are distinct but not always contiguous, and the cover-type list uses a tighter separator
 * than the rest, so a caller parsing entries has to handle both forms.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Media;
using System.Threading;
using System.ComponentModel;
using System.Windows.Controls;

namespace FFT.Editor
{
    /// <summary>
    /// Has no instance members worth creating; everything is reached through the class name, and
    /// the missing access modifier keeps it internal to its assembly.
    /// </summary>
    class EditorConstants
    {
        /// <summary>
        /// Holds the predefined WPF White brush. Being public, static and not readonly, any
        /// assignment to it elsewhere changes the colour every later reader sees, across all
        /// editors in the process.
        /// </summary>
        public static Brush BRUSH_GRID_DEFAULT = Brushes.White;
        /// <summary>
        /// Holds the predefined LightCoral brush, paired with the default so the two states read
        /// differently on screen; like the field above it can be reassigned at run time.
        /// </summary>
        public static Brush BRUSH_NOT_PRESENT = Brushes.LightCoral;
        /// <summary>
        /// Returns the change-agent choices, with codes running 1 to 19 and then 21 to 32; no entry
        /// carries code 20, so a caller must not treat codes as dense indexes into the list.
        /// </summary>
        public static List<string> GetChangeAgentItems()
        {
            // Each entry is "code ~ label" with a space on each side of the tilde: splitting "3 ~
            // Grazing" on '~' yields "3 " and " Grazing", so both parts need trimming before the
            // code is parsed.
            string[] changeAgents = { 
                                        "1 ~ Ditching/Draining", "2 ~ Fire Exclusion", "3 ~ Grazing", "4 ~ Ice Storm",
                                        "5 ~ Insects and Disease", "6 ~ Introduction of Exotic Species",
                                        "7 ~ Logging Methods/Equipment Damage", "8 ~ Prescribed Fire", "9 ~ Residual Fertilizer",
                                        "10 ~ Restoration Work", "11 ~ Salvage Logging", "12 ~ Selection Cut (thin large diameter)",
                                        "13 ~ Stumpwooding", "14 ~ Thinning (thin from below)", "15 ~ Turpentining",
                                        "16 ~ Wildfire (ground)", "17 ~ Windthrow", "18 ~ None", "19 ~ Unknown",
                                        "21 ~ Wildfire (crown)", "22 ~ Pile burn", "23 ~ Avalanche", "24 ~ Flood",
                                        "25 ~ Landslide", "26 ~ Lop and Scatter", "27 ~ Chipping", "28 ~ Mastication",
                                        "29 ~ Pruning", "30 ~ Paving", "31 ~ Clearcut", "32 ~ Wildfire"
                                     };
            // ToList copies the array into a new List, so a caller that adds or removes items
            // changes only its own copy, never what the next call returns.
            return changeAgents.ToList();
        }

        /// <summary>
        /// Returns the vegetation-form choices, coded 1 to 7 in label order; a fresh list is built
        /// each call.
        /// </summary>
        public static List<string> GetVegFormItems()
        {
            // Uses the same spaced separator as the change agents, so "2 ~ Conifer Forest" parses
            // to code 2 after trimming.
            string[] vegForms = { "1 ~ Broadleaf Forest", "2 ~ Conifer Forest", "3 ~ Grassland", "4 ~ Mixed Forest", "5 ~ Savanna", "6 ~ Shrubland", "7 ~ Slash" };
            return vegForms.ToList();
        }

        /// <summary>
        /// Returns the structural-class choices, coded 1 to 7, in the same "code ~ label" form as
        /// the lists above.
        /// </summary>
        public static List<string> GetStructuralClassItems()
        {
            // The codes follow the array order, so position plus one equals the code here, unlike
            // the change-agent list.
            string[] structClasses = { 
                                         "1 ~ Old-Forest Multistory", "2 ~ Old-Forest Singlestory", "3 ~ Stem Exclusion Closed Canopy", 
                                         "4 ~ Stem Exclusion Open Canopy", "5 ~ Stand Initiation", "6 ~ Understory Re-Initiation",
                                         "7 ~ Young-Forest Multistory"
                                     };
            return structClasses.ToList();
        }

        /// <summary>
        /// Returns the ecoregion choices, whose codes are three-digit and sparse (120, 130, 210 and
        /// so on), so they are identifiers to parse, not positions.
        /// </summary>
        public static List<string> GetEcoregionItems()
        {
            // Fourteen entries; the codes rise in array order but with gaps between every group,
            // so a code cannot be used as a list index.
            string[] ecoregions = {
                                    "120 ~ Tundra", "130 ~ Subarctic", "210 ~ Warm Continental", 
                                    "220 ~ Hot Continental", "230 ~ Subtropical", "240 ~ Marine",
                                    "250 ~ Prairie", "260 ~ Mediterranean", "310 ~ Tropical/Subtropical Steppe Desert",
                                    "320 ~ Tropical/Subtropical Desert", "330 ~ Temperate Steppe", "340 ~ Temperate Desert",
                                    "410 ~ Savanna", "420 ~ Rainforest"
                                  };
            return ecoregions.ToList();
        }
        
        /// <summary>
        /// Returns the cover-type choices, the largest list here, mixing SAF, SRM and FERA entries;
        /// each starts with its own numeric code before the tilde, separate from the SAF or SRM
        /// number in the label.
        /// </summary>
        public static List<string> GetCoverTypeItems()
        {
            // These entries have no spaces around the tilde: "14~SAF 1: Jack Pine" splits into
            // "14" and "SAF 1: Jack Pine". The array is ordered by the SAF, SRM or FERA number,
            // not by the leading code, which jumps (14, 15, 16, 17, 43, 30, …), so the code must
            // be read from the string, never from position. Some labels repeat with different
            // codes, such as "White Spruce" as 18 (SAF 107) and 104 (SAF 201), and "Mesquite" as
            // 95 and 149, so a label alone does not identify an entry.
            string[] coverTypes = {
"14~SAF 1: Jack Pine",
"15~SAF 5: Balsam Fir",
"16~SAF 12: Black Spruce",
"17~SAF 13: Black Spruce-Tamarack",
"43~SAF 14: Northern Pin Oak",
"30~SAF 15: Red Pine",
"20~SAF 16: Aspen (Eastern)",
"21~SAF 17: Pin Cherry",
"22~SAF 18: Paper Birch",
"44~SAF 19: Gray Birch-Red Maple",
"34~SAF 20: White Pine-Northern Red Oak-Red Maple",
"31~SAF 21: Eastern White Pine",
"32~SAF 22: White Pine-Hemlock",
"33~SAF 23: Eastern Hemlock",
"36~SAF 24: Hemlock-Yellow Birch",
"38~SAF 25: Sugar Maple-Beech-Yellow Birch",
"39~SAF 26: Sugar Maple-Basswood",
"37~SAF 27: Sugar Maple",
"40~SAF 28: Black Cherry-Maple",
"26~SAF 30: Red Spruce-Yellow Birch",
"27~SAF 31: Red Spruce-Sugar Maple-Beech",
"23~SAF 32: Red Spruce",
"24~SAF 33: Red Spruce-Balsam Fir",
"25~SAF 34: Red Spruce-Fraser Fir",
"28~SAF 35: Paper Birch-Red Spruce-Balsam Fir",
"29~SAF 37: Northern White Cedar",
"19~SAF 38: Tamarack",
"45~SAF 39: Black Ash-American Elm-Red Maple",
"47~SAF 40: Post Oak-Blackjack Oak",
"48~SAF 42: Bur Oak (Eastern)",
"49~SAF 43: Bear Oak",
"50~SAF 44: Chestnut Oak",
"63~SAF 45: Pitch Pine",
"64~SAF 46: Eastern Redcedar",
"55~SAF 50: Black Locust",
"35~SAF 51: White Pine-Chestnut Oak",
"51~SAF 52: White Oak-Black Oak-Northern Red Oak",
"52~SAF 53: White Oak",
"54~SAF 55: Northern Red Oak",
"56~SAF 57: Yellow-Poplar",
"57~SAF 58: Yellow-Poplar-Eastern Hemlock",
"58~SAF 59: Yellow-Poplar-White Oak-Northern Red Oak",
"41~SAF 60: Beech-Sugar Maple",
"59~SAF 61: River Birch-Sycamore",
"60~SAF 62: Silver Maple-American Elm",
"80~SAF 63: Cottonwood",
"61~SAF 64: Sassafras-Persimmon",
"62~SAF 65: Pin Oak-Sweetgum",
"93~SAF 66: Ashe Juniper-Redberry (Pinchot) Juniper",
"94~SAF 67: Mohr's (\"Shin\") Oak",
"95~SAF 68: Mesquite",
"65~SAF 69: Sand Pine",
"66~SAF 70: Longleaf Pine",
"75~SAF 71: Longleaf Pine-Scrub Oak",
"96~SAF 72: Southern Scrub Oak",
"97~SAF 73: Southern Redcedar",
"98~SAF 74: Cabbage Palmetto",
"68~SAF 75: Shortleaf Pine",
"76~SAF 76: Shortleaf Pine-Oak",
"77~SAF 78: Virginia Pine-Oak",
"69~SAF 79: Virginia Pine",
"71~SAF 80: Loblolly Pine-Shortleaf Pine",
"70~SAF 81: Loblolly Pine",
"78~SAF 82: Loblolly Pine-Hardwood",
"67~SAF 83: Longleaf Pine-Slash Pine",
"72~SAF 84: Slash Pine",
"79~SAF 85: Slash Pine-Hardwood",
"99~SAF 87: Sweetgum-Yellow-Poplar",
"81~SAF 88: Willow Oak-Water Oak-Diamondleaf Oak",
"82~SAF 89: Live Oak",
"83~SAF 91: Swamp Chestnut Oak-Cherrybark oak",
"84~SAF 92: Sweetgum-Willow Oak",
"85~SAF 93: Sugarberry-American Elm-Green Ash",
"86~SAF 94: Sycamore-Sweetgum-American Elm",
"87~SAF 95: Black Willow",
"88~SAF 96: Overcup Oak-Water Hickory",
"100~SAF 97: Atlantic White-Cedar",
"74~SAF 98: Pond Pine",
"101~SAF 100: Pondcypress",
"89~SAF 101: Baldcypress",
"90~SAF 102: Baldcypress-Tupelo",
"91~SAF 103: Water Tupelo-Swamp Tupelo",
"92~SAF 104: Sweetbay-Swamp Tupelo-Redbay",
"102~SAF 105: Tropical Hardwoods (Florida)",
"103~SAF 106: Mangrove",
"18~SAF 107: White Spruce",
"42~SAF 108: Red Maple",
"46~SAF 109: Hawthorn",
"53~SAF 110: Black Oak",
"73~SAF 111: South Florida Slash Pine",
"104~SAF 201: White Spruce",
"106~SAF 202: White Spruce-Paper Birch",
"108~SAF 203: Balsam Poplar",
"109~SAF 204: Black Spruce",
"112~SAF 205: Mountain Hemlock",
"113~SAF 206: Engelmann Spruce-Subalpine Fir",
"114~SAF 207: Red Fir",
"115~SAF 208: Whitebark Pine",
"116~SAF 209: Bristlecone Pine",
"118~SAF 210: Interior Douglas-Fir",
"119~SAF 211: White Fir",
"120~SAF 212: Western Larch",
"121~SAF 213: Grand Fir",
"122~SAF 215: Western White Pine",
"123~SAF 216: Blue Spruce",
"124~SAF 217: Aspen (Western)",
"125~SAF 218: Lodgepole Pine",
"126~SAF 219: Limber Pine",
"127~SAF 220: Rocky Mountain Juniper",
"128~SAF 221: Red Alder",
"129~SAF 222: Black Cottonwood-Willow",
"130~SAF 223: Sitka Spruce",
"131~SAF 224: Western Hemlock",
"132~SAF 225: Western Hemlock-Sitka Spruce",
"133~SAF 226: Coastal True Fir-Hemlock",
"134~SAF 227: Western Redcedar-Western Hemlock",
"135~SAF 228: Western Redcedar",
"136~SAF 229: Pacific Douglas-Fir",
"137~SAF 230: Douglas-Fir-Western Hemlock",
"138~SAF 231: Port Orford-Cedar",
"139~SAF 232: Redwood",
"140~SAF 233: Oregon White Oak",
"141~SAF 234: Douglas-Fir-Tanoak-Pacific Madrone",
"142~SAF 235: Cottonwood-Willow",
"143~SAF 236: Bur Oak (Western)",
"144~SAF 237: Interior Ponderosa Pine",
"145~SAF 238: Western Juniper",
"146~SAF 239: Pinyon-Juniper",
"147~SAF 240: Arizona Cypress",
"148~SAF 241: Western Live Oak",
"149~SAF 242: Mesquite",
"150~SAF 243: Sierra Nevada Mixed Conifer",
"151~SAF 244: Pacific Ponderosa Pine-Douglas-Fir",
"152~SAF 245: Pacific Ponderosa Pine",
"153~SAF 246: California Black Oak",
"154~SAF 247: Jeffrey Pine",
"155~SAF 248: Knobcone Pine",
"156~SAF 249: Canyon Live Oak",
"157~SAF 250: Blue Oak-Digger Pine",
"105~SAF 251: White Spruce-Aspen",
"107~SAF 252: Paper Birch",
"110~SAF 253: Black Spruce-White Spruce",
"111~SAF 254: Black Spruce-Paper Birch",
"158~SAF 255: California Coast Live Oak",
"117~SAF 256: California Mixed Subalpine",
"1~SRM 101: Bluebunch Wheatgrass",
"2~SRM 102: Idaho Fescue",
"3~SRM 103: Green Fescue",
"4~SRM 104: Antelope Bitterbrush-Bluebunch Wheatgrass",
"5~SRM 105: Antelope Bitterbrush-Idaho Fescue",
"6~SRM 106: Bluegrass Scabland",
"7~SRM 107: Western Juniper-Big Sagebrush-Bluebunch Wheatgrass",
"8~SRM 108: Alpine Idaho Fescue",
"9~SRM 109: Ponderosa Pine - Shrubland",
"10~SRM 110: Ponderosa Pine - Grassland",
"11~SRM 201: Blue Oak Woodland",
"12~SRM 202: Coast Live Oak Woodland",
"13~SRM 203: Riparian Woodland",
"159~SRM 204: Northern Coastal Shrub",
"160~SRM 205: Coastal Sage Shrub",
"161~SRM 206: Chamise Chaparral",
"162~SRM 207: Scrub Oak Mixed Chaparral",
"163~SRM 208: Ceanothus Mixed Chaparral",
"164~SRM 209: Montane Shrubland",
"165~SRM 210: Bitterbrush",
"166~SRM 211: Creosote Bush Shrub",
"167~SRM 212: Blackbush",
"168~SRM 213: Alpine Grassland (Pacific Southwest)",
"169~SRM 214: Coastal Prairie",
"170~SRM 215: Valley Grassland (Pacific Southwest)",
"171~SRM 216: Montane Meadows",
"172~SRM 217: Wetlands (Pacific Southwest)",
"173~SRM 301: Bluebunch Wheatgrass-Blue Grama",
"174~SRM 302: Bluebunch Wheatgrass-Sandberg Bluegrass",
"175~SRM 303: Bluebunch Wheatgrass-Western Wheatgrass",
"176~SRM 304: Idaho Fescue-Bluebunch Wheatgrass",
"177~SRM 305: Idaho Fescue-Richardson Wheatgrass",
"178~SRM 306: Idaho Fescue-Slender Wheatgrass",
"179~SRM 307: Idaho Fescue-Threadleaf Sedge",
"180~SRM 308: Idaho Fescue-Tufted Hairgrass",
"181~SRM 309: Idaho Fescue-Western Wheatgrass",
"182~SRM 310: Needle-and-Thread - Blue Grama",
"183~SRM 311: Rough Fescue-Bluebunch Wheatgrass",
"184~SRM 312: Rough Fescue-Idaho Fescue",
"185~SRM 313: Tufted Hairgrass-Sedge",
"186~SRM 314: Big Sagebrush-Bluebunch Wheatgrass",
"187~SRM 315: Big Sagebrush-Idaho Fescue",
"188~SRM 316: Big Sagebrush-Rough Fescue",
"189~SRM 317: Bitterbrush-Bluebunch Wheatgrass",
"190~SRM 318: Bitterbrush-Idaho Fescue",
"191~SRM 319: Bitterbrush-Rough Fescue",
"192~SRM 320: Black Sagebrush-Bluebunch Wheatgrass",
"193~SRM 321: Black Sagebrush-Idaho Fescue",
"194~SRM 322: Curlleaf Mountain-Mahogany-Bluebunch Wheatgrass",
"195~SRM 323: Shrubby Cinquefoil-Rough Fescue",
"196~SRM 324: Threetip Sagebrush-Idaho Fescue",
"197~SRM 401: Basin Big Sagebrush",
"198~SRM 402: Mountain Big Sagebrush",
"199~SRM 403: Wyoming Big Sagebrush",
"200~SRM 404: Treetip Sagebrush",
"201~SRM 405: Black Sagebrush",
"202~SRM 406: Low Sagebrush",
"203~SRM 407: Stiff Sagebrush",
"204~SRM 408: Other Sagebrush Types",
"205~SRM 409: Tall Forb (Great Basin)",
"206~SRM 410: Alpine Rangeland (Great Basin)",
"207~SRM 411: Aspen Woodland",
"208~SRM 412: Juniper-Pinyon Woodland",
"209~SRM 413: Gambel Oak",
"210~SRM 414: Salt Desert Shrub",
"211~SRM 415: Curlleaf Mountain-Mahogany",
"212~SRM 416: True Mountain-Mahogany",
"213~SRM 417: Littleleaf Mountain-Mahogany",
"214~SRM 418: Bigtooth Maple",
"215~SRM 419: Bittercherry",
"216~SRM 420: Snowbush",
"217~SRM 421: Chokecherry-Serviceberry-Rose",
"218~SRM 422: Riparian (Great Basin)",
"219~SRM 501: Saltbush-Greasewood",
"220~SRM 502: Grama-Galetta",
"221~SRM 503: Arizona Chaparral",
"222~SRM 504: Juniper-Pinyon Pine Woodland",
"223~SRM 505: Grama-Tobosa Shrub",
"224~SRM 506: Creosotebush-Bursage",
"225~SRM 507: Palo Verde-Cactus",
"226~SRM 508: Creosotebush-Tarbush",
"227~SRM 509: Oak-Juniper Woodland and Mahogany-Oak",
"228~SRM 601: Bluestem Prairie",
"229~SRM 602: Bluestem-Prairie Sandreed",
"230~SRM 603: Prairie Sandreed-Needlegrass",
"231~SRM 604: Bluestem-Grama Prairie",
"232~SRM 605: Sandsage Prairie",
"233~SRM 606: Wheatgrass-Bluestem-Needlegrass",
"234~SRM 607: Wheatgrass-Needlegrass",
"235~SRM 608: Wheatgrass-Grama-Needlegrass",
"236~SRM 609: Wheatgrass-Grama",
"237~SRM 610: Wheatgrass",
"238~SRM 611: Blue Grama-Buffalograss",
"239~SRM 612: Sagebrush-Grass",
"240~SRM 613: Fescue Grassland",
"241~SRM 614: Crested Wheatgrass",
"242~SRM 615: Wheatgrass-Saltgrass-Grama",
"243~SRM 701: Alkali Sacaton-Tobosagrass",
"244~SRM 702: Black Grama-Alkali Sacaton",
"245~SRM 703: Black Grama-Sideoats Grama",
"246~SRM 704: Blue Grama-Western Wheatgrass",
"247~SRM 705: Blue Grama-Galetta",
"248~SRM 706: Blue Grama-Sideoats Grama",
"249~SRM 707: Blue Grama-Sideoats Grama-Black Grama",
"250~SRM 708: Bluestem-Dropseed",
"251~SRM 709: Bluestem-Grama",
"252~SRM 710: Bluestem Prairie",
"253~SRM 711: Bluestem-Sacahuista Prairie",
"254~SRM 712: Galetta-Alkali Sacaton",
"255~SRM 713: Grama-Muhly-Threeawn",
"256~SRM 714: Grama-Bluestem",
"257~SRM 715: Grama-Buffalograss",
"258~SRM 716: Grama-Feathergrass",
"259~SRM 717: Little Bluestem-Indiangrass-Texas Wintergrass",
"260~SRM 718: Mesquite-Grama",
"261~SRM 719: Mesquite-Liveoak-Seacoast Bluestem",
"262~SRM 720: Sand Bluestem-Little Bluestem Dunes",
"263~SRM 721: Sand Bluestem-Little Bluestem Prairie",
"264~SRM 722: Sand Sagebrush-Mixed Prairie",
"265~SRM 723: Sea Oats",
"266~SRM 724: Sideoats Grama-New Mexico Feathergrass-Winterfat",
"267~SRM 725: Vine Mesquite-Alkali Sacaton",
"268~SRM 726: Cordgrass",
"269~SRM 727: Mesquite-Buffalograss",
"270~SRM 728: Mesquite-Granjeno-Acacia",
"271~SRM 729: Mesquite",
"272~SRM 730: Sand Shinnery Oak",
"273~SRM 731: Cross Timbers-Oklahoma",
"274~SRM 732: Cross Timbers-Texas (Little Bluestem Post Oak)",
"275~SRM 733: Juniper-Oak",
"276~SRM 734: Mesquite-Oak",
"277~SRM 735: Sideoats Grama-Sumac-Juniper",
"278~SRM 801: Savanna",
"279~SRM 802: Missouri Prairie",
"280~SRM 803: Missouri Glade",
"281~SRM 804: Tall Fescue",
"282~SRM 805: Riparian (Southeastern)",
"283~SRM 806: Gulf Coast Salt Marsh",
"284~SRM 807: Gulf Coast Fresh Marsh",
"285~SRM 808: Sand Pine Scrub",
"286~SRM 809: Mixed Hardwood and Pine",
"287~SRM 810: Longleaf Pine-Turkey Oak Hills",
"288~SRM 811: South Florida Flatwoods",
"289~SRM 812: North Florida Flatwoods",
"290~SRM 813: Cutthroat Seeps",
"291~SRM 814: Cabbage Palms Flatwoods",
"292~SRM 815: Unpland Hardwood Hammocks",
"293~SRM 816: Cabbage Palm Hammocks",
"294~SRM 817: Oak Hammocks",
"295~SRM 818: Florida Salt Marsh",
"296~SRM 819: Freshwater Marsh and Ponds",
"297~SRM 820: Everglades Flatwoods",
"298~SRM 821: Pitcher Plant Bogs",
"299~SRM 822: Slough (Southeastern)",
"300~SRM 901: Alder (Alaska)",
"301~SRM 902: Alpine Herb (Alaska)",
"302~SRM 903: Beach Wildrye-Mixed Forb",
"303~SRM 904: Black Spruce-Lichen",
"304~SRM 905: Bluejoint Reedgrass",
"305~SRM 906: Broadleaf Forest",
"306~SRM 907: Dryas",
"307~SRM 908: Fescue",
"308~SRM 909: Freshwater Marsh",
"309~SRM 910: Hairgrass",
"310~SRM 911: Lichen Tundra",
"311~SRM 912: Low Scrub Shrub Birch-Ericaceous",
"312~SRM 913: Low Scrub Swamp",
"313~SRM 914: Mesic Sedge-Grass-Herb Meadow Tundra",
"314~SRM 915: Mixed Herb-Herbaceous",
"315~SRM 916: Sedge-Shrub Tundra",
"316~SRM 917: Tall Shrub Swamp (Alaska)",
"317~SRM 918: Tussock Tundra",
"318~SRM 919: Wet Meadow Tundra (Alaska)",
"319~SRM 920: White Spruce-Paper Birch",
"320~SRM 921: Willow",
"400~FERA 400: Southeast Forest",
"401~FERA 401: Boreal Forest",
"402~FERA 402: Western Forest",
"403~FERA 403: Shrubland",
"404~FERA 404: Grassland"
                          };
            // Copies the whole array into a new List on every call; callers needing it repeatedly
            // can keep their own copy, since the contents never vary between calls.
            return coverTypes.ToList();
        }

        /// <summary>
        /// Returns the fire-regime choices, coded 1 to 5, each label describing a frequency range
        /// and severity.
        /// </summary>
        public static List<string> GetFireRegimeItems()
        {
            // The ranges use an en dash (as in "0–35") rather than an ASCII hyphen, so a text
            // comparison against a label typed with a hyphen will not match.
            string[] regimeItems = {
                                    "1 ~ 0–35 year frequency and low severity.", 
                                    "2 ~ 0–35 year frequency and high severity.", 
                                    "3 ~ 35–200+ year frequency and mixed severity.",
                                    "4 ~ 35–200+ year frequency and high severity.", 
                                    "5 ~ 200+ year frequency and high severity."
                                   };
            return regimeItems.ToList();
        }

        /// <summary>
        /// Returns the condition-class choices, coded 1 to 3, in the spaced "code ~ label" form.
        /// </summary>
        public static List<string> GetConditionClassItems()
        {
            // Labels repeat the class number ("Class1", "Class2", "Class3") after the code, so the
            // leading code and the class name agree for every entry.
            string[] classItems = {
                                     "1 ~ Class1: Fire regimes are within the natural (historical) range.",
                                     "2 ~ Class2: Fire regimes have been moderately altered from their natural (historical) range.",
                                     "3 ~ Class3: Fire regimes have been substantially altered from their natural (historical) range."
                                  };
            return classItems.ToList();
        }

        /// <summary>
        /// Returns the data-ranking choices, coded 1 to 5, from no hard numbers up to fully
        /// data-driven minimum, maximum and mode values.
        /// </summary>
        public static List<string> GetDataRankingItems()
        {
            // The percentage bands run below 35, 35 to 85, then 85 to 100, and the labels also
            // contain en dashes; as with the fire regimes, matching must be done on the code
            // rather than the text.
            string[] dataRankings = {
                                        "1 ~ No data (no hard numbers for any data value)–created from experience and/or ecological literature.",
                                        "2 ~ Partial data–less than 35% of mode inputs from literature, photo series, or peer-reviewed data source.",
                                        "3 ~ Partial data–35-85% of mode inputs from literature, photo series, or peer-reviewed data source.",
                                        "4 ~ Data driven–85-100% of mode inputs from photo series or peer-reviewed data source.",
                                        "5 ~ Data driven–85-100% of all data (min, max, mode) from photo series or peer-reviewed data source."
                                    };
            return dataRankings.ToList();
        }

        /// <summary>
        /// Returns the ladder-fuel choices, coded 1 to 7 in array order.
        /// </summary>
        public static List<string> GetLadderFuelTypes()
        {
            // Seven entries in the spaced separator form, so "5 ~ Vines-liana" keeps its inner
            // hyphen in the label after splitting on the tilde.
            string[] ladderFuelTypes = {
                                       "1 ~ Arboreal lichen", "2 ~ Dead branches", "3 ~ Climbing ferns/other epiphytes",
                                       "4 ~ Stringy or fuzzy bark", "5 ~ Vines-liana", "6 ~ Leaning snags", "7 ~ Tree regeneration"
                                     };
            return ladderFuelTypes.ToList();
        }

        /// <summary>
        /// Returns the litter-arrangement choices: normal, fluffy and perched, coded 1 to 3.
        /// </summary>
        public static List<string> GetLitterArrangements()
        {
            string[] litterTypes = { "1 ~ Normal", "2 ~ Fluffy", "3 ~ Perched" };
            return litterTypes.ToList();
        }

        /// <summary>
        /// Returns a two-item yes/no list coded 0 and 1; this is the only list here starting at 0,
        /// so the code maps directly to a false/true flag, with "1 ~ Yes" parsing to 1.
        /// </summary>
        public static List<string> GetYesNo()
        {
            string[] yesNos = { "0 ~ No", "1 ~ Yes" };
            return yesNos.ToList();
        }

        /// <summary>
        /// Returns the two moss-type choices, coded 1 and 2.
        /// </summary>
        public static List<string> GetMossType()
        {
            string[] mossTypes = { "1 ~ Sphagnum moss", "2 ~ Other moss (eg. feathermoss)" };
            return mossTypes.ToList();
        }

        /// <summary>
        /// Returns the upper-duff choices, coded 1 and 2.
        /// </summary>
        public static List<string> GetUpperDuffType()
        {
            string[] types = { "1 ~ Dead moss and litter", "2 ~ Fibric peat" };
            return types.ToList();
        }

        /// <summary>
        /// Returns the lower-duff choices, coded 3 and 4, continuing the upper-duff numbering
        /// rather than restarting at 1, so codes 1 to 4 stay distinct across both duff lists.
        /// </summary>
        public static List<string> GetLowerDuffType()
        {
            // A caller reading a lower-duff value must expect 3 or 4; treating it as an index
            // starting at 1 would be off by two.
            string[] types = { "3 ~ Fully decomposed moss and litter", "4 ~ Fully decomposed sphagnum moss or sedge" };
            return types.ToList();
        }

        /// <summary>
        /// Returns the basal-accumulation choices, coded 1 to 7 in array order, in the same spaced
        /// form.
        /// </summary>
        public static List<string> GetBasalAccumulationType()
        {
            string[] types = { "1 ~ Bark slough", "2 ~ Needle litter", "3 ~ Branches", "4 ~ Broadleaf evergreen", "5 ~ Broadleaf deciduous", "6 ~ Grass", "7 ~ Palm fronds" };
            // Like every method here, returns a new List each call, so edits to the result never
            // reach later callers.
            return types.ToList();
        }
    }
}
