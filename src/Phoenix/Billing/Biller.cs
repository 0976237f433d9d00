using System;

using UnityEngine;

namespace Phoenix.Billing
{
    /// <summary>
    /// Generic in-app purchase interface. Subclasses perform store work and report through the
    /// Fire* methods.
    /// </summary>
    public abstract class Biller : MonoBehaviour
    {

        /// <summary>
        /// Occurs when this Biller has finished initializing.
        /// </summary>
        public event Action<BillerInitializationResult> OnInitialized;

        /// <summary>
        /// Occurs when the player cancels a purchase.
        /// </summary>
        public event Action<string> OnPurchaseCancelled;

        /// <summary>
        /// Occurs when a purchase is completed.
        /// </summary>
        public event Action<string, string> OnPurchaseComplete;

        /// <summary>
        /// Occurs when a purchase has failed.
        /// </summary>
        public event Action<string> OnPurchaseFailed;

        /// <summary>
        /// Occurs when a purchase is refunded.
        /// </summary>
        public event Action<string> OnPurchaseRefunded;

        /// <summary>
        /// Occurs when transactions are restored.
        /// </summary>
        public event Action<bool> OnTransactionsRestored;

        /// <summary>
        /// True if this Biller has been successfully initialized.
        /// </summary>
        public bool IsInitialized { get; protected set; }

        /// <summary>
        /// Initializes this Biller.
        /// </summary>
        /// <param name="billerManager"></param>
        public abstract void Initialize(BillerManager billerManager);

        /// <summary>
        /// Initializes a purchase.
        /// </summary>
        /// <param name="purchasableId"></param>
        public abstract void InitiatePurchase(string purchasableId);

        /// <summary>
        /// Initializes a purchase.
        /// </summary>
        /// <param name="purchasable">The item to initiate.</param>
        public virtual void InitiatePurchase(Purchase purchasable)
        {
            // Delegates to the string overload, so a null purchasable throws here.
            InitiatePurchase(purchasable.ID);
        }

        /// <summary>
        /// Gets the price of the specified item.
        /// </summary>
        /// <param name="purchaseId">The ID of the purchase.</param>
        /// <returns>The price of the specified item.</returns>
        public abstract string GetPurchasePrice(string purchaseId);

        /// <summary>
        /// Gets the title of the specified purchase.
        /// </summary>
        /// <param name="purchaseId">The ID of the purchase.</param>
        /// <returns>The title of the specified purchase.</returns>
        public abstract string GetPurchaseTitle(string purchaseId);

        /// <summary>
        /// Gets the amount of the specified purchase the player currently has.
        /// </summary>
        /// <param name="purchaseID">The ID of the purchase.</param>
        /// <returns>The amount of the specified purchase the player currently has.</returns>
        public abstract int GetPurchaseCount(string purchaseID);

        /// <summary>
        /// Gets the amount of the specified purchase the player currently has.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The amount of the specified purchase the player currently has.</returns>
        public virtual int GetPurchaseCount(Purchase item)
        {
            // Delegates by ID; subclasses only need the string overload.
            return GetPurchaseCount(item.ID);
        }

        /// <summary>
        /// Restored transactions.
        /// </summary>
        public abstract void RestoreTransactions();

        /// <summary>
        /// IsInitialized is not set here; subclasses must set it themselves.
        /// </summary>
        protected virtual void FireInitializedEvent(BillerInitializationResult result)
        {
            if (OnInitialized != null)
            {
                OnInitialized(result);
            }
        }

        protected virtual void FirePurchaseCancelledEvent(string purchaseId)
        {
            if (OnPurchaseCancelled != null)
            {
                OnPurchaseCancelled(purchaseId);
            }
        }

        protected virtual void FirePurchaseCompleteEvent(string purchaseId, string receipt)
        {
            if (OnPurchaseComplete != null)
            {
                OnPurchaseComplete(purchaseId, receipt);
            }
        }

        protected virtual void FirePurchaseFailedEvent(string purchaseId)
        {
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed(purchaseId);
            }
        }

        protected virtual void FirePurchaseRefundedEvent(string purchaseId)
        {
            if (OnPurchaseRefunded != null)
            {
                OnPurchaseRefunded(purchaseId);
            }
        }

        protected virtual void FireTransactionsRestoredEvent(bool success)
        {
            if (OnTransactionsRestored != null)
            {
                OnTransactionsRestored(success);
            }
        }

    }
}
