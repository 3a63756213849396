/*
 * Holds a point bank account record with its account, product, project and participant fields, and
 * creates new accounts in the database. SetValues copies the current reader row into the fields.
 * Save builds input parameters from the account number, CustomerID, ClientProductID and CreatedBy,
 * runs SaveNewPointBankAccount, and stores the returned number as the id, which also makes Loaded
 * true. Loading by id, the DataRowView overload and the transactional Save throw
 * NotSupportedException. Outcomes are reported through the inherited message fields.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class PointBankAccount : VaultObjectBase, iVaultDataObject
    {
        /// <summary>
        /// Zero until a row is read or Save returns a new id. Loaded tests for a positive value.
        /// </summary>
        private int pointBankAccountID;
        private string accountNumber;
        private int clientProductID;
        private string productNumber;
        private string subClientNumber;
        private string productName;
        private bool primaryFl;
        private string subprojectNumber;
        private string projectNumber;
        private string participantNumber;

        #region Public Properties

        public virtual int PointBankAccountID
        {
            get { return pointBankAccountID; }
            set { pointBankAccountID = value; }

        }

        public virtual string AccountNumber
        {
            get { return accountNumber; }
            set { accountNumber = value; }
        }

        public virtual int ClientProductID
        {
            get { return clientProductID; }
            set { clientProductID = value; }
        }

        public virtual string ProductNumber
        {
            get { return productNumber; }
            set { productNumber = value; }
        }

        public virtual string SubClientNumber
        {
            get { return subClientNumber; }
            set { subClientNumber = value; }
        }

        public virtual string ProductName
        {
            get { return productName; }
            set { productName = value; }
        }

        public virtual bool PrimaryFl
        {
            get { return primaryFl; }
            set { primaryFl = value; }
        }

        public virtual string ProjectNumber
        {
            get { return projectNumber; }
            set { projectNumber = value; }
        }

        public virtual string SubProjectNumber
        {
            get { return subprojectNumber; }
            set { subprojectNumber = value; }
        }

        public virtual string ParticipantNumber
        {
            get { return participantNumber; }
            set { participantNumber = value; }
        }
        /// <summary>
        /// SetValues does not fill these properties. Save sends only CustomerID and CreatedBy from
        /// them.
        /// </summary>
        public int CustomerID { get; set; }
        
        public String CreatedBy { get; set; }
        
        public DateTime CreatedDate { get; set; }
        
        public String ModifiedBy { get; set; }
        
        public DateTime ModifiedDate { get; set; }
        #endregion

        /// <summary>
        /// Any positive id counts as loaded, including one set through the property without a read.
        /// Zero or a negative id means not loaded.
        /// </summary>
        public bool Loaded
        {
            get 
            {
                if (pointBankAccountID > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Schema-qualified procedure name passed to SqlAccessor by Save.
        /// </summary>
        protected virtual string SP_SAVENEWPOINTBANKACCOUNT
        {
            get { return "[LoyaltyHQ].[SaveNewPointBankAccount]"; }
        }


        /// <summary>
        /// Copies the current row of a reader that has already been advanced into the fields.
        /// CustomerID and the audit properties keep their earlier values.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string methodName = "";
            try
            {
                methodName = "Getting PointBankAccountID from the reader";
                pointBankAccountID = SqlAccessor.GetIntValue(reader, "PointBankAccountID");

                methodName = "Getting AccountNumber from the reader";
                accountNumber = SqlAccessor.GetStringValue(reader, "AccountNumber");

                methodName = "Getting ProductNumber from the reader";
                productNumber = SqlAccessor.GetStringValue(reader, "ProductNumber");

                methodName = "Getting SubClientNumber from the reader";
                subClientNumber = SqlAccessor.GetStringValue(reader, "SubClientNumber");

                methodName = "Getting ClientProductID from the reader";
                clientProductID = SqlAccessor.GetIntValue(reader, "ClientProductID");


                methodName = "Getting Productname from the reader";
                productName = SqlAccessor.GetStringValue(reader, "ProductName");

                methodName = "Getting PrimaryFl from the reader";
                primaryFl = SqlAccessor.GetBoolValue(reader, "PrimaryFl");

                projectNumber = SqlAccessor.GetStringValue(reader, "ProjectNumber");

                subprojectNumber = SqlAccessor.GetStringValue(reader, "SubProjectNumber");

                participantNumber = SqlAccessor.GetStringValue(reader, "ParticipantNumber");
            }
            catch (VaultException ve)
            {
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
        }

        /// <summary>
        /// Inserts through the save-new procedure only, so an object that already has an id still
        /// sends the same insert parameters. On success the message number stays 0, and the text
        /// and code report the new id, which is also stored under #m#PointBankAccountId#m#.
        /// </summary>
        public virtual void Save()
        {
            string methodName = "";
            SqlAccessor sqlAccessor = null;
            ArrayList parameters = null;

            // Message state is reset before the try, so it is already cleared when an exception
            // reaches the caller.
            messageNumber = 0;
            messageText = "";
            messageCode = "";
            messageParams.Clear();
            try
            {
                methodName = "Creating instances of objects";

                sqlAccessor = new SqlAccessor(ConnectionStringKey);

                parameters = new ArrayList();
                methodName = "Building save parameters.";
                BuildSaveNewParameters(ref parameters);

                methodName = "Creating Account Record within a transaction";

                // RunSPReturnNumber runs the procedure and returns the value it gets for
                // @PointBankAccountID. That value replaces this object's id.
                pointBankAccountID = sqlAccessor.RunSPReturnNumber(SP_SAVENEWPOINTBANKACCOUNT, "@PointBankAccountID", ref parameters);
                if (messageNumber != 0)
                { 
                    return;
                }

                messageNumber = 0;
                messageText = "Point Bank Account Record: " + pointBankAccountID.ToString() + " was inserted successfully.";
                messageCode = "Business.Membership.Account.SaveNew.AccountInsertSuccessful";
                messageParams.Add("#m#PointBankAccountId#m#", pointBankAccountID);
                
            }
            catch (VaultException ve)
            {
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
            finally
            {
                parameters = null;
                sqlAccessor = null;
            }
        }

        /// <summary>
        /// Sizes are VarChar 50 for the account number and CreatedBy, and Int 4 for the two ids.
        /// Null strings are passed as they are rather than converted to DBNull, unlike the hint
        /// question builder.
        /// </summary>
        private void BuildSaveNewParameters(ref ArrayList parameters)
        {
            string methodName = "";
            try
            {
                parameters.Add(new Parameter("@AccountNumber", DataTypes.VarChar, ParamDirections.Input, accountNumber, 50));
                parameters.Add(new Parameter("@CustomerID", DataTypes.Int, ParamDirections.Input, CustomerID, 4));
                parameters.Add(new Parameter("@ClientProductID", DataTypes.Int, ParamDirections.Input, clientProductID, 4));
                parameters.Add(new Parameter("@CreatedBy", DataTypes.VarChar, ParamDirections.Input, CreatedBy, 50));
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
        }

        /// <summary>
        /// Transactional save is not supported.
        /// </summary>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            throw new NotSupportedException();
        }

        #region iVaultDataObject Members


        /// <summary>
        /// Not supported; only the reader overload fills values.
        /// </summary>
        public virtual void SetValues(DataRowView reader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loading a single account by id is not supported.
        /// </summary>
        public virtual void Load()
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
