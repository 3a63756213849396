/*
 * Represents a system user stored in SQL Server and reached through stored procedures, and runs
 * the login check against that record. Load looks up a row by id or by logon name with a data
 * reader, copies its columns into protected fields through SetValues, then refills the Roles and
 * Processes collections chosen by the AssociatedObjects bit mask. Login builds on Load and walks
 * an ordered chain of checks: suspension, access window, password, expiry, removal and reset. It
 * records each outcome through Audit and the failed-login counter on one connection and
 * transaction, which are passed by reference through those calls and finalized at the end. Save
 * picks insert or update by whether userId is non-zero, and SaveRoles compares the stored role
 * associations with the in-memory selection. Results come back through the inherited
 * messageNumber, messageText and messageCode fields, where 0 means success, while unexpected
 * errors are wrapped in VaultException together with the step that was running.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
	/// <summary>
	/// Most public methods first clear messageNumber, messageText, messageCode and messageParams,
	/// so the caller reads only the outcome of that call. By convention 100 marks validation and
	/// not-found failures, 1000 marks failures passed up from the role, process or association
	/// objects, and the 10000 range marks the login outcomes listed in Messages.
	/// </summary>
	public class User: VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// Login outcome numbers. Login and IsPasswordUsedRecently assign the same values as
		/// integer literals, so changing a constant here does not change what those methods set.
		/// </summary>
		public class Messages: VaultObjectBase.Messages
		{
			public const int UserSuspended						= 10000;
			public const int UnableToRetreivePasswordHistory	= 10001;
			public const int SuccessfulLoginPasswordExpired		= 10002;
			public const int LoginAttemptOutsideOfAccessWindow	= 10003;
			public const int SuccessfulLoginMaxInactivityReached = 10004;
			public const int SuccessfulLoginPasswordReset		= 10005;
			public const int SuccessfulLoginFirstTime			= 10006;
		}
		/// <summary>
		/// Static class that defines the associated objects that exist and the
		/// binary values used when loading/saving associated objects.
		/// </summary>
		public class AssociatedObjects
		{
			#region Static Fields
			/// <summary>
			/// nextNumber must stay declared before roles and processes. Static field initializers
			/// run in textual order, so it is still zero when the first GetNextNumberInSequence
			/// call runs.
			/// </summary>
			private static uint				nextNumber = 0;
			/// <summary>
			/// First value produced by the sequence, so Roles is 1.
			/// </summary>
			protected static uint			roles = GetNextNumberInSequence();
			/// <summary>
			/// Second value, so Processes is 2. A flag added after this line would get 4, and
			/// inserting one above this line would shift both existing values.
			/// </summary>
			protected static uint			processes = GetNextNumberInSequence();
			#endregion

			#region Static Methods
			    /// <summary>
			    /// Produces successive single-bit flags. The first call turns 0 into 1, and every
			    /// later call doubles the previous result, giving 1, 2, 4, 8 and so on, so flags
			    /// can be combined with | and tested with &amp;.
			    /// </summary>
			    protected static uint GetNextNumberInSequence()
			{	
				uint result;
											
				// Zero means no flag has been issued yet. The sequence starts at 1 here because
				// doubling zero would keep returning zero.
				if (nextNumber != 0)
				{
					result = nextNumber * 2;
					nextNumber = result;
				}
				else
				{
					result = nextNumber + 1;
					nextNumber = result;
				}		
				return result;		
			}
		    #endregion

		    #region Static Accessor Methods
		    /// <summary>
		    /// Mask meaning load or save nothing; every &amp; test in LoadAssociatedObjects and
		    /// SaveAssociatedObjects is false for it.
		    /// </summary>
		    public const uint None = 0x00000000;
			public static uint Roles
			{
			    get
			    {
			        return roles;
			    }
			}

		    public static uint Processes
			{
			    get
			    {
			        return processes;
			    }
			}

		    /// <summary>
		    /// Sets bits 0 through 30, so it covers Roles (1), Processes (2) and any later flag up
		    /// to the 31st.
		    /// </summary>
		    public const uint All = 0x7FFFFFFF;
		    #endregion
		}
		#region Constants and Tables
		/// <summary>
		/// Stored procedure names used by the load, save, login and lock code below. Because they
		/// are virtual properties, a subclass can point the same methods at different procedures
		/// without overriding the methods themselves.
		/// </summary>
		protected virtual string		SP_SAVEEXISTINGNAME					{get{ return "SaveExistingUser"; }}
		protected virtual string		SP_SAVENEWNAME						{get{ return "SaveNewUser";}}
		protected virtual string		SP_GETBYIDNAME						{get{ return "GetUser";}}
		protected virtual string		SP_GETBYUSERNAME					{get{ return "GetUserByUserName";}}
		protected virtual string		SP_SUSPENDUSERNAME					{get{ return "SuspendUser";}}
		protected virtual string		SP_SETFAILEDLOGINSNAME				{get{ return "SetUserFailedLogins";}}
		protected virtual string		SP_SETLOGONDATENAME					{get{ return "SetUserLogonDt";}}
		protected virtual string		SP_DELETEROLEASSOCIATIONNAME		{get{ return "DeleteUserRoleAssociation";}}
		protected virtual string		SP_DELETEROLEASSOCIATIONSNAME		{get{ return "DeleteUserRoleAssociations";}}
		protected virtual	string		SP_GETUSERPASSWORDHISTORYLISTBYUSER	{get{ return "GetUserPasswordHistoryListByUser"; } }

		#region Table Fields
		/// <summary>
		/// Column names that SetValues reads from the rows returned by the GetUser and
		/// GetUserByUserName procedures.
		/// </summary>
		private const	string			USERIDFIELD							= "UserID";
		private const	string			LOGONUSERFIELD						= "LogonUser";
		private const	string			LASTNAMEFIELD						= "LastName";
		private const	string			FIRSTNAMEFIELD						= "FirstName";
		private const	string			PASSWORDFIELD						= "Password";
		private const	string			LOGONDTFIELD						= "LogonDt";
		private const	string			BULLETINDTFIELD						= "BulletinDt";
		private const	string			SUSPENDEDFLFIELD					= "SuspendedFl";
		private const	string			FAILEDLOGONSFIELD					= "FailedLogons";
		private const	string			IPFIELD								= "IP";
		private const	string			DOMAINIDFIELD						= "DomainID";
		private const	string			IPDESTINATIONFIELD					= "IPDestination";
		private const	string			CLIENTUSERIDFIELD					= "ClientUserID";
		private const	string			CLIENTPASSWORDFIELD					= "ClientPassword";
		private const	string			MARITZMFUSERIDFIELD					= "ObvifenMFUserId";
		private const	string			MARITZMFPASSWORDFIELD				= "ObvifenMFPassword";
		private const	string			LIMITEDACCESSSTARTDATE				= "LimitedAccessStartDate";
		private const	string			LIMITEDACCESSENDDATE				= "LimitedAccessEndDate";
		private const	string			PASSWORDEFFECTIVESTARTDATE			= "PasswordEffectiveStartDate";
		private const	string			REMOVEDFL							= "RemovedFl";
		private const	string			PASSWORDRESETFL						= "PasswordResetFl";
		#endregion
		#endregion

		#region Data Members
		/// <summary>
		/// Zero means the object has no database identity. In that case Loaded returns false, Save
		/// inserts, and Load falls back to looking up by logon name.
		/// </summary>
		protected				int							userId				= 0;
		/// <summary>
		/// The validators further down trim these string fields in place and replace null with an
		/// empty string.
		/// </summary>
		protected				string						logonUser			= "";
		protected				string						lastName			= "";
		protected				string						firstName			= "";
		protected				string						password			= "";
		/// <summary>
		/// DateTime.MinValue marks an unset date. BuildParametersSave sends DBNull for it, and
		/// Login treats a MinValue logonDate under a password reset as a first-ever login.
		/// </summary>
		protected				DateTime					logonDate			= DateTime.MinValue;
		protected				DateTime					bulletinDate		= DateTime.MinValue;
		/// <summary>
		/// Checked first in Login, so a set flag rejects the attempt before the password is
		/// compared.
		/// </summary>
		protected				bool						suspendedFlag		= false;
		protected				bool						firstLogon			= false;
		/// <summary>
		/// Copy of the failed-login count as SetValues last read it. ProcessLoginAttempt increments
		/// this copy and writes the new total, so the stored count continues from this value.
		/// </summary>
		protected				int							failedLogins		= 0;
		/// <summary>
		/// IPAddress.None marks that no address is known. SetValues keeps the previous value when
		/// parsing fails, and BuildParametersSave sends DBNull for None.
		/// </summary>
		protected				IPAddress					ipAddress			= IPAddress.None;
		/// <summary>
		/// When empty, these four string fields are sent to the database as DBNull.
		/// </summary>
		protected				string						clientUserId		= "";
		protected				string						clientPassword		= "";
		protected				string						obvifenMfUserId		= "";
		protected				string						obvifenMfPassword	= "";
		/// <summary>
		/// Access window bounds used by Login. A MinValue start never blocks because it is never
		/// later than now, and a MinValue end means the window has no end.
		/// </summary>
		protected				DateTime					limitedAccessStartDate = DateTime.MinValue;
		protected				DateTime					limitedAccessEndDate = DateTime.MinValue;
		/// <summary>
		/// Base date for the password age in Login; both SetPassword overloads reset it to now.
		/// </summary>
		protected				DateTime					passwordEffectiveStartDate = DateTime.MinValue;
		protected				bool						removedFl = false;
		protected				bool						passwordResetFl	= false;
		/// <summary>
		/// Exposed through properties, but neither read nor written by the load and save code in
		/// this class.
		/// </summary>
		protected				string						domainName			= "";
		protected				int							domainId			= 0;
		/// <summary>
		/// Assigned only by Login.
		/// </summary>
		protected				bool						isLoggedIn			= false;
		/// <summary>
		/// Raised by Login when the password is older than the allowed age; the public setter can
		/// also change it.
		/// </summary>
		protected				bool						isPasswordExpired	= false;
		/// <summary>
		/// Collections created by the constructor and refilled by LoadAssociatedObjects. Each role
		/// also carries the selection state that SaveRoles writes back.
		/// </summary>
		protected				Roles						roles;
		protected				Processes					processes;
		protected				UserRoleAssociation			roleAssociation		= null;
		#endregion 

		#region Constructors 
		/// <summary>
		/// Creates the collections through the current factory, so HasProcess,
		/// LoadAssociatedObjects and SaveRoles have objects to work on even before any Load.
		/// </summary>
		public User()
		{
			roles					= Factory.CurrentFactory.CreateRoles();
			processes				= Factory.CurrentFactory.CreateProcesses();
			roleAssociation			= Factory.CurrentFactory.CreateUserRoleAssociation();
		} 
		#endregion 

		#region Methods

		/// <summary>
		/// Searches only the processes already held in memory and makes no database call. It
		/// returns true when FindByCode finds a match, so the answer reflects whatever the last
		/// load that included the Processes flag put there.
		/// </summary>
		public virtual bool HasProcess(string processCode)
		{
			string currentTask = "";

			try
			{
				messageNumber = 0;
				messageText  = "";
				messageCode = "";
				messageParams.Clear();

				// currentTask names the step in progress, so the catch below can wrap an
				// unexpected exception with where it happened. The same pattern repeats in nearly
				// every method of this class.
				currentTask = "Searching for the process " + processCode + " in the processes object";

				return (processes.FindByCode(processCode) != null);
				
			}
			catch (VaultException e)
			{
				// A VaultException has already been wrapped deeper down. Handle is called on it
				// and it is rethrown as is, rather than wrapped a second time.
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", currentTask, true, false);
			}
		}


		/// <summary>
		/// Chooses the lookup key from fields already set. A non-zero userId wins; otherwise a
		/// valid logonUser is used; otherwise the method returns, leaving the validator's message
		/// and doing nothing else. A found row is copied in by SetValues and then both roles and
		/// processes are loaded. When no row comes back, message 100 is left.
		/// </summary>
		public virtual void Load()
		{ 
			SqlDataReader				reader			= null;
			SqlAccessor					sqlAccessor		= null;
			ArrayList					parameters		= null;
			string						currentTask		= "";

			try
			{
				messageText						= "";
				messageNumber					= 0;
				messageCode						= "";
				messageParams.Clear();
				sqlAccessor						= new SqlAccessor(ConnectionStringKey);
				parameters						= new ArrayList();

				// IsValidUserId sets messageNumber to 100 whenever userId is 0, including on the
				// logon-name path. SetValues clears it again when a row is found, so the caller
				// sees 100 only when the load failed.
				if (IsValidUserId())
				{
					currentTask					= "Adding parameters";
					parameters.Add(new SqlAccessor.Parameter("@UserID",		SqlAccessor.DataTypes.Int,    
						SqlAccessor.ParamDirections.Input,  
						userId, SqlAccessor.NumericSize.Int));

					currentTask						= "Loading a user by userid";
					reader							= sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters); 
				}
				else if (IsValidLogonUser())
				{
					currentTask						= "Adding parameters";
					// Size 24 matches the limit IsValidLogonUser enforces and the @LogonUser
					// parameter in BuildParametersSave.
					parameters.Add(new SqlAccessor.Parameter("@UserName",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						logonUser, 24));

					currentTask						= "Loading a user by user name";
					reader							= sqlAccessor.RunSPReturnDataReader(SP_GETBYUSERNAME, ref parameters); 
				}
				else
					return;

				// Only the first row is read. If a lookup returned two rows, the first would be
				// loaded and the second ignored.
				if (reader.Read())
				{
					SetValues(reader);
					// Roles | Processes is 1 | 2 = 3, so both collections are cleared and refilled
					// on every successful load.
					LoadAssociatedObjects((uint)(AssociatedObjects.Processes | AssociatedObjects.Roles));
				}
				else
				{
					messageNumber					= 100;
					messageText						= "There is no user with that login information.";
					messageCode						= "Business.Security.User.Load.UserNotFound";
				}	
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch(Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				// The reader is closed on every path out of the try, including the early return
				// and any exception.
				if (reader != null)
					reader.Close(); 
				sqlAccessor						= null;
				parameters						= null;
			} 
		}



		/// <summary>Load a row from the database based on the user id</summary> 
		public virtual void Load(int userId)
		{ 
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Loading User: " + userId.ToString();

				// Setting the id makes the parameterless Load query by id. The logon name field is
				// left untouched until SetValues overwrites it from the found row.
				this.userId						= userId;

				Load();
            }
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 

		/// <summary>
		/// Sets userId and calls Load(), whose successful path refills both roles and processes.
		/// </summary>
		[Obsolete("Use Load(int,uint) with the correct options")]
		public virtual void Load(int userId, bool getRoles, bool getProcesses)
		{ 
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Loading User: " + userId.ToString();

				this.userId						= userId;

				Load();

			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 


		/// <summary>
		/// When a row is found, Load() has already filled roles and processes. loadDetails then
		/// runs LoadAssociatedObjects with the caller's mask, which clears and reloads each
		/// selected collection.
		/// </summary>
		public virtual void Load(int userId, uint loadDetails)
		{
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Loading User: " + userId.ToString();

				this.userId						= userId;

				Load();

				// A non-zero number means the lookup failed or a collection failed to load, so the
				// object is left exactly as Load left it.
				if (messageNumber != 0)
					return;

				LoadAssociatedObjects(loadDetails);

			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 


		/// <summary>
		/// Works from whatever userId or logonUser is already on the object, so the caller sets one
		/// of them before calling.
		/// </summary>
		public virtual void Load(uint loadDetails)
		{ 
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Loading User object";

				Load();

				if (messageNumber != 0)
					return;

				LoadAssociatedObjects(loadDetails);
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 


		/// <summary>Load a row from the database based on the user name</summary> 
		protected virtual void Load(string userName)
		{ 
			string						currentTask		= "";

			try
			{
				currentTask						= "Loading User: " + userName;

				// userId must be zeroed. With a stale non-zero id, Load() would query by id and
				// ignore the new name. The name is set through the LogonUser property, so an
				// override of that setter takes part.
				userId							= 0;
				LogonUser						= userName;

				Load();

			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 

		[Obsolete("Use Load(string, uint) instead")]
		public virtual void Load(string userName, bool getRoles, bool getProcesses)
		{ 
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Loading User: " + userId.ToString();

				// As in the other name overloads, zeroing the id forces Load() onto the logon-name
				// path.
				userId							= 0;
				LogonUser						= userName;

				Load();

			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 


		/// <summary>Load a row from the database based on the user name</summary> 
		public virtual void Load(string logonUser, uint loadDetails)
		{ 
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Loading User: " + logonUser;

				// The field is assigned directly here, bypassing the LogonUser property that the
				// other name overloads go through.
				userId							= 0;
				this.logonUser					= logonUser;

				Load();

				if (messageNumber != 0)
					return;

				LoadAssociatedObjects(loadDetails);
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 

		/// <summary>Log in method handles the demographic login</summary> 
		public virtual void Login(string userName, string password, string sourceCode)
		{ 
			string currentTask = "";
			SqlAccessor sqlAccessor = null;
			// conn and trans start null and are passed by reference to every audit and
			// stored-procedure call in this method, so all writes for one attempt share them. The
			// finally block finalizes them only if one of those calls left them non-null.
			SqlConnection conn = null;
			SqlTransaction trans = null;
			// Becomes true only when the try block runs to its end. The early returns below and
			// every exception leave it false, so in those cases the transaction is finalized with
			// false.
			bool tranIsGood = false;

			try
			{
				messageNumber			= 0;
				messageText				= "";
				messageCode				= "";
				messageParams.Clear();

				sqlAccessor				= new SqlAccessor(ConnectionStringKey);

				currentTask				= "Loading User";

				try
				{		//load user
					// Load(string) zeroes userId and loads by name, including roles and processes.
					Load(userName);
				}
				catch(VaultException e)
				{
					tranIsGood				= false;
					throw e;
				}

				// Non-zero means no usable user: either an unknown or invalid name (100) or a
				// failed role or process load (1000). The caller gets the same generic text as for
				// a wrong password. No failed-login count is kept, because ProcessLoginAttempt is
				// not called on this path.
				if (messageNumber != 0)
				{
					messageNumber			= 100;
					messageText				= "The User Name or Password is not valid";
					messageCode				= "Business.Security.User.Login.UserNameOrPasswordNotValid";
					isLoggedIn				= false;
					currentTask				= "Inserting access history for invalid user name";

					Audit.InsertAccessHistory(ref conn, ref trans, 
						"Invalid user name", false, userName, "", Audit.AccessTypes.SystemUser, 
						userId, sourceCode);
				}
				else
				{		//user exists

					// The checks run in a fixed order and the first match ends the attempt:
					// suspended, outside the access window, wrong password, expired password,
					// removed, password reset, then a normal login. Reordering them changes which
					// message a user with several conditions sees; for example, a suspended user
					// who also typed a wrong password is told only about the suspension.
					currentTask				= "Checking Suspended Flag";											//check suspended flag
					if (suspendedFlag)
					{
						isLoggedIn			= false;
						Audit.InsertAccessHistory(ref conn, ref trans, 
							"Attempt to login while suspended", false, userName, "", Audit.AccessTypes.SystemUser, 
							userId, sourceCode);

						// A rejected suspended login still counts as a failed attempt, so it can
						// run LockAccount again and add another suspension audit row.
						ProcessLoginAttempt(false, sourceCode, ref conn, ref trans);

						// The outcome message is written only when the attempt bookkeeping left
						// messageNumber at 0. Otherwise the method returns with tranIsGood still
						// false.
						if (MessageNumber == 0)
						{
							messageNumber	= 10000;
							messageText		= "The User has been suspended";
							messageCode		= "Business.Security.User.Login.UserSuspended";
						}
						else
							return;

					}				
					//Check limited access window
					else 
					if (limitedAccessStartDate > DateTime.Now || 
						(limitedAccessEndDate != DateTime.MinValue && limitedAccessEndDate.AddDays(1) < DateTime.Now))
					{
						// The window blocks when the start lies in the future, or when a set end
						// date has passed by more than a day. An end date at midnight of day D
						// still admits logins until midnight of D+1, because AddDays(1) makes the
						// whole end day count.
						isLoggedIn			= false;
						Audit.InsertAccessHistory(ref conn, ref trans, 
							"Attempt to login outside of LimitedAccess window", false, userName, "", Audit.AccessTypes.SystemUser, 
							userId, sourceCode);

						ProcessLoginAttempt(false, sourceCode, ref conn, ref trans);

						if (MessageNumber == 0)
						{
							messageNumber	= 10003;
							messageText		= "You are are currently outside of your access window.";
							messageCode		= "Business.Security.User.Login.UserOutsideAccessWindow";
						}
						else
							return;

					}				
					else
					{		//password is not suspended

						currentTask				= "Checking Passwords";											//check for correct password
						// Compared with string inequality, which is ordinal and case-sensitive.
						// The stored value was trimmed by IsValidPassword when it was saved, but
						// the supplied value is not trimmed here.
						if (this.password != password)															//incorrect password
						{
							isLoggedIn			= false;

							currentTask			= "Inserting access history for an invalid password";
							Audit.InsertAccessHistory(ref conn, ref trans, 
								"Invalid Password", false, userName, "", Audit.AccessTypes.SystemUser, 
								userId, sourceCode);

							// A wrong password increments the failed count, and the account is
							// suspended once the count reaches the limit.
							ProcessLoginAttempt(false, sourceCode, ref conn, ref trans);

							if (MessageNumber == 0)
							{
								messageNumber	= 100;
								messageText		= "The User Name or Password is not valid";
								messageCode		= "Business.Security.User.Login.UserNameOrPasswordNotValid";
							}
							else
								return;
						}
						else
						{		//password is correct

							currentTask					= "Loading configuration";
							AppSettingsReader	appSettings				= new AppSettingsReader();
							AppConfig			appConfig				= AppConfig.GetInstance();
							// Starts at 90 days. The config file setting replaces it, and the
							// program variable then replaces it only if smaller. For example, a
							// setting of 60 with a variable of 45 gives 45, while a setting of 60
							// with a variable of 75 keeps 60.
							int					maxPasswordAge			= 90;

							// Any failure inside this block is swallowed, keeping whatever value
							// was reached. If the config setting is missing, the default 90 stays
							// and the program variable is never read; if only the variable fails
							// to convert, the config value stays.
							try
							{										//get the maximum allowable password age
								currentTask					= "determining max password age";
								maxPasswordAge								= (int)appSettings.GetValue("PCIConfiguration.MaximumPasswordAge", 
									Type.GetType("System.Int32"));

								string				dbApplicationMaxAge		= appConfig.GetProgramVariable("SecurityPasswordMaximumAge");
								int					appMaxPasswordDays		= Convert.ToInt32(dbApplicationMaxAge);

								if (appMaxPasswordDays < maxPasswordAge)
									maxPasswordAge		= appMaxPasswordDays;
							}
							catch {}

							// Measured from passwordEffectiveStartDate. A MinValue date gives an
							// age of many thousands of days, so a user whose password date was
							// never set counts as expired whenever the limit is positive.
							TimeSpan			passwordAge				= DateTime.Now - passwordEffectiveStartDate;
							// Derived with the same default, config and minimum rules as the
							// password age, but here it is only quoted in the removed-account
							// message.
							int					maxInactiveDays			= 90;
							
							try
							{											//get the maximum number of inactive days
								currentTask					= "determining max inactivity days";
								maxInactiveDays								= (int)appSettings.GetValue("PCIConfiguration.MaximumInactiveUserAge", 
									Type.GetType("System.Int32"));

								string				dbApplicationInactiveDays	= appConfig.GetProgramVariable("SecurityPasswordInactivityDays");
								int					appMaxInactiveDays			= Convert.ToInt32(dbApplicationInactiveDays);

								if (appMaxInactiveDays < maxInactiveDays)
									maxInactiveDays	= appMaxInactiveDays;
							}
							catch{}

							TimeSpan			lastLogon				= DateTime.Now - logonDate;			

							// TimeSpan.Days counts whole days. With a limit of 90, an age of 90
							// days and 23 hours passes and 91 days expires; a limit of 0 or less
							// turns the check off.
							if ((maxPasswordAge > 0) && (passwordAge.Days > maxPasswordAge))
							{									//check if password needs to be changed due to age
								currentTask					= "Successful login but Password Expired, updating log";
								Audit.InsertAccessHistory(ref conn, ref trans, 
									"Successful Login, Password Expired", true, userName, "", Audit.AccessTypes.SystemUser, 
									userId, sourceCode);

								ProcessLoginAttempt(true, sourceCode, ref conn, ref trans);

								if (MessageNumber == 0)
								{
									// The login is still accepted so the user can change the
									// password. The new logon date is stored on the shared
									// transaction, and IsPasswordExpired tells the caller to ask
									// for the change.
									logonDate			= DateTime.Now;
									SetLogonDt(logonDate, userId, ref conn, ref trans);	
									isLoggedIn			= true;
									isPasswordExpired	= true;
									messageNumber		= 10002;
									messageText			= "Your password has expired and must be changed.";
									messageCode			= "Business.Security.User.Login.SuccessfulLoginPasswordExpired";
									messageParams.Clear();
								}
								else
									return;

							}
							//Check if removed
							else
							if (RemovedFlag)
							{									//has the last logon date has been reached?
								// A removed account is checked only after the password matched and
								// was not expired. The audit row carries success true, yet the
								// attempt is counted as a failure and isLoggedIn is not set.
								currentTask					= "Successful login but max inactivity days reached, updating log";
								Audit.InsertAccessHistory(ref conn, ref trans, 
									string.Format("INACTIVE REMOVED, Login attempted on removed account"), true, userName, "", Audit.AccessTypes.SystemUser, 
									userId, sourceCode);
								ProcessLoginAttempt(false, sourceCode, ref conn, ref trans);

								if (MessageNumber == 0)
								{
									messageNumber		= 10004;
									messageText			= string.Format("Your account has been removed because you haven't logged on in more than {0} days.", 
										maxInactiveDays);
									messageCode			= "Business.Security.User.Login.SuccessfulLoginMaxInactivityReached";
									messageParams.Clear();
									// The day count is added as a message parameter as well as in
									// the text, so a caller can format its own message with the
									// number.
									messageParams.Add("#m#MaxInactivityDays#m#", maxInactiveDays);
								}
								else
									return;
							}

							//Check for any password reset.
							else
							if (passwordResetFl)
							{
								// A MinValue logonDate means the user has never logged on, which
								// selects message 10006. Unlike the other accepted paths, this one
								// does not call SetLogonDt, so the stored logon date stays empty
								// and the next login with the reset flag still set takes this
								// branch again.
								if(logonDate == DateTime.MinValue)
								{
									currentTask			= "Successful first time login, updating log";
									Audit.InsertAccessHistory(ref conn, ref trans, 
										string.Format("Login successful, first time, forcing change password."), 
										true, userName, "", Audit.AccessTypes.SystemUser, 
										userId, sourceCode);
									ProcessLoginAttempt(true, sourceCode, ref conn, ref trans);

									if (MessageNumber == 0)
									{
										isLoggedIn			= true;
										messageNumber		= 10006;
										messageText			= 
											string.Format("Since this is your first time logging in, you must change your password.");
										messageCode			= "Business.Security.User.Login.SuccessfulLoginFirstTime";
										messageParams.Clear();
					
									}
									else
										return;
								}
								else
								{
									// A reset flag on a user who has logged on before selects
									// message 10005. The logon date is stored before the caller is
									// asked for a new password.
									currentTask			= "Successful login but user password has been previously reset, updating log";
									Audit.InsertAccessHistory(ref conn, ref trans, 
										string.Format("Login successful, password reset, forcing change password."), 
										true, userName, "", Audit.AccessTypes.SystemUser, 
										userId, sourceCode);
									ProcessLoginAttempt(true, sourceCode, ref conn, ref trans);

									if (MessageNumber == 0)
									{
										logonDate			= DateTime.Now;
										SetLogonDt(logonDate, userId, ref conn, ref trans);	
										isLoggedIn			= true;
										messageNumber		= 10005;
										messageText			= 
											string.Format("Your password has been reset, you must change your password.");
										messageCode			= "Business.Security.User.Login.SuccessfulLoginPasswordReset";
										messageParams.Clear();
					
									}
									else
										return;
								}
							}

							else
							{									//password does not need to be changed
										
								// Normal accepted login. The failed count is reset to zero, the
								// logon date is stored, and every message field is cleared, so
								// messageNumber 0 signals success.
								currentTask					= "Successful login, updating logs";
								Audit.InsertAccessHistory(ref conn, ref trans, 
									"Successful Login", true, userName, "", Audit.AccessTypes.SystemUser, 
									userId, sourceCode);
								ProcessLoginAttempt(true, sourceCode, ref conn, ref trans);

								if (MessageNumber == 0)
								{
									logonDate			= DateTime.Now;
									SetLogonDt(logonDate, userId, ref conn, ref trans);
									isLoggedIn			= true;
									
									messageNumber		= 0;
									messageText			= "";
									messageCode			= "";
									messageParams.Clear();
								}
								else
									return;
							}
						}
					}
				}
				// Reached only when no branch returned early, which lets the finally block
				// finalize the transaction with true.
				tranIsGood			= true;
			}
			catch(VaultException exc)
			{ 
				tranIsGood				= false;
				// The user name is passed to Handle and to the wrapper here, unlike most methods
				// in this class, which pass an empty string.
				exc.Handle(exc, userName);
				throw exc;
			}
			catch(Exception exc)
			{
				tranIsGood				= false;
				throw new VaultException(exc, userName, currentTask, true, false); 
			}
			finally
			{ 
				// trans and conn stay null when no call opened them, and then nothing is
				// finalized.
				if (trans != null)
				{
					sqlAccessor.FinalizeTransaction(ref trans, tranIsGood);
				}
				if (conn != null)
				{
					sqlAccessor.FinalizeConnection(ref conn); 
				}
				trans					= null;
				conn					= null;
				sqlAccessor				= null;
			} 
		}


		/// <summary>Method to set the fields of the object based on a data row from a data view</summary> 
		public virtual void SetValues(DataRowView row)
		{ 
			string						currentTask		= "";

			try
			{
				// Clears the message fields as well as copying columns. This is what erases the
				// 100 that IsValidUserId left during a name lookup in Load().
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Getting the userId from the DataRow";
				// Each column is read by name through SqlAccessor helpers, so the column order in
				// the row does not matter.
				userId							= SqlAccessor.GetIntValue(row, USERIDFIELD);

				currentTask						= "Getting the logonUser from the DataRow";
				logonUser						= SqlAccessor.GetStringValue(row, LOGONUSERFIELD);

				currentTask						= "Getting the lastName from the DataRow";
				lastName						= SqlAccessor.GetStringValue(row, LASTNAMEFIELD);

				currentTask						= "Getting the firstName from the DataRow";
				firstName						= SqlAccessor.GetStringValue(row, FIRSTNAMEFIELD);

				currentTask						= "Getting the password from the DataRow";
				password						= SqlAccessor.GetStringValue(row, PASSWORDFIELD);

				currentTask						= "Getting the logonDate from the DataRow";
				logonDate						= SqlAccessor.GetDateTimeValue(row, LOGONDTFIELD);

				currentTask						= "Getting the bulletinDate from the DataRow";
				bulletinDate					= SqlAccessor.GetDateTimeValue(row, BULLETINDTFIELD);

				currentTask						= "Getting the suspendedFlag from the DataRow";
				suspendedFlag					= SqlAccessor.GetBoolValue(row, SUSPENDEDFLFIELD);

				currentTask						= "Getting the failedLogins from the DataRow";
				failedLogins					= SqlAccessor.GetIntValue(row, FAILEDLOGONSFIELD);

				currentTask						= "Getting the ipAddress from the DataRow";
				// The text of IPAddress.None is passed as the fallback to GetStringValue. If
				// parsing throws, the exception is swallowed and ipAddress keeps its previous
				// value, which is IPAddress.None on a fresh object.
				try
				{
					ipAddress					= 
						IPAddress.Parse(SqlAccessor.GetStringValue(row, IPFIELD, IPAddress.None.ToString()));
				}
				catch {}

				currentTask						= "Getting the clientUserId from the DataRow";
				clientUserId					= SqlAccessor.GetStringValue(row, CLIENTUSERIDFIELD);

				currentTask						= "Getting the clientPassword from the DataRow";
				clientPassword					= SqlAccessor.GetStringValue(row, CLIENTPASSWORDFIELD);

				currentTask						= "Getting the obvifenMfUserId from the DataRow";
				obvifenMfUserId					= SqlAccessor.GetStringValue(row, MARITZMFUSERIDFIELD);

				currentTask						= "Getting the obvifenMfPassword from the DataRow";
				obvifenMfPassword				= SqlAccessor.GetStringValue(row, MARITZMFPASSWORDFIELD);

				currentTask						= "Getting the limitedAccessStartDate from the DataRow";
				limitedAccessStartDate			= SqlAccessor.GetDateTimeValue(row, LIMITEDACCESSSTARTDATE);

				currentTask						= "Getting the limitedAccessEndDate from the DataRow";
				limitedAccessEndDate			= SqlAccessor.GetDateTimeValue(row, LIMITEDACCESSENDDATE);

				currentTask						= "Getting the passwordEffectiveStartDate from the DataRow";
				passwordEffectiveStartDate		= SqlAccessor.GetDateTimeValue(row, PASSWORDEFFECTIVESTARTDATE);

				currentTask						= "Getting the removedFl from the DataRow";
				removedFl						= SqlAccessor.GetBoolValue(row, REMOVEDFL);

				currentTask						= "Getting the passwordResetFl from the DataRow";
				passwordResetFl					= SqlAccessor.GetBoolValue(row, PASSWORDRESETFL);

			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}


		/// <summary>Method to set the fields of the object based on a SqlDataReader</summary> 
		public virtual void SetValues(SqlDataReader reader)
		{ 
			string						currentTask		= "";

			try
			{
				// Same field mapping as the DataRowView overload; a column added to one overload
				// has to be added to the other to keep both load paths alike.
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Getting the userId from the SqlDataReader";
				userId							= SqlAccessor.GetIntValue(reader, USERIDFIELD);

				currentTask						= "Getting the logonUser from the SqlDataReader";
				logonUser						= SqlAccessor.GetStringValue(reader, LOGONUSERFIELD);

				currentTask						= "Getting the lastName from the SqlDataReader";
				lastName						= SqlAccessor.GetStringValue(reader, LASTNAMEFIELD);

				currentTask						= "Getting the firstName from the SqlDataReader";
				firstName						= SqlAccessor.GetStringValue(reader, FIRSTNAMEFIELD);

				currentTask						= "Getting the password from the SqlDataReader";
				password						= SqlAccessor.GetStringValue(reader, PASSWORDFIELD);

				currentTask						= "Getting the logonDate from the SqlDataReader";
				logonDate						= SqlAccessor.GetDateTimeValue(reader, LOGONDTFIELD);

				currentTask						= "Getting the bulletinDate from the SqlDataReader";
				bulletinDate					= SqlAccessor.GetDateTimeValue(reader, BULLETINDTFIELD);

				currentTask						= "Getting the suspendedFlag from the SqlDataReader";
				suspendedFlag					= SqlAccessor.GetBoolValue(reader, SUSPENDEDFLFIELD);
				
				currentTask						= "Getting the failedLogins from the SqlDataReader";
				failedLogins					= SqlAccessor.GetIntValue(reader, FAILEDLOGONSFIELD);

				currentTask						= "Getting the ipAddress from the SqlDataReader";
				// Same fallback and swallowed parse failure as in the DataRowView overload.
				try
				{
					ipAddress					= 
						IPAddress.Parse(SqlAccessor.GetStringValue(reader, IPFIELD, IPAddress.None.ToString()));
				}
				catch {}

				currentTask						= "Getting the clientUserId from the SqlDataReader";
				clientUserId					= SqlAccessor.GetStringValue(reader, CLIENTUSERIDFIELD);

				currentTask						= "Getting the clientPassword from the SqlDataReader";
				clientPassword					= SqlAccessor.GetStringValue(reader, CLIENTPASSWORDFIELD);

				currentTask						= "Getting the obvifenMfUserId from the SqlDataReader";
				obvifenMfUserId					= SqlAccessor.GetStringValue(reader, MARITZMFUSERIDFIELD);

				currentTask						= "Getting the obvifenMfPassword from the SqlDataReader";
				obvifenMfPassword				= SqlAccessor.GetStringValue(reader, MARITZMFPASSWORDFIELD);

				currentTask						= "Getting the limitedAccessStartDate from the SqlDataReader";
				limitedAccessStartDate			= SqlAccessor.GetDateTimeValue(reader, LIMITEDACCESSSTARTDATE);

				currentTask						= "Getting the limitedAccessEndDate from the SqlDataReader";
				limitedAccessEndDate			= SqlAccessor.GetDateTimeValue(reader, LIMITEDACCESSENDDATE);

				currentTask						= "Getting the passwordEffectiveStartDAte from the SqlDataReader";
				passwordEffectiveStartDate		= SqlAccessor.GetDateTimeValue(reader, PASSWORDEFFECTIVESTARTDATE);

				currentTask						= "Getting the removedFl from the SqlDataReader";
				removedFl						= SqlAccessor.GetBoolValue(reader, REMOVEDFL);

				currentTask						= "Getting the passwordResetFl from the SqlDataReader";
				passwordResetFl					= SqlAccessor.GetBoolValue(reader, PASSWORDRESETFL);

			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		/// <summary>Universal save method insulates client from determining whether to save the entity via the new or existing method</summary> 
		public virtual void Save()
		{ 
			string				currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				// Loaded is just userId != 0, so an object whose id was set by hand is updated
				// rather than inserted. After SaveNew assigns the new id, a second Save updates
				// the same row.
				if (Loaded)
				{
					currentTask					= "Saving existing User";
					SaveExisting();
				}
				else
				{
					currentTask					= "Saving new User";
					SaveNew();
				}
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 


		/// <summary>
		/// Saves the user and the associated objects selected by the mask on one connection and
		/// transaction. If either step leaves a non-zero message, the method returns early with
		/// tranIsGood false, and the finally block finalizes the transaction with false.
		/// </summary>
		public virtual void Save(uint saveAssociatedObjects)
		{
			string currentTask		= "";
			SqlAccessor sqlAccessor = null;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool tranIsGood = false;
			try
			{
				messageNumber	= 0;
				messageText		= "";
				messageCode		= "";
				messageParams.Clear();

				currentTask		= "Saving the User.";
				sqlAccessor		= new SqlAccessor(ConnectionStringKey);

				// For a new user this assigns userId before SaveAssociatedObjects runs, and
				// SaveRoles needs that id to tag each new association.
				Save(ref conn, ref trans);

				if (messageNumber != 0)
					return;

				SaveAssociatedObjects(ref conn, ref trans, saveAssociatedObjects);

				if (messageNumber != 0)
					return;
					
				messageNumber	= 0;

				tranIsGood		= true;
			}
			catch(VaultException exc)
			{ 
				tranIsGood		= false;
				exc.Handle(exc, "");
				throw exc;
			}
			catch(Exception exc)
			{ 
				tranIsGood		= false;
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally 
			{ 				
				if (trans != null)
				{
					sqlAccessor.FinalizeTransaction(ref trans, tranIsGood);
				}
				if (conn != null)
				{
					sqlAccessor.FinalizeConnection(ref conn); 
				}
				trans					= null;
				conn					= null;
				sqlAccessor				= null;
			}
		}


		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string				currentTask		= "";

			try
			{
				messageNumber			= 0;
				messageText				= "";
				messageCode				= "";
				messageParams.Clear();

				if (Loaded)
				{
					currentTask			= "Saving existing User in a transaction";
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					currentTask			= "Saving new User in a transaction";
					SaveNew(ref conn, ref trans);
				}
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		public virtual void SaveRoles()
		{
			string				currentTask		= "";
			SqlAccessor			sqlAccessor		= null;
			SqlConnection		conn			= null;
			SqlTransaction		trans			= null;
			// Starts true here, the opposite of Save(uint) and Login. It is cleared only when
			// SaveRoles(ref ...) leaves a message or an exception is caught.
			bool				tranIsGood		= true;

			try
			{
				messageNumber			= 0;
				messageText				= "";
				messageCode				= "";
				messageParams.Clear();

				sqlAccessor				= new SqlAccessor(ConnectionStringKey);

				currentTask				= "Saving user roles.";

				SaveRoles(ref conn, ref trans);

				if (messageNumber != 0)
					tranIsGood		= false;
			}
			catch(VaultException exc)
			{ 
				tranIsGood		= false;
				exc.Handle(exc, "");
				throw exc;
			}
			catch(Exception exc)
			{ 
				tranIsGood		= false;
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				if (trans != null)
				{
					sqlAccessor.FinalizeTransaction(ref trans, tranIsGood);
				}
				if (conn != null)
				{
					sqlAccessor.FinalizeConnection(ref conn); 
				}
				trans					= null;
				conn					= null;
				sqlAccessor				= null;
			}
		}

		public virtual void SetPassword(string password, string confirm)
		{
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				// Changes only the in-memory fields; nothing reaches the database until Save runs.
				// A null password throws on Equals and comes back as a VaultException instead of
				// message 100.
				currentTask						= "Validating password";

				if (!password.Equals(""))
				{		
					// Equals is ordinal and case-sensitive, so Abc and abc are reported as not
					// matching.
					if (password.Equals(confirm))
					{
						currentTask				= "Setting password field";

						this.password			= password;
						// Restarting the password age here is what lets the password pass Login's
						// expiry check once the new value is saved.
						passwordEffectiveStartDate = DateTime.Now;
						messageText				= "New Password Created Successfully";
						messageCode				= "Business.Security.User.SetPassword.PasswordCreateSuccessful";
						messageNumber			= 0;
					}
					else
					{
						messageNumber			= 100;
						messageText				= "Passwords do not match.";
						messageCode				= "Business.Security.User.SetPassword.PasswordDoNotMatch";
					}
				}
				else
				{
					messageNumber				= 100;
					messageText					= "You must supply a new password.";
					messageCode					= "Business.Security.User.SetPassword.PasswordNotValid";
				}
			}
			catch(Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 

		public virtual void SetPassword(string newPassword, string confirm, string oldPassword)
		{
			string						currentTask		= "";

			try
			{
				messageNumber					= 0;
				messageText						= "";
				messageCode						= "";
				messageParams.Clear();

				currentTask						= "Validating password";

				// The stored password must equal oldPassword before confirm is compared. A wrong
				// old password reports that failure even when the new password and confirm also
				// differ.
				if (password.Equals(oldPassword))
				{
					if (newPassword.Equals(confirm))
					{
						currentTask			= "Setting field value";
						messageText			= "New Password Created Successfully";
						messageCode			= "Business.Security.User.SetPassword.PasswordCreateSuccessful";
						messageNumber		= 0;

						// Like the two-argument overload, this updates memory only and restarts
						// the password age.
						password			= newPassword;
						passwordEffectiveStartDate = DateTime.Now;

					}
					else
					{
						messageText			= "Passwords do not match";
						messageCode			= "Business.Security.User.SetPassword.PasswordDoNotMatch";
						messageNumber		= 100;
					}
				}
				else
				{
					messageText				= "You must supply the correct previous password";
					messageCode				= "Business.Security.User.SetPassword.PreviousPasswordNotValid";
					messageNumber			= 100;
				}
			}
			catch(Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 



		/// <summary>
		/// Fetches the user's password history through a stored procedure into a table named
		/// PasswordHistory. It compares the first depthToCheck rows with the candidate by exact
		/// string equality. With five rows and depthToCheck 3, rows 0 to 2 are checked, and a
		/// depthToCheck of 0 or less returns false without comparing. Which rows count as recent
		/// depends on the order the procedure returns them in.
		/// </summary>
		public virtual bool IsPasswordUsedRecently(string password, int depthToCheck)
		{
			SqlAccessor				sqlAccessor		= null;					
			ArrayList				parameters		= null;				
			string					currentTask		= "";
			bool					result			= false;

			try
			{
				sqlAccessor			= new SqlAccessor(ConnectionStringKey);

				parameters			= new ArrayList();
				BuildParametersGetUserPasswordHistoryListByUser(ref parameters, userId);
				System.Data.DataSet dataSet				= sqlAccessor.RunSPReturnData(SP_GETUSERPASSWORDHISTORYLISTBYUSER, ref parameters, "PasswordHistory");

				// A missing data set or table is reported as message 10001 with a false result, so
				// callers check messageNumber to tell "no match" apart from "no history".
				if ((dataSet != null) 
					&& (dataSet.Tables.Count > 0) 
					&& (dataSet.Tables.Contains("PasswordHistory")))
				{
					DataTable dataTable = dataSet.Tables["PasswordHistory"];

					//Start searching at depth of 0-number of entries returned in loop.
					for(int i = 0; ((i < dataTable.Rows.Count) && (i < depthToCheck)) ; i++)
					{
						// The loop keeps going after a match, and result only ever moves from
						// false to true.
						if (dataTable.Rows[i]["PasswordValue"].ToString() == password)
							result		= true;
					}

					messageNumber = 0;
				}
				else 
				{
					messageNumber = 10001;

					messageCode = "Business.Security.User.IsPasswordUsedRecently.UnableToRetreivePasswordHistory";
					messageText = "Unable to retreive password history.";
				}

				return result;
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				sqlAccessor			= null;				
				parameters			= null;
			} 
		}

		protected virtual void BuildParametersGetUserPasswordHistoryListByUser(ref ArrayList parameters, int UserId)
		{
			string				currentTask		= "";

			try
			{
				currentTask					= "Adding parameters for password history retreival";

				parameters.Add(new SqlAccessor.Parameter("@UserID",			SqlAccessor.DataTypes.Int,    
					SqlAccessor.ParamDirections.Input,  
					userId, SqlAccessor.NumericSize.Int));
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		/// <summary>
		/// Passes the same value as both password and confirmation, so only an empty value can
		/// fail. On success passwordResetFl is raised, which makes the next Login accept the
		/// password but demand a change: 10005, or 10006 for a user who has never logged on. The
		/// message code is replaced with the contact-center code while the text from SetPassword
		/// stays, and nothing is persisted until Save.
		/// </summary>
		public virtual void ResetPassword(string resetPassword)
		{
			string						currentTask		= "Resetting password";

			try
			{
				SetPassword(resetPassword, resetPassword);
				if (messageNumber == 0)
				{
					passwordResetFl	= true;
					messageCode		= "UI.ContactCenter.ChangePassword.ResetSuccessful";
				}
			}
			catch(Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 
		#endregion

		#region internal methods
		/// <summary>
		/// For each flag set in the mask, clears the matching collection, filters it by userId,
		/// loads it and sorts it by name. A failed load copies that collection's message under
		/// number 1000 and returns at once, so with Roles | Processes a role failure leaves the
		/// processes unloaded.
		/// </summary>
		protected virtual void LoadAssociatedObjects(uint loadAssociatedObjects)
		{
			string						currentTask		= "";

			try
			{
			//Retrieve the roles for the user
				if ((loadAssociatedObjects & AssociatedObjects.Roles) > 0)
				{
					currentTask						= "Retrieving Roles for User: " + userId.ToString();
					roles.Clear();

					roles.Filter.Add(Roles.FilterOptions.UserId, userId);
					roles.Load();

					if (roles.MessageNumber != 0)
					{
						messageNumber				= 1000;
						messageText					= roles.MessageText;
						messageCode					= roles.MessageCode;
						messageParams				= roles.MessageParams;
						return;
					}

					// Sorting runs only after a successful load, so callers enumerating roles see
					// them in ascending name order.
					roles.AddSort(Roles.SortOptions.NameAsc);
					roles.Sort();
				}

			//Retrieve the processes for the user
				if ((loadAssociatedObjects & AssociatedObjects.Processes) > 0)
				{
					currentTask						= "Retrieving Processes for User: " + userId.ToString();
					processes.Clear();

					processes.Filter.Add(Processes.FilterOptions.UserId, userId);
					processes.Load();

					if (processes.MessageNumber != 0)
					{
						messageNumber				= 1000;
						messageText					= processes.MessageText;
						messageCode					= processes.MessageCode;
						messageParams				= processes.MessageParams;
						return;
					}

					processes.AddSort(Processes.SortOptions.NameAsc);
					processes.Sort();
				}
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		/// <summary>
		/// Writes the logon date through the caller's connection and transaction, so it is kept or
		/// discarded with the rest of the login. The parameters shadow the fields of the same
		/// names, so the values passed in are what gets written.
		/// </summary>
		protected virtual void SetLogonDt(DateTime logonDate, int userId, ref SqlConnection conn, ref SqlTransaction trans)
		{
			SqlAccessor sqlAccessor = null;

			try
			{
				sqlAccessor		= new SqlAccessor(ConnectionStringKey);

				ArrayList parameters = new ArrayList();
				parameters.Add(new SqlAccessor.Parameter("@UserID",		SqlAccessor.DataTypes.Int,    
					SqlAccessor.ParamDirections.Input,  userId, 16));

				parameters.Add(new SqlAccessor.Parameter("@LogonDt",		SqlAccessor.DataTypes.DateTime,    
					SqlAccessor.ParamDirections.Input,  logonDate, 8));
					 
				sqlAccessor.RunSP(SP_SETLOGONDATENAME, ref parameters, ref conn, ref trans); 

				messageNumber	= 0;
			}
			catch (VaultException exc) 
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch(Exception exc) 
			{ 
				throw new VaultException(exc, "", "SetLogonDt", true, true); 
			}
			finally
			{ 
				sqlAccessor		= null;
			}
		}


		/// <summary>
		/// A success writes 0 as the stored failed-login count and leaves the in-memory
		/// failedLogins as it was. A failure increments failedLogins, writes the new total, and
		/// suspends the account once the total reaches the limit, all on the caller's transaction.
		/// </summary>
		protected virtual void ProcessLoginAttempt(bool success, string sourceCode, 
							ref SqlConnection conn, ref SqlTransaction trans)
		{
			SqlAccessor			sqlAccessor;
			ArrayList			parameters;
			string				currentTask = "";
			AppConfig			appConfig;
			int					maxLoginAttempts=0;

			try
			{
				sqlAccessor				= new SqlAccessor(ConnectionStringKey);
				parameters				= new ArrayList();

				if (success)
				{
					BuildParametersLoginAttempt(ref parameters, 0);
					sqlAccessor.RunSP(SP_SETFAILEDLOGINSNAME, ref parameters, ref conn, ref trans); 
				}
				else
				{
					currentTask				= "Getting AppConfig Instance";
					appConfig				= AppConfig.GetInstance();

					currentTask					= "Getting the max user failed logins for the application";

					// The program variable gives the starting limit and the config file setting
					// caps it, so the smaller value wins: a variable of 5 with a setting of 3
					// gives 3. Unlike in Login, a missing or invalid value here is not swallowed
					// and surfaces as a VaultException.
					maxLoginAttempts			= Convert.ToInt32(appConfig.GetProgramVariable("UserFailedLogonsAllowed")); 

					AppSettingsReader	appSettings				= new AppSettingsReader();
					int					maxDBLoginAttempts		= (int)appSettings.GetValue("PCIConfiguration.MaximumFailedLoginAttempts", 
						Type.GetType("System.Int32"));

					if (maxLoginAttempts > maxDBLoginAttempts)
						maxLoginAttempts		= maxDBLoginAttempts;


					// The pre-increment changes the field before the parameter is built, so the
					// stored count and the field agree. For example, with a limit of 3 and
					// failedLogins 2, this writes 3, and 3 >= 3 locks the account.
					BuildParametersLoginAttempt(ref parameters, ++failedLogins);
					currentTask				= "Running stored proc " + SP_SETFAILEDLOGINSNAME;
					sqlAccessor.RunSP(SP_SETFAILEDLOGINSNAME, ref parameters, ref conn, ref trans); 

					// A count already at or above the limit locks again on each further failure,
					// adding another suspension audit row each time.
					if (failedLogins >= maxLoginAttempts)
						LockAccount(sourceCode, ref conn, ref trans);
				}
				messageNumber		= 0;

			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				sqlAccessor			= null;
				parameters			= null;
			} 
		}


		/// <summary>
		/// The parameter names must match what SetUserFailedLogins takes. loginAttempts is the new
		/// total, not an amount to add.
		/// </summary>
		protected virtual void BuildParametersLoginAttempt(ref ArrayList parameters, int loginAttempts)
		{
			string					currentTask = "";

			try
			{
				currentTask				= "Adding parameters for a login attempt";
				parameters.Add(new SqlAccessor.Parameter("@LoginCount",	SqlAccessor.DataTypes.Int,    
					SqlAccessor.ParamDirections.Input,  loginAttempts, SqlAccessor.NumericSize.Int));
				parameters.Add(new SqlAccessor.Parameter("@UserID",		SqlAccessor.DataTypes.Int,    
					SqlAccessor.ParamDirections.Input,  userId, SqlAccessor.NumericSize.Int));
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}


		protected virtual void BuildParametersLockAccount(ref ArrayList parameters)
		{
			string					currentTask = "";

			try
			{
				currentTask				= "Adding parameters for an account lock";
				parameters.Add(new SqlAccessor.Parameter("@Suspend",   SqlAccessor.DataTypes.Flag,    
					SqlAccessor.ParamDirections.Input,  1, SqlAccessor.NumericSize.Flag));
				parameters.Add(new SqlAccessor.Parameter("@UserID",		SqlAccessor.DataTypes.Int,    
					SqlAccessor.ParamDirections.Input,  userId, SqlAccessor.NumericSize.Int));
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}

		}


		/// <summary>
		/// Suspends the user and writes the audit row on its own connection and transaction rather
		/// than a caller's, and finalizes them in the finally block. The in-memory suspendedFlag is
		/// not changed.
		/// </summary>
		protected virtual void LockAccount(string sourceCode)
		{
			ArrayList				parameters		= null;
			SqlAccessor				sqlAccessor		= null;
			string					currentTask		= "";
			bool					tranIsGood		= true;
			SqlConnection			conn			= null;
			SqlTransaction			trans			= null;

			try
			{
				parameters						= new ArrayList();

				sqlAccessor						= new SqlAccessor(ConnectionStringKey);

				currentTask						= "Building parameters";
				BuildParametersLockAccount(ref parameters);

				currentTask						= "Running SuspendUser stored procedure for user: " + userId.ToString();
				sqlAccessor.RunSP(SP_SUSPENDUSERNAME, ref parameters, ref conn, ref trans);

				Audit.InsertAccessHistory(ref conn, ref trans, 
					"User was suspended", false, "", "", Audit.AccessTypes.SystemUser, 
					userId, sourceCode);

				messageNumber					= 0;
			}
			catch(VaultException exc)
			{ 
				tranIsGood						= false;
				throw exc;
			}
			catch(Exception exc)
			{ 
				tranIsGood						= false;
				throw new VaultException(exc, logonUser, currentTask, true, false); 
			}
			finally
			{
				sqlAccessor.FinalizeTransaction(ref trans, tranIsGood);

				if(conn.State == System.Data.ConnectionState.Open)
				{
					conn.Close();
				}
				trans							= null;
				conn							= null;
				sqlAccessor						= null;
				parameters						= null;
			}
		}


		/// <summary>
		/// Suspends the user on the caller's connection and transaction, so the suspension and its
		/// audit row are kept or discarded together with the failed-login update that triggered it.
		/// This method does not finalize conn or trans; that is left to the caller.
		/// </summary>
		protected virtual void LockAccount(string sourceCode, ref SqlConnection conn, ref SqlTransaction trans)
		{
			ArrayList				parameters		= null;
			SqlAccessor				sqlAccessor		= null;
			string					currentTask		= "";

			try
			{
				parameters						= new ArrayList();

				sqlAccessor						= new SqlAccessor(ConnectionStringKey);

				currentTask						= "Building parameters";
				BuildParametersLockAccount(ref parameters);

				currentTask						= "Running SuspendUser stored procedure for user: " + userId.ToString();
				sqlAccessor.RunSP(SP_SUSPENDUSERNAME, ref parameters, ref conn, ref trans);

				currentTask						= "Inserting access history for LockAccount, user: " + userId.ToString();
				Audit.InsertAccessHistory(ref conn, ref trans, 
					"User was suspended", false, "", "", Audit.AccessTypes.SystemUser, 
					userId, sourceCode);

				messageNumber					= 0;
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, logonUser);
				throw exc;
			}
			catch(Exception exc)
			{ 
				throw new VaultException(exc, logonUser, currentTask, true, false); 
			}
			finally
			{
				parameters						= null;
				sqlAccessor						= null;
			}
		}
		#endregion

		#region Save, SaveExisting, & SaveNew Methods
		/// <summary>
		/// Runs the field checks in a fixed order and stops at the first failure, so only that
		/// failure's message is set. For example, an empty logon name together with an empty
		/// password reports only the logon name.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string					currentTask		= "";

			try
			{
				// The validators trim and null-replace their fields in place, so a passing check
				// also changes what gets saved.
				if(!IsValidLogonUser())
					return false;
				if (!IsValidPassword())
					return false;
				if (!IsValidLastName())
					return false;
				if (!IsValidFirstName())
					return false;
			
				return true;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		/// <summary>
		/// A new user needs only the field checks, since its id comes back from the insert.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string					currentTask		= "";

			try
			{
				currentTask				= "Validating User object for save";
				return IsValidForSave();
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		protected virtual bool IsValidForSaveExisting()
		{
			string					currentTask		= "";

			try
			{
				currentTask				= "Validating User object for save";
				
				if (!IsValidForSave())
					return false;
				// The id check runs last, so a field error is reported in preference to a zero id.
				if (!IsValidUserId())
					
					return false;
			
				return true;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		/// <summary>
		/// Replaces null with an empty string and trims the stored value before measuring it. The
		/// limit of 24 is the same length that the save and load parameters use.
		/// </summary>
		protected virtual bool IsValidLogonUser()
		{
			string				currentTask		= "";

			try
			{
				currentTask				= "Checking logonUser";
				
				if(logonUser == null)
				{
					logonUser = "";
				}
				logonUser = logonUser.Trim();
				if (logonUser.Length == 0)
				{
					messageNumber				= 100;
					messageText					= "logonUser not specified.";
					messageCode					= "Business.Security.User.IsValidLogonUser.LogonUserNotSpecified";
					return false;
				}
				else if (!SqlAccessor.IsValidVarChar(logonUser, 24))
				{
					messageNumber				= 100;
					messageText					= "logonUser is too long.";
					messageCode					= "Business.Security.User.IsValidLogonUser.LogonUserTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		protected virtual bool IsValidLastName()
		{
			string				currentTask		= "";

			try
			{
				currentTask				= "Checking lastName";
				
				if(lastName == null)
				{
					lastName = "";
				}
				lastName = lastName.Trim();
				if (lastName.Length == 0)
				{
					messageNumber				= 100;
					messageText					= "lastName not specified.";
					messageCode					= "Business.Security.User.IsValidLastName.LastNameNotSpecified";
					return false;
				}
				else if (!SqlAccessor.IsValidVarChar(lastName, 25))
				{
					messageNumber				= 100;
					messageText					= "lastName is too long.";
					messageCode					= "Business.Security.User.IsValidLastName.LastNameTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		protected virtual bool IsValidFirstName()
		{
			string				currentTask		= "";

			try
			{
				currentTask				= "Checking firstName";
				
				if(firstName == null)
				{
					firstName = "";
				}
				firstName = firstName.Trim();
				if (firstName.Length == 0)
				{
					messageNumber				= 100;
					messageText					= "firstName not specified.";
					messageCode					= "Business.Security.User.IsValidFirstName.FirstNameNotSpecified";
					return false;
				}
				else if (!SqlAccessor.IsValidVarChar(firstName, 15))
				{
					messageNumber				= 100;
					messageText					= "firstName is too long.";
					messageCode					= "Business.Security.User.IsValidFirstName.FirstNameTooLong";
					return false;
				}
				return true;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		/// <summary>
		/// Trims the stored password, so leading or trailing spaces are removed before saving, and
		/// Login later compares against the trimmed value.
		/// </summary>
		protected virtual bool IsValidPassword()
		{
			string				currentTask		= "";

			try
			{
				currentTask				= "Checking password";
				
				if(password == null)
				{
					password = "";
				}
				password = password.Trim();
				if (password.Length == 0)
				{
					messageNumber				= 100;
					messageText					= "password not specified.";
					messageCode					= "Business.Security.User.IsValidPassword.PasswordNotSpecified";
					return false;
				}
				else if (!SqlAccessor.IsValidVarChar(password, 255))
				{
					messageNumber				= 100;
					messageText					= "password is too long.";
					messageCode					= "Business.Security.User.IsValidPassword.PasswordTooLong";
					return false;
				}
				return true;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}


		/// <summary>
		/// Only zero is rejected; any other value, including a negative one, passes.
		/// </summary>
		protected virtual bool IsValidUserId()
		{
			string					currentTask		= "";

			try
			{
				currentTask				= "Checking UserId";
				if (userId.Equals(0))
				{
					messageNumber				= 100;
					messageText					= "Please populate the User Id.";
					messageCode					= "Business.Security.User.IsValidUserId.UserIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}

		/// <summary>Adds the parameters shared by the insert and update stored procedures.</summary> 
		protected virtual void BuildParametersSave(ref ArrayList parameters)
		{
			string				currentTask		= "";

			try
			{
				// Parameters are added in a fixed order and shared by insert and update, with
				// SaveExisting putting @UserID in front of them. The string lengths match the
				// validators: 24, 25, 15 and 255.
				parameters.Add(new SqlAccessor.Parameter("@LogonUser",		SqlAccessor.DataTypes.VarChar,    
					SqlAccessor.ParamDirections.Input,  
					logonUser, 24));

				parameters.Add(new SqlAccessor.Parameter("@LastName",		SqlAccessor.DataTypes.VarChar,    
					SqlAccessor.ParamDirections.Input,  
					lastName, 25));

				parameters.Add(new SqlAccessor.Parameter("@FirstName",		SqlAccessor.DataTypes.VarChar,    
					SqlAccessor.ParamDirections.Input,  
					firstName, 15));

				parameters.Add(new SqlAccessor.Parameter("@Password",		SqlAccessor.DataTypes.VarChar,    
					SqlAccessor.ParamDirections.Input,  
					password, 255));

				// MinValue stands for "no date" and is sent as DBNull; the same rule applies to
				// the bulletin and limited-access dates below.
				if (logonDate != DateTime.MinValue)
				{
					parameters.Add(new SqlAccessor.Parameter("@LogonDt",		SqlAccessor.DataTypes.SmallDateTime,    
						SqlAccessor.ParamDirections.Input,  
						logonDate, SqlAccessor.NumericSize.SmallDateTime));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@LogonDt",		SqlAccessor.DataTypes.SmallDateTime,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, SqlAccessor.NumericSize.SmallDateTime));
				}
				
				if (bulletinDate != DateTime.MinValue)
				{
					parameters.Add(new SqlAccessor.Parameter("@BulletinDt",		SqlAccessor.DataTypes.SmallDateTime,    
						SqlAccessor.ParamDirections.Input,  
						bulletinDate, SqlAccessor.NumericSize.SmallDateTime));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@BulletinDt",		SqlAccessor.DataTypes.SmallDateTime,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, SqlAccessor.NumericSize.SmallDateTime));
				}
				
				parameters.Add(new SqlAccessor.Parameter("@SuspendedFl",   SqlAccessor.DataTypes.Flag,    
					SqlAccessor.ParamDirections.Input,  
					suspendedFlag, SqlAccessor.NumericSize.Flag));

				parameters.Add(new SqlAccessor.Parameter("@FailedLogons",		SqlAccessor.DataTypes.Int,    
					SqlAccessor.ParamDirections.Input,  
					failedLogins, SqlAccessor.NumericSize.TinyInt));

				// IPAddress.None means no address is known and is stored as DBNull. Any other
				// address is sent as its text in a 24-character parameter.
				if (!ipAddress.Equals(IPAddress.None))
				{
					parameters.Add(new SqlAccessor.Parameter("@IP",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						ipAddress.ToString(), 24));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@IP",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, 24));
				}

				// An empty string is sent as DBNull for this field and the three string fields
				// after it.
				if (clientUserId.Length > 0)
				{
					parameters.Add(new SqlAccessor.Parameter("@ClientUserID",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						clientUserId, 10));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ClientUserID",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, 10));
				}
				if (clientPassword.Length > 0)
				{
					parameters.Add(new SqlAccessor.Parameter("@ClientPassword",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						clientPassword, 255));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ClientPassword",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, 255));
				}

				if (obvifenMfUserId.Length > 0)
				{
					parameters.Add(new SqlAccessor.Parameter("@ObvifenMFUserID",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						obvifenMfUserId, 10));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ObvifenMFUserID",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, 10));
				}
				if (obvifenMfPassword.Length > 0)
				{
					parameters.Add(new SqlAccessor.Parameter("@ObvifenMFPassword",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						obvifenMfPassword, 255));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@ObvifenMFPassword",		SqlAccessor.DataTypes.VarChar,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, 255));
				}

				//Optional fields
				if (limitedAccessStartDate != DateTime.MinValue)
				{
					parameters.Add(new SqlAccessor.Parameter("@LimitedAccessStartDate",		SqlAccessor.DataTypes.DateTime,    
						SqlAccessor.ParamDirections.Input,  
						limitedAccessStartDate, SqlAccessor.NumericSize.SmallDateTime));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@LimitedAccessStartDate",		SqlAccessor.DataTypes.DateTime,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, SqlAccessor.NumericSize.SmallDateTime));
				}

				if (limitedAccessEndDate != DateTime.MinValue)
				{
					parameters.Add(new SqlAccessor.Parameter("@LimitedAccessEndDate",		SqlAccessor.DataTypes.DateTime,    
						SqlAccessor.ParamDirections.Input,  
						limitedAccessEndDate, SqlAccessor.NumericSize.SmallDateTime));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@LimitedAccessEndDate",		SqlAccessor.DataTypes.DateTime,    
						SqlAccessor.ParamDirections.Input,  
						DBNull.Value, SqlAccessor.NumericSize.SmallDateTime));
				}


				//Non-Optional
				parameters.Add(new SqlAccessor.Parameter("@RemovedFl",   SqlAccessor.DataTypes.Flag,    
					SqlAccessor.ParamDirections.Input,  
					removedFl, SqlAccessor.NumericSize.Flag));
					
				// Sending passwordResetFl on every save is what persists the flag that
				// ResetPassword raises.
				parameters.Add(new SqlAccessor.Parameter("@PasswordResetFl",   SqlAccessor.DataTypes.Flag,    
					SqlAccessor.ParamDirections.Input,  
					passwordResetFl, SqlAccessor.NumericSize.Flag));


			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		} 


		protected virtual void SaveNew()
		{
			string				currentTask		= "";
			SqlAccessor			sqlAccessor		= null;					
			ArrayList			parameters		= null;				

			try
			{
				if (IsValidForSaveNew()) 
				{
					currentTask			= "Creating instances of objects";
					sqlAccessor			= new SqlAccessor(ConnectionStringKey);
					parameters			= new ArrayList();

					BuildParametersSaveNew(ref parameters); 

					currentTask			= "Creating User Record"; 
					userId				= sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@UserID", ref parameters);

					// When reached through Save(), messageNumber is still 0 here, because Save
					// cleared it and the validators set it only on failure.
					if (messageNumber == 0)
					{
						messageText		= "User Record: " + userId.ToString() + " was inserted successfully.";
						messageCode		= "Business.Security.User.SaveNew.UserInsertSuccessful";
						messageParams.Add("#m#UserId#m#", userId);
					}
				}
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				parameters			= null;
				sqlAccessor			= null;
			} 
		}


		/// <summary>
		/// Same insert as SaveNew() but on the caller's connection and transaction, which lets
		/// Save(uint) follow it with role saves before anything is finalized.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string				currentTask		= "";
			SqlAccessor			sqlAccessor		= null;					
			ArrayList			parameters		= null;				

			try
			{
				sqlAccessor			= new SqlAccessor(ConnectionStringKey);

				if (IsValidForSaveNew()) 
				{
					currentTask			= "Creating instances of objects";
					parameters			= new ArrayList();

					BuildParametersSaveNew(ref parameters); 

					currentTask			= "Creating User Record within a transaction"; 
					userId				= sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@UserID", ref parameters, ref conn, ref trans);
					messageNumber		= 0;
					messageText			= "User Record: " + userId.ToString() + " was inserted successfully.";
					messageCode			= "Business.Security.User.SaveNew.UserInsertSuccessful";
					messageParams.Add("#m#UserId#m#", userId);
				}
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				parameters			= null;
				sqlAccessor			= null;
			} 
		}

	
		protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
		{
			string				currentTask		= "";

			try
			{
				BuildParametersSave(ref parameters); 
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}


		/// <summary>SaveExisting calls the appropriate SP and returns the result based on successful update or not.</summary> 
		protected virtual void SaveExisting()
		{
			string				currentTask		= "";
			SqlAccessor			sqlAccessor		= null;					
			ArrayList			parameters		= null;				

			try
			{
				sqlAccessor			= new SqlAccessor(ConnectionStringKey);

				// Requires the field checks and a non-zero userId. The update then runs through
				// RunSP without a connection or transaction argument.
				if (IsValidForSaveExisting()) 
				{
					currentTask			= "Creating instances of objects";
					parameters			= new ArrayList();

					BuildParametersSaveExisting(ref parameters); 

					currentTask			= "Updating User Record"; 
					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters); 
					messageNumber		= 0;
					messageText			= "User Record: " + userId.ToString() + " was updated successfully.";
					messageCode			= "Business.Security.User.SaveExisting.UserUpdateSuccessful";
					messageParams.Add("#m#UserId#m#", userId);
				}
			}
			catch(VaultException exc)
			{ 
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				parameters			= null;
				sqlAccessor			= null;
			} 
		}


		/// <summary>
		/// Same update as SaveExisting() but on the caller's connection and transaction, as
		/// Save(uint) needs.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string				currentTask		= "";
			SqlAccessor			sqlAccessor		= null;					
			ArrayList			parameters		= null;				

			try
			{
				sqlAccessor			= new SqlAccessor(ConnectionStringKey);

				if (IsValidForSaveExisting()) 
				{
					currentTask			= "Creating instances of objects";
					parameters			= new ArrayList();

					BuildParametersSaveExisting(ref parameters); 

					currentTask			= "Updating User Record within a transaction"; 
					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans); 
					messageNumber		= 0;
					messageText			= "User Record: " + userId.ToString() + " was updated successfully.";
					messageCode			= "Business.Security.User.SaveExisting.UserUpdateSuccessful";
					messageParams.Add("#m#UserId#m#", userId);
				}
			}
			catch(VaultException exc)
			{ 
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{ 
				parameters			= null;
				sqlAccessor			= null;
			} 
		}

		/// <summary>
		/// Reconciles the stored role associations with the in-memory roles collection. Old
		/// associations whose role is missing from roles, or is present but not selected, are
		/// deleted; selected roles without an old association are saved with this userId. For
		/// example, with A and B stored and B and C selected, A is deleted, C is inserted and B is
		/// left untouched. The first association that reports a message stops the method with 1000
		/// and that message.
		/// </summary>
		protected virtual void SaveRoles(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string			currentTask		= "";
			Roles			oldRoles		= null;
			Role			role			= null;
			try
			{
				currentTask						= "Loading old roles.";
				// The current associations are read from the database for this userId, so the
				// comparison is against stored state rather than what was loaded earlier.
				oldRoles						= Factory.CurrentFactory.CreateRoles(userId);
				oldRoles.Load();

				currentTask						= "Deleting old roles that are no longer selected.";
				foreach (Role oldRole in oldRoles)
				{
					role						= roles.FindById(oldRole.RoleId);
					if( role == null || ( !role.UserAssociation.Selected ) )
					{
						oldRole.UserAssociation.Delete(ref conn, ref trans);

						if (oldRole.UserAssociation.MessageNumber != 0)
						{
							messageNumber		= 1000;
							messageText			= oldRole.UserAssociation.MessageText;
							messageCode			= oldRole.UserAssociation.MessageCode;
							messageParams		= oldRole.UserAssociation.MessageParams;
							return;
						}
					}
				}

				currentTask						= "Saving roles that are selected.";
				foreach (Role newRole in roles)
				{
					if ((newRole.UserAssociation.Selected) 
						&& (oldRoles.FindById(newRole.RoleId) == null))
					{
						// The association is given this user's id here, because a user saved
						// through Save(uint) only received its id moments earlier.
						newRole.UserAssociation.UserId		= userId;
						newRole.UserAssociation.Save(ref conn, ref trans);

						if (newRole.UserAssociation.MessageNumber != 0)
						{
							messageNumber		= 1000;
							messageText			= newRole.UserAssociation.MessageText;
							messageCode			= newRole.UserAssociation.MessageCode;
							messageParams		= newRole.UserAssociation.MessageParams;
							return;
						}
					}
				}
				
				messageNumber					= 0;
				messageText						= "Roles updated successfully.";
				messageCode						= "Business.Security.User.SaveRoles.RolesUpdateSuccessful";
			}
			catch (VaultException e) 
			{ 
				throw e;
			}
			catch(Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
			finally
			{
				oldRoles						= null;
				role							= null;
			}
		}

		/// <summary>
		/// Only the Roles bit has an effect here; other bits in the mask do nothing.
		/// </summary>
		protected virtual void SaveAssociatedObjects(ref SqlConnection conn, ref SqlTransaction trans, 
							uint saveAssociatedObjects)
		{
			string				currentTask		= "";

			try
			{
			//Save roles that have changed
				if ((saveAssociatedObjects & AssociatedObjects.Roles) > 0)
				{
					currentTask					= "Saving roles for the user";

					SaveRoles(ref conn, ref trans);

					if (messageNumber != 0)
						return;
				}


			}
			catch (VaultException e)
			{
				e.Handle(e,"");
				throw e;
			}
			catch(Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}


		protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
		{
			string				currentTask		= "";

			try
			{
				parameters.Add(new SqlAccessor.Parameter("@UserID",		SqlAccessor.DataTypes.Int,    
					SqlAccessor.ParamDirections.Input,  
					userId, SqlAccessor.NumericSize.Int));

				BuildParametersSave(ref parameters);

			}
			catch (Exception exc)
			{ 
				throw new VaultException(exc, "", currentTask, true, false); 
			}
		}
		#endregion

		#region Properties
		/// <summary>
		/// Changing the id also changes Loaded, and with it whether Save inserts or updates and
		/// whether Load looks up by id.
		/// </summary>
		public virtual int UserId
		{
		    set
		    {
		        userId = value;
		    }
		    get
		    {
		        return userId;
		    }
		}


		/// <summary>
		/// Load() uses this name only while userId is 0.
		/// </summary>
		public virtual string LogonUser
		{
		    set
		    {
		        logonUser = value;
		    }
		    get
		    {
		        return logonUser;
		    }
		}


		public virtual string LastName
		{
		    set
		    {
		        lastName = value;
		    }
		    get
		    {
		        return lastName;
		    }
		}


		public virtual string FirstName
		{
		    set
		    {
		        firstName = value;
		    }
		    get
		    {
		        return firstName;
		    }
		}

		/// <summary>
		/// Read-only; built as the last name, a comma and a space, then the first name. For a
		/// LastName of L and a FirstName of F it returns L, F.
		/// </summary>
		public virtual string FullName
		{
			get
			{
				return lastName + ", " + firstName;
			}
		}


		/// <summary>
		/// Setting this bypasses SetPassword, so passwordEffectiveStartDate is not restarted.
		/// </summary>
		public virtual string Password
		{
		    set
		    {
		        password = value;
		    }
		    get
		    {
		        return password;
		    }
		}


		public virtual DateTime LogonDate
		{
		    set
		    {
		        logonDate = value;
		    }
		    get
		    {
		        return logonDate;
		    }
		}


		public virtual DateTime BulletinDate
		{
		    set
		    {
		        bulletinDate = value;
		    }
		    get
		    {
		        return bulletinDate;
		    }
		}


		public virtual bool SuspendedFlag
		{
		    set
		    {
		        suspendedFlag = value;
		    }
		    get
		    {
		        return suspendedFlag;
		    }
		}


		/// <summary>
		/// Login reads this property rather than the field, so an override of the getter affects
		/// the removed-account check.
		/// </summary>
		public virtual bool RemovedFlag
		{
		    set
		    {
		        removedFl = value;
		    }
		    get
		    {
		        return removedFl;
		    }
		}

		/// <summary>
		/// Raised by ResetPassword; while it is set, Login accepts the password but asks for a
		/// change.
		/// </summary>
		public virtual bool PasswordResetFlag
		{
			set
			{
				passwordResetFl = value;
			}
			get
			{
				return passwordResetFl;
			}
		}

		/// <summary>
		/// ProcessLoginAttempt increments from this value, so setting it changes how many further
		/// failures lead to a lock.
		/// </summary>
		public virtual int FailedLogins
		{
		    set
		    {
		        failedLogins = value;
		    }
		    get
		    {
		        return failedLogins;
		    }
		}

		public virtual System.Net.IPAddress IpAddress
		{
		    set
		    {
		        ipAddress = value;
		    }
		    get
		    {
		        return ipAddress;
		    }
		}


		public virtual string DomainName
		{
		    set
		    {
		        domainName = value;
		    }
		    get
		    {
		        return domainName;
		    }
		}


		public virtual int DomainId
		{
		    set
		    {
		        domainId = value;
		    }
		    get
		    {
		        return domainId;
		    }
		}

		public virtual DateTime LimitedAccessStartDate
		{
			set
			{
				limitedAccessStartDate = value;
			}
			get
			{
				return limitedAccessStartDate;
			}
		}

		public virtual DateTime LimitedAccessEndDate
		{
			set
			{
				limitedAccessEndDate = value;
			}
			get
			{
				return limitedAccessEndDate;
			}
		}

		/// <summary>
		/// Read-only; it changes only through SetValues and the SetPassword overloads.
		/// </summary>
		public virtual DateTime PasswordEffectiveStartDate
		{
			get
			{
				return passwordEffectiveStartDate;
			}
		}


		/// <summary>
		/// Replacing the collection changes what HasProcess searches and what LoadAssociatedObjects
		/// refills.
		/// </summary>
		public virtual Processes Processes
		{
		    get
		    {
		        return processes;
		    }

			set
			{
				processes = value;
			}
		}


		/// <summary>
		/// SaveRoles compares this collection with the stored associations, so replacing it changes
		/// what gets saved.
		/// </summary>
		public virtual Roles Roles
		{
		    get
		    {
		        return roles;
		    }

			set
			{
				roles = value;
			}
		
		}

		/// <summary>
		/// Read-only; only Login sets it.
		/// </summary>
		public virtual bool IsLoggedIn
		{
			get
			{
				return isLoggedIn;
			}
		}

		public virtual bool IsPasswordExpired
		{
			get
			{
				return isPasswordExpired;
			}
			set
			{
				isPasswordExpired = value;
			}
		}


		/// <summary>
		/// True for any non-zero userId, whether or not a row was actually read.
		/// </summary>
		public virtual bool Loaded
		{
		    get
		    {
		        if (userId != 0)
		        {
		            return true;
		        }
		        return false;
		    }
		}

		/// <summary>
		/// Created by the constructor; no other member of this class reads it.
		/// </summary>
		public virtual UserRoleAssociation RoleAssociation
		{
			get
			{
				return roleAssociation;
			}
			set
			{
				roleAssociation = value;
			}
		}

		#endregion
	} 
}
