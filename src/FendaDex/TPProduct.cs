/*
 * Base for shop products built from a config entry. The constructor copies the name, the payment
 * options, the credits and bonus granted, the IAP flag, the store id and the hidden flag.
 * PurchaseCount is the only value that changes afterwards, and each increment raises
 * PropertyChanged. Subclasses decide whether a product can be bought and look up a payment
 * option's credits through GetPaymentMethod. The localized price and ownership state are read
 * again from TalriDor services on every access.
 */
using System;
using FendaDex.Shop;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace FendaDex
{
    public abstract class TPProduct : INotifyPropertyChanged
    {
		public string Name { get; private set; }
		public int PurchaseCount { get; private set; }
		public bool IsIAP { get; private set; }
		
		public string IAPPrice => TalriDor.IAP.GetProductLocalizedPrice(this);
		public bool AlreadyBought => PurchaseCount > 0;
		/// <summary>
		/// True only when every granted credit already has a positive value; with no credits to
		/// receive, All returns true.
		/// </summary>
		public bool AlreadyOwns => creditsToReceive.All(credit => TalriDor.Credits.GetCreditValue(credit.Key) > 0);

		public bool IsPurchasable => IsPurchasableImplementation();
		public IDictionary<string, double> CreditsToReceive => creditsToReceive;
		public IDictionary<string, double> BonusToReceive => bonusToReceive;
		public IEnumerable<TPProductPrice> CreditPaymentMethods => paymentMethods.Values;
		public bool Hidden { get; private set; }
		protected string StoreId { get; private set; }
		
		protected IDictionary<string, double> creditsToReceive = new Dictionary<string, double>();
		protected IDictionary<string, double> bonusToReceive = new Dictionary<string, double>();
		private Dictionary<int, TPProductPrice> paymentMethods;

		public event PropertyChangedEventHandler PropertyChanged;
		
		public void IncrementCounter()
		{
			PurchaseCount += 1;
			// A null property name is passed, so listeners are not told which property changed.
			OnPropertyChanged();
		}

		protected bool PaymentExists(TPProductPrice method)
		{
			return paymentMethods.ContainsKey(method.Id);
		}

		protected IDictionary<string, double> GetPaymentMethod(TPProductPrice method)
		{
			// An unknown payment id yields a new empty dictionary rather than null.
			return !PaymentExists(method) ? new Dictionary<string, double>() : paymentMethods[method.Id].Credits;
		}

		protected abstract bool IsPurchasableImplementation();
		
		/// <summary>
		/// The config must be non-null and purchaseCount must be zero or more, or the constructor
		/// throws.
		/// </summary>
		protected TPProduct(TPProductConfigEntry config, int purchaseCount)
		{
			config.ThrowIfNull("config");
			if (purchaseCount < 0)
				throw new ArgumentOutOfRangeException("purchaseCount");

			Name = config.Name;

			paymentMethods = new Dictionary<int, TPProductPrice>();
			// Payment ids are list positions, so the third configured payment method gets Id 2.
			for (int i = 0; i < config.paymentMethods.Count; i++)
				paymentMethods.Add(i, new TPProductPrice(i, config.paymentMethods[i].credits));

			// Dictionary.Add throws on a repeated credit name, so each name may appear once per
			// list.
			foreach (var credit in config.creditsToReceive)
				creditsToReceive.Add(credit.Name, credit.Value);
			foreach (var credit in config.bonusToReceive)
				bonusToReceive.Add(credit.Name, credit.Value);

			IsIAP = config.isIap;
			// StoreId is only set for IAP products and stays null for all others.
			if (IsIAP)
				StoreId = config.storeInfo.GetStoreID();
			Hidden = config.hidden;
			PurchaseCount = purchaseCount;
		}
		
		protected void OnPropertyChanged(string propertyName = null)
		{
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public class TPProductPrice
		{
			public int Id { get; private set; }
			public IDictionary<string, double> Credits { get; private set; }
		
			public TPProductPrice(int id, IEnumerable<TPSerialCredit> credits)
			{
				Id = id;
				Credits = new Dictionary<string, double>();
				foreach (var credit in credits)
				{
					// Credit names must be unique within one price, since Add throws on a
					// duplicate.
					Credits.Add(credit.Name, credit.Value);
				}
			}
		}
	}
}
