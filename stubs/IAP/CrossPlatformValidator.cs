// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security). It really checks a Google Play
// receipt's RSA signature against the key in GooglePlayTangle; the game's generated tangles (its own Google key, Apple's
// root certificate) are not in the sources, so they hold no key here and no receipt can pass.
using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message) { }
    }
    public class InvalidReceiptDataException : IAPSecurityException { public InvalidReceiptDataException() : base("invalid receipt data") { } }
    public class InvalidPublicKeyException : IAPSecurityException { public InvalidPublicKeyException() : base("invalid public key") { } }
    public class InvalidSignatureException : IAPSecurityException { public InvalidSignatureException() : base("invalid signature") { } }
    public class InvalidBundleIdException : IAPSecurityException { public InvalidBundleIdException() : base("invalid bundle id") { } }
    public class StoreNotSupportedException : IAPSecurityException { public StoreNotSupportedException(string store) : base("store not supported: " + store) { } }

    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        string productID { get; }
        DateTime purchaseDate { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, string packageName, string purchaseToken, DateTime purchaseTime, int purchaseState)
        {
            this.productID = productID; this.transactionID = transactionID; this.packageName = packageName;
            this.purchaseToken = purchaseToken; purchaseDate = purchaseTime; this.purchaseState = purchaseState;
        }
        public string productID { get; }
        public string transactionID { get; }
        public string packageName { get; }
        public string purchaseToken { get; }
        public DateTime purchaseDate { get; }
        public int purchaseState { get; }
    }

    // The game's generated tangles: its keys are not part of the sources.
    public static class GooglePlayTangle
    {
        public static byte[] Data() => Array.Empty<byte>();
    }

    public static class AppleTangle
    {
        public static byte[] Data() => Array.Empty<byte>();
    }

    public class CrossPlatformValidator
    {
        readonly byte[] mGooglePublicKey;
        readonly string mGoogleBundleId;

        /// <summary>
        /// appleRootCert is ignored. Unity IAP uses it to check App Store receipts.
        /// </summary>
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
            mGooglePublicKey = googlePublicKey;
            mGoogleBundleId = appBundleId;
        }

        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            JObject lReceipt, lPayload, lPurchase;
            byte[] lSignature;
            string lJson;
            try
            {
                lReceipt = JObject.Parse(unityIAPReceipt);
                string lStore = (string)lReceipt["Store"];
                // Only GooglePlay receipts get past this check. The real validator also accepts
                // App Store receipts and checks them against the Apple root certificate.
                if (lStore != "GooglePlay") throw new StoreNotSupportedException(lStore);
                lPayload = JObject.Parse((string)lReceipt["Payload"]);
                lJson = (string)lPayload["json"];
                lSignature = Convert.FromBase64String((string)lPayload["signature"] ?? string.Empty);
                lPurchase = JObject.Parse(lJson);
            }
            catch (IAPSecurityException) { throw; }
            catch (Exception) { throw new InvalidReceiptDataException(); }

            using (RSA lRsa = RSA.Create())
            {
                try { lRsa.ImportSubjectPublicKeyInfo(mGooglePublicKey, out _); }
                catch (Exception) { throw new InvalidPublicKeyException(); }
                if (!lRsa.VerifyData(Encoding.UTF8.GetBytes(lJson), lSignature, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
                    throw new InvalidSignatureException();
            }

            string lPackage = (string)lPurchase["packageName"];
            if (lPackage != mGoogleBundleId) throw new InvalidBundleIdException();
            return new IPurchaseReceipt[]
            {
                new GooglePlayReceipt((string)lPurchase["productId"], (string)lPurchase["orderId"], lPackage, (string)lPurchase["purchaseToken"],
                    DateTimeOffset.FromUnixTimeMilliseconds((long?)lPurchase["purchaseTime"] ?? 0).UtcDateTime, (int?)lPurchase["purchaseState"] ?? 0),
            };
        }
    }
}
