/*
 * Sells five consumable in-game items through Unity IAP. Start keeps the object across scenes and
 * starts initialisation once, registering each product under one ID for both Apple and Google
 * stores. Unity then calls OnInitialized, which stores the controller and extension provider in
 * static fields. Buy and restore calls check those fields first. BuyProductPackages turns a pack
 * name into a purchase request. ProcessPurchase receives finished purchases, grants the item
 * through MyStoreKitGUIManager and reports it to analytics.
 */
using System;
using LitJson;
using MelveLor;
using UnityEngine.Purchasing;
using UnityEngine;

namespace MelveLor
{
    public class Purchaser : MonoBehaviour, IStoreListener
    {
        public static Purchaser instance;

        /// <summary>
        /// Static, so a later Purchaser instance sees the controller set by an earlier one, and its
        /// Start skips initialisation.
        /// </summary>
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// Store product IDs. ProcessPurchase passes these same strings to MyStoreKitGUIManager
        /// when it grants an item.
        /// </summary>
        public static string HERO_3 = "com.brarolin.aliendefence.marksman";
        public static string HERO_1 = "com.brarolin.aliendefence.support";
        public static string HERO_2 = "com.brarolin.aliendefence.heavygunner";
        public static string SKILL_1 = "com.brarolin.aliendefence.mobiturret";
        public static string SKILL_2 = "com.brarolin.aliendefence.overcharge";

        public static string kProductIDConsumable = "consumable";
        public static string kProductIDNonConsumable = "nonconsumable";
        public static string kProductIDSubscription = "subscription";

        void Start()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            if (m_StoreController == null)
            {
                this.InitializePurchasing();
            }
        }

