using Melnolio.Credit.Common;
using Melnolio.Credit.Web;

namespace Melnolio.Credit.Task
{
    /// <summary>
    /// Loads the developer config from the server into MelnolioConfig.DevUserConfig.
    /// </summary>
    class InitAppConfTask : TaskUnit
    {
        public override void Execute()
        {
            base.Execute();
            Req_GetAppConf appConfReq = new Req_GetAppConf();
            appConfReq.Succeed += WebReq_Succeed;
            appConfReq.Failed += WebReq_Failed;
            appConfReq.BeginAsync();

        }

        /// <summary>
        /// Only success with a non-null result completes the task; anything else fails it.
        /// </summary>
        void WebReq_Succeed(object sender, MelnolioWebResponseEventArgs e)
        {
            if (e.Result != null)
            {
                MelnolioConfig.DevUserConfig = e.Result as DevUserConfig;
                OnCompletedHandler(new TaskCompletedEventArgs());
            }
            else
            {
                OnFailedHandler(new MelnolioFailedEventArgs());
            }
        }

        void WebReq_Failed(object sender, MelnolioWebResponseEventArgs e)
        {
            OnFailedHandler(new MelnolioFailedEventArgs());
        }
    }
}
