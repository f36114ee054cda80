/*
 * Holds a list of purchasable products, each granting marbles, mega marbles or an upgrade, along
 * with a display price. Initialize fills the list, GetProductIDs returns the IDs, SetIAPCost
 * writes prices back, and the getters find entries by product ID.
 */
using System.Collections;

public class IAPManager
{
	public class _IAP
	{
		public string ProductID = string.Empty;
		public int Marbles;
		public int MegaMarbles;
		public string UpgradeID = string.Empty;
		public string Cost = "-.--";
	}
	
	public bool IsUpToDate = false;
	public ArrayList	IAPList		= new ArrayList();

	public IAPManager()
	{		
	}

	/// <summary>
	/// Calling this twice adds duplicate entries, and lookups then return only the first match.
	/// </summary>
	public void Initialize()
	{
		AddIAP("marbles_small", 10000, 0, string.Empty);
		AddIAP("marbles_medium", 50000, 0, string.Empty);
		AddIAP("marbles_large", 250000, 0, string.Empty);
		AddIAP("megamarbles_small", 0, 100, string.Empty);
		AddIAP("megamarbles_medium", 0, 500, string.Empty);
		AddIAP("megamarbles_large", 0, 2500, string.Empty);
	}
	
	public string[] GetProductIDs()
	{
		string[] ids = new string[IAPList.Count];
		
		for (int i = 0; i < IAPList.Count; i ++)
		{
			ids[i] = ((_IAP)IAPList[i]).ProductID;
		}
		
		return ids;
	}
	
	private void AddIAP(string productID, int marbles, int megaMarbles, string upgradeID)
	{
		_IAP iap = new _IAP();
		iap.ProductID = productID;
		iap.Marbles = marbles;
		iap.MegaMarbles = megaMarbles;
		iap.UpgradeID = upgradeID;
		IAPList.Add(iap);
	}
	
	public bool SetIAPCost(string productID, string cost)
	{
		foreach (_IAP iap in IAPList)
		{
			if (iap.ProductID == productID)
			{
				iap.Cost = cost;
				return true;
			}
		}
		
		return false;
	}
	
	public string GetIAPCost(string productID)
	{
		foreach (_IAP iap in IAPList)
		{
			if (iap.ProductID == productID)
			{
				return iap.Cost;
			}
		}
		
		return string.Empty;
	}
	
	public string GetIAPValue(string productID)
	{
		foreach (_IAP iap in IAPList)
		{
			if (iap.ProductID == productID)
			{
				// The checks run in a fixed order, so an entry with both counts reports its
				// marbles. An entry with neither count and no upgrade falls through, and the
				// search continues.
				if (iap.Marbles > 0)
					return iap.Marbles + string.Empty;
				else if (iap.MegaMarbles > 0)
					return iap.MegaMarbles + string.Empty;
				else if (iap.UpgradeID != string.Empty)
					return iap.UpgradeID;
			}
		}
		
		return string.Empty;
	}
	
	public _IAP GetIAP(string productID)
	{
		// Only this lookup lowercases its input, so "Marbles_Small" finds "marbles_small". A null
		// ID throws here.
		productID = productID.ToLower();
		
		foreach (_IAP iap in IAPList)
		{
			if (iap.ProductID == productID)
			{
				return iap;
			}
		}
		
		return null;
	}
}
