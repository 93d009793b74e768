/*
 * Handles in-app purchases of consumable products through Unity IAP and reports them to the game's
 * player service. InitializePurchasing registers each shop key as a consumable and hands this
 * object to UnityPurchasing.Initialize. The store then calls OnInitialized, which keeps the
 * controller and extension provider in static fields and passes the product list to onInit.
 * BuyProduct allows one purchase at a time: OperationStarted stores the completion callback and
 * broadcasts START, and OperationCompleted invokes and clears it and broadcasts SUCCESS.
 * ProcessPurchase sends the receipt to the server and confirms the pending purchase only after a
 * non-null reply.
 */
using ElriVex.Command;
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using ElriVex.Main;
using Facebook.Unity;
using Gen;

namespace ElriVex.Main
{
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These are static, so all Purchaser instances share the initialized state. IsInitialized
    /// requires both fields to be set.
    /// </summary>
    private static IStoreController _storeController;
    private static IExtensionProvider _storeExtensionProvider;


    private Action<ProductCollection> _onInit;
    private Action<FAvaUpdate> _onPurchase;
    private Action<string> _onError;
    /// <summary>
    /// Non-null only while a purchase started by BuyProduct is in progress. OperationStarted uses
    /// it as the busy flag.
    /// </summary>
    private Action _onOperationCompleted;

    public void InitializePurchasing(Dictionary<string, ProductLot> shopConfigCoins, Action<ProductCollection> onInit, Action<FAvaUpdate> onPurchase, Action<string> onError)
    {
		// Once the store is set up, a later call returns before replacing the callbacks, so the
		// onInit, onPurchase and onError from the earlier call stay in use.
		if (IsInitialized()) {
			return;
		}

        Debug.Log("Started InitializePurchasing");

        _onInit = onInit;
        _onPurchase = onPurchase;
        _onError = onError;

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        // Only the dictionary keys are read, as product ids. Every product is registered as
        // Consumable.
        foreach (var item in shopConfigCoins)
        {
            builder.AddProduct(item.Key, ProductType.Consumable);
        }
    
        // The result arrives later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return _storeController != null && _storeExtensionProvider != null;
    }


