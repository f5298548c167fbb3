/*
 * AddSample stores one value per series under two locks, keeps each series' running minimum and
 * maximum, and appends the raw values and a label. When LabelStep is 1 each sample becomes a
 * plotted point; otherwise samples wait in PendingSamples until 2 * LabelStep have gathered, and
 * each block of that size is reduced to its minimum and maximum. With autoFitX set, either path
 * can call RecalculateLayout instead of adding points. Problems are reported through the returned
 * string, and an empty string means success or a skipped sample.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

public partial class ChartControl : Control {
    public string AddSample(List<double> values, string label = null)
    {
        object lockObject = syncLock;
        bool syncLockTaken = false;
        bool lockTaken = false;
        string result;
        try {
            // The locks are released in the finally block only when they were actually taken, so
            // every early return below still releases them. syncLock comes first, then this, as
            // in the reset methods, since clearing or rebuilding the series takes syncLock.
            EnterLock(lockObject, ref syncLockTaken);
            EnterLock(this, ref lockTaken);
            if (values.Count == 0)
            {
                return "";
            }
            // The values match SeriesList by index, one per series.
            if (values.Count != SeriesList.Count)
            {
                return "Dimension error B and Out_Data.Count!";
            }
            // Rejects the sample once the first series holds int.MaxValue - 1 samples, before
            // anything is changed.
            if (SeriesList[0].Samples.Count + 1 >= int.MaxValue)
            {
                return "Data capacity exceeded!";
            }
            // A closed chart drops the sample but returns the same empty string as a successful
            // add.
            if (!isOpen)
            {
                return "";
            }
            // ClearSamples runs before the new sample is stored, so the new sample is kept after
            // the clear.
            if (limitDataCache && sampleCount >= MaxCacheSize)
            {
                ClearSamples();
            }
            // The first sample seeds each Minimum and Maximum with its own value, so no sentinel
            // start value is needed.
            if (sampleCount == 0L)
            {
                for (int n = 0; n < SeriesList.Count; n++)
                {
                    SeriesList[n].Maximum = values[n];
                    SeriesList[n].Minimum = values[n];
                }
            }
            else
            {
                for (int n = 0; n < SeriesList.Count; n++)
                {
                    if (SeriesList[n].Maximum < values[n])
                    {
                        SeriesList[n].Maximum = values[n];
                    }
                    if (SeriesList[n].Minimum > values[n])
                    {
                        SeriesList[n].Minimum = values[n];
                    }
                }
            }
            // FitAxesToData sees the updated extremes but runs before the sample is appended to
            // Samples.
            if (autoFitY)
            {
                FitAxesToData();
            }
            int num = SeriesList.Count;
            // Block size for reduction: with LabelStep 3, every 6 pending samples become 2 points.
            int num2 = 2 * LabelStep;
            for (int i = 0; i < num; i++)
            {
                SeriesList[i].Samples.Add(values[i]);
            }
            // label may be null; one label per sample keeps Labels aligned with Samples.
            Labels.Add(label);
            // sampleCount follows the first series, and the other series are assumed to hold the
            // same count.
            sampleCount = SeriesList[0].Samples.Count;
            if (LabelStep != 1)
            {
                for (int j = 0; j < num; j++)
                {
                    SeriesList[j].PendingSamples.Add(values[j]);
                }
                int count = SeriesList[0].PendingSamples.Count;
                double num3 = 0d;
                double num4 = 0d;
                int maxIndex = 0;
                int minIndex = 0;
                if (count >= num2)
                {
                    // count / num2 full blocks each add two points. If that would push
                    // ScrollMaximum past ContentWidth, the layout is rebuilt and PendingSamples is
                    // left uncleared in this branch.
                    if (autoFitX && (int)(ScrollMaximum + 2 * (count / num2)) > ContentWidth)
                    {
                        RecalculateLayout(true);
                    }
                    else
                    {
                        for (int l = 0; l < num; l++)
                        {
                            for (int m = 0; m < SeriesList[l].PendingSamples.Count; m++)
                            {
                                double value = SeriesList[l].PendingSamples[m];
                                // Each block restarts both extremes at its first value.
                                if (m % num2 == 0)
                                {
                                    num3 = value;
                                    num4 = value;
                                    maxIndex = 0;
                                    minIndex = 0;
                                }
                                else if (num3 < value)
                                {
                                    num3 = value;
                                    maxIndex = m;
                                }
                                else if (num4 > value)
                                {
                                    num4 = value;
                                    minIndex = m;
                                }
                                if ((m + 1) % num2 == 0)
                                {
                                    // The pair is written in the order it occurred. For the block
                                    // 5, 2, 9 the minimum comes at index 1 and the maximum at
                                    // index 2, giving the points 2 then 9.
                                    if (maxIndex > minIndex)
                                    {
                                        SeriesList[l].Points.Add(num4);
                                        SeriesList[l].Points.Add(num3);
                                    }
                                    else
                                    {
                                        SeriesList[l].Points.Add(num3);
                                        SeriesList[l].Points.Add(num4);
                                    }
                                }
                            }
                            SeriesList[l].PendingSamples.Clear();
                        }
                    }
                    ItemCount = SeriesList[0].Points.Count;
                    // For example, 4 items at ItemInterval 5 give ScrollMaximum (4 - 1) * 5 + 1 = 16.
                    ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;
                    UpdateScrollOffset(2);
                }
            }
            else
            {
                // With LabelStep 1 each sample maps to exactly one point per series.
                if (autoFitX)
                {
                    RecalculateLayout(true);
                }
                else
                {
                    for (int k = 0; k < num; k++)
                    {
                        SeriesList[k].Points.Add(values[k]);
                    }
                    ItemCount = SeriesList[0].Points.Count;
                    ScrollMaximum = (ItemCount - 1L) * ItemInterval + 1L;
                    UpdateScrollOffset(1);
                }
            }
            // processedCount only counts samples that reached the end, not the early returns
            // above.
            processedCount++;
            // ArrangeItems runs after every stored sample, including those that triggered
            // RecalculateLayout.
            ArrangeItems(true);
            result = "";
        } finally {
            // Locks are released in reverse order of acquisition, this before syncLock.
            if (lockTaken)
            {
                ExitLock(this);
            }
            if (syncLockTaken)
            {
                ExitLock(lockObject);
            }
        }
        return result;
    }
}
