using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary>
	/// Collection of Adjustment items loaded by filter; after Load(), Loaded is true only when at
	/// least one row was read and every row set its values without a message.
	/// </summary>
	public class Adjustments : VaultCollectionBase, iVaultDataCollection
	{
		private const string ACCOUNTIDPARAM = "@AccountID";
		private const string STARTDATEPARAM = "@AdjustStartDate";
		private const string ENDDATEPARAM = "@AdjustEndDate";

		protected VaultFilter filter;
		protected bool loaded;

		public Adjustments()
		{
			filter = Factory.CurrentFactory.CreateAdjustmentsFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}
		protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add(FilterOptions.AccountId, 
				ACCOUNTIDPARAM, SqlAccessor.DataTypes.Int, 
				SqlAccessor.ParamDirections.Input, 4);

			filter.Parameters.Add(FilterOptions.StartDate, 
				STARTDATEPARAM, SqlAccessor.DataTypes.DateTime, 
				SqlAccessor.ParamDirections.Input, 8);

			filter.Parameters.Add(FilterOptions.EndDate, 
				ENDDATEPARAM, SqlAccessor.DataTypes.DateTime, 
				SqlAccessor.ParamDirections.Input, 8);
		}
		protected virtual void BuildFilterCombinations()
		{
			// Each combination maps a set of filter flags to a procedure: account plus both dates
			// selects the date-range procedure, account alone selects the account-only one.
			filter.Combinations.Add(SP_GETBYACCOUNTDATENAME, FilterOptions.AccountId | FilterOptions.StartDate | FilterOptions.EndDate);
			filter.Combinations.Add(SP_GETBYACCOUNTNAME, FilterOptions.AccountId);
		}

		protected virtual string SP_GETBYACCOUNTDATENAME
		{
			get { return "GetAdjustmentListByAccountDateRange"; }
		}
		protected virtual string SP_GETBYACCOUNTNAME
		{
			get { return "GetAdjustmentListByAccount"; }
		}

		public virtual VaultFilter Filter
		{
			get { return filter; }
		}

		[Obsolete("Use Filter property instead.")]
		public virtual int AccountIdFilter
		{
			get
			{
				object o = filter[FilterOptions.AccountId];
				if (o == null)
					return 0;
				return (int) o; 
			}
			set
			{
				// Zero means "no account filter" and removes the entry; the getter likewise
				// returns 0 when none is set.
				if (value == 0)
				{
					filter.Remove(FilterOptions.AccountId);
				}
				else
				{
					filter.Add(FilterOptions.AccountId, value);
				}
			}
		}
		[Obsolete("Use Filter property instead.")]
		public virtual DateTime AdjustDateStartFilter
		{
			get 
			{ 
				object o = filter[FilterOptions.StartDate];
				if (o == null) 
					return DateTime.MinValue; 
				return (DateTime) o;
			}
			set 
			{ 
				// DateTime.MinValue means "no start date" and removes the entry, matching what the
				// getter returns when none is set.
				if (value == DateTime.MinValue)
				{
					filter.Remove(FilterOptions.StartDate);
				}
				else
				{
					filter.Add(FilterOptions.StartDate, value);
				}
			}
		}
		[Obsolete("Use Filter property instead.")]
		public virtual DateTime AdjustDateEndFilter
		{
			get 
			{ 
				object o = filter[FilterOptions.EndDate];
				if (o == null) 
					return DateTime.MinValue; 
				return (DateTime) o;
			}
			set 
			{ 
				// DateTime.MinValue means "no end date" and removes the entry, matching what the
				// getter returns when none is set.
				if (value == DateTime.MinValue)
				{
					filter.Remove(FilterOptions.EndDate);
				}
				else
				{
					filter.Add(FilterOptions.EndDate, value);
				}
			}
		}

		/// <summary>
		/// Gets the the loaded flag.
		/// </summary>
		/// <value>The the loaded value.</value>
		public virtual bool Loaded
		{
			get{ return loaded; }
		}

		public virtual int Add(Adjustment adjustment)
		{
			string methodName = "";

			try
			{
				methodName = "Adding Adjustment object";
				return List.Add(adjustment);
			}
			catch (Exception vaultError)
			{
				throw new VaultException(vaultError, "", methodName, true, false);
			}
		}
		/// <summary>
		/// Loads the collection from the database.
		/// </summary>
		public virtual void Load()
		{
			// data access instance
			SqlAccessor data = null;
			// data reader
			SqlDataReader reader = null;
			// array list of paramters
			ArrayList parameterValues = null;
			// method name for exception handling
			string methodName = "";

			try
			{
				// Reset state and clear items first so a failed or empty load never leaves rows or
				// messages from an earlier call.
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				Clear();

				methodName = "Creating object instance";
				parameterValues = new ArrayList();

				string procedureName = filter.GetProcedureParameters(ref parameterValues);

				// A filter that matches no combination reports through the message fields and
				// returns without touching the database; no exception is thrown.
				if (filter.MessageNumber != 0)
				{
					messageNumber = Messages.FilterNotValid;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}
			
				data = new SqlAccessor(ConnectionStringKey);

				methodName = "Getting the data reader for the current filter.";
				reader = data.RunSPReturnDataReader(procedureName, ref parameterValues);
				
				methodName = "Fill the collection from the reader.";
				Fill(reader);
						
				// Fill stops at the first row whose values could not be set; the items added
				// before that row stay in the list while Loaded remains false.
				if (messageNumber != 0)
				{
					//  Don't continue if there was a problem filling the collection.
					return;
				}

				methodName = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported as data not found through the message fields,
				// not as an exception, so callers must check Loaded or the message number.
				if (List.Count == 0)
				{
					messageNumber = Messages.DataNotFound;
					messageText = "No Adjustments match the current selection.";
					messageCode = "Business.Commerce.CurrencyEngine.Adjustments.Load.AdjustmentsNotFound";
					return;
				}

				loaded = true;
			}
			catch (VaultException vaultError)
			{
				// Vault exceptions are handled and rethrown as they are, so they are not wrapped a
				// second time by the general catch below.
				vaultError.Handle(vaultError, "");
				throw vaultError;
			}
			catch (Exception error)
			{
				throw new VaultException(error, "", methodName, true, false);
			}
			finally
			{
				// The reader is closed on every path, including early returns and exceptions.
				if (reader != null) reader.Close();
				reader = null;
			}
		}
		public virtual void Save()
		{
			string methodName = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				methodName = "Saving Adjustment objects";
				// Items are saved one at a time in list order; a failure stops the loop and
				// earlier saves are not undone here.
				foreach (Adjustment adjustment in List)
				{
					// The message names the adjustment being saved, so a failure wrapped below
					// points to the item that failed.
					methodName = "Saving Adjustment: " + adjustment.AdjustmentID.ToString();
					adjustment.Save();
					if (adjustment.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = adjustment.MessageText;
						messageCode = adjustment.MessageCode;
						messageParams = adjustment.MessageParams;
						return;
					}
				}
			}
			catch (VaultException vaultError)
			{
				vaultError.Handle(vaultError, "");
				throw vaultError;
			}
			catch (Exception vaultError)
			{
				throw new VaultException(vaultError, "", methodName, true, false);
			}
		}
				
		[Obsolete("Instead set Filter then call Load()")]
		protected virtual void LoadByAccount(int accountId, DateTime histStartDate, DateTime histEndDate)
		{
			string methodName = "";
			
			try
			{
				methodName = "Obsolete method called, delegating the call to Load()";
				// The filter is cleared first so options set earlier do not change which procedure
				// is chosen.
				filter.Clear();
				filter.Add(FilterOptions.AccountId, accountId);
				filter.Add(FilterOptions.StartDate, histStartDate);
				filter.Add(FilterOptions.EndDate, histEndDate);
				Load();
			}
			catch (VaultException vaultError)
			{
				vaultError.Handle(vaultError, "");
				throw vaultError;
			}
			catch (Exception vaultError)
			{
				throw new VaultException(vaultError, "", methodName, true, false);
			}
		}
		[Obsolete("Instead set Filter then call Load()")]
		protected virtual void LoadByAccount(int accountId)
		{
			string methodName = "";

			try
			{
				methodName = "Obsolete method called, delegating the call to Load()";
				// Clearing first leaves only the account option, which selects the account-only
				// procedure.
				filter.Clear();
				filter.Add(FilterOptions.AccountId, accountId);
				Load();
			}
			catch (VaultException vaultError)
			{
				vaultError.Handle(vaultError, "");
				throw vaultError;
			}
			catch (Exception vaultError)
			{
				throw new VaultException(vaultError, "", methodName, true, false);
			}
		}

		protected virtual void Fill(SqlDataReader reader)
		{
			string methodName = "";
			Adjustment adjustment = null;

			try
			{
				methodName = "Filling Adjustment objects.";
				while (reader.Read())
				{
					methodName = "Creating Adjustment.";
					adjustment = Factory.CurrentFactory.CreateAdjustment();

					methodName = "Setting values for new Adjustment.";
					adjustment.SetValues(reader);
						
					if (adjustment.MessageNumber != 0)
					{
						// The first failing row's message replaces the collection's message and
						// filling stops.
						messageNumber = 1000;
						messageText = adjustment.MessageText;
						messageCode = adjustment.MessageCode;
						messageParams = adjustment.MessageParams;
						return;
					}

					methodName = "Adding Adjustment to collection.";
					Add(adjustment);
				}
			}
			catch (VaultException vaultError)
			{
				vaultError.Handle(vaultError, "");
				throw vaultError;
			}
			catch (Exception vaultError)
			{
				throw new VaultException(vaultError, "", methodName, true, false);
			}
			finally
			{
				adjustment = null;
			}
		}
		/// <summary>
		/// Method is used to implement comparison pattern.  It checks sort options and fields in this object against
		/// the passed in object to determine what is the order position of the first object compared to the
		/// second object.
		/// </summary>
		/// <param name="x">The first object</param>
		/// <param name="y">The second object</param>
		/// <returns>Returns an integer value based on the comparison: 1 means x > y, 0 means x == y, -1 means x < y</returns>
		public override int Compare(object x, object y)
		{
			string methodName = "";
			int compareResult = 0;

			try
			{
				methodName = "Looping through sort options";
				// Sort options are applied in order; a later option is used only when the earlier
				// ones compare equal.
				foreach (SortOptions sorting in sortOptions)
				{
					switch (sorting)
					{
						case Adjustments.SortOptions.AdjustDateAsc:
							compareResult = ((Adjustment) x).AdjustmentDate.CompareTo(((Adjustment) y).AdjustmentDate);
							break;
						case Adjustments.SortOptions.AdjustDateDesc:
							// Operands are swapped here to give descending order by date.
							compareResult = ((Adjustment) y).AdjustmentDate.CompareTo(((Adjustment) x).AdjustmentDate);
							break;
					}

					if (compareResult != 0)
						break;
				}



				// With no sort options set, or none that tell the items apart, 0 is returned and
				// the items count as equal.
				return compareResult;
			}
			catch (Exception vaultError)
			{
				throw new VaultException(vaultError, "", methodName, true, false);
			}
		}

		/// <summary>
		/// FilterOptions are defined here for filtering the collection.
		/// </summary>
		/// <remarks>
		/// FilterOptions can be inherited to either modify or add new options.
		/// </remarks>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>
			/// Values are distinct bits so they can be OR-ed into combinations, e.g. 1 | 2 | 4 = 7
			/// for account with a date range.
			/// </summary>
			public const int AccountId = 1;
			public const int StartDate = 2;
			public const int EndDate = 4;

			private static Hashtable names;

			static FilterOptions()
			{
				// Add the filter options to the Hashtable.
				names = (Hashtable) VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(AccountId, "AccountId");
				names.Add(StartDate, "StartDate");
				names.Add(EndDate, "EndDate");
			}

			/// <summary>
			/// Gets the the names hashtable.
			/// </summary>
			/// <value>The the names hashtable of <see cref="FilterOptions"/></value>
			public new static Hashtable Names
			{
				get{ return names; }
			}

			/// <summary>
			/// Gets the name for the specified <see cref="FilterOptions"/>.
			/// </summary>
			/// <param name="option">
			/// The <see cref="FilterOptions"/> = what the name should be returned for.
			/// </param>
			/// <returns>A string representing the name of the <see cref="FilterOptions"/>.</returns>
			public new static string GetName(int option)
			{
				if (names.ContainsKey(option))
					return (string)names[option];
				// Unknown options give an empty string instead of throwing.
				return "";
			}
		}
		public enum SortOptions
		{
			AdjustDateAsc = 1,
			AdjustDateDesc = 2
		}
	}
}
