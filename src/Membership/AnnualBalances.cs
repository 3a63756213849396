/*
 * Holds AnnualBalance objects loaded for an account through a filter and sorts them by year or
 * bonus. The constructor takes a filter from the current factory and registers the AccountID
 * parameter and the procedure tied to that option. Load gets the procedure and parameters from the
 * filter and runs it, and Fill builds a factory-made AnnualBalance from every row. Outcomes go
 * into the inherited message fields and the Loaded flag, and Compare orders members by the sort
 * options held in the base class.
 */
using System;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	public class AnnualBalances : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// Sort keys read by Compare; each Asc and Desc pair compares the same field with the
		/// operands swapped.
		/// </summary>
		public enum SortOptions
		{ 
			AnniversaryYearAsc				=1,
			AnniversaryYearDesc				=2,
			AnnualBalanceBonusAsc			=3,								    
			AnnualBalanceBonusDesc			=4,	
		};
		/// <summary>
		/// Adds the AccountID option name to a clone of the base names, leaving the base table
		/// unchanged; GetName gives an empty string for unregistered numbers.
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
            public const int AccountID =							1;

			private static Hashtable names						= (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();

			static FilterOptions()
			{
				names.Add(FilterOptions.AccountID,					"AccountID");
			
			}

			public new static Hashtable Names
			{
				get { return names;}
			}

			new public static string GetName(int option)
			{
				if (names.ContainsKey(option)) 
				{ 
						return (string)names[option]; } 
				else 
				{ 
				return "";
				}
			}
		}

		private const string ACCOUNTIDPARAM			= "@AccountID";
		/// <summary>
		/// Virtual so a derived class can register a different procedure; the name includes its
		/// schema prefix.
		/// </summary>
		protected virtual string SP_GETANNUALBALANCEBONUSLISTBYACCOUNTID{ get {return "LoyaltyHQ.GetAnnualBonusListByAccountId";} }

		protected VaultFilter filter;
		protected bool loaded = false; 

		#region Protected Properties
		public virtual  VaultFilter Filter{ get {return filter;} }
		#endregion		
		#region Public Properties
	
		public bool Loaded	{ get { return loaded; } }	

       	#endregion

		#region Constructors
		/// <summary>
		/// The virtual build methods run from this constructor, so a derived class's overrides
		/// execute before that derived class's constructor body.
		/// </summary>
		public AnnualBalances() : base() 
		{
			filter = Factory.CurrentFactory.CreateAnnualBalancesFilter();

			BuildFilterParameters();
			BuildFilterCombinations();
		}
		#endregion		
		#region Public Methods 
		/// <summary>
		/// The location text reads the history ID inside the try, so a null argument comes out as a
		/// VaultException with an empty location.
		/// </summary>
		public virtual  int Add(AnnualBalance annualBalance)
		{
			string location = "";

			try
			{
				location = "Adding AnnualBalance: " + annualBalance.CustomAttributeInstanceHistoryId.ToString() + " to the list";
				
				return this.List.Add(annualBalance);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location);
			}
		}
		
		public AnnualBalance this[int index]
		{
			get { return (AnnualBalance)this.List[index]; }
		}
		
		/// <summary>
		/// Resets state, then stops with message 1000 if the filter reports a problem. Otherwise it
		/// runs the procedure and fills the list, then sets message 1010 when no rows came back, or
		/// sets Loaded true for one or more rows.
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
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear(); 
				this.Clear();

				location = "Creating object instance";
				ProcedureParameters	= new ArrayList();

				procedureName = filter.GetProcedureParameters(ref ProcedureParameters);


				if (filter.MessageNumber != 0) 
				{ 
					this.messageNumber   = 1000; 
					this.messageText     = filter.MessageText; 
					this.messageCode     = filter.MessageCode;  
					this.messageParams   = filter.MessageParams;
					return; 
				}

				dataAccess = new SqlAccessor(ConnectionStringKey);

				location = "Getting the data reader for the current filter.";
				reader = dataAccess.RunSPReturnDataReader(procedureName, ref ProcedureParameters);

				location = "Looping thru the DataReader object.";
				Fill(reader);


				if (this.messageNumber != 0) 
				{ 
					return; 
				}
				
				location = "Checking the item count of the collection to determine if the collection is loaded.";
				if (this.List.Count == 0) 
				{ 
					this.messageNumber   = 1010; 
					this.messageText     = "No customer matches the current selection for AnnualBalance."; 
					this.messageCode     = "Business.Membership.AnnualBalances.Load.AnnualBalanceNotFound"; 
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
				// Closes the reader whether Load finished, returned early or threw.
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}		
		/// <summary>
		/// Saving the collection is not supported; this always throws NotSupportedException.
		/// </summary>
		public virtual  void Save()
		{
			
			throw new NotSupportedException();
		}

		#endregion
		#region Protected Methods

		/// <summary>
		/// Builds one AnnualBalance per row through the factory and SetValues. If a member reports
		/// a non-zero message, that message is copied under number 1000 and filling stops before
		/// that member is added.
		/// </summary>
		protected virtual  void Fill(SqlDataReader reader)
		{
			string location					= "";
			AnnualBalance annualBalance					= null;

			try
			{
				
				location = "Filling AnnualBalance objects.";
				while (reader.Read())
				{
		   
					location = "Creating Setting.";
					annualBalance = Factory.CurrentFactory.CreateAnnualBalance();
    
					location = "Setting values for new AnnualBalance.";
					annualBalance.SetValues(reader); 
					if (annualBalance.MessageNumber != 0) 
					{ 
						this.messageNumber   = 1000; 
						this.messageText     = annualBalance.MessageText; 
						this.messageCode     = annualBalance.MessageCode;  
						this.messageParams   = annualBalance.MessageParams;
						return; 
					}

					location = "Adding AnnualBalance to collection.";
					this.Add(annualBalance);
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
				annualBalance = null;
			}
		}		
		
		protected virtual  void BuildFilterParameters()
		{
			// Maps option AccountID to the integer input parameter @AccountID.
			this.filter.Parameters.Add(	FilterOptions.AccountID,ACCOUNTIDPARAM,					SqlAccessor.DataTypes.Integer,	SqlAccessor.ParamDirections.Input,				4);
		}

		protected virtual  void BuildFilterCombinations()
		{
			this.filter.Combinations.Add(SP_GETANNUALBALANCEBONUSLISTBYACCOUNTID,FilterOptions.AccountID);
		}
		#endregion
		/// <summary>
		/// Walks sortOptions in order and returns the first non-zero comparison, so later options
		/// only break ties. For example, with AnniversaryYearDesc then AnnualBalanceBonusAsc, x
		/// (year 2020, bonus 50) and y (2020, 20) tie on year, then 50 against 20 gives a positive
		/// result and y sorts first. With no sort options, every pair compares equal.
		/// </summary>
		public override int Compare(object x, object y) 
		{ 
			string location = "";
			int returnValue = 0; 

			try 
			{ 
				location = "Looping through sort options";
				foreach(SortOptions option in sortOptions) 
				{ 
					switch(option) 
					{
						case SortOptions.AnniversaryYearAsc:	returnValue = ((AnnualBalance)x).AnniversaryYear.CompareTo(((AnnualBalance)y).AnniversaryYear); break;
						case SortOptions.AnniversaryYearDesc:	returnValue = ((AnnualBalance)y).AnniversaryYear.CompareTo(((AnnualBalance)x).AnniversaryYear); break;
						case SortOptions.AnnualBalanceBonusAsc:	returnValue = ((AnnualBalance)x).AnnualBalanceBonus.CompareTo(((AnnualBalance)y).AnnualBalanceBonus); break;
						case SortOptions.AnnualBalanceBonusDesc:returnValue = ((AnnualBalance)y).AnnualBalanceBonus.CompareTo(((AnnualBalance)x).AnnualBalanceBonus); break;
					} 
					if (returnValue != 0) { break; } 
				} 
				return returnValue; 
			} 
			catch (Exception ex) 
			{ 
				// A cast failure, such as an element that is not an AnnualBalance, is wrapped with
				// the location.
				throw new VaultException(ex, "", location); 
			} 

		}
	}
}
