/*
 * Looks up the income benefit start year for a paying term: terms 5 to 8 give 11, and terms 9 to
 * 16 give term plus 3, so 12 gives 15.
 */
using System.Collections.Generic;
namespace CommonFunction
{
    public class IncomeBenefitCalculator
    {
        private static readonly Dictionary<int, int> StartYearMap = new Dictionary<int, int>
        {
            { 5, 11 }, { 6, 11 }, { 7, 11 }, { 8, 11 },
            { 9, 12 }, { 10, 13 }, { 11, 14 }, { 12, 15 },
            { 13, 16 }, { 14, 17 }, { 15, 18 }, { 16, 19 }
        };

        public int GetIncomeBenefitStartYear(int PayingTerm)
        {
            if (StartYearMap.TryGetValue(PayingTerm, out int Year))
            {
                return Year;
            }
            // Any term outside 5 to 16 falls through to 0.
            return 0;
        }
    }
}
