/*
 * Holds one custom attribute property of a reward: an integer id, five strings and a loaded flag.
 * Values come in only through the two SetValues overloads, which read the same six columns by
 * name, one from a DataRowView and one from the current row of an open SqlDataReader. Each
 * overload first clears the inherited message state and sets loaded only after all six columns
 * have been read. Both Save overloads throw NotSupportedException and Load throws
 * NotImplementedException, so no method here writes to or reads from the database.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
    /// <summary>
    /// A single custom attribute property of a reward.
    /// </summary>
    public class RewardCustomAttributeProperty : VaultObjectBase, iVaultDataObject
    {
        #region Field Constants

	    /// <summary>
	    /// Column names looked up by both SetValues overloads; the two overloads must keep using
	    /// the same set.
	    /// </summary>
	    private  const string PROPERTYIDFIELD		= "PropertyID";
	    private  const string NAMEFIELD		= "Name";
        private  const string DESCRIPTIONFIELD		= "Description";
	    private  const string TYPEFIELD		= "Type";
	    private  const string VALUEFIELD		= "Value";
	    private  const string EXTENDEDDATAFIELD		= "ExtendedData";
        
        //Command parameters
        private const string PROPERTYIDPARAMETER    = "@PropertyID";
        private const string NAMEPARAMETER			= "@Name";
        private const string DESCRIPTIONPARAMETER   = "@Description";
        private const string TYPEPARAMETER			= "@Type";
        private const string VALUEPARAMETER			= "@Value";
        private const string EXTENDEDDATAPARAMETER	= "@ExtendedData";

        #endregion
    
        #region Accessors

        public virtual int PropertyId
        {
            get { return propertyId; }
            set { propertyId = value; }
        }
        public virtual string Name
        {
            get { return name; }
            set { name = value; }
        }
        public virtual string Description
        {
            get { return description; }
            set { description = value; }
        }
        public virtual string Type
        {
            get { return type; }
            set { type = value; }
        }
        public virtual string Value
        {
            get { return value;}
            // In a setter a bare value is the incoming argument, so this.value is needed to reach
            // the field; in the getter above, value names the field.
            set { this.value = value; }
        }

	    public virtual string ExtendedData
	    {
		    get{ return extendedData; }
		    set{ extendedData = value; }
	    }

	    /// <summary>
	    /// Loaded has a public setter, so a caller can change the flag without calling SetValues.
	    /// </summary>
	    public virtual bool Loaded
	    {
		    get{ return loaded; }
            set { loaded = value; }
	    }

	    #endregion

        #region Data Methods
        public virtual void SetValues (DataRowView row)
        {
            // The step name goes into the VaultException that wraps any non-Vault exception,
            // showing which step failed.
            string thisStepName = "";
            try
            {
                // Clearing the message state first keeps an earlier failure from lingering on a
                // reused object; RewardCustomAttributeProperties.Fill checks MessageNumber right
                // after this call.
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                //Get the values from the dataset
                thisStepName = "Getting the property values from the dataset";

                this.propertyId = SqlAccessor.GetIntValue( row, PROPERTYIDFIELD );
                this.name = SqlAccessor.GetStringValue( row, NAMEFIELD );
                this.description = SqlAccessor.GetStringValue( row, DESCRIPTIONFIELD );
                this.type = SqlAccessor.GetStringValue( row, TYPEFIELD );
                this.value = SqlAccessor.GetStringValue( row, VALUEFIELD );
                this.extendedData = SqlAccessor.GetStringValue (row, EXTENDEDDATAFIELD);
                // Set last: if a read above throws, loaded keeps its earlier value while some
                // fields may already hold new values.
                this.loaded = true;
            }
            catch( VaultException e ) { e.Handle(e, ""); throw e; }
            catch( System.Exception e ) { throw new VaultException(e, "", thisStepName, true); }
        }

        /// <summary>
        /// RewardCustomAttributeProperties.Fill calls this once per row; it reads only the row the
        /// reader is on and never advances it.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string thisStepName = "";
            try
            {
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                //Get the values from the dataset
                thisStepName = "Getting the property values from the dataset";

                this.propertyId = SqlAccessor.GetIntValue(reader, PROPERTYIDFIELD);
                this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);
                this.description = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);
                this.type = SqlAccessor.GetStringValue(reader, TYPEFIELD);
                this.value = SqlAccessor.GetStringValue(reader, VALUEFIELD);
                this.extendedData = SqlAccessor.GetStringValue(reader, EXTENDEDDATAFIELD);
                this.loaded = true;
            }
            catch (VaultException e) { e.Handle(e, ""); throw e; }
            catch (System.Exception e) { throw new VaultException(e, "", thisStepName, true); }
        }

        /// <summary>
        /// Saving is not supported.
        /// </summary>
        /// <remarks>Implementation of iVaultDataObject</remarks>
        public virtual void Save()
        {
            throw new NotSupportedException();
        }
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            // The connection and transaction are never touched; this overload throws just like
            // Save().
            throw new NotSupportedException();
        }

        /// <summary>
        /// Loading is not implemented.
        /// </summary>
        /// <remarks>Implementation of iVaultDataObject</remarks>
        public virtual void Load() { throw new NotImplementedException(); }

        #endregion
        #region Data members
        
        //Basic Informational fields
        protected int propertyId = 0;
        /// <summary>
        /// Strings start as empty rather than null and propertyId as 0, so accessors on an unfilled
        /// object return "" and 0.
        /// </summary>
        protected string name = String.Empty;
        protected string description = String.Empty;
        protected string type = String.Empty;
        protected string value = String.Empty;
	    protected string extendedData = String.Empty;

        protected bool loaded = false;

        #endregion
    }
    
}
