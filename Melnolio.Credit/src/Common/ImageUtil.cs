using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.IO;
using System.Windows.Threading;
using System.Windows.Media.Animation;

namespace Melnolio.Credit.Common
{
    class ImageUtil
    {
        WebClient webClient;

        public void DownloadImage(string url)
        {
            // The field is replaced on each call, so it holds only the latest client.
            webClient = new WebClient();
            webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
            webClient.OpenReadAsync(new Uri(url));
        }

        void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // Result is read only when the download succeeded, since it rethrows the request's error
            // otherwise; the stream is not used.
            if (e.Error == null)
            {
                Stream stream = e.Result;
            }
        }

    }
}
