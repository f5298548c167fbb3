/*
 * Defines an attached boolean property that makes a WPF text box select all its text whenever it
 * gains focus. Turning it on subscribes three static handlers, and turning it off removes them.
 * The mouse-down hook is removed on focus and added back when focus is lost.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

public class SelectAllOnFocus
{
	public static readonly DependencyProperty SelectAllWhenGotFocusProperty = DependencyProperty.RegisterAttached(Module.bv<string>(2102428062), typeof(bool), typeof(SelectAllOnFocus), new FrameworkPropertyMetadata(false, OnSelectAllWhenGotFocusChanged));

	public static bool GetSelectAllWhenGotFocus(TextBoxBase d)
	{
		return (bool)d.GetValue(SelectAllWhenGotFocusProperty);
	}

	public static void SetSelectAllWhenGotFocus(TextBoxBase d, bool value)
	{
		d.SetValue(SelectAllWhenGotFocusProperty, value);
	}

	private static void OnSelectAllWhenGotFocusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
	{
		TextBoxBase textBox = (TextBoxBase)sender;
		if ((bool)e.NewValue)
		{
			textBox.PreviewMouseDown += OnPreviewMouseDown;
			textBox.GotFocus += OnGotFocus;
			textBox.LostFocus += OnLostFocus;
		}
		else
		{
			textBox.PreviewMouseDown -= OnPreviewMouseDown;
			textBox.GotFocus -= OnGotFocus;
			textBox.LostFocus -= OnLostFocus;
		}
	}

	private static void OnGotFocus(object sender, RoutedEventArgs e)
	{
		TextBoxBase textBox = (TextBoxBase)sender;
		textBox.SelectAll();
		// While the box has focus, clicks must reach it normally so the user can place the caret.
		textBox.PreviewMouseDown -= OnPreviewMouseDown;
	}

	private static void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
	{
		((TextBoxBase)sender).Focus();
		// Marking the press handled keeps this click from placing the caret and collapsing the
		// selection made on focus.
		e.Handled = true;
	}

	private static void OnLostFocus(object sender, RoutedEventArgs e)
	{
		((TextBoxBase)sender).PreviewMouseDown += OnPreviewMouseDown;
	}
}
