/*
 * Fills MainWindow's chart with series and defines the bindable records behind the chart and the
 * column choices. The column builders walk Owner.selectedColumns in order. For each column they
 * append a SeriesItem to Owner.channels, an empty List<double> to Owner.dataRows and a matching
 * line series to chartControl, so channel entries and chart series are added in the same order.
 * Colors cycle through seriesPalette by position modulo its length, and one palette entry colors
 * both the channel and its line. DataChannel, CurveGroup, SeriesItem and ColumnMapping send every
 * setter through SetProperty with a name string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

public partial class MainWindow : Window
{
    private sealed partial class ChartActions
    {
        public string FileName;
        /// <summary>
        /// The window whose channels, dataRows, selectedColumns, seriesPalette and chartControl
        /// every instance method here reads or changes; it must be set before any of them is
        /// called.
        /// </summary>
        public MainWindow Owner;
        /// <summary>
        /// When true, SetCaption ignores FileName and shows a fixed title.
        /// </summary>
        public bool IsPasted;
        /// <summary>
        /// Adds one series using the first palette entry on axis 0, then has the chart load
        /// Owner.dataRows through PopulateSeries. Unlike the column builders, it adds no list to
        /// dataRows and fills the chart from whatever dataRows already holds. seriesPalette needs
        /// at least one entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal void AddFirstSeries()
        {
            // AxisIndex is not set, so this channel keeps the default axis 0, which matches the 0
            // passed to AddSeries below.
            Owner.channels.Add(new SeriesItem
            {
                Name = Module.bw<string>(1024024043),
                Show = true,
                Type = 0,
                color = CreateSolidBrush(Owner.ToMediaColor(Owner.seriesPalette[0]))
            });
            // The chart takes the raw palette entry, while the channel above takes its
            // ToMediaColor conversion, so the legend brush and the line share one color.
            Owner.chartControl.AddSeries(Module.bx<string>(-1851150539), Owner.seriesPalette[0], LineShape.Line, true, 0);
            Owner.chartControl.PopulateSeries(Owner.dataRows, null);
        }

        /// <summary>
        /// Adds one series per selected column, named from a prefix plus the column's ColumnIndex.
        /// The column's AxisIndex goes to both the channel and the chart series. With three columns
        /// and a two-entry palette, the colors are palette[0], palette[1], palette[0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal void BuildSeries()
        {
            for (int i = 0; i < Owner.selectedColumns.Count; i++)
            {
                EvnoVan.DataColStruct column = Owner.selectedColumns[i];
                Owner.channels.Add(new SeriesItem
                {
                    Name = ConcatText(Module.bw<string>(1024024043), column.ColumnIndex.ToString()),
                    Show = true,
                    Type = 0,
                    AxisIndex = Owner.selectedColumns[i].AxisIndex,
                    color = CreateSolidBrush(Owner.ToMediaColor(Owner.seriesPalette[i % Owner.seriesPalette.Length]))
                });
                // New lists are appended after any rows already present; nothing here empties
                // dataRows first.
                Owner.dataRows.Add(new List<double>());
                Owner.chartControl.AddSeries(ConcatText(Module.bz<string>(-1489325527), column.ColumnIndex.ToString()), Owner.seriesPalette[i % Owner.seriesPalette.Length], LineShape.Line, true, Owner.selectedColumns[i].AxisIndex);
            }
        }

        /// <summary>
        /// Empties the channel list and resets the chart view. dataRows and selectedColumns are
        /// left as they are, so a rebuild that follows appends to the old rows. The other Clear
        /// methods below run the same two steps.
        /// </summary>
        internal void ClearAndReset()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        internal void ClearAndRedraw()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        internal void ClearChartLoop()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        internal void ClearAndRepaint()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        /// <summary>
        /// Same loop as BuildSeries, except that every channel and chart series goes on axis 0
        /// whatever the column's AxisIndex. The channel's AxisIndex is never assigned and stays 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal void BuildColumns()
        {
            for (int i = 0; i < Owner.selectedColumns.Count; i++)
            {
                EvnoVan.DataColStruct column = Owner.selectedColumns[i];
                Owner.channels.Add(new SeriesItem
                {
                    Name = ConcatText(Module.ca<string>(-1051112445), column.ColumnIndex.ToString()),
                    Show = true,
                    Type = 0,
                    color = CreateSolidBrush(Owner.ToMediaColor(Owner.seriesPalette[i % Owner.seriesPalette.Length]))
                });
                Owner.dataRows.Add(new List<double>());
                // The last argument is fixed at 0, which puts every column on the first axis.
                Owner.chartControl.AddSeries(ConcatText(Module.bx<string>(-1851150539), column.ColumnIndex.ToString()), Owner.seriesPalette[i % Owner.seriesPalette.Length], LineShape.Line, true, 0);
            }
        }

        internal void ClearAndReload()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        internal void ClearAndRebuild()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        internal void ClearAndResize()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        internal void ClearAndRestart()
        {
            Owner.channels.Clear();
            Owner.chartControl.ResetView();
        }

        /// <summary>
        /// When IsPasted is set, a fixed title is shown. Otherwise the title is a prefix followed by
        /// FileName. A null FileName concatenates as empty, which leaves only the prefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] internal void SetCaption()
        {
            if (IsPasted)
                SetTitle(Module.bw<string>(1875349073));
            else
                SetTitle(ConcatText(Module.bx<string>(381343758), FileName));
        }

        /// <summary>
        /// Only delegates to the window's CloseLoadingWindow. Nothing is redrawn here.
        /// </summary>
        internal void CloseLoadingWindow()
        {
            Owner.CloseLoadingWindow();
        }

        /// <summary>
        /// These static helpers, down to ConcatText, each forward to one framework call with no
        /// extra checks. Exceptions and null behavior therefore come from the wrapped call; for
        /// example, a missing file throws from the FileStream constructor.
        /// </summary>
        internal static FileStream OpenFile(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return new FileStream(path, mode, access, share);
        }

        internal static StreamReader CreateReader(Stream stream, Encoding encoding)
        {
            return new StreamReader(stream, encoding);
        }

        internal static bool ContainsText(string text, string value)
        {
            return text.Contains(value);
        }

        /// <summary>
        /// Empty entries are dropped only if options includes RemoveEmptyEntries. For "1,,2" split
        /// on ',' with None, the result is three items, the middle one empty.
        /// </summary>
        internal static string[] SplitText(string text, char[] separators, StringSplitOptions options)
        {
            return text.Split(separators, options);
        }

        internal static MessageBoxResult ShowMessage(string text)
        {
            return MessageBox.Show(text);
        }

        internal static string ReadLineFrom(TextReader reader)
        {
            return reader.ReadLine();
        }

        internal static Dispatcher GetDispatcher(DispatcherObject obj)
        {
            return obj.Dispatcher;
        }

        /// <summary>
        /// Dispatcher.Invoke runs the action on the dispatcher's thread and blocks the caller until
        /// it finishes, so calling it from a worker thread while the UI thread waits on that worker
        /// would stall both.
        /// </summary>
        internal static void InvokeOnDispatcher(Dispatcher dispatcher, Action action)
        {
            dispatcher.Invoke(action);
        }

        /// <summary>
        /// A null piece concatenates as empty, so ConcatThree("a", null, "b") gives "ab".
        /// </summary>
        internal static string ConcatThree(string first, string second, string third)
        {
            return first + second + third;
        }

        internal static string TrimText(string text)
        {
            return text.Trim();
        }

        /// <summary>
        /// Compares ordinally, with no culture or case folding; two nulls compare equal.
        /// </summary>
        internal static bool AreEqual(string first, string second)
        {
            return first == second;
        }

        /// <summary>
        /// The Close and Dispose wrappers release the same underlying handle; a second call on an
        /// already released stream or reader does nothing further.
        /// </summary>
        internal static void CloseStream(Stream stream)
        {
            stream.Close();
        }

        internal static void DisposeStream(Stream stream)
        {
            stream.Dispose();
        }

        internal static void CloseReader(TextReader reader)
        {
            reader.Close();
        }

        internal static void DisposeReader(TextReader reader)
        {
            reader.Dispose();
        }

        internal static string GetExceptionMessage(Exception exception)
        {
            return exception.Message;
        }

        /// <summary>
        /// Blocks the calling thread for the given time; on the UI thread the window stops
        /// responding for that long.
        /// </summary>
        internal static void SleepFor(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        internal static SolidColorBrush CreateSolidBrush(Color color)
        {
            return new SolidColorBrush(color);
        }

        internal static string ConcatText(string first, string second)
        {
            return first + second;
        }

        /// <summary>
        /// Window is a DispatcherObject, so setting Title from a thread other than the window's
        /// throws InvalidOperationException.
        /// </summary>
        internal void SetTitle(string title)
        {
            Owner.Title = title;
        }
    }

    /// <summary>
    /// Builds series named from ColumnNames instead of a prefix. It reaches the window through
    /// Owner.Owner, because its Owner is a ChartActions.
    /// </summary>
    private sealed class ColumnSeriesBuilder
    {
        public string[] ColumnNames;
        public MainWindow.ChartActions Owner;
        public ColumnSeriesBuilder()
        {
        }

        internal void BuildSeriesFromColumns()
        {
            // ColumnNames is indexed by each column's ColumnIndex, not by i, so it must hold an
            // entry at every selected index. For ColumnIndex 5, ColumnNames needs at least six
            // items, or an IndexOutOfRangeException stops the loop after the earlier series are
            // already added.
            for (int i = 0; i < Owner.Owner.selectedColumns.Count; i++)
            {
                Owner.Owner.channels.Add(new SeriesItem
                {
                    Name = ColumnNames[Owner.Owner.selectedColumns[i].ColumnIndex],
                    Show = true,
                    Type = 0,
                    AxisIndex = Owner.Owner.selectedColumns[i].AxisIndex,
                    color = CreateChannelBrush(Owner.Owner.ToMediaColor(Owner.Owner.seriesPalette[i % Owner.Owner.seriesPalette.Length]))
                });
                Owner.Owner.dataRows.Add(new List<double>());
                // The chart series gets the same name and axis as the channel above, so the two
                // stay matched by name.
                Owner.Owner.chartControl.AddSeries(ColumnNames[Owner.Owner.selectedColumns[i].ColumnIndex], Owner.Owner.seriesPalette[i % Owner.Owner.seriesPalette.Length], LineShape.Line, true, Owner.Owner.selectedColumns[i].AxisIndex);
            }
        }

        internal static SolidColorBrush CreateChannelBrush(Color color)
        {
            return new SolidColorBrush(color);
        }
    }

    /// <summary>
    /// Mirrors ColumnSeriesBuilder with LabelNames, but places every series on axis 0 and leaves
    /// each channel's AxisIndex at its default.
    /// </summary>
    private sealed class ColumnSet
    {
        public string[] LabelNames;
        public MainWindow.ChartActions Owner;
        public ColumnSet()
        {
        }

        internal void BuildLabelSeries()
        {
            // LabelNames carries the same rule as ColumnNames: it needs an entry at every selected
            // ColumnIndex.
            for (int i = 0; i < Owner.Owner.selectedColumns.Count; i++)
            {
                Owner.Owner.channels.Add(new SeriesItem
                {
                    Name = LabelNames[Owner.Owner.selectedColumns[i].ColumnIndex],
                    Show = true,
                    Type = 0,
                    color = CreateLabelBrush(Owner.Owner.ToMediaColor(Owner.Owner.seriesPalette[i % Owner.Owner.seriesPalette.Length]))
                });
                Owner.Owner.dataRows.Add(new List<double>());
                Owner.Owner.chartControl.AddSeries(LabelNames[Owner.Owner.selectedColumns[i].ColumnIndex], Owner.Owner.seriesPalette[i % Owner.Owner.seriesPalette.Length], LineShape.Line, true, 0);
            }
        }

        internal static SolidColorBrush CreateLabelBrush(Color color)
        {
            return new SolidColorBrush(color);
        }
    }
}

/// <summary>
/// Bindable description of one incoming channel: a display name, a byte-order flag and a DataType.
/// Each setter passes the backing field, the value and a property-name string to SetProperty.
/// </summary>
public class DataChannel : ObservableObject
{
    private string channelName = Module.bz<string>(-1616209705);
    /// <summary>
    /// The bigending property reads and writes this field; it starts false.
    /// </summary>
    private bool isBigEnding;
    private DataType dataType;
    public string ChannelName
    {
        get
        {
            return channelName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<string>(this, ref channelName, value, GetRaisePropertyChanged(), Module.bz<string>(291894324));
        }
    }

    public bool bigending
    {
        get
        {
            return isBigEnding;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<bool>(this, ref isBigEnding, value, GetRaisePropertyChanged(), Module.bz<string>(1587422014));
        }
    }

    public DataType datatype
    {
        get
        {
            return dataType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<DataType>(this, ref dataType, value, GetRaisePropertyChanged(), Module.bw<string>(-1295999262));
        }
    }
}

/// <summary>
/// Groups DataChannel entries with an ordering flag and a raw byte buffer. Channels is a public
/// ObservableCollection field, so adding or removing an entry raises CollectionChanged, but
/// replacing the field itself notifies nobody.
/// </summary>
public class CurveGroup : ObservableObject
{
    public System.Collections.ObjectModel.ObservableCollection<DataChannel> Channels = new System.Collections.ObjectModel.ObservableCollection<DataChannel>();
    /// <summary>
    /// Starts true; it changes only through the CurveOrderByChannel setter.
    /// </summary>
    private bool curveOrderByChannel = true;
    /// <summary>
    /// Starts as an empty array, not null, so Length can be read before any data arrives.
    /// </summary>
    private byte[] hexByteData = new byte[0];
    public bool CurveOrderByChannel
    {
        get
        {
            return curveOrderByChannel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<bool>(this, ref curveOrderByChannel, value, GetRaisePropertyChanged(), Module.bz<string>(974845675));
        }
    }

    public byte[] HexByteData
    {
        get
        {
            return hexByteData;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<byte[]>(this, ref hexByteData, value, GetRaisePropertyChanged(), Module.bw<string>(1760322635));
        }
    }
}

/// <summary>
/// The per-series entry the chart builders add to MainWindow.channels. color holds the Brush built
/// from the palette, and AxisIndex stays 0 unless a builder sets it.
/// </summary>
public class SeriesItem : ObservableObject
{
    private string name;
    private bool show;
    private int type;
    private Brush brush;
    private int axisIndex;
    public string Name
    {
        get
        {
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<string>(this, ref name, value, GetRaisePropertyChanged(), Module.ca<string>(-839661881));
        }
    }

    public bool Show
    {
        get
        {
            return show;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<bool>(this, ref show, value, GetRaisePropertyChanged(), Module.bw<string>(57672575));
        }
    }

    public int Type
    {
        get
        {
            return type;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<int>(this, ref type, value, GetRaisePropertyChanged(), Module.bv<string>(1262987294));
        }
    }

    public Brush color
    {
        get
        {
            return brush;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<Brush>(this, ref brush, value, GetRaisePropertyChanged(), Module.bw<string>(-1644977485));
        }
    }

    public int AxisIndex
    {
        get
        {
            return axisIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<int>(this, ref axisIndex, value, GetRaisePropertyChanged(), Module.ca<string>(-25967516));
        }
    }
}

/// <summary>
/// Bindable choice of a data column and an index column, each with a check flag, plus the axis
/// number for the data column.
/// </summary>
public class ColumnMapping : ObservableObject
{
    private string dataColumn;
    private bool dataColumnCheck;
    private int dataColumnAxisNum;
    private string indexColumn;
    private bool indexColumnCheck;
    public string DataColumn
    {
        get
        {
            return dataColumn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<string>(this, ref dataColumn, value, GetRaisePropertyChanged(), Module.bz<string>(-1961151842));
        }
    }

    public bool DataColumnCheck
    {
        get
        {
            return dataColumnCheck;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<bool>(this, ref dataColumnCheck, value, GetRaisePropertyChanged(), Module.bx<string>(-53908587));
        }
    }

    public int DataColumnAxisNum
    {
        get
        {
            return dataColumnAxisNum;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            // Negative axis numbers are clamped, so setting -2 stores 0; there is no upper bound.
            if (value < 0)
                value = 0;
            PropertyChangedExtensions.SetProperty<int>(this, ref dataColumnAxisNum, value, GetRaisePropertyChanged(), Module.bz<string>(629903538));
        }
    }

    public string IndexColumn
    {
        get
        {
            return indexColumn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<string>(this, ref indexColumn, value, GetRaisePropertyChanged(), Module.ca<string>(1111186518));
        }
    }

    public bool IndexColumnCheck
    {
        get
        {
            return indexColumnCheck;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] set
        {
            PropertyChangedExtensions.SetProperty<bool>(this, ref indexColumnCheck, value, GetRaisePropertyChanged(), Module.bv<string>(-959059179));
        }
    }
}
