/*
 * Runs a queue of tasks one after another. Execute starts the task at the head, and each time the
 * running task raises Completed the handler dequeues it and starts the next. After the last one
 * the sequence raises its own Completed. A null or empty queue returns without raising any event.
 */
using System;
using System.Collections.Generic;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Task
{
    class TaskSequence : TaskUnit
    {
        /// <summary>
        /// 任务队列
        /// </summary>
        public Queue<TaskUnit> TaskQueue { get; set; }

        /// <summary>
        /// 开始执行
        /// </summary>
        public override void Execute()
        {
            if (TaskQueue == null || TaskQueue.Count == 0)
            {
                return ;
            }

            // Peek rather than Dequeue: the running task stays at the head, and the handlers use
            // that to recognise it.
            TaskUnit tempTask = TaskQueue.Peek();
            tempTask.Completed += new EventHandler<TaskCompletedEventArgs>(tempTask_Completed);
            tempTask.Failed += new EventHandler<MelnolioFailedEventArgs>(tempTask_Failed);
            tempTask.Execute();
        }

        private void tempTask_Completed(object sender, EventArgs e)
        {
            TaskUnit completedTask = sender as TaskUnit;
            // Only the head task's Completed moves the queue on; events from any other sender are
            // ignored.
            if (TaskQueue.Peek().Equals(completedTask))
            {
                TaskQueue.Dequeue();

                if (TaskQueue.Count > 0)
                {
                    // Each new task is subscribed just before it runs, so handlers are attached
                    // one task at a time.
                    TaskUnit nextTask = TaskQueue.Peek();
                    nextTask.Completed += new EventHandler<TaskCompletedEventArgs>(tempTask_Completed);
                    nextTask.Failed += new EventHandler<MelnolioFailedEventArgs>(tempTask_Failed);
                    nextTask.Execute();
                }
                else
                {
                    //任务列表完成，调用自身携带的Completed事件
                    OnCompletedHandler(new TaskCompletedEventArgs());
                }
            }
        }

        /// <summary>
        /// A failed current task stops the sequence: the tasks after it are not started.
        /// </summary>
        private void tempTask_Failed(object sender, MelnolioFailedEventArgs e)
        {
            if (TaskQueue.Peek().Equals(sender))
            {
                // The failed task stays at the head, and the sequence's Failed receives the task's
                // own arguments unchanged.
                OnFailedHandler(e);
            }
        }

    }
}
