using System;
using System.Collections;
using System.Collections.Generic;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// Represents a collection of AccountHistory objects.
	/// </summary>
	public class AccountHistories : VaultCollectionBase, iVaultDataCollection
	{
		#region · Constants ·

		private const string CUSTOMERIDPARAM = "@CustomerID";
		private const string ACCOUNTIDPARAM = "@AccountID";
		private const string STARTDATEPARAM = "@HistoryDateStart";
		private const string ENDDATEPARAM = "@HistoryDateEnd";
		private const string FOLLOWUPONLYPARAM = "@FollowUpOnly";
		private const string DISPLAYONCUSTOMERWEBFLPARAM = "@DisplayOnCustomerWebFl";
		private const string PROGRAMURN = "@ProgramURN";

		#endregion

		#region · Fields ·

		/// <summary>
		/// The collection of criteria to be used when retrieving a collection
		/// of account histories.
		/// </summary>
		protected VaultFilter filter = null;

		/// <summary>
		/// Determines if this collection has been loaded from the database.
		/// </summary>
		protected bool loaded = false;

		#endregion

		#region · Constructors ·

		/// <summary>
		/// Creates a new instance of the AccountHistories class.
		/// </summary>
		public AccountHistories()
		{
			// The filter must exist before parameters and combinations are added to it. Both
			// builders are virtual and run from this constructor, so a subclass override runs
			// before the subclass constructor body.
			this.filter = Factory.CurrentFactory.CreateAccountHistoriesFilter();
			this.BuildFilterParameters();
			this.BuildFilterCombinations();
		}
		#endregion

		#region · Properties ·

		/// <summary>
		/// These names are virtual so a subclass can map the same combinations to other procedures.
		/// They are read while BuildFilterCombinations runs in the constructor.
		/// </summary>
		protected virtual String SP_GETALLNAME
		{
			get { return "GetAccountHistoryListAll"; }
		}
		
		protected virtual String SP_GETBYCUSTOMERDATENAME
		{
			get { return "GetAccountHistoryListByCustomerDateRange"; }
		}
		
		protected virtual String SP_GETBYCUSTOMERNAME
		{
			get { return "GetAccountHistoryListByCustomer"; }
		}
		
		protected virtual String SP_GETBYACCOUNTDATENAME
		{
			get { return "GetAccountHistoryListByAccountDateRange"; }
		}
		
		protected virtual String SP_GETBYACCOUNTNAME
		{
			get { return "GetAccountHistoryListByAccount"; }
		}
		protected virtual String SP_GETBYACCOUNTDISPLAYONCUSTOMERWEBNAME
		{
			get { return "GetAccountHistoryListByDisplayOnCustomerWebFlag"; }
		}
		protected virtual String SP_GETBYPROGRAMURN
		{
			get { return "GetAccountHistoryListByProgram"; }
		}
		#endregion

		#region · Properties ·

		/// <summary>
		/// Gets the collection of criteria used to retrieve this collection
		/// of account histories.
		/// </summary>
		/// <value>VaultFilter object.</value>
		/// <remarks>The values in this collection determine if the requested
		/// set can be retrieved, which stored procedure will be used for data
		/// retrieval, and the values of the parameter(s) that will be used
		/// in the stored procedure.</remarks>
		public virtual VaultFilter Filter
		{
			get { return this.filter; }
		}
		/// <summary>
		/// Gets a value indicating if the current collection of histories has
		/// been loaded from the database.
		/// </summary>
		/// <value>True if the current collection has been loaded.</value>
		public virtual Boolean Loaded
		{
			get { return this.loaded; }
		}
		/// <summary>
		/// Use Filter instead.
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual Int32 CustomerIdFilter
		{
			get 
			{
				Object value = this.filter[FilterOptions.CustomerId];
				if (value == null) return 0;
				return (Int32)value;
			}
			set 
			{
				// Zero means "no filter", so the option is removed. A customer ID of zero
				// therefore cannot be filtered on through this property.
				if (value == 0) 
				{
					this.filter.Remove(FilterOptions.CustomerId);
				}
				else 
				{
					this.filter.Add(FilterOptions.CustomerId, value);
				}
			}
		}
		/// <summary>
		/// Use Filter instead.
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual Int32 AccountIdFilter
		{
			get 
			{
				Object value = this.filter[FilterOptions.AccountId];
				if (value == null) return 0;
				return (Int32)value;
			}
			set 
			{
				if (value == 0) 
				{
					this.filter.Remove(FilterOptions.AccountId);
				}
				else 
				{
					this.filter.Add(FilterOptions.AccountId, value);
				}
			}
		}
		/// <summary>
		/// Use Filter instead.
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual DateTime HistoryDateStartFilter
		{
			get 
			{
				Object value = this.filter[FilterOptions.StartDate];
				if (value == null) return DateTime.MinValue;
				return (DateTime)value;
			}
			set 
			{
				// DateTime.MinValue is the "unset" marker here. Assigning it removes the option
				// rather than storing it.
				if (value == DateTime.MinValue) 
				{
					this.filter.Remove(FilterOptions.StartDate);
				}
				else 
				{
					this.filter.Add(FilterOptions.StartDate, value);
				}
			}
		}
		/// <summary>
		/// Use Filter instead.
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual DateTime HistoryDateEndFilter
		{
			get 
			{
				Object value = this.filter[FilterOptions.EndDate];
				if (value == null) return DateTime.MinValue;
				return (DateTime)value;
			}
			set 
			{
				if (value == DateTime.MinValue) 
				{
					this.filter.Remove(FilterOptions.EndDate);
				}
				else 
				{
					this.filter.Add(FilterOptions.EndDate, value);
				}
			}
		}
		/// <summary>
		/// Use Filter instead.
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual Boolean FollowUpOnlyFilter
		{
			get 
			{
				Object value = this.filter[FilterOptions.FollowUpOnly];
				if (value == null) return false;
				return (Boolean)value;
			}
			set 
			{
				// Unlike the other legacy setters, this one never removes the option. Setting
				// false still leaves FollowUpOnly in the filter, and that changes which
				// combination the filter matches.
				this.filter.Add(FilterOptions.FollowUpOnly, value);
			}
		}

		#endregion

		#region · Methods ·

		/// <summary>
		/// Defines the stored procedure parameters available to the filter.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
			// The sizes match the SQL types: 4 bytes for int, 8 for datetime, 1 for bit, and 255
			// characters for the program URN varchar.
			this.filter.Parameters.Add(FilterOptions.CustomerId, CUSTOMERIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			this.filter.Parameters.Add(FilterOptions.AccountId, ACCOUNTIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			this.filter.Parameters.Add(FilterOptions.StartDate, STARTDATEPARAM, SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, 8);
			this.filter.Parameters.Add(FilterOptions.EndDate, ENDDATEPARAM, SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, 8);
			this.filter.Parameters.Add(FilterOptions.FollowUpOnly, FOLLOWUPONLYPARAM, SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, 1);
			this.filter.Parameters.Add(FilterOptions.DisplayOnCustomerWebFl, DISPLAYONCUSTOMERWEBFLPARAM, SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, 1);
			this.filter.Parameters.Add(FilterOptions.ProgramURN, PROGRAMURN, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, 255);
		}

		/// <summary>
		/// Defines which combinations of filter options map to which stored
		/// procedure.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			// Each entry maps a set of filter options, OR-ed into one bit mask, to a stored
			// procedure. For example, customer plus date range plus follow-up is 0x01 | 0x04 |
			// 0x08 | 0x10 = 0x1D. FollowUpOnly is part of every combination except the web display
			// one.
			this.filter.Combinations.Add(SP_GETALLNAME, FilterOptions.FollowUpOnly);
			this.filter.Combinations.Add(SP_GETBYCUSTOMERDATENAME, FilterOptions.CustomerId | FilterOptions.StartDate | FilterOptions.EndDate | FilterOptions.FollowUpOnly);
			this.filter.Combinations.Add(SP_GETBYCUSTOMERNAME, FilterOptions.CustomerId | FilterOptions.FollowUpOnly);
			this.filter.Combinations.Add(SP_GETBYACCOUNTDATENAME, FilterOptions.AccountId | FilterOptions.StartDate | FilterOptions.EndDate | FilterOptions.FollowUpOnly);
			this.filter.Combinations.Add(SP_GETBYACCOUNTNAME, FilterOptions.AccountId | FilterOptions.FollowUpOnly);
			// This is the only combination without FollowUpOnly. A filter that holds both
			// AccountId and FollowUpOnly maps to the account procedures, not this one.
			this.filter.Combinations.Add(SP_GETBYACCOUNTDISPLAYONCUSTOMERWEBNAME, FilterOptions.AccountId | FilterOptions.DisplayOnCustomerWebFl);
			this.filter.Combinations.Add(SP_GETBYPROGRAMURN, FilterOptions.FollowUpOnly | FilterOptions.ProgramURN);
		}

		/// <summary>
		/// Adds the specified AccountHistory to the collection.
		/// </summary>
		/// <param name="history">The AccountHistory to add.</param>
		/// <returns>The index of the newly added history.</returns>
		public virtual Int32 Add(AccountHistory history)
		{
			String location = "";

			try 
			{
				location = "Adding AccountHistory object";
				// The return value is the index from the underlying IList.Add. Any failure is
				// wrapped as a VaultException.
				return base.List.Add(history);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		
		/// <summary>
		/// Loads the collection of AccountHistories from the database using
		/// the settings defined in Filter.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor accessor = null;
			System.Data.SqlClient.SqlDataReader reader = null;
			ArrayList paramList = null;
			String location = "";

			try
			{
				// Loaded state and message fields are reset first, so a failed or empty load never
				// leaves results or messages from an earlier call.
				this.loaded = false;

				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				base.Clear();


				location = "Creating object instance";
				paramList = new ArrayList();
		
				// The filter picks the procedure from the options currently set and fills
				// paramList with their values. When it reports a message, no database call is
				// made.
				String procedureName = this.filter.GetProcedureParameters(ref paramList);

				if (this.filter.MessageNumber != 0)
				{
					// Any filter problem is reported to callers as message number 1000, with the
					// filter's own text, code and parameters.
					this.messageNumber = 1000;
					this.messageText = this.filter.MessageText;
					this.messageCode = this.filter.MessageCode;
					this.messageParams = this.filter.MessageParams;
					return;
				}

				accessor = new SqlAccessor(base.ConnectionStringKey);
				location = "Getting the data reader for the current filter.";
				reader = accessor.RunSPReturnDataReader(procedureName, ref paramList);

				location = "Fill the collection from the reader.";
				this.Fill(reader);
				// Fill can leave a message on this collection. In that case the load stops before
				// the empty check and Loaded stays false.
				if (this.messageNumber != 0)
				{
					return;
				}

				location = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is not an exception. It sets the "none found" message and leaves
				// Loaded false, so callers must check the message or Loaded.
				if (base.List.Count == 0)
				{
					this.messageNumber = Convert.ToInt32(GlobalMessageConstants.NONE_FOUND_MESSAGE_NUMBER); ;
					this.messageText = "No Account Histories match the current selection.";
					this.messageCode = "Business.Membership.AccountHistories.Load.AccountHistoriesNotFound";
				}
				else
				{
					this.loaded = true;
				}
			}
			catch (VaultException vex)
			{
				// Errors already wrapped are handled and then rethrown with "throw;", which keeps
				// the original stack trace. Other errors are wrapped with the current location
				// text.
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				//Close the DataReader if it is still open
				if (reader != null)
				{
					// The reader is closed even when filling throws, so the connection behind it
					// is released.
					reader.Close();
				}
				reader = null;
			}
		}

		/// <summary>
		/// Saves all of the AccountHistory objects in the current collection.
		/// </summary>
		public virtual void Save()
		{
			String location = "";

			// Messages are cleared before the try block, so a Save that succeeds leaves no message
			// from an earlier call.
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();

			try 
			{
				location = "Saving AccountHistory objects";
				// Items are saved in list order, and the first item that reports a message stops
				// the loop. Items before it remain saved and items after it are not attempted.
				foreach (AccountHistory accountHist in this.List)
				{
					// The history ID goes into the location so an exception names the item that
					// failed.
					location = "Saving AccountHistory: " + accountHist.AccountHistoryId.ToString();
					accountHist.Save();
					if (accountHist.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = accountHist.MessageText;
						this.messageCode = accountHist.MessageCode;
						this.messageParams = accountHist.MessageParams;
						return;
					}
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		/// <summary>
		/// Loads this collection from the database using the specified
		/// parameters.
		/// </summary>
		/// <param name="customerId">The customer ID to load by.</param>
		/// <param name="histStartDate">The starting history date range.</param>
		/// <param name="histEndDate">The ending history date range.</param>
		/// <param name="followUpOnly">A flag indicating if only follow up
		/// histories should be returned</param>
		/// <remarks>All dates are inclusive.</remarks>
		[Obsolete( "Instead set Filter then Load()", false)]
		protected virtual void LoadByCustomer( Int32 customerId, DateTime histStartDate, DateTime histEndDate, Boolean followUpOnly)
		{
			String location = "";

			try 
			{
				location = "Obsolete method called, delegating the call to Load()";
				// The filter is cleared first so options left from an earlier call cannot change
				// which procedure is chosen.
				this.filter.Clear();
				this.filter.Add(FilterOptions.CustomerId, customerId);
				this.filter.Add(FilterOptions.StartDate, histStartDate);
				this.filter.Add(FilterOptions.EndDate, histEndDate);
				this.filter.Add(FilterOptions.FollowUpOnly, followUpOnly);
				this.Load();
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		/// <summary>
		/// Loads this collection from the database using the specified
		/// parameters.
		/// </summary>
		/// <param name="customerId">The customer ID to load by.</param>
		/// <param name="followUpOnly">A flag indicating if only histories
		/// flagged for follow up should be returned.</param>
		[Obsolete( "Instead set Filter then Load()", false)]
		protected virtual void LoadByCustomer( Int32 customerId, Boolean followUpOnly)
		{
			String location = "";

			try 
			{
				location = "Obsolete method called, delegating the call to Load()";
				// The filter is cleared first so leftover date options do not route this call to
				// the date range procedure.
				this.filter.Clear();
				this.filter.Add(FilterOptions.CustomerId, customerId);
				this.filter.Add(FilterOptions.FollowUpOnly, followUpOnly);
				this.Load();
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		/// <summary>
		/// Loads this collection from the database using the specified
		/// parameters.
		/// </summary>
		/// <param name="accountId">The account ID to load by.</param>
		/// <param name="histStartDate">The starting history date range.</param>
		/// <param name="histEndDate">The ending history date range.</param>
		/// <param name="followUpOnly">A flag indicating if only follow up
		/// histories should be returned</param>
		/// <remarks>All dates are inclusive.</remarks>
		[Obsolete( "Instead set Filter then Load()", false)]
		protected virtual void LoadByAccount( Int32 accountId, DateTime histStartDate, DateTime histEndDate, Boolean followUpOnly)
		{
			String location = "";

			try 
			{
				location = "Obsolete method called, delegating the call to Load()";
				this.filter.Clear();
				this.filter.Add(FilterOptions.AccountId, accountId);
				this.filter.Add(FilterOptions.StartDate, histStartDate);
				this.filter.Add(FilterOptions.EndDate, histEndDate);
				this.filter.Add(FilterOptions.FollowUpOnly, followUpOnly);
				this.Load();
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		/// <summary>
		/// Loads this collection from the database using the specified
		/// parameters.
		/// </summary>
		/// <param name="accountId">The account ID to load by.</param>
		///  <param name="followUpOnly">A flag indicating if only histories
		/// flagged for follow up should be returned.</param>
		[Obsolete( "Instead set Filter then Load()", false)]
		protected virtual void LoadByAccount( Int32 accountId, Boolean followUpOnly)
		{
			String location = "";

			try 
			{
				location = "Obsolete method called, delegating the call to Load()";
				// The filter is cleared first so leftover customer or date options do not change
				// the procedure chosen.
				this.filter.Clear();
				this.filter.Add(FilterOptions.AccountId, accountId);
				this.filter.Add(FilterOptions.FollowUpOnly, followUpOnly);
				this.Load();
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		/// <summary>
		/// Loads this collection from the database.
		/// </summary>
		/// <param name="followUpOnly">A flag indicating if only histories
		/// flagged for follow up should be returned.</param>
		[Obsolete( "Instead set Filter then Load()", false)]
		protected virtual void LoadAll( Boolean followUpOnly)
		{
			String location = "";

			try 
			{
				location = "Obsolete method called, delegating the call to Load()";
				// Only FollowUpOnly is left in the filter, which matches the GetAll combination.
				this.filter.Clear();
				this.filter.Add(FilterOptions.FollowUpOnly, followUpOnly);
				this.Load();
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
		}
		/// <summary>
		/// Fills the current collection using the specified SqlDataReader.
		/// </summary>
		/// <param name="reader">The SqlDataReader currently containing the
		/// rows to use when filling this collection.</param>
		protected virtual void Fill(System.Data.SqlClient.SqlDataReader reader)
		{
			String location = "";
			AccountHistory hist = null;

			try 
			{
				location = "Filling AccountHistory objects.";
				// Each row becomes a new factory-created history that reads its own columns from
				// the reader. Rows are added in the order the procedure returns them.
				while (reader.Read())
				{
					location = "Creating AccountHistory.";
					hist = Factory.CurrentFactory.CreateAccountHistory();
					location = "Setting values for new AccountHistory.";
					hist.SetValues(reader);
					location = "Adding AccountHistory to collection.";
					this.Add(hist);
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location, true, false);
			}
			finally
			{
				hist = null;
			}
		}
		/// <summary>
		/// Called by the(protected) Sort methods, do not call this method directly.
		/// </summary>
		/// <param name="x">Object instance #1 (will be cast to AccountHistory)</param>
		/// <param name="y">Object instance #2 (will be cast to AccountHistory)</param>
		/// <returns>
		/// Less than zero if instance #1 is less than instance #2
		/// zero if instance #1 and instance #2 are equal,
		/// greater than zero if instance #1 greater than instance #2</returns>
		/// <remarks>Uses a case/switch statement to determine how to sort a specific list.</remarks>
		public override int Compare(object x, object y)
		{
			String location = "";
			int returnValue = 0;
			try
			{
				location = "Looping through sort options";
				// Sort options are applied in order, and a later option only decides ties left by
				// earlier ones. If every option ties, or no options are set, the result is zero.
				foreach (SortOptions option in this.sortOptions)
				{
					switch (option)
					{
						case SortOptions.CommentAsc:
							returnValue = ((AccountHistory)x).Comment.CompareTo(((AccountHistory)y).Comment);
							break;
						// The descending cases swap x and y instead of negating the result.
						case SortOptions.CommentDesc:
							returnValue = ((AccountHistory)y).Comment.CompareTo(((AccountHistory)x).Comment);
							break;
						case SortOptions.HistoryDateAsc:
							returnValue = ((AccountHistory)x).HistoryDate.CompareTo(((AccountHistory)y).HistoryDate);
							break;
						case SortOptions.HistoryDateDesc:
							returnValue = ((AccountHistory)y).HistoryDate.CompareTo(((AccountHistory)x).HistoryDate);
							break;
						case SortOptions.LogonUserAsc:
							returnValue = ((AccountHistory)x).LogonUser.CompareTo(((AccountHistory)y).LogonUser);
							break;
						case SortOptions.LogonUserDesc:
							returnValue = ((AccountHistory)y).LogonUser.CompareTo(((AccountHistory)x).LogonUser);
							break;
						case SortOptions.AccountHistoryTypeNameAsc:
							returnValue = ((AccountHistory)x).AccountHistoryTypeName.CompareTo(((AccountHistory)y).AccountHistoryTypeName);
							break;
						case SortOptions.AccountHistoryTypeNameDesc:
							returnValue = ((AccountHistory)y).AccountHistoryTypeName.CompareTo(((AccountHistory)x).AccountHistoryTypeName);
							break;
						// The "account number" options compare AccountId values.
						case SortOptions.AccountNumberAsc:
							returnValue = ((AccountHistory)x).AccountId.CompareTo(((AccountHistory)y).AccountId);
							break;
						case SortOptions.AccountNumberDesc:
							returnValue = ((AccountHistory)y).AccountId.CompareTo(((AccountHistory)x).AccountId);
							break;
					}
					// The first non-zero comparison decides the order and later options are
					// skipped.
					if (returnValue != 0)
					{
						break;
					}
				}
				return returnValue;
			}
			catch (Exception ex)
			{
				// A failed cast or a failure inside CompareTo is wrapped as a VaultException with
				// this location.
				throw new VaultException(ex, "", location, true, false);
			}
		}

		#endregion

		#region · Supporting Classes ·

		/// <summary>
		/// Specifies the filters for the AccountHistories class.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			#region · Constants ·

			/// <summary>
			/// Filter the histories based on the Customer ID.
			/// </summary>
			public const Int32 CustomerId = 0x0001;
			/// <summary>
			/// Filter the histories based on the Account ID.
			/// </summary>
			public const Int32 AccountId = 0x0002;
			/// <summary>
			/// Filter the histories based on the start date filter.
			/// </summary>
			public const Int32 StartDate = 0x0004;
			/// <summary>
			/// Filter the histories based on the end date filter.
			/// </summary>
			public const Int32 EndDate = 0x0008;
			/// <summary>
			/// Filter the histories based on the follow up only filter.
			/// </summary>
			public const Int32 FollowUpOnly = 0x0010;
			/// <summary>
			/// Filter the histories based on the DisplayOnCustomerWeb flag.
			/// </summary>
			public const Int32 DisplayOnCustomerWebFl = 0x0020;
			/// <summary>
			/// Filter the histories based on the Program Urn filter.
			/// </summary>
			public const Int32 ProgramURN = 0x0040;

			#endregion
			#region · Fields ·

			/// <summary>
			/// Built once in the static constructor and shared by all instances. It holds both the
			/// base names and the names added here.
			/// </summary>
			private static Hashtable names;

			#endregion
			#region · Constructors ·

			static FilterOptions()
			{
				// The base name table is cloned rather than used directly, so the entries added
				// below stay local to this class and do not appear in the base class's table.
				// Hashtable.Add throws on a duplicate key, so none of the values below may equal
				// an option value already in the base table.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				
				names.Add(CustomerId, "CustomerId");
				names.Add(AccountId, "AccountId");
				names.Add(StartDate, "StartDate");
				names.Add(EndDate, "EndDate");
				names.Add(FollowUpOnly, "FollowUpOnly");
				names.Add(DisplayOnCustomerWebFl, "DisplayOnCustomerWebFl");
				names.Add(ProgramURN, "ProgramURN");
			}
			#endregion

			#region · Properties ·

			/// <summary>
			/// Gets the Hashtable containing the name/value mappings.
			/// </summary>
			public static Hashtable Names 
			{
				get { return names; }
			}

			#endregion

			#region · Methods ·

			/// <summary>
			/// Gets the string name representation of the specified filter option.
			/// </summary>
			/// <param name="option">The filter option to obtain.</param>
			/// <returns>The string name of the specified filter option.</returns>
			public static string GetName(Int32 option)
			{
				// An option not in the table returns an empty string instead of throwing.
				if (names.ContainsKey(option))
				{
					return (String)names[option];
				}
				return "";
			}

			#endregion
		}
		/// <summary>
		/// Specifies the sort options for the AccountHistories class.
		/// </summary>
		public enum SortOptions : Int32
		{
			/// <summary>
			/// Sort by history date (Ascending)
			/// </summary>
			HistoryDateAsc = 1,
			/// <summary>
			/// Sort by history date (Descending)
			/// </summary>
			HistoryDateDesc = 2,
			/// <summary>
			/// Sort by logon user (Ascending)
			/// </summary>
			LogonUserAsc = 3,
			/// <summary>
			/// Sort by logon user (Descending)
			/// </summary>
			LogonUserDesc = 4,
			/// <summary>
			/// Sort by comment (Ascending)
			/// </summary>
			CommentAsc = 5,
			/// <summary>
			/// Sort by comment (Descending)
			/// </summary>
			CommentDesc = 6,
			/// <summary>
			/// Sort by account history type name (Ascending)
			/// </summary>
			AccountHistoryTypeNameAsc = 7,
			/// <summary>
			/// Sort by account history type name (Descending)
			/// </summary>
			AccountHistoryTypeNameDesc = 8,
			/// <summary>
			/// Sort by account Id (Ascending)
			/// </summary>
			AccountNumberAsc = 9,
			/// <summary>
			/// Sort by account Id (Descending)
			/// </summary>
			AccountNumberDesc = 10
		}
		#endregion
	}
}
