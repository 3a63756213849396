/*
 * Holds a list of general ledger entries that are loaded from a stored procedure, saved one entry
 * at a time and sorted by amount or date. The constructor fills the filter with parameters and
 * with masks that map to procedure names. Load asks that filter for a procedure and its
 * parameters, runs it, and passes the reader to Fill. Save runs every entry's Save on one
 * connection and transaction, then finalizes them. Failures that are not exceptions go into the
 * inherited message fields: 1000 when a filter or entry error is passed up, and 1010 when no rows
 * match.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using sa = Obvifen.PRIVAVEX.DataAccess.SqlAccessor;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	public class GeneralLedger : VaultCollectionBase, iVaultDataCollection
	{
		#region Constructor & Dependencies
		/// <summary>
		/// The filter has to exist before the two Build calls, because both add to its Parameters
		/// and Combinations. Both are virtual, so a subclass override runs during construction.
		/// </summary>
		public GeneralLedger()
		{
			filter = Factory.CurrentFactory.CreateGeneralLedgerFilter();

			BuildFilterParameters();
			BuildFilterCombinations();
		}

		protected const string GENERALLEDGERENTRYIDPARAM = "@GeneralLedgerEntryID";
		protected const string AMOUNTPARAM = "@Amount";
		protected const string STARTDATEPARAM = "@StartDate";
		protected const string ENDDATEPARAM = "@EndDate";
		protected const string GENERALLEDGERTYPEIDPARAM = "@GeneralLedgerTypeID";
		protected const string GENERALLEDGERTYPECODEPARAM = "@GeneralLedgerTypeCode";
		protected const string PAYMENTMETHODTYPECODEPARAM = "@PaymentMethodTypeCode";
		protected const string CURRENCYTYPECODEPARAM = "@CurrencyTypeCode";
		protected const string SOURCECODEPARAM = "@SourceCode";
		protected const string PAYMENTMETHODTYPEIDPARAM = "@PaymentMethodTypeID";
		protected const string CURRENCYTYPEIDPARAM = "@CurrencyTypeID";
		protected const string FEEIDPARAM = "@FeeID";
		protected const string SOURCEIDPARAM = "@SourceID";
		protected const string ACCOUNTIDPARAM = "@AccountID";
		protected const string AIRITINERARYIDPARAM = "@AirItineraryID";
		#endregion

		#region Property
		/// <summary>
		/// The cast holds only while every item is a GeneralLedgerEntry, which the typed Add below
		/// keeps true.
		/// </summary>
		public GeneralLedgerEntry this[int index] 
		{
			get
			{
				return (GeneralLedgerEntry) List[index];
			}
		}

		/// <summary>
		/// Each option is a separate power of two, so options combine as a bit mask. For example,
		/// StartDate | EndDate = 3.
		/// </summary>
		public class FilterOptions : Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions
		{
			public const int StartDate = 1;
			public const int EndDate = 2;
			public const int GeneralLedgerTypeCode = 4;
			public const int PaymentMethodTypeCode = 8;
			public const int CurrencyTypeCode = 16;
			public const int FeeID = 32;
			public const int SourceCode = 64;
			public const int AccountID = 128;
			public const int AirItineraryID = 256;

			private static Hashtable names;

			static FilterOptions()
			{
				// The base table is cloned so that the additions below do not change it.
				// Hashtable.Add throws on a duplicate key, so none of these values can already
				// appear among the base names.
				names = (Hashtable) Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(FilterOptions.StartDate, "StartDate");
				names.Add(FilterOptions.EndDate, "EndDate");
				names.Add(FilterOptions.GeneralLedgerTypeCode, "GeneralLedgerTypeCode");
				names.Add(FilterOptions.PaymentMethodTypeCode, "PaymentMethodTypeCode");
				names.Add(FilterOptions.CurrencyTypeCode, "CurrencyTypeCode");
				names.Add(FilterOptions.FeeID, "FeeID");
				names.Add(FilterOptions.SourceCode, "SourceCode");
				names.Add(FilterOptions.AccountID, "AccountID");
				names.Add(FilterOptions.AirItineraryID, "AirItineraryID");
			}

			public static Hashtable Names { get { return names; } }
			/// <summary>
			/// Any option without its own key in the table returns "" instead of throwing.
			/// </summary>
			public static string GetName(int option) { if (names.ContainsKey(option)) { return (string) names[option]; } return ""; }
		}

		/// <summary>
		/// These procedure names are virtual so a subclass can swap them. BuildFilterCombinations
		/// reads them once, at construction.
		/// </summary>
		protected virtual string SP_GETALLNAME	{ get { return "GetGeneralLedgerEntryListAll"; }}
		protected virtual string SP_GETBYEXTENDEDCRITERIA	{ get { return "GetGeneralLedgerEntryListByExtendedCriteria"; }}
		protected virtual string SP_GETBYAIRITINERARY	{ get { return "GetGeneralLedgerEntryListByAirItinerary"; }}

		public enum SortOptions
		{
			AmountAsc		= 1,
			AmountDesc		= 2,
			DateAsc			= 3,
			DateDesc		= 4
		}
		#endregion

		#region Members
		protected bool loaded = false;
		
		protected VaultFilter filter = null;

		public virtual VaultFilter Filter
		{
			get 
			{
				return filter; 
			}
		}

		public virtual bool Loaded
		{
			get
			{
				return loaded;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each option is bound to a parameter name, a SQL type, the input direction and a size: 8
		/// for dates, 24 for the varchar codes and 4 for ints.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add(FilterOptions.StartDate, STARTDATEPARAM, sa.DataTypes.DateTime, sa.ParamDirections.Input, 8);
			filter.Parameters.Add(FilterOptions.EndDate, ENDDATEPARAM, sa.DataTypes.DateTime, sa.ParamDirections.Input, 8);
			filter.Parameters.Add(FilterOptions.GeneralLedgerTypeCode, GENERALLEDGERTYPECODEPARAM, sa.DataTypes.VarChar, sa.ParamDirections.Input, 24);
			filter.Parameters.Add(FilterOptions.PaymentMethodTypeCode, PAYMENTMETHODTYPECODEPARAM, sa.DataTypes.VarChar, sa.ParamDirections.Input, 24);
			filter.Parameters.Add(FilterOptions.CurrencyTypeCode, CURRENCYTYPECODEPARAM, sa.DataTypes.VarChar, sa.ParamDirections.Input, 24);
			filter.Parameters.Add(FilterOptions.FeeID, FEEIDPARAM, sa.DataTypes.Int, sa.ParamDirections.Input, 4);
			filter.Parameters.Add(FilterOptions.SourceCode, SOURCECODEPARAM, sa.DataTypes.VarChar, sa.ParamDirections.Input, 24);
			filter.Parameters.Add(FilterOptions.AccountID, ACCOUNTIDPARAM, sa.DataTypes.Int, sa.ParamDirections.Input, 4);
			filter.Parameters.Add(FilterOptions.AirItineraryID, AIRITINERARYIDPARAM, sa.DataTypes.Int, sa.ParamDirections.Input, 4);
		}

		/// <summary>
		/// A mask of 0, meaning no option set, maps to the get-all procedure. AirItineraryID alone
		/// maps to the itinerary procedure. The eight remaining options together make the mask
		/// 1+2+4+8+16+32+64+128 = 255 for the extended-criteria procedure.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			filter.Combinations.Add(SP_GETALLNAME, 0);
			filter.Combinations.Add(SP_GETBYAIRITINERARY, FilterOptions.AirItineraryID);
			filter.Combinations.Add(SP_GETBYEXTENDEDCRITERIA, FilterOptions.StartDate 
				|  FilterOptions.EndDate 
				| FilterOptions.GeneralLedgerTypeCode 
				| FilterOptions.PaymentMethodTypeCode 
				| FilterOptions.CurrencyTypeCode 
				| FilterOptions.FeeID 
				| FilterOptions.SourceCode 
				| FilterOptions.AccountID);
		}

		/// <summary>
		/// Reads every row into a new factory-made entry. At the first entry that reports a
		/// MessageNumber, it copies that entry's message into this collection as 1000 and stops.
		/// That entry is not added, but entries added before it stay in the list. callingMethod
		/// names the current step so that a wrapped exception says where it failed.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string callingMethod = "";
			GeneralLedgerEntry generalLedgerEntry = null;
			try
			{
				callingMethod = "Filling GeneralLedgerEntry objects.";
				while(reader.Read())
				{
					callingMethod = "Creating GeneralLedgerEntry.";
					generalLedgerEntry = Factory.CurrentFactory.CreateGeneralLedgerEntry();
					callingMethod = "Setting values for new GeneralLedgerEntry.";
					generalLedgerEntry.SetValues(reader);
					if (generalLedgerEntry.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = generalLedgerEntry.MessageText;
						messageCode = generalLedgerEntry.MessageCode;
						messageParams = generalLedgerEntry.MessageParams;
						return;
					}
					callingMethod = "Adding GeneralLedgerEntry to collection.";
					Add(generalLedgerEntry);
				}
			}
			catch (VaultException ex)
			{
				// A VaultException is handled and then rethrown as it is. Any other exception is
				// wrapped with the step text.
				ex.Handle(ex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethod);
			}
			finally
			{
				generalLedgerEntry = null;
			}
		}


		#region FindById

		/// <summary>
		/// Searches only the entries already in memory, from first to last, so a duplicate ID
		/// returns the earliest match. It returns null when nothing matches. The message state is
		/// reset first.
		/// </summary>
		public virtual GeneralLedgerEntry FindById(int generalLedgerEntryID)
		{
			string callingMethod = "Searching for GeneralLedgerEntry by generalLedgerEntryID.";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
			
				foreach (GeneralLedgerEntry generalLedgerEntry in this)
				{
					if (generalLedgerEntry.GeneralLedgerEntryID == generalLedgerEntryID)
					{
						return generalLedgerEntry;
					}
				}

				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethod);
			}
		}

		#endregion
		#region Load

		public virtual void Load()
		{
			SqlAccessor accessor = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string callingMethod = "";

			try
			{
				// Loaded, the message state and the items are all cleared at the start, so a
				// failed or empty load never reports Loaded as true.
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				Clear();

				callingMethod = "Creating object instance";

				parameters = new ArrayList();
				// The filter picks the procedure from the options that are set and fills the
				// parameter list through the ref argument.
				string selectSP = filter.GetProcedureParameters(ref parameters);

				// A filter error is passed up as 1000 before any connection is made.
				if (filter.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}

				accessor = new SqlAccessor(ConnectionStringKey);

				callingMethod = "Getting the data reader for the current filter.";
				reader = accessor.RunSPReturnDataReader(selectSP, ref parameters);

				callingMethod = "Fill the collection from the reader.";
				Fill(reader);
				// Fill has already set 1000. Loaded stays false, and any rows read before the
				// failure stay in the list.
				if (messageNumber != 0)
				{
					return;
				}

				callingMethod = "Checking the item count of the collection to determine if the collection is loaded.";
				// Zero rows is reported as message 1010, not as an exception, and Loaded stays
				// false.
				if (List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No GeneralLedger match the current selection.";
					messageCode = "Business.Accounting.GeneralLedger.Load.GeneralLedgerNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethod);
			}
			finally
			{
				//Make sure any open connections are closed.
				if (reader != null)
				{
					// Runs on every path, including exceptions, so the reader is always closed
					// once it has been opened.
					reader.Close();
				}
				reader = null;
			}
		}

		#endregion
		#region Add

		/// <summary>
		/// Resets the message state on each call and returns the index that List.Add gives. Fill
		/// calls this only after an entry's SetValues reported no error.
		/// </summary>
		public virtual int Add(GeneralLedgerEntry generalLedgerEntry)
		{
			string callingMethod = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				callingMethod = "Adding GeneralLedgerEntry object to collection";
				return List.Add(generalLedgerEntry);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethod);
			}
		}

		#endregion
		#region Save

		public virtual void Save()
		{
			string callingMethod = "";
			SqlAccessor accessor = null;
			// conn and trans start as null. The overload receives them by ref, and they are
			// finalized below only if something assigned them there.
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool transactionResult = true;

			try
			{
				callingMethod = "Initializing objects.";
				accessor = new SqlAccessor(ConnectionStringKey);

				callingMethod = "Saving Itineraries.";
				Save(ref conn, ref trans);
				// A message error, like any exception, sets transactionResult to false, and that
				// value is what FinalizeTransaction receives.
				if (messageNumber != 0)
				{
					transactionResult = false;
				}
			}
			catch (VaultException ex)
			{
				transactionResult = false;

				ex.Handle(ex, "");
				throw;
			}
			catch (Exception ex)
			{
				transactionResult = false;
				throw new VaultException(ex, "", callingMethod);
			}
			finally
			{
				// Close the DB connection and remove the Accessor
				if (trans != null)
				{
					// The transaction is finalized before the connection is released.
					accessor.FinalizeTransaction(ref trans, transactionResult);
				}

				if (conn != null)
				{
					accessor.FinalizeConnection(ref conn);
				}
				accessor = null;
			}
		}

		/// <summary>
		/// Lets a caller share one connection and transaction across several saves. That caller
		/// then owns finalizing them. The loop stops at the first entry that reports an error and
		/// passes it up as 1000. Entries saved earlier in the loop have already run on the same
		/// transaction.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string callingMethod = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				callingMethod = "Saving LedgerEntry objects";
				foreach (GeneralLedgerEntry ledgerEntry in List)
				{
					// The entry ID is put in the step text so a wrapped exception names the entry
					// that failed.
					callingMethod = "Saving LedgerEntry: " + ledgerEntry.GeneralLedgerEntryID.ToString();
					ledgerEntry.Save(ref conn, ref trans);

					if (ledgerEntry.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = ledgerEntry.MessageText;
						messageCode = ledgerEntry.MessageCode;
						messageParams = ledgerEntry.MessageParams;
						return;
					}
				}

				messageNumber = 0;
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethod);
			}
		}
		#endregion

		#region Sort By Criteria

		// The sort routines use the custom built compare methods for each object to compare the data and 
		// determine if an object of x type is greater then, equal to or less then an object of y type.
		// Multiple sort options are applied in order until one of them tells the objects apart.

		public override int Compare(object x, object y) 
		{
			string callingMethod = "";
			int compareResult = 0;
			try
			{
				callingMethod = "Looping through sort options";
				// The options are checked in list order, and each later option only breaks ties.
				// For example, with [DateAsc, AmountDesc] and two entries on the same date with
				// amounts 50 and 80, the date comparison gives 0. AmountDesc then gives
				// 80.CompareTo(50) > 0, so the entry with 50 sorts after the one with 80. An empty
				// option list returns 0.
				foreach (GeneralLedger.SortOptions currentSortOption in sortOptions)
				{
					switch (currentSortOption)
					{
						case GeneralLedger.SortOptions.AmountAsc:
							// A non-GeneralLedgerEntry argument makes the cast throw, and that
							// exception is wrapped as a VaultException.
							compareResult = ((GeneralLedgerEntry) x).Amount.CompareTo(((GeneralLedgerEntry) y).Amount); break;
						case GeneralLedger.SortOptions.AmountDesc:
							compareResult = ((GeneralLedgerEntry) y).Amount.CompareTo(((GeneralLedgerEntry) x).Amount); break;
						case GeneralLedger.SortOptions.DateAsc:
							compareResult = ((GeneralLedgerEntry) x).Date.CompareTo(((GeneralLedgerEntry) y).Date); break;
						case GeneralLedger.SortOptions.DateDesc:
							compareResult = ((GeneralLedgerEntry) y).Date.CompareTo(((GeneralLedgerEntry) x).Date); break;
					} 
					// The first nonzero result decides the order, and later options are skipped.
					if (compareResult != 0) break;
				}
				return compareResult;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethod);
			}
		}

		#endregion
		#endregion
	}
}
