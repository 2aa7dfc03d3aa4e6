/*
 * Holds a shared SQLiteDatabase reference and raises PropertyChanged through OnPropertyChanged so
 * subscribers can react when it changes.
 */
using Android.Database.Sqlite;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CommonFunction
{
    public class DatabaseLockers
    {
        public SQLiteDatabase _ISQLiteDatabase;

        public SQLiteDatabase ISQLiteDatabase
        {
            get
            {
                return _ISQLiteDatabase;
            }
            set
            {
                _ISQLiteDatabase = value;
                // Listeners are notified only when the database is set to null; assigning a
                // non-null database raises no event.
                if (_ISQLiteDatabase == null)
                {
                    OnPropertyChanged("ISQLiteDatabase");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when the argument is omitted.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string MyPropertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(MyPropertyName));
        }
    }
}
