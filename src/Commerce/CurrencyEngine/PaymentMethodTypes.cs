using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	public class PaymentMethodTypes : VaultCollectionBase, iVaultDataCollection 
	{
		#region Constants
		protected const string PAYMENTMETHODTYPEIDPARAM = "@PaymentMethodTypeID"; 
		protected const string CODEPARAM = "@Code"; 
		protected const string NAMEPARAM = "@Name"; 
		protected const string DESCRPARAM = "@Descr"; 
		#endregion

		#region Filter Procedure Names
		protected virtual string SP_GETALL{get{return "GetPaymentMethodTypeListAll";}}
		#endregion

		#region Private Storage
		protected VaultFilter filter;	// Reference to collection's filter object.
		protected bool loaded = false;	// Indicator that the collection has been loaded.
		#endregion

		#region Constructors & Destructors
			/// <summary>
			/// The default constructor is responsible for calling methods to build the filter parameters list and filter combinations hash table.
			/// </summary>
			 public PaymentMethodTypes():base()
			{
				// The filter must exist before the two build calls, which write into it. Both are
				// virtual and called from the constructor, so an override runs before any subclass
				// constructor body.
				filter = Factory.CurrentFactory.CreatePaymentMethodTypesFilter();
				BuildFilterParameters();
				BuildFilterCombinations();
			}
		#endregion

		#region Protected Methods
		/// <summary>
		/// This method builds the filter parameters list for the filter procedure.	In this 
		/// case, there are none.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
		}
		/// <summary>
		/// This method builds the filter combinations hash table for the collection filter.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			// SP_GETALL is virtual, so a subclass can register a different procedure here.
			filter.Combinations.Add(SP_GETALL, 0);
		}
		#endregion

		#region Properties
		/// <summary>
		/// This is the default property for the collection.	Setting this property is illegal, and this method simply returns the
		/// PaymentMethodType object at the designated index.
		/// </summary>
		public PaymentMethodType this[int index]
		{
			get{return (PaymentMethodType)List[index];}
		}
		/// <summary>
		/// This property returns a reference to the collection's filter.
		/// </summary>
		public virtual VaultFilter Filter
		{
			get{return filter;}
		}
		/// <summary>
		/// This is an indicator to determine whether or not the collection has been loaded.
		/// </summary>
		public virtual bool Loaded
		{
			get{return loaded;}
		}
		#endregion

		#region Methods
		/// <summary>
		/// This method reads database records using a SqlDataReader, creating new PaymentMethodType objects and setting properties on them.	
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string procName = "";
			PaymentMethodType temp = null;

			try
			{
				procName = "Filling PaymentMethodType objects.";
				while (reader.Read())
				{
					procName = "Creating PaymentMethodType.";
					temp = Factory.CurrentFactory.CreatePaymentMethodType();

					procName = "Setting values for new PaymentMethodType.";
					temp.SetValues(reader);

					if (temp.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = temp.MessageText;
						this.messageCode = temp.MessageCode;
						this.messageParams = temp.MessageParams;
						// Stops at the first item whose values could not be set. Items read before
						// it stay in the collection, and Load sees the non-zero message and leaves
						// Loaded false.
						return;
					}
	
					procName = "Adding PaymentMethodType to collection.";
					this.Add(temp);
				}
			}
			catch (VaultException ex)
			{
				// A VaultException is handled and rethrown unwrapped. Any other exception is
				// wrapped with procName, so procName must be updated before each step to name the
				// one that failed.
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", procName, true, false);
			}
			finally
			{
				temp = null;
			}
		}

		public virtual PaymentMethodType FindById(int paymentMethodTypeID)
		{
			string procName = "Searching for PaymentMethodType by paymentMethodTypeID.";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				((Hashtable)this.messageParams).Clear();
			
				// A linear scan that returns the first match, or null when none matches. Message
				// state is cleared even when nothing is found.
				foreach(PaymentMethodType PaymentMethodType in this)
				{
					if(PaymentMethodType.PaymentMethodTypeID == paymentMethodTypeID)
						return PaymentMethodType;
				}
				return null;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", procName, true, false);
			}
		}


		public virtual PaymentMethodType FindByCode(string code)
		{
			string procName = "Searching for PaymentMethodType by Code.";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				((Hashtable)this.messageParams).Clear();
			
				foreach(PaymentMethodType PaymentMethodType in this)
				{
					// String equality here is ordinal and case-sensitive, and a null code matches
					// only items whose Code is null.
					if(PaymentMethodType.Code == code)
						return PaymentMethodType;
				}
				return null;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", procName, true, false);
			}
		}

				/// <summary>
		/// This method loads the collection from the database.	It calls the collection's filter object for 
		/// the procedure name and arraylist of filter parameters.	If there are any errors, it attempts to
		/// handle them before rethrowing.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor accessor = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string procName = "";

			try
			{
				// Loaded is reset and the list cleared first, so any early return or exception
				// leaves Loaded false.
				loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				((Hashtable)this.messageParams).Clear();
				this.Clear();
			
				procName = "Creating object instance";
				parameters = new ArrayList();
				string procedureName = filter.GetProcedureParameters(ref parameters);

				// A filter error is reported as 1000 before any database access.
				if(this.filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = filter.MessageText;
					this.messageCode = filter.MessageCode;
					this.messageParams =	filter.MessageParams;
					return;
				}

				accessor = new SqlAccessor(this.ConnectionStringKey);
				
				procName = "Getting the data reader for the current filter.";
				reader = accessor.RunSPReturnDataReader(procedureName, ref parameters);

				procName = "Fill the collection from the reader.";
				this.Fill(reader);
				// Fill already set the message, so it must not be overwritten by the empty-result
				// check below.
				if(this.messageNumber != 0)
				{
					return;
				}
				
				procName = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported as 1010 rather than thrown, and Loaded stays false.
				if(this.List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No L_PaymentMethodTypes match the current selection.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PaymentMethodTypes.Load.PaymentMethodTypesNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", procName, true, false);
			}
			finally
			{
				// The reader is closed on every path, including the early return after Fill and
				// any exception.
				if(reader != null)
				{
					reader.Close();
				}
				reader = null;
			}

		}

		/// <summary>
		/// This method adds a PaymentMethodType to the collection.
		/// </summary>
		public virtual int Add(PaymentMethodType l_PaymentMethodType)
		{
			string procName = "";
			try
			{
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				((Hashtable)this.messageParams).Clear();
				procName = "Adding PaymentMethodType object to collection";
				// Returns the index at which the item was placed.
				return List.Add(l_PaymentMethodType);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", procName, true, false);
			}
		}

		/// <summary>
		/// This is provided for subclasses to override.
		/// It will NOT save to the database; it resets the message values and throws a NotSupportedException.
		/// </summary>
		public virtual void Save()
		{
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			((Hashtable)this.messageParams).Clear();
			// This always throws after clearing the message state.
			throw new NotSupportedException();
		}
		#endregion

		#region Overrides

		/// <summary>
		/// This is the virtual method for comparing a PaymentMethodType object to another PaymentMethodType object.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string procName = "";
			int returnValue = 0;
			try
			{
				procName = "Looping through sort options";
				// Options are applied in list order and the first non-zero result wins, so later
				// options only break ties. With CodeAsc then NameAsc, two items both coded "A" and
				// named "X" and "Y" compare as -1 on the name. An empty option list makes every
				// pair equal.
				foreach(SortOptions sortOption in this.sortOptions)
				{
					switch(sortOption)
					{
						case (SortOptions.CodeAsc) :
							returnValue = ((PaymentMethodType)x).Code.CompareTo(((PaymentMethodType)y).Code);
							break;
						case (SortOptions.CodeDesc) :
							// Descending cases swap x and y rather than negating the result.
							returnValue = ((PaymentMethodType)y).Code.CompareTo(((PaymentMethodType)x).Code);
							break;
						case (SortOptions.NameAsc) :
							returnValue = ((PaymentMethodType)x).Name.CompareTo(((PaymentMethodType)y).Name);
							break;
						case (SortOptions.NameDesc) :
							returnValue = ((PaymentMethodType)y).Name.CompareTo(((PaymentMethodType)x).Name);
							break;
						case (SortOptions.DescrAsc) :
							returnValue = ((PaymentMethodType)x).Description.CompareTo(((PaymentMethodType)y).Description);
							break;
						case (SortOptions.DescrDesc) :
							returnValue = ((PaymentMethodType)y).Description.CompareTo(((PaymentMethodType)x).Description);
							break;

					}
					if (returnValue != 0)
					{
						break;
					}
				}
				return returnValue;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", procName, true, false);
			}
		}
		#endregion

		#region Private Classes
		/// <summary>
		/// This is a class that builds a name hashtables for the filter options (sort, select, etc).
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			#region Private Data

			private static Hashtable names;

			#endregion
			#region Constructor

			/// <summary>
			/// This constructor does one-shot initializing of the hashtable in the static member.
			/// </summary>
			static FilterOptions()
			{
				// The base table is cloned so entries added for this collection do not change the
				// base class's names. The clone is shallow, so keys and values are shared.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
			}
			#endregion
			#region Static Properties

			/// <summary>
			/// This Property returns the list of Names to do <paramref>option</paramref>
			/// lookups (Sort, Join, etc.)
			/// </summary>
			public static Hashtable Names
			{
				get{return names; }
			}

			#endregion
			#region Static Methods

			/// <summary>
			/// This Method returns the requested name vaule.
			/// </summary>
			/// <param name="option">integer defined in filter to represent value.</param>
			/// <returns>The human readable string corresponding to the passed integer.</returns>
			public static string GetName(int option)
			{
				if(names.ContainsKey(option))
				{
					return (string)names[option];
				}
				// An option with no registered name yields an empty string rather than an error.
				return "";
			}
			#endregion
		}

		/// <summary>
		/// The sort options available for the collection.
		/// </summary>
		public enum SortOptions : int
		{
			/// <summary>
			/// Values start at 1 and are the keys used when sorting.
			/// </summary>
			CodeAsc = 1,
			CodeDesc = 2,
			NameAsc = 3,
			NameDesc = 4,
			DescrAsc = 5,
			DescrDesc = 6,
		}
		#endregion
	}
}
