// Stand-in for the Android API: Android.OS parcels and bundles.
using System.Collections.Generic;

namespace Android.OS
{
    public enum ParcelableWriteFlags
    {
        None = 0
    }

    public interface IParcelable
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    /// <summary>
    /// Keeps written values in order; reads hand them back from the data position onwards. The
    /// position counts values, not bytes.
    /// </summary>
    public sealed class Parcel
    {
        private readonly List<object> Values = new List<object>();
        private int Position;

        private Parcel() { }

        public static Parcel Obtain() => new Parcel();

        public void SetDataPosition(int Position) => this.Position = Position;

        public void WriteDouble(double Value) => Values.Add(Value);

        public void WriteString(string Value) => Values.Add(Value);

        public double ReadDouble() => (double)Values[Position++];

        public string ReadString() => (string)Values[Position++];
    }

    /// <summary>
    /// A map of named values, kept in the order they were put.
    /// </summary>
    public class Bundle
    {
        private readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        private readonly List<string> Keys = new List<string>();

        internal void Put(string Key, object Value)
        {
            if (!Values.ContainsKey(Key))
                Keys.Add(Key);
            Values[Key] = Value;
        }

        internal void PutAll(Bundle Other)
        {
            foreach (string Key in Other.Keys)
                Put(Key, Other.Values[Key]);
        }

        public void PutParcelableArrayList(string Key, IList<IParcelable> Value) => Put(Key, new List<IParcelable>(Value));

        public IList<IParcelable> GetParcelableArrayList(string Key) => Get(Key) as IList<IParcelable>;

        public ICollection<string> KeySet() => Keys.AsReadOnly();

        public object Get(string Key) => Values.TryGetValue(Key, out object Value) ? Value : null;
    }
}
