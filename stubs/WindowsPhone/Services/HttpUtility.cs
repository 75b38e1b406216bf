// Stand-in for the phone's System.Net.HttpUtility: URL encoding as the phone does it (a space becomes '+').
namespace System.Net
{
    public static class HttpUtility
    {
        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }
    }
}
