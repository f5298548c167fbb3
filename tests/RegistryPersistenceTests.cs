/*
 * Checks that SaveState and LoadState round-trip HashedValue through a CurrentUser subkey, and
 * that LoadState with the subkey deleted overwrites a leftover value instead of keeping it.
 */
using Xunit;

public class RegistryPersistenceTests
{
    [Fact]
    public void SaveStateThenLoadStateGivesBackTheKeyAndNothingStoredLoadsEmpty()
    {
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\CurveViewer", false);
        RegistryPersistence.HashedValue = "left over";
        RegistryPersistence.LoadState();
        Assert.Equal("", RegistryPersistence.HashedValue);

        RegistryPersistence.HashedValue = "0123456789ABCDEF0123456789ABCDEF";
        RegistryPersistence.SaveState();
        RegistryPersistence.HashedValue = "";
        RegistryPersistence.LoadState();
        Assert.Equal("0123456789ABCDEF0123456789ABCDEF", RegistryPersistence.HashedValue);
        // Deleting again, with a missing key ignored, leaves nothing behind for later runs.
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree("Software\\CurveViewer", false);
    }
}
