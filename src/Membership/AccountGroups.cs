/*
 * Holds a list of AccountGroup objects loaded together through a configurable filter. The
 * constructor gets a filter from the current factory and registers the AccountID parameter and the
 * procedure tied to that option. Load asks the filter for the procedure and parameters, runs the
 * procedure, and Fill turns every returned row into a factory-made AccountGroup added to the list.
 * Results and problems are reported through the inherited message fields and the Loaded flag
 * rather than through return values.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	public class AccountGroups : VaultCollectionBase, iVaultDataCollection
	{
		
		/// <summary>
		/// Extends the base filter option names with AccountID. The base names table is cloned
		/// first, so adding an entry here leaves the base table unchanged.
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			public const int AccountID			= 1;
			
			private static Hashtable names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();

			static FilterOptions()
			{
				names.Add(AccountID,	"AccountID");
			}

			public new static Hashtable Names	{ get { return names;} }

			/// <summary>
			/// Looks the number up in the extended table: option 1 gives AccountID, and a number
			/// with no registered name gives an empty string.
			/// </summary>
			new public static string GetName(int option) { if (names.ContainsKey(option)) { return (string)names[option]; } else { return "";} }
		}

		private const string ACCOUNTIDPARAM			= "@AccountID";

		protected VaultFilter filter;
		protected bool loaded								= false;

		/// <summary>
		/// The build methods are virtual and called from this constructor, so a derived class's
		/// overrides run before that derived class's own constructor body.
		/// </summary>
		public AccountGroups() : base() 
		{ 
			filter = Factory.CurrentFactory.CreateAccountGroupsFilter();

			BuildFilterParameters();
			BuildFilterCombinations();
		}
		
		#region Protected Properties

		protected virtual string SP_GETACCOUNTGROUPLISTBYACCOUNTID
		{ get {return "GetAccountGroupByAccountID";} }

		#endregion
		#region Public Properties
		public virtual  VaultFilter Filter		{ get {return filter;} }
	
		public bool Loaded		{ get { return loaded; } } 
	
		public AccountGroup this[int index]		{ get { return (AccountGroup)List[index]; } }
		#endregion
	

		#region Protected BuildFilter Methods
		protected virtual  void BuildFilterParameters()
		{
			// Maps filter option AccountID to the integer input parameter @AccountID.
			filter.Parameters.Add(FilterOptions.AccountID, ACCOUNTIDPARAM,	SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input,	50);
		}

		protected virtual  void BuildFilterCombinations()
		{
			// Registers the procedure as the one to run for the AccountID option.
			filter.Combinations.Add(SP_GETACCOUNTGROUPLISTBYACCOUNTID, FilterOptions.AccountID);
		}

		#endregion
		#region Public Methods
		/// <summary>
		/// Returns the index that List.Add reports; any failure is rethrown as a VaultException
		/// naming this step.
		/// </summary>
		public virtual  int Add(AccountGroup accountGroup)
		{
			string location = "";

			try
			{
				location = "Adding Account Group object to collection";
				return List.Add(accountGroup);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location);
			}
		}

		/// <summary>
		/// Messages, the Loaded flag and the list are reset first, so each call starts empty and
		/// never keeps items from an earlier load.
		/// </summary>
		public virtual void Load() 
		{
			SqlAccessor dataAccess					= null;
			SqlDataReader reader					= null;
			ArrayList ProcedureParameters			= null;
			string procedureName;
			string location							= "";

			try
			{
				loaded = false;
				messageNumber	= 0;
				messageText		= "";
				messageCode		= "";
				messageParams.Clear(); 
				Clear();

				location = "Creating object instance";
				ProcedureParameters	= new ArrayList();

				procedureName = filter.GetProcedureParameters(ref ProcedureParameters);


				// A filter problem is reported as message 1000 with the filter's own text, code
				// and parameters, and no database call is made.
				if (filter.MessageNumber != 0) 
				{ 
					messageNumber   = 1000; 
					messageText     = filter.MessageText; 
					messageCode     = filter.MessageCode;  
					messageParams   = filter.MessageParams;
					return; 
				}

				dataAccess = new SqlAccessor(ConnectionStringKey);

				location = "Getting the data reader for the current filter.";
				reader = dataAccess.RunSPReturnDataReader(procedureName, ref ProcedureParameters);

				location = "Looping through the DataReader object.";
				Fill(reader);


				// Fill has already set a message when a member reported one; the list keeps the
				// items that were added before that row.
				if (messageNumber != 0) 
				{ 
					return; 
				}
				
				location = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is not an exception: it sets message 1010 and leaves Loaded
				// false, while one or more rows set Loaded true.
				if (List.Count == 0) 
				{ 
					messageNumber   = 1010; 
					messageText     = "No Account Group match the current selection."; 
					messageCode     = "Business.Membership.AccountGroup.Load.AccountGroupsNotFound"; 
				} 
				else 
				{ 
					loaded = true; 
				}
			} 
			catch (VaultException vaultException)	
			{ 
				vaultException.Handle(vaultException);
				throw(vaultException);
			}
			catch (Exception ex)
			{ 
				throw new VaultException(ex, "", "Load (" + location + ")" ); 
			}
			finally
			{
				// Closes the reader whether Load finished, returned early after Fill or threw.
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}

		#endregion
		#region Protected Methods

		/// <summary>
		/// Reads rows until the reader is exhausted, creating each member through the factory,
		/// filling it with SetValues and adding it through Add. If a member's MessageNumber is
		/// non-zero after SetValues, the collection copies that member's message under number 1000
		/// and stops without adding it.
		/// </summary>
		protected virtual  void Fill(SqlDataReader reader)
		{
			string location					= "";
			AccountGroup accountGroup					= null;

			try
			{
				location = "Filling Account Group objects.";
				while (reader.Read())
				{
		   
					location = "Creating Setting.";
					accountGroup = Factory.CurrentFactory.CreateAccountGroup();
    
					location = "Setting values for new AccountGroup.";
					accountGroup.SetValues(reader); 
					if (accountGroup.MessageNumber != 0) 
					{ 
						messageNumber		= 1000; 
						messageText			= accountGroup.MessageText; 
						messageCode			= accountGroup.MessageCode;  
						messageParams		= accountGroup.MessageParams;
						return; 
					}

					location = "Adding Account Group to collection.";
					Add(accountGroup);
				}
			} 
			catch (VaultException vaultException) 
			{ 
				vaultException.Handle(vaultException); 
				throw(vaultException); 
			}
			catch (Exception ex)
			{ 
				throw new VaultException(ex, "", location); 
			}
			finally
			{
				accountGroup = null;
			}
		}
		
		public void Save() { throw new NotImplementedException();  }
		#endregion

		public override int Compare(object x, object y)
		{
			int returnValue = 0;
			
			return returnValue;
		}
	}
}
