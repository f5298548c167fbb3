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
	internal Grid chartGrid;
	internal Grid sideGrid;
	internal Menu mainMenu;
	internal MenuItem fileMenuItem;
	internal MenuItem editMenuItem;
	internal MenuItem viewMenuItem;
	internal MenuItem displayMenuItem;
	internal MenuItem columnMenuItem;
	internal Grid dataGrid;
	internal ListView columnListView;
	internal MenuItem selectAllMenuItem;
	internal TextBlock statusText;
	internal Grid headerGrid;
	internal Grid footerGrid;
	internal ListView columnList;
	internal MenuItem exportMenuItem;
	internal MenuItem importMenuItem;
	internal ComboBox axisComboBox;
	internal MenuItem zoomMenuItem;
	internal MenuItem resetZoomMenuItem;
	internal MenuItem gridMenuItem;
	internal MenuItem bioMenuItem;
	internal MenuItem bisMenuItem;
	internal MenuItem bipMenuItem;
	internal MenuItem biqMenuItem;
	internal MenuItem bitMenuItem;
	internal MenuItem birMenuItem;
	internal MenuItem bjiMenuItem;
	internal MenuItem biuvMenuItem;
	internal MenuItem biwxMenuItem;
	internal MenuItem biiMenuItem;
	internal MenuItem bihMenuItem;
	internal MenuItem hValSegMenuItem;
	internal MenuItem fallbackMenuItem;
	internal MenuItem mouseValMenuItem;
	internal StackPanel statusPanel;
	internal Label labelVersion;
	internal Label labelUser;
	internal Label labelStatus;
	internal Grid loadingGrid;
	internal RowDefinition chartRow;
	internal Grid chartHostGrid;
	internal ImageSlideshow chartHost;
	internal Grid overlayGrid;
	internal Grid legendGrid;
	internal Grid axisGrid;
	internal Grid dialogGrid;
	internal ListView ChannelList;
	internal MenuItem ToggleAllMenuItem;
	internal Grid hostGrid;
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
		instanceCount = 0;
	}

	/// <summary>
	/// Builds the controls in code. The handlers on FrameworkElementFactory objects are attached to
	/// every item the templates generate.
	/// </summary>
	private void InitializeComponent()
	{
		MainWindowInstance = this;
		Closed += OnSelectionChanged;
		Loaded += OnWindowLoaded;
		PreviewKeyDown += HandlePasteShortcut;
		Closing += OnWindowClosing;

		rootGrid = new Grid();
		Content = rootGrid;
		chartGrid = new Grid();
		sideGrid = new Grid();
		mainMenu = new Menu();
		fileMenuItem = new MenuItem();
		editMenuItem = new MenuItem();
		editMenuItem.Click += OnOpenFileClick;
		viewMenuItem = new MenuItem();
		displayMenuItem = new MenuItem();
		columnMenuItem = new MenuItem();
		dataGrid = new Grid();

		columnListView = new ListView();
		FrameworkElementFactory columnCheck = new FrameworkElementFactory(typeof(CheckBox));
		columnCheck.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(HandleColumnUnchecked));
		columnCheck.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IndexColumnCheck"));
		columnCheck.SetBinding(ContentControl.ContentProperty, new Binding("IndexColumn"));
		columnListView.ItemTemplate = new DataTemplate { VisualTree = columnCheck };

		selectAllMenuItem = new MenuItem();
		statusText = new TextBlock();
		headerGrid = new Grid();
		footerGrid = new Grid();

		columnList = new ListView();
		FrameworkElementFactory indexPanel = new FrameworkElementFactory(typeof(StackPanel));
		FrameworkElementFactory indexCheck = new FrameworkElementFactory(typeof(CheckBox));
		indexCheck.AddHandler(ToggleButton.CheckedEvent, new RoutedEventHandler(HandleIndexUnchecked));
		indexCheck.AddHandler(ToggleButton.UncheckedEvent, new RoutedEventHandler(HandleAxisReset));
		indexCheck.SetBinding(ToggleButton.IsCheckedProperty, new Binding("DataColumnCheck"));
		indexCheck.SetBinding(ContentControl.ContentProperty, new Binding("DataColumn"));
		FrameworkElementFactory axisNumberBox = new FrameworkElementFactory(typeof(TextBox));
		axisNumberBox.SetBinding(TextBox.TextProperty, new Binding("DataColumnAxisNum"));
		axisNumberBox.AddHandler(UIElement.LostFocusEvent, new RoutedEventHandler(RenumberAxisNumbers));
		axisNumberBox.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(HandleEnterKeyNavigation));
		indexPanel.AppendChild(indexCheck);
		indexPanel.AppendChild(axisNumberBox);
		indexPanel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
		columnList.ItemTemplate = new DataTemplate { VisualTree = indexPanel };
		columnList.SelectionMode = SelectionMode.Extended;

		MenuItem checkAllItem = new MenuItem();
		checkAllItem.Header = "Check";
		checkAllItem.Click += CheckAllColumns;
		MenuItem uncheckAllItem = new MenuItem();
		uncheckAllItem.Header = "Uncheck";
		uncheckAllItem.Click += UncheckAllColumns;
		columnList.ContextMenu = new ContextMenu();
		columnList.ContextMenu.Items.Add(checkAllItem);
		columnList.ContextMenu.Items.Add(uncheckAllItem);

		exportMenuItem = new MenuItem();
		importMenuItem = new MenuItem();
		axisComboBox = new ComboBox();
		zoomMenuItem = new MenuItem();
		resetZoomMenuItem = new MenuItem();
		resetZoomMenuItem.Click += OnNewClick;
		gridMenuItem = new MenuItem();
		bioMenuItem = new MenuItem();
		bioMenuItem.Click += OnBioItemClick;
		bisMenuItem = new MenuItem();
		bisMenuItem.Click += OnBisItemClick;
		bipMenuItem = new MenuItem();
		bipMenuItem.Click += OnBipItemClick;
		biqMenuItem = new MenuItem();
		biqMenuItem.Click += OnBiqItemClick;
		bitMenuItem = new MenuItem();
		bitMenuItem.Click += OnBitItemClick;
		birMenuItem = new MenuItem();
		birMenuItem.Click += OnBirItemClick;
		bjiMenuItem = new MenuItem();
		bjiMenuItem.Click += OnBjiItemClick;
		biuvMenuItem = new MenuItem();
		biuvMenuItem.Click += OnBiuvItemClick;
		biwxMenuItem = new MenuItem();
		biwxMenuItem.Click += OnBiwxItemClick;
		biiMenuItem = new MenuItem();
		biiMenuItem.Click += OnBiiItemClick;
		bihMenuItem = new MenuItem();
		bihMenuItem.Click += OnBihItemClick;
		hValSegMenuItem = new MenuItem();
		hValSegMenuItem.Click += OpenViewerWindow;
		fallbackMenuItem = new MenuItem();
		fallbackMenuItem.Click += OpenSettingsDialog;
		mouseValMenuItem = new MenuItem();
		mouseValMenuItem.Click += OpenProfileDialog;

		statusPanel = new StackPanel();
		labelVersion = new Label();
		labelUser = new Label();
		labelStatus = new Label();

		loadingGrid = new Grid();
		loadingGrid.AllowDrop = true;
		loadingGrid.Background = System.Windows.Media.Brushes.Transparent;
		loadingGrid.Drop += OnFileDrop;
		chartRow = new RowDefinition();
		loadingGrid.RowDefinitions.Add(chartRow);
		chartHostGrid = new Grid();
		chartHost = new ImageSlideshow();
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
		columnList.ItemContainerStyle = itemStyle;

		MenuItem reindexItem = new MenuItem();
		reindexItem.Header = "Own axis";
		reindexItem.Click += ReindexAxes;
		MenuItem selectAllItem = new MenuItem();
		selectAllItem.Header = "Show";
		selectAllItem.Click += OnSelectAllClick;
		MenuItem deselectAllItem = new MenuItem();
		deselectAllItem.Header = "Hide";
		deselectAllItem.Click += OnDeselectAllClick;
		MenuItem resetIndicesItem = new MenuItem();
		resetIndicesItem.Header = "Axis per channel";
		resetIndicesItem.Click += ResetAxisIndices;
		MenuItem clearIndicesItem = new MenuItem();
		clearIndicesItem.Header = "One axis";
		clearIndicesItem.Click += ClearAxisIndices;
		MenuItem resetItem = new MenuItem();
		resetItem.Header = "Show all";
		resetItem.Click += OnResetClick;
		MenuItem hideAllItem = new MenuItem();
		hideAllItem.Header = "Hide all";
		hideAllItem.Click += HideAllChannels;
		ToggleAllMenuItem = new MenuItem();
		ToggleAllMenuItem.Header = "One at a time";
		ToggleAllMenuItem.IsCheckable = true;
		ToggleAllMenuItem.Click += OnAutoFitToggled;
		ChannelList.ContextMenu = new ContextMenu();
		ChannelList.ContextMenu.Items.Add(reindexItem);
		ChannelList.ContextMenu.Items.Add(selectAllItem);
		ChannelList.ContextMenu.Items.Add(deselectAllItem);
		ChannelList.ContextMenu.Items.Add(resetIndicesItem);
		ChannelList.ContextMenu.Items.Add(clearIndicesItem);
		ChannelList.ContextMenu.Items.Add(resetItem);
		ChannelList.ContextMenu.Items.Add(hideAllItem);
		ChannelList.ContextMenu.Items.Add(ToggleAllMenuItem);

		hostGrid = new Grid();
		formsHost = new System.Windows.Forms.Integration.WindowsFormsHost();
		hostGrid.Children.Add(formsHost);

		// Menus: File, View (display flags), import options and the index column.
		fileMenuItem.Header = "File";
		editMenuItem.Header = "Open";
		resetZoomMenuItem.Header = "New";
		hValSegMenuItem.Header = "About";
		fallbackMenuItem.Header = "Version";
		mouseValMenuItem.Header = "Licence";
		fileMenuItem.Items.Add(editMenuItem);
		fileMenuItem.Items.Add(resetZoomMenuItem);
		fileMenuItem.Items.Add(new Separator());
		fileMenuItem.Items.Add(hValSegMenuItem);
		fileMenuItem.Items.Add(fallbackMenuItem);
		fileMenuItem.Items.Add(mouseValMenuItem);
		viewMenuItem.Header = "View";
		AddOptionItem(viewMenuItem, bioMenuItem, "Top head", "showTopHead");
		AddOptionItem(viewMenuItem, bisMenuItem, "Y labels", "showVValSeg");
		AddOptionItem(viewMenuItem, bipMenuItem, "Left head", "showLeftHead");
		AddOptionItem(viewMenuItem, biqMenuItem, "Bottom head", "showBottomHead");
		AddOptionItem(viewMenuItem, bitMenuItem, "X labels", "showHValSeg");
		AddOptionItem(viewMenuItem, birMenuItem, "Scroll bar", "showHScroll");
		AddOptionItem(viewMenuItem, bjiMenuItem, "Grid", "showGrid");
		AddOptionItem(viewMenuItem, biuvMenuItem, "Pan", "allowDrag");
		AddOptionItem(viewMenuItem, biwxMenuItem, "Zoom", "allowScale");
		AddOptionItem(viewMenuItem, biiMenuItem, "Right-click cut", "allowTruncate");
		AddOptionItem(viewMenuItem, bihMenuItem, "Values under pointer", "showMouseVal");
		displayMenuItem.Header = "Import";
		AddOptionItem(displayMenuItem, importMenuItem, "Assign columns", "ManualAssign");
		AddOptionItem(displayMenuItem, exportMenuItem, "One curve", "OneCurveMode");
		AddOptionItem(displayMenuItem, selectAllMenuItem, "First row is names", "isFirstRow2Nmae");
		AddOptionItem(displayMenuItem, gridMenuItem, "Hex values", "HexMode");
		AddOptionItem(displayMenuItem, zoomMenuItem, "Auto adapt", "AutoAdapt");
		axisComboBox.ItemsSource = Enum.GetValues(typeof(EvnoVan.HexType));
		axisComboBox.SetBinding(Selector.SelectedItemProperty, new Binding("HexModeType") { Source = Options, Mode = BindingMode.TwoWay });
		displayMenuItem.Items.Add(axisComboBox);
		columnMenuItem.Header = "Index column";
		mainMenu.Items.Add(fileMenuItem);
		mainMenu.Items.Add(viewMenuItem);
		mainMenu.Items.Add(displayMenuItem);
		mainMenu.Items.Add(columnMenuItem);

		// Placement: the menu, the body (side lists beside the chart) and the status line.
		rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		rootGrid.RowDefinitions.Add(new RowDefinition());
		rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		rootGrid.Children.Add(mainMenu);
		Grid.SetRow(chartGrid, 1);
		rootGrid.Children.Add(chartGrid);
		Grid.SetRow(statusPanel, 2);
		rootGrid.Children.Add(statusPanel);
		statusPanel.Orientation = Orientation.Horizontal;
		statusPanel.Children.Add(labelVersion);
		statusPanel.Children.Add(labelUser);
		statusPanel.Children.Add(labelStatus);
		statusPanel.Children.Add(statusText);
		chartGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(240) });
		chartGrid.ColumnDefinitions.Add(new ColumnDefinition());
		chartGrid.Children.Add(sideGrid);
		Grid.SetColumn(loadingGrid, 1);
		chartGrid.Children.Add(loadingGrid);
		sideGrid.RowDefinitions.Add(new RowDefinition());
		sideGrid.RowDefinitions.Add(new RowDefinition());
		sideGrid.RowDefinitions.Add(new RowDefinition());
		sideGrid.Children.Add(ChannelList);
		Grid.SetRow(columnListView, 1);
		sideGrid.Children.Add(columnListView);
		Grid.SetRow(columnList, 2);
		sideGrid.Children.Add(columnList);
		loadingGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		loadingGrid.Children.Add(hostGrid);
		Grid.SetRow(chartHostGrid, 1);
		chartHostGrid.Children.Add(chartHost);
		loadingGrid.Children.Add(chartHostGrid);
	}

	/// <summary>
	/// Builds a machine-bound key from two management values, then compares it with the value
	/// stored by RegistryPersistence. IsActivated and InstallPath are set on both branches, so a
	/// second call overwrites any earlier result.
	/// </summary>
	private void InitializeSecrets()
	{
		LicenseCode = ReadFirstManagementValue();
		pendingMessage = ReadManagementValue();
		// The order LicenseCode then pendingMessage is part of the input. Swapping them gives
		// different bytes and a different key.
		byte[] data = GetBytes(GetAsciiEncoding(), Concatenate(LicenseCode, pendingMessage));
		byte[] key = new byte[32];
		try
		{
			// If this throws, the message is shown and the flow continues with the key buffer as
			// it stands. A failure here does not stop the comparison below.
			GetIdentify(data, key);
		}
		catch (Exception ex)
		{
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
			InstallPath = RegistryPersistence.HashedValue;
		}
		else
		{
			IsActivated = false;
			InstallPath = string.Empty;
		}

		if (!IsActivated)
		{
			// Dispatcher.Invoke is synchronous, so this returns only after BeginStartup has
			// finished on the window's thread.
			InvokeOnDispatcher(GetDispatcher(this), new Action(BeginStartup));
		}
	}

	private void BeginStartup()
	{
		RunStartupChecks();
	}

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

	private void BeginShutdown()
	{
		RunStartupChecks();
	}

	private void OnWindowClosed(object sender, EventArgs e)
	{
		ActivateWindow(this);
	}

	/// <summary>
	/// NoInlining keeps this as a separate call frame instead of being merged into callers.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ShowFatalError()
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
		control.BackColor = color;
	}

	internal static void SetHostChild(System.Windows.Forms.Integration.WindowsFormsHost host, System.Windows.Forms.Control child)
	{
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
		dispatcher.Invoke(action);
	}

	internal static Rect GetRestoreBounds(Window window)
	{
		return window.RestoreBounds;
	}

	internal static WindowState GetWindowState(Window window)
	{
		return window.WindowState;
	}

	internal static int GetExitCode()
	{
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
		return text.Trim();
	}

	internal static bool MoveNextObject(ManagementObjectCollection.ManagementObjectEnumerator enumerator)
	{
		return enumerator.MoveNext();
	}

	internal static void DisposeObject(IDisposable disposable)
	{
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
		return new System.Windows.Forms.Integration.WindowsFormsHost();
	}

	internal static double GetActualWidth(FrameworkElement element)
	{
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
		return new Window();
	}

	internal static void SetOwner(Window window, Window owner)
	{
		window.Owner = owner;
	}

	internal static void SetStartupLocation(Window window, WindowStartupLocation location)
	{
		window.WindowStartupLocation = location;
	}

	internal static void SetSizeToContent(Window window, SizeToContent sizeToContent)
	{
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
		return first + second;
	}

	internal static string GetExceptionMessage(Exception exception)
	{
		return exception.Message;
	}

	internal static MessageBoxResult ShowMessage(string message)
	{
		return MessageBox.Show(message);
	}

	internal static void ShowWindow(Window window)
	{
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
		return button.IsChecked;
	}

	internal static int GetSelectedIndex(Selector selector)
	{
		return selector.SelectedIndex;
	}

	internal static System.Windows.Forms.ColorDialog CreateColorDialog()
	{
		return new System.Windows.Forms.ColorDialog();
	}

	internal static System.Windows.Forms.DialogResult ShowDialogResult(System.Windows.Forms.CommonDialog dialog)
	{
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
		return list.Contains(value);
	}

	internal static System.Windows.Forms.OpenFileDialog CreateOpenFileDialog()
	{
		return new System.Windows.Forms.OpenFileDialog();
	}

	internal static void SetFileFilter(System.Windows.Forms.FileDialog dialog, string filter)
	{
		dialog.Filter = filter;
	}

	internal static string GetFileName(System.Windows.Forms.FileDialog dialog)
	{
		return dialog.FileName;
	}

	internal static string GetFileExtension(string path)
	{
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
		return Convert.ToInt16(value, fromBase);
	}

	internal static uint ToUInt32(string value, int fromBase)
	{
		return Convert.ToUInt32(value, fromBase);
	}

	internal static int ToInt32(string value, int fromBase)
	{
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
		return array.GetValue(index);
	}

	internal static void SetIsEnabled(UIElement element, bool isEnabled)
	{
		element.IsEnabled = isEnabled;
	}

	internal static void SetAllowDrop(UIElement element, bool allowDrop)
	{
		element.AllowDrop = allowDrop;
	}

	internal static void CloseWindow(Window window)
	{
		window.Close();
	}

	internal static bool ActivateWindow(Window window)
	{
		return window.Activate();
	}

	internal static KeyboardDevice GetKeyboardDevice(KeyboardEventArgs e)
	{
		return e.KeyboardDevice;
	}

	internal static ModifierKeys GetModifiers(KeyboardDevice device)
	{
		return device.Modifiers;
	}

	internal static Key GetKey(KeyEventArgs e)
	{
		return e.Key;
	}
}
