/*
 * Computes life-insurance policy figures from one PolicyData record and rate tables read through a
 * DatabaseHelper over an SQLite file: maturity, loan and surrender, revival dues, survival-benefit
 * schedules, agent commission, annuity dates, premiums paid, tax rates, paying term and risk
 * cover. A caller sets the calculation type, then the policy data, supplies either an open
 * database or a file path, and calls Calculate. Calculate checks that state and dispatches to one
 * private calculation method. Each method reads the shared PolicyData and may write derived dates
 * back into it. It then puts its figures into a new ResultIntent and reports through the success
 * or failure listener passed to the constructor, also setting IsError and ExceptionMessage and,
 * when a log path is set, appending failures to a text file.
 */
using Java.Interop;
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Database;
using Android.Views;
using Android.Widget;
using Android.Icu.Text;
using Android.Database.Sqlite;
using System.Globalization;
using System.ComponentModel;
using System.Collections.Generic;
using CommonFunction;

namespace CommonFunctions
{
    /// <summary>
    /// One instance holds the inputs, the database wrapper and the last result. SurrenderAmount,
    /// LoanVal, TotalBonus, Counts and TotalAmount are instance fields rather than locals, so a
    /// value left by an earlier calculation on the same instance stays there until a later run
    /// overwrites it. Reuse an instance only with that in mind.
    /// </summary>
    public class CommonFunctions
    {
        /// <summary>
        /// Calculate treats 0, the default before SetCalculationType runs, as unset and refuses to
        /// run. After that check, the dispatch switch needs an exact enum member: any other nonzero
        /// value reaches its default branch.
        /// </summary>
        public CalculationType ICalculationType;
        /// <summary>
        /// Holds the caller's own PolicyData object, not a copy, because PolicyData is a class.
        /// Several calculations write derived values back into it, such as PremiumEndDate,
        /// PolicyNextDue, PolicyMode, DABSumAssured and TRSumAssured. The caller therefore sees
        /// those changes, and a second calculation on the same object starts from the changed
        /// values.
        /// </summary>
        private PolicyData IPolicyData;
        /// <summary>
        /// Rebuilt from IDatabaseLockers on every successful pass through Calculate's checks. Every
        /// private calculation method reads its tables through it, so those methods may only run
        /// after that assignment.
        /// </summary>
        private DatabaseHelper IHelper;
        /// <summary>
        /// Either listener may be null. Every call site checks for null before invoking, so with no
        /// listeners the outcome is visible only through ResultIntent, IsError and
        /// ExceptionMessage.
        /// </summary>
        private readonly IOnCalcualtionSuccess CalcualtionSuccess;
        private readonly IOnCalculationFailed CalculationFailed;
        /// <summary>
        /// Set on every failure path but never cleared on success, so after a success it can still
        /// hold the text of an earlier failure; read IsError first.
        /// </summary>
        public string ExceptionMessage;
        /// <summary>
        /// Each successful calculation replaces it with a new Intent. Most failure paths leave the
        /// previous Intent in place, so its contents are meaningful only when IsError is false.
        /// </summary>
        public Intent ResultIntent;
        /// <summary>
        /// When null or empty, LogError returns without writing anything, so logging is off until
        /// SetErrorLogPath is called.
        /// </summary>
        private string ErrorLogFilePath;
        /// <summary>
        /// Fallback used by ResetDatabaseConnection. It is used when no open connection was
        /// supplied, or when the supplied one is later cleared. The bundled asset is copied to this
        /// path if the file is missing, and the file is then opened.
        /// </summary>
        private string DBFilePath;
        /// <summary>
        /// Wraps the SQLiteDatabase that DatabaseHelper is built from. Its PropertyChanged event
        /// lets this class notice the connection being cleared.
        /// </summary>
        private DatabaseLockers IDatabaseLockers;
        /// <summary>
        /// Defaults to MaturityAmount, so SetMaturityCalculationType is optional. Within the
        /// calculations, only plan 865 in CalculateMaturity reads it directly.
        /// </summary>
        public MaturityType IMaturityType = MaturityType.MaturityAmount;
        /// <summary>
        /// These exact strings are compared with IHelper.PlanTypeName results. Unit-linked plans
        /// get a zero revival interest rate, and with term plans they are refused for loan and
        /// surrender. Annuity plans are refused for maturity.
        /// </summary>
        private readonly string UnitLinked = "Unit Linked";
        private readonly string TermInsurance = "Term Insurance";
        private readonly string AnnuityType = "Annuity Type";
        /// <summary>
        /// Name of the asset copied to DBFilePath when that file does not yet exist.
        /// </summary>
        private readonly string DALRIRIOExtraDb = "bmaextra.s3db";

        /// <summary>
        /// Shared result fields. CalculateLoanAndSurrender reads and writes them, and plan 871's
        /// surrender reuses TotalAmount from the accrued-bonus loop earlier in the same method.
        /// CalculateMaturity declares a local TotalAmount that hides the field.
        /// </summary>
        double SurrenderAmount = 0, LoanVal = 0, TotalBonus = 0, Counts = 0, TotalAmount = 0;
        /// <summary>
        /// Reset at the start of Calculate and set by any failure path. Successful paths set it
        /// false again only in CalculateCommission.
        /// </summary>
        public bool IsError = false;

        /// <summary>
        /// Stores both listeners as given and initialises nothing else. The type, policy data and
        /// database must all be supplied through the setters before Calculate.
        /// </summary>
        public CommonFunctions(IOnCalcualtionSuccess CalcualtionSuccess, IOnCalculationFailed CalculationFailed)
        {
            this.CalcualtionSuccess = CalcualtionSuccess;
            this.CalculationFailed = CalculationFailed;
        }

        /* IMPORTANT : SetCalculationType(CalculationType Type) must be first execuated method 
         * Calculated Values will be returned in ResultIntent
         */
        public void SetCalculationType(CalculationType Type) => this.ICalculationType = Type;

        /* Maturity Is Calculated As MaturityAmount Unless MaturitySumAssured Is Set Here
         */
        public void SetMaturityCalculationType(MaturityType Type) => this.IMaturityType = Type;

        /* IMPORTANT : SetPolicyData(new PolicyData{}) must be second execuated method 
         * Calculated Values will be returned in ResultIntent
         */
        public void SetPolicyData(PolicyData Data) => IPolicyData = Data;

        /* Calculated Values will be returned in ResultIntent
         */
        public void SetDatabaseConnection(SQLiteDatabase Sqldb)
        {
            // Wraps the supplied connection and subscribes to the wrapper's change events. If the
            // wrapper's database is later cleared while a file path is known, the connection is
            // reopened from DBFilePath and Calculate reruns automatically.
            IDatabaseLockers = new DatabaseLockers { ISQLiteDatabase = Sqldb };
            IDatabaseLockers.PropertyChanged += IDatabaseLockers_PropertyChanged;
        }

