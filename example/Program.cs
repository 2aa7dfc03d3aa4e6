/*
 * Runs one calculation from the command line. It parses the arguments into a calculation type, an
 * optional maturity type and the policy data, opens the database file, and passes the same Program
 * object as both listeners. That object prints either every extra of the result or the failure
 * message. The exit code is 2 for too few arguments, 1 when the calculator reports an error, and 0
 * otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Content;
using Android.Database.Sqlite;
using Android.OS;
using CommonFunction;
using Newtonsoft.Json;
using static CommonFunctions.CommonFunctions;

namespace Example
{
    /// <summary>
    /// Plays the app's part: runs one calculation on a rate-table database and prints the result.
    /// Usage: DATABASE CALCULATION_TYPE POLICY_JSON [MATURITY_TYPE]
    /// </summary>
    public class Program : IOnCalcualtionSuccess, IOnCalculationFailed
    {
        public static int Main(string[] Args)
        {
            if (Args.Length < 3)
            {
                Console.Error.WriteLine("Usage: DATABASE CALCULATION_TYPE POLICY_JSON [MATURITY_TYPE]");
                return 2;
            }

            Program Listener = new Program();
            CommonFunctions.CommonFunctions Calculator = new CommonFunctions.CommonFunctions(Listener, Listener);
            Calculator.SetCalculationType(Enum.Parse<CalculationType>(Args[1]));
            // The maturity type is set only when a fourth argument is given, and Enum.Parse throws
            // on a name that is not a member of the enum.
            if (Args.Length > 3)
                Calculator.SetMaturityCalculationType(Enum.Parse<MaturityType>(Args[3]));
            Calculator.SetPolicyData(JsonConvert.DeserializeObject<PolicyData>(Args[2]));
            Calculator.SetDatabaseConnection(SQLiteDatabase.OpenDatabase(Args[0], null, 0));
            Calculator.Calculate();
            return Calculator.IsError ? 1 : 0;
        }

        public void OnCalcualtionSuccess(CalculationType Type, Intent Data)
        {
            foreach (string Key in Data.Extras.KeySet())
            {
                object Value = Data.Extras.Get(Key);
                // Commission lists are checked first. The foreach casts each item, so an element
                // of any other parcelable type would throw InvalidCastException.
                if (Value is IList<IParcelable> Commissions)
                {
                    foreach (CommisionSerializecs Item in Commissions)
                        Console.WriteLine(Key + ": " + JsonConvert.SerializeObject(Item.Comms));
                }
                else if (Value is IEnumerable Values && !(Value is string))
                {
                    // Strings are excluded above because they are enumerable and would print one
                    // character per item, while arrays such as the survival terms join as "4, 8,
                    // 12".
                    List<string> Items = new List<string>();
                    foreach (object Item in Values)
                        Items.Add(Item.ToString());
                    Console.WriteLine(Key + ": " + string.Join(", ", Items));
                }
                else
                    Console.WriteLine(Key + ": " + Value);
            }
        }

        public void OnCalculationFailed(string ExceptionMessage)
        {
            Console.WriteLine("Failed: " + ExceptionMessage);
        }
    }
}
