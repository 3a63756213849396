using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog 
{
	/// <summary>Represents a collection of Reward Category objects.</summary>
	public class RewardCategories : VaultCollectionBase, iVaultDataCollection {
		/// <summary>Sort options for the collection.</summary>
		public enum SortOptions 
		{ 
			/// <summary>Award category name ascending.</summary>
			AwardCategoryNameAsc = 1,
			/// <summary>Award category name descending.</summary>
			AwardCategoryNameDesc = 2,
			/// <summary>Award category description ascending.</summary>
			AwardCategoryDescriptionAsc = 3,
			/// <summary>Award category description descending.</summary>
			AwardCategoryDescriptionDesc = 4,
			/// <summary>Award category code ascending.</summary>
			AwardCategoryCodeAsc = 5,
			/// <summary>Award category code descending.</summary>
			AwardCategoryCodeDesc = 6
		}

		/// <summary>Protected variable used to determine whether data has been loaded.</summary>
		protected bool loaded = false;
		/// <summary>Protected variable used to filter by account id.</summary>
		protected int accountIdFilter = 0;
		/// <summary>Protected variable used to filter by reward id.</summary>
		protected int rewardIdFilter = 0;

		/// <summary>Public constructor.</summary>
		public RewardCategories() {
			sortOptions = new ArrayList();
		}
        
		/// <summary>Public constructor that specifies the account id to be used as a filter.</summary>
		/// <param name="accountIdFilter">The account id to use as a filter.</param>
		public RewardCategories(int accountIdFilter) : this() {
			// Loads at once; with a nonzero id this takes the account path, and with 0 it loads
			// every category.
			Load(accountIdFilter);
		}

		/// <summary>Name of the SP to retrieve all reward categories.</summary>
		protected virtual string SP_GETALLNAME {
			get { return "GetAwardCategoryListAll"; }
		}
		/// <summary>Name of the SP to retrieve award categories by account.</summary>
		protected virtual string SP_GETBYACCOUNTNAME {
			get { return "GetAwardCategoryListByAccount"; }
		}
		/// <summary>Name of the SP to retrieve reward categories by reward.</summary>
		protected virtual string SP_GETBYREWARDNAME {
			get { return "GetAwardCategoryListByAward"; }
		}
		/// <summary>Name of the SP to retrieve reward categories by segment value code.</summary>
		protected virtual string SP_GETBYSEGMENTVALUECODE {
			get { return "GetAwardCategoryListBySegmentValueCode"; }
		}

		/// <summary>Gets states of data loaded from data store.</summary>
		public virtual bool Loaded {
			get { return loaded; }
		}

		/// <summary>Gets or sets account id to use as filter.</summary>
		public virtual int AccountIdFilter {
			get { return accountIdFilter; }
			set { accountIdFilter = value; }
		}

		/// <summary>Gets or sets reward id to use as filter.</summary>
		public virtual int RewardIdFilter {
			get { return rewardIdFilter; }
			set { rewardIdFilter = value; }
		}

		/// <summary>Gets a reward category specified by index.</summary>
		/// <param name="index">The index of the reward category.</param>
		/// <returns>A reward category specified by index.</returns>
		public new RewardCategory this[int index] {
			get {
				string thisMethod = "Referencing a Reward Category by indexer.";

				try {
					thisMethod = "Accessing a reward category by index.";
					// An index out of range returns null instead of throwing, unlike the base list
					// indexer.
					if(index >= 0 && index < InnerList.Count) {
						return (RewardCategory)InnerList[index];
					}
					else {
						return null;
					}
				}
				catch(Exception ex) {
					throw new VaultException(ex, "", thisMethod, true, false);
				}
			}
		}

		/// <summary>Adds a reward category to the collection.</summary>
		/// <param name="category">The reward category to add.</param>
		/// <returns>The index of the reward category.</returns>
		public virtual int Add(RewardCategory category) {
			string thisMethod = "";

			try {
				thisMethod = "Adding RewardCategory object";
				return List.Add(category);
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}

		/// <summary>Determines whether a reward category exists in the collection.</summary>
		/// <param name="rewardCategoryCode">The reward category code to verify.</param>
		/// <returns>States whether the reward category exists.</returns>
		public virtual bool ExistsInCollection(string rewardCategoryCode) {
			string thisMethod = "";
			try {
				thisMethod = "Determining whether a Reward Category exists by code.";
				if(FindByCode(rewardCategoryCode) == null) {
					return false;
				}
				else {
					return true;
				}
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}

		/// <summary>Determines whether a reward category exists in the collection.</summary>
		/// <param name="rewardCategoryId">The reward category id to verify.</param>
		/// <returns>States whether the reward category exists.</returns>
		public virtual bool ExistsInCollection(int rewardCategoryId) {
			string thisMethod = "";
			try {
				thisMethod = "Determining whether a Reward Category exists by ID.";
				if(FindById(rewardCategoryId) == null) {
					return false;
				}
				else {
					return true;
				}
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}

		/// <summary>Looks for a reward category by reward code in the collection.</summary>
		/// <param name="rewardCategoryCode">The reward category code to find.</param>
		/// <returns>Reward category specified by reward category code or null if the reward category does not exist.</returns>
		public virtual RewardCategory FindByCode(string rewardCategoryCode) {
			string thisMethod = "";

			try {
				thisMethod = "Getting Reward Category by Code.";
				foreach(RewardCategory category in InnerList) {
					// The match ignores case by upper-casing both sides; a null argument or a
					// category with a null Code throws, and that is rethrown as a VaultException.
					if(category.Code.ToUpper() == rewardCategoryCode.ToUpper()) {
						return category;
					}
				}
				return null;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}

		/// <summary>Looks for a reward category by reward category id in the collection.</summary>
		/// <param name="rewardCategoryId">The reward category id to find.</param>
		/// <returns>Reward category specified by reward category id or null if the reward category does not exist.</returns>
		public virtual RewardCategory FindById(int rewardCategoryId) {
			string thisMethod = "";

			try {
				thisMethod = "Getting Reward Category by Id";
				// A linear scan that returns the first match, so with duplicate ids only the
				// earliest added is found.
				foreach(RewardCategory category in InnerList) {
					if(category.CategoryId == rewardCategoryId) {
						return category;
					}
				}
				return null;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}

		/// <summary>Determines how to load data based on the filters that have been set.</summary>
		public virtual void Load() {
			string thisMethod = "";
			try {
				// Both filters set is reported through the message fields rather than thrown, and
				// nothing is loaded, so the collection keeps whatever it held before and Loaded
				// keeps its earlier value.
				if(rewardIdFilter != 0 && accountIdFilter != 0) {
					messageNumber = 100;
					messageText = "The Reward ID and Account ID filters cannot be assigned simultaneously.";
#pragma warning disable 612,618
					messageCode = "Business.Commerce.Catalog.RewardCategories.Load.BothRewardIdAndAccountIDSpecified";
#pragma warning restore 612,618
				}
				else if(rewardIdFilter != 0) {
					LoadByReward(rewardIdFilter);
				}
				else if(accountIdFilter != 0) {
					LoadByAccount(accountIdFilter);
				}
				else {
					LoadAll();
				}
			}
			catch(VaultException ex) {
				ex.Handle(ex);
				// The exception is handled and then rethrown so that callers still see the
				// failure.
				throw ex;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}

		/// <summary>Loads data specifying account id to use as account filter.</summary>
		/// <param name="accountIdFilter">The account id to use as a filter.</param>
		public virtual void Load(int accountIdFilter) {
			string thisMethod = "";

			try {
				// This sets the field, and Load then picks the path, so an earlier nonzero
				// RewardIdFilter combined with a nonzero account id makes Load report the conflict
				// instead of loading.
				this.accountIdFilter = accountIdFilter;
				Load();
			}
			catch(VaultException ex) {
				ex.Handle(ex);
				throw ex;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}

		/// <summary>Saving a reward category collection is not supported.</summary>
		public virtual void Save() {
			// The collection is read-only toward the database; saving is done elsewhere, if at
			// all.
			throw new NotSupportedException();
		}

		/// <summary>Fills the collection with reward category objects.</summary>
		/// <param name="reader">A data reader containing reward category data.</param>
		protected virtual void Fill(SqlDataReader reader) {
			string thisMethod = "";
			RewardCategory category = null;

			try {
				thisMethod = "Filling reward category objects.";
				// Each row fills both the category and its reward association from the same reader
				// row, so the procedures must return the columns both SetValues calls read.
				while(reader.Read()) {
					// Instances come from the current factory so that a subclass type registered
					// there is created instead of the base type.
					category = Factory.CurrentFactory.CreateRewardCategory();
					category.SetValues(reader);
					category.RewardAssociation.SetValues(reader);
					Add(category);
				}
			}
			catch(VaultException ex) {
				ex.Handle(ex);
				throw ex;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
			finally {
				category = null;
			}
		}

		/// <summary>Loads all reward categories into the collection.</summary>
		protected virtual void LoadAll() {
			string thisMethod = "";
			SqlAccessor sqlAccessor = null;
			ArrayList sqlParameters = null;
			SqlDataReader reader = null;

			try {
				// Clear the items and the message state before querying so that results or
				// messages from an earlier load never mix with this one.
				Clear();
				messageNumber = 0;
				messageText = "";
#pragma warning disable 612,618
				messageCode = "";
#pragma warning restore 612,618
				messageParams.Clear();

				thisMethod = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				sqlParameters = new ArrayList();

				thisMethod = "Retrieving data";
				reader = sqlAccessor.RunSPReturnDataReader(SP_GETALLNAME, ref sqlParameters);
				Fill(reader);

				// An empty result is not an error: it sets Loaded to false and leaves message 1010
				// for the caller to read.
				if(Count == 0) {
					loaded = false;
					messageNumber = 1010;
					messageText = "No records were found.";
#pragma warning disable 612,618
					messageCode = "Business.Commerce.Catalog.RewardCategories.LoadAll.RewardCategoriesNotFound";
#pragma warning restore 612,618
				}
				else {
					loaded = true;
				}
			}
			catch(VaultException ex) {
				ex.Handle(ex);
				throw ex;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
			finally {
				sqlAccessor = null;
				sqlParameters = null;
				// The reader is closed in finally so the connection behind it is released even
				// when Fill throws.
				if(reader != null) {
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>Loads reward categories into the collection by account.</summary>
		/// <param name="accountId">The account by which to filter all reward categories.</param>
		protected virtual void LoadByAccount(int accountId) {
			string thisMethod = "";
			SqlAccessor sqlAccessor = null;
			ArrayList sqlParameters = null;
			SqlDataReader reader = null;

			try {
				Clear();
				messageNumber = 0;
				messageText = "";
#pragma warning disable 612,618
				messageCode = "";
#pragma warning restore 612,618
				messageParams.Clear();

				thisMethod = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				sqlParameters = new ArrayList();

				thisMethod = "Adding parameters";
				// Sent as a 4-byte Int to match the procedure's parameter.
				sqlParameters.Add(new SqlAccessor.Parameter("@AccountId", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));

				thisMethod = "Retrieving data";
				reader = sqlAccessor.RunSPReturnDataReader(SP_GETBYACCOUNTNAME, ref sqlParameters);
				Fill(reader);

				if(Count == 0) {
					loaded = false;
					messageNumber = 1010;
					messageText = "No records were found.";
#pragma warning disable 612,618
					messageCode = "Business.Commerce.Catalog.RewardCategories.LoadByAccount.RewardCategoriesNotFound";
#pragma warning restore 612,618
				}
				else {
					loaded = true;
				}
			}
			catch(VaultException ex) {
				ex.Handle(ex);
				throw ex;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
			finally {
				sqlAccessor = null;
				sqlParameters = null;
				if(reader != null) {
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>Loads reward categories into the collection by reward.</summary>
		/// <param name="rewardId">The reward by which to filter all reward categories.</param>
		protected virtual void LoadByReward(int rewardId) {
			string thisMethod = "";
			SqlAccessor sqlAccessor = null;
			ArrayList sqlParameters = null;
			SqlDataReader reader = null;

			try {
				Clear();
				messageNumber = 0;
				messageText = "";
#pragma warning disable 612,618
				messageCode = "";
#pragma warning restore 612,618
				messageParams.Clear();

				thisMethod = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				sqlParameters = new ArrayList();

				thisMethod = "Adding parameters";
				// The procedure's parameter is named @AwardId even though the member says reward;
				// the name must match the stored procedure.
				sqlParameters.Add(new SqlAccessor.Parameter("@AwardId", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, rewardId, 4));

				thisMethod = "Retrieving data";
				reader = sqlAccessor.RunSPReturnDataReader(SP_GETBYREWARDNAME, ref sqlParameters);
				Fill(reader);

				if(Count == 0) {
					loaded = false;
					messageNumber = 1010;
					messageText = "No records were found.";
#pragma warning disable 612,618
					messageCode = "Business.Commerce.Catalog.RewardCategories.LoadByReward.RewardCategoriesNotFound";
#pragma warning restore 612,618
				}
				else {
					loaded = true;
				}
			}
			catch(VaultException ex) {
				ex.Handle(ex);
				throw ex;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
			finally {
				sqlAccessor = null;
				sqlParameters = null;
				if(reader != null) {
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>Loads reward categories into the collection by segment value code.</summary>
		/// <param name="segmentValueCode">The segment value code by which to filter all reward categories.</param>
		/// <param name="programUrn">The program urn by which to filter all reward categories.</param>
		public virtual void LoadBySegmentValueCode(string segmentValueCode, string programUrn) {
			string thisMethod = "";
			SqlAccessor sqlAccessor = null;
			ArrayList sqlParameters = null;
			SqlDataReader reader = null;

			try {
				Clear();
				messageNumber = 0;
				messageText = "";
#pragma warning disable 612,618
				messageCode = "";
#pragma warning restore 612,618
				messageParams.Clear();

				thisMethod = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				sqlParameters = new ArrayList();

				thisMethod = "Adding parameters";
				// Both values go as fixed-length Char of 24 and 255, so the database side receives
				// them padded or cut to those lengths.
				sqlParameters.Add(new SqlAccessor.Parameter("@SegmentValueCD", SqlAccessor.DataTypes.Char, SqlAccessor.ParamDirections.Input, segmentValueCode, 24));
				sqlParameters.Add(new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.Char, SqlAccessor.ParamDirections.Input, programUrn, 255));

				thisMethod = "Retrieving data";
				reader = sqlAccessor.RunSPReturnDataReader(SP_GETBYSEGMENTVALUECODE, ref sqlParameters);
				Fill(reader);

				if(Count == 0) {
					loaded = false;
					messageNumber = 1010;
					messageText = "No records were found.";
#pragma warning disable 612,618
					messageCode = "Business.Commerce.Catalog.RewardCategories.LoadBySegmentValueCode.RewardCategoriesNotFound";
#pragma warning restore 612,618
				}
				else {
					loaded = true;
				}
			}
			catch(VaultException ex) {
				ex.Handle(ex);
				throw ex;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
			finally {
				sqlAccessor = null;
				sqlParameters = null;
				if(reader != null) {
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>Compares two reward categories based on the passed sort options.</summary>
		/// <param name="x">First object.</param>
		/// <param name="y">Second object to compare.</param>
		/// <returns>States whether x is less than y.</returns>
		public override int Compare(object x, object y) {
			string thisMethod = "";
			int sortResult = 0;

			try {
				thisMethod = "Looping through sort options";
				// Options are applied in the order they were added; a later option is consulted
				// only when every earlier one compares equal, so the first option is the primary
				// key and later ones break ties.
				foreach(SortOptions option in sortOptions) {
					switch(option) {
						case SortOptions.AwardCategoryNameAsc:
							// Descending options swap x and y instead of negating the result, so a
							// result of int.MinValue cannot overflow.
							sortResult = ((RewardCategory)x).Name.CompareTo(((RewardCategory)y).Name);
							break;
						case SortOptions.AwardCategoryNameDesc:
							sortResult = ((RewardCategory)y).Name.CompareTo(((RewardCategory)x).Name);
							break;
						case SortOptions.AwardCategoryCodeAsc:
							sortResult = ((RewardCategory)x).Code.CompareTo(((RewardCategory)y).Code);
							break;
						case SortOptions.AwardCategoryCodeDesc:
							sortResult = ((RewardCategory)y).Code.CompareTo(((RewardCategory)x).Code);
							break;
						case SortOptions.AwardCategoryDescriptionAsc:
							sortResult = ((RewardCategory)x).Description.CompareTo(((RewardCategory)y).Description);
							break;
						case SortOptions.AwardCategoryDescriptionDesc:
							sortResult = ((RewardCategory)y).Description.CompareTo(((RewardCategory)x).Description);
							break;
					}
					// Stop at the first option that separates the two items; a zero result from
					// the last option means they are equal for sorting.
					if(sortResult != 0) {
						break;
					}
				}
				// With no sort options, or only values outside the enum, the result is 0 and all
				// items compare equal.
				return sortResult;
			}
			catch(Exception ex) {
				throw new VaultException(ex, "", thisMethod, true, false);
			}
		}
	}
}
