/*
 * Manual check of FormProxy. The constructor subscribes to Completed, testAsync starts
 * GetFormVoAsync, and the handler writes the resulting FormVO to the debug output.
 */
using System;
using System.Diagnostics;

using Melnolio.Credit.Banner.Model;

namespace Melnolio.Credit._Test
{
    public class FormProxy_Test
    {
        private FormProxy proxy;

        public FormProxy_Test()
        {
            proxy = new FormProxy();
            proxy.Completed += new System.EventHandler<GetFormVoCompletedEventArgs>(proxy_Completed);
        }

        public void testAsync()
        {
            proxy.GetFormVoAsync();
        }

        void proxy_Completed(object sender, GetFormVoCompletedEventArgs e)
        {
            FormVO formVO = e.Result;
            Debug.WriteLine(formVO);
        }
    }
}
