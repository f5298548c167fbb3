/*
 * Builds the window's whole control tree in code, runs the licence check and holds a long set of
 * one-line static helpers that wrap framework calls. InitializeComponent creates the menu, the
 * three side lists, the chart area and the status line, and wires every handler. The constructor
 * in the other partial calls it before any collection or chart exists, so the lists get their
 * ItemsSource only afterwards. InitializeSecrets runs on the worker thread started by
 * CheckLicence: it reads two management values, derives a key through GetIdentify, compares it
 * with the stored value and sets IsActivated and InstallPath. Any window it opens is sent back to
 * the dispatcher. The static strings it writes are handed to the licence window by
 * RunStartupChecks.
 */
using System;
using System.Collections;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

public partial class MainWindow : Window
{
	internal MainWindow MainWindowInstance;
	internal Grid rootGrid;
	internal Grid bodyGrid;
	internal Grid sideGrid;
	internal Menu mainMenu;
	internal MenuItem fileMenuItem;
	internal MenuItem openMenuItem;
	internal MenuItem viewMenuItem;
	internal MenuItem importMenuItem;
	internal MenuItem indexColumnMenuItem;
	internal Grid dataGrid;
	internal ListView indexColumnList;
	internal MenuItem firstRowNamesMenuItem;
	internal TextBlock statusText;
	internal Grid headerGrid;
	internal Grid footerGrid;
	internal ListView dataColumnList;
	internal MenuItem oneCurveMenuItem;
	internal MenuItem manualAssignMenuItem;
	internal ComboBox hexTypeComboBox;
	internal MenuItem autoAdaptMenuItem;
	internal MenuItem newMenuItem;
	internal MenuItem hexModeMenuItem;
	internal MenuItem topHeadMenuItem;
	internal MenuItem yLabelsMenuItem;
	internal MenuItem leftHeadMenuItem;
	internal MenuItem bottomHeadMenuItem;
	internal MenuItem xLabelsMenuItem;
	internal MenuItem scrollBarMenuItem;
	internal MenuItem gridMenuItem;
	internal MenuItem panMenuItem;
	internal MenuItem zoomMenuItem;
	internal MenuItem rightClickCutMenuItem;
	internal MenuItem valuesOnHoverMenuItem;
	internal MenuItem aboutMenuItem;
	internal MenuItem versionMenuItem;
	internal MenuItem licenceMenuItem;
	internal StackPanel statusPanel;
	internal Label labelVersion;
	internal Label labelUser;
	internal Label labelStatus;
	internal Grid chartGrid;
	/// <summary>
	/// The first, star-sized row of chartGrid, which holds the forms host; the Auto row added later
	/// holds the ad grid.
	/// </summary>
	internal RowDefinition chartRow;
	internal Grid adGrid;
	/// <summary>
	/// ShowHostView collapses this once the licence matches. The Auto row under the chart then
	/// shrinks to nothing.
	/// </summary>
	internal ImageSlideshow adSlideshow;
	internal Grid overlayGrid;
	internal Grid legendGrid;
	internal Grid axisGrid;
	internal Grid dialogGrid;
	/// <summary>
	/// One row per item in channels: a check bound to Show, a step toggle, a colour button bound to
	/// color and a line-style box bound to Type.
	/// </summary>
	internal ListView ChannelList;
	internal MenuItem OneAtATimeMenuItem;
	internal Grid hostGrid;
	/// <summary>
	/// Hosts the Windows Forms ChartControl. Its current size is copied to every cut-out window.
	/// </summary>
	internal System.Windows.Forms.Integration.WindowsFormsHost formsHost;

	/// <summary>
	/// Starts the static strings as empty rather than null, so reads before InitializeSecrets see
	/// empty text.
	/// </summary>
	static MainWindow()
	{
		LicenseCode = string.Empty;
		ServerUrl = string.Empty;
		InstallPath = string.Empty;
		// Numbers the cut-out windows in their titles. It is static, so the count runs across
		// every MainWindow in the process.
		cutWindowCount = 0;
	}

