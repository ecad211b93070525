// Stand-in for the Unibill in-app billing plug-in, that is for a billing service: nothing is sold here. Initialise reports
// the biller ready; every purchase is answered unpaid on the next frame through onPurchaseFailed. Only a test's own call of
// Unibiller.CompletePurchaseForTest makes a purchase complete; nothing else calls it.
using System;
using Unibill;

public static class Unibiller
{
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

	private static readonly UnibillError[] NoErrors = new UnibillError[0];

	public static bool Initialised { get; private set; }

	public static UnibillError[] Errors
	{
		get { return NoErrors; }
	}

	public static void Initialise()
	{
		Initialised = true;
		if (onBillerReady != null)
			onBillerReady(UnibillState.SUCCESS);
	}

	public static void initiatePurchase(string id, string payload)
	{
		UnityEngine.Host.Print("[billing] purchase of " + id + " asked; no payment is made");
		PluginRunner.Later(0f, () =>
		{
			if (onPurchaseFailed != null)
				onPurchaseFailed(new PurchaseFailedEvent(PurchaseFailureReason.PaymentDeclined, "The payment was not made."));
		});
	}

	/// <summary>For tests only: answers a purchase of the item as paid.</summary>
	public static void CompletePurchaseForTest(string id)
	{
		if (onPurchaseCompleteEvent != null)
			onPurchaseCompleteEvent(new PurchaseEvent(new PurchasableItem(id)));
	}
}

public enum UnibillState
{
	SUCCESS
}

/// <summary>No error is ever reported, so Unibiller.Errors is always empty.</summary>
public enum UnibillError
{
}

public class PurchasableItem
{
	internal PurchasableItem(string id)
	{
		Id = id;
	}

	public string Id { get; private set; }
}

namespace Unibill
{
	public class PurchaseEvent
	{
		internal PurchaseEvent(PurchasableItem item)
		{
			PurchasedItem = item;
		}

		public PurchasableItem PurchasedItem { get; private set; }
	}

	public class PurchaseFailedEvent
	{
		internal PurchaseFailedEvent(PurchaseFailureReason reason, string message)
		{
			Reason = reason;
			Message = message;
		}

		public PurchaseFailureReason Reason { get; private set; }
		public string Message { get; private set; }
	}

	public enum PurchaseFailureReason
	{
		UserCancelled,
		PaymentDeclined
	}
}
