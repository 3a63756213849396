/*
 * Holds one transaction's date, point type, transaction type, amount, record ID and comment,
 * filled from a data row. Two SetValues overloads read the same columns, named by the shared
 * constants, either from a SqlDataReader on its current row or from a DataRowView. Each value is
 * converted through SqlAccessor's typed getters. Each step records its location, so a failure is
 * wrapped with the column being read.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary> 	
	/// A class representation of a vault transaction from the database.
	/// </summary>
	public class VaultTransaction : Toolkit.VaultObjectBase
	{
		#region members
		/// <summary>
		/// Column names shared by both SetValues overloads, so a change here applies to reader and
		/// row loading alike.
		/// </summary>
		private const string TRANSACTIONDATEFIELD	="TransactionDt";
		private const string POINTTYPEFIELD		="PointType";
		private const string TRANSACTIONTYPEFIELD	="TransactionType";
		private const string AMOUNTFIELD			="Amount";
		private const string RECORDIDFIELD		="RecordID";
		private const string COMMENTFIELD			="Comment";

		protected DateTime transactionDate;
		protected string pointType;
		protected string transactionType;
		/// <summary>
		/// decimal keeps the amount free of binary rounding, and VaultTransactions compares it
		/// numerically when sorting.
		/// </summary>
		protected decimal amount;		
		protected int recordID;	
		protected string comment;		
		#endregion members
		
		#region constructors
		public VaultTransaction(): base()
		{
		}//constructor...
		#endregion constructors
		
		#region interface
		public virtual DateTime TransactionDate
		{
			get { return this.transactionDate; }
			set { this.transactionDate = value; }
		}

		public virtual string PointType
		{
			get { return this.pointType; }
			set { this.pointType = value; }
		}
		
		public virtual string TransactionType
		{
			get { return this.transactionType; }
			set { this.transactionType = value; }
		}
		
		public virtual decimal Amount
		{
			get { return this.amount; }
			set { this.amount = value; }
		}
		
		public virtual int RecordID
		{
			get { return this.recordID; }
			set { this.recordID = value; }
		}

		public virtual string Comment
		{
			get { return this.comment; }
			set { this.comment = value; }
		}
		#endregion interface
		
		#region methods
		/// <summary>
		/// Reads the row the reader is currently on, so the caller must first advance it with Read,
		/// as VaultTransactions.LoadByAccount does; each of the six columns is read by name.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			string location = "";

			try
			{
				location = "Getting TransactionDate from the reader";
				this.transactionDate	=SqlAccessor.GetDateTimeValue(reader,	TRANSACTIONDATEFIELD);

				location = "Getting Point Type from the reader";
				this.pointType			=SqlAccessor.GetStringValue(reader,		POINTTYPEFIELD);

				location = "Getting Transaction Type from the reader";
				this.transactionType	=SqlAccessor.GetStringValue(reader,		TRANSACTIONTYPEFIELD);

				location = "Getting Amount from the reader";
				this.amount				=SqlAccessor.GetDecimalValue(reader,	AMOUNTFIELD);

				location = "Getting record ID from the reader";
				this.recordID			=SqlAccessor.GetIntValue(reader,		RECORDIDFIELD);

				location = "Getting comment from the reader";
				this.comment			=SqlAccessor.GetStringValue(reader,		COMMENTFIELD);
			}
			catch (VaultException ex)
			{
				// An exception that is already a VaultException is handled and rethrown as it is,
				// so it is not wrapped a second time; any other exception is wrapped with the
				// location of the field being read.
				ex.Handle(ex, "");  						
				throw (ex);
			}//try...catch...
			catch (System.Exception ex)
			{
				throw new VaultException(ex,"",location,true,false);
			}//try...catch...
		}//Method SetValues

		/// <summary>
		/// Mirrors the reader overload field by field for data already held in a DataView; keep the
		/// two in step when adding a column.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string location = "";

			try
			{
				location = "Getting TransactionDate from the row";
				this.transactionDate = SqlAccessor.GetDateTimeValue(row, TRANSACTIONDATEFIELD);

				location = "Getting Point Type from the row";
				this.pointType = SqlAccessor.GetStringValue(row, POINTTYPEFIELD);

				location = "Getting Transaction Type from the row";
				this.transactionType = SqlAccessor.GetStringValue(row, TRANSACTIONTYPEFIELD);

				location = "Getting Amount from the row";
				this.amount = SqlAccessor.GetDecimalValue(row, AMOUNTFIELD);

				location = "Getting record ID from the row";
				this.recordID = SqlAccessor.GetIntValue(row, RECORDIDFIELD);

				location = "Getting Comment from the row";
				this.comment = SqlAccessor.GetStringValue(row, COMMENTFIELD);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");  						
				throw (ex);
			}//try...catch...
			catch (System.Exception ex)
			{
				throw new VaultException(ex,"",location,true,false);
			}//try...catch...
		}//Method SetValues
		#endregion methods
	}//VaultTransaction...
}//namespace
