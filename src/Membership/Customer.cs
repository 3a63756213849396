using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using Obvifen.PRIVAVEX.Vault.Core.Business.Security;
using Obvifen.PRIVAVEX.Vault.Core.Business.Settings;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership {
    /// <summary>
    /// The Customer object is used to get and maintain individual customer membership
    /// information for the purposes of PRIVAVEX Application functionality.
    /// </summary>
    public class Customer : VaultObjectBase, iVaultDataObject {
		#region Custom query definitions
		#endregion
		
		#region Class definition
		/// <summary>
		/// The Messages class inherits from the generic L4G Messages class,
		/// to provide enhanced success and failure messaging for this object.  If
		/// context-specific messages are required, it is suggested that custom
		/// messages be declared here, along with the integer messageNumber
		/// to which they pertain.  The integer is unique and is declared at the 
		/// class level in both Messages classes, and in this file.
		/// </summary>
		public class Messages:VaultCollectionBase.Messages {
			/// <summary>
			/// This error occurs when a customer being inserted already exists
			/// </summary>
			public const int CannotInsertDuplicate = 2000;
			/// <summary>
			/// This error occurs when a customer's account has been suspended
			/// </summary>
			public const int UserSuspended = 2001;
			/// <summary>
			/// This error occurs when the CustomerID being used for Customer Login is not unique.
			/// </summary>
			public const int MultipleCustomerIDs = 3000;
			/// <summary>
			/// This error occurs when no customer is found with the CustomerID entered for Customer Login.
			/// </summary>
			public const int InvalidCustomerID = 3001;
			/// <summary>
			/// This error occurs when the login is not authorized to use the account at this time.
			/// </summary>
			public const int LoginNotAuthorized = 4000;
			/// <summary>
			/// This error occurs when the account status is CANCEL.
			/// </summary>
			public const int UserCancelled = 4001;
			/// <summary>
			/// This error occurs when the account status is INACTIVE.
			/// </summary>
			public const int UserInactive = 4002;
			/// <summary>
			/// This error occurs when the account status is Pending Terms and Conditions.
			/// </summary>
			public const int PrimaryUserNotAcceptedTermsAndConditions = 5000;
			/// <summary>
			/// This error occurs when the Authorized uesr is in Inactive status while logging in
			/// </summary>
			public const int AuthorizedUserIsInactive = 5001;

			/// <summary>
			/// Constructor initializes with the message from the class.
			/// </summary>
			public Messages():base(){
			}
		}
		#endregion

		#region Instance, Local, static variables
		/// <summary>
		/// This is the name of the stored procedure to UpdateIsActivatedFl
		/// </summary>
		public const string SP_UPDATEISACTIVATEDFL = "[LoyaltyHQ].[UpdateIsActivatedFl]";
		// protected member fields
		/// <summary>This is the member variable for the AccountId Property</summary>
		protected int accountId = 0;
		/// <summary>This is the member variable for the CreateBy Property</summary>
		protected string createBy = "";
		/// <summary>This is the member variable for the CreateDate Property</summary>
		protected DateTime createDate = DateTime.MinValue;
		/// <summary>This is the member variable for the DisplayName Property</summary>
		protected string displayName = "";
		/// <summary>This is the member variable for the EnrollmentStatusCD Property</summary>
		protected string enrollmentStatusCD = "";
		/// <summary>This is the member variable for the ExportBatchId Property</summary>
		protected int exportBatchId = 0;
		/// <summary>This is the member variable for the FailedLogins Property</summary>
		protected int failedLogins = 0;
		/// <summary>This is the member variable for the CanAccessCustomerWeb Property</summary>
		protected bool canAccessCustomerWeb = false;
		/// <summary>This is the member variable for the ImportBatchId Property</summary>
		protected int importBatchId = 0;
		/// <summary>This is the member variable for the IsFirstLogin Property</summary>
		protected bool isFirstLogin = false;
		/// <summary>This is the member variable for the IsLoggedIn Property</summary>
		protected bool isLoggedIn = false;
		/// <summary>This is the member variable for the IsPrimaryCustomer Property</summary>
		protected bool isPrimaryCustomer = false;
		/// <summary>This is the member variable for the LogonDate Property</summary>
		protected DateTime logonDate = DateTime.MinValue;
		/// <summary>This is the member variable for the LogonUser Property</summary>
		protected string logonUser = "";
		/// <summary>This is the member variable for the ModifyBy Property</summary>
		protected string modifyBy = "";
		/// <summary>This is the member variable for the ModifyDate Property</summary>
		protected DateTime modifyDate = DateTime.MinValue;
		/// <summary>This is the member variable for the PasswordHintAnswer Property</summary>
		protected string passwordHintAnswer = "";
		/// <summary>This is the member variable for the PasswordHintQuestionId Property</summary>
		protected int passwordHintQuestionId = 0;
		/// <summary>This is the member variable for the ControlNumber Property</summary>
		protected string controlNumber = "";
		/// <summary>This is the member variable for the PIN Property</summary>
		protected string pin = "";
		/// <summary>This is the member variable for the SettingValues Property</summary>
		protected SettingValues settingValues;
		/// <summary>This is the member variable for the CustomerSettingValueAssociation Property</summary>
		protected CustomerSettingValueAssociation customerSettingValueAssociation;
		/// <summary>This is the member variable for the SourceCode Property</summary>
		protected string sourceCode = "";
		/// <summary>This is the member variable for the SuspendedFlag Property</summary>
		protected bool suspendedFlag = false;
		/// <summary>This is the member variable for the TaxNumber Property</summary>
		protected string taxNumber = "";
		/// <summary>This is the member variable for the UserName Property</summary>
		protected string userName = "";
		/// <summary>This is the member variable for the WebAccessFlag Property</summary>
		protected bool webAccessFlag = false;
		/// <summary>This is the member variable for the CustomerFirstName Property</summary>
		protected string firstName = "";
		/// <summary>This is the member variable for the CustomerLastName Property</summary>
		protected string lastName = "";
		/// <summary>This is the member variable for the CustomerMI Property</summary>
		protected string mi = "";
		/// <summary>This is the member variable for the NamePrefix Property</summary>
		protected string namePrefix = "";
		/// <summary>This is the member variable for the NameSuffix Property</summary>
		protected string nameSuffix = "";
		/// <summary>This is the member variable for the CustomerAccounts Property</summary>
		protected CustomerAccounts customerAccounts;
		/// <summary>This is the member variable for the PrimaryDemographicType Property</summary>
		protected string primaryDemographicType;
		/// <summary> This is the member variable for the Password Property </summary>
		protected string password = "";
		/// <summary> This is the member variable for the AuthentData Property </summary>
		protected string authentData = string.Empty;//AuthentData DataBaseField
		/// <summary>This is the member variable for the Addresses Property</summary>
		protected Addresses addresses;
		/// <summary>This is the member variable for the GiftCodes Property</summary>
		protected GiftCodes giftCodes;
		/// <summary>This is the member variable for the CurrentGiftCode Property</summary>
		protected GiftCode currentGiftCode;
		/// <summary>This is the member variable for the CustomerId Property</summary>
		protected int customerId;
		/// <summary>This is the member variable for the ParentAccountID Property</summary>
		protected int parentAccountID = 0;
		/// <summary>This is the member variable for the IsActiveAuthorizedUser Property</summary>
		protected bool isActiveAuthorizedUser = false;
		#endregion

		#region Instance constructor/destructor
		/// <summary>
		/// Constructor instantiates local variables for currently used
		/// collections.  If there are additional associations or collections
		/// used by the members of this class, they should be defined in the members
		/// section, and instantiated here.
		/// </summary>
		public Customer() : base() {
			customerSettingValueAssociation = Settings.Factory.CurrentFactory.CreateCustomerSettingValueAssociation();
			settingValues = Settings.Factory.CurrentFactory.CreateSettingValues();
			customerAccounts = Factory.CurrentFactory.CreateCustomerAccounts();
			addresses = Factory.CurrentFactory.CreateAddresses();
			giftCodes = Factory.CurrentFactory.CreateGiftCodes();
			currentGiftCode = Factory.CurrentFactory.CreateGiftCode();
		}//eof constructor

		/// <summary>
		/// Contructor for an object instance of specified customerId
		/// </summary>
		/// <param name="customerId">Identity of a row of customer.</param>
		public Customer(int customerId) : this() {
			this.customerId = customerId;
		}
		#endregion

		#region Stored procedure name properties
		/// <summary>
		/// This read-only property stores the name of the SaveExisting stored procedure.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME {
			get{
				return "SaveExistingCustomer";
			}
		}//eof property

		/// <summary>
		/// This read-only property stores the Name of the SaveNew stored procedure.
		/// </summary>
		protected virtual string SP_SAVENEWNAME {
			get{
				return "SaveNewCustomer";
			}
		}//eof property

		/// <summary>
		/// This read-only property stores the name of the stored procedure that should be used 
		/// in the Load() method to retrieve records by their identifier.
		/// </summary>
		protected virtual string SP_GETBYIDNAME {
			get{
				return "GetCustomer";
			}
		}//eof property

		/// <summary>
		/// This read-only property stores the name of the stored procedure used for Load by UserName
		/// </summary>
		protected virtual string SP_GETBYUSERNAME {
			get{
				return "GetCustomerByUserName";
			}
		}//eof property
		
		/// <summary>
		/// This read-only property stores the name of the stored procedure that should be used 
		/// in the Lock() and Unlock() methods.
		/// </summary>
		protected virtual string SP_SUSPENDCUSTOMERNAME {
			get {
				return "SuspendCustomer";
			}
		}//eof property

		/// <summary>
		/// This read-only property stores the name of the stored procedure that should be used 
		/// in the ProcessLoginAttempt() method.
		/// </summary>
		protected virtual string SP_SETFAILEDLOGINSNAME {
			get{
				return "SetFailedLogins";
			}//eof get
		}//eof property
		
		/// <summary>
		/// This read-only property stores the name of the stored procedure that should be used 
		/// in the TrackSession() method.
		/// </summary>
		protected virtual string SP_SAVENEWWEBACCESSHISTORYNAME {
			get{
				return "SaveNewWebAccessHistory";
			}//eof get
		}//eof property
		
		/// <summary>
		/// This read-only property stores the name of the stored procedure that should be used 
		/// in the SetLogonDate() method.
		/// </summary>
		protected virtual string SP_SETLOGONDATENAME {
			get{
				return "SetLogonDt";
			}//eof get
		}//eof property
		
		/// <summary>
		/// This read-only property stores the name of the stored procedure for executing a
		/// login attempt.
		/// </summary>
		protected virtual string SP_LOGINUSER {
			get{
				return "LoginUser";
			}//eof get
		}//eof property
		
		/// <summary>
		/// This read-only property stores the name of the stored procedure for retrieving the
		/// associated login information after a successful Login().
		/// </summary>
		protected virtual string SP_LOGINUSERGETCUSTOMERINFO {
			get{
				return "LoginUserGetCustomerInfo";
			}//eof get
		}//eof property
		
		/// <summary>
		/// This read-only property stores the name of the stored procedure for executing a
		/// SSO login attempt.
		/// </summary>
		protected virtual string SP_LOGINSSOUSER {
			get{
				return "LoginSSOUser";
			}//eof get
		}//eof property
		
		/// <summary>
		/// This read-only property stores the name of the stored procedure for retrieving the
		/// associated login information after a successful Login().
		/// </summary>
		protected virtual string SP_LOGINSSOUSERGETCUSTOMERINFO {
			get{
				return "LoginSSOUserGetCustomerInfo";
			}//eof get
		}//eof property

		/// <summary>
		/// This read-only property stores the name of the stored procedure for executing a
		/// Gift Code login attempt.
		/// </summary>
		protected virtual string SP_LOGINGIFTCODEUSER
		{
			get
			{
				return "LoginGiftCodeUser";
			}//eof get
		}//eof property

		/// <summary>
		/// This read-only property stores the name of the stored procedure for retrieving the
		/// associated login information after a successful Login().
		/// </summary>
		protected virtual string SP_LOGINGIFTCODEUSERGETCUSTOMERINFO
		{
			get
			{
				return "LoginGiftCodeUserGetCustomerInfo";
			}//eof get
		}//eof property

		/// <summary>
		/// This read-only property stores the name of the stored procedure used for validate UniquePIN
		/// </summary>
		protected virtual string SP_VALIDATEUNIQUEPIN
		{
			get
			{
				return "ValidateUniquePIN";
			}
		}//eof property

        /// <summary>
		/// This read-only property stores the name of the stored procedure used for Updating Customer PIN
		/// </summary>
		protected virtual string SP_UPDATECUSTOMERPIN
		{
			get
			{
				return "UpdateCustomerPIN";
			}
		}//eof property

		#endregion

		#region Instance public methods
		/// <summary>
		/// This method saves the object, either as an existing record or as a new one.
		/// </summary>
		public virtual void Save() {
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			messageNumber = 0;
			
			string errorWhere = "";
			try {
				//Determine if this is an Update or a Save
				if (this.Loaded == true) {
					//If it's an Update, call the Save Existing Method.
					errorWhere = "Saving existing customer: "+this.customerId.ToString();
					SaveExisting();
				}else {
					//If its anew member, call the SaveNew method
					errorWhere = "Saving new customer";
					SaveNew();
				}//eof if-else
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				throw new VaultException(ex, "", 
					errorWhere, true, true);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method saves or creates a new member object based on its state in the passed in 
		/// transaction.
		/// </summary>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans) {
			string errorWhere = "";
			try {
				//Determine if this is an Update or a Save
				if (this.Loaded) {
					//If it's an Update, call the Save Existing Method.
					errorWhere = "Saving existing Customer in a transaction";
					SaveExisting(ref conn, ref trans);
				} else {
					//If its anew member, call the SaveNew method
					errorWhere = "Saving new Customer in a transaction";
					SaveNew(ref conn, ref trans);
				}//eof if-else
			} catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			} catch (Exception ex){
				throw new VaultException(ex, "", 
					errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method loads the object based on the passed in objectId
		/// </summary>
		/// <remarks>The Load() methods should be used when an object is being
		/// loaded for editting, or only one object is being loaded in each
		/// object instance.  It creates a connection for the object, and utilizes the
		/// object's ObjectId attribute to determine the record to be loaded.</remarks>
		public virtual void Load() {
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = false;
			SqlConnection conn = null;
			SqlTransaction trans = null;

			try {
				db = new SqlAccessor(ConnectionStringKey);
				
				errorWhere = "Loading customer within a transaction";
				this.Load(ref conn, ref trans);
				if (this.messageNumber == 0) {
					this.CustomerAccounts.Filter.Add(1, customerId);
					this.CustomerAccounts.Load();
					this.Addresses.Filter.Add(1, customerId);
					this.Addresses.Load();
					this.GiftCodes.Filter.Add(1, customerId);
					this.GiftCodes.Load();
					commit = true;
				}//eof if
			}catch (VaultException vex) {
				commit = false; //rollback
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (trans != null) {
					db.FinalizeTransaction(ref trans, commit);
				}//eof if

				if (conn != null) {
					db.FinalizeConnection(ref conn);
				}//eof if

				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// Generic method used to set the values for a member instance from a data reader.
		/// </summary>
		/// <param name="reader">SqlDataReader positioned on the row the property values should be retrieved from.</param>
		public virtual void SetValues(SqlDataReader reader) {
			string errorWhere = "";
			try	{
				errorWhere = "Getting CustomerID from the reader";
				customerId = SqlAccessor.GetIntValue(reader, "CustomerID");
				
				errorWhere = "Getting UserName from the reader";
				userName = SqlAccessor.GetStringValue(reader, "UserName");

				errorWhere = "Getting Password from the reader";
				password = SqlAccessor.GetStringValue(reader, "Password");

				errorWhere = "Getting FirstName from the reader";
				firstName = SqlAccessor.GetStringValue(reader, "FirstName");
				
				errorWhere = "Getting LastName from the reader";
				lastName = SqlAccessor.GetStringValue(reader, "LastName");
				
				errorWhere = "Getting MI from the reader";
				mi = SqlAccessor.GetStringValue(reader, "MI");
				
				errorWhere = "Getting Name Prefix from the reader";
				namePrefix = SqlAccessor.GetStringValue(reader, "NamePrefix");
				
				errorWhere = "Getting Name Suffix from the reader";
				nameSuffix = SqlAccessor.GetStringValue(reader, "NameSuffix");
				
				errorWhere = "Getting Authent Date from the reader";
				authentData = SqlAccessor.GetStringValue(reader, "AuthentData");
				
				errorWhere = "Getting TaxNumber from the reader";
				taxNumber = SqlAccessor.GetStringValue(reader, "TaxNumber");

				errorWhere = "Getting CustomerCreateBy from the reader";
				createBy = SqlAccessor.GetStringValue(reader, "CustomerCreateBy");

				errorWhere = "Getting CustomerModifyBy from the reader";
				modifyBy = SqlAccessor.GetStringValue(reader, "CustomerModifyBy");

				errorWhere = "Getting FailedLogins from the reader";
				failedLogins = SqlAccessor.GetIntValue(reader, "FailedLogins");

				errorWhere = "Getting AccountID from the reader";
				accountId = SqlAccessor.GetIntValue(reader, "AccountID");

				errorWhere = "Getting CustomerExportBatchID from the reader";
				exportBatchId = SqlAccessor.GetIntValue(reader, "CustomerExportBatchID");
				errorWhere = "Getting CustomerImportBatchID from the reader";
				importBatchId = SqlAccessor.GetIntValue(reader, "CustomerImportBatchID");

				errorWhere = "Getting LogonDate from the reader";
				logonDate = SqlAccessor.GetDateTimeValue(reader, "LogonDt");

				errorWhere = "Getting CustomerCreateDate from the reader";
				createDate = SqlAccessor.GetDateTimeValue(reader, "CustomerCreateDt");
				errorWhere = "Getting CustomerModifyDate from the reader";
				modifyDate = SqlAccessor.GetDateTimeValue(reader, "CustomerModifyDt");

				errorWhere = "Getting SuspendedFlag from the reader";
				suspendedFlag = SqlAccessor.GetBoolValue(reader, "SuspendedFl");

				errorWhere = "Getting WebAccessFlag from the reader";
				webAccessFlag = SqlAccessor.GetBoolValue(reader, "WebAccessFl");

				errorWhere = "Getting DisplayName from the reader";
				displayName = SqlAccessor.GetStringValue(reader, "DisplayName");

				errorWhere = "Getting PasswordHintQuestionId from the reader";
				passwordHintQuestionId = SqlAccessor.GetIntValue(reader, "PasswordHintQuestionId");

				errorWhere = "Getting PasswordHintAnswer from the reader";
				passwordHintAnswer = SqlAccessor.GetStringValue(reader, "PasswordHintAnswer");

				errorWhere = "Getting PIN from the reader";
				pin = SqlAccessor.GetStringValue(reader, "PIN");

				errorWhere = "Getting ControlNumber from the reader";
				controlNumber = SqlAccessor.GetStringValue(reader, "ControlNumber");

				errorWhere = "Getting PrimaryDemographicType from the reader";
				primaryDemographicType = SqlAccessor.GetStringValue(reader, "PrimaryDemographicType");

				errorWhere = "Getting ParentAccountID from the reader";
				if (ColumnExists(reader, "ParentAccountID")) {
					parentAccountID = SqlAccessor.GetIntValue(reader, "ParentAccountID");
				}//eof if

				errorWhere = "Getting IsActiveAuthorizedUser from reader";
				if (ColumnExists(reader, "IsActiveAuthorizedUser")) {
					isActiveAuthorizedUser = SqlAccessor.GetBoolValue(reader, "IsActiveAuthorizedUser");
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				throw new VaultException(ex, "", 
					errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// Generic method used to set the values for a member instance from a DataRowView.
		/// </summary>
		/// <param name="row">DataRowView instance that the property values should be retrieved from.</param>
		/// <exception cref="VaultException">Allows child classes to throw a VaultException, if the
		/// the parameter value does not satisfy their requirements.</exception>
		public virtual void SetValues(DataRowView row) {
			string errorWhere = "";
			try {
				errorWhere = "Getting CustomerID from the row";
				customerId = SqlAccessor.GetIntValue(row, "CustomerID");
				
				errorWhere = "Getting UserName from the row";
				userName = SqlAccessor.GetStringValue(row, "UserName");

				errorWhere = "Getting Password from the row";
				password = SqlAccessor.GetStringValue(row, "Password");

				errorWhere = "Getting FirstName from the row";
				firstName = SqlAccessor.GetStringValue(row, "FirstName");

				errorWhere = "Getting LastName from the row";
				lastName = SqlAccessor.GetStringValue(row, "LastName");

				errorWhere = "Getting MI from the row";
				mi = SqlAccessor.GetStringValue(row, "MI");

				errorWhere = "Getting Name Prefix from the row";
				namePrefix = SqlAccessor.GetStringValue(row, "NamePrefix");

				errorWhere = "Getting Name Suffix from the row";
				nameSuffix = SqlAccessor.GetStringValue(row, "NameSuffix");

				errorWhere = "Getting Authent Data from the row";
				authentData = SqlAccessor.GetStringValue(row, "AuthentData");

				errorWhere = "Getting TaxNumber from the row";
				taxNumber = SqlAccessor.GetStringValue(row, "TaxNumber");

				errorWhere = "Getting CustomerCreateBy from the row";
				createBy = SqlAccessor.GetStringValue(row, "CustomerCreateBy");

				errorWhere = "Getting CustomerModifyBy from the row";
				modifyBy = SqlAccessor.GetStringValue(row, "CustomerModifyBy");

				errorWhere = "Getting FailedLogins from the row";
				failedLogins = SqlAccessor.GetIntValue(row, "FailedLogins");

				errorWhere = "Getting AccountID from the row";
				accountId = SqlAccessor.GetIntValue(row, "AccountID");

				errorWhere = "Getting CustomerExportBatchID from the row";
				exportBatchId = SqlAccessor.GetIntValue(row, "CustomerExportBatchID");
				errorWhere = "Getting CustomerImportBatchID from the row";
				importBatchId = SqlAccessor.GetIntValue(row, "CustomerImportBatchID");

				errorWhere = "Getting LogonDate from the row";
				logonDate = SqlAccessor.GetDateTimeValue(row, "LogonDt");

				errorWhere = "Getting CustomerCreateDt from the row";
				createDate = SqlAccessor.GetDateTimeValue(row, "CustomerCreateDt");
				errorWhere = "Getting CustomerModifyDate from the row";
				modifyDate = SqlAccessor.GetDateTimeValue(row, "CustomerModifyDt");

				errorWhere = "Getting SuspendedFlag from the row";
				suspendedFlag = SqlAccessor.GetBoolValue(row, "SuspendedFl");

				errorWhere = "Getting WebAccessFlag from the row";
				webAccessFlag = SqlAccessor.GetBoolValue(row, "WebAccessFl");

				errorWhere = "Getting DisplayName from the row";
				displayName = SqlAccessor.GetStringValue(row, "DisplayName");

				errorWhere = "Getting PasswordHintQuestionId from the row";
				passwordHintQuestionId = SqlAccessor.GetIntValue(row, "PasswordHintQuestionId");

				errorWhere = "Getting PasswordHintAnswer from the row";
				passwordHintAnswer = SqlAccessor.GetStringValue(row, "PasswordHintAnswer");

				errorWhere = "Storing CustomAttributes in a temp string.";

				errorWhere = "Getting PIN from the row";
				pin = SqlAccessor.GetStringValue(row, "PIN");

				errorWhere = "Getting ControlNumber from the row";
				controlNumber = SqlAccessor.GetStringValue(row, "ControlNumber");

				errorWhere = "Getting PrimaryDemographicType from the row";
				primaryDemographicType = SqlAccessor.GetStringValue(row, "PrimaryDemographicType");

				errorWhere = "Getting ParentAccountID from the row";
				if (row.Row.Table.Columns.Contains("ParentAccountID")) {
					parentAccountID = SqlAccessor.GetIntValue(row, "ParentAccountID");
				}//eof if

				errorWhere = "Getting IsActiveAuthorizedUser from row";
				if (row.Row.Table.Columns.Contains("IsActiveAuthorizedUser")) {
					isActiveAuthorizedUser = SqlAccessor.GetBoolValue(row, "IsActiveAuthorizedUser");
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method runs Customer Login or SSO Login depending on the values of isLogin and isSSOLogin
		/// </summary>		
		/// <param name="userName">Cannot be null</param>
		/// <param name="password">Cannot be null</param>
		/// <param name="CustomerID">Cannot be null</param>
		/// <param name="isLogin">Login or SSO Login</param>
		/// <param name="isSSOLogin">Login or SSO Login</param>
		/// <param name="isGiftCodeLogin">Login or SSO Login</param>
		/// <returns>Access History ID</returns>
		private int RunLoginOrSSOLoginOrGiftCodeLogin(string userName, string password, int CustomerID, string sourceCode, bool isLogin, bool isSSOLogin, bool isGiftCodeLogin) {
			string spName = string.Empty;
			string spCustomerInfoName = string.Empty;

			int trueCount = 0;
			if (isLogin == true)
				trueCount++;
			if (isSSOLogin == true)
				trueCount++;
			if (isGiftCodeLogin == true)
				trueCount++;

			if (trueCount > 1) {
				return -1;
			}

			if (isLogin == true) {
				spName = SP_LOGINUSER;
				spCustomerInfoName = SP_LOGINUSERGETCUSTOMERINFO;
			} else if (isSSOLogin == true) {
				spName = SP_LOGINSSOUSER;
				spCustomerInfoName = SP_LOGINSSOUSERGETCUSTOMERINFO;
			}else if(isGiftCodeLogin == true){
				spName = SP_LOGINGIFTCODEUSER;
				spCustomerInfoName = SP_LOGINGIFTCODEUSERGETCUSTOMERINFO;
			}else {
				return -1;
			}
			AppConfig appConfig = null;
			string errorWhere = "";
			SqlAccessor db = new SqlAccessor(this.ConnectionStringKey);
			int accessHistoryID = 0;
			int status = -1;
			int returnStatus = 0;
			int maxLoginAttempts = 5;

			appConfig = AppConfig.GetInstance();
			errorWhere = "Loading App config";
			maxLoginAttempts = Convert.ToInt32(appConfig.GetProgramVariable("CustomerFailedLogonsAllowed"));

			var currentProgramUrn = System.Web.HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
			// If database ConnectionString name different than from ConnectionStringKey, then need to call below method to
			// get correct DB connection to which SP must be executed
			/// <summary>get full connection string from config file</summary>
			var connString = db.GetConnectionString(db.ConnectionStringKey);
			if (string.IsNullOrEmpty(connString))
			{
				connString = System.Web.Configuration.WebConfigurationManager.AppSettings[db.ConnectionStringKey];
			}
			var conn = new SqlConnection(connString);
			try {

				errorWhere = "create connection object";
				conn.Open();

				errorWhere = "Adding parameters";
				var parmsName = new SqlParameter {
					ParameterName = "@EnteredUserName",
					SqlDbType = SqlDbType.VarChar,
					Direction = ParameterDirection.Input,
					Value = userName,
					Size = 24
				};
				var parmsPassword = new SqlParameter {
					ParameterName = "@EnteredPassword",
					SqlDbType = SqlDbType.VarChar,
					Direction = ParameterDirection.Input,
					Value = password,
					Size = 255
				};
				var parmsCustomerID = new SqlParameter {
					ParameterName = "@CustomerID",
					SqlDbType = SqlDbType.Int,
					Direction = ParameterDirection.Input,
					Value = CustomerID,
					Size = 50
				};
				var parmsSourceCode = new SqlParameter {
					ParameterName = "@EnteredSourceCode",
					SqlDbType = SqlDbType.VarChar,
					Direction = ParameterDirection.Input,
					Value = sourceCode,
					Size = 256
				};
				var parmsMaxFailedLogins = new SqlParameter {
					ParameterName = "@MaxFailedLogins",
					SqlDbType = SqlDbType.Int,
					Direction = ParameterDirection.Input,
					Value = maxLoginAttempts,
					Size = 256
				};
				var parmsAccessHistoryID = new SqlParameter {
					ParameterName = "@AccessHistoryID",
					SqlDbType = SqlDbType.Int,
					Direction = ParameterDirection.Output,
					Value = accessHistoryID,
                    Size = 50
				};
				var parmsStatus = new SqlParameter {
					ParameterName = "@Status", SqlDbType = SqlDbType.Int, 
					Direction = ParameterDirection.Output, Value = status,
                    Size = 50
				};
				var parmsReturnStatus = new SqlParameter {
					ParameterName = "@ReturnStatus",
					SqlDbType = SqlDbType.Int, Direction = ParameterDirection.Output,
					Value = returnStatus,
                    Size = 50
				};
				var parmsProgramUrn = new SqlParameter {
					ParameterName = "@ProgramUrn",
					SqlDbType = SqlDbType.VarChar,
					Direction = ParameterDirection.Input,
					Value = currentProgramUrn,
					Size = 256
				};

				SqlTransaction trans = conn.BeginTransaction();
				try {
					var loginComm = conn.CreateCommand();
					try {
						loginComm.Connection = conn;

						if (isLogin == true) {
							loginComm.Parameters.Add(parmsName);
							loginComm.Parameters.Add(parmsPassword);
							loginComm.Parameters.Add(parmsProgramUrn);
							loginComm.Parameters.Add(parmsMaxFailedLogins);
						}
						if (isSSOLogin == true) {
							loginComm.Parameters.Add(parmsCustomerID);
							loginComm.Parameters.Add(parmsMaxFailedLogins);
						}
						if (isGiftCodeLogin == true)
						{
							loginComm.Parameters.Add(parmsCustomerID);
						}
						loginComm.Parameters.Add(parmsSourceCode);
						loginComm.Parameters.Add(parmsAccessHistoryID);
						loginComm.Parameters.Add(parmsStatus);
						loginComm.Parameters.Add(parmsReturnStatus);
						loginComm.Transaction = trans;
						loginComm.CommandText = spName;
						loginComm.CommandType = CommandType.StoredProcedure;
						loginComm.ExecuteNonQuery();
					} finally {
						if (loginComm != null) ((IDisposable)loginComm).Dispose();
					}

					trans.Commit();
				} finally {
					if (trans != null) ((IDisposable)trans).Dispose();
				}

				accessHistoryID = Convert.ToInt32(parmsAccessHistoryID.SqlValue.ToString());
				status = Convert.ToInt32(parmsStatus.SqlValue.ToString());
				returnStatus = Convert.ToInt32(parmsReturnStatus.SqlValue.ToString());

				if (status >= 0 && returnStatus >= 0) {
					switch (status) {
						case 0:// success
                            var parmsLoginInfoName = new SqlParameter
                            {
                                ParameterName = "@EnteredUserName",
                                SqlDbType = SqlDbType.VarChar,
                                Direction = ParameterDirection.Input,
                                Value = userName,
                                Size = 24
                            };
							var parmsLoginInfoCustomerID = new SqlParameter
                            {
                                ParameterName = "@CustomerID",
                                SqlDbType = SqlDbType.Int,
                                Direction = ParameterDirection.Input,
                                Value = CustomerID,
                                Size = 50
                            };
							var parmsLoginInfoProgramUrn = new SqlParameter
                            {
                                ParameterName = "@ProgramUrn",
                                SqlDbType = SqlDbType.VarChar,
                                Direction = ParameterDirection.Input,
                                Value = currentProgramUrn,
                                Size = 256
                            };
							SqlTransaction loginInfoTrans = conn.BeginTransaction();
							try {
								var loginInfoComm = conn.CreateCommand();
								try {
									loginInfoComm.Connection = conn;
									if (isLogin == true) {
										loginInfoComm.Parameters.Add(parmsLoginInfoName);
									}
									if (isSSOLogin == true) {
										loginInfoComm.Parameters.Add(parmsLoginInfoCustomerID);
									}
									if (isGiftCodeLogin == true)
									{
										loginInfoComm.Parameters.Add(parmsLoginInfoCustomerID);
									}
									loginInfoComm.Parameters.Add(parmsLoginInfoProgramUrn);  								
									loginInfoComm.Transaction = loginInfoTrans;
									loginInfoComm.CommandText = spCustomerInfoName;
									loginInfoComm.CommandType = CommandType.StoredProcedure;
									var loginReader = loginInfoComm.ExecuteReader();
									try {
										if (loginReader.Read()) {
											SetValues(loginReader);
											errorWhere = "Getting EnrollmentStatusCode from the reader";
											enrollmentStatusCD = SqlAccessor.GetStringValue(loginReader, "Code");
										} else {
											messageNumber = 1000;
											messageText = "Customer not found.";
											messageCode = "Business.Membership.Customer.Login.CustomerNotFound";
											break;
										}
									} finally {
										if (loginReader != null) ((IDisposable)loginReader).Dispose();
									}
								} finally {
									if (loginInfoComm != null) ((IDisposable)loginInfoComm).Dispose();
								}
							} finally {
								if (loginInfoTrans != null) ((IDisposable)loginInfoTrans).Dispose();
							}

							messageNumber = 0;
							isLoggedIn = true;
							this.messageText = "";
							this.messageCode = "";
							this.messageParams.Clear();
							break;
						case 1:
							messageNumber = 100;
							messageText = "The User Name or Password is not valid";
							messageCode = "Business.Membership.Customer.Login.UserNameOrPasswordInvalid";
							break;
						case 2:
							messageNumber = 100;
							messageText = "The User Name or Password is not valid";
							this.messageCode = "Business.Membership.Customer.Login.UserNameOrPasswordInvalid";
							break;
						case 3:
							messageNumber = 2001;
							messageText = "The User has been suspended";
							messageCode = "Business.Membership.Customer.Login.UserSuspended";
							break;
						case 4:
							this.messageNumber = 3001;
							this.messageText = "The Customer ID entered is invalid.";
							this.messageCode = "Business.Membership.Customer.Login.InvalidCustomerID";
							break;
						case 5:
							messageNumber = 3000;
							messageText = "Multiple Customer IDs found.";
							messageCode = "Business.Membership.Customer.Login.MultipleCustomerIDs";
							break;
						case 6:
							messageNumber = 4000;
							messageText = "Login is not authorized to use this account at this time.";
							messageCode = "Business.Membership.Customer.Login.LoginNotAuthorized";
							break;
						case 7:
							messageNumber = 5000;
							messageText = "You cannot login until the Primary User for this account accepts Terms and Conditions.";
							messageCode = "Business.Membership.Customer.Login.PrimaryUserNotAcceptedTermsAndConditions";
							break;
						case 8:
							messageNumber = 5001;
							messageText = "Your account is not currently active.";
							messageCode = "Business.Membership.Customer.Login.AuthorizedUserIsInactive";
							break;
						case 9:
							// Version 13.1 - Account Has Been Cancelled.
							messageNumber = 4001;
							messageText = "Your account is currently in Cancelled Status.";
							messageCode = "Business.Membership.Customer.Login.UserCancelled";
							break;
						case 10:
							//Account Is Inactive
							messageNumber = 4002;
							messageText = "Your account is currently Inactive.";
							messageCode = "Business.Membership.Customer.Login.UserInactive";
							break;
						case 100:
							messageNumber = 1000;
							messageText = "Unhandled Error";
							messageCode = "Business.Membership.Customer.Login.UnhandledError";
							break;
					}
				}

				return accessHistoryID;
			} catch (VaultException vex) {
				vex.Handle(vex, userName);
				throw vex;
			} catch (Exception ex) {
				throw new VaultException(ex, userName, errorWhere, true, false);
			} finally {
				if (conn != null) ((IDisposable)conn).Dispose();
			}
		}

		/// <summary>
		/// This method executes a login of the current customer instance.
		/// </summary>
		/// <returns>AccessHistoryId from the login attempt insert.</returns>
        public virtual int Login(string userName, string password, string sourceCode)
        {
            return RunLoginOrSSOLoginOrGiftCodeLogin(userName, password, -1, sourceCode, true, false, false);
        }

		/// <summary>
		/// This method executes a SSOLogin of the current customer instance.
		/// </summary>
		/// <returns>AccessHistoryId from the login attempt insert.</returns>
        public virtual int SSOLogin(int CustomerID, string sourceCode)
        {
            return RunLoginOrSSOLoginOrGiftCodeLogin(null, null, CustomerID, sourceCode, false, true, false);
		}//eof method

		/// <summary>
		/// This method executes a Gift Code login of the current customer instance.
		/// </summary>
		/// <returns>AccessHistoryId from the login attempt insert.</returns>
        public virtual int GiftCodeLogin(int CustomerID, string sourceCode)
        {
            return RunLoginOrSSOLoginOrGiftCodeLogin(null, null, CustomerID, sourceCode, false, false, true);
        }//eof method

		/// <summary>
		/// This method tracks a customer's session.
		/// </summary>
		/// <param name="pageName">The name of the page format.</param>
		/// <param name="sessionID">The ID of the session.</param>
		public virtual void TrackSession(string pageName, int sessionID) {
			string errorWhere = "";
			if (this.Loaded == true) {
				try{
					this.messageText = "Success";
					this.messageCode = "Business.Membership.Customer.TrackSession.Success";
					this.messageNumber = 0;

					SqlAccessor db = new SqlAccessor(this.ConnectionStringKey);
					ArrayList parameters = new ArrayList();

					errorWhere = "Creating parameter list:";
					errorWhere = "Populating parameter array:";
					parameters.Add(
						new SqlAccessor.Parameter(
						"@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
						this.customerId, 0));
					parameters.Add(
						new SqlAccessor.Parameter(
						"@PageName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input,
						pageName, 100));
					parameters.Add(
						new SqlAccessor.Parameter(
						"@HitDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input,
						DateTime.Now, 100));
					parameters.Add(
						new SqlAccessor.Parameter(
						"@SessionID", SqlAccessor.DataTypes.Int,
						SqlAccessor.ParamDirections.Input, sessionID, 4));

					errorWhere = "Inserting Web Access History";
					int accessLogId = db.RunSPReturnNumber(SP_SAVENEWWEBACCESSHISTORYNAME, "@WebAccessHistoryID", ref parameters);				
					if (accessLogId < 1) {
						this.messageNumber = 100;
						this.messageText = "That page name is not in the database";
						this.messageCode = "Business.Membership.Customer.TrackSession.PageNameNotInDatabase";
					}//eof if
				}catch(VaultException vex){
					vex.Handle(vex, "");
					throw vex;
				}catch (Exception ex) {
					throw new VaultException(ex, "", errorWhere, true, true);
				}//eof try-catch
			}else {
				messageNumber = 1000;
				messageText = "Customer must be saved first.";
				messageCode = "Business.Membership.Customer.TrackSession.CustomerSaveRequired";
			}//eof if-else
		}//eof method

		/// <summary>
		/// This method tracks a customer's session.
		/// </summary>
		/// <param name="pageName">The name of the page format.</param>
		/// <param name="sessionID">The ID of the session.</param>
		/// <param name="awardId">The ID of the award in profile.aspx if the user pressed view pdf at previous award </param>
		public virtual void TrackSession(string pageName, int sessionID, int awardId) {
			string errorWhere = "";
			if (this.Loaded == true) {
				try{
					this.messageText = "Success";
					this.messageCode = "Business.Membership.Customer.TrackSession.Success";
					this.messageNumber = 0;

					SqlAccessor db = new SqlAccessor(this.ConnectionStringKey);
					ArrayList parameters = new ArrayList();

					errorWhere = "Creating parameter list:";
					errorWhere = "Populating parameter array:";
					parameters.Add(
						new SqlAccessor.Parameter(
						"@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
						this.customerId, 0));
					parameters.Add(
						new SqlAccessor.Parameter(
						"@PageName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input,
						pageName, 100));
					parameters.Add(
						new SqlAccessor.Parameter(
						"@HitDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input,
						DateTime.Now, 100));
					parameters.Add(
						new SqlAccessor.Parameter(
						"@SessionID", SqlAccessor.DataTypes.Int,
						SqlAccessor.ParamDirections.Input, sessionID, 4));
					//parameter for Bug ID 14308 ticket
					parameters.Add(
						new SqlAccessor.Parameter(
						"@AwardID", SqlAccessor.DataTypes.Int,
						SqlAccessor.ParamDirections.Input, awardId, 4));

					errorWhere = "Inserting Web Access History";
					int accessLogId = db.RunSPReturnNumber(SP_SAVENEWWEBACCESSHISTORYNAME, "@WebAccessHistoryID", ref parameters);				
					if (accessLogId < 1) {
						this.messageNumber = 100;
						this.messageText = "That page name is not in the database";
						this.messageCode = "Business.Membership.Customer.TrackSession.PageNameNotInDatabase";
					}//eof if
				}catch(VaultException vex){
					vex.Handle(vex, "");
					throw vex;
				}catch (Exception ex) {
					throw new VaultException(ex, "", errorWhere, true, true);
				}//eof try-catch
			}else {
				messageNumber = 1000;
				messageText = "Customer must be saved first.";
				messageCode = "Business.Membership.Customer.TrackSession.CustomerSaveRequired";
			}//eof if-else
		}//eof method

		/// <summary>
		/// This method loads the object based on the member variable CustomerId.
		/// </summary>
		/// <param name="customerId">The ID of the customer.</param>
		public virtual void Load(int customerId) {
			string errorWhere = "";
			try{
				this.customerId = customerId;
				this.Load();
			}catch(VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method loads the object based on the passed "user name" for a customer
		/// </summary>
		/// <param name="userName">The username arameter.</param>
		public virtual void Load(string userName) {
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = false;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			try {
				db = new SqlAccessor(ConnectionStringKey);
				errorWhere = "Loading customer by username within a transaction";
				this.Load(userName, ref conn, ref trans);
				if (this.messageNumber == 0) {
					this.CustomerAccounts.Filter.Add(1, customerId);
					this.CustomerAccounts.Load();
					commit = true;
				}//eof if
			}catch (VaultException vex) {
				commit = false; //rollback
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (trans != null) {
					db.FinalizeTransaction(ref trans, commit);
				}//eof if

				if (conn != null) {
					db.FinalizeConnection(ref conn);
				}//eof if

				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// Primary members should be updated when an authorized user's contact
		/// information is considered the same.
		/// A Primary Customer's is_primary_customer is set
		/// to True, and an Authorized User's is_primary_customer is = False.
		/// </summary>
		public virtual bool UpdateChangedAddresses() {
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = false;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool changed = false;

			try {
				db = new SqlAccessor(ConnectionStringKey);
				changed = this.UpdateChangedAddresses(ref conn, ref trans);
				if (this.messageNumber == 0) 
					commit = true;

				return changed;
			}catch (VaultException vex) {
				commit = false; //rollback
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (trans != null) {
					db.FinalizeTransaction(ref trans, commit);
				}//eof if

				if (conn != null) {
					db.FinalizeConnection(ref conn);
				}//eof if

				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// Primary members should be updated when an authorized user's contact
		/// information is considered the same.
		/// A Primary Customer's is_primary_customer is set
		/// to True, and an Authorized User's is_primary_customer is = False.
		/// </summary>
		public virtual bool UpdateChangedGiftCodes() {
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = false;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool changed = false;

			try {
				db = new SqlAccessor(ConnectionStringKey);
				changed = this.UpdateChangedGiftCodes(ref conn, ref trans);
				if (this.messageNumber == 0)
					commit = true;

				return changed;
			} catch (VaultException vex) {
				commit = false; //rollback
				vex.Handle(vex, "");
				throw vex;
			} catch (Exception ex) {
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			} finally {
				if (trans != null) {
					db.FinalizeTransaction(ref trans, commit);
				}//eof if

				if (conn != null) {
					db.FinalizeConnection(ref conn);
				}//eof if

				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// Validates the password challenge question and answer against the given account.
		/// </summary>
		/// <param name="questionId">The ID of the challenge question.</param>
		/// <param name="answer">The answer to the challenge question.</param>
		/// <param name="externalAccountNumber">The external account number of the customer's account.</param>
		public virtual void ValidatePasswordChallengeQuestion(int questionId, string answer, string externalAccountNumber) {
			Account account = null;
			string errorWhere = "";
			try {
				errorWhere = "Loading account for Validating Challenge Question";
				account = Factory.CurrentFactory.CreateAccount();
				account.Load(externalAccountNumber);
				if (account.MessageNumber != 0) {
					this.messageNumber = 100;
					this.messageCode = account.MessageCode;
					this.messageParams = account.MessageParams;
					this.messageText = account.MessageText;
					return;
				}//eof if
				errorWhere = "Validating Account ";
				if (!account.AccountId.Equals(accountId)) {
					this.messageNumber = 100;
					this.messageCode = "Business.Membership.Customer.ValidatePasswordChallengeQuestion.AccountInvalid";
					this.messageText = "The account number is not valid.";
					return;
				}//eof if
				if (!passwordHintQuestionId.Equals(questionId) || !passwordHintAnswer.Equals(answer)) {
					this.messageNumber = 100;
					this.messageCode = "Business.Membership.Customer.ValidatePasswordChallengeQuestion.AnswerInvalid";
					this.messageText = "You must supply the correct previous answer.";
					return;
				}//eof if
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				account = null;
			}//eof try-catch-finally
		}//eof method
		
		#endregion

		#region Instance protected methods
		/// <summary>
		/// This method loads the object based on the passed in objectId
		/// </summary>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		/// <remarks>The Load() methods should be used when an object is being
		/// loaded for editting, or only one object is being loaded in each
		/// object instance.  It utilizes the
		/// object's ObjectId attribute to determine the record to be loaded.</remarks>
		protected virtual void Load(ref SqlConnection conn, ref SqlTransaction trans) {
			SqlDataReader dr = null;
			string errorWhere = "";
			try {
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				messageNumber = 0;

				SqlAccessor db = new SqlAccessor(this.ConnectionStringKey);
				ArrayList parameters = new ArrayList();

				errorWhere = "Adding parameters";
				// Need to now pass in @ProgramUrn because database is no longer Case-Sensitive
				if (customerId != 0) {
					var currentProgramUrn = HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
					parameters.Add(
						new SqlAccessor.Parameter(
						"@CustomerID", SqlAccessor.DataTypes.Int,
						SqlAccessor.ParamDirections.Input, this.customerId, 0)); // size isn't used when passed in
					parameters.Add(
						new SqlAccessor.Parameter(
						"@ProgramUrn", SqlAccessor.DataTypes.VarChar,
						SqlAccessor.ParamDirections.Input, currentProgramUrn, 0));
					errorWhere = "Retrieving Customer: " + customerId.ToString();
					dr = db.RunSPReturnDataReader(this.SP_GETBYIDNAME, ref parameters, ref conn, ref trans);
				} else {
					throw new Exception("The CustomerID property must be populated before calling this method");
				}//eof if
				
				if (dr.Read()) {
					this.SetValues(dr);
				}else {
					this.messageNumber = 1000;
					this.messageText = "Customer not found.";
					this.messageCode = "Business.Membership.Customer.Load.CustomerNotFound";
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (dr != null) dr.Close();
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// Sets the last logged in time.
		/// </summary>
		/// <param name="logonDate"></param>
		/// <param name="customerID"></param>
		/// <param name="conn"></param>
		/// <param name="trans"></param>
		protected virtual void SetLogonDate(DateTime logonDate, int customerID, 
			ref SqlConnection conn, ref SqlTransaction trans) {
			SqlAccessor db = null;
			string errorWhere = "";
			try {
				errorWhere = "Setting logon date for the customer";
				db = new SqlAccessor(this.ConnectionStringKey);
				ArrayList parameters = new ArrayList();
				parameters.Add(
					new SqlAccessor.Parameter(
					"@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
					customerID, 16));
				parameters.Add(
					new SqlAccessor.Parameter(
					"@LogonDt", SqlAccessor.DataTypes.DateTime,
					SqlAccessor.ParamDirections.Input,
					logonDate, 8));
				db.RunSP(this.SP_SETLOGONDATENAME, ref parameters, ref conn, ref trans);
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, true);
			}finally {
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method saves a new member instance to the database.
		/// </summary>
		protected virtual void SaveNew() {
			SqlAccessor db = null;
			ArrayList parameters = null;
			AccountHistory accountHistory = null;
			string errorWhere = "";
			try {
				db = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();
				if (this.IsValidForSaveNew()) {
					// build the parameter collection...
					errorWhere = "Building save new parameters";
					BuildParametersSaveNew(ref parameters);

					errorWhere = "Running SaveNewCustomer stored procedure";
					customerId = db.RunSPReturnNumber(SP_SAVENEWNAME, "@CustomerID", ref parameters);
					if (customerId > 0) {
						this.messageNumber = 0;
						this.messageText = "Customer " + customerId.ToString()
							+ " was inserted successfully.";
						this.messageCode = "Business.Membership.Customer.SaveNew.CustomerInsertSuccessful";
						this.messageParams.Add("#m#CustomerId#m#", customerId);
						
						accountHistory = Factory.CurrentFactory.CreateAccountHistory();
						accountHistory.LogonUser = logonUser;
						accountHistory.FollowUp = false;
						accountHistory.Comment = "Created Authorized User for Account.";
						accountHistory.CustomerId = this.customerId;
						accountHistory.AccountId = this.accountId;
						accountHistory.AccountHistoryTypeCode = "AuthUserCreated";
						accountHistory.SourceCode = this.sourceCode;
						accountHistory.Save();
						if (accountHistory.MessageNumber != 0) {
							this.messageNumber = 1000;
							this.messageText = accountHistory.MessageText;
							this.messageCode = accountHistory.MessageCode;
							this.messageParams = accountHistory.MessageParams;
						}//eof if
						this.Addresses.Save(this.customerId, this.primaryDemographicType);
					}//eof if
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				db = null;
				parameters = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method saves a new customer record as part of a transaction.
		/// </summary>
		/// <param name="conn">The conn parameter.</param>
		/// <param name="trans">The trans parameter.</param>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans) {
			string errorWhere = "";
			SqlAccessor db = null;
			ArrayList parameters = null;

			try {
				db = new SqlAccessor(this.ConnectionStringKey); //database specific
				// validate this instance...
				if (this.IsValidForSaveNew()) {
					errorWhere = "Creating instances of objects";
					parameters = new ArrayList();

					//Pass the attributes in sequence into the procParams
					// be sure to pass in parameters in the same
					// order as in the stored procedure...
					BuildParametersSaveNew(ref parameters);
					errorWhere = "Creating Customer Record within a transaction";
					customerId = db.RunSPReturnNumber(
						SP_SAVENEWNAME, "@CustomerID", ref parameters,
						ref conn, ref trans);
					this.messageNumber = 0;
					this.messageText = "The Customer was inserted successfully.";
					this.messageCode = "Business.Membership.Customer.SaveNew.CustomerCreateSuccessful";
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				parameters = null;
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method saves all the member's information
		/// to an existing record in the database.
		/// </summary>
		protected virtual void SaveExisting() {
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = false;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			try {
				db = new SqlAccessor(this.ConnectionStringKey);
				if (this.IsValidForSaveExisting()) {
					// if the customer instance had a transaction,
					// it would be passed in here, allowing the changes
					// in this object instance to become part of another
					// persistence transaction.
					this.SaveExisting(ref conn, ref trans);
					if (this.messageNumber == 0) commit = true;
				}//eof if
			}catch (VaultException vex) {
				commit = false; //rollback
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (trans != null) {
					db.FinalizeTransaction(ref trans, commit);
				}//eof if

				if (conn != null) {
					db.FinalizeConnection(ref conn);
				}//eof if
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method persists all the member's information
		/// as part of an existing transaction that is passed in.
		/// An example of this being used would be a "while (!end of data stream)"
		/// </summary>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		protected virtual void SaveExisting(ref SqlConnection conn,
			ref SqlTransaction trans) {
			string errorWhere = "";
			SqlAccessor db = null;
			ArrayList parameters = null;
			AccountHistory accthis = null;
			bool changed = true;

			try {
				db = new SqlAccessor(this.ConnectionStringKey); //database specific
				this.messageNumber = 0;
				this.messageText = "The Customer was updated successfully.";
				this.messageCode = "Business.Membership.Customer.SaveExisting.CustomerUpdateSuccessful";

				//validate properties of this instance...
				if (this.IsValidForSaveExisting()) {

					errorWhere = "Creating instances of objects";
					parameters = new ArrayList();

					// Pass in parameters in the same order as defined in the stored procedure
					BuildParametersSaveExisting(ref parameters);

					errorWhere = "Updating Customer Record within a transaction: " + customerId.ToString();
					db.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
					if (MessageNumber == 0) {
						//The new Customer Information was saved successfully.
						//check for changed primary member demographic infos
						changed = UpdateChangedAddresses(ref conn, ref trans);
						if (changed) {
							accthis = Factory.CurrentFactory.CreateAccountHistory();
							accthis.LogonUser = logonUser;
							accthis.FollowUp = false;
							accthis.Comment = "Save Existing Customer";
							accthis.CustomerId = this.customerId;
							accthis.AccountId = this.accountId;
							accthis.AccountHistoryTypeCode = "CustInfoChange";
							accthis.SourceCode = this.sourceCode;
							accthis.Save(ref conn, ref trans);
							if (accthis.MessageNumber != 0) {
								this.messageNumber = 1000;
								this.messageText = accthis.MessageText;
								this.messageCode = accthis.MessageCode;
								this.messageParams = accthis.MessageParams;
							}//eof if
						}//eof if
					}//eof if
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw;
			}catch (Exception ex){
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				parameters = null;
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method builds the parameters of an ArrayList
		/// to be used in the SaveNew method calling a stored procedure
		/// to execute based on the properties of that object instance
		/// </summary>
		protected virtual void BuildParametersSaveNew(ref ArrayList parameters) {
			string errorWhere = "";
			try {
				SqlAccessor.ParamDirections dir = SqlAccessor.ParamDirections.Input;
				SqlAccessor.DataTypes vc = SqlAccessor.DataTypes.VarChar;
				SqlAccessor.DataTypes i = SqlAccessor.DataTypes.Int;
				SqlAccessor.DataTypes b = SqlAccessor.DataTypes.Bit;
				// Pass in parameters in the same order as defined in the stored procedure
				parameters.Add(new SqlAccessor.Parameter(
					"@FirstName", 
					vc, dir, this.firstName, 30));
				
				parameters.Add(new SqlAccessor.Parameter(
					"@LastName", 
					vc, dir, this.lastName, 50));
				
				parameters.Add(new SqlAccessor.Parameter(
					"@CreateBy", vc, dir, this.createBy,
					255));
				parameters.Add(new SqlAccessor.Parameter(
					"@PIN", vc, dir, this.pin,
					50));
				parameters.Add(new SqlAccessor.Parameter(
					"@ParentAccountID", i, dir, this.parentAccountID, 4));
				parameters.Add(new SqlAccessor.Parameter(
					"@IsActiveAuthorizedUser", b, dir, this.isActiveAuthorizedUser, 1));
				parameters.Add(new SqlAccessor.Parameter(
					"@AccountID", i, dir, this.accountId, 4));
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method builds the parameters of an ArrayList
		/// to be used in the SaveExisting method calling a stored procedure
		/// to execute based on the properties of that object instance
		/// </summary>
		protected virtual void BuildParametersSaveExisting(ref ArrayList parameters) {
			string errorWhere = "";
			try{
				SqlAccessor.ParamDirections dir = SqlAccessor.ParamDirections.Input;
				SqlAccessor.DataTypes vc = SqlAccessor.DataTypes.VarChar;
				SqlAccessor.DataTypes i = SqlAccessor.DataTypes.Int;
				SqlAccessor.DataTypes c = SqlAccessor.DataTypes.Char;
				SqlAccessor.DataTypes b = SqlAccessor.DataTypes.Bit;
				SqlAccessor.DataTypes dt = SqlAccessor.DataTypes.DateTime;
				parameters.Add(new SqlAccessor.Parameter(
					"@CustomerID", i, dir, this.customerId, 4));

			    if (string.IsNullOrWhiteSpace(userName))
                    parameters.Add(new SqlAccessor.Parameter("@UserName", vc, dir, DBNull.Value, 24));
			    else
                    parameters.Add(new SqlAccessor.Parameter("@UserName", vc, dir, this.userName, 24));
			    
				if (string.IsNullOrWhiteSpace(password))
				    parameters.Add(new SqlAccessor.Parameter("@Password", vc, dir, DBNull.Value, 255));
				else
                    parameters.Add(new SqlAccessor.Parameter("@Password", vc, dir, this.password, 255));
                
                parameters.Add(new SqlAccessor.Parameter("@LastName", vc, dir, this.lastName, 50));
				parameters.Add(new SqlAccessor.Parameter("@FirstName", vc, dir, this.firstName, 30));
				parameters.Add(new SqlAccessor.Parameter("@MI", c, dir, this.mi, 1));
				parameters.Add(new SqlAccessor.Parameter("@TaxNumber", vc, dir, this.taxNumber, 9));
				parameters.Add(new SqlAccessor.Parameter("@ModifyBy", vc, dir, this.modifyBy, 36));
				parameters.Add(new SqlAccessor.Parameter("@FailedLogins", i, dir, this.failedLogins, 4));
				parameters.Add(new SqlAccessor.Parameter("@AccountID", i, dir, this.accountId, 4));
				parameters.Add(new SqlAccessor.Parameter("@ExportBatchID", i, dir, this.exportBatchId, 4));
				parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", i, dir, this.importBatchId, 4));
				// if logon date is min date, assume no date was set and should be saved as DBNull
				if (this.logonDate.Equals(DateTime.MinValue)) {
					parameters.Add(new SqlAccessor.Parameter("@LogonDt", dt, dir, DBNull.Value, 8));
				}else {
					parameters.Add(new SqlAccessor.Parameter("@LogonDt", dt, dir, this.logonDate, 8));
				}//eof if
				// set modifyDate to right now if it hasn't been set.
				if (this.modifyDate.Equals(DateTime.MinValue)) {
					this.modifyDate = DateTime.Now;
				}//eof if
				parameters.Add(new SqlAccessor.Parameter("@ModifyDt", dt, dir, this.modifyDate, 8));
				parameters.Add(new SqlAccessor.Parameter("@WebAccessFl", b, dir, this.webAccessFlag, 1));
				parameters.Add(new SqlAccessor.Parameter("@SuspendedFl", b, dir, this.suspendedFlag, 1));
				parameters.Add(new SqlAccessor.Parameter("@DisplayName", vc, dir, this.displayName, 24));
				parameters.Add(new SqlAccessor.Parameter("@NamePrefix", vc, dir, this.namePrefix, 10));
				parameters.Add(new SqlAccessor.Parameter("@NameSuffix", vc, dir, this.nameSuffix, 10));
				parameters.Add(new SqlAccessor.Parameter("@AuthentData", vc, dir, this.authentData, 240));
				if (passwordHintQuestionId.Equals(0)) {
					parameters.Add(new SqlAccessor.Parameter("@PasswordHintQuestionID",
						i, dir, DBNull.Value, 4));
				}else {
					parameters.Add(new SqlAccessor.Parameter("@PasswordHintQuestionID",
						i, dir, this.passwordHintQuestionId,
						4));
				}//eof if
				if (passwordHintAnswer == null || passwordHintAnswer.Trim().Length == 0) {
					parameters.Add(new SqlAccessor.Parameter("@PasswordHintAnswer",
						vc, dir, DBNull.Value, 255));
				}else {
					parameters.Add(new SqlAccessor.Parameter("@PasswordHintAnswer",
						vc, dir, this.passwordHintAnswer,
						255));
				}//eof if
				parameters.Add(new SqlAccessor.Parameter("@ParentAccountID", i, dir,
					this.parentAccountID,
					4));
				parameters.Add(new SqlAccessor.Parameter("@IsActiveAuthorizedUser", b, dir,
					this.isActiveAuthorizedUser, 1));
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method validates that the instance of the object is valid based on the information
		/// stored in this instance of the Customer class, before persisting it.  The method returns true if
		/// valid, and false if the instance isn't valid for the insert or update.
		/// </summary>
		protected virtual bool IsValidForSave() {
			string errorWhere = "";
			try {
				errorWhere = "Validating for Save";
				if (!this.IsValidAccountId()) { return false; };
				if (!this.IsValidPasswordHintAnswer()) { return false; };
				return true; //if everything else is ok, then declare valid
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method verifies the UserName is a unique user name.  If it exists,
		/// messageNumber will be non-zero and the UserName already exist message will be set.
		/// </summary>
		public virtual bool IsValidNewUserName() {
			string errorWhere = "";
			try {
				Customer cust = Factory.CurrentFactory.CreateCustomer();
				errorWhere = "Checking to see if the UserName is already taken";
				cust.Load(this.UserName);
				if (cust.Loaded) {
					this.messageNumber = 1000;
					this.messageText = "The UserName already exists, and we were not able "
						+ "to save your information.";
					this.messageCode = "Business.Membership.Customer.IsValidNewUserName."
						+ "UserNameAlreadyExists";
					return false;
				}//eof if
				return true;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method verifies that the given PIN is valid and unique for the customer.
		/// If no result is returned, messageNumber will be non-zero.
		/// </summary>
		public virtual bool IsValidPIN(string PIN, string firstName, string lastName, string postalCode, string programURN, int primaryCustomerId)
		{
			string errorWhere = "";
			ArrayList parameters;
            SqlAccessor db = new SqlAccessor(this.ConnectionStringKey);
			SqlDataReader dr = null;
            /// <summary>get full connection string from config file</summary>
            var connString = db.GetConnectionString(db.ConnectionStringKey);
            if (string.IsNullOrEmpty(connString))
            {
                connString = System.Web.Configuration.WebConfigurationManager.AppSettings[db.ConnectionStringKey];
            }
		    var conn = new SqlConnection(connString);
			bool isValidPIN = false;

			try
			{
				errorWhere = "create connection object";

				conn.Open();

				errorWhere = "Creating instances of objects";

				parameters = new ArrayList();

				errorWhere = "Adding parameters";

				parameters.Add(new SqlAccessor.Parameter("@PIN", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, PIN, 50));
				parameters.Add(new SqlAccessor.Parameter("@FirstName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, firstName, 30));
				parameters.Add(new SqlAccessor.Parameter("@LastName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, lastName, 50));
				parameters.Add(new SqlAccessor.Parameter("@PostalCd", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, postalCode, 10));
				parameters.Add(new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, programURN, 256));
				parameters.Add(new SqlAccessor.Parameter("@CustomerId", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.customerId, 4));
				parameters.Add(new SqlAccessor.Parameter("@PrimaryCustomerId", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, primaryCustomerId, 4));

				errorWhere = "Retrieving data";

				SqlTransaction trans = null;
				
				dr = db.RunSPReturnDataReader(this.SP_VALIDATEUNIQUEPIN, ref parameters, ref conn, ref trans);

				if(dr.Read())
				{
					isValidPIN = SqlAccessor.GetBoolValue(dr, "IsValidPIN");
				}
				else
				{
				  messageNumber = 1000;
				  messageText = "Customer not found.";
				  messageCode = "Business.Membership.Customer.Load.CustomerNotFound";
				}
				
				return isValidPIN;
			}
			catch (Exception ex) 
			{
				throw new VaultException(ex, "", errorWhere, true, false);
			}
			finally
			{
				if (conn.State == ConnectionState.Open) conn.Close();
				if (dr != null)
				{
					dr.Close();
					dr = null;
				}
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method validates that the instance of the object is valid based on the information
		/// stored in this instance of the object, for a saving a new instance.  The method returns true if
		/// valid, and false if the instance isn't valid for the insert.
		/// </summary>
		protected virtual bool IsValidForSaveNew() {
			string errorWhere = "";
			try {
				return this.IsValidNewUserName() && this.IsValidForSave();
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method validates the instance of the object returns true if valid and 
		/// false if the instance isn't valid for the update.
		/// </summary>
		protected virtual bool IsValidForSaveExisting() {
			string errorWhere = "";
			bool valid = false;
			try {
				errorWhere = "Validating Customer object for save";
				valid = IsValidForSave();
				if (!IsValidCustomerId()) { 
					valid = false;
					this.messageNumber = 100;
					this.messageText = "Please populate the CustomerId.";
					this.messageCode = "Business.Membership.Customer.IsValidForSaveExisting."
						+ "CustomerIdNotSpecified";
				};//eof if
				return valid;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method checks that the accountId property is populated.  If it is not,
		/// the AccountId not specified message is set and false is returned.
		/// </summary>
		protected virtual bool IsValidAccountId() {
			string errorWhere = "";
			try {
				errorWhere = "Checking accountId";
				if (this.accountId.Equals(0)) {
					this.messageNumber = 100;
					this.messageText = "Please populate the AccountId.";
					this.messageCode = "Business.Membership.Customer.IsValidAccountId.AccountIdNotSpecified";
					return false;
				}//eof if
				return true;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method checks that the customerId property is populated.
		/// </summary>
		protected virtual bool IsValidCustomerId() {
			string errorWhere = "";
			try {
				errorWhere = "Checking customerId";
				if (this.customerId.Equals(0)) {
					return false;
				}//eof if
				return true;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method checks that the passwordHintAnswer property does not exceed
		/// the allowable length of the field.
		/// </summary>
		protected virtual bool IsValidPasswordHintAnswer() {
			string errorWhere = "";
			try {
				errorWhere = "Checking PasswordHintAnswer";
				if (this.passwordHintAnswer == null) this.passwordHintAnswer = "";
				if (!SqlAccessor.IsValidVarChar(this.passwordHintAnswer, 255)) {
					this.messageNumber = 100;
					this.messageText = "The PasswordHintAnswer property exceeds the allowable "
						+ "length of the field.";
					this.messageCode = "Business.Membership.Customer.IsValidPasswordHintAnswer."
						+ "PasswordHintAnswerTooLong";
					return false;
				}//eof if
				return true; //if nothing happened above, assume it is valid
			}catch (Exception ex) { 
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method takes a password and its confirm to verify that they match and sets the 
		/// personal identification word to the appropriate field.
		/// </summary>
		public virtual void SetPassword(string password, string confirm) {
			string errorWhere = "";
			try{
				errorWhere = "Validating password";
				if (!password.Equals("")) {
					if (password.Equals(confirm)) {
						errorWhere = "Setting password field";
						this.password = password;
						this.messageText = "New Password Created Successfully";
						this.messageCode = "Business.Membership.Customer.SetPassword."
							+ "NewPasswordCreateSuccessful";
						this.messageNumber = 0;
					}else {
						this.messageNumber = 100;
						this.messageText = "Passwords do not match.";
						this.messageCode = "Business.Membership.Customer.SetPassword."
							+ "PasswordsDoNotMatch";
					}//eof if-else
				}else {
					this.messageNumber = 100;
					this.messageText = "You must supply a new password.";
					this.messageCode = "Business.Membership.Customer.SetPassword."
						+ "NewPasswordNotSpecified";
				}//eof if-else
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method takes the old password, the new password, and the confirm.
		/// It sets the password.
		/// </summary>
		public virtual void SetPassword(string password, string confirm, string oldPassword){
			string errorWhere = "";
			try{
				errorWhere = "Validating password";
				if (this.password.Equals(oldPassword)) {
					if (password.Equals(confirm)) {
						errorWhere = "Setting field value";
						this.messageText = "New Password Created Successfully";
						this.messageCode = "Business.Membership.Customer.SetPassword."
							+ "NewPasswordCreateSuccessful";
						this.messageNumber = 0;
						this.password = password;
					}else {
						this.messageText = "Passwords do not match";
						this.messageCode = "Business.Membership.Customer.SetPassword."
							+ "PasswordsDoNotMatch";
						this.messageNumber = 100;
					}//eof if-else
				}else {
					this.messageText = "You must supply the correct previous password";
					this.messageCode = "Business.Membership.Customer.SetPassword."
						+ "PreviousPasswordNotValid";
					this.messageNumber = 100;
				}//eof if-else
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method processes a login attempt for the current customer instance,
		/// updating its failed login count and locking the account when the limit is reached.
		/// </summary>
		/// <param name="success">The success parameter.</param>
		/// <param name="sourceCode">The sourceCode parameter.</param>
		protected virtual void ProcessLoginAttempt(bool success, string sourceCode,
			ref SqlConnection conn, ref SqlTransaction trans) {
			SqlAccessor db = null;
			ArrayList parameters = null;
			string errorWhere = "";
			AppConfig appConfig = null;
			int maxLoginAttempts = 0;

			try {
				db = new SqlAccessor(this.ConnectionStringKey); //database specific
				parameters = new ArrayList();

				if (success) {
					BuildParametersLoginAttempt(ref parameters, 0);
					db.RunSP(SP_SETFAILEDLOGINSNAME, ref parameters, ref conn, ref trans);
				}else {

					errorWhere = "Getting AppConfig Instance";
					appConfig = AppConfig.GetInstance();

					errorWhere = "Getting the max customer failed logins for the application";
					maxLoginAttempts = Convert.ToInt32(
						appConfig.GetProgramVariable("CustomerFailedLogonsAllowed"));
					
					BuildParametersLoginAttempt(ref parameters, ++this.failedLogins);
					if (this.failedLogins >= maxLoginAttempts) {
						//Access history is already inserted in the DB..SP will take care of this
						//must set Customers.SuspendedFlag = 1
						if (!this.suspendedFlag) {
							this.messageText = "The User has been suspended";
							this.messageCode = "Business.Membership.Customer.ProcessLoginAttempt."
								+ "UserSuspended";
							this.Lock(sourceCode, ref conn, ref trans);
						}//eof if

						db.RunSP(SP_SETFAILEDLOGINSNAME, ref parameters, ref conn, ref trans);
					}else {
						db.RunSP(SP_SETFAILEDLOGINSNAME, ref parameters, ref conn, ref trans);
					}//eof if-else
				}//eof if-else
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				db = null;
				parameters = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method populates the argument ArrayList with parameters that are used
		/// to call a stored procedure to execute a user's login attempt.
		/// </summary>
		/// <param name="parameters">The parameters parameter.</param>
		protected virtual void BuildParametersLoginAttempt(ref ArrayList parameters,
			int loginAttempts) {
			string errorWhere = "";
			try {
				//add input parameters in sequence...
				errorWhere = "Adding parameters for a login attempt";
				parameters.Add(
					new SqlAccessor.Parameter(
					"@LoginCount", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
					loginAttempts, 4));
				parameters.Add(
					new SqlAccessor.Parameter(
					"@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
					this.customerId, 4));
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method populates the argument ArrayList with parameters that are used
		/// to call a stored procedure to suspend a customer's account.
		/// </summary>
		/// <param name="parameters">The parameters parameter.</param>
		protected virtual void BuildParametersLockAccount(ref ArrayList parameters) {
			string errorWhere = "";
			try {
				//add input parameters in sequence...
				errorWhere = "Adding parameters for an account lock";
				parameters.Add(
					new SqlAccessor.Parameter(
					"@Suspend", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input,
					1, 1));
				parameters.Add(
					new SqlAccessor.Parameter(
					"@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
					this.customerId, 4));
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method populates the argument ArrayList with parameters that are used
		/// to call a stored procedure to unsuspend a customer's account.
		/// </summary>
		/// <param name="parameters">The parameters parameter.</param>
		protected virtual void BuildParametersUnlockAccount(ref ArrayList parameters) {
			string errorWhere = "";
			try {
				//add input parameters in sequence...
				errorWhere = "Adding parameters for an account lock";
				parameters.Add(
					new SqlAccessor.Parameter(
					"@Suspend", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input,
					0, 1));
				parameters.Add(
					new SqlAccessor.Parameter(
					"@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
					this.customerId, 4));
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method populates the argument ArrayList with parameters that are used
		/// to call a stored procedure to update a customer's PIN.
		/// </summary>
		/// <param name="parameters">The parameters parameter.</param>
		protected virtual void BuildParametersUpdatePIN(ref ArrayList parameters)
		{
			string errorWhere = "";
			try
			{
				errorWhere = "Adding parameters for Updating Customer PIN";
				parameters.Add(new SqlAccessor.Parameter("@PIN", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.pin, 50));
				parameters.Add(new SqlAccessor.Parameter("@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.customerId, 4));  
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method loads the object based on the passed in objectId
		/// as part of an existing transaction that is passed in.
		/// </summary>
		/// <param name="customerId">The ID of the customer.</param>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		protected virtual void Load(int customerId,
			ref SqlConnection conn, ref SqlTransaction trans) {
			string errorWhere = "";
			try {
				this.customerId = customerId;
				this.Load(ref conn, ref trans);
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method loads the object based on the passed in objectId
		/// </summary>
		/// <param name="userName">The username parameter.</param>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		/// <remarks>The Load() methods should be used when an object is being
		/// loaded for editting, or only one object is being loaded in each
		/// object instance.  It utilizes the
		/// object's ObjectId attribute to determine the record to be loaded.</remarks>
		protected virtual void Load(string userName,
			ref SqlConnection conn, ref SqlTransaction trans) {
			SqlDataReader dr = null;
			string errorWhere = "";
			try {
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				messageNumber = 0;

				SqlAccessor db = new SqlAccessor(this.ConnectionStringKey);

				ArrayList parameters = new ArrayList();

				errorWhere = "Adding parameters";
				// Need to now pass in @ProgramUrn because database is no longer Case-Sensitive
				// Currently a UNIQUE KEY index called "UQ_Customers_Username_ProgramUrn" on Customers can lead to an ambiguous result when two customers have same usernames.
				var currentProgramUrn = HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
				parameters.Add(
					new SqlAccessor.Parameter(
					"@UserName", SqlAccessor.DataTypes.VarChar,
					SqlAccessor.ParamDirections.Input, userName, 256));
				parameters.Add(
					new SqlAccessor.Parameter(
					"@ProgramUrn", SqlAccessor.DataTypes.VarChar,
					SqlAccessor.ParamDirections.Input, currentProgramUrn, 256));
				errorWhere = "Retrieving Customer: " + userName;
				dr = db.RunSPReturnDataReader(this.SP_GETBYUSERNAME, ref parameters, ref conn, ref trans);
				if (dr.Read()) {
					this.SetValues(dr);
				}else {
					this.messageNumber = 1000;
					this.messageText = "Customer not found.";
					this.messageCode = "Business.Membership.Customer.Load.CustomerNotFound";
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex){
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (dr != null) dr.Close();
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method suspends the customer's account.
		/// </summary>
		/// <param name="sourceCode">The sourceCode parameter.</param>
		[Obsolete("This method has been deprecated. Please use the Lock method.")]
		protected virtual void LockAccount(string sourceCode) {
			Lock(sourceCode);
		}//eof method

		/// <summary>
		/// This method suspends the customer's account within its own transaction.
		/// </summary>
		/// <param name="sourceCode">The sourceCode parameter.</param>
		protected virtual void Lock(string sourceCode) {
			SqlConnection conn = null;
			SqlTransaction trans = null;
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = true;

			try {
				db = new SqlAccessor(this.ConnectionStringKey);
				errorWhere = "Locking Login: " + logonUser;
				Lock(sourceCode, ref conn, ref trans);
				if (this.messageNumber != 0) commit = false;
			}catch (VaultException vex) {
				commit = false; //rollback
				throw vex;
			}catch (Exception ex) {
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (trans != null) db.FinalizeTransaction(ref trans, commit);
				if (conn != null) db.FinalizeConnection(ref conn);
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method suspends the customer's account as part of an existing transaction.
		/// </summary>
		/// <param name="sourceCode">The sourceCode parameter.</param>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		[Obsolete("This method has been deprecated. Please use the Lock method.")]
		protected virtual void LockAccount(string sourceCode, ref SqlConnection conn, ref SqlTransaction trans) {
			try {
				Lock(sourceCode, ref conn, ref trans);
			}catch (Exception ex) {
				throw new VaultException(ex, "", "Calling new Lock method", true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method suspends the customer's account as part of an existing transaction
		/// and records the access and account history.
		/// </summary>
		/// <param name="sourceCode">The sourceCode parameter.</param>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		protected virtual void Lock(string sourceCode, ref SqlConnection conn, ref SqlTransaction trans) {
			ArrayList parameters = null;
			SqlAccessor db = null;
			AccountHistory accthis = null;
			string errorWhere = "";

			try {
				parameters = new ArrayList();
				db = new SqlAccessor(this.ConnectionStringKey);

				errorWhere = "Building parameters";
				BuildParametersLockAccount(ref parameters);

				errorWhere = "Running SuspendCustomer stored procedure for customer: " + this.customerId;
				db.RunSP(SP_SUSPENDCUSTOMERNAME, ref parameters, ref conn, ref trans);

				errorWhere = "Inserting access history for LockAccount, customer: " + this.customerId;
				Security.Audit.InsertAccessHistory(ref conn, ref trans, "Customer was suspended", false, "", "",
					Security.Audit.AccessTypes.Customer, this.customerId, sourceCode);

				errorWhere = "Saving customer(" + this.customerId + ") lock account history record";
				accthis = Factory.CurrentFactory.CreateAccountHistory();
				accthis.LogonUser = logonUser;
				accthis.FollowUp = false;
				accthis.Comment = "Customer logon was locked due to failed logons";
				accthis.CustomerId = this.customerId;
				accthis.AccountId = this.accountId;
				accthis.AccountHistoryTypeCode = "LockedFailedLogins";
				accthis.SourceCode = sourceCode;
				accthis.Save(ref conn, ref trans);
				if (accthis.MessageNumber != 0) {
					this.messageNumber = 1000;
					this.messageText = accthis.MessageText;
					this.messageCode = accthis.MessageCode;
					this.messageParams = accthis.MessageParams;
				}//eof if
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				parameters = null;
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method unsuspends the customer's account within its own transaction.
		/// </summary>
		/// <param name="sourceCode">The sourceCode parameter.</param>
		public virtual void Unlock(string sourceCode) {
			SqlConnection conn = null;
			SqlTransaction trans = null;
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = true;

			try {
				db = new SqlAccessor(this.ConnectionStringKey);
				errorWhere = "Unlocking Login: " + logonUser;
				Unlock(sourceCode, ref conn, ref trans);
				if (this.messageNumber != 0) commit = false;
			}catch (VaultException vex) {
				commit = false; //rollback
				throw vex;
			}catch (Exception ex) {
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				if (trans != null) db.FinalizeTransaction(ref trans, commit);
				if (conn != null) db.FinalizeConnection(ref conn);
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// This method unsuspends the customer's account as part of an existing transaction,
		/// records the access and account history and resets the failed login count.
		/// </summary>
		/// <param name="sourceCode">The sourceCode parameter.</param>
		/// <param name="conn">SqlConnection that is part of the transaction.</param>
		/// <param name="trans">SqlTransaction that is a part of the database update.</param>
		protected virtual void Unlock(string sourceCode, ref SqlConnection conn, ref SqlTransaction trans) {
			ArrayList parameters = null;
			SqlAccessor db = null;
			AccountHistory accthis = null;
			string errorWhere = "";

			try {
				parameters = new ArrayList();
				db = new SqlAccessor(this.ConnectionStringKey);

				errorWhere = "Building parameters";
				BuildParametersUnlockAccount(ref parameters);

				errorWhere = "Running UnsuspendCustomer stored procedure for customer: " + this.customerId;
				db.RunSP(SP_SUSPENDCUSTOMERNAME, ref parameters, ref conn, ref trans);

				Security.Audit.InsertAccessHistory(ref conn, ref trans, "Customer was unsuspended", false, "", "",
					Security.Audit.AccessTypes.Customer, this.customerId, sourceCode);

				errorWhere = "Saving customer(" + this.customerId + ") unlock account history record";
				accthis = Factory.CurrentFactory.CreateAccountHistory();
				accthis.LogonUser = logonUser;
				accthis.FollowUp = false;
				accthis.Comment = "Customer logon was unlocked";
				accthis.CustomerId = this.customerId;
				accthis.AccountId = this.accountId;
				accthis.AccountHistoryTypeCode = "UnlockedFailedLogins";
				accthis.SourceCode = sourceCode;
				accthis.Save(ref conn, ref trans);
				if (accthis.MessageNumber != 0) {
					this.messageNumber = 1000;
					this.messageText = accthis.MessageText;
					this.messageCode = accthis.MessageCode;
					this.messageParams = accthis.MessageParams;
				}else {
					this.suspendedFlag = false;
					this.failedLogins = 0;
				}//eof if-else

				ProcessLoginAttempt(true, sourceCode, ref conn, ref trans);
			}catch (VaultException vex) {
				vex.Handle(vex, "");
				throw vex;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				parameters = null;
				db = null;
			}//eof try-catch-finally
		}//eof method

		/// <summary>
		/// Primary members should be updated when an authorized user's contact
		/// information is considered the same.
		/// A Primary Customer's is_primary_customer is set
		/// to True, and an Authorized User's is_primary_customer is = False.
		/// </summary>
		/// <param name="conn">The conn parameter.</param>
		/// <param name="trans">The trans parameter.</param>
		protected virtual bool UpdateChangedAddresses(ref SqlConnection conn, ref SqlTransaction trans) {
			string errorWhere = "";
			Addresses authAddresses = null;
			try {
				errorWhere = "Checking to see if customer's Addresses object has changed";
				bool changed = false;

				//load authorized users' addresses based on account
				authAddresses = Factory.GetCurrentFactory().CreateAddresses(); 
				authAddresses.Filter.Add(1, this.CustomerId);
				authAddresses.Load();

				// check all of the customer's addresses
				foreach (Address primAddr in addresses) {
					primAddr.IsDirty = false;
					// loop through the authorized users addresses, to verify there is a matching demographic
					// defined for this customer.  If a address loaded with the customer's customerId  
					// does not exist, the primAddr will be flagged as dirty.
					foreach (Address authAddr in authAddresses) {
						if (primAddr.DemographicType == authAddr.DemographicType) {
							primAddr.IsDirty = true;
							authAddr.IsDirty = true;
							if (HasAddressChanged(primAddr, authAddr)) {
								primAddr.Save(ref conn, ref trans);
								changed = true;
							}else {
								primAddr.ClearMessages();
							}//eof if
							break;
						}//eof if
					}//eof foreach-in loaded addresses
					// if not flagged dirty, then it is a new demogrpahic address type
					// and needs to be added to the new customer...
					if (!primAddr.IsDirty) {
						primAddr.Save(ref conn, ref trans);
						changed = true;
					}//eof if
					if (primAddr.MessageNumber != 0 && changed) {
						messageNumber = 1000;
						messageText = primAddr.MessageText;
						messageCode = primAddr.MessageCode;
						messageParams = primAddr.MessageParams;
						return false;
					}//eof if
				}//eof foreach
			
				// verify any new demographics not explicitly updated...
				foreach (Address authAddr in authAddresses) {
					if (!authAddr.IsDirty) {
						authAddr.IsDeleted = true;
						authAddr.Save(ref conn, ref trans);
						changed = true;
					}//eof if
				}//eof foreach
				return changed;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				authAddresses = null;
			}//eof try-catch
		}//eof method

		/// <summary>
		/// Primary members should be updated when an authorized user's contact
		/// information is considered the same.
		/// A Primary Customer's is_primary_customer is set
		/// to True, and an Authorized User's is_primary_customer is = False.
		/// </summary>
		/// <param name="conn">The conn parameter.</param>
		/// <param name="trans">The trans parameter.</param>
		protected virtual bool UpdateChangedGiftCodes(ref SqlConnection conn, ref SqlTransaction trans) {
			string errorWhere = "";
			GiftCodes authGiftCodes = null;
			try {
				errorWhere = "Checking to see if customer's GiftCodes object has changed";
				bool changed = false;

				//load authorized users' addresses based on account
				authGiftCodes = Factory.GetCurrentFactory().CreateGiftCodes();
				authGiftCodes.Filter.Add(1, this.CustomerId);
				authGiftCodes.Load();

				// check all of the customer's gift codes
				foreach (GiftCode primgift in giftCodes) {
					primgift.IsDirty = false;
					// loop through the authorized users gift codes, to verify there is a matching gift code
					// defined for this customer.  If a gift code loaded with the customer's customerId  
                    // does not exist, the primgift will be flagged as dirty - gift code column is different.
					foreach (GiftCode authgift in authGiftCodes) {
						if (primgift.Status != authgift.Status) {
							primgift.IsDirty = true;
							authgift.IsDirty = true;
							primgift.Save(ref conn, ref trans);
							changed = true;
							break;
						}//eof if
					}//eof foreach-in loaded gift code
					if (primgift.MessageNumber != 0) {
						messageNumber = 1000;
						messageText = primgift.MessageText;
						messageCode = primgift.MessageCode;
						messageParams = primgift.MessageParams;
						return false;
					}//eof if
				}//eof foreach
			
				return changed;
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}finally {
				authGiftCodes = null;
			}//eof try-catch
		}//eof method

		/// <summary>
		/// This method checks the properties of the types Address to see if its attributes "HasChanged"
		/// </summary>
		/// <param name="newAddr">The Address that is the latest to be inserted into the DataReservoir.</param>
		/// <param name="oldAddr">This is the address that is loaded with the customer, used to check if it has changed. </param>
		/// <returns>Boolean. If the address has changed or not.</returns>
		public virtual bool HasAddressChanged(Address newAddr, Address oldAddr) {
			string errorWhere = "";
			try {
				errorWhere = "Checking to see if address objects are different";
				if (newAddr.Address1.Trim() != oldAddr.Address1.Trim()) return true;
				if (newAddr.Address2.Trim() != oldAddr.Address2.Trim()) return true;
				if (newAddr.City.Trim() != oldAddr.City.Trim()) return true;
				if (newAddr.StateProv.Trim() != oldAddr.StateProv.Trim()) return true;
				if (newAddr.PostalCode.Trim() != oldAddr.PostalCode.Trim()) return true;
				if (newAddr.CountryCode.Trim() != oldAddr.CountryCode.Trim()) return true;
				if (newAddr.PrimaryPhone.Trim() != oldAddr.PrimaryPhone.Trim()) return true;
				if (newAddr.AlternatePhone.Trim() != oldAddr.AlternatePhone.Trim()) return true;
				if (newAddr.EmailAddress.Trim() != oldAddr.EmailAddress.Trim()) return true;
				return false;//if none of the above are true, no changed...
			}catch (Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}//eof method

		/// <summary>
		/// To Inactivate Authorized User
		/// </summary>
		public virtual void InactivateAuthorizedUser()
		{
			string errorWhere = "";
			this.messageNumber = 0;
			this.messageText = "AuthorizedUser was Inactivated successfully.";
			this.messageCode = "Business.Membership.Customer.InactivateAuthorizedUser";
			try
			{
				this.isActiveAuthorizedUser = false;
				this.userName = null;
				this.password = null;
				this.passwordHintQuestionId = 0;
				this.passwordHintAnswer = null;
				UpdateIsActivatedFl(this.customerId, false); //update isactivatedfl .. based on customerid..set to false
				if (this.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = this.MessageText;
					this.messageCode = this.MessageCode;
				}
				else
				{
					SaveExisting();
					if (this.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = this.MessageText;
						this.messageCode = this.MessageCode;
					}
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}

		/// <summary>
		/// To ReActivate the Authorized User
		/// </summary>
		protected virtual void ReactivateAuthorizedUser()
		{
			string errorWhere = "";
			this.messageNumber = 0;
			this.messageText = "AuthorizedUser was ReActivated successfully.";
			this.messageCode = "Business.Membership.Customer.ReactivateAuthorizedUser";
			try
			{
				this.isActiveAuthorizedUser = true;
				SaveExisting(); 
				if (this.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = this.MessageText;
					this.messageCode = this.MessageCode;
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}

		/// <summary>
		/// To Activate Authorized User
		/// </summary>
		public virtual void ActivateAuthorizedUser()
		{
			string errorWhere = "";
			this.messageNumber = 0;
			this.messageText = "AuthorizedUser was Activated successfully.";
			this.messageCode = "Business.Membership.Customer.ActivateAuthorizedUser";
			try
			{
				this.isActiveAuthorizedUser = true;
				SaveExisting();
				if (this.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = this.MessageText;
					this.messageCode = this.MessageCode;
					this.messageParams = MessageParams;
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", errorWhere, true, false);
			}//eof try-catch
		}

		/// <summary>Updates a customer's PIN</summary>
		/// <param name="sourceCode"></param>
		public virtual void UpdatePIN(string sourceCode)
		{
			SqlConnection conn = null;
			SqlTransaction trans = null;
			SqlAccessor db = null;
			string errorWhere = "";
			bool commit = true;
			
			try
			{
				db = new SqlAccessor(this.ConnectionStringKey);
				errorWhere = "Updating PIN: " + this.customerId;
				UpdatePIN(sourceCode, ref conn, ref trans);
				if (this.messageNumber != 0) commit = false;
			}
			catch (VaultException vex)
			{
				commit = false; //rollback
				throw vex;
			}
			catch (Exception ex)
			{
				commit = false; //rollback
				throw new VaultException(ex, "", errorWhere, true, false);
			}
			finally
			{
				if (trans != null) db.FinalizeTransaction(ref trans, commit);
				if (conn != null) db.FinalizeConnection(ref conn);
				db = null;
			}
		}//eof method

		/// <summary>Updates a customer's PIN as part of an existing transaction</summary>
		/// <param name="sourceCode"></param>
		/// <param name="conn"></param>
		/// <param name="trans"></param>
		protected virtual void UpdatePIN(string sourceCode, ref SqlConnection conn, ref SqlTransaction trans)
		{
			SqlAccessor db = null;
			ArrayList parameters = null;
			AccountHistory accthis = null;
			string errorWhere = "";

			try
			{
				parameters = new ArrayList();
				db = new SqlAccessor(this.ConnectionStringKey);

				errorWhere = "Building parameters";
				BuildParametersUpdatePIN(ref parameters);

				errorWhere = "Running UpdateCustomerPIN stored procedure for customer: " + this.customerId;
				db.RunSP(SP_UPDATECUSTOMERPIN, ref parameters, ref conn, ref trans);

				Security.Audit.InsertAccessHistory(ref conn, ref trans, "Customer PIN was updated", false, "", "",
					Security.Audit.AccessTypes.Customer, this.customerId, sourceCode);
				
				errorWhere = "Saving customer(" + this.customerId + ") update pin account history record";
				accthis = Factory.CurrentFactory.CreateAccountHistory();
				accthis.LogonUser = logonUser;
				accthis.FollowUp = false;
				accthis.Comment = "Customer PIN was updated";
				accthis.CustomerId = this.customerId;
				accthis.AccountId = this.accountId;
				accthis.AccountHistoryTypeCode = "CustomerUpdate";
				accthis.SourceCode = sourceCode;
				accthis.Save(ref conn, ref trans);
				if (accthis.MessageNumber != 0) 
				{
					this.messageNumber = 1000;
					this.messageText = accthis.MessageText;
					this.messageCode = accthis.MessageCode;
					this.messageParams = accthis.MessageParams;
				}

				return;
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", errorWhere, true, false);
			}
			finally
			{
				parameters = null;
				db = null;
			}//eof try-catch-finally
		}//eof method
	
		/// <summary>
		/// This method executes the Stored procedure to UpdateIsActivatedFl
		/// </summary>
		public void UpdateIsActivatedFl(Int32 customerID, Boolean isActivated)
		{
			string errorText = "";
			var conn = new SqlAccessor(this.ConnectionStringKey);

			/// <summary>
			/// get full connection string from config file
			/// </summary>
			var connString = conn.GetConnectionString(conn.ConnectionStringKey);
			if (string.IsNullOrEmpty(connString))
			{
			    connString = System.Web.Configuration.WebConfigurationManager.AppSettings[conn.ConnectionStringKey];
			}

		    using (var sqlconn = new SqlConnection(connString))
		    {
				try
				{
					errorText = "create connection object";
					sqlconn.Open();

					var parmsTCustomerID = new SqlParameter
					{
						ParameterName = "@CustomerID",
						SqlDbType = SqlDbType.Int,
						Direction = ParameterDirection.Input,
						Value = customerID,
						Size = 4
					};
					var parmsTIsActivated = new SqlParameter
					{
						ParameterName = "@IsActivated",
						SqlDbType = SqlDbType.Bit,
						Direction = ParameterDirection.Input,
						Value = isActivated,
						Size = 24
					};

					SqlTransaction trans = sqlconn.BeginTransaction();
					try
					{
						var comm = sqlconn.CreateCommand();
						try
						{
							comm.Connection = sqlconn;
							comm.Parameters.Add(parmsTCustomerID);
							comm.Parameters.Add(parmsTIsActivated);

							
							comm.Transaction = trans;
							comm.CommandText = Customer.SP_UPDATEISACTIVATEDFL;
							comm.CommandType = CommandType.StoredProcedure;
							comm.ExecuteNonQuery();
						}
						finally
						{
							if (comm != null) ((IDisposable)comm).Dispose();
						}
						trans.Commit();
					}
					finally
					{
						if (trans != null) ((IDisposable)trans).Dispose();
					}
				}
				catch (VaultException vex)
				{
					vex.Handle(vex, "");
					throw vex;
				}
				catch (Exception ex)
				{
					throw new VaultException(ex, "", errorText, true, false);
				}//eof try-catch
				finally
				{
					conn = null;
				}
		    }
		}//eof method

		/// <summary>
		/// This method clears the user's login credentials within the DB and local instance but only if they are not null
		/// </summary>
		public void RemoveLoginCredentials()
		{
			string errorWhere = "";
			try
			{
				bool changed = false;
				if (!string.IsNullOrEmpty(userName)) {
					errorWhere = "Clearing UserName";
					userName = null;
					changed = true;
				}
				if (!string.IsNullOrEmpty(password)) {
					errorWhere = "Clearing Password";
					password = null;
					changed = true;
				}
				if (failedLogins > 0) {
					errorWhere = "Clearing FailedLogins";
					failedLogins = 0;
					changed = true;
				}
				if (changed) {
					errorWhere = "Calling Save()";
					Save();
				}
			}catch(VaultException vex) {
				vex.Handle(vex, "");
				throw;
			}catch(Exception ex) {
				throw new VaultException(ex, "", errorWhere, true, false);
			}
		}//eof method
		#endregion

		#region Instance properties
		/// <summary>This property gets and sets the Customer Id</summary>
		public virtual int CustomerId {
			get { 
				return this.customerId;
			}//eof get

			set {
				this.customerId = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the UserName</summary>
		public virtual string UserName {
			get { 
				return this.userName; 
			}//eof get

			set {
				this.userName = value;
			}//eof set
		}//eof property

		/// <summary>This property gets the Password</summary>
		public virtual string Password {
			get { 
				return this.password; 
			}//eof get
		}//eof property
				
		/// <summary>This property gets and sets the Last Name</summary>
		public virtual string LastName {
			get { 
				return this.lastName; 
			}//eof get

			set {
				this.lastName = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the First Name</summary>
		public virtual string FirstName {
			get { 
				return this.firstName; 
			}//eof get

			set {
				this.firstName = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the Middle Inital</summary>
		public virtual string MI {
			get { 
				return this.mi; 
			}//eof get

			set {
				this.mi = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the Name Prefix</summary>
		public string NamePrefix {
			get { 
				return this.namePrefix; 
			}//eof get

			set {
				this.namePrefix = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the Name Suffix</summary>
		public string NameSuffix {
			get { 
				return this.nameSuffix; 
			}//eof get

			set {
				this.nameSuffix = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the TaxNumber</summary>
		public virtual string TaxNumber {
			get { 
				return this.taxNumber; 
			}//eof get

			set {
				this.taxNumber = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the CreateBy</summary>
		public virtual string CreateBy {
			get { 
				return this.createBy; 
			}//eof get

			set {
				this.createBy = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the ModifyBy</summary>
		public virtual string ModifyBy {
			get { 
				return this.modifyBy; 
			}//eof get

			set {
				this.modifyBy = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the FailedLogins</summary>
		public virtual int FailedLogins {
			get { 
				return this.failedLogins; 
			}//eof get

			set {
				this.failedLogins = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the AccountId</summary>
		public virtual int AccountId {
			get {
				return this.accountId;
			}//eof get
			set {
				this.accountId = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the ExportBatchId</summary>
		public virtual int ExportBatchId {
			get { 
				return this.exportBatchId; 
			}//eof get

			set {
				this.exportBatchId = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the ImportBatchId</summary>
		public virtual int ImportBatchId {
			get { 
				return this.importBatchId; 
			}//eof get

			set {
				this.importBatchId = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the LogonDate</summary>
		public virtual DateTime LogonDate {
			get { 
				return this.logonDate; 
			}//eof get

			set {
				this.logonDate = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the CreateDate</summary>
		public virtual DateTime CreateDate {
			get { 
				return this.createDate; 
			}//eof get

			set {
				this.createDate = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the ModifyDate</summary>
		public virtual DateTime ModifyDate {
			get { 
				return this.modifyDate; 
			}//eof get

			set {
				this.modifyDate = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the WebAccessFlag</summary>
		public virtual bool WebAccessFlag {
			get { 
				return this.webAccessFlag; 
			}//eof get

			set {
				this.webAccessFlag = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the SuspendedFlag</summary>
		public virtual bool SuspendedFlag {
			get { 
				return this.suspendedFlag; 
			}//eof get

			set {
				this.suspendedFlag = value;
			}//eof set
		}//eof property
				
		/// <summary>This property gets and sets the LogonUser</summary>
		public virtual string LogonUser {
			get { 
				return this.logonUser; 
			}//eof get

			set {
				this.logonUser = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the SourceCode</summary>
		public virtual string SourceCode {
			get { 
				return this.sourceCode; 
			}//eof get

			set {
				this.sourceCode = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the DisplayName</summary>
		public virtual string DisplayName {
			get { 
				return this.displayName; 
			}//eof get

			set {
				this.displayName = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the PasswordHintQuestionId</summary>
		public virtual int PasswordHintQuestionId {
			get { 
				return this.passwordHintQuestionId; 
			}//eof get

			set {
				this.passwordHintQuestionId = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the passwordHintAnswer</summary>
		public virtual string PasswordHintAnswer {
			get {
				return this.passwordHintAnswer;
			}//eof get

			set {
				this.passwordHintAnswer = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the EnrollmentStatusCD</summary>
		public virtual string EnrollmentStatusCD {
			get { 
				return this.enrollmentStatusCD; 
			}//eof get

			set {
				this.enrollmentStatusCD = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the PIN</summary>
		public string PIN {
			get { 
				return this.pin; 
			}//eof get

			set {
				this.pin = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the ControlNumber</summary>
		public string ControlNumber {
			get { 
				return this.controlNumber; 
			}//eof get

			set {
				this.controlNumber = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the PrimaryDemographicType</summary>
		public string PrimaryDemographicType {
			get { 
				return this.primaryDemographicType; 
			}//eof get

			set {
				this.primaryDemographicType = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the AuthentData</summary>
		public string AuthentData {
			get { 
				return this.authentData; 
			}//eof get

			set {
				this.authentData = value;
			}//eof set
		}//eof property

        /// <summary>This property gets and sets the ParentAccountID</summary>
		public int ParentAccountID {
			get {
				return this.parentAccountID;
			}//eof get
			set {
				this.parentAccountID = value;
			}//eof set
		}//eof property

        /// <summary>This property gets and sets the IsActiveAuthorizedUser</summary>
		public bool IsActiveAuthorizedUser {
			get {
				return this.isActiveAuthorizedUser;
			}//eof get
			set {
				this.isActiveAuthorizedUser = value;
			}//eof set
		}//eof property
		
        /// <summary>
		/// This property is used to determine if the currently given
		/// login is the first login
		/// </summary>
		public virtual bool IsFirstLogin {
			get {
				return this.isFirstLogin;
			}//eof get

			set {
				this.isFirstLogin = value;
			}//eof set
		}//eof property

		/// <summary>
		/// This property is used to determine if the currently given
		/// login has successfully logged in.
		/// </summary>
		public virtual bool IsLoggedIn {
			get {
				return this.isLoggedIn;
			}//eof get
		}//eof property
		
        /// <summary>This property gets the Primary Address</summary>
		public virtual Address Address {
			get {
				foreach (Address addr in addresses) {
					if (addr.DemographicType.Equals(primaryDemographicType)) {
						return addr;
					}//eof if
				}//eof if
				
				return null;
			}//eof get
		}//eof property

        /// <summary>This property gets and sets the CustomerSettingValueAssociation</summary>
		public CustomerSettingValueAssociation CustomerSettingValueAssociation {
			get {
				return customerSettingValueAssociation;
			}//eof get
			set {
				customerSettingValueAssociation = value;
			}//eof set
		}//eof property

        /// <summary>This property gets and sets the SettingValues</summary>
		public SettingValues SettingValues {
			get {
				return settingValues;
			}//eof get
			set {
				settingValues = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the CustomerAccounts</summary>
		public CustomerAccounts CustomerAccounts {
			get {
				return customerAccounts;
			}//eof get
			set {
				customerAccounts = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the Addresses</summary>
        public virtual Addresses Addresses{
			get {
				return addresses;
			}//eof get
			set {
				addresses = value;
			}//eof set
		}//eof property

		/// <summary>This property gets and sets the GiftCodes</summary>
        public virtual GiftCodes GiftCodes {
			get {
				return giftCodes;
			}//eof get
			set {
				giftCodes = value;
			}//eof set
		}//eof property
		/// <summary>This property gets and sets the Current Prog Cert/Enrollment - Gift Code</summary>
        public virtual GiftCode CurrentGiftCode {
			get {
				return currentGiftCode;
			}//eof get
			set {
				currentGiftCode = value;
			}//eof set
		}//eof property

        /// <summary>This property gets customer web Accessiblity of the current program</summary>
		public bool CanAccessCustomerWeb {
			get {
				if (customerAccounts.Loaded == false) {
					customerAccounts.Filter.Add(1, this.customerId);
					customerAccounts.Load();
				}
				var strProgramUrn = HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
				bool webAccessible = false;
				foreach (CustomerAccount customerAccount in customerAccounts) {					
					if (customerAccount.ProgramUrn.ToLower() == strProgramUrn.ToLower())
					{
						if (customerAccount.Enrollment.CustomerWebAccessibleFl == true)
						{
							webAccessible = true;
							break;
						}
					}
				}

				return webAccessible;
			}//eof get
		}//eof property

        /// <summary>
        /// If a customer object has been loaded, either on object creation
        /// or after a call to the Load() method, the Loaded property
        /// returns true. Otherwise, it returns false.
        /// </summary>
        public bool Loaded
        {
			get {
				if (this.customerId > 0) {
					return true;
				}else {
					return false;
				}//eof if
			}//eof get
        }//eof property

        /// <summary>
        /// Check the existence of a column in the resulting dataset.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnName"></param>
        /// <returns>bool</returns>
		private bool ColumnExists(SqlDataReader reader, string columnName)
        {
            return (reader.GetSchemaTable().Select("ColumnName = '" + columnName + "'").Length > 0);
        }//eof method

		#endregion
	}//eof class
}//eof namespace
