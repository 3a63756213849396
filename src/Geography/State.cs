using System;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
#region data sqlclient
using System.Data.SqlClient;
#endregion 
using System.Data;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Geography
{
	/// <summary>
	/// State object class.
	/// </summary>
    public class State : VaultObjectBase , iVaultDataObject
	{
		// Attributes
		private string code = "";
		private string name = "";
		private bool domestic = false;

		//Constructors
		/// <summary>
        /// Creates a new instance of the <see cref="State"/> class.
		/// </summary>
		public State():base()
		{
		}

		//Properties
		/// <summary>
		/// Two or more character code 
		/// </summary>
		public virtual string Code 
		{
			get {return code;}
			set {code = value;}
		}

		/// <summary>
		/// Name of state
		/// </summary>
		public virtual string Name 
		{
			get {return name;}
			set {name = value;}
		}

		/// <summary>
		/// Is the state Domestic to the country
		/// </summary>
		public virtual bool Domestic 
		{
			get {return domestic;}
			set {domestic = value;}
		}

		//Methods
		/// <summary>
		/// Verifies that this state object has been loaded from database.
		/// </summary>
		/// <returns>
        /// Returns true/false based on whether this object has been loaded from database.
		/// </returns>
        public virtual bool Loaded
		{
			get
			{
				// Loaded only checks that Code is non-empty. A row with an empty Code reads as not
				// loaded, and setting Code by hand makes it true without any database read.
				return(code.Length > 0);
			}
		}

        /// <summary>
        /// Populates fields from a DataRowView.
        /// </summary>
        /// <param name="row">The row containing the data to parse</param>
        public virtual void SetValues(DataRowView row)
		{

			try
			{
				// Column names must match the stored procedure result set. The reader overload
				// below reads the same three columns, and the two must stay in step.
				code = SqlAccessor.GetStringValue(row, "Code");
				name = SqlAccessor.GetStringValue(row, "Name");
				domestic = SqlAccessor.GetBoolValue(row, "DomesticFl");
			}
			catch (Exception ex)
			{	
				throw ex;
			}

		}

        /// <summary>
        /// Populates fields from a SqlDataReader.
        /// </summary>
        /// <param name="reader">The SqlDataReader containing the data to parse.</param>
        public virtual void SetValues(SqlDataReader reader)
        {
            try
            {
                // A failure partway leaves the fields read before it already overwritten.
                code = SqlAccessor.GetStringValue( reader, "Code" );
                name = SqlAccessor.GetStringValue( reader, "Name" );
                domestic = SqlAccessor.GetBoolValue( reader, "DomesticFl" );
            }
            catch( Exception exception )
            {
                throw exception;
            }
        }
	}
}
