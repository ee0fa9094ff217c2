// Stand-in for Prime31's StoreKit plug-in (App Store purchases): not Prime31 nor StoreKit; it answers unpaid (a purchase is cancelled, a restore finds nothing) unless a test sets AnswerPaid. Events come on a later frame.
using System;
using System.Collections.Generic;
using Prime31;

public class StoreKitProduct
{
	public string productIdentifier;
	public string formattedPrice;
}

public class StoreKitTransaction
{
	public string productIdentifier;
}

public class StoreKitDownload {}

public static class StoreKitBinding
{
	// Stand-in only: set by a test's own call, never by the game or the host; then the user owns every product the store was asked about.
	public static bool AnswerPaid;

	const string price = "$2.99";
	static readonly List<string> asked = new List<string>();
	static readonly List<StoreKitTransaction> saved = new List<StoreKitTransaction>();

	public static bool canMakePayments() { return true; }

	public static void requestProductData(string[] productIdentifiers)
	{
		var products = new List<StoreKitProduct>();
		foreach (var id in productIdentifiers)
		{
			ask(id);
			products.Add(new StoreKitProduct { productIdentifier = id, formattedPrice = price });
		}
		StoreKitManager.productListReceived(products);
	}

	public static void purchaseProduct(string productIdentifier, int quantity)
	{
		ask(productIdentifier);
		if (AnswerPaid)
			StoreKitManager.purchaseSuccessful(save(productIdentifier));
		else
			StoreKitManager.purchaseCancelled("Payment cancelled: " + productIdentifier + " was not paid for");
	}

	public static void restoreCompletedTransactions()
	{
		if (AnswerPaid)
			foreach (var id in asked)
				if (!saved.Exists(t => t.productIdentifier == id))
					save(id);
		StoreKitManager.restoreTransactionsFinished();
	}

	public static List<StoreKitTransaction> getAllSavedTransactions() { return new List<StoreKitTransaction>(saved); }

	static void ask(string id)
	{
		if (!asked.Contains(id))
			asked.Add(id);
	}

	static StoreKitTransaction save(string id)
	{
		var transaction = new StoreKitTransaction { productIdentifier = id };
		saved.Add(transaction);
		return transaction;
	}
}

public static class StoreKitManager
{
	public static event Action<StoreKitTransaction> productPurchaseAwaitingConfirmationEvent, purchaseSuccessfulEvent;
	public static event Action<string> purchaseCancelledEvent, purchaseFailedEvent, productListRequestFailedEvent, restoreTransactionsFailedEvent;
	public static event Action<List<StoreKitProduct>> productListReceivedEvent;
	public static event Action restoreTransactionsFinishedEvent;
	public static event Action<List<StoreKitDownload>> paymentQueueUpdatedDownloadsEvent;

	internal static void productListReceived(List<StoreKitProduct> products) { StandInEvents.Later(() => productListReceivedEvent.fire(products)); }

	internal static void purchaseSuccessful(StoreKitTransaction transaction) { StandInEvents.Later(() => purchaseSuccessfulEvent.fire(transaction)); }

	internal static void purchaseCancelled(string error) { StandInEvents.Later(() => purchaseCancelledEvent.fire(error)); }

	internal static void restoreTransactionsFinished() { StandInEvents.Later(() => restoreTransactionsFinishedEvent.fire()); }
}
