/*
 * In-app browser page that shows either an HTML string or a web address handed over through the
 * static Dict. The caller stores the content under a key, then navigates here with that key as
 * dateTime and the content type as kind; OnNavigatedTo looks the key up and loads it. After each
 * page load a script is injected that rewrites links starting with mcpa. A click on such a link
 * reports it through ScriptNotify, and GotoMcpaTask turns that report into a ShowMcpaTask.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

using Melnolio.Credit.Task;
namespace Melnolio.Credit.Common
{
    public partial class InnerBrowser : PhoneApplicationPage
    {

        public const String KIND_HTML_CONTENT = "htmlContent";
        public const String KIND_WEB_URL = "webUrl";

        /// <summary>
        /// Shared with RedirectHandler: keys are tick-count strings, and values are HTML or a URL
        /// depending on the kind passed alongside.
        /// </summary>
        public static readonly Dictionary<String, String> Dict = new Dictionary<string, string>();

        /// <summary>
        /// Needs jQuery on the page. Every anchor whose href starts with mcpa has its href replaced
        /// by # and gets a click handler that passes the original href to window.external.notify,
        /// which raises ScriptNotify.
        /// </summary>
        private static String JS_CODE =
           @"
			function mcpa_handler(mcpa)
			{
				window.external.notify(mcpa);
        		return false;
			}

            //遍历所有符合<a>
	        function init_a()
			{
					$('a').each(
						function(index, element){
								if( $(element).prop('href')!=null && $(element).prop('href').indexOf('mcpa')==0 ){
								
							        var mcpa = $(element).attr('href');
								    $(element).bind('click',   function(){mcpa_handler(mcpa);});
								    $(element).attr('href', '#');
								
								}
						}
					
					
					);
			}

            $(function(){ init_a();});


			";

        System.Windows.Threading.DispatcherTimer _timer = new System.Windows.Threading.DispatcherTimer();

        public InnerBrowser()
        {
            InitializeComponent();

        }




        private void WebBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            try
            {
               // Injected after every load, since each new document starts without the handlers;
               // any exception from the call is only written to debug output.
               WebBrowser.InvokeScript("eval", new string[] { JS_CODE });
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
            }

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            String dt = "";
            String kd = "";

            // Both query values must be present; a missing one, or an unknown kind, leaves the
            // browser empty.
            if (NavigationContext.QueryString.TryGetValue("dateTime", out dt) && NavigationContext.QueryString.TryGetValue("kind", out kd))
            {
                switch (kd)
                {
                    case KIND_HTML_CONTENT:
                        {
                            // The entry is gone when the app comes back from being tombstoned.
                            String htmlContent;
                            if (Dict.TryGetValue(dt, out htmlContent))
                            {
                                WebBrowser.NavigateToString(htmlContent);
                            }
                        }
                        break;
                    case KIND_WEB_URL:
                        {
                            String url;
                            // A key missing from Dict leaves the page blank.
                            if (!Dict.TryGetValue(dt, out url))
                            {
                                break;
                            }

                            Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
                            WebBrowser.Navigate(uri);
                        }
                        break;

                }


            }

        }

        private void WebBrowser_ScriptNotify(object sender, Microsoft.Phone.Controls.NotifyEventArgs e)
        {
            Debug.WriteLine(e.Value);
            GotoMcpaTask(e.Value);
        }

        private void GotoMcpaTask(String mcpaUrl)
        {
            //处理MCPA . 
            String[] parts = mcpaUrl.Split(new string[] { "://" }, StringSplitOptions.None);
            if (parts.Length == 2)
            {
                String scheme = parts[0];
                String downAppIdEncode = parts[1];

                if (scheme.Equals(Web.MelnolioProtocol.SCHEME_CPA))
                {

                    ShowMcpaTask task = new ShowMcpaTask();
                    task.DownAppIdEncode = downAppIdEncode;

                    task.Execute();
                }
            }
        }


    }
}
