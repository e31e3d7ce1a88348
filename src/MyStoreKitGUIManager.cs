/*
 * Applies finished purchases by product id. The three hero ids set enabledHeroes entries 3, 4 and
 * 5, and the two skill ids write skill names into skills slots 2 and 3. It then refreshes the hero
 * board or game manager if either is present and enabled, and saves progress through HTTP.
 * Verified signature data is parsed as JSON, and each order's productId goes through the same
 * grant path. Start keeps this object across scene loads and sets the static instance. The
 * restoring flag blocks overlapping restore requests until OnRestoreFinish clears it.
 */
using System.Collections.Generic;
using Prime31;
using MelveLor;
using UnityEngine;

public class MyStoreKitGUIManager : Prime31.MonoBehaviourGUI
{
    public static MyStoreKitGUIManager instance;
    public static string HERO_3 = "com.brarolin.aliendefence.marksman";
    public static string HERO_1 = "com.brarolin.aliendefence.support";
    public static string HERO_2 = "com.brarolin.aliendefence.heavygunner";
    public static string SKILL_1 = "com.brarolin.aliendefence.mobiturret";
    public static string SKILL_2 = "com.brarolin.aliendefence.overcharge";
	public static string TEST_1 = "com.belravia.novadefence.test1";

    public static void OnPurchaseSuccessfulTest(string productIdentifier)
    {
        Debug.Log("Purchase complete --- " + productIdentifier);

		// The test id only logs and is granted nothing.
		if (productIdentifier == TEST_1)// test
		{
			Debug.Log("purchase success test111111111");
		}
		
        if (productIdentifier == HERO_1)
        {
            if (MapSelect.gameData != null)
            {
                // HERO_1 unlocks hero slot 3, HERO_2 slot 4 and HERO_3 slot 5.
                MapSelect.gameData.enabledHeroes[3] = true;
            }

            if (HeroBoard.instance != null && HeroBoard.instance.enabled)
            {
                HeroBoard.instance.UpdateData();
                HeroBoard.instance.UpdateSelectButton();
            }
        }

        if (productIdentifier == HERO_2)
        {
            if (MapSelect.gameData != null)
            {
                MapSelect.gameData.enabledHeroes[4] = true;
            }

            if (HeroBoard.instance != null && HeroBoard.instance.enabled)
            {
                HeroBoard.instance.UpdateData();
                HeroBoard.instance.UpdateSelectButton();
            }
        }

        if (productIdentifier == HERO_3)
        {
            if (MapSelect.gameData != null)
            {
                MapSelect.gameData.enabledHeroes[5] = true;
            }

            if (HeroBoard.instance != null && HeroBoard.instance.enabled)
            {
                HeroBoard.instance.UpdateData();
                HeroBoard.instance.UpdateSelectButton();
            }
        }
        if (productIdentifier == SKILL_1)
        {
            if (MapSelect.gameData != null)
            {
                MapSelect.gameData.skills[2] = "MobilTurret";
            }

            if (GameManager.instance != null && GameManager.instance.enabled)
            {
                GameManager.instance.UpdateSkills();
            }
        }

        if (productIdentifier == SKILL_2)
        {
            if (MapSelect.gameData != null)
            {
                MapSelect.gameData.skills[3] = "Overcharge";
            }

            if (GameManager.instance != null && GameManager.instance.enabled)
            {
                GameManager.instance.UpdateSkills();
            }
        }

        // Runs for every id, including unknown ones, so HTTP.instance must exist when a purchase
        // completes.
        HTTP.instance.SaveGameProgress();
    }

    // Use this for initialization
    void Start()
    {
        // Kept across scene loads so purchase callbacks still reach it after the menu scene
        // unloads.
        DontDestroyOnLoad(gameObject);

        instance = this;

        string key = "YOUR_STORE_PUBLIC_KEY";
    }
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Menu))
        {
            string key = "YOUR_STORE_PUBLIC_KEY";
        }
    }

    public void OnPurchaseSuccessful(string productIdentifier)
    {
        OnPurchaseSuccessfulTest(productIdentifier);
		// Analytics gets only the product id, with price 0 and quantity 1.
		BraroLinAnalytics.purchaseTracking( string.Empty, string.Empty, productIdentifier, 0, 1, false, string.Empty );
       
    }
    public bool restoring = false;
    public void purchaseSignatureVerifiedEvent(string signatureData)
    {
		// Expects an object with an "orders" array whose entries each hold a "productId"; each
		// order is granted in order.
		Dictionary< string, object > dic = MiniJSON.Json.Deserialize( signatureData ) as Dictionary< string, object >;
		
		
		List< object > orders = dic[ "orders" ] as List<object>;
		foreach ( object o in orders )
		{
			Dictionary< string, object > order = o as Dictionary< string, object >;
			
			string productId = order[ "productId" ] as string;
		
			OnPurchaseSuccessfulTest( productId );
		}
    }

    public void OnRestoreFinish()
    {
        restoring = false;
    }

    public void RequestRestorePuschased()
    {
        // Set until OnRestoreFinish, so a second request made during a restore returns at once.
        if (restoring)
        {
            return;
        }
        restoring = true;

        GetInventoryItems();
    }

    public void GetInventoryItems()
    {

        string[] purchasedIds = { HERO_1, HERO_2, HERO_3, SKILL_1, SKILL_2 };
    }
    public void PurchaseProduct(string productIdentifier)
    {
        Debug.Log("preparing to purchase product: " + productIdentifier);

        Purchaser.instance.BuyProductPackages(productIdentifier,string.Empty);
    }

    public void ConsumeProduct( string productIdentifier )
    {
        Debug.Log("preparing to purchase product: " + productIdentifier);
    }
}
