// Stand-in for .NET Framework's System.Web.Util.HttpEncoder, which .NET 10 lacks: the start selects the
// default encoder. .NET's own System.Web.HttpUtility does the encoding and reads no encoder setting.
namespace System.Web.Util
{
    public class HttpEncoder
    {
        public static HttpEncoder Default { get; } = new HttpEncoder();

        public static HttpEncoder Current { get; set; } = Default;
    }
}
