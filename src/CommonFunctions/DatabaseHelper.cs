/*
 * Reads rate, bonus, commission and benefit tables from an Android SQLite database and turns the
 * values found into rates and amounts for policy plans. Nearly every lookup follows the same path.
 * It writes SQL text into the shared SqldbQuery field and runs it through Sqldb.RawQuery. It moves
 * to the first (or last) row and reads a column only when Count is above zero. It then closes the
 * cursor and returns a default such as 0, an empty string or "0" when nothing matched. Banded
 * lookups loop over rows and test numeric ranges with InRange, and expression-driven ones go
 * through Evaluate. MonthlyPremium and ExceptionMessage keep side results of the last call that
 * set them.
 */
using System;
using System.Globalization;
using System.Data;
using Android.Database;
using Android.Database.Sqlite;
using Android.Runtime;
using static CommonFunctions.CommonFunctions;

namespace CommonFunctions
{
    /// <summary>
    /// Holds one database handle taken at construction. Apart from MonthlyPremium and
    /// ExceptionMessage, no call reads state left by an earlier call, because each lookup rewrites
    /// SqldbQuery before it runs the query.
    /// </summary>
    public class DatabaseHelper
    {
        /// <summary>
        /// The database every query runs against. It is assigned in the constructor and is public,
        /// so callers can also reach it directly.
        /// </summary>
        public SQLiteDatabase Sqldb;
        /// <summary>
        /// Scratch holder for the SQL text of the current call. Each lookup overwrites it before
        /// calling RawQuery, so after a call it holds the last statement issued.
        /// </summary>
        private string SqldbQuery;
        /// <summary>
        /// Set only by the catch block in BonusRatePPF and never cleared. It therefore keeps the
        /// message of the last failure even after later calls succeed.
        /// </summary>
        public string ExceptionMessage;
        /// <summary>
        /// Side result of the double-Term overload of CalcGuarnteedSum: the amount divided by 250
        /// and truncated, so 100100 gives 400. It keeps its last value between calls and stays 0
        /// until that method finds a parseable SUM.
        /// </summary>
        public double MonthlyPremium = 0;

        /// <summary>
        /// Takes the database from the ISQLiteDatabase member of the wrapper passed in. A null
        /// wrapper throws here, while a null database inside it only shows up at the first query.
        /// </summary>
        public DatabaseHelper(CommonFunction.DatabaseLockers ISQLiteDatabase)
        {
            Sqldb = ISQLiteDatabase.ISQLiteDatabase;
        }

        /// <summary>
        /// Inclusive band test with the upper bound passed before the lower one, and callers
        /// throughout pass (value, max, min). For example InRange(25000, 50000, 25000) is true and
        /// InRange(50000.5, 50000, 25001) is false. With only two arguments the band starts at 0,
        /// so negative values fail.
        /// </summary>
        public bool InRange(double Value, double Maximum, double Minimum = 0)
        {
            return Value >= Minimum && Value <= Maximum;
        }

