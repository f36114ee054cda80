/*
 * Checks IAPManager's catalogue after Initialize: the IDs in order, each product's value, the
 * price text before and after a cost is set, case handling, and what a second Initialize does.
 */
using Xunit;

public class IAPManagerTests
{
    [Fact]
    public void CatalogueIdsValuesAndCosts()
    {
        var iap = new IAPManager();
        iap.Initialize();
        Assert.Equal(new[] { "marbles_small", "marbles_medium", "marbles_large", "megamarbles_small", "megamarbles_medium", "megamarbles_large" }, iap.GetProductIDs());
        Assert.Equal("50000", iap.GetIAPValue("marbles_medium"));
        Assert.Equal("2500", iap.GetIAPValue("megamarbles_large"));
        Assert.Equal(string.Empty, iap.GetIAPValue("unknown"));

        // The cost reads "-.--" until a price is set. An unknown ID gives an empty string, and
        // SetIAPCost returns false for it.
        Assert.Equal("-.--", iap.GetIAPCost("marbles_small"));
        Assert.True(iap.SetIAPCost("marbles_small", "$0.99"));
        Assert.Equal("$0.99", iap.GetIAPCost("marbles_small"));
        Assert.False(iap.SetIAPCost("nope", "$1"));
        Assert.Equal(string.Empty, iap.GetIAPCost("nope"));
    }

    [Fact]
    public void OnlyGetIAPLowercasesTheId()
    {
        var iap = new IAPManager();
        iap.Initialize();
        Assert.Equal(100, iap.GetIAP("MEGAMARBLES_SMALL").MegaMarbles);
        // GetIAP finds the product from an upper-case ID, but GetIAPValue does not.
        Assert.Equal(string.Empty, iap.GetIAPValue("MEGAMARBLES_SMALL"));
        Assert.Null(iap.GetIAP("Upgrade_Player_Sword0"));
    }

    [Fact]
    public void SecondInitializeDuplicatesAndOnlyFirstGetsTheCost()
    {
        var iap = new IAPManager();
        iap.Initialize();
        iap.Initialize();
        Assert.Equal(12, iap.GetProductIDs().Length);
        iap.SetIAPCost("marbles_large", "$9.99");
        // The second Initialize appends all six again, so entry 8 is the second marbles_large.
        // SetIAPCost changed only the first one, so this entry still reads "-.--".
        Assert.Equal("-.--", ((IAPManager._IAP)iap.IAPList[8]).Cost);
    }
}
