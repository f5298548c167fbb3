using System.Drawing;
using System.Windows.Forms;

public partial class ChartControl : Control
{
    public void ComputePages()
    {
        int first = (int)FloorValue((ScrollOffset - 1.0) / (double)ItemInterval) + 1;
        FirstVisible = first;
        DragStart = (int)((long)(first + 1 - 1) * (long)ItemInterval + 1 - ScrollOffset) - 1;
        // Steps back until the first column starts at or left of the edge. With interval 10 and
        // offset 25: 3 and 5, then 2 and -5.
        while (DragStart > 0)
        {
            FirstVisible--;
            DragStart -= ItemInterval;
        }

        int last = (int)FloorValue(((double)ScrollOffset + (double)ContentWidth - 1.0) / (double)ItemInterval) + 1;
        HoverIndex = last - 1;
        long start = HoverIndex * ItemInterval + 1;
        Offset = (int)(ContentWidth - (start - ScrollOffset));
        // A positive Offset is the width of a partly visible column, so that column is counted.
        if (Offset > 0)
        {
            HoverIndex++;
        }
        else
        {
            Offset = 0;
        }

        if (HoverIndex > ItemCount - 1)
        {
            HoverIndex = (int)ItemCount - 1;
        }
    }

    protected virtual int MeasureTextHeight(string text, Font font)
    {
        int length = ToBytes(GetDefaultEncoding(), text).Length;
        if (!IsBold(font))
        {
            return (int)(5f + (float)length * (GetFontSize(font) / 2f));
        }
        // Bold adds 2 per byte. At size 10, 4 bytes give 33, not 25.
        return (int)(5f + (float)length * (GetFontSize(font) / 2f + 2f));
    }

    protected virtual int MeasureTextLength(string text)
    {
        return ToBytes(GetDefaultEncoding(), text).Length;
    }
}
