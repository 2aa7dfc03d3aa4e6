/*
 * Gives each test its own temporary copy of the shipped database, with the given SQL run on it,
 * and records what the calculator reports to its two listeners. Run configures a calculator,
 * either new or passed in, and returns the Intent the success callback stored. Failure and both
 * counters are never reset, so a test can count reports across several runs.
 */
using System;
using System.IO;
using Android.Content;
using Android.Database.Sqlite;
using CommonFunction;
using static CommonFunctions.CommonFunctions;

namespace CommonFunction.Tests
{
    /// <summary>
    /// Plays the app: a copy of the shipped database with the rows a test inserts, and the two
    /// listeners, which keep what they are told.
    /// </summary>
    internal sealed class Harness : IOnCalcualtionSuccess, IOnCalculationFailed, IDisposable
    {
        /// <summary>
        /// A fresh GUID name keeps tests from sharing a file, and File.Copy below would throw if
        /// the target already existed; Dispose deletes it.
        /// </summary>
        public readonly string DatabasePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".s3db");
        public readonly SQLiteDatabase Database;
        public Intent Result;
        public int Successes;
        public string Failure;
        public int Failures;

        public Harness(params string[] Rows)
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "Assets", "bmaextra.s3db"), DatabasePath);
            Database = SQLiteDatabase.OpenDatabase(DatabasePath, null, 0);
            // The statements run in order before any calculation, so a test's rows are in place
            // when Calculate reads the tables.
            foreach (string Row in Rows)
                Database.ExecSQL(Row);
        }

        public CommonFunctions.CommonFunctions Calculator() => new CommonFunctions.CommonFunctions(this, this);

        /// <summary>
        /// Result is cleared first so that a run with no success callback returns null rather than
        /// an earlier run's Intent.
        /// </summary>
        public Intent Run(CalculationType Type, PolicyData Data, CommonFunctions.CommonFunctions Reused = null)
        {
            Result = null;
            CommonFunctions.CommonFunctions Calculator = Reused ?? this.Calculator();
            Calculator.SetCalculationType(Type);
            Calculator.SetPolicyData(Data);
            Calculator.SetDatabaseConnection(Database);
            Calculator.Calculate();
            return Result;
        }

        /// <summary>
        /// When no success was reported, the text starts with "failed: " and the last failure
        /// message, so an equality assertion shows why.
        /// </summary>
        public string Extra(string Name) => Result?.GetStringExtra(Name) ?? "failed: " + Failure;

        public void OnCalcualtionSuccess(CalculationType Type, Intent Data)
        {
            Successes++;
            Result = Data;
        }

        public void OnCalculationFailed(string ExceptionMessage)
        {
            Failures++;
            Failure = ExceptionMessage;
        }

        public void Dispose() => File.Delete(DatabasePath);
    }
}
