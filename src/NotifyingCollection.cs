/*
 * Keeps a collection of change-notifying items and re-raises each member item's PropertyChanged
 * through ItemPropertyChanged, so listeners need one subscription for the whole collection.
 * Handlers are attached when items arrive through add or replace events and detached on remove,
 * replace or clear, before the base class raises its own collection event.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

public class NotifyingCollection<T> : ObservableCollection<T> where T : INotifyPropertyChanged
{
    public delegate void ItemPropertyChangedHandler(object sender, PropertyChangedEventArgs e);

    public event ItemPropertyChangedHandler ItemPropertyChanged;

    protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add)
        {
            this.Subscribe(e.NewItems);
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove)
        {
            this.Unsubscribe(e.OldItems);
        }
        else if (e.Action == NotifyCollectionChangedAction.Replace)
        {
            this.Unsubscribe(e.OldItems);
            this.Subscribe(e.NewItems);
        }
        base.OnCollectionChanged(e);
    }

    protected override void ClearItems()
    {
        // Unsubscribing here, before the base empties the list, is needed because the reset
        // notification that follows carries no old items to detach from.
        this.Unsubscribe(this);
        base.ClearItems();
    }

    private void Subscribe(IList items)
    {
        foreach (INotifyPropertyChanged item in items)
        {
            if (item != null)
            {
                item.PropertyChanged += new PropertyChangedEventHandler(this.OnItemPropertyChanged);
            }
        }
    }

    private void Unsubscribe(IList items)
    {
        foreach (INotifyPropertyChanged item in items)
        {
            if (item != null)
            {
                // Removing a newly created delegate works because delegates for the same target
                // and method compare equal.
                item.PropertyChanged -= new PropertyChangedEventHandler(this.OnItemPropertyChanged);
            }
        }
    }

    private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        ItemPropertyChangedHandler handler = this.ItemPropertyChanged;
        if (handler != null)
        {
            handler(sender, e);
        }
    }
}
