using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zendelix
{
    public static class SystemHelper
    {
        static readonly SemaphoreSlim _exclusive = new SemaphoreSlim(1, 1);

        /// <summary>
        /// The push registration token of this device, which the login registers with the server;
        /// null until the push service has handed one over.
        /// </summary>
        public static string Token => Firebase.Iid.FirebaseInstanceId.Instance.Token;

        /// <summary>
        /// Runs the actions one at a time. While one runs, a call with skipIfBusy returns at once
        /// without running its action; any other call waits for its turn.
        /// </summary>
        public static async Task RunExclusivelyAsync(Func<Task> action, bool skipIfBusy = true)
        {
            if (!await _exclusive.WaitAsync(skipIfBusy ? 0 : Timeout.Infinite))
                return;
            try
            {
                await action();
            }
            finally
            {
                _exclusive.Release();
            }
        }

        /// <summary>
        /// Frees what both the managed and the Java heap no longer reference.
        /// </summary>
        public static void CollectAll()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Java.Lang.JavaSystem.Gc();
        }
    }
}
