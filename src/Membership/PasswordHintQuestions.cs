/*
 * Holds a list of PasswordHintQuestion objects loaded together from the database and sorts them by
 * question text. The constructor gets a filter from the factory and registers
 * GetPasswordHintQuestionListAll in its combinations. Load asks that filter for the procedure name
 * and parameters, adds the current program URN from the web session, runs the procedure, and
 * passes the reader to Fill, which builds one item per row through the factory. Loaded becomes
 * true only when at least one row arrives. Compare applies the collection's sort options in order,
 * and the inherited message fields report outcomes instead of exceptions.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    /// <summary>
    /// Summary description for PasswordHintQuestions.
    /// </summary>
    public class PasswordHintQuestions : VaultCollectionBase, iVaultDataCollection
    {
        #region filter options

        /// <summary>
        /// Filter option names start as a copy of the base class table, so entries added here do
        /// not change the base table.
        /// </summary>
        public class FilterOptions : VaultCollectionBase.FilterOptions
        {
            #region private static hashtable filterNames

            private static Hashtable names;
            static FilterOptions()
            {
                // Clone makes a shallow copy of the Hashtable. Keys and name strings are shared,
                // but adding or removing entries affects only this copy.
                names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
            }

            public static Hashtable Names
            {
                get { return names; }
            }

            #endregion

            #region GetName

            /// <summary>
            /// Returns the registered name for an option key, or an empty string when the key is
            /// not registered.
            /// </summary>
            public static string GetName(int option)
            {
                if (names.ContainsKey(option))
                {
                    return (string)names[option];
                }
                return "";
            }

            #endregion
        }

        #endregion filter options

        #region sort options

        /// <summary>
        /// Values that Compare uses; the enum has no member with value zero.
        /// </summary>
        public enum SortOptions
        {
            QuestionAsc = 1,
			QuestionDesc = 2,
        }

        #endregion sort options

        #region Protected Members

        /// <summary>
        /// Created once per collection by the constructor and reused by every Load.
        /// </summary>
        protected VaultFilter filter;

        #endregion Protected Members

        #region Protected Stored Procedures

        protected virtual string SP_GETPASSWORDHINTQUESTIONALL
        {
            get { return "GetPasswordHintQuestionListAll"; }
        }

        #endregion Protected Stored Procedures

        #region Public Properties

        public PasswordHintQuestion this[int index]
        {
            // Casts the stored entry, so any entry of another type in List would throw
            // InvalidCastException here.
            get { return (PasswordHintQuestion)List[index]; }
        }

        public virtual VaultFilter Filter
        {
            get { return filter; }
        }

        /// <summary>
        /// Reflects only the last Load. It is false during loading, after an error, or when no rows
        /// matched.
        /// </summary>
        public virtual bool Loaded
        {
            get { return loaded; }
        }

        #endregion Public Properties

        #region Properties

        protected bool loaded = false;

        #endregion Properties

        #region Constructors
        public PasswordHintQuestions()
        {
            // The filter must exist before the two builders run, because BuildFilterCombinations
            // works on it.
            filter = Factory.CurrentFactory.CreatePasswordHintQuestionsFilter();
            BuildFilterParameters();
            BuildFilterCombinations();
        }

		#endregion Constructors
        
		#region Protected Methods

		/// <summary>
		/// No extra filter parameters are defined here; the method is virtual, so overrides can add
		/// them.
		/// </summary>
		protected virtual void BuildFilterParameters()
        {
        }

        protected virtual void BuildFilterCombinations()
        {
            // Registers the list-all procedure with value 0 in the filter's combinations. Load
            // takes the procedure name to run from the filter.
            filter.Combinations.Add(SP_GETPASSWORDHINTQUESTIONALL, 0);
 
        }
        
        /// <summary>
        /// Reads every remaining row and creates each item through the factory, so a replaced
        /// factory can supply a derived type; each item is appended with Add. If an item reports a
        /// nonzero message number after SetValues, its message is copied to the collection with
        /// number 1000 and filling stops. Items added before that point stay in the list.
        /// </summary>
        protected virtual void Fill(SqlDataReader reader)
        {
            string methodName = "";
            PasswordHintQuestion passwordHintQuestion = null;
            try
            {
                methodName = "Filling PasswordHintQuestion objects.";
                while (reader.Read())
                {
                    methodName = "Creating PasswordHintQuestion.";
                    passwordHintQuestion = Factory.CurrentFactory.CreatePasswordHintQuestion();

                    methodName = "Setting values for new PasswordHintQuestion.";
                    passwordHintQuestion.SetValues(reader);
                    if (passwordHintQuestion.MessageNumber != 0)
                    {
                        messageNumber = 1000;
                        messageText = passwordHintQuestion.MessageText;
                        messageCode = passwordHintQuestion.MessageCode;
                        messageParams = passwordHintQuestion.MessageParams;
                        return;
                    }

                    methodName = "Adding PasswordHintQuestion to collection.";
                    Add(passwordHintQuestion);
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
                passwordHintQuestion = null;
            }
        }
        #endregion Protected Methods

        #region Public Methods
        
        #region Getters

                
        /// <summary>
        /// Searches only the items already in memory, with no database call. It returns the first
        /// item with a matching id, or null when none matches, so later duplicates are never
        /// returned.
        /// </summary>
        public virtual PasswordHintQuestion FindById(int passwordHintQuestionID)
        {
            string methodName = "Searching for PasswordHintQuestion by passwordHintQuestionID.";
            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();
            
                foreach (PasswordHintQuestion passwordHintQuestion in this)
                {
					if (passwordHintQuestion.PasswordHintQuestionID == passwordHintQuestionID)
						return passwordHintQuestion;
				}
				return null;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
        }
        #endregion Getters

        #region Load/Save
        /// <summary>
        /// Clears the items and message state, then fills the collection from the database. Three
        /// outcomes are reported through the message fields rather than exceptions: a filter error
        /// gives 1000, an item error during Fill gives 1000, and an empty result gives 1010.
        /// </summary>
        public virtual void Load()
        {
            SqlAccessor sql = null;
            SqlDataReader reader = null;
            ArrayList parms = null;
            string methodName = "";

            try
            {
                // Reset before anything else, so a failed load never leaves Loaded true from an
                // earlier call.
                loaded = false;
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();
                // Clear empties the inherited list, so repeated loads do not append the same rows
                // again.
                Clear();

                methodName = "Creating object instance";
                parms = new ArrayList();

                // Get SP for filter
                string spName = filter.GetProcedureParameters(ref parms);

                // Needs an HTTP context whose session holds CurrentProgramUrn. The value is sent
                // as @ProgramUrn, VarChar with size 256.
                string currentProgram = System.Web.HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
                parms.Add(new Parameter("@ProgramUrn", DataTypes.VarChar, ParamDirections.Input, currentProgram, 256));

                // A filter error stops the load before any database call, and the filter's message
                // is copied under number 1000.
                if(filter.MessageNumber != 0)
                {
                    messageNumber = 1000;
                    messageText = filter.MessageText;
                    messageCode = filter.MessageCode;
                    messageParams = filter.MessageParams;
                    return;
                }

                // Execute SP
                sql = new SqlAccessor(ConnectionStringKey);

                methodName = "Getting the data reader for the current filter.";
                reader = sql.RunSPReturnDataReader(spName, ref parms);
                
                methodName = "Fill the collection from the reader.";
                Fill(reader);

                // A nonzero number here means Fill stopped on an item error. That message is kept
                // and Loaded stays false.
                if (messageNumber != 0)
                {
                    return;
                }

                methodName = "Checking the item count of the collection to determine if the collection is loaded.";
                // An empty result is not an exception: it sets message 1010 and leaves Loaded
                // false.
                if (List.Count == 0)
                {
                    messageNumber = 1010;
                    messageText = "No PasswordHintQuestions match the current selection.";
                    messageCode = "Business.Membership.PasswordHintQuestions.Load.PasswordHintQuestionsNotFound";
                }
                else
                {
                    loaded = true;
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
                // Closed in finally so the reader is released on every path. It stays null when
                // the filter check returned early.
                if (reader != null)
                {
                    reader.Close();
                }
                reader = null;
            }
        }
        
        #endregion Load/Save

        #region New methods

        /// <summary>
        /// Clears message state on every add, so when Fill calls it for each row the collection's
        /// messages are reset as it goes. Returns the index that List.Add reports.
        /// </summary>
        public virtual int Add(PasswordHintQuestion passwordHintQuestion)
        {
            string methodName = "";
            try
            {
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                methodName = "Adding PasswordHintQuestion object to collection";
                return List.Add(passwordHintQuestion);
            }
            catch(Exception e)
            {
                throw new VaultException(e, "", methodName);
            }
        }

        /// <summary>
        /// Saving is not supported for the collection. Message state is reset, then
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

        #endregion New methods
	
        /// <summary>
        /// Compares two PasswordHintQuestion items by each sort option in turn and stops at the
        /// first one that tells them apart, so later options only break ties. QuestionAsc compares
        /// x's question to y's and QuestionDesc swaps them. For example, "Apple" against "Berry"
        /// gives a negative result ascending and a positive one descending. Option values not
        /// handled in the switch leave the result unchanged, and items that are equal on every
        /// option return 0.
        /// </summary>
        public override int Compare(Object x, Object y)
        {

            string methodName = "";
            int returnValue = 0;

            try
            {

                methodName = "Looping through sort options";
                foreach (SortOptions sortOption in sortOptions)
                {
                    switch (sortOption)
                    {

                            
                        case SortOptions.QuestionAsc:

                            // string.CompareTo uses a culture-sensitive comparison. A null
                            // Question on the left side throws, and the catch wraps that in a
                            // VaultException.
                            returnValue = ((PasswordHintQuestion)x).Question.CompareTo(((PasswordHintQuestion)y).Question);

                            break;

                        case SortOptions.QuestionDesc:
                                        
                            returnValue = ((PasswordHintQuestion)y).Question.CompareTo(((PasswordHintQuestion)x).Question);

                            break;
                    }

                    if (returnValue != 0)
                    {
                        break;
                    }
                }

                return returnValue;

            }
            catch (Exception e)
            {

                throw new VaultException(e, "", methodName);
            }

        }
		

        #endregion Public Methods
    }
}
