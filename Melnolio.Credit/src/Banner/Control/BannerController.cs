/*
 * Fetches a banner ad and turns it into a view. GetDisplayAsync asks formProxy for a form object,
 * and FormProxy_Completed picks how to build it by the object's runtime type. The image and
 * icon-text types go to an asynchronous builder; the web type is built on the spot. Every built
 * view or failure passes through builder_Completed or OnCompletedHandler, which raise this class's
 * Completed with a UserControl or IsSucceed false. Separately, IncreaseShowSequence counts a show
 * on a background worker, and AddShowLog passes a show record to reportProxy.
 */
using System;
using System.Windows.Controls;
using Melnolio.Credit.Banner.Model;
using Melnolio.Credit.Banner.View;
using System.ComponentModel;

namespace Melnolio.Credit.Banner.Control
{
    class BannerController
    {
        /// <summary>
        /// 上次请求广告时间，保证一定频率的请求
        /// </summary>
        public static DateTime LastGetFormVoAsyncTime;

        /// <summary>
        /// 代理对象：负责从逻辑数据库中获取表单数据对象
        /// </summary>
        private FormProxy2 formProxy;

        /// <summary>
        /// 代理对象：负责存储展示记录
        /// </summary>
        private ReportProxy reportProxy;

        /// <summary>
        /// 获取表单数据对象的完成事件
        /// </summary>
        public event EventHandler<GetBannerDiplayCompletedEventArgs> Completed;


        /// <summary>
        /// Reads and writes the proxy's own value. IncreaseShowSequence reads it when its worker
        /// runs, so a size set here is used for both fetching and counting.
        /// </summary>
        public SizeModel AdSizeModel { get { return formProxy.AdSizeModel; } set { formProxy.AdSizeModel = value; } }


        internal BannerController()
        {
            this.formProxy = new FormProxy2();
            this.formProxy.AdCount = 10;
            // Subscribed once per controller, before any GetDisplayAsync call, so every proxy
            // result reaches FormProxy_Completed.
            this.formProxy.Completed += new EventHandler<GetFormVoCompletedEventArgs>(FormProxy_Completed);
            this.reportProxy = new ReportProxy();
        }

        /// <summary>
        /// 增加广告展现次数记录
        /// </summary>
        /// <param name="formId">表单ID</param>
        public void IncreaseShowSequence(string formId)
        {
            //异步调用
            BackgroundWorker bgWorker = new BackgroundWorker();
            // A new FormDAO is made on each call with the size current when the worker runs. No
            // RunWorkerCompleted handler is attached, so the caller learns nothing of the outcome,
            // and an exception here stays inside the worker.
            bgWorker.DoWork += new DoWorkEventHandler((sender, e) =>
                {
                        //增加表单展示次数
                        new Melnolio.Credit.Banner.Model.FormDAO(this.AdSizeModel).IncreaseShowSequence(formId);
                });

            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 异步获取广告显示对象（视图对象）
        /// </summary>
        public void GetDisplayAsync()
        {
                // Returns at once; the view or a failure arrives later through the Completed
                // event.
                this.formProxy.GetFormVoAsync();
        }

        /// <summary>
        /// 存储展示记录
        /// </summary>
        /// <param name="showLogItem"></param>
        public void AddShowLog(Melnolio.Credit.Common.ShowLogItem showLogItem)
        {
            this.reportProxy.AddShowLog(showLogItem);
        }

        /// <summary>
        /// 获取表单数据对象完成
        /// </summary>
        private void FormProxy_Completed(object sender, GetFormVoCompletedEventArgs e)
        {
            // A null argument or a failed fetch is reported straight away as IsSucceed false, and
            // no builder is made.
            if (e != null && e.IsSucceed)
            {
                Model.FormVO resultData = e.Result;

                //调用异步生成的输出对象
                if (resultData is Model.DisplayImageVO)//图片展示类型
                {
                    DisplayImageBuilder builder = new DisplayImageBuilder();
                    // A new builder is made per result. Its Completed is attached before
                    // BuildAsync, because a builder may report synchronously from inside
                    // BuildAsync.
                    builder.Completed += new EventHandler<BuildDisplayCompletedEventArgs>(builder_Completed);
                    builder.BuildAsync(resultData as Model.DisplayImageVO);
                }
                else if (resultData is Model.DisplayIconTextVO)//图文类型
                {
                    DisplayIconTextBuilder builder = new DisplayIconTextBuilder();
                    builder.Completed += new EventHandler<BuildDisplayCompletedEventArgs>(builder_Completed);
                    builder.BuildAsync(resultData as Model.DisplayIconTextVO);
                }
                else if (resultData is Model.DisplayWebVO)//网页展示类型
                {
                    // The web view needs no image load, so it is reported as done at once.
                    // Navigation is started but not awaited.
                    Display_Web display = new Display_Web();
                    display.DataContext = resultData;
                    display.WebBrowser.Navigate(new Uri((resultData as Model.DisplayWebVO).WebUrl));
                    builder_Completed(this, new BuildDisplayCompletedEventArgs() { IsDone = true, Display = display });
                }

            }
            else
            {
                //通知调用界面，没有数据
                OnCompletedHandler(new GetBannerDiplayCompletedEventArgs() { IsSucceed = false });
            }
        }

        /// <summary>
        /// 构建广告的完成事件
        /// </summary>
        private void builder_Completed(object sender, BuildDisplayCompletedEventArgs e)
        {
            // Both conditions are needed: a builder may report IsDone with no view, and that
            // counts as a failure.
            if (e.IsDone && e.Display != null)
            {
                //通知调用界面，有数据
                OnCompletedHandler(new GetBannerDiplayCompletedEventArgs()
                    {
                        IsSucceed = true,
                        DisplayContent = e.Display
                    });
            }
            else
            {
                //通知调用界面，没有数据
                OnCompletedHandler(new GetBannerDiplayCompletedEventArgs() { IsSucceed = false });
            }
        }


        /// <summary>
        /// 触发Completed事件
        /// </summary>
        private void OnCompletedHandler(GetBannerDiplayCompletedEventArgs e)
        {
            // With no subscriber the result is dropped without notice.
            if (e != null && Completed != null)
            {
                Completed(this, e);
            }
        }
    }
}