    public void BuyProduct(string productId, Action onOperationCompleted)
    {
        Debug.Log("BuyProduct");

        // When another purchase is still running, the call is refused and onOperationCompleted is
        // neither stored nor invoked.
        if (!OperationStarted(onOperationCompleted)) {
            return;
        }

        // After OperationStarted succeeds, each early exit must call OperationCompleted. Otherwise
        // _onOperationCompleted stays set and every later BuyProduct is refused as in progress.
        if (!IsInitialized())
        {
            HandleErrorWithLog("BuyProduct() method failed: not initialized, productId: " + productId);
            OperationCompleted();
            return;
        }

        Product product = _storeController.products.WithID(productId);
        if (product == null)
        {
            HandleErrorWithLog("BuyProduct() method failed: product is not found, productId: " + productId);
            OperationCompleted();
            return;
        }

        if (!product.availableToPurchase)
        {
            HandleErrorWithLog("BuyProduct() method failed: product is not available to purchase, productId: " + productId);
            OperationCompleted();
            return;
        }

        Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));


        // The second argument is the developer payload, userId@productId. For user u1 and product
        // coins_100 it is u1@coins_100. The outcome comes back through ProcessPurchase or
        // OnPurchaseFailed.
        _storeController.InitiatePurchase(product.definition.id, UserProfile.userInfo.userId + "@" + product.definition.id);

    }

    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if(!IsInitialized())
        {
            // ... report the situation and stop restoring.
            Debug.LogWarning("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an iPhone ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = _storeExtensionProvider.GetExtension<IAppleExtensions>();

            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }else{
            Debug.LogError("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        _storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        _storeExtensionProvider = extensions;

        // onInit is invoked without a null check, so it must have been passed to
        // InitializePurchasing.
        _onInit.Invoke(controller.products);
    }


    /// <summary>
    /// No callback is invoked here, so neither onInit nor onError learns of the failure.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded.
        Debug.LogError("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Product p = args.purchasedProduct;
        

        // A product marked as not purchasable is reported to the server with reason
        // UnavailableToPurchase. It is returned as Complete without a BuyCoins call.
        if (!args.purchasedProduct.availableToPurchase)
        {
            Debug.Log("Unavailable to purchase: " + p.definition.id);
            Service.Services.player.PurchaseError(p.definition.id, GetStore(), p.receipt, p.metadata.localizedPriceString, p.metadata.isoCurrencyCode, "UnavailableToPurchase");

            OperationCompleted();
            return PurchaseProcessingResult.Complete;
        }

        Debug.Log("ProcessPurchase: " + p.receipt);

        // The server call is asynchronous. Its callbacks run after this method has already
        // returned Pending.
        Service.Services.player.BuyCoins(p.definition.id, p.receipt, p.metadata.localizedPriceString, p.metadata.isoCurrencyCode, Convert.ToDouble(p.metadata.localizedPrice)).OnSuccess(delegate (FAvaUpdate result) {

            var parameters = new Dictionary<string, object>();
            parameters["fb_content_id"] = p.definition.id;
            parameters["fb_content_title"] = p.metadata.localizedTitle;
            parameters["fb_description"] = p.metadata.localizedDescription;
            parameters["fb_transaction_id"] = p.transactionID;
            
            // The price is cast from decimal to float for the Facebook purchase event, along with
            // the product id, title, description and transaction id.
            FB.LogPurchase((float)p.metadata.localizedPrice, p.metadata.isoCurrencyCode, parameters);

            Debug.Log("OnPurchaseSuccess: " + result);

            //Must be confirmed					
            if (result != null)
            {
                // A purchase is confirmed only for a non-null server result. With null, the
                // transaction stays pending in the store, but OperationCompleted still ends the
                // local operation.
                _storeController.ConfirmPendingPurchase(p);

                _onPurchase.Invoke(result);
            }
            OperationCompleted();
        }).OnFail(delegate (FServiceError e) {
            // On server failure the purchase is not confirmed and stays pending. Only onError
            // receives the localized message.
            HandleError(e.GetLocalizedMessage());
            OperationCompleted();
        });

        // We return Pending, informing the Store that we are processing the transaction.
        // We will not get another ProcessPurchase call with such transaction until ConfirmPendingPurchase is called.
        return PurchaseProcessingResult.Pending;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A user cancellation raises no onError, but it is still reported to the server and still
        // ends the operation.
        if (failureReason != PurchaseFailureReason.UserCancelled)
        {
            HandleError(Component.Localization.LocalizationManager.GetLocalizedValue("key.error.purchase", failureReason));
        }
         
        Debug.Log(String.Format("OnPurchaseFailed: Product def: id: {0}, storeSpecificId: {1}, PurchaseFailureReason: {2}, receipt: {3}",
                product.definition != null ? product.definition.id : "<null>",
                product.definition != null ? product.definition.storeSpecificId : "<null>",
                failureReason, product.receipt));

        // The reason is sent as the enum name, for example PaymentDeclined.
        Service.Services.player.PurchaseError(product.definition.id, GetStore(), product.receipt, product.metadata.localizedPriceString, product.metadata.isoCurrencyCode, failureReason.ToString());
        // A product purchase attempt did not succeed.
        OperationCompleted();
    }


    private void HandleErrorWithLog(string errorMessage)
    {
        Debug.LogError(errorMessage);
        HandleError(errorMessage);
    }

    private void HandleError(string errorMessage)
    {
        // onError is null until InitializePurchasing has run. In that case HandleErrorWithLog
        // still writes the log.
        if (_onError != null) {
            _onError.Invoke(errorMessage);
        }
    }

    private bool OperationStarted(Action onOperationCompleted)
    {
        // A stored callback means a purchase is unfinished. The new request is reported as an
        // error and refused.
        if (_onOperationCompleted != null)
        {
            HandleErrorWithLog("Purchase operation is currently in progress");

            return false;
        }

        Service.Services.NotifyAll(Service.RequestStatus.START);

        _onOperationCompleted = onOperationCompleted;

        return true;
    }

    private void OperationCompleted()
    {
        // When there is no stored callback, only the broadcast happens. This is the case when
        // ProcessPurchase runs for a purchase that BuyProduct did not start. SUCCESS is sent after
        // failures as well as successes.
        if (_onOperationCompleted != null)
        {
            _onOperationCompleted.Invoke();

            _onOperationCompleted = null;
        }

        Service.Services.NotifyAll(Service.RequestStatus.SUCCESS);
    }

    /// <summary>
    /// Returns GooglePlay on every platform. In this class the value is only passed to
    /// PurchaseError.
    /// </summary>
    private static String GetStore()
    {
        return "GooglePlay";
    }


}
}
