/// <summary>
/// Stores a CurveOptions object under a subkey of the current user's registry hive: Load reads it
/// back and Save writes it. Load opens the subkey read-only and passes each field's current value
/// as the default, so a missing value leaves that field unchanged. Save creates or opens the subkey
/// and writes every field. The list of data columns is stored as a JSON string through
/// Newtonsoft.Json. Exceptions while reading or writing values are swallowed, and the key is closed
/// afterwards.
/// </summary>
public class RegistrySettingsStore
{
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static void Load(CurveOptions options)
	{
		// OpenSubKey returns null when the subkey does not exist, so on a first run every option
		// keeps the value it already had.
		Microsoft.Win32.RegistryKey key = OpenKey(Microsoft.Win32.Registry.CurrentUser, Module.bz<string>(1616199488));
		if (key != null)
		{
			// A failure at one field stops reading there. Fields already read keep their loaded
			// values, later ones keep their defaults, and the key is still closed below.
			try
			{
				options.isFirstRow2Nmae = ToBool(GetValue(key, Module.bv<string>(-1544030790), options.isFirstRow2Nmae));
				// This direct cast needs the stored value to be a boxed int (a DWORD). A value of
				// any other type throws and ends the load at this field.
				options.selectedColumn = (int)GetValue(key, Module.bw<string>(-1269353843), options.selectedColumn);
				string json = ToText(GetValue(key, Module.bz<string>(-298837464), ""));
				// Bad JSON is caught here on its own, so a broken column list does not stop the
				// other fields from loading.
				try
				{
					options.dataColumns = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<EvnoVan.DataColStruct>>(json);
				}
				catch
				{
				}
				// If deserialization threw or gave null, an empty list is used, so dataColumns is
				// not null once loading gets past this point.
				if (options.dataColumns == null)
				{
					options.dataColumns = new System.Collections.Generic.List<EvnoVan.DataColStruct>();
				}
				options.showTopHead = ToBool(GetValue(key, Module.bv<string>(-264793123), options.showTopHead));
				options.showVValSeg = ToBool(GetValue(key, Module.ca<string>(1922862806), options.showVValSeg));
				options.showLeftHead = ToBool(GetValue(key, Module.ca<string>(-402175030), options.showLeftHead));
				options.showBottomHead = ToBool(GetValue(key, Module.bz<string>(1475449464), options.showBottomHead));
				options.showHValSeg = ToBool(GetValue(key, Module.bz<string>(1271257351), options.showHValSeg));
				options.showHScroll = ToBool(GetValue(key, Module.bv<string>(-79787206), options.showHScroll));
				options.showGrid = ToBool(GetValue(key, Module.bw<string>(-533055251), options.showGrid));
				options.allowDrag = ToBool(GetValue(key, Module.bz<string>(1756949512), options.allowDrag));
				options.allowScale = ToBool(GetValue(key, Module.bw<string>(782274440), options.allowScale));
				options.allowTruncate = ToBool(GetValue(key, Module.bx<string>(-756211202), options.allowTruncate));
				options.showMouseVal = ToBool(GetValue(key, Module.bw<string>(1246279101), options.showMouseVal));
				options.ManualAssign = ToBool(GetValue(key, Module.ca<string>(-1881869794), options.ManualAssign));
				options.OneCurveMode = ToBool(GetValue(key, Module.bx<string>(-1755940790), options.OneCurveMode));
				options.HexMode = ToBool(GetValue(key, Module.ca<string>(-1831140026), options.HexMode));
				// The enum is read back through Int16 and then cast. A stored value outside the
				// short range throws.
				options.HexModeType = (EvnoVan.HexType)ToShort(GetValue(key, Module.bv<string>(-541314264), (ushort)options.HexModeType));
				// This direct string cast throws if the stored value is not a string.
				options.VersionNotNotice = (string)GetValue(key, Module.bz<string>(581373077), options.VersionNotNotice);
				options.WinWidth = ToInt(GetValue(key, Module.bz<string>(-841038791), options.WinWidth));
				options.WinHeight = ToInt(GetValue(key, Module.bz<string>(250296786), options.WinHeight));
				options.IsMaxState = ToBool(GetValue(key, Module.bv<string>(1814054107), options.IsMaxState));
				options.UT = ToInt(GetValue(key, Module.bv<string>(-1649374297), options.UT));
				// UT counts loads. A negative stored value is reset to 0 before the increment, so
				// a stored 4 becomes 5 and a stored -3 becomes 1.
				if (options.UT < 0)
				{
					options.UT = 0;
				}
				options.UT++;
				options.AutoAdapt = ToBool(GetValue(key, Module.bw<string>(199344432), options.AutoAdapt));
			}
			catch (System.Exception)
			{
			}
			// The close sits outside the try, so the key is released even when a read fails.
			CloseKey(key);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static void Save(CurveOptions options)
	{
		// CreateSubKey opens the subkey for writing and creates it when it is absent.
		Microsoft.Win32.RegistryKey key = CreateKey(Microsoft.Win32.Registry.CurrentUser, Module.ca<string>(2024322342));
		// As in Load, a failure stops writing at that field, and values written before it stay in
		// the registry.
		try
		{
			SetValue(key, Module.bw<string>(1046770553), options.isFirstRow2Nmae);
			SetValue(key, Module.bz<string>(-1390173041), options.selectedColumn);
			string json = Serialize(options.dataColumns);
			SetValue(key, Module.bz<string>(-298837464), json);
			SetValue(key, Module.ca<string>(-249985726), options.showTopHead);
			SetValue(key, Module.ca<string>(1922862806), options.showVValSeg);
			SetValue(key, Module.bz<string>(-1115605916), options.showLeftHead);
			SetValue(key, Module.bz<string>(1475449464), options.showBottomHead);
			SetValue(key, Module.bv<string>(1629048190), options.showHValSeg);
			SetValue(key, Module.ca<string>(-869292511), options.showHScroll);
			SetValue(key, Module.bz<string>(665613935), options.showGrid);
			SetValue(key, Module.ca<string>(-1814077042), options.allowDrag);
			SetValue(key, Module.bw<string>(782274440), options.allowScale);
			SetValue(key, Module.ca<string>(-1763347274), options.allowTruncate);
			SetValue(key, Module.ca<string>(1810853701), options.showMouseVal);
			SetValue(key, Module.bw<string>(2055363076), options.ManualAssign);
			SetValue(key, Module.bz<string>(1264324428), options.OneCurveMode);
			SetValue(key, Module.bw<string>(-1349937044), options.HexMode);
			// The enum is written as its numeric value, to match the ToShort read in Load.
			SetValue(key, Module.ca<string>(-1702067937), (short)options.HexModeType);
			SetValue(key, Module.bv<string>(1320597720), options.VersionNotNotice);
			SetValue(key, Module.ca<string>(470780595), (int)options.WinWidth);
			SetValue(key, Module.bz<string>(250296786), (int)options.WinHeight);
			SetValue(key, Module.ca<string>(-1082761152), options.IsMaxState);
			// UT is written as it stands, which after a Load includes that load's increment.
			SetValue(key, Module.bw<string>(-651980598), options.UT);
			SetValue(key, Module.bv<string>(-356308347), options.AutoAdapt);
		}
		catch
		{
		}
		CloseKey(key);
	}

	internal static Microsoft.Win32.RegistryKey OpenKey(Microsoft.Win32.RegistryKey parent, string name)
	{
		return parent.OpenSubKey(name);
	}

	internal static object GetValue(Microsoft.Win32.RegistryKey key, string name, object defaultValue)
	{
		// When the name is absent, the registry returns defaultValue.
		return key.GetValue(name, defaultValue);
	}

	internal static bool ToBool(object value)
	{
		// Convert.ToBoolean accepts a DWORD (0 is false, anything else is true) and the strings
		// "True"/"False" that SetValue writes for bools.
		return System.Convert.ToBoolean(value);
	}

	internal static string ToText(object value)
	{
		// ToString is called on the value, so a null argument throws.
		return value.ToString();
	}

	internal static short ToShort(object value)
	{
		return System.Convert.ToInt16(value);
	}

	internal static int ToInt(object value)
	{
		return System.Convert.ToInt32(value);
	}

	internal static void CloseKey(Microsoft.Win32.RegistryKey key)
	{
		key.Close();
	}

	internal static Microsoft.Win32.RegistryKey CreateKey(Microsoft.Win32.RegistryKey parent, string name)
	{
		return parent.CreateSubKey(name);
	}

	internal static void SetValue(Microsoft.Win32.RegistryKey key, string name, object value)
	{
		// An int is stored as a DWORD. A bool or short falls back to its string form, such as
		// "True" or "3", which the Convert-based helpers parse on load.
		key.SetValue(name, value);
	}

	internal static string Serialize(object value)
	{
		return Newtonsoft.Json.JsonConvert.SerializeObject(value);
	}
}
