/*
 * Checks how RegistrySettingsStore.Load reads CurveOptions from one CurrentUser subkey and how
 * Save writes them to another. Every test starts with both subkeys deleted, seeds values with
 * Store where it needs them, then runs Load or Save on a fresh CurveOptions and checks the fields
 * or the written values. The tests pin down the kind of each value: bools and the hex type as
 * text, counts and sizes as DWORDs, and the column list as JSON. They also show that a value of
 * the wrong kind ends loading at that field.
 */
using System;
using EvnoVan;
using Microsoft.Win32;
using Xunit;

// Load and Save use different keys and mostly different value names; each test reads or writes
// where the class itself does, named by the same Module calls.
public class SettingsStoreTests : IDisposable
{
    static readonly string LoadKey = Module.bz<string>(1616199488);
    static readonly string SaveKey = Module.ca<string>(2024322342);

    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so calling Dispose
    /// here as well clears leftovers from earlier runs before each test.
    /// </summary>
    public SettingsStoreTests() { Dispose(); }

    public void Dispose()
    {
        // Passing false makes deleting a key that isn't there a no-op instead of an error.
        Registry.CurrentUser.DeleteSubKeyTree(LoadKey, false);
        Registry.CurrentUser.DeleteSubKeyTree(SaveKey, false);
    }

    static void Store(params object[] nameValuePairs)
    {
        // Arguments alternate name and value, and SetValue stores an int as a DWORD and a string
        // as text, which is how each test chooses a value's kind.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(LoadKey))
            for (int i = 0; i < nameValuePairs.Length; i += 2)
                key.SetValue((string)nameValuePairs[i], nameValuePairs[i + 1]);
    }

    [Fact]
    public void Load_ReadsTextBoolsHexTypeAndNumbersUnderItsOwnNames()
    {
        // The values follow the asserted fields in order: the hex type is stored as the text "3"
        // and loads as HexType.Int16, while the width is stored as a DWORD.
        Store(Module.bv<string>(-1544030790), "True",
              Module.bw<string>(-1269353843), 2,
              Module.bw<string>(-533055251), "False",
              Module.ca<string>(-1831140026), "True",
              Module.bv<string>(-541314264), "3",
              Module.bz<string>(581373077), "2.5",
              Module.bz<string>(-841038791), 800,
              Module.bw<string>(199344432), "True");
        var options = new CurveOptions();
        RegistrySettingsStore.Load(options);
        Assert.True(options.isFirstRow2Nmae);
        Assert.Equal(2, options.selectedColumn);
        Assert.False(options.showGrid);
        Assert.True(options.HexMode);
        Assert.Equal(HexType.Int16, options.HexModeType);
        Assert.Equal("2.5", options.VersionNotNotice);
        Assert.Equal(800, options.WinWidth);
        Assert.True(options.AutoAdapt);
    }

    // null: no key at all, so nothing is read and UT is not raised.
    [Theory]
    [InlineData(4, 5)]
    [InlineData(-3, 1)]
    [InlineData(null, 0)]
    public void Load_RaisesStoredUTByOne_NegativeRestarts(int? stored, int expected)
    {
        if (stored.HasValue)
            Store(Module.bv<string>(-1649374297), stored.Value);
        var options = new CurveOptions();
        RegistrySettingsStore.Load(options);
        Assert.Equal(expected, options.UT);
    }

    // UT loading as 1 shows the fields after dataColumns were still read.
    [Theory]
    [InlineData("[{\"ColumnIndex\":2,\"AxisIndex\":1}]", 1)]
    [InlineData("{not json", 0)]
    public void Load_DataColumnsFromJson_UnreadableGivesEmptyList(string json, int count)
    {
        Store(Module.bz<string>(-298837464), json);
        // Starting from null shows that Load always assigns a list, even when the JSON can't be
        // read.
        var options = new CurveOptions { dataColumns = null };
        RegistrySettingsStore.Load(options);
        Assert.NotNull(options.dataColumns);
        Assert.Equal(count, options.dataColumns.Count);
        if (count == 1)
        {
            Assert.Equal(2, options.dataColumns[0].ColumnIndex);
            Assert.Equal(1, options.dataColumns[0].AxisIndex);
        }
        Assert.Equal(1, options.UT);
    }

    [Fact]
    public void Load_WrongKindStopsTheFieldsAfterIt()
    {
        // selectedColumn is stored as the text "5" rather than as a DWORD; the field before it
        // still loads, while it and every field after keep their defaults (-1, an empty list, 0
        // and false), and no exception is thrown.
        Store(Module.bv<string>(-1544030790), "True",
              Module.bw<string>(-1269353843), "5",
              Module.bz<string>(-298837464), "[{\"ColumnIndex\":2,\"AxisIndex\":1}]",
              Module.bv<string>(-1649374297), 4,
              Module.bw<string>(199344432), "True");
        var options = new CurveOptions();
        RegistrySettingsStore.Load(options);
        Assert.True(options.isFirstRow2Nmae);
        Assert.Equal(-1, options.selectedColumn);
        Assert.Empty(options.dataColumns);
        Assert.Equal(0, options.UT);
        Assert.False(options.AutoAdapt);
    }

    [Fact]
    public void Save_WritesUnderItsOwnKeyAndNames_BoolsAndHexTypeAsText()
    {
        var options = new CurveOptions
        {
            isFirstRow2Nmae = true,
            selectedColumn = 3,
            showGrid = false,
            HexModeType = HexType.Int16,
            WinWidth = 800.7,
            UT = 6,
        };
        options.dataColumns.Add(new DataColStruct { ColumnIndex = 2, AxisIndex = 1 });
        RegistrySettingsStore.Save(options);
        // Save writes only under its own key, so the load key is still absent.
        Assert.Null(Registry.CurrentUser.OpenSubKey(LoadKey));
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(SaveKey))
        {
            Assert.Equal("True", key.GetValue(Module.bw<string>(1046770553)));
            Assert.Equal(3, key.GetValue(Module.bz<string>(-1390173041)));
            // The column list is written under the same value name that Load reads, as a JSON
            // array.
            Assert.Equal("[{\"ColumnIndex\":2,\"AxisIndex\":1}]", key.GetValue(Module.bz<string>(-298837464)));
            Assert.Equal("False", key.GetValue(Module.bz<string>(665613935)));
            Assert.Equal("3", key.GetValue(Module.ca<string>(-1702067937)));
            // 800.7 is written as the DWORD 800, cut off rather than rounded to 801.
            Assert.Equal(800, key.GetValue(Module.ca<string>(470780595)));
            // UT is written as held, 6, without the raise by one that Load applies.
            Assert.Equal(6, key.GetValue(Module.bw<string>(-651980598)));
        }
    }
}
