/// <summary>
/// Keeps the accepted activation key in the current user's registry.
/// </summary>
public static class RegistryPersistence
{
	private const string KeyName = "Software\\CurveViewer\\Activation";

	private const string ValueName = "Key";

	/// <summary>
	/// Shared in-memory copy of the stored value: LoadState replaces it from the registry, and
	/// SaveState writes whatever it holds, an empty string included.
	/// </summary>
	public static string HashedValue = string.Empty;

	public static void LoadState()
	{
		// Cleared first so that a missing key leaves it empty instead of keeping a value from an
		// earlier load.
		HashedValue = string.Empty;
		Microsoft.Win32.RegistryKey key = RegistrySettingsStore.OpenKey(Microsoft.Win32.Registry.CurrentUser, KeyName);
		if (key != null)
		{
			HashedValue = RegistrySettingsStore.ToText(RegistrySettingsStore.GetValue(key, ValueName, string.Empty));
			RegistrySettingsStore.CloseKey(key);
		}
	}

	public static void SaveState()
	{
		Microsoft.Win32.RegistryKey key = RegistrySettingsStore.CreateKey(Microsoft.Win32.Registry.CurrentUser, KeyName);
		RegistrySettingsStore.SetValue(key, ValueName, HashedValue);
		RegistrySettingsStore.CloseKey(key);
	}
}
