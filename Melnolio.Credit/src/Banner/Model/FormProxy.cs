/*
 * Hands out one FormVO per request from a local queue and refills the queue through GetFormTask
 * when it runs low. GetFormVoAsync either starts the task or answers at once from the queue. When
 * the task completes, its forms are appended and one is dequeued and reported through Completed. A
 * task failure also reaches subscribers as Completed, with IsSucceed false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melnolio.Credit.Banner.Model {
    class FormProxy {
        public event EventHandler<GetFormVoCompletedEventArgs> Completed;
        public int Threshold = 3;

        private  Task.GetFormTask task;
        private  Queue<FormVO> prepareQueue;
        private  Queue<FormVO> usedQueue;

        public FormProxy() {
            prepareQueue = new Queue<FormVO>();
            usedQueue = new Queue<FormVO>();
            task = new Task.GetFormTask();
            task.Completed += new EventHandler<Task.TaskCompletedEventArgs>(task_Completed);
            task.Failed += new EventHandler<Common.MelnolioFailedEventArgs>(task_Failed);
        }

        public void GetFormVoAsync() {
           // With Threshold 3, a queue of 4 answers at once. A queue of 3 or fewer starts a fetch,
           // and the answer arrives only when the task completes.
           if (prepareQueue.Count <= Threshold)
                task.Execute();
           else {
               OnCompletedHandler();
           }
        }

        void task_Failed(object sender, Common.MelnolioFailedEventArgs e) {
            if (Completed != null) {
                GetFormVoCompletedEventArgs eventArgs = new GetFormVoCompletedEventArgs {
                    IsSucceed = false
                };

                Completed(this, eventArgs);
            }
        }

        void task_Completed(object sender, Task.TaskCompletedEventArgs e) {
            // Data that is not a List<FormVO> adds nothing, but a form already queued is still
            // served.
            List<FormVO> voList = e.Data as List<FormVO>;
            if (voList != null) {
                foreach (FormVO vo in voList) {
                    prepareQueue.Enqueue(vo);
                }
            }
            OnCompletedHandler();
        }

        private void OnCompletedHandler() {
            // If the queue is empty, for example after the task returned no forms, or no one
            // subscribes, no event is raised at all and nothing is dequeued.
            if (prepareQueue.Count > 0 && Completed != null) {
                FormVO vo = prepareQueue.Dequeue();
                if (vo != null) {
                    System.Diagnostics.Debug.WriteLine(vo.Name);
                    // usedQueue is only appended to in this class.
                    usedQueue.Enqueue(vo);
                    GetFormVoCompletedEventArgs eventArgs = new GetFormVoCompletedEventArgs {
                        IsSucceed = true,
                        Result = vo
                    };

                    Completed(this, eventArgs);
                } else {
                    GetFormVoCompletedEventArgs eventArgs = new GetFormVoCompletedEventArgs {
                        IsSucceed = false
                    };

                    Completed(this, eventArgs);
                }
            }
        }
    }

    /// <summary>
    /// Result is set only when IsSucceed is true.
    /// </summary>
    class GetFormVoCompletedEventArgs : EventArgs {
        private bool isSucceed;

        public bool IsSucceed {
            get { return isSucceed; }
            set { isSucceed = value; }
        }

        private FormVO result;

        public FormVO Result {
            get { return result; }
            set { result = value; }
        }

    }
}
