/*
 * Works out which items of a horizontally scrolled strip fall inside the content width, and
 * estimates text size from encoded byte counts instead of drawing it.
 */
using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    public void ComputeVisibleRange()
    {
        int first = (int)FloorValue((ScrollOffset - 1.0) / (double)ItemInterval) + 1;
        FirstVisible = first;
        FirstVisibleX = (int)((long)first * ItemInterval + 1 - ScrollOffset) - 1;
        // Steps back until the first item starts at or left of the edge; offset 250 with interval
        // 100 leaves item 2 at X -50.
        while (FirstVisibleX > 0)
        {
            FirstVisible--;
            FirstVisibleX -= ItemInterval;
        }

        int last = (int)FloorValue(((double)ScrollOffset + (double)ContentWidth - 1.0) / (double)ItemInterval) + 1;
        LastVisible = last - 1;
        long start = LastVisible * ItemInterval + 1;
        LastVisibleWidth = (int)(ContentWidth - (start - ScrollOffset));
        // Counts one more item only when some of its pixels show; the clamp below keeps
        // LastVisible under ItemCount.
        if (LastVisibleWidth > 0)
        {
            LastVisible++;
        }
        else
        {
            LastVisibleWidth = 0;
        }

        if (LastVisible > ItemCount - 1)
        {
            LastVisible = (int)ItemCount - 1;
        }
    }

    protected virtual int MeasureTextWidth(string text, Font font)
    {
        int length = ToBytes(GetDefaultEncoding(), text).Length;
        if (!IsBold(font))
        {
            // Four bytes at size 10 give 5+4*5=25; bold gives 33.
            return (int)(5f + length * (GetFontSize(font) / 2f));
        }
        return (int)(5f + length * (GetFontSize(font) / 2f + 2f));
    }

    protected virtual int MeasureTextLength(string text)
    {
        return ToBytes(GetDefaultEncoding(), text).Length;
    }
}
