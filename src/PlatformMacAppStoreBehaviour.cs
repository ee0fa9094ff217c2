/*
 * Handles Mac App Store in-app purchases and restores through the StoreKit binding. The inherited
 * state field (Idle, Purchasing or Restoring) decides how each StoreKit event is handled.
 * EnableIAPEvents must run first: it subscribes the handlers and requests the premium product
 * list. StartIAPurchase then buys at once if the list has arrived, or requests it, and the list
 * handler resumes any pending purchase. Failures, cancels and completed restores end in
 * FinishPurchase, which tells the upgrade screen and sets the state back to Idle. Product IDs are
 * a fixed prefix followed by the upgrade screen's purchase item.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformMacAppStoreBehaviour : NorvitiaPlatformMonobehaviour {

    /// <summary>
    /// Filled by the product list event and read by GetProductPrice; it stays null until the first
    /// list arrives.
    /// </summary>
    public List<StoreKitProduct> products;
    /// <summary>
    /// Once true, StartIAPurchase skips the product request and buys directly.
    /// </summary>
    public bool retrievedProducts = false;

    public override void StartIAPurchase() {
        // State and prefix are set before the payments check, so even the parental-controls exit
        // passes through FinishPurchase.
        state = PurchaseState.Purchasing;
        IAPString = "com.example.mac.mahjongsolitaireepic.";

        if (!StoreKitBinding.canMakePayments()) {
            FinishPurchase();
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("parental controls"), Globals.TextManager.GetText("OK"), "", "", null);
            return;
        }

        if (retrievedProducts) {
            InitiatePurchase();
        }
        else {
            // Only the item being bought is requested; the purchase continues in
            // productListReceivedEventMacAppStore.
            StoreKitBinding.requestProductData(new string[] { this.IAPString + SceneMain.Instance.TheUpgradeBehaviour.GetPurchaseItem() });
        }
    }

    public void InitiatePurchase() {
        // Buys only if still Purchasing, so a product list that arrives after a cancel or failure
        // starts no purchase. Fullscreen is left first and recorded on the upgrade screen; the
        // quantity is always 1.
        if (state == PurchaseState.Purchasing) {
            if (Screen.fullScreen) {
                SceneMain.Instance.TheUpgradeBehaviour.wasFullscreen = true;
                Screen.fullScreen = false;
            }
            StoreKitBinding.purchaseProduct(this.IAPString + SceneMain.Instance.TheUpgradeBehaviour.GetPurchaseItem(), 1);
        }
    }

    public string GetProductPrice(string id) {
        if (products != null) {
            foreach (StoreKitProduct prod in products) {
                // Matches by substring, so the first product whose ID contains id wins. ",00" and
                // ".00" are stripped, turning "$4.00" into "$4". Returns "" when there is no list
                // or no match.
                if (prod.productIdentifier.Contains(id)) {
                    return prod.formattedPrice.Replace(",00", "").Replace(".00", "");
                }
            }
        }
        return "";
    }

    public override void RestorePurchases() {
        // Restoring goes through the same payments check; the outcome arrives in the
        // restore-finished or restore-failed handler.
        state = PurchaseState.Restoring;

        if (!StoreKitBinding.canMakePayments()) {
            FinishPurchase();
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("parental controls"), Globals.TextManager.GetText("OK"), "", "", null);
            return;
        }

        StoreKitBinding.restoreCompletedTransactions();
    }

    protected override void FinishPurchase() {
        SceneMain.Instance.TheUpgradeBehaviour.FinishThePurchase();
        state = PurchaseState.Idle;
    }

    protected override void PurchaseSuccessful(bool restoring) {
        // The upgrade screen is told which kind of success this was before the state returns to
        // Idle.
        SceneMain.Instance.TheUpgradeBehaviour.PurchaseWasSuccessful(restoring);
        FinishPurchase();
    }

    public override void EnableIAPEvents() {
        // Each subscription here must be matched by a removal in DisableIAPEvents, or handlers
        // would fire twice after re-enabling.
        Debug.Log("EnableIAPEvents");

        // listen to all the events we care about
        StoreKitManager.productPurchaseAwaitingConfirmationEvent += productPurchaseAwaitingConfirmationEventMacAppStore;
        StoreKitManager.purchaseSuccessfulEvent += purchaseSuccessfulEventMacAppStore;
        StoreKitManager.purchaseCancelledEvent += purchaseCancelledEventMacAppStore;
        StoreKitManager.purchaseFailedEvent += purchaseFailedEventMacAppStore;
        StoreKitManager.productListReceivedEvent += productListReceivedEventMacAppStore;
        StoreKitManager.productListRequestFailedEvent += productListRequestFailedEventMacAppStore;
        StoreKitManager.restoreTransactionsFailedEvent += restoreTransactionsFailedEventMacAppStore;
        StoreKitManager.restoreTransactionsFinishedEvent += restoreTransactionsFinishedEventMacAppStore;
        StoreKitManager.paymentQueueUpdatedDownloadsEvent += paymentQueueUpdatedDownloadsEventMacAppStore;

        // request our products so we can have them ready
        IAPString = "com.example.mac.mahjongsolitaireepic.";
        // Preloads the list with the "premium" product ID, whereas purchases use GetPurchaseItem.
        StoreKitBinding.requestProductData(new string[] { this.IAPString + "premium" });
    }

    // Remove all the event handlers
    public override void DisableIAPEvents() {
        StoreKitManager.productPurchaseAwaitingConfirmationEvent -= productPurchaseAwaitingConfirmationEventMacAppStore;
        StoreKitManager.purchaseSuccessfulEvent -= purchaseSuccessfulEventMacAppStore;
        StoreKitManager.purchaseCancelledEvent -= purchaseCancelledEventMacAppStore;
        StoreKitManager.purchaseFailedEvent -= purchaseFailedEventMacAppStore;
        StoreKitManager.productListReceivedEvent -= productListReceivedEventMacAppStore;
        StoreKitManager.productListRequestFailedEvent -= productListRequestFailedEventMacAppStore;
        StoreKitManager.restoreTransactionsFailedEvent -= restoreTransactionsFailedEventMacAppStore;
        StoreKitManager.restoreTransactionsFinishedEvent -= restoreTransactionsFinishedEventMacAppStore;
        StoreKitManager.paymentQueueUpdatedDownloadsEvent -= paymentQueueUpdatedDownloadsEventMacAppStore;
    }


    #region IAP Handlers

    // Called when the product list is received
    public void productListReceivedEventMacAppStore(List<StoreKitProduct> prods) {
        Debug.Log("productListReceivedEventMacAppStore");

        // Stores the list for price lookups and resumes a purchase that was waiting on it.
        products = prods;
        retrievedProducts = true;
        if (state == PurchaseState.Purchasing) {
            InitiatePurchase();
        }
    }


    // Called when the product list fails to download due to an iTunes Connect error
    public void productListRequestFailedEventMacAppStore(string msg) {
        Debug.Log("productListRequestFailedEventMacAppStore: " + msg);

        // A failed product request is crash-logged and ends any pending purchase or restore.
        NorvitiaExceptionHandler.Instance.CrashLog(msg, "productListRequestFailedEventMacAppStore");

        FinishPurchase();
    }


    public void productPurchaseAwaitingConfirmationEventMacAppStore(StoreKitTransaction trans) {
    }


    public void purchaseSuccessfulEventMacAppStore(StoreKitTransaction trans) {
        Debug.Log("purchaseSuccessfulEventMacAppStore ");

        // Success counts only while Purchasing; restores report through
        // restoreTransactionsFinishedEventMacAppStore instead.
        if (state == PurchaseState.Purchasing) {
            // Purchase is done.
            PurchaseSuccessful(false);
        }
    }


    public void purchaseFailedEventMacAppStore(string msg) {
        Debug.Log("purchaseFailedEventMacAppStore: " + msg);

        // Failures are crash-logged; cancels, below, only end the purchase.
        NorvitiaExceptionHandler.Instance.CrashLog(msg, "purchaseFailedEventMacAppStore");
        FinishPurchase();
    }

    public void purchaseCancelledEventMacAppStore(string msg) {
        Debug.Log("purchaseCancelledEventMacAppStore: " + msg);

        FinishPurchase();
    }

    public void receiptValidationFailedEventMacAppStore(string msg) {
    }

    public void receiptValidationRawResponseReceivedEventMacAppStore(string msg) {
    }

    public void receiptValidationSuccessfulEventMacAppStore() {
    }

    public void restoreTransactionsFailedEventMacAppStore(string msg) {
        Debug.Log("restoreTransactionsFailedEventMacAppStore: " + msg);

        // Ends the restore first, then shows the restore-failed text together with the
        // check-internet hint.
        FinishPurchase();
        SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("restore failed") + "\n" + Globals.TextManager.GetText("CHECK INTERNET"), Globals.TextManager.GetText("OK"), "", "", null);
    }


    public void restoreTransactionsFinishedEventMacAppStore() {
        Debug.Log("restoreTransactionsFinishedEventMacAppStore ");

        // Find out if we have an active transaction for our product.
        List<StoreKitTransaction> transactions = StoreKitBinding.getAllSavedTransactions();
        // Looks for a saved transaction whose ID exactly equals the prefix plus the current
        // purchase item.
        bool found = false;

        foreach (StoreKitTransaction transaction in transactions) {
            if (transaction.productIdentifier == this.IAPString + SceneMain.Instance.TheUpgradeBehaviour.GetPurchaseItem()) {
                found = true;
                break;
            }
        }

        if (found) {
            // The confirmation is skipped when silentRestore is set, but success is still reported
            // with restoring set to true.
            if (!SceneMain.Instance.TheUpgradeBehaviour.silentRestore) {
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("restore complete"), Globals.TextManager.GetText("OK"), "", "", null);
            }
            PurchaseSuccessful(true);
        }
        else {
            // When no match is found, the "restore none" message is shown and the restore is
            // ended.
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("restore none"), Globals.TextManager.GetText("OK"), "", "", null);
            FinishPurchase();
        }
    }

    private void paymentQueueUpdatedDownloadsEventMacAppStore(List<StoreKitDownload> downloads) {
    }

    #endregion
}