        /// <summary>
        /// Returns PLAN_TYPE of the first row for the plan number, or an empty string when the plan
        /// has no row. The plan number is passed as a bound argument rather than written into the
        /// SQL text.
        /// </summary>
        public string PlanTypeName(string PlanNo)
        {
            String Ret = "";
            SqldbQuery = "SELECT PLAN_TYPE FROM PLANS WHERE PLAN_NO = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { PlanNo });
            // MoveToFirst is called before Count is checked. On an empty cursor it simply fails to
            // move, and the Count test then keeps GetString from reading a row that does not
            // exist.
            c.MoveToFirst();
            if (c.Count > 0)
                Ret = c.GetString(0);
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Same single-row pattern as PlanTypeName, reading STAX as text. Callers get the raw
        /// string and convert it themselves, and an unknown plan yields an empty string.
        /// </summary>
        public string GoodsAndServiceTax(string PlanNo)
        {
            String Ret = "";
            SqldbQuery = "SELECT STAX FROM PLANS WHERE PLAN_NO = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { PlanNo });
            c.MoveToFirst();
            if (c.Count > 0)
                Ret = c.GetString(0);
            c.Close();
            return Ret;
        }

        /// <summary>
        /// An aggregate with no GROUP BY returns exactly one row in SQLite, so Count is 1 even when
        /// no NEWBONUS row has this category. MIN is then NULL, and the empty check below turns
        /// that case into 0.
        /// </summary>
        public double MinYearInBonus(string Category)
        {
            double Ret = 0;
            SqldbQuery = "SELECT MIN(YY) FROM NEWBONUS WHERE BONUSCAT = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Category });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                string MinYear = c.GetString(0);
                if (!string.IsNullOrEmpty(MinYear))
                {
                    Ret = Convert.ToDouble(MinYear);
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Mirror of MinYearInBonus that returns the latest YY for the category. It returns 0 when
        /// the category has no rows, because MAX over no rows is NULL.
        /// </summary>
        public double MaxYearInBonus(string Category)
        {
            double Ret = 0;
            SqldbQuery = "SELECT MAX(YY) FROM NEWBONUS WHERE BONUSCAT = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Category });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                string MaxYear = c.GetString(0);
                if (!string.IsNullOrEmpty(MaxYear))
                {
                    Ret = Convert.ToDouble(MaxYear);
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Latest YY for the category among rows whose named column is non-zero. Column is spliced
        /// into the SQL text as an identifier, so it must be a real NEWBONUS column; only Category
        /// is bound. Column "BonusAD" produces "... AND BonusAD != 0".
        /// </summary>
        public double MaxYearInBonusWithCondition(string Category, string Column)
        {
            double Ret = 0;
            SqldbQuery = "SELECT MAX(YY) FROM NEWBONUS WHERE BONUSCAT = ? AND " + Column + " != 0";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Category });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                string MaxYear = c.GetString(0);
                if (!string.IsNullOrEmpty(MaxYear))
                {
                    Ret = Convert.ToDouble(MaxYear);
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Finds the bonus rate for a commencement date, term and sum. SQL narrows rows to the
        /// category, the commencement year and a FROMTERM–TOTERM band containing the term. The loop
        /// then takes the first row whose FromSA–ToSA band contains Sum. For category "WL" the term
        /// is replaced by 0, so only bands that include 0 qualify, whatever Term is passed. Returns
        /// 0 when no row matches.
        /// </summary>
        public double GetNewBonusRate(DateTime ComencementDate, string BonusCategory, double Term, double Sum)
        {
            double Ret = 0;
            // FROMTERM and TOTERM are cast to INTEGER so the band test is numeric even when those
            // columns hold text. The year and term are written into the text, so Term 20 gives
            // "(20 >= CAST(FROMTERM AS INTEGER) AND 20 <= CAST(TOTERM AS INTEGER))".
            if (BonusCategory == "WL")
                SqldbQuery = "SELECT * FROM NEWBONUS WHERE BONUSCAT = ? AND YY = " + ComencementDate.Year + " AND (" + 0 + " >= CAST(FROMTERM AS INTEGER) AND " + 0 + " <= CAST(TOTERM AS INTEGER))";
            else
                SqldbQuery = "SELECT * FROM NEWBONUS WHERE BONUSCAT = ? AND YY =  " + (ComencementDate.Year) + " AND (" + Term + " >= CAST(FROMTERM AS INTEGER) AND " + Term + " <= CAST(TOTERM AS INTEGER))";

            string[] param = new string[] { BonusCategory };
            ICursor c = Sqldb.RawQuery(SqldbQuery, param);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                while (!c.IsAfterLast)
                {
                    // A row whose FromSA or ToSA does not parse is skipped rather than ending the
                    // search, so later rows can still match.
                    if (Double.TryParse(c.GetString(c.GetColumnIndex("FromSA")), out double FromSum))
                    {
                        if (Double.TryParse(c.GetString(c.GetColumnIndex("ToSA")), out double ToSum))
                        {
                            if (InRange(Sum, ToSum, FromSum))
                            {
                                // The commencement month decides the column. Months 4 to 12 read
                                // BonusAD, and months 1 to 3 read BonusJM. A policy starting in
                                // month 6 reads BonusAD, and one starting in month 2 reads
                                // BonusJM.
                                if (ComencementDate.Month >= 4)
                                {
                                    // TryParse writes 0 into Ret when the text does not parse. A
                                    // bad value therefore behaves like a zero rate and triggers
                                    // the BonusJM fallback below.
                                    if (Double.TryParse(c.GetString(c.GetColumnIndex("BonusAD")), out Ret))
                                    {
                                    }
                                }
                                else
                                {
                                    if (Double.TryParse(c.GetString(c.GetColumnIndex("BonusJM")), out Ret))
                                    {
                                    }
                                }

                                // When the month 4-onward column gave 0, either stored as 0 or
                                // unparseable, BonusJM of the same row is used instead. The
                                // fallback runs only for months 4 to 12; a zero BonusJM for a
                                // start in months 1 to 3 stays 0.
                                if (Ret == 0 && ComencementDate.Month >= 4)
                                {
                                    if (Double.TryParse(c.GetString(c.GetColumnIndex("BonusJM")), out Ret))
                                    {
                                    }
                                }
                                // Only the first row whose sum band contains Sum counts. Later
                                // rows with overlapping bands are never consulted.
                                break;

                            }
                        }
                    }
                    c.MoveToNext();

                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Same band search as GetNewBonusRate, keyed on a given year instead of a commencement
        /// date. It always reads BonusJM, so no month choice or fallback applies. The year is a
        /// double, and a whole number prints without a decimal point in the SQL text.
        /// </summary>
        public double GetCurrentNewBonusRate(double CurrentYear, string BonusCategory, double Term, double Sum)
        {
            double Ret = 0;
            if (BonusCategory == "WL")
                SqldbQuery = "SELECT * FROM NEWBONUS WHERE BONUSCAT = ? AND YY = " + CurrentYear + " AND (" + 0 + " >= CAST(FROMTERM AS INTEGER) AND " + 0 + " <= CAST(TOTERM AS INTEGER))";
            else
                SqldbQuery = "SELECT * FROM NEWBONUS WHERE BONUSCAT = ? AND YY =  " + CurrentYear + " AND (" + Term + " >= CAST(FROMTERM AS INTEGER) AND " + Term + " <= CAST(TOTERM AS INTEGER))";

            string[] param = new string[] { BonusCategory };
            ICursor c = Sqldb.RawQuery(SqldbQuery, param);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                while (!c.IsAfterLast)
                {
                    if (Double.TryParse(c.GetString(c.GetColumnIndex("FromSA")), out double FromSum))
                    {
                        if (Double.TryParse(c.GetString(c.GetColumnIndex("ToSA")), out double ToSum))
                        {
                            if (InRange(Sum, ToSum, FromSum))
                            {
                                // GetDouble reads the stored value directly. Unlike the TryParse
                                // path in GetNewBonusRate, a non-numeric value is not detected
                                // here.
                                Ret = c.GetDouble(c.GetColumnIndex("BonusJM"));
                                break;
                            }
                        }
                    }
                    c.MoveToNext();
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Reads the final bonus rate for a plan, term and sum assured from NewFinalBonus. The term
        /// band FromTerm–ToTerm is inclusive, and only the first matching row is read. With no
        /// matching row the result is 0.
        /// </summary>
        public double GetFabRate(string Plan, double Term, double SumAssured)
        {
            double Ret = 0;

            SqldbQuery = "SELECT FAB1, FAB2, FAB3, FAB4, FromTerm, ToTerm from NewFinalBonus WHERE (Plans LIKE ? OR Plans LIKE ? OR Plans LIKE ? OR Plans LIKE ?) AND " + Term + " >= FromTerm and " + Term + " <= ToTerm";
            // Plans holds a comma-separated list, and the four patterns match Plan as a middle,
            // last, first or only entry. For Plans "14,48,90", "48" matches "%,48,%", "90" matches
            // "%,48" style "%,90", and "14" matches "14,%". The commas keep Plan "4" from matching
            // inside "14" or "48".
            string[] param = new string[] { "%," + Plan + ",%", "%," + Plan, Plan + ",%", Plan };
            ICursor c = Sqldb.RawQuery(SqldbQuery, param);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                // The sum assured picks one of four columns: up to 25000 reads FAB1, 25001–50000
                // reads FAB2, 50001–199999 reads FAB3, and 200000 and above reads FAB4. SumAssured
                // 75000 reads FAB3. A cell that is not numeric text makes the conversion throw
                // instead of returning 0.
                if (SumAssured <= 25000)
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB1")).ToString());
                }
                else if (InRange(SumAssured, 50000, 25001))
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB2")).ToString());
                }
                else if (InRange(SumAssured, 199999, 50001))
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB3")).ToString());
                }
                else if (SumAssured >= 200000)
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB4")).ToString());
                }
            }

            c.Close();
            return Ret;
        }

        /// <summary>
        /// Same lookup as the string overload, but the LIKE patterns are written into the SQL text
        /// with the integer plan and RawQuery gets no arguments. Plan 48 yields "Plans LIKE
        /// '%,48,%' OR Plans LIKE '%,48' OR Plans LIKE '48,%' OR Plans LIKE '48'".
        /// </summary>
        public double GetFabRate(int Plan, double Term, double SumAssured)
        {
            double Ret = 0;
            SqldbQuery = "SELECT FAB1, FAB2, FAB3, FAB4, FromTerm, ToTerm from NewFinalBonus WHERE (Plans LIKE '%," + Plan + ",%' OR Plans LIKE '%," + Plan + "' OR Plans LIKE '" + Plan + ",%' OR Plans LIKE '" + Plan + "') AND " + Term + " >= FromTerm and " + Term + " <= ToTerm";
            ICursor c = Sqldb.RawQuery(SqldbQuery, null);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                if (SumAssured <= 25000)
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB1")).ToString());
                }
                else if (InRange(SumAssured, 50000, 25001))
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB2")).ToString());
                }
                else if (InRange(SumAssured, 199999, 50001))
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB3")).ToString());
                }
                else if (SumAssured >= 200000)
                {
                    Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex("FAB4")).ToString());
                }
            }

