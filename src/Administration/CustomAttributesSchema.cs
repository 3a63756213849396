using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Threading;
using Obvifen.PRIVAVEX.DataAccess;
using System.Web;
using System.Web.Configuration;
using System.Web.Caching;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
    /// <summary>
    /// Contains all logic for the CustomAttributesSchema table
    /// </summary>
    public class CustomAttributesSchema : VaultObjectBase, iVaultDataObject
    {
        #region Stored Procedure declarations

        private const string SP_GetCustomAttributesSchemaByTableNameAndProgramUrn = "GetCustomAttributesSchemaByTableNameAndProgramUrn";

        private const string SP_SAVEEXISTING = "SaveExistingCustomAttributesSchema";
        private const string SP_SAVENEW = "SaveNewCustomAttributesSchema";

        /// <summary>
        /// Shared by all keys. It guards only the insertion of the placeholder, not the database
        /// load.
        /// </summary>
        private static readonly object lockObject = new Object();

        #endregion

        #region Private Class Fields

        private int id;
        private string schemaXml;
        private string tableCode;
        private string programUrn;

        #endregion

        #region Public Domain Properties

        /// <summary>
        /// Integer representing the primary ID value
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// XML string representing the table schema in the CustomAttributesSchema table.
        /// </summary>
        public string SchemaXml
        {
            get { return schemaXml; }
            set { schemaXml = value; }
        }

        /// <summary>
        /// TableCode representing the name of the table in the CustomAttributesSchema table
        /// </summary>
        public string TableCode
        {
            get { return tableCode; }
            set { tableCode = value; }
        }

        /// <summary>
        /// Program urn for the given schema
        /// </summary>
        public string ProgramUrn
        {
            get { return programUrn; }
            set { programUrn = value; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// SqlConnection class containing the SQL connection information. It will be passed in from
        /// a collection class.
        /// </summary>
        private SqlConnection sqlConnection;

        /// <summary>
        /// SqlTransaction class containing the SQL transaction information. It will be passed in from
        /// a collection class.
        /// </summary>
        private SqlTransaction sqlTransaction;

        private bool loaded;

        public bool Loaded
        {
            get { return loaded; }
            private set { loaded = value; }
        }
        #endregion

        /// <summary>
        /// ProgramUrn is not set here and stays null until values are loaded.
        /// </summary>
        public CustomAttributesSchema()
        {
            this.id = 0;
            this.schemaXml = string.Empty;
            this.tableCode = string.Empty;
            this.Loaded = false;
        }

        /// <summary>
        /// Loads any CustomAttributesSchema for the given key.
        /// </summary>
        /// <param name="tableCode">tableCode of CustomAttributesSchema to load.</param>
        /// <param name="programUrn">programUrn of CustomAttributesSchema to load.</param>
        public static CustomAttributesSchema Load(string tableCode, string programUrn)
        {
            string task = "";
            var cacheKey = string.Empty;

            try
            {
                task = "Getting cache key";
                // The key is the request host with its dots removed, followed by tableCode and
                // programUrn. For example, host a.b.c with table T and urn U gives "abcTU".
                cacheKey = GetCacheKey(tableCode, programUrn);

                // The loading runs in two phases. First, a placeholder string is stored under the
                // global lock. Then the load happens under a lock on that placeholder, so loads
                // for different keys do not wait on each other.
                if (HttpContext.Current.Cache[cacheKey] == null)
                {
                    var lockTaken = false;
                    try
                    {
                        //ensure only one thread adds the key
                        Monitor.Enter(lockObject, ref lockTaken);

                        // This is checked again inside the lock because another thread may have
                        // stored the placeholder or the loaded schema in the meantime.
                        if (HttpContext.Current.Cache[cacheKey] == null)
                        {
                            // The indexer stores the placeholder with no expiration. It stays
                            // until it is replaced below.
                            HttpContext.Current.Cache[cacheKey] = "customAttributesSchema" + cacheKey;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(lockObject);
                    }
                }

                //load this object in the cache if it is available
                if (HttpContext.Current.Cache[cacheKey].ToString() == "customAttributesSchema" + cacheKey)
                {
                    // Locks the placeholder string instance held in the cache, so threads asking
                    // for the same key wait here.
                    lock (HttpContext.Current.Cache[cacheKey])
                    {
                        // A thread that waited on the lock finds the schema already stored and
                        // skips a second database call.
                        if (HttpContext.Current.Cache[cacheKey].ToString() == "customAttributesSchema" + cacheKey)
                        {
                            task = "Getting custom attribute schema from database";

                            // If this throws, the placeholder stays in the cache and the next call
                            // retries the load.
                            var tempCustomAttributesSchema = LoadSchemaFromDatabase(tableCode, programUrn);

                            // The absolute expiry is GetCacheTime minutes away, with no sliding
                            // expiry. Low priority lets the cache evict the entry early under
                            // memory pressure. After that, the next call goes through the
                            // placeholder path again.
                            HttpContext.Current.Cache.Insert(cacheKey, tempCustomAttributesSchema, null,
                                                             DateTime.Now.AddMinutes(GetCacheTime()), TimeSpan.Zero,
                                                             CacheItemPriority.Low, null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", task, true, false);
            }
            // "as" yields null if the entry is missing or still holds the placeholder string.
            return (HttpContext.Current.Cache[cacheKey] as CustomAttributesSchema);
        }

        private static CustomAttributesSchema LoadSchemaFromDatabase(string tableCode, string programUrn)
        {
            string task = "";
            var customAttributesSchema = new CustomAttributesSchema();
            SqlDataReader reader = null;
            
            try
            {
                // Null or empty keys are rejected before any database call. They take the
                // VaultException path below.
                if (string.IsNullOrEmpty(tableCode)) throw new VaultException("The value of TableCode must contain a value.");
                if (string.IsNullOrEmpty(programUrn)) throw new VaultException("The value of ProgramUrn must contain a value.");

                task = "Creating instances of objects";
                ArrayList parameters = new ArrayList();

                task = "Adding parameters";
                parameters.Add(new SqlAccessor.Parameter("@TableCode", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, tableCode, 50));
                parameters.Add(new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, programUrn, 255));

                task = "Retrieving data";
                SqlAccessor sqlaccessor = new SqlAccessor();
                reader = (SqlDataReader)sqlaccessor.RunSPReturnDataReader(SP_GetCustomAttributesSchemaByTableNameAndProgramUrn, ref parameters);

                // Only the first row is used. With no row, the defaults from the constructor
                // remain and Loaded stays false, so a later Save inserts a new row.
                if (reader.Read())
                {
                    customAttributesSchema.SetValues(reader);
                    customAttributesSchema.Loaded = true;
                }
            }
            catch (VaultException vaultEx)
            {
                vaultEx.Handle(vaultEx, "");
                // "throw;" keeps the original stack trace.
                throw;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", task, true, false);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }

            return customAttributesSchema;
        }


        #region iVaultDataObject Implementation
        

        /// <summary>
        /// This method assigns the values of the data row view object to the domain object.
        /// </summary>
        /// <param name="row"></param>
        public void SetValues(DataRowView row)
        {
            id = SqlAccessor.GetIntValue(row, "Id");
            schemaXml = SqlAccessor.GetStringValue(row, "SchemaXml");
            tableCode = SqlAccessor.GetStringValue(row, "TableCode");
            programUrn = SqlAccessor.GetStringValue(row, "ProgramUrn");
        }

        /// <summary>
        /// This method assigns the values of the data reader object to the domain object.
        /// </summary>
        /// <param name="reader"></param>
        public void SetValues(SqlDataReader reader)
        {
            id = SqlAccessor.GetIntValue(reader, "Id");
            schemaXml = SqlAccessor.GetStringValue(reader, "SchemaXml");
            tableCode = SqlAccessor.GetStringValue(reader, "TableCode");
            programUrn = SqlAccessor.GetStringValue(reader, "ProgramUrn");
        }

        /// <summary>
        /// This method saves the object to the DB using the connection and transaction objects of the domin object
        /// </summary>
        public void Save()
        {
            // Passes the object's own connection and transaction fields by reference, so any
            // values the call assigns are kept on the object.
            Save(ref sqlConnection, ref sqlTransaction);
        }

        /// <summary>
        /// Method to save the contents of this object to the CustomAttributesSchema table in the database
        /// </summary>
        /// <param name="conn">SqlConnection.</param>
        /// <param name="trans">SqlTransaction.</param>
        public void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            SqlAccessor sqlaccessor = new SqlAccessor(connectionStringKey);

            // A messageNumber of 0 means success, and it selects the commit below.
            this.messageNumber = 0;
            this.messageText = "The CustomAttributeSchema was updated successfully.";
            this.messageCode = "Obvifen.PRIVAVEX.Vault.Core.Business.Administration.SaveExisting";

            // Order matters. @Id is appended fourth and read back at index 3 after an insert.
            ArrayList parameters = new ArrayList
                                       {
                                           new SqlAccessor.Parameter("@SchemaXml", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, schemaXml, int.MaxValue),
                                           new SqlAccessor.Parameter("@TableCode", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, tableCode, 50),
                                           new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, programUrn, 255)
                                       };

            // A loaded schema is updated by its Id. Otherwise a new row is inserted and its Id
            // comes back through an output parameter.
            if (Loaded)
            {
                parameters.Add(new SqlAccessor.Parameter("@Id", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.id, 32));
                sqlaccessor.RunSP(SP_SAVEEXISTING, ref parameters, ref conn, ref trans);
            }
            else if (!Loaded)
            {
                parameters.Add(new SqlAccessor.Parameter("@Id", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Output, this.id, 32));
                sqlaccessor.RunSP(SP_SAVENEW, ref parameters, ref conn, ref trans);
                // Index 3 is the @Id output added just above, after the three fixed parameters.
                // Reordering the list breaks this read.
                this.id = (int)((SqlAccessor.Parameter)parameters[3]).Value;
            }

            // The transaction is committed or rolled back based on messageNumber, and Loaded
            // follows. After a successful insert, later saves update the same row.
            if (this.messageNumber == 0)
            {
                sqlaccessor.FinalizeTransaction(ref trans, true);
                Loaded = true;
            }
            else
            {
                sqlaccessor.FinalizeTransaction(ref trans, false);
                Loaded = false;
            }
        } // End of save method.
        
        #endregion // End iVaultDataObject Implementation

        private static string GetCacheKey(string tableCode, string programUrn)
        {
            return HttpContext.Current.Request.Url.DnsSafeHost.Replace(".", "") + tableCode + programUrn;
        }

        /// <summary>
        /// Cache lifetime in minutes, read from the "rateKey" app setting. A missing or non-numeric
        /// value falls back to 10.
        /// </summary>
        private static int GetCacheTime()
        {
            int cacheTime;
            try
            {
                cacheTime = Int32.Parse(WebConfigurationManager.AppSettings["rateKey"]);
            }
            catch (Exception)
            {
                cacheTime = 10;
            }
            return cacheTime;
        }
    }
}
