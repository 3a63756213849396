using System;

using Obvifen.PRIVAVEX.Vault.Toolkit;



namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{

	#region << Factory >>

	/// <summary>
	/// Provides base methods for getting/setting/creating business logic instanaces.
	/// This factory creates base business logic instances.
	/// </summary>
	public class Factory
	{
		#region << Properties >>

		/// <summary>
		/// Gets/sets the current factory instance to use for creating business logic instances.
		/// </summary>
		public static Factory CurrentFactory
		{
			// Reads through GetCurrentFactory so a missing instance is reported as a
			// VaultException instead of returning null.
			get
			{
				return GetCurrentFactory();
			}
			// Assigning null resets to the default factory rather than clearing it.
			set
			{
				SetCurrentFactory(value);
			}
		}

		#endregion


		#region << Members >>

		/// <summary>
		/// Shared by all callers; set by the static constructor and by SetCurrentFactory.
		/// </summary>
		private static Factory currentFactory = null;

		#endregion


		#region << Constructors >>

		/// <summary>
		/// DO NOT USE:  Exists for internal use only.
		/// </summary>
		protected Factory()
		{
		}

		/// <summary>
		/// Static constructor.
		/// </summary>
		static Factory()
		{
			// The field is already null before this runs; the reset below replaces it with a
			// default Factory, so readers never see null after type initialization unless a later
			// assignment fails.
			currentFactory = null;
			// Installing the default here is what lets GetCurrentFactory succeed without any setup
			// call; removing it makes every first read throw.
			SetCurrentFactoryToDefault();
		}

		#endregion



		#region << Static Methods >>

		/// <summary>
		/// Returns the current catalog factory instance to use for creating catalog logic instances.
		/// </summary>
		/// <returns>A Factory instance.</returns>
		public static Factory GetCurrentFactory()
		{
			try
			{
				// Because SetCurrentFactory never stores null, this check only fires if the static
				// constructor did not complete its reset.
				if (currentFactory == null)
					throw new Exception("Catalog.Factory has not been created.");

				return currentFactory;
			}	
			catch (Exception exc)
			{
				// The plain Exception thrown above is wrapped, so callers always see a
				// VaultException rather than the raw message.
				throw new VaultException(exc, "", "Getting the factory instance.", true, false);
			}
		}


		/// <summary>
		/// Sets the current catalog business logic factory instance to use to be the new factory.
		/// </summary>
		/// <param name="factory">A Factory whose methods will be used to create subsequent catalog business logic instances.</param>
		public static void SetCurrentFactory(Factory factory)
		{
			try
			{
				// Passing null is the documented way to return to the base Factory; it never
				// leaves the shared instance unset.
				if (factory == null)
				{
					// A new base Factory is created on each reset, so any state held by a previous
					// instance, including an earlier default, is not reused.
					currentFactory = new Factory();
				}
				else
				{
					// The given instance is shared by every later caller of CurrentFactory;
					// replacing it affects all code that reads the property afterwards, and
					// nothing here guards concurrent swaps.
					currentFactory = factory;
				}
			}	
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Assigning the factory.", true, false);
			}
		}


		/// <summary>
		/// Sets the current business logic factory to the default factory.
		/// </summary>
		public static void SetCurrentFactoryToDefault()
		{
			try
			{
				// Delegates to the null branch of SetCurrentFactory so the default instance is
				// created in one place only.
				SetCurrentFactory(null);
			}	
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Resetting the factory.", true, false);
			}
		}

		#endregion



		#region << Methods >>

		/// <summary>
		/// Creates an empty reward object.
		/// </summary>
		/// <returns>An empty reward business object.</returns>
		public virtual Reward CreateReward()
		{
			try
			{
				// Virtual so a subclass installed through SetCurrentFactory can return a derived
				// Reward; callers should always go through CurrentFactory to honour that
				// replacement.
				Reward reward = new Reward();
				return reward;
			}
			catch (Exception exc)
			{
				// The message carries the runtime type name, so a failure inside a subclass
				// factory names that subclass rather than this base class.
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating Reward instance."), true, false);
			}
		}

		/// <summary>
		/// Creates empty custom attribute property object
		/// </summary>
		/// <returns>An empty custom attribute property business object</returns>

		public virtual RewardCustomAttributeProperty CreateRewardCustomAttributeProperty()
		{
			try
			{
				RewardCustomAttributeProperty property = new RewardCustomAttributeProperty();
				return property;
			}
			catch (Exception exc)
			{
				// This message reads the same as the one used when creating a Reward, so the
				// context text alone does not distinguish the two failures; the inner exception
				// does.
				throw new VaultException(exc, "",
				                         string.Concat(this.GetType().FullName, ": ", "Creating Reward instance."), true, false);
			}
		}

		/// <summary>
		/// Creates Reward Custom Attribute Properties object. This collection object
		/// contains collection of attribute properties.
		/// </summary>
		/// <returns>Collection of attribute properties</returns>

		public virtual RewardCustomAttributeProperties CreateRewardCustomAttributeProperties()
		{
			try
			{
				RewardCustomAttributeProperties properties = new RewardCustomAttributeProperties();
				return properties;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "",
										 string.Concat(this.GetType().FullName, ": ", "Creating RewardCustomAttributeProperties instance."), true, false);
			}
		}

		/// <summary>
		/// Creates an empty rewards collection object.
		/// </summary>
		/// <returns>An empty rewards business collection object.</returns>
		public virtual Rewards CreateRewards()
		{
			try
			{
				Rewards rewards = new Rewards();
				return rewards;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating Rewards instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward attribute object.
		/// </summary>
		/// <returns>An empty reward attribute business object.</returns>
		public virtual RewardAttribute CreateRewardAttribute()
		{
			try
			{
				RewardAttribute rewardAttribute = new RewardAttribute();
				return rewardAttribute;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardAttribute instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward attributes collection object.
		/// </summary>
		/// <returns>An empty reward attributes business collection object.</returns>
		public virtual RewardAttributes CreateRewardAttributes()
		{
			try
			{
				RewardAttributes rewardAttributes = new RewardAttributes();
				return rewardAttributes;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardAttributes instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward custom attribute object.
		/// </summary>
		/// <returns>An empty reward custom attribute business object.</returns>
		public virtual RewardCustomAttribute CreateRewardCustomAttribute()
		{
			try
			{
				RewardCustomAttribute rewardCustomAttribute = new RewardCustomAttribute();
				return rewardCustomAttribute;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardCustomAttribute instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward custom attributes collection object.
		/// </summary>
		/// <returns>An empty reward custom attributes business collection object.</returns>
		public virtual RewardCustomAttributes CreateRewardCustomAttributes()
		{
			try
			{
				RewardCustomAttributes rewardCustomAttributes = new RewardCustomAttributes();
				return rewardCustomAttributes;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardCustomAttributes instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward attribute type object.
		/// </summary>
		/// <returns>An empty reward attribute type business object.</returns>
		public virtual RewardAttributeType CreateRewardAttributeType()
		{
			try
			{
				RewardAttributeType rewardAttributeType = new RewardAttributeType();
				return rewardAttributeType;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardAttributeType instance."), true, false);
			}
		}

		/// <summary>
		/// Creates an populated reward attribute type object.
		/// </summary>
		/// <param name="attributeTypeId">An identifies for the attribute type.</param>
		/// <param name="load">True to populate data into the object; otherwise, false.</param>
		/// <returns>A reward attribute type business object.</returns>
		public virtual RewardAttributeType CreateRewardAttributeType(int attributeTypeId, bool load)
		{
			try
			{
				// When load is true the constructor populates the object from attributeTypeId, so
				// a lookup or data failure surfaces here, wrapped in a VaultException.
				RewardAttributeType rewardAttributeType = new RewardAttributeType(attributeTypeId, load);
				return rewardAttributeType;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardAttributeType instance."), true, false);
			}
		}

		/// <summary>
		/// Creates an empty reward attribute types collection object.
		/// </summary>
		/// <returns>An empty reward attribute types business collection object.</returns>
		public virtual RewardAttributeTypes CreateRewardAttributeTypes()
		{
			try
			{
				RewardAttributeTypes rewardAttributeTypes = new RewardAttributeTypes();
				return rewardAttributeTypes;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardAttributeTypes instance."), true, false);
			}
		}


		/// <summary>
		/// Creates a new reward attribute types filter.
		/// </summary>
		/// <returns>A new reward attribute types filter instance.</returns>
		/// <exception cref="VaultException">Generic Vault exceptions  base object exceptions.</exception>
		public virtual VaultFilter CreateRewardAttributeTypesFilter()
		{
			try
			{
				// The filter is bound to the option set of RewardAttributeTypes, so only those
				// options are meaningful on it.
				VaultFilter filter = new VaultFilter(typeof(RewardAttributeTypes.FilterOptions));
				return filter;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardAttributeTypes VaultFilter instance."), true, false);
			}
		}

		/// <summary>
		/// Creates an empty reward category object.
		/// </summary>
		/// <returns>An empty reward category business object.</returns>
		public virtual RewardCategory CreateRewardCategory()
		{
			try
			{
				RewardCategory rewardCategory = new RewardCategory();
				return rewardCategory;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardCategory instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward categories collection object.
		/// </summary>
		/// <returns>An empty reward categories business collection object.</returns>
		public virtual RewardCategories CreateRewardCategories()
		{
			try
			{
				RewardCategories rewardCategories = new RewardCategories();
				return rewardCategories;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardCategories instance."), true, false);
			}
		}

	
		/// <summary>
		/// Creates an reward categories collection object.
		/// </summary>
		/// <param name="accountIdFilter">An account identifier for the filter.</param>
		/// <returns>A reward categories business collection object.</returns>
		public virtual RewardCategories CreateRewardCategories(int accountIdFilter)
		{
			try
			{
				// The account identifier is handed to the collection constructor; whether it loads
				// immediately depends on RewardCategories itself.
				RewardCategories rewardCategories = new RewardCategories(accountIdFilter);
				return rewardCategories;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardCategories instance with account filter."), true, false);
			}
		}

		/// <summary>
		/// Creates an empty reward inventory object.
		/// </summary>
		/// <returns>An empty reward inventory business object.</returns>
		public virtual RewardInventory CreateRewardInventory()
		{
			try
			{
				RewardInventory rewardInventory = new RewardInventory();
				return rewardInventory;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardInventory instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an populated reward inventory object.
		/// </summary>
		/// <param name="rewardId">An identifies for the reward where the inventory is to be retrieved from.</param>
		/// <returns>An reward inventory business object.</returns>
		public virtual RewardInventory CreateRewardInventory(int rewardId)
		{
			try
			{
				// The inventory is tied to the given reward identifier at construction, so any
				// failure to find that reward is wrapped here.
				RewardInventory rewardInventory = new RewardInventory(rewardId);
				return rewardInventory;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardInventory instance with reward ID."), true, false);
			}
		}

		/// <summary>
		/// Creates an empty reward inventories collection object.
		/// </summary>
		/// <returns>An empty reward inventories business collection object.</returns>
		public virtual RewardInventories CreateRewardInventories()
		{
			try
			{
				RewardInventories rewardInventories = new RewardInventories();
				return rewardInventories;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardInventories instance."), true, false);
			}
		}

		/// <summary>
		/// Creates a new reward inventories filter.
		/// </summary>
		/// <returns>A new reward inventories filter instance.</returns>
		/// <exception cref="VaultException">Generic Vault exceptions  base object exceptions.</exception>
		public virtual VaultFilter CreateRewardInventoriesFilter()
		{
			try
			{
				// Bound to RewardInventories.FilterOptions; use it only with an inventories
				// collection.
				VaultFilter filter = new VaultFilter(typeof(RewardInventories.FilterOptions));
				return filter;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardInventories VaultFilter instance."), true, false);
			}
		}

		/// <summary>
		/// Creates an empty reward on hand status object.
		/// </summary>
		/// <returns>An empty reward on hand status business object.</returns>
		public virtual RewardOnHandStatus CreateRewardOnHandStatus()
		{
			try
			{
				RewardOnHandStatus rewardOnHandStatus = new RewardOnHandStatus();
				return rewardOnHandStatus;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardOnHandStatus instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward on hand statuseses collection object.
		/// </summary>
		/// <returns>An empty reward on hand statuses business collection object.</returns>
		public virtual RewardOnHandStatuses CreateRewardOnHandStatuses()
		{
			try
			{
				RewardOnHandStatuses rewardOnHandStatuses = new RewardOnHandStatuses();
				return rewardOnHandStatuses;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardOnHandStatuses instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward point range object.
		/// </summary>
		/// <returns>An empty reward point range business object.</returns>
		public virtual RewardPointRange CreateRewardPointRange()
		{
			try
			{
				RewardPointRange rewardPointRange = new RewardPointRange();
				return rewardPointRange;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardPointRange instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward point ranges collection object.
		/// </summary>
		/// <returns>An empty reward point ranges business collection object.</returns>
		public virtual RewardPointRanges CreateRewardPointRanges()
		{
			try
			{
				RewardPointRanges rewardPointRanges = new RewardPointRanges();
				return rewardPointRanges;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardPointRanges instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward category association object.
		/// </summary>
		/// <returns>An empty reward category association business object.</returns>
		public virtual RewardCategoryAssociation CreateRewardCategoryAssociation()
		{
			try
			{
				RewardCategoryAssociation rewardCategoryddAssociation = new RewardCategoryAssociation();
				return rewardCategoryddAssociation;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardCategoryAssociation instance."), true, false);
			}
		}


		/// <summary>
		/// Creates an empty reward attribute association object.
		/// </summary>
		/// <returns>An empty reward attribute association business object.</returns>
		public virtual RewardAttributeAssociation CreateRewardAttributeAssociation()
		{
			try
			{
				RewardAttributeAssociation rewardAttributeAssociation = new RewardAttributeAssociation();
				return rewardAttributeAssociation;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardAttributeAssociation instance."), true, false);
			}
		}
	
		/// <summary>
		/// Create an empty RewardType object.
		/// </summary>
		/// <returns>An empty reward type object.</returns>
		public virtual RewardType CreateRewardType()
		{
			try
			{
				RewardType rewardType = new RewardType();
				return rewardType;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardType instance."), true, false);
			}
		}


		/// <summary>
		/// Create an empty RewardTypes collection.
		/// </summary>
		/// <returns>An empty reward types colleciton.</returns>
		public virtual RewardTypes CreateRewardTypes()
		{
			try
			{
				RewardTypes rewardTypes = new RewardTypes();
				return rewardTypes;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardTypes instance."), true, false);
			}
		}


		/// <summary>
		/// Create new RewardTypes instance filtered by the specified account ID.
		/// </summary>
		/// <param name="accountIDFilter">An account ID used as a filter when loading the RewardTypes.</param>
		/// <param name="load">True to populate the items in the collection; otherwise, false.</param>
		/// <returns>An reward types instance filtered by the specified account ID.</returns>
		[Obsolete("Use the method without arguments and set the Filter property instead.")]
		public virtual RewardTypes CreateRewardTypes(int accountIDFilter, bool load)
		{
			try
			{
				// The collection is created empty and the account filter is added afterwards, so
				// the filter is in place before any load runs.
				RewardTypes rewardTypes = new RewardTypes();
				// The account identifier is added as given; no range or zero check is made here.
				rewardTypes.Filter.Add(RewardTypes.FilterOptions.AccountId, accountIDFilter);

				// With load false the caller receives a filtered but unpopulated collection and
				// must call Load itself.
				if (load)
					rewardTypes.Load();

				return rewardTypes;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardTypes instance with account filter."), true, false);
			}
		}

		/// <summary>
		/// Create an empty FulfillmentChannel object.
		/// </summary>
		/// <returns>An empty fulfillment channel object.</returns>
		public virtual FulfillmentChannel CreateFulfillmentChannel()
		{
			try
			{
				FulfillmentChannel fulfillmentChannel = new FulfillmentChannel();
				return fulfillmentChannel;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating FulfillmentChannel instance."), true, false);
			}
		}

		/// <summary>
		/// Create an empty FulfillmentChannels collection.
		/// </summary>
		/// <returns>An empty fulfillment channels collection.</returns>
		public virtual FulfillmentChannels CreateFulfillmentChannels()
		{
			try
			{
				FulfillmentChannels fulfillmentChannels = new FulfillmentChannels();
				return fulfillmentChannels;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating FulfillmentChannels instance."), true, false);
			}
		}

		/// <summary>
		/// Creates a new reward types filter.
		/// </summary>
		/// <returns>A new reward types filter instance.</returns>
		/// <exception cref="VaultException">Generic Vault exceptions  base object exceptions.</exception>
		public virtual VaultFilter CreateRewardTypesFilter()
		{
			try
			{
				// Bound to RewardTypes.FilterOptions, the same option set used by the account
				// filter in the obsolete overload above.
				VaultFilter filter = new VaultFilter(typeof(RewardTypes.FilterOptions));
				return filter;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardTypes VaultFilter instance."), true, false);
			}
		}


		/// <summary>
		/// Creates a new rewards filter.
		/// </summary>
		/// <returns>A new rewards filter instance.</returns>
		/// <exception cref="VaultException">Generic Vault exceptions or base object exceptions.</exception>
		public virtual VaultFilter CreateRewardsFilter()
		{
			try
			{
				// Bound to Rewards.FilterOptions, so options from other collections do not apply
				// to this filter.
				VaultFilter filter = new VaultFilter(typeof(Rewards.FilterOptions));
				return filter;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating Rewards VaultFilter instance."), true, false);
			}
		}

		/// <summary>
		/// Creates an empty reward custom attribute properties filter.
		/// </summary>
		/// <returns>Empty reward custom attribute properties filter.</returns>

		public virtual VaultFilter CreateRewardCustomAttributePropertiesFilter()
		{
			try
			{
				// Bound to RewardCustomAttributeProperties.FilterOptions, matching the collection
				// created by CreateRewardCustomAttributeProperties.
				VaultFilter filter = new VaultFilter(typeof(RewardCustomAttributeProperties.FilterOptions));
				return filter;
			}
			catch (Exception exception)
			{
				throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardCustomAttributeProperties VaultFilter instance."), true, false);
			}
		}


        /// <summary>
        /// Create an empty RewardFeeAssociations collection.
        /// </summary>
        /// <returns>An empty reward fee association collection.</returns>
        public virtual RewardFeeAssociations CreateRewardFeeAssociations()
        {
            try
            {
                RewardFeeAssociations RewardFeeAssociations = new RewardFeeAssociations();
                return RewardFeeAssociations;
            }
            catch (Exception exception)
            {
                throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardFeeAssociations instance."), true, false);
            }
        }

        /// <summary>
        /// Create an empty RewardFeeAssociation object.
        /// </summary>
        /// <returns>An empty RewardFeeAssociation object.</returns>
        public virtual RewardFeeAssociation CreateRewardFeeAssociation()
        {
            try
            {
                RewardFeeAssociation RewardFeeAssociation = new RewardFeeAssociation();
                return RewardFeeAssociation;
            }
            catch (Exception exception)
            {
                throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardFeeAssociation instance."), true, false);
            }
        }


        /// <summary>
        /// Creates a new RewardFeeAssociations filter.
        /// </summary>
        /// <returns>A new RewardFeeAssociations filter instance.</returns>
        /// <exception cref="VaultException">Generic Vault exceptions or base object exceptions.</exception>
        public virtual VaultFilter CreateRewardFeeAssociationsFilter()
        {
            try
            {
                // Bound to RewardFeeAssociations.FilterOptions, for use with the collection
                // returned by CreateRewardFeeAssociations.
                VaultFilter filter = new VaultFilter(typeof(RewardFeeAssociations.FilterOptions));
                return filter;
            }
            catch (Exception exception)
            {
                throw new VaultException(exception, "", string.Concat(this.GetType().FullName, ": ", "Creating RewardFeeAssociations VaultFilter instance."), true, false);
            }
        }


		#endregion
	}

	#endregion
}
