// Stand-in for Android's main looper: the one UI thread, which runs posted work in order under its
// own SynchronizationContext and can tell when the app has nothing left to do.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        static readonly Lazy<Looper> main = new Lazy<Looper>(() => new Looper());

        public static Looper MainLooper => main.Value;

        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly Thread thread;
        readonly LooperContext context;
        int queued;
        int requests;
        long started;

        Looper()
        {
            context = new LooperContext(this);
            // HttpClient reports each request it sends; one in flight means an answer is still due.
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(listener =>
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new Observer<System.Collections.Generic.KeyValuePair<string, object>>(e =>
                    {
                        if (e.Key.EndsWith(".Start"))
                        {
                            Interlocked.Increment(ref requests);
                            Interlocked.Increment(ref started);
                        }
                        else if (e.Key.EndsWith(".Stop"))
                            Interlocked.Decrement(ref requests);
                    }));
            }));
            thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == thread;

        /// <summary>
        /// Counts every piece of work ever started: posted work, async void methods and requests.
        /// </summary>
        public long WorkStarted => Interlocked.Read(ref started);

        /// <summary>
        /// Work posted, async void methods started on this thread and HTTP requests still running.
        /// </summary>
        public bool IsIdle => queued == 0 && requests == 0 && context.Operations == 0;

        /// <summary>
        /// As IsIdle, but async void methods still waiting (e.g. on an open alert) are not counted.
        /// </summary>
        public bool IsWaitingForUser => queued == 0 && requests == 0;

        public void Post(Action action)
        {
            Interlocked.Increment(ref queued);
            Interlocked.Increment(ref started);
            queue.Add(action);
        }

        /// <summary>
        /// Runs the function on the UI thread and waits for its result.
        /// </summary>
        public T Send<T>(Func<T> function)
        {
            if (IsCurrentThread)
                return function();
            var done = new ManualResetEventSlim();
            T result = default;
            Exception error = null;
            Post(() =>
            {
                try { result = function(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            done.Wait();
            if (error != null)
                throw error;
            return result;
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(context);
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // On a phone an exception thrown on the UI thread ends the app; here it is shown.
                    Console.WriteLine("app crashed: " + e.GetType().Name + ": " + e.Message);
                }
                finally
                {
                    Interlocked.Decrement(ref queued);
                }
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            readonly Looper looper;
            int operations;

            public LooperContext(Looper looper)
            {
                this.looper = looper;
            }

            public int Operations => operations;

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Send(() => { d(state); return 0; });

            public override void OperationStarted()
            {
                Interlocked.Increment(ref operations);
                Interlocked.Increment(ref looper.started);
            }

            public override void OperationCompleted() => Interlocked.Decrement(ref operations);

            public override SynchronizationContext CreateCopy() => this;
        }

        sealed class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;

            public Observer(Action<T> next)
            {
                this.next = next;
            }

            public void OnNext(T value) => next(value);

            public void OnError(Exception error)
            {
            }

            public void OnCompleted()
            {
            }
        }
    }
}
