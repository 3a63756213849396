using System;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
    /// <summary>
    /// Creates the accounting business objects, their collections
    /// and collection filters.
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// Shared by every caller in the process and replaced only through SetCurrentFactory; a
        /// subclass assigned here makes every virtual Create method below produce its own types.
        /// </summary>
        private static Factory currentFactory;

        /// <summary>
        /// Constructs a new Accounting.Factory instance.
        /// </summary>
        public Factory()
        {
        }

        /// <summary>
        /// Accounting.Factory static constructor sets the current factory to default. 
        /// </summary>
        static Factory()
        {
            // The explicit null makes the default come only from SetCurrentFactoryToDefault, which
            // treats a null argument as a request for a fresh base Factory.
            currentFactory = null;
            // Setting the default here means the shared instance is never null once the type is
            // first used, so the null check in GetCurrentFactory can only fire if this call
            // failed.
            SetCurrentFactoryToDefault();
        }

        /// <summary>
        /// Gets the current <see cref="Factory"/> instance that is being applied.
        /// </summary>
        /// <returns>Returns a <see cref="Factory"/> object.</returns>
        public static Factory GetCurrentFactory()
        {
            try
            {
                // Kept as a guard even though the static constructor assigns an instance; the
                // failure is wrapped like every other failure in this class.
                if (currentFactory == null)
                    throw new Exception("Accounting.Factory has not been created.");

                return currentFactory;
            }
            catch (Exception ex)
            {
                // Every exception, including the one thrown just above, leaves as a VaultException
                // with the original as its inner exception, so callers only need to catch one
                // type.
                throw new VaultException(ex, "", "Getting the Accounting factory instance.");
            }
        }

        /// <summary>
        /// Sets the current <see cref="Factory"/> instance that is being applied.
        /// </summary>
        /// <param name="factory">A <see cref="Factory"/> instance must
        /// be passed or a new instance will be created.</param>
        public static void SetCurrentFactory(Factory factory)
        {
            try
            {
                // A null argument is never stored: it is replaced by a new base Factory, so
                // passing null resets to the default instead of clearing the current factory.
                if (factory == null)
                    currentFactory = new Factory();
                else
                    currentFactory = factory;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", "Assigning the factory.");
            }
        }

        /// <summary>
        /// Sets the current <see cref="Factory"/> instance to the default instance.
        /// </summary>
        public static void SetCurrentFactoryToDefault()
        {
            try
            {
                // Passing null relies on the rule in SetCurrentFactory that null means a new base
                // Factory; changing that rule changes what the default is.
                SetCurrentFactory(null);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", "Resetting the factory.");
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="Factory"/> instance.
        /// </summary>
        public static Factory CurrentFactory
        {
            // The property goes through the same methods as the static calls, so null handling and
            // error wrapping are identical whichever form is used.
            get { return GetCurrentFactory(); }
            // Assigning null through the property installs a new base Factory rather than leaving
            // the current factory empty.
            set { SetCurrentFactory(value); }
        }


        /// <summary>
        /// Creates a <see cref="Fee"/> instance.
        /// </summary>
        /// <returns>Returns a <see cref="Fee"/> object.</returns>
        public virtual Fee CreateFee()
        {
            try
            {
                // Subclasses may override this to return a derived Fee; callers should obtain fees
                // through CurrentFactory rather than constructing them directly.
                Fee fee = new Fee();
                return fee;
            }
            catch (Exception ex)
            {
                // GetType() gives the runtime type, so the message names the subclass when an
                // overriding factory is current.
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating Fee instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="Fee"/> instance with unique identification.
        /// </summary>
        /// <param name="feeId">The unique id of the requested fee.</param>
        /// <returns>Returns a <see cref="Fee"/> object.</returns>
        public virtual Fee CreateFee(int feeId)
        {
            try
            {
                // The id is passed through unchanged; any check that it refers to an existing fee
                // is left to the Fee constructor.
                Fee fee = new Fee(feeId);
                return fee;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating Fee instance with unique ID.");
            }
        }
        /// <summary>
        /// Creates a collection of <see cref="Fee"/> instances.
        /// </summary>
        /// <returns>Returns a <see cref="Fees"/> object.</returns>
        public virtual Fees CreateFees()
        {
            try
            {
                Fees fee = new Fees();
                return fee;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating fees instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="Fees"/> collection filter instance.
        /// </summary>
        /// <returns>Returns a <see cref="VaultFilter"/> object.</returns>
        public virtual VaultFilter CreateFeesFilter()
        {
            try
            {
                // The filter is built from the FilterOptions type nested in the collection, so
                // each filter only accepts the options its own collection declares.
                return (new VaultFilter(typeof(Fees.FilterOptions)));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating Fees VaultFilter instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="FeeType"/> instance.
        /// </summary>
        /// <returns>Returns a <see cref="FeeType"/> object.</returns>
        public virtual FeeType CreateFeeType()
        {
            try
            {
                FeeType feeType = new FeeType();
                return feeType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating FeeType instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="FeeType"/> instance with unique identification.
        /// </summary>
        /// <param name="feeTypeId">The unique id of the requested fee type.</param>
        /// <returns>Returns a <see cref="FeeType"/> object.</returns>
        public virtual FeeType CreateFeeType(int feeTypeId)
        {
            try
            {
                // The id is passed through unchanged; any check on its value is left to the
                // FeeType constructor.
                FeeType feeType = new FeeType(feeTypeId);
                return feeType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating FeeType instance with unique ID.");
            }
        }
        /// <summary>
        /// Creates a collection of <see cref="FeeType"/> instances.
        /// </summary>
        /// <returns>Returns a <see cref="FeeTypes"/> object.</returns>
        public virtual FeeTypes CreateFeeTypes()
        {
            try
            {
                FeeTypes feeType = new FeeTypes();
                return feeType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating feeTypes instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="FeeTypes"/> collection filter instance.
        /// </summary>
        /// <returns>Returns a <see cref="VaultFilter"/> object.</returns>
        public virtual VaultFilter CreateFeeTypesFilter()
        {
            try
            {
                // Uses the options nested in FeeTypes, keeping fee type filters separate from fee
                // filters.
                return (new VaultFilter(typeof(FeeTypes.FilterOptions)));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating FeeTypes VaultFilter instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="GeneralLedgerEntry"/> instance.
        /// </summary>
        /// <returns>Returns a <see cref="GeneralLedgerEntry"/> object.</returns>
        public virtual GeneralLedgerEntry CreateGeneralLedgerEntry()
        {
            try
            {
                GeneralLedgerEntry ledgerEntry = new GeneralLedgerEntry();
                return ledgerEntry;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating GeneralLedgerEntry instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="GeneralLedgerEntry"/> instance with unique identification.
        /// </summary>
        /// <param name="ledgerEntryId">The unique id of the requested LedgerEntry.</param>
        /// <returns>Returns a <see cref="GeneralLedgerEntry"/> object.</returns>
        public virtual GeneralLedgerEntry CreateGeneralLedgerEntry(int ledgerEntryId)
        {
            try
            {
                // The id is passed through unchanged; any check on its value is left to the
                // GeneralLedgerEntry constructor.
                GeneralLedgerEntry ledgerEntry = new GeneralLedgerEntry(ledgerEntryId);
                return ledgerEntry;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating GeneralLedgerEntry instance with unique ID.");
            }
        }
        /// <summary>
        /// Creates a collection of <see cref="GeneralLedgerEntry"/> instances.
        /// </summary>
        /// <returns>Returns a <see cref="GeneralLedger"/> object.</returns>
        public virtual GeneralLedger CreateGeneralLedger()
        {
            try
            {
                // GeneralLedger is the collection of GeneralLedgerEntry objects, so its name does
                // not follow the plural pattern the other collections use.
                GeneralLedger ledgerEntry = new GeneralLedger();
                return ledgerEntry;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating ledgerEntrys instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="GeneralLedger"/> collection filter instance.
        /// </summary>
        /// <returns>Returns a <see cref="VaultFilter"/> object.</returns>
        public virtual VaultFilter CreateGeneralLedgerFilter()
        {
            try
            {
                // Uses the options nested in GeneralLedger, the entry collection, not those of
                // GeneralLedgerEntryTypes.
                return (new VaultFilter(typeof(GeneralLedger.FilterOptions)));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating GeneralLedger VaultFilter instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="GeneralLedgerEntryType"/> instance.
        /// </summary>
        /// <returns>Returns a <see cref="GeneralLedgerEntryType"/> object.</returns>
        public virtual GeneralLedgerEntryType CreateGeneralLedgerEntryType()
        {
            try
            {
                GeneralLedgerEntryType ledgerEntryType = new GeneralLedgerEntryType();
                return ledgerEntryType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating GeneralLedgerEntryType instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="GeneralLedgerEntryType"/> instance with unique identification.
        /// </summary>
        /// <param name="ledgerEntryTypeId">The unique id of the requested LedgerEntryType.</param>
        /// <returns>Returns a <see cref="GeneralLedgerEntryType"/> object.</returns>
        public virtual GeneralLedgerEntryType CreateGeneralLedgerEntryType(int ledgerEntryTypeId)
        {
            try
            {
                // The id is passed through unchanged; any check on its value is left to the
                // GeneralLedgerEntryType constructor.
                GeneralLedgerEntryType ledgerEntryType = new GeneralLedgerEntryType(ledgerEntryTypeId);
                return ledgerEntryType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating GeneralLedgerEntryType instance with unique ID.");
            }
        }
        /// <summary>
        /// Creates a collection of <see cref="GeneralLedgerEntryType"/> instances.
        /// </summary>
        /// <returns>Returns a <see cref="GeneralLedgerEntryTypes"/> object.</returns>
        public virtual GeneralLedgerEntryTypes CreateGeneralLedgerEntryTypes()
        {
            try
            {
                GeneralLedgerEntryTypes ledgerEntryType = new GeneralLedgerEntryTypes();
                return ledgerEntryType;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating LedgerEntryTypes instance.");
            }
        }
        /// <summary>
        /// Creates a <see cref="GeneralLedgerEntryTypes"/> collection filter instance.
        /// </summary>
        /// <returns>Returns a <see cref="VaultFilter"/> object.</returns>
        public virtual VaultFilter CreateGeneralLedgerEntryTypesFilter()
        {
            try
            {
                // Uses the options nested in GeneralLedgerEntryTypes, separate from the ledger
                // entry filter above.
                return (new VaultFilter(typeof(GeneralLedgerEntryTypes.FilterOptions)));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", GetType().FullName + ": " + "Creating GeneralLedgerEntryTypes VaultFilter instance.");
            }
        }
    }
}
