/*
 * Holds one process record (an id, a name, a description and a code) and the roles linked to it.
 * It loads and saves the record through stored procedures run by SqlAccessor. Load looks the
 * record up by id when processId is nonzero, and by code otherwise. Save updates when the id is
 * nonzero and otherwise inserts, storing the id the procedure returns. Each public method first
 * resets the inherited message fields and then reports outcomes through messageNumber rather than
 * by throwing: 0 means success, 100 means invalid input, and 1000 means not found or a failed
 * child operation. Role links are synced by deleting stored links that are no longer selected and
 * saving selected ones that are not yet stored.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
	{
	public class Process : VaultObjectBase, iVaultDataObject
		{
       		
		#region Fields
		/// <summary>
		/// Column names read from a data reader or row by the two SetValues overloads.
		/// </summary>
		private const string PROCESSIDFIELD = "ProcessID";
		private const string DESCRIPTIONFIELD = "Descr";
		private const string NAMEFIELD = "Name";
		private const string CODEFIELD = "Code";
		
		/// <summary>
		/// Stored procedure parameter names. PROCESSIDPARAM is also the name under which SaveNew
		/// receives the new id.
		/// </summary>
		private const string PROCESSIDPARAM = "@ProcessID";
		private const string NAMEPARAM = "@Name";
		private const string DESCRIPTIONPARAM = "@Descr";
		private const string CODEPARAM = "@Code";
		/// <summary>
		/// The procedure names are virtual properties rather than constants, so a subclass can
		/// override them and point every load and save at other procedures.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
			{
			get{return "SaveExistingProcess";}
			}

		protected virtual string SP_SAVENEWNAME
			{
			get {return "SaveNewProcess";	}
			}
		protected virtual string SP_GETBYIDNAME 
			{
			get {return "GetProcess";	}
			}
		protected virtual string SP_GETBYCODENAME 
			{
			get {return "GetProcessByCode";	}
			}
		
		/// <summary>
		/// Zero means the record is not stored yet. This value decides Loaded, which lookup Load
		/// uses, and whether Save updates or inserts.
		/// </summary>
		protected int processId = 0;
		protected string name = "";
		protected string description = "";
		protected string code = "";
		
		/// <summary>
		/// Stays null until LoadRoles or the Roles setter fills it. SaveRoles reads it to decide
		/// which role links to keep.
		/// </summary>
		protected Roles roles = null;
		protected RoleProcessAssociation roleAssociation = null;
		#endregion
		
		#region Constructors
		/// <summary>
		/// Every constructor chains here, so each instance gets its association object from the
		/// current factory.
		/// </summary>
		public Process()
			{
			roleAssociation = Factory.CurrentFactory.CreateRoleProcessAssociation();
			}
		
		/// <summary>
		/// Only sets the id and does not read the database, so Loaded is true before any record has
		/// been confirmed to exist.
		/// </summary>
		public Process(int processId) : this()
			{
			this.processId = processId;
			}
		
		/// <summary>
		/// Leaves processId at 0, so a later Save takes the insert path.
		/// </summary>
		public Process(string name, string description) : this()
			{
			this.name = name;
			this.description = description;
			}
		#endregion

		#region Properties
		public virtual int ProcessId
			{
			get{return processId;}
			set{processId=value;}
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

		public virtual Roles Roles
			{
			get { return roles; }
			set {roles = value;}
			}

		/// <summary>
		/// True whenever processId is nonzero. That holds after a found load, after an insert, or
		/// straight after the id constructor, even when no such record exists.
		/// </summary>
		public virtual bool Loaded
			{
			get
				{
				if (processId != 0)
					{
					return true;
					}
				else
					{
					return false;
					}
				}
			}

		public virtual RoleProcessAssociation RoleAssociation
			{
			get { return roleAssociation; }
			set { roleAssociation = value; }
			}
		#endregion

		#region Methods
		
		#region Load Methods	
		/// <summary>
		/// Clears code so that Load takes the id path. Id 0 ends with message 100 and no read. A
		/// VaultException is handled here and rethrown.
		/// </summary>
		public virtual void Load(int processId)
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				step = "Loading for process id: " + processId.ToString();

				this.processId = processId;
                code = "";
				
				Load();
				}
			catch(VaultException ve)
				{
				ve.Handle(ve, "");
				throw ve;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		/// <summary>
		/// Zeroes the id because Load checks the id first. Without this, loading id 7 and then
		/// calling Load("X") would reload 7.
		/// </summary>
		public virtual void Load(string code)
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				step = "Loading for process code: " + code;

				processId = 0;
				this.code = code;
				
				Load();
				}
			catch(VaultException ve)
				{
				ve.Handle(ve, "");
				throw ve;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		/// <summary>
		/// Reads one record by id, or by code if the id is 0, and copies its columns into the
		/// fields. A missing record is reported as message 1000, not as an exception.
		/// </summary>
		public virtual void Load()
			{
			string step = "";
			SqlAccessor sqlAccessor				= null;
			ArrayList parameters				= null;
			System.Data.SqlClient.SqlDataReader	reader	= null;
			try	
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				step = "Creating instances of objects";
				sqlAccessor	= new SqlAccessor(ConnectionStringKey);
				parameters	= new ArrayList();

				// The id takes precedence: when it is nonzero the code is ignored even if it is
				// set.
				if(IsValidProcessId())
					{
					step = "Adding parameters";
					parameters.Add(new SqlAccessor.Parameter(PROCESSIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, processId,4));
					step = "Retrieving data";
					reader	= sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				}
				else if(IsValidCode())
				{
					step = "Adding parameters";
					// The size of 24 matches the limit enforced by IsValidCode, which must pass
					// before this branch runs.
					parameters.Add(new SqlAccessor.Parameter(CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, code,24));
					step = "Retrieving data";
					reader	= sqlAccessor.RunSPReturnDataReader(SP_GETBYCODENAME, ref parameters);
				}
				else
				{
					// Neither key is usable. IsValidCode ran last, so its message 100 overwrites
					// the one from IsValidProcessId. The finally block still runs, with reader
					// still null.
					return;
				}

				
				// Only the first row is used; any further rows returned by the procedure are
				// ignored.
				if(reader.Read())
					SetValues(reader);
				else
					{
					// On the code path processId is still 0 here, so the text and the parameter
					// carry 0 rather than the code that was searched for.
					messageText = "No records were found for permission id: " + processId;
					messageCode = "Business.Security.Process.Load.ProcessNotFound";
					messageParams.Add("#m#ProcessId#m#", processId);
					messageNumber = 1000;
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				// Runs on every exit, including early returns and exceptions, so an opened reader
				// is always closed.
				sqlAccessor = null;
				parameters = null;
				if(reader != null)
					{
					reader.Close();
					reader = null;
					}
				}
			}

		/// <summary>
		/// Replaces the roles field with a new collection filtered by the current processId. It
		/// must run after the id is known, otherwise the filter uses 0.
		/// </summary>
		public virtual void LoadRoles()
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				step = "Creating instance of Roles";
				roles = Factory.CurrentFactory.CreateRoles();
				step = "Loading Roles for Process: " + processId.ToString();
				roles.Filter.Add(Roles.FilterOptions.ProcessId, processId);
				roles.Load();
				
				if(roles.MessageNumber == 0)
					{
					messageNumber = 0;
					messageText = "";
					}
				else
					{
					// The result is set to 1000 whatever number the role collection reported,
					// while its text, code and parameters are copied unchanged.
					messageNumber = 1000;
					messageText = roles.MessageText;
					messageCode = roles.MessageCode;
					messageParams = roles.MessageParams;
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}

		/// <summary>
		/// Loads the record and, if asked, its roles. Roles are fetched only when the record load
		/// leaves messageNumber at 0, so a not-found or invalid key skips them.
		/// </summary>
		public virtual void Load(bool loadAssociatedObjects)
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				step = "Loading roles for Process " + processId;

				Load();
				
				if(messageNumber != 0)
					return;
				
				
					
				if(loadAssociatedObjects)
					{
					// Empties the old collection before LoadRoles assigns a new one to the field.
					if(roles != null)
						roles.Clear();
						
					LoadRoles();
					}

				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}


		/// <summary>
		/// Same mapping as the reader overload, for callers that hold a DataRowView. It also
		/// overwrites processId, so Loaded follows the stored id.
		/// </summary>
		public virtual void SetValues(DataRowView row)
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				

				step = "Getting process Id field from data row";
				processId = SqlAccessor.GetIntValue(row,PROCESSIDFIELD);
				step = "Getting description field from data row";
				description = SqlAccessor.GetStringValue(row,DESCRIPTIONFIELD);
				step = "Getting name field from data row";
				name = SqlAccessor.GetStringValue(row,NAMEFIELD);
				step = "Getting code field from data row";
				code = SqlAccessor.GetStringValue(row,CODEFIELD);
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}

			}

	
		/// <summary>
		/// Reads the reader's current row, so Read must already have returned true, as Load ensures
		/// before calling this.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				step = "Getting process Id field from data reader";
				processId = SqlAccessor.GetIntValue(reader,PROCESSIDFIELD);
				step = "Getting description field from data reader";
				description = SqlAccessor.GetStringValue(reader,DESCRIPTIONFIELD);
				step = "Getting name field from data reader";
				name = SqlAccessor.GetStringValue(reader,NAMEFIELD);
				step = "Getting code field from data row";
				code = SqlAccessor.GetStringValue(reader,CODEFIELD);
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}

			}
		#endregion

		#region Save Methods
		/// <summary>
		/// Loaded picks the update or the insert. If validation fails, either path leaves message
		/// 100 and writes nothing.
		/// </summary>
		public virtual void Save()
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				

				if(Loaded)
					{
					step = "Saving Process: " + processId;
					SaveExisting();
					}
				else
					{
					step = "Saving new Process record";
					SaveNew();
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		/// <summary>
		/// Same choice as Save(), but runs on the caller's connection and transaction so it can be
		/// committed together with other writes.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
			{
			string step = "";
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				if(Loaded)
					{
					step = "Saving Process: " + processId;
					SaveExisting(ref conn, ref trans);
					}
				else
					{
					step = "Saving new Process record";
					SaveNew(ref conn, ref trans);
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}


		/// <summary>
		/// Saves the record and, optionally, its role links as one unit. conn and trans start null
		/// and are passed by ref, so whatever the inner calls set is shared and finalized here.
		/// </summary>
		public virtual void Save(bool saveAssociatedObjects)
			{
			string step = "";
			SqlAccessor sqlAccessor				= new SqlAccessor(ConnectionStringKey);
			SqlConnection conn					= null;
			SqlTransaction trans				= null;
			bool commitTransaction				= false;
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				step = "Saving the Process " + processId;
				Save(ref conn, ref trans);
				
				// A nonzero message returns before commitTransaction is set. The finally block
				// therefore finalizes the transaction with false.
				if(MessageNumber != 0)
					return;
				
					
				if(saveAssociatedObjects)
					{
					step = "Saving roles associated with the Process";
					SaveRoles(ref conn, ref trans);
				
					if(MessageNumber != 0)
						return;
					}


				// Reached only when both the record save and the role save left message 0.
				commitTransaction = true;
				}
			catch(VaultException t)
				{
				commitTransaction = false;
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				commitTransaction = false;
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				// Finalizes the transaction and connection only if an inner call created them;
				// otherwise they are still null and are skipped.
				if(trans != null)
					sqlAccessor.FinalizeTransaction(ref trans, commitTransaction);

				if(conn != null)
					sqlAccessor.FinalizeConnection(ref conn);

				sqlAccessor = null;
				}
			}

		#region SaveRoles
		/// <summary>
		/// Runs the role sync on its own. commitTransaction starts true and becomes false on a
		/// nonzero message or any exception.
		/// </summary>
		public virtual void SaveRoles()
			{
			string step = "";
			SqlAccessor sqlAccessor				= null;
			SqlConnection conn					= null;
			SqlTransaction trans				= null;
			bool commitTransaction				= true;
			try	
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				
				step = "Saving roles associated with a process";
				SaveRoles(ref conn, ref trans);

				if(messageNumber != 0)
					commitTransaction = false;
				}
			catch(VaultException t)
				{
				commitTransaction = false;
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				commitTransaction = false;
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				if(trans != null)
					sqlAccessor.FinalizeTransaction(ref trans, commitTransaction);

				if(conn != null)
					sqlAccessor.FinalizeConnection(ref conn);


				trans = null;
				conn = null;
				sqlAccessor = null;
				}
			}
		#endregion
		
		/// <summary>
		/// Makes the stored role links match the roles collection. Example: stored {1,2} and
		/// current roles 2 and 3, both selected, gives delete 1, keep 2, save 3. Every write goes
		/// through conn and tran.
		/// </summary>
		public virtual void SaveRoles(ref SqlConnection conn, ref SqlTransaction tran)
			{
			string step = "";
			Roles loadedRoles = null;
			try
				{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				//Load roles so that they can be deleted.
				step = "Loading old roles.";
				// A fresh collection filtered by processId gives the stored links to compare
				// against the in-memory roles.
				loadedRoles = Factory.CurrentFactory.CreateRoles();
				loadedRoles.Filter.Add(Roles.FilterOptions.ProcessId, this.processId);
				loadedRoles.Load();


				//Delete the stuff that we should be deleted.
				step = "Deleting old roles that are no longer selected.";

				foreach(Role oldRole in loadedRoles)
					{
					Role currentRole = roles.FindById(oldRole.RoleId);

					// A stored role is deleted when it is absent from the current roles or present
					// but not selected.
					if(currentRole == null || currentRole.ProcessAssociation.Selected == false)
						{
						oldRole.ProcessAssociation.Delete(ref conn, ref tran);
						
						if(oldRole.ProcessAssociation.MessageNumber != 0)
							{
							messageNumber = 1000;
							messageText = oldRole.ProcessAssociation.MessageText;
							messageCode = oldRole.ProcessAssociation.MessageCode;
							messageParams = oldRole.ProcessAssociation.MessageParams;
							// The first failure stops the remaining deletes and saves. Writes
							// already made are left on the shared transaction for the caller to
							// finalize.
							return;
							}
						}
					}


				//Save the stuff that should be saved
				step = "Saving roles that are selected.";
				foreach(Role newRole in this.roles)
					{
					//This is a role that should be saved.
					if(newRole.ProcessAssociation.Selected && loadedRoles.FindById(newRole.RoleId) == null)
						{
						// Copies the current id onto the link, so after an insert in the same
						// transaction the link uses the id just returned.
						newRole.ProcessAssociation.ProcessId = this.ProcessId;
						newRole.ProcessAssociation.Save(ref conn, ref tran);

						if(newRole.ProcessAssociation.MessageNumber != 0)
							{
							messageNumber = 1000;
							messageText = newRole.ProcessAssociation.MessageText;
							messageCode = newRole.ProcessAssociation.MessageCode;
							messageParams = newRole.ProcessAssociation.MessageParams;
							return;
							}
						}
					}
				

				
				messageNumber = 0;
				messageText = "Process roles saved succesfully.";
				messageCode = "Business.Security.Process.SaveRoles.ProcessRolesSaveSuccessful";
				}
			catch(VaultException t)
				{
				// Rethrown without Handle. The public Save(bool) and SaveRoles() catch it and call
				// Handle there.
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				loadedRoles = null;
				}
			}


		/// <summary>
		/// The sizes 48, 256 and 24 match the limits checked by IsValidName, IsValidDescr and
		/// IsValidCode, so validated values fit.
		/// </summary>
		protected virtual void BuildParametersSave(ref ArrayList parameters)
			{
			string step = "";
			try	
				{
				step = "Building new parameters for save new in Process.";
				parameters.Add(new SqlAccessor.Parameter(NAMEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input,  name,48));
				parameters.Add(new SqlAccessor.Parameter(DESCRIPTIONPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, description,256));
				parameters.Add(new SqlAccessor.Parameter(CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, code, 24));
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		/// <summary>
		/// An insert sends only name, description and code. The new id comes back through
		/// PROCESSIDPARAM in SaveNew.
		/// </summary>
		protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
			{
			string step = "";
			try	
				{
				step = "Building new parameters for save new in Process.";
				BuildParametersSave(ref parameters);
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}

		/// <summary>
		/// Adds the id first, then the same three fields used for an insert.
		/// </summary>
		protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
			{
			string step = "";
			try	
				{
				step = "Building parameters for save existing in Process.";
				parameters.Add(new SqlAccessor.Parameter(PROCESSIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, processId,4));
				BuildParametersSave(ref parameters);
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		
		
		/// <summary>
		/// If validation fails, nothing is written and the failing check's message 100 stays. On
		/// success the message is set to 0 with the id as a parameter.
		/// </summary>
		protected virtual void SaveExisting()
			{
			string step = "";
			SqlAccessor sqlAccessor				= null;
			ArrayList parameters				= null;
			try	
				{
			
				if(IsValidForSaveExisting())
					{
					step = "Creating instances of objects";
					sqlAccessor	= new SqlAccessor(ConnectionStringKey);
					parameters	= new ArrayList();
			
					BuildParametersSaveExisting(ref parameters);

					step = "Saving Existing Process Record";

					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

					messageNumber = 0;
					messageText = "Permission Record: " + processId + " was updated successfully.";
					messageCode = "Business.Security.Process.SaveExisting.ProcessUpdateSuccessful";
					messageParams.Add("#m#ProcessId#m#", processId);
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				sqlAccessor	= null;
				parameters	= null;
				}			
			}
		
		/// <summary>
		/// Same as SaveExisting(), but on the caller's connection and transaction.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
			{
			string step = "";
			SqlAccessor sqlAccessor				= null;
			ArrayList parameters				= null;
			try	
				{
			
				if(IsValidForSaveExisting())
					{
					step = "Creating instances of objects";
					sqlAccessor	= new SqlAccessor(ConnectionStringKey);
					parameters	= new ArrayList();
			
					BuildParametersSaveExisting(ref parameters);

					step = "Saving Existing Process Record";

					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

					messageNumber = 0;
					messageText = "Permission Record: " + processId + " was updated successfully.";
					messageCode = "Business.Security.Process.SaveExisting.ProcessUpdateSuccessful";
					messageParams.Add("#m#ProcessId#m#", processId);
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				sqlAccessor	= null;
				parameters	= null;
				}			
			}
		
		
		/// <summary>
		/// Stores the number returned by the procedure in processId. Loaded then turns true, so a
		/// second Save updates this record instead of inserting again.
		/// </summary>
		protected virtual void SaveNew()
			{
			string step = "";
			SqlAccessor sqlAccessor				= null;
			ArrayList parameters				= null;
			try	
				{
			
				if(IsValidForSaveNew())
					{
					step = "Creating instances of objects";
					sqlAccessor	= new SqlAccessor(ConnectionStringKey);
					parameters	= new ArrayList();
			
					BuildParametersSaveNew(ref parameters);

					step = "Creating New Process Record";

					processId	= sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, PROCESSIDPARAM, ref parameters);

					messageNumber = 0;
					messageText = "Permission Record: " + processId + " was inserted successfully.";
					messageCode = "Business.Security.Process.SaveNew.ProcessInsertSuccessful";
					messageParams.Add("#m#ProcessId#m#", processId);
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				sqlAccessor	= null;
				parameters	= null;
				}			
			}

		/// <summary>
		/// Same as SaveNew(), but on the caller's connection and transaction, so the returned id is
		/// available to SaveRoles in the same unit.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
			{
			string step = "";
			SqlAccessor sqlAccessor				= null;
			ArrayList parameters				= null;
			try	
				{
			
				if(IsValidForSaveNew())
					{
					step = "Creating instances of objects";
					sqlAccessor	= new SqlAccessor(ConnectionStringKey);
					parameters	= new ArrayList();
			
					BuildParametersSaveNew(ref parameters);

					step = "Creating New Process Record";

					processId	= sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, PROCESSIDPARAM, ref parameters, ref conn, ref trans);

					messageNumber = 0;
					messageText = "Permission Record: " + processId + " was inserted successfully.";
					messageCode = "Business.Security.Process.SaveNew.ProcessInsertSuccessful";
					messageParams.Add("#m#ProcessId#m#", processId);
					}
				}
			catch(VaultException t)
				{
				t.Handle(t, "");
				throw t;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			finally
				{
				sqlAccessor	= null;
				parameters	= null;
				}			
			}
		
		
		
		#endregion

		#region Validation Methods
		/// <summary>
		/// Checks name, then description, then code, and stops at the first failure, so the message
		/// names only that field.
		/// </summary>
		protected virtual bool IsValidForSave()
			{
			string step = "";
			try
				{
				step = "Checking field validity";
				if(!IsValidName())
					return false;
				if(!IsValidDescr())
					return false;
				if(!IsValidCode())
					return false;

				return true;			
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}

		protected virtual bool IsValidForSaveNew()
			{
			string step = "";
			try
				{
				step = "Validating Process object for save";
				return IsValidForSave();
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}

		/// <summary>
		/// The fields are checked before the id, so with both faults present the message reports
		/// the field, not the missing id.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
			{
			string step = "";
			try
				{
				step = "Validating Process object for save";
				if(!IsValidForSave())
					return false;
			
				if(!IsValidProcessId())
					return false;
				
				return true;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}

		/// <summary>
		/// Only zero is rejected; any other value, negative included, passes.
		/// </summary>
		protected virtual bool IsValidProcessId()
			{
			string step = "";
			try
				{
				step = "Checking ProcessId";
				if(processId == 0)
					{
					messageNumber = 100;
					messageText = "PermissionId must be specified.";
					messageCode = "Business.Security.Process.IsValidProcessId.ProcessIdNotSpecified";
					return false;
					}

				return true;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		protected virtual bool IsValidName()
			{
			string step = "";
			try
				{
				step = "Checking Name";
				// Turns null into an empty string as a side effect, so the Trim call and later
				// saves never see null.
				if(name == null)
					name = "";
				// A name made only of whitespace counts as empty.
				if(name.Trim() == string.Empty)
					{
					messageNumber = 100;
					messageText = "The name field cannot be empty";
					messageCode = "Business.Security.Process.IsValidName.NameNotSpecified";
					return false;
					}
				if(!SqlAccessor.IsValidVarChar(name,48))
					{
					messageNumber = 100;
					messageText = "The Name property exceeds the allowed length";
					messageCode = "Business.Security.Process.IsValidName.NameTooLong";
					return false;
					}

				return true;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		protected virtual bool IsValidDescr()
			{
			string step = "";
			try
				{
				step = "Checking Descr";
				// Like the name check, it replaces null with an empty string and treats
				// whitespace-only as empty.
				if(description == null)
					description = "";
				if(description.Trim() == string.Empty)
					{
					messageNumber = 100;
					messageText = "The description field cannot be empty";
					messageCode = "Business.Security.Process.IsValidDescr.DescriptionNotSpecified";
					return false;
					}
				if(!SqlAccessor.IsValidVarChar(description,256))
					{
					messageNumber = 100;
					messageText = "The Description property exceeds the allowed length";
					messageCode = "Business.Security.Process.IsValidDescr.DescriptionTooLong";
					return false;
					}

				return true;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		
		/// <summary>
		/// Load also calls this to decide whether a code lookup can run, so a failure here sets
		/// message 100 during loads as well as saves.
		/// </summary>
		protected virtual bool IsValidCode()
			{
			string step = "";
			try
				{
				step = "Checking Code";
				if(code == null)
					code = "";
				if(code.Trim() == string.Empty)
					{
					messageNumber = 100;
					messageText = "The code field cannot be empty";
					messageCode = "Business.Security.Process.IsValidCode.CodeNotSpecified";
					return false;
					}
				// The limit of 24 matches the parameter size used both in Load and in
				// BuildParametersSave.
				if(!SqlAccessor.IsValidVarChar(code,24))
					{
					messageNumber = 100;
					messageText = "The Code property exceeds the allowed length";
					messageCode = "Business.Security.Process.IsValidCode.CodeTooLong";
					return false;
					}

				return true;
				}
			catch(Exception e)
				{
				throw new VaultException(e, "", step, true, false);
				}
			}
		#endregion
		#endregion
		}
	}
