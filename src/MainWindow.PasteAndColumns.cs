/*
 * Loads tab-separated text pasted with Ctrl+V into the table, and keeps the column mappings and
 * chart display options in step with the window's controls. A paste clears the current table,
 * shows a loading window that disables the menu and drag-drop, and writes the clipboard text to a
 * temporary file through SaveClipboardToFile. That file is then passed to LoadFile. The column
 * handlers keep each column from being both an index and a data column, and allow only one index
 * column at a time. RenumberAxisNumbers compacts the axis numbers of the data columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

public partial class MainWindow : Window {

	/// <summary>
	/// Reuses an existing loading window, or creates one. Disabling the menu is what
	/// HandlePasteShortcut checks to ignore repeated pastes.
	/// </summary>
	private void ShowLoadingWindow() {
		if (loadingWindow == null) {
			loadingWindow = new AboutWindow();
		}
		loadingWindow.Owner = this;
		loadingWindow.Show();
		mainMenu.IsEnabled = false;
		chartGrid.AllowDrop = false;
	}

	private void CloseLoadingWindow() {
		if (loadingWindow != null) {
			loadingWindow.Close();
			// Clearing the reference makes the next ShowLoadingWindow create a fresh window,
			// because a closed WPF window cannot be shown again.
			loadingWindow = null;
		}
		mainMenu.IsEnabled = true;
		chartGrid.AllowDrop = true;
		// Returns focus to the main window once the owned loading window is gone.
		this.Activate();
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void HandlePasteShortcut(object sender, KeyEventArgs e) {
		// Handle paste for copy paste data from Excel
		if (e.KeyboardDevice.Modifiers == ModifierKeys.Control) {
			// Other Ctrl combinations return here without setting Handled, so other handlers still
			// receive them.
			if (e.Key != Key.V) {
				return;
			}

			// ShowLoadingWindow disables the menu, so Ctrl+V is ignored while a paste is still
			// loading.
			if (mainMenu.IsEnabled) {
				try {
					string folderPath = Environment.GetEnvironmentVariable("PASTE_ROOT_VARIABLE") + "PASTE_FOLDER";
					// The clipboard text goes to a fixed file name, which is overwritten on every
					// paste.
					string myFilePath = folderPath + "tabWriteTempFile.txt";

					if (!Directory.Exists(folderPath)) {
						Directory.CreateDirectory(folderPath);
					}

					// The current table is cleared first, and the menu and drag-drop stay off
					// until CloseLoadingWindow.
					OnNewClick(this, null);
					ShowLoadingWindow();

					// Call the custom function for getting excel data from clipboard
					if (SaveClipboardToFile(myFilePath)) {
						// LoadFile runs only when the clipboard held text and it was written out;
						// otherwise the table is left empty after OnNewClick.
						LoadFile(myFilePath, true);
					}

					CloseLoadingWindow();
				}
				catch {
					// A failed load still gives the menu and drag-drop back.
					CloseLoadingWindow();
					MessageBox.Show(">>> Error : Something wrong while searching for cell or string to analyze. Pleasee check your copy.");
				}
			}

			// Ctrl+V is marked handled even when it was ignored during loading, so it goes no
			// further.
			e.Handled = true;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static unsafe bool SaveClipboardToFile(string filePath) {
		try {
			// Returns false without opening the clipboard when no text in the requested format is
			// available.
			if (!IsClipboardFormatAvailable(13)) {
				return false;
			}

			// Opens the clipboard with no owner window; every later exit goes through the finally
			// block that closes it.
			if (!OpenClipboard(IntPtr.Zero)) {
				return false;
			}
		}
		catch {
			return false;
		}

		try {
			IntPtr tmpIntPt = GetClipboardData(13);
			if (tmpIntPt == IntPtr.Zero) {
				// This return and the ones after it still pass through the outer finally, so the
				// clipboard is closed.
				return false;
			}

			IntPtr tmpIntPt2 = GlobalLock(tmpIntPt);
			if (tmpIntPt2 == IntPtr.Zero) {
				return false;
			}

			try {
				try {
					// GlobalSize gives the byte size of the whole memory block, which can be
					// larger than the text in it.
					long byteLen = (long)(ulong)GlobalSize(tmpIntPt2);

					char[] buffer = new char[4096];

					// The unmanaged stream reads the locked memory in place, and is valid only
					// until GlobalUnlock runs.
					Stream stream3 = new UnmanagedMemoryStream((byte*)tmpIntPt2.ToPointer(), byteLen);

					int read;
					// FileMode.Create truncates any earlier file, and the text is written back out
					// as UTF-8.
					using (StreamWriter streamWriter = new StreamWriter(new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.None), Encoding.UTF8)) {
						// The clipboard bytes are decoded as UTF-16 text (Encoding.Unicode).
						using (StreamReader streamReader = new StreamReader(stream3, Encoding.Unicode)) {
							while (!streamReader.EndOfStream) {
								if ((read = streamReader.ReadBlock(buffer, 0, buffer.Length)) <= 0) {
									break;
								}

								// The text ends at its terminating NUL; the block may hold more
								// bytes after it, and those are dropped with it.
								int end = Array.IndexOf(buffer, '\x0000', 0, read);
								if (end >= 0) {
									streamWriter.Write(buffer, 0, end);
									break;
								}

								streamWriter.Write(buffer, 0, read);
							}
						}
					}
				}
				catch (Exception) {
					// Something wrong while reading clipboard data
					MessageBox.Show(">>> Error : Something wrong while checking value on cell. Pleasee Check your input carefully.");
					// The inner finally still unlocks the memory and the outer finally closes the
					// clipboard before false is returned.
					return false;
				}
			}
			finally {
				GlobalUnlock(tmpIntPt2);
			}
		}
		catch {
			return false;
		}
		finally {
			try {
				CloseClipboard();
			}
			catch {}
		}

		// Reached only when the whole copy completed without an exception.
		return true;
	}

	private void CheckSelectedColumns(object sender, RoutedEventArgs e) {
		foreach (ColumnMapping column in dataColumnList.SelectedItems) {
			column.DataColumnCheck = true;
		}
	}

	private void UncheckSelectedColumns(object sender, RoutedEventArgs e) {
		foreach (ColumnMapping column in dataColumnList.SelectedItems) {
			column.DataColumnCheck = false;
		}
	}

	private void OnIndexColumnChecked(object sender, RoutedEventArgs e) {
		// The checkbox Content holds the column's position in columns, so it must be numeric and
		// in range.
		int index = Convert.ToInt32(((CheckBox)sender).Content);

		for (int i = 0; i < columns.Count; i++) {
			if (i != index) {
				// Clearing every other index flag allows only one index column at a time.
				columns[i].IndexColumnCheck = false;
			}
		}

		// A column chosen as the index stops being a data column, so it cannot be both.
		columns[index].DataColumnCheck = false;

		RenumberAxisNumbers(null, null);
	}

	private void OnDataColumnChecked(object sender, RoutedEventArgs e) {
		int index = Convert.ToInt32(((CheckBox)sender).Content);
		// The reverse rule: a column checked as data loses its index flag.
		columns[index].IndexColumnCheck = false;
	}

	private void OnDataColumnUnchecked(object sender, RoutedEventArgs e) {
		int index = Convert.ToInt32(((CheckBox)sender).Content);
		// The column's axis number is reset to 0, and the renumbering below closes the gap it
		// leaves.
		columns[index].DataColumnAxisNum = 0;
		RenumberAxisNumbers(null, null);
	}

	/// <summary>
	/// Collects the distinct axis numbers of the checked data columns, sorts them, and replaces
	/// each with its rank. For example, checked columns on axes 0, 3, 3, 7 give the list [0, 3, 7]
	/// and become 0, 1, 1, 2. Unchecked columns keep their values.
	/// </summary>
	private void RenumberAxisNumbers(object sender, RoutedEventArgs e) {
		List<int> DataColumnAxisNum_list = new List<int>();
		for (int i = 0; i < columns.Count; i++) {
			if (columns[i].DataColumnCheck && !DataColumnAxisNum_list.Contains(columns[i].DataColumnAxisNum)) {
				DataColumnAxisNum_list.Add(columns[i].DataColumnAxisNum);
			}
		}
		DataColumnAxisNum_list.Sort();

		for (int i = 0; i < columns.Count; i++) {
			if (columns[i].DataColumnCheck) {
				int current_DataColumnAxisNum_readd = DataColumnAxisNum_list.IndexOf(columns[i].DataColumnAxisNum);
				// If a number is not found in the list, the column falls back to axis 0.
				if (current_DataColumnAxisNum_readd < 0) {
					current_DataColumnAxisNum_readd = 0;
				}
				columns[i].DataColumnAxisNum = current_DataColumnAxisNum_readd;
			}
		}
	}

	private void ClearIndexChecksFromMenu(object sender, RoutedEventArgs e) {
		// Menu item headers carry the column index as text; int.Parse throws if a header is not
		// numeric.
		int index = int.Parse(Convert.ToString((e.OriginalSource as MenuItem).Header));

		for (int i = 0; i < columns.Count; i++) {
			if (i != index) {
				columns[i].IndexColumnCheck = false;
			}
		}

		// Applies the same rules as OnIndexColumnChecked but does not renumber the axes.
		columns[index].DataColumnCheck = false;
	}

	private void UncheckMenuIndexItem(object sender, RoutedEventArgs e) {
		int index = int.Parse(Convert.ToString((e.OriginalSource as MenuItem).Header));
		columns[index].IndexColumnCheck = false;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void UpdateColumnSummary(object sender, PropertyChangedEventArgs e) {
		// Runs on property changes from the columns. Data-column changes refresh the status text,
		// and index-column changes refresh the index menu header.
		if (e.PropertyName == "DATA_COLUMN_PROPERTY") {
			string emptyText = "DATA_COLUMN_SUMMARY_TEXT";
			bool hasDataColumn = false;
			string summary = emptyText + "SUMMARY_SEPARATOR";

			foreach (ColumnMapping column in columns) {
				if (column.DataColumnCheck) {
					summary = summary + column.DataColumn + ",";
					hasDataColumn = true;
				}
			}

			// Removes the comma after the last name. For example, checked columns A and C give
			// "A,C" before the end text is added.
			summary = summary.TrimEnd(new char[] { ',' });
			summary = summary + "DATA_COLUMN_SUMMARY_END";

			if (!hasDataColumn) {
				// When no column is checked, the status shows only the base text, without a
				// separator or an empty list.
				statusText.Text = emptyText;
			}
			else {
				statusText.Text = summary;
			}
		}
		else if (e.PropertyName == "INDEX_COLUMN_PROPERTY") {
			string headerText = "INDEX_COLUMN_MENU_TEXT";
			string header = headerText + "SUMMARY_SEPARATOR";
			bool hasIndexColumn = false;

			foreach (ColumnMapping column in columns) {
				if (column.IndexColumnCheck) {
					// Names are joined with no separator, which relies on the single-index rule to
					// leave at most one.
					header = header + column.IndexColumn;
					hasIndexColumn = true;
				}
			}

			header = header + "INDEX_COLUMN_SUMMARY_END";

			if (hasIndexColumn) {
				indexColumnMenuItem.Header = header;
			}
			else {
				indexColumnMenuItem.Header = headerText;
			}
		}
	}

	private void HandleEnterKeyNavigation(object sender, KeyEventArgs e) {
		// Enter moves focus to the next control instead of staying in the text box.
		if (e.Key == Key.Return) {
			((TextBox)sender).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
		}
	}

	private void OnTopHeadItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowTopHead = topHeadMenuItem.IsChecked;
	}

	private void OnYLabelsItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowYLabels = yLabelsMenuItem.IsChecked;
	}

	private void OnLeftHeadItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowLeftHead = leftHeadMenuItem.IsChecked;
	}

	private void OnBottomHeadItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowBottomHead = bottomHeadMenuItem.IsChecked;
	}

	private void OnXLabelsItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowXLabels = xLabelsMenuItem.IsChecked;
	}

	private void OnScrollBarItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowHorizontalScrollBar = scrollBarMenuItem.IsChecked;
	}

	private void OnGridItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowGrid = gridMenuItem.IsChecked;
	}

	private void OnPanItemClick(object sender, RoutedEventArgs e) {
		// One menu item toggles panning on both axes together; zoom below works the same way.
		chartControl.AllowHorizontalPan = panMenuItem.IsChecked;
		chartControl.AllowVerticalPan = panMenuItem.IsChecked;
	}

	private void OnZoomItemClick(object sender, RoutedEventArgs e) {
		chartControl.AllowHorizontalZoom = zoomMenuItem.IsChecked;
		chartControl.AllowVerticalZoom = zoomMenuItem.IsChecked;
	}

	private void OnRightClickCutItemClick(object sender, RoutedEventArgs e) {
		chartControl.AllowRightClickCut = rightClickCutMenuItem.IsChecked;
	}

	private void OnValuesOnHoverItemClick(object sender, RoutedEventArgs e) {
		chartControl.ShowValuesOnHover = valuesOnHoverMenuItem.IsChecked;
	}
}
