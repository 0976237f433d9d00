/*
 * Holds one purchasable item's settings as a component: its game-side ID, whether it is
 * consumable, and a per-store override block. UnibillIntegration turns each Purchase into an
 * inventory entry, using the GameObject's name as both name and description, and adding a store's
 * own ID only when that store's Override flag is set.
 */
using UnityEngine;
using System;

namespace Phoenix.Billing
{
    /// <summary>
    /// A purchaseable object.
    /// </summary>
    public class Purchase : MonoBehaviour
    {
        #region public variables

        /// <summary>
        /// The Purchase ID. Fundamental to specifying the object being purchased.
        /// </summary>
        public String ID;

        public int Amount = 1;

        public bool IsCurrency = true;

        /// <summary>
        /// Selects "Consumable" or "NonConsumable" as the purchase type written to the Unibill
        /// inventory.
        /// </summary>
        public bool IsConsumable = true;

        #region Store Overrides

        #region GooglePlay
        /// <summary>
        /// Serializable so Unity can show and save each store's block inside the component.
        /// </summary>
        [System.Serializable]
        public class PurchaseOverride {
            /// <summary>
            /// When false, the inventory builder writes an empty entry for that store and ignores
            /// ID.
            /// </summary>
            public bool Override;
            public String ID;
        }

        public PurchaseOverride GooglePlay = new PurchaseOverride();
        #endregion

        #region AmazonAppStore
        public PurchaseOverride AmazonAppStore = new PurchaseOverride();
        #endregion

        #region AppleAppStore
        public PurchaseOverride AppleAppStore = new PurchaseOverride();
        #endregion

        #region MacAppStore
        public PurchaseOverride MacAppStore = new PurchaseOverride();
        #endregion

        #region WindowsPhone8AppStore
        public PurchaseOverride WindowsPhone8AppStore = new PurchaseOverride();
        #endregion

        #region WindowsAppStore
        public PurchaseOverride WindowsAppStore = new PurchaseOverride();
        #endregion

        #region NokiaAppStore
        public PurchaseOverride NokiaAppStore = new PurchaseOverride();
        #endregion

        #endregion
        #endregion
    }
}
