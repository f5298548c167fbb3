/*
 * Holds the state and designer-visible settings of a WinForms chart control. Most public
 * properties only store a field, but ChannelCount, IsOpen (when set true), the Show* flags and
 * OnResize also call ArrangeItems(false) after their change. Two locks guard shared state: the
 * control itself guards lastSyncVersion and ContentWidth, and the SeriesList object guards
 * ChannelCount's resizing of Axes. DataChanged subscribers are stored through a compare-and-swap
 * loop that takes no lock.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[Designer("System.Windows.Forms.Design.ParentControlDesigner,   System.Design ")]
public partial class ChartControl : Control
{
	private System.Threading.Timer refreshTimer;

	/// <summary>
	/// Backing delegate for DataChanged; the accessors below replace it as a whole rather than
	/// changing it in place.
	/// </summary>
	private AxisEventHandler dataChanged;

	/// <summary>
	/// Set by CommitVersion, under the lock on this control, to the current processedCount.
	/// </summary>
	private ulong lastSyncVersion;

	/// <summary>
	/// One entry per channel; ChannelCount reads its Count and grows or trims it. Trimming assigns
	/// a new list, so any code still holding the old list reference keeps the untrimmed one.
	/// </summary>
	public List<Limits2> Axes;

	private bool isOpen;

	private bool realTimeMode;

	private bool autoScrollToEnd;

	private bool showValuesOnHover;

	/// <summary>
	/// Cut-selection state; AllowRightClickCut resets CutStart, CutEnd, IsCutting and IsBusy when
	/// it is switched off.
	/// </summary>
	protected int CutStart;

	protected int CutEnd;

	protected bool IsCutting;

	protected bool IsBusy;

	private bool allowRightClickCut;

	private bool autoFitX;

	private bool autoFitY;

	private bool limitDataCache;

	private int maxCacheSize;

	private bool useInputAsXAxis;

	private bool showTopHead;

	private bool showLeftHead;

	private bool showBottomHead;

	private bool showHorizontalScrollBar;

	private bool showYLabels;

	private bool showXLabels;

	private bool allowHorizontalPan;

	private bool allowVerticalPan;

	private bool allowHorizontalZoom;

	private bool allowVerticalZoom;

	private bool allowCtrlAFit;

	private Color scrollThumbHighlightColor;

	private Color scrollThumbColor;

	private Color scrollBackColor;

	private Color headBackColor;

	private Color rowHeaderColor;

	private Color rowHeaderLineColor;

	private Color rowHeaderSegmentColor;

	private Color plotBackColor;

	private Color plotForeColor;

	private bool showGrid;

	private Color gridColor;

	protected int headHeight;

	protected int headWidth;

	protected int ContentTop;

	protected int ContentLeft;

	protected int BottomMargin;

	protected int FooterHeight;

	private int ColumnWidth;

	private int ItemInterval;

	private int LabelStep;

	protected int FirstVisible;

	protected int LastVisible;

	protected int FirstVisibleX;

	protected int LastVisibleWidth;

	protected int DigitCount;

	protected int DragOffsetX;

	protected bool IsPressed;

	protected bool IsOverThumb;

	protected bool IsHot;

	protected bool IsThumbGrabbed;

	protected bool IsDraggingLeftHead;

	protected bool IsDraggingScrollBar;

	protected int DraggedRow;

	protected bool IsPointerInPlot;

	protected Point MouseDownLocation;

	protected Point MouseLocation;

	private long elapsedTicks;

	/// <summary>
	/// Recomputed in OnResize as the control width minus ContentLeft, under the control lock.
	/// </summary>
	private int ContentWidth;

	private int ScrollMinimum;

	private long ScrollMaximum;

	private long ScrollOffset;

	private long ItemCount;

	private long sampleCount;

	public List<Series> SeriesList;

	public List<string> Labels;

	private Rectangle ThumbBounds;

	private int RowIndex;

	private int PointerX;

	private int PointerItem;

	private int CursorX;

	private List<Annotation> ValueBoxRows;

	private int TextWidth;

	private int BoxWidth;

	private int BoxHeight;

	private const int DefaultMargin = 20;

	private const int DefaultTickLength = 15;

	private const int LineGapPixels = 6;

	private const int ThumbMinSize = 5;

	private byte[] pixelBuffer;

	private object syncLock;

	private bool isDirty;

	private LabelSelectedHandler seriesAdded;

	private ItemRemovedHandler seriesRemoved;

	private PanState viewChanged;

	/// <summary>
	/// Source value that CommitVersion copies into lastSyncVersion.
	/// </summary>
	private ulong processedCount;

	private RowMovedHandler selectionChangedHandlers;

	private System.ComponentModel.IContainer components;

	/// <summary>
	/// Explicit accessors update dataChanged with Interlocked.CompareExchange instead of taking a
	/// lock.
	/// </summary>
	public event AxisEventHandler DataChanged
	{
		add
		{
			// eventHandler is the list the swap expects to find in the field; eventHandler2 is the
			// latest value read from it.
			AxisEventHandler eventHandler = null;
			AxisEventHandler eventHandler2 = dataChanged;
			// Lock-free add: a new combined delegate is built from the handler list as it was
			// read, and it is stored only if dataChanged still holds that same list. If another
			// thread changed it in between, the loop retries with the list it found.
			while (true)
			{
				eventHandler = eventHandler2;
				AxisEventHandler obj = (AxisEventHandler)CombineDelegates(eventHandler, value);
				AxisEventHandler eventHandler3 = System.Threading.Interlocked.CompareExchange(ref dataChanged, obj, eventHandler);
				// CompareExchange returns what the field held before the call; if that matches the
				// list that was read, the new list was stored.
				if ((object)eventHandler3 == eventHandler)
				{
					break;
				}
				// The field changed after it was read, so the next pass rebuilds from the list
				// that is there now.
				eventHandler2 = eventHandler3;
			}
		}
		remove
		{
			AxisEventHandler eventHandler = null;
			AxisEventHandler eventHandler2 = dataChanged;
			// Same retry loop as add, except the new list is built with RemoveDelegate from the
			// list as read.
			while (true)
			{
				eventHandler = eventHandler2;
				AxisEventHandler obj = (AxisEventHandler)RemoveDelegate(eventHandler, value);
				AxisEventHandler eventHandler3 = System.Threading.Interlocked.CompareExchange(ref dataChanged, obj, eventHandler);
				if ((object)eventHandler3 == eventHandler)
				{
					break;
				}
				eventHandler2 = eventHandler3;
			}
		}
	}

	/// <summary>
	/// Copies processedCount into lastSyncVersion while holding the lock on this control, the same
	/// lock OnResize takes. The state argument is never read; the (object) signature fits a
	/// TimerCallback.
	/// </summary>
	private void CommitVersion(object state)
	{
		bool flag = default(bool);
		try
		{
			// flag is passed by reference so the finally block can tell whether EnterLock set it;
			// ExitLock is called only in that case.
			EnterLock(this, ref flag);
			lastSyncVersion = processedCount;
		}
		finally
		{
			if (flag)
			{
				ExitLock(this);
			}
		}
	}

	public override Font Font
	{
		get
		{
			return GetFont();
		}
		set
		{
		}
	}

	/// <summary>
	/// Number of channels, kept equal to the number of entries in Axes.
	/// </summary>
	[Description("获取或者设置纵坐标轴的数量")]
	[DefaultValue(1)]
	[Category("Customs")]
	public int ChannelCount
	{
		get
		{
			return Axes.Count;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			// Zero is rejected here. A negative value is not checked and reaches Axes.GetRange,
			// which throws ArgumentOutOfRangeException.
			if (value == 0)
			{
				throw NewArgumentOutOfRange("value");
			}
			List<Series> obj = SeriesList;
			bool lockTaken = false;
			try
			{
				// The resize runs under the lock on SeriesList, not the lock on this control.
				EnterLock(obj, ref lockTaken);
				int num;
				if (value > Axes.Count)
				{
					num = Axes.Count;
					// Example: with 2 axes and value 5, num is 2 and the loop appends 3 new
					// Limits2, giving a Count of 5.
					for (int i = 0; i < value - num; i++)
					{
						Axes.Add(new Limits2());
					}
				}
				else if (value < Axes.Count)
				{
					// Trimming keeps the first value axes in a new list; for 3 axes and value 1,
					// only the old Axes[0] remains. An equal value changes nothing here but still
					// triggers the re-arrange below.
					Axes = Axes.GetRange(0, value);
				}
			}
			finally
			{
				if (lockTaken)
				{
					ExitLock(obj);
				}
			}
			// Layout is re-arranged only after the lock has been released.
			ArrangeItems(false);
		}
	}

	[Description("是否打开")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool IsOpen
	{
		get
		{
			return isOpen;
		}
		set
		{
			isOpen = value;
			// Only opening triggers a re-arrange; closing just stores the flag.
			if (isOpen)
			{
				ArrangeItems(false);
			}
		}
	}

	[Description("横坐标是否是实时模式")]
	[DefaultValue(false)]
	[Category("Customs")]
	public bool RealTimeMode
	{
		get
		{
			return realTimeMode;
		}
		set
		{
			realTimeMode = value;
		}
	}

	[Description("是否在输入数据后将滚动条滚动至最后")]
	[Category("Customs")]
	[DefaultValue(true)]
	public bool AutoScrollToEnd
	{
		get
		{
			return autoScrollToEnd;
		}
		set
		{
			autoScrollToEnd = value;
		}
	}

	[Description("是否跟随鼠标显示各个通道的值")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowValuesOnHover
	{
		get
		{
			return showValuesOnHover;
		}
		set
		{
			showValuesOnHover = value;
		}
	}

	[DefaultValue(true)]
	[Category("Customs")]
	[Description("是否允许右键截取曲线")]
	public bool AllowRightClickCut
	{
		get
		{
			return allowRightClickCut;
		}
		set
		{
			allowRightClickCut = value;
			// Switching cutting off clears any cut in progress, so no stale range or busy flag is
			// left behind.
			if (!allowRightClickCut)
			{
				CutStart = 0;
				CutEnd = 0;
				IsCutting = false;
				IsBusy = false;
			}
		}
	}

	[Description("横坐标是否自适应")]
	[Category("Customs")]
	[DefaultValue(false)]
	public bool AutoFitX
	{
		get
		{
			return autoFitX;
		}
		set
		{
			autoFitX = value;
		}
	}

	[DefaultValue(false)]
	[Description("纵坐标是否自适应")]
	[Category("Customs")]
	public bool AutoFitY
	{
		get
		{
			return autoFitY;
		}
		set
		{
			autoFitY = value;
		}
	}

	[Category("Customs")]
	[Description("是否限制数据缓存")]
	[DefaultValue(false)]
	public bool LimitDataCache
	{
		get
		{
			return limitDataCache;
		}
		set
		{
			limitDataCache = value;
		}
	}

	/// <summary>
	/// The default is int.MaxValue. The cap is expected to matter only together with
	/// LimitDataCache.
	/// </summary>
	[Category("Customs")]
	[Description("曲线数据的最大缓存大小")]
	[DefaultValue(int.MaxValue)]
	public int MaxCacheSize
	{
		get
		{
			return maxCacheSize;
		}
		set
		{
			maxCacheSize = value;
		}
	}

	[Category("Customs")]
	[Description("是否使用输入数据作为横坐标")]
	[DefaultValue(false)]
	public bool UseInputAsXAxis
	{
		get
		{
			return useInputAsXAxis;
		}
		set
		{
			useInputAsXAxis = value;
		}
	}

	[Category("Customs")]
	[DefaultValue(true)]
	[Description("是否显示顶部Head区域")]
	public bool ShowTopHead
	{
		get
		{
			return showTopHead;
		}
		set
		{
			showTopHead = value;
			// Each visibility setter here re-arranges the layout straight away, even when the new
			// value equals the old one.
			ArrangeItems(false);
		}
	}

	[DefaultValue(true)]
	[Category("Customs")]
	[Description("是否显示左边Head区域")]
	public bool ShowLeftHead
	{
		get
		{
			return showLeftHead;
		}
		set
		{
			showLeftHead = value;
			ArrangeItems(false);
		}
	}

	[Description("是否显示底部Head区域")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowBottomHead
	{
		get
		{
			return showBottomHead;
		}
		set
		{
			showBottomHead = value;
			ArrangeItems(false);
		}
	}

	[Category("Customs")]
	[Description("是否显示横滚动条区域")]
	[DefaultValue(true)]
	public bool ShowHorizontalScrollBar
	{
		get
		{
			return showHorizontalScrollBar;
		}
		set
		{
			showHorizontalScrollBar = value;
			ArrangeItems(false);
		}
	}

	[Description("是否显示纵坐标数字段")]
	[DefaultValue(true)]
	[Category("Customs")]
	public bool ShowYLabels
	{
		get
		{
			return showYLabels;
		}
		set
		{
			showYLabels = value;
			ArrangeItems(false);
		}
	}

	[Description("是否显示横坐标数字段")]
	[Category("Customs")]
	[DefaultValue(true)]
	public bool ShowXLabels
	{
		get
		{
			return showXLabels;
		}
		set
		{
			showXLabels = value;
			ArrangeItems(false);
		}
	}

	[DefaultValue(true)]
	[Description("是否允许绘图区横向拖动")]
	[Category("Customs")]
	public bool AllowHorizontalPan
	{
		get
		{
			return allowHorizontalPan;
		}
		set
		{
			allowHorizontalPan = value;
		}
	}

	[DefaultValue(true)]
	[Category("Customs")]
	[Description("是否允许绘图区纵向拖动")]
	public bool AllowVerticalPan
	{
		get
		{
			return allowVerticalPan;
		}
		set
		{
			allowVerticalPan = value;
		}
	}

	[Category("Customs")]
	[Description("是否允许绘图区横向缩放")]
	[DefaultValue(true)]
	public bool AllowHorizontalZoom
	{
		get
		{
			return allowHorizontalZoom;
		}
		set
		{
			allowHorizontalZoom = value;
		}
	}

	[Description("是否允许绘图区纵向缩放")]
	[Category("Customs")]
	[DefaultValue(true)]
	public bool AllowVerticalZoom
	{
		get
		{
			return allowVerticalZoom;
		}
		set
		{
			allowVerticalZoom = value;
		}
	}

	[Category("Customs")]
	[Description("是否允许Ctrl+A适配屏幕")]
	[DefaultValue(true)]
	public bool AllowCtrlAFit
	{
		get
		{
			return allowCtrlAFit;
		}
		set
		{
			allowCtrlAFit = value;
		}
	}

	/// <summary>
	/// The color setters only store the value; unlike the Show* flags, they call no ArrangeItems
	/// and request no repaint in this code.
	/// </summary>
	[Description("滚动条滑块高亮颜色")]
	[DefaultValue(typeof(Color), "LightGray")]
	[Category("Customs")]
	public Color ScrollThumbHighlightColor
	{
		get
		{
			return scrollThumbHighlightColor;
		}
		set
		{
			scrollThumbHighlightColor = value;
		}
	}

	[Category("Customs")]
	[Description("滚动条滑块默认颜色")]
	[DefaultValue(typeof(Color), "Gray")]
	public Color ScrollThumbColor
	{
		get
		{
			return scrollThumbColor;
		}
		set
		{
			scrollThumbColor = value;
		}
	}

	[Description("滚动条背景颜色")]
	[Category("Customs")]
	[DefaultValue(typeof(Color), "Transparent")]
	public Color ScrollBackColor
	{
		get
		{
			return scrollBackColor;
		}
		set
		{
			scrollBackColor = value;
		}
	}

	[DefaultValue(typeof(Color), "Black")]
	[Category("Customs")]
	[Description("绘图头部背景颜色")]
	public Color HeadBackColor
	{
		get
		{
			return headBackColor;
		}
		set
		{
			headBackColor = value;
		}
	}

	[DefaultValue(typeof(Color), "White")]
	[Description("行头颜色")]
	[Category("Customs")]
	public Color RowHeaderColor
	{
		get
		{
			return rowHeaderColor;
		}
		set
		{
			rowHeaderColor = value;
		}
	}

	[DefaultValue(typeof(Color), "163, 72, 165")]
	[Description("行头线条颜色")]
	[Category("Customs")]
	public Color RowHeaderLineColor
	{
		get
		{
			return rowHeaderLineColor;
		}
		set
		{
			rowHeaderLineColor = value;
		}
	}

	[DefaultValue(typeof(Color), "115,191,250")]
	[Description("行头分段线颜色")]
	[Category("Customs")]
	public Color RowHeaderSegmentColor
	{
		get
		{
			return rowHeaderSegmentColor;
		}
		set
		{
			rowHeaderSegmentColor = value;
		}
	}

	[DefaultValue(typeof(Color), "Black")]
	[Category("Customs")]
	[Description("绘图区背景颜色")]
	public Color PlotBackColor
	{
		get
		{
			return plotBackColor;
		}
		set
		{
			plotBackColor = value;
		}
	}

	[DefaultValue(typeof(Color), "White")]
	[Description("绘图区画线前景颜色")]
	[Category("Customs")]
	public Color PlotForeColor
	{
		get
		{
			return plotForeColor;
		}
		set
		{
			plotForeColor = value;
		}
	}

	[Description("显示栅格")]
	[Category("Customs")]
	[DefaultValue(true)]
	public bool ShowGrid
	{
		get
		{
			return showGrid;
		}
		set
		{
			showGrid = value;
			// The grid flag is the one non-color display setting here that also re-arranges the
			// layout.
			ArrangeItems(false);
		}
	}

	[DefaultValue(typeof(Color), "126, 126, 126")]
	[Description("绘图区栅格颜色")]
	[Category("Customs")]
	public Color GridColor
	{
		get
		{
			return gridColor;
		}
		set
		{
			gridColor = value;
		}
	}

	/// <summary>
	/// ContentWidth is refreshed before ArrangeItems runs, so it is up to date during the
	/// re-arrange. base.OnResize comes last, so Resize event handlers run after the control has
	/// been re-arranged.
	/// </summary>
	protected override void OnResize(EventArgs b)
	{
		bool flag = default(bool);
		try
		{
			EnterLock(this, ref flag);
			// Example: a control 800 pixels wide with ContentLeft 60 gives a ContentWidth of 740.
			ContentWidth = GetWidth(this) - ContentLeft;
		}
		finally
		{
			if (flag)
			{
				ExitLock(this);
			}
		}
		ArrangeItems(false);
		base.OnResize(b);
	}
}
