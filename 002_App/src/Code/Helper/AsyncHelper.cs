/*
 * Runs asynchronous delegates synchronously by starting them on the default thread-pool scheduler
 * and blocking the caller until the unwrapped task completes.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace App.Code.Helper
{
    public static class AsyncHelper
    {
        private static readonly TaskFactory _taskFactory = new TaskFactory(CancellationToken.None,
            TaskCreationOptions.None,
            TaskContinuationOptions.None,
            TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            // StartNew yields a Task of Task; Unwrap follows the inner task, and GetResult
            // rethrows its first exception directly instead of wrapping it in an
            // AggregateException. Starting on the pool keeps the delegate's continuations off the
            // blocked caller's synchronization context.
            return _taskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }

        public static void RunSync(Func<Task> func)
        {
            _taskFactory
                .StartNew(func)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
        }
    }
}