        /// <summary>
        /// Returns at once when already initialised. Otherwise it builds the product catalogue and
        /// starts asynchronous initialisation, whose outcome arrives in OnInitialized or
        /// OnInitializeFailed.
        /// </summary>
        public void InitializePurchasing()
        {
            if (IsInitialized())
            {
                return;
            }
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Each product uses one ID as both its product id and its store-specific id for each
            // store.
            builder.AddProduct(HERO_1, ProductType.Consumable, new IDs
            {
                { HERO_1, "AppleAppStore" },
                { HERO_1, "GooglePlay" },
            });
            builder.AddProduct(HERO_2, ProductType.Consumable, new IDs
            {
                { HERO_2, "AppleAppStore" },
                { HERO_2, "GooglePlay" },
            });
            builder.AddProduct(HERO_3, ProductType.Consumable, new IDs
            {
                { HERO_3, "AppleAppStore" },
                { HERO_3, "GooglePlay" },
            });
            builder.AddProduct(SKILL_1, ProductType.Consumable, new IDs
            {
                { SKILL_1, "AppleAppStore" },
                { SKILL_1, "GooglePlay" },
            });
            builder.AddProduct(SKILL_2, ProductType.Consumable, new IDs
            {
                { SKILL_2, "AppleAppStore" },
                { SKILL_2, "GooglePlay" },
            });
            // Initialize returns before the store is ready. Until OnInitialized runs, BuyProductID
            // ignores purchase requests.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Both references are set together in OnInitialized, so this turns true only after
        /// successful initialisation.
        /// </summary>
        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        public void BuyConsumable()
        {
            BuyProductID(kProductIDConsumable);
        }

        /// <summary>
        /// Only the five known product IDs start a purchase; any other name does nothing. valPrice
        /// is only logged.
        /// </summary>
        public void BuyProductPackages(string namePack, string valPrice)
        {
            if (namePack == HERO_1)
            {
                Out.Log("request buy HERO_1" + valPrice);
                BuyProductID(HERO_1);
            }
            else if (namePack == HERO_2)
            {
                Out.Log("request buy HERO_2" + valPrice);
                BuyProductID(HERO_2);
            }
            else if (namePack == HERO_3)
            {
                Out.Log("request buy HERO_3" + valPrice);
                BuyProductID(HERO_3);
            }
            else if (namePack == SKILL_1)
            {
                Out.Log("request buy SKILL_1" + valPrice);
                BuyProductID(SKILL_1);
            }
            else if (namePack == SKILL_2)
            {
                Out.Log("request buy SKILL_2" + valPrice);
                BuyProductID(SKILL_2);
            }
        }

        public void BuyNonConsumable()
        {
            BuyProductID(kProductIDNonConsumable);
        }


        public void BuySubscription()
        {
            BuyProductID(kProductIDSubscription);
        }

        /// <summary>
        /// Starts the store purchase flow only when the store is initialised and the product exists
        /// and is available. Otherwise nothing happens, and the caller gets no signal.
        /// </summary>
        void BuyProductID(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                }
            }
            else
            {
            }
        }

        /// <summary>
        /// Restores only on iPhone and macOS players, through the Apple extension. The callback
        /// result is not used, and other platforms do nothing. Restored transactions arrive through
        /// ProcessPurchase.
        /// </summary>
        public void RestorePurchases()
        {
            if (!IsInitialized())
            {
                Debug.Log("RestorePurchases FAIL. Not initialized.");
                return;
            }

            if (Application.platform == RuntimePlatform.IPhonePlayer ||
                Application.platform == RuntimePlatform.OSXPlayer)
            {
                IAppleExtensions apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
                apple.RestoreTransactions((result) =>
                {
                });
            }
            else
            {
            }
        }

        /// <summary>
        /// Called by Unity IAP when initialisation succeeds. After this, IsInitialized returns
        /// true.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_StoreController = controller;
            m_StoreExtensionProvider = extensions;
        }


        /// <summary>
        /// Failure is only logged, so the controller stays null. The Start of a later Purchaser
        /// instance would then try to initialise again.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }


        /// <summary>
        /// Matches the product ID ordinally against the five items. A match grants the item and
        /// tracks the purchase with an empty type, zero value and quantity 1.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            if (string.Equals(args.purchasedProduct.definition.id, HERO_1, StringComparison.Ordinal))
            {
                Debug.Log("ProcessPurchase HERO_1  " + args.purchasedProduct.hasReceipt + "  " + args.purchasedProduct.transactionID);
                MyStoreKitGUIManager.OnPurchaseSuccessfulTest(HERO_1);

                BraroLinAnalytics.purchaseTracking(args.purchasedProduct.transactionID, string.Empty, HERO_1, 0.0d, 1, false, string.Empty);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, HERO_2, StringComparison.Ordinal))
            {
                Debug.Log("ProcessPurchase HERO_2  " + args.purchasedProduct.hasReceipt + "  " + args.purchasedProduct.transactionID);
                MyStoreKitGUIManager.OnPurchaseSuccessfulTest(HERO_2);

                BraroLinAnalytics.purchaseTracking(args.purchasedProduct.transactionID, string.Empty, HERO_2, 0.0d, 1, false, string.Empty);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, HERO_3, StringComparison.Ordinal))
            {
                Debug.Log("ProcessPurchase HERO_3  " + args.purchasedProduct.hasReceipt + "  " + args.purchasedProduct.transactionID);
                MyStoreKitGUIManager.OnPurchaseSuccessfulTest(HERO_3);

                BraroLinAnalytics.purchaseTracking(args.purchasedProduct.transactionID, string.Empty, HERO_3, 0.0d, 1, false, string.Empty);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, SKILL_1, StringComparison.Ordinal))
            {
                Debug.Log("ProcessPurchase SKILL_1  " + args.purchasedProduct.hasReceipt + "  " + args.purchasedProduct.transactionID);
                MyStoreKitGUIManager.OnPurchaseSuccessfulTest(SKILL_1);

                BraroLinAnalytics.purchaseTracking(args.purchasedProduct.transactionID, string.Empty, SKILL_1, 0.0d, 1, false, string.Empty);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, SKILL_2, StringComparison.Ordinal))
            {
                Debug.Log("ProcessPurchase SKILL_2  " + args.purchasedProduct.hasReceipt + "  " + args.purchasedProduct.transactionID);
                MyStoreKitGUIManager.OnPurchaseSuccessfulTest(SKILL_2);

                BraroLinAnalytics.purchaseTracking(args.purchasedProduct.transactionID, string.Empty, SKILL_2, 0.0d, 1, false, string.Empty);
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
            {
            }
            else if (string.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
            {
            }
            // Returning Complete for every product, matched or not, tells Unity IAP the purchase
            // is handled, so it is not delivered again.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// Only logs the store-specific ID and the reason; nothing is granted.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
        }
    }
}
