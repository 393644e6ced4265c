/*
 * Checks that the open button is enabled once ArcMap loads the add-in.
 */
using Xunit;

public class HostTests
{
    [Fact]
    public void TheButtonIsEnabledOnceArcMapHandsTheHook()
    {
        Assert.True(Support.ArcMap.UpdateCommand("BaseGeoDataOnline_openBtn"));
    }
}
