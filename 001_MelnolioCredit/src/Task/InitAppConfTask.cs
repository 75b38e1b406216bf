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
            appConfReq.BeginAsync();

        }

        /// <summary>
        /// Only success with a non-null result completes the task; no Failed handler is attached,
        /// so on failure the task never reports completion.
        /// </summary>
        void WebReq_Succeed(object sender, MelnolioWebResponseEventArgs e)
        {
            if (e.Result != null)
            {
                MelnolioConfig.DevUserConfig = e.Result as DevUserConfig;
                OnCompletedHandler(new TaskCompletedEventArgs());
            }
        }
    }
}
