/*
 * Assigns a backing field and reports the change through the given raiser, doing neither when the
 * default equality comparer finds the value unchanged; a null action only sets the field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

public static class PropertyChangedExtensions
{
    public static void SetProperty<T0>(this INotifyPropertyChanged target, ref T0 field, T0 value, Action<PropertyChangedEventArgs> action, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T0>.Default.Equals(field, value))
        {
            return;
        }
        field = value;
        action?.Invoke(new PropertyChangedEventArgs(propertyName));
    }
}
