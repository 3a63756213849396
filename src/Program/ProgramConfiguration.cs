/*
 * Fetches one program's configuration text by code and program URN through a stored procedure on a
 * fixed connection key. Load(code, programUrn) checks both arguments, runs the procedure, copies
 * the first row's Configuration column into ConfigurationSchema and sets Loaded. Saving is not
 * supported here.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using System.Collections;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Program
{
    public class ProgramConfiguration : VaultObjectBase, iVaultDataObject
    {
        #region Properties
        private string _configurationSchema;
        public String ConfigurationSchema
        {
            get { return _configurationSchema;}
            private set { _configurationSchema = value; }
        }

        private bool _loaded;
        public bool Loaded
        {
            get { return _loaded; }
            private set { _loaded = value; }
        }
        #endregion

        const string SP_GetProgramConfigurationByCodeAndProgramUrn = "[Delivery].[GetProgramConfigurationByCodeAndProgramUrn]";
        /// <summary>
        /// Fixed connection key passed to SqlAccessor on every load.
        /// </summary>
        const string CONNECTIONSTRING = "RubiconSecurityConnection";

        public void Load()
        {
            
        }

        public void Load(string code, string programUrn)
        {
            string Methodname = "";

            SqlDataReader sqlRdr = null;
            try
            {
                // A null or empty argument throws VaultException, which the first catch handles
                // and rethrows with throw; so the stack trace is kept.
                if (string.IsNullOrEmpty(code))
                {
                    throw new VaultException("The value of code must contain a value.");
                }
                if (string.IsNullOrEmpty(programUrn))
                {
                    throw new VaultException("The value of ProgramUrn must contain a value.");
                }


                Methodname = "Creating instances of objects";
                ArrayList parms = new ArrayList();

                Methodname = "Adding parameters";
                // The sizes 50 and 255 set the VarChar lengths of the two parameters passed to the
                // procedure.
                parms.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, code, 50));
                parms.Add(new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, programUrn, 255));
        

                Methodname = "Retrieving data";
                SqlAccessor sqlAccessor = new SqlAccessor(CONNECTIONSTRING);
                sqlRdr = sqlAccessor.RunSPReturnDataReader(SP_GetProgramConfigurationByCodeAndProgramUrn, ref parms);

                // Only the first row is read. With no row, ConfigurationSchema keeps its previous
                // value, which is null on a new instance, and Loaded is still set to true.
                if (sqlRdr.Read())
                {
                    SetValues(sqlRdr);
                }

                Loaded = true;
            }
            catch (VaultException vex)
            {
                vex.Handle(vex, "");
                throw;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", Methodname, true, false);
            }
            finally
            {
                if (sqlRdr != null)
                {
                    sqlRdr.Close();
                }
            }
        }

        /// <summary>
        /// Both overloads read the Configuration column with no presence check.
        /// </summary>
        public void SetValues(DataRowView row )
        {
            ConfigurationSchema = SqlAccessor.GetStringValue(row, "Configuration");
        }

        public void SetValues( SqlDataReader reader )
        {
            ConfigurationSchema = SqlAccessor.GetStringValue(reader, "Configuration");
        }

        /// <summary>
        /// Both Save overloads throw NotSupportedException with the same message.
        /// </summary>
        public void Save()
        {
            throw new System.NotSupportedException("Program information can only be saved in the portal.");
        }

        public void Save( ref SqlConnection conn, ref SqlTransaction trans )
        {
            throw new System.NotSupportedException("Program information can only be saved in the portal.");
        }
    }
}
