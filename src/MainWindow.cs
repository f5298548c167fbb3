/*
 * Handlers for the main chart window that keep the channel list (channels, one SeriesItem per
 * series) and chartControl.SeriesList in step, matching entries by position. Channel visibility,
 * line style, colour and axis assignment are changed on both sides together, and most changes end
 * by refitting the axes when the AutoAdapt option is on. Files arrive through the open dialog,
 * drag and drop or LoadFile. LoadFile clears the chart and hands the import to a ChartActions
 * object on a new thread. TryParseValue turns one text value into a double, either as decimal or
 * as hexadecimal of a chosen width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

public partial class MainWindow : Window
{
	private void OnListItemClick(object sender, RoutedEventArgs e)
	{
		ListViewItem listViewItem = (ListViewItem)sender;
		// Clicking an unselected item selects it, but clicking a selected item never deselects it.
		if (!IsListItemSelected(listViewItem))
		{
			SetListItemSelected(listViewItem, true);
		}
	}

	private void OnRefreshRequested(object sender, EventArgs e)
	{
		// The reset delegate is created once and cached in ActionCache.Handler, then queued on the
		// window's dispatcher without waiting for it to run.
		BeginInvokeOnDispatcher(GetDispatcher(this), ActionCache.Handler ?? (ActionCache.Handler = new Action(ActionCache.Instance.Reset)), Array.Empty<object>());
	}

	private System.Windows.Media.Color ToMediaColor(Color color)
	{
		return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
	}

	private void OnChannelCheckChanged(object sender, RoutedEventArgs e)
	{
		CheckBox checkBox = sender as CheckBox;
		SeriesItem seriesItem = (SeriesItem)GetDataContext(checkBox);
		// In one-at-a-time mode, checking a channel hides every other channel. Unchecking a
		// channel leaves the others as they are.
		if (this.isSingleVisible && GetIsChecked(checkBox) == true)
		{
			for (int i = 0; i < this.channels.Count; i++)
			{
				if (i != this.channels.IndexOf(seriesItem))
				{
					this.channels[i].Show = false;
					this.chartControl.SetSeriesVisible(i, false);
				}
			}
		}
		this.chartControl.SetSeriesVisible(this.channels.IndexOf(seriesItem), GetIsChecked(checkBox) == true);
		this.ApplyAutoAdapt();
	}

	private void OnStyleSelectionChanged(object sender, RoutedEventArgs e)
	{
		ComboBox comboBox = sender as ComboBox;
		SeriesItem seriesItem = (SeriesItem)GetDataContext(comboBox);
		// Only selected indices 0 and 1 are cast to LineShape. Any other index, including -1 for
		// no selection, is ignored.
		if (GetSelectedIndex(comboBox) >= 0 && GetSelectedIndex(comboBox) <= 1)
		{
			this.chartControl.SetSeriesStyle(this.channels.IndexOf(seriesItem), (LineShape)GetSelectedIndex(comboBox));
		}
	}

	private void OnStepModeToggled(object sender, RoutedEventArgs e)
	{
		ToggleButton toggleButton = sender as ToggleButton;
		SeriesItem seriesItem = (SeriesItem)GetDataContext(toggleButton);
		bool? isChecked = GetIsChecked(toggleButton);
		if (isChecked == true)
		{
			this.chartControl.SetSeriesStyle(this.channels.IndexOf(seriesItem), LineShape.Stairs);
		}
		else
		{
			this.chartControl.SetSeriesStyle(this.channels.IndexOf(seriesItem), LineShape.Line);
		}
	}

	private void OnPickColor(object sender, RoutedEventArgs e)
	{
		SeriesItem seriesItem = (SeriesItem)GetDataContext(sender as Button);
		System.Windows.Forms.ColorDialog colorDialog = CreateColorDialog();
		if (ShowDialogResult(colorDialog) == System.Windows.Forms.DialogResult.OK)
		{
			// The dialog colour goes through a SolidBrush and is rebuilt as a WPF brush, so the
			// chart series and the list item's swatch get the same ARGB values.
			SolidBrush solidBrush = CreateSolidBrush(GetDialogColor(colorDialog));
			Color color = GetBrushColor(solidBrush);
			this.chartControl.SetSeriesColor(this.channels.IndexOf(seriesItem), Color.FromArgb(color.A, color.R, color.G, color.B));
			seriesItem.color = CreateSolidColorBrush(System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B));
		}
	}

	private void ApplyAutoAdapt()
	{
		// Used after every visibility change so the axis limits follow the series still shown.
		// With AutoAdapt off, the current limits are kept.
		if (this.Options.AutoAdapt)
		{
			this.chartControl.ResetAxisLimits();
			this.chartControl.FitAxes();
		}
	}

	private void OnShowSelectedClick(object sender, RoutedEventArgs e)
	{
		foreach (SeriesItem seriesItem in GetSelectedItems(this.ChannelList))
		{
			this.chartControl.SetSeriesVisible(this.channels.IndexOf(seriesItem), true);
			seriesItem.Show = true;
		}
		this.ApplyAutoAdapt();
	}

	private void OnHideSelectedClick(object sender, RoutedEventArgs e)
	{
		foreach (SeriesItem seriesItem in GetSelectedItems(this.ChannelList))
		{
			this.chartControl.SetSeriesVisible(this.channels.IndexOf(seriesItem), false);
			seriesItem.Show = false;
		}
		this.ApplyAutoAdapt();
	}

	private void OnShowAllClick(object sender, RoutedEventArgs e)
	{
		// Showing everything ends one-at-a-time mode and unchecks its menu item, so a later check
		// change no longer hides the other channels.
		this.isSingleVisible = false;
		SetMenuItemChecked(this.OneAtATimeMenuItem, false);
		for (int i = 0; i < this.chartControl.SeriesList.Count; i++)
		{
			this.chartControl.SetSeriesVisible(i, true);
			this.channels[i].Show = true;
		}
		this.ApplyAutoAdapt();
	}

	/// <summary>
	/// Does not call ApplyAutoAdapt; callers that need a refit do it themselves.
	/// </summary>
	private void HideAllChannels(object sender, RoutedEventArgs e)
	{
		for (int i = 0; i < this.chartControl.SeriesList.Count; i++)
		{
			this.chartControl.SetSeriesVisible(i, false);
			this.channels[i].Show = false;
		}
	}

	private void OnOneAtATimeToggled(object sender, RoutedEventArgs e)
	{
		MenuItem menuItem = sender as MenuItem;
		this.isSingleVisible = IsMenuItemChecked(menuItem);
		// Shows only the first channel, when there is one.
		if (this.isSingleVisible)
		{
			this.HideAllChannels(null, null);
			if (this.channels.Count > 0)
			{
				this.chartControl.SetSeriesVisible(0, true);
				this.channels[0].Show = true;
			}
		}
		else
		{
			for (int i = 0; i < this.chartControl.SeriesList.Count; i++)
			{
				this.chartControl.SetSeriesVisible(i, true);
				this.channels[i].Show = true;
			}
		}
		this.ApplyAutoAdapt();
	}

	/// <summary>
	/// Unselected channels keep their relative axis order but are packed into 0..n-1, and the
	/// selected channels share a new axis n. Example: unselected axes {5, 0, 2} sort to [0, 2, 5],
	/// so axis 2 becomes 1; the selected channels get axis 3 and ChannelCount becomes 4.
	/// </summary>
	private void ReindexAxes(object sender, RoutedEventArgs e)
	{
		List<int> axisIndices = new List<int>();
		for (int i = 0; i < this.channels.Count; i++)
		{
			if (!ListContains(GetSelectedItems(this.ChannelList), this.channels[i]) && !axisIndices.Contains(this.channels[i].AxisIndex))
			{
				axisIndices.Add(this.channels[i].AxisIndex);
			}
		}
		axisIndices.Sort();
		for (int j = 0; j < this.channels.Count; j++)
		{
			int index = axisIndices.IndexOf(this.channels[j].AxisIndex);
			// A selected channel whose old axis is used by no unselected channel gets -1 here. It
			// is set to 0 only until the loop below overwrites it.
			if (index < 0)
			{
				index = 0;
			}
			this.channels[j].AxisIndex = index;
		}
		foreach (SeriesItem seriesItem in GetSelectedItems(this.ChannelList))
		{
			seriesItem.AxisIndex = axisIndices.Count;
		}
		this.chartControl.ChannelCount = axisIndices.Count + 1;
		for (int k = 0; k < this.chartControl.SeriesList.Count; k++)
		{
			// The series axis (AxisIndex) mirrors each channel's AxisIndex, so channels and SeriesList
			// must have the same order and length.
			this.chartControl.SeriesList[k].AxisIndex = this.channels[k].AxisIndex;
		}
		this.chartControl.ResetAxisLimits();
		this.chartControl.FitAxes();
	}

	private void ResetAxisIndices(object sender, RoutedEventArgs e)
	{
		// With no series, ChannelCount is left unchanged rather than set to zero.
		if (this.chartControl.SeriesList.Count == 0)
		{
			return;
		}
		// Gives every series its own axis, numbered by its position.
		this.chartControl.ChannelCount = this.chartControl.SeriesList.Count;
		for (int i = 0; i < this.chartControl.SeriesList.Count; i++)
		{
			this.chartControl.SeriesList[i].AxisIndex = i;
			this.channels[i].AxisIndex = i;
		}
		this.chartControl.ResetAxisLimits();
		this.chartControl.FitAxes();
	}

	private void ClearAxisIndices(object sender, RoutedEventArgs e)
	{
		// Puts every series on the single axis 0.
		for (int i = 0; i < this.chartControl.SeriesList.Count; i++)
		{
			this.chartControl.SeriesList[i].AxisIndex = 0;
			this.channels[i].AxisIndex = 0;
		}
		this.chartControl.ChannelCount = 1;
		this.chartControl.ResetAxisLimits();
		this.chartControl.FitAxes();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnOpenFileClick(object sender, RoutedEventArgs e)
	{
		// The stored rows and labels are cleared before the dialog opens, so they are empty even
		// when the dialog is cancelled.
		this.dataRows.Clear();
		this.rowLabels.Clear();
		this.openFileDialog = CreateOpenFileDialog();
		SetFileFilter(this.openFileDialog, Module.ca<string>(1079537811));
		if (ShowDialogResult(this.openFileDialog) == System.Windows.Forms.DialogResult.OK)
		{
			this.LoadFile(GetFileName(this.openFileDialog), false);
		}
	}

	private void OnNewClick(object sender, RoutedEventArgs e)
	{
		this.dataRows.Clear();
		// IsOpen is switched off and then on again, and the view and scales are reset, before the
		// channel list is emptied.
		this.chartControl.IsOpen = false;
		this.chartControl.IsOpen = true;
		this.chartControl.ResetView();
		this.chartControl.ResetScales();
		this.chartControl.ChannelCount = 1;
		this.channels.Clear();
		// The title is cleared through a synchronous dispatcher call, so this method returns only
		// after the title has been cleared.
		InvokeOnDispatcher(GetDispatcher(this), new Action(ClearTitle));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void LoadFile(string fileName, bool isPasted = false)
	{
		// ChartActions carries the file name, the owning window and the pasted flag to the import,
		// which runs on its own thread.
		ChartActions chartActions = new ChartActions();
		chartActions.FileName = fileName;
		chartActions.Owner = this;
		chartActions.IsPasted = isPasted;
		// In real-time curve mode, nothing is loaded; only the loading window is closed.
		if (this.Options.IsRealTimeCurve)
		{
			CloseLoadingWindow();
			return;
		}
		string extension = GetFileExtension(chartActions.FileName);
		// Only the two accepted extensions or a file with no extension get through. Anything else
		// closes the loading window and shows a message.
		if (IsNotEqual(extension, Module.bw<string>(11532611)) && IsNotEqual(extension, Module.bv<string>(-1468319318)) && IsNotEqual(extension, ""))
		{
			CloseLoadingWindow();
			ShowMessage(Module.bx<string>(-616566607));
			return;
		}
		// The chart is cleared before the loading window appears and the import thread starts, so
		// the import writes into empty state.
		this.OnNewClick(this, null);
		ShowLoadingWindow();
		StartThread(CreateThread(new ThreadStart(chartActions.Import)));
	}

	private bool TryParseValue(string text, ref double value)
	{
		// In hex mode, HexModeType chooses the integer width and sign used to read the text in
		// base 16.
		if (this.Options.HexMode)
		{
			try
			{
				switch (this.Options.HexModeType)
				{
				case EvnoVan.HexType.UInt8:
					value = ToByte(text, 16);
					break;
				case EvnoVan.HexType.Int8:
					value = ToSByte(text, 16);
					break;
				case EvnoVan.HexType.UInt16:
					value = ToUInt16(text, 16);
					break;
				case EvnoVan.HexType.Int16:
					value = ToInt16(text, 16);
					break;
				case EvnoVan.HexType.UInt32:
					value = ToUInt32(text, 16);
					break;
				case EvnoVan.HexType.Int32:
					value = ToInt32(text, 16);
					break;
				// Float and Double read the text as an unsigned integer and turn its bytes into a
				// floating-point value, so the hex digits are a bit pattern, not a number.
				case EvnoVan.HexType.Float:
				{
					byte[] floatBytes = GetUIntBytes(ToUInt32(text, 16));
					value = ToSingle(floatBytes, 0);
					break;
				}
				case EvnoVan.HexType.Double:
				{
					byte[] doubleBytes = GetULongBytes(ToUInt64(text, 16));
					value = ToDouble(doubleBytes, 0);
					break;
				}
				// An unknown hex type fails, just like text that cannot be parsed.
				default:
					return false;
				}
			}
			catch
			{
				return false;
			}
			return true;
		}
		// Outside hex mode, the text is read as a decimal double. Any exception becomes a false
		// result, and value is then left unchanged.
		try
		{
			value = ParseDouble(text);
		}
		catch
		{
			return false;
		}
		return true;
	}

	private void OnFileDrop(object sender, DragEventArgs e)
	{
		// Only the first dropped file is loaded; the rest are ignored.
		string fileName = ToText(GetArrayValue((Array)GetDataFormat(GetDragData(e), DataFormats.FileDrop), 0));
		this.LoadFile(fileName, false);
	}
}
