/*
 * Collects the Biller and Purchase components found under two hierarchy roots and picks the first
 * Biller found as the active one. Initialize only gathers components. InitializeBiller then passes
 * this manager to the chosen Biller, so it must follow Initialize and needs at least one Biller
 * present.
 */
using System.Collections.Generic;
using Phoenix.Ads;
using Phoenix.Ads.AdProviders;
using Phoenix.Billing;
using UnityEngine;

namespace Phoenix.Billing
{
    public class BillerManager : MonoBehaviour
    {
        public List<Biller> Billers { get; private set; }
        public Biller Biller { get; private set; }

        public List<Purchase> Purchases { get; private set; }

        public Transform BillersRoot;

        public Transform PurchasesRoot;

        public void Initialize()
        {
            LoadBillers();
            LoadPurchases();

            // With no billers found, Biller stays unset.
            if (Billers.Count > 0)
            {
                Biller = Billers[0];
            }
        }

        public void InitializeBiller()
        {
            Biller.Initialize(this);
        }

        private void LoadPurchases()
        {
            Purchases = new List<Purchase>();

            if (PurchasesRoot != null)
            {
                Purchases.AddRange(PurchasesRoot.GetComponentsInChildren<Purchase>());
            }
        }

        private void LoadBillers()
        {
            Billers = new List<Biller>();

            // A missing root leaves the list empty rather than null, so Initialize can still read
            // Billers.Count.
            if (BillersRoot != null)
            {
                Billers.AddRange(BillersRoot.GetComponentsInChildren<Biller>());
            }
        }

    }

}
