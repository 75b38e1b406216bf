/*
 * Single entry point for the host app. Its properties pass the product id, password and test-mode
 * flag through to MelnolioConfig, and Init starts setup. Init puts three tasks into a TaskSequence
 * and executes it: environment setup, activation, then app configuration. Because the tasks read
 * their settings from MelnolioConfig, set the properties before calling Init.
 */
using System.Collections.Generic;

using Melnolio.Credit.Task;

namespace Melnolio.Credit.Common
{
    /// <summary>
    /// Miidi中控类，作为统一的入口
    /// </summary>
    public class MelnolioManager
    {
        /// <summary>
        /// Miidi产品ID
        /// </summary>
        public string MelnolioProductId
        {
            get { return MelnolioConfig.AppId; }
            set { MelnolioConfig.AppId = value; }
        }
        /// <summary>
        /// Miidi产品ID对应的密码
        /// </summary>
        public string MelnolioPassword
        {
            get { return MelnolioConfig.AppSecret; }
            set { MelnolioConfig.AppSecret = value; }
        }
        /// <summary>
        /// 是否为测试模式
        /// </summary>
        public bool IsTestMode
        {
            get { return MelnolioConfig.TestMode; }
            set { MelnolioConfig.TestMode=value; }
        }
        private MelnolioConfig MelnolioConfig = new MelnolioConfig();

        public void Init()
        {
            //定义三个任务
            InitEnviormentTask initTask = new InitEnviormentTask();
            ActiveTask activeTask = new ActiveTask();
            InitAppConfTask appConfTask = new InitAppConfTask();

            // The order of this array becomes the order in which the queue hands the tasks out:
            // environment, activation, configuration.
            TaskUnit[] taskArr = new TaskUnit[] { initTask, activeTask, appConfTask };
            TaskSequence taskSequence = new TaskSequence();
            taskSequence.TaskQueue = new Queue<TaskUnit>(taskArr);
            taskSequence.Execute();
        }
    }
}
