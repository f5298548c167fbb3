using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

public partial class ChartControl : Control
{
	/// <summary>
	/// Validates one batch, with one value list per series and optional labels, and returns "" on
	/// success or an "Error n" code. When the chart is open it appends the batch to each series'
	/// Samples and to Labels and widens each series' Maximum and Minimum. With LabelStep 1 the
	/// values become Points one for one; otherwise whole groups of 2 * LabelStep pending samples
	/// are reduced to two points each.
	/// </summary>
	public string PopulateSeries(List<List<double>> values, List<string> labels = null)
	{
		// Keeping syncLock in a local makes the finally block exit the same object that was
		// entered.
		object lockObject = syncLock;
		bool syncLockTaken = false;
		bool lockTaken = false;
		try
		{
			// syncLock first, then this, as in the reset methods: clearing or rebuilding the
			// series below takes syncLock.
			EnterLock(lockObject, ref syncLockTaken);
			EnterLock(this, ref lockTaken);
			// The checks run in order and the first failure returns before any lock-protected
			// state is changed.
			if (values.Count == 0)
			{
				return "Error 1";
			}
			if (values[0].Count == 0)
			{
				return "Error 2";
			}
			if (values.Count != SeriesList.Count)
			{
				return "Error 3";
			}
			int count = values[0].Count;
			foreach (List<double> list in values)
			{
				if (list.Count != count)
				{
					return "Error 4";
				}
			}
			// Summing as long avoids int overflow when the existing count is near int.MaxValue.
			if ((long)SeriesList[0].Samples.Count + (long)count >= int.MaxValue)
			{
				return "Error 5";
			}
			if (labels == null)
			{
				// Null labels keep Labels the same length as Samples.
				labels = new string[count].ToList();
			}
			else if (labels.Count != count)
			{
				return "Error 6";
			}
			// A closed chart still validates the batch and reports success, but stores nothing.
			if (!isOpen)
			{
				return "";
			}
			if (limitDataCache && sampleCount >= MaxCacheSize)
			{
				ClearSamples();
			}
			int seriesCount = SeriesList.Count;
			// On the first batch the ranges come from this batch alone; later batches only widen
			// the stored range.
			if (sampleCount == 0L)
			{
				for (int i = 0; i < SeriesList.Count; i++)
				{
					SeriesList[i].Maximum = MaxOfValues(values[i]);
					SeriesList[i].Minimum = MinOfValues(values[i]);
				}
			}
			else
			{
				for (int i = 0; i < SeriesList.Count; i++)
				{
					if (SeriesList[i].Maximum < MaxOfValues(values[i]))
					{
						SeriesList[i].Maximum = MaxOfValues(values[i]);
					}
					if (SeriesList[i].Minimum > MinOfValues(values[i]))
					{
						SeriesList[i].Minimum = MinOfValues(values[i]);
					}
				}
			}
			// This runs after the ranges are updated, so the axes fit the new bounds.
			if (autoFitY)
			{
				FitAxesToData();
			}
			try
			{
				for (int i = 0; i < seriesCount; i++)
				{
					SeriesList[i].Samples.AddRange(values[i]);
				}
				Labels.AddRange(labels);
			}
			catch (Exception)
			{
				// Any failure while appending discards all samples rather than leaving series of
				// unequal length.
				ClearSamples();
				return "Error 7";
			}
			// Every series received the same count, so series 0 gives the shared length.
			sampleCount = SeriesList[0].Samples.Count;
			if (LabelStep == 1)
			{
				if (autoFitX)
				{
					// With autoFitX the layout is recalculated instead of appending points here.
					RecalculateLayout(false);
				}
				else
				{
					try
					{
						for (int i = 0; i < seriesCount; i++)
						{
							SeriesList[i].Points.AddRange(values[i]);
						}
					}
					catch (Exception)
					{
						ClearSamples();
						return "Error 8";
					}
					ItemCount = SeriesList[0].Points.Count;
					// E.g. ItemCount 5 with ItemInterval 3 gives ScrollMaximum 13.
					ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;
					// The offset moves by the number of points just added.
					UpdateScrollOffset(count);
				}
			}
			else
			{
				// Each group of step samples yields two points, e.g. LabelStep 3 turns 6 samples
				// into 2 points.
				int step = 2 * LabelStep;
				try
				{
					for (int i = 0; i < seriesCount; i++)
					{
						SeriesList[i].PendingSamples.AddRange(values[i]);
					}
				}
				catch (Exception)
				{
					ClearSamples();
					return "Error 9";
				}
				int pending = SeriesList[0].PendingSamples.Count;
				double max = 0d;
				double min = 0d;
				int maxIndex = 0;
				int minIndex = 0;
				// With fewer than step samples pending, no points are added and the samples wait
				// for later batches.
				if (pending >= step)
				{
					// Only whole groups are reduced, e.g. pending 14, step 6 gives consumed 12;
					// the last 2 points stay in PendingSamples for the next batch.
					int consumed = step * (pending / step);
					// If the new points would overflow ContentWidth, the layout is recalculated
					// and the pending samples are left in place by this method.
					if (autoFitX && (int)(ScrollMaximum + 2 * (pending / step)) > ContentWidth)
					{
						RecalculateLayout(false);
					}
					else
					{
						for (int s = 0; s < seriesCount; s++)
						{
							for (int k = 0; k < SeriesList[s].PendingSamples.Count; k++)
							{
								double value = SeriesList[s].PendingSamples[k];
								// Each group restarts at its first value. E.g. group 5, 1, 9, 3
								// gives min 1 at k 1 and max 9 at k 2.
								if (k % step == 0)
								{
									max = value;
									min = value;
									maxIndex = 0;
									minIndex = 0;
								}
								else
								{
									if (max < value)
									{
										max = value;
										maxIndex = k;
									}
									if (min > value)
									{
										min = value;
										minIndex = k;
									}
								}
								// At a group's last value the pair is added in the order the
								// extremes occurred, so 5, 1, 9, 3 adds 1 then 9; the partial tail
								// never reaches this point.
								if ((k + 1) % step == 0)
								{
									if (maxIndex <= minIndex)
									{
										SeriesList[s].Points.Add(max);
										SeriesList[s].Points.Add(min);
									}
									else
									{
										SeriesList[s].Points.Add(min);
										SeriesList[s].Points.Add(max);
									}
								}
							}
							// consumed comes from series 0, which is valid because every series
							// has the same pending length.
							SeriesList[s].PendingSamples.RemoveRange(0, consumed);
						}
					}
					ItemCount = SeriesList[0].Points.Count;
					ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;
					// Two points were added per whole group.
					UpdateScrollOffset(2 * (pending / step));
				}
			}
			// This counts every accepted value per series, including values still pending.
			processedCount += (ulong)count;
			ArrangeItems(true);
			return "";
		}
		finally
		{
			// Locks are released in the reverse order of entry, and only if they were taken.
			if (lockTaken)
			{
				ExitLock(this);
			}
			if (syncLockTaken)
			{
				ExitLock(lockObject);
			}
		}
	}

