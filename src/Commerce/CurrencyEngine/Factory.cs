using System;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine {
	/// <summary>
	/// Factory for instantiating CurrencyEngine classes. This is not supposed to be used by
	/// the global public, so it's a true override factory instead of an abstract factory.
	/// It is public so that you can completely override the instance by creating a new
	/// instance of the factory class and setting the static current factory instance to your
	/// instance.
	/// </summary>
	public class Factory {
		/// <summary>
		/// Factory instance.
		/// </summary>
		private static Factory currentFactory;

		/// <summary>
		/// Public so that a subclass or a plain instance can be built and installed through
		/// SetCurrentFactory.
		/// </summary>
		public Factory() { /* No custom construction neccessary */}

		/// <summary>
		/// Static constructor that initializes the factory to the default CurrencyEngine
		/// factory.
		/// </summary>
		static Factory() {
			currentFactory = null;
			SetCurrentFactoryToDefault();
		}

		/// <summary>
		/// Returns the current Factory instance.
		/// </summary>
		/// <returns>The current Factory instance.</returns>
		public static Factory GetCurrentFactory() {
			try {
				// Thrown inside the try so that it is wrapped as a VaultException with the context
				// message. None of the setters shown here ever store null.
				if (currentFactory == null) throw new Exception("CurrencyEngine.Factory has not been created.");
				return currentFactory;
			} catch (Exception ex) {
				throw new VaultException(ex, "", "Getting the CurrencyEngine factory instance.", true, false);
			}
		}

		//------------------------------------------
		#region "Create" Methods
		//------------------------------------------
		/// <summary>
		/// Creates a Adjustment instance.
		/// </summary>
		/// <returns>A new Adjustment instance.</returns>
		public virtual Adjustment CreateAdjustment() {
			try {
				var adjustment = new Adjustment();
				return adjustment;
			} catch (Exception ex) {
				// GetType() reports the runtime type, so when an overriding factory fails, the
				// message names that factory rather than the base class.
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Adjustment instance.", true, false);
			}
		}
		/// <summary>
		/// Creates a Bonus instance.
		/// </summary>
		/// <returns>A new Bonus instance.</returns>
		public virtual Bonus CreateBonus() {
			try {
				var bonus = new Bonus();
				return bonus;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bonus instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a Bonuses instance.
		/// </summary>
		/// <returns>A new Bonuses instance.</returns>
		public virtual Bonuses CreateBonuses() {
			try {
				var bonuses = new Bonuses();
				return bonuses;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bonuses instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a Bonuses VaultFilter instance.
		/// </summary>
		/// <returns>A new Bonuses VaultFilter instance.</returns>
		public virtual VaultFilter CreateBonusesFilter() {
			try {
				// Each filter is bound to the collection's nested FilterOptions type. An
				// overriding factory can supply a different options type for a collection.
				return new VaultFilter(typeof(Bonuses.FilterOptions));
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Bonuses VaultFilter instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a CurrencyType instance.
		/// </summary>
		/// <returns>A new CurrencyType instance.</returns>
		public virtual CurrencyType CreateCurrencyType() {
			try {
				var currencyType = new CurrencyType();
				return currencyType;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating CurrencyType instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a CurrencyTypes instance.
		/// </summary>
		/// <returns>A new CurrencyTypes instance.</returns>
		public virtual CurrencyTypes CreateCurrencyTypes() {
			try {
				var currencyTypes = new CurrencyTypes();
				return currencyTypes;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating CurrencyTypes instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a CurrencyTypes VaultFilter instance.
		/// </summary>
		/// <returns>A new CurrencyTypes VaultFilter instance.</returns>
		public virtual VaultFilter CreateCurrencyTypesFilter() {
			try {
				// The CurrencyTypes constructor calls this through CurrentFactory, so overriding
				// it changes the filter of every CurrencyTypes created afterwards.
				return new VaultFilter(typeof(CurrencyTypes.FilterOptions));
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating CurrencyTypes VaultFilter instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a PaymentMethodType instance.
		/// </summary>
		/// <returns>A new PaymentMethodType instance.</returns>
		public virtual PaymentMethodType CreatePaymentMethodType() {
			try {
				var paymentMethodType = new PaymentMethodType();
				return paymentMethodType;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating PaymentMethodType instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a PaymentMethodTypes instance.
		/// </summary>
		/// <returns>A new PaymentMethodTypes instance.</returns>
		public virtual PaymentMethodTypes CreatePaymentMethodTypes() {
			try {
				var paymentMethodTypes = new PaymentMethodTypes();
				return paymentMethodTypes;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating PaymentMethodTypes instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a PaymentMethodTypes VaultFilter instance.
		/// </summary>
		/// <returns>A new PaymentMethodTypes VaultFilter instance.</returns>
		public virtual VaultFilter CreatePaymentMethodTypesFilter() {
			try {
				return new VaultFilter(typeof(PaymentMethodTypes.FilterOptions));
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating PaymentMethodTypes VaultFilter instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a Adjustments instance.
		/// </summary>
		/// <returns>A new Adjustments instance.</returns>
		public virtual Adjustments CreateAdjustments() {
			try {
				var adjustments = new Adjustments();
				return adjustments;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Adjustments instance.", true, false);
			}
		}
		/// <summary>
		/// Creates a Adjustments VaultFilter instance.
		/// </summary>
		/// <returns>A new Adjustments VaultFilter instance.</returns>
		public virtual VaultFilter CreateAdjustmentsFilter() {
			try {
				return new VaultFilter(typeof(Adjustments.FilterOptions));
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Adjustments VaultFilter instance.", true, false);
			}
		}
		/// <summary>
		/// Creates a Account Manager instance.
		/// </summary>
		/// <returns>A new Account Manager instance.</returns>
		public virtual AccountManager CreateAccountManager() {
			try {
				var accountManager = new AccountManager();
				return accountManager;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating Account Manager instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a PointType instance.
		/// </summary>
		/// <returns>A new PointType instance.</returns>
		public virtual PointType CreatePointType() {
			try {
				var pointType = new PointType();
				return pointType;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating PointType instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a PointTypes instance.
		/// </summary>
		/// <returns>A new PointTypes instance.</returns>
		public virtual PointTypes CreatePointTypes() {
			try {
				var pointTypes = new PointTypes();
				return pointTypes;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating PointTypes instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a VaultTransaction instance.
		/// </summary>
		/// <returns>A new VaultTransaction instance.</returns>
		public virtual VaultTransaction CreateVaultTransaction() {
			try {
				var vaultTransaction = new VaultTransaction();
				return vaultTransaction;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating VaultTransaction instance.", true, false);
			}
		}

		/// <summary>
		/// Creates a VaultTransactions instance.
		/// </summary>
		/// <returns>A new VaultTransactions instance.</returns>
		public virtual VaultTransactions CreateVaultTransactions() {
			try {
				var vaultTransactions = new VaultTransactions();
				return vaultTransactions;
			} catch (Exception ex) {
				throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating VaultTransactions instance.", true, false);
			}
		}


        /// <summary>
        /// Creates a VaultTransactions instance.
        /// </summary>
        /// <returns>A new VaultTransactions instance.</returns>
        public virtual VaultTransactions CreateVaultTransactions(int accountId) {
            try {
                // The account ID is passed through without any check here.
                var vaultTransactions = new VaultTransactions(accountId);
                return vaultTransactions;
            } catch (Exception ex) {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating VaultTransactions instance with account filter.", true, false);
            }
        }
        /// <summary>
        /// Creates a VaultTransactions instance.
        /// </summary>
        /// <returns>A new VaultTransactions instance.</returns>
        public virtual VaultTransactions CreateVaultTransactions(int accountId, DateTime startDate, DateTime endDate) {
            try {
                // The account ID and date range are passed through as given. No ordering of
                // startDate and endDate is enforced here.
                var vaultTransactions = new VaultTransactions(accountId, startDate, endDate);
                return vaultTransactions;
            } catch (Exception ex) {
                throw new VaultException(ex, "", this.GetType().FullName + ": " + "Creating VaultTransactions instance with account and date filters.", true, false);
            }
        }

		#endregion

		/// <summary>
		/// Sets the current Factory instance with a custom Factory.
		/// </summary>
		/// <param name="factory">The factory to set as the currentFactory for CurrencyEngine.</param>
		public static void SetCurrentFactory(Factory factory) {
			try {
				// Null is not stored; it is replaced by a fresh default Factory.
				// SetCurrentFactoryToDefault relies on this.
				if (factory == null) {
					currentFactory = new Factory();
				}
				else {
					// Objects and filters created after this point come from the new factory.
					// Instances created earlier are unaffected.
					currentFactory = factory;
				}
			} catch (Exception ex) {
				throw new VaultException(ex, "", "Assigning the factory.", true, false);
			}
		}

		/// <summary>
		/// Method used to reset the Factory to the default.
		/// </summary>
		public static void SetCurrentFactoryToDefault() {
			try {
				// Resetting is just the null path of SetCurrentFactory.
				SetCurrentFactory(null);
			} catch (Exception ex) {
				throw new VaultException(ex, "", "Resetting the factory.", true, false);
			}
		}

		/// <summary>
		/// The Current Factory for CurrencyEngine.
		/// </summary>
		public static Factory CurrentFactory {
			// Reading goes through the null guard. Assigning null resets to the default factory
			// rather than clearing it.
			get { return GetCurrentFactory(); }
			set { SetCurrentFactory(value); }
		}
	}
}
