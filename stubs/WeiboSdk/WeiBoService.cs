// Stand-in for the Weibo SDK's service settings and its friends-timeline command.
using NetDefine;

namespace WeiBoService
{
    public static class ServiceData
    {
        public static string AppKey;
        public static string AppSecret;
    }

    public class cmdFrendTimeLine : SdkCmdBase
    {
        public string acessToken;
        public string count;

        public override string Url
        {
            get { return "http://api.weibo.com/2/statuses/friends_timeline.xml?access_token=" + acessToken + "&count=" + count; }
        }
    }
}
