using System;
using System.Data.SqlClient;
using System.Collections;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	///		A Class that Represents a collection of Business Entities in the database.  Inherits VaultCollectionBase
	///			Retrieving, creating, and updating should be done through these classes. 
	/// </summary>
	public class RewardTypes : VaultCollectionBase, iVaultDataCollection
	{
		#region Constructor
		/// <summary>
		///		Default Constructor.  Returns an empty RewardTypes Object Collection
		/// </summary>
		public RewardTypes() {filter = Factory.CurrentFactory.CreateRewardTypesFilter(); BuildFilterParameters(); BuildFilterCombinations(); }
		/// <summary>
		///		Constructor defaulting the account ID.
		///			Returns a fully loaded RewardTypes Object Collection if load flag is true.
		/// </summary>
		/// <param name="accountId">AccountId to filter the reward types on.</param>
		/// <param name="load">boolean indicating if the object should be loaded upon creation.</param>
		public RewardTypes(int accountId, bool load) : this()
		{
			string currentTask = "";
			try
			{
				// currentTask is set before any work so the VaultException raised below names the
				// step that failed.
				currentTask = "Instanciating a reward type with Account ID: " + accountId;
				// The AccountId option selects the by-account procedure in the filter
				// combinations; without it Load runs the unfiltered list.
				filter.Add(FilterOptions.AccountId, accountId);
				// With load false the filter is still set, so a later Load() call returns the
				// reward types for this account.
				if (load) Load();
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentTask, true, false);
			}
		}
		#endregion
		#region Overridable, Filters
		/// <summary>
		///		Constant defining the SQL Parameter for the AccountId member
		/// </summary>
		private const string ACCOUNTIDPARAM = "@AccountId";
		/// <summary>
		/// Fills the vault filter with appropriate parameters.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
			// The parameter is registered once per instance so the filter can map the AccountId
			// option onto the @AccountId procedure argument.
			filter.Parameters.Add(FilterOptions.AccountId, ACCOUNTIDPARAM, DataAccess.SqlAccessor.DataTypes.INT, DataAccess.SqlAccessor.ParamDirections.INPUT, DataAccess.SqlAccessor.SIZES.INT);
		}
		/// <summary>
		/// Fills the vault filter with appropriate combinations/filter sets of defined parameters
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			// An empty filter matches this combination, so clearing the filter makes Load return
			// every reward type.
			filter.Combinations.Add(SP_GETALLNAME, FilterOptions.None);
			// Each combination is keyed by its exact set of options; any other mix of options has
			// no procedure to run.
			filter.Combinations.Add(SP_GETBYACCOUNTNAME, FilterOptions.AccountId);
		}

		/// <summary>
		/// Defines the procedure name when there are no filtering parameters.
		/// </summary>
		protected virtual string SP_GETALLNAME
		{
			get { return "GetAwardTypeListAll"; }
		}
		/// <summary>
		/// Defines the procedure name when there is a filter set defining an Account ID.
		/// </summary>
		protected virtual string SP_GETBYACCOUNTNAME
		{
			get { return "GetAwardTypeListByAccount"; }
		}
		#endregion
		#region Properties
		
		/// <summary>
		/// Gets the filter in use by the current collection instance.
		/// </summary>
		public virtual VaultFilter Filter { get { return filter; } }
		
		/// <summary>
		/// Gets if this collection instance is currently loaded.
		/// </summary>
		public virtual bool Loaded { get { return loaded; } }
		#region Old Filter Properties, For Reference
		/// <summary>
		/// Get/Sets the current account ID filter.
		/// </summary>
		/// <value>Account ID.</value>
		[Obsolete("Set Vault filter instead", false)]
		public virtual int AccountIdFilter
		{
			get 
			{
				// A missing filter entry reads as 0, the same value the setter treats as "no
				// account filter".
				object f = filter[FilterOptions.AccountId];
				if(f == null)return 0; 
				else return (int)f;

			}
			set 
			{
				// Setting 0 removes the option instead of storing it, so Load falls back to the
				// all-types procedure.
				if(value == 0)
				{
					filter.Remove(FilterOptions.AccountId);
				}
				else
				{
					filter.Add(FilterOptions.AccountId, value);
				}
			}
		}
		#endregion
		#region Protected
		/// <summary>
		/// Sets if this collection instance is currently loaded.
		/// </summary>
		protected bool loaded = false;
		/// <summary>
		/// The filter in use by the current collection instance.
		/// </summary>
		protected VaultFilter filter = null;
		#endregion
		#endregion

		#region Public Methods
		/// <summary>
		///		Add method to add RewardType items to collection.
		/// </summary>
		/// <param name="type">A RewardType Object</param>
		/// <returns>Position where added.</returns>
		public virtual int Add(RewardType type) 
		{
			string currentTask = "";
			try
			{
				currentTask = "Adding RewardType object";
				return List.Add(type);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentTask, true, false);
			}
		}
		/// <summary>
		/// Loads the current collection instance with Reward Types matching the current filter.
		/// See the Vault Filter documentation for specific details.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor sqlh=null; 
			SqlDataReader dr=null;
			ArrayList param=null; 
			string currentProcedure = "";
			try
			{
				// Loaded and the message state are reset first so a failed reload never keeps
				// flags or items from an earlier call.
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				// The collection is emptied before the query, so a reload replaces the items
				// rather than appending to them.
				Clear();
				currentProcedure = "Creating object instance";
				param = new ArrayList();
				// The filter picks the procedure name from the options that are set and fills
				// param with their SQL parameters.
				string spname = filter.GetProcedureParameters(ref param);
				// An invalid filter combination is reported as message 1000 with the filter's own
				// text, and no database call is made.
				if(filter.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}
				sqlh = new SqlAccessor(ConnectionStringKey);
				currentProcedure = "Getting the data reader for the current filter.";
				dr=sqlh.RunSPReturnDataReader(spname, ref param); 
				currentProcedure = "Filling the collection thru the DataReader object.";
				Fill(dr);
				// Fill stops at the first row whose values fail to set, so the collection may hold
				// only some rows when this returns.
				if(messageNumber != 0) return;
				currentProcedure = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is not an exception: it sets message 1010 and leaves loaded
				// false.
				if(List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No reward types match the current selection.";
					messageCode = "Business.Commerce.Catalog.RewardTypes.Load.RewardTypesNotFound";
				}
				else { loaded = true; }
				
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentProcedure, true, false);
			}
			finally
			{
				// The reader is closed on every path, including the early returns and the rethrows
				// above.
				if(dr!=null){dr.Close();}
				dr=null;
			}
		}
		/// <summary>
		///		Public Method to get RewardTypes, not loading the filter.
		///		Clears filter before loading.
		/// </summary>
		/// <param name="accountId">Account to filter on.  Leave as 0 for all.</param>
		public virtual void Load(int accountId)
		{
			string currentProcedure = "";
			try
			{
				currentProcedure = "Loading reward types by account";
				// Clearing first drops every other option, so only the account filter decides
				// which procedure runs.
				filter.Clear();
				// An accountId of 0 is not added as a filter value here, matching the
				// AccountIdFilter setter, which removes it.
				if(accountId != 0) filter.Add(FilterOptions.AccountId, accountId);
				Load();
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentProcedure, true, false);
			}
		}

		/// <summary>
		///		Saves the RewardTypes collection. NOTE: The save method has not been implemented.
		/// </summary>
		public virtual void Save()
		{
			throw new NotSupportedException();
		}
		#endregion

		#region Private Methods
		/// <summary>
		///		Fills the RewardTypes collection
		/// </summary>
		/// <param name="reader">Sql Data Reader Object</param>
		protected virtual void Fill(SqlDataReader reader)
		{
			string currentProcedure = "";
			RewardType Obj = null;
			try
			{
				currentProcedure = "Filling reward type objects.";
				while(reader.Read())
				{
					// A new object is made for each row because the collection stores references,
					// not copies.
					Obj = Factory.CurrentFactory.CreateRewardType();
					currentProcedure = "Setting the values from reader.";
					Obj.SetValues(reader);
					// The message from the failing row is copied up so the caller of Load sees why
					// the fill stopped.
					if(Obj.MessageNumber != 0) 
					{
						messageNumber = Obj.MessageNumber;
						messageText = Obj.MessageText;
						messageCode = Obj.MessageCode;
						messageParams = Obj.MessageParams;
						return;
					}
					currentProcedure = "Adding to collection.";
					this.Add(Obj);
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentProcedure, true, false);
			}
			finally
			{
				Obj = null;
			}
		}

		/// <summary>
		///		Method to load all RewardTypes.  Mainly used for Static object handling.
		///		Clears filter before loading.
		/// </summary>
		[Obsolete("Clear filters and call Load() instead", false)]
		protected virtual void LoadAll()
		{
			string currentProcedure = "";
			try
			{
				currentProcedure = "Loading all reward types";
				filter.Clear();
				Load();
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentProcedure, true, false);
			}
		}
		/// <summary>
		/// Protected Method to Load RewardTypes by account, not loading the filter.
		/// Clears filter before loading.
		/// </summary>
		/// <param name="accountId">Account to filter on.  Leave as 0 for all.</param>
		[Obsolete("Set AccountId filter and call Load() instead", false)]
		protected virtual void LoadByAccount(int accountId)
		{
			string currentProcedure = "";
			try
			{
				currentProcedure = "Loading reward types by account";
				filter.Clear();
				if(accountId != 0) filter.Add(FilterOptions.AccountId, accountId);
				Load();
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, this.GetType().FullName);
				throw (vex);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentProcedure, true, false);
			}
		}
		#region Compare
		/// <summary>
		/// Provides ordinant comparison support
		/// </summary>
		/// <param name="x">A RewardType to sort on.</param>
		/// <param name="y">Another RewardType to sort on.</param>
		/// <returns></returns>
		public override int Compare(Object x, Object y)
		{
			string currentProcedure = "";
			int ret = 0;
			try
			{
				currentProcedure = "Looping through sort options";
				// The sort options are applied in order, and a later option is used only when the
				// earlier ones compare equal.
				foreach (SortOptions so in sortOptions)
				{
					switch(so)
					{
						case SortOptions.AwardTypeNameAsc:
							ret = ((RewardType)x).RewardTypeName.CompareTo(((RewardType)y).RewardTypeName);
							break;
						case SortOptions.AwardTypeNameDesc:
							ret = ((RewardType)y).RewardTypeName.CompareTo(((RewardType)x).RewardTypeName);
							break;
					}
					// A nonzero result settles the order; 0 from every option leaves the two items
					// equal.
					if(ret != 0)break;
				}
				return ret;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, this.GetType().FullName, currentProcedure, true, false);
			}
		}
		#endregion Compare
		#endregion Private Methods

		#region Nested
		#region FilterOptions
		/// <summary>
		/// Represents the Combinations / Filtering Options for the RewardTypes Collection
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>
			/// Query stored procedure by Account ID.
			/// </summary>
			public const int AccountId = 1;
			/// <summary>
			/// Hash Table of Enumerated Specifiers to their string Value.
			/// </summary>
			private static Hashtable names;
			/// <summary>
			/// Static Constructor to initialize names Hash Table.
			/// </summary>
			static FilterOptions()
			{
				// The base names are cloned so adding AccountId does not change the shared base
				// table.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(FilterOptions.AccountId, "AccountId");
			}
			/// <summary>
			/// Hash Table of Enumerated Specifiers to their string Value.
			/// </summary>
			public static Hashtable Names
			{
				get{ return names; }
			}
			/// <summary>
			/// Gets the enumerator as a string.
			/// </summary>
			/// <param name="option">Enumerator specifier/value</param>
			/// <returns>String value of enumerator.</returns>
			public static string GetName(int option)
			{
				// An unknown option returns an empty string rather than throwing.
				if(names.ContainsKey(option)){ return (string)names[option]; }
				else{ return ""; }
			}
		}
		#endregion
		#region Sort Options
		/// <summary>
		///		Options to Sort the Object Collection by.
		/// </summary>
		public enum SortOptions{
			/// <summary>
			///	Sort By Award Type Name Ascending
			/// </summary>
			AwardTypeNameAsc = 1,
			/// <summary>
			///	Sort By Award Type Name Descending
			/// </summary>
			AwardTypeNameDesc = 2
		}
		#endregion Sort Options
		#endregion
	}//end RewardTypes collection class
}
