/*
 * Tests for the observable model types: turning CurveOptions.OneCurveMode on clears ManualAssign,
 * ColumnMapping clamps its axis number, NotifyingCollection passes on item changes only for items
 * it still holds, and the SetProperty and RelayCommand helpers behave as checked. Each test sets
 * its start values before attaching a handler, so only the change under test is recorded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xunit;

public class ModelTests
{
    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void OneCurveMode_OnClearsManualAssign_OffLeavesIt(bool oneCurve, bool manualAfter)
    {
        // Starting from the opposite mode makes the later assignment a real change, so it raises
        // events, and ManualAssign starts true so that clearing it is visible.
        var options = new CurveOptions { OneCurveMode = !oneCurve, ManualAssign = true };
        var names = new List<string>();
        options.PropertyChanged += (sender, e) => names.Add(e.PropertyName);
        options.OneCurveMode = oneCurve;
        Assert.Equal(oneCurve, options.OneCurveMode);
        Assert.Equal(manualAfter, options.ManualAssign);
        // Raised under the properties' own names, which the menu's bindings listen for.
        Assert.Equal(oneCurve ? new[] { "OneCurveMode", "ManualAssign" } : new[] { "OneCurveMode" }, names);
    }

    [Theory]
    [InlineData(-3, 0)]
    [InlineData(4, 4)]
    public void DataColumnAxisNum_StoresNegativeAsZero(int value, int stored)
    {
        // Starting at 9 rather than at the default shows that -3 becomes 0 through the setter, not
        // by keeping an earlier value.
        var column = new ColumnMapping { DataColumnAxisNum = 9 };
        column.DataColumnAxisNum = value;
        Assert.Equal(stored, column.DataColumnAxisNum);
    }

    [Theory]
    [InlineData("kept", 1)]
    [InlineData("removed", 0)]
    [InlineData("cleared", 0)]
    [InlineData("replaced", 1)]
    public void NotifyingCollection_PassesOnItemChangesOnlyWhileHeld(string fate, int raised)
    {
        var item = new ColumnMapping();
        var replacement = new ColumnMapping();
        // The initializer adds item through Add, so the collection already listens to it before
        // the handler is attached.
        var collection = new NotifyingCollection<ColumnMapping> { item };
        var senders = new List<object>();
        collection.ItemPropertyChanged += (sender, e) => senders.Add(sender);
        if (fate == "removed")
            collection.Remove(item);
        else if (fate == "cleared")
            collection.Clear();
        else if (fate == "replaced")
        {
            // Replacing by index must drop the old item and listen to the new one, so only the
            // replacement's change counts and item's change below is ignored.
            collection[0] = replacement;
            replacement.DataColumnAxisNum = 5;
        }
        // Every case makes the same change, so only whether the collection still holds item
        // decides if it is passed on, with the item itself as sender.
        item.DataColumnAxisNum = 5;
        Assert.Equal(raised, senders.Count);
        if (raised == 1)
            Assert.Same(fate == "replaced" ? replacement : item, senders[0]);
    }

    [Theory]
    [InlineData(1, 2, 1)]
    [InlineData(2, 2, 0)]
    public void SetProperty_RaisesOnlyForANewValue(int start, int value, int raised)
    {
        int field = start;
        var names = new List<string>();
        // With start 2 and value 2 the field stays equal and nothing is raised; with 1 and 2 the
        // field becomes 2 and one event named P is raised.
        PropertyChangedExtensions.SetProperty(null, ref field, value, e => names.Add(e.PropertyName), "P");
        Assert.Equal(value, field);
        Assert.Equal(raised, names.Count);
        Assert.All(names, n => Assert.Equal("P", n));
    }

    [Fact]
    public void RelayCommand_RefusesNullAction()
    {
        Assert.Throws<ArgumentNullException>(() => new RelayCommand(null));
    }

    [Theory]
    [InlineData(false, "x", true)]
    [InlineData(true, "x", false)]
    public void RelayCommand_CanExecuteTrueWithoutPredicate_ElseAsksIt(bool withPredicate, object parameter, bool expected)
    {
        Func<object, bool> predicate = null;
        if (withPredicate)
            predicate = p => p is int;
        // The predicate accepts only ints, so "x" gives false with it and true when there is no
        // predicate.
        var command = new RelayCommand(_ => { }, predicate);
        Assert.Equal(expected, command.CanExecute(parameter));
    }
}
