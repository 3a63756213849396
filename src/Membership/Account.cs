/*
 * Loads, validates and saves one account row through stored procedures, together with its
 * customers, enrollment, segment values and child collections. Load reads the row with SetValues,
 * then loads each child filtered by the account id and stops at the first child that reports a
 * message. Point totals come separately from LoadPoints, on the first read of a points property.
 * Save inserts when accountId is zero and updates otherwise, and the action methods pair a save
 * with history records on one connection and transaction. Expected failures come back in the base
 * class's message fields; unexpected ones are thrown as VaultException naming the current step.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Xml;
using System.IO;
using System.Text;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Core.Business.Administration;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business.Settings;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	#region Account
	/// <summary>
	/// Represents an accounts own information.
	/// </summary>
	public class Account : Obvifen.PRIVAVEX.Vault.Toolkit.VaultObjectBase, Obvifen.PRIVAVEX.Vault.Toolkit.iVaultDataObject
	{
		#region enums
		#endregion
		#region events
		#endregion

		#region protected
		#region internal variables
		/// <summary>
		/// current logged in customer
		/// </summary>
		protected Customer currentCustomer;

		/// <summary>
		/// the settings collection.
		/// </summary>
		protected Obvifen.PRIVAVEX.Vault.Core.Business.Settings.Settings settings;

		/// <summary>
		/// the SegmentValues collection.
		/// </summary>
		protected SegmentValues segmentValues;

		/// <summary>
		/// the customer that owns this account.
		/// </summary>
		protected Customer primaryCustomer;

		/// <summary>
		/// collection containing point bank accounts.
		/// </summary>
		protected PointBankAccounts pointBankAccounts;

		/// <summary>
		/// the enrollment object.
		/// </summary>
		protected Enrollment enrollment;

		/// <summary>
		/// collection of redemption vehicles.
		/// </summary>
		protected RedemptionVehicles redemptionVehicles;

		/// <summary>
		/// the customAttributes xml store from the DB.
		/// </summary>
		protected System.Xml.XmlDocument customAttributes;

		/// <summary>
		/// collection containing annual balances.
		/// </summary>
		protected AnnualBalances annualBalances;
        
		/// <summary>
		/// the account groups class
		/// </summary>
		protected AccountGroups accountGroups;
		#endregion

		#region members
		/// <summary>
		/// refers to the account object in the DB.
		/// </summary>
		protected int accountId = 0;

		/// <summary>
		/// stores the external account number provided from a source other than this system.
		/// </summary>
		protected string externalAccount = "";

		/// <summary>
		/// how account information is stored on the DB.
		/// </summary>
		protected int householdId = 0;

		/// <summary>
		/// CIN
		/// </summary>
		protected string cIN = "";

		/// <summary>
		/// stores the number of billing cycles for this account.
		/// </summary>
		protected int cycleNo = 0;

		/// <summary>
		/// stores the name of the account...usually the last name.
		/// </summary>
		protected string companyName = "";

		/// <summary>
		/// stores the status of an account in summary form ("A"ctive, "I"nactive, "T"erminated 
		/// </summary>
		protected string enrollmentStatusCode = "";
		
		/// <summary>
		/// The description of the enrollment status rather than the code
		/// </summary>
		protected string enrollmentStatusName = "";

		/// <summary>
		/// stores who last modified the account.
		/// </summary>
		protected string modifyBy = "";

		/// <summary>
		/// stores the previous external account number of an account.
		/// </summary>
		protected string prevExternalAccount = "";

		/// <summary>
		/// stores the ID of the import that created this account, if any.
		/// </summary>
		protected int importBatchId = 0;

		/// <summary>
		/// stores the way an account was enrolled.
		/// </summary>
		protected int enrollmentChannelId = 0;

		/// <summary>
		/// holds the description for the enrollment channel to be passed into the save of the enrollmenthistory  
		/// </summary>
		protected string enrollmentChannelCD = "";

		/// <summary>
		/// stores the id of the export batch related to this account, if any.
		/// </summary>
		protected int exportBatchId = 0;

		/// <summary>
		/// the way an account was enrolled.
		/// </summary>
		protected int solicitationTypeId = 0;

		/// <summary>
		/// identifies the target associated with this account.
		/// </summary>
		protected int targetId = 0;

		/// <summary>
		/// stores the date the account was terminated.
		/// </summary>
		protected DateTime cancelDate = DateTime.MinValue;

		/// <summary>
		/// stores the date an account was created.
		/// </summary>
		protected DateTime enrollDate = DateTime.MinValue;

		/// <summary>
		/// stores the date an account was activeted.
		/// </summary>
		protected DateTime activeDate = DateTime.MinValue;

		/// <summary>
		/// tracks the last time the account table was modified.
		/// </summary>
		protected DateTime modifyDate = DateTime.MinValue;

		/// <summary>
		/// when the enrollment status code or enrollment status date changed last.
		/// </summary>
		protected DateTime statusChangeDate = DateTime.MinValue;

		/// <summary>
		/// holds the date of when this account was created.
		/// </summary>
		protected DateTime createDate = DateTime.MinValue;

		/// <summary>
		/// indicates the account is flagged for purging.
		/// </summary>
		protected bool purgeFlag = false;

		/// <summary>
		/// indicates the account is a global VIP representative.
		/// </summary>
		protected bool vipFlag = false;

		/// <summary>
		/// indicates the account is flagged for auto redemption.
		/// </summary>
		protected bool autoRedemptionFlag = false;

		/// <summary>
		/// the id of the customer record that is the *owner* of the account
		/// </summary>
		protected int primaryCustomerId = 0;

		/// <summary>
		/// the security code used for password recovery.
		/// </summary>
		protected string securityCode = "";
		
		/// <summary>
		/// the last 4 digits of the TIN (ssn).
		/// </summary>
		protected string last4Identifier = "";

		/// <summary>
		/// Job Title
		/// </summary>
		protected string jobTitle = string.Empty;

		/// <summary>
		/// Job Grade
		/// </summary>
		protected string jobGrade = string.Empty;

		/// <summary>
		/// Hire Date
		/// </summary>
		protected DateTime hireDate = DateTime.MinValue;

		/// <summary>
		/// Speggeted out the points functionality so that it can be called when needed.  Used to be done on Load()
		/// </summary>
		#region points

		/// <summary>
		/// stores calculated value.
		/// </summary>
		protected decimal earnedPoints = 0;

		/// <summary>
		/// stores calculated value.
		/// </summary>
		protected decimal redeemedPoints = 0;

		/// <summary>
		/// stores calculated value.
		/// </summary>
		protected decimal adjustedPoints = 0;

		/// <summary>
		/// stores calculated value.
		/// </summary>
		protected decimal expiredPoints = 0;

		/// <summary>
		/// stores calculated value.
		/// </summary>
		protected decimal committedPoints = 0;

		/// <summary>
		/// indicates whether points have been loaded or not.
		/// </summary>
		protected bool pointsLoaded = false;

		/// <summary>
		/// stores the number of points transfered out of this account.
		/// </summary>
		protected decimal transferedPoints = 0;

		/// <summary>
		/// stores the number of bonus points added to this account.
		/// </summary>
		protected decimal bonusPoints = 0;

		/// <summary>
		/// stores the number of points put into escrow in this account.
		/// </summary>
		protected decimal escrowedPoints = 0;

		/// <summary>
		/// stores the number of points returned to this account.
		/// </summary>
		protected decimal returnedPoints = 0;
        
		/// <summary>
		/// list of expired points detail per program
		/// </summary>
		public List<ExpiredPoints> expiredPointsDetail = null;
		#endregion


		/// <summary>
		/// stores who is logged into the system.  Puts it in the account history.
		/// </summary>
		protected string logonUser = "";

		/// <summary>
		/// stores the source code indicating where the save is coming from.
		/// </summary>
		protected string sourceCode = "";

		/// <summary>
		/// Flag to indicate account has accepted terms and conditions
		/// </summary>
		protected bool acceptTermsConditionsFl = false;
		#endregion
		#endregion

		#region virtual properties
		#region standalone properties

		/// <summary>
		/// AccountId
		/// </summary>
		public virtual int AccountId
		{
			// Loaded is true whenever this is non-zero. Assigning an id here makes the next Save
			// take the update path and makes Load() read that row; assigning zero makes Save
			// insert a new row instead.
			get {return accountId;}
			set {accountId = value;}
		}
		/// <summary>
		/// ExternalAccount
		/// </summary>
		public virtual string ExternalAccount
		{
			// This is the account number. Load(string) looks accounts up by it within the
			// session's current program, and IsValidForSaveNew rejects an insert when the number
			// already exists. SetDefaultValues generates one when it is empty at insert time.
			get {return externalAccount;}
			set {externalAccount = value;}
		}
		/// <summary>
		/// HoueHoldId
		/// </summary>
		public virtual int HouseholdId
		{
			get {return householdId;}
			set {householdId = value;}
		}
		/// <summary>
		/// CIN
		/// </summary>
		public virtual string CIN
		{
			get {return cIN;}
			set {cIN = value;}
		}
		/// <summary>
		/// CycleNo
		/// </summary>
		public virtual int CycleNo
		{
			get {return cycleNo;}
			set {cycleNo = value;}
		}
		/// <summary>
		/// CompanyName
		/// </summary>
		public virtual string CompanyName
		{
			get {return companyName;}
			set {companyName = value;}
		}
		/// <summary>
		/// EnrollmentStatusCode
		/// </summary>
		public virtual string EnrollmentStatusCode
		{
			// Holds a single-character code. IsValidEnrollmentStatusCode trims it and rejects it
			// when it is empty or longer than one character. The constructor starts it at "E", and
			// SetDefaultValues restores "E" if it is empty before an insert.
			get {return enrollmentStatusCode;}
			set {enrollmentStatusCode = value;}
		}
		/// <summary>
		/// EnrollmentStatusName
		/// </summary>
		public virtual string EnrollmentStatusName
		{
			get {return enrollmentStatusName;}
			set {enrollmentStatusName = value;}
		}
		/// <summary>
		/// ModifyBy
		/// </summary>
		public virtual string ModifyBy
		{
			get {return modifyBy;}
			set {modifyBy = value;}
		}
		/// <summary>
		/// PrevExternalAccount
		/// </summary>
		public virtual string PrevExternalAccount
		{
			get {return prevExternalAccount;}
			set {prevExternalAccount = value;}
		}

		/// <summary>
		/// ImportBatchId
		/// </summary>
		public virtual int ImportBatchId
		{
			get {return importBatchId;}
			set {importBatchId = value;}
		}
		/// <summary>
		/// EnrollmentChannelId
		/// </summary>
		public virtual int EnrollmentChannelId
		{
			get {return enrollmentChannelId;}
			set {enrollmentChannelId = value;}
		}
		/// <summary>
		/// EnrollMentChannelCD
		/// </summary>
		protected string EnrollmentChannelCD
		{
			// Within this class, SaveNewEnrollmentHistory reads the value and sends DBNull when it
			// is empty. UpdateEnrollmentStatus and AcceptTermsAndConditions set it to "User"
			// before saving.
			get { return enrollmentChannelCD; }
			set { enrollmentChannelCD = value;}
		}
		/// <summary>
		/// ExportBatchId
		/// </summary>
		public virtual int ExportBatchId
		{
			get {return exportBatchId;}
			set {exportBatchId = value;}
		}
		/// <summary>
		/// SolicitationTypeId
		/// </summary>
		public virtual int SolicitationTypeId
		{
			get {return solicitationTypeId;}
			set {solicitationTypeId = value;}
		}
		/// <summary>
		/// TargetId
		/// </summary>
		public virtual int TargetId
		{
			get {return targetId;}
			set {targetId = value;}
		}
		/// <summary>
		/// CancelDate
		/// </summary>
		public virtual DateTime CancelDate
		{
			get {return cancelDate;}
			set {cancelDate = value;}
		}
		/// <summary>
		/// EnrollDate
		/// </summary>
		public virtual DateTime EnrollDate
		{
			get {return enrollDate;}
			set {enrollDate = value;}
		}
		/// <summary>
		/// ActiveDate
		/// </summary>
		public virtual DateTime ActiveDate
		{
			get {return activeDate;}
			set {activeDate = value;}
		}
		/// <summary>
		/// PurgeFlag
		/// </summary>
		public virtual bool PurgeFlag
		{
			get {return purgeFlag;}
			set {purgeFlag = value;}
		}
		/// <summary>
		/// CreateDate
		/// </summary>
		public virtual DateTime CreateDate
		{
			// There is no setter. The value comes from SetValues, or BuildSaveParameters fills it
			// with DateTime.Now while it is still MinValue. IsValidForSaveExisting requires it to
			// be set before an update is allowed.
			get {return createDate;}
		}
		/// <summary>
		/// PrimaryCustomerId
		/// </summary>
		public virtual int PrimaryCustomerId
		{
			// Zero means no owner yet, and zero is sent to the database as DBNull. SaveNew fills
			// it with the id of the customer it has just saved, and an update is refused while it
			// is zero.
			get {return primaryCustomerId;}
			set {primaryCustomerId = value;}
		}
		/// <summary>
		/// CurrentCustomer
		/// </summary>
		public virtual Customer CurrentCustomer
		{
			get 
			{
				// This customer is saved together with the account. SaveNew saves it
				// unconditionally once the insert succeeds and takes its id as the primary
				// customer id, while SaveExisting saves it only when it is loaded. Its CustomerId
				// goes into every history record this class writes, and Load() falls back to its
				// AccountId when no account id is set.
				return currentCustomer;
			}
			set 
			{
				currentCustomer = value;
			}
		}
		/// <summary>
		/// PrimaryCustomer
		/// </summary>
		public virtual Customer PrimaryCustomer
		{
			get 
			{
				// Load fills this object from primaryCustomerId. SaveExisting writes it back only
				// when it is loaded, after first giving it this account's id if it had none.
				return primaryCustomer;
			}
			set 
			{
				primaryCustomer = value;
			}
		}
		/// <summary>
		/// Settings
		/// </summary>
		public virtual Obvifen.PRIVAVEX.Vault.Core.Business.Settings.Settings Settings
		{
			get {return settings;}
			set {settings = value;}
		}
		/// <summary>
		/// SegmentValues
		/// </summary>
		public virtual SegmentValues SegmentValues
		{
			// Reading returns the collection made in the constructor. The setter discards the
			// value it is given, so callers change segment values by working on the returned
			// collection.
			get {return segmentValues;}

			set{ }
		}
		/// <summary>
		/// SecurityCode
		/// </summary>
		public string SecurityCode
		{
			get {return securityCode;}
			set {securityCode = value;}
		}
		/// <summary>
		/// Last4Identifier
		/// </summary>
		public string Last4Identifier
		{
			get {return last4Identifier;}
			set {last4Identifier = value;}
		}
		#endregion

		#region computed properties
		/// <summary>
		/// Computed value to indicate whether object has been loaded or not.
		/// </summary>
		public virtual bool Loaded
		{
			get 
			{
				// A non-zero id is the only test used here for a loaded or saved account, and Save
				// uses it to choose between SaveNew and SaveExisting. An Account built with
				// Account(int) counts as loaded before any data has been read.
				return accountId != 0;
			}
		}

		/// <summary>
		/// Calculated property
		/// </summary>
		public virtual decimal EarnedPoints
		{
			get 
			{
                // Each points property loads the totals on first read. LoadPoints sets
                // pointsLoaded only when the account id is non-zero. On an unsaved account the
                // totals therefore stay 0, and every read repeats the attempt and sets
                // messageNumber to 100.
                if (!pointsLoaded) LoadPoints();
                return earnedPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public virtual decimal RedeemedPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return redeemedPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public virtual decimal ExpiredPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return expiredPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public virtual decimal AdjustedPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return adjustedPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public virtual decimal CommittedPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return committedPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public decimal TransferedPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return transferedPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public decimal BonusPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return bonusPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public decimal EscrowedPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return escrowedPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public decimal ReturnedPoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                return returnedPoints;
			}
		}
		/// <summary>
		/// Calculated property
		/// </summary>
		public virtual decimal AvailablePoints
		{
			get 
			{
                if (!pointsLoaded) LoadPoints();
                // Combines the loaded totals into a balance. Take earned 500, redeemed 120,
                // expired 30, adjusted 10 and committed 60, with escrowed, bonus, returned and
                // transferred at 0: the result is (500 - 120 - 30 + 10) - 60 = 300. The totals are
                // cached after the first load, so later database changes appear only after
                // LoadPoints is called again.
                return ((earnedPoints - redeemedPoints - expiredPoints + adjustedPoints) - committedPoints - escrowedPoints + 
                    bonusPoints + returnedPoints - transferedPoints);
			}
		}
		/// <summary>
		/// Calculated Property 
		/// The list containing the details about the points expired for a program for this account
		/// </summary>
		public List<ExpiredPoints> ExpiredPointsDetail
		{
			get 
			{
        // Reading this triggers LoadPoints like the other points properties. The list returned is
        // whatever has been assigned to the public expiredPointsDetail field, which starts as
        // null.
        if (!pointsLoaded) LoadPoints();
				return expiredPointsDetail;
			}
		}
		
		/// <summary>
		/// LogonUser
		/// </summary>
		public virtual string LogonUser
		{
			// For an update to pass IsValidLogonUser, this must be non-empty after trimming and
			// fit in 256 characters. The value is also copied onto both customers before they are
			// saved and passed to the account history records.
			get {return logonUser;}
			set {logonUser = value;}
		}

		/// <summary>
		/// SourceCode
		/// </summary>
		public virtual string SourceCode
		{
			// IsValidSourceCode trims this and accepts it only when it is one character long, so
			// an update with an empty or longer code is refused with messageNumber 100. The value
			// is copied onto the customers and the history records.
			get {return sourceCode;}
			set {sourceCode = value;}
		}
		/// <summary>
		/// PointBankAccounts
		/// </summary>
		public PointBankAccounts PointBankAccounts
		{
			get {return pointBankAccounts;}
			set {pointBankAccounts = value;}
		}
		/// <summary>
		/// AccountGroups
		/// </summary>
		public AccountGroups AccountGroups
		{
			get {return accountGroups;}
			set {accountGroups = value;}
		}
		/// <summary>
		/// Flag to indicate account has accepted terms and conditions
		/// </summary>
		public virtual bool AcceptTermsConditionsFl
		{
			get {return acceptTermsConditionsFl;}
			set {acceptTermsConditionsFl = value;}
		}

		/// <summary>
		/// Enrollment
		/// </summary>
		public virtual Enrollment Enrollment
		{
			get {return enrollment;}
			set {enrollment = value;}
		}
		/// <summary>
		/// RedemptionVehicles
		/// </summary>
		public RedemptionVehicles RedemptionVehicles
		{
			get {return redemptionVehicles;}
			// As with SegmentValues, the setter ignores its value. Load fills the collection
			// created in the constructor, filtered by this account's id.
			set {}
		}
		/// <summary>
		/// JobTitle
		/// </summary>
		public string JobTitle
		{
			get {return jobTitle;}
			set {jobTitle = value;}
		}
		/// <summary>
		/// JobGrade
		/// </summary>
		public string JobGrade
		{
			get {return jobGrade;}
			set {jobGrade = value;}
		}
		/// <summary>
		/// HireDate
		/// </summary>
		public DateTime HireDate
		{
			get {return hireDate;}
			set {hireDate = value;}
		}
		/// <summary>
		/// AnnualBalances
		/// </summary>
		public AnnualBalances AnnualBalances
		{
			get {return annualBalances;}
			set {annualBalances = value;}
		}
		///<summary>
		///CustomAttributes
		/// A xml representation of the XMLDOM stored in the DB.
		///</summary>
		public virtual System.Xml.XmlDocument CustomAttributes
		{
			get 
			{
				XmlDocument tempCustomAttributes = null;
				try
				{
					
					tempCustomAttributes = new XmlDocument();
					// The getter returns a fresh parse of the stored XML, or an empty document when
					// none is stored. Changes made to the returned document reach this account only
					// if it is assigned back through the setter.
					if (customAttributes.InnerXml.Length > 0)
						tempCustomAttributes = CreateUTF8XmlDocument(customAttributes.InnerXml);
					// Return the xml
					return tempCustomAttributes;
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					//deallocate any resources.
					tempCustomAttributes = null;
				}
			}
			set
			{
				// Only attributes on the document's direct children, normally the root element,
				// are removed; deeper nodes keep theirs. Example: <Attrs a="1"><x b="2"/></Attrs>
				// is stored as <Attrs><x b="2"/></Attrs>. A declaration or comment has no attributes.
				foreach (XmlNode x in value.ChildNodes)
				{
					if (x.Attributes != null) x.Attributes.RemoveAll();
				}
				customAttributes = value;
			}
		}

		///<summary>
		///CustomAttributesTransformXml
		/// A xml representation of the XML used for the transform that builds the CustomAttributes string.
		///</summary>
		private System.Xml.XmlDocument CustomAttributesTransformXml
		{
			get 
			{
				XmlDocument customAttributesTransformXml = null;
				try
				{
					// This needs a live HTTP request whose session holds CurrentProgramUrn.
					// Without one, the lookup throws and the catch below rethrows the exception.
					string curProgramUrn=HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
					// Loads the custom attributes schema registered for the Account type under the
					// current program. Its SchemaXml is parsed with the same UTF-8 helper used for
					// the stored attributes.
					CustomAttributesSchema customAttributesSchema = CustomAttributesSchema.Load("Account", curProgramUrn);
					customAttributesTransformXml = new XmlDocument();
					customAttributesTransformXml = CreateUTF8XmlDocument(customAttributesSchema.SchemaXml);
				
				}
				catch (Exception ex)
				{
					throw ex;
				}
				finally
				{
					//deallocate any resources.
					customAttributesTransformXml = null;
				}
				//Return the XML
				return customAttributesTransformXml;
			}
		}
		#endregion
		#endregion
  
		#region constructors / destructors
    /// <summary>
    /// Creates an account with its default child objects.
    /// </summary>
    public Account()
		{
			/* 
				if this account is being inserted then it is either being enrolled or awared some points. 
					our default behavior is to create an enrollee -- subsequent shared objects at the core level will 
					override this status if necessary.
			*/
			enrollmentStatusCode = "E";

			// The customers and child collections are created up front. Load, the save methods and
			// the history calls can then use currentCustomer, primaryCustomer and the collections
			// without checking for null.
			currentCustomer = Factory.CurrentFactory.CreateCustomer();
			primaryCustomer = Factory.CurrentFactory.CreateCustomer();
			segmentValues = Factory.CurrentFactory.CreateSegmentValues();
			Settings = Obvifen.PRIVAVEX.Vault.Core.Business.Settings.Factory.CurrentFactory.CreateSettings();
			Enrollment = Factory.CurrentFactory.CreateEnrollment();
			pointBankAccounts = Factory.CurrentFactory.CreatePointBankAccounts();
			redemptionVehicles = Factory.CurrentFactory.CreateRedemptionVehicles();
			annualBalances = Factory.CurrentFactory.CreateAnnualBalances();
			accountGroups = Factory.CurrentFactory.CreateAccountGroups();
			
			// Starts as an empty document, so InnerXml is an empty string. BuildSaveParameters
			// sends an empty @CustomAttributes value until attributes are loaded or assigned.
			customAttributes = new XmlDocument();
		}

    /// <summary>
    /// Creates an account for the given id.
    /// </summary>
    /// <param name="accountId">id of the account</param>
    public Account(int accountId) : this()
		{
			// Only the id is stored; no data is read, so call Load() to fill the fields. Because
			// Loaded is already true, calling Save on such an object updates rather than inserts.
			this.accountId = accountId;
		}

		#endregion

		#region SqlHelper properties
		/// <summary>
		/// Gets SQL statement to execute to save an existing object.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get
			{
				// These procedure-name properties are virtual. A subclass can point the load and
				// save methods at other stored procedures without changing the methods themselves.
				return "SaveExistingAccount";
			}
		}
		/// <summary>
		/// Gets SQL statement to execute to save a new object.
		/// </summary>
		protected virtual string SP_SAVENEWNAME
		{
			get
			{
				return "SaveNewAccount";
			}
		}
		/// <summary>
		/// Gets SQL statement to execute to save a new object.
		/// </summary>
		protected virtual string SP_SAVENEWENROLLMENTHISTORYNAME
		{
			get
			{
				return "SaveNewEnrollmentHistory";
			}
		}
		/// <summary>
		/// Gets SQL statement to load an object.
		/// </summary>
		protected virtual string SP_GETBYIDNAME
		{
			get
			{
				return "GetAccount";
			}
		}
		/// <summary>
		/// Gets SQL statement to load an object.
		/// </summary>
		protected virtual string SP_GETBYACCOUNTNUMBERNAME
		{
			get
			{
				return "GetAccountByAccountNumber";
			}
		}
		/// <summary>
		/// Gets SQL statement to load an object.
		/// </summary>
		protected virtual string SP_GETACCOUNTPOINTSNAME
		{
			get
			{
				return "GetAccountPoints";
			}
		}
		/// <summary>
		/// Gets SQL statement to load an object.
		/// </summary>
		protected virtual string SP_GETNEXTSEQUENCENUMBERNAME
		{
			get
			{
				return "GetNextSequenceNumberByCode";
			}
		}
		/// <summary>
		/// Gets SQL statement to load an object.
		/// </summary>
		protected virtual string SP_SAVENEWACCOUNTSEGMENTNAME
		{
			get
			{
				return "SaveNewAccountSegmentAssociation";
			}
		}
		/// <summary>
		/// Gets SQL statement to load an object.
		/// </summary>
		protected virtual string SP_DATALOCKACCOUNTBYACCOUNTID
		{
			get
			{
				return "DataLockAccountByAccountID";
			}
		}
		#endregion

		#region public methods
		/// <summary>
		/// Locks the account preventing any other funtions from using
		/// this account until the account is unlocked.
		/// </summary>
		public virtual void Lock()
		{
			string CurrentObject = "";
			SqlAccessor sql = new SqlAccessor(ConnectionStringKey);
			SqlConnection connection = null;
			SqlTransaction transaction = null;
			AccountHistory accountHistory = null;
			bool saveWasSuccessful = false;

			// The message fields are reset before any work so that a non-zero messageNumber seen
			// afterwards comes from this call. Callers detect expected failures by checking
			// messageNumber, not by catching an exception.
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				CurrentObject = "Setting account properties";

				CurrentObject = "Saving the account";
				// Save receives a null connection and transaction by reference. Whatever the data
				// layer places in them is reused by the history save below and finalized in the
				// finally block, so the account save and the history record end together.
				Save(ref connection, ref transaction);
				// Save reports validation and child-object failures through messageNumber rather
				// than by throwing. The method stops here, and the finally block finalizes with
				// saveWasSuccessful still false.
				if(messageNumber != 0) { return; }
				CurrentObject = "Inserting account history record";
				// The history record carries the logged-on user, the current customer's id and the
				// type AccountLocked. The account row is saved with its current values, so any
				// fields the caller changed before calling Lock are written in the same unit.
				accountHistory = Factory.CurrentFactory.CreateAccountHistory(logonUser, false, "Customer Account Locked.", currentCustomer.CustomerId, accountId, "AccountLocked");
				accountHistory.SourceCode = sourceCode;
				accountHistory.Save(ref connection, ref transaction);
				// A failing history save is reported as messageNumber 1000 with that object's
				// text, code and parameters. The early return leaves saveWasSuccessful false for
				// the finally block.
				if (accountHistory.MessageNumber != 0)
				{
					saveWasSuccessful = false;
					messageNumber = 1000;
					messageText = accountHistory.MessageText;
					messageCode = accountHistory.MessageCode;
					messageParams = accountHistory.MessageParams;
					return;
				}
				// Reaching this point means both writes succeeded. messageNumber is cleared and
				// the flag is set, so the finally block finalizes the transaction as successful.
				messageNumber=0;
				saveWasSuccessful = true;
			}
			catch(Toolkit.VaultException ex)
			{
				saveWasSuccessful = false;
				// A VaultException from a lower layer is passed to Handle and rethrown as it is.
				// Any other exception is wrapped with CurrentObject so the report names the step
				// that failed. In both cases the flag stays false for the finally block.
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				saveWasSuccessful = false;
				throw new Toolkit.VaultException(ex,"", CurrentObject, true, false);
			}
			finally
			{
				// The null checks matter because an exception or early return can happen before
				// the data layer has opened anything. The transaction is finalized before the
				// connection it runs on.
				if(transaction != null)
				{
					sql.FinalizeTransaction(ref transaction, saveWasSuccessful);
				}
                if (connection != null)
                {
                    sql.FinalizeConnection(ref connection);
                }
				sql = null;
				accountHistory = null;
			}
		}

		/// <summary>
		/// Unlocks the account
		/// </summary>
		public virtual void Unlock()
		{
			string CurrentObject = "";
			SqlAccessor sql = new SqlAccessor(ConnectionStringKey);
			SqlConnection connection = null;
			SqlTransaction transaction = null;
			AccountHistory accountHistory = null;
			bool saveWasSuccessful = false;

			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				CurrentObject = "Saving the account";
				// Follows the same sequence as Lock. The account is saved with its current values,
				// an AccountUnLocked history record is written on the same connection and
				// transaction, and the finally block finalizes both.
				Save(ref connection, ref transaction);
				if(messageNumber != 0) { return; }
				CurrentObject = "Inserting account history record";
				accountHistory = Factory.CurrentFactory.CreateAccountHistory(logonUser, false, "Customer Account Unlocked.", currentCustomer.CustomerId, accountId, "AccountUnLocked");
				accountHistory.SourceCode = sourceCode;
				accountHistory.Save(ref connection, ref transaction);
				if (accountHistory.MessageNumber != 0)
				{
					saveWasSuccessful = false;
					messageNumber = 1000;
					messageText = accountHistory.MessageText;
					messageCode = accountHistory.MessageCode;
					messageParams = accountHistory.MessageParams;
					return;
				}
				messageNumber=0;
				saveWasSuccessful = true;
			}
			catch(Toolkit.VaultException ex)
			{
				saveWasSuccessful = false;
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				saveWasSuccessful = false;
				throw new Toolkit.VaultException(ex,"", CurrentObject, true, false);
			}
			finally
			{
				if(transaction != null)
				{
					sql.FinalizeTransaction(ref transaction, saveWasSuccessful);
				}
                if (connection != null)
                {
                    sql.FinalizeConnection(ref connection);
                }
				sql = null;
				accountHistory = null;
			}
		}

		/// <summary>
		/// Updates the account's enrollment status.
		/// </summary>
		/// <param name="enrollment">the new enrollment</param>
		public virtual void UpdateEnrollmentStatus(Enrollment enrollment)
		{
			string CurrentObject = "";
			SqlAccessor sql = new SqlAccessor(ConnectionStringKey);
			SqlConnection connection = null;
			SqlTransaction transaction = null;
			AccountHistory accountHistory = null;
			bool saveWasSuccessful = false;

			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				CurrentObject = "Setting account properties";
				// The new code and name are copied from the given enrollment before saving.
				// BuildSaveParameters then sends the new code as @EnrollmentStatusCd, and the
				// history text below uses the new name. The given enrollment object replaces the
				// one the account held.
				enrollmentStatusCode = enrollment.EnrollmentStatusCode;
				enrollmentStatusName = enrollment.EnrollmentStatusName;
				this.Enrollment = enrollment;
				// Marks the change as made by a user; SaveNewEnrollmentHistory sends this value as
				// @EnrollmentChannelCD.
				enrollmentChannelCD = "User";

				CurrentObject = "Saving the account";
				Save(ref connection, ref transaction);
				if(messageNumber != 0) { return; }

				CurrentObject = "Saving enrollment history record";
				// The enrollment history row is dated today at midnight (DateTime.Today) and takes
				// the status code just set. It must therefore run after the field assignments
				// above and within the same transaction as the account update.
				SaveNewEnrollmentHistory(ref connection, ref transaction, DateTime.Today);
				if(messageNumber != 0) { return; }
				
				CurrentObject = "Inserting account history record";
				// The description ends with the new status name; for a status named Active it
				// reads "Customer Account Enrollment Status Changed to Active.".
				accountHistory = Factory.CurrentFactory.CreateAccountHistory(logonUser, false, "Customer Account Enrollment Status Changed to " + enrollment.EnrollmentStatusName + ".", currentCustomer.CustomerId, accountId, "RequestNewEnrollStatus");
				accountHistory.SourceCode = sourceCode;
				accountHistory.Save(ref connection, ref transaction);
				if (accountHistory.MessageNumber != 0)
				{
					saveWasSuccessful = false;
					messageNumber = 1000;
					messageText = accountHistory.MessageText;
					messageCode = accountHistory.MessageCode;
					messageParams = accountHistory.MessageParams;
					return;
				}
				messageNumber=0;
				saveWasSuccessful = true;
			}
			catch(Toolkit.VaultException ex)
			{
				saveWasSuccessful = false;
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				saveWasSuccessful = false;
				throw new Toolkit.VaultException(ex,"", CurrentObject, true, false);
			}
			finally
			{
				if(transaction != null)
				{
					sql.FinalizeTransaction(ref transaction, saveWasSuccessful);
				}
                if (connection != null)
                {
                    sql.FinalizeConnection(ref connection);
                }
				sql = null;
				accountHistory = null;
			}
		}


		/// <summary>
		/// Updates the account's enrollment status, this method use transaction from another caller.
		/// </summary>
		/// <param name="conn">Sql Connection</param>
		/// <param name="trans">Sql Transaction</param>
		/// <param name="enrollment">the new enrollment</param>
		public virtual void UpdateEnrollmentStatus(ref SqlConnection conn, ref SqlTransaction trans, Enrollment enrollment)
		{
			// Performs the same three writes as the other overload, but on the caller's connection
			// and transaction. Nothing is finalized here, so the caller must check messageNumber
			// afterwards and decide how to end its transaction.
			string CurrentObject = "";
			SqlAccessor sql = new SqlAccessor(ConnectionStringKey);
			AccountHistory accountHistory = null;

			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				CurrentObject = "Cancel Account in a transaction";
				// The field changes match the other overload: status code, status name, enrollment
				// object, and a channel of "User" for the enrollment history row.
				enrollmentStatusCode = enrollment.EnrollmentStatusCode;
				enrollmentStatusName = enrollment.EnrollmentStatusName;
				this.Enrollment = enrollment;
				enrollmentChannelCD = "User";

				CurrentObject = "Saving the account";
				Save(ref conn, ref trans);
				if(messageNumber != 0) { return; }
				CurrentObject = "Saving enrollment history record";
				SaveNewEnrollmentHistory(ref conn, ref trans, DateTime.Today);
				if(messageNumber != 0) { return; }
				CurrentObject = "Inserting account history record";
				accountHistory = Factory.CurrentFactory.CreateAccountHistory(logonUser, false, "Customer Account Enrollment Status Changed to " + enrollment.EnrollmentStatusName + ".", currentCustomer.CustomerId, accountId, "RequestNewEnrollStatus");
				accountHistory.SourceCode = sourceCode;
				accountHistory.Save(ref conn, ref trans);
				if (accountHistory.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = accountHistory.MessageText;
					messageCode = accountHistory.MessageCode;
					messageParams = accountHistory.MessageParams;
					return;
				}
				messageNumber=0;
			}
			catch(Toolkit.VaultException ex)
			{
				// Exceptions travel to the caller without this method touching the connection or
				// transaction.
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex,"", CurrentObject, true, false);
			}
			finally
			{
				sql = null;
				accountHistory = null;
			}
		}

		/// <summary>
		/// Updates a field on the Account to let system know the user
		/// has accepted terms and conditions and creates an account history
		/// record.
		/// </summary>
		public virtual void AcceptTermsAndConditions()
		{
			string CurrentObject = "";
			SqlAccessor sql = new SqlAccessor(ConnectionStringKey);
			SqlConnection connection = null;
			SqlTransaction transaction = null;
			AccountHistory accountHistory = null;
			bool saveWasSuccessful = false;

			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				CurrentObject = "Setting account properties";
				// Accepting the terms sets the flag and stamps the activation time before the
				// save, so both reach the database in the same update.
				acceptTermsConditionsFl = true;
				// On 29 February the activation time is set one day back: a call at 10:15 on 29
				// February stores 28 February at 10:15. On every other day the current time is
				// used.
				if(DateTime.Now.Month.ToString() == "2" && DateTime.Now.Day.ToString() == "29")  
				{
					activeDate = DateTime.Now.AddDays(-1);
				}
				else
				{
					activeDate = DateTime.Now;
				}

				enrollmentChannelCD = "User";

				CurrentObject = "Saving the account";
				Save(ref connection, ref transaction);
				if(messageNumber != 0) { return; }
				CurrentObject = "Inserting account history record";
			  // The history type depends on the ApplicationName app setting. The call-center name
			  // records RequestActivate, the customer-web name records RequestActivateFromWeb, and
			  // both use the same description.
			  string appName=ConfigurationManager.AppSettings["ApplicationName"];
				if(appName.Equals("LoyaltyHQCallCenter"))
				accountHistory = Factory.CurrentFactory.CreateAccountHistory(logonUser, 
					false, 
					"Customer Accepted Terms and Conditions.", 
					currentCustomer.CustomerId, accountId, "RequestActivate");
				else if(appName.Equals("LoyaltyHQCustomerWeb"))
					accountHistory =  Factory.CurrentFactory.CreateAccountHistory(logonUser, 
						false, 
						"Customer Accepted Terms and Conditions.", 
						currentCustomer.CustomerId, accountId, "RequestActivateFromWeb");
				accountHistory.SourceCode = sourceCode;
				accountHistory.Save(ref connection, ref transaction);
				if (accountHistory.MessageNumber != 0)
				{
					saveWasSuccessful = false;
					messageNumber = 1000;
					messageText = accountHistory.MessageText;
					messageCode = accountHistory.MessageCode;
					messageParams = accountHistory.MessageParams;
					return;
				}
				messageNumber=0;
				saveWasSuccessful = true;
			}
			catch(Toolkit.VaultException ex)
			{
				saveWasSuccessful = false;
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				saveWasSuccessful = false;
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				if(transaction != null)
				{
					sql.FinalizeTransaction(ref transaction, saveWasSuccessful);
				}
                if (connection != null)
                {
                    sql.FinalizeConnection(ref connection);
                }
				sql = null;
				accountHistory = null;
			}
		}
		#endregion

		#region iVaultDataObject Members
		
		/// <summary>
		/// Loads the object.
		/// </summary>
		public virtual void Load()
		{
			string CurrentObject = "";
			SqlDataReader sqlReader = null;
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				CurrentObject = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

                // If AccountID is zero check for CustomerID
                if (accountId == 0)
                {
                    // With no account id set, the id of the current customer's account is used.
                    accountId = currentCustomer.AccountId;
                }
			
				CurrentObject = "Retrieving data";
				// The id is sent as a 4-byte Int. It is either the caller's id or the current
				// customer's account id, and zero is sent as it is when both are zero.
				parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));
				sqlReader = sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				// Only the first row returned is used. A missing row is reported through the
				// message fields below, not as an exception.
				if (sqlReader.Read())
				{
					// SetValues overwrites the stored fields, including accountId, from the row
					// before the children are loaded. The child filters below therefore use the id
					// as stored in the database.
					SetValues(sqlReader);

					// Each child collection is filtered by this account's id and loaded in turn.
					// The first one that reports a non-zero messageNumber has its message copied
					// here as 1000, and loading stops. The children after it stay as they were.
					segmentValues.Filter.Add((int)SegmentValues.FilterOptions.AccountId, accountId);
					segmentValues.Filter.Add((int)SegmentValues.FilterOptions.IsAccountSegment, true);
					segmentValues.Load();
					if (segmentValues.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = segmentValues.MessageText;
						messageCode = segmentValues.MessageCode;
						messageParams = segmentValues.MessageParams;
						return;
					}

					enrollment.Load(accountId);
					// The primary customer is loaded by the id SetValues just read. A failure
					// there stops the load before account groups and the other collections.
					primaryCustomer.Load(primaryCustomerId);
					if (primaryCustomer.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = primaryCustomer.MessageText;
						messageCode = primaryCustomer.MessageCode;
						messageParams = primaryCustomer.MessageParams;
						return;
					}
					
					CurrentObject = "Loading Account Group accounts By AccountID";
					accountGroups.Filter.Add((int)AccountGroups.FilterOptions.AccountID, accountId);
					accountGroups.Load();
					// Besides success, a messageNumber of 1010 from the account groups is accepted
					// and loading continues; any other non-zero value stops the load.
					if (accountGroups.MessageNumber != 0 && accountGroups.MessageNumber != 1010)
					{
						messageNumber = 1000;
						messageText = accountGroups.MessageText;
						messageCode = accountGroups.MessageCode;
						messageParams = accountGroups.MessageParams;
						return;
					}


					CurrentObject = "Loading Redemption Vehicles by AccountID";
					redemptionVehicles.Filter.Add((int)RedemptionVehicles.FilterOptions.AccountID, accountId);
					redemptionVehicles.Load();
					if (redemptionVehicles.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = redemptionVehicles.MessageText;
						messageCode = redemptionVehicles.MessageCode;
						messageParams = redemptionVehicles.MessageParams;
						return;
					}

					CurrentObject = "Loading PointBank accounts By AccountID";
					pointBankAccounts.Filter.Add((int)PointBankAccounts.FilterOptions.AccountID, accountId);
					pointBankAccounts.Load();
					if (pointBankAccounts.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = pointBankAccounts.MessageText;
						messageCode = pointBankAccounts.MessageCode;
						messageParams = pointBankAccounts.MessageParams;
						return;
					}

					CurrentObject = "Loading Annual Balances By AccountID";
					annualBalances.Filter.Add((int)AnnualBalances.FilterOptions.AccountID, accountId);
					annualBalances.Load();
					if (annualBalances.MessageNumber != 0)
					{
                        messageNumber = 1000;
                        messageText = annualBalances.MessageText;
                        messageCode = annualBalances.MessageCode;
                        messageParams = annualBalances.MessageParams;
                        return;
					}
				}
				else
				{
					// A missing account is an expected outcome: messageNumber is 1000 and the id
					// goes into messageParams. The fields keep whatever values they held before
					// the call.
					messageNumber = 1000;
					messageText = "No account record was found for the id: " + accountId.ToString();
					messageCode = "Business.Membership.Account.Load.AccountNotFoundForAccountId";
					messageParams.Add("#m#AccountId#m#", accountId);
				}
			}
			catch(Toolkit.VaultException ex)
			{
                ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sqlAccessor = null;

				// The reader is closed in the finally block, so it is closed even when SetValues
				// or a child load throws.
				if (sqlReader != null)
				{
					sqlReader.Close();
					sqlReader = null;
				}
			}
		}
		/// <summary>
		/// Loads the object.
		/// </summary>
		/// <param name="accountId">account Id to load</param>
		public virtual void Load(int accountId)
		{
			string CurrentObject = "";

			try
			{
				// Stores the id and defers to Load(). On success, SetValues replaces it with the
				// id read from the row, so the field ends up matching the stored account.
				CurrentObject = "Loading Account: " + accountId.ToString();
				this.accountId = accountId;
				Load();
			}
			catch(Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}
		/// <summary>
		/// Loads the object.
		/// </summary>
		/// <param name="accountNumber">account number of account to load</param>
		public virtual void Load(string accountNumber)
		{
			string CurrentObject = "";
			SqlDataReader sqlReader = null;
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				CurrentObject = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				// The account number is looked up within the program named by the session's
				// CurrentProgramUrn, so this overload needs an HTTP request with a session. The
				// same number under another program is not found here.
				string curProgramUrn=HttpContext.Current.Session.Contents["CurrentProgramUrn"].ToString();
			
			messageNumber = 0;
			
				CurrentObject = "Retrieving data";
				// The number goes in as NvarChar of size 24, the same limit IsValidExternalAccount
				// checks. The program URN goes in as NvarChar of size 256.
				parameters.Add(new SqlAccessor.Parameter("@AccountNumber", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, accountNumber, 24));
				parameters.Add(new SqlAccessor.Parameter("@ProgramUrn", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, curProgramUrn, 256));
				sqlReader = sqlAccessor.RunSPReturnDataReader(SP_GETBYACCOUNTNUMBERNAME, ref parameters);
				if (sqlReader.Read())
				{
					// After SetValues, accountId holds the id of the found account, and the
					// children below are filtered by it. On this path account groups are not
					// loaded, unlike in Load().
					SetValues(sqlReader);

					segmentValues.Filter.Add((int)SegmentValues.FilterOptions.AccountId, accountId);
					segmentValues.Filter.Add((int)SegmentValues.FilterOptions.IsAccountSegment, true);
					segmentValues.Load();
					if (segmentValues.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = segmentValues.MessageText;
						messageCode = segmentValues.MessageCode;
						messageParams = segmentValues.MessageParams;
						return;
					}

					enrollment.Load(accountId);
					primaryCustomer.Load(primaryCustomerId);
					if (primaryCustomer.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = primaryCustomer.MessageText;
						messageCode = primaryCustomer.MessageCode;
						messageParams = primaryCustomer.MessageParams;
						return;
					}
					
					// Redemption vehicles, point bank accounts and annual balances follow. Each is
					// filtered by the found id, and each can stop the load with its own message.
					CurrentObject = "Loading Redemption Vehicles by AccountID";
					redemptionVehicles.Filter.Add((int)RedemptionVehicles.FilterOptions.AccountID, accountId);
					redemptionVehicles.Load();
					if (redemptionVehicles.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = redemptionVehicles.MessageText;
						messageCode = redemptionVehicles.MessageCode;
						messageParams = redemptionVehicles.MessageParams;
						return;
					}

					CurrentObject = "Loading PointBank accounts By AccountID";
					pointBankAccounts.Filter.Add((int)PointBankAccounts.FilterOptions.AccountID, accountId);
					pointBankAccounts.Load();
					if (pointBankAccounts.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = pointBankAccounts.MessageText;
						messageCode = pointBankAccounts.MessageCode;
						messageParams = pointBankAccounts.MessageParams;
						return;
					}

					CurrentObject = "Loading Annual Balances By AccountID";
					annualBalances.Filter.Add((int)AnnualBalances.FilterOptions.AccountID, accountId);
					annualBalances.Load();
					if (annualBalances.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = annualBalances.MessageText;
						messageCode = annualBalances.MessageCode;
						messageParams = annualBalances.MessageParams;
						return;
					}
				}
				else
				{
					// When no row matches, messageNumber is 1000 and accountId is left as it was.
					// A fresh Account used as a lookup therefore keeps Loaded false, which
					// IsValidForSaveNew relies on.
					messageNumber = 1000;
					messageText = "No Account found for that account number.";
					messageCode = "Business.Membership.Account.Load.AccountNotFoundForAccountNumber";
				}
			}
			catch(Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sqlAccessor = null;

				if (sqlReader != null)
				{
					sqlReader.Close();
					sqlReader = null;
				}
			}
		}

        /// <summary>
        /// Load the points for this account
        /// </summary>
        public virtual void LoadPoints()
        {
            SqlAccessor sql = null;
            ArrayList parameters = null;
            SqlDataReader sqlDataReader = null;
            string CurrentObject = "";

            #region initialize mesage logic
            messageNumber = 0;
            messageText = "";
            messageCode = "";
            messageParams.Clear();
            #endregion

            try
            {
                CurrentObject = "Creating instances of objects";
                sql = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();
                // Totals are cleared before reading, so a category with no row reads as 0 rather
                // than as a value from an earlier load.
                earnedPoints = 0;
                redeemedPoints = 0;
                adjustedPoints = 0;
                expiredPoints = 0;
                committedPoints = 0;

                // With a zero id nothing is queried, IsValidAccountId sets messageNumber 100, and
                // pointsLoaded stays false, so the next points property read tries again.
                if (IsValidAccountId())
                {
                    CurrentObject = "Adding parameters";
                    parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));

                    CurrentObject = "Retrieving data";
                    sqlDataReader = sql.RunSPReturnDataReader(SP_GETACCOUNTPOINTSNAME, ref parameters);

                    while (sqlDataReader.Read())
                    {
                        decimal totalpoints = (decimal)sqlDataReader["Points"];
                        // Each row carries a PointCategory and a decimal Points total. A category
                        // outside the five listed is ignored. If a category appears twice, the
                        // later row's value replaces the earlier one instead of being added to it.
                        // The unboxing cast needs a non-null decimal column; anything else throws
                        // and is wrapped as a VaultException.
                        switch ((string)sqlDataReader["PointCategory"])
                        {
                            case "Earned":
                                earnedPoints = totalpoints;
                                break;
                            case "Redeemed":
                                redeemedPoints = totalpoints;
                                break;
                            case "Adjusted":
                                adjustedPoints = totalpoints;
                                break;
                            case "Expired":
                                expiredPoints = totalpoints;
                                break;
                            case "Committed":
                                committedPoints = totalpoints;
                                break;
                        }
                    }
                    // The flag is set only after every row has been read, so an exception part way
                    // through leaves it false and the next read loads again.
                    pointsLoaded = true;
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
            }
            finally
            {
                parameters = null;
                sql = null;
                if (sqlDataReader != null)
                {
                    sqlDataReader.Close();
                    sqlDataReader = null;
                }
            }
        }

		/// <summary>
		/// Sets the internal properties from the datareader.
		/// </summary>
		/// <param name="conn">Sql Connection</param>
		/// <param name="trans">Sql Transaction</param>
		public virtual void LoadPoints(ref SqlConnection conn, ref SqlTransaction trans)
		{
			SqlAccessor sql = null;
			ArrayList parameters = null;
			SqlDataReader sqlDataReader = null;
			string CurrentObject = "";

			#region initialize mesage logic
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			#endregion

			try
			{
				CurrentObject = "Creating instances of objects";
				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				earnedPoints = 0;
				redeemedPoints = 0;
				adjustedPoints = 0;
				expiredPoints = 0;

				// Reads the same way as LoadPoints(), but on the caller's connection and
				// transaction, so the totals include writes that transaction has already made.
				if (IsValidAccountId())
				{
					CurrentObject = "Adding parameters";
					parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));

					CurrentObject = "Retrieving data";
					sqlDataReader = sql.RunSPReturnDataReader(SP_GETACCOUNTPOINTSNAME, ref parameters, ref conn, ref trans);

					while (sqlDataReader.Read())
					{
						decimal totalpoints = (decimal)sqlDataReader["Points"];
						switch ((string) sqlDataReader["PointCategory"])
						{
							case "Earned":
								earnedPoints = totalpoints;
								break;
							case "Redeemed":
								redeemedPoints = totalpoints;
								break;
							case "Adjusted":
								adjustedPoints = totalpoints;
								break;
							case "Expired":
								expiredPoints = totalpoints;
								break;
							case "Committed":
								committedPoints = totalpoints;
								break;	
						}
					}

					pointsLoaded = true;
				}
			}
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;
				if (sqlDataReader != null)
				{
					sqlDataReader.Close();
					sqlDataReader = null;
				}
			}
		}
		/// <summary>
		/// Sets the internal properties from the datareader.
		/// </summary>
		/// <param name="row">DataRowView</param>
		public virtual void SetValues(DataRowView row)
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Getting AccountID from the dataset";
				// Column names map one to one onto fields. CurrentObject is updated before each
				// read, so a failing column, such as a missing name or a wrong type, is named in
				// the wrapped exception.
				accountId = SqlAccessor.GetIntValue(row, "AccountID");
				CurrentObject = "Getting ExternalAccount from the dataset";
				externalAccount = SqlAccessor.GetStringValue(row, "ExternalAccount");
				CurrentObject = "Getting HouseholdID from the dataset";
				householdId = SqlAccessor.GetIntValue(row, "HouseholdID");
				CurrentObject = "Getting CIN from the dataset";
				cIN = SqlAccessor.GetStringValue(row, "CIN");
				CurrentObject = "Getting CycleNo from the dataset";
				cycleNo = SqlAccessor.GetIntValue(row, "CycleNo");
				CurrentObject = "Getting CompanyName from the dataset";
				companyName = SqlAccessor.GetStringValue(row, "CompanyName");
				CurrentObject = "Getting EnrollmentStatusCd from the dataset";
				enrollmentStatusCode = SqlAccessor.GetStringValue(row, "EnrollmentStatusCode");
				CurrentObject = "Getting EnrollmentStatusName from the dataset";
				enrollmentStatusName = SqlAccessor.GetStringValue(row, "EnrollmentStatusName");
				CurrentObject = "Getting ModifyBy from the dataset";
				modifyBy = SqlAccessor.GetStringValue(row, "ModifyBy");
				CurrentObject = "Getting PrevExternalAccount from the dataset";
				prevExternalAccount = SqlAccessor.GetStringValue(row, "PrevExternalAccount");
				CurrentObject = "Getting AccountImportBatchID from the dataset";
				importBatchId = SqlAccessor.GetIntValue(row, "AccountImportBatchID");
				CurrentObject = "Getting AccountEnrollmentChannelID from the dataset";
				enrollmentChannelId = SqlAccessor.GetIntValue(row, "EnrollmentChannelID");
				CurrentObject = "Getting ExportBatchID from the dataset";
				exportBatchId = SqlAccessor.GetIntValue(row, "AccountExportBatchID");
				CurrentObject = "Getting SolicitationTypeID from the dataset";
				solicitationTypeId = SqlAccessor.GetIntValue(row, "SolicitationTypeID");
				CurrentObject = "Getting TargetID from the dataset";
				targetId = SqlAccessor.GetIntValue(row, "TargetID");
				CurrentObject = "Getting CancelDt from the dataset";
				cancelDate = SqlAccessor.GetDateTimeValue(row, "CancelDt");
				CurrentObject = "Getting EnrollDt from the dataset";
				enrollDate = SqlAccessor.GetDateTimeValue(row, "EnrollDt");
				CurrentObject = "Getting ActiveDT from the reader";
				activeDate = SqlAccessor.GetDateTimeValue(row, "ActiveDT");
				CurrentObject = "Getting AccountModifyDt from the dataset";
				modifyDate = SqlAccessor.GetDateTimeValue(row, "AccountModifyDt");
				CurrentObject = "Getting StatusChangeDt from the dataset";
				statusChangeDate = SqlAccessor.GetDateTimeValue(row, "StatusChangeDt");
				CurrentObject = "Getting AccountCreateDt from the dataset";
				createDate = SqlAccessor.GetDateTimeValue(row, "AccountCreateDt");
				CurrentObject = "Getting PurgeFl from the dataset";
				purgeFlag = SqlAccessor.GetBoolValue(row, "PurgeFl");
				CurrentObject = "Getting PrimaryCustomerID from the dataset";
				primaryCustomerId = SqlAccessor.GetIntValue(row, "PrimaryCustomerID");
				CurrentObject = "Getting SecurityCode from dataset";
				securityCode = SqlAccessor.GetStringValue(row, "SecurityCode");
				CurrentObject = "Getting Last4Identifier from dataset";
				last4Identifier = SqlAccessor.GetStringValue(row, "Last4Identifier");
				CurrentObject = "Getting Last4Identifier from dataset";
				acceptTermsConditionsFl = SqlAccessor.GetBoolValue(row, "AcceptTermsConditionsFl");
				CurrentObject = "Getting Job Title from dataset";
				jobTitle = SqlAccessor.GetStringValue(row, "JobTitle");
				CurrentObject = "Getting Job Grade from dataset";
				jobGrade = SqlAccessor.GetStringValue(row, "JobGrade");
				CurrentObject = "Getting Hire Date from dataset";
				hireDate = SqlAccessor.GetDateTimeValue(row, "HireDate");
				CurrentObject = "Storing CustomAttributes in a temp string.";
				// CustomAttributes is parsed only when the column holds text. An empty or null
				// value leaves the current document in place, for example the empty one made by
				// the constructor.
				string CustomAttributes = SqlAccessor.GetStringValue(row, "CustomAttributes");
				if ((!string.IsNullOrEmpty(CustomAttributes)))
				{
					CurrentObject = "Getting CustomAttributes from the reader";
					customAttributes = CreateUTF8XmlDocument(CustomAttributes);
				}
			}
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}
		/// <summary>
		/// Sets the internal properties from the datareader.
		/// </summary>
		/// <param name="reader">sql data reader</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Getting AccountID from the reader";
				// Mirrors SetValues(DataRowView) for a positioned SqlDataReader. Load calls it
				// after Read returned true, and the two must be kept in step when columns are
				// added.
				accountId = SqlAccessor.GetIntValue(reader, "AccountID");
				CurrentObject = "Getting ExternalAccount from the reader";
				externalAccount = SqlAccessor.GetStringValue(reader, "ExternalAccount");
				CurrentObject = "Getting HouseholdID from the reader";
				householdId = SqlAccessor.GetIntValue(reader, "HouseholdID");
				CurrentObject = "Getting CIN from the reader";
				cIN = SqlAccessor.GetStringValue(reader, "CIN");
				CurrentObject = "Getting CycleNo from the reader";
				cycleNo = SqlAccessor.GetIntValue(reader, "CycleNo");
				CurrentObject = "Getting CompanyName from the reader";
				companyName = SqlAccessor.GetStringValue(reader, "CompanyName");
				CurrentObject = "Getting EnrollmentStatusCd from the reader";
				enrollmentStatusCode = SqlAccessor.GetStringValue(reader, "EnrollmentStatusCode");
				CurrentObject = "Getting EnrollmentStatusName from the reader";
				enrollmentStatusName = SqlAccessor.GetStringValue(reader, "EnrollmentStatusName");
				CurrentObject = "Getting ModifyBy from the reader";
				modifyBy = SqlAccessor.GetStringValue(reader, "ModifyBy");
				CurrentObject = "Getting PrevExternalAccount from the reader";
				prevExternalAccount = SqlAccessor.GetStringValue(reader, "PrevExternalAccount");
				CurrentObject = "Getting AccountImportBatchID from the reader";
				importBatchId = SqlAccessor.GetIntValue(reader, "AccountImportBatchID");
				CurrentObject = "Getting AccountEnrollmentChannelID from the reader";
				enrollmentChannelId = SqlAccessor.GetIntValue(reader, "EnrollmentChannelID");
				CurrentObject = "Getting ExportBatchID from the reader";
				exportBatchId = SqlAccessor.GetIntValue(reader, "AccountExportBatchID");
				CurrentObject = "Getting SolicitationTypeID from the reader";
				solicitationTypeId = SqlAccessor.GetIntValue(reader, "SolicitationTypeID");
				CurrentObject = "Getting TargetID from the reader";
				targetId = SqlAccessor.GetIntValue(reader, "TargetID");
				CurrentObject = "Getting CancelDt from the dataset";
				cancelDate = SqlAccessor.GetDateTimeValue(reader, "CancelDt");
				CurrentObject = "Getting EnrollDt from the reader";
				enrollDate = SqlAccessor.GetDateTimeValue(reader, "EnrollDt");
				CurrentObject = "Getting ActiveDT from the reader";
				activeDate = SqlAccessor.GetDateTimeValue(reader, "ActiveDT");
				CurrentObject = "Getting AccountModifyDt from the reader";
				modifyDate = SqlAccessor.GetDateTimeValue(reader, "AccountModifyDt");
				CurrentObject = "Getting StatusChangeDt from the reader";
				statusChangeDate = SqlAccessor.GetDateTimeValue(reader, "StatusChangeDt");
				CurrentObject = "Getting AccountCreateDt from the reader";
				createDate = SqlAccessor.GetDateTimeValue(reader, "AccountCreateDt");
				CurrentObject = "Getting PurgeFl from the dataset";
				purgeFlag = SqlAccessor.GetBoolValue(reader, "PurgeFl");
				CurrentObject = "Getting PrimaryCustomerID from the reader";
				primaryCustomerId = SqlAccessor.GetIntValue(reader, "PrimaryCustomerID");
				CurrentObject = "Getting SecurityCode from the reader";
				securityCode = SqlAccessor.GetStringValue(reader, "SecurityCode");
				CurrentObject = "Getting Last4Identifier from reader";
				last4Identifier = SqlAccessor.GetStringValue(reader, "Last4Identifier");
				CurrentObject = "Getting Last4Identifier from reader";
				acceptTermsConditionsFl = SqlAccessor.GetBoolValue(reader, "AcceptTermsConditionsFl");
				CurrentObject = "Getting Job Title from reader";
				jobTitle = SqlAccessor.GetStringValue(reader, "JobTitle");
				CurrentObject = "Getting Job Grade from reader";
				jobGrade = SqlAccessor.GetStringValue(reader, "JobGrade");
				CurrentObject = "Getting Hire Date from reader";
				hireDate = SqlAccessor.GetDateTimeValue(reader, "HireDate");
				CurrentObject = "Storing CustomAttributes in a temp string.";
				string CustomAttributes = SqlAccessor.GetStringValue(reader, "CustomAttributes");
				if ((!string.IsNullOrEmpty(CustomAttributes)))
				{
					CurrentObject = "Getting CustomAttributes from the reader";
					customAttributes = CreateUTF8XmlDocument(CustomAttributes);
				}
			}
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}
		
		/// <summary>
		/// Saves the object.
		/// </summary>
		public virtual void Save()
		{
			string CurrentObject = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				// Loaded (accountId non-zero) picks the path. A new Account goes to SaveNew, which
				// inserts and then updates; a loaded one goes to SaveExisting. Each path opens and
				// finalizes its own transaction.
				messageNumber = 0;

				if (!Loaded)
				{
					CurrentObject = "Calling Account.SaveNew";
					SaveNew();
				}
				else
				{
					CurrentObject = "Calling Account.SaveExisting";
					SaveExisting();
				}
			}
			catch(Toolkit.VaultException ex)
			{
        ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Saves the object wihtin a transaction.
		/// </summary>
		/// <param name="conn">Sql Connection</param>
		/// <param name="trans">Sql Transaction</param>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string CurrentObject = "";
			messageCode = "";
			messageParams.Clear();
			try
			{
				messageNumber = 0;

				// Makes the same choice as Save(), but both paths run on the caller's connection
				// and transaction and leave finalizing to the caller.
				if (!Loaded)
				{
					CurrentObject = "Calling Account.SaveNew using a transaction";
					SaveNew(ref conn, ref trans);
				}
				else
				{
					CurrentObject = "Calling Account.SaveExisting using a transaction";
					SaveExisting(ref conn, ref trans);
				}
			}
			catch(Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}
		#endregion

		#region protected or *privatish* methods
		/// <summary>
		/// Generates a new account number for an account.
		/// </summary>
		/// <returns>account number</returns>
		protected virtual string GenerateNewAccountNumber()
		{
			string CurrentObject = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;
			int sequenceNumber = 0;

			try
			{
				CurrentObject = "Generating a new account number.";
				#region initialize message logic
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				#endregion

				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				CurrentObject = "Adding parameters";
				// Asks for the next value of the sequence named AccountNumber. An output parameter
				// is declared, but the value used is the SequenceNumber column of the returned
				// rows.
				parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, "AccountNumber", 24));
				parameters.Add(new SqlAccessor.Parameter("@SequenceNumber", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Output, 0, 4));

				CurrentObject = "Retrieving data";
				// The using block closes the reader. If several rows come back, the last one's
				// value wins.
				using (SqlDataReader sqlReader = sql.RunSPReturnDataReader(SP_GETNEXTSEQUENCENUMBERNAME, ref parameters))
				{
					while (sqlReader.Read())
					{
						// The unboxing cast needs an int column; any other type or a database null
						// throws and is wrapped in a VaultException.
						sequenceNumber = (int)sqlReader["SequenceNumber"];
					}
				}

				CurrentObject = "Returning data";
				// A zero sequence means no number was obtained. The method sets messageNumber 1000
				// and returns "", and SaveNew stops before inserting the account.
				if(sequenceNumber != 0)
				{
					// The number is used as its decimal text; a sequence value of 1000457 becomes
					// the account number "1000457".
					return sequenceNumber.ToString();
				}
				else
				{
					#region set message
					messageNumber = 1000;
					messageText = "Unable to create a new account number.";
					messageCode = "Business.Membership.Account.GenerateNewAccountNumber.NewAccountCreationFailed";
					#endregion
					return "";
				}
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Sets default properties
		/// </summary>
		protected virtual void SetDefaultValues()
		{
			string CurrentObject = "Setting the default Account values.";
			try
			{
                // An empty account number is generated from the sequence. When generation fails,
                // externalAccount becomes an empty string and messageNumber becomes 1000, which
                // SaveNew checks right after this method returns.
                if (externalAccount.Length < 1)
                {
                    externalAccount = GenerateNewAccountNumber();
                }

				// A current customer without a user name gets the account number as its user name,
				// so the generated number must be assigned before this check.
				if (currentCustomer.UserName.Length < 1)
				{
					currentCustomer.UserName = externalAccount;
				}

				// The enrollment date and status fall back to now and "E" only while they are
				// unset, so values the caller set beforehand survive.
				if(enrollDate == DateTime.MinValue)
				{
					enrollDate = DateTime.Now;
				}
				
				if(enrollmentStatusCode.Length == 0)
				{
					enrollmentStatusCode = "E";
				}

				SetDefaultSegmentValues();
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Sets default segment values
		/// </summary>
		protected virtual void SetDefaultSegmentValues()
		{
			string CurrentObject = "Setting the default account segment values.";
			try
			{
				// Adds a filter for default segment values and loads them into the account's own
				// collection, the same one the SegmentValues property returns.
				SegmentValues.Filter.Add((int)SegmentValues.FilterOptions.IsDefaultSegmentValue, true);
				SegmentValues.Load();

				foreach(SegmentValue segmentValue in segmentValues)
				{
					// Marking each loaded value as unsaved makes SaveNewAccountSegmentAssociation
					// insert an association row for it once the account row exists.
					segmentValue.IsSaved = false;
				}
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Data Locks the account preventing it from being updated while other transactions.
		/// </summary>
		protected virtual void DataLock(int accountId, ref SqlConnection conn, ref SqlTransaction trans)
		{
			string CurrentObject = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;

			#region initialize message logic
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			#endregion

			try
			{
				sql = new SqlAccessor(ConnectionStringKey);

				CurrentObject = "Locking account " + accountId + ".";
				parameters = new ArrayList();

				// Inside this method, accountId names the argument, which hides the field.
				// IsValidAccountId still checks the field, while the value sent to the procedure
				// is the argument.
				if (IsValidAccountId())
				{
					parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));
					// The procedure runs on the caller's connection and transaction, and nothing
					// is finalized here.
					sql.RunSP(SP_DATALOCKACCOUNTBYACCOUNTID, ref parameters, ref conn, ref trans);
				}
			}
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;
			}

		}

		/// <summary>
		/// Saves a new account
		/// </summary>
		protected virtual void SaveNew()
		{
			messageNumber = 0;
			
			string CurrentObject="";
			SqlAccessor sql = new SqlAccessor(ConnectionStringKey);
			SqlConnection connection = null;
			SqlTransaction transaction = null;
			bool saveWasSuccessful = false;

			try
			{
				// Delegates to the transactional overload with a null connection and transaction,
				// then finalizes whatever it opened. Success requires messageNumber 0, because
				// most failures inside come back as messages rather than exceptions.
				SaveNew(ref connection, ref transaction);
				if(messageNumber == 0)
				{
					saveWasSuccessful = true;
				}
			}
			catch(Toolkit.VaultException ex)
			{
				saveWasSuccessful = false;
				ex.Handle(ex,"");
				throw ex;
			}
			catch(Exception ex)
			{
				saveWasSuccessful = false;
				throw new Toolkit.VaultException(ex,"", CurrentObject, true, false);
			}
			finally
			{
				if(transaction != null)
				{
					// FinalizeTransaction receives the success flag, which is true only when
					// SaveNew(ref) finished with messageNumber 0 and nothing threw.
					sql.FinalizeTransaction(ref transaction, saveWasSuccessful);
				}

				if(connection != null)
				{
					sql.FinalizeConnection(ref connection);
				}

				sql = null;
			}
		}

		/// <summary>
		/// Saves a new account
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string CurrentObject = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;
		  AccountHistory accountHistory=null;

			#region initialize message logic
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			#endregion
      
			try
			{
				sql = new SqlAccessor(ConnectionStringKey);
			  // Defaults must come first. They may generate the account number that
			  // IsValidForSaveNew then checks for duplicates, and they supply the status code that
			  // IsValidForSave checks.
			  SetDefaultValues();
				// A failed number generation or a failed validation returns before any database
				// write. The reason is in the message fields those calls set.
				if (messageNumber != 0 || !IsValidForSaveNew())
				{
					return;
				}
			
				CurrentObject = "Creating instances of objects";
				parameters = new ArrayList();
			
				CurrentObject = "Building save parameters.";
				BuildSaveNewParameters(ref parameters);

				CurrentObject = "Creating Account Record within a transaction";
				// The insert procedure returns the new id through its @AccountID output. Assigning
				// it makes Loaded true for the rest of this method and afterwards.
				accountId = sql.RunSPReturnNumber(SP_SAVENEWNAME, "@AccountID", ref parameters, ref conn, ref trans);
				// Inserts the default segment associations gathered by SetDefaultValues; this
				// needs the id just returned.
				SaveNewAccountSegmentAssociation(ref conn, ref trans);
				if (messageNumber != 0)
				{
					return;
				}

				// The current customer is linked to the new account and saved in the same
				// transaction. Its id then becomes the primary customer id.
				currentCustomer.AccountId = accountId;
				currentCustomer.SourceCode = sourceCode;
				currentCustomer.LogonUser = logonUser;
				currentCustomer.Save(ref conn, ref trans);
				if(currentCustomer.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = currentCustomer.MessageText;
					messageCode = currentCustomer.MessageCode;
					messageParams = currentCustomer.MessageParams;
					return;
				}
			 primaryCustomerId=currentCustomer.CustomerId;
			 // A second write updates the row just inserted so that it records primaryCustomerId,
			 // which did not exist at insert time. This update passes IsValidForSaveExisting only
			 // when LogonUser is set and SourceCode is one character. createDate already holds the
			 // time stamped by BuildSaveParameters during the insert.
			 SaveExisting(ref conn,ref trans);
			 if(messageNumber!=0)
			 {
			   return;
			 }
			 CurrentObject="Inserting enrollment account history record";
			 // The Enrolled history record is the last write. If it fails, the whole unit is
			 // reported as messageNumber 1000, and the wrapping SaveNew finalizes it as
			 // unsuccessful.
			 accountHistory=Factory.CurrentFactory.CreateAccountHistory(logonUser,false,"Customer Account Enrolled",currentCustomer.CustomerId,accountId,"Enrolled");
			 accountHistory.SourceCode=sourceCode;
			 accountHistory.Save(ref conn,ref trans);
			 if (accountHistory.MessageNumber != 0)
			 {
			   messageNumber = 1000;
			   messageText = accountHistory.MessageText;
			   messageCode = accountHistory.MessageCode;
			   messageParams = accountHistory.MessageParams;
			   return;
			 }

				// On success, messageText and messageCode carry an insert confirmation and
				// messageParams holds the new id. messageNumber stays 0, so callers treat the
				// outcome as success.
				messageNumber=0;
				messageText = "Account Record: " + accountId.ToString() + " was inserted successfully.";
				messageCode = "Business.Membership.Account.SaveNew.AccountInsertSuccessful";
				messageParams.Add("#m#AccountId#m#", accountId);
			}
			catch(Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;
			}
		}

		/// <summary>
		/// Saves a new enrollment history record for this account, usually called when saving an account object if the account
		/// is new.
		/// </summary>
		/// <param name="conn">Sql Connection used when executing database queries.</param>
		/// <param name="trans">Sql Transaction used for this save event.</param>
		/// <param name="EffectiveDt">Account Enrollment Date</param>
		protected virtual void SaveNewEnrollmentHistory(ref SqlConnection conn, ref SqlTransaction trans, DateTime EffectiveDt)
		{
			string CurrentObject = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;
		
			try
			{
				sql = new SqlAccessor(ConnectionStringKey);
			
				parameters = new ArrayList();
				
				CurrentObject = "Building parameters for SaveNewEnrollmentHistory";

				// EffectiveDt is sent as SmallDateTime. Zero ids and an empty channel are sent as
				// DBNull instead of their default values.
				parameters.Add(new SqlAccessor.Parameter("@EffectiveDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, EffectiveDt, 8));
				parameters.Add(new SqlAccessor.Parameter("@EnrollmentStatusCd", SqlAccessor.DataTypes.NChar, SqlAccessor.ParamDirections.Input, enrollmentStatusCode, 1));
				parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));
				if(importBatchId.Equals(0))
				{
					parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, importBatchId, 4));
				}
				if(solicitationTypeId.Equals(0))
				{
					parameters.Add(new SqlAccessor.Parameter("@SolicitationTypeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@SolicitationTypeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, solicitationTypeId, 4));
				}
				if(enrollmentChannelCD == "")
				{
					parameters.Add(new SqlAccessor.Parameter("@EnrollmentChannelCD", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, DBNull.Value, 50));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@EnrollmentChannelCD", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, enrollmentChannelCD, 50));
				}

				CurrentObject = "Saving EnrollmentHistory";
				int EnrollmentHistoryID = sql.RunSPReturnNumber(SP_SAVENEWENROLLMENTHISTORYNAME, "@EnrollmentHistoryID", ref parameters, ref conn, ref trans);

				// messageNumber and messageText are reset so that the caller sees success after
				// the insert.
				messageNumber = 0;
				messageText = "";
			}
			catch(Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;
			}
		}

		/// <summary>
		/// Saves the association of segment values to this account.
		/// </summary>
		/// <param name="conn">Sql Connection</param>
		/// <param name="trans">Sql Transaction</param>
		protected virtual void SaveNewAccountSegmentAssociation(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string CurrentObject = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;

			try
			{
				#region initialize message logic
				messageNumber = 0;
				#endregion

				sql = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				// Only values with IsSaved false get a row. Each successful insert sets IsSaved,
				// so a later call, such as the follow-up update inside SaveNew, does not insert
				// the same association twice.
				foreach (SegmentValue segmentValue in segmentValues)
				{
					if (!segmentValue.IsSaved)
					{
						parameters.Clear();
						BuildAddAccountToSegmentsParameters(ref parameters, segmentValue);
						CurrentObject = "Adding SegmentValue: " + segmentValue.SegmentValueId + " to Account: " + accountId.ToString();
						// A VaultException for one value is turned into messageNumber 1000 naming
						// the account and the segment, and the loop stops. Values after it stay
						// unsaved, and the transaction stays with the caller.
						try
						{
							sql.RunSP(SP_SAVENEWACCOUNTSEGMENTNAME, ref parameters, ref conn, ref trans);
							segmentValue.IsSaved = true;
						}
						catch (Toolkit.VaultException)
						{	
							#region set message
							messageNumber = 1000;
							messageText = "Could not add account " + accountId.ToString() + " to SegmentValue " + segmentValue.Name;
							messageCode = "Business.Membership.Account.SaveNewAccountSegmentAssociation.AccountAddFailed";
							messageParams.Add("#m#AccountId#m#", accountId);
							messageParams.Add("#m#SegmentValueName#m#", segmentValue.Name);
							#endregion
							break;
						}
					}
				}
			}
			catch (Toolkit.VaultException ex)
			{
				// Any exception that escapes the loop finalizes the caller's transaction as
				// unsuccessful here, before the exception reaches the caller.
				sql.FinalizeTransaction(ref trans, false);
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				sql.FinalizeTransaction(ref trans, false);
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;
			}
		}

		/// <summary>
		/// Builds the parameters to associate a segment value to an account.
		/// </summary>
		/// <param name="parameters">parameter array used for save</param>
		/// <param name="segmentValueToAdd">segment value to be add</param>
		protected virtual void BuildAddAccountToSegmentsParameters(ref ArrayList parameters, SegmentValue segmentValueToAdd)
		{
			string CurrentObject = "";

			try
			{
				// The list is cleared here as well as in the caller, so the procedure receives
				// exactly the account id and the segment value id.
				parameters.Clear();

				CurrentObject = "Adding UserID parameter";
				parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));

				parameters.Add(new SqlAccessor.Parameter("@SegmentValueID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
					segmentValueToAdd.SegmentValueId, 4));
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}


		/// <summary>
		/// Builds Save Parameters
		/// </summary>
		/// <param name="parameters"> parameter array to be initialized within this function</param>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string CurrentObject = "";

			try
			{
				// Parameter order is the same for insert and update; BuildSaveExistingParameters
				// adds @AccountID in front. Zero ids and MinValue dates are sent as DBNull rather
				// than as real values.
				parameters.Add(new SqlAccessor.Parameter("@ExternalAccount", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input,externalAccount, 24));
				if(householdId.Equals(0))
				{
					parameters.Add(new SqlAccessor.Parameter("@HouseholdID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@HouseholdID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, householdId, 4));
				}
				parameters.Add(new SqlAccessor.Parameter("@CycleNo", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, cycleNo, 4));
				parameters.Add(new SqlAccessor.Parameter("@CompanyName", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, companyName, 50));
				parameters.Add(new SqlAccessor.Parameter("@EnrollmentStatusCd", SqlAccessor.DataTypes.NChar, SqlAccessor.ParamDirections.Input, enrollmentStatusCode, 1));
				parameters.Add(new SqlAccessor.Parameter("@ModifyBy", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, modifyBy, 36));
				parameters.Add(new SqlAccessor.Parameter("@PrevExternalAccount", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, prevExternalAccount, 24));
				if (importBatchId.Equals(0))
				{
					parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, importBatchId, 4));
				}
				parameters.Add(new SqlAccessor.Parameter("@EnrollmentChannelID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, enrollmentChannelId, 4));
				if(exportBatchId.Equals(0))
				{
					parameters.Add(new SqlAccessor.Parameter("@ExportBatchID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ExportBatchID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, exportBatchId, 4));
				}
				if(solicitationTypeId.Equals(0))
				{
					parameters.Add(new SqlAccessor.Parameter("@SolicitationTypeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@SolicitationTypeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, solicitationTypeId, 4));
				}
				parameters.Add(new SqlAccessor.Parameter("@TargetID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, targetId, 4));
				if(cancelDate.Equals(DateTime.MinValue))
				{
					parameters.Add(new SqlAccessor.Parameter("@CancelDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, DBNull.Value, 8));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@CancelDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, cancelDate, 8));
				}

				if(enrollDate.Equals(DateTime.MinValue))
				{
					parameters.Add(new SqlAccessor.Parameter("@EnrollDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, DBNull.Value, 8));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@EnrollDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, enrollDate, 8));
				}

				if (activeDate.Equals(DateTime.MinValue))
				{
					parameters.Add(new SqlAccessor.Parameter("@ActiveDT", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, DBNull.Value, 8));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ActiveDT", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, activeDate, 8));
				}
				if(modifyDate.Equals(DateTime.MinValue))
				{
					parameters.Add(new SqlAccessor.Parameter("@ModifyDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, DBNull.Value, 8));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ModifyDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, modifyDate, 8));
				}
				if(statusChangeDate.Equals(DateTime.MinValue))
				{
					parameters.Add(new SqlAccessor.Parameter("@StatusChangeDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, DBNull.Value, 8));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@StatusChangeDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, statusChangeDate, 8));
				}
				// A missing creation date is set to now and kept in the field. The insert stamps
				// it, and the later IsValidCreateDt check during SaveExisting passes.
				if(createDate.Equals(DateTime.MinValue))
				{
					createDate = DateTime.Now;
				}
				parameters.Add(new SqlAccessor.Parameter("@CreateDt", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, createDate, 8));
				parameters.Add(new SqlAccessor.Parameter("@PurgeFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, purgeFlag, 1));
				// The owning customer id is DBNull at insert time for a new account, because
				// SaveNew learns it only after saving the current customer.
				if(primaryCustomerId.Equals(0))
				{
					parameters.Add(new SqlAccessor.Parameter("@PrimaryCustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@PrimaryCustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, primaryCustomerId, 4));
				}
				parameters.Add(new SqlAccessor.Parameter("@AcceptTermsConditionsFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, acceptTermsConditionsFl, 1));
				parameters.Add(new SqlAccessor.Parameter("@JobTitle", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, jobTitle, 50));
				parameters.Add(new SqlAccessor.Parameter("@JobGrade", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, jobGrade, 50));
				if (hireDate.Equals(DateTime.MinValue))
				{
					parameters.Add(new SqlAccessor.Parameter("@HireDate", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, DBNull.Value, 8));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@HireDate", SqlAccessor.DataTypes.SmallDateTime, SqlAccessor.ParamDirections.Input, hireDate, 8));
				}
				// The whole attribute document goes in as its InnerXml text, sized 8192. The empty
				// document from the constructor sends an empty string.
				parameters.Add(new SqlAccessor.Parameter("@CustomAttributes", SqlAccessor.DataTypes.NvarChar, SqlAccessor.ParamDirections.Input, customAttributes.InnerXml, 8192));
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Builds Save New Parameters
		/// </summary>
		/// <param name="parameters"> parameter array to be initialized within this function</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Adding parameters for insert";
				#region build save parameters
				// The insert uses only the shared parameters; the new id comes back as the
				// @AccountID output that SaveNew reads.
				BuildSaveParameters(ref parameters);
				#endregion
			}	
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Builds Save Existing Parameters
		/// </summary>
		/// <param name="parameters"> parameter array to be initialized within this function</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Adding parameters for update";
				// @AccountID is added first to identify the row to update, followed by the same
				// fields as the insert.
				parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));
				#region build save parameters
				BuildSaveParameters(ref parameters);
				#endregion
			}	
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Saves an account that is to be transactionally saved with one of it's parent
		/// object, ie. Member. 
		/// </summary>
		protected virtual void SaveExisting()
		{
			SqlAccessor sql = null;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool saveWasSuccessful = false;
			string CurrentObject = "";
			#region initialize mesage logic
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			#endregion

			try
			{
				sql = new SqlAccessor(ConnectionStringKey);

				CurrentObject = "Saving an existing account.";
				// Runs the transactional overload on a connection and transaction of its own.
				// Success means messageNumber 0, and the finally block finalizes both and clears
				// them.
				SaveExisting(ref conn, ref trans);
				if(messageNumber == 0)
					saveWasSuccessful = true;
			}
			catch(Toolkit.VaultException ex)
			{
				saveWasSuccessful = false;
				throw ex;
			}
			catch(Exception ex)
			{
				saveWasSuccessful = false;
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				if (trans != null)
				{
					sql.FinalizeTransaction(ref trans, saveWasSuccessful);
					trans = null;
				}
					  
				if (conn != null)
				{
					sql.FinalizeConnection(ref conn);
					conn = null;
				}
			}

		}
		
		/// <summary>
		/// Saves an existing account.
		/// </summary>
		/// <param name="conn">Database connection</param>
		/// <param name="trans">Database transaction</param>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string CurrentObject = "";
			SqlAccessor sql = null;
			ArrayList parameters = null;
			#region initialize mesage logic
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			#endregion
			
			try
			{
				sql = new SqlAccessor(ConnectionStringKey);

				// A failed check returns with messageNumber 100 and the message of the first rule
				// broken; nothing has been written at that point.
				if (!IsValidForSaveExisting())
				{
					return;
				}

				CurrentObject = "Creating instances of objects";
				parameters = new ArrayList();
		
				BuildSaveExistingParameters(ref parameters);
			
				CurrentObject = "Updating Account Record";
				// The account row is updated first, then the segment associations, then the two
				// customers, all through the caller's connection and transaction.
				sql.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

				// Any segment values still marked unsaved are associated here, such as defaults
				// added before an insert. Values SaveNew already inserted are skipped because
				// their IsSaved flag is set.
				SaveNewAccountSegmentAssociation(ref conn, ref trans);
				if (messageNumber != 0)
				{
					return;
				}
				
				// The current customer gets this account's id only when it has none, and it is
				// saved only when loaded. Its MessageNumber is checked either way.
				if(currentCustomer.AccountId == 0)  currentCustomer.AccountId = accountId;
				currentCustomer.SourceCode = sourceCode;
				currentCustomer.LogonUser = logonUser;
				if(currentCustomer.Loaded)  currentCustomer.Save(ref conn, ref trans);
				if(currentCustomer.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = currentCustomer.MessageText;
					messageCode = currentCustomer.MessageCode;
					messageParams = currentCustomer.MessageParams;
					return;
				}
				// The primary customer follows the same rules as the current customer and is saved
				// after it.
				if(primaryCustomer.AccountId == 0)  primaryCustomer.AccountId = accountId;
				primaryCustomer.SourceCode = sourceCode;
				primaryCustomer.LogonUser = logonUser;
				if(primaryCustomer.Loaded)  primaryCustomer.Save(ref conn,ref trans);
				if(primaryCustomer.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = primaryCustomer.MessageText;
					messageCode = primaryCustomer.MessageCode;
					messageParams = primaryCustomer.MessageParams;
					return;
				}

				#region set message
				messageNumber=0;
				messageText = "Account Record was updated successfully.";
				messageCode = "Business.Membership.Account.SaveExisting.AccountUpdateSuccessful";
				#endregion
			}
			catch(Toolkit.VaultException ex)
			{
        ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
			finally
			{
				parameters = null;
				sql = null;
			}
		}
		#endregion

		#region validation
		/// <summary>
		/// Validates object's properties for for save properties
		/// </summary>
		/// <returns>boolean, whether it's valid</returns>
		protected virtual bool IsValidForSave()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking field validity";
				// The only rule shared by insert and update is a one-character enrollment status
				// code.
				if (!IsValidEnrollmentStatusCode())
				{
					return false;
				}
				return true;
			}
			catch(Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Validates object's properties for for save new properties
		/// </summary>
		/// <returns>boolean, whether it's valid</returns>
		protected virtual bool IsValidForSaveNew()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking to see whether or not the account exists";
				// The lookup loads a separate account, so this one keeps its unsaved values when
				// the number is taken. The lookup is scoped to the session's current program, so
				// the same number may exist under another program.
				Account existingAccount = Factory.CurrentFactory.CreateAccount();
				existingAccount.Load(externalAccount);
				// Loaded is true only when the lookup found a row, since a fresh Account starts
				// with id 0.
				if (existingAccount.Loaded)
				{
					messageNumber = 1000;
					messageText = "The account number already exists.";
					messageCode = "Business.Membership.Account.IsValidForSaveNew.AccountNumberExists";
					return false;
				}

				CurrentObject = "Validating AccountHistory object for save";
				// When no duplicate is found, the shared checks decide; for an insert, only the
				// status code rule applies.
				return IsValidForSave();
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Validates object's properties for for save existing properties
		/// </summary>
		/// <returns>boolean, whether it's valid</returns>
		protected virtual bool IsValidForSaveExisting()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Validating Account object for save existing.";
				// Rules run in a fixed order, and the first failure returns false with that rule's
				// messageNumber 100 and text. For example, an account with no LogonUser and an
				// empty SourceCode reports the LogonUser message.
				if (!IsValidForSave())
				{
					return false;
				}
				if (!IsValidAccountId())
				{
					return false;
				}
				if (!IsValidCreateDt())
				{
					return false;
				}
				if (!IsValidPrimaryCustomerId())
				{
					return false;
				}
				if (!IsValidLogonUser())
				{
					return false;
				}
				if (!IsValidSourceCode())
				{
					return false;
				}
				return true;

			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Validates accountId.
		/// </summary>
		/// <returns>boolean whether it's valid</returns>
		protected virtual bool IsValidAccountId()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking AccountId";
				// Zero is the value of an unsaved account and is treated as missing; negative ids
				// pass this check.
				if (accountId.Equals(0))
				{
					messageNumber = 100;
					messageText = "AccountId not specified.";
					messageCode = "Business.Membership.Account.IsValidAccountId.AccountIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Validates external account.
		/// </summary>
		/// <returns>boolean whether it's valid</returns>
		protected virtual bool IsValidExternalAccount()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking ExternalAccount";
				if (externalAccount == null)
				{
					externalAccount = "";
				}
				// The trimmed value is written back to the field, so validation also normalizes
				// the account number: "  A100 " is stored as "A100".
				externalAccount = externalAccount.Trim();
				if (externalAccount.Length == 0)
				{
					messageNumber = 100;
					messageText = "ExternalAccount not specified.";
					messageCode = "Business.Membership.Account.IsValidExternalAccount.ExternalAccountNotSpecified";
					return false;
				}
				// After trimming, the account number must fit in 24 characters, matching the
				// NvarChar size used when it is saved and looked up.
				if (!SqlAccessor.IsValidVarChar(externalAccount, 24))
				{
					messageNumber = 100;
					messageText = "ExternalAccount is too long.";
					messageCode = "Business.Membership.Account.IsValidExternalAccount.ExternalAccountTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Validates enrollment status code.
		/// </summary>
		/// <returns>boolean whether it's valid</returns>
		protected virtual bool IsValidEnrollmentStatusCode()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking EnrollmentStatusCode";
				if (enrollmentStatusCode == null)
				{
					enrollmentStatusCode = "";
				}
				// The trimmed value is stored back, so " A " becomes "A" and passes, while "AB"
				// fails the one-character limit checked below.
				enrollmentStatusCode = enrollmentStatusCode.Trim();
				if (enrollmentStatusCode.Length == 0)
				{
					messageNumber = 100;
					messageText = "EnrollmentStatusCode not specified.";
					messageCode = "Business.Membership.Account.IsValidEnrollmentStatusCode.EnrollmentStatusCodeNotSpecified";
					return false;
				}
				if (!SqlAccessor.IsValidVarChar(enrollmentStatusCode, 1))
				{
					messageNumber = 100;
					messageText = "EnrollmentStatusCode is too long.";
					messageCode = "Business.Membership.Account.IsValidEnrollmentStatusCode.EnrollmentStatusCodeTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}
		/// <summary>
		/// Validates primary customer id.
		/// </summary>
		/// <returns>boolean whether it's valid</returns>
		protected virtual bool IsValidPrimaryCustomerId()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking PrimaryCustomerId";
				// Zero means the account has no owning customer yet. SaveNew sets it from the
				// saved current customer before its follow-up update.
				if (primaryCustomerId.Equals(0))
				{
					messageNumber = 100;
					messageText = "Primary CustomerID not specified.";
					messageCode = "Business.Membership.Account.IsValidPrimaryCustomerId.PrimaryCustomerIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// Validates create dt.
		/// </summary>
		/// <returns>boolean whether it's valid</returns>
		protected virtual bool IsValidCreateDt()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking CreateDt";
				// MinValue is the unset marker; BuildSaveParameters replaces it with the current
				// time during an insert.
				if (createDate.Equals(DateTime.MinValue))
				{
					messageNumber = 100;
					messageText = "Creation Date is not specified.";
					messageCode = "Business.Membership.Account.IsValidCreateDt.CreateDateNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// validates logonuser
		/// </summary>
		/// <returns>boolean whether it's valid</returns>
		protected virtual bool IsValidLogonUser()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking LogonUser";
				if (logonUser == null)
				{
					logonUser = "";
				}
				// The trimmed value is kept, so a user name padded with spaces is stored and
				// passed on without them. The 256-character limit applies after trimming.
				logonUser = logonUser.Trim();
				if (logonUser.Length == 0)
				{
					messageNumber = 100;
					messageText = "Please identify the user by filling the LogonUser property.";
					messageCode = "Business.Membership.Account.IsValidLogonUser.LogonUserNotSpecified";
					return false;
				}
				else if (!SqlAccessor.IsValidVarChar(logonUser, 256))
				{
					messageNumber = 100;
					messageText = "LogonUser is too long.";
					messageCode = "Business.Membership.Account.IsValidLogonUser.LogonUserTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}

		/// <summary>
		/// validates sourcecode
		/// </summary>
		/// <returns>boolean whether it's valid</returns>
		protected virtual bool IsValidSourceCode()
		{
			string CurrentObject = "";

			try
			{
				CurrentObject = "Checking LogonUser";
				if (sourceCode == null)
				{
					sourceCode = "";
				}
				// Like LogonUser, the trimmed code is written back and must then be exactly one
				// character: "W" passes, while "" and "WB" fail.
				sourceCode = sourceCode.Trim();
				if (sourceCode.Length == 0)
				{
					messageNumber = 100;
					messageText = "Please set the SourceCode property.";
					messageCode = "Business.Membership.Account.IsValidSourceCode.SourceCodeNotSpecified";
					return false;
				}
				else if (!SqlAccessor.IsValidVarChar(sourceCode, 1))
				{
					// A code longer than one character gets its own message, so callers can tell
					// it apart from a missing code.
					messageNumber = 100;
					messageText = "SourceCode is too long.";
					messageCode = "Business.Membership.Account.IsValidSourceCode.SourceCodeTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", CurrentObject, true, false);
			}
		}
		#endregion

		/// <summary>
		/// Creates an XML document from a string, encoded for UFT-8
		/// </summary>
		/// <param name="innerXML">Xml string to be created, encoded for UTF-8</param>
		/// <returns></returns>
		private XmlDocument CreateUTF8XmlDocument(string innerXML)
		{
			XmlDocument customAttributes = null;
			MemoryStream ms = null;
			try
			{
				customAttributes = new XmlDocument();
				// With XmlResolver set to null, the parser does not fetch external resources such
				// as DTDs referenced by the text.
				customAttributes.XmlResolver = null;
				// The string is turned into UTF-8 bytes and loaded from a stream, so the parser
				// reads the content as UTF-8. The stream is rewound to the start before Load.
				byte[] bytes = Encoding.UTF8.GetBytes(innerXML);
				ms = new MemoryStream(bytes);
				ms.Flush();
				ms.Position = 0;
				customAttributes.Load(ms);
				// Return the xml
				return customAttributes;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// The reference to the document has already been handed to the caller, so clearing
				// the local variable afterwards does not affect the returned document.
				ms.Close();
				//deallocate any resources.
				customAttributes = null;
			}
		}

	}
	#endregion

}
