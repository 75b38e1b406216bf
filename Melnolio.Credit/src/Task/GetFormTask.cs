/*
 * Gathers a list of FormVO items for the 460×72 ad size and passes it as the task's completion
 * data. First it loads the usable forms from the local store, and if that gives more than
 * THRESHOLD items it completes. Otherwise it requests forms from the web, stores each one and adds
 * it to the list. If the list is still at THRESHOLD or fewer after that, it appends the most
 * recent stored forms. The list grows across stages, and doNext is the one place each stage is
 * started.
 */
using System;
using System.Collections.Generic;
using Melnolio.Credit.Web;
using Melnolio.Credit.Common;
using System.Windows;
using System.ComponentModel;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Banner.Model;

namespace Melnolio.Credit.Task
{
    class GetFormTask : TaskUnit
    {
        /// <summary>
        /// Completing needs strictly more than this many items: with 3 usable forms the web is
        /// still queried, with 4 the task completes. It is also the count of latest forms passed to
        /// the LoadLasted stage.
        /// </summary>
        private const int THRESHOLD = 3;

        private enum LoadEnum
        {
            LoadUnexpired,
            LoadLasted,
            LoadFromWeb
        }

        /// <summary>
        /// Created once per Execute and only appended to afterwards, so later stages add to what
        /// earlier stages found; this same list object becomes the task's Data.
        /// </summary>
        private List<FormVO> list;
        private Req_GetForm webReq;
        private BackgroundWorker loadUnexpireWorker;
        private BackgroundWorker loadLastedWorker;

        public override void Execute()
        {
            list = new List<FormVO>();

            /// ini worker 
            webReq = new Req_GetForm();
            webReq.Succeed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_Successed);
            webReq.Failed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_Failed);

            loadUnexpireWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
            loadUnexpireWorker.DoWork += loadUnexpireWorker_DoWork;
            loadUnexpireWorker.RunWorkerCompleted += loadUnexpireWorker_RunWorkerCompleted;

            loadLastedWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
            loadLastedWorker.DoWork += new DoWorkEventHandler(loadLastedWorker_DoWork);
            loadLastedWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadLastedWorker_RunWorkerCompleted);

            doNext(LoadEnum.LoadUnexpired);

        }


        /// <summary>
        /// Completes with whatever the list holds and checks no threshold, so this stage always
        /// ends the task.
        /// </summary>
        void loadLastedWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnCompletedHandler(new TaskCompletedEventArgs() { Data = list });
        }

        void loadLastedWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The argument comes from doNext, which passes THRESHOLD, so three latest forms are
            // requested; they are appended on the worker thread while no other stage is running.
            int count = (int)e.Argument;
            var loadLastedInfoList = new FormDAO(SizeModel.Size_460_X_72).LoadFormOfLasted(count);
            list.AddRange(loadLastedInfoList);
        }

        void loadUnexpireWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // 过期准备清除的信息已经添加到 队列了。

            // 如果 添加的 数量已经足够了，则返回格式化后的数据
            if (list.Count > THRESHOLD)
            {
                OnCompletedHandler(new TaskCompletedEventArgs() { Data = this.list });
            }
            else
            {
                // 不足补充
                doNext(LoadEnum.LoadFromWeb);
            }
        }

        void loadUnexpireWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // 查询过期没有 清除的内容
            var loadCurrentInfoList = new FormDAO(SizeModel.Size_460_X_72).LoadCurrentUseableFormList();
            list.AddRange(loadCurrentInfoList);
        }

        void webReq_Failed(object sender, MelnolioWebResponseEventArgs e)
        {
            // 以当前在用的注入列表，替换
            doNext(LoadEnum.LoadLasted);
            OnFailedHandler(new MelnolioFailedEventArgs());
        }

        void webReq_Successed(object sender, MelnolioWebResponseEventArgs e)
        {
            // 反序列化
            List<FormItem> itemList = e.Result as List<FormItem>;

            List<FormVO> returnList = new List<FormVO>();

            var formVoFactory = new FormVoFactory();

            //持久化 
            //  注： 这里不建议加入事务保护
            foreach (FormItem item in itemList)
            {
                // Each downloaded item is stored and also converted into the list. For example,
                // one usable form plus two from the web gives 3, which is not above THRESHOLD, so
                // the latest stored forms are appended next.
                new FormDAO(SizeModel.Size_460_X_72).InsertOrUpdate(item);
                list.Add(formVoFactory.Create(item));
            }

            // 返回,如果返回信息，比临界值大
            if (list.Count > THRESHOLD)
            {
                OnCompletedHandler(new TaskCompletedEventArgs() { Data = list });
            }
            else
            {
                // 否则数据库取最新的cnt 条记录，那么这里只去最近的，那拿去的有可能是无用的条目
                doNext(LoadEnum.LoadLasted);
            }

        }

        /// <summary>
        /// A value outside the three cases starts nothing.
        /// </summary>
        private void doNext(LoadEnum state)
        {
            switch (state)
            {
                case LoadEnum.LoadUnexpired:
                    loadUnexpireWorker.RunWorkerAsync();
                    break;
                case LoadEnum.LoadFromWeb:
                    webReq.BeginAsync();
                    break;
                case LoadEnum.LoadLasted:
                    loadLastedWorker.RunWorkerAsync(THRESHOLD);
                    break;
                default:
                    break;
            }
        }
    }
}
