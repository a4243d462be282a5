// Stand-in for the Java.Lang, Java.IO and Java.Interop bindings of Mono.Android (plain .NET objects here).
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, JniHandleOwnership transfer) { }
        public void Dispose() { }
    }

    public class Class : Object
    {
        public Type Type { get; private set; }
        public static Class FromType(Type type) => new Class { Type = type };
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }
}

namespace Java.Interop
{
    internal static class Namespace { }
}
