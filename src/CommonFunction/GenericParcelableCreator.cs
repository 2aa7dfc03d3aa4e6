/*
 * Adapts a lambda into an Android IParcelableCreator, so parcelable types only supply a
 * Parcel-reading constructor call.
 */
using Android.OS;
using System;

namespace CommonFunction
{
    public class GenericParcelableCreator<T> : Java.Lang.Object, IParcelableCreator
                                           where T : Java.Lang.Object, new()
    {
        readonly Func<Parcel, T> ICreateFromParcel;
        public GenericParcelableCreator(Func<Parcel, T> createFromParcelFunc)
        {
            ICreateFromParcel = createFromParcelFunc;
        }
        public Java.Lang.Object CreateFromParcel(Parcel parcel)
        {
            return ICreateFromParcel(parcel);
        }

        /// <summary>
        /// Returns an array of the requested length whose elements are all null.
        /// </summary>
        public Java.Lang.Object[] NewArray(int size)
        {
            return new T[size];
        }
    }
}
