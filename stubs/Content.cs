// Stand-in for the Android API: Android.Content intents, and the app's packed assets.
using System;
using System.IO;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    /// <summary>
    /// Carries a result as named extras.
    /// </summary>
    public class Intent
    {
        private readonly Bundle IExtras = new Bundle();

        public Bundle Extras => IExtras;

        public void PutExtra(string Name, string Value) => IExtras.Put(Name, Value);
        public void PutExtra(string Name, double Value) => IExtras.Put(Name, Value);
        public void PutExtra(string Name, int[] Value) => IExtras.Put(Name, Value);
        public void PutExtra(string Name, double[] Value) => IExtras.Put(Name, Value);
        public void PutExtra(string Name, string[] Value) => IExtras.Put(Name, Value);

        public void PutExtras(Bundle Extras) => IExtras.PutAll(Extras);

        public string GetStringExtra(string Name) => IExtras.Get(Name) as string;
        public double GetDoubleExtra(string Name, double DefaultValue) => IExtras.Get(Name) is double Value ? Value : DefaultValue;
        public int[] GetIntArrayExtra(string Name) => IExtras.Get(Name) as int[];
        public double[] GetDoubleArrayExtra(string Name) => IExtras.Get(Name) as double[];
        public string[] GetStringArrayExtra(string Name) => IExtras.Get(Name) as string[];
    }

    public class Context
    {
        public AssetManager Assets { get; } = new AssetManager();
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Opens the files the app ships under Assets/, which the build copies beside the program.
    /// </summary>
    public class AssetManager
    {
        public Stream Open(string FileName) => File.OpenRead(Path.Combine(AppContext.BaseDirectory, "Assets", FileName));
    }
}

namespace Android.App
{
    public class Application
    {
        public static Content.Context Context { get; } = new Content.Context();
    }
}
