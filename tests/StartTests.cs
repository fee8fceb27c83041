/*
 * Boots the game as a new device and checks the end state: the controller is logged in to an
 * account on the server, local credits and gems equal its CR and GE balances, the catalog is
 * sorted, explore data is loaded and BA1 is active.
 */
using PlayFab.StandIn;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void NewDeviceEndsLoggedInWithServerCurrencyCatalogAndExploreData()
    {
        Assert.True(Boot());

        PlayFabController pf = PlayFabController.playfab_control;
        var account = PlayFabServer.FindPlayer(pf.playfab_id);
        Assert.NotNull(account);
        Assert.True(pf.logged_in);
        Assert.Equal(account.Currency["CR"], Storage.st.pd.currency);
        Assert.Equal(account.Currency["GE"], Storage.st.pd.gems);
        Assert.True(VirtualCurrencyStore.vcs.catalogSorted);
        Assert.True(pf.has_explore_data);
        Assert.Equal("BA1", SceneManager.GetActiveScene().name);
    }
}
