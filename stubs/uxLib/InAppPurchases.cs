// Stand-in for uxLib's in-app purchases module (namespace uxLib.InAppPurchases): the store answers
// unpaid half a second later, as a store's sheet takes a moment, so purchase and restore call back
// not succeeded with no product, unless a test has marked the product owned.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Hosting;

namespace uxLib.InAppPurchases
{
    public enum uxIapProductType
    {
        NotConsumable,
    }

    public class uxIapProduct
    {
        public uxIapProduct(string id, uxIapProductType type)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    public class uxInAppPurchasesSettings
    {
    }

    /// <summary>The answer to a purchase or a restore.</summary>
    public class IapEventArgs : EventArgs
    {
        private readonly List<uxIapProduct> _products;

        internal IapEventArgs(bool isSucceeded, IEnumerable<uxIapProduct> products)
        {
            IsSucceeded = isSucceeded;
            _products = products.ToList();
        }

        public bool IsSucceeded { get; private set; }

        /// <summary>The purchased or restored product with this id, or null.</summary>
        public uxIapProduct FindProduct(string id)
        {
            return _products.FirstOrDefault(p => p.Id == id);
        }
    }

    public class uxIapManager
    {
        private static readonly uxIapManager _instance = new uxIapManager();

        /// <summary>Products a test has marked owned, by id.</summary>
        private readonly Dictionary<string, uxIapProduct> _owned = new Dictionary<string, uxIapProduct>();

        public static uxIapManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Test hook: marks a product as owned by the player, so that buying it and restoring
        /// purchases succeed with it. Only tests call this; the game never does, so for the game the
        /// store always answers unpaid.
        /// </summary>
        public void MarkOwned(string productId)
        {
            _owned[productId] = new uxIapProduct(productId, uxIapProductType.NotConsumable);
        }

        public void PurchaseProduct(uxIapProduct product, EventHandler<IapEventArgs> callback)
        {
            var owned = product != null && _owned.ContainsKey(product.Id);
            Console.WriteLine("[store] purchase {0}: {1}", product == null ? "none" : product.Id, owned ? "owned" : "not paid");
            AnswerLater(callback, new IapEventArgs(owned, owned ? new[] { product } : new uxIapProduct[0]));
        }

        public void RestorePurchases(EventHandler<IapEventArgs> callback)
        {
            var owned = _owned.Values.ToList();
            Console.WriteLine("[store] restore: {0}", owned.Count == 0 ? "nothing to restore" : string.Join(", ", owned.Select(p => p.Id)));
            AnswerLater(callback, new IapEventArgs(owned.Count > 0, owned));
        }

        private void AnswerLater(EventHandler<IapEventArgs> callback, IapEventArgs args)
        {
            if (callback != null)
                Engine.Later(new WaitForSeconds(0.5f), () => callback(this, args));
        }
    }
}
