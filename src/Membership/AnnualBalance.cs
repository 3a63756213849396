/*
 * Represents one annual balance bonus record for an account, with its attribute IDs, bonus amount,
 * user, dates, batch and anniversary year. The fields are filled by the SetValues overloads, which
 * copy only the columns present in the given reader or row, so this one type can take result sets
 * with different column lists. The AnnualBalances collection creates instances through the factory
 * and fills them from its reader. Loaded reports whether the history ID has been set to a positive
 * value.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	public class AnnualBalance : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// Message numbers specific to this type, added to those inherited from the collection base
		/// messages.
		/// </summary>
		public class Messages : VaultCollectionBase.Messages
		{
/// <summary>
/// <pre>
/// An invalid AccountID was passed to the class for loading
/// </pre>
/// </summary>
			public const int InvalidAccountID = 3001;
		}

		
		#region Constructors

		/// <summary>
		/// Creates a record with every field at its default; Loaded stays false until a positive
		/// history ID is set.
		/// </summary>
		public AnnualBalance() : base() {}

		#endregion
		
		#region Properties

		 /// <summary>
        /// Gets or sets the custom attribute instance history id.	
        /// </summary>
		public virtual int CustomAttributeInstanceHistoryId		
		{
			get { return customAttributeInstanceHistoryId; }
			set { customAttributeInstanceHistoryId = value; }
		}

		 /// <summary>
        /// Gets or sets the account id.	
        /// </summary>
		public virtual int AccountId		
		{
			get { return accountId; }
			set { accountId = value; }
		}

		 /// <summary>
        /// Gets or sets the custom attribute id.	
        /// </summary>
		public virtual int CustomAttributeId		
		{
			get { return customAttributeId; }
			set { customAttributeId = value; }
		}

		 /// <summary>
        /// Gets or sets the annual balance bonus.	
        /// </summary>
		public virtual decimal AnnualBalanceBonus		
		{
			get { return annualBalanceBonus; }
			set { annualBalanceBonus = value; }
		}

		 /// <summary>
        /// Gets or sets the login user.	
        /// </summary>
		public virtual string LoginUser		
		{
			get { return loginUser; }
			set { loginUser = value; }
		}

		 /// <summary>
        /// Gets or sets the creation date.	
        /// </summary>
		public virtual DateTime CreateDt		
		{
			get { return createDt; }
			set { createDt = value; }
		}

		 /// <summary>
        /// Gets or sets the effective date.	
        /// </summary>
		public virtual DateTime EffectiveDt		
		{
			get { return effectiveDt; }
			set { effectiveDt = value; }
		}

		 /// <summary>
        /// Gets or sets the batch id.	
        /// </summary>
		public virtual int BatchId		
		{
			get { return batchId; }
			set { batchId = value; }
		}

		 /// <summary>
        /// Gets or sets the anniversary year.	
        /// </summary>
		public virtual int AnniversaryYear		
		{
			get { return anniversaryYear; }
			set { anniversaryYear = value; }
		}

	
		#endregion
		
		#region Protected Fields
		
		
		/// <summary>
		/// The defaults mean not set: zero for numbers, an empty string for the user and
		/// DateTime.MinValue for the dates. A column missing from a result set leaves its field at
		/// the default, or at whatever an earlier SetValues call wrote there.
		/// </summary>
		protected int customAttributeInstanceHistoryId			= 0;
		
		protected int accountId			= 0;
		
		protected int customAttributeId			= 0;
		
		protected decimal annualBalanceBonus			= 0;
		
		protected string loginUser			= "";
		
		protected DateTime createDt			= DateTime.MinValue;
		
		protected DateTime effectiveDt			= DateTime.MinValue;
		
		protected int batchId			= 0;
		
		protected int anniversaryYear			= 0;

		#endregion
		
		#region Public Methods 
		public virtual  void Load() 
		{
		  throw new NotImplementedException(); 
		}

		public virtual  void Save()
		{
			
			throw new NotImplementedException();
		}


		public virtual  void Save(ref  SqlConnection conn, ref  SqlTransaction trans)
		{	
				
			throw new NotImplementedException();
		}

		/// <summary>
		/// Fills fields from the reader's current row. Each column is read only when ColumnExists
		/// finds it, so a result set with just AccountId and AnnualBalanceBonus updates those two
		/// fields and leaves the other seven untouched. Before each read, location is set to the
		/// name of the column being read, so a wrapped failure points at that column.
		/// </summary>
		public virtual  void SetValues(SqlDataReader reader)
		{
			string location = "";
			try
			{
				
					location = "Getting CustomAttributeInstanceHistoryId from the reader";
					if (ColumnExists(reader, "CustomAttributeInstanceHistoryId"))
						customAttributeInstanceHistoryId = SqlAccessor.GetIntValue(reader, "CustomAttributeInstanceHistoryId");
				
					location = "Getting AccountId from the reader";
					if (ColumnExists(reader, "AccountId"))
						accountId = SqlAccessor.GetIntValue(reader, "AccountId");
				
					location = "Getting CustomAttributeId from the reader";
					if (ColumnExists(reader, "CustomAttributeId"))
						customAttributeId = SqlAccessor.GetIntValue(reader, "CustomAttributeId");
				
					location = "Getting AnnualBalanceBonus from the reader";
					if (ColumnExists(reader, "AnnualBalanceBonus"))
						annualBalanceBonus = SqlAccessor.GetDecimalValue(reader, "AnnualBalanceBonus");
				
					location = "Getting LoginUser from the reader";
					if (ColumnExists(reader, "LoginUser"))
						loginUser = SqlAccessor.GetStringValue(reader, "LoginUser");
				
					location = "Getting CreateDt from the reader";
					if (ColumnExists(reader, "CreateDt"))
						createDt = SqlAccessor.GetDateTimeValue(reader, "CreateDt");
				
					location = "Getting EffectiveDt from the reader";
					if (ColumnExists(reader, "EffectiveDt"))
						effectiveDt = SqlAccessor.GetDateTimeValue(reader, "EffectiveDt");
				
					location = "Getting BatchId from the reader";
					if (ColumnExists(reader, "BatchId"))
						batchId = SqlAccessor.GetIntValue(reader, "BatchId");
				
					location = "Getting AnniversaryYear from the reader";
					if (ColumnExists(reader, "AnniversaryYear"))
						anniversaryYear = SqlAccessor.GetIntValue(reader, "AnniversaryYear");
			}
			catch (VaultException vaultException)
			{
				// VaultException is passed to Handle and rethrown; any other exception is wrapped
				// with the current location.
				vaultException.Handle(vaultException);
				throw(vaultException);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", location);
			}
		}

		/// <summary>
		/// Same mapping as the reader overload, from a DataRowView. It checks the columns of the
		/// row's table instead of the reader schema, using the same column names in the same order.
		/// </summary>
		public virtual  void SetValues(DataRowView row)
		{
			string location = "";
			try
			{
				location = "Getting CustomAttributeInstanceHistoryId  from the row";
				if (row.Row.Table.Columns.Contains("CustomAttributeInstanceHistoryId"))
					customAttributeInstanceHistoryId = SqlAccessor.GetIntValue(row, "CustomAttributeInstanceHistoryId");
				
					location = "Getting AccountId from the row";
				if (row.Row.Table.Columns.Contains("AccountId"))
					accountId = SqlAccessor.GetIntValue(row, "AccountId");
				
					location = "Getting CustomAttributeId from the row";
				if (row.Row.Table.Columns.Contains("CustomAttributeId"))
					customAttributeId = SqlAccessor.GetIntValue(row, "CustomAttributeId");
				
					location = "Getting AnnualBalanceBonus from the row";
				if (row.Row.Table.Columns.Contains("AnnualBalanceBonus"))
					annualBalanceBonus = SqlAccessor.GetDecimalValue(row, "AnnualBalanceBonus");
				
					location = "Getting LoginUser from the row";
				if (row.Row.Table.Columns.Contains("LoginUser"))
					loginUser = SqlAccessor.GetStringValue(row, "LoginUser");
				
					location = "Getting CreateDt from the row";
				if (row.Row.Table.Columns.Contains("CreateDt"))
					createDt = SqlAccessor.GetDateTimeValue(row, "CreateDt");
				
					location = "Getting EffectiveDt from the row";
				if (row.Row.Table.Columns.Contains("EffectiveDt"))
					effectiveDt = SqlAccessor.GetDateTimeValue(row, "EffectiveDt");
				
					location = "Getting BatchId from the row";
				if (row.Row.Table.Columns.Contains("BatchId"))
					batchId = SqlAccessor.GetIntValue(row, "BatchId");
				
					location = "Getting AnniversaryYear from the row";
				if (row.Row.Table.Columns.Contains("AnniversaryYear"))
					anniversaryYear = SqlAccessor.GetIntValue(row, "AnniversaryYear");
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
		}
		/// <summary>
		/// Sets a row filter on the schema table's default view that matches the column name, then
		/// reports whether any schema row passes the filter. The schema table has one row per
		/// result column, so a count above zero means the column is in the result set. SetValues
		/// calls this once per field, nine times in all.
		/// </summary>
		private bool ColumnExists(SqlDataReader reader, string columnName)
		{
			reader.GetSchemaTable().DefaultView.RowFilter = "ColumnName= '" + columnName + "'";
			return (reader.GetSchemaTable().DefaultView.Count > 0);
		}

				
        /// <summary>
        /// Indicates wheter or not the object has been loaded.
        /// </summary>
		public bool Loaded{ get { if (customAttributeInstanceHistoryId > 0) { return true; } else { return false; } } }

		#endregion
	}
}
