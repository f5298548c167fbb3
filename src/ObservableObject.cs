/*
 * Base for objects that raise PropertyChanged with themselves as sender; subclasses obtain the
 * raiser as a delegate to pass to SetProperty.
 */
using System;
using System.ComponentModel;

public class ObservableObject : INotifyPropertyChanged, IDisposable
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected ObservableObject()
    {
    }

    /// <summary>
    /// Exposes the private raiser as a delegate, so only derived classes can trigger notifications.
    /// </summary>
    protected Action<PropertyChangedEventArgs> GetRaisePropertyChanged()
    {
        return new Action<PropertyChangedEventArgs>(this.RaisePropertyChanged);
    }

    public void Dispose()
    {
        this.DisposeCore();
    }

    protected virtual void DisposeCore()
    {
        throw new NotImplementedException();
    }

    private void RaisePropertyChanged(PropertyChangedEventArgs args)
    {
        PropertyChangedEventHandler propertyChangedEventHandler = this.PropertyChanged;
        if (propertyChangedEventHandler != null)
        {
            propertyChangedEventHandler(this, args);
        }
    }
}
