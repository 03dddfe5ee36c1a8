// Stands in for small Unity pieces: TextAsset, GridLayout, WWW.EscapeURL and the Android Java bridge (absent off Android).
using System;
using System.Net;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; } = "";
        public override string ToString() { return text; }
    }

    /// <summary>
    /// Has none of Unity's GridLayout members, such as cellSize or CellToWorld; it is only a
    /// component type.
    /// </summary>
    public class GridLayout : Behaviour { }

    public static class WWW
    {
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new Exception("AndroidJavaObject: Java classes are only available on Android."); }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
