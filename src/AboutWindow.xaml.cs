/*
 * Code-behind for a window whose constructor only loads its XAML-defined content.
 */
using System.Windows;

public partial class AboutWindow : Window
{
  public AboutWindow()
  {
    InitializeComponent();
  }
}
