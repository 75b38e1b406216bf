/*
 * Task that reports the app's activation once. It keeps an isActived flag in
 * IsolatedStorageSettings and completes at once when the flag is true; otherwise it sends
 * Req_Active. A successful reply stores true and raises completion. A failure raises Failed and
 * leaves the flag false, so the next Execute sends the request again. With IsReadSetting false,
 * the flag check is skipped and the request is always sent.
 */
using System;
using System.IO.IsolatedStorage;
using System.Diagnostics;

using Melnolio.Credit.Web;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Task
{
    /// <summary>
    /// 激活任务
    /// </summary>
    class ActiveTask: TaskUnit
    {
        private static readonly string Key_IsActived = "isActived";

        private bool isReadSetting = true;
        /// <summary>
        /// 是否读取本地配置，默认为TRUE
        /// </summary>
        public bool IsReadSetting
        {
            get { return isReadSetting; }
            set { isReadSetting = value; }
        }
        #region 重写方法

        public override void Execute()
        {
            if (IsReadSetting)
            {
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // Seeding false on the first run lets the cast below read the key without a
                // missing-key exception.
                if (!settings.Contains(Key_IsActived))
                {
                    settings.Add(Key_IsActived, false);
                    settings.Save();
                }
                bool isActived = (bool)settings[Key_IsActived];
                if(isActived)
                {
                    //已激活，直接广播OnComletedEvent
                    TaskCompletedEventArgs e = new TaskCompletedEventArgs();
                    this.OnCompletedHandler(e);
                }
                else
                {
                    //执行激活请求
                    BeginWebReq();
                }
            }
            else//执行激活请求
            {
                BeginWebReq();
            }
        }

        private void BeginWebReq()
        {
            Req_Active reqActive = new Req_Active();
            reqActive.Failed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_OnFailedEvent);
            reqActive.Succeed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_OnSuccessEvent);
            // A new Req_Active is made per call, and its handlers run when the download completes,
            // after this method has returned.
            reqActive.BeginAsync();
        }

        void webReq_OnSuccessEvent(object sender, MelnolioWebResponseEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // The indexer adds or overwrites, unlike Add, so this works even when IsReadSetting
            // was false and Execute never seeded the key.
            settings[Key_IsActived] = true;
            // The flag is saved before completion is announced, so a later run sees it even if a
            // completion handler throws.
            settings.Save();
            TaskCompletedEventArgs eventArgs = new TaskCompletedEventArgs();
            this.OnCompletedHandler(eventArgs);
        }

        /// <summary>
        /// A failure is reported through Failed, so a sequence waiting on this task stops there.
        /// </summary>
        void webReq_OnFailedEvent(object sender, MelnolioWebResponseEventArgs e)
        {
            Debug.WriteLine("Execute ActiveTask Failed !");
            this.OnFailedHandler(new MelnolioFailedEventArgs());
        }
        #endregion
    }
}
