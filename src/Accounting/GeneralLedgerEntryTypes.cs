/*
 * Holds a collection of general ledger entry types that is filled by a stored procedure chosen
 * through a filter, with lookup by ID or code and sorting on several keys. The constructor gets
 * the filter from the factory and registers the procedure combinations on it. Load clears the
 * collection, asks the filter for a procedure name and parameters, runs the procedure and passes
 * the reader to Fill, which builds one item per row. Problems reported by the filter or by an item
 * come back through the inherited message fields with number 1000, an empty result gives 1010, and
 * only a non-empty load sets Loaded. Save is not supported.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	/// <summary>
	/// Summary description for GeneralLedgerEntryTypes.
	/// </summary>
	public class GeneralLedgerEntryTypes : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// Created in the constructor; Load reads the procedure name and its parameters from it.
		/// </summary>
		protected VaultFilter filter;


		/// <summary>
		/// Virtual so a subclass can register a different list procedure; BuildFilterCombinations
		/// reads it.
		/// </summary>
		protected virtual string SP_GETALLNAME
		{
			get
			{
				return "GetGeneralLedgerEntryTypeListAll";
			}
		}


		/// <summary>
		/// Load resets this to false at its start and sets it true only when at least one item was
		/// added.
		/// </summary>
		protected bool loaded = false;


		/// <summary>
		///	Constructor for the object
		/// </summary>
		public GeneralLedgerEntryTypes() 
		{
			// The two Build methods are virtual and called here, so a subclass override runs
			// before that subclass's own constructor body has run.
			filter = Factory.CurrentFactory.CreateGeneralLedgerEntryTypesFilter();

			this.BuildFilterParameters();
			this.BuildFilterCombinations();
		}

		
		/// <summary>
		/// Empty hook where a subclass adds parameters to the filter.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
		}


		protected virtual void BuildFilterCombinations()
		{
			// Registers the list-all procedure name with the filter so that Load can resolve a
			// procedure from it.
			this.filter.Combinations.Add(this.SP_GETALLNAME, 0);
		}


		/// <summary>
		/// Read-only typed indexer; there is no setter, so items enter only through Add or Fill.
		/// </summary>
		public GeneralLedgerEntryType this[int index]
		{
			get
			{
				return (GeneralLedgerEntryType)List[index];
			}
		}


		public virtual VaultFilter Filter
		{
			get
			{
				return this.filter;
			}
		}


		public virtual bool Loaded
		{
			get
			{
				return this.loaded;
			}
		}


		#region Data Methods

		/// <summary>
		/// Reads rows until the reader is exhausted and makes one factory-created item per row. If
		/// an item reports a nonzero MessageNumber after SetValues, its message is copied here with
		/// number 1000 and the method returns. Items already added stay in the collection and the
		/// remaining rows are not read. callingMethodName follows the current step, so a wrapped
		/// exception names where it failed.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string callingMethodName = "";
			GeneralLedgerEntryType newGeneralLedgerEntryType = null;
			
			try
			{
				
				callingMethodName = "Filling GeneralLedgerEntryType objects.";

				while (reader.Read())
				{
					callingMethodName = "Creating GeneralLedgerEntryType.";
					newGeneralLedgerEntryType = Factory.CurrentFactory.CreateGeneralLedgerEntryType();

					callingMethodName = "Setting values for new GeneralLedgerEntryType.";
					newGeneralLedgerEntryType.SetValues(reader);

					if (newGeneralLedgerEntryType.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = newGeneralLedgerEntryType.MessageText;
						this.messageCode = newGeneralLedgerEntryType.MessageCode;
						this.messageParams = newGeneralLedgerEntryType.MessageParams;
						return;
					}

					callingMethodName = "Adding GeneralLedgerEntryType to collection.";
					this.Add(newGeneralLedgerEntryType);
				}
			}
			catch (VaultException vex)
			{
				// Vault exceptions are handled and passed on; any other exception is wrapped with
				// the step text.
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethodName);
			}
			finally
			{
				newGeneralLedgerEntryType = null;
			}
		}


		#region FindBy...

		/// <summary>
		/// Linear search that returns the first item with the given ID, or null. The message fields
		/// are cleared first.
		/// </summary>
		public virtual GeneralLedgerEntryType FindById(int generalLedgerEntryTypeID)
		{
			string callingMethodName = "Searching for GeneralLedgerEntryType by generalLedgerEntryTypeID.";

			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				foreach (GeneralLedgerEntryType generalLedgerEntryType in this)
				{
					if (generalLedgerEntryType.GeneralLedgerEntryTypeID == generalLedgerEntryTypeID)
						return generalLedgerEntryType;
				}

				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethodName);
			}
		}

		public virtual GeneralLedgerEntryType FindByCode(string code)
		{
			string callingMethodName = "Searching for GeneralLedgerEntryType by Code.";

			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				foreach (GeneralLedgerEntryType generalLedgerEntryType in this)
				{
					// Case-insensitive match done by calling ToUpper on both sides. A null
					// argument or a null item Code throws, and the catch wraps that exception as a
					// VaultException.
					if (generalLedgerEntryType.Code.ToUpper() == code.ToUpper())
						return generalLedgerEntryType;
				}

				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethodName);
			}
		}

		#endregion

		#region Load

		public virtual void Load()
		{
			SqlAccessor sqlAccessor = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string callingMethodName = "";
			
			try
			{
				// Not-loaded and empty are set before querying, so a failed or early-returning
				// Load never leaves stale items marked as loaded.
				this.loaded = false;

				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				
				this.Clear();
				
				callingMethodName = "Creating object instance";
				parameters = new ArrayList();

				// The filter fills the parameter list and returns the procedure name. If it
				// reports a message, that message is copied and the method returns before any
				// database call.
				string storedProcedureName = this.filter.GetProcedureParameters(ref parameters);

				if (this.filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = this.filter.MessageText;
					this.messageCode = this.filter.MessageCode;
					this.messageParams = filter.MessageParams;
					return;
				}
				
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				
				callingMethodName = "Getting the data reader for the current filter.";
				reader = sqlAccessor.RunSPReturnDataReader(storedProcedureName,
					ref parameters);

				callingMethodName = "Fill the collection from the reader.";
				this.Fill(reader);

				// Fill has already recorded an item error, so the empty check is skipped and
				// Loaded stays false.
				if (this.messageNumber != 0)
				{
					return;
				}

				callingMethodName = "Checking the item count of the collection to determine if the collection is loaded.";
				// For example, a procedure that returns zero rows ends here with message 1010 and
				// Loaded false.
				if (List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No GeneralLedgerEntryTypes match the current selection.";
					this.messageCode = "Business.Accounting.GeneralLedgerEntryTypes.Load.GeneralLedgerEntryTypesNotFound";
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
				throw new VaultException(ex, "", callingMethodName);
			}
			finally
			{
				// Runs on every path, including the early returns, so the reader is closed
				// whenever it was opened.
				if (reader != null)
				{
					reader.Close();
				}

				reader = null;
			}
		}
		#endregion


		#endregion


		#region Methods

		/// <summary>
		/// Clears the message fields, then returns the index that List.Add gives the new item.
		/// </summary>
		public virtual int Add(GeneralLedgerEntryType generalLedgerEntryType)
		{
			string callingMethodName = "";

			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				callingMethodName = "Adding GeneralLedgerEntryType object to collection";
				return List.Add(generalLedgerEntryType);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethodName);
			}
		}


		/// <summary>
		/// Clears the messages and then always throws NotSupportedException.
		/// </summary>
		public virtual void Save()
		{
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
			throw new NotSupportedException();
		}

		#endregion


		#region IComparer methods
		
		public enum SortOptions
		{
			CodeAsc = 1,
			CodeDesc = 2,

			NameAsc = 3,
			NameDesc = 4,

			DescriptionAsc = 5,
			DescriptionDesc = 6
		}


		/// <summary>
		/// Walks sortOptions in order and stops at the first key that gives a nonzero result. For
		/// example, with CodeAsc then NameDesc, codes "A" and "A" give 0, then "Y".CompareTo("X")
		/// &gt; 0, so x sorts after y. An empty option list returns 0.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string callingMethodName = "";
			int compProperty = 0;

			try
			{
				callingMethodName = "Looping through sort options";
				foreach (SortOptions option in sortOptions)
				{
					switch (option)
					{
						case SortOptions.CodeAsc:
						{
							compProperty = ((GeneralLedgerEntryType)x).Code.CompareTo(((GeneralLedgerEntryType)y).Code);
							break;
						}
						
						case SortOptions.CodeDesc:
						{
							compProperty = ((GeneralLedgerEntryType)y).Code.CompareTo(((GeneralLedgerEntryType)x).Code);
							break;
						}
						
						case SortOptions.NameAsc:
						{
							compProperty = ((GeneralLedgerEntryType)x).Name.CompareTo(((GeneralLedgerEntryType)y).Name);
							break;
						}
						
						case SortOptions.NameDesc:
						{
							compProperty = ((GeneralLedgerEntryType)y).Name.CompareTo(((GeneralLedgerEntryType)x).Name);
							break;
						}
						
						case SortOptions.DescriptionAsc:
						{
							compProperty = ((GeneralLedgerEntryType)x).Description.CompareTo(((GeneralLedgerEntryType)y).Description);
							break;
						}
						
						case SortOptions.DescriptionDesc:
						{
							compProperty = ((GeneralLedgerEntryType)y).Description.CompareTo(((GeneralLedgerEntryType)x).Description);
							break;
						}
						
					}

					if (compProperty != 0)
					{
						break;
					}
				}

				return compProperty;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", callingMethodName);
			}
		}

		#endregion


		#region FilterOptions class
		
		/// <summary>
		/// The static constructor clones the base Names table once, so entries added to this copy
		/// do not change the base table.
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			private static Hashtable names;
			
			static FilterOptions()	   
			{
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
			}
			

			public static Hashtable Names
			{
				get 
				{
					return names;
				}
			}
					

			/// <summary>
			/// Returns an empty string for an option that is not in the table.
			/// </summary>
			public static string GetName(int option)
			{
				if (names.ContainsKey(option))
				{
					return (string)names[option];
				}
				else
				{
					return "";
				}
			}
		}


		#endregion
	}
}
