/*
 * Wraps a Commission so it can be passed between Android components as a Parcel. WriteToParcel
 * flattens its six doubles and then its two date strings, and the protected Parcel constructor
 * reads them back in that same order. Android finds the exported CREATOR, a
 * GenericParcelableCreator, which calls that constructor when unparcelling.
 */
using Android.OS;
using Android.Runtime;
using static CommonFunctions.CommonFunctions;

namespace CommonFunction
{
    public class CommisionSerializecs : Java.Lang.Object,IParcelable
    {
        public Commission Comms { get; set; }
        public CommisionSerializecs() { }

        /// <summary>
        /// Parcel values are read by position, so this order must match WriteToParcel exactly;
        /// swapping any two reads shifts every later field.
        /// </summary>
        protected CommisionSerializecs(Parcel source)
        {
            Comms = new Commission
            {
                FirstComm = source.ReadDouble(),
                SecondComm = source.ReadDouble(),
                ThirdComm = source.ReadDouble(),
                SubComm = source.ReadDouble(),
                BonusComm = source.ReadDouble(),
                SingleComm = source.ReadDouble(),
                BillDate = source.ReadString(),
                PayDate = source.ReadString()
            };
        }

        public int DescribeContents()
        {
            return 0;
        }

        /// <summary>
        /// Comms must be non-null here, otherwise the first WriteDouble call throws a
        /// NullReferenceException.
        /// </summary>
        public void WriteToParcel(Parcel dest, [GeneratedEnum] ParcelableWriteFlags flags)
        {
            dest.WriteDouble(Comms.FirstComm);
            dest.WriteDouble(Comms.SecondComm);
            dest.WriteDouble(Comms.ThirdComm);
            dest.WriteDouble(Comms.SubComm);
            dest.WriteDouble(Comms.BonusComm);
            dest.WriteDouble(Comms.SingleComm);
            dest.WriteString(Comms.BillDate);
            dest.WriteString(Comms.PayDate);
        }

        private static readonly GenericParcelableCreator<CommisionSerializecs> ICreator = new GenericParcelableCreator<CommisionSerializecs>
            (parcel => new CommisionSerializecs(parcel));

        /// <summary>
        /// Android rebuilds parcelables through a static field named CREATOR; ExportField publishes
        /// this method's result under that name.
        /// </summary>
        [Java.Interop.ExportField("CREATOR")]
        public static GenericParcelableCreator<CommisionSerializecs> GetCreator()
        {
            return ICreator;
        }
    }
}
