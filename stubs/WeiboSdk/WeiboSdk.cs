// Stand-in for the Weibo SDK's sign-in control, post dialog and their result types: the host completes or fails them.
using System;
using System.Windows.Controls;
using Microsoft.Phone.Host;

namespace WeiboSdk
{
    public enum EumAuth { ClientOAuth2_0 }

    public enum SdkErrCode { Success, LoginFailure, NetError }

    public static class SdkData
    {
        public static string RedirectUri;
    }

    public static class ClientOAuth2_0
    {
        public delegate void LoginBack(SdkErrCode errCode, string response);
    }

    public class OAuth2_0Control : UserControl
    {
        public ClientOAuth2_0.LoginBack OAuthBack;
        public EventHandler OAuthBrowserNavigating, OAuthBrowserNavigated, OAuthBrowserCancelled;

        // The sign-in service answered with this token JSON.
        public void CompleteLogin(string tokenJson)
        {
            OAuthBack(SdkErrCode.Success, tokenJson);
        }

        public void FailLogin()
        {
            OAuthBack(SdkErrCode.LoginFailure, null);
        }
    }

    public class SendCompletedEventArgs : EventArgs
    {
        public bool IsSendSuccess { get; set; }
        public string Response { get; set; }
        public SdkErrCode ErrorCode { get; set; }
    }

    public class SdkSend
    {
        public static SdkSend Current { get; private set; }
        public string AccessToken { get; set; }
        public event EventHandler<SendCompletedEventArgs> Completed;

        public void Show()
        {
            Current = this;
            PhoneHost.Print("[weibo] post opened token=" + AccessToken);
        }

        // The user sent the post: the service accepted it, or failed with this response.
        public void Complete(bool success, string response)
        {
            Current = null;
            Completed(this, new SendCompletedEventArgs { IsSendSuccess = success, Response = response, ErrorCode = success ? SdkErrCode.Success : SdkErrCode.NetError });
        }
    }
}
