using System;
using System.Threading;

namespace WebDBUpdate2
{
    /// <summary>
    /// Holds a named mutex for as long as the object lives. The constructor throws when another
    /// instance holds the name and does not let go of it within the given milliseconds.
    /// </summary>
    public class SingleInstance
    {
        private readonly Mutex _mutex;

        public SingleInstance(int timeoutMilliseconds, string mutexName)
        {
            _mutex = new Mutex(false, mutexName);
            bool acquired;
            try
            {
                acquired = _mutex.WaitOne(timeoutMilliseconds, false);
            }
            catch (AbandonedMutexException)
            {
                // The previous holder ended without releasing the name; it is ours now.
                acquired = true;
            }

            if (!acquired)
            {
                throw new ApplicationException("Another instance holds " + mutexName + ".");
            }
        }
    }
}
