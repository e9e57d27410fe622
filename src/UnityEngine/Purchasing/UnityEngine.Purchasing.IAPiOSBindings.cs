/*
 * Serializable field-only classes for iOS store data: a product, a transaction, and the payment
 * nested inside each transaction.
 */
using System;
using UnityEngine;

namespace UnityEngine.Purchasing
{
	[Serializable]
	public class IOSSKProduct
	{
		public string localizedDescription;
		public double price;
		public string localizedTitle;
		public string priceLocale;
		public string productIdentifier;
	}
    [Serializable]
    public class IOSSKTransaction
    {
        public IOSSKTransactionPayment payment;
        public string transactionIdentifier;
        /// <summary>
        /// Kept as a double, as it was received, with no conversion to a date type here.
        /// </summary>
        public double transactionDate;
        public string transactionReceipt;
    }
    [Serializable]
    public class IOSSKTransactionPayment
    {
        public string productIdentifier;
        public string requestData;
        public int quantity;
        public string applicationUsername;
    }
}
