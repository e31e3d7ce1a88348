// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers purchases unpaid unless a test sets TestPaymentsAccepted
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing;
public enum ProductType { Consumable }
public enum PurchaseProcessingResult { Complete }
public enum PurchaseFailureReason { PaymentDeclined }
public enum InitializationFailureReason { PurchasingUnavailable }

public partial interface IPurchasingModule { }
public partial interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }
public partial interface IExtensionProvider { T GetExtension<T>(); }
public partial interface IStoreController
{
    ProductCollection products { get; }
    void InitiatePurchase(Product product);
}
public partial interface IStoreListener
{
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    void OnPurchaseFailed(Product i, PurchaseFailureReason p);
}

public partial class StandardPurchasingModule : IPurchasingModule
{
    public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
}

public partial class IDs : IEnumerable
{
    readonly List<string> ids = new();
    public void Add(string id, params string[] stores) => ids.Add(id);
    public IEnumerator GetEnumerator() => ids.GetEnumerator();
}

public partial class ProductDefinition
{
    public string id { get; internal set; }
    public string storeSpecificId { get; internal set; }
}

public partial class Product
{
    public ProductDefinition definition { get; internal set; }
    public bool availableToPurchase { get; internal set; } = true;
    public bool hasReceipt { get; internal set; }
    public string transactionID { get; internal set; }
}

public partial class ProductCollection
{
    internal readonly List<Product> list = new();
    public Product WithID(string id) => list.Find(p => p.definition.id == id);
}

public partial class PurchaseEventArgs
{
    public Product purchasedProduct { get; internal set; }
}

public partial class ConfigurationBuilder
{
    internal readonly List<string> ids = new();
    public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
    public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs) { if (!ids.Contains(id)) ids.Add(id); return this; }
}

public static partial class UnityPurchasing
{
    /// <summary>
    /// Calls OnInitialized at once, synchronously, with every added product available; Unity IAP
    /// answers later, once the store replies.
    /// </summary>
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
    {
        var store = new StandInStore { listener = listener };
        foreach (var id in builder.ids) store.products.list.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id } });
        listener.OnInitialized(store, store);
    }
}

public partial class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
{
    public static bool TestPaymentsAccepted;
    internal IStoreListener listener;
    public ProductCollection products { get; } = new();
    public void InitiatePurchase(Product product)
    {
        if (!TestPaymentsAccepted) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
        product.hasReceipt = true;
        product.transactionID = Guid.NewGuid().ToString();
        // The value ProcessPurchase returns is ignored; in Unity IAP it decides whether the
        // purchase is left pending.
        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
    }
    public T GetExtension<T>() => this is T t ? t : default;
    /// <summary>
    /// Reports success without replaying any purchase, unlike Unity IAP's Apple restore, which
    /// sends restored purchases through ProcessPurchase.
    /// </summary>
    public void RestoreTransactions(Action<bool> callback) => callback(true);
}
