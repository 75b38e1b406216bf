/*
 * Resolves an ad link held in MelnolioUrl into a phone action. The scheme before :// chooses the
 * path: msms opens an SMS compose screen, mtel a phone call, mcpa a ShowMcpaTask, and http sends a
 * request that does not follow redirects. A 302 reply with a Location is dispatched again by the
 * Location's scheme, and an http Location opens InnerBrowser at that address. Any other reply, or
 * a 302 without Location, has its body read in 1024-byte chunks and shown in InnerBrowser as HTML.
 * Completed is raised only from the two catch blocks, with IsDone false and the exception as Data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

using Melnolio.Credit.Task;
using Melnolio.Credit.Web;
using Melnolio.Credit.Common;
using System.Windows.Controls;

namespace Melnolio.Credit.Common
{
    public class RedirectHandler
    {
        public const string SCHEME_HTTP = "http";
        public const string SCHEME_SMS = "msms";
        public const string SCHEME_SAVE_SMS = "mssms";
        public const string SCHEME_TEL = "mtel";
        public const string SCHEME_MMS = "mms";

        public const string SCHEME_CPA = "mcpa";
        public const string SCHEME_OPEN = "mopen";
        const int BUFFER_SIZE = 1024;



        public event EventHandler<RedirectCompletedEventArgs> Completed;

        public String MelnolioUrl { get; set; }

        public void BeginRedirectAsync()
        {
            // A null URL, or one without ://, throws straight to the caller; neither case is
            // reported through Completed.
            if (null == MelnolioUrl)
            {
                throw new Exception("MelnolioUrl is Null");
            }

            string[] parts = MelnolioUrl.Split(new string[] { "://" }, StringSplitOptions.None);
            if (parts.Length < 2)
            {
                throw new Exception("MelnolioUrl is Error");
            }

            String scheme = parts[0];


            //首先判断当前是否为Http，如果为http，则走正常流程
            switch (scheme)
            {
                // Only the exact scheme http has a case here; https, mms, mssms, mopen and any
                // other scheme fall to default and nothing happens.
                case SCHEME_HTTP:　　
                    {
                        Uri httpUri=new Uri(MelnolioUrl);

                        BeginHttpRequestAsync(httpUri);
                    }
                    break;
               
                case SCHEME_SMS:
                    {
                        Goto_msms(MelnolioUrl);
                    }
                    break;             
                case SCHEME_TEL:
                    {
                        Goto_mtel(MelnolioUrl);
                    }
                    break;
                case SCHEME_CPA:
                    {
                        Goto_mcpa(MelnolioUrl);
                    }
                    break;
                default:
                    break;
            }
        }

        private void BeginHttpRequestAsync(Uri uri)
        {
            if (uri != null)
            {
                HttpWebRequest req = HttpWebRequest.CreateHttp(uri);

                req.AllowAutoRedirect = false; //必须设置手动Redirect , 方便捕获Location

                RequestState reqState = new RequestState();
                reqState.request = req;

                // The RequestState travels as the async state and carries the request, response,
                // stream and buffer between callbacks.
                req.BeginGetResponse(new AsyncCallback(EndRequestAsync), reqState);
            }
        }

        private void EndRequestAsync(IAsyncResult asyncResult)
        {

            // get the RequestState object from AsyncResult.
            try
            {

                RequestState reqState = (RequestState)asyncResult.AsyncState;
                HttpWebRequest req = reqState.request;

                // Call EndGetResponse, which produces the WebResponse object
                //

                HttpWebResponse response = req.EndGetResponse(asyncResult) as HttpWebResponse;
                reqState.response = response;

                // Only 302 Found is treated as a redirect; any other status that reaches this
                // point goes to the else branch and has its body shown as HTML.
                if (response.StatusCode == HttpStatusCode.Found)
                {
                    String location = response.Headers["Location"];
                    if (string.IsNullOrEmpty(location))
                    {

                        Stream responseStream = response.GetResponseStream();
                         // Store the response stream in RequestState to read the stream asynchronously.
                        reqState.streamResponse = responseStream;

                         //  Begin the Reading of the contents of the HTML page.
                         responseStream.BeginRead(reqState.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), reqState);
                    }
                    else
                    {
                        // With a relative Location, reading AbsolutePath or Scheme throws, and the
                        // catch below reports that through Completed.
                        Uri locationUri = new Uri(location, UriKind.RelativeOrAbsolute);
                        //.NET 把 "mtel://123" 读成 "mtel://123/"，去掉补上的 "/"
                        if (locationUri.AbsolutePath == "/") location = location.TrimEnd('/');

                        String scheme = locationUri.Scheme;
                        //首先判断当前是否为Http，如果为http，则走正常流程
                        switch (scheme)
                        {
                            case SCHEME_HTTP:
                                {
                                    // For http the Uri object, not the trimmed string, is passed
                                    // on.
                                    ShowWebPageByUrl(locationUri);
                                }
                                break;
                            case SCHEME_SMS:
                                {
                                    Goto_msms(location);
                                }
                                break;
                            case SCHEME_TEL:
                                {
                                    Goto_mtel(location);
                                }
                                break;
                            case SCHEME_CPA:
                                {
                                    Goto_mcpa(location);
                                }
                                break;
                            default:
                                break;
                        }
                        // Closed here because nothing is read from a redirect that has a Location.
                        response.Close();
                    }
                    return;
                }
                else
                {
                    // Reading continues in ReadCallBack, which posts the next read until the
                    // stream returns zero bytes.
                    Stream responseStream = response.GetResponseStream();
                    // Store the response stream in RequestState to read the stream asynchronously.
                    reqState.streamResponse = responseStream;

                    //  Begin the Reading of the contents of the HTML page.
                    responseStream.BeginRead(reqState.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), reqState);
                }

            }
            catch (Exception ex)
            {
                // The request failed: tell the listener, if any.
                if (Completed != null)
                {
                    Completed(this, new RedirectCompletedEventArgs() { IsDone = false, Data = ex });
                }
            }
        }




        private void ReadCallBack(IAsyncResult asyncResult)
        {
            try
            {
                RequestState myRequestState = (RequestState)asyncResult.AsyncState;
                Stream responseStream = myRequestState.streamResponse;
                // EndRead returns 0 only at the end of the stream.
                int read = responseStream.EndRead(asyncResult);
                // Read the HTML page.
                if (read > 0)
                {
                    // The decoder keeps a character split between two reads until its last bytes come.
                    char[] chars = new char[myRequestState.decoder.GetCharCount(myRequestState.BufferRead, 0, read)];
                    myRequestState.decoder.GetChars(myRequestState.BufferRead, 0, read, chars, 0);
                    myRequestState.requestData.Append(chars);
                    // Each chunk schedules the next read with the same state object, so
                    // requestData keeps growing until the end.
                    responseStream.BeginRead(myRequestState.BufferRead, 0, BUFFER_SIZE, new AsyncCallback(ReadCallBack), myRequestState);
                    return;
                }
                else
                {
                    // A body of one character or none is dropped without showing a page; the
                    // stream is closed either way.
                    if (myRequestState.requestData.Length > 1)
                    {
                        string htmlContent = myRequestState.requestData.ToString();

                        ShowWebPageByHtml(htmlContent);

                    }

                    responseStream.Close();
                }
            }
            catch (Exception e)
            {
                // Reading failed: close the stream and tell the listener, if any.
                ((RequestState)asyncResult.AsyncState).streamResponse.Close();
                if (Completed != null)
                {
                    Completed(this, new RedirectCompletedEventArgs() { IsDone = false, Data = e });
                }
            }
        }


        private void Goto_msms(String url)
        {
            String[] parts = url.Split(new string[] { "://", ":" }, StringSplitOptions.None);
            if (parts.Length == 3)
            {
                String scheme = parts[0];
                String iphoneNumber = parts[1];
                String smsBody = parts[2];
                if (scheme.Equals(SCHEME_SMS))
                {
                    SmsComposeTask smsComposeTask = new SmsComposeTask();
                    smsComposeTask.To = iphoneNumber;
                    smsComposeTask.Body = smsBody;
                    smsComposeTask.Show();
                }
            }
        }

        private void Goto_mtel(String url)
        {

            String[] parts = url.Split(new string[] { "://" }, StringSplitOptions.None);
            if (parts.Length == 2)
            {
                String scheme = parts[0];
                String iphoneNumber = parts[1];

                if (scheme.Equals(SCHEME_TEL))
                {
                    PhoneCallTask phoneCallTask = new PhoneCallTask();
                    phoneCallTask.PhoneNumber = iphoneNumber;
                    phoneCallTask.Show();
                }
            }



        }

        /// <summary>
        /// Writes the URI to debug output and does nothing else.
        /// </summary>
        private void Goto_http(Uri uri)
        {
            Debug.WriteLine(uri);
        }

        private void ShowWebPageByUrl(Uri webUri)
        {

            // Navigation has to run on the UI thread, while this is reached from a web response
            // callback. The key ties the stored URL to the dateTime query value that InnerBrowser
            // reads.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    String key = DateTime.Now.Ticks.ToString();
                    // Dict.Add throws if another entry already uses this tick count.
                    InnerBrowser.Dict.Add(key, webUri.ToString());
                    PhoneApplicationFrame pFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                    pFrame.Source = new Uri("/Melnolio.Credit;component/Common/InnerBrowser.xaml?dateTime=" + key + "&kind=" + InnerBrowser.KIND_WEB_URL, UriKind.RelativeOrAbsolute);
                });

        }

        private void ShowWebPageByHtml(String htmlContent)
        {

            // Same handoff as ShowWebPageByUrl, but the value is stored as HTML content.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                String key = DateTime.Now.Ticks.ToString();
                InnerBrowser.Dict.Add(key, htmlContent);
                PhoneApplicationFrame pFrame = Application.Current.RootVisual as PhoneApplicationFrame;
                pFrame.Source = new Uri("/Melnolio.Credit;component/Common/InnerBrowser.xaml?dateTime=" + key + "&kind=" + InnerBrowser.KIND_HTML_CONTENT, UriKind.RelativeOrAbsolute);
            });
        }

        /// <summary>
        /// Same parsing as InnerBrowser.GotoMcpaTask, checked against this class's mcpa constant.
        /// </summary>
        private void Goto_mcpa(String url)
        {
            String[] parts = url.Split(new string[] { "://" }, StringSplitOptions.None);
            if (parts.Length == 2)
            {
                String scheme = parts[0];
                String downAppIdEncode = parts[1];

                if (scheme.Equals(SCHEME_CPA))
                {

                    ShowMcpaTask task = new ShowMcpaTask();
                    task.DownAppIdEncode = downAppIdEncode;

                    task.Execute();

                }
            }


        }

    }
}
