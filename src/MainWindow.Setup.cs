/*
 * Holds the window's state and its start-up and closing work. The constructor calls
 * InitializeComponent, creates the collections the side lists bind to, places the Windows Forms
 * chart in the host, loads CurveOptions through RegistrySettingsStore and copies the display flags
 * into the chart. It then builds one column row and one Index column menu item for each position.
 * Loaded starts CheckLicence on a new thread, and a match switches the view on the dispatcher.
 * Closing writes the size, the checked columns and the index column back into Options and saves
 * them, and Closed ends the process. Marking a range on the chart opens a numbered cut-out window
 * holding a copy of those samples.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using EvnoVan;

public partial class MainWindow : Window
{
	/// <summary>
	/// Column rows exist before any file, one per file position, because ManualAssign import
	/// matches them to the cells by position.
	/// </summary>
	private const int ColumnRowCount = 16;

	/// <summary>
	/// The field initializer runs before the constructor body, so Options already exists when
	/// InitializeComponent binds the View and Import items and hexTypeComboBox to it.
	/// </summary>
	public CurveOptions Options = new CurveOptions();
	internal ChartControl chartControl;
	private ObservableCollection<SeriesItem> channels;
	/// <summary>
	/// Both column lists show these rows. ItemPropertyChanged calls UpdateColumnSummary whenever a
	/// property of any row changes.
	/// </summary>
	private NotifyingCollection<ColumnMapping> columns;
	private List<List<double>> dataRows;
	private List<string> rowLabels;
	private int selectedColumnIndex;
	private List<DataColStruct> selectedColumns;
	private System.Drawing.Color[] seriesPalette = new System.Drawing.Color[] { System.Drawing.Color.Red, System.Drawing.Color.Lime, System.Drawing.Color.DodgerBlue, System.Drawing.Color.Yellow, System.Drawing.Color.Magenta, System.Drawing.Color.Cyan, System.Drawing.Color.Orange, System.Drawing.Color.White };
	private bool isSingleVisible;
	private System.Windows.Forms.OpenFileDialog openFileDialog;
	private AboutWindow loadingWindow;

	public static string LicenseCode;
	public static string ServerUrl;
	public static string InstallPath;
	private static int cutWindowCount;
	/// <summary>
	/// Holds the second management value that InitializeSecrets reads.
	/// </summary>
	private string pendingMessage;
	/// <summary>
	/// Written on the CheckLicence thread and read on the UI thread by CheckLicence,
	/// RunStartupChecks and CheckActivation.
	/// </summary>
	public bool IsActivated;
	/// <summary>
	/// The copy of IsActivated taken by CheckActivation, on which TryShutdown decides.
	/// </summary>
	private bool isReadOnly;

	/// <summary>
	/// Entry point of the licence library: writes into key the 32-character machine identity
	/// computed from data.
	/// </summary>
	[DllImport("algorithm.dll", EntryPoint = "GetIdentify")]
	public static extern void GetIdentify(byte[] data, byte[] key);

	[DllImport("user32.dll")]
	private static extern bool IsClipboardFormatAvailable(uint format);

	/// <summary>
	/// OpenClipboard must succeed before GetClipboardData, and CloseClipboard must follow so that
	/// other programs can open the clipboard.
	/// </summary>
	[DllImport("user32.dll")]
	private static extern bool OpenClipboard(IntPtr newOwner);

	[DllImport("user32.dll")]
	private static extern IntPtr GetClipboardData(uint format);

	[DllImport("user32.dll")]
	private static extern bool CloseClipboard();

	/// <summary>
	/// GlobalLock turns a memory handle into a pointer that stays valid until GlobalUnlock.
	/// GlobalSize gives the block's size, which can be larger than the data in it.
	/// </summary>
	[DllImport("kernel32.dll")]
	private static extern IntPtr GlobalLock(IntPtr memory);

	[DllImport("kernel32.dll")]
	private static extern UIntPtr GlobalSize(IntPtr memory);

	[DllImport("kernel32.dll")]
	private static extern bool GlobalUnlock(IntPtr memory);

	public MainWindow()
	{
		// Must come first, because it creates ChannelList, the two column lists and formsHost,
		// which the lines below use.
		InitializeComponent();
		channels = new ObservableCollection<SeriesItem>();
		columns = new NotifyingCollection<ColumnMapping>();
		columns.ItemPropertyChanged += UpdateColumnSummary;
		dataRows = new List<List<double>>();
		rowLabels = new List<string>();
		selectedColumns = new List<DataColStruct>();
		ChannelList.ItemsSource = channels;
		indexColumnList.ItemsSource = columns;
		// Both lists show the same ColumnMapping objects. indexColumnList binds IndexColumn and
		// IndexColumnCheck; dataColumnList binds DataColumn, DataColumnCheck and
		// DataColumnAxisNum.
		dataColumnList.ItemsSource = columns;
		chartControl = new ChartControl();
		// The chart's heads and labels are drawn light on its back colour.
		SetControlBackColor(chartControl, System.Drawing.Color.Black);
		SetHostChild(formsHost, chartControl);
		// Raised when the user marks a range on the chart.
		chartControl.SelectionChanged += OnChartSelectionChanged;

		// The stored options are read before App can load a command-line file. The View and import
		// items follow them through their bindings.
		RegistrySettingsStore.Load(Options);
		// A stored size of 0 or less means none was saved, so the window keeps its default size.
		if (Options.WinWidth > 0)
		{
			SetWidth(Options.WinWidth);
		}
		if (Options.WinHeight > 0)
		{
			SetHeight(Options.WinHeight);
		}
		// Maximizing after the size is set keeps that size as the restore size.
		if (Options.IsMaxState)
		{
			SetWindowState(this, WindowState.Maximized);
		}
		chartControl.ShowTopHead = Options.showTopHead;
		chartControl.ShowYLabels = Options.showVValSeg;
		chartControl.ShowLeftHead = Options.showLeftHead;
		chartControl.ShowBottomHead = Options.showBottomHead;
		chartControl.ShowXLabels = Options.showHValSeg;
		chartControl.ShowHorizontalScrollBar = Options.showHScroll;
		chartControl.ShowGrid = Options.showGrid;
		// allowDrag drives both the horizontal and the vertical pan, and allowScale drives both
		// zoom settings below.
		chartControl.AllowHorizontalPan = Options.allowDrag;
		chartControl.AllowVerticalPan = Options.allowDrag;
		chartControl.AllowHorizontalZoom = Options.allowScale;
		chartControl.AllowVerticalZoom = Options.allowScale;
		chartControl.AllowRightClickCut = Options.allowTruncate;
		chartControl.ShowValuesOnHover = Options.showMouseVal;

		// Creates rows for positions 0 to 15, whether or not a file has been loaded.
		for (int i = 0; i < ColumnRowCount; i++)
		{
			ColumnMapping column = new ColumnMapping();
			column.DataColumn = i.ToString();
			column.IndexColumn = i.ToString();
			// Stored entries are matched by ColumnIndex. An index below 0 or above 15 matches no
			// row and is left out at the next save. With duplicate entries, the last one's
			// AxisIndex wins.
			foreach (DataColStruct dataColumn in Options.dataColumns)
			{
				if (dataColumn.ColumnIndex == i)
				{
					column.DataColumnCheck = true;
					column.DataColumnAxisNum = dataColumn.AxisIndex;
				}
			}
			// A selectedColumn of -1, which OnWindowClosing stores when no row is checked, checks
			// no row.
			column.IndexColumnCheck = Options.selectedColumn == i;
			columns.Add(column);

			MenuItem indexItem = new MenuItem();
			indexItem.Header = i;
			indexItem.IsCheckable = true;
			// The two-way binding to the row's IndexColumnCheck keeps this menu item and the row
			// in indexColumnList in step.
			indexItem.SetBinding(MenuItem.IsCheckedProperty, new Binding("IndexColumnCheck") { Source = column, Mode = BindingMode.TwoWay });
			indexItem.Checked += ClearIndexChecksFromMenu;
			indexItem.Unchecked += UncheckMenuIndexItem;
			indexColumnMenuItem.Items.Add(indexItem);
		}
	}

	/// <summary>
	/// A checkable menu item whose check mark is the option itself, so a click is saved with the
	/// options; the item's own Click handler applies it.
	/// </summary>
	private void AddOptionItem(MenuItem parent, MenuItem item, string header, string optionName)
	{
		item.Header = header;
		item.IsCheckable = true;
		// optionName is a member name on CurveOptions. A name that does not exist fails without an
		// exception and leaves the item unchecked.
		item.SetBinding(MenuItem.IsCheckedProperty, new Binding(optionName) { Source = Options, Mode = BindingMode.TwoWay });
		parent.Items.Add(item);
	}

	private void OnWindowLoaded(object sender, RoutedEventArgs e)
	{
		SetContent(labelVersion, VersionInfo.AssemblyVersion);
		// InitializeSecrets marshals its own UI part to the dispatcher.
		StartThread(CreateThread(new ThreadStart(CheckLicence)));
	}

	/// <summary>
	/// Runs on the worker thread, and ShowHostView changes a control, so it is sent to the
	/// dispatcher.
	/// </summary>
	private void CheckLicence()
	{
		InitializeSecrets();
		if (IsActivated)
		{
			InvokeOnDispatcher(GetDispatcher(this), new Action(ShowHostView));
		}
	}

	private void OnWindowClosing(object sender, CancelEventArgs e)
	{
		// Taken from RestoreBounds so a maximized window saves its normal size, while IsMaxState
		// records that it was maximized.
		Rect bounds = GetRestoreBounds(this);
		Options.WinWidth = bounds.Width;
		Options.WinHeight = bounds.Height;
		Options.IsMaxState = GetWindowState(this) == WindowState.Maximized;
		// Rebuilt from the rows: rows 2 and 5 checked with axis numbers 0 and 1 save as {2,0} and
		// {5,1}. If several index rows are checked, the last one wins.
		Options.dataColumns = new List<DataColStruct>();
		Options.selectedColumn = -1;
		for (int i = 0; i < columns.Count; i++)
		{
			if (columns[i].DataColumnCheck)
			{
				Options.dataColumns.Add(new DataColStruct { ColumnIndex = i, AxisIndex = columns[i].DataColumnAxisNum });
			}
			if (columns[i].IndexColumnCheck)
			{
				Options.selectedColumn = i;
			}
		}
		RegistrySettingsStore.Save(Options);
	}

	private void OnMainWindowClosed(object sender, EventArgs e)
	{
		// Ends the process, so a running import cannot keep it alive.
		ExitProcess(GetExitCode());
	}

	private void OpenAboutWindow(object sender, RoutedEventArgs e)
	{
		AboutWindow aboutWindow = new AboutWindow();
		SetOwner(aboutWindow, this);
		ShowWindow(aboutWindow);
	}

	private void OpenVersionWindow(object sender, RoutedEventArgs e)
	{
		UpdateNoticeWindow noticeWindow = new UpdateNoticeWindow(this);
		noticeWindow.LatestVersion = VersionInfo.AssemblyVersion;
		noticeWindow.CurrentVersion = string.Empty;
		SetOwner(noticeWindow, this);
		ShowWindow(noticeWindow);
	}

	private void OpenLicenceWindow(object sender, RoutedEventArgs e)
	{
		RunStartupChecks();
	}

	/// <summary>
	/// Opens the licence window with the machine code and the stored key; once activated it opens
	/// locked.
	/// </summary>
	private void RunStartupChecks()
	{
		MainWindow3 licenceWindow = new MainWindow3(this);
		// Before InitializeSecrets has run, both texts are the empty strings set by the static
		// constructor.
		licenceWindow.firstText = ServerUrl;
		licenceWindow.secondText = InstallPath;
		licenceWindow.useDefaultText = IsActivated;
		SetOwner(licenceWindow, this);
		ShowWindow(licenceWindow);
	}

	private void CheckActivation()
	{
		isReadOnly = IsActivated;
	}

	/// <summary>
	/// Switches the window into its activated state: the ad slideshow gives its place to the chart.
	/// </summary>
	public void ShowHostView()
	{
		// Collapsed rather than Hidden, so the ad grid's Auto row takes no space and the chart
		// fills the area.
		adSlideshow.Visibility = Visibility.Collapsed;
	}

	private static string ReadFirstManagementValue()
	{
		// Only the first object returned is read, so on a machine with several processors the
		// first one decides.
		return ReadManagementProperty("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
	}

	private static string ReadManagementValue()
	{
		return ReadManagementProperty("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber");
	}

	private static string ReadManagementProperty(string query, string propertyName)
	{
		// Stays empty when the query returns no object.
		string text = string.Empty;
		System.Management.ManagementObjectSearcher searcher = CreateManagementSearcher(query);
		System.Management.ManagementObjectCollection.ManagementObjectEnumerator enumerator = GetObjectEnumerator(GetManagementObjects(searcher));
		try
		{
			if (MoveNextObject(enumerator))
			{
				text = TrimText(ToText(GetObjectProperty(GetCurrentObject(enumerator), propertyName)));
			}
		}
		finally
		{
			// Runs even when reading the property throws, disposing the enumerator before the
			// searcher.
			DisposeObject(enumerator);
			DisposeObject(searcher);
		}
		return text;
	}

	/// <summary>
	/// Opens the marked range, first to last raw sample, in a window of its own.
	/// </summary>
	private void OnChartSelectionChanged(ChartControl sender, int first, int last)
	{
		// first and last are both included: first 10 and last 14 give count 5, and GetRange(10, 5)
		// copies samples 10 to 14.
		int count = last - first + 1;
		ChartControl cutChart = new ChartControl();
		cutChart.IsOpen = true;
		cutChart.ChannelCount = chartControl.ChannelCount;
		// Copies each axis's limits, so the cut-out keeps the main chart's vertical scale.
		for (int i = 0; i < chartControl.Axes.Count; i++)
		{
			cutChart.Axes[i].UpperLimit = chartControl.Axes[i].UpperLimit;
			cutChart.Axes[i].LowerLimit = chartControl.Axes[i].LowerLimit;
		}
		cutChart.UseInputAsXAxis = chartControl.UseInputAsXAxis;
		List<List<double>> values = new List<List<double>>();
		foreach (Series series in chartControl.SeriesList)
		{
			cutChart.AddSeries(series.Label, series.Tint, series.Style, series.Enabled, series.AxisIndex);
			// Each series keeps its label, colour, style, enabled state and axis, but only the
			// marked samples.
			values.Add(series.Samples.GetRange(first, count));
		}
		// Labels for the same range are passed only when the input column serves as the X axis.
		// Otherwise null is passed.
		cutChart.PopulateSeries(values, chartControl.UseInputAsXAxis ? chartControl.Labels.GetRange(first, count) : null);
		cutChart.FitToWidth();

		// Incremented before the title is built, so the first cut-out ends in "(1)".
		cutWindowCount++;
		Window window = CreateWindow();
		SetOwner(window, this);
		SetStartupLocation(window, WindowStartupLocation.CenterOwner);
		SetSizeToContent(window, SizeToContent.WidthAndHeight);
		SetTitle(window, GetTitle() + " (" + cutWindowCount + ")");
		SetResizeMode(window, ResizeMode.CanResize);
		System.Windows.Forms.Integration.WindowsFormsHost host = CreateFormsHost();
		SetHostChild(host, cutChart);
		SetMargin(host, new Thickness(4));
		// The host takes the main host's current size, and SizeToContent sizes the window around
		// it plus the 4-pixel margin.
		SetElementWidth(host, GetActualWidth(formsHost));
		SetElementHeight(host, GetActualHeight(formsHost));
		SetControlBackColor(cutChart, GetControlBackColor(chartControl));
		SetContent(window, host);
		AddClosedHandler(window, OnCutWindowClosed);
		ShowWindow(window);
	}

	/// <summary>
	/// The cached delegate of OnRefreshRequested, which re-queries the commands' state on the
	/// dispatcher.
	/// </summary>
	private sealed class ActionCache
	{
		public static readonly ActionCache Instance = new ActionCache();
		public static Action Handler;

		internal void Reset()
		{
			// Makes the command manager query CanExecute again for every command.
			CommandManager.InvalidateRequerySuggested();
		}
	}
}
