/*
 * Picks one displayable form for the configured ad size. It tries a usable form from the local
 * store first, then fetches fresh forms from the web, and last falls back to the stored form with
 * the lowest display count. GetFormVoAsync starts the chain with the usable-form worker, and each
 * worker's completion handler or web request event chooses the next step. Every stage overwrites
 * the shared currentFormItem, and each path ends in one call to OnCompletedHandler.
 */
using Melnolio.Credit.Banner.Model;
using Melnolio.Credit.Common;
using Melnolio.Credit.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Melnolio.Credit.Banner.Model
{
    class FormProxy2
    {
        /// <summary>
        /// Raised with IsSucceed true and a FormVO when a stage found a form, otherwise with
        /// IsSucceed false and no Result.
        /// </summary>
        public event EventHandler<GetFormVoCompletedEventArgs> Completed;

        private Melnolio.Credit.Web.Req_GetForm webReq;
        private BackgroundWorker loadUseableWorker;
        private BackgroundWorker loadMinDisplayCountWorker;

        /// <summary>
        /// Written by each worker's DoWork on a background thread and read in the completion
        /// handlers; the stages start one after another, so only one stage touches it at a time.
        /// </summary>
        private FormItem currentFormItem;

        public SizeModel AdSizeModel { get; set; }

        public int AdCount { get; set; }

        /// <summary>
        /// Creates a new request and new workers on each call, but starts only the usable-form
        /// worker; the handlers start the other two when they are needed.
        /// </summary>
        public void GetFormVoAsync()
        {
            webReq = new Melnolio.Credit.Web.Req_GetForm();
            webReq.AdSizeModel = AdSizeModel;

            webReq.Succeed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_Succeed);
            webReq.Failed += new EventHandler<MelnolioWebResponseEventArgs>(webReq_Failed);

            loadMinDisplayCountWorker = new BackgroundWorker();
            loadMinDisplayCountWorker.DoWork += new DoWorkEventHandler(loadMinDisplayCountWorker_DoWork);
            loadMinDisplayCountWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadMinDisplayCountWorker_RunWorkerCompleted);

            loadUseableWorker = new BackgroundWorker();
            loadUseableWorker.DoWork += new DoWorkEventHandler(loadUseableWorker_DoWork);
            loadUseableWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadUseableWorker_RunWorkerCompleted);
            loadUseableWorker.RunWorkerAsync();
        }

        private void loadMinDisplayCountWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            currentFormItem = new FormDAO(this.AdSizeModel).GetMinDisplayCountForm();
        }

        private void loadMinDisplayCountWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            OnCompletedHandler();
        }

        private void loadUseableWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            currentFormItem = new FormDAO(this.AdSizeModel).LoadUseableForm();
        }

        /// <summary>
        /// A null result means no usable form is stored, so the web request is sent; AdCount and
        /// AdSizeModel are copied just before sending, so the request uses their values at this
        /// point.
        /// </summary>
        private void loadUseableWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (currentFormItem == null)
            {
                webReq.AdCount = AdCount;
                webReq.AdSizeModel = AdSizeModel;
                webReq.BeginAsync();
            }
            else
            {
                OnCompletedHandler();
            }
        }

        private void webReq_Succeed(object sender, MelnolioWebResponseEventArgs e)
        {
            List<FormItem> itemList = e.Result as List<FormItem>;
            FormVoFactory factory = new FormVoFactory();
            SizeModelUtil util = new SizeModelUtil(AdSizeModel);
            // Before storing, every returned item is stamped with the pixel width and height that
            // SizeModelUtil derives from AdSizeModel.
            foreach (FormItem item in itemList)
            {
                item.Width = util.AdWidth;
                item.Height = util.AdHeight;
                new FormDAO(this.AdSizeModel).InsertOrUpdate(item);
            }
            // Queries the store again instead of using the downloaded list, so the choice follows
            // the same usable-form rule as the first lookup.
            currentFormItem = new FormDAO(this.AdSizeModel).LoadUseableForm();
            // Still nothing usable, so fall back to the least-shown cached form as on a failure.
            if (currentFormItem == null)
            {
                loadMinDisplayCountWorker.RunWorkerAsync();
            }
            else
            {
                OnCompletedHandler();
            }
        }

        private void webReq_Failed(object sender, MelnolioWebResponseEventArgs e)
        {
            // A failed request goes straight to the least-shown stored form.
            loadMinDisplayCountWorker.RunWorkerAsync();
        }

        private void OnCompletedHandler()
        {
            FormVoFactory factory = new FormVoFactory();

            if (currentFormItem != null)
            {
                FormVO formVo = factory.Create(currentFormItem);
                GetFormVoCompletedEventArgs eventArgs = new GetFormVoCompletedEventArgs() { IsSucceed = true, Result = formVo };
                Completed(this, eventArgs);
            }
            else
            {
                GetFormVoCompletedEventArgs eventArgs = new GetFormVoCompletedEventArgs() { IsSucceed = false };
                Completed(this, eventArgs);
            }
        }
    }
}
