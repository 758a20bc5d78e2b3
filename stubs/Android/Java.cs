// Stand-in for the Java types of Mono.Android that the Android head calls.
namespace Java.Lang
{
    public class Object
    {
    }

    public class String : Object
    {
        public String(string value) { Value = value; }
        public string Value { get; }
        public override string ToString() { return Value; }
    }
}

namespace Java.Util
{
    public class UnknownFormatConversionException : System.FormatException
    {
        public UnknownFormatConversionException(string message) : base(message) { }
    }
}

namespace Java.Util.Concurrent
{
    public enum TimeUnit { Milliseconds, Seconds, Minutes }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { AbsolutePath = path; }
        public string AbsolutePath { get; }
        public bool Exists() { return System.IO.Directory.Exists(AbsolutePath) || System.IO.File.Exists(AbsolutePath); }
        public bool Mkdirs() { System.IO.Directory.CreateDirectory(AbsolutePath); return true; }
        public override string ToString() { return AbsolutePath; }
    }
}
