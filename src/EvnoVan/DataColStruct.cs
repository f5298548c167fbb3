/*
 * Pairs a column index with an axis index, and lists eight numeric kinds.
 */
using System;
using System.Drawing.Drawing2D;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Windows.Threading;

namespace EvnoVan
{
    public struct DataColStruct
    {
        public int ColumnIndex;
        public int AxisIndex;
    }

    /// <summary>
    /// Members are ordered by width with unsigned before signed, so their numeric values differ
    /// from DataType's; for example, value 3 is Int16 here but Int8 there.
    /// </summary>
    public enum HexType
    {
        UInt8,
        Int8,
        UInt16,
        Int16,
        UInt32,
        Int32,
        Float,
        Double
    }
}