	/// <summary>
	/// Handlers are added and removed without a lock: each attempt builds a new delegate and swaps
	/// it in only if the field still holds the value that was read.
	/// </summary>
	public event RowMovedHandler SelectionChanged
	{
		add
		{
			RowMovedHandler current = selectionChangedHandlers;
			RowMovedHandler previous;
			do
			{
				previous = current;
				RowMovedHandler combined = (RowMovedHandler)CombineDelegates(previous, value);
				current = Interlocked.CompareExchange(ref selectionChangedHandlers, combined, previous);
			}
			while (!ReferenceEquals(current, previous));
		}
		remove
		{
			RowMovedHandler current = selectionChangedHandlers;
			RowMovedHandler previous;
			do
			{
				previous = current;
				RowMovedHandler remaining = (RowMovedHandler)RemoveDelegate(previous, value);
				current = Interlocked.CompareExchange(ref selectionChangedHandlers, remaining, previous);
			}
			while (!ReferenceEquals(current, previous));
		}
	}

	public void RaiseSelectionChanged(int first, int second)
	{
		// Reading the field once means a concurrent remove cannot null it between the check and
		// the call.
		RowMovedHandler handlers = selectionChangedHandlers;
		if (handlers != null)
		{
			handlers(this, first, second);
		}
	}

