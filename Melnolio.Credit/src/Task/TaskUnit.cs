/*
 * Defines a minimal task base with Completed and Failed events, plus one concrete task that
 * prepares the app at startup. InitEnviormentTask.Execute runs synchronously on the caller's
 * thread. It registers one request factory for seven URL schemes, makes sure the local database
 * exists, loads the highest stored show sequence into MelnolioConfig, and then raises Completed.
 * An exception from any of these steps leaves Execute before Completed is raised, and this task
 * never raises Failed.
 */
using System;
using Melnolio.Credit.Common;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Banner.Model;

namespace Melnolio.Credit.Task
{
    /// <summary>
    /// 无需通知调用线程的抽象任务单元
    /// </summary>
    abstract class TaskUnit
    {

        public event EventHandler<TaskCompletedEventArgs> Completed;

        public event EventHandler<MelnolioFailedEventArgs> Failed;
      
        /// <summary>
        /// The default does nothing and raises no event. Subclasses override it and report through
        /// the two handlers below.
        /// </summary>
        public virtual void Execute()
        {
            
        }

        /// <summary>
        /// Does nothing when the argument is null or no handler is attached.
        /// </summary>
        protected void OnCompletedHandler(TaskCompletedEventArgs e)
        {
            if (e != null && Completed != null)
            {
                Completed(this, e);
            }
        }


        protected void OnFailedHandler(MelnolioFailedEventArgs e)
        {
            if (e != null && Failed != null)
            {
                Failed(this, e);
            }
        }

    }

    class InitEnviormentTask : TaskUnit
    {
        private void initDataBase()
        {
            // Same isolated-storage file as MelnolioDataContext.Create, so both paths open one
            // database.
            using (MelnolioDataContext context = new MelnolioDataContext(MelnolioConfig.DB_CONNECTION))
            {
                if (!context.DatabaseExists())
                {
                    context.CreateDatabase();
                    context.SubmitChanges();
                }
            }

            MelnolioConfig.MaxFormShowSequence = new FormDAO(SizeModel.Size_460_X_72).GetMaxFormShowSequence();  
        }

        private void initMelnolioProtocol()
        {
            
            // Register a factory to produce MelnolioRequest objects when the prefix is supported.
            Logger.WriteLine("1233445");

            Web.MelnolioProtocolRequestFactory melnolioRequestFactory = new Web.MelnolioProtocolRequestFactory();
            // One factory instance serves every scheme, so WebRequest.Create on any of these
            // prefixes returns a request built by that factory.
            System.Net.WebRequest.RegisterPrefix(Web.MelnolioProtocol.SCHEME_HTTP, melnolioRequestFactory);
            System.Net.WebRequest.RegisterPrefix(Web.MelnolioProtocol.SCHEME_CPA, melnolioRequestFactory);
            System.Net.WebRequest.RegisterPrefix(Web.MelnolioProtocol.SCHEME_MMS, melnolioRequestFactory);
            System.Net.WebRequest.RegisterPrefix(Web.MelnolioProtocol.SCHEME_OPEN, melnolioRequestFactory);
            System.Net.WebRequest.RegisterPrefix(Web.MelnolioProtocol.SCHEME_SAVE_SMS, melnolioRequestFactory);
            System.Net.WebRequest.RegisterPrefix(Web.MelnolioProtocol.SCHEME_SMS, melnolioRequestFactory);
            System.Net.WebRequest.RegisterPrefix(Web.MelnolioProtocol.SCHEME_TEL, melnolioRequestFactory);

            Logger.WriteLine("xdssds");
        }

        /// <summary>
        /// 进行软件环境的初始化工作
        /// </summary>
        public override void Execute()
        {
            initMelnolioProtocol();

            initDataBase();

            OnCompletedHandler(new TaskCompletedEventArgs());
        }
    }
}
