using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{

    /// <summary>
    /// This is the base class used to create objects in the Vault database
    ///   for CustomerAccount information.
    /// </summary>
    /// <remarks>
    /// This class derives from the VaultDataObject class (ExpandIt structure),
    /// Every class that is derived from VaultDataObject has implemented the
    ///   iVaultDataObject so this is also an implementation of the iVaultDataObject.
    /// Saving is not supported by this class.
    /// The class is also self-loading.
    /// </remarks>
    public class CustomerAccount : VaultObjectBase, iVaultDataObject
	{

		#region Constructors
		/// <summary>
		/// Constructor.
        /// </summary>
		public CustomerAccount()
		{
            // Starts with an empty Enrollment from the factory so the property is never null on a
            // new instance. Load and both SetValues overloads leave it untouched.
            this.enrollment = Factory.GetCurrentFactory().CreateEnrollment();
        }
		#endregion

		#region Constants
		/// <summary>
        /// Name of the database field referring to the CustomerAccount.AccountID property
		/// </summary>
        private const string ACCOUNTIDFIELD = "AccountID";
        
        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.ClientID  property.
        /// </summary>
        private const string CLIENTIDFIELD = "ClientID";

        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.ClientUrn  property.
        /// </summary>
        private const string CLIENTURNFIELD = "ClientUrn";

        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.ClientName  property.
        /// </summary>
        private const string CLIENTNAMEFIELD = "ClientName";
        
        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.ProgramID  property.
        /// </summary>
        private const string PROGRAMIDFIELD = "ProgramID";

        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.ProgramUrn  property.
        /// </summary>
        private const string PROGRAMURNFIELD = "ProgramUrn";

        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.ProgramName  property.
        /// </summary>
        private const string PROGRAMNAMEFIELD = "ProgramName";
        
        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.SegmentValueID  property.
        /// </summary>
        private const string SEGMENTVALUEIDFIELD = "SegmentValueID";
        
        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.SegmentValueName  property.
        /// </summary>
        private const string SEGMENTVALUENAMEFIELD = "SegmentValueName";

        /// <summary>
        /// Name of the database field referring to the  CustomerAccount.SegmentValueCode  property.
        /// </summary>
        private const string SEGMENTVALUECODEFIELD = "SegmentValueCode";

		/// <summary>
        /// Name of the stored procedure used to load the enrollment info
        ///   for the class
		/// </summary>
        protected virtual string SP_GETBYACCOUNTIDANDSEGMENTVALUEID { get { return "GetCustomerAccountByAccountIDAndSegmentValueID"; } }
		
		#endregion	
		
        #region Private/Protected/Public Variables
        /// <summary>
        /// AccountID is a unique number that identifies the CustomerAccount.
        /// </summary>
        private int accountID = 0;

        /// <summary>
        /// ClientID is an identifier of a client in the Obvifen PRIVAVEX Vault Database.
        /// </summary>
        private int clientID = 0;

        /// <summary>
        /// URN is a unique string that identifies a particular client within a client instance.
        /// </summary>
        private string clientUrn = "";

        /// <summary>
        /// A client's name.
        /// </summary>
        private string clientName = "";

        /// <summary>
        /// ProgramID is an identifier of a program in the Obvifen PRIVAVEX Vault Database.
        /// </summary>
        private int programID = 0;

        /// <summary>
        /// URN is a unique string that identifies a particular program within a client instance.
        /// </summary>
        private string programUrn = "";

        /// <summary>
        /// A program's name.
        /// </summary>
        private string programName = "";

        /// <summary>
        /// The SegmentValueID is the value used by the Customer PRIVAVEX or 
        /// Budget modules to store segment data to the Vault Database.
        /// </summary>
        private int segmentValueID = 0;

        /// <summary>
        /// The SegmentValueName is the name used by the Customer PRIVAVEX or 
        /// Budget modules to store a grouping of CustomerID's to the Vault Database.
        /// </summary>
        private string segmentValueName = "";

        /// <summary>
        /// The SegmentValueCode is the name used by the Customer PRIVAVEX or 
        /// Budget modules to store a grouping of CustomerID's to the Vault Database.
        /// </summary>
        private string segmentValueCode = "";

        /// <summary>
        /// The Enrollment populated for this Account.
        /// </summary>
        private Enrollment enrollment;
		#endregion	

        #region Properties
        /// <summary>
        /// Used to set and retrieve the AccountID property.
        /// </summary>
        public int AccountID
        {
            // Zero means not set: Load throws and Loaded reports false while AccountID is 0.
            get { return this.accountID; }
            set { this.accountID = value; }
        }

        /// <summary>
        /// Used to set and retrieve the ClientID property.
        /// </summary>
        public int ClientID
        {
            get { return this.clientID; }
            set { this.clientID = value; }
        }

        /// <summary>
        /// Used to set and retrieve the ClientUrn property.
        /// </summary>
        public string ClientUrn
        {
            get { return this.clientUrn; }
            set { this.clientUrn = value; }
        }

        /// <summary>
        /// Used to set and retrieve the ClientName property.
        /// </summary>
        public string ClientName
        {
            get { return this.clientName; }
            set { this.clientName = value; }
        }

        /// <summary>
        /// Used to set and retrieve the ProgramID property.
        /// </summary>
        public int ProgramID
        {
            get { return this.programID; }
            set { this.programID = value; }
        }

        /// <summary>
        /// Used to set and retrieve the ProgramUrn property.
        /// </summary>
        public string ProgramUrn
        {
            get { return this.programUrn; }
            set { this.programUrn = value; }
        }

        /// <summary>
        /// Used to set and retrieve the ProgramName property.
        /// </summary>
        public string ProgramName
        {
            get { return this.programName; }
            set { this.programName = value; }
        }

        /// <summary>
        /// Used to set and retrieve the SegmentValueID property.
        /// </summary>
        public int SegmentValueID
        {
            // Zero means not set, with the same effect as a zero AccountID.
            get { return this.segmentValueID; }
            set { this.segmentValueID = value; }
        }

        /// <summary>
        /// Used to set and retrieve the SegmentValueName property.
        /// </summary>
        public string SegmentValueName
        {
            get { return this.segmentValueName; }
            set { this.segmentValueName = value; }
        }

        /// <summary>
        /// Used to set and retrieve the SegmentValueCode property.
        /// </summary>
        public string SegmentValueCode
        {
            get { return this.segmentValueCode; }
            set { this.segmentValueCode = value; }
        }

        /// <summary>
        /// Used to set and retrieve the Enrollment for this Account.
        /// </summary>
        public Enrollment Enrollment
        {
            get { return this.enrollment; }
            set { this.enrollment = value; }
        }
        #endregion

		#region Business Methods
		/// <summary>
        /// This method is used to determine whether or not the CustomerAccount object
		///   has been loaded by checking to see if the required properties are
		///   populated.
		/// </summary>
		/// <returns>true/false if loaded</returns>
		public virtual bool Loaded
		{
            // True whenever both IDs are non-zero, even if nothing has been read from the
            // database. The check also writes a warning. AccountID is tested first, so when both
            // IDs are zero only the AccountID message, number 100, is recorded.
            get
            {
                // Make sure we have a valid AccountID
                if (this.IsValidAccountID())
                {
                    // Make sure we have a valid SegmentValueID
                    if (this.IsValidSegmentValueID())
                    {
                        return true;
                    }
                }

                return false;
            }
		}

		/// <summary>
        /// Method loads the attributes of the CustomerAccount instance via
        ///   the database.  An exception whill be thrown if the AccountID or
        ///   SegmentValueID is missing.
		/// </summary>
		/// <remarks>The requirements for this method are that the CustomerAccount.AccountID property,<br/>
        /// and CustomerAccount.SegmentValueID property be populated before calling the method.</remarks>
		public virtual void Load()
		{
			// Set a success message as the default so that 
			//   if we perform an early exit out 
			//   of the code the consumer will by default
			//   have the success message.
			this.messageText      = "Succeeded";
			// Set before the try so an early exit reports success. The reset also happens when
			// Load goes on to throw.
			this.messageNumber    = SUCCESS;
			this.messageCode      = "Business.Membership.CustomerAccount.Load.LoadSuccessful";
			this.messageParams.Clear();
			
			// Local Variables
			string blockName = "";
			SqlAccessor dataObject = null;
			ArrayList arrayParams = null;
			SqlDataReader resultSet = null;

			try 
			{
				// Assign a block name for troubleshooting purposes
				blockName = "Creating instances of objects";

				// Create SqlAccessor instance object
				dataObject = new SqlAccessor(this.ConnectionStringKey);

				// Create an arraylist to hold arguments for the
				arrayParams = new ArrayList();

				// See if the accountID and the segmentValueID have been specified
				if (this.accountID != 0)
				{
					// A zero in either ID throws the same message. It is wrapped below as a
					// VaultException carrying the block name "Creating instances of objects".
					if (this.segmentValueID != 0)
					{
						// Assign a block name for troubleshooting purposes
						blockName = "Adding parameters";

						// Add the required parameters
						arrayParams.Add(new SqlAccessor.Parameter("@AccountID",			
							SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.accountID));
						// Parameter names must match those of the stored procedure. Both IDs are
						// passed as Int input parameters.
						arrayParams.Add(new SqlAccessor.Parameter("@SegmentValueID",			
							SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.segmentValueID));
					
						// Assign a block name for troubleshooting purposes
						blockName = "Retrieving data";

						// Make the call
						resultSet = dataObject.RunSPReturnDataReader(this.SP_GETBYACCOUNTIDANDSEGMENTVALUEID, ref arrayParams);

						// See if there are any results to read
						if (resultSet.Read())
						{
							// Call the SetValues() method to populate the values based off the reader
							this.SetValues(resultSet);
						}
						else
						{
							// Only the first row is read, and any further rows are ignored. No row
							// gives warning 1000 rather than an exception, and the properties keep
							// the values they had. The text names both IDs, but only AccountID is
							// added to the message parameters.
							this.messageNumber   = 1000;
							this.messageText     = "The CustomerAccount record for AccountID: " + this.accountID + " and SegmentValueID: " + this.segmentValueID + " could not be found.";
							this.messageCode     = "Business.Membership.CustomerAccount.Load.CustomerAccountNotFound";
							this.messageParams.Add("#m#AccountID#m#", this.accountID);
						}
					}
					else
					{
						// Reached when AccountID is set but SegmentValueID is 0.
						throw new Exception("The AccountID and SegmentValueID property must be populated before calling this method");
					}
				}
				else
				{
					// Reached when AccountID is 0, whatever SegmentValueID holds.
					throw new Exception("The AccountID and SegmentValueID property must be populated before calling this method");
				}
			}
			catch(VaultException exc)
			{
				// Set the call stack and pass exception back to caller
				exc.Handle(exc, "");
				// Rethrown unwrapped so the original block name survives.
				throw exc;
			}
			catch (Exception exc)
			{
				// Wraps any other failure with the last block name reached, such as "Retrieving
				// data" when the procedure call fails.
				throw new VaultException(exc, "", blockName, true, false);
			}
			finally
			{
				// Do cleanup work
				dataObject = null;
				arrayParams = null;
				// Closing the reader here covers the success, not-found and exception paths alike.
				if (resultSet != null)
				{
					resultSet.Close();
					resultSet = null;
				}
			}
		}

        /// <summary>
        /// This method will assign the class properties based on the passed in SqlDataReader
        ///   object.
        /// </summary>
        /// <param name="reader">The SqlDataReader object used to populate the values of the
        ///   object.</param>
        public virtual void SetValues(SqlDataReader reader) 
        {
            string blockName = "";
            
            try 
            {
                // Clear the message code and parameters
                this.messageCode = "";
                // Only the code and parameters are cleared. messageNumber and messageText keep
                // whatever Load set, so the success message stays after a successful read.
                this.messageParams.Clear();
                
                // Assign a block name for troubleshooting purposes
                blockName = "Getting AccountID from the reader";
                // Field names come from the constants above and must match the columns the
                // procedure returns. The DataRowView overload reads the same columns, and the two
                // must change together.
                this.accountID = SqlAccessor.GetIntValue(reader, CustomerAccount.ACCOUNTIDFIELD);


                // Assign a block name for troubleshooting purposes
                blockName = "Getting ClientID from the reader";
                this.clientID = SqlAccessor.GetIntValue(reader, CustomerAccount.CLIENTIDFIELD);
                
                // Assign a block name for troubleshooting purposes
                blockName = "Getting ClientUrn from the reader";
                this.clientUrn = SqlAccessor.GetStringValue(reader, CustomerAccount.CLIENTURNFIELD);

                // Assign a block name for troubleshooting purposes
                blockName = "Getting ClientName from the reader";
                this.clientName = SqlAccessor.GetStringValue(reader, CustomerAccount.CLIENTNAMEFIELD);


                // Assign a block name for troubleshooting purposes
                blockName = "Getting ProgramID from the reader";
                this.programID = SqlAccessor.GetIntValue(reader, CustomerAccount.PROGRAMIDFIELD);
                
                // Assign a block name for troubleshooting purposes
                blockName = "Getting ProgramUrn from the reader";
                this.programUrn = SqlAccessor.GetStringValue(reader, CustomerAccount.PROGRAMURNFIELD);

                // Assign a block name for troubleshooting purposes
                blockName = "Getting ProgramName from the reader";
                this.programName = SqlAccessor.GetStringValue(reader, CustomerAccount.PROGRAMNAMEFIELD);


                // Assign a block name for troubleshooting purposes
                blockName = "Getting SegmentValueID from the reader";
                // The IDs are overwritten from the row, so a row returning 0 for either one makes
                // Loaded false afterwards.
                this.segmentValueID = SqlAccessor.GetIntValue(reader, CustomerAccount.SEGMENTVALUEIDFIELD);
                
                // Assign a block name for troubleshooting purposes
                blockName = "Getting SegmentValueName from the reader";
                this.segmentValueName = SqlAccessor.GetStringValue(reader, CustomerAccount.SEGMENTVALUENAMEFIELD);

                // Assign a block name for troubleshooting purposes
                blockName = "Getting SegmentValueCode from the reader";
                this.segmentValueCode = SqlAccessor.GetStringValue(reader, CustomerAccount.SEGMENTVALUECODEFIELD);
            }
            catch (VaultException exc)
            {
                // Set the call stack and pass exception back to caller
                exc.Handle(exc, "");
                throw exc;
            }
            catch (Exception exc)
            {
                throw new VaultException(exc, "", blockName, true, false);
            }
        }
		
		/// <summary>
		/// This method is NOT supported for this class.
		/// </summary>
		public virtual void Save()
		{
            // The class is read-only, and every save path throws NotSupportedException.
            throw new NotSupportedException();
		}

		/// <summary>
		/// This method is NOT supported for this class.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is NOT supported for this class.
        /// </summary>
        protected virtual void SaveExisting()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This method is NOT supported for this class.
        /// </summary>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            throw new NotSupportedException();
        }
		
		/// <summary>
		/// This method is NOT supported for this class.
		/// </summary>
		protected virtual void SaveNew()
		{
            throw new NotSupportedException();
        }

		/// <summary>
		/// This method is NOT supported for this class.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
            throw new NotSupportedException();
        }
		
		/// <summary>
		/// This method will assign the class properties based on the passed in DataRowView
		///   object.
		/// </summary>
		/// <param name="row">The DataRowView object used to populate the values of the
		///   object.</param>
		public virtual void SetValues(DataRowView row)
		{
			string blockName = "";
			
			try 
			{
				// Clear the message code and parameters
				this.messageCode = "";
				this.messageParams.Clear();
				
				// Assign a block name for troubleshooting purposes
				blockName = "Getting AccountID from the DataSet";
				// Mirrors the reader overload field for field, reading a DataRowView instead of
				// the current reader row.
				this.accountID = SqlAccessor.GetIntValue(row, CustomerAccount.ACCOUNTIDFIELD);
				

				// Assign a block name for troubleshooting purposes
				blockName = "Getting ClientID from the DataSet";
				this.clientID = SqlAccessor.GetIntValue(row, CustomerAccount.CLIENTIDFIELD);
				
				// Assign a block name for troubleshooting purposes
				blockName = "Getting ClientUrn from the DataSet";
				this.clientUrn = SqlAccessor.GetStringValue(row, CustomerAccount.CLIENTURNFIELD);

				// Assign a block name for troubleshooting purposes
				blockName = "Getting ClientName from the DataSet";
				this.clientName = SqlAccessor.GetStringValue(row, CustomerAccount.CLIENTNAMEFIELD);


				// Assign a block name for troubleshooting purposes
				blockName = "Getting ProgramID from the DataSet";
				this.programID = SqlAccessor.GetIntValue(row, CustomerAccount.PROGRAMIDFIELD);
				
				// Assign a block name for troubleshooting purposes
				blockName = "Getting ProgramUrn from the DataSet";
				this.programUrn = SqlAccessor.GetStringValue(row, CustomerAccount.PROGRAMURNFIELD);

				// Assign a block name for troubleshooting purposes
				blockName = "Getting ProgramName from the DataSet";
				this.programName = SqlAccessor.GetStringValue(row, CustomerAccount.PROGRAMNAMEFIELD);


				// Assign a block name for troubleshooting purposes
				blockName = "Getting SegmentValueID from the DataSet";
				this.segmentValueID = SqlAccessor.GetIntValue(row, CustomerAccount.SEGMENTVALUEIDFIELD);
				
				// Assign a block name for troubleshooting purposes
				blockName = "Getting SegmentValueName from the DataSet";
				this.segmentValueName = SqlAccessor.GetStringValue(row, CustomerAccount.SEGMENTVALUENAMEFIELD);

				// Assign a block name for troubleshooting purposes
				blockName = "Getting SegmentValueCode from the DataSet";
				this.segmentValueCode = SqlAccessor.GetStringValue(row, CustomerAccount.SEGMENTVALUECODEFIELD);
			}
			catch(VaultException exc)
			{
				// Set the call stack and pass exception back to caller
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// This method is NOT supported for this class.
		/// </summary>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
            throw new NotSupportedException();
        }
		
		/// <summary>
		/// This method is NOT supported for this class.
		/// </summary>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
            throw new NotSupportedException();
        }

		/// <summary>
		/// Validates that the AccountID has been specified
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidAccountID()
		{
			// Local Variables
			string blockName = "";

			try 
			{
				// Check to see if the AccountID property has
				//   been set.  If not record a warning back to the
				//   consumer.
				if (this.accountID == 0)
				{
					// AccountID hasn't been assigned
					this.messageNumber   = 100;
					// Warning 100 marks a missing ID. The message code names the check that
					// failed, so callers can tell the two IDs apart.
					this.messageText     = "Please assign the AccountID property.";
					this.messageCode     = "Business.Membership.CustomerAccount.IsValidAccountID.AccountIDNotSpecified";
					return false;
				}
					// AccountID has been populated so let's do other checks..
				else
					return true;
			}
			catch (Exception exc)
			{
				// The block name stays empty here because the check sets none.
				throw new VaultException(exc, "", blockName, true, false);			
			}
		}

		/// <summary>
		/// Validates that the SegmentValueID has been specified
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidSegmentValueID()
		{
			// Local Variables
			string blockName = "";

			try 
			{
				// Check to see if the SegmentValueID property has
				//   been set.  If not record a warning back to the
				//   consumer.
				if (this.segmentValueID == 0)
				{
					// SegmentValueID hasn't been assigned
					this.messageNumber   = 100;
					this.messageText     = "Please assign the SegmentValueID property.";
					this.messageCode     = "Business.Membership.CustomerAccount.IsValidSegmentValueID.SegmentValueIDNotSpecified";
					return false;
				}
					// SegmentValueID has been populated so let's do other checks..
				else
					return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);			
			}
		}
		
		/// <summary>
		/// Method is not supported by this class, will throw an exception
		/// </summary>
		/// <returns>false</returns>
		protected virtual bool IsValidForSave()
		{
            throw new NotSupportedException();
        }	

		/// <summary>
		/// Method is not supported by this class, will throw an exception
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
            throw new NotSupportedException();
        }	

		/// <summary>
		/// Method is not supported by this class, will throw an exception
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
            throw new NotSupportedException();
        }	
		#endregion		

	}
}
