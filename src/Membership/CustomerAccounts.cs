/*
 * Holds an in-memory list of customer accounts, loads it from a stored procedure that a filter
 * chooses, and offers linear searches and a multi-key comparer over the loaded items. The
 * constructor gets a filter from the current factory and registers on it one customer ID parameter
 * and one procedure combination. Load asks that filter for the procedure name and its parameters,
 * runs the procedure, and hands the reader to Fill. Fill builds one account per row, loads that
 * account's enrollment and adds the account. Problems reach callers either as the inherited
 * message fields (number, text, code, params), which they must check, or as a VaultException.
 */
using System;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using System.Data.SqlClient;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// Represents a collection of CustomerAccount Vault objects.  This is a 
	/// collection, which will contains zero or more CustomerAccount objects.
	/// </summary>
	public class CustomerAccounts : VaultCollectionBase, iVaultDataCollection
	{
		#region Scalar Fields
		
		/// <summary>
		/// Stored procedure parameter name that BuildFilterParameters binds to
		/// FilterOptions.CustomerID.
		/// </summary>
		private const string	CUSTOMERIDPARAM	=	"@CustomerID";

		#endregion
		#region Declarations
		
		/// <summary>
		/// Contains a Filter object that will be used to specify any filtering rules for the 
		/// object.
		/// </summary>
		protected VaultFilter		filter;
		
		/// <summary>
		/// Flag to determine if the collection has been loaded or not.
		/// </summary>
		protected bool				loaded;
		
		#endregion
		#region Properties
		
		/// <summary>
		/// Returns the filter property from the current object
		/// </summary>
		public virtual VaultFilter Filter
		{
			get {return filter;}
		}

		/// <summary>
		/// Returns the flag to determine if the collection has had the Load 
		/// method called or not.
		/// </summary>
		public bool Loaded
		{
			get {return loaded; }
		}
		
		#endregion
		#region Constructors
		
		/// <summary>
		/// Constructs a new instance of the CustomerAccounts class
		/// </summary>
		public CustomerAccounts()
		{
			
			// The filter must exist before the two Build calls below, because both add entries to
			// its Parameters and Combinations collections.
			filter	=	Factory.CurrentFactory.CreateCustomerAccountsFilter();
						
			// Because these calls are virtual, a subclass override runs here before the subclass's
			// own constructor body, so an override must not rely on fields that body sets.
			BuildFilterParameters();
			BuildFilterCombinations();

		}

		#endregion
		#region Methods
		
		#region Database Methods		
		
		/// <summary>
		/// Virtual so a subclass can point the collection at another procedure; the name is also
		/// the key of the combination registered in BuildFilterCombinations.
		/// </summary>
		protected virtual string SP_GETCUSTOMERACCOUNTLISTALL				{ get { return "GetCustomerAccountListAll"; } }		
		
		#endregion
		#region Helpers
		
		protected virtual void BuildFilterParameters()
		{
			// Declares the customer ID as an input NVARCHAR parameter of size 50, bound to
			// @CustomerID.
			filter.Parameters.Add (FilterOptions.CustomerID, CUSTOMERIDPARAM, SqlAccessor.DataTypes.NVARCHAR, SqlAccessor.ParamDirections.Input, 50);
		}
		
		protected virtual void BuildFilterCombinations()
		{
			// Ties the procedure above to the CustomerID option; this is the only combination
			// registered here, so it is the one Load can get from the filter unless a subclass
			// adds more.
			filter.Combinations.Add (SP_GETCUSTOMERACCOUNTLISTALL, FilterOptions.CustomerID);
		}
		
		#endregion

		/// <summary>
		/// Adds an CustomerAccount object to the current collection.
		/// </summary>
		/// <param name="customerAccount">CustomerAccount to add to the collection</param>
		/// <returns>The result of adding the object to the collection.</returns>
		public virtual int Add (CustomerAccount customerAccount)
		{
			// Each step sets this text before it runs, so a wrapped exception names the step that
			// failed.
			string		stepDescription = "";

			try
			{
				stepDescription = "Adding CustomerAccount object to collection";
				// Returns the position that List.Add reports for the new item.
				return List.Add (customerAccount);
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}
	
		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the AccountID specified.
		/// </summary>
		/// <param name="accountID">System.Int32</param>
		public virtual CustomerAccounts FindByAccountID(int accountID)
		{
			string	stepDescription	=	"";

			try
			{
				// The result is a fresh collection from the factory, so it has its own filter and
				// Loaded is false; if nothing matches, the caller gets an empty collection rather
				// than null.
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by AccountID";

				// Scans only the items already in memory, so Load must have run first or every
				// search comes back empty.
				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Exact integer match; several accounts may share the ID, and each one that
					// matches is added.
					if (customerAccount.AccountID == accountID)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the ClientID specified.
		/// </summary>
		/// <param name="clientID">System.Int32</param>
		public virtual CustomerAccounts FindByClientID(int clientID)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by ClientID";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Exact integer match, the same test FindByAccountID uses, applied to
					// ClientID.
					if (customerAccount.ClientID == clientID)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the ClientName specified.
		/// </summary>
		/// <param name="clientName">System.String</param>
		public virtual CustomerAccounts FindByClientName(string clientName)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by ClientName";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// String == is ordinal and case-sensitive, so "Acme" does not match "acme"; a
					// null argument matches only accounts whose ClientName is null.
					if (customerAccount.ClientName == clientName)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the ClientUrn specified.
		/// </summary>
		/// <param name="clientUrn">System.String</param>
		public virtual CustomerAccounts FindByClientUrn(string clientUrn)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by ClientUrn";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Both sides are lowered, so the match ignores case; a null ClientUrn on an
					// item or a null argument throws, and the catch below wraps that as a
					// VaultException.
					if (customerAccount.ClientUrn.ToLower() == clientUrn.ToLower())
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the ProgramID specified.
		/// </summary>
		/// <param name="programID">System.Int32</param>
		public virtual CustomerAccounts FindByProgramID(int programID)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by ProgramID";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Exact integer match on ProgramID.
					if (customerAccount.ProgramID == programID)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the ProgramName specified.
		/// </summary>
		/// <param name="programName">System.String</param>
		public virtual CustomerAccounts FindByProgramName(string programName)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by ProgramName";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Case-sensitive ordinal match, unlike the URN searches, which lower both
					// sides.
					if (customerAccount.ProgramName == programName)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the ProgramUrn specified.
		/// </summary>
		/// <param name="programUrn">System.String</param>
		public virtual CustomerAccounts FindByProgramUrn(string programUrn)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by ProgramUrn";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Case-insensitive like FindByClientUrn, with the same null behaviour.
					if (customerAccount.ProgramUrn.ToLower() == programUrn.ToLower())
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the SegmentValueID specified.
		/// </summary>
		/// <param name="segmentValueID">System.Int32</param>
		public virtual CustomerAccounts FindBySegmentValueID(int segmentValueID)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by SegmentValueID";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Exact integer match on SegmentValueID.
					if (customerAccount.SegmentValueID == segmentValueID)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the SegmentValueName specified.
		/// </summary>
		/// <param name="segmentValueName">System.String</param>
		public virtual CustomerAccounts FindBySegmentValueName(string segmentValueName)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by SegmentValueName";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Case-sensitive ordinal match on SegmentValueName.
					if (customerAccount.SegmentValueName == segmentValueName)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Returns a Core.Business.Membership.CustomerAccounts collection containing any Core.Business.Membership.CustomerAccount 
		/// objects with the SegmentValueCode specified.
		/// </summary>
		/// <param name="segmentValueCode">System.String</param>
		public virtual CustomerAccounts FindBySegmentValueCode(string segmentValueCode)
		{
			string	stepDescription	=	"";

			try
			{
				CustomerAccounts	customerAccounts	=	Factory.CurrentFactory.CreateCustomerAccounts();
						
				stepDescription = "Getting setting by SegmentValueCode";

				foreach (CustomerAccount customerAccount in InnerList)
				{
					// Case-sensitive ordinal match on SegmentValueCode.
					if (customerAccount.SegmentValueCode == segmentValueCode)
					{
						customerAccounts.Add (customerAccount);
					}
				}
				
				return customerAccounts;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

		/// <summary>
		/// Loads the CustomerAccounts collection with all CustomerAccount objects.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor						accessor		=	null;
			SqlDataReader					reader			=	null;
			ArrayList						parameters		=	null;

			string	sCurrentStep	=	"";
			
			try
			{
				
				// Resets all state first, so a load that returns early leaves Loaded false and
				// carries no messages from an earlier call, and Clear makes each Load replace the
				// old items instead of appending to them.
				loaded			=	false;
				messageNumber	=	0;
				messageText		=	"";
				messageCode		=	"";
				messageParams.Clear();
				Clear();
				
				sCurrentStep	=	"Creating object instance";
				parameters		=	new ArrayList();

				// The filter fills the parameter list by ref and returns the procedure name to
				// run.
				string	procedure		=	filter.GetProcedureParameters (ref parameters);
		
				// A nonzero filter message stops the load before any database call: the collection
				// stays empty, Loaded stays false, and the caller sees message number 1000 with
				// the filter's text, code and params, with no exception thrown.
				if (filter.MessageNumber != 0)
				{
					messageNumber		=	1000;
					messageText			=	filter.MessageText;
					messageCode			=	filter.MessageCode;
					messageParams		=	filter.MessageParams;
					return;
				}
			
				// ConnectionStringKey comes from the base class and picks the database this
				// collection reads.
				accessor	=	new SqlAccessor (ConnectionStringKey);

				sCurrentStep	=	"Getting the data reader for the current filter.";
				reader	=	accessor.RunSPReturnDataReader (procedure, ref parameters);

				sCurrentStep	=	"Looping thru the DataReader object.";
				Fill (reader);

				// Fill sets messageNumber when an account row fails; the rows added before it stay
				// in the list, but Loaded remains false.
				if (messageNumber != 0) 
				{
					return;
				}
				
				sCurrentStep	=	"Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported as a message and not as an exception: zero rows give
				// number 1010 with Loaded false, and one or more rows give Loaded true with number
				// 0.
				if (List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No CustomerAccounts match the current selection.";
					messageCode = "Business.Membership.CustomerAccounts.Load.CustomerAccountsNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch (VaultException exception)
			{
				// An exception already wrapped as VaultException is handled and rethrown without
				// being wrapped again; any other exception is wrapped with the current step text.
				exception.Handle(exception, "");
				throw exception;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", sCurrentStep, true, false);
			}
			finally
			{
				// Runs on every path, including the early returns, so the reader is closed
				// whenever it was opened.
				if (reader != null)	{reader.Close();}
				reader = null;
			}
		}

		/// <summary>
		/// An unsupported operation on a CustomerAccounts collection object
		/// </summary>
		public virtual void Save()
		{
			// Always throws, so this collection can only be read from storage and never written
			// back.
			throw new NotSupportedException ();
		}

		#endregion
		#region Support

		/// <summary>
		/// Fills the CustomerAccounts collection with data from a DataReader.
		/// </summary>
		/// <param name="reader">DataReader object containing CustomerAccount rows</param>
		protected virtual void Fill (SqlDataReader reader)
		{
			string					stepDescription	=	"";
            CustomerAccount customerAccount = null;
  
			try
			{
				stepDescription = "Filling CustomerAccount objects.";				

				// Each row produces one account; the loop ends when the reader has no more rows.
				while (reader.Read())
				{
					stepDescription	=	"Creating Setting.";
					customerAccount = Factory.CurrentFactory.CreateCustomerAccount();

					stepDescription = "Setting values for new CustomerAccount.";
					customerAccount.SetValues(reader);
					
					// One enrollment load per row, keyed by the account's ID and made while this
					// reader is still open, so a result of N rows means N further loads.
					Enrollment enrollment = Factory.CurrentFactory.CreateEnrollment();
					enrollment.Load(customerAccount.AccountID);
					customerAccount.Enrollment = enrollment;
					
					// Checked after SetValues and the enrollment load; the first failing row stops
					// the fill, is not added, and passes its message to the collection with number
					// 1000.
					if (customerAccount.MessageNumber != 0)
					{
						messageNumber	= 1000;
						messageText		= customerAccount.MessageText;
						messageCode		= customerAccount.MessageCode;
						messageParams	= customerAccount.MessageParams;
						return;
					}

					stepDescription = "Adding CustomerAccount to collection.";
					// Goes through the virtual Add, so a subclass override of Add also applies to
					// rows loaded here.
					Add(customerAccount);
				}
			}
			catch (VaultException exception)
			{
				exception.Handle(exception, "");
				throw exception;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
            finally
            {
                customerAccount = null;
            }
		}
		
		/// <summary>
		/// Loads all CustomerAccounts from the database, overwrites the entire collection.
		/// </summary>
		[Obsolete ("Clear filter and call Load() instead")]
		protected virtual void LoadAll()
		{
			string stepDescription = "";
			
			try 
			{
				stepDescription = "Obsolete method called, delegating the call to Load()";
				// Clears any filter values before delegating to Load, so the load runs without the
				// customer ID or any other filter value that was set.
				filter.Clear();
				Load();		
	  		}
			catch (VaultException exception)
			{
				exception.Handle(exception, "");
				throw exception;
			}
			catch (Exception x)
			{
				throw new VaultException (x, "", stepDescription, true, false);
			}
		}

        #endregion
		#region CustomerAccounts Compare Method
		
		/// <summary>
		/// Compares CustomerAccounts. Returns 1 if x greater than y, 0 if equal, -1 if x less than y
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns>System.Int32</returns>
		public override int Compare(object x, object y)
		{
			string	stepDescription	=	"";
			int	compareResult		=	0;

			try
			{
				stepDescription = "Looping through sort options";
				// Applies the inherited sort options in order and stops at the first one that
				// tells the two items apart. For example, with ClientNameAsc then AccountIDDesc,
				// two accounts both named "A" with IDs 3 and 7 tie on name, and the second key
				// puts 7 first. With no options set, every pair compares as 0.
				foreach(SortOptions option  in sortOptions)
				{
					switch(option)
					{
						case SortOptions.AccountIDAsc:
							compareResult = ((CustomerAccount)x).AccountID.CompareTo(((CustomerAccount)y).AccountID);
							break;
						case SortOptions.AccountIDDesc:
							// The Desc cases swap x and y instead of negating the result, which
							// reverses the order.
							compareResult = ((CustomerAccount)y).AccountID.CompareTo(((CustomerAccount)x).AccountID);
							break;
						case SortOptions.ClientIDAsc:
							compareResult = ((CustomerAccount)x).ClientID.CompareTo(((CustomerAccount)y).ClientID);
							break;
						case SortOptions.ClientIDDesc:
							compareResult = ((CustomerAccount)y).ClientID.CompareTo(((CustomerAccount)x).ClientID);
							break;
						case SortOptions.ClientNameAsc:
							// String CompareTo is culture-sensitive, and a null name on x throws;
							// the catch below wraps that as a VaultException.
							compareResult = ((CustomerAccount)x).ClientName.CompareTo(((CustomerAccount)y).ClientName);
							break;
						case SortOptions.ClientNameDesc:
							compareResult = ((CustomerAccount)y).ClientName.CompareTo(((CustomerAccount)x).ClientName);
							break;
						case SortOptions.ClientUrnAsc:
							compareResult = ((CustomerAccount)x).ClientUrn.CompareTo(((CustomerAccount)y).ClientUrn);
							break;
						case SortOptions.ClientUrnDesc:
							compareResult = ((CustomerAccount)y).ClientUrn.CompareTo(((CustomerAccount)x).ClientUrn);
							break;
						case SortOptions.ProgramIDAsc:
							compareResult = ((CustomerAccount)x).ProgramID.CompareTo(((CustomerAccount)y).ProgramID);
							break;
						case SortOptions.ProgramIDDesc:
							compareResult = ((CustomerAccount)y).ProgramID.CompareTo(((CustomerAccount)x).ProgramID);
							break;
						case SortOptions.ProgramNameAsc:
							compareResult = ((CustomerAccount)x).ProgramName.CompareTo(((CustomerAccount)y).ProgramName);
							break;
						case SortOptions.ProgramNameDesc:
							compareResult = ((CustomerAccount)y).ProgramName.CompareTo(((CustomerAccount)x).ProgramName);
							break;
						case SortOptions.ProgramUrnAsc:
							compareResult = ((CustomerAccount)x).ProgramUrn.CompareTo(((CustomerAccount)y).ProgramUrn);
							break;
						case SortOptions.ProgramUrnDesc:
							compareResult = ((CustomerAccount)y).ProgramUrn.CompareTo(((CustomerAccount)x).ProgramUrn);
							break;
						// The SegmentCode and SegmentName options sort on the SegmentValueCode and
						// SegmentValueName properties.
						case SortOptions.SegmentCodeAsc:
							compareResult = ((CustomerAccount)x).SegmentValueCode.CompareTo(((CustomerAccount)y).SegmentValueCode);
							break;
						case SortOptions.SegmentCodeDesc:
							compareResult = ((CustomerAccount)y).SegmentValueCode.CompareTo(((CustomerAccount)x).SegmentValueCode);
							break;
						case SortOptions.SegmentNameAsc:
							compareResult = ((CustomerAccount)x).SegmentValueName.CompareTo(((CustomerAccount)y).SegmentValueName);
							break;
						case SortOptions.SegmentNameDesc:
							compareResult = ((CustomerAccount)y).SegmentValueName.CompareTo(((CustomerAccount)x).SegmentValueName);
							break;
					}

					// An option that no case handles leaves compareResult at 0, so the loop moves
					// on to the next option.
					if (compareResult != 0)
						break;
				}

				return compareResult;
			}
			catch (Exception excep)
			{
				throw new VaultException (excep, "", stepDescription, true, false);
			}
		}

		#endregion
		#region FilterOptions

		/// <summary>
		/// Hides the base FilterOptions, adding CustomerID to the base option set while keeping the
		/// same lookup shape.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			public const int CustomerID = 1;

			private static Hashtable names;
			
			static FilterOptions()
			{
				// Clones the base table so that adding CustomerID does not change the base class's
				// names; Hashtable.Add throws if key 1 is already present, which would make this
				// type fail to initialize.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(CustomerID, "CustomerID");
			
			}
			
			public static Hashtable Names
			{
				get { return names;}
			}
			
			/// <summary>
			/// An unknown option gives an empty string rather than null or an exception.
			/// </summary>
			public static string GetName(int option)
			{
				if(names.ContainsKey (option))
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
		#region SortOptions

		/// <summary>
		/// Values start at 1 and rise by one in the order listed, for example AccountIDDesc is 2
		/// and ClientUrnAsc is 5. Compare handles all 18 members, one Asc and one Desc for each of
		/// nine properties.
		/// </summary>
		public enum SortOptions
		{
			AccountIDAsc = 1,
			AccountIDDesc,
			ClientIDAsc,
			ClientIDDesc,
			ClientUrnAsc,
			ClientUrnDesc,
			ClientNameAsc,
			ClientNameDesc,
			ProgramIDAsc,
			ProgramIDDesc,
			ProgramUrnAsc,
			ProgramUrnDesc,
			ProgramNameAsc,
			ProgramNameDesc,
			SegmentNameAsc,
			SegmentNameDesc,
			SegmentCodeAsc,
			SegmentCodeDesc
		}
		#endregion
	}
}
