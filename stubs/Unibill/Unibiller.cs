// Stand-in for the in-app billing plug-in. It answers unpaid: Initialise() reads the inventory the game ships
// (Resources/unibillInventory.json, a JSON array of items with a "name") into AllPurchasableItems and reports
// the biller ready; initiatePurchase() never completes a purchase, it reports it failed. Nothing here raises
// onPurchaseCompleteEvent.
using System;
using System.Text.Json;
using UnityEngine;

public enum UnibillState { SUCCESS }

public class PurchasableItem {
	public string name;
}

public class PurchaseEvent {
	public PurchaseEvent (PurchasableItem purchasedItem) {
		PurchasedItem = purchasedItem;
	}

	public PurchasableItem PurchasedItem { get; private set; }
}

public static class Unibiller {

	public static event Action<UnibillState> onBillerReady;
	public static event Action<bool> onTransactionsRestored;
	public static event Action<PurchasableItem> onPurchaseCancelled;
	public static event Action<PurchasableItem> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

	public static PurchasableItem[] AllPurchasableItems { get; private set; }

	public static void Initialise () {
		TextAsset inventory = (TextAsset)Resources.Load("unibillInventory.json");
		AllPurchasableItems = JsonSerializer.Deserialize<PurchasableItem[]>(inventory.text, new JsonSerializerOptions { IncludeFields = true });
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static void initiatePurchase (PurchasableItem item, string developerPayload) {
		Debug.Log("Purchase of " + item.name + " failed (billing stand-in: unpaid)");
		if (onPurchaseFailed != null)
			onPurchaseFailed(item);
	}
}
