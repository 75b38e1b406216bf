/*
 * Queues banner show-log entries and reports them to the server in batches. AddShowLog hands each
 * entry to its own BackgroundWorker, whose DoWork stores it through ShowLogDAO. Once the stored
 * count reaches MaxCount and no batch is in flight, DoWork reads MaxCount stored entries, converts
 * them to JSON and sends a Req_ReportShowLog. The success handler deletes MaxCount entries and
 * reopens reporting; failure only reopens it, so the entries stay stored for a later batch.
 * Locking on the instance keeps storing, the threshold check and the deletion from interleaving.
 */
using System;
using System.Collections.Generic;
using Melnolio.Credit.Common;
using System.Json;
using Melnolio.Credit.Web;
using System.ComponentModel;

namespace Melnolio.Credit.Banner.Model
{
    class ReportProxy
    {
        private MelnolioDataContext context;

        /// <summary>
        /// Batch size and report threshold. It is LogWindow from the developer config when that
        /// config exists and is positive; otherwise it is the last stored value, which starts at 1.
        /// The getter writes the config value back into _maxCount, so the value is kept even if the
        /// config later disappears. For example, LogWindow 5 sends a batch after the fifth stored
        /// entry, while with no config any add can trigger a report.
        /// </summary>
        public int MaxCount
        {
            get
            {
                if (MelnolioConfig.DevUserConfig != null && MelnolioConfig.DevUserConfig.LogWindow > 0)
                {
                    _maxCount = MelnolioConfig.DevUserConfig.LogWindow;
                }
                return _maxCount;
            }
            private set
            {
                _maxCount = value;
            }
        }
        private int _maxCount = 1;
        // A batch is on its way to the server; no other is sent until it is answered.
        private bool isReporting;

        public ReportProxy()
        {
            context = MelnolioDataContext.Create();
        }

        /// <summary>
        /// Returns at once, because storing and any report run on a background thread, so the entry
        /// may not be stored yet when this returns.
        /// </summary>
        public void AddShowLog(ShowLogItem showLogItem)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(addShowLogWorker_DoWork);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(addShowLogWorker_RunWorkerCompleted);
            bw.RunWorkerAsync(showLogItem);
        }



        private void addShowLogWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ShowLogItem showLogItem = e.Argument as ShowLogItem;
            lock (this)
            {
                ShowLogDAO showLogDAO = new ShowLogDAO();

                showLogDAO.AddLog(showLogItem);
                // isReporting is checked first so that a pending batch is not sent twice. Entries
                // added meanwhile just accumulate until the first add after the reply.
                if (!isReporting && showLogDAO.GetAllCount() >= MaxCount)
                {
                    isReporting = true;
                    List<ShowLogItem> showLogItemList = showLogDAO.GetShowLog(MaxCount);
                    JsonArray jsonLogItemArr = new ShowLogItemConvert().ConvertToJsonArr(showLogItemList);
                    Req_ReportShowLog webReq = new Req_ReportShowLog() { BannerShowLogs = jsonLogItemArr, QueryParaments = QueryParams.CreateBaseParams() };
                    webReq.Succeed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_Succeed);
                    webReq.Failed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_Failed);
                    webReq.BeginAsync();
                }
            }
        }

        void webReq_Succeed(object sender, MelnolioWebResponseEventArgs e)
        {
            lock (this)
            {
                // Runs under the same lock as adding, so an add cannot read the count partway
                // through the deletion.
                new ShowLogDAO().DeleteShowLog(MaxCount);
                isReporting = false;
            }
        }

        void webReq_Failed(object sender, MelnolioWebResponseEventArgs e)
        {
            isReporting = false;
        }

        private void addShowLogWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ShowLogDAO showLogDAO = new ShowLogDAO();
        }
    }
}
