/*
 * Runs a license-activation dialog tied to a MainWindow that the caller passes in. On load it
 * fills two text boxes from public fields set beforehand, then either leaves the second box
 * editable or locks it as already authenticated, depending on useDefaultText. Activation accepts
 * only a 32-character entry that the native Encryption routine approves against
 * MainWindow.ServerUrl. It then stores the entry, saves registry state and tells the main window
 * to show its host view. Closing the dialog reactivates its WPF owner window, if one is set.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

public partial class MainWindow3 : Window
{
  /// <summary>
  /// These fields must be set before the window loads, because OnLoaded copies them into the text
  /// boxes only once.
  /// </summary>
  public string firstText = "";
  public string secondText = "";
  public bool useDefaultText;
  public bool showAlternate;
  private MainWindow mainWindow;

  /// <summary>
  /// Native export from algorithm.dll. The managed code treats a return of 1 as acceptance and any
  /// other byte as rejection.
  /// </summary>
  [DllImport("algorithm.dll", EntryPoint = "Encryption")]
  public static extern byte Encryption(byte[] text, byte[] key);

  public MainWindow3(MainWindow owner)
  {
    this.InitializeComponent();
    // Kept in a field separate from the WPF Owner property, which OnClosed reads instead.
    this.mainWindow = owner;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnLoaded(object sender, RoutedEventArgs e)
  {
    MainWindow3.SetText(this.firstTextBox, this.firstText);
    MainWindow3.SetText(this.secondTextBox, this.secondText);
    // When useDefaultText is false, the key box is editable in black text and both buttons are
    // enabled. Otherwise the dialog shows the same grey, locked state that a successful activation
    // produces.
    if (!this.useDefaultText)
    {
      MainWindow3.SetReadOnly(this.secondTextBox, false);
      MainWindow3.SetForeground(this.secondTextBox, MainWindow3.CreateBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0)));
      if (this.showAlternate)
        MainWindow3.SetContent(this.statusLabel, "Information");
      else
        MainWindow3.SetContent(this.statusLabel, "Information");
      MainWindow3.SetForeground(this.statusLabel, MainWindow3.CreateBrush(Color.FromArgb(byte.MaxValue, 0, 0, 0)));
      MainWindow3.SetEnabled(this.startButton, true);
      MainWindow3.SetEnabled(this.stopButton, true);
    }
    else
    {
      MainWindow3.SetReadOnly(this.secondTextBox, true);
      MainWindow3.SetForeground(this.secondTextBox, MainWindow3.CreateBrush(Color.FromArgb(byte.MaxValue, 136, 136, 136)));
      MainWindow3.SetContent(this.statusLabel, "Authentication");
      MainWindow3.SetForeground(this.statusLabel, MainWindow3.CreateBrush(Color.FromArgb(byte.MaxValue, 69, 155, 234)));
      MainWindow3.SetEnabled(this.startButton, false);
      MainWindow3.SetEnabled(this.stopButton, false);
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnActivateClick(object sender, RoutedEventArgs e)
  {
    // The length check comes first, so the native call only ever sees 32-character input; a
    // 31-character entry, for example, stops here.
    if (MainWindow3.GetLength(MainWindow3.GetText(this.secondTextBox)) != 32)
    {
      MainWindow3.ShowMessage("Input error, invalid license.");
    }
    else if (MainWindow3.Encryption(MainWindow3.GetBytes(MainWindow3.GetAsciiEncoding(), MainWindow3.GetText(this.secondTextBox)), MainWindow3.GetBytes(MainWindow3.GetAsciiEncoding(), MainWindow.ServerUrl)) != 1)
    {
      // Both the key and MainWindow.ServerUrl go through ASCII encoding before the native check,
      // so any non-ASCII character becomes a replacement byte rather than an error.
      MainWindow3.ShowMessage("Input error, invalid license.");
    }
    else
    {
      // The same key is written to RegistryPersistence.HashedValue and MainWindow.InstallPath
      // before SaveState runs, so the save sees the new value.
      RegistryPersistence.HashedValue = MainWindow3.GetText(this.secondTextBox);
      MainWindow.InstallPath = MainWindow3.GetText(this.secondTextBox);
      RegistryPersistence.SaveState();
      MainWindow3.SetReadOnly(this.secondTextBox, true);
      MainWindow3.SetForeground(this.secondTextBox, MainWindow3.CreateBrush(Color.FromArgb(byte.MaxValue, 136, 136, 136)));
      MainWindow3.SetContent(this.statusLabel, "Correct!");
      MainWindow3.SetForeground(this.statusLabel, MainWindow3.CreateBrush(Color.FromArgb(byte.MaxValue, 69, 155, 234)));
      MainWindow3.SetEnabled(this.startButton, false);
      MainWindow3.SetEnabled(this.stopButton, false);
      // The main window is updated last, after the key is saved and the dialog is locked.
      this.mainWindow.ShowHostView();
      this.mainWindow.IsActivated = true;
    }
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void OnBuyClick(object sender, RoutedEventArgs e)
  {
    // Any failure to start the process is swallowed, so the dialog stays open with no message.
    try
    {
      // The address is built by appending MainWindow.ServerUrl to a fixed shop prefix and opened
      // through Process.Start.
      MainWindow3.StartProcess(MainWindow3.ConcatStrings("https://shop.example/index.php?publicsale.html?productId=", MainWindow.ServerUrl));
    }
    catch
    {
    }
  }

  private void OnClosed(object sender, EventArgs e)
  {
    Window owner = MainWindow3.GetOwner(this);
    // A dialog shown without an Owner has no window to hand focus back to.
    if (owner == null)
      return;
    MainWindow3.ActivateWindow(owner);
  }

  internal static void SetText(TextBox textBox, string text)
  {
    textBox.Text = text;
  }

  internal static void SetReadOnly(TextBoxBase textBox, bool isReadOnly)
  {
    textBox.IsReadOnly = isReadOnly;
  }

  internal static SolidColorBrush CreateBrush(Color color)
  {
    return new SolidColorBrush(color);
  }

  internal static void SetForeground(Control control, Brush brush)
  {
    control.Foreground = brush;
  }

  internal static void SetContent(ContentControl control, object content)
  {
    control.Content = content;
  }

  internal static void SetEnabled(UIElement uiElement, bool isEnabled)
  {
    uiElement.IsEnabled = isEnabled;
  }

  internal static string GetText(TextBox textBox)
  {
    return textBox.Text;
  }

  internal static int GetLength(string value1)
  {
    return value1.Length;
  }

  internal static MessageBoxResult ShowMessage(string messageBoxText)
  {
    return MessageBox.Show(messageBoxText);
  }

  internal static Encoding GetAsciiEncoding()
  {
    return Encoding.ASCII;
  }

  internal static byte[] GetBytes(Encoding encoding, string s)
  {
    return encoding.GetBytes(s);
  }

  internal static string ConcatStrings(string value1, string value2)
  {
    return value1 + value2;
  }

  internal static Process StartProcess(string fileName)
  {
    return Process.Start(fileName);
  }

  internal static Window GetOwner(Window window)
  {
    return window.Owner;
  }

  internal static bool ActivateWindow(Window window)
  {
    return window.Activate();
  }
}
