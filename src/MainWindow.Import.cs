/*
 * Loads a comma- or tab-separated text file into the main window's chart in one of three ways,
 * chosen by the owner's options. The first way makes one curve from every number in the file. The
 * second uses columns picked in the user's column settings. The third detects the columns from the
 * first two lines. Each column path fills Owner.dataRows (one list per plotted column, in
 * selectedColumns order) and, when a label column is in use, Owner.rowLabels, then hands them to
 * chartControl and runs series setup and the caption through the owner's dispatcher. Every exit,
 * including errors, goes through the local CloseAll and then the finally block, which fits the
 * chart, pauses and closes the loading window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using EvnoVan;

public partial class MainWindow : Window
{
    private sealed partial class ChartActions
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Import()
        {
            // Both start as null so CloseAll can tell which of them were opened before an early
            // exit or an exception.
            FileStream fileStream = null;
            StreamReader sr = null;

            // Shared cleanup for every exit: it empties the owner's row and label lists, then
            // closes and disposes the stream and the reader. Because the lists are cleared here,
            // each successful path hands them to the chart before calling it.
            void CloseAll()
            {
                Owner.dataRows.Clear();
                Owner.rowLabels.Clear();
                // An exception may end the import before the file or the reader is open.
                if (fileStream != null)
                {
                    CloseStream(fileStream);
                    DisposeStream(fileStream);
                }
                if (sr != null)
                {
                    CloseReader(sr);
                    DisposeReader(sr);
                }
            }

            try
            {
                // FileShare.ReadWrite lets the file be opened while another process still has it
                // open for writing.
                fileStream = OpenFile(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                // The encoding is detected from the file by name, apart from the stream opened
                // above, and the reader decodes with it.
                Encoding enc = EncodingDetector.DetectFileEncoding(FileName);
                sr = CreateReader(fileStream, enc);
                string str = "";
                // Commas and tabs both split cells, so a file may mix them on one line.
                char[] delimiters = new[] { ',', '\t' };
                // Counts unparsable tokens across the whole file in single-curve mode; it is never
                // reset per line.
                int invalidCount = 0;
                // It holds the 1-based line of the row being parsed and is used only to build
                // error messages.
                int lineNumber = 1; // 行番号カウント用の変数
                // Shared parse target in automatic mode; each TryParseValue call overwrites it.
                double value = 0d;

                // Single-curve mode: every numeric token on every line, read left to right,
                // becomes the next point of one series, and no column is used as the X axis.
                if (Owner.Options.OneCurveMode)
                {
                    Owner.chartControl.UseInputAsXAxis = false;
                    Owner.dataRows.Add(new List<double>());

                    while ((str = ReadLineFrom(sr)) != null)
                    {
                        // A line containing this marker text ends the data; that line and
                        // everything after it are ignored.
                        if (ContainsText(str, Module.bv<string>(1634974597)))
                        {
                            break;
                        }

                        string[] tokens = SplitText(str, delimiters, StringSplitOptions.RemoveEmptyEntries); // この一行をデータ定義文字で細分化する。
                        for (int i = 0; i < tokens.Length; i++)
                        {
                            string token = tokens[i];
                            double tokenValue = 0d;
                            // Valid numbers are appended to the only row list, so the lines "1,2"
                            // and "3" give the points 1, 2, 3.
                            if (Owner.TryParseValue(token, ref tokenValue))
                            {
                                Owner.dataRows[0].Add(tokenValue);
                                continue;
                            }

                            // Text that does not parse is skipped, but the 101st such token in the
                            // file aborts the import with a message.
                            invalidCount++;
                            if (invalidCount > 100)
                            {
                                ShowMessage(Module.bz<string>(2052315406));
                                CloseAll();
                                return;
                            }
                        }
                    }

                    // Series are added only when at least one number was read; otherwise a message
                    // is shown and nothing is plotted.
                    if (Owner.dataRows[0].Count != 0)
                    {
                        // Series creation runs on the dispatcher before the caption is set.
                        InvokeOnDispatcher(GetDispatcher(Owner), AddFirstSeries);
                        InvokeOnDispatcher(GetDispatcher(Owner), SetCaption);
                    }
                    else
                    {
                        ShowMessage(Module.bw<string>(751730112));
                    }

                    CloseAll();
                    return;
                }

                // The column modes start with no label column (-1) and an empty selection;
                // selectedColumns then maps each plotted series, by position, to a file column and
                // an axis.
                Owner.selectedColumnIndex = -1;
                Owner.selectedColumns = new List<DataColStruct>();

                // Manual mode: the user's per-column settings in Owner.columns choose the label
                // column and the data columns with their axes.
                if (Owner.Options.ManualAssign)
                {
                    var builder = new ColumnSeriesBuilder();
                    builder.Owner = this;
                    bool firstRowIsName = Owner.Options.isFirstRow2Nmae;

                    if ((str = ReadLineFrom(sr)) == null) // 先頭行を横取りし、またその時点で他の行があるかを確認
                    {
                        ShowMessage(Module.bv<string>(433423871));
                        CloseAll();
                        return;
                    }

                    // The first line's cell count is taken as the file's width for the settings
                    // check below; an empty line or one holding only delimiters gives zero cells
                    // and aborts.
                    builder.ColumnNames = SplitText(str, delimiters, StringSplitOptions.RemoveEmptyEntries);
                    if (builder.ColumnNames.Length == 0)
                    {
                        ShowMessage(Module.bw<string>(-61252772));
                        CloseAll();
                        return;
                    }

                    int columnCount = builder.ColumnNames.Length;
                    double xValue = 0d;

                    // Settings are scanned in column order. A checked index column becomes the
                    // label column, a later one replacing an earlier one, and each checked data
                    // column is added with its axis number. The two checks are independent, so one
                    // column can be both. Either kind lying beyond the first line's width aborts.
                    for (int ic = 0; ic < Owner.columns.Count; ic++)
                    {
                        if (Owner.columns[ic].IndexColumnCheck)
                        {
                            Owner.selectedColumnIndex = ic;
                            if (ic >= columnCount)
                            {
                                ShowMessage(Module.bv<string>(-1506175054));
                                CloseAll();
                                return;
                            }
                        }

                        if (!Owner.columns[ic].DataColumnCheck)
                        {
                            continue;
                        }

                        // Columns are added in ascending index order, which the row-width check in
                        // the data loop relies on.
                        Owner.selectedColumns.Add(new DataColStruct
                        {
                            ColumnIndex = ic,
                            AxisIndex = Owner.columns[ic].DataColumnAxisNum
                        });
                        if (ic >= columnCount)
                        {
                            ShowMessage(Module.ca<string>(1943961944));
                            CloseAll();
                            return;
                        }
                    }

                    if (Owner.selectedColumns.Count == 0)
                    {
                        ShowMessage(Module.bx<string>(2103774161));
                        CloseAll();
                        return;
                    }

                    // The chart's UseInputAsXAxis flag follows whether a label column was chosen.
                    Owner.chartControl.UseInputAsXAxis = Owner.selectedColumnIndex >= 0;

                    // Distinct axis numbers set the chart's channel count; for example, axes 1, 1,
                    // 2 give ChannelCount 2.
                    var axes = new List<int>();
                    for (int ic = 0; ic < Owner.selectedColumns.Count; ic++)
                    {
                        if (!axes.Contains(Owner.selectedColumns[ic].AxisIndex))
                        {
                            axes.Add(Owner.selectedColumns[ic].AxisIndex);
                        }
                    }

                    if (axes.Count != 0)
                    {
                        Owner.chartControl.ChannelCount = axes.Count;
                    }

                    if (firstRowIsName) // １行目（先頭行）を、プロット系列の名称として扱うように設定されている場合
                    {
                        InvokeOnDispatcher(GetDispatcher(Owner), builder.BuildSeriesFromColumns);
                    }
                    else
                    {
                        InvokeOnDispatcher(GetDispatcher(Owner), BuildSeries);
                        for (int ic = 0; ic < Owner.selectedColumns.Count; ic++)
                        {
                            if (!Owner.TryParseValue(builder.ColumnNames[Owner.selectedColumns[ic].ColumnIndex], ref xValue))
                            {
                                ShowMessage(ConcatThree(Module.bw<string>(-989262094), lineNumber.ToString(), Module.ca<string>(-1366040622)));
                                InvokeOnDispatcher(GetDispatcher(Owner), ClearAndReset);
                                CloseAll();
                                return;
                            }

                            // dataRows is indexed by position in selectedColumns, not by file
                            // column: with data columns 2 and 5, column 5's values go to
                            // dataRows[1].
                            Owner.dataRows[ic].Add(xValue);
                        }

                        if (Owner.selectedColumnIndex >= 0)
                        {
                            // Labels and data rows are kept the same length, one label per parsed
                            // row.
                            Owner.rowLabels.Add(builder.ColumnNames[Owner.selectedColumnIndex]);
                        }
                    }

                    lineNumber++;

                    // データ部分
                    while ((str = ReadLineFrom(sr)) != null)
                    {
                        if (ContainsText(str, Module.ca<string>(-1822608534)))
                        {
                            break;
                        }

                        // A blank or whitespace-only line also ends the data, so rows after a gap
                        // are not read.
                        if (AreEqual(TrimText(str), ""))
                        {
                            break;
                        }

                        // Empty cells are dropped, so "1,,3" yields two cells and the later values
                        // shift left by one column.
                        var by = SplitText(str, delimiters, StringSplitOptions.RemoveEmptyEntries); // この一行をデータ定義文字で細分化する。
                        // selectedColumns were added in ascending column order, so checking only
                        // the last entry covers every data column of this row; the label column
                        // may lie right of them and is checked on its own.
                        if (Owner.selectedColumnIndex >= by.Length || Owner.selectedColumns.Last().ColumnIndex >= by.Length)
                        {
                            ShowMessage(ConcatThree(Module.bw<string>(947339751), lineNumber.ToString(), Module.ca<string>(136771357)));
                            InvokeOnDispatcher(GetDispatcher(Owner), ClearAndRedraw);
                            CloseAll();
                            return;
                        }

                        for (int ic = 0; ic < Owner.selectedColumns.Count; ic++) // 縦軸はコントローラの設定順
                        {
                            // A cell that fails to parse aborts the whole import; the chart is
                            // cleared on the dispatcher and the message names the current line.
                            if (!Owner.TryParseValue(by[Owner.selectedColumns[ic].ColumnIndex], ref xValue))
                            {
                                ShowMessage(ConcatThree(Module.bx<string>(1454065672), lineNumber.ToString(), Module.bw<string>(-137937064)));
                                InvokeOnDispatcher(GetDispatcher(Owner), ClearChartLoop);
                                CloseAll();
                                return;
                            }

                            Owner.dataRows[ic].Add(xValue);
                        }

                        // A label is stored for each parsed row only when a label column exists.
                        if (Owner.selectedColumnIndex >= 0)
                        {
                            Owner.rowLabels.Add(by[Owner.selectedColumnIndex]);
                        }

                        lineNumber++;
                    }

                    // With no label column, the chart gets null labels instead of the empty list.
                    if (Owner.selectedColumnIndex < 0)
                    {
                        Owner.chartControl.PopulateSeries(Owner.dataRows, null);
                    }
                    else
                    {
                        Owner.chartControl.PopulateSeries(Owner.dataRows, Owner.rowLabels);
                    }

                    InvokeOnDispatcher(GetDispatcher(Owner), SetCaption);
                    CloseAll();
                    return;
                }

                var columnSet = new ColumnSet();
                columnSet.Owner = this;
                bool hasHeader = false;
                bool firstCellIsText = false;

                if ((str = ReadLineFrom(sr)) == null) // 先頭行を横取りし、またその時点で他の行があるかを確認
                {
                    ShowMessage(Module.bz<string>(-679489998));
                    CloseAll();
                    return;
                }

                columnSet.LabelNames = SplitText(str, delimiters, StringSplitOptions.RemoveEmptyEntries);

                // A second line is required because it is the sample used to detect the label
                // column.
                if ((str = ReadLineFrom(sr)) == null)
                {
                    ShowMessage(Module.ca<string>(-786914036));
                    CloseAll();
                    return;
                }

                string[] secondCells = SplitText(str, delimiters, StringSplitOptions.RemoveEmptyEntries);

                // Both lines must have the same number of cells, which also keeps every column
                // index valid for secondCells.
                if (columnSet.LabelNames.Length != secondCells.Length)
                {
                    ShowMessage(Module.bw<string>(-1142630678));
                    CloseAll();
                    return;
                }

                if (columnSet.LabelNames.Length == 0)
                {
                    ShowMessage(Module.ca<string>(299510230));
                    CloseAll();
                    return;
                }

                // If the second line's first cell is not a number, column 0 is treated as the
                // label column.
                if (!Owner.TryParseValue(secondCells[0], ref value))
                {
                    firstCellIsText = true;
                }

                for (int ic = 0; ic < columnSet.LabelNames.Length; ic++)
                {
                    if (ic == 0 && firstCellIsText)
                    {
                        continue;
                    }

                    if (!Owner.TryParseValue(columnSet.LabelNames[ic], ref value))
                    {
                        hasHeader = true;
                        break;
                    }
                }

                if (firstCellIsText)
                {
                    Owner.selectedColumnIndex = 0;
                }

                // Every remaining column becomes a data series on the first axis.
                for (int ic = firstCellIsText ? 1 : 0; ic < columnSet.LabelNames.Length; ic++)
                {
                    Owner.selectedColumns.Add(new DataColStruct
                    {
                        ColumnIndex = ic,
                        AxisIndex = 0 // 縦軸１にする
                    });
                }

                // This happens when the file has a single column that holds text.
                if (Owner.selectedColumns.Count == 0)
                {
                    ShowMessage(Module.bv<string>(17654425));
                    CloseAll();
                    return;
                }

                Owner.chartControl.UseInputAsXAxis = Owner.selectedColumnIndex >= 0;

                if (hasHeader) // １行目（先頭行）を、プロット系列の名称として扱う場合
                {
                    InvokeOnDispatcher(GetDispatcher(Owner), columnSet.BuildLabelSeries);
                    lineNumber++;

                    for (int ic = 0; ic < Owner.selectedColumns.Count; ic++)
                    {
                        if (!Owner.TryParseValue(secondCells[Owner.selectedColumns[ic].ColumnIndex], ref value))
                        {
                            ShowMessage(ConcatThree(Module.bz<string>(-1144383390), lineNumber.ToString(), Module.bw<string>(-137937064)));
                            InvokeOnDispatcher(GetDispatcher(Owner), ClearAndRepaint);
                            CloseAll();
                            return;
                        }

                        Owner.dataRows[ic].Add(value);
                    }
                }
                else
                {
                    InvokeOnDispatcher(GetDispatcher(Owner), BuildColumns);

                    for (int ic = 0; ic < Owner.selectedColumns.Count; ic++)
                    {
                        if (!Owner.TryParseValue(columnSet.LabelNames[Owner.selectedColumns[ic].ColumnIndex], ref value))
                        {
                            ShowMessage(ConcatThree(Module.ca<string>(-279616356), lineNumber.ToString(), Module.bx<string>(41301162)));
                            InvokeOnDispatcher(GetDispatcher(Owner), ClearAndReload);
                            CloseAll();
                            return;
                        }

                        Owner.dataRows[ic].Add(value);
                    }

                    // Only the first line's label is added here; the second line's label is added
                    // after this branch, in both cases.
                    if (Owner.selectedColumnIndex >= 0)
                    {
                        Owner.rowLabels.Add(columnSet.LabelNames[Owner.selectedColumnIndex]);
                    }

                    lineNumber++;

                    for (int ic = 0; ic < Owner.selectedColumns.Count; ic++)
                    {
                        if (!Owner.TryParseValue(secondCells[Owner.selectedColumns[ic].ColumnIndex], ref value))
                        {
                            ShowMessage(ConcatThree(Module.bw<string>(-989262094), lineNumber.ToString(), Module.ca<string>(-1366040622)));
                            InvokeOnDispatcher(GetDispatcher(Owner), ClearAndRebuild);
                            CloseAll();
                            return;
                        }

                        Owner.dataRows[ic].Add(value);
                    }
                }

                if (Owner.selectedColumnIndex >= 0)
                {
                    Owner.rowLabels.Add(secondCells[Owner.selectedColumnIndex]);
                }

                lineNumber++;

                // データ部分
                while ((str = ReadLineFrom(sr)) != null)
                {
                    if (ContainsText(str, Module.bx<string>(-861399454)))
                    {
                        break;
                    }

                    if (AreEqual(TrimText(str), ""))
                    {
                        break;
                    }

                    var by = SplitText(str, delimiters, StringSplitOptions.RemoveEmptyEntries); // この一行をデータ定義文字で細分化する。
                    // selectedColumns is ascending here too, so its last entry bounds every data
                    // column; the label column, when used, is column 0.
                    if (Owner.selectedColumnIndex >= by.Length || Owner.selectedColumns.Last().ColumnIndex >= by.Length)
                    {
                        ShowMessage(ConcatThree(Module.bv<string>(-2059217336), lineNumber.ToString(), Module.bw<string>(-1606635339)));
                        InvokeOnDispatcher(GetDispatcher(Owner), ClearAndResize);
                        CloseAll();
                        return;
                    }

                    for (int ic = 0; ic < Owner.selectedColumns.Count; ic++) // 縦軸はコントローラの設定順
                    {
                        if (!Owner.TryParseValue(by[Owner.selectedColumns[ic].ColumnIndex], ref value))
                        {
                            ShowMessage(ConcatThree(Module.bw<string>(-989262094), lineNumber.ToString(), Module.ca<string>(-1366040622)));
                            InvokeOnDispatcher(GetDispatcher(Owner), ClearAndRestart);
                            CloseAll();
                            return;
                        }

                        Owner.dataRows[ic].Add(value);
                    }

                    if (Owner.selectedColumnIndex >= 0)
                    {
                        Owner.rowLabels.Add(by[Owner.selectedColumnIndex]);
                    }

                    lineNumber++;
                }

                if (Owner.selectedColumnIndex < 0)
                {
                    Owner.chartControl.PopulateSeries(Owner.dataRows, null);
                }
                else
                {
                    Owner.chartControl.PopulateSeries(Owner.dataRows, Owner.rowLabels);
                }

                InvokeOnDispatcher(GetDispatcher(Owner), SetCaption);
                CloseAll();
                return;
            }
            catch (Exception er)
            {
                // Any exception, for example a file that cannot be opened, is reported by its
                // message, and the lists and file are then released.
                ShowMessage(GetExceptionMessage(er));
                CloseAll();
                return;
            }
            finally
            {
                // This block runs after every return above as well as after the catch, so the
                // chart is fitted and the loading window closed on success and on failure alike;
                // the 200 ms pause comes before the window closes.
                Owner.chartControl.FitToWidth();
                SleepFor(200);
                InvokeOnDispatcher(GetDispatcher(Owner), CloseLoadingWindow);
            }
        }
    }
}
