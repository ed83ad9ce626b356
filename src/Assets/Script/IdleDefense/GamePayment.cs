/*
 * Runs in-app purchases through Unity IAP and checks each receipt with a server before anything is
 * granted. newInstance creates the singleton and starts store initialisation, registering each
 * shop item's package as a consumable. Once the store is ready, localized prices are copied into
 * the shop items. purchase records the caller's listener and starts a store purchase.
 * ProcessPurchase leaves the purchase pending and hands it to IAPVerify. Only an OK result grants
 * the shop item, notifies the listener and confirms the transaction; any other result becomes a
 * failure message shown as a toast.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using ralderix;
using UnityEngine.Purchasing.Security;

namespace IdleDefense {
	public class GamePayment : IStoreListener {

		private IStoreController mStoreController;
		private IExtensionProvider mStoreExtensionProvider;
		/// <summary>
		/// Holds the listener of the most recent accepted purchase call. Results that arrive later
		/// go to it, so a newer purchase replaces the older purchase's listener.
		/// </summary>
		private GamePaymentListener mGamePaymentListener;
		private IAPVerify mIAPVerify;

		private static GamePayment mInstance;

		private GamePayment() {
			init ();
		}
		/// <summary>
		/// loadPriceHelper checks the returned product for null before using it.
		/// </summary>
		Product getProductInfo (string pPackageName) {
			return mStoreController.products.WithID (pPackageName);
		}
		public static GamePayment getInstance () {
			return mInstance;
		}

		public static void newInstance () {
			mInstance = new GamePayment ();
		}

		#region IStoreListener
		/// <summary>
		/// Unity IAP calls this once initialisation succeeds. isInitialized reports true only after
		/// both fields are set here, and prices are loaded only at this point.
		/// </summary>
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			mStoreController = controller;
			mStoreExtensionProvider = extensions;

			loadPrice ();
		}


		public void OnInitializeFailed(InitializationFailureReason error)
		{
			
		}

		public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
		{
			onBuyFailed (failureReason.ToString ());
		}

		/// <summary>
		/// Returning Pending keeps the transaction open in the store. It closes only when
		/// ConfirmPendingPurchase runs after an OK verification.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
		{
			mIAPVerify.verify (e.purchasedProduct);
			return PurchaseProcessingResult.Pending;
		}
		#endregion

		/// <summary>
		/// The verifier and its callback are set up before the store is initialised, so any
		/// purchase the store delivers already has somewhere to go.
		/// </summary>
		private void init () {
			if (isInitialized ())
				return;

			mIAPVerify = new IAPVerify ();
			mIAPVerify.onResultReceived += onReceiptVerificationComplete;
			// Product ids come from GameData's shop items, so GameData must be ready before
			// newInstance is called.
			ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			addAllPacks (builder);
			UnityPurchasing.Initialize (this, builder);
		}

		void addAllPacks(ConfigurationBuilder builder){
			addAllPacksHelper (builder);
		}

		void addPack (ConfigurationBuilder builder, string pPackageName) {
			builder.AddProduct (pPackageName, ProductType.Consumable);
		}
		bool isInitialized(){
			return mStoreController != null && mStoreExtensionProvider != null;
		}

		public void purchase(string pPackageName, GamePaymentListener pListener) {

			// Only one server check runs at a time. A purchase made while a check is in flight
			// fails at once, and mGamePaymentListener is not replaced.
			if (mIAPVerify.isNowVerify ()) {
				const string strMsg = "Server is busy";
				if (pListener != null && pListener.onBuyFailed != null) {
					pListener.onBuyFailed (strMsg);
				}
				RNative.showToast (strMsg);
				return;
			}
			mGamePaymentListener = pListener;

			if (isInitialized ()) {
				Product product = mStoreController.products.WithID(pPackageName);

				// A product that is missing from the store catalogue, or not available for
				// purchase, is reported through onBuyFailed.
				if(product != null && product.availableToPurchase)
				{
					mStoreController.InitiatePurchase(product);
				}
				else
				{
					onBuyFailed("Not purchasing product");
				}
			}
			else {
				onBuyFailed ("Not initialized");
			}
		}

		/// <summary>
		/// The toast is shown even when there is no listener or no failure callback.
		/// </summary>
		void onBuyFailed (string pMessage) {
			if (mGamePaymentListener != null && mGamePaymentListener.onBuyFailed != null) {
				mGamePaymentListener.onBuyFailed (pMessage);
			}
			RNative.showToast (pMessage);
		}

		void loadPrice(){
			loadPriceHelper ();
		}

		public static void onDestroy(){
			mInstance = null;
		}

		void addAllPacksHelper(ConfigurationBuilder builder){
			List<ShopItemData> shopItems = GameData.getInstance ().getShopItemsGroup ().getShopItems ();

			for (int i = 0, sizeOfShopItems = shopItems.Count; i < sizeOfShopItems; i++) {
				addPack (builder, shopItems [i].iapPackage);
			}
		}

		void loadPriceHelper(){
			List<ShopItemData> shopItems = GameData.getInstance ().getShopItemsGroup ().getShopItems ();

			for (int i = 0, sizeOfShopItems = shopItems.Count; i < sizeOfShopItems; i++) {
				ShopItemData shopItem = shopItems [i];
				Product product = getProductInfo (shopItem.iapPackage);
				if (product != null) {
					shopItem.setLocalPrice (product.metadata.localizedPriceString);
				}
			}
		}

		/// <summary>
		/// Matches the purchased id against shop item packages, ignoring case. The first match is
		/// granted and reported to the success callback; if nothing matches, a failure is reported.
		/// </summary>
		void processPurchaseResultHelper(string pPackage){
			List<ShopItemData> shopItems = GameData.getInstance ().getShopItemsGroup ().getShopItems ();

			for (int i = 0, sizeOfShopItems = shopItems.Count; i < sizeOfShopItems; i++) {
				ShopItemData shopItem = shopItems [i];
				if (string.Equals (shopItem.iapPackage, pPackage, StringComparison.OrdinalIgnoreCase)) {
					shopItem.onPurchased (false);

					if (mGamePaymentListener != null && mGamePaymentListener.onBuySuccessed != null) {
						mGamePaymentListener.onBuySuccessed (pPackage);
					}
					return;
				}
			}
			onBuyFailed ("no product match");
		}

		/// <summary>
		/// On OK, the item is granted before the pending transaction is confirmed. Every other
		/// result is turned into a message, and its transaction is never confirmed here.
		/// </summary>
		void onReceiptVerificationComplete(IAPVerify.VerificationResult result, Product product) {

			if (result == IAPVerify.VerificationResult.OK) {
				processPurchaseResultHelper (product.definition.id);
				mStoreController.ConfirmPendingPurchase(product);
			} else {
				
				string message = "Purchase failed";
				switch (result) {
				case IAPVerify.VerificationResult.WrongRequest:
					message = "Wrong verification request.";
					break;
				case IAPVerify.VerificationResult.ResultError:
					message = "Verification result error.";
					break;
				case IAPVerify.VerificationResult.ServerError:
					message = "Verification server error.";
					break;
				case IAPVerify.VerificationResult.PackageNotFound:
					message = "Package or product not found.";
					break;
				case IAPVerify.VerificationResult.InvalidValue:
					message = "Invalid value, IAB might be hacked.";
					break;
				default:
					message = "Verification failed.";
					break;
				}
				onBuyFailed (message);
			}
		}
	}

	/// <summary>
	/// Either callback may be null; GamePayment checks each one before invoking it.
	/// </summary>
	public class GamePaymentListener {
		public UnityEngine.Events.UnityAction<string> onBuySuccessed;
		public UnityEngine.Events.UnityAction<string> onBuyFailed;
	}

	public class PackInfo {
		public string mPackage;
		public string mLocalPrice;
		public string mLocalUnit;
	}


	/// <summary>
	/// Checks a purchase in two stages. First the receipt is validated locally with the store
	/// tangle data. Then a coroutine posts the package, sku and purchase token to a verification
	/// server. The result goes to onResultReceived together with the product being checked, and
	/// only one product is tracked at a time.
	/// </summary>
	class IAPVerify {

		public delegate void OnResultReceived (VerificationResult result, Product product);

		public enum VerificationResult {

			OK,				// verify ok

			WrongRequest,	// sth wrong when verify data

			ServerError,	// invalid signature

			ResultError,	// store sent fail

			InvalidValue,	// product sent successfully, but with an invalid value/amount

			PackageNotFound
		}

		public OnResultReceived onResultReceived;

		private string SERVER_URL = "https://iap-verify.example/api/iab/gps/verify.php";

		private Product mVerifyProduct;

		private string mVerifyProductID;

		/// <summary>
		/// This is true while the server request is in flight. GamePayment.purchase reads it to
		/// refuse overlapping purchases.
		/// </summary>
		private bool mLoading;

		public IAPVerify () {
			mLoading = false;
		}

		public void verify(Product pProduct) {
			mVerifyProduct = pProduct;
			// Validation checks the receipt against the app identifier. A receipt that fails
			// throws IAPSecurityException, which ends as ServerError below.
			var validator = new CrossPlatformValidator (GooglePlayTangle.Data (), AppleTangle.Data (), Application.identifier);
			try {
				// On Google Play, result has a single product ID.
				// On Apple stores, receipts contain multiple products.
				var result = validator.Validate (mVerifyProduct.receipt);
				// The first Google Play receipt starts the server request and returns. If the
				// result contains no Google Play receipt, the outcome is ServerError.
				foreach (IPurchaseReceipt productReceipt in result) {
					GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
					if (null != google)
					{
						RGame.getInstance().startCoroutine(verify (Application.identifier, google.productID, google.purchaseToken));
						return;
					}
				}
			} catch (IAPSecurityException) {
			}

			onResultReceived (VerificationResult.ServerError, mVerifyProduct);
		}

		IEnumerator verify (string pPackage, string pProductID, string pPurchaseToken) {

			mLoading = true;
			mVerifyProductID = pProductID;

			WWWForm form = new WWWForm();
			form.AddField("package", Application.identifier, System.Text.Encoding.UTF8);
			form.AddField("sku", pProductID, System.Text.Encoding.UTF8);
			form.AddField("token", pPurchaseToken, System.Text.Encoding.UTF8);

			var www = UnityEngine.Networking.UnityWebRequest.Post (SERVER_URL, form);

			yield return www.Send();

			// The flag is cleared before the reply is handled, so a purchase started from inside a
			// result callback is not refused as busy.
			mLoading = false;

			// A network error passes null. onResultReturn raises no callback for a null or empty
			// reply.
			if (www.isError) {
				onResultReturn (null);
			} else {
				onResultReturn (www.downloadHandler.text);
			}
		}

		public bool isNowVerify () {
			return mLoading;
		}

		void onResultReturn (string pReturnValue) {

			// A sku that exactly equals the requested product id means success, whatever the error
			// field holds. Otherwise the error code picks the result. A missing error field keeps
			// the default -1 and ends as ServerError, and a reply that cannot be parsed is also
			// ServerError.
			if (pReturnValue != null && pReturnValue.Length > 0) {
				try {
					IAPVerifyResult result = JsonUtility.FromJson<IAPVerifyResult>(pReturnValue);

					string str = result.sku;
					if(str != null && string.Equals (str, mVerifyProductID, StringComparison.Ordinal)){
						onResultReceived (VerificationResult.OK, mVerifyProduct);
						return;
					}

					switch (result.error) {

					case 1:
					case 2:
						onResultReceived (VerificationResult.ResultError, mVerifyProduct);
						return;

					case 3:
						onResultReceived (VerificationResult.InvalidValue, mVerifyProduct);
						return;

					case 4:
						onResultReceived (VerificationResult.PackageNotFound, mVerifyProduct);
						return;

					case 99:
						onResultReceived (VerificationResult.WrongRequest, mVerifyProduct);
						return;

					default:
						onResultReceived (VerificationResult.ServerError, mVerifyProduct);
						return;
					}
				} catch (Exception) {
					onResultReceived (VerificationResult.ServerError, mVerifyProduct);
				}
			}
		}

		/// <summary>
		/// This is the shape of the server's JSON reply as read by JsonUtility.
		/// </summary>
		class IAPVerifyResult {
			public string sku;
			public string errorMessage;
			public int error = -1;
		}
	}
}