	private bool IsPowerOfTwo(int value)
	{
		// True when the base-2 logarithm has no fractional part, e.g. 8 gives 3 while 6 gives
		// about 2.58.
		return LogarithmOf(value, 2d) % 1d == 0d;
	}

	/// <summary>
	/// Returns the power of two, not the exponent: 5 has log 2.32, which rounds up to 3, giving 8.
	/// </summary>
	private int CeilingLog2(int value)
	{
		double exponent = CeilingValue(LogarithmOf(value, 2d));
		return (int)PowerOf(2d, exponent);
	}

	/// <summary>
	/// 5 has log 2.32, which rounds down to 2, giving 4.
	/// </summary>
	private int FloorLog2(int value)
	{
		double exponent = FloorValue(LogarithmOf(value, 2d));
		return (int)PowerOf(2d, exponent);
	}

	/// <summary>
	/// Rebuilds every series' Points from its full Samples under syncLock, using the same grouping
	/// as PopulateSeries, and any failure clears all samples.
	/// </summary>
	private void RebuildSeries()
	{
		object lockObject = syncLock;
		bool lockTaken = false;
		try
		{
			EnterLock(lockObject, ref lockTaken);
			try
			{
				double max = 0d;
				double min = 0d;
				int maxIndex = 0;
				int minIndex = 0;
				int step = 0;
				int index = 0;
				for (int seriesIndex = 0; seriesIndex < SeriesList.Count; seriesIndex++)
				{
					SeriesList[seriesIndex].Points.Clear();
					if (LabelStep == 1)
					{
						SeriesList[seriesIndex].Points.AddRange(SeriesList[seriesIndex].Samples);
						// Without reduction nothing is left pending.
						SeriesList[seriesIndex].PendingSamples.Clear();
						continue;
					}
					step = 2 * LabelStep;
					// Grouping restarts for each series.
					index = 0;
					foreach (double value in SeriesList[seriesIndex].Samples)
					{
						if (index % step == 0)
						{
							max = value;
							min = value;
							maxIndex = 0;
							minIndex = 0;
						}
						else
						{
							if (max < value)
							{
								max = value;
								maxIndex = index;
							}
							if (min > value)
							{
								min = value;
								minIndex = index;
							}
						}
						if ((index + 1) % step == 0)
						{
							if (maxIndex <= minIndex)
							{
								SeriesList[seriesIndex].Points.Add(max);
								SeriesList[seriesIndex].Points.Add(min);
							}
							else
							{
								SeriesList[seriesIndex].Points.Add(min);
								SeriesList[seriesIndex].Points.Add(max);
							}
						}
						index++;
					}
					// The tail of Samples not yet reduced is copied back into PendingSamples, e.g.
					// sampleCount 14, step 6 gives GetRange(12, 2).
					int fullLength = step * (int)(sampleCount / step);
					int remainder = (int)sampleCount % step;
					SeriesList[seriesIndex].PendingSamples = SeriesList[seriesIndex].Samples.GetRange(fullLength, remainder);
				}
				// ItemCount and ScrollMaximum follow series 0, as in PopulateSeries.
				ItemCount = SeriesList[0].Points.Count;
				ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;
			}
			catch (Exception)
			{
				ClearSamples();
			}
		}
		finally
		{
			if (lockTaken)
			{
				ExitLock(lockObject);
			}
		}
	}
}
