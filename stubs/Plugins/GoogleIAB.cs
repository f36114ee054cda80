// Stand-in for the Prime31 Google IAB plug-in (Android in-app billing): a store that answers unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Billing calls. Every answer comes as a GoogleIABManager event on a later frame: init says billing is
/// supported; queryInventory lists the unconsumed purchases and no sku details (there is no catalogue);
/// purchaseProduct fails unless a test called PayNextPurchase first; consuming a product that is not
/// owned fails.
/// </summary>
public static class GoogleIAB
{
    public static void init(string publicKey)
    {
        GoogleIABManager.Store.Init();
    }

    public static void queryInventory(string[] skus)
    {
        GoogleIABManager.Store.QueryInventory();
    }

    public static void purchaseProduct(string sku)
    {
        GoogleIABManager.Store.Purchase(sku);
    }

    public static void consumeProduct(string sku)
    {
        GoogleIABManager.Store.Consume(sku);
    }

    public static void consumeProducts(string[] skus)
    {
        foreach (string sku in skus)
        {
            GoogleIABManager.Store.Consume(sku);
        }
    }

    /// <summary>
    /// For tests only: the next purchaseProduct succeeds (raises purchaseSucceededEvent), and the sku is
    /// owned until consumed. This is the only way a purchase can succeed.
    /// </summary>
    public static void PayNextPurchase()
    {
        GoogleIABManager.Store.payNext = true;
    }
}

/// <summary>
/// The billing events, raised on a later frame than the call, by a hidden DontDestroyOnLoad object that
/// also holds the store's state (so an engine reset clears it).
/// </summary>
public class GoogleIABManager : MonoBehaviour
{
    public static event Action billingSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
#pragma warning disable CS0067 // never raised: billing is always supported and an inventory query never fails
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<string> queryInventoryFailedEvent;
#pragma warning restore CS0067
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    static GoogleIABManager store;

    readonly List<Action> queued = new List<Action>();
    readonly List<Action> due = new List<Action>();
    readonly List<string> owned = new List<string>();
    internal bool payNext;

    internal static GoogleIABManager Store
    {
        get
        {
            if (store == null)
            {
                GameObject go = new GameObject("GoogleIABManager");
                DontDestroyOnLoad(go);
                store = go.AddComponent<GoogleIABManager>();
            }
            return store;
        }
    }

    internal void Init()
    {
        queued.Add(() => billingSupportedEvent?.Invoke());
    }

    internal void QueryInventory()
    {
        List<GooglePurchase> purchases = new List<GooglePurchase>();
        foreach (string sku in owned)
        {
            purchases.Add(new GooglePurchase { productId = sku });
        }
        queued.Add(() => queryInventorySucceededEvent?.Invoke(purchases, new List<GoogleSkuInfo>()));
    }

    internal void Purchase(string sku)
    {
        if (owned.Contains(sku))
        {
            queued.Add(() => purchaseFailedEvent?.Invoke("Item already owned: " + sku));
        }
        else if (payNext)
        {
            payNext = false;
            owned.Add(sku);
            queued.Add(() => purchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku }));
        }
        else
        {
            queued.Add(() => purchaseFailedEvent?.Invoke("Payment declined: this store takes no payments (" + sku + ")"));
        }
    }

    internal void Consume(string sku)
    {
        if (owned.Remove(sku))
        {
            queued.Add(() => consumePurchaseSucceededEvent?.Invoke(new GooglePurchase { productId = sku }));
        }
        else
        {
            queued.Add(() => consumePurchaseFailedEvent?.Invoke("Item not owned: " + sku));
        }
    }

    void Update()
    {
        // Only answers queued before the last frame ended are raised.
        Action[] now = due.ToArray();
        due.Clear();
        foreach (Action raise in now)
        {
            raise();
        }
    }

    void LateUpdate()
    {
        due.AddRange(queued);
        queued.Clear();
    }
}

/// <summary>A purchase the store reports.</summary>
public class GooglePurchase
{
    public string productId { get; set; }
}

/// <summary>Details of a product in the store's catalogue.</summary>
public class GoogleSkuInfo
{
    public string productId { get; set; }

    public string price { get; set; }
}
