/*
 * Lists eight numeric element kinds: unsigned integers, signed integers, then floating point.
 */
using System;
using System.Windows;

public enum DataType
{
    UInt8,
    UInt16,
    UInt32,
    Int8,
    Int16,
    Int32,
    Float,
    Double
}