            c.Close();
            return Ret;
        }

        /// <summary>
        /// Reads one factor from a caller-named table and column for an age and term. Table and
        /// Column go into the SQL as identifiers, while Age and Term are written as quoted text.
        /// Age 35 and Term 20 give "AGE = '35' AND TERM = '20'". A missing row or empty cell
        /// returns 0.
        /// </summary>
        public double NewPaidUpFact(string Table, string Column, double Age, double Term)
        {
            double Ret = 0;
            SqldbQuery = "SELECT " + Column + " FROM " + Table + " WHERE AGE = '" + Age + "' AND TERM = '" + Term + "'";
            ICursor c = Sqldb.RawQuery(SqldbQuery, null);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                string val = c.GetString(0);
                if (!string.IsNullOrEmpty(val))
                {
                    Ret = Convert.ToDouble(val);
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Like NewPaidUpFact but keyed on plan, term and duration. Plan is bound, while Term and
        /// Duration are written as quoted text, so Duration 3 becomes "DURATION = '3'".
        /// </summary>
        public double NewPaidUpFactWithPlanAndTerm(string Table, string Column, string Plan, double Term, double Duration)
        {
            double Ret = 0;
            SqldbQuery = "SELECT " + Column + " FROM " + Table + " WHERE PLAN = ? AND TERM = '" + Term + "' AND DURATION = '" + Duration + "'";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Plan });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                string val = c.GetString(0);
                if (!string.IsNullOrEmpty(val))
                {
                    Ret = Convert.ToDouble(val);
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// BETWEEN is inclusive, so Term 10 matches a row with FROMTERM 5 and TOTERM 10. The plan
        /// is compared as quoted text. Only the first matching row is read, and an unparseable
        /// RATEPERTHOSANDS leaves 0.
        /// </summary>
        public double GetLoyaltyRate(int Plan, int Term)
        {
            double Ret = 0;

            SqldbQuery = "SELECT * FROM LOYALTY WHERE PLAN = '" + Plan + "' AND " + Term + " BETWEEN FROMTERM AND TOTERM";
            ICursor c = Sqldb.RawQuery(SqldbQuery, null);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                if (double.TryParse(c.GetString(c.GetColumnIndex("RATEPERTHOSANDS")), out double RateRet))
                {
                    Ret = RateRet;
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Plan-and-duration variant of NewPaidUpFact without a term. Plan is bound and Duration is
        /// written as quoted text.
        /// </summary>
        public double NewPaidUpFactWithPlan(string Table, string Column, string Plan, double Duration)
        {
            double Ret = 0;
            SqldbQuery = "SELECT " + Column + " FROM " + Table + " WHERE PLAN = ? AND DURATION = '" + Duration + "'";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Plan });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                string val = c.GetString(0);
                if (!string.IsNullOrEmpty(val))
                {
                    Ret = Convert.ToDouble(val);
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Same query shape as NewPaidUpFactWithPlan. PreFix is placed in the select list, so it
        /// can be any column name or expression valid for Table, and the first column of the first
        /// row is read.
        /// </summary>
        public double ReadCount(string PreFix, string Table, string Plan, double Duration)
        {
            double Ret = 0;
            SqldbQuery = "SELECT " + PreFix + " FROM " + Table + " WHERE PLAN = ? AND DURATION = '" + Duration + "'";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Plan });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                string val = c.GetString(0);
                if (!string.IsNullOrEmpty(val))
                {
                    Ret = Convert.ToDouble(val);
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Returns the first column of the first row as a string boxed in object. A Condition is
        /// appended verbatim, so DFirst("RATE", "T", "PLAN = 5") runs "SELECT RATE FROM T WHERE
        /// PLAN = 5". With no row the string "0" is returned, so callers casting the result must
        /// expect a string.
        /// </summary>
        public Object DFirst(string Field, string Table, string Condition = "")
        {
            Object Ret;
            SqldbQuery = "SELECT " + Field + " FROM " + Table;
            // "?. Length ?? 0" treats a null and an empty Condition alike. Both give length 0, and
            // the WHERE clause is left out.
            SqldbQuery += ((Condition?.Length ?? 0) == 0) ? "" : " WHERE " + Condition;
            ICursor c = Sqldb.RawQuery(SqldbQuery, null);
            c.MoveToFirst();
            if (c.Count > 0)
                Ret = c.GetString(0);
            else
                Ret = "0";
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Returns the name stored in SVTABLE for a plan, or an empty string when the plan has no
        /// row.
        /// </summary>
        public string GetSvTable(string Plan)
        {
            String Ret = "";
            SqldbQuery = "SELECT SVTABLE FROM SVTABLE WHERE PLAN = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Plan });
            c.MoveToFirst();
            if (c.Count > 0)
                Ret = c.GetString(0);
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Picks a bonus rate by plan and term for each FLAG = 'TRUE' row of BonusRate, taken from
        /// a column of the row or from a constant in the switch. It passes the rate through
        /// GetStepupBonusRate with a step of 0 and rounds it to an int. Any exception inside,
        /// including converting an empty Ret, is caught and stored in ExceptionMessage, and
        /// whatever retData held is returned.
        /// </summary>
        public double BonusRatePPF(double Term, int Plan, int PPT)
        {
            String Ret = "";
            double retData = 0;

            try
            {
                SqldbQuery = "SELECT * FROM BonusRate WHERE FLAG = 'TRUE'";
                ICursor c = Sqldb.RawQuery(SqldbQuery, null);
                c.MoveToFirst();
                if (c.Count > 0)
                {
                    while (!c.IsAfterLast)
                    {
                        // Plan alone decides which column family is read, and the term then picks
                        // a band within it. Plan 14 with Term 18 reads B16, while Plan 2 reads
                        // column A whatever the term.
                        switch (Plan)
                        {
                            case 2:
                            case 5:
                            case 8:
                                Ret = c.GetString(c.GetColumnIndex("A"));
                                break;
                            case 14:
                            case 41:
                            case 50:
                            case 90:
                            case 91:
                            case 95:
                            case 101:
                            case 102:
                            case 103:
                            case 109:
                            case 121:
                            case 137:
                            case 814:
                            case 832:
                            case 834:
                            case 932:
                            case 934:
                                // Bands here are above 20, 16–20, 11–15 and below 11. The single &
                                // in these tests evaluates both sides but gives the same result as
                                // &&.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("B21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("B16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("B11"));
                                }
                                else if (Term < 11)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("B1"));
                                }
                                break;
                            case 74:
                            case 75:
                            case 93:
                            case 820:
                            case 821:
                            case 920:
                            case 921:
                                // Only the exact terms 25, 20, 12 and 15 are covered, with 12 and
                                // 15 sharing C12, so any other term leaves Ret unchanged. The
                                // single | evaluates both comparisons but yields the same result
                                // as ||.
                                if (Term == 25)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("C25"));
                                }
                                else if (Term == 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("C20"));
                                }
                                else if (Term == 12 | Term == 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("C12"));
                                }
                                break;
                            case 106:
                            case 107:
                            case 108:
                                // Exact terms 25, 20 and 15 only, each with its own D column.
                                if (Term == 25)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("D25"));
                                }
                                else if (Term == 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("D20"));
                                }
                                else if (Term == 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("D15"));
                                }
                                break;
                            case 48:
                            case 88:
                            case 89:
                                // Unlike most banded families this one ends in a plain else, so
                                // every term of 16 or less outside the 16–20 band, including
                                // fractional ones, reads E1.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("E21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("E16"));
                                }
                                else
                                {
                                    Ret = c.GetString(c.GetColumnIndex("E1"));
                                }
                                break;
                            case 133:
                            case 830:
                                // Terms of 15 or less all read L15, so this family has no lower
                                // cutoff.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("L21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("L16"));
                                }
                                else if (Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("L15"));
                                }
                                break;
                            case 149:
                            case 815:
                            case 833:
                            case 915:
                            case 933:
                                // Five bands reaching down to exactly 5, so a term below 5 matches
                                // no branch and leaves Ret unchanged.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("F21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("F16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("F11"));
                                }
                                else if (Term >= 6 & Term <= 10)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("F6"));
                                }
                                else if (Term == 5)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("F5"));
                                }
                                break;
                            case 147:
                                // Bands here break at 15 rather than 20: above 15 reads H16, 11–15
                                // reads H11, 6–10 reads H6, and 5 or less reads H1.
                                if (Term > 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("H16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("H11"));
                                }
                                else if (Term >= 6 & Term <= 10)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("H6"));
                                }
                                else if (Term <= 5)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("H1"));
                                }
                                break;
                            case 148:
                                if (Term > 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("I16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("I11"));
                                }
                                else if (Term >= 6 & Term <= 10)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("I6"));
                                }
                                else if (Term <= 5)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("I1"));
                                }
                                break;
                            // From here on several plans use fixed rates written in the code
                            // rather than table columns. The loop still runs once per flagged row
                            // and produces the same value each time.
                            case 111:
                            case 150:
                                Ret = "0";
                                break;
                            case 112:
                                Ret = "75";
                                break;
                            case 113:
                                Ret = "80";
                                break;
                            case 123:
                            case 124:
                            case 125:
                            case 126:
                            case 128:
                            case 131:
                                Ret = "70";
                                break;
                            case 132:
                                // Only terms 5 and 10 carry a rate for this plan, so Term 5 gives
                                // 85 and Term 7 leaves Ret unchanged.
                                if (Term == 5)
                                {
                                    Ret = "85";
                                }
                                else if (Term == 10)
                                {
                                    Ret = "90";
                                }
                                break;
                            case 135:
                                Ret = "70";
                                break;
                            case 136:
                                Ret = "60";
                                break;
                            case 141:
                                if (Term == 5)
                                {
                                    Ret = "75";
                                }
                                else if (Term == 10)
                                {
                                    Ret = "80";
                                }
                                break;
                            case 142:
                                if (Term == 5)
                                {
                                    Ret = "60";
                                }
                                else if (Term == 10)
                                {
                                    Ret = "65";
                                }
                                break;
                            case 143:
                            case 158:
                                Ret = "60";
                                break;
                            case 151:
                                Ret = "70";
                                break;
                            case 152:
                                // Same four bands as the B family, reading the G columns.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("G21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("G16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("G11"));
                                }
                                else if (Term < 11)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("G1"));
                                }
                                break;
                            case 154:
                            case 155:
                            case 156:
                            case 157:
                                Ret = "65";
                                break;
                            case 159:
                                Ret = "75";
                                break;
                            case 160:
                                // Only terms 15 and 20 are covered.
                                if (Term == 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("N15"));
                                }
                                else if (Term == 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("N20"));
                                }
                                break;
                            case 162:
                                // Terms 10 and 15 share M15, while 20 and 25 each read their own
                                // column.
                                if (Term == 10 | Term == 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("M15"));
                                }
                                else if (Term == 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("M20"));
                                }
                                else if (Term == 25)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("M25"));
                                }
                                break;
                            case 167:
                                // Same term mapping as plan 162, reading the R columns.
                                if (Term == 10 | Term == 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("R15"));
                                }
                                else if (Term == 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("R20"));
                                }
                                else if (Term == 25)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("R25"));
                                }
                                break;
                            case 169:
                            case 812:
                            case 818:
                                // Same four bands as the B family, reading the Q columns.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("Q21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("Q16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("Q11"));
                                }
                                else if (Term < 11)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("Q1"));
                                }
                                break;
                            case 166:
                                if (Term == 5)
                                {
                                    Ret = "40";
                                }
                                else if (Term == 10)
                                {
                                    Ret = "45";
                                }
                                break;
                            case 168:
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("J21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("J16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("J11"));
                                }
                                else if (Term < 11)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("J1"));
                                }
                                break;
                            case 171:
                                if (Term == 5)
                                {
                                    Ret = "50";
                                }
                                else if (Term == 10)
                                {
                                    Ret = "55";
                                }
                                break;
                            case 178:
                                // Exact terms 10, 15 and 20 only.
                                if (Term == 10)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("K10"));
                                }
                                else if (Term == 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("K15"));
                                }
                                else if (Term == 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("K20"));
                                }
                                break;
                            case 184:
                                // Bands stop at 11, so a term below 11 reads nothing for this
                                // plan.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("O21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("O16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("O11"));
                                }
                                break;
                            case 185:
                                // Same three bands as plan 184, reading the P columns.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("P21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("P16"));
                                }
                                else if (Term >= 11 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("P11"));
                                }
                                break;
                            case 186:
                                // The lowest band here starts at 10, not 11, so Term 10 reads S10.
                                if (Term > 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("S21"));
                                }
                                else if (Term >= 16 & Term <= 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("S16"));
                                }
                                else if (Term >= 10 & Term <= 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("S10"));
                                }
                                break;
                            case 192:
                                if (Term == 15)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("T15"));
                                }
                                else if (Term == 20)
                                {
                                    Ret = c.GetString(c.GetColumnIndex("T20"));
                                }
                                break;
                            case 196:
                                // Only terms 9 and 10 carry a rate.
                                if (Term == 9)
                                {
                                    Ret = "65";
                                }
                                else if (Term == 10)
                                {
                                    Ret = "70";
                                }
                                break;
                            case 836:
                            case 936:
                                // Exact terms 25, 21 and 16 only.
                                if (Term == 25)
                                {
                                    Ret = "47";
                                }
                                else if (Term == 21)
                                {
                                    Ret = "44";
                                }
                                else if (Term == 16)
                                {
                                    Ret = "40";
                                }
                                break;
                            case 817:
                            case 917:
                                // The thresholds apply top down. 20 and above gives 48, at least
                                // 16 but below 20 gives 43, and anything lower gives 38, so Term
                                // 18 yields 43.
                                if (Term >= 20)
                                {
                                    Ret = "48";
                                }
                                else if (Term >= 16)
                                {
                                    Ret = "43";
                                }
                                else
                                {
                                    Ret = "38";
                                }
                                break;
                            case 845:
                            case 945:
                                // This pair is the only one that also uses PPT, which picks the
                                // set of thresholds that Term is compared against from the top
                                // down. With PPT 20 and Term 75, the term is not at least 86 but
                                // is at least 71, so Ret is "59". A PPT other than 15, 20, 25 or
                                // 30 leaves Ret unchanged.
                                if (PPT == 15)
                                {
                                    if (Term >= 71)
                                        Ret = "64";
                                    else if (Term >= 56)
                                        Ret = "57";
                                    else
                                        Ret = "48";
                                }
                                else if (PPT == 20)
                                {
                                    if (Term >= 86)
                                        Ret = "67";
                                    else if (Term >= 71)
                                        Ret = "59";
                                    else if (Term >= 56)
                                        Ret = "52";
                                    else
                                        Ret = "47";
                                }
                                else if (PPT == 25)
                                {
                                    if (Term >= 86)
                                        Ret = "62";
                                    else if (Term >= 71)
                                        Ret = "53";
                                    else if (Term >= 56)
                                        Ret = "47";
                                    else
                                        Ret = "46";
                                }
                                else if (PPT == 30)
                                {
                                    if (Term >= 86)
                                        Ret = "57";
                                    else if (Term >= 71)
                                        Ret = "47";
                                    else
                                        Ret = "46";
                                }
                                break;
                        }

                        // With a step of 0, GetStepupBonusRate returns the rate unchanged.
                        // Convert.ToInt32 then rounds halves to even, so 42.5 becomes 42 and 43.5
                        // becomes 44, and any other fraction in a column value is rounded away.
                        double BaseBonus = GetStepupBonusRate(Convert.ToDouble(Ret), Term, 0);
                        retData = Convert.ToInt32(BaseBonus);
                        // retData is reassigned on every row, so the returned value comes from the
                        // last flagged row that converted without error.
                        c.MoveToNext();
                    }
                }
                c.Close();
            }
            catch (Exception ex)
            {
                // Control can arrive here part way through the loop, so retData may already hold
                // an earlier row's result, and that value is what gets returned.
                ExceptionMessage = ex.Message;
            }

            return retData;
        }

        /// <summary>
        /// Looks up Rates for plan, age and term, all written as quoted text, and turns its SUM
        /// rate into an amount. The amount is divided by 250 and truncated, then multiplied by the
        /// rate and divided by 100. For Amount 100000 and SUM 12.5 that is 400 × 12.5 / 100 = 50.
        /// Each row with a parseable SUM overwrites the result, so the last such row wins; with
        /// none the result is 0.
        /// </summary>
        public double CalcGuarnteedSum(double Term, double Age, int Plan, double Amount)
        {
            double Ret = 0;
            SqldbQuery = "SELECT * FROM Rates WHERE PLAN = '" + Plan + "' AND AGE = '" + Age + "' AND TERM = '" + Term + "'";
            ICursor c = Sqldb.RawQuery(SqldbQuery, null);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                while (!c.IsAfterLast)
                {
                    if (Double.TryParse(c.GetString(c.GetColumnIndex("SUM")), out double RateRet))
                    {
                        // The cast to long truncates toward zero before the value goes back into
                        // the double field, so 100100 / 250 = 400.4 becomes 400.
                        MonthlyPremium = (long)(Amount / 250);
                        // The product is rounded through decimal with the default to-even midpoint
                        // rule, so 62.5 becomes 62. Converting a NaN or out-of-range double to
                        // decimal throws an OverflowException.
                        Ret = Convert.ToDouble(Math.Round(Convert.ToDecimal((MonthlyPremium * RateRet) / 100), 0));
                    }
                    c.MoveToNext();
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Finds the smallest basic sum whose premium at the looked-up rate reaches the given
        /// premium. It starts from a plan-specific sum and steps up by a plan-specific increment.
        /// Plans other than "813", "826" and "837" start at 0 with a zero step, so the loop is
        /// skipped and 0 is returned.
        /// </summary>
        public double CalculateMaturitySumAssured(string Plan, double Premium, double Age, double Term, double PayingTerm)
        {
            var BasicSum = 0;
            switch (Plan)
            {
                case "813":
                    BasicSum = 60000;
                    break;
                case "826":
                    BasicSum = 60000;
                    break;
                case "837":
                    BasicSum = 100000;
                    break;
            }

            var BasicIncrement = 0;
            switch (Plan)
            {
                case "813":
                    BasicIncrement = 5000;
                    break;
                case "826":
                    BasicIncrement = 5000;
                    break;
                case "837":
                    BasicIncrement = 20000;
                    break;
            }

            double CalculatedPremium = 0;
            // Without a rate row, with a PREMIUM value that does not parse, or without a step, the
            // starting basic sum is returned as is.
            double Ret = BasicSum;

            // Plan is bound, while age, term and paying term are written as quoted text. Only the
            // first matching row's PREMIUM rate is used.
            SqldbQuery = "SELECT * FROM Rates WHERE PLAN = ? AND AGE = '" + Age + "' AND TERM = '" + Term + "' AND PPT = '" + PayingTerm + "'";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Plan });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                if (Double.TryParse(c.GetString(c.GetColumnIndex("PREMIUM")), out double RateRet))
                {
                    // Each pass prices the current sum as rate × sum / 1000, rounded to even, and
                    // adds one step while that price is below the target. For plan "837" with rate
                    // 50 and Premium 6000, 100000 prices at 5000, so the sum becomes 120000. That
                    // sum prices at 6000, which is not below 6000, so the loop ends with 120000. A
                    // Premium of 0 or less skips the loop.
                    while (Premium > CalculatedPremium && BasicIncrement > 0)
                    {
                        CalculatedPremium = Math.Round((RateRet * Ret) / 1000);
                        if (CalculatedPremium < Premium)
                            Ret += BasicIncrement;
                        else
                            break;
                    }
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Reads the SUM rate for plan 199 at the given age and term and scales it per 1000 of
        /// premium. It adds a percentage of the rate that grows with the premium band and the term.
        /// Below 25000 nothing is added, so Premium 20000 with SUM 1100 gives 20000 × 1100 / 1000 =
        /// 22000. With no rate row the result is 0.
        /// </summary>
        public double MaturitySumFor199(double Premium, int PolicyAge, int Term)
        {
            double Ret = 0;
            SqldbQuery = "SELECT * FROM Rates WHERE PLAN = '199' AND AGE = '" + PolicyAge + "' AND TERM = '" + Term + "'";
            ICursor c = Sqldb.RawQuery(SqldbQuery, null);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                if (Premium < 25000)
                {
                    if (Double.TryParse(c.GetString(c.GetColumnIndex("SUM")), out double RateRet))
                    {
                        Ret = Premium * RateRet / 1000;
                    }
                }
                else
                {
                    // The bands are inclusive at both ends and tested in order. A premium of
                    // exactly 50000 therefore takes this band, and exactly 100000 takes the next
                    // one rather than the 100000-and-above band.
                    if (InRange(Premium, 50000, 25000))
                    {
                        if (Double.TryParse(c.GetString(c.GetColumnIndex("SUM")), out double RateRet))
                        {

                            // Terms 5 and 7 have their own loadings, and every other term takes
                            // the default. For Premium 30000, Term 7 and SUM 1100 the result is 30
                            // × (1100 + 41.25) = 34237.5.
                            switch (Term)
                            {
                                case 5:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 3 / 100));
                                    break;
                                case 7:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 3.75 / 100));
                                    break;
                                default:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 4.5 / 100));
                                    break;
                            }
                        }
                    }
                    else if (InRange(Premium, 100000, 50000))
                    {
                        if (Double.TryParse(c.GetString(c.GetColumnIndex("SUM")), out double RateRet))
                        {
                            // Same scheme with higher loadings. Premium 60000, Term 7 and SUM 1100
                            // give 60 × (1100 + 57.75) = 69465.
                            switch (Term)
                            {
                                case 5:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 4 / 100));
                                    break;
                                case 7:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 5.25 / 100));
                                    break;
                                default:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 6.5 / 100));
                                    break;
                            }
                        }
                    }
                    else if (Premium >= 100000)
                    {
                        if (Double.TryParse(c.GetString(c.GetColumnIndex("SUM")), out double RateRet))
                        {
                            // Highest loadings, reached only by premiums above 100000, since
                            // exactly 100000 was taken by the band above.
                            switch (Term)
                            {
                                case 5:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 5.25 / 100));
                                    break;
                                case 7:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 6.75 / 100));
                                    break;
                                default:
                                    Ret = (Premium / 1000) * (RateRet + (RateRet * 8.5 / 100));
                                    break;
                            }
                        }
                    }
                }
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// This overload differs from the other CalcGuarnteedSum only in parameter order, with int
        /// Plan first. It reads PREMIUM rather than SUM and takes a fifth of Amount as the base,
        /// applying the rate per 1000. The last row with a parseable PREMIUM decides TempRet and
        /// TempData.
        /// </summary>
        public double CalcGuarnteedSum(int Plan, double Term, double Age, double Amount)
        {
            SqldbQuery = "SELECT * FROM Rates WHERE PLAN = '" + Plan + "' AND AGE = '" + Age + "' AND TERM = '" + Term + "'";
            double ret;
            ICursor c = Sqldb.RawQuery(SqldbQuery, null);
            c.MoveToFirst();
            double TempRet = 0; double TempData = 0;
            if (c.Count > 0)
            {
                while (!c.IsAfterLast)
                {
                    if (Double.TryParse(c.GetString(c.GetColumnIndex("PREMIUM")), out double RateRet))
                    {
                        TempRet = Amount / 5;
                        TempData = TempRet * RateRet / 1000;
                    }
                    c.MoveToNext();
                }
            }
            c.Close();

            // A base within 50000–99000 gets 1.25% added, and any other base gets 3%. For Amount
            // 300000 and PREMIUM 1000, TempRet is 60000, TempData is 60000, and the result is
            // 60750. With no parseable row both stay 0 and the result is 0.
            if (InRange(TempRet, 99000, 50000))
            {
                ret = Math.Round(TempData + (TempData * 0.0125), 0);
            }
            else
                ret = Math.Round(TempData + (TempData * 0.03), 0);

            return ret;
        }

        /// <summary>
        /// Computes a loyalty amount as Amount times a rate per 1000, with the rate chosen by plan
        /// and term. Most plans carry their rates inline, and plans 165, 174 and 179 read them from
        /// the Loyalty table. Any other plan uses the Rate argument directly, so Amount 200000 with
        /// Rate 45 gives 9000. A term a plan does not list gives 0.
        /// </summary>
        public double CalcLoyality(double Term, double Amount, int Plan, double Rate = 0)
        {
            double Ret = 0;
            switch (Plan)
            {
                case 112:
                    // For plan 112 with Term 15 and Amount 200000 the rate is 250, giving 50000.
                    // Terms below 5 or above 25 give 0.
                    if (Term >= 5 && Term <= 10)
                        Ret = Amount * 75 / 1000;
                    else if (Term == 11)
                        Ret = Amount * 105 / 1000;
                    else if (Term == 12)
                        Ret = Amount * 140 / 1000;
                    else if (Term == 13)
                        Ret = Amount * 175 / 1000;
                    else if (Term == 14)
                        Ret = Amount * 210 / 1000;
                    else if (Term == 15)
                        Ret = Amount * 250 / 1000;
                    else if (Term == 16)
                        Ret = Amount * 345 / 1000;
                    else if (Term == 17)
                        Ret = Amount * 450 / 1000;
                    else if (Term == 18)
                        Ret = Amount * 560 / 1000;
                    else if (Term == 19)
                        Ret = Amount * 680 / 1000;
                    else if (Term == 20)
                        Ret = Amount * 810 / 1000;
                    else if (Term == 21)
                        Ret = Amount * 950 / 1000;
                    else if (Term == 22)
                        Ret = Amount * 1090 / 1000;
                    else if (Term == 23)
                        Ret = Amount * 300 / 1000;
                    else if (Term == 24)
                        Ret = Amount * 250 / 1000;
                    else if (Term == 25)
                        Ret = Amount * 200 / 1000;
                    break;
                case 113:
                    // Only terms 12 to 20 carry a rate for this plan.
                    if (Term == 12)
                        Ret = Amount * 10 / 1000;
                    else if (Term == 13)
                        Ret = Amount * 15 / 1000;
                    else if (Term == 14)
                        Ret = Amount * 20 / 1000;
                    else if (Term == 15)
                        Ret = Amount * 30 / 1000;
                    else if (Term == 16)
                        Ret = Amount * 40 / 1000;
                    else if (Term == 17)
                        Ret = Amount * 50 / 1000;
                    else if (Term == 18)
                        Ret = Amount * 65 / 1000;
                    else if (Term == 19)
                        Ret = Amount * 80 / 1000;
                    else if (Term == 20)
                        Ret = Amount * 100 / 1000;
                    break;
                case 137:
                    Ret = Amount * 45 / 1000;
                    break;
                case 151:
                    // Any term above 4 gets the flat rate, including fractional ones such as 4.5.
                    // Lower terms give 0.
                    if (Term > 4)
                        Ret = Amount * 130 / 1000;
                    break;
                case 154:
                case 155:
                case 156:
                case 157:
                    if (Term > 4)
                        Ret = Amount * 120 / 1000;
                    break;
                case 158:
                    // Term 5 gets 45 and every other term gets 100.
                    if (Term == 5)
                        Ret = Amount * 45 / 1000;
                    else
                        Ret = Amount * 100 / 1000;
                    break;
                case 159:
                    Ret = Amount * 90 / 1000;
                    break;
                case 165:
                    // For this plan the Rate argument is used as a year count, matched against
                    // FROMYEAR–TOYEAR bands, not as a rate.
                    double Year = Rate;
                    double LoyaltyRate = 0;

                    // The first attempt needs a row whose FROMTERM equals the term exactly. If
                    // such rows exist only the year band is checked. When none of them matches the
                    // year, the rate stays 0 and the wider search below is not tried.
                    SqldbQuery = "SELECT * FROM Loyalty WHERE PLAN = '165' and FROMTERM = '" + Term + "'";
                    ICursor d = Sqldb.RawQuery(SqldbQuery, null);
                    d.MoveToFirst();
                    if (d.Count > 0)
                    {
                        while (!d.IsAfterLast)
                        {
                            if (Double.TryParse(d.GetString(d.GetColumnIndex("FROMYEAR")), out double FromYear))
                            {
                                if (Double.TryParse(d.GetString(d.GetColumnIndex("TOYEAR")), out double ToYear))
                                {
                                    if (InRange(Year, ToYear, FromYear))
                                    {
                                        // TryParse writes 0 into LoyaltyRate on bad text, and the
                                        // loop stops at the first matching band either way.
                                        if (Double.TryParse(d.GetString(d.GetColumnIndex("RATEPERTHOSANDS")), out LoyaltyRate))
                                        {

                                        }
                                        break;
                                    }
                                }
                            }
                            d.MoveToNext();
                        }
                    }
                    else
                    {
                        // When no row starts at this term, all plan 165 rows are scanned. The
                        // first row whose term band and year band both contain the inputs supplies
                        // the rate, so for Term 14 and Year 10 a row with terms 12–16 and years
                        // 6–10 qualifies.
                        LoyaltyRate = 0;
                        SqldbQuery = "SELECT * FROM Loyalty WHERE PLAN = '165'";
                        // The empty first cursor is closed before the variable is pointed at the
                        // new query, so only one cursor is left for the final Close.
                        d.Close();
                        d = Sqldb.RawQuery(SqldbQuery, null);
                        d.MoveToFirst();
                        while (!d.IsAfterLast)
                        {
                            if (Double.TryParse(d.GetString(d.GetColumnIndex("FROMTERM")), out double FromTerm))
                            {
                                if (Double.TryParse(d.GetString(d.GetColumnIndex("TOTERM")), out double ToTerm))
                                {
                                    if (InRange(Term, ToTerm, FromTerm))
                                    {
                                        if (Double.TryParse(d.GetString(d.GetColumnIndex("FROMYEAR")), out double FromYear))
                                        {
                                            if (Double.TryParse(d.GetString(d.GetColumnIndex("TOYEAR")), out double ToYear))
                                            {
                                                if (InRange(Year, ToYear, FromYear))
                                                {
                                                    if (Double.TryParse(d.GetString(d.GetColumnIndex("RATEPERTHOSANDS")), out LoyaltyRate))
                                                    {

                                                    }
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            d.MoveToNext();
                        }
                    }
                    d.Close();
                    // With a matched rate of 30 and Amount 500000 the result is 15000. With no
                    // matching band the rate is 0, and so is the result.
                    Ret = Amount * LoyaltyRate / 1000;
                    break;
                case 171:
                    // Term 5 gets 70 and any other term gets 100.
                    if (Term == 5)
                        Ret = Amount * 70 / 1000;
                    else
                        Ret = Amount * 100 / 1000;
                    break;
                case 175:
                    // Term 9 gets 110 and any other term gets 200.
                    if (Term == 9)
                        Ret = Amount * 110 / 1000;
                    else
                        Ret = Amount * 200 / 1000;
                    break;
                case 174:
                case 179:
                    double LoyaltyRate1 = 0;
                    // Only terms 12 and 16 use the table, and every other term gets a flat 150 per
                    // 1000. d is the variable declared in the plan 165 section; all switch
                    // sections share one scope, and it is assigned here before use.
                    if (Term == 12 || Term == 16)
                    {
                        // This lookup has no Count check. An empty cursor reports IsAfterLast at
                        // once, so the loop does not run and the rate stays 0.
                        SqldbQuery = $"SELECT * FROM Loyalty WHERE PLAN = '{Plan}'";
                        d = Sqldb.RawQuery(SqldbQuery, null);
                        d.MoveToFirst();
                        while (!d.IsAfterLast)
                        {
                            if (Double.TryParse(d.GetString(d.GetColumnIndex("FROMTERM")), out double FromTerm))
                            {
                                if (Double.TryParse(d.GetString(d.GetColumnIndex("TOTERM")), out double ToTerm))
                                {
                                    if (InRange(Term, ToTerm, FromTerm))
                                    {
                                        if (Double.TryParse(d.GetString(d.GetColumnIndex("RATEPERTHOSANDS")), out LoyaltyRate1))
                                        {

                                        }
                                        break;
                                    }
                                }
                            }
                            d.MoveToNext();
                        }
                        d.Close();
                        Ret = Amount * LoyaltyRate1 / 1000;
                    }
                    else
                        Ret = Amount * 150 / 1000;
                    break;
                case 841:
                    // Term 16 gets 350, term 20 gets 400, and any other term gets 450.
                    if (Term == 16)
                        Ret = Amount * 350 / 1000;
                    else if (Term == 20)
                        Ret = Amount * 400 / 1000;
                    else
                        Ret = Amount * 450 / 1000;
                    break;
                default:
                    Ret = Amount * Rate / 1000;
                    break;

            }
            return Ret;
        }

        /// <summary>
        /// Adds a step per unit of term to a base bonus, so Bonus 40, Term 20 and StepUp 0.5 give
        /// 40 + 10 = 50. BonusRatePPF passes a step of 0, which returns the bonus unchanged.
        /// </summary>
        public double GetStepupBonusRate(double Bonus, double Term, double StepUp)
        {
            return (Bonus) + (Term * StepUp);
        }

        /// <summary>
        /// Returns a two-element jagged array with the years at index 0 and the benefit values at
        /// index 1. Each is parsed from '|'-separated text, so "5|10|15" becomes {5, 10, 15}. An
        /// empty column or a missing plan leaves that element null. Nothing makes the two arrays
        /// the same length, and a non-integer piece such as "" in "5||10" makes Convert.ToInt32
        /// throw a FormatException.
        /// </summary>
        public int[][] GetSurvivalBenefit(string Plan)
        {
            int[][] Ret = new int[2][];
            SqldbQuery = "SELECT SB_YEAR, SB_BENEFIT FROM PLANS WHERE PLAN_NO = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { Plan });
            c.MoveToFirst();
            if (c.Count > 0)
            {

                string SbYear = c.GetString(0);
                string SbBenefit = c.GetString(1);

                if (!string.IsNullOrEmpty(SbYear))
                {
                    string[] temp = SbYear.Split('|');
                    int[] array = new int[temp.Length];
                    for (int i = 0; i < temp.Length; i++)
                    {
                        array[i] = Convert.ToInt32(temp[i]);
                    }
                    Ret[0] = array;
                }

                if (!string.IsNullOrEmpty(SbBenefit))
                {
                    string[] temp = SbBenefit.Split('|');
                    int[] array = new int[temp.Length];
                    for (int i = 0; i < temp.Length; i++)
                    {
                        array[i] = Convert.ToInt32(temp[i]);
                    }
                    Ret[1] = array;
                }

            }
            c.Close();
            return Ret;
        }

        public bool IsBonusCommissionAvailable(string PlanNo)
        {
            string Ret = "FALSE";
            SqldbQuery = "SELECT BONUSCOMN FROM COMMRATE WHERE PLAN = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { PlanNo });
            // MoveToLast is used, so when COMMRATE holds several rows for the plan, the last one
            // decides. Only the exact upper-case text "TRUE" counts, so "true" gives false, unlike
            // the case-insensitive test in IsPayingTermEqualToPolicyTerm.
            c.MoveToLast();
            if (c.Count > 0)
            {
                Ret = c.GetString(0);
            }
            c.Close();
            return Ret.Equals("TRUE");
        }

        public double ReadCommissionTable(string PlanNo, string Column)
        {
            double Ret = 0;
            SqldbQuery = "SELECT * FROM COMMRATE WHERE PLAN = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { PlanNo });
            c.MoveToLast();
            if (c.Count > 0)
            {
                Ret = Convert.ToDouble(c.GetString(c.GetColumnIndex(Column)));
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// A loan counts as available only when LOANS holds exactly 1. Any other integer, or a
        /// missing plan, gives false.
        /// </summary>
        public bool IsLoanAvailableOnPlan(string PlanNo)
        {
            bool Ret = false;
            SqldbQuery = "SELECT LOANS FROM PLANS WHERE PLAN_NO = ?";
            ICursor d = Sqldb.RawQuery(SqldbQuery, new string[] { PlanNo });
            d.MoveToFirst();
            if (d.Count > 0)
                Ret = d.GetInt(0) == 1;
            d.Close();
            return Ret;
        }

        /// <summary>
        /// Returns the GIB text for an option, term and paying term. Option is bound, and the two
        /// terms are written as quoted text. The string "0" comes back when nothing matches, so
        /// callers get text either way.
        /// </summary>
        public string DhanSanchayGuarnteedIncomeBenefit(string Option, double PolicyTerm, double PayingTerm)
        {
            string Ret = "0";
            SqldbQuery = "SELECT * FROM GIB WHERE OPTION = ? AND TERM = '" + PolicyTerm + "' AND PPT = '" + PayingTerm + "'";
            ICursor d = Sqldb.RawQuery(SqldbQuery, new string[] { Option });
            d.MoveToFirst();
            if (d.Count > 0)
            {
                Ret = d.GetString(d.GetColumnIndex("GIB"));
            }
            d.Close();

            return Ret;
        }

        public string DhanSanchayGuarnteedMaturityBenefitModal(string Option, string Age, double PolicyTerm, double PayingTerm)
        {
            string Ret = "0";
            SqldbQuery = "SELECT * FROM MBM WHERE OPTION = ? AND AGE = ? AND TERM = ? AND PPT = ?";
            // All four filters are bound, with the doubles turned into text through ToString, so a
            // term of 20 is sent as "20".
            string[] param = new string[] { Option, Age, PolicyTerm.ToString(), PayingTerm.ToString() };
            ICursor c = Sqldb.RawQuery(SqldbQuery, param);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                Ret = c.GetString(c.GetColumnIndex("MBM"));
            }
            c.Close();

            return Ret;
        }

        /// <summary>
        /// Option and Age are bound, while the terms are written as quoted text. The method reads
        /// the GTB column and returns "0" when no row matches.
        /// </summary>
        public string DhanSanchayGuarnteedTerminalBenefit(string Option, string Age, double PolicyTerm, double PayingTerm)
        {
            string Ret = "0";
            SqldbQuery = "SELECT * FROM GTB WHERE OPTION = ? AND AGE = ? AND TERM = '" + PolicyTerm + "' AND PPT = '" + PayingTerm + "'";
            ICursor d = Sqldb.RawQuery(SqldbQuery, new string[] { Option, Age });
            d.MoveToFirst();
            if (d.Count > 0)
            {
                Ret = d.GetString(d.GetColumnIndex("GTB"));
            }
            d.Close();

            return Ret;
        }

        public string JeevanUtsavSpecialSurrenderValue(double CurrentYears, double PayingTerm)
        {
            string Ret = "0";
            // The paying term names the column, so PayingTerm 12 reads column T12 at the row whose
            // TERM equals CurrentYears. A paying term with no such column makes SQLite reject the
            // statement, and RawQuery throws.
            string PPT = $"T{PayingTerm}";
            SqldbQuery = "SELECT " + PPT + " FROM SSV871 WHERE TERM = '" + CurrentYears + "'";
            ICursor d = Sqldb.RawQuery(SqldbQuery, null);
            d.MoveToFirst();
            if (d.Count > 0)
            {
                Ret = d.GetString(0);
            }
            d.Close();

            return Ret;
        }

        /// <summary>
        /// Keyed on CurrentYears, term and paying term, all written as quoted text. The value is
        /// read from the GTB column of SSV865, or "0" when no row matches.
        /// </summary>
        public string DhanSanchaySpecialSurrenderValue(double CurrentYears, double Term, double PayingTerm)
        {
            string Ret = "0";
            SqldbQuery = "SELECT * FROM SSV865 WHERE YEARS = '" + CurrentYears + "' AND TERM = '" + Term + "' AND PPT = '" + PayingTerm + "'";
            ICursor d = Sqldb.RawQuery(SqldbQuery, null);
            d.MoveToFirst();
            if (d.Count > 0)
            {
                Ret = d.GetString(d.GetColumnIndex("GTB"));
            }
            d.Close();

            return Ret;
        }

        /// <summary>
        /// Options "A" and "B" share the rows keyed "A,B". "C" and anything else, including null,
        /// use "C,D". Among rows for that key and paying term, the first whose FROM–TO band
        /// contains the premium supplies RATE, and "0" is returned when none does.
        /// </summary>
        public string DhanSanchayIncentives(string Option, double PayingTerm, double Premium)
        {
            string Ret = "0";
            switch (Option)
            {
                case "A":
                    Option = "A,B";
                    break;
                case "B":
                    Option = "A,B";
                    break;
                case "C":
                    Option = "C,D";
                    break;
                default:
                    Option = "C,D";
                    break;
            }
            SqldbQuery = "SELECT * FROM INCENTIVES WHERE OPTION = '" + Option + "' AND PPT = '" + PayingTerm + "'";
            ICursor d = Sqldb.RawQuery(SqldbQuery, null);
            d.MoveToFirst();
            if (d.Count > 0)
            {
                while (!d.IsAfterLast)
                {
                    // FROM and TO are read from the cursor by name only. The band test is
                    // inclusive, so a premium equal to TO still matches.
                    double start = d.GetDouble(d.GetColumnIndex("FROM"));
                    double end = d.GetDouble(d.GetColumnIndex("TO"));
                    if (InRange(Premium, end, start))
                    {
                        Ret = d.GetString(d.GetColumnIndex("RATE"));
                        break;
                    }
                    d.MoveToNext();
                }
            }
            d.Close();

            return Ret;
        }

        public bool IsPayingTermEqualToPolicyTerm(string PlanNo)
        {
            bool Ret = false;
            SqldbQuery = "SELECT TERM_PPT FROM PLANS WHERE PLAN_NO = ?";
            ICursor c = Sqldb.RawQuery(SqldbQuery, new string[] { PlanNo });
            c.MoveToFirst();
            if (c.Count > 0)
            {
                // TERM_PPT is compared with "TRUE" ignoring case. A missing plan gives false.
                Ret = c.GetString(0).Equals("TRUE", StringComparison.OrdinalIgnoreCase);
            }
            c.Close();
            return Ret;
        }

        /// <summary>
        /// Derives the paying term text for a policy term. Plan "159" uses fixed arithmetic, 18 −
        /// (26 − PolicyTerm), so PolicyTerm "20" gives 6 and then "12". Other plans are driven by
        /// flagged rows in PAYING_TERMS_BY_POLICY_TERMS, and with no row the policy term itself is
        /// returned.
        /// </summary>
        public string GetPremiumPayingTermByPolicyTerm(string PolicyPlan, string PolicyTerm)
        {
            var Ret = PolicyTerm;
            if (PolicyPlan.Equals("159"))
            {
                double PPT = 26;
                double ApriMinAge = 18;
                // Both steps go through Evaluate, so a non-numeric PolicyTerm becomes NaN and the
                // returned text is NaN formatted as a string.
                double ExP = Evaluate($"{PPT} - {PolicyTerm}");
                Ret = $"{Evaluate($"{ApriMinAge} - {ExP}")}";
            }
            else
            {
                // PolicyPlan is written unquoted, so it must be numeric text for the comparison
                // with PLANNO to be valid SQL.
                SqldbQuery = "SELECT * FROM PAYING_TERMS_BY_POLICY_TERMS WHERE PLANNO = " + PolicyPlan + " AND FLAG = 1";
                ICursor c = Sqldb.RawQuery(SqldbQuery, null);
                c.MoveToFirst();
                if (c.Count > 0)
                {
                    // Every row first overwrites Ret with its PAYINGTERM. A row without COLUMNS
                    // stops the scan when its POLICYTERM is "0", which matches any term, or when
                    // it equals PolicyTerm. A row with COLUMNS instead evaluates an expression and
                    // the scan continues. With no break, the last row's value stands.
                    while (!c.IsAfterLast)
                    {
                        var Term = c.GetString(c.GetColumnIndex("POLICYTERM"));
                        Ret = c.GetString(c.GetColumnIndex("PAYINGTERM"));
                        var Columns = c.GetString(c.GetColumnIndex("COLUMNS"));
                        if (string.IsNullOrEmpty(Columns))
                        {
                            if (Term.Equals("0") || Term.Equals(PolicyTerm))
                                break;
                        }
                        else
                        {
                            var Operator = c.GetString(c.GetColumnIndex("OPERATORS"));
                            var Value = c.GetString(c.GetColumnIndex("VALUES"));
                            // The parts are joined with no spaces, so PolicyTerm "25", operator
                            // "-" and value "5" make "25-5". Evaluate turns that into 20, and Ret
                            // becomes "20"; a failed evaluation gives "0".
                            var Expression = PolicyTerm + Operator + Value;
                            double Sum = Evaluate(Expression);
                            Ret = double.IsNaN(Sum) ? "0" : $"{Sum}";
                        }
                        c.MoveToNext();
                    }
                }
                c.Close();
            }
            
            return Ret;
        }

        /// <summary>
        /// Computes a numeric expression with DataTable.Compute, which accepts DataColumn
        /// expression syntax such as "26 - 20". The empty filter means no rows are selected
        /// against. Any parse or conversion failure is written to the console and returned as NaN
        /// instead of thrown, so callers must test with double.IsNaN.
        /// </summary>
        public double Evaluate(string expression)
        {
            DataTable table = new DataTable();
            try
            {
                var result = table.Compute(expression, "");
                return Convert.ToDouble(result);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Invalid Expression: {0}", ex.Message);
                return double.NaN;
            }
        }

        /// <summary>
        /// Finds a late fee rebate row whose premium band contains BasicPremium, inclusive through
        /// BETWEEN, and whose EXCLUDEDPLAN does not list the plan at the start or in the middle.
        /// Only the first qualifying row is read. Without VerifyDate that row is accepted as it is.
        /// Each path that finds nothing usable returns an object with HasData false and no rebate
        /// values set.
        /// </summary>
        public RevivalCampaign GetRevivalCampaign(string PlanNo, double BasicPremium, bool VerifyDate = false)
        {
            SqldbQuery = "SELECT * " +
                            "FROM LATEFEEREBATE " +
                            "WHERE " + BasicPremium + " BETWEEN MINPREMIUM AND MAXPREMIUM " +
                            "AND (EXCLUDEDPLAN NOT LIKE ? AND EXCLUDEDPLAN NOT LIKE ?)";
            // With PlanNo "48" the patterns are "48,%" and "%,48,%". An EXCLUDEDPLAN of "48,90" or
            // "14,48,90" therefore rules the campaign out for that plan.
            string[] param = new string[] { PlanNo + ",%", "%," + PlanNo + ",%" };
            RevivalCampaign returnVal;
            ICursor c = Sqldb.RawQuery(SqldbQuery, param);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                if (VerifyDate)
                {
                    // VALIDTILL must be text in yyyy-MM-dd form. Anything else, including NULL,
                    // fails TryParseExact and gives HasData false.
                    string checkExpiryDate = c.GetString(c.GetColumnIndex("VALIDTILL"));
                    if (DateTime.TryParseExact(checkExpiryDate,
                                                "yyyy'-'MM'-'dd",
                                                CultureInfo.InvariantCulture,
                                                DateTimeStyles.None,
                                                out DateTime parsedCheckedDate))
                    {
                        // Today is formatted and parsed back with the same pattern. This gives a
                        // date with no time part, in the same form as the parsed VALIDTILL.
                        if (DateTime.TryParseExact(DateTime.Today.Date.ToString("yyyy'-'MM'-'dd"),
                                                    "yyyy'-'MM'-'dd",
                                                    CultureInfo.InvariantCulture,
                                                    DateTimeStyles.None,
                                                    out DateTime todayDate))
                        {
                            // The comparison is strict, so on the VALIDTILL day itself the
                            // campaign already counts as over and HasData is false.
                            if (todayDate < parsedCheckedDate)
                            {
                                returnVal = new RevivalCampaign
                                {
                                    HasData = true,
                                    RebatePercentage = c.GetDouble(c.GetColumnIndex("LATEFEEREBATE")),
                                    MaxRebateAmount = c.GetDouble(c.GetColumnIndex("MAXAMOUNT")),
                                    IsValidForFirstYearLapsationOnly = c.GetInt(c.GetColumnIndex("FIRSTYEAR")) == 1
                                };
                            }
                            else
                            {
                                returnVal = new RevivalCampaign
                                {
                                    HasData = false
                                };
                            }
                        }
                        else
                        {
                            returnVal = new RevivalCampaign
                            {
                                HasData = false
                            };
                        }
                    }
                    else
                    {
                        returnVal = new RevivalCampaign
                        {
                            HasData = false
                        };
                    }
                }
                else
                {
                    returnVal = new RevivalCampaign
                    {
                        HasData = true,
                        RebatePercentage = c.GetDouble(c.GetColumnIndex("LATEFEEREBATE")),
                        MaxRebateAmount = c.GetDouble(c.GetColumnIndex("MAXAMOUNT")),
                        IsValidForFirstYearLapsationOnly = c.GetInt(c.GetColumnIndex("FIRSTYEAR")) == 1
                    };
                }
            }
            else
            {
                returnVal = new RevivalCampaign
                {
                    HasData = false
                };
            }
            c.Close();
            return returnVal;
        }

        /// <summary>
        /// All four filters are bound, with the numbers sent as their ToString text, so PolicySum
        /// 500000 goes in as "500000". GRATE from the first row is read as an integer and widened
        /// to double, so no fractional part is kept. No row gives 0.
        /// </summary>
        public double GetGuaranteedBonusRate(string PolicyPlan, double PolicyPayingTerm, double PolicySum, int SurvivalOption)
        {
            double Ret = 0;
            SqldbQuery = "SELECT * FROM GUARANTEEDBONUS WHERE PLAN = ? AND PPT = ? AND ? BETWEEN MINSA AND MAXSA AND OPTIONS = ?";
            string[] param = new string[] { PolicyPlan, PolicyPayingTerm.ToString(), PolicySum.ToString(), SurvivalOption.ToString() };
            ICursor c = Sqldb.RawQuery(SqldbQuery, param);
            c.MoveToFirst();
            if (c.Count > 0)
            {
                Ret = c.GetInt(c.GetColumnIndex("GRATE"));
            }
            c.Close();
            return Ret;
        }

    }
}
