/*
 * Represents one password hint question, holding its id and question text, and reads it from the
 * database by id through the GetPasswordHintQuestion stored procedure. Load(int) stores the id and
 * calls Load(), which checks the id, runs the procedure and passes the first reader row to
 * SetValues. The two SetValues overloads also let other code fill an instance from a reader or a
 * DataRowView. Each public operation first resets the inherited message fields, and outcomes such
 * as an unspecified id or a missing record are reported there instead of as exceptions. The
 * protected save parameter builders are called only from each other here, and both Save overloads
 * throw NotSupportedException.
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
    /// <summary>
    /// Summary description for PasswordHintQuestion.
    /// </summary>
    public class PasswordHintQuestion : VaultObjectBase, iVaultDataObject
    {
        #region Protected Fields

        /// <summary>
        /// Column names that SetValues reads from a result row.
        /// </summary>
        protected const string PASSWORDHINTQUESTIONIDFIELD = "PasswordHintQuestionID";
        protected const string QUESTIONFIELD = "Question";

        /// <summary>
        /// Zero means no id. Loaded and IsValidPasswordHintQuestionID both test this value.
        /// </summary>
        protected int passwordHintQuestionId = 0;
        protected string question = "";

        #endregion Protected Fields

        #region Protected Parameters

        /// <summary>
        /// Stored procedure parameter names. Load sends the id parameter, and so does
        /// BuildParametersSaveExisting.
        /// </summary>
        protected const string PASSWORDHINTQUESTIONIDPARAM = "@PasswordHintQuestionID";
        protected const string QUESTIONPARAM = "@Question";

        #endregion Protected Parameters

        #region Protected Stored Procedures

        /// <summary>
        /// Virtual, so a derived type can point Load at a different procedure name.
        /// </summary>
        protected virtual string SP_GETPASSWORDHINTQUESTION
        {
            get { return "GetPasswordHintQuestion"; }
        }

        #endregion Protected Stored Procedures

        #region Public Properties

        /// <summary>
        /// Any nonzero id counts as loaded, including one set through the constructor or the setter
        /// before any database read. So this reflects the id, not whether Load found a record.
        /// </summary>
        public virtual bool Loaded
        {
            get { return (passwordHintQuestionId != 0); }
        }

        public virtual int PasswordHintQuestionID
        {
            get { return passwordHintQuestionId; }
            set { passwordHintQuestionId = value; }
        }

        public virtual string Question
        {
            get { return question; }
            set { question = value; }
        }

        #endregion Public Properties

        #region Constructors

        public PasswordHintQuestion() : base()
        {
        }

        /// <summary>
        /// Only stores the id. No database access happens until Load is called.
        /// </summary>
        public PasswordHintQuestion(int PasswordHintQuestionID) : this()
        {
            passwordHintQuestionId = PasswordHintQuestionID;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Adds the question parameter shared by new and existing saves, as VarChar with size 255.
        /// A null or empty question is sent as DBNull.Value, so both reach the database as NULL,
        /// while "What city?" is sent as text. Any failure is wrapped in a VaultException that
        /// carries the methodName step.
        /// </summary>
        protected virtual void BuildParametersSave(ref ArrayList parameters)
        {
            string methodName = "";
            try
            {
                methodName = "Adding parameter for field Question";
                if (question == null || question == string.Empty)
                {
                    parameters.Add(new Parameter(QUESTIONPARAM, DataTypes.VarChar, ParamDirections.Input, DBNull.Value, 255));
                }
                else
                {
                    parameters.Add(new Parameter(QUESTIONPARAM, DataTypes.VarChar, ParamDirections.Input, question, 255));
                }
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
        }

        /// <summary>
        /// A new record's parameters are just the shared question parameter; no id parameter is
        /// added.
        /// </summary>
        protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
        {
            string methodName = "";
            try
            {
                methodName = "Building new parameters for save new in PasswordHintQuestion.";
                BuildParametersSave(ref parameters);
            }
            catch (VaultException ve)
            {
                // A VaultException from the shared builder is handled and rethrown, so the general
                // catch below does not wrap it a second time.
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
        }


        /// <summary>
        /// An existing record is identified by the id parameter, Int with size 4. It is added
        /// before the shared question parameter.
        /// </summary>
        protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
        {
            string methodName = "";
            try
            {
                methodName = "Adding parameter for field PasswordHintQuestionID";
                parameters.Add(new Parameter(PASSWORDHINTQUESTIONIDPARAM, DataTypes.Int, ParamDirections.Input, passwordHintQuestionId, 4));

                methodName = "Building new parameters for save existing in PasswordHintQuestion.";
                BuildParametersSave(ref parameters);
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
        /// Rejects zero and negative ids, so -5 fails just like 0. On failure it sets message
        /// number 100 with its text and code and returns false rather than throwing, and callers
        /// read the message fields.
        /// </summary>
        protected virtual bool IsValidPasswordHintQuestionID()
        {
            string methodName = "";
            try
            {
                methodName = "Checking PasswordHintQuestionID";
                if (passwordHintQuestionId <= 0)
                {
                    messageNumber = 100;
                    messageText = "PasswordHintQuestionID not specified.";
                    messageCode = "Business.Membership.PasswordHintQuestion.IsValidPasswordHintQuestionID.PasswordHintQuestionIdNotSpecified"; 

                    return false;
                } 
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Copies the id and question columns from a DataRowView. It clears the message state first
        /// so an earlier error does not linger. methodName names the current column, so a wrapped
        /// exception says which read failed.
        /// </summary>
        public virtual void SetValues(DataRowView row)
        {
            string methodName = "";
            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                methodName = "Getting PasswordHintQuestionID from the dataset.";
                passwordHintQuestionId = SqlAccessor.GetIntValue(row, PASSWORDHINTQUESTIONIDFIELD);

                methodName = "Getting Question from the dataset.";
                question = SqlAccessor.GetStringValue(row, QUESTIONFIELD);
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
        /// Works like the DataRowView overload but reads the current row of an open reader. The
        /// caller must already have called Read, as Load and the collection's Fill do.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string methodName = "";
            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                methodName = "Getting PasswordHintQuestionID from the datareader.";
                passwordHintQuestionId = SqlAccessor.GetIntValue(reader, PASSWORDHINTQUESTIONIDFIELD);

                methodName = "Getting Question from the datareader.";
                question = SqlAccessor.GetStringValue(reader, QUESTIONFIELD);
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
        /// Stores the given id before calling Load(). The object keeps that id even when no record
        /// is found or the id is rejected.
        /// </summary>
        public virtual void Load(int passwordHintQuestionID)
        {
            string methodName = "";
            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                methodName = string.Format("Loading for PasswordHintQuestionID: {0}", passwordHintQuestionID);
                passwordHintQuestionId = passwordHintQuestionID;
                Load();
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
        /// Loads the record for the current id. If the id is zero or below, it returns early with
        /// message 100 left by the check, and no procedure runs. Otherwise only the first returned
        /// row is used. If no row comes back, it sets message 1000 with the id under
        /// #m#PasswordHintQuestionId#m#; the question keeps its earlier value and the id stays set.
        /// </summary>
        public virtual void Load()
        {
            string methodName = "";
            SqlAccessor sql = null;
            ArrayList parms = null;
            SqlDataReader reader = null;

            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                methodName = "Creating instances of objects";
                // ConnectionStringKey comes from the base class and selects the connection
                // SqlAccessor uses.
                sql = new SqlAccessor(ConnectionStringKey);
                parms = new ArrayList();

                methodName = "Loading PasswordHintQuestion record.";
                if (IsValidPasswordHintQuestionID())
                {
                    methodName = "Adding parameters for Load by PasswordHintQuestionID.";
                     parms.Add(new Parameter(PASSWORDHINTQUESTIONIDPARAM, DataTypes.Int, ParamDirections.Input, passwordHintQuestionId, 4));

                    methodName = string.Format("running stored procedure {0}", SP_GETPASSWORDHINTQUESTION);
                    reader = sql.RunSPReturnDataReader(SP_GETPASSWORDHINTQUESTION, ref parms);
                }
                else
                {
                    // The reader is still null on this path, so returning here keeps Read from
                    // being called on it.
                    return;
                }

                if (reader.Read())
                {
                    SetValues(reader);
                    // SetValues has already cleared the message number; it is set to zero again
                    // after the successful read.
                    messageNumber = 0;
                }
                else
                {
                    messageText = string.Format("PasswordHintQuestion '{0}' not found.", passwordHintQuestionId);
                    messageNumber = 1000;
                    messageCode = "Business.Membership.PasswordHintQuestion.Load.PasswordHintQuestionNotFound";
                    messageParams.Add("#m#PasswordHintQuestionId#m#", passwordHintQuestionId);
                }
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
                sql = null;
                parms = null;

                // Closing in finally covers the success, not-found and exception paths. The reader
                // stays null when the id check returned early, which is why it is tested first.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// Saving is not supported for this type. Message state is reset first, then
        /// NotSupportedException is thrown.
        /// </summary>
        public virtual void Save()
        {
            messageNumber = 0;
            messageText = "";
            messageCode = "";
            messageParams.Clear();

            throw new NotSupportedException();
        }

        /// <summary>
        /// The transactional overload throws NotSupportedException without touching message state.
        /// </summary>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            throw new NotSupportedException();
        }

        #endregion Public Methods
    }
}
