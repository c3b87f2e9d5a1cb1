// Stand-in for the store plug-in (Soomla.Store and its Soomla.Store.Engine.InitStore wrapper):
// billing is not rebuilt. No price is known and every purchase answers unpaid: BuyItem raises
// OnMarketPurchaseCancelled. Only a test's own call of StoreEvents.OnMarketPurchase pays.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
	public class VirtualItem
	{
		public VirtualItem(string itemId) { ItemId = itemId; }
		public string ItemId { get; private set; }
	}

	public class PurchasableVirtualItem : VirtualItem
	{
		public PurchasableVirtualItem(string itemId) : base(itemId) { }
	}

	public class StoreInfo
	{
	}

	public class StoreEvents
	{
		public static Action<PurchasableVirtualItem, string, object> OnMarketPurchase;
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;
		public static Action<List<VirtualItem>> OnMarketItemsRefreshFinished;
	}
}

namespace Soomla.Store.Engine
{
	public class InitStore
	{
		public void Start() { Debug.Log("Store: no billing here; purchases answer unpaid"); }

		/// <summary>The market price of an item: none is known without billing.</summary>
		public string GetPrice(string itemId) { return string.Empty; }

		/// <summary>Asks to buy an item: unpaid, so the purchase is cancelled.</summary>
		public void BuyItem(string itemId)
		{
			Debug.Log("Store: " + itemId + " not paid");
			StoreEvents.OnMarketPurchaseCancelled?.Invoke(new PurchasableVirtualItem(itemId));
		}
	}
}