        /// <summary>
        /// Runs on any property change of the locker but acts only when the connection has become
        /// null and a file path exists. Otherwise the notification is ignored.
        /// </summary>
        private void IDatabaseLockers_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IDatabaseLockers.ISQLiteDatabase == null && !string.IsNullOrEmpty(DBFilePath))
            {
                // Reopens the connection and reruns the last requested calculation, so listeners
                // receive a second result for the same inputs.
                ResetDatabaseConnection();
                // Unsubscribes after the first reopen, so a second loss of connection is not
                // recovered this way. A locker created inside ResetDatabaseConnection is never
                // subscribed at all.
                IDatabaseLockers.PropertyChanged -= IDatabaseLockers_PropertyChanged;
            }
        }
        /// <summary>
        /// Makes sure the database file exists at DBFilePath, opens it and immediately calls
        /// Calculate again. When called from Calculate, that rerun finds a connection and reaches
        /// the dispatch switch instead of coming back here. Any exception, such as a missing asset,
        /// an unwritable path or an open failure, sets IsError, logs and reports through
        /// OnCalculationFailed.
        /// </summary>
        private void ResetDatabaseConnection()
        {
            try
            {
                // The asset is copied only when no file is present; an existing file at DBFilePath
                // is opened as it is.
                if (!System.IO.File.Exists(DBFilePath))
                {
                    // The asset stream is copied byte for byte into a newly created file; both
                    // streams are disposed before the open below so the file is complete and
                    // unlocked.
                    using (var assetStream = Application.Context.Assets.Open(DALRIRIOExtraDb))
                    {
                        using (var fileStream = System.IO.File.Create(DBFilePath))
                        {
                            assetStream.CopyTo(fileStream);
                        }
                    }
                }
                // A locker created here has no PropertyChanged subscription, unlike the one
                // SetDatabaseConnection creates.
                if (IDatabaseLockers == null)
                    IDatabaseLockers = new DatabaseLockers();
                // Flag 0 is OPEN_READWRITE without CREATE_IF_NECESSARY. The open therefore needs
                // the file to exist already, which the copy above ensures.
                IDatabaseLockers.ISQLiteDatabase = SQLiteDatabase.OpenDatabase(DBFilePath, null, 0);
                // Reruns the full checks. The connection is now set, so this pass goes on to the
                // dispatch switch.
                Calculate();
            }
            catch (Exception Exx)
            {
                // Failure here is reported the same way as calculation failures; the empty JSON
                // argument means no policy data is logged.
                IsError = true;
                ExceptionMessage = Exx.Message;
                LogError("ResetDatabaseConnection", "", Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Both overloads are always called with the instance's own current value, so (x &amp; x)
        /// != 0 reduces to "x is not 0". An unset value fails, while any nonzero value passes, even
        /// one outside the enum.
        /// </summary>
        private bool EnumValidation(CommonFunctions IClass, CalculationType IEnum) => (IClass.ICalculationType & IEnum) != 0;
        private bool EnumValidation(CommonFunctions IClass, MaturityType IEnum) => (IClass.IMaturityType & IEnum) != 0;

        /* Set Error Log Path To Save Error Log
         */
        public void SetErrorLogPath(string ErrorLogFilePath)
        {
            // Only stores the path; the file is created on the first logged error.
            this.ErrorLogFilePath = ErrorLogFilePath;
        }

        /* If You Fail To Provide Database Connection Using SetDatabaseConnection(SQLiteDatabase Sqldb)
         * You Can Provide File Path Of BMAEXTRA.S3DB
         */
        public void SetDBFilePath(string DBFilePath)
        {
            // Used only when no open connection is available at Calculate time or when the
            // supplied connection is cleared later.
            this.DBFilePath = DBFilePath;
        }

        /*  Execute This Method To Start Calcualtion
         *    Calculated Values Will Be Returned In ResultIntent
         *  Before Calling This Method Make Sure Following Methods Are Called :
         *    SetCalculationType(CalculationType Type)
         *    SetPolicyData(PolicyData Data)
         *  Also Make Sure You Have A Valid Database Connection Or Pass Valid File Path Using
         *    SetDatabaseConnection(SQLiteDatabase Sqldb) Or SetDBFilePath(string DBFilePath)
         *  Success Is Reported Through OnCalcualtionSuccess With The Calculation Type And ResultIntent,
         *  Failure Through OnCalculationFailed With The Error Message
         */
        public void Calculate()
        {
            // Cleared first so IsError reflects only this run. The checks below run in this order
            // and stop at the first missing input, each logging and reporting its own message.
            IsError = false;
            // Fires when SetCalculationType was never called, because ICalculationType is then 0.
            if (!EnumValidation(this, ICalculationType))
            {
                IsError = true;
                ExceptionMessage = "Please Provide Calculation Type Using 'SetCalculationType(CalculationType Type)'.";
                LogError("CalculationType", "", ExceptionMessage);
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }

            else if (!EnumValidation(this, IMaturityType))
            {
                // Reachable only when IMaturityType is 0, since the field defaults to
                // MaturityAmount and EnumValidation fails only on 0.
                IsError = true;
                ExceptionMessage = "Please Provide Maturity Calculation Type Using 'SetMaturityCalculationType(MaturityType Type)'.";
                LogError("MaturityType", "", ExceptionMessage);
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }


            else if (IPolicyData == null)
            {
                // SetPolicyData was never called or was given null.
                IsError = true;
                ExceptionMessage = "Please Provide Calculation Data Using 'SetPolicyData(PolicyData Data)'.";
                LogError("PolicyData", "", ExceptionMessage);
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }

            /* Check If We Got SQLDB
             * If Not Try To Build A New Connection Using Provided File Path
             */
            else if (IDatabaseLockers == null || IDatabaseLockers.ISQLiteDatabase == null)
            {
                // With a path, ResetDatabaseConnection opens the file and calls Calculate again.
                // That nested run passes this check, and its outcome is what the listeners
                // receive.
                if (!string.IsNullOrEmpty(DBFilePath))
                {
                    ResetDatabaseConnection();
                }
                else
                {
                    // Neither an open connection nor a file path is available, so no calculation
                    // can read its tables.
                    IsError = true;
                    ExceptionMessage = "Pass A Valid Database Connection For 'BMAEXTRA.S3DB' File Using SetDatabaseConnection(SQLiteDatabase Sqldb) \n" +
                        "Or Provide A Valid Path for The Same File Using SetDBFilePath(string DBFilePath).";

                    LogError("SQLiteDatabase", "", ExceptionMessage);
                    if (CalculationFailed != null)
                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                }
            }

            else
            {
                // A new helper for every run, so a connection replaced since the last call is
                // picked up.
                IHelper = new DatabaseHelper(IDatabaseLockers);
                // Each case calls exactly one private calculation, which reports its own success
                // or failure through the listeners.
                switch (ICalculationType)
                {
                    case CalculationType.LoanSurrender:
                        CalculateLoanAndSurrender();
                        break;


                    case CalculationType.Maturity:
                        CalculateMaturity();
                        break;


                    case CalculationType.Revival:
                        CalculateRevival();
                        break;


                    case CalculationType.SurvaivalBenefit:
                        CalculateSurvivalBenefit();
                        break;


                    case CalculationType.CommissionBenefit:
                        CalculateCommission();
                        break;

                    case CalculationType.Annuity:
                        CalculateAnnuity();
                        break;


                    case CalculationType.PayingTermByPolicyTerm:
                        CalculatePayingTermByPolicyTerm();
                        break;


                    case CalculationType.TotalPremiumPaid:
                        CalculateTotalPremiumPaid();
                        break;

                    case CalculationType.GoodsAndServiceTax:
                        CalculateGoodsAndServiceTax();
                        break;

                    case CalculationType.RiskCover:
                        CalculateRiskCover();
                        break;


                    // Accepted but does nothing here: neither listener is called and ResultIntent
                    // keeps its previous value.
                    case CalculationType.ExportAgencyDataToJson:
                        break;

                    // Reached by any nonzero value that is not one of the listed members. For
                    // example, (CalculationType)12 passes EnumValidation but lands here.
                    default:
                        IsError = true;
                        ExceptionMessage = "Method Not Supported.";
                        if (CalculationFailed != null)
                            CalculationFailed.OnCalculationFailed(ExceptionMessage);
                        break;
                }
            }
        }

        /// <summary>
        /// Looks up the plan's tax string, expected as two numbers separated by '/': the first-year
        /// rate, then the later-year rate. For example, "5/2.5" gives FirstYearTax 5 and
        /// SecondYearTax 2.5, and a null or empty result reports both as 0. This method has no
        /// try/catch, so a value without '/' or with a non-numeric part throws out of Calculate to
        /// its caller instead of reaching OnCalculationFailed.
        /// </summary>
        private void CalculateGoodsAndServiceTax()
        {
            PolicyData IOcr = IPolicyData;
            string PolicyPlan = IOcr.PolicyPlan;
            string TaxData = IHelper.GoodsAndServiceTax(PolicyPlan);
            double FirstYearTax = 0;
            double SecondYearTax = 0;
            if (!string.IsNullOrEmpty(TaxData))
            {
                // Only the first two parts are read; extra '/'-separated parts are ignored.
                string[] TaxDatas = TaxData.Split('/');
                FirstYearTax = Convert.ToDouble(TaxDatas[0]);
                SecondYearTax = Convert.ToDouble(TaxDatas[1]);
            }

            // Rates go out as double extras, not strings, unlike most other calculations here.
            ResultIntent = new Intent();
            ResultIntent.PutExtra("FirstYearTax", FirstYearTax);
            ResultIntent.PutExtra("SecondYearTax", SecondYearTax);

            if (CalcualtionSuccess != null)
                CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
        }

        /// <summary>
        /// Estimates the total premium paid so far, tax included, by counting due dates from
        /// commencement up to next due and pricing them by mode. The first policy year uses the
        /// first-year tax rate and later years the second-year rate. A missing or placeholder next
        /// due is replaced with commencement plus paying term, so the whole paying term is counted.
        /// </summary>
        private void CalculateTotalPremiumPaid()
        {
            try
            {
                PolicyData IOcr = IPolicyData;
                string PolicyPlan = IOcr.PolicyPlan;
                string PolicyMode = FixPaymentMode(IOcr.PolicyMode);
                double PolicyPremium = IOcr.PolicyBasicPremium;
                DateTime CalenderDate;
                // Either date format is accepted; the round trip through dd/MM/yyyy only strips
                // the time part. If neither parses, CalenderDate keeps DateTime.MinValue, which
                // TryParseExact assigns on failure.
                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalenderDate))
                    CalenderDate = DateTime.ParseExact(CalenderDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                else if (DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalenderDate))
                    CalenderDate = DateTime.ParseExact(CalenderDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // The placeholders are compared exactly. A null PolicyNextDue matches none of them
                // and stays null, so it is not replaced.
                string[] PremiumsDone = { "", "All Premiums Paid", "00/00/0000", "00-00-0000", "0000-00-00", "0000/00/00" };
                PremiumsDone = Array.FindAll(PremiumsDone, x => x.Equals(IOcr.PolicyNextDue));
                if (PremiumsDone.Length > 0)
                {
                    // Writes back into the caller's PolicyData, so later calculations on the same
                    // object see the filled-in date. Example: commencement 2015-03-10 and paying
                    // term 10 give 2025-03-10.
                    IOcr.PolicyNextDue = CalenderDate.AddYears((int)IOcr.PolicyPayingTerm)
                        .ToString("yyyy'-'MM'-'dd");
                }


                DateTime NextDue;
                // An unparsable next due leaves NextDue at DateTime.MinValue. TotalMonths then
                // becomes a large negative number, and only the yearly branch still returns one
                // payment.
                if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                    NextDue = DateTime.ParseExact(NextDue.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                    NextDue = DateTime.ParseExact(NextDue.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                string TaxData = IHelper.GoodsAndServiceTax(PolicyPlan);
                double FirstYearTax = 0;
                double SecondYearTax = 0;
                if (!string.IsNullOrEmpty(TaxData))
                {
                    string[] TaxDatas = TaxData.Split('/');
                    FirstYearTax = Convert.ToDouble(TaxDatas[0]);
                    SecondYearTax = Convert.ToDouble(TaxDatas[1]);
                }

                // Counts calendar months only and ignores days. Example: 2015-03-10 to 2020-03-10
                // gives 5 × 12 + 0 = 60 months, and 2015-03-28 to 2015-04-01 already counts as 1
                // month.
                int TotalMonths = (NextDue.Month - CalenderDate.Month) + 12 * (NextDue.Year - CalenderDate.Year);

                double TotalPremium = 0;
                // Mode is the first letter of PolicyMode. Anything other than S, Y, Q or H,
                // monthly codes included, is priced as monthly.
                switch (PolicyMode)
                {
                    // Single premium is one payment at the first-year rate, whatever the dates.
                    case "S":
                        TotalPremium = PolicyPremium + (PolicyPremium * FirstYearTax / 100);
                        break;

                    case "Y":
                        TotalPremium = CalculateYearlyPremium(TotalMonths, PolicyPremium, FirstYearTax, SecondYearTax);
                        break;

                    case "Q":
                        TotalPremium = CalculateQuarterlyPremium(TotalMonths, PolicyPremium, FirstYearTax, SecondYearTax);
                        break;

                    case "H":
                        TotalPremium = CalculateHalfYearlyPremium(TotalMonths, PolicyPremium, FirstYearTax, SecondYearTax);
                        break;

                    default:
                        TotalPremium = CalculateMonthlyPremium(TotalMonths, PolicyPremium, FirstYearTax, SecondYearTax);
                        break;
                }

                ResultIntent = new Intent();
                // Rounded to two decimals and sent as a string, as most figures from this class
                // are.
                ResultIntent.PutExtra("TotalPremiumPaid", Math.Round(TotalPremium, 2).ToString());

                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;

                // The whole PolicyData is serialised into the log, including any values written
                // back into it before the failure.
                LogError("CalculateTotalPremiumPaid", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Counts whole years in the month span. The first payment always carries the first-year
        /// tax, even for a span under 12 months, and each further year carries the second-year tax.
        /// Example: 60 months, premium 1000, taxes 5 and 2.5 give 1050 + 4 × 1025 = 5150.
        /// </summary>
        private double CalculateYearlyPremium(int NumberOfMonths, double BasicPremiumAmount, double FirstYearTax, double SecondYearTax)
        {
            double Total = 0;

            // Integer division drops a partial year, so 65 months still gives 5 payments.
            int NumberOfYears = NumberOfMonths / 12; //--- No Of Payments

            Total += (BasicPremiumAmount + BasicPremiumAmount * FirstYearTax / 100);

            for (int i = 1; i < NumberOfYears; i++)
            {
                Total += (BasicPremiumAmount + BasicPremiumAmount * SecondYearTax / 100);
            }

            return Total;
        }

        /// <summary>
        /// Unlike the yearly version, a span shorter than one interval gives 0. Example: 30 months
        /// give 5 payments, 2 at the first-year rate and 3 at the second-year rate.
        /// </summary>
        private double CalculateHalfYearlyPremium(int NumberOfMonths, double BasicPremiumAmount, double FirstYearTax, double SecondYearTax)
        {
            int PaymentsPerYear = 2;
            double Total = 0;
            // Count of half-yearly payments. The first 2 carry the first-year tax and the rest
            // carry the second-year tax.
            int NumberOfPayments = NumberOfMonths / 6; //--- No Of Payments

            for (int i = 0; i < NumberOfPayments && i < PaymentsPerYear; i++)
            {
                Total += (BasicPremiumAmount + BasicPremiumAmount * FirstYearTax / 100);
            }
            // Starts at the first payment of the second year, so for fewer than 3 payments this
            // loop adds nothing.
            for (int i = PaymentsPerYear; i < NumberOfPayments; i++)
            {
                Total += (BasicPremiumAmount + BasicPremiumAmount * SecondYearTax / 100);
            }
            return Total;
        }

        /// <summary>
        /// Same pattern as the half-yearly version, with 4 payments in the first year. Example: 24
        /// months give 8 payments, 4 at each rate; 2 months give 0.
        /// </summary>
        private double CalculateQuarterlyPremium(int NumberOfMonths, double BasicPremiumAmount, double FirstYearTax, double SecondYearTax)
        {
            int PaymentsPerYear = 4;
            double Total = 0;
            int NumberOfPayments = NumberOfMonths / 3; //--- No Of Payments

            for (int i = 0; i < NumberOfPayments && i < PaymentsPerYear; i++)
            {
                Total += (BasicPremiumAmount + BasicPremiumAmount * FirstYearTax / 100);
            }
            for (int i = PaymentsPerYear; i < NumberOfPayments; i++)
            {
                Total += (BasicPremiumAmount + BasicPremiumAmount * SecondYearTax / 100);
            }
            return Total;
        }

        /// <summary>
        /// Each month is one payment. The first 12 carry first-year tax and any beyond 12 carry
        /// second-year tax; a zero or negative span gives 0.
        /// </summary>
        private double CalculateMonthlyPremium(int NumberOfMonths, double BasicPremiumAmount, double FirstYearTax, double SecondYearTax)
        {
            double Total = 0;
            int TotalMonts = 12;
            // Math.Min keeps the first loop to at most 12 first-year payments; the second loop
            // starts where it stops.
            for (int i = 0; i < Math.Min(NumberOfMonths, TotalMonts); i++)
            {
                Total += (BasicPremiumAmount + BasicPremiumAmount * FirstYearTax / 100);
            }
            for (int i = TotalMonts; i < NumberOfMonths; i++)
            {
                Total += (BasicPremiumAmount + BasicPremiumAmount * SecondYearTax / 100);
            }
            return Total;
        }

        /*  Calculate The PayingTerm By PolicyTerm
         */
        private void CalculatePayingTermByPolicyTerm()
        {
            // Three outcomes in priority order. Single-premium mode pays once. Plans the helper
            // marks as paying for the full term return the policy term. All other plans are looked
            // up by plan and term. Each success Intent carries the plan, the term as text and the
            // paying term as text.
            try
            {
                PolicyData Data = IPolicyData;
                string Term;

                // Compares the raw PolicyMode, not FixPaymentMode's first letter, so only the
                // exact value "S" takes this branch. A null PolicyMode throws here and is reported
                // by the catch.
                if (Data.PolicyMode.Equals("S"))
                {
                    Term = "1";
                    ResultIntent = new Intent();
                    ResultIntent.PutExtra("PolicyPlan", Data.PolicyPlan);
                    ResultIntent.PutExtra("PolicyTerm", string.Format("{0}", Data.PolicyTerm));
                    ResultIntent.PutExtra("PolicyPayingTerm", Term);
                    if (CalcualtionSuccess != null)
                        CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);

                    return;
                }

                else if (IHelper.IsPayingTermEqualToPolicyTerm(Data.PolicyPlan))
                {
                    // string.Format prints a whole double without decimals, so term 20 becomes
                    // "20" while 20.5 would stay "20.5".
                    Term = string.Format("{0}", Data.PolicyTerm);
                    ResultIntent = new Intent();
                    ResultIntent.PutExtra("PolicyPlan", Data.PolicyPlan);
                    ResultIntent.PutExtra("PolicyTerm", string.Format("{0}", Data.PolicyTerm));
                    ResultIntent.PutExtra("PolicyPayingTerm", Term);
                    if (CalcualtionSuccess != null)
                        CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);

                    return;
                }

                // The term is passed to the lookup as the same formatted text that is reported
                // back.
                Term = IHelper.GetPremiumPayingTermByPolicyTerm(Data.PolicyPlan, string.Format("{0}", Data.PolicyTerm));
                ResultIntent = new Intent();
                ResultIntent.PutExtra("PolicyPlan", Data.PolicyPlan);
                ResultIntent.PutExtra("PolicyTerm", string.Format("{0}", Data.PolicyTerm));
                ResultIntent.PutExtra("PolicyPayingTerm", Term);
                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;

                LogError("CalculatePayingTermByPolicyTerm", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Keeps only the first character so full words and short codes compare alike; a
        /// hypothetical "Yearly" becomes "Y". Strings of length 0 or 1 are returned unchanged, and
        /// null throws a NullReferenceException, which each caller's catch reports.
        /// </summary>
        private string FixPaymentMode(string PaymentMode) => PaymentMode.Length > 1 ? PaymentMode.Substring(0, 1) : PaymentMode;

        /// <summary>
        /// Builds the schedule of survival-benefit payments as three parallel arrays: term label,
        /// amount and due date, chosen by plan. A few plans have schedules written out here, some
        /// derive them from age, term or benefit option, and the rest use terms and percentages
        /// from IHelper.GetSurvivalBenefit with per-plan adjustments. If no branch fills the
        /// arrays, one all-default entry is reported as a success. Missing age or option reports
        /// through OnCalculationFailed and returns.
        /// </summary>
        private void CalculateSurvivalBenefit()
        {
            try
            {
                PolicyData IOcr = IPolicyData;
                string PolicyPlan = IOcr.PolicyPlan;
                string PolicyMode = FixPaymentMode(IOcr.PolicyMode);
                double PolicyTerm = IOcr.PolicyTerm;
                double PolicyPayingTerm = IOcr.PolicyPayingTerm;
                double PolicySum = IOcr.PolicySum;

                // Age comes from PolicyAge when given. Otherwise it comes from date of birth,
                // rounded: 6 or more extra months count as a full year, so 34 years 7 months gives
                // 35. With neither, Age stays 0, which several plans below reject.
                double Age = 0;
                if (!string.IsNullOrEmpty(IOcr.PolicyAge))
                    Age = Convert.ToDouble(IOcr.PolicyAge);
                else
                {
                    if (!string.IsNullOrEmpty(IOcr.PolicyDateOfBirth))
                    {
                        DateTime CurrentDate = DateTime.Today.Date;
                        // DateDifference parses both strings as dd/MM/yyyy, so PolicyDateOfBirth
                        // must use that format. Otherwise the difference is all zero and Age
                        // becomes 0.
                        Diff IDiff = DateDifference(CurrentDate.ToString("dd'/'MM'/'yyyy"), IOcr.PolicyDateOfBirth);
                        double IPlusOne = 0;
                        if (IDiff.Months >= 6)
                            IPlusOne = 1;

                        Age = IDiff.Years + IPlusOne;
                    }
                }

                DateTime CalendarDate;

                // If neither format parses, CalendarDate stays DateTime.MinValue and every due
                // date below is counted from year 1.
                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                else if (DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // These stay null unless a branch fills them. The null check after all branches
                // turns that into one default entry rather than an error.
                int[] Terms = null;
                int[] Percentage = null;
                double[] SumAmounts = null;
                DateTime[] DueDates = null;
                // Plan 863 pays fixed shares of the sum by term. Example: term 30 and sum 500000
                // give 75000 at years 15, 20 and 25. Terms other than 20, 30 or 40 leave the
                // arrays null.
                if (PolicyPlan.Equals("863"))
                {
                    switch (PolicyTerm)
                    {
                        case 20:
                            Terms = new int[] { 10, 15 };
                            Percentage = new int[] { 10, 10 };
                            DueDates = new DateTime[]
                            {
                                CalendarDate.AddYears(Terms[0]),
                                CalendarDate.AddYears(Terms[1])
                            };
                            SumAmounts = new double[]
                            {
                                (PolicySum*Percentage[0])/100,
                                (PolicySum*Percentage[1])/100
                            };
                            break;

                        case 30:
                            Terms = new int[] { 15, 20, 25 };
                            Percentage = new int[] { 15, 15, 15 };
                            DueDates = new DateTime[]
                            {
                                CalendarDate.AddYears(Terms[0]),
                                CalendarDate.AddYears(Terms[1]),
                                CalendarDate.AddYears(Terms[2])
                            };
                            SumAmounts = new double[]
                            {
                                (PolicySum*Percentage[0])/100,
                                (PolicySum*Percentage[1])/100,
                                (PolicySum*Percentage[2])/100
                            };
                            break;

                        case 40:
                            Terms = new int[] { 20, 25, 30, 35 };
                            Percentage = new int[] { 20, 20, 20, 20 };
                            DueDates = new DateTime[]
                            {
                                CalendarDate.AddYears(Terms[0]),
                                CalendarDate.AddYears(Terms[1]),
                                CalendarDate.AddYears(Terms[2]),
                                CalendarDate.AddYears(Terms[3])
                            };
                            SumAmounts = new double[]
                            {
                                (PolicySum*Percentage[0])/100,
                                (PolicySum*Percentage[1])/100,
                                (PolicySum*Percentage[2])/100,
                                (PolicySum*Percentage[3])/100
                            };
                            break;
                    }
                }
                else if (PolicyPlan.Equals("864"))
                {
                    // Two payments of 25% of the sum in the two years before term end; term 20
                    // pays at years 18 and 19. Terms other than 15, 20 or 25 leave the arrays
                    // null.
                    switch (PolicyTerm)
                    {
                        case 15:
                            Terms = new int[] { 13, 14 };
                            Percentage = new int[] { 25, 25 };
                            DueDates = new DateTime[]
                            {
                                CalendarDate.AddYears(Terms[0]),
                                CalendarDate.AddYears(Terms[1])
                            };
                            SumAmounts = new double[]
                            {
                                (PolicySum*Percentage[0])/100,
                                (PolicySum*Percentage[1])/100
                            };
                            break;

                        case 20:
                            Terms = new int[] { 18, 19 };
                            Percentage = new int[] { 25, 25 };
                            DueDates = new DateTime[]
                            {
                                CalendarDate.AddYears(Terms[0]),
                                CalendarDate.AddYears(Terms[1])
                            };
                            SumAmounts = new double[]
                            {
                                (PolicySum*Percentage[0])/100,
                                (PolicySum*Percentage[1])/100
                            };
                            break;

                        case 25:
                            Terms = new int[] { 23, 24 };
                            Percentage = new int[] { 25, 25 };
                            DueDates = new DateTime[]
                            {
                                CalendarDate.AddYears(Terms[0]),
                                CalendarDate.AddYears(Terms[1])
                            };
                            SumAmounts = new double[]
                            {
                                (PolicySum*Percentage[0])/100,
                                (PolicySum*Percentage[1])/100
                            };
                            break;
                    }
                }
                else if (PolicyPlan.Equals("865"))
                {
                    string SelectedOption;
                    // SurvivalOption 1 to 4 map to options A to D. Any other number, 0 included,
                    // is refused below; PolicyData defaults this property to 1.
                    switch (IOcr.SurvivalOption)
                    {
                        case 1:// A
                            SelectedOption = "A";
                            break;
                        case 2:// B
                            SelectedOption = "B";
                            break;
                        case 3:// C
                            SelectedOption = "C";
                            break;
                        case 4:// D
                            SelectedOption = "D";
                            break;
                        default:
                            SelectedOption = "";
                            break;
                    }

                    if (string.IsNullOrEmpty(SelectedOption))
                    {
                        IsError = true;
                        ExceptionMessage = "Policy Benefit Option Must Be Selected.";
                        if (CalculationFailed != null)
                            CalculationFailed.OnCalculationFailed(ExceptionMessage);
                        return;
                    }

                    // The number of yearly income payments equals the paying term, or the policy
                    // term when the paying term is 1. Example: paying term 12 gives 12 payments.
                    int Terminal = (int)PolicyPayingTerm == 1 ? (int)PolicyTerm : (int)PolicyPayingTerm;
                    int Count = 1;
                    // The helper returns rates as text. GIBValue stays 0 unless both the rate and
                    // the incentive percentage parse. The incentive raises the rate by that
                    // percent, so 1.2 with 5 gives 1.26.
                    string GuarnteedIncomeBenefit = IHelper.DhanSanchayGuarnteedIncomeBenefit(SelectedOption, PolicyTerm, PolicyPayingTerm);
                    float GIBValue = 0f;
                    if (float.TryParse(GuarnteedIncomeBenefit, out float GIBVal))
                    {
                        string Incentives = IHelper.DhanSanchayIncentives(SelectedOption, PolicyTerm, IOcr.PolicyBasicPremium);
                        if (float.TryParse(Incentives, out float IncentivesVal))
                        {
                            GIBValue = GIBVal + ((GIBVal * IncentivesVal) / 100);
                        }
                    }

                    // The terminal-benefit rate is found the same way, but the lookup also uses
                    // PolicyAge.
                    string GuarnteedTerminalBenefit = IHelper.DhanSanchayGuarnteedTerminalBenefit(SelectedOption, IOcr.PolicyAge, PolicyTerm, PolicyPayingTerm);
                    float GTBValue = 0f;
                    if (float.TryParse(GuarnteedTerminalBenefit, out float GTBVal))
                    {
                        string Incentives = IHelper.DhanSanchayIncentives(SelectedOption, PolicyTerm, IOcr.PolicyBasicPremium);
                        if (float.TryParse(Incentives, out float IncentivesVal))
                        {
                            GTBValue = GTBVal + ((GTBVal * IncentivesVal) / 100);
                        }
                    }
                    // GTB is the terminal rate times the basic premium, rounded, and is added only
                    // to the last payment.
                    double GTB = Math.Round(IOcr.PolicyBasicPremium * GTBValue);

                    // Terminal entries; the last holds the final year with GTB added.
                    Terms = new int[Terminal];
                    DueDates = new DateTime[Terminal];
                    SumAmounts = new double[Terminal];
                    // Payments begin at the end of the policy term and fall once a year. Example:
                    // commencement 2020-05-01 and term 10 put the first payment on 2030-05-01.
                    DateTime TempDate = CalendarDate.AddYears((int)PolicyTerm);
                    double FinalCumulativeValue = 0;
                    for (int index = 0; index < Terminal; index++)
                    {
                        Terms[index] = Count;
                        DueDates[index] = TempDate.AddYears(index);
                        // A, C and D pay the same rounded amount each year. Example: premium 10000
                        // and rate 1.1 give 11000 every year, and the last entry also gets GTB.
                        if (SelectedOption.Equals("A") || SelectedOption.Equals("C") || SelectedOption.Equals("D"))
                        {
                            double NonCumulativeValue = Math.Round(IOcr.PolicyBasicPremium * GIBValue);
                            //-- Adding Terminal Benefit If Last Year
                            if (Count == Terminal)
                            {
                                NonCumulativeValue += GTB;
                            }
                            SumAmounts[index] = NonCumulativeValue;
                        }
                        else
                        {
                            // Option B starts at the same rounded amount and grows 5% a year
                            // without further rounding. Example: 11000, 11550, 12127.5, and so on.
                            if (Count == 1)
                                FinalCumulativeValue = Math.Round(IOcr.PolicyBasicPremium * GIBValue);
                            else
                                FinalCumulativeValue = FinalCumulativeValue + (FinalCumulativeValue * 5.0 / 100);

                            //-- Adding Terminal Benefit If Lastyear
                            if (Count == Terminal)
                            {
                                FinalCumulativeValue += GTB;
                            }
                            SumAmounts[index] = FinalCumulativeValue;
                        }
                        Count++;
                    }
                }
                else if (PolicyPlan.Equals("866"))
                {
                    string SelectedOption;
                    // Plan 866 accepts only options A (1) and B (2); any other value is refused
                    // below.
                    switch (IOcr.SurvivalOption)
                    {
                        case 1:// A
                            SelectedOption = "A";
                            break;
                        case 2:// B
                            SelectedOption = "B";
                            break;
                        default:
                            SelectedOption = "";
                            break;
                    }

                    if (string.IsNullOrEmpty(SelectedOption))
                    {
                        IsError = true;
                        ExceptionMessage = "Policy Benefit Option Must Be Selected.";
                        if (CalculationFailed != null)
                            CalculationFailed.OnCalculationFailed(ExceptionMessage);
                        return;
                    }

                    // A per-thousand rate is chosen by option, sum band, and term 10 versus any
                    // other term. The bands are inclusive. Sums below 125000, or strictly between
                    // 245000 and 250000, or strictly between 695000 and 700000 keep the rate at 0,
                    // which makes every amount 0.
                    double GuaranteedSurrenderValue = 0;
                    if (SelectedOption == "A")
                    {
                        if (InRange(PolicySum, 245000, 125000))
                        {
                            GuaranteedSurrenderValue = PolicyTerm == 10 ? 60 : 65;
                        }
                        else if (InRange(PolicySum, 695000, 250000))
                        {
                            GuaranteedSurrenderValue = PolicyTerm == 10 ? 65 : 70;
                        }
                        else if (PolicySum >= 700000)
                        {
                            GuaranteedSurrenderValue = PolicyTerm == 10 ? 70 : 75;
                        }
                    }
                    else
                    {
                        if (InRange(PolicySum, 245000, 125000))
                        {
                            GuaranteedSurrenderValue = PolicyTerm == 10 ? 25 : 30;
                        }
                        else if (InRange(PolicySum, 695000, 250000))
                        {
                            GuaranteedSurrenderValue = PolicyTerm == 10 ? 30 : 35;
                        }
                        else if (PolicySum >= 700000)
                        {
                            GuaranteedSurrenderValue = PolicyTerm == 10 ? 35 : 40;
                        }
                    }

                    // One entry per year of the policy term, due on each policy anniversary.
                    int Terminal = (int)PolicyTerm;
                    Terms = new int[Terminal];
                    DueDates = new DateTime[Terminal];
                    SumAmounts = new double[Terminal];
                    // Amounts are cumulative: entry n pays rate × sum/1000 × n. Example: sum
                    // 300000, option A and term 10 give rate 65, so 19500, 39000, 58500 and so on
                    // at years 1, 2, 3.
                    for (int index = 0; index < Terminal; index++)
                    {
                        Terms[index] = index + 1;
                        DueDates[index] = CalendarDate.AddYears(index + 1);
                        SumAmounts[index] = ((PolicySum / 1000) * GuaranteedSurrenderValue) * (index + 1);
                    }
                }
                else if (PolicyPlan.Equals("871"))
                {
                    // Plan 871 needs PolicyAge itself; date of birth is not used here.
                    int EntryAge = 0;
                    if (string.IsNullOrEmpty(IOcr.PolicyAge))
                    {
                        IsError = true;
                        ExceptionMessage = "Age Of Policy Holder Is Required To Calculate Survival Benefit In This Plan.";
                        if (CalculationFailed != null)
                            CalculationFailed.OnCalculationFailed(ExceptionMessage);
                        return;
                    }
                    else
                    {
                        // Convert.ToInt32 throws on non-integer text such as "30.5", and the catch
                        // reports that.
                        EntryAge = Convert.ToInt32(IOcr.PolicyAge);
                    }

                    // Unlike plans 865 and 866, this check rejects only 0. Options other than 1
                    // pass it and get the default entry.
                    if (IOcr.SurvivalOption == 0)
                    {
                        IsError = true;
                        ExceptionMessage = "Policy Benefit Option Must Be Selected.";
                        if (CalculationFailed != null)
                            CalculationFailed.OnCalculationFailed(ExceptionMessage);
                        return;
                    }

                    // Only option 1 builds a schedule. Other nonzero options fall through with
                    // null arrays and get the single default entry.
                    if (IOcr.SurvivalOption == 1)
                    {
                        // The start year comes from IncomeBenefitCalculator for the paying term. A
                        // result of 0 or less also leaves the arrays null.
                        int StartYear = new CommonFunction.IncomeBenefitCalculator().GetIncomeBenefitStartYear((int)IOcr.PolicyPayingTerm);
                        if (StartYear > 0)
                        {
                            int StartAge = EntryAge + StartYear;
                            // Payments run from age EntryAge + StartYear up to age 100. Example: age
                            // 30 with StartYear 11 gives StartAge 41 and 60 payments.
                            int Cycle = 100 - (StartAge - 1);

                            Terms = new int[Cycle];
                            DueDates = new DateTime[Cycle];
                            SumAmounts = new double[Cycle];
                            for (int index = 0; index < Cycle; index++)
                            {
                                Terms[index] = index + 1;
                                DueDates[index] = CalendarDate.AddYears(StartYear + index);
                                // Each payment is 10% of the sum assured, rounded to a whole
                                // amount. Due dates are commencement plus StartYear, StartYear +
                                // 1, and so on, one per year to age 100.
                                SumAmounts[index] = Math.Round((PolicySum * 10) / 100);//10% Of Sum Assured
                            }
                        }
                    }
                }
                else
                {
                    // Values[0] holds the benefit years and Values[1] the matching percentages of
                    // the sum assured. When Values[0] is null, the switch in the else branch below
                    // builds the schedule in code instead.
                    int[][] Values = IHelper.GetSurvivalBenefit(PolicyPlan);

                    // Terms and Percentage refer to the helper's own arrays, so the in-place
                    // writes for plans 847 to 948 below change them.
                    if (Values[0] != null)
                    {
                        Terms = Values[0];
                        Percentage = Values[1];
                        SumAmounts = new double[Terms.Length];
                        DueDates = new DateTime[Terms.Length];
                        // When an entry meets one of the stop conditions below, BreakMe turns
                        // false. That entry and every later one keep a default date and a zero
                        // amount, while Terms keeps the table's year labels.
                        bool BreakMe = true;
                        for (int index = 0; index < Terms.Length; index++)
                        {
                            if (!BreakMe)
                                break;

                            // Due date and amount are filled per plan; the default case uses the
                            // table year and percentage directly.
                            switch (PolicyPlan)
                            {
                                case "113":
                                case "159":
                                    // The due year is shifted back by (26 − term). Example: term
                                    // 21 and table year 20 give a due date 15 years after
                                    // commencement.
                                    DueDates[index] = CalendarDate.AddYears(Terms[index] - (int)(26 - PolicyTerm));
                                    SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    break;

                                case "160":
                                case "192":
                                    // A 15-year term stops at the table's 15-year entry and keeps
                                    // the earlier ones.
                                    if (
                                        (PolicyTerm == 15 && Terms[index] == 15)
                                       )
                                        BreakMe = false;
                                    else
                                    {
                                        DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                        SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    }
                                    break;

                                case "174":
                                    // Only a 20-year term fills entries, at a flat 10% of the sum.
                                    // A 16-year term stops at its 16-year entry, and any other
                                    // term leaves every entry at its defaults.
                                    if (
                                        (PolicyTerm == 16 && Terms[index] == 16)
                                       )
                                        BreakMe = false;
                                    else if (PolicyTerm == 20)
                                    {
                                        DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                        SumAmounts[index] = (PolicySum * 10) / 100;
                                    }
                                    break;

                                case "175":
                                    // 9- and 12-year terms stop at their matching entry; other
                                    // entries use the table percentages.
                                    if (
                                      (PolicyTerm == 9 && Terms[index] == 9) ||
                                      (PolicyTerm == 12 && Terms[index] == 12)
                                       )
                                        BreakMe = false;
                                    else
                                    {
                                        DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                        SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    }
                                    break;

                                case "179":
                                    // A 20-year term pays the table's last percentage for every
                                    // entry, while 12- and 16-year terms stop at their matching
                                    // entry.
                                    if (
                                       (PolicyTerm == 12 && Terms[index] == 12) ||
                                       (PolicyTerm == 16 && Terms[index] == 16)
                                      )
                                        BreakMe = false;
                                    else if (PolicyTerm == 20)
                                    {
                                        DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                        SumAmounts[index] = (PolicySum * Percentage[Percentage.Length - 1]) / 100;
                                    }
                                    else
                                    {
                                        DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                        SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    }
                                    break;

                                case "196":
                                    // In a 9-year term the year-3 entry pays 15% and the others
                                    // 25%.
                                    if (
                                     (PolicyTerm == 9 && Terms[index] == 9)
                                    )
                                        BreakMe = false;
                                    else if (
                                        (PolicyTerm == 9 && Terms[index] == 3))
                                    {
                                        SumAmounts[index] = (PolicySum * 15) / 100;
                                    }
                                    else
                                        SumAmounts[index] = (PolicySum * 25) / 100;
                                    // The due date is set after the if chain, so a stopped 9-year
                                    // entry still gets its date; its amount stays 0.
                                    DueDates[index] = CalendarDate.AddYears(Terms[index]);

                                    break;

                                case "816":
                                case "916":
                                    // Same stop rule as plan 175: 9- and 12-year terms end at
                                    // their matching entry.
                                    if (
                                      (PolicyTerm == 9 && Terms[index] == 9) ||
                                      (PolicyTerm == 12 && Terms[index] == 12)
                                       )
                                        BreakMe = false;
                                    else
                                    {
                                        DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                        SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    }
                                    break;

                                case "841":
                                    // Only term 24 fills entries, at 12% each. Terms 16 and 20
                                    // stop at their matching entry, and other terms leave
                                    // defaults.
                                    if (
                                     (PolicyTerm == 16 && Terms[index] == 16) ||
                                     (PolicyTerm == 20 && Terms[index] == 20)
                                    )
                                        BreakMe = false;
                                    else if (PolicyTerm == 24)
                                    {
                                        DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                        SumAmounts[index] = (PolicySum * 12) / 100;
                                    }
                                    break;

                                case "832":
                                case "932":
                                    DueDates[index] = CalendarDate.AddYears(Terms[index] - (int)(25 - PolicyTerm));// 25 MEANS VALUE FROM SDB
                                    SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    break;

                                case "847":
                                case "947":
                                case "848":
                                case "948":
                                    // These writes change Terms and Percentage in place, so
                                    // Percentage[index] below already includes the added points.
                                    Terms[index] = PolicyTerm == 16 ? Terms[index] + 2 : PolicyTerm == 18 ? Terms[index] + 4 : PolicyTerm == 20 ? Terms[index] + 6 : Terms[index];
                                    DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                    Percentage[index] = PolicyTerm == 16 ? Percentage[index] + 5 : PolicyTerm == 18 ? Percentage[index] + 10 : PolicyTerm == 20 ? Percentage[index] + 15 : Percentage[index];
                                    SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    break;

                                // Plans with no special rule use the table year as years after
                                // commencement and the table percentage of the sum.
                                default:
                                    DueDates[index] = CalendarDate.AddYears(Terms[index]);
                                    SumAmounts[index] = (PolicySum * Percentage[index]) / 100;
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // These plans have no benefit table, so the schedule is derived from term,
                        // age or option. Plans not listed leave the arrays null.
                        int Cycle;
                        int Index;
                        switch (PolicyPlan)
                        {
                            // Three payments of 25% in the last three years before term end.
                            // Example: term 20 pays at years 17, 18 and 19.
                            case "103"://If Paying Term=Policy Term - 3
                                Index = 0;
                                Terms = new int[3];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = 3; i >= 1; i--)
                                {
                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(Terms[Index]);
                                    SumAmounts[Index] = (PolicySum * 25) / 100;
                                    Index++;
                                }
                                break;

                            // Five payments in the last five years before term end, at years term
                            // − 5 to term − 1.
                            case "834"://Same Consideration For 834,934
                            case "934":
                                Index = 0;
                                Terms = new int[5];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = 5; i >= 1; i--)
                                {
                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(Terms[Index]);
                                    // The percentage depends on SurvivalOption: 2 gives 5%, 3
                                    // gives 10% and 4 gives 15%. Option 1 or any other value gives
                                    // 0 amounts with valid dates.
                                    SumAmounts[Index] = IOcr.SurvivalOption == 2 ?
                                        PolicySum * 5 / 100 :
                                        IOcr.SurvivalOption == 3 ?
                                        PolicySum * 10 / 100 :
                                        IOcr.SurvivalOption == 4 ?
                                        PolicySum * 15 / 100 :
                                        0;
                                    Index++;
                                }
                                break;
                            case "131":
                                Index = 0;
                                // One payment every two years starting in year 3, at 2% each,
                                // while Terms holds the years left to term end. Example: term 20
                                // gives Cycle 8, paid at years 3, 5, ..., 17 with Terms 17, 15,
                                // ..., 3. The year-19 step is cut off by the length check.
                                Cycle = (int)((PolicyTerm - 3) / 2);
                                Terms = new int[Cycle];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = 3; i < PolicyTerm; i = i + 2)
                                {
                                    if (Index >= Terms.Length)
                                        break;

                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(i);
                                    SumAmounts[Index] = (PolicySum * 2) / 100;
                                    Index++;
                                }
                                break;


                            case "149":
                            case "815":
                            case "915":
                                // Age must be known, from PolicyAge or date of birth; 0 is treated
                                // as missing.
                                if (Age == 0)
                                {
                                    IsError = true;
                                    ExceptionMessage = "Age Of Policy Holder Is Required To Calculate Survival Benefit In This Plan.";
                                    if (CalculationFailed != null)
                                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                    return;
                                }
                                Terms = new int[1];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                Terms[0] = (int)PolicyTerm;
                                SumAmounts[0] = PolicySum;
                                // One payment of the full sum assured when the life assured
                                // reaches 100, counted from commencement. Example: age 35 puts the
                                // due date 65 years after commencement.
                                DueDates[0] = CalendarDate.AddYears((int)(100 - Age));
                                break;

                            // Payments of 10% of the sum every 5 years until age 100 need the age,
                            // so 0 is refused.
                            case "152":
                                if (Age == 0)
                                {
                                    IsError = true;
                                    ExceptionMessage = "Age Of Policy Holder Is Required To Calculate Survival Benefit In This Plan.";
                                    if (CalculationFailed != null)
                                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                    return;
                                }
                                Index = 0;
                                // One entry every 5 years up to age 100. Example: age 40 gives
                                // Cycle 12, at years 5, 10, ..., 60.
                                Cycle = (int)((100 - Age) / 5);
                                Terms = new int[Cycle];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = 5; i <= 100 - Age; i = i + 5)
                                {
                                    if (Index >= Terms.Length)
                                        break;

                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(i);
                                    SumAmounts[Index] = (PolicySum * 10) / 100;
                                    Index++;
                                }
                                break;
                            // Same layout as plan 103, three payments in the last three years
                            // before term end, but at 20% each.
                            case "168":
                                Index = 0;
                                Terms = new int[3];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = 3; i >= 1; i--)
                                {
                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(Terms[Index]);
                                    SumAmounts[Index] = (PolicySum * 20) / 100;
                                    Index++;
                                }
                                break;

                            case "178":
                                // Age must be positive; this plan builds entries from the age
                                // onward.
                                if (Age > 0)
                                {
                                    // A paying term of 1 is treated as 10, so payments start after
                                    // year 10.
                                    PolicyPayingTerm = PolicyPayingTerm == 1 ? 10 : PolicyPayingTerm;
                                    Index = 0;
                                    // One entry per year from the end of the paying term to the
                                    // year before age 100. Example: age 30 and paying term 15 give
                                    // 100 − 30 − 15 = 55 entries, at years 15 to 69.
                                    Terms = new int[(int)(100 - Age - PolicyPayingTerm)];
                                    SumAmounts = new double[Terms.Length];
                                    DueDates = new DateTime[Terms.Length];
                                    for (int i = (int)PolicyPayingTerm; i < 100 - Age; i++)
                                    {
                                        if (Index >= Terms.Length)
                                            break;

                                        DueDates[Index] = CalendarDate.AddYears(i);
                                        // The first entry is BonusRatePPF × sum/1000 × paying
                                        // term, and each later entry is 5.5% of the sum assured.
                                        if (Index == 0)
                                        {
                                            double BonusRate = IHelper.BonusRatePPF(PolicyPayingTerm, Convert.ToInt32(PolicyPlan), (int)PolicyPayingTerm);
                                            SumAmounts[Index] = BonusRate * (PolicySum / 1000) * PolicyPayingTerm;
                                        }
                                        else
                                            SumAmounts[Index] = 5.5 * PolicySum / 100;
                                        Terms[Index] = i;
                                        Index++;
                                    }
                                }
                                else
                                {
                                    IsError = true;
                                    ExceptionMessage = "Age Of Policy Holder Is Required To Calculate Survival Benefit In This Plan.";
                                    if (CalculationFailed != null)
                                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                    return;
                                }
                                break;

                            // Five payments at years term − 5 to term − 1.
                            case "184":
                                Index = 0;
                                Terms = new int[5];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = 5; i >= 1; i--)
                                {
                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(Terms[Index]);
                                    // The first payment (i == 5) is 30% of the sum plus bonus at
                                    // BonusRatePPF per thousand for term − 5 years, rounded. The
                                    // other four are 15% each.
                                    SumAmounts[Index] = i == 5 ?
                                        Math.Round(PolicySum * 30 / 100 + IHelper.BonusRatePPF(PolicyTerm, Convert.ToInt32(PolicyPlan), (int)PolicyPayingTerm) * PolicySum / 1000 * (PolicyTerm - 5)) :
                                        PolicySum * 15 / 100;
                                    Index++;
                                }
                                break;

                            // Five payments at years term − 5 to term − 1: the first is 25% of the
                            // sum, rounded, and the next four are 10% each.
                            case "185":
                                Index = 0;
                                Terms = new int[5];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = 5; i >= 1; i--)
                                {
                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(Terms[Index]);
                                    SumAmounts[Index] = i == 5 ?
                                        Math.Round(PolicySum * 25 / 100) :
                                        PolicySum * 10 / 100;
                                    Index++;
                                }
                                break;

                            // Yearly payments of 8% of the sum from the end of the paying term to
                            // the year before term end.
                            case "845":
                            case "945":
                                Index = 0;
                                // Example: term 20 and paying term 15 give 5 entries at years 15
                                // to 19, with Terms counting down 5 to 1.
                                Terms = new int[(int)(PolicyTerm - PolicyPayingTerm)];
                                SumAmounts = new double[Terms.Length];
                                DueDates = new DateTime[Terms.Length];
                                for (int i = (int)PolicyPayingTerm; i < PolicyTerm; i++)
                                {
                                    if (Index >= Terms.Length)
                                        break;

                                    Terms[Index] = (int)(PolicyTerm - i);
                                    DueDates[Index] = CalendarDate.AddYears(i);
                                    SumAmounts[Index] = (PolicySum * 8) / 100;
                                    Index++;
                                }
                                break;
                        }
                    }
                }

                // Any plan, term or option not covered above ends here with one entry of term 0,
                // amount 0 and date 0001-01-01, still reported as a success.
                if (DueDates == null)
                {
                    Terms = new int[1];
                    SumAmounts = new double[Terms.Length];
                    DueDates = new DateTime[Terms.Length];
                }

                // Dates are sent as yyyy-MM-dd strings because the Intent carries them as a string
                // array next to the int and double arrays.
                string[] DueDatesStr = new string[DueDates.Length];

                for (int i = 0; i < DueDates.Length; i++)
                {
                    DueDatesStr[i] = DueDates[i].ToString("yyyy'-'MM'-'dd");
                }

                // The three arrays always have the same length, so index i in each describes the
                // same payment.
                ResultIntent = new Intent();
                ResultIntent.PutExtra("SurvivalBenefitTerm", Terms);
                ResultIntent.PutExtra("SurvivalBenefitAmount", SumAmounts);
                ResultIntent.PutExtra("SurvivalBenefitDueDate", DueDatesStr);
                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;
                LogError("CalculateSurvivalBenefitException", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Produces one commission record per premium billing date, from commencement to the last
        /// premium date. The percentage comes from a table column named T{band}_{year}. The band
        /// follows the paying term (15, 10, 5, else 2), and the year part follows the months since
        /// commencement: "1" for the first year, "23" for years two and three, "SUB" afterwards.
        /// Single premium gives one record. Records go out as a parcelable list under
        /// "CommissionBundle".
        /// </summary>
        private void CalculateCommission()
        {
            try
            {
                PolicyData IOcr = IPolicyData;
                string PolicyPlan = IOcr.PolicyPlan;
                // Only the first letter of the mode matters below; anything other than S, Q, H or
                // Y bills monthly.
                string PolicyMode = FixPaymentMode(IOcr.PolicyMode);
                double PolicyPayingTerm = IOcr.PolicyPayingTerm;
                double PolicySum = IOcr.PolicySum;
                double PolicyPremium = IOcr.PolicyBasicPremium;

                double Age = 0;
                if (!string.IsNullOrEmpty(IOcr.PolicyAge))
                    Age = Convert.ToDouble(IOcr.PolicyAge);
                else
                {
                    if (!string.IsNullOrEmpty(IOcr.PolicyDateOfBirth))
                    {
                        DateTime CurrentDate = DateTime.Today.Date;
                        Diff IDiff = DateDifference(CurrentDate.ToString("dd'/'MM'/'yyyy"), IOcr.PolicyDateOfBirth);
                        double IPlusOne = 0;
                        if (IDiff.Months >= 6)
                            IPlusOne = 1;

                        Age = IDiff.Years + IPlusOne;
                    }
                }

                DateTime ComDate;
                DateTime BillDate;
                DateTime PaidDate;
                DateTime EndDate;
                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out ComDate))
                    ComDate = DateTime.ParseExact(ComDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                else if (DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out ComDate))
                    ComDate = DateTime.ParseExact(ComDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // Billing starts on the commencement date and advances by one mode interval per
                // record.
                BillDate = ComDate;

                // PaidDate is the next due date. When next due is missing or unparsable, it is
                // commencement plus paying term, meaning every premium counts as paid.
                if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                            System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out PaidDate))
                    PaidDate = DateTime.ParseExact(PaidDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out PaidDate))
                    PaidDate = DateTime.ParseExact(PaidDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                else
                    PaidDate = ComDate.AddYears((int)PolicyPayingTerm);

                // EndDate becomes the last billing date, commencement plus paying term less one
                // mode interval. PaidDate moves back by the same interval so it marks the last
                // bill already paid. Example: yearly mode, 2018-04-01 and paying term 12 give
                // EndDate 2029-04-01, which is 12 bills.
                EndDate = ComDate.AddYears((int)PolicyPayingTerm);
                switch (PolicyMode)
                {
                    case "Q":
                        EndDate = EndDate.AddMonths(-3);
                        PaidDate = PaidDate.AddMonths(-3);
                        break;

                    case "H":
                        EndDate = EndDate.AddMonths(-6);
                        PaidDate = PaidDate.AddMonths(-6);
                        break;

                    case "Y":
                        EndDate = EndDate.AddMonths(-12);
                        PaidDate = PaidDate.AddMonths(-12);
                        break;

                    default:
                        EndDate = EndDate.AddMonths(-1);
                        PaidDate = PaidDate.AddMonths(-1);
                        break;
                }

                // Written back into the caller's PolicyData in yyyy-MM-dd form.
                IOcr.PremiumEndDate = EndDate.ToString("yyyy'-'MM'-'dd");

                int TotalMonths = 0;
                double InitalCommission = 0;
                // One bundle collects the list, which is attached under a single key when the loop
                // ends.
                Bundle CommissionBundle = new Bundle();
                IList<IParcelable> Commissions = new List<IParcelable>();
                // Produces one entry per billing date. Single mode reports after the first entry
                // and returns.
                while (BillDate <= EndDate)
                {
                    // This zeroed record is used only by the single-premium branch; regular modes
                    // replace it with a fresh Commission further down.
                    Commission IComm = new Commission { FirstComm = 0, SecondComm = 0, ThirdComm = 0, SubComm = 0, BonusComm = 0, SingleComm = 0 };
                    // Single premium writes one record and returns from inside the loop, so the
                    // loop runs at most once for it.
                    if (PolicyMode == "S")
                    {
                        // Rounding happens before dividing by 100, which keeps two decimals.
                        // Example: premium 50000 at rate 2 gives Math.Round(100000) / 100 = 1000.
                        InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, "SingleMode");
                        IComm.SingleComm = (Math.Round(PolicyPremium * InitalCommission)) / 100;
                        IComm.BillDate = BillDate.ToString("yyyy'-'MM'-'dd");
                        // A single premium counts as paid on its billing date.
                        IComm.PayDate = IComm.BillDate;
                        CommisionSerializecs BundleData = new CommisionSerializecs { Comms = IComm };
                        Commissions.Add(BundleData);

                        // Success clears IsError again, although Calculate has already cleared it.
                        IsError = false;
                        ResultIntent = new Intent();
                        CommissionBundle.PutParcelableArrayList("CommissionBundle", Commissions);
                        ResultIntent.PutExtras(CommissionBundle);
                        if (CalcualtionSuccess != null)
                            CalcualtionSuccess.OnCalcualtionSuccess(CalculationType.CommissionBenefit, ResultIntent);

                        return;
                    }
                    else
                    {
                        //-- Parts Realted To Calculation
                        TotalMonths = ((BillDate.Year - ComDate.Year) * 12) + (BillDate.Month - ComDate.Month);

                        // TotalMonths counts calendar months from commencement to this bill.
                        // Paying terms of 15 or more read T15 columns, 10 to 14 T10, 5 to 9 T5,
                        // and shorter terms T2. Within each band, 36 or more months reads SUB, 12
                        // to 35 reads 23, and the first year reads 1. Example: paying term 12 with
                        // a bill at month 24 reads T10_23.
                        if (PolicyPayingTerm >= 15)
                        {
                            if (TotalMonths >= 36)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("15", "SUB"));
                            }
                            else if (TotalMonths >= 12)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("15", "23"));
                            }
                            else
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("15", "1"));
                            }
                        }
                        else if (PolicyPayingTerm >= 10)
                        {
                            if (TotalMonths >= 36)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("10", "SUB"));
                            }
                            else if (TotalMonths >= 12)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("10", "23"));
                            }
                            else
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("10", "1"));
                            }
                        }
                        else if (PolicyPayingTerm >= 5)
                        {
                            if (TotalMonths >= 36)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("5", "SUB"));
                            }
                            else if (TotalMonths >= 12)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("5", "23"));
                            }
                            else
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("5", "1"));
                            }
                        }
                        else
                        {
                            if (TotalMonths >= 36)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("2", "SUB"));
                            }
                            else if (TotalMonths >= 12)
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("2", "23"));
                            }
                            else
                            {
                                InitalCommission = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("2", "1"));
                            }
                        }
                    }
                    // A fresh record with all amounts 0, so only the fields assigned below are
                    // nonzero.
                    IComm = new Commission();
                    // First-year bills pay FirstComm as premium × rate / 100. Plans flagged by
                    // IsBonusCommissionAvailable also get BonusComm, 40% of it. Example: premium
                    // 10000 at rate 25 gives 2500 and a bonus of 1000.
                    if (TotalMonths < 12)
                    {
                        IComm.FirstComm = (PolicyPremium * InitalCommission) / 100;
                        // The bonus flag is read per plan on every first-year bill; later bills
                        // never get a bonus.
                        if (IHelper.IsBonusCommissionAvailable(PolicyPlan))
                        {
                            IComm.BonusComm = (IComm.FirstComm * 40) / 100;
                        }
                    }
                    else if (TotalMonths >= 12 && TotalMonths < 36)
                    {
                        // Bills in months 12 to 35 pay only SecondComm at the 23 column's rate.
                        IComm.FirstComm = 0;
                        IComm.BonusComm = 0;
                        IComm.SecondComm = (PolicyPremium * InitalCommission) / 100;
                    }
                    else
                    {
                        // From the fourth year, plan 863 pays the 23-column rate again at months
                        // 108, 168 and 228, the starts of policy years 10, 15 and 20, and the SUB
                        // rate otherwise.
                        if (PolicyPlan.Equals("863"))
                        {
                            double Temp = 0;

                            if (PolicyPayingTerm >= 15)
                            {
                                // Paying terms of 15 or more read T15 columns; all shorter ones
                                // read T10 here.
                                switch (TotalMonths)
                                {
                                    case 108:
                                    case 168:
                                    case 228:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("15", "23"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;

                                    default:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("15", "SUB"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;
                                }
                            }
                            else
                            {
                                switch (TotalMonths)
                                {
                                    case 108:
                                    case 168:
                                    case 228:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("10", "23"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;

                                    default:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue("10", "SUB"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;
                                }
                            }
                        }
                        else if (PolicyPlan.Equals("864"))
                        {
                            double Temp = 0;
                            // Plan 864 pays the 23-column rate at months 36 and 48, the starts of
                            // years 4 and 5, and the SUB rate otherwise.
                            string XColumn = PolicyPayingTerm >= 15 ? "15" : "10";

                            switch (TotalMonths)
                            {
                                case 36:
                                case 48:
                                    Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "23"));
                                    IComm.FirstComm = 0;
                                    IComm.BonusComm = 0;
                                    IComm.SecondComm = 0;
                                    IComm.SubComm = (PolicyPremium * Temp) / 100;
                                    break;

                                default:
                                    Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "SUB"));
                                    IComm.FirstComm = 0;
                                    IComm.BonusComm = 0;
                                    IComm.SecondComm = 0;
                                    IComm.SubComm = (PolicyPremium * Temp) / 100;
                                    break;
                            }
                        }
                        else if (PolicyPlan.Equals("865") && PolicyPremium > 50000)
                        {
                            // Only plan 865 with a premium above 50000 comes here; 50000 or less
                            // takes the general branch below. The months that pay the 23-column
                            // rate depend on paying term 5, 10 or 15. Any other paying term leaves
                            // the fresh record with all amounts 0.
                            double Temp = 0;
                            string XColumn = PolicyPayingTerm >= 15 ? "15" : "10";

                            // Paying term 5 reads the 23 column only at month 48; 10 adds month
                            // 108, and 15 adds 108 and 168.
                            if (PolicyPayingTerm == 5)
                            {
                                switch (TotalMonths)
                                {
                                    case 48:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "23"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;

                                    default:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "SUB"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;
                                }
                            }
                            else if (PolicyPayingTerm == 10)
                            {
                                switch (TotalMonths)
                                {
                                    case 48:
                                    case 108:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "23"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;

                                    default:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "SUB"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;
                                }
                            }
                            else if (PolicyPayingTerm == 15)
                            {
                                switch (TotalMonths)
                                {
                                    case 48:
                                    case 108:
                                    case 168:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "23"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;

                                    default:
                                        Temp = IHelper.ReadCommissionTable(PolicyPlan, FormatValue(XColumn, "SUB"));
                                        IComm.FirstComm = 0;
                                        IComm.BonusComm = 0;
                                        IComm.SecondComm = 0;
                                        IComm.SubComm = (PolicyPremium * Temp) / 100;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // For other plans from the fourth year on, the SUB-column rate read
                            // above is paid as SubComm.
                            IComm.FirstComm = 0;
                            IComm.BonusComm = 0;
                            IComm.SecondComm = 0;
                            IComm.SubComm = (PolicyPremium * InitalCommission) / 100;
                        }
                    }
                    // BillDate is always recorded, in yyyy-MM-dd form.
                    IComm.BillDate = BillDate.ToString("yyyy'-'MM'-'dd");
                    // PayDate is filled only for bills up to the last paid one. Later bills keep a
                    // null PayDate, which marks them as not yet paid.
                    if (BillDate <= PaidDate)
                        IComm.PayDate = IComm.BillDate;

                    CommisionSerializecs Data = new CommisionSerializecs { Comms = IComm };
                    Commissions.Add(Data);


                    // Advances one interval, stepping monthly for modes other than Q, H or Y.
                    // AddMonths clamps to the month's last day, so a 31st commencement moves to
                    // the 28th, 29th or 30th and stays there for every later bill.
                    switch (PolicyMode)
                    {
                        case "Q":
                            BillDate = BillDate.AddMonths(3);
                            break;

                        case "H":
                            BillDate = BillDate.AddMonths(6);
                            break;

                        case "Y":
                            BillDate = BillDate.AddMonths(12);
                            break;

                        default:
                            BillDate = BillDate.AddMonths(1);
                            break;
                    }
                }

                // Reached when the loop ends. If EndDate is before commencement, as with paying
                // term 0, the list is empty but still reported as a success.
                IsError = false;
                ResultIntent = new Intent();
                CommissionBundle.PutParcelableArrayList("CommissionBundle", Commissions);
                ResultIntent.PutExtras(CommissionBundle);
                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(CalculationType.CommissionBenefit, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;
                LogError("CalculateCommissionException", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// The last premium due date is the start plus paying-term years, less one mode interval.
        /// Example: 2010-06-15, 20 years and mode Q give 2030-03-15. Any mode other than Y, H or Q,
        /// including S, steps back one month.
        /// </summary>
        private DateTime CalculatePremiumEndDate(DateTime DocDate, int PremiumPayingTerm, string Mode)
        {
            int Months;
            switch (Mode)
            {
                case "Y":
                    Months = -12;
                    break;

                case "H":
                    Months = -6;
                    break;

                case "Q":
                    Months = -3;
                    break;

                default:
                    Months = -1;
                    break;
            }

            // Years are added before months, so a 29 February start is first moved to 28 February
            // by AddYears.
            DateTime DocEndDate = DocDate.AddYears(PremiumPayingTerm).AddMonths(Months);
            return DocEndDate;
        }

        /// <summary>
        /// Decides whether the policy is past its grace period on CalcualtionDate, returning true
        /// once that date reaches next due plus the grace days. Example: a yearly premium due
        /// 2024-01-10 gives true from 2024-02-09.
        /// </summary>
        private bool ShouldProceedToCalcualteRevival(string Plan, string Mode, DateTime NextPremiumDate, DateTime CalcualtionDate)
        {
            bool ShouldIExecute;

            switch (Mode)
            {
                case "M":
                case "E":
                    ShouldIExecute = CalcualtionDate >= NextPremiumDate.AddDays(15);
                    break;

                default:
                    // Monthly codes M and E allow 15 days. Other modes allow 30, except plans 153,
                    // 164, 177 and 190, which allow 15.
                    int GraceDays = Plan == "153" || Plan == "164" || Plan == "177" || Plan == "190" ? 15 : 30;
                    ShouldIExecute = CalcualtionDate >= NextPremiumDate.AddDays(GraceDays);
                    break;
            }

            return ShouldIExecute;
        }

        /// <summary>
        /// Quotes what is needed to revive a lapsed policy on the calculation date. That is every
        /// unpaid instalment from next due, each with compound interest for its months of lapse,
        /// plus tax, with an optional campaign rebate on the interest. Within the grace period it
        /// quotes one instalment with no late fee. It also reports the last day the quote holds and
        /// next due plus five years.
        /// </summary>
        private void CalculateRevival()
        {
            try
            {
                PolicyData IOcr = IPolicyData;
                string PolicyPlan = IOcr.PolicyPlan;
                string PolicyMode = FixPaymentMode(IOcr.PolicyMode);
                // E is handled as monthly from here on, so later checks see only M.
                PolicyMode = PolicyMode == "E" ? "M" : PolicyMode;
                double PolicyTerm = IOcr.PolicyTerm;
                double PolicyPayingTerm = IOcr.PolicyPayingTerm;
                // The calculation date defaults to today. A supplied date in yyyy-MM-dd is
                // converted to dd/MM/yyyy because DateDifference parses only that format.
                string CalculationDate = DateTime.Today.Date.ToString("dd'/'MM'/'yyyy");
                if (!string.IsNullOrEmpty(IOcr.CalculationDate))
                    CalculationDate = IOcr.CalculationDate;

                DateTime RevivalDate;

                // A supplied date in neither format leaves RevivalDate at DateTime.MinValue. The
                // grace check below is then false and the within-grace quote is given.
                if (DateTime.TryParseExact(CalculationDate, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out RevivalDate))
                {
                    RevivalDate = DateTime.ParseExact(RevivalDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                    CalculationDate = RevivalDate.ToString("dd'/'MM'/'yyyy");
                }
                else if (DateTime.TryParseExact(CalculationDate, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out RevivalDate))
                    RevivalDate = DateTime.ParseExact(RevivalDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // An empty next due is read as fully paid and refused. The same caller data in
                // CalculateLoanAndSurrender is filled in instead.
                if (string.IsNullOrEmpty(IOcr.PolicyNextDue))
                {
                    IsError = true;
                    ExceptionMessage = "All Premium Of This Policy Has Already Been Paid. If This Is Not The Case Provide Next Premium Date.";
                    if (CalculationFailed != null)
                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                    return;
                }

                DateTime NextDue;

                if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                    NextDue = DateTime.ParseExact(NextDue.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                    NextDue = DateTime.ParseExact(NextDue.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // Kept as dd/MM/yyyy text for DateDifference and the campaign checks.
                string PremiumDueStr = NextDue.ToString("dd'/'MM'/'yyyy");
                DateTime CalendarDate;

                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                else if (DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                // If next due falls after the last premium date, nothing is left to revive.
                // Example: commencement 2010-06-15, paying term 20 and quarterly mode put the last
                // premium on 2030-03-15, so a next due of 2030-06-15 is refused.
                DateTime LastPremiumDate = CalculatePremiumEndDate(CalendarDate, (int)PolicyPayingTerm, PolicyMode);
                if (NextDue > LastPremiumDate)
                {
                    IsError = true;
                    ExceptionMessage = "All Premium Of This Policy Has Already Been Paid.";
                    if (CalculationFailed != null)
                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                    return;
                }

                // Written back into the caller's PolicyData only after both refusals have been
                // passed.
                IOcr.PremiumEndDate = LastPremiumDate.ToString("yyyy'-'MM'-'dd");

                // Two rates split by '/', the first-year and later-year tax. Empty means no tax is
                // added.
                string GSTRate = IHelper.GoodsAndServiceTax(PolicyPlan);
                double TotalPremiumDue = 0;
                double InstallmentDue = 0;
                // The annual rate used to compound each instalment's lapse.
                double InterestRate = 9.5;
                double Laps = 0;
                double PreviousLaps = 0;
                double CurrentPremium = 0;
                double TotalPremium = 0;
                double Months = 0;
                double TotPaid = 0;
                double TP = 0;
                DateTime ValidTills = default;
                // The first policy anniversary. Instalments due before it are tagged '1' and
                // priced at the first-year tax rate; later ones are tagged '2'.
                DateTime NextPremiumDate = CalendarDate.AddYears(1);
                // One character per counted instalment, in due-date order, read by the tax loop
                // below.
                string PremiumsType = "";
                double PolicyPremium = IOcr.PolicyBasicPremium;
                double LateFee = 0;
                double LateFeeRebate = 0;
                // Unit-linked plans get interest rate 0 below, so their late fee is 0.
                string PlanType = IHelper.PlanTypeName(IOcr.PolicyPlan);

                if (PlanType.Equals(UnitLinked))
                {
                    InterestRate = 0;
                }

                // First estimate of the lapse in months from next due to the calculation date,
                // with more than 14 leftover days counted as a month. The loop below recomputes it
                // for each instalment.
                Diff IDiff = DateDifference(CalculationDate, PremiumDueStr);
                double Y = IDiff.Years, M = IDiff.Months, D = IDiff.Days;
                // Leftover days become 0 or 1 extra month.
                D = D > 14 ? 1 : 0;
                Laps = Y * 12 + M + D;
                // Months per instalment for the mode; anything other than Y, H or Q steps monthly.
                Months = PolicyMode == "Y" ? 12 :
                                        PolicyMode == "H" ? 6 :
                                        PolicyMode == "Q" ? 3 : 1;
                InstallmentDue = 0;
                CurrentPremium = 0;

                // Past the grace period, every unpaid instalment is charged with interest.
                // Otherwise the else branch quotes a single instalment.
                if (ShouldProceedToCalcualteRevival(PolicyPlan, PolicyMode, NextDue, RevivalDate))
                {
                    // Instalments are counted only up to the last premium date, even when the
                    // calculation date is later.
                    RevivalDate = RevivalDate > LastPremiumDate ? LastPremiumDate : RevivalDate;
                    while (NextDue <= RevivalDate)
                    {
                        // Tags each instalment for the tax rate used later.
                        if (NextDue < NextPremiumDate)
                            PremiumsType += "1";

                        else
                            PremiumsType += "2";

                        InstallmentDue++;
                        IDiff = DateDifference(CalculationDate, NextDue.ToString("dd'/'MM'/'yyyy"));
                        Y = IDiff.Years;
                        M = IDiff.Months;
                        D = IDiff.Days;
                        // An instalment still in its own grace window carries no lapse: under one
                        // month and at most 14 days for monthly, at most 30 days otherwise.
                        // Otherwise the lapse is whole months plus one when 14 or more days are
                        // left over.
                        if (Y == 0 && M == 0 && D <= (PolicyMode == "M" ? 14 : 30))
                            Laps = 0;
                        else
                            Laps = Y * 12 + M + (D >= 14 ? 1 : 0);

                        // Each instalment compounds from the plain premium, not from the previous
                        // instalment's result.
                        CurrentPremium = PolicyPremium;
                        // Compounds the premium over six-month blocks at InterestRate a year, with
                        // the last block pro rata. Example: 14 months on 1000 at 9.5% give blocks
                        // of 6, 6 and 2, so 1000 × 1.0475 × 1.0475 × 1.01583 ≈ 1114.63. A lapse of
                        // 0 runs no block.
                        for (double i = 0; i <= (Laps - 1) / 6; i++)
                        {
                            if ((i + 1) * 6 <= Laps)
                                TP = 6;
                            else
                                TP = Laps - i * 6;

                            TP /= 12;

                            CurrentPremium = CurrentPremium + CurrentPremium * InterestRate * TP / 100;
                        }
                        TotalPremiumDue += CurrentPremium;
                        NextDue = NextDue.AddMonths((int)Months);
                    }
                    TotPaid = InstallmentDue;
                    // The late fee is only the interest: total with interest minus the plain
                    // premiums, rounded to whole units.
                    LateFee = Math.Round(TotalPremiumDue - (PolicyPremium * InstallmentDue), 0);
                    // A campaign applies only when the caller opts in; the helper picks it by
                    // plan, the plain premium total and the date-verification flag.
                    if (IOcr.OptRevivalCampaignBenefit)
                    {
                        RevivalCampaign RevivalCampaign = IHelper.GetRevivalCampaign(IOcr.PolicyPlan, PolicyPremium * InstallmentDue, IOcr.RevivalCampaignDateVerificationRequired);
                        // Without campaign data no rebate is applied and LateFeeRebate stays 0.
                        if (RevivalCampaign.HasData)
                        {
                            // First-year-only campaigns also need a non-yearly mode and a first
                            // missed due date no later than the first anniversary.
                            if (RevivalCampaign.IsValidForFirstYearLapsationOnly)
                            {
                                if (!PolicyMode.Equals("Y"))// Only For Monthly Half-Yearly And Quarterly
                                {
                                    DateTime DueDate;
                                    if (DateTime.TryParseExact(PremiumDueStr, "dd'/'MM'/'yyyy",
                                            System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out DueDate))
                                    {
                                        if (DueDate <= CalendarDate.AddYears(1))// First Year Only
                                        {
                                            DateTime CurrentDate = DateTime.Today.Date;
                                            if (CurrentDate < DueDate.AddYears(5))// 5 Years
                                            {
                                                // The rebate is a percentage of the late fee, capped
                                                // at MaxRebateAmount. It is allowed only while
                                                // today, not the calculation date, is within five
                                                // years of the first missed due date.
                                                LateFeeRebate = LateFee * ((RevivalCampaign.RebatePercentage / 100));
                                                if (LateFeeRebate > RevivalCampaign.MaxRebateAmount)
                                                    LateFeeRebate = RevivalCampaign.MaxRebateAmount;
                                                LateFee -= LateFeeRebate;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                DateTime DueDate;
                                if (DateTime.TryParseExact(PremiumDueStr, "dd'/'MM'/'yyyy",
                                        System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out DueDate))
                                {
                                    DateTime CurrentDate = DateTime.Today.Date;
                                    if (CurrentDate < DueDate.AddYears(5))// 5 Years
                                    {
                                        LateFeeRebate = LateFee * ((RevivalCampaign.RebatePercentage / 100));
                                        if (LateFeeRebate > RevivalCampaign.MaxRebateAmount)
                                            LateFeeRebate = RevivalCampaign.MaxRebateAmount;
                                        LateFee -= LateFeeRebate;
                                    }
                                }
                            }
                        }
                    }

                    // Whatever late fee remains is raised by 18% and rounded. Example: 1114.63
                    // gives a late fee of 115, then 115 + 20.7 = 135.7, reported as 136.
                    LateFee = Math.Round(LateFee + (LateFee * 18) / 100, 0);

                    // Each counted instalment is priced with its tag's tax rate, and the late fee
                    // is added before the total is rounded to whole units.
                    if (!string.IsNullOrEmpty(GSTRate))
                    {
                        string[] GSTRates = GSTRate.Split('/');
                        for (int I = 0; I < PremiumsType.Length; I++)
                        {
                            if (PremiumsType[I] == '1')
                                TotalPremium = TotalPremium + PolicyPremium + PolicyPremium * Convert.ToDouble(GSTRates[0]) / 100;
                            else
                                TotalPremium = TotalPremium + PolicyPremium + PolicyPremium * Convert.ToDouble(GSTRates[1]) / 100;
                        }

                        TotalPremium = Math.Round(TotalPremium + LateFee, 0);
                    }
                    else
                        TotalPremium = Math.Round(LateFee + PolicyPremium * TotPaid, 0);

                    // The last instalment's lapse is kept so the loop below can find when it would
                    // grow by one more month.
                    PreviousLaps = Laps;
                    // Steps back to the last counted instalment. The loop below moves forward a
                    // day at a time until the lapse month count rises, giving the first day this
                    // quote no longer holds.
                    NextDue = NextDue.AddMonths(-(int)Months);

                    do
                    {
                        RevivalDate = RevivalDate.AddDays(1);
                        IDiff = DateDifference(RevivalDate.ToString("dd'/'MM'/'yyyy"), NextDue.ToString("dd'/'MM'/'yyyy"));
                        Y = IDiff.Years;
                        M = IDiff.Months;
                        D = IDiff.Days;
                        Laps = Y * 12 + M + (D > 14 ? 1 : 0);
                    } while (Laps <= PreviousLaps);

                    ValidTills = RevivalDate;
                }
                else
                {
                    // Within grace, exactly one instalment is due with no late fee. Its tax rate
                    // depends on whether next due is before the first anniversary.
                    TotPaid = 1;
                    LateFee = 0;

                    // With a tax rate the total is left unrounded; without one, the premium is
                    // rounded.
                    if (!string.IsNullOrEmpty(GSTRate))
                    {
                        string[] GSTRates = GSTRate.Split('/');

                        if (NextDue < NextPremiumDate)
                            TotalPremium = TotalPremium + PolicyPremium + PolicyPremium * Convert.ToDouble(GSTRates[0]) / 100;
                        else
                            TotalPremium = TotalPremium + PolicyPremium + PolicyPremium * Convert.ToDouble(GSTRates[1]) / 100;
                    }
                    else
                        TotalPremium = Math.Round(PolicyPremium, 0);

                    // The quote stays valid to the end of the grace window after the due date.
                    int Cap = PolicyMode == "M" || PolicyMode == "E" ? 15 : 30;
                    DateTime DueDate;
                    if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                                                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out DueDate))
                    {
                        ValidTills = DueDate.AddDays(Cap);
                    }
                    else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                                                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out DueDate))
                    {
                        ValidTills = DueDate.AddDays(Cap);
                    }
                }

                // Next due is parsed again from the raw input because the loop above moved it. The
                // reported ValidTill is that date plus five years.
                if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                {
                    NextDue = NextDue.AddYears(5); // RevivalEffectFromIsDueDate Add {RevivalAvailableForYear} Years
                }
                else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                {
                    NextDue = NextDue.AddYears(5); // RevivalEffectFromIsDueDate Add {RevivalAvailableForYear} Years
                }

                // Every value goes out as a string; the two dates use dd-MM-yyyy, unlike the
                // yyyy-MM-dd used elsewhere in this class.
                ResultIntent = new Intent();
                ResultIntent.PutExtra("LateFee", LateFee.ToString());
                // The rebate taken off before the 18% increase, rounded.
                ResultIntent.PutExtra("DiscountInLateFee", Math.Round(LateFeeRebate).ToString());
                // ValidTills is the first day past the quote, so the day before it is reported.
                ResultIntent.PutExtra("ValidUpto", ValidTills.AddDays(-1).ToString("dd'-'MM'-'yyyy"));
                // Number of instalments in the quote: the loop's count, or 1 within grace.
                ResultIntent.PutExtra("InstDue", TotPaid.ToString());
                ResultIntent.PutExtra("TotalPremiumDue", TotalPremium.ToString());
                // Unparsable next due leaves NextDue at DateTime.MinValue here.
                ResultIntent.PutExtra("ValidTill", NextDue.ToString("dd'-'MM'-'yyyy"));
                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;

                LogError("CalculateRevivalException", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Works out the maturity value and its parts. Plans with a bonus category add vested,
        /// interim and final additional bonus to a plan-specific share of the sum assured. Plans
        /// without one use per-plan guaranteed additions, loyalty additions or premium returns. It
        /// also reports the maturity date and the last premium date, and refuses annuity plans and
        /// some plans that lack age or option.
        /// </summary>
        private void CalculateMaturity()
        {
            try
            {
                // Loop counter reused by several plan cases; declared long but compared with
                // double terms.
                long Index = 0;
                double TotalAmount = 0,
                       TempSum = 0,
                       Rate1 = 0,
                       Rate2 = 0,
                       YearsValue = 0,
                       MinValue = 0,
                       CapValue = 0,
                       Duration = 0;
                string BonusCategory = "";
                string PremiumMonths = "";

                PolicyData IOcr = IPolicyData;
                // PolicyPlan must be numeric text; a non-numeric plan throws here and the catch
                // reports it.
                int Xplan = Convert.ToInt32(IOcr.PolicyPlan);
                // The shortened mode is written back into the caller's PolicyData, so later calls
                // see the one-letter form.
                IOcr.PolicyMode = FixPaymentMode(IOcr.PolicyMode);

                string PlanType = IHelper.PlanTypeName(IOcr.PolicyPlan);
                // Annuity plans end here. With a failure listener the error is reported; without
                // one, a zero-filled ResultIntent is left for the caller. The success listener is
                // not called in either case.
                if (PlanType.Equals(AnnuityType))
                {
                    IsError = true;
                    ExceptionMessage = "This Is An Annuity Plan And There Is No Provision Of Maturity Amount.";

                    if (CalculationFailed != null)
                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                    else
                    {
                        ResultIntent = new Intent();
                        ResultIntent.PutExtra("BasicAmount", "0");
                        ResultIntent.PutExtra("MaturityAmount", "0");
                        ResultIntent.PutExtra("FinalAdditionBonus", "0");
                        ResultIntent.PutExtra("GuarnteedAddition", "0");
                        ResultIntent.PutExtra("GuarnteedTerminalBenefit", "0");
                        ResultIntent.PutExtra("GuarnteedIncomeBenefit", "0");
                        ResultIntent.PutExtra("InterimBonus", "0");
                        ResultIntent.PutExtra("LoyaltyAddition", "0");
                        ResultIntent.PutExtra("VestedBonus", "0");
                        ResultIntent.PutExtra("MaturityDate", "");
                        ResultIntent.PutExtra("PremiumEndDate", "");
                    }
                    return;
                }
                else if (IsError)
                {
                    return;
                }

                double PolicyTerm = IOcr.PolicyTerm;
                double PolicyPT = IOcr.PolicyPayingTerm;
                // PT is the paying term, with 1 replaced by the policy term; only plan 865's
                // maturity date reads it.
                double PT = PolicyPT == 1 ? PolicyTerm : PolicyPT;
                double PolicySum = IOcr.PolicySum;

                // Same age rule as the other calculations: PolicyAge, or date of birth with 6 or
                // more extra months rounding up.
                double Age = 0;
                if (!string.IsNullOrEmpty(IOcr.PolicyAge))
                    Age = Convert.ToDouble(IOcr.PolicyAge);
                else
                {
                    if (!string.IsNullOrEmpty(IOcr.PolicyDateOfBirth))
                    {
                        DateTime CurrentDate = DateTime.Today.Date;
                        Diff IDiff = DateDifference(CurrentDate.ToString("dd'/'MM'/'yyyy"), IOcr.PolicyDateOfBirth);
                        double IPlusOne = 0;
                        if (IDiff.Months >= 6)
                            IPlusOne = 1;

                        Age = IDiff.Years + IPlusOne;
                    }
                }

                DateTime CalendarDate;

                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                else if (DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // PolicyData's PremiumEndDate is set to commencement plus paying term, without the
                // one-interval step back used for the reported PremiumEndDate below.
                DateTime PrmDueDate = CalendarDate.AddYears((int)PolicyPT);
                IOcr.PremiumEndDate = PrmDueDate.ToString("yyyy'-'MM'-'dd");

                DateTime NextPremiumDate = default;
                string PremiumPaidStr = NextPremiumDate.ToString("dd'/'MM'/'yyyy");

                if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextPremiumDate))
                    NextPremiumDate = DateTime.ParseExact(NextPremiumDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextPremiumDate))
                    NextPremiumDate = DateTime.ParseExact(NextPremiumDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                PremiumPaidStr = NextPremiumDate.ToString("dd'/'MM'/'yyyy");

                string CalendarDateStr = CalendarDate.ToString("dd'/'MM'/'yyyy");
                DateTime MaturityDate = DateTime.Today;
                string CalculationDate = MaturityDate.ToString("dd'/'MM'/'yyyy");
                if (!string.IsNullOrEmpty(IOcr.CalculationDate))
                    CalculationDate = IOcr.CalculationDate;

                if (DateTime.TryParseExact(CalculationDate, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out MaturityDate))
                {
                    MaturityDate = DateTime.ParseExact(MaturityDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                    CalculationDate = MaturityDate.ToString("dd'/'MM'/'yyyy");
                }

                // Amount starts as the full sum assured. Later steps scale it to the share paid at
                // maturity, and MatAmount collects the total.
                Maturity IMaturity = new Maturity
                {
                    MatAmount = 0,
                    Amount = PolicySum,
                    VBonus = 0,
                    IBonus = 0,
                    FAB = 0,
                    GA = 0,
                    GTB = 0,
                    GIB = 0,
                    LA = 0,
                    LAStr = "Not Applicable"
                };

                // A plan with a bonus category takes the bonus path; an empty category takes the
                // per-plan switch in the else branch.
                BonusCategory = new CommonFunction.Resources.IBonusCategory().GetBonusCategory(IOcr.PolicyPlan);
                if (!string.IsNullOrEmpty(BonusCategory))
                {
                    // Bonus applies only to policies starting in or after the first year in the
                    // bonus table; earlier starts get maturity 0.
                    YearsValue = CalendarDate.Year;
                    MinValue = IHelper.MinYearInBonus(BonusCategory);
                    // Compared as calendar years, so a policy from the first bonus year qualifies
                    // whatever its month.
                    if (YearsValue >= MinValue)
                    {
                        // Rate1 is the helper's vested-bonus rate for the commencement date. Plan
                        // 149 uses its paying term in place of the term for this and the later
                        // rate lookups.
                        Rate1 = IHelper.GetNewBonusRate(CalendarDate, BonusCategory,
                                    Xplan == 149 ? PolicyPT : PolicyTerm, PolicySum);
                        // From here on MinValue holds the latest bonus year, not the earliest.
                        MinValue = IHelper.MaxYearInBonus(BonusCategory);
                        // Duration is the number of bonus years: category WL runs to age 80, or
                        // the term when age is unknown. JR runs to age 100, plan 149 uses its
                        // paying term, and all other plans use the term.
                        if (BonusCategory == "WL" && Age != 0)
                            Duration = 80 - Age;
                        else if (BonusCategory == "WL" && Age == 0)
                            Duration = PolicyTerm;
                        else if (BonusCategory == "JR")
                        {
                            if (Xplan == 149)
                                Duration = PolicyPT;
                            else
                                Duration = 100 - Age;
                        }
                        else
                        {
                            if (Xplan == 149)
                                Duration = PolicyPT;
                            else
                                Duration = PolicyTerm;
                        }

                        // CapValue counts years from the latest declared bonus year to maturity,
                        // with April as the start of a bonus year. Example: a 2010-06 start, term
                        // 20 and latest year 2022 give 2010 + 20 − 2022 = 8; a January start would
                        // give 7.
                        if (CalendarDate.Month >= 4)
                            CapValue = YearsValue + Duration - MinValue;
                        else
                            CapValue = YearsValue + Duration - MinValue - 1;

                        // Clamped to 0..Duration, so a policy ending before the latest bonus year
                        // has no interim years.
                        if (CapValue < 0)
                            CapValue = 0;
                        else if (CapValue > Duration)
                            CapValue = Duration;

                        // Rate2 is the latest interim rate, looked up only when interim years
                        // remain.
                        if (CapValue != 0)
                        {
                            Rate2 = IHelper.GetCurrentNewBonusRate(MinValue, BonusCategory,
                                        Xplan == 149 ? PolicyPT : PolicyTerm, PolicySum);
                        }

                        // With both Rate1 and CapValue at 0 the maturity is 0.
                        if (Rate1 != 0 || CapValue != 0)
                        {
                            // When CapValue equals Duration no bonus has vested yet, so the whole
                            // bonus comes from the interim rate.
                            if (CapValue != Duration)
                                IMaturity.VBonus = (IMaturity.Amount / 1000) * Rate1;
                            else
                                IMaturity.VBonus = 0;

                            // Example: sum 100000, Rate2 45 and CapValue 8 give IBonus 100 × 45 ×
                            // 8 = 36000.
                            IMaturity.IBonus = ((IMaturity.Amount / 1000) * Rate2) * CapValue;

                            IMaturity.FAB = 0;
                            // FAB defaults to the helper's per-thousand rate for terms of 15 or
                            // more. The switch below overrides it for listed plans, in some cases
                            // also for terms below 15.
                            if (PolicyTerm >= 15)
                            {
                                IMaturity.FAB = IMaturity.Amount * IHelper.GetFabRate(Xplan,
                                            Xplan == 149 ? PolicyPT : PolicyTerm, IMaturity.Amount) / 1000;
                            }

                            // The overrides set FAB per thousand of the sum, chosen by term band
                            // and sum band.
                            switch (Xplan)
                            {
                                case 75:
                                case 76:
                                case 93:
                                case 820:
                                case 821:
                                case 920:
                                case 921:
                                    // InRange takes (value, max, min) and includes both ends. For
                                    // these plans, terms outside 15 to 24 fall to the last branch.
                                    if (IHelper.InRange(PolicyTerm, 19, 15))
                                    {
                                        if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 15 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 20 / 1000;
                                    }
                                    else if (IHelper.InRange(PolicyTerm, 24, 20))
                                    {
                                        if (IHelper.InRange(PolicySum, 50000, 25000))
                                            IMaturity.FAB = PolicySum * 20 / 1000;
                                        else if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 30 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 40 / 1000;
                                    }
                                    else
                                    {
                                        if (PolicySum <= 25000)
                                            IMaturity.FAB = PolicySum * 40 / 1000;
                                        else if (IHelper.InRange(PolicySum, 50000, 25000))
                                            IMaturity.FAB = PolicySum * 150 / 1000;
                                        else if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 175 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 225 / 1000;
                                    }
                                    break;

                                // Term bands here are 15 to 19, 20, 21 to 24 and 25; other terms
                                // keep the default FAB.
                                case 106:
                                case 107:
                                case 108:
                                    if (PolicyTerm >= 15 && PolicyTerm < 20)
                                    {
                                        if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 20 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 30 / 1000;
                                    }
                                    else if (PolicyTerm == 20)
                                    {
                                        if (PolicySum <= 25000)
                                            IMaturity.FAB = PolicySum * 40 / 1000;
                                        else if (IHelper.InRange(PolicySum, 50000, 25000))
                                            IMaturity.FAB = PolicySum * 50 / 1000;
                                        else if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 75 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 100 / 1000;
                                    }
                                    else if (PolicyTerm >= 21 && PolicyTerm < 25)
                                    {
                                        if (PolicySum <= 25000)
                                            IMaturity.FAB = PolicySum * 40 / 1000;
                                        else if (IHelper.InRange(PolicySum, 50000, 25000))
                                            IMaturity.FAB = PolicySum * 80 / 1000;
                                        else if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 100 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 125 / 1000;
                                    }
                                    else if (PolicyTerm == 25)
                                    {
                                        if (PolicySum <= 25000)
                                            IMaturity.FAB = PolicySum * 100 / 1000;
                                        else if (IHelper.InRange(PolicySum, 50000, 25000))
                                            IMaturity.FAB = PolicySum * 375 / 1000;
                                        else if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 450 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 560 / 1000;
                                    }
                                    break;

                                // Plan 149 sets FAB only for terms 15 to 18; other terms keep the
                                // default.
                                case 149:
                                    if (PolicyTerm == 15)
                                    {
                                        if (IHelper.InRange(PolicySum, 200000, 100000))
                                            IMaturity.FAB = PolicySum * 10 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 20 / 1000;
                                    }
                                    else if (PolicyTerm == 16)
                                    {
                                        if (IHelper.InRange(PolicySum, 200000, 100000))
                                            IMaturity.FAB = PolicySum * 20 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 35 / 1000;
                                    }
                                    else if (PolicyTerm == 17)
                                    {
                                        if (IHelper.InRange(PolicySum, 200000, 100000))
                                            IMaturity.FAB = PolicySum * 35 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 50 / 1000;
                                    }
                                    else if (PolicyTerm == 18)
                                    {
                                        if (IHelper.InRange(PolicySum, 200000, 100000))
                                            IMaturity.FAB = PolicySum * 50 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 75 / 1000;
                                    }
                                    break;
                                case 152:
                                    if (PolicyTerm >= 15)
                                    {
                                        IMaturity.FAB = PolicySum * 20 / 1000;
                                    }
                                    break;
                                case 160:
                                    if (PolicyTerm >= 15)
                                    {
                                        if (IHelper.InRange(PolicySum, 200000, 50000))
                                            IMaturity.FAB = PolicySum * 25 / 1000;
                                        else
                                            IMaturity.FAB = PolicySum * 40 / 1000;
                                    }
                                    break;
                                case 162:
                                case 167:
                                case 169:
                                    if (PolicyTerm >= 15)
                                    {
                                        IMaturity.FAB = PolicySum * 100 / 1000;
                                    }
                                    break;
                            }

                            // Scales Amount to the share of the sum paid at maturity, by category.
                            // Categories not listed keep the full sum.
                            switch (BonusCategory)
                            {
                                case "EN":
                                    if (Xplan == 103)
                                    {
                                        IMaturity.Amount *= (25.0 / 100);
                                    }
                                    break;

                                // Category MB pays 60% for plan 73, 50% for plan 74 and 40% for
                                // every other plan.
                                case "MB":
                                    switch (Xplan)
                                    {
                                        case 73:
                                            IMaturity.Amount *= (60.0 / 100);
                                            break;

                                        case 74:
                                            IMaturity.Amount *= (50.0 / 100);
                                            break;

                                        default:
                                            IMaturity.Amount *= (40.0 / 100);
                                            break;
                                    }
                                    break;

                                // Category JS pays no basic sum, leaving maturity as bonus only.
                                case "JS":
                                    IMaturity.Amount = 0;// THERE IS NO MATURITY BENEFIT AFTER THE DEATH OF ASSURED AS HE/SHE IS NO MORE
                                    break;

                                // JB1 recomputes IBonus from the full sum before paying 60% of the
                                // sum for term 15, or 40% otherwise.
                                case "JB1":
                                    IMaturity.IBonus = ((IMaturity.Amount / 1000) * Rate2) * CapValue;
                                    IMaturity.Amount *= (PolicyTerm == 15 ? 60 : 40) / 100.0;
                                    break;

                                // JA186 rebuilds Amount from premiums. The annual premium is the
                                // basic premium in yearly mode and twice it otherwise. Amount is
                                // that premium times the paying term, plus bonus at Rate2 per
                                // thousand of each year's premium for the years it stays invested.
                                case "JA186":

                                    IMaturity.Amount = 0;
                                    Rate2 = IHelper.BonusRatePPF(PolicyTerm, Xplan, (int)PolicyPT);
                                    IMaturity.Amount = (IOcr.PolicyMode == "Y" ? IOcr.PolicyBasicPremium : IOcr.PolicyBasicPremium * 2) +
                                        (IOcr.PolicyMode == "Y" ? IOcr.PolicyBasicPremium : IOcr.PolicyBasicPremium * 2) * (PolicyPT - 1);

                                    // Example: annual premium 10000, paying term 3, term 5 and
                                    // rate 50 give 30000 + 2500 + 2000 + 1500 = 36000.
                                    for (Index = 1; Index <= PolicyPT; Index++)
                                    {
                                        if (Index == 1)
                                        {
                                            IMaturity.Amount += ((IOcr.PolicyMode == "Y" ? IOcr.PolicyBasicPremium : IOcr.PolicyBasicPremium * 2) / 1000 * Rate2) * PolicyTerm;
                                        }
                                        else
                                        {
                                            IMaturity.Amount += ((IOcr.PolicyMode == "Y" ? IOcr.PolicyBasicPremium : IOcr.PolicyBasicPremium * 2) / 1000 * Rate2) * (PolicyTerm - Index + 1);
                                        }
                                    }
                                    break;

                                case "JANU":
                                    if (Xplan == 168)
                                    {
                                        IMaturity.Amount *= (40.0 / 100);
                                    }
                                    break;

                                // Category names can equal plan numbers. For 834 and 934 the share
                                // depends on SurvivalOption: 100%, 75%, 50% or 25% for options 1
                                // to 4, while other values keep the full sum.
                                case "834":
                                case "934":
                                    switch (IOcr.SurvivalOption)
                                    {
                                        case 1:// A
                                            IMaturity.Amount *= 100.0 / 100;
                                            break;
                                        case 2:// B
                                            IMaturity.Amount *= (75.0 / 100);
                                            break;
                                        case 3:// C
                                            IMaturity.Amount *= (50.0 / 100);
                                            break;
                                        case 4:// D
                                            IMaturity.Amount *= (25.0 / 100);
                                            break;
                                    }
                                    break;
                                case "832":
                                case "932":
                                    IMaturity.Amount *= (40.0 / 100);
                                    break;
                                case "820":
                                case "821":
                                case "920":
                                case "921":
                                    IMaturity.Amount *= (40.0 / 100);
                                    break;
                                // The share falls as the term grows: 40% at 14, 30% at 16, 20% at
                                // 18 and 10% otherwise.
                                case "847":
                                case "947":
                                case "848":
                                case "948":
                                    double P;
                                    switch (PolicyTerm)
                                    {
                                        case 14:
                                            P = IMaturity.Amount * (40.0 / 100);
                                            break;
                                        case 16:
                                            P = IMaturity.Amount * (30.0 / 100);
                                            break;
                                        case 18:
                                            P = IMaturity.Amount * (20.0 / 100);
                                            break;
                                        default:
                                            P = IMaturity.Amount * (10.0 / 100);
                                            break;
                                    }
                                    IMaturity.Amount = P;
                                    break;
                            }

                            // Plans 184 and 185 pay only part of the sum; 184 also leaves out
                            // vested and interim bonus.
                            switch (Xplan)
                            {
                                case 184:
                                    IMaturity.Amount *= (15.0 / 100);
                                    IMaturity.MatAmount = IMaturity.Amount + IMaturity.FAB;
                                    break;

                                case 185:
                                    IMaturity.Amount *= (50.0 / 100);
                                    IMaturity.MatAmount = IMaturity.Amount + IMaturity.VBonus + IMaturity.IBonus + IMaturity.FAB;
                                    break;

                                default:
                                    IMaturity.MatAmount = IMaturity.Amount + IMaturity.VBonus + IMaturity.IBonus + IMaturity.FAB;
                                    break;
                            }
                        }
                        else
                            IMaturity.MatAmount = 0;
                    }
                    else
                    {
                        // Policies that started before the first bonus year get no maturity
                        // amount.
                        IMaturity.MatAmount = 0;
                    }
                }
                else
                {
                    // Plans not listed here leave MatAmount, GA and LA at 0 and are still reported
                    // as a success.
                    switch (Xplan)
                    {
                        case 3:
                        case 7:
                        case 11:
                        case 47:
                        case 104:
                        case 105:
                        case 178:
                            IMaturity.MatAmount = IMaturity.Amount;
                            break;

                        // Plan 18 pays twice the sum assured.
                        case 18:
                            IMaturity.MatAmount = IMaturity.Amount * 2;
                            break;

                        // Returns premiums, the basic premium times payments per year times term;
                        // single premium pays nothing here.
                        case 94:
                            IMaturity.Amount = 0;
                            switch (IOcr.PolicyMode)
                            {
                                case "S":
                                    IMaturity.MatAmount = 0;
                                    break;

                                case "Y":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm;
                                    break;

                                case "H":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * 2 * PolicyTerm;
                                    break;

                                case "Q":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * 4 * PolicyTerm;
                                    break;

                                default:
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * 12 * PolicyTerm;
                                    break;
                            }

                            break;

                        // Premium return like plan 94, except that single premium returns the
                        // premium once.
                        case 111:
                        case 150:
                            IMaturity.Amount = 0;
                            switch (IOcr.PolicyMode)
                            {
                                case "S":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium;
                                    break;

                                case "Y":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm;
                                    break;

                                case "H":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm * 2;
                                    break;

                                case "Q":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm * 4;
                                    break;

                                default:
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm * 12;
                                    break;
                            }

                            if (PolicyTerm >= 15 & PolicyTerm < 20)
                            {
                                IMaturity.LA = 0 * IMaturity.MatAmount;
                            }
                            else if (PolicyTerm >= 20 & PolicyTerm < 25)
                            {
                                IMaturity.LA = 0 * IMaturity.MatAmount;
                            }
                            else if (PolicyTerm >= 25 & PolicyTerm < 30)
                            {
                                IMaturity.LA = 0 * IMaturity.MatAmount;
                            }
                            else if (PolicyTerm == 30)
                            {
                                IMaturity.LA = 0 * IMaturity.MatAmount;
                            }

                            IMaturity.MatAmount += IMaturity.LA;
                            break;

                        // GA is 75 per thousand of the sum for each year of term. Example: sum
                        // 100000 and term 20 give 150000, plus loyalty.
                        case 112:
                            IMaturity.GA = 75 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA + IMaturity.LA;
                            break;

                        // Plan 113 pays only GA; the basic sum is reported as 0.
                        case 113:
                            IMaturity.GA = 80 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.Amount = 0;
                            IMaturity.MatAmount = IMaturity.GA;
                            break;

                        case 114:
                            IMaturity.GA = 100 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        // GA at 70 per thousand a year, loyalty on the full sum, and the basic
                        // share cut for plans 123 to 128.
                        case 123:
                        case 124:
                        case 125:
                        case 126:
                        case 128:
                        case 131:
                            IMaturity.GA = 70 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, PolicySum);
                            switch (Xplan)
                            {
                                case 123:
                                    IMaturity.Amount *= (60.0 / 100);
                                    break;

                                case 124:
                                    IMaturity.Amount *= (50.0 / 100);
                                    break;

                                case 125:
                                case 126:
                                case 128:
                                    IMaturity.Amount *= (40.0 / 100);
                                    break;
                            }
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA + IMaturity.LA;
                            break;

                        // GA compounds: each year adds 85 per thousand of the running total.
                        // Example: 100000 over 2 years adds 8500, then 9222.5, so GA is 17722.5.
                        case 132:
                            TotalAmount = IMaturity.Amount;
                            for (Index = 1; Index <= PolicyTerm; Index++)
                            {
                                TempSum = 85 * (TotalAmount / 1000);
                                TotalAmount += TempSum;
                                IMaturity.GA += TempSum;
                            }

                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        case 136:
                            IMaturity.GA = 55 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        // Compounds like plan 132 at 75 per thousand for years 1 to 5 and 80
                        // afterwards.
                        case 141:
                            TotalAmount = IMaturity.Amount;
                            for (Index = 1; Index <= PolicyTerm; Index++)
                            {
                                // The running total grows by the rounded addition while GA sums
                                // the unrounded ones.
                                if (Index <= 5)
                                {
                                    TempSum = 75 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                                else
                                {
                                    TempSum = 80 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                            }
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        case 142:
                            TotalAmount = IMaturity.Amount;
                            for (Index = 1; Index <= PolicyTerm; Index++)
                            {
                                if (Index <= 5)
                                {
                                    TempSum = 60 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                                else
                                {
                                    TempSum = 65 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                            }
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        // Compounds at 60 per thousand; loyalty is added only when the term is
                        // exactly 5.
                        case 143:
                        case 158:
                            TotalAmount = IMaturity.Amount;
                            for (Index = 1; Index <= PolicyTerm; Index++)
                            {
                                TempSum = 60 * (TotalAmount / 1000);
                                TotalAmount += Math.Round(TempSum, 0);
                                IMaturity.GA += TempSum;
                            }
                            if (PolicyTerm == 5)
                            {
                                IMaturity.LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            }
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA + IMaturity.LA;
                            break;

                        // Loyalty is added only for terms of at least 5.
                        case 151:
                            IMaturity.GA = 70 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            if (PolicyTerm >= 5)
                            {
                                IMaturity.LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            }
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA + IMaturity.LA;
                            break;

                        // GA at 65 per thousand a year; loyalty uses the already reduced basic
                        // share.
                        case 154:
                        case 155:
                        case 156:
                        case 157:
                            IMaturity.GA = 65 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            switch (Xplan)
                            {
                                case 154:
                                    IMaturity.Amount *= (60.0 / 100);
                                    break;

                                case 155:
                                    IMaturity.Amount *= (50.0 / 100);
                                    break;

                                case 156:
                                case 157:
                                    IMaturity.Amount *= (40.0 / 100);
                                    break;
                            }
                            if (PolicyTerm >= 5)
                            {
                                IMaturity.LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            }
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA + IMaturity.LA;
                            break;

                        // Plan 159 pays GA and loyalty but no basic sum.
                        case 159:
                            IMaturity.GA = 75 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, PolicySum);
                            IMaturity.Amount = 0;
                            IMaturity.MatAmount = IMaturity.GA + IMaturity.LA;
                            break;

                        // Pays 60% of the sum only for term 15; other terms pay GA alone.
                        case 160:
                            IMaturity.GA = 50 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.Amount *= (PolicyTerm == 15 ? 60 : 0) / 100.0;
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        case 162:
                        case 167:
                        case 169:
                        case 812:
                        case 818:
                            IMaturity.GA = 50 * ((IMaturity.Amount) / 1000) * PolicyTerm;
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        // The helper works out GA from term, age and sum, and loyalty is then
                        // based on GA.
                        case 808:
                            IMaturity.GA = IHelper.CalcGuarnteedSum(Xplan, PolicyTerm, Age, PolicySum);
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, IMaturity.GA);
                            IMaturity.MatAmount = IMaturity.GA + IMaturity.LA;
                            break;

                        // Plan 165 needs the age for its guaranteed sum lookup.
                        case 165:
                            if (Age == 0)
                            {
                                IsError = true;
                                ExceptionMessage = "Age Of Policy Holder Is Required To Calculate Maturity In This Plan.";
                                if (CalculationFailed != null)
                                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                return;
                            }
                            IMaturity.GA = IHelper.CalcGuarnteedSum(PolicyTerm, Age, Xplan, PolicySum);
                            // Reads the helper's MonthlyPremium, which the CalcGuarnteedSum call
                            // above sets when a rate row matches.
                            IMaturity.LA = IHelper.CalcLoyality(PolicyTerm, IMaturity.GA, Xplan, IHelper.MonthlyPremium * 12);
                            IMaturity.MatAmount = IMaturity.GA + IMaturity.LA;
                            break;

                        // Compounds at 40 per thousand for years 1 to 5 and 45 afterwards, then
                        // adds loyalty on the full sum.
                        case 166:
                            TotalAmount = IMaturity.Amount;
                            for (Index = 1; Index <= PolicyTerm; Index++)
                            {
                                if (Index <= 5)
                                {
                                    TempSum = 40 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                                else
                                {
                                    TempSum = 45 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                            }
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, PolicySum);
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA + IMaturity.LA;
                            break;

                        // The rate depends only on the term: 50 per thousand for term 5, 55
                        // otherwise, compounded like plan 141.
                        case 171:
                            TotalAmount = IMaturity.Amount;
                            for (Index = 1; Index <= PolicyTerm; Index++)
                            {
                                if (PolicyTerm == 5)
                                {
                                    TempSum = 50 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                                else
                                {
                                    TempSum = 55 * (TotalAmount / 1000);
                                    TotalAmount += Math.Round(TempSum, 0);
                                    IMaturity.GA += TempSum;
                                }
                            }
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.GA;
                            break;

                        // Starts from total premiums for the term by mode.
                        case 174:
                        case 179:
                            switch (IOcr.PolicyMode)
                            {
                                case "S":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium;
                                    break;

                                case "Y":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm;
                                    break;

                                case "H":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm * 2;
                                    break;

                                case "Q":
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm * 4;
                                    break;

                                default:
                                    IMaturity.MatAmount = IOcr.PolicyBasicPremium * PolicyTerm * 12;
                                    break;
                            }

                            // For terms 12, 16 and 20, subtracts a share of the sum and adds the
                            // loyalty amount. Other terms keep the premium total alone.
                            if (PolicyTerm == 12)
                            {
                                double LAValue = IHelper.CalcLoyality(12, PolicySum, Xplan);
                                IMaturity.LA = LAValue;
                                IMaturity.MatAmount = IMaturity.MatAmount - (PolicySum * 30.0 / 100.0) + LAValue;
                            }
                            else if (PolicyTerm == 16)
                            {
                                double LAValue = IHelper.CalcLoyality(16, PolicySum, Xplan);
                                IMaturity.LA = LAValue;
                                IMaturity.MatAmount = IMaturity.MatAmount - (PolicySum * 45.0 / 100.0) + LAValue;
                            }
                            else if (PolicyTerm == 20)
                            {
                                double LAValue = IHelper.CalcLoyality(20, PolicySum, Xplan);
                                IMaturity.LA = LAValue;
                                IMaturity.MatAmount = IMaturity.MatAmount - (PolicySum * 40.0 / 100.0) + LAValue;
                            }
                            break;

                        // Maturity is one basic premium plus loyalty on the sum.
                        case 175:
                        case 816:
                        case 916:
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, PolicySum);
                            IMaturity.MatAmount = IOcr.PolicyBasicPremium + IMaturity.LA;
                            break;

                        // Based on one sixth of the sum. Example: 600000 with term 5 gives 100000
                        // + 90 × 100 × 5 = 145000. The reported basic amount stays the full sum.
                        case 195:
                            if (PolicyTerm == 5)
                            {
                                IMaturity.GA = 90 * ((IMaturity.Amount / 6) / 1000) * PolicyTerm;
                                IMaturity.MatAmount = (IMaturity.Amount / 6) + IMaturity.GA;
                            }
                            else
                            {
                                IMaturity.GA = 100 * ((IMaturity.Amount / 6) / 1000) * PolicyTerm;
                                IMaturity.MatAmount = (IMaturity.Amount / 6) + IMaturity.GA;
                            }
                            break;

                        // Same one-sixth base as plan 195, at 65 per thousand for term 9 and 70
                        // otherwise.
                        case 196:
                            if (PolicyTerm == 9)
                            {
                                IMaturity.GA = 65 * ((IMaturity.Amount / 6) / 1000) * PolicyTerm;
                                IMaturity.MatAmount = (IMaturity.Amount / 6) + IMaturity.GA;
                            }
                            else
                            {
                                IMaturity.GA = 70 * ((IMaturity.Amount / 6) / 1000) * PolicyTerm;
                                IMaturity.MatAmount = (IMaturity.Amount / 6) + IMaturity.GA;
                            }
                            break;

                        // Plan 199 needs the age for the helper lookup.
                        case 199:
                            if (Age == 0)
                            {
                                IsError = true;
                                ExceptionMessage = "Age Of Policy Holder Is Required To Calculate Maturity In This Plan.";
                                if (CalculationFailed != null)
                                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                return;
                            }
                            // A helper result of 0 means no maturity entry exists for this age and
                            // term.
                            IMaturity.MatAmount = IHelper.MaturitySumFor199(IOcr.PolicyBasicPremium, (int)Age, (int)PolicyTerm);
                            if (IMaturity.MatAmount == 0)
                            {
                                IsError = true;
                                ExceptionMessage = "Sorry, This Term Is Not Applicable For This Age.";
                                if (CalculationFailed != null)
                                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                return;
                            }
                            break;

                        case 807:
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, PolicySum);
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.LA;
                            break;

                        case 809:
                        case 827:
                        case 831:
                        case 843:
                        case 844:
                        case 846:
                        case 853:
                        case 943:
                        case 944:
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, PolicySum);
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.LA;
                            break;

                        // The helper computes the basic amount from premium, age, term and paying
                        // term, and loyalty is based on that amount.
                        case 813:
                        case 837:
                            IMaturity.Amount = IHelper.CalculateMaturitySumAssured(IOcr.PolicyPlan, IOcr.PolicyBasicPremium, Age, PolicyTerm, PolicyPT);
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.LA;
                            break;

                        // Same helper basic amount, paid at 65%, with loyalty on the full sum.
                        case 826:
                            IMaturity.Amount = IHelper.CalculateMaturitySumAssured(IOcr.PolicyPlan, IOcr.PolicyBasicPremium, Age, PolicyTerm, PolicyPT);
                            IMaturity.Amount *= (65.0 / 100);
                            IMaturity.LA = Loyalty(Xplan, PolicyTerm, PolicySum);
                            IMaturity.MatAmount = IMaturity.Amount + IMaturity.LA;
                            break;

                        // Share of the sum by term: 55% at 16, 40% at 20, 25% at 24. Other terms
                        // give 0 before loyalty.
                        case 841:
                            double SA = 0;
                            switch (PolicyTerm)
                            {
                                case 16:
                                    SA = 55;
                                    break;

                                case 20:
                                    SA = 40;
                                    break;

                                case 24:
                                    SA = 25;
                                    break;
                            }
                            double MA = IMaturity.Amount * SA / 100;
                            double LA = IHelper.CalcLoyality(PolicyTerm, MA, Xplan);
                            IMaturity.LA = LA;
                            IMaturity.MatAmount = Math.Round(MA + LA);
                            break;

                        case 847:
                        case 848:
                        case 947:
                        case 948:
                            // Maturity is a term-dependent share of the sum, plus GA, plus
                            // loyalty.
                            SA = 0;
                            switch (PolicyTerm)
                            {
                                case 14:
                                    SA = 40;
                                    break;

                                case 16:
                                    SA = 30;
                                    break;

                                case 18:
                                    SA = 20;
                                    break;

                                case 20:
                                    SA = 10;
                                    break;
                            }
                            MA = IMaturity.Amount * SA / 100;
                            // GA is 250 per thousand plus 55 per thousand for each year beyond 5.
                            // Example: sum 100000 and term 16 give MA 30000 and GA 25000 + 60500 =
                            // 85500.
                            double Diff = PolicyTerm - 5;
                            double GA1 = 250 * (IMaturity.Amount / 1000);
                            double GA2 = 55 * Diff * (IMaturity.Amount / 1000);
                            IMaturity.GA = Math.Round(GA1 + GA2);
                            LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            IMaturity.LA = LA;
                            IMaturity.MatAmount = Math.Round(MA + LA + IMaturity.GA);
                            break;

                        // GA at 50 per thousand a year, rounded, added to the full sum with
                        // loyalty.
                        case 860:
                            IMaturity.GA = Math.Round(50 * PolicyTerm * (IMaturity.Amount / 1000));
                            LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            IMaturity.LA = LA;
                            IMaturity.MatAmount = Math.Round(PolicySum + LA + IMaturity.GA);
                            break;

                        // Maturity is the full sum plus loyalty.
                        case 861:
                            LA = Loyalty(Xplan, PolicyTerm, IMaturity.Amount);
                            IMaturity.LA = LA;
                            IMaturity.MatAmount = Math.Round(PolicySum + LA);
                            break;

                        // GA stacks tiers: term 20 gives 750 per thousand, term 30 adds 550 and
                        // term 40 adds 600. Example: sum 200000 and term 30 give 150000 + 110000 =
                        // 260000, so maturity is 460000.
                        case 863:
                            double TQ = PolicySum / 1000;
                            double TG1 = 0, TG2 = 0, TG3 = 0;
                            if (PolicyTerm == 20)
                            {
                                TG1 = 750 * TQ;
                            }
                            else if (PolicyTerm == 30)
                            {
                                TG1 = 750 * TQ;
                                TG2 = 550 * TQ;
                            }
                            else if (PolicyTerm == 40)
                            {
                                TG1 = 750 * TQ;
                                TG2 = 550 * TQ;
                                TG3 = 600 * TQ;
                            }
                            IMaturity.GA = TG1 + TG2 + TG3;
                            IMaturity.MatAmount = Math.Round(PolicySum + IMaturity.GA);
                            break;

                        // Half the sum plus tiered GA. Example: sum 200000 and term 20 give GA
                        // 50000 + 55000 + 120000 = 225000, so maturity is 325000.
                        case 864:
                            TQ = PolicySum / 1000;
                            TG1 = 0; TG2 = 0; TG3 = 0;
                            if (PolicyTerm == 15)
                            {
                                TG1 = 250 * TQ;
                                TG2 = 275 * TQ;
                                TG3 = 300 * TQ;
                            }
                            else if (PolicyTerm == 20)
                            {
                                TG1 = 250 * TQ;
                                TG2 = 275 * TQ;
                                TG3 = 600 * TQ;
                            }
                            else if (PolicyTerm == 25)
                            {
                                TG1 = 250 * TQ;
                                TG2 = 275 * TQ;
                                TG3 = 900 * TQ;
                            }
                            IMaturity.GA = Math.Round(TG1 + TG2 + TG3);
                            IMaturity.MatAmount = Math.Round(PolicySum * 50 / 100 + IMaturity.GA);
                            break;

                        // Plan 865 maps SurvivalOption 1 to 4 to A to D, and any other value is
                        // refused.
                        case 865:
                            string SelectedOption;
                            switch (IOcr.SurvivalOption)
                            {
                                case 1:// A
                                    SelectedOption = "A";
                                    break;
                                case 2:// B
                                    SelectedOption = "B";
                                    break;
                                case 3:// C
                                    SelectedOption = "C";
                                    break;
                                case 4:// D
                                    SelectedOption = "D";
                                    break;
                                default:
                                    SelectedOption = "";
                                    break;
                            }


                            // With no option, MatAmount is 0 and the failure is reported.
                            if (string.IsNullOrEmpty(SelectedOption))
                            {
                                IMaturity.MatAmount = 0;
                                IsError = true;
                                ExceptionMessage = "Policy Benefit Option Must Be Selected.";
                                if (CalculationFailed != null)
                                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                return;
                            }
                            // With the default MaturityAmount, maturity is the last entry of the
                            // same income schedule CalculateSurvivalBenefit builds for this plan,
                            // GTB included.
                            if (IMaturityType == MaturityType.MaturityAmount)
                            {
                                if (string.IsNullOrEmpty(SelectedOption))
                                {
                                    IsError = true;
                                    ExceptionMessage = "Policy Benefit Option Must Be Selected.";
                                    if (CalculationFailed != null)
                                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                    return;
                                }
                                // Income years follow the paying term, or the policy term when the
                                // paying term is 1.
                                int Terminal = (int)PolicyPT == 1 ? (int)PolicyTerm : (int)PolicyPT;
                                int Count = 1;
                                string GuarnteedIncomeBenefit = IHelper.DhanSanchayGuarnteedIncomeBenefit(SelectedOption, PolicyTerm, PolicyPT);
                                float GIBValue = 0f;
                                if (float.TryParse(GuarnteedIncomeBenefit, out float GIBVal))
                                {
                                    string Incentives = IHelper.DhanSanchayIncentives(SelectedOption, PolicyTerm, IOcr.PolicyBasicPremium);
                                    if (float.TryParse(Incentives, out float IncentivesVal))
                                    {
                                        GIBValue = GIBVal + ((GIBVal * IncentivesVal) / 100);
                                    }
                                }

                                string GuarnteedTerminalBenefit = IHelper.DhanSanchayGuarnteedTerminalBenefit(SelectedOption, IOcr.PolicyAge, PolicyTerm, PolicyPT);
                                float GTBValue = 0f;
                                if (float.TryParse(GuarnteedTerminalBenefit, out float GTBVal))
                                {
                                    string Incentives = IHelper.DhanSanchayIncentives(SelectedOption, PolicyTerm, IOcr.PolicyBasicPremium);
                                    if (float.TryParse(Incentives, out float IncentivesVal))
                                    {
                                        GTBValue = GTBVal + ((GTBVal * IncentivesVal) / 100);
                                    }
                                }
                                // Terminal benefit rate times basic premium, rounded, also
                                // reported on its own.
                                IMaturity.GTB = Math.Round(IOcr.PolicyBasicPremium * GTBValue);

                                int[] Terms = new int[Terminal];
                                DateTime[] DueDates = new DateTime[Terminal];
                                double[] SumAmounts = new double[Terminal];
                                // The schedule starts at the end of the term, as in
                                // CalculateSurvivalBenefit.
                                DateTime TempDate = CalendarDate.AddYears((int)PolicyTerm);
                                double FinalCumulativeValue = 0;
                                for (int index = 0; index < Terminal; index++)
                                {
                                    Terms[index] = Count;
                                    DueDates[index] = TempDate.AddYears(index);
                                    if (SelectedOption.Equals("A") || SelectedOption.Equals("C") || SelectedOption.Equals("D"))
                                    {
                                        double NonCumulativeValue = Math.Round(IOcr.PolicyBasicPremium * GIBValue);
                                        //-- Adding Terminal Benefit If Last Year
                                        if (Count == Terminal)
                                        {
                                            IMaturity.GIB = Math.Round(NonCumulativeValue);
                                            NonCumulativeValue += IMaturity.GTB;
                                        }
                                        SumAmounts[index] = NonCumulativeValue;
                                    }
                                    else
                                    {
                                        if (Count == 1)
                                            FinalCumulativeValue = Math.Round(IOcr.PolicyBasicPremium * GIBValue);
                                        else
                                            FinalCumulativeValue = FinalCumulativeValue + (FinalCumulativeValue * 5.0 / 100);

                                        //-- Adding Terminal Benefit If Lastyear
                                        if (Count == Terminal)
                                        {
                                            IMaturity.GIB = Math.Round(FinalCumulativeValue);
                                            FinalCumulativeValue += IMaturity.GTB;
                                        }
                                        SumAmounts[index] = FinalCumulativeValue;
                                    }
                                    Count++;
                                }
                                // Maturity is the last payment. A paying and policy term of 0
                                // makes SumAmounts empty, so this index throws and the catch
                                // reports it.
                                IMaturity.MatAmount = Math.Round(SumAmounts[Terminal - 1]);
                            }
                            else
                            {

                                // MaturitySumAssured multiplies the basic premium by the
                                // guaranteed maturity rate. If that rate does not parse, MatAmount
                                // stays 0.
                                string GuarnteedMaturityBenefit = IHelper.DhanSanchayGuarnteedMaturityBenefitModal(SelectedOption, IOcr.PolicyAge, PolicyTerm, PolicyPT);
                                float GMBValue = 0f;
                                if (float.TryParse(GuarnteedMaturityBenefit, out float GMBVal))
                                {
                                    string Incentives = IHelper.DhanSanchayIncentives(SelectedOption, PolicyTerm, IOcr.PolicyBasicPremium);
                                    if (float.TryParse(Incentives, out float IncentivesVal))
                                    {
                                        GMBValue = GMBVal + ((GMBVal * IncentivesVal) / 100);
                                    }
                                    IMaturity.MatAmount = Math.Round(IOcr.PolicyBasicPremium * GMBValue);
                                }
                            }
                            break;

                        // Plan 866 accepts only options A (1) and B (2).
                        case 866:
                            string SurvivalOption;
                            switch (IOcr.SurvivalOption)
                            {
                                case 1:// A
                                    SurvivalOption = "A";
                                    break;
                                case 2:// B
                                    SurvivalOption = "B";
                                    break;
                                default:
                                    SurvivalOption = "";
                                    break;
                            }


                            if (string.IsNullOrEmpty(SurvivalOption))
                            {
                                IsError = true;
                                ExceptionMessage = "Policy Benefit Option Must Be Selected.";
                                if (CalculationFailed != null)
                                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                return;
                            }

                            // Same per-thousand rate bands as the survival schedule for this plan.
                            double GuaranteedSurrenderValue = 0;
                            if (SurvivalOption == "A")
                            {
                                if (InRange(PolicySum, 245000, 125000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 60 : 65;
                                }
                                else if (InRange(PolicySum, 695000, 250000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 65 : 70;
                                }
                                else if (PolicySum >= 700000)
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 70 : 75;
                                }
                            }
                            else
                            {
                                if (InRange(PolicySum, 245000, 125000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 25 : 30;
                                }
                                else if (InRange(PolicySum, 695000, 250000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 30 : 35;
                                }
                                else if (PolicySum >= 700000)
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 35 : 40;
                                }
                            }

                            // GA is rate × sum/1000 × term. Example: sum 300000, option A and term
                            // 10 give 65 × 300 × 10 = 195000, so maturity is 495000.
                            IMaturity.GA = ((PolicySum / 1000) * GuaranteedSurrenderValue) * PolicyTerm;
                            IMaturity.MatAmount = Math.Round(PolicySum + IMaturity.GA);
                            break;

                        // Plan 868 pays the sum assured alone.
                        case 868:
                            IMaturity.GA = 0;
                            IMaturity.MatAmount = PolicySum;
                            break;

                        // Plan 869 takes the same option rule and bands as plan 866.
                        case 869:
                            string SurvOption;
                            switch (IOcr.SurvivalOption)
                            {
                                case 1:// A
                                    SurvOption = "A";
                                    break;
                                case 2:// B
                                    SurvOption = "B";
                                    break;
                                default:
                                    SurvOption = "";
                                    break;
                            }


                            if (string.IsNullOrEmpty(SurvOption))
                            {
                                IsError = true;
                                ExceptionMessage = "Policy Benefit Option Must Be Selected.";
                                if (CalculationFailed != null)
                                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
                                return;
                            }

                            // Reset before the bands because this switch section shares the
                            // variable declared in the plan 866 case.
                            GuaranteedSurrenderValue = 0;

                            if (SurvOption == "A")
                            {
                                if (InRange(PolicySum, 245000, 125000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 60 : PolicyTerm == 15 ? 65 : 65;
                                }
                                else if (InRange(PolicySum, 695000, 250000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 65 : PolicyTerm == 15 ? 70 : 70;
                                }
                                else if (PolicySum >= 700000)
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 70 : PolicyTerm == 15 ? 75 : 75;
                                }
                            }
                            else
                            {
                                if (InRange(PolicySum, 245000, 125000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 25 : PolicyTerm == 15 ? 30 : 30;
                                }
                                else if (InRange(PolicySum, 695000, 250000))
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 30 : PolicyTerm == 15 ? 35 : 35;
                                }
                                else if (PolicySum >= 700000)
                                {
                                    GuaranteedSurrenderValue = PolicyTerm == 10 ? 35 : PolicyTerm == 15 ? 40 : 40;
                                }
                            }

                            IMaturity.GA = ((PolicySum / 1000) * GuaranteedSurrenderValue) * PolicyTerm;
                            IMaturity.MatAmount = Math.Round(PolicySum + IMaturity.GA);
                            break;

                        // Plan 871 reports maturity 0.
                        case 871:
                            IMaturity.GA = 0;
                            IMaturity.MatAmount = 0;
                            break;
                    }
                }

                // A term of 0 leaves no maturity date.
                if (PolicyTerm != 0)
                {
                    if (PlanType.Equals(AnnuityType))
                    {
                        IMaturity.MatDate = "";
                    }
                    else
                    {
                        if (Xplan == 865)
                        {
                            // Plan 865 matures after its income years too: commencement plus PT
                            // plus term. Example: term 10 and paying term 10 give 20 years.
                            int Lastyear = (int)PT + (int)PolicyTerm;
                            MaturityDate = CalendarDate.AddYears(Lastyear);
                            IMaturity.MatDate = MaturityDate.ToString("yyyy'-'MM'-'dd");
                        }
                        else
                        {
                            // Plan 149 matures at the end of its paying term; others at the end of
                            // the term.
                            MaturityDate = CalendarDate.AddYears(Convert.ToInt32(IOcr.PolicyPlan == "149" ? PolicyPT : PolicyTerm));
                            IMaturity.MatDate = MaturityDate.ToString("yyyy'-'MM'-'dd");
                        }
                    }
                }
                else
                    IMaturity.MatDate = "";

                // The reported premium end date is commencement plus 12 × paying term months, less
                // one mode interval. Example: paying term 20 in quarterly mode gives 240 − 3 = 237
                // months.
                if (PolicyPT != 0)
                {
                    string Mod = FixPaymentMode(IOcr.PolicyMode);
                    PremiumMonths = 12 * PolicyPT + "";
                    switch (Mod)
                    {
                        case "Q":
                            PremiumMonths = (Convert.ToDouble(PremiumMonths) - 3).ToString();
                            break;

                        case "H":
                            PremiumMonths = (Convert.ToDouble(PremiumMonths) - 6).ToString();
                            break;

                        case "Y":
                            PremiumMonths = (Convert.ToDouble(PremiumMonths) - 12).ToString();
                            break;

                        default:
                            PremiumMonths = (Convert.ToDouble(PremiumMonths) - 1).ToString();
                            break;
                    }
                    // Reuses the MaturityDate variable only as a scratch value; the maturity date
                    // was already stored.
                    MaturityDate = CalendarDate.AddMonths(Convert.ToInt32(PremiumMonths));
                    IMaturity.PremiumEndDate = MaturityDate.ToString("yyyy'-'MM'-'dd");
                }
                // Every component goes out as a string, so a caller must parse them back.
                ResultIntent = new Intent();
                ResultIntent.PutExtra("BasicAmount", IMaturity.Amount.ToString());
                ResultIntent.PutExtra("MaturityAmount", IMaturity.MatAmount.ToString());
                ResultIntent.PutExtra("FinalAdditionBonus", IMaturity.FAB.ToString());
                ResultIntent.PutExtra("GuarnteedAddition", IMaturity.GA.ToString());
                ResultIntent.PutExtra("GuarnteedTerminalBenefit", IMaturity.GTB.ToString());
                ResultIntent.PutExtra("GuarnteedIncomeBenefit", IMaturity.GIB.ToString());
                ResultIntent.PutExtra("InterimBonus", IMaturity.IBonus.ToString());
                ResultIntent.PutExtra("LoyaltyAddition", IMaturity.LA.ToString());
                ResultIntent.PutExtra("VestedBonus", IMaturity.VBonus.ToString());
                ResultIntent.PutExtra("MaturityDate", IMaturity.MatDate.ToString());
                ResultIntent.PutExtra("PremiumEndDate", IMaturity.PremiumEndDate.ToString());
                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;

                LogError("CalculateMaturityException", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Inclusive at both ends, with max given before min. Example: InRange(250000, 695000,
        /// 250000) is true.
        /// </summary>
        public bool InRange(double IValue, double IMax, double IMin = 0) => (IValue >= IMin && IValue <= IMax);

        /// <summary>
        /// Returns the due date one mode interval before FUPDate, as dd/MM/yyyy. S steps back 12
        /// months like Y. Example: 2024-07-01 with Q gives 01/04/2024.
        /// </summary>
        public string PremiuPaidDate(DateTime FUPDate, string Mode)
        {
            string PremiumsDueDate;
            switch (Mode)
            {
                case "Y":
                    PremiumsDueDate = FUPDate.AddMonths(-12).ToString("dd'/'MM'/'yyyy");
                    break;

                case "H":
                    PremiumsDueDate = FUPDate.AddMonths(-6).ToString("dd'/'MM'/'yyyy");
                    break;

                case "Q":
                    PremiumsDueDate = FUPDate.AddMonths(-3).ToString("dd'/'MM'/'yyyy");
                    break;

                case "S":
                    PremiumsDueDate = FUPDate.AddMonths(-12).ToString("dd'/'MM'/'yyyy");
                    break;

                default:
                    PremiumsDueDate = FUPDate.AddMonths(-1).ToString("dd'/'MM'/'yyyy");
                    break;
            }

            return PremiumsDueDate;
        }

        /// <summary>
        /// Works out surrender value, loan value, accrued and interim bonus and paid-up value. It
        /// refuses closed policies and term or unit-linked plans, then checks the minimum years of
        /// premium paid. It then builds accrued bonus from bonus tables or per-plan additions, a
        /// paid-up value from factor tables, and surrender from the plan's surrender table. Plan
        /// 165 takes its own path and returns early.
        /// </summary>
        private void CalculateLoanAndSurrender()
        {
            try
            {
                PolicyData IOcr = IPolicyData;
                string PolicyMode = FixPaymentMode(IOcr.PolicyMode);
                // Statuses are compared exactly, including case.
                string[] PolicyStatus = { "Matured", "Maturity Claim Paid", "Death Claim", "Surrendered", "Discounted Claim", "Foreclosed", "Cancelled" };
                PolicyStatus = Array.FindAll(PolicyStatus, x => x.Equals(IOcr.PolicyStatusDesc));
                if (PolicyStatus.Length > 0)
                {
                    IsError = true;
                    ExceptionMessage = "Policy Status Is '" + IOcr.PolicyStatusDesc + "'. Loan Or Surrender Can Not Be Calculated.";
                    if (CalculationFailed != null)
                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                    return;
                }

                // The helper's type names must equal the constants exactly to be refused.
                string PlanType = IHelper.PlanTypeName(IOcr.PolicyPlan);
                if (PlanType.Equals(TermInsurance) || PlanType.Equals(UnitLinked))
                {
                    IsError = true;
                    ExceptionMessage = "This Plan Is Either Term Insurance Type Or ULIP Type. Loan Or Surrender Can Not Be Calculated.";
                    if (CalculationFailed != null)
                        CalculationFailed.OnCalculationFailed(ExceptionMessage);
                    return;
                }

                //-- Created For Retreiving Details
                bool ForCustomerService = false;

                double y;

                // When the minimum is not met but
                // RetrieveBonusInformationIfLoanOrSurrenderIsNotAvailable is set, the run
                // continues and reports loan and surrender as 0.
                double PolicyTerm = IOcr.PolicyTerm;
                double PolicyPT = IOcr.PolicyPayingTerm;
                double PolicySum = IOcr.PolicySum;

                double Age = 0;
                if (!string.IsNullOrEmpty(IOcr.PolicyAge))
                    Age = Convert.ToDouble(IOcr.PolicyAge);
                else
                {
                    if (!string.IsNullOrEmpty(IOcr.PolicyDateOfBirth))
                    {
                        DateTime Today = DateTime.Today.Date;
                        Diff IDiff = DateDifference(Today.ToString("dd'/'MM'/'yyyy"), IOcr.PolicyDateOfBirth);
                        double IPlusOne = 0;
                        if (IDiff.Months >= 6)
                            IPlusOne = 1;

                        Age = IDiff.Years + IPlusOne;
                    }
                }

                DateTime ComDate;
                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out ComDate))
                    ComDate = DateTime.ParseExact(ComDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                else if (DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out ComDate))
                    ComDate = DateTime.ParseExact(ComDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // Written back as commencement plus paying term.
                DateTime PrmDueDate = ComDate.AddYears((int)PolicyPT);
                IOcr.PremiumEndDate = PrmDueDate.ToString("yyyy'-'MM'-'dd");

                DateTime CurrentDate = DateTime.Today.Date;
                string CurrentDateStr = CurrentDate.ToString("dd'/'MM'/'yyyy");
                // An empty next due is filled in and written back. Single premium uses today's
                // date and other modes use the premium end date.
                if (string.IsNullOrEmpty(IOcr.PolicyNextDue))
                {
                    if (PolicyMode.Equals("S"))
                        IOcr.PolicyNextDue = CurrentDateStr;
                    else
                        IOcr.PolicyNextDue = IOcr.PremiumEndDate;
                }

                DateTime PremiumPaid;

                if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out PremiumPaid))
                    PremiumPaid = DateTime.ParseExact(PremiumPaid.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out PremiumPaid))
                    PremiumPaid = DateTime.ParseExact(PremiumPaid.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                // dd/MM/yyyy strings for DateDifference.
                string PolicyNextDue = PremiumPaid.ToString("dd'/'MM'/'yyyy");
                string CalendarDates = ComDate.ToString("dd'/'MM'/'yyyy");
                string PaidUpTo = PremiuPaidDate(PremiumPaid, PolicyMode);

                if (!string.IsNullOrEmpty(IOcr.CalculationDate))
                    CurrentDateStr = IOcr.CalculationDate;

                // Only a yyyy-MM-dd calculation date is converted; a dd/MM/yyyy one is used as
                // given.
                if (DateTime.TryParseExact(CurrentDateStr, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CurrentDate))
                {
                    CurrentDate = DateTime.ParseExact(CurrentDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                    CurrentDateStr = CurrentDate.ToString("dd'/'MM'/'yyyy");
                }

                // y counts whole years of premium paid (next due minus commencement).
                y = DateDifference(PolicyNextDue, CalendarDates).Years;

                // Plans 112, 151, 162 and 863 need the holder to be 18 and one year paid. All
                // other plans need 2 or 3 years unless the mode is single.
                if (!(IOcr.PolicyPlan == "112" || IOcr.PolicyPlan == "151" || IOcr.PolicyPlan == "162" || IOcr.PolicyPlan == "863"))
                {
                    string PlanTemp = IOcr.PolicyPlan;
                    // The listed plans need 2 years and every other plan 3. Example: 2 years 11
                    // months paid gives y = 2, which fails a 3-year plan.
                    int MinimumYears = PlanTemp == "914" ||
                                                        PlanTemp == "915" ||
                                                        PlanTemp == "916" ||
                                                        PlanTemp == "917" ||
                                                        PlanTemp == "920" ||
                                                        PlanTemp == "921" ||
                                                        PlanTemp == "932" ||
                                                        PlanTemp == "933" ||
                                                        PlanTemp == "934" ||
                                                        PlanTemp == "936" ||
                                                        PlanTemp == "943" ||
                                                        PlanTemp == "944" ||
                                                        PlanTemp == "945" ||
                                                        PlanTemp == "947" ||
                                                        PlanTemp == "948" ||
                                                        PlanTemp == "845" ||
                                                        PlanTemp == "871" ? 2 : 3;

                    // The single-premium exemption compares the raw PolicyMode with "S".
                    if (y < MinimumYears && IOcr.PolicyMode != "S")
                    {
                        // Without the retrieve flag the run stops with the failure message.
                        if (!IOcr.RetrieveBonusInformationIfLoanOrSurrenderIsNotAvailable)
                        {
                            IsError = true;
                            ExceptionMessage = "Premium Need To Be Paid For Atleast " + MinimumYears.ToString() + " Year(s).";
                            if (CalculationFailed != null)
                                CalculationFailed.OnCalculationFailed(ExceptionMessage);
                            return;
                        }

                        // Continues only to return bonus figures; loan and surrender are reported
                        // as 0 at the end.
                        ForCustomerService = true;
                    }
                }
                else if (Age < 18)
                {
                    // For these four plans a holder under 18 fails, with the same retrieve-flag
                    // escape.
                    if (!IOcr.RetrieveBonusInformationIfLoanOrSurrenderIsNotAvailable)
                    {
                        IsError = true;
                        ExceptionMessage = "Policy Holder's Age Must Be Atleast 18 Years.";
                        if (CalculationFailed != null)
                            CalculationFailed.OnCalculationFailed(ExceptionMessage);
                        return;
                    }

                    ForCustomerService = true;
                }
                else
                {
                    // Otherwise these four plans need one full year paid.
                    if (y < 1)
                    {
                        if (!IOcr.RetrieveBonusInformationIfLoanOrSurrenderIsNotAvailable)
                        {
                            IsError = true;
                            ExceptionMessage = "Premium Need To Be Paid For Atleast 1 Year(s).";
                            if (CalculationFailed != null)
                                CalculationFailed.OnCalculationFailed(ExceptionMessage);
                            return;
                        }

                        ForCustomerService = true;
                    }
                }


                // Accrued and interim bonus and paid-up value start at 0 and are filled by the
                // steps below.
                double AccruedBonus = 0;
                double InterimBonus = 0;
                double PaidUp = 0;

                // IDiffValue keeps the years, months and days paid. Counts holds the whole years
                // and is used for the bonus and paid-up lookups below.
                Diff IDiffValue = DateDifference(PolicyNextDue, CalendarDates);
                Counts = IDiffValue.Years;
                // Decides between the bonus-table path and the per-plan guaranteed additions
                // below.
                string BonusCategory = new CommonFunction.Resources.IBonusCategory().GetBonusCategory(IOcr.PolicyPlan);

                bool IsBonusAccrued;
                // Some plans accrue after 5 years paid, some always and some never; all others
                // after 3.
                switch (IOcr.PolicyPlan)
                {
                    case "101":
                    case "102":
                    case "109":
                    case "113":
                    case "159":
                        IsBonusAccrued = Counts >= 5;
                        break;

                    case "112":
                    case "151":
                    case "162":
                    case "167":
                    case "195":
                    case "845":
                    case "871":
                    case "945":
                        IsBonusAccrued = true;
                        break;

                    case "3":
                    case "7":
                    case "11":
                    case "18":
                    case "47":
                    case "94":
                    case "104":
                    case "105":
                    case "111":
                    case "150":
                        IsBonusAccrued = false;
                        break;

                    default:
                        IsBonusAccrued = Counts >= 3;
                        break;
                }

                // The retrieve mode always computes bonus so it can be reported.
                if (ForCustomerService)
                    IsBonusAccrued = true;

                // Policies starting before the first bonus year get no bonus here.
                if (!string.IsNullOrEmpty(BonusCategory))
                {
                    double YearsValue = ComDate.Year;
                    double MinValue = IHelper.MinYearInBonus(BonusCategory);
                    // Compared as calendar years, as in CalculateMaturity.
                    if (YearsValue >= MinValue)
                    {
                        if (IsBonusAccrued)
                        {
                            // The accrued bonus starts as the helper rate for the commencement
                            // date per thousand of sum, rounded.
                            double Rate = IHelper.GetNewBonusRate(ComDate, BonusCategory, PolicyTerm, PolicySum);
                            double MaxValue = IHelper.MaxYearInBonus(BonusCategory);
                            double CurrentRate = IHelper.GetCurrentNewBonusRate(MaxValue, BonusCategory, PolicyTerm, PolicySum);
                            AccruedBonus = Math.Round(PolicySum / 1000 * Rate);
                            // The latest bonus year is looked up with a condition string chosen by
                            // whether the commencement month is April or later.
                            if (ComDate.Month >= 4)
                                MaxValue = IHelper.MaxYearInBonusWithCondition(BonusCategory, "BONUSAD");
                            else
                                MaxValue = IHelper.MaxYearInBonusWithCondition(BonusCategory, "BONUSJM");

                            // Interim bonus covers time after the latest declared bonus or a part
                            // year.
                            if ((MaxValue - ComDate.Year + 1 < Counts) || IDiffValue.Months != 0)
                            {
                                // With whole years only, the ratio is the excess years over the
                                // declared ones, capped at 1. With part years, it is months/12; 6
                                // months at rate 45 on sum 100000 gives 100 × 45 × 0.5 = 2250.
                                if (IDiffValue.Months == 0)
                                {
                                    double Ratio = IDiffValue.Years - (MaxValue - ComDate.Year + 1);
                                    if (Ratio > 1)
                                        Ratio = 1;
                                    InterimBonus = Math.Round(PolicySum / 1000 * CurrentRate * Ratio);
                                }
                                else
                                {
                                    InterimBonus = Math.Round(PolicySum / 1000 * CurrentRate * (IDiffValue.Months / 12));
                                }
                            }

                            // When declared bonus years exceed years paid, the rate for the next
                            // due date is taken off. Example: a 2015 start with latest year 2022
                            // covers 8 years, so 5 years paid is reduced.
                            if ((MaxValue - ComDate.Year + 1) > Counts)
                            {
                                Rate = IHelper.GetNewBonusRate(PremiumPaid, BonusCategory, PolicyTerm, PolicySum);
                                AccruedBonus = Math.Round(AccruedBonus - ((PolicySum / 1000) * Rate));
                            }
                        }
                        else
                        {
                            InterimBonus = 0;
                            AccruedBonus = 0;
                        }
                    }
                    else
                        SurrenderAmount = 0;
                }
                else
                {
                    // Without a bonus category, guaranteed additions accrue per whole year paid,
                    // by plan.
                    if (IsBonusAccrued)
                    {
                        double TempSum;
                        switch (IOcr.PolicyPlan)
                        {
                            // Example: plan 112 with sum 100000 and 4 years paid gives 75 × 100 ×
                            // 4 = 30000.
                            case "112":
                                AccruedBonus = 75 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "113":
                                AccruedBonus = 80 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "114":
                                AccruedBonus = 100 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "123":
                            case "124":
                            case "125":
                            case "126":
                            case "128":
                            case "131":
                                AccruedBonus = 70 * ((PolicySum) / 1000) * Counts;
                                break;

                            // Writes the TotalAmount field, not a local, as the compounding plans
                            // below do.
                            case "132":
                                TotalAmount = PolicySum;
                                for (int i = 0; i < Counts; i++)
                                {
                                    TempSum = 85 * (TotalAmount / 1000);
                                    TotalAmount += TempSum;
                                    AccruedBonus += TempSum;
                                }
                                break;

                            case "136":
                                AccruedBonus = 60 * ((PolicySum) / 1000) * Counts;
                                break;

                            // Here the first six years (i = 0 to 5) use 75 and later years 80, and
                            // the running total keeps unrounded additions.
                            case "141":
                                TotalAmount = PolicySum;
                                for (int i = 0; i < Counts; i++)
                                {
                                    if (i > 5)
                                    {
                                        TempSum = 80 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                    else
                                    {
                                        TempSum = 75 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                }
                                break;

                            case "142":
                                TotalAmount = PolicySum;
                                for (int i = 0; i < Counts; i++)
                                {
                                    if (i > 5)
                                    {
                                        TempSum = 65 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                    else
                                    {
                                        TempSum = 60 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                }
                                break;

                            case "143":
                            case "158":
                                TotalAmount = PolicySum;
                                for (int i = 0; i < Counts; i++)
                                {
                                    TempSum = 60 * (TotalAmount / 1000);
                                    TotalAmount += TempSum;
                                    AccruedBonus += TempSum;
                                }
                                break;

                            case "151":
                                AccruedBonus = 70 * ((PolicySum) / 1000) * Counts;
                                break;
                            case "154":
                            case "155":
                            case "156":
                            case "157":
                                AccruedBonus = 65 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "159":
                                AccruedBonus = 75 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "160":
                                AccruedBonus = 50 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "162":
                            case "167":
                                AccruedBonus = 50 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "165":
                                // Plan 165 computes and reports its own values, then returns. A
                                // factor looked up by whole years paid and age is applied to one
                                // hundredth of sum/250.
                                double SAA = Convert.ToDouble(IHelper.DFirst("SUMFACTOR", "SUR165", "TERM = '" + Counts.ToString() + "' AND AGE = '" + Age + "'"));
                                double BAA = PolicySum / 250;
                                TotalAmount = ((BAA) / 100) * SAA;
                                // Over one extra month adds interest at 8% a year for those
                                // months, rounded to one decimal.
                                if (IDiffValue.Months > 1)
                                    TotalAmount += Math.Round(TotalAmount * 0.08 / 12 * IDiffValue.Months, 1);
                                // Three and four completed years are cut to 80% and 90%.
                                if (Counts == 3)
                                    TotalAmount *= 0.8;
                                else if (Counts == 4)
                                    TotalAmount *= 0.9;
                                // Six or more extra months count as another year for the loyalty
                                // lookup.
                                if (IDiffValue.Months >= 6)
                                    IDiffValue.Years += 1;
                                double CompletedYears = (int)IDiffValue.Years;
                                // Loyalty uses BAA × 12 as the yearly premium argument.
                                double LoyaltyValue = IHelper.CalcLoyality(CompletedYears, TotalAmount, 165, BAA * 12);
                                SurrenderAmount = TotalAmount + LoyaltyValue;
                                // Loan is 85% of surrender, rounded to the nearest 250 by RoundMe.
                                LoanVal = RoundMe(SurrenderAmount * 85 / 100, 250);
                                ResultIntent = new Intent();
                                ResultIntent.PutExtra("LoanVal", LoanVal.ToString());
                                ResultIntent.PutExtra("SurrenderAmount", SurrenderAmount.ToString());
                                ResultIntent.PutExtra("InterimBonus", InterimBonus.ToString());
                                ResultIntent.PutExtra("GuaranteedSurrenderValue", AccruedBonus.ToString());
                                ResultIntent.PutExtra("TotalBonus", TotalBonus.ToString());
                                ResultIntent.PutExtra("PaidUpAmount", PaidUp.ToString());
                                if (CalcualtionSuccess != null)
                                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
                                return;

                            case "166":
                                TotalAmount = PolicySum;
                                for (int i = 0; i < Counts; i++)
                                {
                                    if (i > 5)
                                    {
                                        TempSum = 45 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                    else
                                    {
                                        TempSum = 40 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                }
                                break;

                            case "171":
                                TotalAmount = PolicySum;
                                for (int i = 0; i < Counts; i++)
                                {
                                    if (i > 5)
                                    {
                                        TempSum = 55 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                    else
                                    {
                                        TempSum = 50 * (TotalAmount / 1000);
                                        TotalAmount += TempSum;
                                        AccruedBonus += TempSum;
                                    }
                                }
                                break;

                            case "195":
                                // The sum divided by 6 stays divided for the rest of the method,
                                // including the paid-up and surrender steps.
                                PolicySum /= 6;
                                if (PolicyTerm == 5)
                                    AccruedBonus = 90 * ((PolicySum) / 1000) * Counts;
                                else
                                    AccruedBonus = 100 * ((PolicySum) / 1000) * Counts;
                                break;

                            case "871":
                                // TotalAmount is the field. It ends as sum plus 40 per thousand
                                // for each year paid and is reused below for the plan 871
                                // surrender value.
                                TotalAmount = PolicySum;
                                for (int i = 0; i < Counts; i++)
                                {
                                    TempSum = 40 * (PolicySum / 1000);
                                    TotalAmount += TempSum;
                                    AccruedBonus += TempSum;
                                }
                                break;

                            default:
                                break;
                        }

                    }
                    else
                    {
                        InterimBonus = 0;
                        AccruedBonus = 0;
                    }
                }

                // SV is the paid-up factor per thousand of sum for years paid. GSV is an extra
                // yearly rate used for part years, and MAA is an alternative paid-up amount.
                double GSV = 0;
                double MAA = 0;
                double SV;
                switch (IOcr.PolicyPlan)
                {
                    // Plan 27 reads its factor by age and term instead of years paid.
                    case "27":
                        SV = IHelper.NewPaidUpFact("PAIDUP27", "FACTOR", Age, PolicyTerm);
                        break;

                    case "160":
                        // Plan 160 reads by plan, term and years; the part-year rate only applies
                        // when months are left over.
                        SV = IHelper.NewPaidUpFactWithPlanAndTerm("PAIDUP160", "PAIDUPFACT", IOcr.PolicyPlan, PolicyTerm, Counts);
                        if (IDiffValue.Months != 0)
                        {
                            GSV = IHelper.NewPaidUpFactWithPlanAndTerm("PAIDUP160", "PAIDUPRA", IOcr.PolicyPlan, PolicyTerm, Counts);
                        }
                        break;

                    default:
                        // Other plans read by plan and whole years paid, with the same part-year
                        // rule.
                        SV = IHelper.NewPaidUpFactWithPlan("PAIDUPS", "PAIDUPFACT", IOcr.PolicyPlan, Counts);
                        if (IDiffValue.Months != 0)
                        {
                            GSV = IHelper.NewPaidUpFactWithPlan("PAIDUPS", "PAIDUPRATE", IOcr.PolicyPlan, Counts);
                        }
                        break;
                }


                // Plans 174 and 179 work out paid-up from premiums, not factors.
                if (IOcr.PolicyPlan == "174" || IOcr.PolicyPlan == "179")
                {
                    // Months are rounded up from 26 leftover days. Over 9 months then counts as a
                    // full year, and 3 to 9 months as half a year.
                    if (IDiffValue.Days > 25)
                        IDiffValue.Months = IDiffValue.Months + 1;
                    if (IDiffValue.Months > 9)
                        IDiffValue.Years = IDiffValue.Years + 1;
                    else if (IDiffValue.Months >= 3)
                        IDiffValue.Years = IDiffValue.Years + .5;

                    // PaidUp is (annual premium − sum/1000) × years paid. Example: yearly premium
                    // 10000, sum 100000 and 5.5 years give (10000 − 100) × 5.5 = 54450. The term's
                    // share of the sum is then subtracted.
                    double PremiumAmount = IOcr.PolicyBasicPremium;
                    switch (PolicyMode)
                    {
                        case "Y":
                            PaidUp = (PremiumAmount - PolicySum / 1000) * IDiffValue.Years;
                            break;

                        case "H":
                            PaidUp = (PremiumAmount * 2 - PolicySum / 1000) * IDiffValue.Years;
                            break;

                        case "Q":
                            PaidUp = (PremiumAmount * 4 - PolicySum / 1000) * IDiffValue.Years;
                            break;

                        case "S":
                            PaidUp = (PremiumAmount * 12 - PolicySum / 1000) * IDiffValue.Years;
                            break;

                        default:
                            PaidUp = (PremiumAmount * 12 - PolicySum / 1000) * IDiffValue.Years;
                            break;
                    }

                    // The deducted share grows in steps of 4 years paid, by term.
                    if (PolicyTerm == 12)
                    {
                        if (IDiffValue.Years >= 8)
                            PaidUp -= (PolicySum * 30) / 100;
                        else if (IDiffValue.Years >= 4)
                            PaidUp -= (PolicySum * 15) / 100;
                        else
                            PaidUp -= (PolicySum) / 100;
                    }
                    else if (PolicyTerm == 16)
                    {
                        if (IDiffValue.Years >= 12)
                            PaidUp -= (PolicySum * 45) / 100;
                        else if (IDiffValue.Years >= 8)
                            PaidUp -= (PolicySum * 30) / 100;
                        else if (IDiffValue.Years >= 4)
                            PaidUp -= (PolicySum * 15) / 100;
                        else
                            PaidUp -= (PolicySum) / 100;
                    }
                    else if (PolicyTerm == 20)
                    {
                        if (IDiffValue.Years >= 16)
                            PaidUp -= (PolicySum * 40) / 100;
                        else if (IDiffValue.Years >= 12)
                            PaidUp -= (PolicySum * 30) / 100;
                        else if (IDiffValue.Years >= 8)
                            PaidUp -= (PolicySum * 20) / 100;
                        else if (IDiffValue.Years >= 4)
                            PaidUp -= (PolicySum * 10) / 100;
                        else
                            PaidUp -= (PolicySum) / 100;
                    }

                }
                else if (SV != 0 || GSV != 0)
                {
                    // Example: factor 300, GSV 30, 6 months and sum 100000 give (300 + 0.5 × 30) ×
                    // 100 = 31500.
                    SV = (SV + (IDiffValue.Months / 12) * GSV);
                    PaidUp = Math.Round(SV * (PolicySum / 1000), 0);
                }
                else
                {
                    // With no factor, paid-up falls back on a count of PAIDUPS rows for plan and
                    // years paid.
                    double TSum = IHelper.ReadCount("COUNT('')", "PAIDUPS",
                            IOcr.PolicyPlan,
                            IDiffValue.Years);
                    if (TSum == 0)
                    {
                        // No rows means proportional paid-up: years paid over paying term times
                        // sum, capped at the full sum. Example: 7.5 of 20 years on 200000 gives
                        // 75000.
                        IDiffValue.Years += (IDiffValue.Months / 12);
                        if (IDiffValue.Years > PolicyPT)
                            PaidUp = Math.Round((PolicyPT / PolicyPT) * PolicySum, 0);
                        else
                            PaidUp = Math.Round((IDiffValue.Years / PolicyPT) * PolicySum, 0);
                    }
                    else
                    {
                        // With rows and a next due in the future, MAA reads the combined factor
                        // for one year less.
                        if (TSum != 0 && PremiumPaid > DateTime.Today.Date)
                        {
                            string TQuery = string.Format("Plan='{0}' AND Duration = '{1}'", IOcr.PolicyPlan.Replace("'", "''"), IDiffValue.Years - 1);
                            object TValue = IHelper.DFirst("PAIDUPFACT+PAIDUPRATE", "PAIDUPS", TQuery);
                            if (double.TryParse(TValue != null ? TValue.ToString() : null, out SV))
                            {
                                MAA = Math.Round(SV * (PolicySum / 1000), 0);
                            }
                        }
                        else if (IDiffValue.Months != 0)
                        {
                            SV = (SV + (IDiffValue.Months / 12) * GSV);
                            PaidUp = Math.Round(SV * (PolicySum / 1000), 0);
                        }
                    }
                }

                // PaidUp and MAA fill in for each other when one of them is 0.
                if (PaidUp == 0)
                    PaidUp = MAA;
                if (MAA == 0)
                    MAA = PaidUp;

                // Plan 165 reports no paid-up value.
                if (IOcr.PolicyPlan == "165")
                    PaidUp = 0;

                // Plan 159 reduces MAA by age band: 30% at 24 or over, 60% at 22 to 23, 80% at 20
                // to 21.
                if (IOcr.PolicyPlan == "159")
                {
                    if (Age >= 24)
                        MAA = Math.Round(PaidUp * 30 / 100, 0);
                    else if (Age >= 22)
                        MAA = Math.Round(PaidUp * 60 / 100, 0);
                    else if (Age >= 20)
                        MAA = Math.Round(PaidUp * 80 / 100, 0);
                }

                // From here IDiffValue measures policy duration to the calculation date, not
                // premiums paid. More than 25 leftover days count as another month.
                IDiffValue = DateDifference(CurrentDateStr, CalendarDates);
                if (IDiffValue.Days > 25)
                {
                    IDiffValue.Months += 1;
                }

                // In the final policy year, surrender is paid-up plus accrued bonus with a fixed
                // monthly discount. Example: 3 months in gives 0.97869 × (PaidUp + AccruedBonus).
                // Months can reach 12 because of the day rounding above.
                if (IDiffValue.Years == PolicyTerm - 1 && IDiffValue.Months > 0)
                {
                    switch (IDiffValue.Months)
                    {
                        case 1:
                            SurrenderAmount = Math.Round(.99284 * (PaidUp + AccruedBonus));
                            break;
                        case 2:
                            SurrenderAmount = Math.Round(.98574 * (PaidUp + AccruedBonus));
                            break;
                        case 3:
                            SurrenderAmount = Math.Round(.97869 * (PaidUp + AccruedBonus));
                            break;
                        case 4:
                            SurrenderAmount = Math.Round(.97168 * (PaidUp + AccruedBonus));
                            break;
                        case 5:
                            SurrenderAmount = Math.Round(.96473 * (PaidUp + AccruedBonus));
                            break;
                        case 6:
                            SurrenderAmount = Math.Round(.95783 * (PaidUp + AccruedBonus));
                            break;
                        case 7:
                            SurrenderAmount = Math.Round(.95097 * (PaidUp + AccruedBonus));
                            break;
                        case 8:
                            SurrenderAmount = Math.Round(.94417 * (PaidUp + AccruedBonus));
                            break;
                        case 9:
                            SurrenderAmount = Math.Round(.93741 * (PaidUp + AccruedBonus));
                            break;
                        case 10:
                            SurrenderAmount = Math.Round(.93070 * (PaidUp + AccruedBonus));
                            break;
                        case 11:
                            SurrenderAmount = Math.Round(.92404 * (PaidUp + AccruedBonus));
                            break;
                        case 12:
                            SurrenderAmount = Math.Round(.91743 * (PaidUp + AccruedBonus));
                            break;
                    }
                }
                else
                {
                    // Otherwise duration rounds to half years: 9 or more months count as a year, 3
                    // to 8 as half. Example: 7 years 4 months becomes 7.5.
                    if (IDiffValue.Months >= 9)
                        IDiffValue.Years = IDiffValue.Years + 1;
                    else if (IDiffValue.Months >= 3)
                        IDiffValue.Years = IDiffValue.Years + .5;
                    // The surrender table kind for the plan. "1" reads a term column by duration,
                    // "3" a rate by plan, term and duration, and anything else a duration column
                    // by age. Empty means the plan-specific code below.
                    string FetchInfo = IHelper.GetSvTable(IOcr.PolicyPlan);
                    double rate;
                    if (!string.IsNullOrEmpty(FetchInfo))
                    {
                        if (FetchInfo == "1")
                        {
                            // The column is named like T20 for a 20-year term; plans 178, 149 and
                            // 152 use the paying term.
                            if (IOcr.PolicyPlan == "178" || IOcr.PolicyPlan == "149" || IOcr.PolicyPlan == "152")
                                rate = Convert.ToDouble(IHelper.DFirst("T" + PolicyPT.ToString("00") + "", "SURVAL1A",
                                            "DURATION = '" + IDiffValue.Years + "'"));
                            else
                                rate = Convert.ToDouble(IHelper.DFirst("T" + PolicyTerm.ToString("00") + "", "SURVAL1A",
                                            "DURATION = '" + IDiffValue.Years + "'"));
                        }
                        else if (FetchInfo == "3")
                        {
                            // The duration, possibly fractional, is matched against the PPT
                            // column.
                            rate = Convert.ToDouble(IHelper.DFirst("RATE", "SURVAL3", "PLAN = '" + IOcr.PolicyPlan.Replace("'", "''") + "' AND TERM = '" + PolicyTerm + "' AND PPT = '" + IDiffValue.Years + "'"));
                        }
                        else
                        {
                            // This table needs whole years, capped at 6 for plans 2, 3, 5, 7, 8
                            // and 27. The column is named like D06 and the row is chosen by age.
                            IDiffValue.Years = (int)IDiffValue.Years;
                            if (IOcr.PolicyPlan == "2" || IOcr.PolicyPlan == "3"
                                        || IOcr.PolicyPlan == "5" || IOcr.PolicyPlan == "7"
                                        || IOcr.PolicyPlan == "8" || IOcr.PolicyPlan == "27")
                            {
                                if (IDiffValue.Years > 6)
                                    IDiffValue.Years = 6;
                            }

                            // Age goes into the filter as its default text.
                            rate = Convert.ToDouble(IHelper.DFirst("D" + IDiffValue.Years.ToString("00") + "", "SURVAL2A",
                                            "AGE = '" + Age + "'"));
                        }

                        // Plans 111 and 150 pay a rate of the premiums for years beyond the first.
                        // Example: premium 10000, 6 years and rate 50 give 10000 × 5 × 50 / 100 =
                        // 25000.
                        if (IOcr.PolicyPlan == "111" || IOcr.PolicyPlan == "150")
                        {
                            PaidUp = 0;
                            SurrenderAmount = Math.Round(IOcr.PolicyBasicPremium * (IDiffValue.Years - 1) * rate / 100, 1);
                        }
                        else
                            SurrenderAmount = Math.Round(rate * (InterimBonus + AccruedBonus + MAA) / 100, 1);
                    }
                    else
                    {
                        // Plan 109 reads a single factor by age.
                        if (IOcr.PolicyPlan == "109")
                        {
                            rate = Convert.ToDouble(IHelper.DFirst("FACTOR", "SURVAL109",
                                            "AGE = '" + Age + "'"));
                            SurrenderAmount = Math.Round(rate * (InterimBonus + AccruedBonus + MAA) / 100, 1);
                        }
                        else
                        {
                            double Temp = 0;
                            // Plans 863 and 864 add 50, 55 and 60 per thousand for years within
                            // the bands 5 to 20, 20 to 30 and 30 to 40. Example: 25 years and sum
                            // 100000 give 75000 + 27500 = 102500.
                            if (IOcr.PolicyPlan == "863" || IOcr.PolicyPlan == "864")
                            {
                                if (IDiffValue.Years > 5)
                                {
                                    double M = IDiffValue.Years - 5;
                                    if (M > 15)
                                        M = 15;
                                    Temp += (50 * M * (PolicySum / 1000));
                                }
                                if (IDiffValue.Years > 20)
                                {
                                    double M = IDiffValue.Years - 20;
                                    if (M > 10)
                                        M = 10;
                                    Temp += (55 * M * (PolicySum / 1000));
                                }
                                if (IDiffValue.Years > 30)
                                {
                                    double M = IDiffValue.Years - 30;
                                    if (M > 10)
                                        M = 10;
                                    Temp += (60 * M * (PolicySum / 1000));
                                }

                                // The base is 75% of a single premium in years 1 to 3 and 90%
                                // after; regular modes use PaidUp.
                                if (PolicyMode.Equals("S"))
                                {
                                    switch (IDiffValue.Years)
                                    {
                                        case 1:
                                            SurrenderAmount = IOcr.PolicyBasicPremium * 75 / 100;
                                            break;
                                        case 2:
                                            SurrenderAmount = IOcr.PolicyBasicPremium * 75 / 100;
                                            break;
                                        case 3:
                                            SurrenderAmount = IOcr.PolicyBasicPremium * 75 / 100;
                                            break;
                                        default:
                                            SurrenderAmount = IOcr.PolicyBasicPremium * 90 / 100;
                                            break;
                                    }
                                }
                                else
                                    SurrenderAmount = PaidUp;
                                SurrenderAmount += Temp;
                            }
                            else if (IOcr.PolicyPlan == "865")
                            {
                                // Plan 865 needs an option; without one, this branch sets nothing.
                                string SelectedOption;
                                switch (IOcr.SurvivalOption)
                                {
                                    case 1:// A
                                        SelectedOption = "A";
                                        break;
                                    case 2:// B
                                        SelectedOption = "B";
                                        break;
                                    case 3:// C
                                        SelectedOption = "C";
                                        break;
                                    case 4:// D
                                        SelectedOption = "D";
                                        break;
                                    default:
                                        SelectedOption = "";
                                        break;
                                }

                                if (!string.IsNullOrEmpty(SelectedOption))
                                {
                                    // Uses the maturity-benefit rate boosted by incentives, as in
                                    // CalculateMaturity, times the basic premium.
                                    int Terminal = (int)PolicyPT == 1 ? (int)PolicyTerm : (int)PolicyPT;
                                    string GuarnteedMaturityBenefit = IHelper.DhanSanchayGuarnteedMaturityBenefitModal(SelectedOption, IOcr.PolicyAge, PolicyTerm, PolicyPT);
                                    float GMBValue = 0f;
                                    if (float.TryParse(GuarnteedMaturityBenefit, out float GMBVal))
                                    {
                                        string Incentives = IHelper.DhanSanchayIncentives(SelectedOption, PolicyTerm, IOcr.PolicyBasicPremium);
                                        if (float.TryParse(Incentives, out float IncentivesVal))
                                        {
                                            GMBValue = GMBVal + ((GMBVal * IncentivesVal) / 100);
                                        }
                                    }
                                    double GuarnteedSaleBenefitValue = Math.Round(IOcr.PolicyBasicPremium * GMBValue);
                                    // The special factor is looked up by duration, term and paying
                                    // term; if it does not parse, it is 0.
                                    string SpecialSurrenderValue = IHelper.DhanSanchaySpecialSurrenderValue(IDiffValue.Years, PolicyTerm, PolicyPT);
                                    if (!float.TryParse(SpecialSurrenderValue, out float SpecialSurrenderVal))
                                        SpecialSurrenderVal = 0f;
                                    // Scaled by the part of the paying term paid. Example: 4 of 10
                                    // years, factor 0.3 and benefit 100000 give 0.3 × 0.4 × 100000
                                    // = 12000.
                                    double SpecialFactor = (IDiffValue.Years / PolicyPT);
                                    SurrenderAmount = Math.Round(SpecialSurrenderVal * SpecialFactor * GuarnteedSaleBenefitValue);
                                    // Once the paying term is complete the full factor applies,
                                    // and at term end surrender equals the benefit.
                                    if (IDiffValue.Years >= PolicyPT)
                                        SurrenderAmount = Math.Round(SpecialSurrenderVal * GuarnteedSaleBenefitValue);

                                    //-- Scenario We Have Reached Maturity
                                    if (IDiffValue.Years == PolicyTerm)
                                        SurrenderAmount = GuarnteedSaleBenefitValue;
                                }
                            }
                            else if (IOcr.PolicyPlan == "866" || IOcr.PolicyPlan == "869")
                            {
                                string SurvivalOption;
                                switch (IOcr.SurvivalOption)
                                {
                                    case 1:// A
                                        SurvivalOption = "A";
                                        break;
                                    case 2:// B
                                        SurvivalOption = "B";
                                        break;
                                    default:
                                        SurvivalOption = "";
                                        break;
                                }


                                if (!string.IsNullOrEmpty(SurvivalOption))
                                {
                                    // Plans 866 and 869 need option A or B; other values skip this
                                    // branch.
                                    double GuarnteedSaleBenefitValue = Math.Round(IOcr.PolicyBasicPremium * (SurvivalOption == "A" ? 1.25 : 10));
                                    double GuaranteedSurrenderValue = 0;

                                    if (IOcr.PolicyPlan == "866")
                                    {
                                        if (SurvivalOption == "A")
                                        {
                                            if (InRange(PolicySum, 245000, 125000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 60 : 65;
                                            }
                                            else if (InRange(PolicySum, 695000, 250000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 65 : 70;
                                            }
                                            else if (PolicySum >= 700000)
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 70 : 75;
                                            }
                                        }
                                        else
                                        {
                                            if (InRange(PolicySum, 245000, 125000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 25 : 30;
                                            }
                                            else if (InRange(PolicySum, 695000, 250000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 30 : 35;
                                            }
                                            else if (PolicySum >= 700000)
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 35 : 40;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (SurvivalOption == "A")
                                        {
                                            if (InRange(PolicySum, 245000, 125000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 60 : PolicyTerm == 15 ? 65 : 65;
                                            }
                                            else if (InRange(PolicySum, 695000, 250000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 65 : PolicyTerm == 15 ? 70 : 70;
                                            }
                                            else if (PolicySum >= 700000)
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 70 : PolicyTerm == 15 ? 75 : 75;
                                            }
                                        }
                                        else
                                        {
                                            if (InRange(PolicySum, 245000, 125000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 25 : PolicyTerm == 15 ? 30 : 30;
                                            }
                                            else if (InRange(PolicySum, 695000, 250000))
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 30 : PolicyTerm == 15 ? 35 : 35;
                                            }
                                            else if (PolicySum >= 700000)
                                            {
                                                GuaranteedSurrenderValue = PolicyTerm == 10 ? 35 : PolicyTerm == 15 ? 40 : 40;
                                            }
                                        }
                                    }

                                    // Guaranteed rate per thousand of sum for each year of
                                    // duration.
                                    double GuaranteedSurrenderVal = ((PolicySum / 1000) * GuaranteedSurrenderValue) * IDiffValue.Years;
                                    // Plus 75% of the basic premium in the first three years, 90%
                                    // after. Example: sum 300000, option A, term 10, 4 years and
                                    // premium 10000 give 9000 + 78000 = 87000.
                                    double GuaranteedSurrenderValueBasd = ((IDiffValue.Years < 3 ? 75 : 90) * (IOcr.PolicyBasicPremium / 100));
                                    GuaranteedSurrenderValueBasd += GuaranteedSurrenderVal;
                                    SurrenderAmount = Math.Round(GuaranteedSurrenderValueBasd);
                                }
                            }
                            else if (IOcr.PolicyPlan == "871")
                            {
                                // Plan 871 multiplies TotalAmount by a special factor. If the
                                // factor does not parse, surrender is not set here.
                                string SpecialSurrenderValue = IHelper.JeevanUtsavSpecialSurrenderValue(IDiffValue.Years, PolicyPT);
                                double SpecialSurrenderVal;
                                if (double.TryParse(SpecialSurrenderValue, out SpecialSurrenderVal))
                                {
                                    SurrenderAmount = TotalAmount * SpecialSurrenderVal;
                                }
                            }
                        }
                    }
                }

                // Plans 816 and 916 override everything above: 75% of the basic premium within two
                // years, 90% after.
                if (IOcr.PolicyPlan.Equals("816") || IOcr.PolicyPlan.Equals("916"))
                {
                    SurrenderAmount = (IOcr.PolicyBasicPremium * (IDiffValue.Years < 2 ? 75 : 90) / 100);
                }

                // TotalBonus is interim plus accrued bonus, set only here in this path.
                TotalBonus = InterimBonus + AccruedBonus;
                // Only plans the helper marks as loan-eligible get a loan value. By default the
                // loan is 90% of surrender rounded to the nearest 250.
                if (IHelper.IsLoanAvailableOnPlan(IOcr.PolicyPlan))
                {
                    if (IOcr.PolicyPlan == "859")
                    {
                        // Plan 859 recomputes surrender as paid-up scaled by the share of term
                        // remaining, at 70%, with loan 0. Example: PaidUp 50000, term 20 and 8
                        // years give 50000 × 12/20 × 0.7 = 21000.
                        double T = PolicyTerm - IDiffValue.Years;
                        SurrenderAmount = Math.Round((PaidUp * (T / PolicyTerm)) * 70 / 100);
                        LoanVal = 0;
                    }
                    else
                    if (IOcr.PolicyPlan == "863" || IOcr.PolicyPlan == "864")
                    {
                        // Single premium lends 75%. Regular-premium 863 and 864 loans follow the
                        // rule noted below.
                        if (PolicyMode.Equals("S"))
                            LoanVal = (SurrenderAmount * 75 / 100);
                        else
                        {
                            // Regular-premium 863/864 loans exist only in the first 3 years.
                            if (IDiffValue.Years < 3)
                                LoanVal = (SurrenderAmount * 90 / 100);
                            else
                                LoanVal = 0;
                        }
                    }
                    else
                    if (IOcr.PolicyPlan == "865")
                    {
                    }
                    else
                    if (IOcr.PolicyPlan == "866" || IOcr.PolicyPlan == "869")
                    {
                        string SurvivalOption;
                        switch (IOcr.SurvivalOption)
                        {
                            case 1:// A
                                SurvivalOption = "A";
                                break;
                            case 2:// B
                                SurvivalOption = "B";
                                break;
                            default:
                                SurvivalOption = "";
                                break;
                        }
                        // Loan percentage by option and term: A gives 70, 60 or 50 for term 10, 15
                        // or other, and B gives 60, 50 or 40.
                        double Temp = 0;
                        if (SurvivalOption == "A")
                        {
                            Temp = PolicyTerm == 10 ? 70 : PolicyTerm == 15 ? 60 : 50;
                        }
                        else
                        {
                            Temp = PolicyTerm == 10 ? 60 : PolicyTerm == 15 ? 50 : 40;
                        }
                        LoanVal = (SurrenderAmount * Temp / 100);
                    }
                    else
                    if (IOcr.PolicyPlan == "871")
                    {
                        // Plan 871 lends 75% of surrender without rounding.
                        LoanVal = (SurrenderAmount * 75 / 100);
                    }
                    else
                        LoanVal = RoundMe(SurrenderAmount * 90 / 100, 250);
                }
                else
                    LoanVal = 0;
                //-- RESULTS
                ResultIntent = new Intent();
                // ForCustomerService hides loan and surrender but still reports bonus and paid-up
                // figures. GuaranteedSurrenderValue carries the accrued bonus.
                ResultIntent.PutExtra("LoanVal", ForCustomerService ? "0" : LoanVal.ToString());
                ResultIntent.PutExtra("SurrenderAmount", ForCustomerService ? "0" : SurrenderAmount.ToString());
                ResultIntent.PutExtra("InterimBonus", InterimBonus.ToString());
                ResultIntent.PutExtra("GuaranteedSurrenderValue", AccruedBonus.ToString());
                ResultIntent.PutExtra("TotalBonus", TotalBonus.ToString());
                ResultIntent.PutExtra("PaidUpAmount", PaidUp.ToString());
                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;
                LogError("CalculateLoanAndSurrenderException", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Returns the next annuity date and the rounded annuity amount. Plans 850 and 858 pay from
        /// the end of the term, so their date is commencement plus term plus one interval; other
        /// plans use commencement plus one interval. Example: 2020-01-15 in yearly mode for plan
        /// 850 with term 10 gives 2031-01-15.
        /// </summary>
        private void CalculateAnnuity()
        {
            try
            {
                PolicyData IOcr = IPolicyData;
                int ModeMonths;
                // A null or unknown AnnuityMode is treated as monthly, because a switch on a null
                // string goes to default.
                switch (IOcr.AnnuityMode)
                {
                    case "Y":
                        ModeMonths = 12;
                        break;

                    case "H":
                        ModeMonths = 6;
                        break;

                    case "Q":
                        ModeMonths = 3;
                        break;

                    default:
                        ModeMonths = 1;
                        break;
                }
                // The date is accepted as either yyyy-MM-dd or dd/MM/yyyy. Any other format ends
                // without calling either listener.
                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime DocDate) ||
                    DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out DocDate))
                {
                    DateTime DocEndDate;
                    switch (IOcr.PolicyPlan)
                    {
                        // The term is truncated to whole years before adding.
                        case "850":
                            DocEndDate = DocDate.AddYears((int)IOcr.PolicyTerm).AddMonths(ModeMonths);
                            break;

                        case "858":
                            DocEndDate = DocDate.AddYears((int)IOcr.PolicyTerm).AddMonths(ModeMonths);
                            break;

                        // Other annuity plans pay one interval after commencement.
                        default:
                            DocEndDate = DocDate.AddMonths(ModeMonths);
                            break;
                    }

                    ResultIntent = new Intent();
                    ResultIntent.PutExtra("AnnuityDate", DocEndDate.ToString("yyyy'-'MM'-'dd"));
                    // Math.Round uses banker's rounding by default, so 100.5 becomes 100.
                    ResultIntent.PutExtra("AnnuityAmount", Math.Round(IOcr.AnnuityAmount).ToString());
                    if (CalcualtionSuccess != null)
                        CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
                }
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;
                LogError("CalculateAnnuityException", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Works out the risk figures per plan and reports the cover, bonus, final addition bonus
        /// and loyalty addition.
        /// </summary>
        private void CalculateRiskCover()
        {
            try
            {
                // Works from next due: basic cover, possibly adjusted per plan, plus bonus at the
                // latest interim rate for years paid, final additional bonus and loyalty.
                PolicyData IOcr = IPolicyData;
                double PolicyTerm = IOcr.PolicyTerm;
                double PolicyPT = IOcr.PolicyPayingTerm;

                // Same age rule as the other calculations; 0 when unknown.
                double Age = 0;
                if (!string.IsNullOrEmpty(IOcr.PolicyAge))
                    Age = Convert.ToDouble(IOcr.PolicyAge);

                else
                {
                    if (!string.IsNullOrEmpty(IOcr.PolicyDateOfBirth))
                    {
                        DateTime CurrentDate = DateTime.Today.Date;
                        Diff IDiff = DateDifference(CurrentDate.ToString("dd'/'MM'/'yyyy"), IOcr.PolicyDateOfBirth);

                        double IPlusOne = 0;
                        if (IDiff.Months >= 6)
                            IPlusOne = 1;

                        Age = IDiff.Years + IPlusOne;
                    }
                }
                string PolicyMode = FixPaymentMode(IOcr.PolicyMode);
                double PolicySum = IOcr.PolicySum;

                double TP = 0;
                double TotalSum = 0;
                double FabRate = 0;
                double LoyaltyAddition = 0;
                double BonusRate = 0;
                double FinalAdditionBonus = 0;
                DateTime NextDue;
                // The category may be empty for plans without bonus.
                string BonusCategory = new CommonFunction.Resources.IBonusCategory().GetBonusCategory(IOcr.PolicyPlan);
                // The latest bonus year and its interim rate are looked up for every plan, even
                // those whose category is empty.
                double LatestBonusYear = IHelper.MaxYearInBonus(BonusCategory);
                BonusRate = IHelper.GetCurrentNewBonusRate(LatestBonusYear, BonusCategory, PolicyTerm, PolicySum);
                if (DateTime.TryParseExact(IOcr.PolicyNextDue, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                    NextDue = DateTime.ParseExact(NextDue.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                else if (DateTime.TryParseExact(IOcr.PolicyNextDue, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out NextDue))
                    NextDue = DateTime.ParseExact(NextDue.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                string PremiuPaidDateStr = NextDue.ToString("dd'/'MM'/'yyyy");

                DateTime CalendarDate;
                if (DateTime.TryParseExact(IOcr.PolicyCom, "yyyy'-'MM'-'dd",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;
                else if (DateTime.TryParseExact(IOcr.PolicyCom, "dd'/'MM'/'yyyy",
                    System.Globalization.CultureInfo.InvariantCulture, DateTimeStyles.None, out CalendarDate))
                    CalendarDate = DateTime.ParseExact(CalendarDate.ToString("dd'/'MM'/'yyyy"), "dd'/'MM'/'yyyy", CultureInfo.InvariantCulture).Date;

                string CalendarDateStr = CalendarDate.ToString("dd'/'MM'/'yyyy");
                // PDifference is whole years from commencement to next due. An unparsable next due
                // leaves NextDue at DateTime.MinValue, and PDifference becomes −1.
                double PDifference = DateDifference(PremiuPaidDateStr, CalendarDateStr).Years;

                // Most cases adjust PolicySum, BonusRate or TotalSum; the four reported figures
                // are read after the switch.
                switch (IOcr.PolicyPlan)
                {
                    // Bonus counts only from age 21. Before that the basic amount is premiums
                    // paid. Example: age 15, 3 years and premium 5000 give 15000.
                    case "41":
                        if (Age + PDifference >= 21)
                            TotalSum = BonusRate * (Age + PDifference - 21) * (PolicySum / 1000);
                        else
                        {
                            PolicySum = IOcr.PolicyBasicPremium * PDifference;
                            BonusRate = 0;
                        }
                        break;

                    case "50":
                        // At exactly 16 years nothing changes: no bonus is computed and the sum
                        // stays.
                        if (PDifference == 16) break;
                        if (Age + PDifference >= 18)
                        {
                            TotalSum = BonusRate * (Age + PDifference - 18) * (PolicySum / 1000);
                        }
                        else
                        {
                            PolicySum = IOcr.PolicyBasicPremium * PDifference;
                            BonusRate = 0;
                        }
                        break;

                    case "88":
                        // Plan 88 doubles the cover after computing bonus on the original sum.
                        TotalSum = BonusRate * (PDifference) * (PolicySum / 1000);
                        PolicySum *= 2;
                        break;

                    case "106":
                    case "107":
                    case "108":
                        // The cover multiplier rises with years paid: 1.5 from 5, 2 from 10, 2.5
                        // from 15 and 3 from 20 to 24.
                        TotalSum = BonusRate * (PDifference) * (PolicySum / 1000);
                        if (PDifference >= 5 && PDifference < 10)
                        {
                            PolicySum *= 1.5;
                        }
                        else if (PDifference >= 10 && PDifference < 15)
                        {
                            PolicySum *= 2;
                        }
                        else if (PDifference >= 15 && PDifference < 20)
                        {
                            PolicySum *= 2.5;
                        }
                        else if (PDifference >= 20 && PDifference <= 24)
                        {
                            PolicySum *= 3;
                        }
                        break;

                    case "43":
                    case "103":
                    case "153":
                    case "164":
                    case "168":
                    case "177":
                    case "190":
                    case "822":
                    case "823":
                        // These plans report no bonus.
                        BonusRate = 0;
                        break;

                    case "90":
                        BonusRate = 0;
                        // Plan 90 reports no cover and no bonus.
                        PolicySum = 0;
                        break;

                    case "114":
                        // Example: sum 100000 and 5 years give additions of 50000. Cover is 20% of
                        // 150000, which is 30000, and DABSumAssured is set to 20000 while within
                        // term. The additions are not reported as bonus.
                        if (PDifference < PolicyTerm)
                        {
                            IOcr.DABSumAssured = (20.0 / 100) * PolicySum;
                        }
                        else
                        {
                            IOcr.DABSumAssured = 0;
                        }
                        TotalSum = 100 * PDifference * (PolicySum / 1000);
                        PolicySum = PolicySum + TotalSum;
                        TotalSum = 0;
                        PolicySum = (20.0 / 100) * PolicySum;
                        break;

                    case "133":
                        TotalSum = BonusRate * (PDifference) * (PolicySum / 1000);
                        PolicySum *= 3;
                        break;

                    case "91":
                    case "149":
                    case "150":
                        // DABSumAssured is capped at 500000 and written back to PolicyData. Plans
                        // 91 and 150 get no bonus or final additional bonus here.
                        if (IOcr.DABSumAssured > 500000)
                            IOcr.DABSumAssured = 500000;
                        // For plan 149, bonus and final additional bonus stop after the paying
                        // term, and DABSumAssured is cleared past age 70.
                        if (IOcr.PolicyPlan == "149")
                        {
                            if (PDifference > PolicyPT)
                                BonusRate = 0;
                            if (Age + PDifference > 70)
                                IOcr.DABSumAssured = 0;
                            if (PDifference > PolicyPT)
                                FinalAdditionBonus = 0;
                            else
                            {
                                FabRate = IHelper.GetFabRate(IOcr.PolicyPlan,
                                            PolicyPT, PolicySum);
                                FinalAdditionBonus = Math.Round((PolicySum / 1000) * FabRate);
                            }
                        }
                        break;

                    case "815":
                    case "915":
                        if (PDifference > PolicyPT)
                            BonusRate = 0;
                        if (Age + PDifference > 70)
                            IOcr.DABSumAssured = 0;
                        if (PDifference > PolicyPT)
                            FinalAdditionBonus = 0;
                        else
                        {
                            FabRate = IHelper.GetFabRate(IOcr.PolicyPlan,
                                        PolicyPT, PolicySum);
                            FinalAdditionBonus = Math.Round((PolicySum / 1000) * FabRate);
                        }
                        break;

                    case "102":
                    case "109":
                    case "113":
                    case "159":
                    case "178":
                        // TP is the paying term, with 1 meaning 10.
                        TP = PolicyPT == 1 ? 10 : PolicyPT;
                        // Up to age 12 there is a waiting window of 7 − age years, at least 2.
                        // Within it the basic amount is premiums paid. Example: age 3 gives 4
                        // years; age 10 gives 2.
                        if (Age <= 12 && (PDifference < ((Age + 2 <= 7 ? 7 - Age : 2))))
                        {
                            BonusRate = 0;
                            PolicySum = PolicyMode == "S" ? IOcr.PolicyBasicPremium : (IOcr.PolicyBasicPremium * PDifference);
                        }
                        // Plan 178 after its paying term gets no bonus, clears DABSumAssured and
                        // adds loyalty.
                        if (IOcr.PolicyPlan == "178")
                        {
                            if (PDifference > TP)
                            {
                                BonusRate = 0;
                                IOcr.DABSumAssured = 0;
                                LoyaltyAddition = IHelper.CalcLoyality(PDifference - PolicyPT,
                                            PolicySum, 178);
                            }
                        }
                        else if (IOcr.PolicyPlan == "159")
                        {
                            // TRSumAssured is write-only, so this value is stored but not read in
                            // this class.
                            IOcr.TRSumAssured = 0;
                        }
                        break;

                    case "143":
                    case "158":
                    case "166":
                        BonusRate = 0;
                        PolicySum = 3 * PolicySum;
                        break;

                    case "162":
                        if (PDifference < 5)
                            BonusRate = 50;
                        break;

                    case "165":
                        // Uses the same table factor as the surrender path, looked up by years
                        // paid and age; bonus applies only from 9 years.
                        double SAA = Convert.ToDouble(IHelper.DFirst("SUMFACTOR", "SUR165", "TERM = '" + PDifference.ToString() + "' AND AGE = '" + Age + "'"));
                        double BAA = PolicySum / 250;
                        PolicySum = ((BAA) / 100) * SAA;
                        LoyaltyAddition = IHelper.CalcLoyality(PolicyTerm, PolicySum, 165, BAA * 12);
                        BonusRate = PDifference < 9 ? 0 : BonusRate;
                        break;

                    case "167":
                    case "169":
                    case "812":
                    case "818":
                        // 50 per thousand a year for the first 5 years, then 250 per thousand plus
                        // bonus for later years. Example: 8 years at rate 40 on 100000 gives 25000
                        // + 12000 = 37000.
                        if (PDifference < 5)
                        {
                            TotalSum = 50 * PDifference * (PolicySum / 1000);
                        }
                        else
                        {
                            TotalSum = (250 * (PolicySum / 1000)) + (BonusRate * (PDifference - 5) * (PolicySum / 1000));
                        }
                        break;

                    case "171":
                        // The yearly addition rate replaces the looked-up bonus rate.
                        BonusRate = PolicyTerm == 5 ? 50 : 55;
                        for (int Index = 1; Index <= PDifference; Index++)
                        {
                            // Sum assured compounds each year by BonusRate per thousand, rounded
                            // to whole units.
                            PolicySum = Math.Round(PolicySum + BonusRate * (PolicySum / 1000), 0);
                        }
                        // TotalSum is one more year's addition on the grown sum.
                        TotalSum = Math.Round((BonusRate) * (PolicySum / 1000), 0);
                        break;
                    case "179":
                        // After the paying term, plan 179 halves the cover and stops bonus.
                        if (PDifference >= PolicyPT)
                        {
                            BonusRate = 0;
                            PolicySum = PolicySum / 2;
                        }

                        break;
                    case "184":
                    case "185":
                        // Under age 12 there is a waiting window of 5 − age years, at least 2.
                        // Within it the basic amount is premiums paid.
                        if (Age < 12 && PDifference < (Age + 2 <= 5 ? 5 - Age : 2))
                        {
                            double PremiumSum = IOcr.PolicyBasicPremium * PDifference;
                            // Premiums grow 3% a step with rounding; the loop runs PDifference + 1
                            // times.
                            for (int Count = 0; Count <= PDifference; Count++)
                            {
                                PremiumSum = Math.Round(PremiumSum + 3 * PremiumSum / 100, 0);
                            }

                            PolicySum = Math.Round(PremiumSum, 0);
                            BonusRate = 0;
                        }
                        // Bonus stops near term end: from term − 11 years paid for plan 184, from
                        // term − 6 for plan 185.
                        if (IOcr.PolicyPlan == "184" && PDifference >= PolicyTerm - 6 - 5)
                            BonusRate = 0;
                        else if (IOcr.PolicyPlan == "185" && PDifference >= PolicyTerm - 6)
                            BonusRate = 0;

                        // Final additional bonus applies after 13 years and before term − 6.
                        if (PDifference > 13 && PDifference < (PolicyTerm - 6))
                        {
                            FabRate = IHelper.GetFabRate(IOcr.PolicyPlan,
                                        PolicyTerm, PolicySum);
                            FinalAdditionBonus = Math.Round((PolicySum / 1000) * FabRate);
                        }
                        break;

                    case "196":
                        BonusRate = (PolicyTerm == 9 ? 65 : 70);
                        break;

                    case "809":
                        BonusRate = 0;
                        FinalAdditionBonus = 0;
                        break;

                    case "817":
                    case "917":
                        // The window is 2 years up to age 6, 1 year at age 7 and none from 8.
                        // Within it the cover is one premium.
                        if (PDifference < (Age + 2 <= 8 ? 2 : 8 - Age))
                        {
                            BonusRate = 0;
                            PolicySum = Math.Round(IOcr.PolicyBasicPremium, 0);
                        }
                        break;

                    case "813":
                    case "826":
                    case "831":
                    case "837":
                    case "846":
                        // Cover is 10 × premium once age plus years paid reaches 8, otherwise one
                        // premium.
                        if (Age + PDifference >= 8)
                        {
                            PolicySum = 10 * Math.Round(IOcr.PolicyBasicPremium, 0);
                        }
                        else
                        {
                            PolicySum = Math.Round(IOcr.PolicyBasicPremium, 0);
                        }
                        break;

                    case "845":
                    case "945":
                        // Bonus stops growing after the paying term, and loyalty is added.
                        if (PDifference > PolicyPT)
                        {
                            TotalSum = BonusRate * (PolicyPT) * (PolicySum / 1000);
                            LoyaltyAddition = IHelper.CalcLoyality(PolicyTerm, PolicySum,
                                        Convert.ToInt32(IOcr.PolicyPlan));
                        }
                        else
                            TotalSum = BonusRate * (PDifference) * (PolicySum / 1000);

                        // Within the 8 − age window (at least 2 years) the cover is premiums paid
                        // and bonus is 0.
                        TP = (Age + 2 <= 8 ? 2 : 8 - Age);
                        if (PDifference < TP)
                        {
                            TotalSum = 0;
                            PolicySum = IOcr.PolicyBasicPremium * PDifference;
                        }

                        FabRate = IHelper.GetFabRate(IOcr.PolicyPlan,
                                    PolicyTerm,
                                    PolicySum);
                        FinalAdditionBonus = Math.Round((PolicySum / 1000) * FabRate);
                        break;

                    case "853":
                        // Before the window ends, cover is one premium.
                        TP = (Age + 2 <= 8 ? 2 : 8 - Age);
                        if (PDifference >= TP)
                        {
                            // After it, option 1 covers at least 7 × premium, option 2 at least 10
                            // × premium, and other options one premium.
                            switch (IOcr.SurvivalOption)
                            {
                                case 1:
                                    double P = IOcr.PolicyBasicPremium * 7;
                                    PolicySum = Math.Max(P, PolicySum);
                                    break;
                                case 2:
                                    P = IOcr.PolicyBasicPremium * 10;
                                    PolicySum = Math.Max(P, PolicySum);
                                    break;
                                default:
                                    PolicySum = IOcr.PolicyBasicPremium;
                                    break;
                            }
                        }
                        else
                        {
                            PolicySum = IOcr.PolicyBasicPremium;
                        }
                        break;

                    case "866":
                    case "869":
                        // Same window rule as plan 853.
                        TP = (Age + 2 <= 8 ? 2 : 8 - Age);
                        if (PDifference >= TP)
                        {
                            switch (IOcr.SurvivalOption)
                            {
                                case 1:
                                    // Guaranteed rate per year paid per thousand of sum, with
                                    // cover at least 10 × premium for option 1 and 1.25 × premium
                                    // for option 2.
                                    double GuarnteedBenefitRate = IHelper.GetGuaranteedBonusRate(IOcr.PolicyPlan, IOcr.PolicyPayingTerm, IOcr.PolicySum, IOcr.SurvivalOption);
                                    TotalSum = (GuarnteedBenefitRate * PDifference) * (PolicySum / 1000);
                                    double P = IOcr.PolicyBasicPremium * 10;
                                    PolicySum = Math.Max(P, PolicySum);
                                    break;
                                case 2:
                                    GuarnteedBenefitRate = IHelper.GetGuaranteedBonusRate(IOcr.PolicyPlan, IOcr.PolicyPayingTerm, IOcr.PolicySum, IOcr.SurvivalOption);
                                    TotalSum = (GuarnteedBenefitRate * PDifference) * (PolicySum / 1000);
                                    P = IOcr.PolicyBasicPremium * 1.25;
                                    PolicySum = Math.Max(P, PolicySum);
                                    break;
                                default:
                                    TotalSum = 0;
                                    PolicySum = IOcr.PolicyBasicPremium;
                                    break;
                            }
                        }
                        else
                        {
                            PolicySum = IOcr.PolicyBasicPremium;
                        }
                        break;

                    case "861":
                        // Options 1 and 2 fix cover at 10 and 1.25 premiums; options 3 and 4 take
                        // at least 10 or 7 premiums.
                        TP = (Age + 2 <= 8 ? 2 : 8 - Age);
                        if (PDifference >= TP)
                        {
                            switch (IOcr.SurvivalOption)
                            {
                                case 1:
                                    PolicySum = Math.Round(10 * IOcr.PolicyBasicPremium);
                                    break;
                                case 2:
                                    PolicySum = Math.Round(1.25 * IOcr.PolicyBasicPremium);
                                    break;
                                case 3:
                                    double P = IOcr.PolicyBasicPremium * 10;
                                    PolicySum = Math.Max(P, PolicySum);
                                    break;
                                case 4:
                                    P = IOcr.PolicyBasicPremium * 7;
                                    PolicySum = Math.Max(P, PolicySum);
                                    break;
                                default:
                                    TotalSum = 0;
                                    PolicySum = IOcr.PolicyBasicPremium;
                                    break;
                            }
                        }
                        else
                        {
                            PolicySum = IOcr.PolicyBasicPremium;
                        }
                        break;

                    default:
                        // Plans not listed get bonus at the latest rate for years paid and final
                        // additional bonus from the helper rate.
                        TotalSum = BonusRate * (PDifference) * (PolicySum / 1000);
                        FabRate = IHelper.GetFabRate(IOcr.PolicyPlan,
                            PolicyTerm,
                            PolicySum);
                        FinalAdditionBonus = Math.Round((PolicySum / 1000) * FabRate);
                        break;
                }

                // All four figures go out as strings.
                ResultIntent = new Intent();
                ResultIntent.PutExtra("BasicAmount", PolicySum.ToString());
                ResultIntent.PutExtra("TotalBonus", TotalSum.ToString());
                ResultIntent.PutExtra("FinalAdditionBonus", FinalAdditionBonus.ToString());
                ResultIntent.PutExtra("LoyaltyAddition", LoyaltyAddition.ToString());
                if (CalcualtionSuccess != null)
                    CalcualtionSuccess.OnCalcualtionSuccess(ICalculationType, ResultIntent);
            }
            catch (Exception Exx)
            {
                IsError = true;
                ExceptionMessage = Exx.Message;
                LogError("CalculateRiskCoverException", Newtonsoft.Json.JsonConvert.SerializeObject(IPolicyData), Exx.ToString());
                if (CalculationFailed != null)
                    CalculationFailed.OnCalculationFailed(ExceptionMessage);
            }
        }

        /// <summary>
        /// Builds the commission column name; ("15", "SUB") gives "T15_SUB".
        /// </summary>
        private string FormatValue(string Prefix, string Val) => string.Format("T{0}_{1}", Prefix, Val);

        /// <summary>
        /// Returns the loyalty addition on Amount for a plan and term.
        /// </summary>
        private double Loyalty(int Plan, double Term, double Amount, double Rate = 0)
        {
            // With Rate 0 the per-thousand rate comes from the table for plan and term.
            if (Rate == 0)
                Rate = IHelper.GetLoyaltyRate(Plan, (int)Term);

            double LA;
            // If the table has no rate either, CalcLoyality computes the value instead.
            if (Rate == 0)
                LA = IHelper.CalcLoyality(Term, Amount, Plan);
            else
            {
                // Plan 178 multiplies by term; others apply the rate once. Example: rate 50 on
                // 100000 gives 5000.
                if (Plan == 178)
                    LA = Rate * Amount / 1000 * Term;
                else
                    LA = Rate * Amount / 1000;
            }

            return LA;
        }

        /// <summary>
        /// Rounds to the nearest multiple of Amount, with an exact half rounding down. With
        /// UpperRound set, any remainder rounds up.
        /// </summary>
        private double RoundMe(double Num, double Amount, bool UpperRound = false)
        {
            // Example: 9342 with 250 leaves 92, which is at most 125, giving 9250; 9400 leaves
            // 150, giving 9500.
            double A = Num % Amount;
            if (A <= Amount / 2 && !UpperRound)
                Num -= A;
            else if (A != 0)
                Num += (Amount - A);
            return Math.Round(Num, 0);
        }

        /// <summary>
        /// Appends one block per error: time, tag, policy JSON and exception text.
        /// </summary>
        private void LogError(string Tag, string JsonData, string ErrorText)
        {
            // Logging is off without a path; no error is raised.
            if (string.IsNullOrEmpty(ErrorLogFilePath))
            {
                return;
            }

            // Creates the file and closes it at once, so the handle is released before appending.
            if (!System.IO.File.Exists(ErrorLogFilePath))
            {
                System.IO.File.Create(ErrorLogFilePath).Dispose();
            }
            // Day names and AM/PM follow the current culture.
            string DateNow = DateTime.Now.ToString("dddd dd, yyyy @ hh:mm:ss tt");
            string Data = "Date : " + DateNow + "\n" +
                          "Tag : " + Tag + "\n" +
                          "Json : " + JsonData + "\n" +
                          "Error : " + ErrorText + "\n\n";
            System.IO.File.AppendAllText(ErrorLogFilePath, Data);
        }

        /// <summary>
        /// Returns Date1 − Date2 as whole years, then months, then days, found by stepping Date2
        /// forward and counting. Both must be dd/MM/yyyy. Example: 20/03/2024 − 15/01/2020 gives 4
        /// years, 2 months, 5 days.
        /// </summary>
        private Diff DateDifference(string Date1, string Date2)
        {
            Diff IDiff = default;
            try
            {
                // A parse failure goes to the catch and returns all zeros.
                DateTime IStart = DateTime.ParseExact(Date1, "dd'/'MM'/'yyyy", null);
                DateTime IEnd = DateTime.ParseExact(Date2, "dd'/'MM'/'yyyy", null);
                long YearCount = 0;
                long MonthCount = 0;
                var DtEnd = IEnd;

                //---------------判断年份
                while (DtEnd <= IStart)
                {
                    // Each step adds one year until Date1 is passed.
                    DtEnd = DtEnd.AddYears(1);
                    YearCount = YearCount + 1;
                }
                // Each loop counts one step past Date1, so one is taken off. When Date1 is earlier
                // than Date2, Years comes out as −1.
                IDiff.Years = (YearCount - 1);
                // The remaining months and days are counted from Date2 moved forward by the whole
                // years.
                IEnd = IEnd.AddYears((int)IDiff.Years);

                DtEnd = IEnd;


                //---------------判断月份
                while (DtEnd <= IStart)
                {
                    DtEnd = DtEnd.AddMonths(1);
                    MonthCount = MonthCount + 1;
                }
                // Same one-past rule for months.
                IDiff.Months = (MonthCount - 1);
                IEnd = IEnd.AddMonths((int)IDiff.Months);

                DtEnd = IEnd;

                //--------------判断天数
                long DayCount = 0;
                while (DtEnd <= IStart)
                {
                    DtEnd = DtEnd.AddDays(1);
                    DayCount = DayCount + 1;
                }
                // Same one-past rule for days.
                IDiff.Days = (DayCount - 1);

                return IDiff;
            }
            catch (Exception)
            {
                // A parse failure still returns a value; callers cannot tell it from an actual
                // zero difference.
                return IDiff;
            }
        }

        /// <summary>
        /// One commission record per billing date. FirstComm, SecondComm and SubComm are set by
        /// policy year, BonusComm alongside FirstComm, and SingleComm for single premium. ThirdComm
        /// is never set above 0 in this class.
        /// </summary>
        public class Commission
        {
            public double FirstComm { get; set; }
            public double SecondComm { get; set; }
            public double ThirdComm { get; set; }
            public double SubComm { get; set; }
            public double BonusComm { get; set; }
            public double SingleComm { get; set; }
            /// <summary>
            /// Bill date as yyyy-MM-dd text.
            /// </summary>
            public string BillDate { get; set; }
            /// <summary>
            /// Null for bills after the last paid one.
            /// </summary>
            public string PayDate { get; set; }
        }

        /// <summary>
        /// Input record, passed by reference. Several calculations write back PremiumEndDate,
        /// PolicyNextDue, PolicyMode and DABSumAssured.
        /// </summary>
        public class PolicyData
        {
            private string PolicyNumber;
            private double TRSum;
            private double TotalPremium;
            private string AnnuityModeValue;
            private double AnnuityAmountValue;
            private bool RevivalCampaignDateVerification = false;
            private bool RetrieveBonusInformation = false;

            /// <summary>
            /// PolicyNo, TRSumAssured and PolicyTotalPremium are write-only. Their values are
            /// stored in private fields that the calculations never read.
            /// </summary>
            public string PolicyNo { set => PolicyNumber = value; }
            public string PolicyDateOfBirth { get; set; }
            public string PolicyAge { get; set; }
            /// <summary>
            /// Commencement date, yyyy-MM-dd or dd/MM/yyyy.
            /// </summary>
            public string PolicyCom { get; set; }
            public double PolicySum { get; set; }
            public double DABSumAssured { get; set; }
            public double TRSumAssured { set => TRSum = value; }
            public string PolicyPlan { get; set; }
            public double PolicyTerm { get; set; }
            public double PolicyPayingTerm { get; set; }
            public double PolicyBasicPremium { get; set; }
            public double PolicyTotalPremium { set => TotalPremium = value; }
            public string PolicyMode { get; set; }
            /// <summary>
            /// yyyy-MM-dd or dd/MM/yyyy; some calculations treat empty or placeholder values
            /// specially.
            /// </summary>
            public string PolicyNextDue { get; set; }
            public string PremiumEndDate { get; set; }
            public string PolicyStatusDesc { get; set; }
            /// <summary>
            /// Empty means today.
            /// </summary>
            public string CalculationDate { get; set; }
            /// <summary>
            /// Read only by CalculateAnnuity; null counts as monthly.
            /// </summary>
            public string AnnuityMode { get => AnnuityModeValue; set => AnnuityModeValue = value; }
            public double AnnuityAmount { get => AnnuityAmountValue; set => AnnuityAmountValue = value; }
            public bool RevivalCampaignDateVerificationRequired { get => RevivalCampaignDateVerification; set => RevivalCampaignDateVerification = value; }
            /// <summary>
            /// Lets loan and surrender continue for bonus figures when the minimum years are not
            /// met.
            /// </summary>
            public bool RetrieveBonusInformationIfLoanOrSurrenderIsNotAvailable { get => RetrieveBonusInformation; set => RetrieveBonusInformation = value; }
            /// <summary>
            /// Defaults to 1, option A for plans with options. Plan 871 treats 0 as no option.
            /// </summary>
            public int SurvivalOption { get; set; } = 1;
            /// <summary>
            /// Off by default; revival applies no campaign rebate unless it is set.
            /// </summary>
            public bool OptRevivalCampaignBenefit { get; set; } = false;
        }

        /// <summary>
        /// Values start at 1, so the default 0 means unset and Calculate rejects it.
        /// </summary>
        public enum CalculationType
        {
            Maturity = 1,
            LoanSurrender = 2,
            Revival = 3,
            SurvaivalBenefit = 4,
            CommissionBenefit = 5,
            Annuity = 6,
            PayingTermByPolicyTerm = 7,
            TotalPremiumPaid = 8,
            GoodsAndServiceTax = 9,
            RiskCover = 10,
            /// <summary>
            /// Accepted by Calculate but has no calculation.
            /// </summary>
            ExportAgencyDataToJson = 11
        }

        /// <summary>
        /// Doubles so callers can add fractions, such as half years in surrender rounding.
        /// </summary>
        private struct Diff
        {
            public double Years;
            public double Months;
            public double Days;
        }

        /// <summary>
        /// Parts of the maturity result, each sent under the Intent key shown in CalculateMaturity;
        /// for example, VBonus goes out as VestedBonus.
        /// </summary>
        private struct Maturity
        {
            /// <summary>
            /// Basic share of the sum after scaling.
            /// </summary>
            public double Amount;
            public double VBonus;
            public double IBonus;
            public double FAB;
            public double GA;
            public double GTB;
            public double GIB;
            public double LA;
            public string LAStr;
            public double MatAmount;
            public string MatDate;
            public string PremiumEndDate;
        }

        /// <summary>
        /// Selects how plan 865's maturity is computed; 0 is rejected by Calculate.
        /// </summary>
        public enum MaturityType
        {
            MaturitySumAssured = 1,
            MaturityAmount = 2
        }

        /// <summary>
        /// Filled by IHelper.GetRevivalCampaign. Only HasData, IsValidForFirstYearLapsationOnly,
        /// RebatePercentage and MaxRebateAmount are read here.
        /// </summary>
        public struct RevivalCampaign
        {
            public double MinPremium;
            public double MaxPremium;
            public double RebatePercentage;
            public double MaxRebateAmount;
            public string ValidTill;
            public string ExcludedPlans;
            public bool IsValidForFirstYearLapsationOnly;
            public bool HasData;
        }
    }
}
