/*
 * Starts the application by showing a main window and then reading the command-line arguments. If
 * the first argument equals a fixed marker, the window gets a new title and real-time curve mode
 * is turned on; otherwise, if it names an existing file, that file is loaded. The static helpers
 * each wrap one framework call.
 */
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

public partial class App : Application
{
  [MethodImpl(MethodImplOptions.NoInlining)]
  protected override void OnStartup(StartupEventArgs e)
  {
    base.OnStartup(e);
    global::MainWindow mainWindow = new global::MainWindow();
    // The window is shown before the arguments are read, so with no arguments the user still gets
    // an empty main window.
    App.ShowWindow(mainWindow);
    string[] args = App.GetStartupArgs(e);
    if (args.Length == 0)
      return;
    if (App.AreEqual(args[0], "A"))
    {
      App.SetTitle(mainWindow, "EvnoVan 2.1.0");
      mainWindow.Options.IsRealTimeCurve = true;
    }
    else if (App.FileExists(args[0]))
    {
      mainWindow.LoadFile(args[0], false);
    }
  }

  internal static void ShowWindow(Window window)
  {
    window.Show();
  }

  internal static string[] GetStartupArgs(StartupEventArgs e)
  {
    return e.Args;
  }

  internal static bool AreEqual(string value1, string value2)
  {
    return value1 == value2;
  }

  internal static void SetTitle(Window window, string value)
  {
    window.Title = value;
  }

  internal static bool FileExists(string path)
  {
    return File.Exists(path);
  }
}
