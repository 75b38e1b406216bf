// Stand-in for the Weibo SDK's request engine: sends a command's URL and hands back the reply.
using System;
using System.Net;
using WeiboSdk;

namespace NetDefine
{
    public enum SdkRequestType { cmd }

    public class SdkResponse
    {
        public SdkErrCode errCode;
        public string content;
    }

    public abstract class SdkCmdBase
    {
        public abstract string Url { get; }
    }

    public class SdkNetEngine
    {
        public static EumAuth AuthOption;

        public void RequestCmd(SdkRequestType type, SdkCmdBase cmd, Action<SdkRequestType, SdkResponse> callback)
        {
            WebClient client = new WebClient();
            client.DownloadStringCompleted += (s, e) => callback(type, e.Error == null
                ? new SdkResponse { errCode = SdkErrCode.Success, content = e.Result }
                : new SdkResponse { errCode = SdkErrCode.NetError, content = e.Error.Message });
            client.DownloadStringAsync(new Uri(cmd.Url));
        }
    }
}
