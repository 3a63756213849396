/*
 * Keeps one shared Membership factory and uses it to hand out new Membership business objects,
 * collections and filters. The static constructor installs a default instance. SetCurrentFactory
 * or the CurrentFactory setter can later swap in a derived factory, and its overrides of the
 * virtual Create methods then apply to every caller that reaches the factory through
 * GetCurrentFactory. Each Create method builds its object with new, passing its arguments through
 * unchanged, and turns any exception raised during construction into a VaultException. That
 * exception's context text starts with the runtime factory type's full name. The filter methods
 * build a VaultFilter from the Type of a collection's nested FilterOptions type.
 */
using System;
using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    /// <summary>
    /// The class is not sealed and its constructor is protected, so code outside the class can get
    /// an instance only by deriving from it or by letting SetCurrentFactory build the default one.
    /// </summary>
    public class Factory
    {
        /// <summary>
        /// The one stored factory, shared by every caller of the static members; replacing it
        /// changes what all later callers of GetCurrentFactory receive.
        /// </summary>
        private static Factory currentFactory;

        /// <summary>
        /// Protected, so only this class and its subclasses can call it. A subclass overrides the
        /// virtual Create methods it needs and is then installed with SetCurrentFactory.
        /// </summary>
        protected Factory()
       { }

        /// <summary>
        /// Runs once before the first use of any static member, so GetCurrentFactory finds a
        /// factory in place without any setup call from outside.
        /// </summary>
        static Factory()
        {
            // Starts from null; the call on the next line replaces it with a default instance.
            currentFactory = null;
            // Goes through SetCurrentFactory(null), which builds a plain Factory. An exception
            // thrown here would reach callers as a TypeInitializationException on the first use of
            // the class, not as a VaultException.
            SetCurrentFactoryToDefault();
        }

        /// <summary>
        /// Returns the stored instance and never creates one, so callers get whatever was last
        /// installed, default or derived.
        /// </summary>
        public static Factory GetCurrentFactory()
        {
            try
            {
                // This throw sits inside the try, so the catch below wraps this plain Exception
                // and callers receive a VaultException with it as the inner cause.
                if (currentFactory == null)
                    throw new Exception("Membership.Factory has not been created.");
                return currentFactory;
            }
            catch (Exception x)
            {
                // Every failure in this method, including the missing-factory case above, leaves
                // as a VaultException that carries the caught exception.
                throw new VaultException(x, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, "Getting the Membership factory instance.", true, false);
            }
        }

        /// <summary>
        /// Null means reset: it installs a new plain Factory, so this method never stores null. For
        /// example, calling SetCurrentFactory(null) after installing a subclass drops the subclass
        /// and brings back base behaviour for all later callers.
        /// </summary>
        public static void SetCurrentFactory(Factory factory)
        {
            try
            {
                // A non-null argument is stored as given, so the caller and this class keep a
                // reference to the same instance from then on.
                if (factory == null) { currentFactory = new Factory(); }
                else { currentFactory = factory; }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, "Assigning the factory.", true, false);
            }
        }

        /// <summary>
        /// Property form of GetCurrentFactory and SetCurrentFactory. Assigning null through it
        /// resets to the default, as SetCurrentFactory(null) does, and reading it can throw a
        /// VaultException in the same way.
        /// </summary>
        public static Factory CurrentFactory
        {
            get { return GetCurrentFactory(); }
            set { SetCurrentFactory(value); }
        }

        /// <summary>
        /// Same effect as SetCurrentFactory(null). A failure gets wrapped twice: the VaultException
        /// from SetCurrentFactory becomes the inner exception of a second one whose context is the
        /// reset message.
        /// </summary>
        public static void SetCurrentFactoryToDefault()
        {
            try
            {
                SetCurrentFactory(null);
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, "Resetting the factory.", true, false);
            }
        }

        /// <summary>
        /// Base version of a Create method. A subclass override can return a derived Account
        /// without any change to callers that use the current factory. The methods below share the
        /// same construct-and-wrap pattern.
        /// </summary>
        public virtual Account CreateAccount()
        {
            try
            {
                Account item = new Account();
                return item;
            }
            catch (Exception ex)
            {
                // GetType() reports the runtime type, so when a subclass inherits this method the
                // context names the subclass. For a factory of type Sample.CustomFactory the text
                // becomes "Sample.CustomFactory: Creating Account instance.".
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Account instance.", true, false);
            }
        }

        /// <summary>
        /// Hands the ID straight to the Account constructor. No range check happens here, so what
        /// zero or a negative ID does is up to Account.
        /// </summary>
        public virtual Account CreateAccount(int accountId)
        {
            try
            {
                Account item = new Account(accountId);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Account instance with Account ID.", true, false);
            }
        }

        /// <summary>
        /// Returns a new, separate collection on each call; two calls never share one instance.
        /// </summary>
        public virtual AccountHistories CreateAccountHistories()
        {
            try
            {
                AccountHistories item = new AccountHistories();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistories instance.", true, false);
            }
        }

        /// <summary>
        /// Builds a VaultFilter from the Type of the nested AccountHistories.FilterOptions type,
        /// which links the filter to that collection's own options. Each call returns a new filter.
        /// </summary>
        public virtual VaultFilter CreateAccountHistoriesFilter()
        {
            try
            {
                return new VaultFilter(typeof(AccountHistories.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistories VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// The parameterless overload leaves every field to the AccountHistory default constructor.
        /// </summary>
        public virtual AccountHistory CreateAccountHistory()
        {
            try
            {
                AccountHistory item = new AccountHistory();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistory instance.", true, false);
            }
        }

        /// <summary>
        /// Passes the arguments to the AccountHistory constructor in the same order. customerId and
        /// accountId are both int, so swapping them compiles without any error; keep the order when
        /// calling.
        /// </summary>
        public virtual AccountHistory CreateAccountHistory(string logonUser, bool followUp, string comment, int customerId, int accountId, string accountHistoryTypeCode)
        {
            try
            {
                AccountHistory item = new AccountHistory(logonUser, followUp, comment, customerId, accountId, accountHistoryTypeCode);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistory instance with Account History Type.", true, false);
            }
        }

        /// <summary>
        /// Extends the overload above with importBatchId, sourceCode and exportBatchId, which are
        /// added after accountHistoryTypeCode in the same positional order.
        /// </summary>
        public virtual AccountHistory CreateAccountHistory(string logonUser, bool followUp, string comment, int customerId, int accountId, string accountHistoryTypeCode, int importBatchId, string sourceCode, int exportBatchId)
        {
            try
            {
                AccountHistory item = new AccountHistory(logonUser, followUp, comment, customerId, accountId, accountHistoryTypeCode, importBatchId, sourceCode, exportBatchId);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistory instance with export batch ID.", true, false);
            }
        }

        /// <summary>
        /// Creates a type record through its default constructor. The overload below takes the
        /// unique ID instead.
        /// </summary>
        public virtual AccountHistoryType CreateAccountHistoryType()
        {
            try
            {
                AccountHistoryType item = new AccountHistoryType();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistoryType instance.", true, false);
            }
        }

        /// <summary>
        /// Forwards the ID as given. A failure is wrapped with this method's own context text and
        /// the runtime factory type name.
        /// </summary>
        public virtual AccountHistoryType CreateAccountHistoryType(int accountHistoryTypeId)
        {
            try
            {
                AccountHistoryType item = new AccountHistoryType(accountHistoryTypeId);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistory instance with unique ID.", true, false);
            }
        }

        /// <summary>
        /// Uses the parameterless AccountHistoryTypes constructor, which the Obsolete overload
        /// below names as the one to call.
        /// </summary>
        public virtual AccountHistoryTypes CreateAccountHistoryTypes()
        {
            try
            {
                AccountHistoryTypes item = new AccountHistoryTypes();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistoryTypes instance.", true, false);
            }
        }

        /// <summary>
        /// The Obsolete attribute makes every call to this overload raise a compiler warning that
        /// points to the parameterless overload. It still forwards loadItems unchanged to the
        /// AccountHistoryTypes constructor.
        /// </summary>
        [Obsolete("Call CreateAccountHistoryTypes() instead")]
        public virtual AccountHistoryTypes CreateAccountHistoryTypes(bool loadItems)
        {
            try
            {
                AccountHistoryTypes item = new AccountHistoryTypes(loadItems);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistoryTypes instance.", true, false);
            }
        }

        /// <summary>
        /// Links a new VaultFilter to AccountHistoryTypes.FilterOptions by its Type, as the other
        /// filter methods do for their own collections.
        /// </summary>
        public virtual VaultFilter CreateAccountHistoryTypesFilter()
        {
            try
            {
                return new VaultFilter(typeof(AccountHistoryTypes.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating AccountHistoryTypes VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// Overridable like the rest, so a derived factory can return a subclass of Address from
        /// all three overloads.
        /// </summary>
        public virtual Address CreateAddress()
        {
            try
            {
                Address item = new Address();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Address instance.", true, false);
            }
        }

        /// <summary>
        /// Passes the ID straight to Address; this method adds no check of its own.
        /// </summary>
        public virtual Address CreateAddress(int addressId)
        {
            try
            {
                Address item = new Address(addressId);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Address instance with unique ID.", true, false);
            }
        }

		/// <summary>
		/// Eleven string parameters go to the Address constructor by position. Because they all
		/// share one type, the compiler will not catch a misordered pair such as city and state.
		/// </summary>
		public virtual Address CreateAddress(string firstName, string lastName, string mi, string address1, string address2, string city, string state, string postalCode, string countryCode, string primaryPhone, string emailAddress)
		{
			try
			{
				Address item = new Address(firstName, lastName, mi, address1, address2, city, state, postalCode, countryCode, primaryPhone, emailAddress);
				return item;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Address instance with property assignments.", true, false);
			}
		}

		/// <summary>
		/// A failure is wrapped in a VaultException with the runtime factory type name as the
		/// prefix of its context.
		/// </summary>
		public virtual Addresses CreateAddresses()
		{
			try
			{
				Addresses item = new Addresses();
				return item;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Addresses instance.", true, false);
			}
		}

        /// <summary>
        /// Default GiftCode with no values assigned by this factory.
        /// </summary>
        public virtual GiftCode CreateGiftCode()
        {
            try
            {
                GiftCode item = new GiftCode();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating GiftCode instance.", true, false);
            }
        }

        /// <summary>
        /// The ID goes to the GiftCode constructor unchanged.
        /// </summary>
        public virtual GiftCode CreateGiftCode(int giftCodeID)
        {
            try
            {
                GiftCode item = new GiftCode(giftCodeID);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating GiftCode instance with unique ID.", true, false);
            }
        }

        /// <summary>
        /// DateTime is a value type, so redemptionDate and declineDate can never be null here;
        /// every caller must pass some DateTime value for both. status is the nested
        /// GiftCode.GiftStatus type.
        /// </summary>
        public virtual GiftCode CreateGiftCode(string code, GiftCode.GiftStatus status, int tierID, DateTime redemptionDate, DateTime declineDate, int promoSegmentValueID, string productSegmentValueCode)
        {
            try
            {
                GiftCode giftCode = new GiftCode(code, status, tierID, redemptionDate, declineDate, promoSegmentValueID, productSegmentValueCode);
                return giftCode;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating GiftCode instance with property assignments.", true, false);
            }
        }

        /// <summary>
        /// Same construct-and-wrap pattern, using its own variable name for the result.
        /// </summary>
        public virtual GiftCodes CreateGiftCodes()
        {
            try
            {
                GiftCodes giftCodes = new GiftCodes();
                return giftCodes;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating GiftCodes instance.", true, false);
            }
        }

        /// <summary>
        /// Builds a Customer through its default constructor; the overload below takes an ID.
        /// </summary>
        public virtual Customer CreateCustomer()
        {
            try
            {
                Customer item = new Customer();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Customer instance.", true, false);
            }
        }

        /// <summary>
        /// Forwards customerId with no validation in the factory.
        /// </summary>
        public virtual Customer CreateCustomer(int customerId)
		{
			try
			{
				Customer item = new Customer(customerId);
				return item;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Customer instance with unique ID.", true, false);
			}
		}

        /// <summary>
        /// Returns a new Customers collection; CreateCustomersFilter builds the matching filter.
        /// </summary>
        public virtual Customers CreateCustomers()
        {
            try
            {
                Customers item = new Customers();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Customers instance.", true, false);
            }
        }

        /// <summary>
        /// The filter is built from the Type of Customers.FilterOptions, so it lines up with the
        /// Customers collection created above.
        /// </summary>
        public virtual VaultFilter CreateCustomersFilter()
        {
            try
            {
                return new VaultFilter(typeof(Customers.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Customers VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// Segment has only a parameterless creation path in this factory.
        /// </summary>
        public virtual Segment CreateSegment()
        {
            try
            {
                Segment item = new Segment();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Segment instance.", true, false);
            }
        }

        /// <summary>
        /// New Segments collection per call.
        /// </summary>
        public virtual Segments CreateSegments()
        {
            try
            {
                Segments item = new Segments();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Segments instance.", true, false);
            }
        }

        /// <summary>
        /// Links the filter to Segments.FilterOptions by its Type.
        /// </summary>
        public virtual VaultFilter CreateSegmentsFilter()
        {
            try
            {
                return new VaultFilter(typeof(Segments.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Segments VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// Three overloads follow: empty, by ID, and by ID with a description and a ratio.
        /// </summary>
        public virtual SegmentValue CreateSegmentValue()
        {
            try
            {
                SegmentValue item = new SegmentValue();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating SegmentValue instance.", true, false);
            }
        }

        /// <summary>
        /// Passes the ID through unchanged.
        /// </summary>
        public virtual SegmentValue CreateSegmentValue(int segmentValueId)
        {
            try
            {
                SegmentValue item = new SegmentValue(segmentValueId);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating SegmentValue instance with unique ID.", true, false);
            }
        }

        /// <summary>
        /// ratio is a decimal, so exact decimal fractions such as 0.1 keep their value on the way
        /// to the SegmentValue constructor.
        /// </summary>
        public virtual SegmentValue CreateSegmentValue(int segmentValueId, string descr, decimal ratio)
        {
            try
            {
                SegmentValue item = new SegmentValue(segmentValueId, descr, ratio);
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating SegmentValue instance with assignments.", true, false);
            }
        }

        /// <summary>
        /// New SegmentValues collection per call.
        /// </summary>
        public virtual SegmentValues CreateSegmentValues()
        {
            try
            {
                SegmentValues item = new SegmentValues();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating SegmentValues instance.", true, false);
            }
        }

        /// <summary>
        /// Unlike the other filter methods, this one builds a SegmentValuesFilter. The declared
        /// return type is VaultFilter, so callers must cast the result to reach any members that
        /// exist only on SegmentValuesFilter.
        /// </summary>
        public virtual VaultFilter CreateSegmentValuesFilter()
        {
            try
            {
                // Still passes the Type of the nested FilterOptions, as the plain VaultFilter
                // constructions elsewhere do.
                return new SegmentValuesFilter(typeof(SegmentValues.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating SegmentValues VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// Default PasswordHintQuestion; no overloads with arguments exist here.
        /// </summary>
        public virtual PasswordHintQuestion CreatePasswordHintQuestion()
        {
            try
            {
                PasswordHintQuestion item = new PasswordHintQuestion();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating PasswordHintQuestion instance.", true, false);
            }
        }

        /// <summary>
        /// New PasswordHintQuestions collection per call.
        /// </summary>
        public virtual PasswordHintQuestions CreatePasswordHintQuestions()
        {
            try
            {
                PasswordHintQuestions item = new PasswordHintQuestions();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating PasswordHintQuestions instance.", true, false);
            }
        }

        /// <summary>
        /// Filter linked to PasswordHintQuestions.FilterOptions.
        /// </summary>
        public virtual VaultFilter CreatePasswordHintQuestionsFilter()
        {
            try
            {
                return new VaultFilter(typeof(PasswordHintQuestions.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating PasswordHintQuestions VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// PointBankAccount is created only through its default constructor here; its filter method
        /// appears further down, after CreateCustomerAccountsFilter.
        /// </summary>
        public virtual PointBankAccount CreatePointBankAccount()
        {
            try
            {
                PointBankAccount item = new PointBankAccount();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating PointBankAccount instance.", true, false);
            }
        }

        /// <summary>
        /// New PointBankAccounts collection per call.
        /// </summary>
        public virtual PointBankAccounts CreatePointBankAccounts()
        {
            try
            {
                PointBankAccounts item = new PointBankAccounts();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating PointBankAccounts instance.", true, false);
            }
        }

        /// <summary>
        /// Default Enrollment; the collection and filter methods follow.
        /// </summary>
        public virtual Enrollment CreateEnrollment()
        {
            try
            {
                Enrollment item = new Enrollment();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Enrollment instance.", true, false);
            }
        }

        /// <summary>
        /// New Enrollments collection per call.
        /// </summary>
        public virtual Enrollments CreateEnrollments()
        {
            try
            {
                Enrollments item = new Enrollments();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Enrollments instance.", true, false);
            }
        }

        /// <summary>
        /// Filter linked to Enrollments.FilterOptions by its Type.
        /// </summary>
        public virtual VaultFilter CreateEnrollmentsFilter()
        {
            try
            {
                return new VaultFilter(typeof(Enrollments.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Enrollments VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// Default CustomerAccount.
        /// </summary>
        public virtual CustomerAccount CreateCustomerAccount()
        {
            try
            {
                CustomerAccount item = new CustomerAccount();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating CustomerAccount instance.", true, false);
            }
        }

        /// <summary>
        /// New CustomerAccounts collection per call.
        /// </summary>
        public virtual CustomerAccounts CreateCustomerAccounts()
        {
            try
            {
                CustomerAccounts item = new CustomerAccounts();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating CustomerAccounts instance.", true, false);
            }
        }

        /// <summary>
        /// Filter linked to CustomerAccounts.FilterOptions.
        /// </summary>
        public virtual VaultFilter CreateCustomerAccountsFilter()
        {
            try
            {
                return new VaultFilter(typeof(CustomerAccounts.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating CustomerAccounts VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// The PointBankAccounts filter sits apart from its collection method but follows the same
        /// pattern.
        /// </summary>
        public virtual VaultFilter CreatePointBankAccountsFilter()
        {
            try
            {
                return new VaultFilter(typeof(PointBankAccounts.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating PointBankAccounts VaultFilter instance.", true, false);
            }
        }
        /// <summary>
        /// In this block the filter method comes before the object and collection methods.
        /// </summary>
        public virtual VaultFilter CreateRedemptionVehiclesFilter()
        {
            try
            {
                return new VaultFilter(typeof(RedemptionVehicles.FilterOptions));
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating RedemptionVehicles VaultFilter instance.", true, false);
            }
        }

        /// <summary>
        /// Default RedemptionVehicle.
        /// </summary>
        public virtual RedemptionVehicle CreateRedemptionVehicle()
        {
            try
            {
                RedemptionVehicle item = new RedemptionVehicle();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating RedemptionVehicle instance.", true, false);
            }
        }

        /// <summary>
        /// New RedemptionVehicles collection per call.
        /// </summary>
        public virtual RedemptionVehicles CreateRedemptionVehicles()
        {
            try
            {
                RedemptionVehicles item = new RedemptionVehicles();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating RedemptionVehicles instance.", true, false);
            }
        }

        /// <summary>
        /// Creates one association object through its default constructor; nothing in this factory
        /// links it to any vehicle or account.
        /// </summary>
        public virtual RedemptionVehiclePointBankAccountAssociation CreateRedemptionVehiclePointBankAccountAssociation()
        {
            try
            {
                RedemptionVehiclePointBankAccountAssociation item = new RedemptionVehiclePointBankAccountAssociation();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating RedemptionVehiclePointBankAccountAssociation instance.", true, false);
            }
        }

        /// <summary>
        /// New collection of associations per call.
        /// </summary>
        public virtual RedemptionVehiclePointBankAccountAssociations CreateRedemptionVehiclePointBankAccountAssociations()
        {
            try
            {
                RedemptionVehiclePointBankAccountAssociations item = new RedemptionVehiclePointBankAccountAssociations();
                return item;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating RedemptionVehiclePointBankAccountAssociations instance.", true, false);
            }
        }

		/// <summary>
		/// Filter for the Addresses collection, kept here rather than next to CreateAddresses.
		/// </summary>
		public virtual VaultFilter CreateAddressesFilter()
		{
			try
			{
				return new VaultFilter(typeof(Addresses.FilterOptions));
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating Addresses VaultFilter instance.", true, false);
			}
		}

		/// <summary>
		/// Filter for the GiftCodes collection, linked to GiftCodes.FilterOptions.
		/// </summary>
		public virtual VaultFilter CreateGiftCodesFilter()
		{
			try
			{
				return new VaultFilter(typeof(GiftCodes.FilterOptions));
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, GetType().FullName + ": " + "Creating GiftCodes VaultFilter instance.", true, false);
			}
		}
		/// <summary>
		/// Returns a new TsysAccounts collection; this.GetType() in the catch gives the same
		/// runtime type as GetType() elsewhere.
		/// </summary>
		public virtual TsysAccounts CreateTsysAccounts() 
		{ 
			try 
			{ 
				TsysAccounts items = new TsysAccounts(); 
				return items; 
			} 
			catch (Exception e) 
			{ 
				// The exception variable is named e here, but the wrapping works the same as in
				// the methods that use ex.
				throw new VaultException(e, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating TsysAccounts instance.", true, false); 
			} 
		}
		/// <summary>
		/// New filter per call, tied to the TsysAccounts options type.
		/// </summary>
		public virtual VaultFilter CreateTsysAccountsFilter() 
		{ 
			try 
			{ 
				// Because this code is inside the Membership namespace, the Membership prefix
				// names the same TsysAccounts type that CreateTsysAccounts uses.
				return new VaultFilter(typeof(Membership.TsysAccounts.FilterOptions)); 
			} 
			catch (Exception e) 
			{ 
				throw new VaultException(e, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating TsysAccounts VaultFilter instance.", true, false); 
			} 
		}
		/// <summary>
		/// Default TsysAccount.
		/// </summary>
		public virtual TsysAccount CreateTsysAccount() 
		{ 
			try 
			{ 
				TsysAccount item = new TsysAccount(); 
				return item; 
			} 
			catch (Exception e) 
			{ 
				throw new VaultException(e, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating TsysAccount instance.", true, false); 
			} 
		}

		/// <summary>
		/// Default AnnualBalance; the collection and filter methods follow.
		/// </summary>
		public virtual AnnualBalance CreateAnnualBalance()
		{
			try
			{
				AnnualBalance item = new AnnualBalance();
				return item;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating AnnualBalance instance.", true, false);
			}
		}

		/// <summary>
		/// New AnnualBalances collection per call.
		/// </summary>
		public virtual AnnualBalances CreateAnnualBalances()
		{
			try
			{
				AnnualBalances item = new AnnualBalances();
				return item;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating AnnualBalances instance.", true, false);
			}
		}

		public virtual VaultFilter CreateAnnualBalancesFilter()
		{
			try
			{
				// Qualified with the Membership prefix, which resolves to this namespace's
				// AnnualBalances type.
				return new VaultFilter(typeof(Membership.AnnualBalances.FilterOptions));
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating AnnualBalances VaultFilter instance.", true, false);
			}
		}

		/// <summary>
		/// Default AccountGroup.
		/// </summary>
		public virtual AccountGroup CreateAccountGroup()
		{
			try
			{
				AccountGroup item = new AccountGroup();
				return item;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating AccountGroup instance.", true, false);
			}
		}

		/// <summary>
		/// New AccountGroups collection per call.
		/// </summary>
		public virtual AccountGroups CreateAccountGroups()
		{
			try
			{
				AccountGroups item = new AccountGroups();
				return item;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating AccountGroups instance.", true, false);
			}
		}

		/// <summary>
		/// Filter linked to AccountGroups.FilterOptions by its Type, like the other filter methods.
		/// </summary>
		public virtual VaultFilter CreateAccountGroupsFilter()
		{
			try
			{
				return new VaultFilter(typeof(AccountGroups.FilterOptions));
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, VaultException.DISPLAY_SYSTEM_ERROR_MESSAGE, this.GetType().FullName + ": " + "Creating AccountGroups VaultFilter instance.", true, false);
			}
		}
	}
}
