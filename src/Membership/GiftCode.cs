/*
 * Holds one gift code record and moves it between memory and the database through stored
 * procedures run by SqlAccessor. Load looks a row up by its code string, and SetValues copies the
 * columns into the protected fields, turning an Available code into Expired once its expiration
 * date has passed. Save sends a positive id to SaveExisting and any other id to SaveNew; both run
 * the validators first and, on failure, return quietly with the reason left in the base-class
 * message fields. The update parameter list adds the id ahead of the shared list that
 * BuildSaveParameters builds. Unexpected exceptions are wrapped in VaultException with the step
 * that was running, and Save and Delete accept a caller's connection and transaction.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using System.ComponentModel;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// Business layer GiftCode class
	/// </summary>
	public class GiftCode : VaultObjectBase
	{
		#region Constants
		//Stored Procedures
		protected virtual string SP_SAVEEXISTINGNAME { get { return "SaveExistingGiftCode"; } }
		/// <summary>
		/// Because these names are virtual, a subclass can override them and redirect SaveNew,
		/// SaveExisting, Load and Delete to other procedures without changing those method bodies.
		/// </summary>
		protected virtual string SP_SAVENEWNAME { get { return "SaveNewGiftCode"; } }
		protected virtual string SP_GETGIFTCODEBYCODE { get { return "GetCustomerGiftCodeByGiftCode"; } }
		protected virtual string SP_DELETE { get { return "DeleteGiftCode"; } }

		//Database Fields
		private const string GIFTCODEIDFIELD = "AccountGiftID";
		/// <summary>
		/// These are the column names SetValues reads. The save parameters use their own @-names,
		/// so renaming a column here changes only the reading side.
		/// </summary>
		private const string CODEFIELD = "GiftCode";
		private const string ACCOUNTIDFIELD = "AccountID";
		private const string CUSTOMERIDFIELD = "CustomerID";
		private const string STATUSFIELD = "Status";
		private const string TIERIDFIELD = "TierID";
		private const string REDEMPTIONDATEFIELD = "RedemptionDate";
		private const string DECLINEDATEFIELD = "DeclineDate";
		private const string PROMOSEGMENTIDFIELD = "PromoSegmentValueID";
		private const string PRODUCTSEGMENTVALUECODEFIELD = "ProductSegmentValueCode";
		private const string ORDERIDFIELD = "OrderID";
		/// <summary>
		/// Only SetValues(SqlDataReader) reads this column, and no save parameter carries the
		/// expiration date.
		/// </summary>
		private  const string EXPIRATIONDATEIDFIELD = "ExpirationDate";

		//Enumerations
		public enum GiftStatus
		{
			/// <summary>
			/// 0 is also the default of an unassigned GiftStatus field, so an object built by the
			/// plain or id-only constructor starts out NotGenerated.
			/// </summary>
			[Description("NotGenerated")] NotGenerated = 0,
			/// <summary>
			/// CheckForExpiredDate changes only Available into Expired. Every other status keeps
			/// its value whatever the expiration date is.
			/// </summary>
			[Description("Available to Redeem")] Available = 1,
			[Description("Declined")] Declined = 2,
			[Description("Expired")] Expired = 3,
			[Description("Redeemed")] Redeemed = 4
		}

		//Validator Patterns
		public static string VALIDATOR_GIFTCODE { get { return @"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$"; } }
		#endregion

		#region Class variables
		/// <summary>
		/// Zero means no database record. Loaded is false only for 0, while Save treats 0 and
		/// negative ids alike as new records.
		/// </summary>
		protected int giftCodeID = 0;
		/// <summary>
		/// Starts empty rather than null. IsValidCode also turns null into an empty string and
		/// trims the field in place.
		/// </summary>
		protected string code = "";
		protected int accountID = 0;
        /// <summary>
        /// IsValidForSave requires this before any insert or update, yet BuildSaveParameters does
        /// not send it. It is filled from the CustomerID column on load or through the property.
        /// </summary>
        protected int customerID = 0;
		protected GiftStatus status;

		protected int tierID = 0;
		protected int orderID = 0;
		/// <summary>
		/// SetValues(SqlDataReader) loads RedemptionDate and DeclineDate and the creation
		/// constructor sets them, but neither is among the save parameters.
		/// </summary>
		protected DateTime redemptionDate;
        protected DateTime declineDate;
		protected int promoSegmentValueID;

		protected string productSegmentValueCode;
		/// <summary>
		/// Has no setter. Only SetValues(SqlDataReader) assigns it, and CheckForExpiredDate
		/// compares it right afterwards.
		/// </summary>
		protected DateTime expirationDate;

		protected GiftStatus giftStatus;
		
		protected bool isDirty = false;

		#endregion

		#region Properties
		// Gets whether this object has been loaded.
		public virtual bool Loaded
		{ get { return  !(giftCodeID == 0); }  }

		/// <summary>
		/// Writing this id changes how Save routes the object: a positive value makes Save update
		/// that record, and anything else makes it insert.
		/// </summary>
		public virtual int GiftCodeID
		{
			get { return giftCodeID; }
			set { giftCodeID = value; }
		}

		public virtual string Code
		{
			get { return code; }
			set { code = value; }
		}

		public virtual int AccountID
		{
			get { return accountID; }
			set { accountID = value; }
		}

		public virtual int CustomerID
		{
			get { return customerID; }
			set { customerID = value; }
		}

		public virtual GiftStatus Status
		{
			get { return status; }
			set { status = value; }
		}

        public virtual string StatusDescription
        {
            // Derived on each read from the current status through EnumHelper, so it reflects an
            // expiry applied by CheckForExpiredDate.
            get { return EnumHelper.DescriptionFromEnum(status); }
        }

		public virtual int TierID
		{
			get { return tierID; }
			set { tierID = value; }
		}

		public virtual int OrderID
		{
			get { return orderID; }
			set { orderID = value; }
		}

		public virtual DateTime RedemptionDate
		{
			get { return redemptionDate; }
			set { redemptionDate = value; }
		}

		public virtual DateTime DeclineDate
		{
			get { return declineDate; }
			set { declineDate = value; }
		}

		public virtual DateTime ExpirationDate
		{
			get { return expirationDate; }
		}

		public virtual int PromoSegmentValueID
		{
			get { return promoSegmentValueID; }
			set { promoSegmentValueID = value; }
		}

		public virtual string ProductSegmentValueCode
		{
			get { return productSegmentValueCode; }
			set { productSegmentValueCode = value; }
		}

		/// <summary>
		/// Only stored here. Save and the other methods in this class neither read nor change it,
		/// so callers decide when it is set.
		/// </summary>
		public virtual bool IsDirty
		{
			get { return isDirty; }
			set { isDirty = value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// The other two constructors chain to this one through this(), so any code placed here
		/// runs for all three.
		/// </summary>
		public GiftCode()
		{
		}

		//Load constructor via id
		public GiftCode(int giftCodeID): this()
		{
			// Only stores the id and reads nothing from the database, because Load looks records
			// up by code. For a positive id, Save on such an object goes to SaveExisting with
			// whatever other fields have been set.
			this.giftCodeID = giftCodeID;
		}

		// Creation Constructor. does not require giftcode id so = 0 by default.
		public GiftCode(string code, GiftStatus status, int tierID, DateTime redemptionDate,
			DateTime declineDate, int promoSegmentValueID, string productSegmentValueCode): this()
		{
			// AccountID and CustomerID are not parameters here, so they stay 0, and IsValidForSave
			// fails until CustomerID is assigned.
			this.code = code;
			this.status = status;
			this.tierID = tierID;
			this.redemptionDate = redemptionDate;
			this.declineDate = declineDate;
			this.promoSegmentValueID = promoSegmentValueID;
			this.productSegmentValueCode = productSegmentValueCode;
		}
		#endregion

		#region Utility Routines

		protected virtual bool IsValidForSaveNew()
		{
			string errorMessage = "";
			try
			{
				// The errorMessage set before each step is the text a non-VaultException is
				// wrapped with, so the message names the step that was running when the failure
				// happened.
				errorMessage = "Basic GiftCode Validation for save new.";
				return IsValidForSave();
			}
			catch(VaultException vaultExp)
			{
				// A VaultException from a deeper call is passed to its own Handle and rethrown
				// rather than wrapped again, so the innermost step's text survives through the
				// nested calls.
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// <summary>
		/// Same as IsValidForSaveNew apart from the step text. Both are separate virtual hooks, so
		/// a subclass can override insert and update validation independently.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Basic GiftCode Validation for save existing.";
				return IsValidForSave();
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		protected virtual bool IsValidForSave()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Basic GiftCode Validation";
				// Short-circuit order matters: a zero CustomerID fails first and leaves its
				// message. Otherwise IsValidGiftCode runs its own chain, which consults
				// IsValidCustomerID again.
				return IsValidCustomerID() && IsValidGiftCode();
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Builds the parameter list for the save routines
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Adding parameters for save";
				// Shared by inserts and updates. The parameters reach the accessor in this order:
				// code, account, status, tier, promo segment, order. Varchar values are sized 50
				// and integers 4 bytes.
				parameters.Add(new SqlAccessor.Parameter("@GiftCode", SqlAccessor.DataTypes.ftVarChar, SqlAccessor.ParamDirections.pdInput, code, 50));
				parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.ftInteger, SqlAccessor.ParamDirections.pdInput, AccountID, 4));
				// The enum value itself is passed for a varchar parameter, and SqlAccessor decides
				// how it becomes text. SetValues reads it back with Enum.Parse, which accepts
				// either a member name or a numeric string.
				parameters.Add(new SqlAccessor.Parameter("@Status", SqlAccessor.DataTypes.ftVarChar, SqlAccessor.ParamDirections.pdInput, status, 50));
				parameters.Add(new SqlAccessor.Parameter("@TierID", SqlAccessor.DataTypes.ftInteger, SqlAccessor.ParamDirections.pdInput, tierID, 4));
				parameters.Add(new SqlAccessor.Parameter("@PromoSegmentValueID", SqlAccessor.DataTypes.ftInteger, SqlAccessor.ParamDirections.pdInput, promoSegmentValueID, 4));
				// CustomerID, ProductSegmentValueCode and the dates are not sent, so neither save
				// writes changes to them.
				parameters.Add(new SqlAccessor.Parameter("@OrderID", SqlAccessor.DataTypes.ftInteger, SqlAccessor.ParamDirections.pdInput, OrderID, 4));
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Builds the SQL Paramater list for the Save New Method.
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string errorMessage = "";
			try
			{
				// Inserts send exactly the shared parameters and no id; the new id comes back from
				// RunSPReturnNumber in SaveNew.
				errorMessage = "Adding parameters for insert";
				// Get the base parameters.
				BuildSaveParameters(ref parameters);
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		// Builds the SQL parameter list for the Save Existing Method.
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Adding parameters for update";
				// The id is added first, so the update list is @AccountGiftID followed by the six
				// parameters from BuildSaveParameters.
				parameters.Add(new SqlAccessor.Parameter("@AccountGiftID", SqlAccessor.DataTypes.ftInteger, SqlAccessor.ParamDirections.pdInput, giftCodeID, 4));
				BuildSaveParameters(ref parameters);
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}


		/// Saves a gift code as a new record.		
		protected virtual void SaveNew()
		{
			string errorMessage = "";
			SqlAccessor myAccessor = null;
			ArrayList parameters = null;
			try
			{
				// Basic validation
				if(!IsValidForSaveNew())
				{
					// A failed validation ends the save without an exception. The failing
					// validator has already set messageNumber 100 and its text, and that is the
					// only sign to the caller that nothing was written.
					return;
				}
				// CREATE OBJECT INSTANCES
				errorMessage = "Creating instances of objects";
				// ConnectionStringKey comes from the base class. This overload passes no
				// connection or transaction to the accessor.
				myAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// CALL CHILD METHODS TO GET SP PARAMETERS
				BuildSaveNewParameters(ref parameters);
				// BUILD AND RUN THE QUERY
				errorMessage = "Creating GiftCode Record";
				//Need to clear for database in case it's not 0
				giftCodeID = 0;
				// If this call throws, giftCodeID stays at the 0 assigned just above, so Loaded
				// remains false and a retry through Save inserts again.
				giftCodeID = myAccessor.RunSPReturnNumber(this.SP_SAVENEWNAME, "@AccountGiftID", ref parameters);
				// Set the message object
				messageNumber = 0;
				// Success is reported through the base-class fields: number 0, a text with the new
				// id, the id stored under the #m#GiftCodeID#m# key. For id 57 the text is
				// 'GiftCode 57 was inserted successfully.'
				messageText = "GiftCode " + giftCodeID.ToString() + " was inserted successfully.";
				messageCode = "Business.Membership.GiftCode.SaveNew.GiftCodeInsertSuccessful";
				messageParams.Add("#m#GiftCodeID#m#", giftCodeID);
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
			finally
			{
				parameters = null;
				myAccessor = null;
			}
		}

		/// Saves a gift code as a new record, within a given SQL Connection and transaction.	
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string errorMessage = "";
			SqlAccessor myAccessor = null;
			ArrayList parameters = null;
			try
			{
				// Basic validation
				if(!IsValidForSaveNew())
				{
					return;
				}
				// CREATE OBJECT INSTANCES
				errorMessage = "Creating instances of objects";
				myAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// CALL CHILD METHODS TO GET SP PARAMETERS
				BuildSaveNewParameters(ref parameters);
				// BUILD AND RUN THE QUERY
				errorMessage = "Creating GiftCode Record within a transaction";
				// Runs on the caller's connection and transaction. Unlike SaveNew(), giftCodeID is
				// not zeroed first, so if this call throws the earlier value stays in place.
				giftCodeID = myAccessor.RunSPReturnNumber(this.SP_SAVENEWNAME, "@AccountGiftID", ref parameters, ref conn, ref trans);
				// Set the message object
				messageNumber = 0;
				messageText = "GiftCode " + giftCodeID.ToString() + " was inserted successfully.";
				messageCode = "Business.Membership.GiftCode.SaveNew.GiftCodeInsertSuccessful";
				messageParams.Add("#m#GiftCodeID#m#", giftCodeID);
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
			finally
			{
				parameters = null;
				myAccessor = null;
			}
		}

		/// Saves an existing gift code to the database
		protected virtual void SaveExisting()
		{
			string errorMessage = "";
			SqlAccessor myAccessor = null;
			ArrayList parameters = null;
			int rowCount = 0;
			try
			{
				// Basic validation
				if(!IsValidForSaveExisting())
				{
					return;
				}
				// CREATE OBJECT INSTANCES
				errorMessage = "Creating instances of objects";
				myAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// CALL CHILD METHODS TO GET SP PARAMETERS
				BuildSaveExistingParameters(ref parameters);
				// BUILD AND RUN THE QUERY
				errorMessage = "Updating GiftCode Record";
				// Here the returned number is the row count reported under @RowCount, not an id,
				// and giftCodeID is left unchanged.
				rowCount = myAccessor.RunSPReturnNumber(this.SP_SAVEEXISTINGNAME, "@RowCount", ref parameters);
				// Zero affected rows is reported as messageNumber 1000 rather than as an
				// exception, and messageParams gets no entry.
				if(rowCount == 0)
				{
					messageNumber = 1000;
					messageText = "This GiftCode record was not updated.";
					messageCode = "Business.Membership.GiftCode.SaveExisting.GiftCodeUpdateFailed";
				}
				else
				{
					// Set the messages object
					messageNumber = 0;
					messageText = "GiftCode " + giftCodeID.ToString() + " was updated successfully.";
					messageCode = "Business.Membership.GiftCode.SaveExisting.GiftCodeUpdateSuccessful";
					messageParams.Add("#m#GiftCodeID#m#", giftCodeID);
				}
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
			finally
			{
				parameters = null;
				myAccessor = null;
			}
		}

		/// <summary>
		/// Saves an existing gift code to the database within a transaction.
		/// </summary>
		/// <param name="conn">Database connection for the transaction.</param>
		/// <param name="trans">Transaction</param>		
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string errorMessage = "";
			SqlAccessor myAccessor = null;
			ArrayList parameters = null;
			int rowCount = 0;
			try
			{
				// Basic validation
				if(!IsValidForSaveExisting())
				{
					return;
				}
				// CREATE OBJECT INSTANCES
				errorMessage = "Creating instances of objects";
				myAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// CALL CHILD METHODS TO GET SP PARAMETERS
				BuildSaveExistingParameters(ref parameters);
				// BUILD AND RUN THE QUERY
				errorMessage = "Updating GiftCode Record";
				// Same row-count handling as SaveExisting(), but inside the caller's transaction,
				// which this method neither commits nor rolls back.
				rowCount = myAccessor.RunSPReturnNumber(this.SP_SAVEEXISTINGNAME, "@RowCount", ref parameters, ref conn, ref trans);
				if(rowCount == 0)
				{
					messageNumber = 1000;
					messageText = "This GiftCode record was not updated.";
					messageCode = "Business.Membership.GiftCode.SaveExisting.GiftCodeUpdateFailed";
				}
				else
				{
					// Set the messages object
					messageNumber = 0;
					messageText = "GiftCode " + giftCodeID.ToString() + " was updated successfully.";
					messageCode = "Business.Membership.GiftCode.SaveExisting.GiftCodeUpdateSuccessful";
					messageParams.Add("#m#GiftCodeID#m#", giftCodeID);
				}
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
			finally
			{
				parameters = null;
				myAccessor = null;
			}
		}
		#endregion

		#region Public Methods

		/// Loads this entity with one from the database.
		public virtual void Load()
		{
			string errorMessage = "";
			SqlDataReader dr = null;
			SqlAccessor myAccessor = null;
			ArrayList parameters = null;
			try
			{
				errorMessage = "Clearing Messages";
				// Messages are cleared first so that a not-found result is not mixed with text
				// left by an earlier save or validation.
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				messageNumber = 0;
				// CREATE OBJECT INSTANCES
				errorMessage = "Creating instances of objects";
				myAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// BUILD AND RUN THE QUERY
				errorMessage = "Retrieving data";
				// The lookup key is the current code field, and the procedure is called even when
				// the code is empty.
				parameters.Add(new SqlAccessor.Parameter("@GiftCode", SqlAccessor.DataTypes.ftVarChar, SqlAccessor.ParamDirections.pdInput, code, 50));
				dr = myAccessor.RunSPReturnDataReader(this.SP_GETGIFTCODEBYCODE, ref parameters);
				// Only the first row is read. If the procedure returns several rows for one code,
				// the rest are ignored.
				if(dr.Read())
				{
					SetValues(dr);
				}
				else
				{
					// When nothing matches, the fields keep their previous values, so a reused
					// object that was loaded before still reports Loaded. Check for messageNumber
					// 1000 instead.
					messageNumber = 1000;
					messageText = "No GiftCode record was found for the code: " + code.ToString();
					messageCode = "Business.Membership.GiftCode.Load.GiftCodeNotFound";
					messageParams.Add("#m#GiftCode#m#", code);
				}
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
			finally
			{
				parameters = null;
				myAccessor = null;
				// Closing the reader in finally releases it on the found path, on the not-found
				// path and when SetValues throws.
				if(dr != null)
				{
					dr.Close();
					dr = null;
				}
			}
		}

		/// Loads this entity with one from the database.
		public virtual void Load(string giftCode)
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Loading for GiftCode: " + giftCode;
				// The code is replaced before Load runs, so it stays set to the requested value
				// even when no record is found.
				code = giftCode;
				Load();
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Injects the properties of this entity from a given database reader.
		public virtual void SetValues(SqlDataReader reader)
		{
			string errorMessage = "";
			try
			{
				// Load the Variables with the data
				errorMessage = "Getting GiftCodeID from the reader";
				// Each step updates errorMessage first, so a failure names the column being read,
				// for example 'Getting TierID from the reader'.
				giftCodeID = SqlAccessor.GetIntValue(reader, GIFTCODEIDFIELD);
				errorMessage = "Getting Code from the reader";
				code = SqlAccessor.GetStringValue(reader, CODEFIELD);
				errorMessage = "Getting AccountID from the reader";
				accountID = SqlAccessor.GetIntValue(reader, ACCOUNTIDFIELD);
				errorMessage = "Getting CustomerID from the reader";
				customerID = SqlAccessor.GetIntValue(reader, CUSTOMERIDFIELD);
				errorMessage = "Getting Status from the reader";
				// A null or empty Status column maps to NotGenerated. Any other text goes through
				// Enum.Parse, which is case-sensitive and accepts names such as 'Available' or
				// numbers such as '1'. Anything else throws and is wrapped with this step's
				// message.
				string result = SqlAccessor.GetStringValue(reader, STATUSFIELD);
				if(String.IsNullOrEmpty(result))
				{
					// Goes through the virtual Status setter, so a subclass override of it runs
					// here, while the parse branch writes the field directly.
					this.Status = GiftStatus.NotGenerated;
				}
				else
				{
					status = (GiftStatus)Enum.Parse(typeof(GiftStatus), result);
				}
				errorMessage = "Getting TierID from the reader";
				tierID = SqlAccessor.GetIntValue(reader, TIERIDFIELD);
				errorMessage = "Getting RedemptionDate from the reader";
				redemptionDate = SqlAccessor.GetDateTimeValue(reader, REDEMPTIONDATEFIELD);
				errorMessage = "Getting DeclineDate from the reader";
				declineDate = SqlAccessor.GetDateTimeValue(reader, DECLINEDATEFIELD);
				errorMessage = "Getting PromoSegmentValueID from the reader";
				promoSegmentValueID = SqlAccessor.GetIntValue(reader, PROMOSEGMENTIDFIELD);
				errorMessage = "Getting ProductSegmentValueCode from the reader";
				productSegmentValueCode = SqlAccessor.GetStringValue(reader, PRODUCTSEGMENTVALUECODEFIELD);
				errorMessage = "Getting OrderID from the reader";
				orderID = SqlAccessor.GetIntValue(reader, ORDERIDFIELD);
				errorMessage = "Getting ExpirationDate from the reader";
				expirationDate = SqlAccessor.GetDateTimeValue(reader, EXPIRATIONDATEIDFIELD);

				// Must come after both status and expirationDate have been read, because it
				// compares one against the other.
				CheckForExpiredDate();

			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// <summary>
		/// Injects the properties of this entity from a given database row.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string errorMessage = "";
			try
			{
				// Load the Variables with the data
				errorMessage = "Getting GiftCodeID from the row";
				// Reads only four columns, leaves account, tier, dates, order and the promo values
				// untouched, and does not run CheckForExpiredDate.
				giftCodeID = SqlAccessor.GetIntValue(row, GIFTCODEIDFIELD);
				errorMessage = "Getting Code from the row";
				code = SqlAccessor.GetStringValue(row, CODEFIELD);
				errorMessage = "Getting CustomerID from the row";
				customerID = SqlAccessor.GetIntValue(row, CUSTOMERIDFIELD);
				errorMessage = "Getting Status from the row";
				// Unlike the reader version, an empty Status here is not mapped to NotGenerated:
				// Enum.Parse throws, and the error is wrapped with this step's text.
				status = (GiftStatus)Enum.Parse(typeof(GiftStatus), SqlAccessor.GetStringValue(row, STATUSFIELD));
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Saves this entity to the database.
		/// If this entity has a ID of 0, it is Saved, otherwise it is updated.
		public virtual void Save()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Clearing Messages";
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				messageNumber = 0;
				// Save the Record
				errorMessage = "Saving the record";
				// Negative ids also fall through to SaveNew, even though Loaded reports true for
				// them.
				if(giftCodeID > 0)
				{
					errorMessage = "Saving existing GiftCode";
					// Validation failures inside SaveExisting or SaveNew return without throwing,
					// so after Save the caller should check messageNumber: 0 means success, 100 a
					// validation failure, 1000 an update that matched no row.
					SaveExisting();
				}
				else
				{
					errorMessage = "Saving new GiftCode";
					SaveNew();
				}
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Saves this entity to the database.
		/// If this entity has a ID of 0, it is Saved, otherwise it is updated.
		///
		/// Use this function over the other Save() method in order to have
		///  the save carried out within a transacion involving other
		///  stuff; multiple datbase hits for example.
		///
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Clearing Messages";
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				messageNumber = 0;
				// Save the Record
				errorMessage = "Saving the record";
				// Same routing as Save(). The chosen save method receives the caller's connection
				// and transaction unchanged.
				if(giftCodeID > 0)
				{
					errorMessage = "Saving existing GiftCode";
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					errorMessage = "Saving new GiftCode";
					SaveNew(ref conn, ref trans);
				}
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// <summary>
		/// Only a transactional overload exists. The record is identified by the current giftCodeID
		/// alone, no validation runs first, and the in-memory fields stay as they were after the
		/// delete.
		/// </summary>
		public virtual void Delete(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string errorMessage = "";
			SqlAccessor myAccessor = null;
			ArrayList parameters = null;
			try
			{
				errorMessage = "Deleting GiftCode.";
				myAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// The parameter is named @GiftCodeID here, while the save procedures use
				// @AccountGiftID for the same value.
				parameters.Add(new SqlAccessor.Parameter("@GiftCodeID", SqlAccessor.DataTypes.ftInteger, SqlAccessor.ParamDirections.pdInput, giftCodeID, 4));

				// RunSP returns nothing to check, so the message fields below are set whenever it
				// completes without throwing.
				myAccessor.RunSP(SP_DELETE, ref parameters, ref conn, ref trans);
				
				// Set the messages object
				messageNumber = 0;
				messageText = "GiftCode " + giftCodeID.ToString() + " was updated successfully.";
				messageCode = "Business.Membership.GiftCode.SaveExisting.GiftCodeUpdateSuccessful";
				messageParams.Add("#m#GiftCodeID#m#", giftCodeID);
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}
		#endregion

		#region Validators
		public virtual bool IsValidGiftCode()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Validating the GiftCode";
				// A null or empty code skips every check below and the method returns true. Only a
				// non-empty code is checked field by field.
				if(!string.IsNullOrEmpty(code))
				{
					// The id is checked only when it is nonzero, so a new record with id 0 passes
					// this step.
					if(giftCodeID != 0 && !IsValidGiftCodeID()) { return false; }
					// The first failure wins: each validator sets its own messageNumber 100 and
					// text, and the chain stops there.
					if(!IsValidCode()) { return false; }
					if(!IsValidCustomerID()) { return false; }
					if(!IsValidStatus()) { return false; }
					if(!IsValidTierID()) { return false; }
					if(!IsValidPromoSegmentValueID()) { return false; }
				}
				// Reached only when all checks pass or were skipped. It resets the number so a 100
				// from an earlier failed attempt does not linger, though messageText and
				// messageCode keep their previous values.
				messageNumber = 0;
				return true;
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Checks to see whether the ID is valid. 
		public virtual bool IsValidGiftCodeID()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Validating GiftCodeID";
				if(giftCodeID.Equals(0))
				{
					messageNumber = 100;
					messageText = "GiftCodeID must be assigned.";
					messageCode = "Business.Membership.GiftCode.IsValidGiftCodeID.GiftCodeIDNotSpecified";
					return false;
				}
				return true;
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Checks to see whether the Code is valid. 
		public virtual bool IsValidCode()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Validating FirstName";
				// Side effect: the field itself is trimmed, so ' ABC ' is stored as 'ABC' and the
				// save that ran this check writes the trimmed value.
				if(code == null){code = "";}
				code = code.Trim();
				if(code.Length == 0)
				{
					messageNumber = 100;
					messageText = "Code must have a value.";
					messageCode = "Business.Membership.GiftCode.IsValidCode.CodeNotSpecified";
					return false;
				}

				// Checks the trimmed value, read through the Code property, against the same limit
				// of 50 used for the @GiftCode parameter.
				if(!SqlAccessor.IsValidVarChar(Code, 50))
				{
					messageNumber = 100;
					messageText = "Code too long.";
					messageCode = "Business.Membership.GiftCode.IsValidCode.CodeTooLong";
					return false;
				}
				return true;
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Checks to see whether the CustomerID is valid. 
		public virtual bool IsValidCustomerID()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Validating CustomerID";
				// Zero is the default left by every constructor, because none of them takes a
				// customer id.
				if(customerID.Equals(0))
				{
					messageNumber = 100;
					messageText = "Customer ID must be assigned.";
					messageCode = "Business.Membership.Address.IsValidCustomerID.CustomerIdNotSpecified";
					return false;
				}
				return true;
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Checks to see whether the Status is valid. 
		public virtual bool IsValidStatus()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Validating Status";
				// Always passes, and it is the virtual point where a subclass can add status
				// rules.
				return true;
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Checks to see whether the TierID is valid. 
		public virtual bool IsValidTierID()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Validating TierID";
				// A tier of 0 passed to the creation constructor fails here the same way as a tier
				// that was never set.
				if(tierID.Equals(0))
				{
					messageNumber = 100;
					messageText = "TierID must be assigned.";
					messageCode = "Business.Membership.GiftCode.IsValidTierID.TierIDNotSpecified";
					return false;
				}
				return true;
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}

		/// Checks to see whether the PromoSegmentValueID is valid. 
		public virtual bool IsValidPromoSegmentValueID()
		{
			string errorMessage = "";
			try
			{
				errorMessage = "Validating PromoSegmentValueID";
				// Same zero-means-unset rule as TierID, so a negative id passes.
				if(promoSegmentValueID.Equals(0))
				{
					messageNumber = 100;
					messageText = "PromoSegmentValueID must be assigned.";
					messageCode = "Business.Membership.GiftCode.IsValidPromoSegmentValueID.PromoSegmentValueIDNotSpecified";
					return false;
				}
				return true;
			}
			catch(VaultException vaultExp)
			{
				vaultExp.Handle(vaultExp, "");
				throw vaultExp;
			}
			catch(Exception exp)
			{
				throw new VaultException(exp ,"",errorMessage);
			}
		}
		#endregion

		#region Misc Functions

		private void CheckForExpiredDate()
		{
			// Only the date parts are compared, so a code expiring today stays Available and one
			// dated yesterday becomes Expired. The change exists only in memory until the next
			// Save sends the new status.
			if ((expirationDate.Date < DateTime.Now.Date) && (status == GiftStatus.Available))
			{
				status = GiftStatus.Expired;
			}
		}

		#endregion
  }
}
