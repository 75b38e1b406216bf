// Stand-in for Silverlight's UI-thread dispatcher and timer: one dedicated thread runs a queue, with a SynchronizationContext that posts to it.
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Phone.Host;

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;

        internal Dispatcher()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext(this));
            foreach (Action a in queue.GetConsumingEnumerable())
            {
                try { a(); }
                catch (Exception e) { PhoneHost.Unhandled(e); }
            }
        }

        public bool CheckAccess() { return Thread.CurrentThread == thread; }

        /// <summary>
        /// Both overloads return nothing here. Silverlight's return a DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a) { queue.Add(a); }

        public void BeginInvoke(Delegate d, params object[] args) { queue.Add(() => d.DynamicInvoke(args)); }
    }

    public sealed class DispatcherSynchronizationContext : SynchronizationContext
    {
        readonly Dispatcher dispatcher;
        public DispatcherSynchronizationContext(Dispatcher dispatcher) { this.dispatcher = dispatcher; }
        public override void Post(SendOrPostCallback d, object state) { dispatcher.BeginInvoke(() => d(state)); }
        public override void Send(SendOrPostCallback d, object state) { PhoneHost.Invoke(() => d(state)); }
        public override SynchronizationContext CreateCopy() { return this; }
    }

    public class DispatcherTimer
    {
        int run;
        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (IsEnabled) return;
            IsEnabled = true;
            Wait(++run);
        }

        public void Stop() { IsEnabled = false; run++; }

        void Wait(int mine)
        {
            Task.Delay(Interval).ContinueWith(t => PhoneHost.Dispatcher.BeginInvoke(() =>
            {
                if (mine != run) return;
                Tick?.Invoke(this, EventArgs.Empty);
                if (mine == run) Wait(mine);
            }));
        }
    }
}
