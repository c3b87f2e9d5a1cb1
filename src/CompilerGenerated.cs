using UnityEngine;
using Soomla.Store;

// The delegates and adapters that let scenePoker's routines hand its methods to NGUI's and the
// store's event fields.
namespace CompilerGenerated {

	public delegate void ClickHandler();

	public delegate void GameObjectHandler(object @event);

	public delegate void PurchaseHandler(PurchasableVirtualItem pvi, string payload, object extra);

	public static class ClickAdapter {
		public static UIEventListener.VoidDelegate Adapt(ClickHandler handler) {
			return go => handler();
		}
	}

	public static class BoolClickAdapter {
		/// <summary>
		/// Runs the handler once a press, when the button goes down.
		/// </summary>
		public static UIEventListener.BoolDelegate Adapt(ClickHandler handler) {
			return (go, isPressed) => { if (isPressed) handler(); };
		}
	}

	public static class GameObjectClickAdapter {
		public static UIEventListener.VoidDelegate Adapt(GameObjectHandler handler) {
			return go => handler(go);
		}
	}

	public static class PurchaseAdapter {
		public static System.Action<PurchasableVirtualItem, string, object> Adapt(PurchaseHandler handler) {
			return (pvi, payload, extra) => handler(pvi, payload, extra);
		}
	}
}
