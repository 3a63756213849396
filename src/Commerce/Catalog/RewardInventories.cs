using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// <para>This class represents a collection of <see cref="RewardInventory"/>.</para>
	/// <para>The collection is loaded with <see cref="Load()"/> using the <see cref="Filter"/> property, or with
	/// <see cref="Load(int)"/> for a single reward id.</para>
	/// </summary>
	public class RewardInventories : VaultCollectionBase, iVaultDataCollection
	{
		#region Members
		/// <summary>
		/// These names are read by the Build methods, which the constructor calls, so an override
		/// takes effect from construction onward.
		/// </summary>
		protected virtual string SP_GETBYREWARDNAME => "GetAwardInventoryListByAward";
		protected virtual string SP_GETBYPRODUCTCD => "GetAwardInventoryByProductCd";
		protected virtual string REWARDIDPARAM => "@AwardID";
		protected virtual string PRODUCTCDPARAM => "@ProductCd";
		protected VaultFilter filter;
		protected bool loaded;
		#endregion

		#region Properties

		/// <summary>Get or Set the Filter value using  
		/// <see cref="FilterOptions.RewardId"/></summary> 
		/// <remarks>The value used to filter the reward inventory by reward id.</remarks>
		/// <seealso cref="LoadByRewardId()"/>
		[Obsolete("User Filter property instead.", false)]
		public virtual int RewardIdFilter
		{
			get
			{
				return (int)filter[FilterOptions.RewardId];
			}
			set
			{
				// Zero means no reward filter: the option is removed rather than set to 0.
				if (value == 0)
				{
					filter.Remove(FilterOptions.RewardId);
				}
				else
				{
					filter.Add(FilterOptions.RewardId, value);
				}
			}
		}

		/// <summary>Gets an instance of the class <see cref="VaultFilter"/>.</summary>
		/// <remarks>The <see cref="VaultFilter"/> class is used to determine how to load the objects.</remarks>
		/// <seealso cref="RewardInventories.Load()"/>
		/// <seealso cref="FilterOptions"/>
		public virtual VaultFilter Filter
		{
			get { return filter; }
		}

		/// <summary>Get a value indicating whether the collection has been loaded.</summary>
		public virtual bool Loaded
		{
			get { return loaded; }
		}

		/// <summary>Gets an instance of the class <see cref="RewardInventory"/> that exists at the index specified.</summary>
		/// <remarks>Indexes are zero based. The first RewardInventory in the collection is at index 0, the second at 1, etc. Use the Count
		/// property to determine how many objects are in this collection.</remarks>
		public RewardInventory this[int index] => (RewardInventory) List[index];

		#endregion

		#region Constructors
		public RewardInventories()
		{
			// The filter must exist before both Build calls, because each of them adds to it.
			filter = Factory.CurrentFactory.CreateRewardInventoriesFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}

		protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add(FilterOptions.RewardId, REWARDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			// Product code is sent as a varchar of at most 40.
			filter.Parameters.Add(FilterOptions.ProductCd, PRODUCTCDPARAM, SqlAccessor.DataTypes.Varchar, SqlAccessor.ParamDirections.Input, 40);
		}

		protected virtual void BuildFilterCombinations()
		{
			// Each option picks its own procedure: RewardId lists by award, and ProductCd looks up
			// by product code.
			filter.Combinations.Add(SP_GETBYREWARDNAME, FilterOptions.RewardId);
			filter.Combinations.Add(SP_GETBYPRODUCTCD, FilterOptions.ProductCd);
		}
		#endregion

		#region Public Methods

		/// <summary>Adds an instance of the class <see cref="RewardInventory"/> to the collection.</summary>
		/// <param name="inventory">The <see cref="RewardInventory"/> object to add to the collection.</param>
		/// <returns>Returns the index of the new RewardInventory.</returns>
		/// <seealso cref="RewardInventories.Load()"/>
		public virtual int Add(RewardInventory inventory)
		{
			string description = "";
			try
			{
				description = "Adding RewardInventory object to the collection.";
				return List.Add(inventory);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}

		/// <summary>Loads the collection from the database using the <see cref="VaultFilter"/> object.</summary>
		/// <remarks>All objects in the collection are cleared (deleted) when this method is called. If you need the objects that
		/// are currently loaded then you must copy them before calling this load method.
		/// </remarks>
		/// <exception cref="VaultException"></exception>
		public virtual void Load()
		{
			// Clears items and messages first. Loaded is true only when rows were added. No rows
			// gives 1010; a filter or row error gives 1000.
			SqlAccessor accessor = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string description = "";
			try
			{
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				Clear();
				description = "Creating object instance";
				parameters = new ArrayList();
				string spName = filter.GetProcedureParameters(ref parameters);
				if (filter.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}
				accessor = new SqlAccessor(ConnectionStringKey);
				description = "Getting the data reader for the current filter.";
				reader = accessor.RunSPReturnDataReader(spName, ref parameters);
				description = "Looping thru the DataReader object.";
				Fill(reader);
				// Fill has already set message 1000. Returning here keeps it from being replaced
				// by 1010.
				if (messageNumber != 0) return;
				description = "Checking the item count of the collection to determine if the collection is loaded.";
				if (List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No reward inventories match the current selection.";
					messageCode = "Business.Commerce.Catalog.RewardInventories.Load.RewardInvenrotiesNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
			finally
			{
				// Closes the reader on every path, including the early returns.
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}

		/// <summary>
		/// Replaces all filter criteria with this reward id only. The id stays in Filter after the
		/// call.
		/// </summary>
		public virtual void Load(int rewardId)
		{
			string description = "";
			try
			{
				filter.Clear();
				filter.Add(FilterOptions.RewardId, rewardId);
				description = "Loading RewardInventories for RewardId: " + rewardId;
				Load();
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}

		/// <summary>
		/// Saving is always refused with NotSupportedException.
		/// </summary>
		public virtual void Save()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Scans InnerList in its current order and returns the first match, or null. Unlike Load,
		/// it leaves the message state untouched.
		/// </summary>
		public virtual RewardInventory FindById(int rewardInventoryId)
		{
			string description = "";
			try
			{
				description = "Getting Reward Inventory by Id";
				foreach (RewardInventory rewardInventory in InnerList)
				{
					if (rewardInventory.RewardInventoryId == rewardInventoryId)
						return rewardInventory;
				}
				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}
		/// <summary>
		/// A thin wrapper over FindById, so it follows the same first-match and null rules.
		/// </summary>
		public virtual bool ExistsInCollection(int rewardInventoryId)
		{
			string description = "";
			try
			{
				description = "Determining whether a Reward Inventory exists by ID.";
				return (FindById(rewardInventoryId) != null);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}

		/// <summary>
		/// Only calls Load(), which uses whatever criteria Filter already holds.
		/// </summary>
		[Obsolete("Instead call Load(rewardId), or set Filter for the rewardId then Load()", false)]
		protected void LoadByRewardId()
		{
			string description = "";
			try
			{
				description = "Obsolete method called, delegating the call to Load()";
				Load();
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}
		#endregion


		#region Protected Methods
		/// <summary>
		/// Stops at the first row whose SetValues reports a message, copies it as 1000, and keeps
		/// the rows added so far. The reader is closed by Load.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string description = "";
			RewardInventory invent = null;
			try
			{
				while (reader.Read())
				{
					description = "Creating RewardInventory.";
					invent = Factory.CurrentFactory.CreateRewardInventory();
					description = "Setting values for new RewardInventory.";
					invent.SetValues(reader);
					if (invent.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = invent.MessageText;
						messageCode = invent.MessageCode;
						messageParams = invent.MessageParams;
						return;
					}
					description = "Adding inventory to collection.";
					Add(invent);
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
			finally
			{
				invent = null;
			}
		}
		#endregion

		#region Nested classes
		/// <summary>Describes the options available to determine which fields to use to sort the collection.</summary>
		public enum SortOptions
		{
			NameAsc = 1,
			NameDesc = 2,
			RewardIdAsc = 3,
			RewardIdDesc = 4
		}
		#endregion

		#region Comparer

		public override int Compare(object x, object y)
		{
			string description = "";
			int rtn = 0;
			try
			{
				description = "Looping through sort options";
				// Options act as tie-breakers in list order, and the first nonzero result wins.
				// With NameAsc then RewardIdDesc, two items named "Mug" with ids 5 and 9 fall
				// through to the id, so 9 sorts first. The Desc cases swap x and y instead of
				// negating.
				foreach (SortOptions opt in sortOptions)
				{
					switch (opt)
					{
						case SortOptions.NameAsc:
							rtn = ((RewardInventory)x).Name.CompareTo(((RewardInventory)y).Name);
							break;
						case SortOptions.NameDesc:
							rtn = ((RewardInventory)y).Name.CompareTo(((RewardInventory)x).Name);
							break;
						case SortOptions.RewardIdAsc:
							rtn = ((RewardInventory)x).RewardId.CompareTo(((RewardInventory)y).RewardId);
							break;
						case SortOptions.RewardIdDesc:
							rtn = ((RewardInventory)y).RewardId.CompareTo(((RewardInventory)x).RewardId);
							break;
					} //End Switch
					if (rtn != 0) break;
				}
				return rtn;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		} //End Compare
		#endregion

		/// <summary>Defines the messages coded in the domain.</summary>
		public new class Messages : VaultCollectionBase.Messages
		{
			public const int NoFilterCriteriaSet = 2000;
		}

		/// <summary>Defines the names of the parameters used as filters.</summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			private static Hashtable names;
			static FilterOptions()
			{
				// Works on a copy, so the keys added here leave the base Names table unchanged.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(RewardId, "RewardId");
				names.Add(ProductCd, "ProductCd");
			}
			public static new Hashtable Names
			{
				get { return names; }
			}
			public static new string GetName(int option)
			{
				return names.ContainsKey(option) ? (string) names[option] : "";
			}
			public const int RewardId = 1;
			/// <summary>
			/// Keys must be distinct from each other and from the base keys, or Hashtable.Add
			/// throws in the static constructor.
			/// </summary>
			public const int ProductCd = 2;
		} //End Class FilterOptions
	} //End Class RewardInventories
}
