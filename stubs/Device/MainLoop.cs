// Part of the Device stand-in: the phone's main thread. Continuations of the app's awaits come back here,
// and Run returns once the app's async work is done, or waits only for the user (a modal page) with no web call open.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace DeviceStandIn
{
    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int operations;
        static int webCalls;
        static readonly ActivityListener http = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.AllData,
            ActivityStarted = a => Interlocked.Increment(ref webCalls),
            ActivityStopped = a => Interlocked.Decrement(ref webCalls)
        };

        static MainLoop()
        {
            ActivitySource.AddActivityListener(http);
        }

        public Action AfterEach = () => { };

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
        /// <summary>
        /// Send runs the callback at once on the calling thread, whatever thread that is, whereas
        /// the phone's main-thread context hands it to the main thread and waits.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        public void Run(Action action)
        {
            SynchronizationContext previous = Current;
            SetSynchronizationContext(this);
            try
            {
                Do(action);
                var quiet = Stopwatch.StartNew();
                var deadline = Stopwatch.StartNew();
                while (deadline.Elapsed.TotalSeconds < 100)
                {
                    if (queue.TryTake(out Action next, 20))
                    {
                        Do(next);
                        quiet.Restart();
                    }
                    else if (operations == 0 || (webCalls == 0 && quiet.ElapsedMilliseconds > 500))
                        break;
                    else if (webCalls > 0)
                        quiet.Restart();
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }

        void Do(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Host.Out.WriteLine("EXCEPTION " + ex);
                Host.Alerts.AppendLine("EXCEPTION " + ex.Message);
            }
            AfterEach();
        }
    }
}
