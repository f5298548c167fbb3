/*
 * Window that, when closed, brings its owner back to the foreground if one was set.
 */
using System;
using System.Windows;

public partial class MainWindow2 : Window
{
    public MainWindow2()
    {
        this.InitializeComponent();
    }

    private void OnClosed(object sender, EventArgs e)
    {
        Window owner = base.Owner;
        if (owner != null)
        {
            owner.Activate();
        }
    }
}
