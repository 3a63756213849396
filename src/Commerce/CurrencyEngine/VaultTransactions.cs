/*
 * Loads the transactions of one account, optionally limited to a date range, into a list-backed
 * collection and orders them by configurable keys. The account and date filters are set through a
 * constructor or through properties before Load is called. Load validates them and picks one of
 * two LoadByAccount overloads, each of which calls its own stored procedure. Both overloads clear
 * the collection, build a VaultTransaction for each row through the factory, and set Loaded and
 * the message fields from the row count. Compare applies the sortOptions list in order, and the
 * first nonzero key decides.
 */
using System;
using System.Collections;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary> 	
	/// A class representation of a collection of <see cref="VaultTransaction"/> objects from the database.
	/// </summary>
	public class VaultTransactions : Toolkit.VaultCollectionBase, Toolkit.iVaultDataCollection
	{
		#region members

		/// <summary>
		/// Zero means unset; Load throws unless this is above zero.
		/// </summary>
		protected int accountIdFilter = 0;		
		/// <summary>
		/// DateTime.MinValue means unset; Load uses the range only when both this and the end
		/// filter are later than MinValue.
		/// </summary>
		protected DateTime transactionDateStartFilter = DateTime.MinValue;
		protected DateTime transactionDateEndFilter = DateTime.MinValue;

		/// <summary>
		/// Set by each load: true when it read rows.
		/// </summary>
		protected bool loaded = false;
		#endregion members

		#region constructors
		public VaultTransactions() : base()
		{
			// Starts with no sort options, so Compare treats every pair as equal until options are
			// added.
			sortOptions = new System.Collections.ArrayList();
		}
		/// <summary>
		/// Leaves both dates at MinValue, so Load takes the account-only path.
		/// </summary>
		public VaultTransactions(int accountID) : this()
		{
			accountIdFilter = accountID;
		}
		public VaultTransactions(int accountID, DateTime startDate, DateTime endDate) : this()
		{
			accountIdFilter = accountID;
			transactionDateStartFilter = startDate;
			transactionDateEndFilter = endDate;
		}
		#endregion constructors
		
		#region methods
		/// <summary>
		/// Virtual names let a subclass swap either procedure while keeping the parameter building
		/// and row reading.
		/// </summary>
		protected virtual string SP_GETBYACCOUNTDATENAME
		{
			get	{return "GetTransactionListByAccountDateRange";	}
		}
		protected virtual string SP_GETBYACCOUNTNAME
		{
			get	{return "GetTransactionListByAccount";	}
		}

		#endregion methods
		
		#region interface
		public virtual int AccountIdFilter
		{
			get	{	return this.accountIdFilter;	}
			set	{	this.accountIdFilter = value;	}
		}
		public virtual DateTime TransactionDateStartFilter
		{
			get	{	return this.transactionDateStartFilter;	}
			set	{	this.transactionDateStartFilter = value;}
		}
		public virtual DateTime TransactionDateEndFilter
		{
			get	{	return this.transactionDateEndFilter;			}
			set	{	this.transactionDateEndFilter = value;	}
		}

		/// <summary>
		/// Read-only from outside; only the LoadByAccount overloads change it, so a Load that stops
		/// at date validation or throws leaves the value from the previous load.
		/// </summary>
		public virtual bool Loaded
		{
			get	{	return this.loaded;	}
		}

		/// <summary>
		/// Returns the index from the underlying list; both loaders append each row here in reader
		/// order.
		/// </summary>
		public int Add(VaultTransaction vaultTransaction)
		{
			string location = "";

			try
			{
				location = "Adding VaultTransaction object to collection";
				return this.List.Add(vaultTransaction);
			}
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...		
		}//Add...
		#endregion interface

		#region methods
		//PASS IN ACCOUNTID !! REQUIRED
		public virtual void Load()
		{
			// Chooses the load by filter. An account not above zero throws, and the error is
			// wrapped as a VaultException. With both dates set the range is loaded; otherwise only
			// the account filter is used. Example: a start that is set with the end left at
			// MinValue runs the account-only procedure and ignores the start. A start later than
			// the end sets message 100 and loads nothing, leaving earlier items in place. Equal
			// dates pass and are loaded.
			string location = "";
			
			//always reset messages in case of a subsequent load
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();

			try 
			{
				if (this.accountIdFilter > 0)
				{
					if(this.transactionDateStartFilter > DateTime.MinValue && this.transactionDateEndFilter > DateTime.MinValue )
					{
						//validate the dates...
						if(this.transactionDateStartFilter > this.transactionDateEndFilter)
						{
							//Send back a message...
							this.messageNumber = 100;
							this.messageText = "The Start Date provided is greater than the End Date.";
							this.messageCode = "Business.Commerce.CurrencyEngine.VaultTransactions.Load.StartDateNotValid";
						}
						else
						{											
							this.LoadByAccount(this.accountIdFilter, this.transactionDateStartFilter, this.transactionDateEndFilter);

						}//if...else...						
					}
					else 
					{
						this.LoadByAccount(this.accountIdFilter);
					}//if...else...					
				}
				else
				{
					// This exception is caught by the general handler below and reaches the caller
					// wrapped in a VaultException.
					throw new Exception("accountIdFilter must be populated for VaultTransaction retrieval");
				}//if...else...

 			}//try...
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");  						
				throw (ex);
			}//try...catch...
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...
		}//Load...

		/// <summary>
		/// Runs the range procedure with the account and both bounds; whether the bounds are
		/// inclusive is decided by the procedure, not by this code.
		/// </summary>
		protected virtual void LoadByAccount(int accountId, System.DateTime transStartDate, System.DateTime transEndDate)
		{
			string location = "";

			System.Data.SqlClient.SqlDataReader reader = null;
			DataAccess.SqlAccessor accessor = null;
			System.Collections.ArrayList paramList = null;
			VaultTransaction vaultTransaction;

			int msgCount = 0;

			try
			{
				// Clearing first means a repeated load replaces earlier items, even when it finds
				// none.
				this.Clear();
				
				location = "Creating instances of objects";
				accessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);

				paramList = new System.Collections.ArrayList();
				location = "Retrieving data";
				// Sizes 4 and 8 are the byte widths of SQL Server int and datetime values.
				paramList.Add(new DataAccess.SqlAccessor.Parameter ("@AccountID",	DataAccess.SqlAccessor.DataTypes.Int,		DataAccess.SqlAccessor.ParamDirections.Input, accountId,		4));				
				paramList.Add(new DataAccess.SqlAccessor.Parameter ("@TransactionStartDate",	DataAccess.SqlAccessor.DataTypes.DateTime,		DataAccess.SqlAccessor.ParamDirections.Input, transStartDate,		8));	
				paramList.Add(new DataAccess.SqlAccessor.Parameter ("@TransactionEndDate",	DataAccess.SqlAccessor.DataTypes.DateTime,		DataAccess.SqlAccessor.ParamDirections.Input, transEndDate,		8));	

				reader = accessor.RunSPReturnDataReader(SP_GETBYACCOUNTDATENAME, ref paramList);
				while(reader.Read())
				{
					vaultTransaction = Factory.CurrentFactory.CreateVaultTransaction();
					vaultTransaction.SetValues(reader);
					this.Add(vaultTransaction);

					msgCount++;
				}
				// msgCount equals the number of rows added, so Loaded is true exactly when this
				// load found at least one transaction.
				this.loaded = msgCount > 0;

				if(msgCount == 0)
				{
					//return some message like no records found...
					this.messageNumber = 1010;
					this.messageText = "No records were found for the existing search criteria.";
					this.messageCode = "Business.Commerce.CurrencyEngine.VaultTransactions.LoadByAccount.RecordsNotFound";
				}
				else
				{
					// Only the number is set here; the text and code stay as Load cleared them at
					// its start.
					this.messageNumber = 0; //this just clears any previous messages 
				}
			}
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");  						
				throw (ex);
			}//try...catch...
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...
			finally
			{
				paramList = null;
				accessor  = null;

				// The reader is closed whether reading finished or threw, and the null check
				// covers a failure before the procedure returned a reader.
				if (reader != null)
				{
					reader.Close() ;
					reader = null;
				}//if...
			}//try...finally...
		}

		/// <summary>
		/// Same flow as the range overload but with only the account parameter; on success it also
		/// sets a success text and code.
		/// </summary>
		protected virtual void LoadByAccount(int accountId)
		{
			string location = "";

			System.Data.SqlClient.SqlDataReader reader = null;
			DataAccess.SqlAccessor accessor = null;
			System.Collections.ArrayList paramList = null;
			VaultTransaction vaultTransaction;

			int msgCount = 0;

			try
			{
				this.Clear();
				
				location = "Creating instances of objects";
				accessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);

				paramList = new System.Collections.ArrayList();
				location = "Retrieving data";
				paramList.Add(new DataAccess.SqlAccessor.Parameter ("@AccountID",	DataAccess.SqlAccessor.DataTypes.Int,		DataAccess.SqlAccessor.ParamDirections.Input, accountId,		4));				

				reader = accessor.RunSPReturnDataReader(SP_GETBYACCOUNTNAME, ref paramList);
				while(reader.Read())
				{
					vaultTransaction = Factory.CurrentFactory.CreateVaultTransaction();
					vaultTransaction.SetValues(reader);
					this.Add(vaultTransaction);

					msgCount++;
				}
				this.loaded = msgCount > 0;

				if(msgCount == 0)
				{
					//return some message like no records found...
					this.messageNumber = 1010;
					this.messageText = "No records were found for the existing search criteria.";
					this.messageCode = "Business.Commerce.CurrencyEngine.VaultTransactions.LoadByAccount.RecordsNotFound";
				}
				else
				{
					this.messageNumber = 0; //this just clears any previous messages 
					this.messageText = "Load Success!";
					this.messageCode = "Business.Commerce.CurrencyEngine.VaultTransactions.LoadByAccount.LoadSuccessful";
				}
			}
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");  						
				throw (ex);
			}//try...catch...
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...
			finally
			{
				paramList = null;
				accessor  = null;

				if (reader != null)
				{
					reader.Close() ;
					reader = null;
				}//if...
			}//try...finally...
		}
		#endregion methods
		
		#region Sorting
		/// <summary>
		/// Each value has a matching case in Compare, and a new value needs one there or it never
		/// affects order.
		/// </summary>
		public enum SortOptions
		{ TransactionDateAsc = 1, TransactionDateDesc = 2, TransactionTypeAsc = 3, TransactionTypeDesc = 4, AmountAsc = 5, AmountDesc = 6, PointTypeAsc = 7, PointTypeDesc = 8 }

		public virtual void Save()
		{
			throw new System.NotImplementedException("Saving of transactions is not supported");
		}//Save...

		/// <summary>
		/// The first option giving a nonzero result decides, and later ones only break ties.
		/// Example: with TransactionDateDesc then AmountAsc, two transactions on the same date with
		/// amounts 5 and 10 tie on date, and then AmountAsc puts 5 first. Amount and date compare
		/// as values. The string keys use String.CompareTo, where a null on the left side throws
		/// and surfaces as a VaultException.
		/// </summary>
		public override int Compare(object x, object y) 
		{
			string location = "";
			int	result = 0;

			try
			{
				location = "Looping through sort options";
				foreach(SortOptions sortOption in this.sortOptions)
				{
					switch(sortOption)
					{
						case SortOptions.AmountAsc:
							result = ((VaultTransaction)x).Amount.CompareTo(((VaultTransaction)y).Amount);
							break;
						case SortOptions.AmountDesc:							
							result = ((VaultTransaction)y).Amount.CompareTo(((VaultTransaction)x).Amount);
							break;
						case SortOptions.TransactionDateAsc:
							result = ((VaultTransaction)x).TransactionDate.CompareTo(((VaultTransaction)y).TransactionDate);
							break;
						case SortOptions.TransactionDateDesc:
							result = ((VaultTransaction)y).TransactionDate.CompareTo(((VaultTransaction)x).TransactionDate);
							break;
						case SortOptions.PointTypeAsc:
							result = ((VaultTransaction)x).PointType.CompareTo(((VaultTransaction)y).PointType);
							break;
						case SortOptions.PointTypeDesc:
							result = ((VaultTransaction)y).PointType.CompareTo(((VaultTransaction)x).PointType);
							break;
						case SortOptions.TransactionTypeAsc:
							result = ((VaultTransaction)x).TransactionType.CompareTo(((VaultTransaction)y).TransactionType);
							break;
						case SortOptions.TransactionTypeDesc:
							result = ((VaultTransaction)y).TransactionType.CompareTo(((VaultTransaction)x).TransactionType);
							break;
					}//switch...

					if(result !=0)
					{
						break;
					}//if...
				}//foreach

				return result;
			}
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...
		}//Compare...
		#endregion Sorting
		
	}//VaultTransactions...
}//namespace...
