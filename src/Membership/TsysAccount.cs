/*
 * Holds one account row and fills itself from either a live SqlDataReader or a DataRowView. Both
 * SetValues overloads copy only the columns present in the source, so an absent column keeps
 * whatever its field held before, which on a new object is the initial default. Loading and saving
 * on its own are not supported; TsysAccounts creates instances through the factory and fills them
 * row by row. Loaded reports true once a positive TsysAccountId has been read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class TsysAccount : VaultObjectBase, iVaultDataObject
    {
        #region Variables
        
        /// <summary>
        /// Int64, read with GetLongValue; Loaded tests this field for a value above 0.
        /// </summary>
        protected Int64 tsysAccountId = 0;
        protected int accountId = 0;
        /// <summary>
        /// StatementDt and PreviousStatementDt are plain ints, read with GetIntValue and compared
        /// numerically when sorting.
        /// </summary>
        protected int statementDt = 0;
        protected int previousStatementDt = 0;
        protected string status = "";
        protected int cardProductTypeId = 0;
        protected string cardProductType = "";
        protected decimal earningsAmount = 0;
        /// <summary>
        /// Stays DateTime.MinValue when no OpenDt column is read.
        /// </summary>
        protected DateTime openDt = DateTime.MinValue;

        #endregion

        #region Properties

        public virtual DateTime OpenDt
        {
            get { return openDt; }
            set { openDt = value; }
        }
        
        public virtual Int64 TsysAccountId
        {
            get { return tsysAccountId; }
            set { tsysAccountId = value; }
        }

        public virtual int AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }

        public virtual int StatementDt
        {
            get { return statementDt; }
            set { statementDt = value; }
        }

        public virtual int PreviousStatementDt
        {
            get { return previousStatementDt; }
            set { previousStatementDt = value; }
        }

        public virtual string Status
        {
            get { return status; }
            set { status = value; }
        }

        public virtual int CardProductTypeId
        {
            get { return cardProductTypeId; }
            set { cardProductTypeId = value; }
        }

        public virtual string CardProductType
        {
            get { return cardProductType; }
            set { cardProductType = value; }
        }

        public virtual decimal EarningsAmount
        {
            get { return earningsAmount; }
            set { earningsAmount = value; }
        }

        #endregion Properties

        #region Constructors

        public TsysAccount()
        {

        }

        #endregion Constructors

        #region C#-1.1-to-C#-2.0-specific methods that must be supplied
        /// <summary>
        /// This object is filled only through SetValues; Load and both Save overloads throw
        /// NotSupportedException.
        /// </summary>
        public virtual void Load()
        {
            throw new NotSupportedException();
        }

        public virtual void Save()
        {
            throw new NotSupportedException();
        }

        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Called once per row by a collection's Fill while the reader sits on that row. Each
        /// column is tested with ColumnExists first, so a procedure that omits a column leaves that
        /// field unchanged. Methodname is updated before each read so a wrapped VaultException
        /// names the column being read when it failed.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string Methodname = "";

            //Reader Reading Starts here
            try
            {
                Methodname = "Getting TsysAccountId from the reader";
                if ( ColumnExists( reader, "TsysAccountId" ) )
                    tsysAccountId = SqlAccessor.GetLongValue(reader, "TsysAccountId");

                Methodname = "Getting AccountId from the reader";
                if ( ColumnExists( reader, "AccountId" ) )
                    accountId = SqlAccessor.GetIntValue(reader, "AccountId");

                Methodname = "Getting StatementDt from the reader";
                if ( ColumnExists( reader, "StatementDt" ) )
                    statementDt = SqlAccessor.GetIntValue(reader, "StatementDt");

                Methodname = "Getting PreviousStatementDt from the reader";
                if ( ColumnExists( reader, "PreviousStatementDt" ) )
                    previousStatementDt = SqlAccessor.GetIntValue(reader, "PreviousStatementDt");

                Methodname = "Getting Status from the reader";
                if ( ColumnExists( reader, "Status" ) )
                    status = SqlAccessor.GetStringValue(reader, "Status");

                Methodname = "Getting CardProductTypeId from the reader";
                if ( ColumnExists( reader, "CardProductTypeId" ) )
                    cardProductTypeId = SqlAccessor.GetIntValue(reader, "CardProductTypeId");

                Methodname = "Getting CardProductType from the reader";
                if ( ColumnExists( reader, "CardProductType" ) )
                    cardProductType = SqlAccessor.GetStringValue(reader, "CardProductType");

                Methodname = "Getting EarningsAmount from the reader";
                if ( ColumnExists( reader, "EarningsAmount" ) )
                    earningsAmount = SqlAccessor.GetDecimalValue(reader, "EarningsAmount");

                Methodname = "Getting Date Opened from the reader";
                if ( ColumnExists( reader, "OpenDt" ) )
                    openDt = SqlAccessor.GetDateTimeValue(reader, "OpenDt");
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
            //Reader Reading Ends here
        }

        /// <summary>
        /// Same mapping as the reader overload, with presence tested against the row's DataTable
        /// columns. The two overloads must change together to keep column names and value types
        /// matching.
        /// </summary>
        public virtual void SetValues(DataRowView row)
        {
            string Methodname = "";

            //Reader Reading Starts here
            try
            {
                Methodname = "Getting TsysAccountId from the row";
                if ( row.Row.Table.Columns.Contains( "TsysAccountId" ) )
                    tsysAccountId = SqlAccessor.GetLongValue(row, "TsysAccountId");

                Methodname = "Getting AccountId from the row";
                if ( row.Row.Table.Columns.Contains( "AccountId" ) )
                    accountId = SqlAccessor.GetIntValue(row, "AccountId");

                Methodname = "Getting StatementDt from the row";
                if ( row.Row.Table.Columns.Contains( "StatementDt" ) )
                    statementDt = SqlAccessor.GetIntValue(row, "StatementDt");

                Methodname = "Getting PreviousStatementDt from the row";
                if ( row.Row.Table.Columns.Contains( "PreviousStatementDt" ) )
                    previousStatementDt = SqlAccessor.GetIntValue(row, "PreviousStatementDt");

                Methodname = "Getting Status from the row";
                if ( row.Row.Table.Columns.Contains( "Status" ) )
                    status = SqlAccessor.GetStringValue(row, "Status");

                Methodname = "Getting CardProductTypeId from the row";
                if ( row.Row.Table.Columns.Contains( "CardProductTypeId" ) )
                    cardProductTypeId = SqlAccessor.GetIntValue(row, "CardProductTypeId");

                Methodname = "Getting CardProductType from the row";
                if ( row.Row.Table.Columns.Contains( "CardProductType" ) )
                    cardProductType = SqlAccessor.GetStringValue(row, "CardProductType");

                Methodname = "Getting EarningsAmount from the row";
                if ( row.Row.Table.Columns.Contains( "EarningsAmount" ) )
                    earningsAmount = SqlAccessor.GetDecimalValue(row, "EarningsAmount");

                Methodname = "Getting Date Opened from the row";
                if ( row.Row.Table.Columns.Contains( "OpenDt" ) )
                    openDt = SqlAccessor.GetDateTimeValue(row, "OpenDt");
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw vex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
            //Reader Reading Ends here
        }

        #endregion

        /// <summary>
        /// Sets a RowFilter on the schema table's DefaultView matching ColumnName and counts the
        /// rows that pass; a count above 0 means the column is in the result. The filter set
        /// through the first GetSchemaTable call is read through the second, so both calls must
        /// return the same table. SetValues makes nine of these calls for every row.
        /// </summary>
        private bool ColumnExists(SqlDataReader reader, string columnName)
        {
            reader.GetSchemaTable().DefaultView.RowFilter = "ColumnName= '" + columnName + "'";
            return (reader.GetSchemaTable().DefaultView.Count > 0);
        }

        #region Utility methods

        /// <summary>
        /// True only for a positive TsysAccountId; the default 0 or a negative id reads as not
        /// loaded.
        /// </summary>
        public bool Loaded
        {
            get
            {
                return (tsysAccountId > 0) ? true : false;
            }
        }

        #endregion Utility methods

        #region Messages

        /// <summary>
        /// Adds InvalidAccountID = 3001 to the inherited message numbers.
        /// </summary>
        public new class Messages : VaultCollectionBase.Messages
        {
            public const int InvalidAccountID = 3001;
        }

        #endregion Messages

    }
}
