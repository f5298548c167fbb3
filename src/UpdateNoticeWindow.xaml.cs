/*
 * Shows a version notice. Callers set LatestVersion and CurrentVersion before the window loads,
 * because OnLoaded reads them. OnLoaded puts LatestVersion in the title and uses IsNewerVersion to
 * choose the dot, the link text and its color. Both link handlers start a process target and
 * ignore any failure. Closing with the checkbox ticked stores CurrentVersion in the main window's
 * options, and after the window closes its owner is activated again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

public partial class UpdateNoticeWindow : Window
{
    public string LatestVersion;

    public string CurrentVersion;

    private MainWindow mainWindow;

    /// <summary>
    /// When showDontShowOption is false, the checkbox is Hidden, which keeps its layout space; it
    /// then can't be ticked, so OnClosing stores nothing.
    /// </summary>
    public UpdateNoticeWindow(MainWindow mainWindow, bool showDontShowOption = false)
    {
        this.InitializeComponent();
        this.mainWindow = mainWindow;
        if (!showDontShowOption)
        {
            this.dontShowCheckBox.Visibility = Visibility.Hidden;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        this.titleLabel.Content = this.LatestVersion;
        // The HexConverter tests show that IsNewerVersion(a, b) is true when b's numbers are
        // higher, so this branch runs when CurrentVersion outranks LatestVersion.
        if (HexConverter.IsNewerVersion(this.LatestVersion, this.CurrentVersion))
        {
            this.statusDot.Visibility = Visibility.Visible;
            this.linkText.Text = Module.ca<string>(312077876) + this.CurrentVersion;
            this.linkText.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)24, (byte)68, (byte)247));
        }
        else
        {
            this.statusDot.Visibility = Visibility.Hidden;
            this.linkText.Text = Module.bv<string>(-1679328157);
            this.linkText.Foreground = new SolidColorBrush(Color.FromArgb((byte)255, (byte)0, (byte)0, (byte)0));
        }
        this.linkText.MouseLeftButtonUp += delegate (object linkSender, MouseButtonEventArgs linkArgs)
        {
            // Any failure to start the target is swallowed, so a click never throws out of the
            // handler.
            try
            {
                Process.Start(Module.bw<string>(-1975108107));
            }
            catch
            {
            }
        };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnOpenLinkClicked(object sender, MouseButtonEventArgs e)
    {
        try
        {
            Process.Start(Module.bv<string>(-386262207));
        }
        catch
        {
        }
    }

    private void OnClosed(object sender, EventArgs e)
    {
        Window owner = base.Owner;
        if (owner != null)
        {
            owner.Activate();
        }
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        bool? isChecked = this.dontShowCheckBox.IsChecked;
        // IsChecked is nullable; only an explicit true stores the version, while false or null
        // leave the option unchanged.
        if (isChecked.GetValueOrDefault() == true & isChecked != null)
        {
            this.mainWindow.Options.VersionNotNotice = this.CurrentVersion;
        }
    }
}
