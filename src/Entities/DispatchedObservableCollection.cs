using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace JalraNo.Feedsource.Model.Entities
{
    public class DispatchedObservableCollection<T> : ObservableCollection<T>
    {
        public override event NotifyCollectionChangedEventHandler CollectionChanged;
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Force all collection changes to occur on the UI thread.
            var handler = CollectionChanged;
            if (handler != null)
            {
                var dispatcher = (from NotifyCollectionChangedEventHandler h in handler.GetInvocationList()
                                  where h.Target is DispatcherObject
                                  select ((DispatcherObject)h.Target).Dispatcher).FirstOrDefault();

                if (dispatcher != null && !dispatcher.CheckAccess())
                {
                    dispatcher.Invoke(DispatcherPriority.DataBind,
                                      (Action)(() => OnCollectionChanged(e)));
                }
                else
                {
                    foreach (NotifyCollectionChangedEventHandler h in handler.GetInvocationList())
                        h.Invoke(this, e);
                }
            }
        }
    }
}
