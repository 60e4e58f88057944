// Part of the stand-in for the Android head: the app's one UI thread, whose SynchronizationContext brings every
// await and Device.BeginInvokeOnMainThread back to it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace JalneVia.Host
{
    public class UiThread : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;
        public readonly List<Exception> Errors = new List<Exception>();

        public UiThread()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception e) { lock (Errors) Errors.Add(e); }
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            try { _queue.Add(() => callback(state)); }
            catch (InvalidOperationException) { } // the app has stopped: what it still had to do is dropped
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (Thread.CurrentThread == _thread)
            {
                callback(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                _queue.Add(() => { try { callback(state); } finally { done.Set(); } });
                done.Wait();
            }
        }

        public void Invoke(Action action) => Send(_ => action(), null);

        public void Dispose() => _queue.CompleteAdding();

        // Runs what is queued, and what comes in turn (answers from a server too), until the UI has been quiet for 100 ms.
        public void Idle()
        {
            do
            {
                Invoke(() => { });
                Thread.Sleep(100);
            }
            while (_queue.Count > 0);
        }
    }
}
