/*
 * Observable collection that can add, insert or remove many items while raising one Reset
 * notification instead of one per item. Each bulk method sets a flag that makes
 * OnCollectionChanged drop events, runs the base single-item operations, clears the flag and then
 * raises Reset.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace DeviceApp.ViewModel.Types
{
    public class RangeObservableCollection<T> : ObservableCollection<T>
    {
        //BULK PROPERTY CHANGE SUPPORT:
        private bool isSuppressNotification = false;

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!isSuppressNotification) {
                base.OnCollectionChanged(e);
            }
        }

        public RangeObservableCollection() : base() { }

        public RangeObservableCollection(IEnumerable<T> collection) : base(collection) { }

        public void InsertRange(int index ,IEnumerable<T> list)
        {
            if (list == null)
            {
                return;
            }
            isSuppressNotification = true;
            foreach (var item in list)
            {
                // Advancing the index keeps the items in their input order; e.g. inserting A, B at
                // 1 puts A at 1 and B at 2.
                this.Insert(index, item);
                index++;
            }
            isSuppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void RemoveAtRange(int index, int count) 
        {
            isSuppressNotification = true;
            // Removes from the last index down to index; e.g. index 2 with count 3 removes
            // positions 4, 3, then 2, so the remaining targets never shift.
            for ( var i = 1; i <= count; i++ ) 
            {
                this.RemoveAt(index+count-i);
            }
            isSuppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
            {
                return;
            }
            isSuppressNotification = true;
            foreach (var item in list)
            {
                this.Add(item);
            }
            isSuppressNotification = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }


        public void ResetItems(IEnumerable<T> list)
        {
            isSuppressNotification = true;
            this.ClearItems();
            // AddRange clears the flag and raises the single Reset, which also covers the cleared
            // items.
            this.AddRange(list);
            isSuppressNotification = false;
        }
    }
}
