// Stand-in of the UI thread's synchronization context (Xamarin.Android installs one on the main looper) for the device host.
using System.Threading;
using Android.OS;

namespace Android.Host
{
    internal sealed class UiSynchronizationContext : SynchronizationContext
    {
        private readonly Looper looper;
        private int operations;

        internal UiSynchronizationContext(Looper looper)
        {
            this.looper = looper;
        }

        // async void methods of the app that have started and not yet completed.
        internal int Operations
        {
            get { return Volatile.Read(ref operations); }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            looper.Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            looper.Invoke(() => d(state));
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref operations);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
