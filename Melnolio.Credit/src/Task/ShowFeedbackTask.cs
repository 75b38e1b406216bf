/*
 * Opens the feedback page in the SDK's InnerBrowser page. It builds the feedback URL with the base
 * query parameters and stores it in InnerBrowser.Dict under a tick-count key. It then navigates
 * the app's root frame to InnerBrowser with that key. Execute raises no completion event itself.
 */
using System;
using System.Windows;

using Melnolio.Credit.Common;
using Melnolio.Credit.Web;

namespace Melnolio.Credit.Task
{
    class ShowFeedbackTask : TaskUnit
    {
        public static readonly string URL_FEEDBACK = "http://www.adoffers.example/appscore4/feedback.jsp";

        public ShowFeedbackTask()
            : base()
        {

        }

        public override void Execute()
        {
            string url = URL_FEEDBACK + "?" + QueryParams.CreateBaseParams().ToQueryString();

            // The timestamp in ticks keys the URL in InnerBrowser.Dict, so two calls within the same
            // second get keys of their own.
            string key = DateTime.Now.Ticks.ToString();
            InnerBrowser.Dict.Add(key, url);
            // The page URI carries only the kind and the key, and the page finds the full URL
            // through Dict. This keeps the feedback URL's own ? and & characters out of this URI.
            Uri innerBrowserUri = new Uri("/Melnolio.Credit;component/Common/InnerBrowser.xaml?kind=" + InnerBrowser.KIND_WEB_URL + "&dateTime=" + key, UriKind.RelativeOrAbsolute);

            // Setting the frame's Source is queued on the UI dispatcher. root is null when
            // RootVisual is not a PhoneApplicationFrame.
            Deployment.Current.Dispatcher.BeginInvoke(
                delegate()
                {
                    Microsoft.Phone.Controls.PhoneApplicationFrame root = Application.Current.RootVisual as Microsoft.Phone.Controls.PhoneApplicationFrame;
                    root.Source = innerBrowserUri;
                });
        }
    }
}
