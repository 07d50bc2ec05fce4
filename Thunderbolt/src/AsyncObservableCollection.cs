/*
 * Raises the collection's change notifications on a captured synchronization context, so bound
 * views receive them on that thread even when items are changed from another thread. The context
 * is captured lazily from whichever thread first reads the property, usually the first to raise an
 * event, and not necessarily the thread that created the collection. Each override compares the
 * caller's context with the captured one and either raises the event directly or sends it there
 * synchronously, waiting for the handlers to finish.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;

namespace Thunderbolt
{
    /// <summary>
    /// Implements a collection which is observable asynchronously.
    /// It gives the ability to modify this collection not from an UI thread,
    /// but rather from any other thread, and this is done by posting the
    /// modifications of collection to the UI thread.
    /// </summary>
    /// <typeparam name="T">Type of items inside collection.</typeparam>
    public class AsyncObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Stays null until the first read through the SynchronizationContext property; while it is
        /// still null, each later read tries the capture again.
        /// </summary>
        private SynchronizationContext _synchronizationContext;

        /// <summary>
        /// Gets the context of synchronization.
        /// Context captures the current thread, and if any delegates are invoked
        /// through it, they are invoked on the captured thread.
        /// This is done to marshal the delegates to the UI thread,
        /// because views are associated with this thread
        /// and may use all of its features.
        /// </summary>
        public SynchronizationContext SynchronizationContext => _synchronizationContext ?? (_synchronizationContext = SynchronizationContext.Current);

        /// <summary>
        /// Occurs when a property value changes.
        /// This event and its behavior is almost identic 
        /// to default implementation in base class, except one thing - it does not
        /// invokes the delegates in the context of the caller thread, but rather
        /// in the context of main (UI) thread.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Compares by reference, so this is true on the captured thread and also when both
            // contexts are null; in both cases the event is raised directly.
            if (SynchronizationContext.Current == SynchronizationContext)
            {
                // Execute the CollectionChanged event on the current thread
                RaiseCollectionChanged(e);
            }
            else
            {
                // Raises the CollectionChanged event on the creator thread
                SynchronizationContext.Send(RaiseCollectionChanged, e);
            }
        }

        /// <summary>
        /// Takes an object so it matches the SendOrPostCallback shape required by Send; param is
        /// always the event args passed in from OnCollectionChanged.
        /// </summary>
        private void RaiseCollectionChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            base.OnCollectionChanged((NotifyCollectionChangedEventArgs)param);
        }

        /// <summary>
        /// Raises the PropertyChanged event with the provided arguments.
        /// </summary>
        /// <param name="e">Arguments of the event being 
        /// raised.</param>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Applies the same dispatch rule as OnCollectionChanged to the property notifications
            // the base class raises, such as Count.
            if (SynchronizationContext.Current == SynchronizationContext)
            {
                // Execute the PropertyChanged event on the current thread
                RaisePropertyChanged(e);
            }
            else
            {
                // Raises the PropertyChanged event on the creator thread
                SynchronizationContext.Send(RaisePropertyChanged, e);
            }
        }

        /// <summary>
        /// Counterpart of RaiseCollectionChanged for property notifications, unpacking the args
        /// that were passed through Send.
        /// </summary>
        private void RaisePropertyChanged(object param)
        {
            // We are in the creator thread, call the base implementation directly
            base.OnPropertyChanged((PropertyChangedEventArgs)param);
        }
    }
}
