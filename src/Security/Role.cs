using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
	/// <summary>
	/// Role class to save data to the database
	/// </summary>
	public class Role : VaultObjectBase, iVaultDataObject
	{
		#region Private Variables
		private const string ROLEIDFIELD = "RoleId";
		private const string NAMEFIELD = "Name";
		private const string CODEFIELD = "Code";
		private const string DESCRFIELD = "Descr";
		private const string ADJUSTMENTLIMITFIELD = "AdjustmentLimit";

		private const string ROLEIDPARAM = "@RoleId";
		private const string NAMEPARAM = "@Name";
		private const string CODEPARAM = "@Code";
		private const string DESCRPARAM = "@Descr";
		private const string ADJUSTMENTLIMITPARAM = "@AdjustmentLimit";

		#endregion

		#region Stored Procedure Names

		/// <summary>
		/// The stored procedure that updates an existing role.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			// The procedure names are virtual so a subclass can point the same logic at other
			// procedures.
			get { return "SaveExistingRole"; }
		}

		/// <summary>
		/// The stored procedure that inserts a new role.
		/// </summary>
		protected virtual string SP_SAVENEWNAME
		{
			get { return "SaveNewRole"; }
		}

		/// <summary>
		/// The stored procedure that retrieves a role by its id.
		/// </summary>
		protected virtual string SP_GETBYIDNAME
		{
			get { return "GetRole"; }
		}

		/// <summary>
		/// The stored procedure that retrieves a role by its code.
		/// </summary>
		protected virtual string SP_GETBYCODENAME
		{
			get { return "GetRoleByCode"; }
		}

		#endregion
    
		#region Constructors

		/// <summary>
		/// Default constructor for the Role class.
		/// </summary>
		public Role()
		{
			// Every child collection and association comes from the current factories, so none of
			// them is null after construction unless a setter assigns null.
			this.userAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory.CurrentFactory.CreateUserRoleAssociation();
			this.rewardAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRewardRoleAssociation();
			this.accountHistoryTypeAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRoleAccountHistoryTypeAssociation();
			this.processAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory.CurrentFactory.CreateRoleProcessAssociation();
			this.accountHistoryTypes = Obvifen.PRIVAVEX.Vault.Core.Business.Membership.Factory.CurrentFactory.CreateAccountHistoryTypes();
			this.processes = Factory.CurrentFactory.CreateProcesses();
			this.rewards = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog.Factory.CurrentFactory.CreateRewards();
			this.users = Factory.CurrentFactory.CreateUsers();
		}


			/// <summary>
			/// Constructor for creating a Role class for a given role id.
			/// </summary>
			public Role(int roleId) : this()
		{
			// Chaining to the default constructor creates the child collections; this only sets
			// the id and does not load anything.
			this.roleId = roleId;
		}

		#endregion


		#region Variables
    protected Processes processes;
    protected Users users;
    protected int roleId = 0;
		protected string name = "";
		protected string code = "";
		protected string descr = "";
		protected int adjustmentLimit = 0;
    protected RoleProcessAssociation processAssociation = null;
    
    [Obsolete("This variable has been deprecated.")]
		protected bool getProcesses = false;

    protected UserRoleAssociation userAssociation = null;
    protected Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog.Rewards rewards = null;
    protected RewardRoleAssociation rewardAssociation = null;

    protected Membership.AccountHistoryTypes accountHistoryTypes = null;
    protected RoleAccountHistoryTypeAssociation accountHistoryTypeAssociation = null;

		#endregion
    
		#region Public Properties

    /// <summary>
    /// The unique role id.
    /// </summary>
    public virtual int RoleId
    {
      get { return this.roleId; }
      set { this.roleId = value; }
    }

    /// <summary>
    /// The name of the role.
    /// </summary>
    public virtual string Name
    {
      get { return this.name; }
      set { this.name = value; }
    }

    /// <summary>
    /// Gets or sets the code.
    /// </summary>
    /// <value>The code.</value>
    public virtual string Code
    {
      get { return this.code; }
      set { this.code = value; }
    }

    /// <summary>
    /// The description of the role.
    /// </summary>
    public virtual string Description
    {
      get { return this.descr; }
      set { this.descr = value; }
    }

    /// <summary>
    /// The adjustment limit amount for the role.
    /// </summary>
    public virtual int AdjustmentLimit
    {
      get { return this.adjustmentLimit; }
      set { this.adjustmentLimit = value; }
    }

    /// <summary>
    /// A collection of related processes. The Role.GetProcesses() method
    /// must be called to retrieve this data.
    /// </summary>
    public virtual Processes Processes
    {
      get { return this.processes; }
      set { this.processes = value; }
    }

    /// <summary>
    /// The process association between a role and a process. Needed to add or remove 
    /// a process from a role.
    /// </summary>
    public virtual RoleProcessAssociation ProcessAssociation
    {
      get { return this.processAssociation; }
      set { this.processAssociation = value; }
    }

    /// <summary>
    /// A collection of associated Users.
    /// </summary>
    public virtual Users Users
    {
      get { return this.users; }
      set { this.users = value; }
    }

    /// <summary>
    /// The user association between a role and a user. Needed to add or remove a user 
    /// from a role.
    /// </summary>
    public virtual UserRoleAssociation UserAssociation
    {
      get { return this.userAssociation; }
      set { this.userAssociation = value; }
    }

    /// <summary>
    /// A collection of associated Rewards.
    /// </summary>
    public virtual Commerce.Catalog.Rewards Rewards
    {
      get { return this.rewards; }
      set { this.rewards = value; }
    }

    /// <summary>
    /// The reward association between a role and a reward. Needed to add or remove a reward 
    /// from a role.
    /// </summary>
    public virtual RewardRoleAssociation RewardAssociation
    {
      get { return this.rewardAssociation; }
      set { this.rewardAssociation = value; }
    }

    /// <summary>
    /// A collection of associated Account History Types.
    /// </summary>
    public virtual Membership.AccountHistoryTypes AccountHistoryTypes
    {
      get { return this.accountHistoryTypes; }
      set { this.accountHistoryTypes = value; }
    }

    /// <summary>
    /// The account history type association between a role and an account history type. Needed to add or remove an account history type 
    /// from a role.
    /// </summary>
    public virtual RoleAccountHistoryTypeAssociation AccountHistoryTypeAssociation
    {
      get { return this.accountHistoryTypeAssociation; }
      set { this.accountHistoryTypeAssociation = value; }
    }

    /// <summary>
    /// A consolidated check to determine if the object has been loaded.
    /// </summary>
    public virtual bool Loaded
    {
      get
      {
        // A role counts as loaded whenever its id is non-zero, even if the id was set by hand and
        // never read from the database. Save uses this flag to pick update over insert.
        if (this.roleId != 0)
          return true;
        else
          return false;
      }
    }

		#endregion


		#region Public Methods
    /// <summary>
    /// Loads all the processes associated with the role.
    /// </summary>
    [Obsolete("This property has been deprecated.")]
    public virtual void GetProcesses()
    {
      try
      {
        //set the message variables to nothing
        this.messageNumber = 0;
        this.messageText = "";

        this.processes.RoleIdFilter = this.roleId;
        this.processes.Load();
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Loads all the information for a record, including the join tables.
    /// </summary>
    /// <param name="roleId">The role id of the record to load.</param>
    public virtual void Load(int roleId)
    {
      string methodTextLocal = "";

      try
      {
        //set the message variables to nothing
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        methodTextLocal = "Loading for role id: " + roleId;
        //load the role class based on the role id
        this.roleId = roleId;
        this.code = "";

        Load();
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
    }

    /// <summary>
    /// Loads all the information for a record, including the join tables.
    /// </summary>
    /// <param name="code">The role code of the record to load.</param>
    public virtual void Load(string code)
    {
      string methodTextLocal = "";

      try
      {
        //set the message variables to nothing
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        // A null code fails here and surfaces as a VaultException from the general catch.
        methodTextLocal = "Loading for role code: " + code.ToString();
        //load the role class based on the role code
        this.roleId = 0;
        this.code = code;
        Load();
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
    }

    /// <summary>
    /// Loads the information for a single record from the database
    /// based on the roleId.
    /// </summary>
    public virtual void Load()
    {
      string methodTextLocal = "";
      SqlAccessor sqlAccessor = null;
      ArrayList parameters = null;
      SqlDataReader reader = null;
      try
      {
        //set the message variables to nothing
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        methodTextLocal = "Creating instances of objects";
        sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
        parameters = new ArrayList();

        // A non-zero id takes precedence over the code. The two checks also act as probes: a
        // failed probe sets message 100, which SetValues clears on a hit and the not-found branch
        // overwrites with 1000.
        if (this.IsValidRoleId()) // try to retrieve by pk
        {
          methodTextLocal = "Adding parameters";
          parameters.Add(new SqlAccessor.Parameter("@RoleID", SqlAccessor.DataTypes.Int32, SqlAccessor.ParamDirections.Input, this.roleId, 4));

          methodTextLocal = "Retrieving data";
          reader = sqlAccessor.RunSPReturnDataReader(this.SP_GETBYIDNAME, ref parameters);
        }
        else if (this.IsValidCode()) // try to retrieve by code
        {
          methodTextLocal = "Adding parameters";
          // Size 24 matches the length limit IsValidCode enforces.
          parameters.Add(new SqlAccessor.Parameter(CODEPARAM, SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, this.code, 24));

          methodTextLocal = "Retrieving data";
          reader = sqlAccessor.RunSPReturnDataReader(this.SP_GETBYCODENAME, ref parameters);
        }
        else
        {
          // With neither an id nor a code, no query runs, and the message-100 text from
          // IsValidCode is left for the caller.
          return;
        }

        // Only the first row returned is read; any further rows are ignored.
        if (reader.Read())
        {
          this.SetValues(reader);
        }
        else
        {
          this.messageText = "No records were found for role id: " + roleId.ToString();
          this.messageCode = "Business.Security.Role.Load.RoleNotFound";
          this.messageParams.Add("#m#RoleId#m#", this.roleId);
          // 1000 marks "not found"; Load(bool) uses a non-zero number to skip loading the
          // children.
          this.messageNumber = 1000;
        }
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
      finally
      {
        sqlAccessor = null;
        parameters = null;

        // The reader is still null when the method returned early without a query, so it is closed
        // only if one was opened.
        if (reader != null)
        {
          reader.Close();
          reader = null;
        }
      }
    }

		/// <summary>
		/// Loads the information for a a role record, as well as the child objects.
		/// </summary>
    /// <param name="loadAssociatedObjects">This flag determines if the associated processes and users are loaded.</param>
		public virtual void Load(bool loadAssociatedObjects)
		{
			string methodTextLocal = "";
			try
			{
				methodTextLocal = "Loading the role object";
				Load();

        // Covers both "not found" (1000) and "no key given" (100); children are never loaded for a
        // role that did not load.
        if (this.messageNumber != 0)
          return;

        if (loadAssociatedObjects)
        {
          LoadProcesses();
          LoadUsers();
        }
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
		}

    /// <summary>
    /// Loads the collection of associated Processes.
    /// </summary>
    public virtual void LoadProcesses()
    {
      try
      {
        //set the message variables to nothing
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        this.processes.Filter.Add(Processes.FilterOptions.RoleId, roleId);
        this.processes.Load();

				if(processes.MessageNumber != 0)
				{
					messageNumber = 1000;
          messageText = processes.MessageText;
          messageCode = processes.MessageCode;
          this.messageParams = processes.MessageParams;
				}
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Loads the collection of associated Users.
    /// </summary>
    public virtual void LoadUsers()
    {
      try
      {
        //set the message variables to nothing
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        this.users.Filter.Add(Users.FilterOptions.RoleId, roleId);
        this.users.Load();

        if (users.MessageNumber != 0)
        {
          messageNumber = 1000;
          messageText = users.MessageText;
          messageCode = users.MessageCode;
          this.messageParams = users.MessageParams;
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

    /// <summary>
    /// Loads the collection of associated Rewards.
    /// </summary>
    public virtual void LoadRewards()
    {
      try
      {
        //set the message variables to nothing
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        this.rewards.Filter.Add(Rewards.FilterOptions.RoleId, roleId);
        this.rewards.Load();

        if (rewards.MessageNumber != 0)
        {
          messageNumber = 1000;
          messageText = rewards.MessageText;
          messageCode = rewards.MessageCode;
          this.messageParams = rewards.MessageParams;
        }
      }
      catch (Exception ex)
      {
        throw ex;
      }
    }

		/// <summary>
		/// Sets the object properties from a dataset.
		/// </summary>
		/// <param name="row">The row of data the properties will come from.</param>
		public virtual void SetValues(System.Data.DataRowView row)
		{
			string processText = "";

			try
			{
				//initialize the messages
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				processText = "Getting RoleID from the dataset";
				// Both SetValues overloads read the same five columns, which GetRole and
				// GetRoleByCode must return under these names.
				this.roleId = SqlAccessor.GetIntValue(row, ROLEIDFIELD);

				processText = "Getting Name from the dataset";
				this.name = SqlAccessor.GetStringValue(row, NAMEFIELD);

				processText = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(row, CODEFIELD);

				processText = "Getting Descr from the dataset";
				this.descr = SqlAccessor.GetStringValue(row, DESCRFIELD);

				processText = "Getting AdjustmentLimit from the dataset";
				this.adjustmentLimit = SqlAccessor.GetIntValue(row, ADJUSTMENTLIMITFIELD);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", processText, true, false);
			}
		}


		/// <summary>
		/// Sets the object properties from a data reader.
		/// </summary>
		/// <param name="reader">The reader the properties will come from.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string processText = "";

			try
			{
				//initialize the messages
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				processText = "Getting RoleID from the dataset";
				this.roleId = SqlAccessor.GetIntValue(reader, ROLEIDFIELD);

				processText = "Getting Name from the dataset";
				this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

				processText = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);

				processText = "Getting Descr from the dataset";
				this.descr = SqlAccessor.GetStringValue(reader, DESCRFIELD);

				processText = "Getting AdjustmentLimit from the dataset";
				this.adjustmentLimit = SqlAccessor.GetIntValue(reader, ADJUSTMENTLIMITFIELD);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", processText, true, false);
			}
		}


		/// <summary>
		///Saves the record to the database. Figures out if data is new or existing
		/// and executes the appropriate save.
		/// </summary>
		public virtual void Save()
		{
			string methodTextLocal = "";
      
			try
			{
				//initialize the messages
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// Insert or update follows Loaded alone. A new object given a RoleId goes to the
				// update procedure.
				if (Loaded)  // save existing code
				{
					methodTextLocal = "Saving Role: " + this.roleId;
					SaveExisting();
				}
				else // save new code
				{
					methodTextLocal = "Saving new Role record";
					SaveNew();
				}
        
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
		}


		/// <summary>
		/// Enlisted in a Transaction. Saves the record to 
		/// the database.  Figures out if data is new or existing
		/// and executes the appropriate save.
		/// </summary>
		public virtual void Save(ref System.Data.SqlClient.SqlConnection conn,
		  ref System.Data.SqlClient.SqlTransaction trans)
		{
			string methodTextLocal = "";

			try
			{
				//initialize the messages
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				if (Loaded)  // save existing code
				{
					methodTextLocal = "Saving Role: " + this.roleId;
					SaveExisting(ref conn, ref trans);
				}
				else // save new code
				{
					methodTextLocal = "Saving new Role record";
					SaveNew(ref conn, ref trans);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
		}
    
    /// <summary>
    /// Use this public method to save the role object (whether new or existing) with all of the related child objects.
    /// </summary>
    /// <param name="saveAssociatedObjects">This flag determines if the associated objects will be saved with the Save().</param>
    public virtual void Save(bool saveAssociatedObjects)
    {
      string methodTextLocal = "";
      SqlAccessor sqlAccessor = null;
      SqlConnection conn = null;
      SqlTransaction trans = null;
      bool committed = false;

      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        // conn and trans start null and are passed down by reference. The finally block finalizes
        // only what a callee actually set.
        sqlAccessor = new SqlAccessor(this.ConnectionStringKey);  // the connection string key will have been set on the fetch, so we're
        // going to grab that connection and leave it as is for future calls

        if (!this.Loaded)  // save new role
        {
          methodTextLocal = "Saving a new Role.";

          this.SaveNew(ref conn, ref trans);
          // A validation failure (100) returns here without an exception, and committed stays
          // false when the transaction is finalized.
          if (this.MessageNumber != 0)
            return;
        }
        else  // save existing role
        {
          methodTextLocal = "Saving an existing Role.";

          this.SaveExisting(ref conn, ref trans);
          if (this.MessageNumber != 0)
            return;
        }

        // save associated objects
        if (saveAssociatedObjects)
        {
          methodTextLocal = "Saving associated processes";
          // Links are saved after the role so a new role already has its database id. Only
          // processes and users are covered here; rewards and account history types are saved
          // through their own methods.
          this.SaveProcesses(ref conn, ref trans);

          if (this.MessageNumber != 0)
            return;
  
          methodTextLocal = "Saving associated users";
          this.SaveUsers(ref conn, ref trans);

          if (this.MessageNumber != 0)
            return;
        }
        // The only place committed becomes true: every step has passed and none left a message.
        committed = true;

      }
      catch (VaultException ex)
      {
        committed = false;
        throw ex;
      }
      catch (Exception ex)
      {
        committed = false;
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
      finally
      {
        if(trans != null)
          sqlAccessor.FinalizeTransaction(ref trans, committed);

        if(conn != null)
          sqlAccessor.FinalizeConnection(ref conn);

        sqlAccessor = null;
      }
    }

    /// <summary>
    /// Syncs the db with the current process collection included in the role object.
    /// </summary>
    public virtual void SaveProcesses()
    {
      // Wraps SaveProcesses(ref, ref) with its own connection and transaction handling, finalizing
      // whatever the inner call opened.
      string methodTextLocal = "";
      SqlAccessor sqlAccessor = null;
      SqlConnection conn = null;
      SqlTransaction trans = null;

      bool committed = true;
			
      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        sqlAccessor = new SqlAccessor(this.ConnectionStringKey);  // the connection string key will have been set on the fetch, so we're
        // going to grab that connection and leave it as is for future calls

        methodTextLocal = "Saving process values for role" + roleId.ToString();

        this.SaveProcesses(ref conn, ref trans);
        if (this.messageNumber != 0)
          committed = false;

      }
      catch (VaultException ex)
      {
        committed = false;
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        committed = false;
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
      finally
      {
        if(trans != null)
          sqlAccessor.FinalizeTransaction(ref trans, committed);

        if(conn != null)
          sqlAccessor.FinalizeConnection(ref conn);

        trans = null;
        conn = null;
        sqlAccessor = null;
      }
    }

    /// <summary>
    /// Syncs the db with the current process collection included in the role object.This method requires a Transaction
    /// </summary>
    public virtual void SaveProcesses(ref SqlConnection conn, ref SqlTransaction trans)
    {
      string methodTextLocal = "";

      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        methodTextLocal = "Saving processes for role " + roleId.ToString();

        //load the original process and compare with the new collection
        Processes originalProcesses = Factory.CurrentFactory.CreateProcesses();
        originalProcesses.Filter.Add(Processes.FilterOptions.RoleId, roleId);
        originalProcesses.Load();

        // delete any unselected rows
        foreach (Process origProcess in originalProcesses)
        {
          // A process that is missing from the in-memory collection counts as unselected, so an
          // empty in-memory collection removes every link this role has.
          Process currProcess = processes.FindById(origProcess.ProcessId);

          if (currProcess == null || !currProcess.RoleAssociation.Selected)
          {
            // The delete goes through the association on the copy loaded from the database, not
            // through the in-memory object.
            origProcess.RoleAssociation.Delete(ref conn, ref trans);
            if (origProcess.RoleAssociation.MessageNumber != 0)
            {
              // Stops at the first failure and reports it as 1000 with the child's text, code and
              // parameters. Deletes done before this point have already run on the same connection
              // and transaction.
              messageNumber = 1000;
              messageText = origProcess.RoleAssociation.MessageText;
              messageCode = origProcess.RoleAssociation.MessageCode;
              this.messageParams = origProcess.RoleAssociation.MessageParams;

              return;
            }
          }
        }

        // add any new selected rows
        foreach (Process currProcess in this.processes)
        {
          // Only links absent from the database are inserted, so saving the same selection twice
          // creates no duplicate rows.
          if (currProcess.RoleAssociation.Selected
            && originalProcesses.FindById(currProcess.ProcessId) == null)
          {
            // Stamp the current id first; after SaveNew this is the id the insert just returned,
            // which is why the role itself must be saved before any links.
            currProcess.RoleAssociation.RoleId = this.roleId;

            currProcess.RoleAssociation.Save(ref conn, ref trans);
            if (currProcess.RoleAssociation.MessageNumber != 0)
            {
              messageNumber = 1000;
              messageText = currProcess.RoleAssociation.MessageText;
              messageCode = currProcess.RoleAssociation.MessageCode;
              this.messageParams = currProcess.RoleAssociation.MessageParams;

              return;
            }
          }
        }

        // Success keeps messageNumber at 0 but fills the text and code, so callers must test
        // MessageNumber rather than the text.
        messageText = "Role processes saved successfully.";
        messageCode = "Business.Security.Role.SaveProcesses.RoleProcessesSaveSuccessful";
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
    }

    /// <summary>
    /// Syncs the db with the current user collection included in the role object.
    /// </summary>
    public virtual void SaveUsers()
    {
      // Same wrapper pattern as SaveProcesses(), for the user links.
      string methodTextLocal = "";
      SqlAccessor sqlAccessor = null;
      SqlConnection conn = null;
      SqlTransaction trans = null;

      bool committed = true;
			
      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        sqlAccessor = new SqlAccessor(this.ConnectionStringKey);  // the connection string key will have been set on the fetch, so we're
        // going to grab that connection and leave it as is for future calls

        methodTextLocal = "Saving process values for role" + roleId.ToString();

        this.SaveUsers(ref conn, ref trans);
        if (this.messageNumber != 0)
          committed = false;

      }
      catch (VaultException ex)
      {
        committed = false;
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        committed = false;
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
      finally
      {
        if(trans != null)
          sqlAccessor.FinalizeTransaction(ref trans, committed);

        if(conn != null)
          sqlAccessor.FinalizeConnection(ref conn);

        trans = null;
        conn = null;
        sqlAccessor = null;
      }
    }

    /// <summary>
    /// Syncs the db with the current user collection included in the role object.This method requires a Transaction
    /// </summary>
    public virtual void SaveUsers(ref SqlConnection conn, ref SqlTransaction trans)
    {
      // Same diff as SaveProcesses: delete database links that are unselected or missing in
      // memory, insert selected ones not yet linked.
      string methodTextLocal = "";

      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        methodTextLocal = "Loading old users.";

        //load the original users and compare with the new collection
        Users originalUsers = Factory.CurrentFactory.CreateUsers();
        originalUsers.Filter.Add(Users.FilterOptions.RoleId, roleId);
        originalUsers.Load();

        methodTextLocal = "Deleting old users that are no longer selected.";
        // delete any unselected rows
        foreach (User origUser in originalUsers)
        {
          // A user missing from the in-memory collection counts as unselected.
          User currUser = users.FindById(origUser.UserId);

          if (currUser == null || !currUser.RoleAssociation.Selected)
          {
            origUser.RoleAssociation.Delete(ref conn, ref trans);
            if (origUser.RoleAssociation.MessageNumber != 0)
            {
              messageNumber = 1000;
              messageText = origUser.RoleAssociation.MessageText;
              messageCode = origUser.RoleAssociation.MessageCode;
              this.messageParams = origUser.RoleAssociation.MessageParams;

              return;
            }
          }
        }

        methodTextLocal = "Saving users that are selected.";
        // add any new selected rows
        foreach (User currUser in this.users)
        {
          // Only users not already linked are inserted, so repeated saves add no duplicates.
          if (currUser.RoleAssociation.Selected
            && originalUsers.FindById(currUser.UserId) == null)
          {
            // The role id is stamped before saving so that a freshly inserted role is linked under
            // its new id.
            currUser.RoleAssociation.RoleId = this.roleId;

            currUser.RoleAssociation.Save(ref conn, ref trans);
            if (currUser.RoleAssociation.MessageNumber != 0)
            {
              messageNumber = 1000;
              messageText = currUser.RoleAssociation.MessageText;
              messageCode = currUser.RoleAssociation.MessageCode;
              this.messageParams = currUser.RoleAssociation.MessageParams;

              return;
            }
          }
        }

        messageText = "Role users saved successfully.";
        messageCode = "Business.Security.Role.SaveUsers.RoleUsersSaveSuccessful";
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
    }

    /// <summary>
    /// Syncs the db with the current account history type collection included in the role object.
    /// </summary>
    public virtual void SaveAccountHistoryTypes()
    {
      // Same wrapper pattern, for the account history type links.
      string methodTextLocal = "";
      SqlAccessor sqlAccessor = null;
      SqlConnection conn = null;
      SqlTransaction trans = null;

      bool committed = true;
			
      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        sqlAccessor = new SqlAccessor(this.ConnectionStringKey);  // the connection string key will have been set on the fetch, so we're
        // going to grab that connection and leave it as is for future calls

        methodTextLocal = "Saving event values for role" + roleId.ToString();

        this.SaveAccountHistoryTypes(ref conn, ref trans);
        if (this.messageNumber != 0)
          committed = false;

      }
      catch (VaultException ex)
      {
        committed = false;
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        committed = false;
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
      finally
      {
        if(trans != null)
          sqlAccessor.FinalizeTransaction(ref trans, committed);

        if(conn != null)
          sqlAccessor.FinalizeConnection(ref conn);

        trans = null;
        conn = null;
        sqlAccessor = null;
      }
    }

    /// <summary>
    /// Syncs the db with the current account history type collection included in the role object. This method requires a Transaction.
    /// </summary>
    public virtual void SaveAccountHistoryTypes(ref SqlConnection conn, ref SqlTransaction trans)
    {
      string methodTextLocal = "";

      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();
        
        methodTextLocal = "Loading all acount history types for reference.";
        // Loads every account history type in the database, not just this role's, so this step
        // grows with the whole table.
        Membership.AccountHistoryTypes allEvents = Membership.Factory.CurrentFactory.CreateAccountHistoryTypes();
        allEvents.Load();

        methodTextLocal = "Loading old account history types for this role.";
        Membership.AccountHistoryTypes assocEvents = Membership.Factory.CurrentFactory.CreateAccountHistoryTypes();
        assocEvents.Filter.Add(Membership.AccountHistoryTypes.FilterOptions.RoleId, this.roleId);
        assocEvents.Load();

        // test each event in db; if they are not attached to the role, attach them with false true values
        foreach (Membership.AccountHistoryType evt in allEvents)
        {
          // Unlike the other syncs, this one never deletes. It first makes sure every type has an
          // association row for this role, inserting a row with every flag false where none
          // exists. Example: types {A, B, C}, database links {A}, memory holds {B}; only C gets a
          // new all-false row here.
          if (assocEvents.FindById(evt.AccountHistoryTypeId) == null)  // event is not attached to role; attach it with false 'true' values
          {
            // Types already in the in-memory collection are left to the second loop, so each type
            // is saved at most once in this loop.
            if (this.accountHistoryTypes.FindById(evt.AccountHistoryTypeId) == null)  // event is not attached to role yet
            {
              RoleAccountHistoryTypeAssociation temp = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRoleAccountHistoryTypeAssociation();
              temp.RoleId = this.roleId;
              temp.AccountHistoryTypeId = evt.AccountHistoryTypeId;

              // set select flags
              temp.AdjustmentSelectFlag = false;
              temp.DispositionSelectFlag = false;
              temp.FollowUpEventSelectFlag = false;
              temp.FollowUpShowFlag = false;
              temp.AccountHistoryShowFlag = false;
              
              methodTextLocal = "Saving event/role association for role " + roleId;
              temp.Save(ref conn, ref trans);
              if (temp.MessageNumber != 0)
              {
                // This copies the child's own message number, where the other failure paths here
                // report 1000.
                this.messageNumber = temp.MessageNumber;
                this.messageText = temp.MessageText;
                this.messageCode = temp.MessageCode;
                this.messageParams = temp.MessageParams;
                return;
              }
            }
          }
        }

        // save the account history types associated with the role
        methodTextLocal = "Saving associations for role " + roleId.ToString();
        foreach (Membership.AccountHistoryType currAccountHistoryType in this.accountHistoryTypes)
        {
          // Every selected entry is saved, not only new ones, so flag changes on existing
          // associations are written. Unselected entries are neither saved nor removed.
          if (currAccountHistoryType.RoleAssociation.Selected)
          {
            currAccountHistoryType.RoleAssociation.RoleId = this.roleId;

            currAccountHistoryType.RoleAssociation.Save(ref conn, ref trans);
            if (currAccountHistoryType.RoleAssociation.MessageNumber != 0)
            {
              this.messageNumber = 1000;
              this.messageText = currAccountHistoryType.RoleAssociation.MessageText;
              this.messageCode = currAccountHistoryType.RoleAssociation.MessageCode;
              this.messageParams = currAccountHistoryType.RoleAssociation.MessageParams;

              return;
            }
          }
        }

        this.messageText = "Role associations saved successfully.";
        this.messageCode = "Business.Security.Role.SaveAccountHistoryTypes.RoleAccountHistoryTypesSaveSuccessful";
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
    }

    /// <summary>
    /// Syncs the db with the current reward collection included in the role object.
    /// </summary>
    public virtual void SaveRewards()
    {
      // Same wrapper pattern, for the reward links.
      string methodTextLocal = "";
      SqlAccessor sqlAccessor = null;
      SqlConnection conn = null;
      SqlTransaction trans = null;

      bool committed = true;
			
      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        sqlAccessor = new SqlAccessor(this.ConnectionStringKey);  // the connection string key will have been set on the fetch, so we're
        // going to grab that connection and leave it as is for future calls

        methodTextLocal = "Saving reward values for role" + roleId.ToString();

        this.SaveRewards(ref conn, ref trans);
        if (this.messageNumber != 0)
          committed = false;

      }
      catch (VaultException ex)
      {
        committed = false;
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        committed = false;
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
      finally
      {
        if(trans != null)
          sqlAccessor.FinalizeTransaction(ref trans, committed);

        if(conn != null)
          sqlAccessor.FinalizeConnection(ref conn);

        trans = null;
        conn = null;
        sqlAccessor = null;
      }
    }

    /// <summary>
    /// Syncs the db with the current reward collection included in the role object.This method requires a Transaction
    /// </summary>
    public virtual void SaveRewards(ref SqlConnection conn, ref SqlTransaction trans)
    {
      // Same diff as SaveProcesses: delete database links that are unselected or missing in
      // memory, insert selected rewards not yet linked.
      string methodTextLocal = "";

      try
      {
        //initialize the messages
        this.messageNumber = 0;
        this.messageText = "";
        this.messageCode = "";
        this.messageParams.Clear();

        methodTextLocal = "Loading old rewards.";

        //load the original rewards and compare with the new collection
        Commerce.Catalog.Rewards originalRewards = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog.Factory.CurrentFactory.CreateRewards();
        originalRewards.Filter.Add(Rewards.FilterOptions.RoleId, roleId);
        originalRewards.Load();

        methodTextLocal = "Deleting old rewards that are no longer selected.";
        // delete any unselected rows
        foreach (Reward origReward in originalRewards)
        {
          // A reward missing from the in-memory collection counts as unselected, so its link is
          // deleted.
          Reward currReward = rewards.FindById(origReward.RewardId);

          if (currReward == null || !currReward.RoleAssociation.Selected)
          {
            origReward.RoleAssociation.Delete(ref conn, ref trans);
            if (origReward.RoleAssociation.MessageNumber != 0)
            {
              messageNumber = 1000;
              messageText = origReward.RoleAssociation.MessageText;
              messageCode = origReward.RoleAssociation.MessageCode;
              this.messageParams = origReward.RoleAssociation.MessageParams;

              return;
            }
          }
        }

        methodTextLocal = "Saving rewards that are selected.";
        // add any new selected rows
        foreach (Reward currReward in this.rewards)
        {
          // Only rewards not already linked are inserted; rewards already linked and still
          // selected are left as they are.
          if (currReward.RoleAssociation.Selected
            && originalRewards.FindById(currReward.RewardId) == null)
          {
            // The role id must be stamped before the save so that a newly inserted role is linked
            // correctly.
            currReward.RoleAssociation.RoleId = this.roleId;

            currReward.RoleAssociation.Save(ref conn, ref trans);
            if (currReward.RoleAssociation.MessageNumber != 0)
            {
              messageNumber = 1000;
              messageText = currReward.RoleAssociation.MessageText;
              messageCode = currReward.RoleAssociation.MessageCode;
              this.messageParams = currReward.RoleAssociation.MessageParams;

              return;
            }
          }
        }

        messageText = "Role rewards saved successfully.";
        messageCode = "Business.Security.Role.SaveRewards.RoleRewardsSaveSuccessful";
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
    }

		#endregion


		#region Protected Methods

		/// <summary>
    /// Builds the parameters for a save for new role
		/// </summary>
		/// <param name="parameters">The list of built parameters</param>
		protected virtual void BuildParametersSave(ref ArrayList parameters)
		{
			string methodTextLocal = "";

			try
			{
				methodTextLocal = "Building new parameters for save new in Role.";
        // Sizes 48, 256 and 24 match the limits IsValidName, IsValidDescr and IsValidCode enforce;
        // changing one requires changing the other.
        parameters.Add(new SqlAccessor.Parameter(NAMEPARAM,  SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, this.name, 48)); 
        parameters.Add(new SqlAccessor.Parameter(DESCRPARAM, SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, this.descr, 256)); 
        parameters.Add(new SqlAccessor.Parameter(ADJUSTMENTLIMITPARAM, SqlAccessor.DataTypes.Int32, SqlAccessor.ParamDirections.Input, this.adjustmentLimit, 4));
        parameters.Add(new SqlAccessor.Parameter(CODEPARAM,  SqlAccessor.DataTypes.String, SqlAccessor.ParamDirections.Input, this.code, 24)); 
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
		}

		/// <summary>
    /// Builds the parameters for a save for new role
		/// </summary>
		/// <param name="parameters">The list of built parameters</param>
		protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
		{
			string methodTextLocal = "";

			try
			{
        BuildParametersSave(ref parameters);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
		}


		/// <summary>
    /// Builds the parameters for a save for role
		/// </summary>
		/// <param name="parameters">The list of built parameters</param>
		protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
		{
			string methodTextLocal = "";

			try
			{
				methodTextLocal = "Building parameters for save existing in Role.";
        // The update needs the id up front. The new-role variant leaves it out because the id
        // comes back from RunSPReturnNumber.
        parameters.Add(new SqlAccessor.Parameter("@RoleID", SqlAccessor.DataTypes.Int32, SqlAccessor.ParamDirections.Input, this.roleId, 4));

        BuildParametersSave(ref parameters);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
		}


		/// <summary>
    /// Save the record to the database.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string methodTextLocal = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				// If validation fails, nothing is sent to the database and no exception is thrown;
				// the 100 message from the failed check is the only signal.
				if (this.IsValidForSaveExisting())
				{
					methodTextLocal = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					BuildParametersSaveExisting(ref parameters);

					methodTextLocal = "Saving Existing Role Record";
					sqlAccessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters);

					//Set the Messages
					this.messageNumber = 0;
					this.messageText = "Role Record: " + this.roleId + " was updated successfully.";
          this.messageCode = "Business.Security.Role.SaveExisting.RoleUpdateSuccessful";  //update success
					// Save clears the message parameters first, so this key is added once per
					// save.
					this.messageParams.Add("#m#RoleId#m#", this.roleId);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}    
		}

		/// <summary>
    /// Save the record to the database.  Requires a Transaction
		/// </summary>
		protected virtual void SaveExisting(ref System.Data.SqlClient.SqlConnection conn,
      ref System.Data.SqlClient.SqlTransaction trans)
		{
			string methodTextLocal = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				if (this.IsValidForSaveExisting())
				{
					methodTextLocal = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					BuildParametersSaveExisting(ref parameters);
					methodTextLocal = "Saving Existing Role Record";
					sqlAccessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

					//Set the Messages
					this.messageNumber = 0;
					this.messageText = "Role Record: " + this.roleId + " was updated successfully.";
          this.messageCode = "Business.Security.Role.SaveExisting.RoleUpdateSuccessful";  //update success
					this.messageParams.Add("#m#RoleId#m#", this.roleId);
				}
			}
			catch (VaultException ex)
			{
        sqlAccessor.FinalizeTransaction(ref trans, false);
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
			finally
			{
				parameters = null;
			}
		}


		/// <summary>
		/// Save the record to the database.
		/// </summary>
		protected virtual void SaveNew()
		{
			string methodTextLocal = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				// Same rule: a failed check skips the insert, keeps the id at 0 and leaves the 100
				// message set.
				if (this.IsValidForSaveNew())
				{
					methodTextLocal = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					BuildParametersSaveNew(ref parameters);

					methodTextLocal = "Creating New Role Record";
					// The procedure returns the new id through @RoleID. Once it is stored, Loaded
					// is true, so a second Save() updates the row instead of inserting it again.
					this.roleId = sqlAccessor.RunSPReturnNumber(this.SP_SAVENEWNAME, "@RoleID", ref parameters);
					
					//Set the Messages
					this.messageNumber = 0;
					this.messageText = "Role Record: " + this.roleId + " was inserted successfully.";
          this.messageCode = "Business.Security.Role.SaveNew.RoleInsertSuccessful";  //insert success
					this.messageParams.Add("#m#RoleId#m#", this.roleId);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Save the record to the database.
		/// </summary>
		protected virtual void SaveNew(ref System.Data.SqlClient.SqlConnection conn,
		  ref System.Data.SqlClient.SqlTransaction trans)
		{
			string methodTextLocal = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				if (this.IsValidForSaveNew())
				{
					methodTextLocal = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					BuildParametersSaveNew(ref parameters);
					methodTextLocal = "Creating New Role Record";
					// Same id capture as SaveNew(), but run on the caller's connection and
					// transaction.
					this.roleId = sqlAccessor.RunSPReturnNumber(this.SP_SAVENEWNAME, "@RoleID", ref parameters,
						ref conn, ref trans);
					//Set the Messages
					this.messageNumber = 0;
					this.messageText = "Role Record: " + this.roleId + " was inserted successfully.";
          this.messageCode = "Business.Security.Role.SaveNew.RoleInsertSuccessful";  //insert success
					this.messageParams.Add("#m#RoleId#m#", this.roleId);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodTextLocal, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
    /// <summary>
    /// When overridden in a child class, this function will retrieve all the related child objects and fill the data into
    /// this parent class.
    /// Additionally, the sub class may provide arguments of what child objects to return.
    /// </summary>
		[Obsolete("This function has been deprecated. Use the Load(loadChildObjects) method or the individual methods to load the child objects. eg: LoadProcesses, LoadUsers")]
		protected virtual void LoadRelatedObjects()
		{
      string methodTextLocal = "";
      try
      {
        if(this.getProcesses)
        {
          methodTextLocal = "Retrieving Processes for Role: " + this.roleId;
          this.processes.RoleIdFilter = this.roleId;
          this.processes.Load();
          //Processes must be Sorted by name by default
          this.processes.AddSort(Obvifen.PRIVAVEX.Vault.Core.Business.Security.Processes.SortOptions.NameAsc);
          this.processes.Sort();
        }
      }
      catch (VaultException ex)
      {
        ex.Handle(ex);
        throw ex;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodTextLocal, true, false);
      }
		}

		/// <summary>
		/// Checks to make sure the current class is correct and valid for the save
		/// function the class is about to perform.
		/// </summary>
		/// <returns><see langword="true" /> or <see langword="false" /></returns>
		protected virtual bool IsValidForSave()
		{
			string methodText = "";

			try
			{
				methodText = "Checking field validity";

				// Checks run in this order and the first failure sets the message, so only one
				// problem is reported per attempt.
				if (!this.IsValidName())
					return false;
				if (!this.IsValidDescr())
					return false;
				if (!this.IsValidCode())
					return false;
        if (!this.IsValidAdjustmentLimit())
          return false;

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodText, true, false);
			}
		}
		/// <summary>
		/// Checks to make sure the current class is correct and valid for the save
		/// function the class is about to perform.
		/// </summary>
		/// <returns><see langword="true" /> or <see langword="false" /></returns>
		protected virtual bool IsValidForSaveNew()
		{
			string methodText = "";

			try
			{
				methodText = "Validating Role object for save";

        return IsValidForSave();
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodText, true, false);
			}
		}
		/// <summary>
		/// Checks to make sure the current class is correct and valid for the save
		/// function the class is about to perform.
		/// </summary>
		/// <returns><see langword="true" /> or <see langword="false" /></returns>
		protected virtual bool IsValidForSaveExisting()
		{
			string methodText = "";

			try
			{
				methodText = "Validating Role object for save";

				// Field checks run before the id check, so a blank name is reported even when the
				// id is also 0.
				if(!IsValidForSave())
					return false;
        if (!this.IsValidRoleId())
          return false;
        
        return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodText, true, false);
			}
		}

    /// <summary>
    /// Checks to verify if the value was set
    /// </summary>
    /// <returns><see langword="true" /> or <see langword="false" /></returns>
    protected virtual bool IsValidRoleId()
    {
      string methodText = "";
      try
      {
        methodText = "Checking RoleId";
        // 0 is the "not assigned" value; the same test drives Loaded and the choice between insert
        // and update.
        if (this.roleId == 0)
        {
          this.messageNumber = 100;
          this.messageText = "Please assign a valid role id.";
          this.messageCode = "Business.Security.Role.IsValidRoleId.RoleIdNotSpecified";
          return false;
        }
      
        return true;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodText, true, false);
      }
    }

		/// <summary>
		/// Checks to make sure the value for Name is correct
		/// </summary>
		/// <returns><see langword="true" /> or <see langword="false" /></returns>
		protected virtual bool IsValidName()
		{
			string methodText = "";
			try
			{
				//Check the Name
				if (this.name == null || this.name.Trim().Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Name property.";
          this.messageCode = "Business.Security.Role.IsValidName.NameNotSpecified";
					return false;
				}
				if (!SqlAccessor.IsValidVarChar(name, 48))
				{
					this.messageNumber = 100;
					this.messageText = "The Name property exceeds the allowable length of the field.";
          this.messageCode = "Business.Security.Role.IsValidName.NameTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodText, true, false);
			}
		}
		/// <summary>
		/// Checks to make sure the value for Descr is correct
		/// </summary>
		/// <returns><see langword="true" /> or <see langword="false" /></returns>
		protected virtual bool IsValidDescr()
		{
			string methodText = "";
			try
			{
				//Check the Descr
				if (this.descr == null || this.descr.Trim().Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Description property.";
          this.messageCode = "Business.Security.Role.IsValidDescr.DescriptionNotSpecified";
					return false;
				}
				if (!SqlAccessor.IsValidVarChar(descr, 256))
				{
					this.messageNumber = 100;
					this.messageText = "The Description property exceeds the allowable length of the field.";
          this.messageCode = "Business.Security.Role.IsValidDescr.DescriptionTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodText, true, false);
			}
		}

		/// <summary>
		/// Checks to make sure the value for Code is correct
		/// </summary>
		/// <returns><see langword="true" /> or <see langword="false" /></returns>
		protected virtual bool IsValidCode()
		{
			string methodText = "";
			try
			{
				//Check the Code
				if (this.code == null || this.code.Trim().Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the code property.";
          this.messageCode = "Business.Security.Role.IsValidCode.CodeNotSpecified";
					return false;
				}
				if (!SqlAccessor.IsValidVarChar(code, 24))
				{
					this.messageNumber = 100;
					this.messageText = "The code property exceeds the allowable length of the field.";
          this.messageCode = "Business.Security.Role.IsValidCode.CodeTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", methodText, true, false);
			}
		}

    /// <summary>
    /// Checks to make sure the value for AdjustmentLimit is correct
    /// </summary>
    /// <returns><see langword="true" /> or <see langword="false" /></returns>
    protected virtual bool IsValidAdjustmentLimit()
    {
      string methodText = "";
      try
      {
        // Zero is an accepted limit; only negative values are rejected.
        if (this.adjustmentLimit < 0)
        {
          this.messageNumber = 100;
          this.messageText = "The adjustment limit cannot be negative.";
          this.messageCode = "Business.Security.Role.IsValidAdjustmentLimit.AdjustmentLimitNotValid";
          return false;
        }
        return true;
      }
      catch (Exception ex)
      {
        throw new VaultException(ex, "", methodText, true, false);
      }
    }

		#endregion

	}
}
