/*
 * Singleton that sets up Unibill purchasing and applies completed purchases to the saved game.
 * Start checks that the inventory resource exists, subscribes handlers to Unibiller's events,
 * initialises the biller and caches the purchasable items. BuyPack turns an enum value into an
 * index into that cached array and starts the purchase; the outcome arrives later through
 * onPurchased, which matches the item name to add money or disable ads, sends an analytics hit and
 * saves. The other handlers have empty bodies.
 */
using UnityEngine;

/// <summary>
/// MonoBehaviour for handling Unibill transactions.
/// </summary>
public class UnibillManager : Singleton<UnibillManager> {
    
    /// <summary>
    /// Values 1–6 are gold packs whose names give the amount onPurchased adds; BuyPack turns each
    /// value into an item index.
    /// </summary>
    public enum PurchasableItemEnum
    {
        None = 0,
        Gold1500 = 1,
        Gold4500 = 2,
        Gold17500 = 3,
        Gold50000 = 4,
        Gold200000 = 5,
        Gold750000 = 6,
        NO_ADS = 7,
        BUY_ALL_BUSSES = 8
    }

    #region Private Variables

    /// <summary>
    /// Static and filled once in Start; BuyPack indexes it, so purchases depend on Start having run
    /// with the inventory present.
    /// </summary>
    private static PurchasableItem[] items;

    #endregion

    #region Unity Callbacks

    void Start(){        
        DontDestroyOnLoad(gameObject);

        // Without the inventory resource the object disables itself and returns before subscribing
        // or initialising, leaving items unset.
        if(Resources.Load("unibillInventory.json") == null){
            Debug.LogError("You must define your purchasable inventory within the inventory editor!");
            gameObject.SetActive(false);
            return;
        }

        // Handlers are attached before Initialise, so events raised during initialisation already
        // reach them.
        Unibiller.onBillerReady += onBillerReady;
        Unibiller.onTransactionsRestored += onTransactionsRestored;
        Unibiller.onPurchaseCancelled += onCancelled;
        Unibiller.onPurchaseFailed += onFailed;
        Unibiller.onPurchaseCompleteEvent += onPurchased;
        Unibiller.Initialise();        
        items = Unibiller.AllPurchasableItems;
    }

    #endregion

    #region Private Methods

    private void onBillerReady(UnibillState state){
    }

    private void onTransactionsRestored(bool success){
    }


    private void onPurchased(PurchaseEvent e){ 
        Singleton<AudioManager>.Instance.PlayBuySound();
		// Stays Unknown for pack_8 to pack_10 and for unmatched names, which still log, send the
		// analytics hit and save.
		string myName = "Unknown";

        // Branches are tested in order with Contains, and the first match wins; e.g. an item whose
        // name contains pack_3 adds 17500 and reports Gold17500.
        if (e.PurchasedItem.name.Contains("pack_1"))
        {
            Singleton<SaveScore>.Instance.Money += 1500;
            myName = PurchasableItemEnum.Gold1500.ToString();
        }
        else if (e.PurchasedItem.name.Contains("pack_2"))
        {
            Singleton<SaveScore>.Instance.Money += 4500;
            myName = PurchasableItemEnum.Gold4500.ToString();
        }
        else if (e.PurchasedItem.name.Contains("pack_3"))
        {
            Singleton<SaveScore>.Instance.Money += 17500;
            myName = PurchasableItemEnum.Gold17500.ToString();
        }
        else if (e.PurchasedItem.name.Contains("pack_4"))
        {
            Singleton<SaveScore>.Instance.Money += 50000;
            myName = PurchasableItemEnum.Gold50000.ToString();
        }
        else if (e.PurchasedItem.name.Contains("pack_5"))
        {
            Singleton<SaveScore>.Instance.Money += 200000;
            myName = PurchasableItemEnum.Gold200000.ToString();
        }
        else if (e.PurchasedItem.name.Contains("pack_6"))
        {
            Singleton<SaveScore>.Instance.Money += 750000;
            myName = PurchasableItemEnum.Gold750000.ToString();
        }
        else if (e.PurchasedItem.name.Contains("pack_7"))
        {
            Singleton<SaveScore>.Instance.DisableAds = true;
            myName = PurchasableItemEnum.NO_ADS.ToString();
        }
        else if (e.PurchasedItem.name.Contains("pack_8"))
        {
            
        }
        else if (e.PurchasedItem.name.Contains("pack_9"))
        {
            
        }
        else if (e.PurchasedItem.name.Contains("pack_10"))
        {

        }

		Analytics.gua.sendEventHit("Shop", "Level Pack " + myName, "Bought Level Pack", 1);
		Debug.Log("Level Pack " + myName);
		// Saving after the branch stores the new money or ad flag.
		Singleton<SaveScore>.Instance.SaveLevelData();
    }

    private void onCancelled(PurchasableItem item){
    }

    private void onFailed(PurchasableItem item){
    }

    #endregion

    #region Unibill Methods

    /// <summary>
    /// Buys a pack of the list of purchable enum items.
    /// </summary>
    public void BuyPack(PurchasableItemEnum boughtPack)
    {
        // Gold packs and NO_ADS map to the index one below their enum value, e.g. Gold4500 (2) to
        // index 1; BUY_ALL_BUSSES goes to index 8, and None falls to default and buys nothing.
        switch (boughtPack)
        {
            case PurchasableItemEnum.Gold1500:
                BuyPack(0);
                break;
            case PurchasableItemEnum.Gold4500:
                BuyPack(1);
                break;
            case PurchasableItemEnum.Gold17500:
                BuyPack(2);
                break;
            case PurchasableItemEnum.Gold50000:
                BuyPack(3);
                break;
            case PurchasableItemEnum.Gold200000:
                BuyPack(4);
                break;
            case PurchasableItemEnum.Gold750000:
                BuyPack(5);
                break;
            case PurchasableItemEnum.NO_ADS:
                BuyPack(6);
                break;
            case PurchasableItemEnum.BUY_ALL_BUSSES:
                BuyPack(8);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Buys a pack from the list of purchable items.
    /// </summary>
    public void BuyPack(int  number)
    {
		// The enum name is rebuilt as number + 1, the reverse of that mapping, so index 1 logs
		// Gold4500; this runs before the range check.
		Analytics.gua.sendEventHit("Shop", "Level Pack " + ((PurchasableItemEnum)(number + 1)).ToString(), "Click Level Pack", 1);
		Debug.Log("Level Pack " + ((PurchasableItemEnum)(number + 1)).ToString());

        // An index outside the cached array only logs a warning; no purchase starts.
        if (number >= 0 && number < items.Length)
        {
            Unibiller.initiatePurchase(items[number], string.Empty);
        }
        else
        {
            Debug.LogWarning("The item array doesnt have any items with index " + (number - 1));
        }
    }

    #endregion

}
