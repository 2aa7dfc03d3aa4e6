// Stand-in for the Android API: Android.Database cursors over a real SQLite database, through
// SQLitePCLRaw's e_sqlite3 bundle.
using System;
using System.Collections.Generic;
using SQLitePCL;

namespace Android.Database
{
    public interface ICursor
    {
        int Count { get; }
        bool IsAfterLast { get; }
        bool MoveToFirst();
        bool MoveToNext();
        bool MoveToLast();
        int GetColumnIndex(string ColumnName);
        string GetString(int ColumnIndex);
        double GetDouble(int ColumnIndex);
        int GetInt(int ColumnIndex);
        void Close();
    }
}

namespace Android.Database.Sqlite
{
    public class SQLiteDatabase
    {
        private readonly sqlite3 Handle;

        static SQLiteDatabase()
        {
            Batteries_V2.Init();
        }

        private SQLiteDatabase(sqlite3 Handle)
        {
            this.Handle = Handle;
        }

        /// <summary>
        /// Opens an existing file read/write, as Android's flag 0, the only one passed here, asks.
        /// The factory is not used.
        /// </summary>
        public static SQLiteDatabase OpenDatabase(string Path, object Factory, int Flags)
        {
            int Result = raw.sqlite3_open_v2(Path, out sqlite3 Handle, raw.SQLITE_OPEN_READWRITE, null);
            if (Result != raw.SQLITE_OK)
            {
                string Message = raw.sqlite3_errstr(Result).utf8_to_string();
                Handle.Dispose();
                throw new SQLiteException(Message + ": " + Path);
            }
            return new SQLiteDatabase(Handle);
        }

        /// <summary>
        /// Runs the query and reads every row. Selection args are bound as text by position.
        /// </summary>
        public ICursor RawQuery(string Sql, string[] SelectionArgs)
        {
            // Every row is read and the statement finalized before the cursor is returned, whereas
            // Android's cursor fills its rows from the database as it moves.
            Check(raw.sqlite3_prepare_v2(Handle, Sql, out sqlite3_stmt Statement));
            using (Statement)
            {
                for (int Index = 0; SelectionArgs != null && Index < SelectionArgs.Length; Index++)
                    Check(raw.sqlite3_bind_text(Statement, Index + 1, SelectionArgs[Index]));

                int Columns = raw.sqlite3_column_count(Statement);
                string[] Names = new string[Columns];
                for (int Column = 0; Column < Columns; Column++)
                    Names[Column] = raw.sqlite3_column_name(Statement, Column).utf8_to_string();

                var Rows = new List<Cursor.Cell[]>();
                int Result;
                while ((Result = raw.sqlite3_step(Statement)) == raw.SQLITE_ROW)
                {
                    var Row = new Cursor.Cell[Columns];
                    for (int Column = 0; Column < Columns; Column++)
                    {
                        // The type is read first and the text last, since a read may convert
                        // the stored value.
                        bool IsNull = raw.sqlite3_column_type(Statement, Column) == raw.SQLITE_NULL;
                        Row[Column].Real = raw.sqlite3_column_double(Statement, Column);
                        Row[Column].Whole = raw.sqlite3_column_int(Statement, Column);
                        if (!IsNull)
                            Row[Column].Text = raw.sqlite3_column_text(Statement, Column).utf8_to_string();
                    }
                    Rows.Add(Row);
                }
                if (Result != raw.SQLITE_DONE)
                    Check(Result);
                return new Cursor(Names, Rows);
            }
        }

        public void ExecSQL(string Sql) => Check(raw.sqlite3_exec(Handle, Sql));

        private void Check(int Result)
        {
            if (Result != raw.SQLITE_OK)
                throw new SQLiteException(raw.sqlite3_errmsg(Handle).utf8_to_string());
        }

        private sealed class Cursor : ICursor
        {
            internal struct Cell
            {
                public string Text;
                public double Real;
                public int Whole;
            }

            private readonly string[] Names;
            private readonly List<Cell[]> Rows;
            private int Position = -1;

            internal Cursor(string[] Names, List<Cell[]> Rows)
            {
                this.Names = Names;
                this.Rows = Rows;
            }

            public int Count => Rows.Count;
            public bool IsAfterLast => Rows.Count == 0 || Position == Rows.Count;

            public bool MoveToFirst() => MoveToPosition(0);
            public bool MoveToNext() => MoveToPosition(Position + 1);
            public bool MoveToLast() => MoveToPosition(Rows.Count - 1);

            private bool MoveToPosition(int Target)
            {
                Position = Math.Clamp(Target, -1, Rows.Count);
                return Position >= 0 && Position < Rows.Count;
            }

            /// <summary>
            /// This lookup is case-sensitive and gives -1 for a name that differs only in case,
            /// unlike Android's cursor, which matches column names ignoring case.
            /// </summary>
            public int GetColumnIndex(string ColumnName) => Array.IndexOf(Names, ColumnName);
            public string GetString(int ColumnIndex) => Rows[Position][ColumnIndex].Text;
            public double GetDouble(int ColumnIndex) => Rows[Position][ColumnIndex].Real;
            public int GetInt(int ColumnIndex) => Rows[Position][ColumnIndex].Whole;
            /// <summary>
            /// Close does nothing in this stub, while Android's Close releases the cursor so later
            /// reads on it fail.
            /// </summary>
            public void Close() { }
        }
    }

    public class SQLiteException : Exception
    {
        public SQLiteException(string Message) : base(Message) { }
    }
}
