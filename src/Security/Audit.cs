using System;
using System.Collections;
using System.Data.SqlClient;
using System.Web;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
    /// <summary>
    /// This class accesses and logs security.
    /// </summary>
    public class Audit : VaultObjectBase
    {
        #region Enumerations.

        public enum AccessTypes
        {
            Customer,
            SystemUser
        };

        #endregion

        #region Constructors.

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Audit()
        {

        }

        #endregion

        #region Insert access history methods.

        /// <summary>
        /// Inserts an access history record into the database.
        /// </summary>
        /// <param name="comment">the comment to log.</param>
        /// <param name="success">whether the access succeeded.</param>
        /// <param name="userName">the user name used/attempted</param>
        /// <param name="password">the password used/attempted</param>
        /// <param name="type">the type of accessor (user/customer) - enum</param>
        /// <param name="accessorId">the id of the accessor that connected.</param>
        /// <param name="sourceCode">the source code of the access.</param>
        /// <returns>the ID of the record inserted.</returns>
        public static int InsertAccessHistory(string comment, bool success, string userName, string password, AccessTypes type, int accessorId, string sourceCode)
        {
            // call the overloaded method to actually save.
            try
            {
                // Shorthand for the overload below with an empty connection string key. Exceptions
                // from that overload propagate from here.
                return InsertAccessHistory(comment, success, userName, password, type, accessorId, sourceCode, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts an access history record into the database with the specified connection string key passed in. This allows
        /// connections to multiple databases with the same vault table structure.
        /// </summary>
        /// <param name="comment">the comment to log.</param>
        /// <param name="success">whether the access succeeded.</param>
        /// <param name="userName">the user name used/attempted</param>
        /// <param name="password">the password used/attempted</param>
        /// <param name="type">the type of accessor to log.</param>
        /// <param name="accessorId">the id of the accessor that connected.</param>
        /// <param name="sourceCode">the source code of the access.</param>
        /// <param name="connectionStringKey">the key of the connection string to use, blank is the base connection string.</param>
        /// <returns>the ID of the record inserted.</returns>
        public static int InsertAccessHistory(string comment, bool success, string userName, string password, AccessTypes type, int accessorId, string sourceCode, string connectionStringKey)
        {
            // Created outside the try, so a failure while constructing the accessor escapes
            // unwrapped rather than as a VaultException.
            SqlAccessor sqlAccess = new SqlAccessor(connectionStringKey);
            ArrayList parameters = new ArrayList();
            string curActivity = "";

            try
            {
                // Build up parameters sent to the stored proc
                curActivity = "Building Parameter list";
                // Every parameter is built before the procedure runs, so a failure while building
                // stops here with nothing written.
                BuildParametersAccessHistory(ref parameters, comment, success, userName, password, type, accessorId, sourceCode);

                // Run the parameters through the save new stored procedure.
                curActivity = "Inserting Access History";
                // Returns the number read back through @AccessHistoryID. The builder does not add
                // that parameter itself.
                return sqlAccess.RunSPReturnNumber("SaveNewAccessHistory", "@AccessHistoryID", ref parameters);
            }
            catch (VaultException vEx)
            {
                // if this error is generated from us -rehandle it and rethrow it.
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", curActivity, true, true);
            }
            finally
            {
                // clean up
                sqlAccess = null;
                parameters = null;
            }
        }

        /// <summary>
        /// Inserts an access history record into the database using the connection and transactions passed in.
        /// </summary>
        /// <param name="conn">the connection to use.</param>
        /// <param name="trans">the transaction to use.</param>
        /// <param name="comment">the comment to log.</param>
        /// <param name="success">whether the access succeeded.</param>
        /// <param name="userName">the user name used/attempted</param>
        /// <param name="password">the password used/attempted</param>
        /// <param name="type">the type of accessor to log.</param>
        /// <param name="accessorId">the id of the accessor that connected.</param>
        /// <param name="sourceCode">the source code of the access.</param>
        /// <returns>the ID of the record inserted.</returns>
        public static int InsertAccessHistory(ref SqlConnection conn, ref SqlTransaction trans, string comment, bool success, string userName, string password, AccessTypes type, int accessorId, string sourceCode)
        {
            // call the overloaded method to actually save.
            try
            {
                // Shorthand for the transactional overload below with an empty connection string
                // key.
                return InsertAccessHistory(ref conn, ref trans, comment, success, userName, password, type, accessorId, sourceCode, "");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts an access history record into the database using the connection and transactions passed in with the specified connection string
        /// key passed in. 
        /// </summary>
        /// <param name="conn">the connection to use.</param>
        /// <param name="trans">the transaction to use.</param>
        /// <param name="comment">the comment to log.</param>
        /// <param name="success">whether the access succeeded.</param>
        /// <param name="userName">the user name used/attempted</param>
        /// <param name="password">the password used/attempted</param>
        /// <param name="type">the type of accessor to log.</param>
        /// <param name="accessorId">the id of the accessor that connected.</param>
        /// <param name="sourceCode">the source code of the access.</param>
        /// <param name="connectionStringKey">the key of the connection string to use, blank is the base connection string.</param>
        /// <returns>the ID of the record inserted.</returns>
        public static int InsertAccessHistory(ref SqlConnection conn, ref SqlTransaction trans, string comment, bool success, string userName, string password, AccessTypes type, int accessorId, string sourceCode, string connectionStringKey)
        {
            // Created outside the try, as in the non-transactional overload, so a construction
            // failure escapes unwrapped.
            SqlAccessor sqlAccess = new SqlAccessor(connectionStringKey);
            ArrayList parameters = new ArrayList();
            string curActivity = "";

            try
            {
                // Build up parameters sent to the stored proc
                curActivity = "Building Parameter list";
                BuildParametersAccessHistory(ref parameters, comment, success, userName, password, type, accessorId, sourceCode);

                // Run the parameters through the save new stored procedure.
                curActivity = "Inserting Access History";
                // Runs on the caller's connection and transaction, so the history row is kept or
                // rolled back together with the caller's work.
                return sqlAccess.RunSPReturnNumber("SaveNewAccessHistory", "@AccessHistoryID", ref parameters, ref conn, ref trans);
            }
            catch (VaultException vEx)
            {
                // if this error is generated from us -rehandle it and rethrow it.
                vEx.Handle(vEx, "");
                throw vEx;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", curActivity, true, true);
            }
            finally
            {
                // clean up
                sqlAccess = null;
                parameters = null;
            }
        }

        /// <summary>
        /// Both insert paths share this builder, so rows written with and without a caller
        /// transaction carry the same parameters.
        /// </summary>
        protected static void BuildParametersAccessHistory(ref ArrayList parameters, string comment, bool success, string userName, string password, AccessTypes type, int accessorId, string sourceCode)
        {
            string curActivity = "";

            try
            {
                // Local constants.
                SqlAccessor.ParamDirections dirInput = SqlAccessor.ParamDirections.Input;
                SqlAccessor.DataTypes varChar = SqlAccessor.DataTypes.VarChar;
                SqlAccessor.DataTypes intType = SqlAccessor.DataTypes.Int32;
                SqlAccessor.DataTypes boolType = SqlAccessor.DataTypes.SQLBit;
                SqlAccessor.DataTypes charType = SqlAccessor.DataTypes.Char;
                SqlAccessor.DataTypes dateType = SqlAccessor.DataTypes.DateTime;

                curActivity = "Adding parameters";
                // The access time comes from the application server's local clock at the moment
                // the parameters are built, not from the database's clock.
                parameters.Add(new SqlAccessor.Parameter("@AccessDt", dateType, dirInput, DateTime.Now, 8));
                // The declared sizes must agree with the procedure: user name 24 characters,
                // comment 255, and source code a single char. So sourceCode is expected to be one
                // character long.
                parameters.Add(new SqlAccessor.Parameter("@UserName", varChar, dirInput, userName, 24));
                // the attempted password is never written to the access history.
                parameters.Add(new SqlAccessor.Parameter("@Password", varChar, dirInput, string.Empty, 255));
                parameters.Add(new SqlAccessor.Parameter("@SuccessFl", boolType, dirInput, success, 1));
                parameters.Add(new SqlAccessor.Parameter("@Comment", varChar, dirInput, comment, 255));
                parameters.Add(new SqlAccessor.Parameter("@SourceCd", charType, dirInput, sourceCode, 1));

                // There is no default branch, so a type value other than Customer or SystemUser
                // adds neither @CustomerID nor @UserID.
                switch (type)
                {
                    // If we are logging a customer access -> set up the customer id and userid param.
                    case AccessTypes.Customer:
                        // Ids of zero or below are sent as NULL. For example, accessorId 0 and
                        // accessorId -1 both leave CustomerID empty.
                        if (accessorId > 0)
                            parameters.Add(new SqlAccessor.Parameter("@CustomerID", intType, dirInput, accessorId, 4));
                        else
                            parameters.Add(new SqlAccessor.Parameter("@CustomerID", intType, dirInput, System.DBNull.Value, 4));
                        parameters.Add(new SqlAccessor.Parameter("@UserID", intType, dirInput, System.DBNull.Value, 4));
                        break;

                    // If we are logging a user access -> set up the userid and customerid param.
                    case AccessTypes.SystemUser:
                        if (accessorId > 0)
                            parameters.Add(new SqlAccessor.Parameter("@UserID", intType, dirInput, accessorId, 4));
                        else
                            parameters.Add(new SqlAccessor.Parameter("@UserID", intType, dirInput, System.DBNull.Value, 4));
                        parameters.Add(new SqlAccessor.Parameter("@CustomerID", intType, dirInput, System.DBNull.Value, 4));
                        break;
                }
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", curActivity, true, false);
            }
        }
        #endregion
    }
}
