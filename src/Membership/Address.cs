using System;
using System.Collections;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;
using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{	
	/// <summary>
	/// The Address class has the properties and methods 
	/// necessary to get, update, insert and delete the
	/// information about an address.
	/// </summary>
	public class Address : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// The procedure names are virtual properties, so a subclass can run the same logic against
		/// other stored procedures.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get
			{
				return "SaveExistingAddress";
			}
		}
		protected virtual string SP_SAVENEWNAME
		{
			get
			{
				return "SaveNewAddress";
			}
		} 
		protected virtual string SP_GETBYIDNAME
		{
			get
			{
				return "GetAddress";
			}
		}
		protected virtual string SP_DELETE
		{
			get
			{
				return "DeleteAddress";
			}
		}
		/// <summary>
		/// These must match the column names the stored procedures return, since SetValues reads
		/// columns by these names.
		/// </summary>
		private const string ADDRESSIDFIELD="AddressID";
		private const string FIRSTNAMEFIELD="FirstName";
		private const string MIDDLEINITIALFIELD="MI";
		private const string LASTNAMEFIELD="LastName";
		private const string ADDRESS1FIELD="Address1";
		private const string ADDRESS2FIELD="Address2";
		private const string CITYFIELD="City";
		private const string STATEPROVFIELD="StateProv";
		private const string POSTALCODEFIELD="PostalCd";
		private const string COUNTRYCODEFIELD="CountryCd";
		private const string VALIDADDRESSFLFIELD="ValidAddressFl";
		private const string PRIMARYPHONEFIELD="PrimaryPhone";
		private const string ALTERNATEPHONEFIELD="AlternatePhone";
		private const string AUTHENTDATAFIELD="AuthentData";
		private const string EMAILADDRESSFIELD="Email";
		private const string ADDRESSTYPEFIELD="AddressType";		
		private const string CUSTOMERIDFIELD="CustomerID";
		private const string DEMOGRAPHICTYPECODEFIELD="DemographicTypeCode";
		private const string DEMOGRAPHICTYPEDESCRFIELD="DemographicTypeDescr";
		private const string SHIPTOFL="ShipToFl";

		public static string VALIDATOR_USPHONE
		{
			get
			{
				// Exactly ten digits are required, in groups of 3, 3 and 4. At most one non-digit
				// may come before the first group, two between the first and second, and one
				// between the second and third. "(555) 123-4567", "555-123-4567" and "5551234567"
				// pass; "555-1234", "1-555-123-4567" and any value with leading or trailing spaces
				// fail.
				return @"^\D?(\d{3})\D?\D?(\d{3})\D?(\d{4})$";
			}
		}
		public string VALIDATOR_USPOSTALCODE
		{
			get
			{
				// Any code that starts with 00000 fails. The conditional's test is zero-width, so
				// when it matches, the empty yes branch leaves the position at 0 and the closing $
				// cannot match. Any other input needs five digits, then optionally -dddd, then
				// optionally four more digits, so "12345", "12345-6789" and "123456789" pass.
				return @"^(?(^00000(|-0000)(|0000))|(\d{5}(|-\d{4})(|\d{4})))$";
			}
		}
		public static string VALIDATOR_EMAIL
		{
			get
			{
				return @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$";
			}
		}
		public virtual bool Loaded
		{
			get
			{
				// Any non-zero id counts, whether it came from the constructor, the setter or a
				// Load that found no row, so this does not prove the record was read.
				return (addressId!=0);
			}
		}
		public virtual int AddressId
		{
			get
			{
				return addressId;
			}
			set
			{
				addressId=value;
			}
		}
		public virtual string FirstName
		{
			get
			{
				return firstName;
			}
			set
			{
				firstName=value;
			}
		}
		public virtual string MI
		{
			get
			{
				return mi;
			}
			set
			{
				mi=value;
			}
		}
		public virtual string LastName
		{
			get
			{
				return lastName;
			}
			set
			{
				lastName=value;
			}
		}
		public virtual string Address1
		{
			get
			{
				return address1;
			}
			set
			{
				address1=value;
			}
		}
		public virtual string Address2
		{
			get
			{
				return address2;
			}
			set
			{
				address2=value;
			}
		}
		public virtual string City
		{
			get
			{
				return city;
			}
			set
			{
				city=value;
			}
		}
		public virtual string StateProv
		{
			get
			{
				return stateProv;
			}
			set
			{
				stateProv=value;
			}
		}
		public virtual string PostalCode
		{
			get
			{
				return postalCode;
			}
			set
			{
				postalCode=value;
			}
		}
		public virtual string CountryCode
		{
			get
			{
				return countryCode;
			}
			set
			{
				countryCode=value;
			}
		}
		public virtual string PrimaryPhone
		{
			get
			{
				return primaryPhone;
			}
			set
			{
				primaryPhone=value;
			}
		}
		public virtual string AlternatePhone
		{
			get
			{
				return alternatePhone;
			}
			set
			{
				alternatePhone=value;
			}
		}
		public virtual bool ValidAddressFlag
		{
			get
			{
				return validAddressFlag;
			}
			set
			{
				validAddressFlag=value;
			}
		}
		public virtual string EmailAddress
		{
			get
			{
				return emailAddress;
			}
			set
			{
				emailAddress=value;
			}
		}
		public virtual int CustomerId
		{
			get
			{
				return customerId;
			}
			set
			{
				customerId=value;
			}
		}
		public virtual string DemographicType
		{
			get
			{
				return demographicTypeCode;
			}
			set
			{
				demographicTypeCode=value;
			}
		}
		public virtual string DemographicTypeDescr
		{
			get
			{
				return demographicTypeDescr;
			}
			set
			{
				demographicTypeDescr=value;
			}
		}
        public virtual bool ShipToFlag
        {
            get
            {
                return shipToFlag;
            }
            set
            {
                shipToFlag = value;
            }
        }
		public virtual bool IsDirty
		{
			get
			{
				return isDirty;
			}
			set 
			{
				isDirty=value;
			}
		}
		public virtual bool IsDeleted
		{
			get
			{
				return isDeleted;
			}
			set
			{
				isDeleted=value;
			}
		}


		/// <summary>
		/// Fields start as empty strings, 0 or false, so the null guards in the validators only
		/// matter after a setter stores null.
		/// </summary>
		protected int addressId = 0;
		protected string firstName = "";
		protected string mi = "";
		protected string lastName = "";
		protected string address1 = "";
		protected string address2 = "";
		protected string city = "";
		protected string stateProv = "";
		protected string postalCode = "";
		protected string countryCode = "";
		protected string primaryPhone = "";
		protected string alternatePhone = "";
		protected bool validAddressFlag = false;
		protected string emailAddress = "";
		protected int customerId = 0;
		protected string demographicTypeCode = "";
		protected string demographicTypeDescr = "";
        protected bool shipToFlag = false;

		protected bool isDirty = false;
		protected bool isDeleted = false;




		/// <summary>
		/// Default constructor	
		/// </summary>
		public Address() : base()
		{
		}

		/// <summary>
		/// Constructor that takes addressId.
		/// Sets the addressId, and calls the
		/// default constructor.
		/// </summary>
		/// <param name="addressId">The addressId to set.</param>
		public Address(int addressId) : this()
		{
			// A non-zero id here makes Loaded true at once, before any Load.
			this.addressId=addressId;
		}

		/// <summary>
		/// Constructor including all fields except for IDs.
		/// </summary>
		/// <param name="firstName">The first name from the address.</param>
		/// <param name="lastName">The last name from the address.</param>
		/// <param name="mi">The middle nitial from the address.</param>
		/// <param name="address1">The first line of the address.</param>
		/// <param name="address2">The second line of the address.</param>
		/// <param name="city">The city on the address.</param>
		/// <param name="state">The state on the address.</param>
		/// <param name="postalCode">The zip code on the address.</param>
		/// <param name="countryCode">The country code on the address.</param>
		/// <param name="primaryPhone">The primary phone on the address.</param>
		/// <param name="emailAddress">The email address on the address.</param>
		public Address(string firstName,
			string lastName,
			string mi,
			string address1, 
			string address2,
			string city,
			string state,
			string postalCode,
			string countryCode,
			string primaryPhone,
			string emailAddress) :this()
		{
			// The argument order is first name, last name, then middle initial. Alternate phone,
			// customer id and demographic type keep their defaults, and customerId must be set
			// before a save will pass validation.
			this.firstName=firstName;
			this.lastName=lastName;
			this.mi = mi;
			this.address1=address1;
			this.address2=address2;
			this.city=city;
			this.stateProv=state;
			this.postalCode=postalCode;
			this.countryCode=countryCode;
			this.primaryPhone=primaryPhone;
			this.emailAddress=emailAddress;
		}

		/// <summary>
		/// This method should validate the properties to ensure 
		/// that if we save a new record that it will be correct.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		protected virtual bool IsValidForSaveNew()
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Basic Address Validation for save new.";
				return IsValidForSave();
			}
			catch(VaultException ve)
			{
				// This pattern is used throughout the class. A VaultException is handled and
				// rethrown as is; any other exception is wrapped once with newLocation. Each
				// method updates newLocation before each step so the wrapper names the step that
				// failed.
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// This method should validate the properties to ensure 
		/// that if we save an existing record that it will be correct.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		protected virtual bool IsValidForSaveExisting()
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Basic Address Validation for save existing.";
				return IsValidForSave();
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// This method should validate the properties to ensure 
		/// that if we save the properties that it will be correct.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		protected virtual bool IsValidForSave()
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Basic Address Validation";
				// Only the customer id and the address block are checked; names, phones and e-mail
				// are not part of the save check. The && stops at the first failure, so the
				// message properties describe that failure alone.
				return (IsValidCustomerID()
					&& IsValidAddress());
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Builds the parameter array for save.
		/// </summary>
		/// <param name="parameters"> The array to write to.</param>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string newLocation="";

			try
			{
				newLocation = "Adding parameters for save";
				// Parameter sizes mirror the validators: 40 for the address lines, city and state,
				// 10 for the postal code, 3 for the country, 17 for the phones and 256 for e-mail.
				parameters.Add(new Parameter("@Address1", DataTypes.VarChar, ParamDirections.Input, address1, 40));

			    // Blank optional values go to the database as NULL rather than empty strings.
			    // Address1, City, StateProv and PostalCd are sent as they stand, even when empty.
			    if(address2==null || address2.Trim().Length==0)
				    parameters.Add(new Parameter("@Address2", DataTypes.VarChar, ParamDirections.Input, DBNull.Value, 40));
			    else
				    parameters.Add(new Parameter("@Address2", DataTypes.VarChar, ParamDirections.Input, address2, 40));

				parameters.Add(new Parameter("@City", DataTypes.VarChar, ParamDirections.Input, city, 40));
				parameters.Add(new Parameter("@StateProv", DataTypes.VarChar, ParamDirections.Input, stateProv, 40));
				parameters.Add(new Parameter("@PostalCd", DataTypes.VarChar, ParamDirections.Input, postalCode, 10));

			    if(countryCode==null || countryCode.Trim().Length==0)
				    parameters.Add(new Parameter("@CountryCd", DataTypes.Char, ParamDirections.Input, DBNull.Value, 3));
			    else
				    parameters.Add(new Parameter("@CountryCd", DataTypes.Char, ParamDirections.Input, countryCode, 3));

				parameters.Add(new Parameter("@ValidAddressFl", DataTypes.Bit, ParamDirections.Input, validAddressFlag, 1));


			    if(primaryPhone==null || primaryPhone.Trim().Length==0)
				    parameters.Add(new Parameter("@PrimaryPhone", DataTypes.VarChar, ParamDirections.Input, DBNull.Value, 17));
			    else
				    parameters.Add(new Parameter("@PrimaryPhone", DataTypes.VarChar, ParamDirections.Input, primaryPhone, 17));


			    if(alternatePhone==null || alternatePhone.Trim().Length==0)
				    parameters.Add(new Parameter("@AlternatePhone", DataTypes.VarChar, ParamDirections.Input, DBNull.Value, 17));
			    else
				    parameters.Add(new Parameter("@AlternatePhone", DataTypes.VarChar, ParamDirections.Input, alternatePhone, 17));

			    if(emailAddress==null || emailAddress.Trim().Length==0)
				    parameters.Add(new Parameter("@Email", DataTypes.VarChar, ParamDirections.Input, DBNull.Value, 256));
			    else
				    parameters.Add(new Parameter("@Email", DataTypes.VarChar, ParamDirections.Input, emailAddress, 256));



				parameters.Add(new Parameter("@CustomerID", DataTypes.Int, ParamDirections.Input, customerId, 4));
				parameters.Add(new Parameter("@DemographicType", DataTypes.Char, ParamDirections.Input, demographicTypeCode, 1));
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Builds the parameter array for save new.
		/// </summary>
		/// <param name="parameters"> The output list of parameters.</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string newLocation="";

			try
			{
				newLocation = "Adding parameters for insert";
				BuildSaveParameters(ref parameters);				
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Builds the parameter array for save existing.
		/// </summary>
		/// <param name="parameters">The output list of parameters.</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string newLocation="";

			try
			{
				newLocation = "Adding parameters for update";
				// Update parameters are the shared save parameters plus @AddressID. The insert
				// sends no id because it receives one back from the procedure.
				parameters.Add(new Parameter("@AddressID", DataTypes.Int, ParamDirections.Input, addressId, 4));
				BuildSaveParameters(ref parameters);
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Saves to db when SaveNew is requested.  This should be used when a
		/// new record needs inserted as opposed to when a record needs updated.
		/// </summary>
		protected virtual void SaveNew()
		{			
			string newLocation="";
			SqlAccessor sqlAccessor=null;
			ArrayList parameters=null;
			
			try
			{
				//Clear the Vault Message properties.
				newLocation = "Clearing Messages";
				// Messages are cleared before validation, so a failed check leaves only its own
				// message. A rejected save returns early with that check's messageNumber of 100;
				// nothing is thrown.
				ClearMessages();

				//Check to see if the address is in a valid state.
				if(!IsValidForSaveNew())
					return;

				//Call the SqlAccessor's stored procedure
				newLocation="Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);				
				parameters = new ArrayList();
				BuildSaveNewParameters(ref parameters);
		
				//Create the Address record and get the addressId
				newLocation="Creating Address Record";			
				// The id is zeroed before the call so that, if the insert throws, Loaded reports
				// false rather than the id of an earlier record.
				addressId = 0;
				// The value read back under @AddressID is stored as the new id, and the success
				// message carries it under the #m#AddressId#m# token.
				addressId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@AddressID", 
					ref parameters);				
				messageNumber = 0;
				messageText = "Address " + addressId.ToString() + " was inserted successfully.";		
				messageCode = "Business.Membership.Address.SaveNew.AddressInsertSuccessful";
				messageParams.Add("#m#AddressId#m#", addressId);
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
			finally
			{
				parameters = null;
				sqlAccessor = null;
			}
		}

		/// <summary>
		/// Saves to db when SaveNew is requested within a transaction. 
		/// This should be used when a
		/// new record needs inserted as opposed to when a record needs updated.
		/// </summary>
		/// <param name="conn">The SqlConnection to use.</param>
		/// <param name="trans">The SqlTransaction to use.</param>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{			
			string newLocation="";
			SqlAccessor sqlAccessor=null;
			ArrayList parameters=null;
			
			try
			{
				//Clear the Vault Message properties.
				newLocation = "Clearing Messages";
				ClearMessages();

				//Check to see if the address is in a valid state.
				if(!IsValidForSaveNew())
					return;

				//Call the SqlAccessor's stored procedure
				newLocation="Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);				
				parameters = new ArrayList();
				BuildSaveNewParameters(ref parameters);
		
				//Create the Address record and get the addressId
				newLocation="Creating Address Record within a transaction";			
				// Unlike the non-transactional SaveNew, addressId is not zeroed first, so it keeps
				// its previous value if this call throws. Nothing here commits, rolls back or
				// closes the caller's connection or transaction.
				addressId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@AddressID", 
					ref parameters, ref conn, ref trans);
				messageNumber = 0;
				messageText = "Address " + addressId.ToString() + " was inserted successfully.";		
				messageCode = "Business.Membership.Address.SaveNew.AddressInsertSuccessful";
				messageParams.Add("#m#AddressId#m#", addressId);
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
			finally
			{
				parameters = null;
				sqlAccessor = null;
			}
		}


		/// <summary>
		/// Saves to the db when SaveExisting is requested.  This should be used 
		/// when a record is needing updated as opposed to a record needing added.
		/// </summary>
		protected virtual void SaveExisting()
		{			
			string newLocation="";
			SqlAccessor sqlAccessor=null;
			ArrayList parameters=null;
			int rows=0;
			
			try
			{
				//Clear the Vault Message properties.
				newLocation = "Clearing Messages";
				// A rejected update is reported the same way: an early return with the failing
				// check's message, and no exception.
				ClearMessages();

				//Check to see if the address is in a valid state.
				if(!IsValidForSaveExisting())
					return;

				//Call the SqlAccessor's stored procedure
				newLocation="Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);				
				parameters = new ArrayList();
				BuildSaveExistingParameters(ref parameters);
		
				//Update the Address record.
				newLocation="Updating Address Record";			
				// The update reports the affected row count through @RowCount. Zero rows is not an
				// exception but a message numbered 1000, so callers must read messageNumber to
				// tell a missed update from a successful one.
				rows = sqlAccessor.RunSPReturnNumber(SP_SAVEEXISTINGNAME, "@RowCount", 
					ref parameters);


				messageNumber = 0;
				if(rows == 0)
				{
					messageNumber = 1000;
					messageText = "This address record was not updated.";
					messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateFailed";
				}
				else
				{
					messageText = "Address " + this.addressId.ToString() + " was updated successfully.";		
					messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateSuccessful";
					messageParams.Add("#m#AddressId#m#", addressId);
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
			finally
			{
				parameters = null;
				sqlAccessor = null;
			}
		}

		/// <summary>
		/// Saves to the db when SaveExisting is requested in a transaction.  
		/// This should be used when a record is needing updated as opposed to 
		/// a record needing added.
		/// </summary>
		/// <param name="conn">The SqlConnection to use.</param>
		/// <param name="trans">The SqlTransaction to use.</param>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{			
			string newLocation="";
			SqlAccessor sqlAccessor=null;
			ArrayList parameters=null;
			int rows=0;
			
			try
			{
				//Clear the Vault Message properties.
				newLocation = "Clearing Messages";
				ClearMessages();

				//Check to see if the address is in a valid state.
				if(!IsValidForSaveExisting())
					return;

				//Call the SqlAccessor's stored procedure
				newLocation="Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);				
				parameters = new ArrayList();
				BuildSaveExistingParameters(ref parameters);
		
				//Update the Address record.
				newLocation="Updating Address Record";			
				rows = sqlAccessor.RunSPReturnNumber(SP_SAVEEXISTINGNAME, "@RowCount", 
					ref parameters, ref conn, ref trans);


				messageNumber = 0;
				// The outcome rules match SaveExisting(): zero rows gives number 1000 and no
				// exception.
				if(rows == 0)
				{
					messageNumber = 1000;
					messageText = "This address record was not updated.";
					messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateFailed";
				}
				else
				{
					messageText = "Address " + this.addressId.ToString() + " was updated successfully.";		
					messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateSuccessful";
					messageParams.Add("#m#AddressId#m#", addressId);
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
			finally
			{
				parameters = null;
				sqlAccessor = null;
			}		
		}



		/// <summary>
		/// Gets Address information from the db.  The address Id of this instance should already be
		/// set or this will fail.
		/// </summary>
		public virtual void Load()
		{
			string newLocation="";
			SqlDataReader drAddress=null;
			SqlAccessor sqlAccessor=null;
			ArrayList parameters=null;

			try
			{
				//Clear the Vault Message properties.
				newLocation = "Clearing Messages";
				ClearMessages();

				//Call the SqlAccessor's stored procedure
				newLocation="Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				//Get the address information.
				newLocation="Retrieving data";			
				parameters.Add(new Parameter("@AddressID", DataTypes.Int, 
					ParamDirections.Input, addressId, 4));				
				drAddress = sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, 
					ref parameters);
				// Only the first row is read. When none is found, the fields keep their current
				// values and messageNumber becomes 1000; no exception is thrown.
				if(drAddress.Read())
				{
					// SetValues also overwrites addressId with the value from the row.
					SetValues(drAddress);

					//The Address is loaded set the message properties for success.
					messageNumber = 0;
					messageText = "Address Loaded Succesfully";
					messageCode = "Business.Membership.Address.Load.AddressLoadSuccessful";
				}
				else
				{
					//No address was found so set some message properties to inform the caller.
					messageNumber = 1000;
					messageText = "No Address record was found for the id: " + this.addressId.ToString();
					messageCode = "Business.Membership.Address.Load.AddressNotFound";
					messageParams.Add("#m#AddressId#m#", addressId);
				}
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
			finally
			{
				parameters = null;
				sqlAccessor = null;

				// The reader is closed in finally so it is released even when SetValues or the
				// message code throws.
				if(drAddress != null)
				{
					drAddress.Close();
					drAddress = null;
				}
			}
		}

		/// <summary>
		/// Gets the address information from the db.  You must pass the addressId.
		/// </summary>
		/// <param name="addressID">The address Id to load.</param>
		public virtual void Load(int addressID)
		{	
			string newLocation = "";

			try
			{
				newLocation = "Loading for AddressID: " + addressID.ToString();
				
				// The id is set before Load() because Load reads it from the field. On a not-found
				// result the instance keeps this id, so a non-zero value leaves Loaded true even
				// though nothing was read.
				addressId=addressID;

				//Call the default load.
				Load();
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Takes the properties from the SqlDataReader and stores them in this instance.
		/// </summary>
		/// <param name="reader">A SqlDataReader containing the address fields.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string newLocation="";

			try
			{
				newLocation = "Getting AddressID from the reader";
				// The reader must supply every column named by the field constants, including
				// DemographicTypeCode, DemographicTypeDescr and ShipToFl.
				this.addressId=SqlAccessor.GetIntValue(reader,ADDRESSIDFIELD);

				newLocation = "Getting Address1 from the reader";
				this.address1=SqlAccessor.GetStringValue(reader,ADDRESS1FIELD);

				newLocation = "Getting Address2 from the reader";
				this.address2=SqlAccessor.GetStringValue(reader,ADDRESS2FIELD);

				newLocation = "Getting City from the reader";
				this.city=SqlAccessor.GetStringValue(reader,CITYFIELD);

				newLocation = "Getting StateProv from the reader";
				this.stateProv=SqlAccessor.GetStringValue(reader,STATEPROVFIELD);

				newLocation = "Getting Postal Code from the reader";
				this.postalCode=SqlAccessor.GetStringValue(reader,POSTALCODEFIELD);

				newLocation = "Getting Country Code from the reader";
				this.countryCode=SqlAccessor.GetStringValue(reader,COUNTRYCODEFIELD);

				newLocation = "Getting ValidAddressFl from the reader";
				this.validAddressFlag=SqlAccessor.GetBoolValue(reader,VALIDADDRESSFLFIELD);

				newLocation = "Getting Primary Phone from the reader";
				this.primaryPhone=SqlAccessor.GetStringValue(reader,PRIMARYPHONEFIELD);

				newLocation = "Getting Alternate Phone from the reader";
				this.alternatePhone=SqlAccessor.GetStringValue(reader,ALTERNATEPHONEFIELD);

				newLocation = "Getting Email Address from the reader";
				this.emailAddress=SqlAccessor.GetStringValue(reader,EMAILADDRESSFIELD);

				newLocation = "Getting CustomerID from the reader";
				this.customerId=SqlAccessor.GetIntValue(reader,CUSTOMERIDFIELD);

				newLocation = "Getting DemographicType from the reader";
				this.demographicTypeCode=SqlAccessor.GetStringValue(reader,DEMOGRAPHICTYPECODEFIELD);

				newLocation = "Getting DemographicType from the reader";
				this.demographicTypeDescr=SqlAccessor.GetStringValue(reader,DEMOGRAPHICTYPEDESCRFIELD);

				newLocation = "Getting ShipToFl from the reader";
				this.shipToFlag = SqlAccessor.GetBoolValue(reader,SHIPTOFL);
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Takes the properties from the DataRowView and stores them in this instance.
		/// </summary>
		/// <param name="row">A DataRowView containing the address fields.</param>
		public virtual void SetValues(System.Data.DataRowView row)
		{
			string newLocation="";

			try
			{
				newLocation = "Getting AddressID from the row";
				// The row form reads neither demographic field nor the ship-to flag; those keep
				// whatever values the instance already had.
				this.addressId=SqlAccessor.GetIntValue(row,ADDRESSIDFIELD);

				newLocation = "Getting Address1 from the row";
				this.address1=SqlAccessor.GetStringValue(row,ADDRESS1FIELD);

				newLocation = "Getting Address2 from the row";
				this.address2=SqlAccessor.GetStringValue(row,ADDRESS2FIELD);

				newLocation = "Getting City from the row";
				this.city=SqlAccessor.GetStringValue(row,CITYFIELD);

				newLocation = "Getting StateProv from the row";
				this.stateProv=SqlAccessor.GetStringValue(row,STATEPROVFIELD);

				newLocation = "Getting Postal Code from the row";
				this.postalCode=SqlAccessor.GetStringValue(row,POSTALCODEFIELD);

				newLocation = "Getting Country Code from the row";
				this.countryCode=SqlAccessor.GetStringValue(row,COUNTRYCODEFIELD);

				newLocation = "Getting ValidAddressFl from the row";
				this.validAddressFlag=SqlAccessor.GetBoolValue(row,VALIDADDRESSFLFIELD);

				newLocation = "Getting Primary Phone from the row";
				this.primaryPhone=SqlAccessor.GetStringValue(row,PRIMARYPHONEFIELD);

				newLocation = "Getting Alternate Phone from the row";
				this.alternatePhone=SqlAccessor.GetStringValue(row,ALTERNATEPHONEFIELD);

				newLocation = "Getting Email Address from the row";
				this.emailAddress=SqlAccessor.GetStringValue(row,EMAILADDRESSFIELD);

				newLocation = "Getting CustomerID from the row";
				this.customerId=SqlAccessor.GetIntValue(row,CUSTOMERIDFIELD);
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}



		/// <summary>
		/// Saves the address object to the db.  This method will determine
		/// if we should insert or update a record and calls the appropriate method.
		/// </summary>
		public virtual void Save() //Save
		{
			string newLocation = "";
			
			try
			{
				//Clear the Vault Message properties.
				newLocation = "Clearing Messages";
				ClearMessages();

				//Check to see if the addresss needs inserted or updated.
				newLocation="Saving the record";

				// isDirty alone selects an update and is tested first, so a record that is both
				// dirty and deleted is updated, not deleted. A clean record with IsDeleted set is
				// left alone by this overload; only the transactional Save deletes.
				if(this.isDirty)
				{
					//This is an update request if isDirty is true.
					newLocation="Saving existing Address";
					this.SaveExisting();
				}
				else if(!this.IsDirty && !IsDeleted)
				{
					//This IS an insert request if isDirty is false.
					newLocation="Saving new Address";
					this.SaveNew();
				}
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }	
		}

		/// <summary>
		/// Deletes the address of this customer and demographic type
		/// within the given transaction.
		/// </summary>
		/// <param name="conn">The SqlConnection to use.</param>
		/// <param name="trans">The SqlTransaction to use.</param>
		public virtual void Delete(ref SqlConnection conn, ref SqlTransaction trans) 
		{
			string newLocation = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				// Messages are not cleared here; Save(conn, trans) clears them before it calls in.
				newLocation="Deleting Address.";

				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// The delete is keyed by customer id and demographic type. addressId is not sent
				// and appears only in the message.
				parameters.Add(new Parameter("@CustomerID", DataTypes.Int, ParamDirections.Input, customerId, 4));
				parameters.Add(new Parameter("@DemographicType", DataTypes.Char, ParamDirections.Input, demographicTypeCode, 1));
				sqlAccessor.RunSP(SP_DELETE, ref parameters, ref conn, ref trans);

				messageNumber = 0;
				messageText = "Address " + this.addressId.ToString() + " was updated successfully.";		
				messageCode = "Business.Membership.Address.SaveExisting.AddressUpdateSuccessful";
				messageParams.Add("#m#AddressId#m#", addressId);
			}
			catch(VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", newLocation, true, false);
			}	
		}

		/// <summary>
		/// Saves the address object to the db.  This method will determine
		/// if we should insert, update or delete a record and calls the appropriate method.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans) //Save
		{
			string newLocation = "";
			
			try
			{
				//Clear the Vault Message properties.
				newLocation = "Clearing Messages";
				ClearMessages();

				//Check to see if the addresss needs inserted or updated.
				newLocation="Saving the record";

				// The order matches Save(): dirty means update, clean and not deleted means
				// insert, and delete runs only for a clean record with IsDeleted set.
				if(this.isDirty)
				{
					//This is an update request if isDirty is true.
					newLocation="Saving existing Address";
					this.SaveExisting(ref conn, ref trans);
				}
				else if(!this.IsDirty && !IsDeleted)
				{
					//This IS an insert request if isDirty is false.
					newLocation="Saving new Address";
					this.SaveNew(ref conn, ref trans);
				}
				else if (IsDeleted)
				{
					this.Delete(ref conn, ref trans);
				}
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }	
		}

		/// <summary>
		/// Validates the Address including the Address1, Address2, City, 
		/// StateProv, PostalCode, and CountryCode.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidAddress() //IsValidAddress
		{		
			string newLocation = "";

			try
			{
				newLocation = "Validating the address";

				// The flag is reset first so that any failed check leaves it false;
				// BuildSaveParameters sends this flag as @ValidAddressFl.
				validAddressFlag=false;

				if(address1==null)
					address1="";
				// address1 is trimmed here because IsValidAddress1 measures it as it stands. The
				// other field validators trim their own fields, so running validation rewrites the
				// stored values, with nulls becoming empty strings.
				address1 = address1.Trim();

				// A blank first line skips every field check and still marks the address valid.
				// Such an address saves with ValidAddressFl set, whatever the city, state, postal
				// code or country hold.
				if(!string.IsNullOrEmpty(address1))
				{
					if(!IsValidAddress1())
						return false;

					if(!IsValidAddress2())
						return false;

					if(!IsValidCity())
						return false;

					if(!IsValidStateProv())
						return false;

					if(!IsValidPostalCode())
						return false;

					if(!IsValidCountryCode())
						return false;
				}
				validAddressFlag=true;
				messageNumber=0;
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}
		
		/// <summary>
		/// Validates the AddressId.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidAddressID() //IsValidAddressID
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating AddressID";
				// Zero reads as unassigned, the same test Loaded uses.
				if(addressId.Equals(0))
				{
					messageNumber = 100;
					messageText = "AddressID must be assigned.";
					messageCode = "Business.Membership.Address.IsValidAddressID.AddressIdNotSpecified";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the FirstName.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidFirstName() //IsValidFirstName
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating FirstName";

				if(firstName==null)
					firstName="";
				firstName=firstName.Trim();
								
				if(firstName.Length==0)
				{
					messageNumber = 100;
					messageText = "First name must have a value.";
					messageCode = "Business.Membership.Address.IsValidFirstName.FirstNameNotSpecified";
					return false;
				}
				if(!SqlAccessor.IsValidVarChar(firstName, 30))
				{
					messageNumber = 100;
					messageText = "First Name too long.";
					messageCode = "Business.Membership.Address.IsValidFirstName.FirstNameTooLong";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the MiddleInitial.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidMiddleInitial() //IsValidMiddleInitial
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating MI";

				if(this.mi==null)
					mi="";
				mi=mi.Trim();
								
				if(!SqlAccessor.IsValidChar(mi,1))
				{
					messageNumber = 100;
					messageText = "Middle Initial too long.";
					messageCode = "Business.Membership.Address.IsValidMiddleInitial.MiddleInitialTooLong";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the LastName.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidLastName() //IsValidLastName
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating LastName";

				if(lastName==null)
					lastName="";
				lastName=lastName.Trim();
								
				if(lastName.Length==0)
				{
					messageNumber = 100;
					messageText = "Last name must have a value.";
					messageCode = "Business.Membership.Address.IsValidLastName.LastNameNotSpecified";
					return false;
				}
				if(!SqlAccessor.IsValidVarChar(lastName,50))
				{
					messageNumber = 100;
					messageText = "Last Name too long.";
					messageCode = "Business.Membership.Address.IsValidLastName.LastNameTooLong";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the Address1.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidAddress1() //IsValidAddress1
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating Address1";

				if(!SqlAccessor.IsValidVarChar(address1, 40))
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: Address1 too long.";
					messageCode = "Business.Membership.Address.IsValidAddress1.Address1TooLong";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the Address2.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidAddress2() //IsValidAddress2
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating Address2";

				if(this.address2==null)
					address2="";
				address2 = address2.Trim();

				if(!SqlAccessor.IsValidChar(address2, 40))
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: Address2 too long.";
					messageCode = "Business.Membership.Address.IsValidAddress2.Address2TooLong";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the City.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidCity() //IsValidCity
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating City";
				if(city==null)
					city="";
				city=city.Trim();
								
				if(city.Length==0)
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: City must have a value.";
					messageCode = "Business.Membership.Address.IsValidCity.CityNotSpecified";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				if(!SqlAccessor.IsValidVarChar(city, 40))
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: City too long.";
					messageCode = "Business.Membership.Address.IsValidCity.CityTooLong";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the StateProv.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidStateProv() //IsValidStateProv
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating StateProv";

				if(stateProv==null)
					stateProv="";
				stateProv=stateProv.Trim();
								
				if(stateProv.Length==0)
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: StateProv must have a value.";
					messageCode = "Business.Membership.Address.IsValidStateProv.StateProvNotSpecified";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				if(!SqlAccessor.IsValidVarChar(stateProv, 40))
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: StateProv too long.";
					messageCode = "Business.Membership.Address.IsValidStateProv.StateProvTooLong";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);					
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the PostalCode by ensuring the length is allowed.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidPostalCode() //IsValidPostalCode
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating PostalCode";

				if(postalCode==null)
					postalCode="";
				postalCode=postalCode.Trim();
								
				if(postalCode.Length==0)
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: PostalCode must have a value.";
					messageCode = "Business.Membership.Address.IsValidPostalCode.PostalCodeNotSpecified";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				else if (this.PostalCode.Length < 3 || this.PostalCode.Length > 10)
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: Postal Code length must be between 3 and 10 characters.";
					messageCode = "Business.Membership.Address.IsValidPostalCode.PostalCodeInvalidRange";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the postal code given to ensure it's a valid us format.
		/// </summary>
		/// <param name="postalCode">The postal code to validate.</param>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidUSPostalCode(string postalCode)
		{
			string newLocation = "";
			
			try
			{
				// A null postalCode makes Regex.IsMatch throw ArgumentNullException, which is
				// wrapped in a VaultException.
				if(!Regex.IsMatch(postalCode, VALIDATOR_USPOSTALCODE))
				{
					messageNumber = 100;
					messageText = "Invalid US Postal Code format.";
					messageCode = "Business.Membership.Address.IsValidUSPostalCode.USPostalCodeFormatNotValid";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the Country code.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidCountryCode() //IsValidCountryCode
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating CountryCode";

				if(this.countryCode==null)
					countryCode="";
				countryCode=countryCode.Trim();
								
				if(CountryCode.Length==0)
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: CountryCode must have a value.";
					messageCode = "Business.Membership.Address.IsValidCountryCode.CountryCodeNotSpecified";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);
					return false;
				}
				if(!SqlAccessor.IsValidChar(countryCode, 3))
				{
					messageNumber = 100;
					messageText = demographicTypeDescr + " Address: CountryCode too long.";
					messageCode = "Business.Membership.Address.IsValidCountryCode.CountryCodeTooLong";
					messageParams.Add("#m#DemographicTypeDescr#m#", demographicTypeDescr);					
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the phone number.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidPhoneNumber(string phoneNumber)
		{		
			AppConfig appConfig=null;
			string newLocation = "";
			
			try 
			{
				// A null number passes without any check. The primary and alternate validators
				// turn null into "" and return early on empty values, so from them only non-empty
				// trimmed numbers arrive here.
				if(phoneNumber==null)
					return true;

				appConfig=AppConfig.GetInstance();
				string countryCode = appConfig.GetProgramVariable("DomesticCountryCode");

				//default to domestic federal validation procedures
				if((countryCode=="USA" && (this.countryCode==null || this.CountryCode.Trim().Length==0)) ||
					(this.countryCode!=null && this.countryCode.Trim()=="USA"))
				{
					newLocation = "Checking for a valid us format number.";
					// IsValidUSPhone sets its own message on failure, and IsValidPrimaryPhone or
					// IsValidAlternatePhone then overwrites it with a field-specific one.
					return IsValidUSPhone(phoneNumber);
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the US phone number.
		/// </summary>
		/// <param name="phoneNumber">The phone number to validate.</param>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidUSPhone(string phoneNumber)
		{
			string newLocation = "";
			
			try
			{
				// The number is not trimmed here, so surrounding spaces fail the match; the field
				// validators trim before calling.
				if(!Regex.IsMatch(phoneNumber, VALIDATOR_USPHONE))
				{
					messageNumber = 100;
					messageText = "Invalid US Phone Number format.";
					messageCode = "Business.Membership.Address.IsValidUSPhone.USPhoneFormatNotValid";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the primary phone number.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidPrimaryPhone()
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Preparing number for validation.";

				if(primaryPhone==null)
					primaryPhone="";
				primaryPhone=primaryPhone.Trim();

				if(primaryPhone.Length==0)
				{
					return true;
				}

				newLocation = "Validating primary phone number length";

				// 17 matches the @PrimaryPhone parameter size. Length is checked before format, so
				// an overlong number reports TooLong rather than NotValid.
				if(!SqlAccessor.IsValidChar(primaryPhone, 17))
				{
					messageNumber = 100;
					messageText = "PrimaryPhone too long.";
					messageCode = "Business.Membership.Address.IsValidPrimaryPhone.PrimaryPhoneTooLong";
					return false;
				}

				newLocation = "Validating PrimaryPhone";

				if(!IsValidPhoneNumber(this.primaryPhone))
				{
					messageNumber = 100;
					messageText = "PrimaryPhone is not a valid phone number.";
					messageCode = "Business.Membership.Address.IsValidPrimaryPhone.PrimaryPhoneNotValid";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the alternate phone number.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidAlternatePhone()
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Preparing number for validation.";

				if(alternatePhone==null)
					alternatePhone="";
				alternatePhone=alternatePhone.Trim();

				if(alternatePhone.Length==0)
				{
					return true;
				}

				newLocation = "Validating alternate phone number length";

				// The limit of 17 matches the @AlternatePhone parameter size, and the length check
				// again runs before the format check.
				if(!SqlAccessor.IsValidChar(alternatePhone, 17))
				{
					messageNumber = 100;
					messageText = "AlternatePhone too long.";
					messageCode = "Business.Membership.Address.IsValidAlternatePhone.AlternatePhoneTooLong";
					return false;
				}

				newLocation = "Validating AlternatePhone";

				if(!IsValidPhoneNumber(this.alternatePhone))
				{
					messageNumber = 100;
					messageText = "AlternatePhone is not a valid phone number.";
					messageCode = "Business.Membership.Address.IsValidAlternatePhone.AlternatePhoneNotValid";
					return false;
				}

				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the email address.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidEmailAddress() 
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating EmailAddress";

				if(this.emailAddress==null)
					emailAddress="";
				emailAddress=emailAddress.Trim();
								
				if(emailAddress.Length==0)
				{
					return true;
				}

				// 256 matches the @Email parameter size. A blank e-mail passes earlier, and the
				// save sends it as NULL.
				if(!SqlAccessor.IsValidChar(emailAddress,256))
				{
					messageNumber = 100;
					messageText = "EmailAddress too long.";
					messageCode = "Business.Membership.Address.IsValidEmailAddress.EmailAddressTooLong";
					return false;
				}

				newLocation = "Validating Email Address formatting.";
				if(!Regex.IsMatch(emailAddress, VALIDATOR_EMAIL))
				{
					messageNumber = 100;
					messageText = "Invalid Email address format.";
					messageCode = "Business.Membership.Address.IsValidEmailAddress.EmailAddressNotValid";
					return false;
				}

				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}

		/// <summary>
		/// Validates the customer id.
		/// </summary>
		/// <returns>True if valid, false otherwise.</returns>
		public virtual bool IsValidCustomerID()  //IsValidCustomer
		{			
			string newLocation = "";
			
			try
			{
				newLocation = "Validating CustomerID";
				// Zero means no customer is assigned. As the first save check, a missing customer
				// id blocks the save before any address field is examined.
				if(customerId.Equals(0))
				{
					messageNumber = 100;
					messageText = "Customer ID must be assigned.";
					messageCode = "Business.Membership.Address.IsValidCustomerID.CustomerIdNotSpecified";
					return false;
				}
				return true;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
	}

		/// <summary>
		/// Determines if the address is a PO Box address.
		/// </summary>
		/// <returns>True if it is a PO Box, false otherwise.</returns>
		public virtual bool IsPOBAddress()
		{			
			string newLocation = "";
			
			try
			{
				// The pattern is unanchored and case-insensitive, so a match anywhere in the
				// combined lines counts, and 0 is accepted in place of o. It needs a p, an o and
				// trailing digits, with "ost", "st.", "ffice", "fc." and "box" or "bx" as optional
				// pieces. "P.O. Box 12", "PO Box 12", "Post Office Box 12", "POB 12" and "p0 #12"
				// all match, while "PO Box" with no number does not.
				string PobPattern = @"p([o0]st|(st)?\s*\.)?\s*[o0](ffice|(fc)?\s*\.?)?\s*(b([o0]x|x?\s*\.?)?)?\s*#?\s*\d+";
				// Both lines are searched as one string, so a box number in either line, or split
				// across them, is found. A null address1 or address2 throws here, and the generic
				// catch wraps that in a VaultException.
				string SearchAddress = address1.Trim()+" "+address2.Trim();

				Regex pob=new Regex(PobPattern,RegexOptions.IgnoreCase);

				newLocation = "Testing for PO Box address";

				// Here messageNumber 100 reports a match, not a validation failure; callers should
				// go by the bool return.
				if(pob.IsMatch(SearchAddress))
				{
					messageNumber = 100;
					messageText = "Address is a PO Box.";
					messageCode = "Business.Membership.Address.IsPOBAddress.AddressIsPOBox";
					return true;
				}

				messageNumber = 0;
				messageText = "Address is not a PO Box.";
				messageCode = "Business.Membership.Address.IsPOBAddress.AddressIsNotPOBox";
				return false;
			}
		    catch(VaultException ve)
		    {
				ve.Handle(ve, "");
				throw ve;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}


		/// <summary>
		/// Formats a phone number in a us phone format.
		/// </summary>
		/// <param name="phoneNumber">The number to format.</param>
		/// <returns>The formatted phone number.</returns>
		public static string FormatUsPhoneNumber(string phoneNumber)
		{
			string newLocation = "";
			string tempPhone = "";

			try
			{
				newLocation = "Formatting Phone";

				// Only parentheses, spaces and hyphens are removed; dots, plus signs and other
				// characters stay. A null phoneNumber throws here and is wrapped in a
				// VaultException.
				phoneNumber = phoneNumber.Replace("(", "").Replace(" ", "").Replace(")", "").Replace("-", "");

				// Seven characters become "555-1234" from "5551234", and ten become "(555)
				// 123-4567" from "5551234567". Any other length, such as "+15551234567" or
				// "555.123.4567", comes back stripped but otherwise unchanged.
				if (phoneNumber.Length == 7)
				{
					tempPhone = phoneNumber.Substring(0,3) + "-" + phoneNumber.Substring(3,4);
				}
				else if (phoneNumber.Length == 10)
				{
					tempPhone = "(" + phoneNumber.Substring(0,3) + ") " + phoneNumber.Substring(3,3) + "-" + phoneNumber.Substring(6,4);
				}
				else
				{
					tempPhone = phoneNumber;
				}

				return tempPhone;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}


		/// <summary>
		/// Clears the message properties.
		/// </summary>
		public virtual void ClearMessages()
		{
			string newLocation="";
			
			try
			{
				newLocation = "Clearing Message properties";
				// Message numbers in this class: 0 for success, 100 for a failed check or a PO box
				// match, and 1000 for a record not found or not updated.
				this.messageText = "";
				this.messageCode = "";
				// Several paths add the same key, such as #m#AddressId#m#. Clearing keeps
				// messageParams from carrying entries left by an earlier call on the same
				// instance.
				this.messageParams.Clear();
				this.messageNumber = 0;
			}
		    catch(Exception e)
		    {
				throw new VaultException(e, "", newLocation, true, false);
		    }
		}
    }
}
