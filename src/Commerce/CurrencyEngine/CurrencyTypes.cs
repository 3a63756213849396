using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine {
	/// <summary>
	/// Represents a collection of l_Vault_Commerce_CurrencyType objects.
	/// </summary>
	public class CurrencyTypes : VaultCollectionBase, iVaultDataCollection  {
		// SP parameter names
		protected const string CURRENCYTYPEIDPARAM = "@CurrencyTypeID";
		protected const string CODEPARAM = "@Code";
		protected const string NAMEPARAM = "@Name";
		protected const string DESCRPARAM = "@Descr";
		protected const string EXCHANGERATEPARAM = "@ExchangeRate";
		protected const string EXCHANGERATEDATEPARAM = "@ExchangeRateDate";

		/// <summary>
		/// Collection of VaultFilter objects used to define the filter criteria
		/// for Loading the collection from the database.
		/// </summary>
		protected VaultFilter filter;

		/// <summary>
		/// Virtual so that a subclass can point the default combination at another stored
		/// procedure. BuildFilterCombinations uses this name as its key.
		/// </summary>
		protected virtual string SP_GETALLNAME {
			get {
				return "GetCurrencyTypeListAll";
			}
		}

		protected bool loaded = false;

		/// <summary>
		/// Initializes an instance of CurrencyTypes.
		/// </summary>
		public CurrencyTypes() {
			// The filter must exist before the two Build calls below, because both work on it.
			// These are virtual calls made from the constructor, so an override runs before the
			// derived constructor body has executed. The filter comes from whichever factory is
			// current at construction, so replacing the factory later does not change the filter
			// of an existing collection.
			filter = Factory.CurrentFactory.CreateCurrencyTypesFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}

		/// <summary>
		/// Builds the VaultFilter criteria to specify how the Load() function builds
		/// the parameter list for the database Stored Procedure.
		/// </summary>
		protected virtual void BuildFilterParameters() {}

		/// <summary>
		/// Builds the VaultFilter criteria to specify how the Load() function builds
		/// the combinations list for the filter options to be used by the database
		/// Stored Procedure.
		/// </summary>
		protected virtual void BuildFilterCombinations() {
			filter.Combinations.Add(SP_GETALLNAME, 0);
		}

		//------------------------------------------------------
		// Public properties and functions
		//------------------------------------------------------

		/// <summary>
		/// Indexer for returning CurrencyType objects from the collection.
		/// </summary>
		public CurrencyType this[int index]  {
			get { return (CurrencyType)List[index]; }
		}

		/// <summary>
		/// The VaultFilter used to define the filter criteria used to Load the
		/// collection.
		/// </summary>
		public virtual VaultFilter Filter {
			get { return filter; }
		}

		/// <summary>
		/// Indicates whether or not the collection is loaded.
		/// </summary>
		public virtual bool Loaded {
			get { return loaded; }
		}

		/// <summary>
		/// Fills the CurrencyType collection from the passed SqlDataReader.
		/// </summary>
		/// <param name="reader">The SqlDataReader holding the data with which to populate
		/// the collection.</param>
		protected virtual void Fill(SqlDataReader reader) {
			string logMessage = "";
			CurrencyType l_CurrencyType = null;

			try {
				logMessage = "Filling CurrencyType objects.";
				while (reader.Read()) {
					logMessage = "Creating CurrencyType.";
					l_CurrencyType = Factory.CurrentFactory.CreateCurrencyType();

					logMessage = "Setting values for new CurrencyType.";
					l_CurrencyType.SetValues(reader);
					// A row that fails SetValues stops the fill. Rows added before it stay in the
					// collection. The non-zero messageNumber tells Load to return early with
					// Loaded still false.
					if (l_CurrencyType.MessageNumber != 0) {
						this.messageNumber = 1000;
						this.messageText = l_CurrencyType.MessageText;
						this.messageCode = l_CurrencyType.MessageCode;
						this.messageParams = l_CurrencyType.MessageParams;
						return;
					}

					logMessage = "Adding CurrencyType to collection.";
					this.Add(l_CurrencyType);
				}
			} catch (VaultException vEx) {
				// A VaultException is handled and rethrown as the same object, so it is not
				// wrapped a second time. Any other exception is wrapped with logMessage, which
				// names the step that was running.
				vEx.Handle(vEx, "");
				throw (vEx);
			} catch (Exception ex) {
				throw new VaultException(ex, "", logMessage, true, false);
			} finally {
				l_CurrencyType = null;
			}
		}

		/// <summary>
		/// Searches the collection and returns a CurrencyType object based on matching
		/// currencyTypeID.
		/// </summary>
		/// <param name="currencyTypeID">The currencyTypeID used for the search.</param>
		/// <returns>CurrencyType if found, otherwise returns null.</returns>
		public virtual CurrencyType FindById(int currencyTypeID) {
			string logMessage = "Searching for CurrencyType by currencyTypeID.";
			
			try {
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				foreach (CurrencyType l_CurrencyType in this) {
					// Linear scan: the first match in list order wins if IDs repeat. Returns null
					// for an empty collection or when nothing matches.
					if (l_CurrencyType.CurrencyTypeID == currencyTypeID) return l_CurrencyType;
				}
				return null;

			} catch (Exception ex) {
				throw new VaultException(ex, "", logMessage, true, false);
			}
		}

		/// <summary>
		/// Searches the collection and returns a CurrencyType object based on matching
		/// code.
		/// </summary>
		/// <param name="code">The code used for the search.</param>
		/// <returns>CurrencyType if found, otherwise returns null.</returns>
		public virtual CurrencyType FindByCode(string code) {
			string logMessage = "Searching for CurrencyType by Code.";
			
			try {
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				foreach (CurrencyType l_CurrencyType in this) {
					// String == is an ordinal, case-sensitive comparison. A null code matches an
					// item whose Code is null.
					if (l_CurrencyType.Code == code) return l_CurrencyType;
				}
				return null;

			} catch (Exception ex) {
				throw new VaultException(ex, "", logMessage, true, false);
			}
		}

		/// <summary>
		/// Method to load the collection of CurrencyType objects.
		/// </summary>
		public virtual void Load() {
			SqlAccessor da = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string logMessage = "";

			try {
				// State is reset and the list emptied before anything else. This means a load that
				// returns early or throws never leaves stale items behind with Loaded set to true.
				this.loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				
				this.Clear();

				logMessage = "Creating object instance";
				parameters = new ArrayList();
				// The filter selects the procedure name and fills the parameter list by reference.
				// Its message is checked before any database work.
				string procName = filter.GetProcedureParameters(ref parameters);
				if (filter.MessageNumber != 0) {
					this.messageNumber = 1000;
					this.messageText = filter.MessageText;
					this.messageCode = filter.MessageCode;
					this.messageParams = filter.MessageParams;
					return;
				}

				// Create an instance of the DataAccess object
				da = new SqlAccessor(ConnectionStringKey);

				// Get the data reader for the current filter
				logMessage = "Getting the data reader for the current filter.";
				reader = da.RunSPReturnDataReader(procName, ref parameters);
				
				// Fill the collection from the reader
				logMessage = "Fill the collection from the reader.";
				this.Fill(reader);
				if (this.messageNumber != 0) {
					return;
				}

				// Check the item count of the collection to determine if the collection is loaded
				logMessage = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported as message 1010 rather than thrown. Loaded stays
				// false, so callers must check the message or Loaded and not expect an exception.
				if (this.List.Count == 0) {
					this.messageNumber = 1010;
					this.messageText = "No L_CurrencyTypes match the current selection.";
					this.messageCode = "Business.Commerce.CurrencyEngine.CurrencyTypes.Load.CurrencyTypesNotFound";
				}
				else
				{
					this.loaded = true;
				}
			} catch (VaultException vEx) {
				vEx.Handle(vEx,"");
				throw (vEx);
			} catch (Exception ex) {
				throw new VaultException(ex, "", logMessage, true, false);
			} finally {
				// This runs on every exit path, including the early return after Fill and any
				// exception, so the reader is always closed once it has been opened.
				if (reader != null) {
					reader.Close();
				}
				reader = null;
			}
		}

		/// <summary>
		/// Add a CurrencyType instance to the collection.
		/// </summary>
		/// <param name="l_CurrencyType">The CurrencyType to add to the collection.</param>
		public virtual int Add(CurrencyType l_CurrencyType) {
			string logMessage = "";
			
			try {
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				logMessage = "Adding CurrencyType object to collection";
				// Returns the index at which the item was placed.
				return this.List.Add(l_CurrencyType);

			}catch (Exception ex) {
				throw new VaultException(ex, "", logMessage, true, false);
			}
		}

		/// <summary>
		/// This function is not supported.
		/// </summary>
		public virtual void Save() {
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();

			// Message state is cleared first, but the call always throws.
			throw new NotSupportedException();
		}

		#region Custom Comparer

		public enum SortOptions : int {
			CodeAsc = 1,
			CodeDesc = 2,
			NameAsc = 3,
			NameDesc = 4,
			DescrAsc = 5,
			DescrDesc = 6,
			ExchangeRateAsc = 7,
			ExchangeRateDesc = 8,
			ExchangeRateDateAsc = 9,
			ExchangeRateDateDesc = 10,
		}
		#endregion

		public class FilterOptions : VaultCollectionBase.FilterOptions {
			private static Hashtable names;

			static FilterOptions() {
				// Cloning means that names added for this type do not alter the base table. The
				// static constructor runs once per type, before Names is first used.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
			}

			/// <summary>
			/// Hashtable of names corresponding to the filter options.
			/// </summary>
			public static Hashtable Names {
				get { return FilterOptions.names; }
			}

			/// <summary>
			/// Returns the name corresponding to the passed filter option.
			/// </summary>
			public static string GetName(int option) {
				// An unknown option yields an empty string, never null.
				if (names.ContainsKey(option)) {
					return (string)names[option];
				} else {
					return "";
				}
			}

			public FilterOptions() {}
		}

		#region Comparer Override

		/// <summary>
		/// Provides compare capability as required by the IComparer base class.
		/// </summary>
		public override int Compare(object x, object y) {
			string logMessage = "";
			int returnValue = 0;

			try {
				logMessage = "Looping through sort options";
				// Sort options are applied in list order, and the first non-zero result decides.
				// Later options only break ties. For example, with NameAsc then CodeAsc, two items
				// both named "A" with codes "X" and "Y" compare equal on Name, so Code decides and
				// X sorts first. An empty option list makes every pair compare equal.
				foreach (CurrencyTypes.SortOptions option in this.sortOptions) {
					switch (option) {
						case CurrencyTypes.SortOptions.CodeAsc:
							// Descending options swap x and y rather than negating the result. If
							// the left-hand Code is null, this throws, and the error is wrapped as
							// a VaultException below.
							returnValue = ((CurrencyType)x).Code.CompareTo(((CurrencyType)y).Code);
							break;
						case CurrencyTypes.SortOptions.CodeDesc:
							returnValue = ((CurrencyType)y).Code.CompareTo(((CurrencyType)x).Code);
							break;
						case CurrencyTypes.SortOptions.NameAsc:
							returnValue = ((CurrencyType)x).Name.CompareTo(((CurrencyType)y).Name);
							break;
						case CurrencyTypes.SortOptions.NameDesc:
							returnValue = ((CurrencyType)y).Name.CompareTo(((CurrencyType)x).Name);
							break;
						case CurrencyTypes.SortOptions.DescrAsc:
							returnValue = ((CurrencyType)x).Description.CompareTo(((CurrencyType)y).Description);
							break;
						case CurrencyTypes.SortOptions.DescrDesc:
							returnValue = ((CurrencyType)y).Description.CompareTo(((CurrencyType)x).Description);
							break;
						case CurrencyTypes.SortOptions.ExchangeRateAsc:
							returnValue = ((CurrencyType)x).ExchangeRate.CompareTo(((CurrencyType)y).ExchangeRate);
							break;
						case CurrencyTypes.SortOptions.ExchangeRateDesc:
							returnValue = ((CurrencyType)y).ExchangeRate.CompareTo(((CurrencyType)x).ExchangeRate);
							break;
						case CurrencyTypes.SortOptions.ExchangeRateDateAsc:
							returnValue = ((CurrencyType)x).ExchangeRateDate.CompareTo(((CurrencyType)y).ExchangeRateDate);
							break;
						case CurrencyTypes.SortOptions.ExchangeRateDateDesc:
							returnValue = ((CurrencyType)y).ExchangeRateDate.CompareTo(((CurrencyType)x).ExchangeRateDate);
							break;
					}
					if (returnValue != 0) break;
				}

				return returnValue;

			} catch (Exception ex) {
				throw new VaultException(ex, "", logMessage, true, false);
			}
		}
		#endregion
	}
}
