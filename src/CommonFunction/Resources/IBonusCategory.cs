/*
 * Maps a plan number, passed as text, to a bonus category code string. Several plan numbers can
 * share one category, and plans in the 900s usually reuse the code of the matching 800s plan.
 * Unlisted plans get an empty string.
 */
using Android.OS;

namespace CommonFunction.Resources
{
    public class IBonusCategory
    {
        public string GetBonusCategory(string Plan)
        {
            string BonusCategory = "";
            // Convert.ToInt32 returns 0 for a null string, which matches no case and yields an
            // empty category; non-numeric text throws FormatException.
            switch (System.Convert.ToInt32(Plan))
            {
                case 2: case 5: case 8: case 27: case 28: case 35: case 36: case 37: case 38: case 49:
                case 77: case 78: case 85: case 86: BonusCategory = "WL"; break;
                case 14: case 17: case 34: case 39: case 40: case 41: case 42: case 50: case 54: case 66:
                case 79: case 80: case 81: case 84: case 87: case 90: case 91: case 92: case 95: case 101:
                case 102: case 103: case 109: case 110: case 121: case 122: BonusCategory = "EN"; break;
                case 48: case 88: case 89: BonusCategory = "JMJS"; break;
                case 133: BonusCategory = "JMTC"; break;
                // Plans 160 and 178 are listed but keep the empty category, the same result as an
                // unlisted plan.
                case 160: break;
                case 178:break;
                case 24: case 25: case 26: case 73:
                case 74: case 75: case 76: case 93: BonusCategory = "MB"; break;
                case 106: case 107: case 108: BonusCategory = "JS"; break;
                case 147: BonusCategory = "JSRK"; break;
                case 148: BonusCategory = "JD"; break;
                case 149: BonusCategory = "JA"; break;
                case 152: BonusCategory = "JR"; break;
                case 168: BonusCategory = "JANU"; break;
                case 182: BonusCategory = "JM"; break;
                case 184: BonusCategory = "CC"; break;
                case 185: BonusCategory = "CF"; break;
                case 186: BonusCategory = "JA186"; break;
                case 192: BonusCategory = "JB1"; break;
                // From here on the category is the 800-series plan number as text, so "818" gives
                // "812" and "915" gives "815".
                case 812: case 818: BonusCategory = "812"; break;
                case 814: case 914: BonusCategory = "814"; break;
                case 817: case 917: BonusCategory = "817"; break;
                case 821: case 921: BonusCategory = "821"; break;
                case 820: case 920: BonusCategory = "820"; break;
                case 815: case 915: BonusCategory = "815"; break;
                case 830: BonusCategory = "830"; break;
                case 832: case 932: BonusCategory = "832"; break;
                case 833: case 933: BonusCategory = "833"; break;
                case 834: case 934: BonusCategory = "834"; break;
                case 836: case 936: BonusCategory = "836"; break;
                case 838: BonusCategory = "838"; break;
                // The code returned for 845 and 945 does not follow the plan-number pattern: "945"
                // gives "84520".
                case 845: case 945: BonusCategory = "84520"; break;

            }
            // The result is either one of the codes above or an empty string, never null.
            return BonusCategory;
        }
    }
}