	/// <summary>
	/// Builds the controls in code. The handlers on FrameworkElementFactory objects are attached to
	/// every item the templates generate.
	/// </summary>
	private void InitializeComponent()
	{
		MainWindowInstance = this;
		Closed += OnMainWindowClosed;
		Loaded += OnWindowLoaded;
		PreviewKeyDown += HandlePasteShortcut;
		Closing += OnWindowClosing;

		rootGrid = new Grid();
		Content = rootGrid;
		bodyGrid = new Grid();
		sideGrid = new Grid();
		mainMenu = new Menu();
		fileMenuItem = new MenuItem();
		openMenuItem = new MenuItem();
		openMenuItem.Click += OnOpenFileClick;
		viewMenuItem = new MenuItem();
		importMenuItem = new MenuItem();
		indexColumnMenuItem = new MenuItem();
		dataGrid = new Grid();

		indexColumnList = new ListView();
		FrameworkElementFactory indexColumnCheck = new FrameworkElementFactory(typeof(CheckBox));
		indexColumnCheck.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnIndexColumnChecked));
		indexColumnCheck.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IndexColumnCheck"));
		indexColumnCheck.SetBinding(ContentControl.ContentProperty, new Binding("IndexColumn"));
		indexColumnList.ItemTemplate = new DataTemplate { VisualTree = indexColumnCheck };

		firstRowNamesMenuItem = new MenuItem();
		statusText = new TextBlock();
		headerGrid = new Grid();
		footerGrid = new Grid();

		dataColumnList = new ListView();
		FrameworkElementFactory dataColumnPanel = new FrameworkElementFactory(typeof(StackPanel));
		FrameworkElementFactory dataColumnCheck = new FrameworkElementFactory(typeof(CheckBox));
		dataColumnCheck.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(OnDataColumnChecked));
		dataColumnCheck.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(OnDataColumnUnchecked));
		dataColumnCheck.SetBinding(ToggleButton.IsCheckedProperty, new Binding("DataColumnCheck"));
		dataColumnCheck.SetBinding(ContentControl.ContentProperty, new Binding("DataColumn"));
		FrameworkElementFactory axisNumberBox = new FrameworkElementFactory(typeof(TextBox));
		axisNumberBox.SetBinding(TextBox.TextProperty, new Binding("DataColumnAxisNum"));
		axisNumberBox.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(RenumberAxisNumbers));
		axisNumberBox.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(HandleEnterKeyNavigation));
		dataColumnPanel.AppendChild(dataColumnCheck);
		dataColumnPanel.AppendChild(axisNumberBox);
		dataColumnPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
		dataColumnList.ItemTemplate = new DataTemplate { VisualTree = dataColumnPanel };
		dataColumnList.SelectionMode = SelectionMode.Extended;

		MenuItem checkItem = new MenuItem();
		checkItem.Header = "Check";
		checkItem.Click += CheckSelectedColumns;
		MenuItem uncheckItem = new MenuItem();
		uncheckItem.Header = "Uncheck";
		uncheckItem.Click += UncheckSelectedColumns;
		dataColumnList.ContextMenu = new ContextMenu();
		dataColumnList.ContextMenu.Items.Add(checkItem);
		dataColumnList.ContextMenu.Items.Add(uncheckItem);

		oneCurveMenuItem = new MenuItem();
		manualAssignMenuItem = new MenuItem();
		hexTypeComboBox = new ComboBox();
		autoAdaptMenuItem = new MenuItem();
		newMenuItem = new MenuItem();
		newMenuItem.Click += OnNewClick;
		hexModeMenuItem = new MenuItem();
		topHeadMenuItem = new MenuItem();
		topHeadMenuItem.Click += OnTopHeadItemClick;
		yLabelsMenuItem = new MenuItem();
		yLabelsMenuItem.Click += OnYLabelsItemClick;
		leftHeadMenuItem = new MenuItem();
		leftHeadMenuItem.Click += OnLeftHeadItemClick;
		bottomHeadMenuItem = new MenuItem();
		bottomHeadMenuItem.Click += OnBottomHeadItemClick;
		xLabelsMenuItem = new MenuItem();
		xLabelsMenuItem.Click += OnXLabelsItemClick;
		scrollBarMenuItem = new MenuItem();
		scrollBarMenuItem.Click += OnScrollBarItemClick;
		gridMenuItem = new MenuItem();
		gridMenuItem.Click += OnGridItemClick;
		panMenuItem = new MenuItem();
		panMenuItem.Click += OnPanItemClick;
		zoomMenuItem = new MenuItem();
		zoomMenuItem.Click += OnZoomItemClick;
		rightClickCutMenuItem = new MenuItem();
		rightClickCutMenuItem.Click += OnRightClickCutItemClick;
		valuesOnHoverMenuItem = new MenuItem();
		valuesOnHoverMenuItem.Click += OnValuesOnHoverItemClick;
		aboutMenuItem = new MenuItem();
		aboutMenuItem.Click += OpenAboutWindow;
		versionMenuItem = new MenuItem();
		versionMenuItem.Click += OpenVersionWindow;
		licenceMenuItem = new MenuItem();
		licenceMenuItem.Click += OpenLicenceWindow;

		statusPanel = new StackPanel();
		labelVersion = new Label();
		labelUser = new Label();
		labelStatus = new Label();

		chartGrid = new Grid();
		chartGrid.AllowDrop = true;
		chartGrid.Background = System.Windows.Media.Brushes.Transparent;
		chartGrid.Drop += OnFileDrop;
		chartRow = new RowDefinition();
		chartGrid.RowDefinitions.Add(chartRow);
		adGrid = new Grid();
		adSlideshow = new ImageSlideshow();
		overlayGrid = new Grid();
		legendGrid = new Grid();
		axisGrid = new Grid();
		dialogGrid = new Grid();

		ChannelList = new ListView();
		FrameworkElementFactory channelPanel = new FrameworkElementFactory(typeof(StackPanel));
		FrameworkElementFactory channelCheck = new FrameworkElementFactory(typeof(CheckBox));
		channelCheck.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnChannelCheckChanged));
		channelCheck.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Show"));
		channelCheck.SetBinding(ContentControl.ContentProperty, new Binding("Name"));
		FrameworkElementFactory stepToggle = new FrameworkElementFactory(typeof(ToggleButton));
		stepToggle.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnStepModeToggled));
		FrameworkElementFactory colorButton = new FrameworkElementFactory(typeof(Button));
		colorButton.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnPickColor));
		colorButton.SetBinding(Control.BackgroundProperty, new Binding("color"));
		colorButton.SetValue(FrameworkElement.WidthProperty, 16d);
		FrameworkElementFactory styleBox = new FrameworkElementFactory(typeof(ComboBox));
		styleBox.SetValue(ItemsControl.ItemsSourceProperty, Enum.GetNames(typeof(LineShape)));
		styleBox.SetBinding(Selector.SelectedIndexProperty, new Binding("Type"));
		styleBox.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnStyleSelectionChanged));
		channelPanel.AppendChild(channelCheck);
		channelPanel.AppendChild(stepToggle);
		channelPanel.AppendChild(colorButton);
		channelPanel.AppendChild(styleBox);
		channelPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
		ChannelList.ItemTemplate = new DataTemplate { VisualTree = channelPanel };
		ChannelList.SelectionMode = SelectionMode.Extended;
		Style itemStyle = new Style(typeof(ListViewItem));
		itemStyle.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(OnListItemClick)));
		ChannelList.ItemContainerStyle = itemStyle;
		dataColumnList.ItemContainerStyle = itemStyle;

		MenuItem reindexItem = new MenuItem();
		reindexItem.Header = "Own axis";
		reindexItem.Click += ReindexAxes;
		MenuItem showItem = new MenuItem();
		showItem.Header = "Show";
		showItem.Click += OnShowSelectedClick;
		MenuItem hideItem = new MenuItem();
		hideItem.Header = "Hide";
		hideItem.Click += OnHideSelectedClick;
		MenuItem resetIndicesItem = new MenuItem();
		resetIndicesItem.Header = "Axis per channel";
		resetIndicesItem.Click += ResetAxisIndices;
		MenuItem clearIndicesItem = new MenuItem();
		clearIndicesItem.Header = "One axis";
		clearIndicesItem.Click += ClearAxisIndices;
		MenuItem showAllItem = new MenuItem();
		showAllItem.Header = "Show all";
		showAllItem.Click += OnShowAllClick;
		MenuItem hideAllItem = new MenuItem();
		hideAllItem.Header = "Hide all";
		hideAllItem.Click += HideAllChannels;
		OneAtATimeMenuItem = new MenuItem();
		OneAtATimeMenuItem.Header = "One at a time";
		OneAtATimeMenuItem.IsCheckable = true;
		OneAtATimeMenuItem.Click += OnOneAtATimeToggled;
		ChannelList.ContextMenu = new ContextMenu();
		ChannelList.ContextMenu.Items.Add(reindexItem);
		ChannelList.ContextMenu.Items.Add(showItem);
		ChannelList.ContextMenu.Items.Add(hideItem);
		ChannelList.ContextMenu.Items.Add(resetIndicesItem);
		ChannelList.ContextMenu.Items.Add(clearIndicesItem);
		ChannelList.ContextMenu.Items.Add(showAllItem);
		ChannelList.ContextMenu.Items.Add(hideAllItem);
		ChannelList.ContextMenu.Items.Add(OneAtATimeMenuItem);

		hostGrid = new Grid();
		formsHost = new System.Windows.Forms.Integration.WindowsFormsHost();
		hostGrid.Children.Add(formsHost);

		// Menus: File, View (display flags), import options and the index column.
		fileMenuItem.Header = "File";
		openMenuItem.Header = "Open";
		newMenuItem.Header = "New";
		aboutMenuItem.Header = "About";
		versionMenuItem.Header = "Version";
		licenceMenuItem.Header = "Licence";
		fileMenuItem.Items.Add(openMenuItem);
		fileMenuItem.Items.Add(newMenuItem);
		fileMenuItem.Items.Add(new Separator());
		fileMenuItem.Items.Add(aboutMenuItem);
		fileMenuItem.Items.Add(versionMenuItem);
		fileMenuItem.Items.Add(licenceMenuItem);
		viewMenuItem.Header = "View";
		AddOptionItem(viewMenuItem, topHeadMenuItem, "Top head", "showTopHead");
		AddOptionItem(viewMenuItem, yLabelsMenuItem, "Y labels", "showVValSeg");
		AddOptionItem(viewMenuItem, leftHeadMenuItem, "Left head", "showLeftHead");
		AddOptionItem(viewMenuItem, bottomHeadMenuItem, "Bottom head", "showBottomHead");
		AddOptionItem(viewMenuItem, xLabelsMenuItem, "X labels", "showHValSeg");
		AddOptionItem(viewMenuItem, scrollBarMenuItem, "Scroll bar", "showHScroll");
		AddOptionItem(viewMenuItem, gridMenuItem, "Grid", "showGrid");
		AddOptionItem(viewMenuItem, panMenuItem, "Pan", "allowDrag");
		AddOptionItem(viewMenuItem, zoomMenuItem, "Zoom", "allowScale");
		AddOptionItem(viewMenuItem, rightClickCutMenuItem, "Right-click cut", "allowTruncate");
		AddOptionItem(viewMenuItem, valuesOnHoverMenuItem, "Values under pointer", "showMouseVal");
		importMenuItem.Header = "Import";
		AddOptionItem(importMenuItem, manualAssignMenuItem, "Assign columns", "ManualAssign");
		AddOptionItem(importMenuItem, oneCurveMenuItem, "One curve", "OneCurveMode");
		AddOptionItem(importMenuItem, firstRowNamesMenuItem, "First row is names", "isFirstRow2Nmae");
		AddOptionItem(importMenuItem, hexModeMenuItem, "Hex values", "HexMode");
		AddOptionItem(importMenuItem, autoAdaptMenuItem, "Auto adapt", "AutoAdapt");
		hexTypeComboBox.ItemsSource = Enum.GetValues(typeof(EvnoVan.HexType));
		hexTypeComboBox.SetBinding(Selector.SelectedItemProperty, new Binding("HexModeType") { Source = Options, Mode = BindingMode.TwoWay });
		importMenuItem.Items.Add(hexTypeComboBox);
		indexColumnMenuItem.Header = "Index column";
		mainMenu.Items.Add(fileMenuItem);
		mainMenu.Items.Add(viewMenuItem);
		mainMenu.Items.Add(importMenuItem);
		mainMenu.Items.Add(indexColumnMenuItem);

		// Placement: the menu, the body (side lists beside the chart) and the status line.
		rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		rootGrid.RowDefinitions.Add(new RowDefinition());
		rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		rootGrid.Children.Add(mainMenu);
		Grid.SetRow(bodyGrid, 1);
		rootGrid.Children.Add(bodyGrid);
		Grid.SetRow(statusPanel, 2);
		rootGrid.Children.Add(statusPanel);
		statusPanel.Orientation = Orientation.Horizontal;
		statusPanel.Children.Add(labelVersion);
		statusPanel.Children.Add(labelUser);
		statusPanel.Children.Add(labelStatus);
		statusPanel.Children.Add(statusText);
		bodyGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(240) });
		bodyGrid.ColumnDefinitions.Add(new ColumnDefinition());
		bodyGrid.Children.Add(sideGrid);
		Grid.SetColumn(chartGrid, 1);
		bodyGrid.Children.Add(chartGrid);
		sideGrid.RowDefinitions.Add(new RowDefinition());
		sideGrid.RowDefinitions.Add(new RowDefinition());
		sideGrid.RowDefinitions.Add(new RowDefinition());
		sideGrid.Children.Add(ChannelList);
		Grid.SetRow(indexColumnList, 1);
		sideGrid.Children.Add(indexColumnList);
		Grid.SetRow(dataColumnList, 2);
		sideGrid.Children.Add(dataColumnList);
		chartGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		chartGrid.Children.Add(hostGrid);
		Grid.SetRow(adGrid, 1);
		adGrid.Children.Add(adSlideshow);
		chartGrid.Children.Add(adGrid);
	}

	/// <summary>
	/// Builds a machine-bound key from two management values, then compares it with the value
	/// stored by RegistryPersistence. IsActivated and InstallPath are set on both branches, so a
	/// second call overwrites any earlier result.
	/// </summary>
	private void InitializeSecrets()
	{
		// ReadManagementProperty returns an empty string when its query yields no object, so
		// either part of the key input can be empty.
		LicenseCode = ReadFirstManagementValue();
		pendingMessage = ReadManagementValue();
		// The order LicenseCode then pendingMessage is part of the input. Swapping them gives
		// different bytes and a different key.
		byte[] data = GetBytes(GetAsciiEncoding(), Concatenate(LicenseCode, pendingMessage));
		// A zeroed 32-byte buffer that GetIdentify fills in place. All 32 bytes are decoded into
		// ServerUrl, whatever was written.
		byte[] key = new byte[32];
		try
		{
			// If this throws, the message is shown and the flow continues with the key buffer as
			// it stands. A failure here does not stop the comparison below.
			GetIdentify(data, key);
		}
		catch (Exception ex)
		{
			// This runs on the CheckLicence thread, so the message box blocks that thread until it
			// is closed, not the window.
			ShowMessage(GetExceptionMessage(ex));
		}

		// ServerUrl holds the key bytes decoded as ASCII text, not an address.
		ServerUrl = GetStringFromBytes(GetAsciiEncoding(), key);
		// LoadState must run before HashedValue is read below.
		RegistryPersistence.LoadState();
		// Only a result of exactly 1 counts as a match. Every other return value leaves the window
		// inactive.
		if (MainWindow3.Encryption(GetBytes(GetAsciiEncoding(), RegistryPersistence.HashedValue), GetBytes(GetAsciiEncoding(), ServerUrl)) == 1)
		{
			IsActivated = true;
			// InstallPath takes the stored value itself, which RunStartupChecks later passes to
			// the licence window as secondText.
			InstallPath = RegistryPersistence.HashedValue;
		}
		else
		{
			IsActivated = false;
			// Empty rather than null, matching what the static constructor sets.
			InstallPath = string.Empty;
		}

		// This still runs on the worker thread, so the licence window has to be created on the
		// dispatcher rather than here.
		if (!IsActivated)
		{
			// Dispatcher.Invoke is synchronous, so this returns only after BeginStartup has
			// finished on the window's thread.
			InvokeOnDispatcher(GetDispatcher(this), new Action(BeginStartup));
		}
	}

	/// <summary>
	/// Dispatcher target used by InitializeSecrets when the key does not match. It opens the
	/// licence window through RunStartupChecks.
	/// </summary>
	private void BeginStartup()
	{
		RunStartupChecks();
	}

	/// <summary>
	/// CheckActivation copies IsActivated into isReadOnly, so the licence window opens here only
	/// while the window is not activated.
	/// </summary>
	private void TryShutdown()
	{
		// Any exception from CheckActivation is discarded. What happens next depends only on
		// isReadOnly.
		try
		{
			CheckActivation();
		}
		catch
		{
		}

		if (!isReadOnly)
		{
			InvokeOnDispatcher(GetDispatcher(this), new Action(BeginShutdown));
		}
	}

	/// <summary>
	/// Has the same body as BeginStartup. TryShutdown sends this one to the dispatcher.
	/// </summary>
	private void BeginShutdown()
	{
		RunStartupChecks();
	}

	/// <summary>
	/// OnChartSelectionChanged attaches this to every cut-out window, so closing one brings the
	/// main window back to the front.
	/// </summary>
	private void OnCutWindowClosed(object sender, EventArgs e)
	{
		ActivateWindow(this);
	}

	/// <summary>
	/// NoInlining keeps this as a separate call frame instead of being merged into callers.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ClearTitle()
	{
		SetTitle(this, string.Empty);
	}

	internal static Thread CreateThread(ThreadStart start)
	{
		return new Thread(start);
	}

	internal static void StartThread(Thread thread)
	{
		thread.Start();
	}

	/// <summary>
	/// The constructor calls this only when the stored width is positive, so a stored 0 keeps the
	/// default width.
	/// </summary>
	internal void SetWidth(double width)
	{
		this.Width = width;
	}

	internal void SetHeight(double height)
	{
		this.Height = height;
	}

	internal static void SetWindowState(Window window, WindowState state)
	{
		window.WindowState = state;
	}

	internal static void SetControlBackColor(System.Windows.Forms.Control control, System.Drawing.Color color)
	{
		// The main chart gets black. Each cut-out chart copies the main chart's colour.
		control.BackColor = color;
	}

	internal static void SetHostChild(System.Windows.Forms.Integration.WindowsFormsHost host, System.Windows.Forms.Control child)
	{
		// A WindowsFormsHost holds a single child, and setting it replaces any earlier one.
		host.Child = child;
	}

	internal static void SetDataContext(FrameworkElement element, object dataContext)
	{
		element.DataContext = dataContext;
	}

	/// <summary>
	/// String == compares by value and ordinal. Two nulls are equal, and null never equals an empty
	/// string.
	/// </summary>
	internal static bool IsNotEqual(string left, string right)
	{
		return left != right;
	}

	internal static bool AreEqual(string left, string right)
	{
		return left == right;
	}

	internal static System.Windows.Threading.Dispatcher GetDispatcher(System.Windows.Threading.DispatcherObject obj)
	{
		return obj.Dispatcher;
	}

	internal static void InvokeOnDispatcher(System.Windows.Threading.Dispatcher dispatcher, Action action)
	{
		// Blocks the calling thread until action has run on the dispatcher's thread. Called from
		// that thread, it runs action directly.
		dispatcher.Invoke(action);
	}

	internal static Rect GetRestoreBounds(Window window)
	{
		// RestoreBounds is the normal-state rectangle even while the window is maximized, so
		// OnWindowClosing saves a usable size in both states.
		return window.RestoreBounds;
	}

	internal static WindowState GetWindowState(Window window)
	{
		return window.WindowState;
	}

	internal static int GetExitCode()
	{
		// Stays 0 unless something has set Environment.ExitCode.
		return Environment.ExitCode;
	}

	internal static void ExitProcess(int exitCode)
	{
		// Environment.Exit ends the process without raising the window's Closing or Closed events.
		Environment.Exit(exitCode);
	}

	internal static string SerializeToJson(object value)
	{
		return Newtonsoft.Json.JsonConvert.SerializeObject(value);
	}

	internal static ManagementObjectSearcher CreateManagementSearcher(string query)
	{
		// The query is WQL and runs against the local machine's default management namespace.
		return new ManagementObjectSearcher(query);
	}

	internal static ManagementObjectCollection GetManagementObjects(ManagementObjectSearcher searcher)
	{
		return searcher.Get();
	}

	internal static ManagementObjectCollection.ManagementObjectEnumerator GetObjectEnumerator(ManagementObjectCollection collection)
	{
		return collection.GetEnumerator();
	}

	internal static ManagementBaseObject GetCurrentObject(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
	{
		// Valid only after MoveNextObject has returned true. ReadManagementProperty keeps to that
		// order.
		return enumerator.Current;
	}

	internal static object GetObjectProperty(ManagementBaseObject obj, string propertyName)
	{
		return obj[propertyName];
	}

	internal static string ToText(object value)
	{
		// Throws NullReferenceException when a management property is null.
		return value.ToString();
	}

	internal static string TrimText(string text)
	{
		// Removes leading and trailing white space, so padded management text gives the same
		// characters in the key input.
		return text.Trim();
	}

	internal static bool MoveNextObject(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
	{
		return enumerator.MoveNext();
	}

	internal static void DisposeObject(IDisposable disposable)
	{
		// ReadManagementProperty calls this from its finally block, first for the enumerator and
		// then for the searcher.
		disposable.Dispose();
	}

	internal static string GetSubstring(string text, int startIndex, int length)
	{
		// Throws ArgumentOutOfRangeException when startIndex + length exceeds the text length, for
		// example (3, 5) on "abcd".
		return text.Substring(startIndex, length);
	}

	internal static System.Windows.Forms.Integration.WindowsFormsHost CreateFormsHost()
	{
		// Each cut-out window gets its own host, because one host has a single parent and a single
		// child.
		return new System.Windows.Forms.Integration.WindowsFormsHost();
	}

	internal static double GetActualWidth(FrameworkElement element)
	{
		// ActualWidth is 0 before the element's first layout pass.
		return element.ActualWidth;
	}

	internal static void SetElementWidth(FrameworkElement element, double width)
	{
		element.Width = width;
	}

	internal static double GetActualHeight(FrameworkElement element)
	{
		return element.ActualHeight;
	}

	internal static void SetElementHeight(FrameworkElement element, double height)
	{
		element.Height = height;
	}

	internal static Window CreateWindow()
	{
		// A plain window. OnChartSelectionChanged sets its owner, placement, size mode, title and
		// content.
		return new Window();
	}

	internal static void SetOwner(Window window, Window owner)
	{
		// An owned window stays above its owner and closes with it.
		window.Owner = owner;
	}

	internal static void SetStartupLocation(Window window, WindowStartupLocation location)
	{
		window.WindowStartupLocation = location;
	}

	internal static void SetSizeToContent(Window window, SizeToContent sizeToContent)
	{
		// WidthAndHeight sizes the window around its content, here a host with a fixed width and
		// height.
		window.SizeToContent = sizeToContent;
	}

	internal string GetTitle()
	{
		return Title;
	}

	internal static void SetTitle(Window window, string title)
	{
		window.Title = title;
	}

	internal static void SetResizeMode(Window window, ResizeMode resizeMode)
	{
		window.ResizeMode = resizeMode;
	}

	internal static void SetMargin(FrameworkElement element, Thickness margin)
	{
		element.Margin = margin;
	}

	internal static void SetContent(ContentControl control, object content)
	{
		control.Content = content;
	}

	internal static void AddClosedHandler(Window window, EventHandler handler)
	{
		window.Closed += handler;
	}

	internal static System.Drawing.Color GetControlBackColor(System.Windows.Forms.Control control)
	{
		return control.BackColor;
	}

	internal static System.Text.Encoding GetAsciiEncoding()
	{
		// ASCII turns every char above 127 into '?' when encoding and every byte above 127 into
		// '?' when decoding.
		return System.Text.Encoding.ASCII;
	}

	internal static byte[] GetBytes(System.Text.Encoding encoding, string text)
	{
		return encoding.GetBytes(text);
	}

	internal static string GetStringFromBytes(System.Text.Encoding encoding, byte[] bytes)
	{
		return encoding.GetString(bytes);
	}

	internal static string Concatenate(string first, string second)
	{
		// With string +, a null operand counts as empty, so a null part adds nothing to the
		// result.
		return first + second;
	}

	internal static string GetExceptionMessage(Exception exception)
	{
		return exception.Message;
	}

	internal static MessageBoxResult ShowMessage(string message)
	{
		// MessageBox.Show blocks until the user closes the box.
		return MessageBox.Show(message);
	}

	internal static void ShowWindow(Window window)
	{
		// Show is modeless and returns at once, unlike ShowDialog.
		window.Show();
	}

	internal static bool MoveNextEnumerator(IEnumerator enumerator)
	{
		return enumerator.MoveNext();
	}

	internal static bool IsListItemSelected(ListBoxItem item)
	{
		return item.IsSelected;
	}

	internal static void SetListItemSelected(ListBoxItem item, bool isSelected)
	{
		item.IsSelected = isSelected;
	}

	internal static System.Windows.Threading.DispatcherOperation BeginInvokeOnDispatcher(System.Windows.Threading.Dispatcher dispatcher, Delegate method, object[] args)
	{
		// Unlike InvokeOnDispatcher, this queues the call and returns at once.
		return dispatcher.BeginInvoke(method, args);
	}

	internal static object GetDataContext(FrameworkElement element)
	{
		return element.DataContext;
	}

	internal static bool? GetIsChecked(ToggleButton button)
	{
		// Null means the indeterminate state of a three-state toggle.
		return button.IsChecked;
	}

	internal static int GetSelectedIndex(Selector selector)
	{
		// -1 when nothing is selected.
		return selector.SelectedIndex;
	}

	internal static System.Windows.Forms.ColorDialog CreateColorDialog()
	{
		return new System.Windows.Forms.ColorDialog();
	}

	internal static System.Windows.Forms.DialogResult ShowDialogResult(System.Windows.Forms.CommonDialog dialog)
	{
		// Blocks until the dialog closes and returns how it was closed, for example OK or Cancel.
		return dialog.ShowDialog();
	}

	internal static System.Drawing.Color GetDialogColor(System.Windows.Forms.ColorDialog dialog)
	{
		return dialog.Color;
	}

	internal static System.Drawing.SolidBrush CreateSolidBrush(System.Drawing.Color color)
	{
		return new System.Drawing.SolidBrush(color);
	}

	internal static System.Drawing.Color GetBrushColor(System.Drawing.SolidBrush brush)
	{
		return brush.Color;
	}

	internal static System.Windows.Media.SolidColorBrush CreateSolidColorBrush(System.Windows.Media.Color color)
	{
		return new System.Windows.Media.SolidColorBrush(color);
	}

	internal static IList GetSelectedItems(ListBox listBox)
	{
		return listBox.SelectedItems;
	}

	internal static IEnumerator GetEnumerator(IEnumerable enumerable)
	{
		return enumerable.GetEnumerator();
	}

	internal static object GetCurrentItem(IEnumerator enumerator)
	{
		return enumerator.Current;
	}

	internal static void SetMenuItemChecked(MenuItem item, bool isChecked)
	{
		item.IsChecked = isChecked;
	}

	internal static bool IsMenuItemChecked(MenuItem item)
	{
		return item.IsChecked;
	}

	internal static bool ListContains(IList list, object value)
	{
		// IList.Contains compares with Equals, which is reference equality for types that do not
		// override it.
		return list.Contains(value);
	}

	internal static System.Windows.Forms.OpenFileDialog CreateOpenFileDialog()
	{
		return new System.Windows.Forms.OpenFileDialog();
	}

	internal static void SetFileFilter(System.Windows.Forms.FileDialog dialog, string filter)
	{
		// The filter alternates description and pattern, separated by '|', for example
		// "CSV|*.csv". An odd number of parts throws ArgumentException.
		dialog.Filter = filter;
	}

	internal static string GetFileName(System.Windows.Forms.FileDialog dialog)
	{
		return dialog.FileName;
	}

	internal static string GetFileExtension(string path)
	{
		// Includes the leading dot, for example ".csv". Empty when the path has no extension.
		return System.IO.Path.GetExtension(path);
	}

	/// <summary>
	/// fromBase must be 2, 8, 10 or 16. With base 16, "FF" gives 255.
	/// </summary>
	internal static byte ToByte(string value, int fromBase)
	{
		return Convert.ToByte(value, fromBase);
	}

	/// <summary>
	/// Base-16 input is read as two's complement, so "FF" gives -1 and "80" gives -128.
	/// </summary>
	internal static sbyte ToSByte(string value, int fromBase)
	{
		return Convert.ToSByte(value, fromBase);
	}

	internal static ushort ToUInt16(string value, int fromBase)
	{
		return Convert.ToUInt16(value, fromBase);
	}

	internal static short ToInt16(string value, int fromBase)
	{
		// Reads base-16 text as two's complement like ToSByte: "FFFF" gives -1 here, while
		// ToUInt16 gives 65535.
		return Convert.ToInt16(value, fromBase);
	}

	internal static uint ToUInt32(string value, int fromBase)
	{
		return Convert.ToUInt32(value, fromBase);
	}

	internal static int ToInt32(string value, int fromBase)
	{
		// In base 16, "FFFFFFFF" gives -1 here, while ToUInt32 gives 4294967295.
		return Convert.ToInt32(value, fromBase);
	}

	/// <summary>
	/// The bytes are in machine order, little-endian on Windows. Used together with ToSingle, this
	/// reinterprets the bits: 0x3F800000 reads back as 1.0f.
	/// </summary>
	internal static byte[] GetUIntBytes(uint value)
	{
		return BitConverter.GetBytes(value);
	}

	internal static float ToSingle(byte[] bytes, int startIndex)
	{
		// Reads four bytes from startIndex and throws when fewer than four remain.
		return BitConverter.ToSingle(bytes, startIndex);
	}

	internal static ulong ToUInt64(string value, int fromBase)
	{
		return Convert.ToUInt64(value, fromBase);
	}

	internal static byte[] GetULongBytes(ulong value)
	{
		return BitConverter.GetBytes(value);
	}

	internal static double ToDouble(byte[] bytes, int startIndex)
	{
		return BitConverter.ToDouble(bytes, startIndex);
	}

	internal static double ParseDouble(string value)
	{
		// Uses the current culture, so "1,5" and "1.5" parse differently by locale. A null string
		// gives 0.
		return Convert.ToDouble(value);
	}

	internal static IDataObject GetDragData(DragEventArgs e)
	{
		return e.Data;
	}

	internal static object GetDataFormat(IDataObject data, string format)
	{
		// Returns null when the drag data does not hold this format.
		return data.GetData(format);
	}

	internal static object GetArrayValue(Array array, int index)
	{
		// Works on one-dimensional arrays and boxes value types. A multi-dimensional array throws.
		return array.GetValue(index);
	}

	internal static void SetIsEnabled(UIElement element, bool isEnabled)
	{
		// A disabled element gets no input, and its children show as disabled too.
		element.IsEnabled = isEnabled;
	}

	internal static void SetAllowDrop(UIElement element, bool allowDrop)
	{
		// Without AllowDrop the element raises no Drop event. chartGrid also needs its Transparent
		// background so the empty area is hit-tested.
		element.AllowDrop = allowDrop;
	}

	internal static void CloseWindow(Window window)
	{
		// Close raises Closing, which can cancel it, and then Closed. For the main window, Closed
		// ends the process.
		window.Close();
	}

	internal static bool ActivateWindow(Window window)
	{
		// Returns false when the window could not be brought to the front.
		return window.Activate();
	}

	internal static KeyboardDevice GetKeyboardDevice(KeyboardEventArgs e)
	{
		return e.KeyboardDevice;
	}

	internal static ModifierKeys GetModifiers(KeyboardDevice device)
	{
		// The Ctrl, Shift, Alt and Windows keys held at the moment of reading, combined as flags.
		return device.Modifiers;
	}

	internal static Key GetKey(KeyEventArgs e)
	{
		return e.Key;
	}
}
