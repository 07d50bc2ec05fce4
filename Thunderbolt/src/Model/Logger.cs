/*
 * Hands out one Logger, built and initialized under a static lock on first read of Instance.
 */
using System;

namespace Thunderbolt.Model
{
    /// <summary>
    /// For write log file
    /// </summary>
    public class Logger : IDisposable
    {
        //Singleton
        public static Logger Instance
        {
            get
            {
                // The lock makes the null check and the creation one step, so two first callers
                // cannot both build and initialize a Logger.
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new Logger();
                        // The instance field is set before InitLogger runs, but other threads wait
                        // on the lock, so none receives it uninitialized.
                        instance.InitLogger();
                    }

                    return instance;
                }
            }
        }

        private static object instanceLock = new object();
        /// <summary>
        /// Null until the first read of Instance and never reset here, so later reads return this
        /// same object even after Dispose.
        /// </summary>
        private static Logger instance = null;

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Use SupressFinalize in case a subclass 
            // of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }

        /// <param name="disposing">clean manage release pool boolean</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion

        /// <summary>
        /// initilize
        /// </summary>
        private void InitLogger()
        {
            
        }

        public void CloseLog()
        {

        }

        /// <param name="log">message for log</param>
        public void WriteLog(string log)
        {
        }    
    }
}
