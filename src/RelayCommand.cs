/*
 * Wraps an execute action and an optional can-execute predicate as a WPF ICommand, and a missing
 * predicate lets the command always run. CanExecuteChanged is routed through
 * CommandManager.RequerySuggested, so RaiseCanExecuteChanged asks WPF to requery every command,
 * not only this one.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;

public class RelayCommand : ICommand
{
	private readonly Action<object> executeAction;

	private readonly Func<object, bool> canExecutePredicate;

	public RelayCommand(Action<object> execute)
		: this(execute, null)
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public RelayCommand(Action<object> execute, Func<object, bool> canExecute)
	{
		if (execute == null)
		{
			throw new ArgumentNullException(Module.bz<string>(67949224));
		}
		executeAction = execute;
		canExecutePredicate = canExecute ?? ((object parameter) => true);
	}

	public event EventHandler CanExecuteChanged
	{
		add
		{
			CommandManager.RequerySuggested += value;
		}
		remove
		{
			CommandManager.RequerySuggested -= value;
		}
	}

	public bool CanExecute(object parameter)
	{
		return canExecutePredicate(parameter);
	}

	public void Execute(object parameter)
	{
		executeAction(parameter);
	}

	public void RaiseCanExecuteChanged()
	{
		CommandManager.InvalidateRequerySuggested();
	}
}
