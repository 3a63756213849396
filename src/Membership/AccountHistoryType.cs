using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Core.Business.Security;
using Parameter = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.Parameter;
using DataTypes = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes;
using ParamDirections = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// Business object for one account history type. A nonzero AccountHistoryTypeId marks it as
	/// stored, and Save uses that to choose update or insert. Failures are reported two ways:
	/// validation problems set messageNumber and text and return, while unexpected errors are
	/// thrown as VaultException.
	/// </summary>
	public class AccountHistoryType : VaultObjectBase, iVaultDataObject
	{

		#region Field Constants
		/// <summary>
		/// Column names read by SetValues. The data reader and the row view versions must both use
		/// these same names.
		/// </summary>
		private const string ACCOUNTHISTORYTYPEIDFIELD = "AccountHistoryTypeID";
		private const string AHTNAMEFIELD = "Name";
		private const string AHTDESCRFIELD = "Descr";
		private const string AHTAUTOFOLLOWUPFLFIELD = "AutoFollowUpFl";
		private const string AHTCODEFIELD = "Code";
		private const string AHTPURGEFLAGFIELD = "PurgeFl";
		private const string AHTCUSTOMERWEBDISPLAYABLEFIELD = "DisplayOnCustomerWebFl";
		private const string AHTACCOUNTHISTORYSHOWFLFIELD = "AccountHistoryShowFl";
		private const string AHTADJUSTMENTSELECTFLFIELD = "AdjustmentSelectFl";
		private const string AHTDISPOSITIONSELECTFLFIELD = "DispositionSelectFl";
		#endregion

		#region Parameter Constants
		/// <summary>
		/// Parameter names shared by the save and load procedures. The id parameter also names the
		/// value that an insert returns.
		/// </summary>
		private const string ACCOUNTHISTORYTYPEIDPARAM = "@AccountHistoryTypeID";
		private const string AHTNAMEPARAM = "@Name";
		private const string AHTDESCRPARAM = "@Descr";
		private const string AHTAUTOFOLLOWUPFLPARAM = "@AutoFollowUpFl";
		private const string AHTCODEPARAM = "@Code";
		private const string AHTPURGEFLAGPARAM = "@PurgeFl";
		private const string AHTCUSTOMERWEBDISPLAYABLEPARAM = "@DisplayOnCustomerWebFl";
		private const string AHTACCOUNTHISTORYSHOWFLPARAM = "@AccountHistoryShowFl";
		private const string AHTADJUSTMENTSELECTFLPARAM = "@AdjustmentSelectFl";
		private const string AHTDISPOSITIONSELECTFLPARAM = "@DispositionSelectFl";
		#endregion

		#region Stored Procedures
		/// <summary>
		/// These are virtual so that a derived type can point loads and saves at other stored
		/// procedures.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME { get { return "SaveExistingAccountHistoryType"; } }
		protected virtual string SP_SAVENEWNAME { get { return "SaveNewAccountHistoryType"; } }
		protected virtual string SP_GETBYIDNAME { get { return "GetAccountHistoryType"; } }
		protected virtual string SP_GETBYCODENAME { get { return "GetAccountHistoryTypeByCode"; } }
		#endregion

		#region Fields
		protected int accountHistoryTypeId = 0;
		protected string name = "";
		protected string description = "";
		protected bool autoFollowUpFlag = false;
		protected string code = "";
		protected bool purgeFlag = false;
		protected bool customerWebDisplayableFlag = false;
		protected bool dispositionSelectFlag = false;
		protected bool accountHistoryShowFlag = false;
		protected bool adjustmentSelectFlag = false;
		#endregion

		#region Object Instance Fields
		protected Roles roles = null;
		protected RoleAccountHistoryTypeAssociation roleAssociation = null;
		#endregion

		#region Properties

		public virtual int AccountHistoryTypeId 
		{ 
			get 
			{	
				return accountHistoryTypeId;
			}
			set 
			{
				accountHistoryTypeId = value;
			} 
		}

		public virtual string Name 
		{ 
			get 
			{	
				return name;
			}
			set 
			{
				name = value;
			} 
		}

		public virtual string Description 
		{ 
			get 
			{	
				return description;
			}
			set 
			{
				description = value;
			} 
		}
   
		public virtual bool AutoFollowUpFlag 
		{ 
			get 
			{	
				return autoFollowUpFlag;
			}
			set 
			{
				autoFollowUpFlag = value;
			} 
		}
		
		public virtual string Code 
		{ 
			get 
			{	
				return code;
			}
			set 
			{
				code = value;
			} 
		}

		public virtual bool Loaded
		{
			get
			{
				// Any nonzero id counts as loaded, including negative values.
				return (accountHistoryTypeId != 0);
			}
		}

		public virtual bool PurgeFlag
		{
			get 
			{
				return purgeFlag;
			}
			set 
			{
				purgeFlag = value;
			}
		}

		public virtual	bool CustomerWebDisplayableFlag
		{
			get 
			{
				return customerWebDisplayableFlag;
			}
			set 
			{
				customerWebDisplayableFlag = value;
			}
		}

		public virtual	bool DispositionSelectFlag
		{
			get 
			{
				return dispositionSelectFlag;
			}
			set 
			{
				dispositionSelectFlag = value;
			}
		}

		public virtual bool AccountHistoryShowFlag
		{
			get 
			{
				return accountHistoryShowFlag;
			}
			set 
			{
				accountHistoryShowFlag = value;
			}
		}

		public virtual bool AdjustmentSelectFlag
		{
			get 
			{
				return adjustmentSelectFlag;
			}
			set 
			{
				adjustmentSelectFlag = value;
			}
		}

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

		public virtual RoleAccountHistoryTypeAssociation RoleAssociation					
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

		#region Constructors
		public AccountHistoryType()
		{
			// roles and roleAssociation are always created, so LoadRoles and SaveRoles can use
			// roles without a null check.
			roles = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory.CurrentFactory.CreateRoles();
			roleAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRoleAccountHistoryTypeAssociation();
		}

		/// <summary>
		/// Only sets the id and does not read the database. Name and code stay empty until Load is
		/// called, so saving right away fails name validation.
		/// </summary>
		public AccountHistoryType(int accountHistoryTypeId) : this()
		{
			this.accountHistoryTypeId = accountHistoryTypeId;
		}
		#endregion

		#region Object Interaction Methods

		/// <summary>
		/// Internal worker method. Builds update/insert parameters used by both
		/// the update and insert procedures.
		/// </summary>
		/// <param name="parameters">Matches the SQL parameters to their proper values</param>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string callDescr = "";

			// callDescr records the current step, so a wrapped VaultException says which step
			// failed.
			try
			{
				callDescr = "Building parameters for saving AccountHistoryType.";
				// This is shared by insert and update, so the parameters added here must match
				// both stored procedures.
				parameters.Add(new Parameter(AHTNAMEPARAM, DataTypes.Varchar, ParamDirections.Input, name, 255));
				parameters.Add(new Parameter(AHTDESCRPARAM, DataTypes.Varchar, ParamDirections.Input, description, 255));
				parameters.Add(new Parameter(AHTCODEPARAM, DataTypes.Varchar, ParamDirections.Input, code, 24));
				parameters.Add(new Parameter(AHTAUTOFOLLOWUPFLPARAM, DataTypes.Bit, ParamDirections.Input, autoFollowUpFlag, 1));
				parameters.Add(new Parameter(AHTPURGEFLAGPARAM, DataTypes.Bit, ParamDirections.Input, purgeFlag, 1));
				parameters.Add(new Parameter(AHTACCOUNTHISTORYSHOWFLPARAM, DataTypes.Bit, ParamDirections.Input, accountHistoryShowFlag, 1));
				parameters.Add(new Parameter(AHTADJUSTMENTSELECTFLPARAM, DataTypes.Bit, ParamDirections.Input, adjustmentSelectFlag, 1));
				parameters.Add(new Parameter(AHTDISPOSITIONSELECTFLPARAM, DataTypes.Bit, ParamDirections.Input, dispositionSelectFlag, 1));
				parameters.Add(new Parameter(AHTCUSTOMERWEBDISPLAYABLEPARAM, DataTypes.Bit, ParamDirections.Input, customerWebDisplayableFlag, 1));
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}
 
		/// <summary>
		/// Internal worker method. Builds insert parameters used by the insert
		/// procedures.
		/// </summary>
		/// <param name="parameters">Matches the SQL parameters to their proper values</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string callDescr = "";

			try
			{
				// Get ready to write new Vault record
				callDescr = "Building new parameters for save new in AccountHistoryType.";
				// An insert needs exactly the shared set of parameters. This method is the place
				// for a derived class to add insert-only parameters.
				BuildSaveParameters(ref parameters);
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Internal worker method. Builds update parameters used by the update
		/// procedures.
		/// </summary>
		/// <param name="parameters">Matches the SQL parameters to their proper values</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string callDescr = "";

			try
			{
				// Get ready to write existing Vault record
				callDescr = "Building parameters for save existing in AccountHistoryType.";
				// An update also sends the id to pick the row. An insert does not, and gets its id
				// back from RunSPReturnNumber.
				parameters.Add(new Parameter(ACCOUNTHISTORYTYPEIDPARAM, DataTypes.Int, ParamDirections.Input, accountHistoryTypeId, 4));
				BuildSaveParameters(ref parameters);
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Internal worker method that executes the update procedure for the item.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string callDescr = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;

			try
			{
				// Run pre-save validity checks
				if(!IsValidForSaveExisting())
				{
					return;
				}

				// Create the object and parameters
				callDescr = "Creating instances of objects";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				// Add the input parameters
				BuildSaveExistingParameters(ref parameters);

				// Send to the Data manager
				callDescr = "Creating Account History Type Record";
				accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

				this.messageNumber = 0;
				this.messageText = "Account History Type Record: " + this.accountHistoryTypeId.ToString() + " was " + "updated successfully.";
				this.messageCode = "Business.Membership.AccountHistoryType.SaveExisting.AccountHistoryTypeUpdateSuccessful";
				this.messageParams.Add("#m#AccountHistoryTypeId#m#", this.accountHistoryTypeId);
			}
			catch (VaultException e)
			{
				// This exception has already been handled, so let's pass it up and get out
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
			finally
			{
				accessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Internal worker method that executes the update procedure for the item within
		/// the context of an existing transaction. Use this method if several methods need
		/// to occur within a committable context.
		/// </summary>
		/// <param name="conn">The connection object the current transaction is running on</param>
		/// <param name="trans">The current transaction object</param>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string callDescr = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;

			try
			{
				// Run pre-save validity checks
				if(!IsValidForSaveExisting())
				{
					return;
				}

				// Create the objects and parameters
				callDescr = "Creating instances of objects";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				// Add the input parameters
				BuildSaveExistingParameters(ref parameters);

				// Send to the Data manager
				callDescr = "Creating Account History Type Record";
				accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

				this.messageNumber = 0;
				this.messageText = "Account History Type Record: " + this.accountHistoryTypeId.ToString() + " was " + "updated successfully.";
				this.messageCode = "Business.Membership.AccountHistoryType.SaveExisting.AccountHistoryTypeUpdateSuccessful";
				this.messageParams.Add("#m#AccountHistoryTypeId#m#", this.accountHistoryTypeId);
			}
			catch (VaultException e)
			{
				// This exception has already been handled, so let's pass it up and get out
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
			finally
			{
				accessor = null;
				parameters = null;
			}
		}
 
		/// <summary>
		/// Internal worker method that executes the insert procedure for the item.
		/// </summary>
		protected virtual void SaveNew()
		{
			string callDescr = "";
			SqlAccessor accessor = null;
			SqlConnection  conn = null;
			SqlTransaction trans = null;
			bool completeTransaction = false;

			try
			{	
				// The accessor is created here only so the finally block can finalize the
				// transaction and connection that the inner call hands back.
				accessor = new SqlAccessor(this.ConnectionStringKey);

				// conn and trans start null and are passed by reference. The finally block
				// finalizes only what is non-null after this call returns.
				SaveNew(ref conn, ref trans);

				// Check the message code
				if (messageNumber != 0)
				{
					return;
				}

				// Commit is allowed only when the insert left messageNumber at 0. A failed
				// validation returns above with 100 and rolls back through the finally block.
				completeTransaction = true;
			}
			catch (VaultException e)
			{
				completeTransaction = false;
				throw e;
			}
			catch(Exception e)
			{
				completeTransaction = false;
				throw new VaultException(e, "", callDescr, true, false);
			}
			finally
			{
				// Cleanup
				if(trans != null)
				{
					accessor.FinalizeTransaction(ref trans, completeTransaction);
				}
			
				if(conn != null)
				{
				    accessor.FinalizeConnection(ref conn);
				}
        
				accessor = null;
			}
		}
 
		/// <summary>
		/// Internal worker method that executes the insert procedure for the item within
		/// the context of an existing transaction. Use this method if several methods need
		/// to occur within a committable context.
		/// </summary>
		/// <param name="conn">The connection object the current transaction is running on</param>
		/// <param name="trans">The current transaction object</param>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string callDescr = "";
			SqlAccessor accessor = null;
			ArrayList parameters = null;

			try
			{
				// Run pre-save validity checks
				if(!IsValidForSaveNew())
				{
					return;
				}

				// Create the object and parameters
				callDescr = "Creating instances of objects";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				// Add the input and output parameters
				BuildSaveNewParameters(ref parameters);

				// Send to the Data manager
				callDescr = "Creating Account History Type Record";
				// The returned number becomes this object's id. If it is nonzero, Loaded turns
				// true, and a later Save goes to SaveExisting instead of inserting again.
				accountHistoryTypeId = accessor.RunSPReturnNumber(SP_SAVENEWNAME, ACCOUNTHISTORYTYPEIDPARAM, ref parameters, ref conn, ref trans);

				// A validation failure has already returned earlier, so this only skips the
				// success message when a caller of Save(ref conn, ref trans) left messageNumber nonzero.
				if (messageNumber == 0)
				{
					this.messageText = "Account History Type Record: " + this.accountHistoryTypeId.ToString() + " was " + "inserted successfully.";
					this.messageCode = "Business.Membership.AccountHistoryType.SaveNew.AccountHistoryTypeInsertSuccessful";
					this.messageParams.Add("#m#AccountHistoryTypeId#m#", this.accountHistoryTypeId);
				}
			}
			catch (VaultException e)
			{
				// This exception has already been handled, so let's pass it up and get out
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
			finally
			{
				accessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Internal worker method that retrieves ALL roles for this account history type.
		/// </summary>
		protected virtual void LoadRoles()
		{
			string callDescr = "";

			try
			{
				callDescr = "Loading roles for this account history type";
				roles.Filter.Add(Roles.FilterOptions.AccountHistoryTypeId, AccountHistoryTypeId);
				roles.Load();
				if (roles.MessageNumber != 0)
				{
					// Any problem from roles is reported as 1000, whatever number roles itself
					// gave.
					messageNumber = 1000;
					messageText = roles.MessageText;
					messageCode = roles.MessageCode;
					messageParams = roles.MessageParams;
					return;
				}

				// Everything is okay, get outta here with a happy message.
				this.messageNumber = 0;
			}
			catch (VaultException e)
			{
				// Pass the exception on up the chain after we handle it here
				e.Handle(e, "");
				throw e;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Internal worker method that saves ALL roles associated with this account history type.
		/// </summary>
		/// <param name="conn">The database connection being used</param>
		/// <param name="trans">The database transaction being used</param>
		protected virtual void SaveRoles(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string callDescr = "";

			try
			{
				// tempRoles holds every role, and tempRolesWithAHT holds only the roles already
				// linked to this id, so the lookups below can tell new links from existing ones.
				Roles tempRoles = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory.CurrentFactory.CreateRoles();
				tempRoles.Load();

				Roles tempRolesWithAHT = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory.CurrentFactory.CreateRoles();
				tempRolesWithAHT.Filter.Add(Roles.FilterOptions.AccountHistoryTypeId, AccountHistoryTypeId);
				tempRolesWithAHT.Load();

				// Every role ends up with an association row. For example, with roles A, B and C,
				// where A is already linked, B is in roles and selected, and C is neither: C gets
				// a new all-false row here, B is saved in the next loop, and A is left as it is.
				foreach(Role tempRole in tempRoles)
				{
					Role associatedRole = tempRolesWithAHT.FindById(tempRole.RoleId);
					Role passedInRole = roles.FindById(tempRole.RoleId);

					// If the role isn't associated with this AHT already and isn't in roles of the AHT
					//	we know we need to save off a new record there
					if (associatedRole == null && passedInRole == null)
					{
						// A default row has every select and show flag false, so the role is
						// linked but grants nothing.
						RoleAccountHistoryTypeAssociation newAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRoleAccountHistoryTypeAssociation();
						newAssociation.AccountHistoryTypeId = accountHistoryTypeId;
						newAssociation.RoleId = tempRole.RoleId;
						newAssociation.AdjustmentSelectFlag = false;
						newAssociation.DispositionSelectFlag = false;
						newAssociation.FollowUpEventSelectFlag = false;
						newAssociation.FollowUpShowFlag = false;
						newAssociation.AccountHistoryShowFlag = false;

						callDescr = "Saving event-role association for Account History Type " + accountHistoryTypeId;
						newAssociation.Save(ref conn, ref trans);
						// Stops at the first failing association. The nonzero messageNumber left
						// behind is what keeps the calling Save or SaveRoles from committing the
						// transaction.
						if (newAssociation.MessageNumber != 0)
						{
							messageNumber = newAssociation.MessageNumber;
							messageText = newAssociation.MessageText;
							messageCode = newAssociation.MessageCode;
							messageParams = newAssociation.MessageParams;
							return;
						}
					}
				}

				// Save off the event-role association for the roles that were added to the event prior to being saved.
				foreach(Role role in roles)
				{
					// Only selected associations are saved. A role that is in roles but not
					// selected, and not already linked, is skipped by both loops and gets no row.
					if (role.AccountHistoryTypeAssociation.Selected)
					{
						role.AccountHistoryTypeAssociation.Save(ref conn, ref trans);

						if (role.AccountHistoryTypeAssociation.MessageNumber != 0)
						{
							messageNumber = role.AccountHistoryTypeAssociation.MessageNumber;
							messageText = role.AccountHistoryTypeAssociation.MessageText;
							messageCode = role.AccountHistoryTypeAssociation.MessageCode;
							messageParams = role.AccountHistoryTypeAssociation.MessageParams;
							return;
						}
					}
				}

				// Everything is okay, get outta here with a happy message.
				this.messageNumber = 0;
				this.messageText = "Event-Role association for Account History Type saved successfully";
				this.messageCode = "Business.Membership.AccountHistoryType.SaveRoles.AccountHistoryTypeSaveSuccessfull";
			}
			catch (VaultException e)
			{
				// Pass the exception on up the chain after we handle it here
				e.Handle(e, "");
				throw e;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}
		#endregion

		#region Validity Checking Methods
		//Code used to perform the validity and entitlement checks for a
		//save, that get used for both save-new and save-existing.

		/// <summary>
		/// Internal worker method that determines if the current object is valid
		/// for a save operation. Ensures all parameters pass their validity check.
		/// </summary>
		/// <returns>True if the save should proceed, false otherwise.</returns>
		protected virtual bool IsValidForSave()
		{
			string callDescr = "";
    
			try
			{
				callDescr = "Checking field validity";
				// Name is checked before code, so when both are bad, only the name message is
				// reported.
				if (!IsValidName())
				{
					return false;
				}

				if (!IsValidCode())
				{
					return false;
				}

				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Internal worker method that determines if the current object is valid
		/// for an insert operation. Ensures all parameters pass their validity check.
		/// </summary>
		/// <returns>True if the save should proceed, false otherwise.</returns>
		protected virtual bool IsValidForSaveNew()
		{
			string callDescr = "";
    
			try
			{
				callDescr = "Validating AccountHistoryType object for save";
				return IsValidForSave();
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}
    
		/// <summary>
		/// Internal worker method that determines if the current object is valid
		/// for an update operation. Ensures all parameters pass their validity check.
		/// </summary>
		/// <returns>True if the save should proceed, false otherwise.</returns>
		protected virtual bool IsValidForSaveExisting()
		{
			string callDescr = "";
    
			try
			{
				callDescr = "Validating AccountHistoryType object for save";
    			// The id is checked only when name and code pass, because && stops at the first
    			// false result.
    			return IsValidForSave() && IsValidAccountHistoryTypeId();
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}
    
		/// <summary>
		/// Internal worker method that determines if the AccountHistoryType ID is valid.
		/// </summary>
		/// <returns>True if the AccountHistoryType ID is valid, false otherwise.</returns>
		protected virtual bool IsValidAccountHistoryTypeId()
		{
			string callDescr = "";
    
			try
			{
				callDescr = "Checking AccountHistoryTypeId";
				// Only zero is rejected. Any other id, including a negative one, passes.
				if(accountHistoryTypeId.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "AccountHistoryTypeId not specified.";
					this.messageCode = "Business.Membership.AccountHistoryType.IsValidAccountHistoryTypeId.AccountHistoryTypeIdNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Internal worker method that determines if the name that was chosen is valid.
		/// </summary>
		/// <returns>True if the name is valid, false otherwise.</returns>
		protected virtual bool IsValidName()
		{
			string callDescr = "";
    
			try
			{
				callDescr = "Checking Name";

				// Trim name sent in
				if (name == null)
				{
					name = "";
				}
				// Validation trims the stored name in place, so "  Refund  " is saved as "Refund".
				// A null name becomes empty, and a name of only spaces is rejected as not
				// specified.
				name = name.Trim();
        
				if(name.Length < 1)
				{
					this.messageNumber = 100;
					this.messageText = "Name not specified.";
					this.messageCode = "Business.Membership.AccountHistoryType.IsValidName.NameNotSpecified";
					return false;
				}

				// Check for databse field length
				if(!SqlAccessor.IsValidVarChar(name, 50))
				{
					this.messageNumber = 100;
					this.messageText = "Name is too long.";
					this.messageCode = "Business.Membership.AccountHistoryType.IsValidName.NameTooLong";
					return false;
				}
        
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Internal worker method that determines if the Code that was chosen is valid.
		/// </summary>
		/// <returns>True if the code is valid, false otherwise.</returns>
		protected virtual bool IsValidCode()
		{
			string callDescr = "";
    
			try
			{
				callDescr = "Checking Code";

				// Trim code sent in
				if (code == null)
				{
					code = "";
				}
				// Trims the stored code in place. Load(string) relies on this, so a padded code is
				// looked up in its trimmed form.
				code = code.Trim();
        
				if(code.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Code not specified.";
					this.messageCode = "Business.Membership.AccountHistoryType.IsValidCode.CodeNotSpecified";
					return false;
				}

				// Check for databse field length
				if(!SqlAccessor.IsValidVarChar(code, 24))
				{
					this.messageNumber = 100;
					this.messageText = "Code is too long.";
					this.messageCode = "Business.Membership.AccountHistoryType.IsValidCode.CodeTooLong";
					return false;
				}
        
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}
		#endregion

		#region Value Population Methods
		//Methods for ADO and Reader setting of member variables

		/// <summary>
		/// Populates the object with values from the provided ADO data
		/// set row.
		/// </summary>
		/// <param name="row">Current row in the data set for the object</param>
		public virtual void SetValues(System.Data.DataRowView row)
		{
			string callDescr = "";

			try
			{
				// Reset the instance variables
				messageCode = "";
				// Only messageCode and messageParams are reset here. messageNumber is left for the
				// caller, and Load sets it after this returns.
				messageParams.Clear();

				// Retrieve the values from the data set
				callDescr = "Getting AccountHistoryTypeID from the dataset";
				accountHistoryTypeId = SqlAccessor.GetIntValue(row, ACCOUNTHISTORYTYPEIDFIELD);

				callDescr = "Getting Name from the dataset";
				name = SqlAccessor.GetStringValue(row, AHTNAMEFIELD);

				callDescr = "Getting Descr from the dataset";
				description = SqlAccessor.GetStringValue(row, AHTDESCRFIELD);

				callDescr = "Getting AutoFollowUpFl from the dataset";
				autoFollowUpFlag = SqlAccessor.GetBoolValue(row, AHTAUTOFOLLOWUPFLFIELD);
   
				callDescr = "Getting Code from the dataset";
				code = SqlAccessor.GetStringValue(row, AHTCODEFIELD);

				callDescr = "Getting purgeFl from the dataset";
				purgeFlag = SqlAccessor.GetBoolValue(row, AHTPURGEFLAGFIELD);

				callDescr = "Getting CustomerwebDisplayable from the dataset";
				customerWebDisplayableFlag = SqlAccessor.GetBoolValue(row, AHTCUSTOMERWEBDISPLAYABLEFIELD);

				callDescr = "Getting DispositionSelectFl from the dataset";
				dispositionSelectFlag = SqlAccessor.GetBoolValue(row, AHTDISPOSITIONSELECTFLFIELD);

				callDescr = "Getting AccountHistoryShowFl from the dataset";
				accountHistoryShowFlag = SqlAccessor.GetBoolValue(row, AHTACCOUNTHISTORYSHOWFLFIELD);

				callDescr = "Getting AdjustmentSelectFl from the dataset";
				adjustmentSelectFlag = SqlAccessor.GetBoolValue(row, AHTADJUSTMENTSELECTFLFIELD);
			}
			catch (VaultException e)
			{
				// This exception has already been handled, so let's pass it up and get out
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Populates the object with values from the provided SQL data
		/// reader.
		/// </summary>
		/// <param name="reader">Current item in the SQL reader set for the object</param>
		public virtual void SetValues(System.Data.SqlClient.SqlDataReader reader)
		{
			string callDescr = "";

			try
			{
				// Reset the instance variables
				messageCode = "";
				messageParams.Clear();
       
				// Retrieve the values from the reader
				callDescr = "Getting AccountHistoryTypeID from the reader";
				accountHistoryTypeId = SqlAccessor.GetIntValue(reader, ACCOUNTHISTORYTYPEIDFIELD);

				callDescr = "Getting Name from the reader";
				name = SqlAccessor.GetStringValue(reader, AHTNAMEFIELD);

				callDescr = "Getting Descr from the reader";
				description = SqlAccessor.GetStringValue(reader, AHTDESCRFIELD);

				callDescr = "Getting Code from the reader";
				code = SqlAccessor.GetStringValue(reader, AHTCODEFIELD);

				callDescr = "Getting AutoFollowUpFl from the reader";
				autoFollowUpFlag = SqlAccessor.GetBoolValue(reader, AHTAUTOFOLLOWUPFLFIELD);

				callDescr = "Getting purgeFl from the reader";
				purgeFlag = SqlAccessor.GetBoolValue(reader, AHTPURGEFLAGFIELD);

				callDescr = "Getting CustomerwebDisplayable from the reader";
				customerWebDisplayableFlag = SqlAccessor.GetBoolValue(reader, AHTCUSTOMERWEBDISPLAYABLEFIELD);

				callDescr = "Getting DispositionSelectFl from the reader";
				dispositionSelectFlag = SqlAccessor.GetBoolValue(reader, AHTDISPOSITIONSELECTFLFIELD);

				callDescr = "Getting AccountHistoryShowFl from the reader";
				accountHistoryShowFlag = SqlAccessor.GetBoolValue(reader, AHTACCOUNTHISTORYSHOWFLFIELD);

				callDescr = "Getting AdjustmentSelectFl from the reader";
				adjustmentSelectFlag = SqlAccessor.GetBoolValue(reader, AHTADJUSTMENTSELECTFLFIELD);
			}
			catch (VaultException e)
			{
				// This exception has already been handled, so let's pass it up and get out
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}
		#endregion

		#region Object Load Methods

		/// <summary>
		/// Loads an account history type object by ID.
		/// </summary>
		public virtual void Load(int accountHistoryTypeID)
		{
			string callDescr = "";

			try
			{
				callDescr = "Loading for account history type id: " + accountHistoryTypeID.ToString();

				// The code is cleared so that Load cannot fall back to an older code if this id is
				// zero.
				this.accountHistoryTypeId = accountHistoryTypeID;
				this.code = "";

				Load();
			}
			catch (VaultException e)
			{
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Loads an account history type object with all values from the database using
		/// the current accountHistoryTypeId value, or the current code if no id is set.
		/// </summary>
		public virtual void Load()
		{
			string callDescr = "";
			//The Sql accessor for this dataserver is used to
			//retrieve the items from the database
			SqlAccessor accessor = null;
			//The arrayList of parameters for the LoadCriteria
			ArrayList parameters = null;
			//The data set that the method will read from
			System.Data.SqlClient.SqlDataReader reader = null;

			//reset the messages
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				//Create the instances of the SqlAccessor, ArrayList of parameters
				callDescr = "Creating instances of objects";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				// A nonzero id always wins. The code is used only when the id is zero, and in that
				// case the id check has already set messageNumber to 100 and written its message.
				parameters = new ArrayList();

				//If all of the values are valid then
				if(IsValidAccountHistoryTypeId())
				{
					//This is used to add the criteria to
					//the stored procedure in an arrayList
					callDescr = "Adding parameters";
					parameters.Add(new Parameter(ACCOUNTHISTORYTYPEIDPARAM, DataTypes.Int, ParamDirections.Input, accountHistoryTypeId, 4));

					// Retrieve data
					callDescr = "Retrieving data";
					reader = accessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				}
				else if (IsValidCode())
				{
					//This is used to add the criteria to
					//the stored procedure in an arrayList
					callDescr = "Adding parameters";
					parameters.Add(new Parameter(AHTCODEPARAM, DataTypes.Varchar, ParamDirections.Input, code, 24));

					// Retrieve data
					callDescr = "Retrieving data";
					reader = accessor.RunSPReturnDataReader(SP_GETBYCODENAME, ref parameters);
				}
				else
				{
					// Neither id nor code is usable. This overwrites the message the code check
					// left, and uses 1000 rather than that check's 100.
					this.messageNumber = 1000;
					this.messageText = "Id or code need to be set";
					this.messageCode = "Business.Membership.AccountHistoryType.Load.IdOrCodeNotSpecified";
					return;
				}

				if(reader.Read())
				{
					//Used to retrieve the values from the database
					SetValues(reader);
					// A lookup by code gets here with messageNumber still at 100 from the failed
					// id check, so a found row must reset it to 0 or the load would look failed.
					this.messageNumber = 0;
				}
				else
				{
					// Only one of the two keys was used for the lookup: the id when it is nonzero,
					// otherwise the code, which IsValidCode has already trimmed in place.
					this.messageText = "AHT record '" + accountHistoryTypeId + "' '" + code + "' not found.";
					this.messageNumber = 1000;
					this.messageCode = "Business.Membership.AccountHistoryType.Load.AccountHistoryTypeNotFound";
					this.messageParams.Add("#m#AccountHistoryTypeId#m#", this.accountHistoryTypeId);
					this.messageParams.Add("#m#AccountHistoryTypeCode#m#", this.code);
				}
			}
			catch (VaultException e)
			{
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
			finally
			{
				accessor = null;
				parameters = null;
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Loads an account history type object by code
		/// </summary>
		public virtual void Load(string code)
		{
			string callDescr = "";

			try
			{
				// A null code throws here before any lookup, and the error is passed on as a
				// VaultException.
				callDescr = "Loading for account history type id: " + code.ToString();

				// The id is cleared so that Load takes the code path.
				this.accountHistoryTypeId = 0;
				this.code = code;

				Load();
			}
			catch (VaultException e)
			{
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Load the account history type object by ID and preload any associated business objects
		/// </summary>
		public virtual void Load(bool loadAssociatedObjects)
		{
			string callDescr = "";

			try
			{
				// Load the primary account history type
				callDescr = "Loading roles associated with Acct History type " + this.AccountHistoryTypeId;
				Load();
				// Roles are not loaded when the record load fails or the record is not found.
				if (this.MessageNumber != 0) // Stop on error or warning
				{
					return;
				}
        
				// Load the associated objects
				if (loadAssociatedObjects)
				{
					// roles is cleared before each load. LoadRoles adds the id filter to roles
					// again every time it runs.
					if(roles != null){roles.Clear();}
					LoadRoles();
				}
			}
			catch (VaultException e)
			{
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}
		#endregion

		#region Object Save Methods

		/// <summary>
		/// Public method that executes either save or save-new as needed, based on 
		/// the current state of the object. This method is useful if you want the
		/// object to make the determination as to the type of save required, and 
		/// perform it for you.
		/// </summary>
		public virtual void Save()
		{
			string callDescr = "";
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();

			try
			{
				// The branch depends only on a nonzero id, not on whether a row was ever read. An
				// object built with an id but never loaded is still saved as an update.
				if (Loaded)
				{
					callDescr = "Saving AccountHistoryType: " + accountHistoryTypeId;
					SaveExisting();
				}
				else
				{
					callDescr = "Saving new AccountHistoryType record";
					SaveNew();
				}
			}
			catch (VaultException e)
			{
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Public method that executes either save or save-new as needed, based on 
		/// the current state of the object within the context of an existing   
		/// transaction
		/// </summary>
		/// <param name="conn">The connection object the current transaction is running on</param>
		/// <param name="trans">The current transaction object</param>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string callDescr = "";

			try
			{
				if(Loaded)
				{
					callDescr = "Saving L_AccountHistoryType: " + accountHistoryTypeId;
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					callDescr = "Saving new L_AccountHistoryType record";
					SaveNew(ref conn, ref trans);
				}
			}
			catch (VaultException e)
			{
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", callDescr, true, false);
			}
		}

		/// <summary>
		/// Saves an single instance to the database. It also saves any associated 
		/// objects such as Role associations with the account history type if the
		/// saveAssociatedObjects flag is set to true.
		/// </summary>
		/// <param name="saveAssociatedObjects">Boolean flag with the value true if the 
		/// associated objects should also be saved, false if only the account history 
		/// type should be saved</param>
		public virtual void Save(bool saveAssociatedObjects)
		{
			string callDescr = "";
			SqlAccessor accessor = new SqlAccessor(this.ConnectionStringKey);
			SqlConnection conn = null;
			SqlTransaction trans = null;
			// Messages are cleared first because every later step treats a nonzero messageNumber
			// from this call as a reason to stop without committing.
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			bool completeTransaction = false;

			try
			{
				// Save the AHT object
				callDescr = "Saving AHT object " + AccountHistoryTypeId;
				// The record is saved before the roles because SaveNew sets accountHistoryTypeId
				// from the insert, and the role associations need that id.
				Save(ref conn, ref trans);
				if (MessageNumber != 0) // Stop on error or warning
				{
					return;
				}
        
				if (saveAssociatedObjects)
				{
					// Save all associated roles
					callDescr = "Saving roles associated with Acct History type " + this.AccountHistoryTypeId;
					SaveRoles(ref conn, ref trans);
					if (messageNumber != 0)
					{
						return;
					}
				}
			
				// Get outta here with a happy message
				messageNumber = 0;

				completeTransaction = true;
			}
			catch (VaultException e)
			{
				completeTransaction = false;
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				completeTransaction = false;
				throw new VaultException(e, "", callDescr, true, false);
			}
			finally
			{
				// The transaction is finalized with true only when both the record save and the
				// role save finished with messageNumber 0. Any early return or exception passes
				// false.
				if(trans != null)
				{
					accessor.FinalizeTransaction(ref trans, completeTransaction);
				}
			
				if(conn != null)
				{
					accessor.FinalizeConnection(ref conn);
				}
			
				accessor = null;
			}
		}

		/// <summary>
		/// Public method for saving only associations of roles and account history types.
		/// </summary>
		public virtual void SaveRoles()
		{
			string callDescr = "";
			SqlAccessor accessor = null;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool completeTransaction = false;

			try
			{
				accessor = new SqlAccessor(this.ConnectionStringKey);

				callDescr = "Saving roles associated with an AHT.";
				SaveRoles(ref conn, ref trans);
      
				// Check the message
				if (this.messageNumber != 0)
				{
					return;
				}

				completeTransaction = true;
			}
			catch (VaultException e)
			{
				completeTransaction = false;
				// Handle this exception here...then pass it up the chain
				e.Handle(e, "");
				throw e;
			}
			catch (Exception e)
			{
				completeTransaction = false;
				throw new VaultException(e, "", callDescr, true, false);
			}
			finally
			{
				if(trans != null)
				{
					accessor.FinalizeTransaction(ref trans, completeTransaction);
				}
			
				if(conn != null)
				{
					accessor.FinalizeConnection(ref conn);
				}
			
				trans = null;
				conn = null;
				accessor = null;
			}
		}
		#endregion
	}
}
