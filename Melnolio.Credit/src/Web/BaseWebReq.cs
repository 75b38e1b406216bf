/*
 * Abstract base for the SDK's web requests. Subclasses implement BeginAsync and report the outcome
 * through OnSuccessHandler or OnFailedHandler, which raise Succeed or Failed with the request as
 * sender. No event is raised when nothing is subscribed, so subscribers must attach before
 * BeginAsync.
 */
using System;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 统一封装所有Miidi Web请求抽象类
    /// </summary>
    abstract class BaseWebReq
    {
        #region 公开事件

        public event EventHandler<MelnolioWebResponseEventArgs> Succeed;
        public event EventHandler<MelnolioWebResponseEventArgs> Failed;

        #endregion

        #region 定义属性

        /// <summary>
        /// Parameters sent with the request. Req_Active fills them in its constructor, and
        /// Req_AddScore rebuilds them in each BeginAsync.
        /// </summary>
        private QueryParams queryParams;
        public QueryParams QueryParaments
        {
            get { return this.queryParams; }
            set { this.queryParams = value; }
        }
        #endregion

        #region 定义方法

        public abstract void BeginAsync();

        #endregion

        #region Receive Handler

        protected void OnSuccessHandler(MelnolioWebResponseEventArgs e)
        {
            if(Succeed!=null)
            {
                Succeed(this, e);
            }
        }

        protected void OnFailedHandler(MelnolioWebResponseEventArgs e)
        {
            if(Failed!=null)
            {
                Failed(this, e);
            }
        }

        #endregion
    }
}
