using System;
using System.Windows.Controls;
using Melnolio.Credit.Common;
using Microsoft.Phone.Controls;

using System.Windows;
using Melnolio.Credit.Web;

namespace Melnolio.Credit.Task
{
    /// <summary>
    /// 展示推广任务（CPA）
    /// </summary>
    class ShowMcpaTask : TaskUnit
    {
        /// <summary>
        /// 下载ID（已加密）
        /// </summary>
        public string DownAppIdEncode { get; set; }

        public override void Execute()
        {
            // The base Execute runs first, before the request is started.
            base.Execute();

            //获取web请求
            Req_CpaAppConf webReq = new Req_CpaAppConf();
            webReq.DownAppIdEncode = this.DownAppIdEncode;
            // A failed request shows no page and fails the task.
            webReq.Succeed += new EventHandler<MelnolioWebResponseEventArgs>(WebReq_Succeed);
            webReq.Failed += (sender, e) => OnFailedHandler(new MelnolioFailedEventArgs());
            webReq.BeginAsync();
        }

        /// <summary>
        /// web请求操作成功
        /// </summary>
        private void WebReq_Succeed(object sender, MelnolioWebResponseEventArgs e)
        {
            // The server result is taken as the offer URL; a result that is not a URI fails the
            // task.
            string cpaGetUrl = e.Result as string;
            Uri cpaUri;
            if (!Uri.TryCreate(cpaGetUrl, UriKind.Absolute, out cpaUri))
            {
                OnFailedHandler(new MelnolioFailedEventArgs());
                return;
            }
            
            //展示web页面
            ShowWebPageByUrl(cpaUri);
        }

        
        /// <summary>
        /// 通知界面展示web页面
        /// </summary>
        private void ShowWebPageByUrl(Uri webUri)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    // As in the offer wall task, the key is the time in ticks.
                    string key = DateTime.Now.Ticks.ToString();
                    InnerBrowser.Dict.Add(key, webUri.ToString());

                    PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                    frame.Source = new Uri("/Melnolio.Credit;component/Common/InnerBrowser.xaml" +
                        "?dateTime=" + key + "&kind=" + InnerBrowser.KIND_WEB_URL, UriKind.RelativeOrAbsolute);
                });
        }

    }
}
