using System;
using System.Threading.Tasks;

namespace Obnolia.Extensions
{
    public static class AsyncTask
    {
        /// <summary>Runs the asynchronous work on the thread pool and blocks until its result.</summary>
        public static T RunSync<T>(Func<Task<T>> func)
        {
            return Task.Run(func).GetAwaiter().GetResult();
        }
    }
}
