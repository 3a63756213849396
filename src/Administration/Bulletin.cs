/*
 * Holds one bulletin record (an importance type code, start and end dates, and a message) and
 * moves it to and from the database through SqlAccessor stored-procedure calls. Load or SetValues
 * fill the fields from a row. Save then chooses an insert or an update purely on whether the id is
 * nonzero, and Delete removes a row by id. Each write first runs field validators; these do not
 * throw on bad input, but return quietly after setting the message fields inherited from
 * VaultObjectBase. Other errors are wrapped in VaultException together with the step text held in
 * parseObject.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
	/// <summary>
	/// Gets ConnectionStringKey from VaultObjectBase, along with the messageNumber, messageText,
	/// messageCode and messageParams fields that every method here uses to report its outcome.
	/// </summary>
	public class Bulletin : VaultObjectBase, iVaultDataObject
	{
		#region Constants
		/// <summary>
		/// These column names are read in SetValues, so they must match what the get-by-id
		/// procedure, or any other query feeding SetValues, returns.
		/// </summary>
		protected const	string BULLETINIDFIELD = "BulletinID";
		protected const	string BULLETINIMPORTANCETYPEIDFIELD = "BulletinImportanceTypeID";
		protected const	string BULLETINIMPORTANCETYPECODEFIELD = "BulletinImportanceTypeCode";
		protected const	string BULLETINIMPORTANCETYPENAMEFIELD = "BulletinImportanceTypeName";
		protected const	string BULLETINIMPORTANCETYPEDESCRFIELD = "BulletinImportanceTypeDescription";
		protected const	string BULLETINIMPORTANCETYPERANKFIELD = "BulletinImportanceTypeRank";
		protected const	string CREATEDDTFIELD = "CreatedDt";
		protected const	string STARTDTFIELD = "StartDt";
		protected const	string ENDDTFIELD = "EndDt";
		protected const	string MSGFIELD = "Message";
        
        /// <summary>
        /// Procedure names are virtual properties rather than constants, so a subclass can reuse
        /// all the save, load and delete logic against other procedures by overriding these four.
        /// </summary>
        protected virtual string SP_SAVEEXISTINGNAME
        {
            get { return "SaveExistingBulletin"; }   
        }
                            
        protected virtual string SP_SAVENEWNAME
        {
            get { return "SaveNewBulletin"; }   
        }
                            
        protected virtual string SP_GETBYIDNAME
        {
            get { return "GetBulletin"; }   
        }
                            
        protected virtual string SP_DELETENAME
        {
            get { return "DeleteBulletin"; }   
        }
                                    
		#endregion

		#region Member Variables
		/// <summary>
		/// Zero is the 'not yet stored' marker. Loaded, Save's insert-or-update choice and Delete
		/// all hinge on bulletinId being nonzero.
		/// </summary>
		protected	int			bulletinId = 0;
		/// <summary>
		/// The importance type id, rank, name and description have no setters and are filled only
		/// by SetValues. Saves send the type by its code alone.
		/// </summary>
		protected	int			bulletinImportanceTypeId = 0;
		protected	int			bulletinImportanceTypeRank = 0;
		protected	string		bulletinImportanceTypeCode = "";
		protected	string		bulletinImportanceTypeName = "";
		protected	string		bulletinImportanceTypeDescription = "";
		/// <summary>
		/// DateTime.MinValue marks an unset date. The validators reject it for start and end, and
		/// BuildSaveNewParameters replaces it with the current time for the creation date.
		/// </summary>
		protected	DateTime	createdDate = DateTime.MinValue;
		protected	DateTime	startDate = DateTime.MinValue;
		protected	DateTime	endDate = DateTime.MinValue;
		protected	string		message = "";
		#endregion

		#region Constructors
		public Bulletin() : base()
		{}
        
		/// <summary>
		/// Sets only the id and reads nothing from the database until Load is called, yet Loaded
		/// already reports true for any nonzero id.
		/// </summary>
		public Bulletin(int bulletinId) : this()
		{
			this.bulletinId = bulletinId;
		}
		#endregion
		
		#region Properties
		public	virtual int BulletinId 
		{
			get { return bulletinId; }
			set { bulletinId = value; }
		}
		
		public	virtual int BulletinImportanceTypeId 
		{
			get { return bulletinImportanceTypeId; }
		}
		
		public	virtual int BulletinImportanceTypeRank 
		{
			get { return bulletinImportanceTypeRank; }
		}
		
		public	virtual string BulletinImportanceTypeCode 
		{
			get { return bulletinImportanceTypeCode; }
			set { bulletinImportanceTypeCode = value; }
		}
		
		public	virtual string BulletinImportanceTypeName 
		{
			get { return bulletinImportanceTypeName; }
		}
		
		public	virtual string BulletinImportanceTypeDescription 
		{
			get { return bulletinImportanceTypeDescription; }
		}
		
		public	virtual DateTime CreatedDate 
		{
			get { return createdDate; }
		}
		
		public	virtual DateTime StartDate 
		{
			get { return startDate; }
			set { startDate = value; }
		}
		
		public	virtual DateTime EndDate 
		{
			get { return endDate; }
			set { endDate = value; }
		}
		
		public	virtual string Message 
		{
			get { return message; }
			set { message = value; }
		}

		/// <summary>
		/// True whenever bulletinId is nonzero, not only after a row was read; a Load that finds
		/// nothing keeps the requested id, so Loaded stays true. Reading it on an unsaved object
		/// also sets the 'bulletinId not specified' message, as a side effect of IsValidBulletinId.
		/// </summary>
		public	virtual bool Loaded
		{
			get { return IsValidBulletinId(); }
		}
		#endregion

		#region Methods
		protected	virtual	void BuildSaveNewParameters(ref System.Collections.ArrayList parameters)
		{
			// parseObject names the step in progress, so a wrapped VaultException reports where
			// the failure happened.
			string		parseObject = "";
            
			try
			{
				parseObject = "Building new parameters for save new in Bulletin.";
				parameters.Add(new SqlAccessor.Parameter("@BulletinImportanceTypeCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, bulletinImportanceTypeCode, 24));
				// An unset creation date is sent as the local current time, so new bulletins get a
				// creation stamp without the caller setting one; a date read earlier through
				// SetValues is kept.
				if (createdDate.Equals(DateTime.MinValue))
				{
					parameters.Add(new SqlAccessor.Parameter("@CreateDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, DateTime.Now, 8));
				}
				else
				{
					parameters.Add(new SqlAccessor.Parameter("@CreateDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, createdDate, 8));    
				}
				parameters.Add(new SqlAccessor.Parameter("@StartDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, startDate, 8));
				parameters.Add(new SqlAccessor.Parameter("@EndDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, endDate, 8));
				parameters.Add(new SqlAccessor.Parameter("@Msg", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, message, 255));
			}
			catch(VaultException ve)
			{
				// A VaultException from deeper code is handled and rethrown as is, so it is not
				// wrapped a second time by the general catch below.
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, true);
			}
		}
        
		/// <summary>
		/// The update parameters carry the id to identify the row and leave the creation date out,
		/// so an update never sends a creation date.
		/// </summary>
		protected	virtual	void BuildSaveExistingParameters(ref System.Collections.ArrayList parameters)
		{
			string		parseObject = "";
            
			try
			{
				parseObject = "Building parameters for save existing in Bulletin.";
				parameters.Add(new SqlAccessor.Parameter("@BulletinID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, bulletinId, 4));
				parameters.Add(new SqlAccessor.Parameter("@BulletinImportanceTypeCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, bulletinImportanceTypeCode, 24));
				parameters.Add(new SqlAccessor.Parameter("@StartDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, startDate, 4));
				parameters.Add(new SqlAccessor.Parameter("@EndDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, endDate, 4));
				parameters.Add(new SqlAccessor.Parameter("@Msg", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, message, 255));
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, true);
			}
		}
        
		/// <summary>
		/// Delete needs only the id; Delete has already ruled out zero through IsValidBulletinId
		/// before this runs.
		/// </summary>
		protected	virtual	void BuildDeleteParameters(ref System.Collections.ArrayList parameters)
		{
			string		parseObject = "";
            
			try
			{
				parseObject = "Building parameters for delete existing in Bulletin.";
				parameters.Add(new SqlAccessor.Parameter("@BulletinID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, bulletinId, 4));
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		/// <summary>
		/// Update path used by Save when the id is nonzero. A failed validation returns without
		/// touching the database and leaves the failing validator's message in place. Only a
		/// successful call replaces it with the update-successful message.
		/// </summary>
		protected	virtual	void SaveExisting()
		{
			string				parseObject = "";
			SqlAccessor			sqlAccessor = null;
			System.Collections.ArrayList	parameters = null;
			try
			{
				if (!IsValidForSaveExisting()) return;
				parseObject = "Creating instances of objects";
				// A new accessor is built for each call from ConnectionStringKey; it and the
				// parameter list are dropped in finally.
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				BuildSaveExistingParameters(ref parameters);
				parseObject = "Creating Bulletin Record";
				// Runs without a caller connection, so the update is not part of any outer
				// transaction.
				sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);
				this.messageNumber = 0;
				this.messageText = "Bulletin Record: " + this.bulletinId.ToString() + " was updated successfully.";
				this.messageCode = "Business.Administration.Bulletin.SaveExisting.BulletinUpdateSuccessful";
				// The id goes into messageParams under the #m#BulletinId#m# key alongside
				// messageCode. Save clears messageParams first, so each Save starts with an empty
				// set.
				this.messageParams.Add("#m#BulletinId#m#", this.bulletinId);
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
        
		/// <summary>
		/// Same as SaveExisting, except the connection and transaction are handed to RunSP so the
		/// update joins the caller's transaction. Commit or rollback stays with the caller, since
		/// nothing here ends the transaction.
		/// </summary>
		protected	virtual	void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string				parseObject = "";
			SqlAccessor			sqlAccessor = null;
			System.Collections.ArrayList	parameters = null;
			try
			{
				if (!IsValidForSaveExisting()) return;
				parseObject = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				BuildSaveExistingParameters(ref parameters);
				parseObject = "Creating Bulletin Record";
				sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
				this.messageNumber = 0;
				this.messageText = "Bulletin Record: " + this.bulletinId.ToString() + " was updated successfully.";
				this.messageCode = "Business.Administration.Bulletin.SaveExisting.BulletinUpdateSuccessful";
				this.messageParams.Add("#m#BulletinId#m#", this.bulletinId);
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
        
		/// <summary>
		/// Public delete by id. Messages are reset first; a zero id then returns quietly with
		/// messageNumber 100 from IsValidBulletinId rather than throwing. After a successful delete
		/// the fields, id included, are left as they were, so Loaded is still true.
		/// </summary>
		public	virtual	void Delete()
		{
			string				parseObject = "";
			SqlAccessor			sqlAccessor = null;
			System.Collections.ArrayList	parameters = null;
			this.messageCode = "";
			this.messageParams.Clear();
			this.messageNumber = 0;
			try
			{
				if (!IsValidBulletinId()) return;
				parseObject = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				BuildDeleteParameters(ref parameters);
				parseObject = "Deleting Bulletin Record";
				sqlAccessor.RunSP(SP_DELETENAME, ref parameters);
				this.messageNumber = 0;
				this.messageText = "Bulletin Record: " + this.bulletinId.ToString() + " was deleted successfully.";
				this.messageCode = "Business.Administration.Bulletin.Delete.BulletinDeleteSuccessful";
				this.messageParams.Add("#m#BulletinId#m#", this.bulletinId);
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
        
		/// <summary>
		/// Insert path used by Save when the id is zero.
		/// </summary>
		protected	virtual	void SaveNew()
		{
			string				parseObject = "";
			SqlAccessor			sqlAccessor = null;
			System.Collections.ArrayList	parameters = null;
			try
			{
				if (!IsValidForSaveNew()) return;
				parseObject = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				BuildSaveNewParameters(ref parameters);
				parseObject = "Creating Bulletin Record";
				// The new key comes back under the @BulletinID name and is stored in bulletinId,
				// which flips Loaded to true. For example, a fresh object saves and gets id 42,
				// and the next Save goes to SaveExisting for row 42.
				bulletinId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@BulletinID", ref parameters);
				this.messageNumber = 0;
				this.messageText = "Bulletin Record: " + this.bulletinId.ToString() + " was inserted successfully.";
				this.messageCode = "Business.Administration.Bulletin.SaveNew.BulletinInsertSuccessful";
				this.messageParams.Add("#m#BulletinId#m#", this.bulletinId);
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
        
		/// <summary>
		/// Transactional twin of SaveNew: the insert and the id read-back both run on the caller's
		/// connection and transaction.
		/// </summary>
		protected	virtual	void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string				parseObject = "";
			SqlAccessor			sqlAccessor = null;
			System.Collections.ArrayList	parameters = null;
			try
			{
				if (!IsValidForSaveNew()) return;
				parseObject = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				BuildSaveNewParameters(ref parameters);
				parseObject = "Creating Bulletin Record";
				bulletinId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@BulletinID", ref parameters, ref conn, ref trans);
				this.messageNumber = 0;
				this.messageText = "Bulletin Record: " + this.bulletinId.ToString() + " was inserted successfully.";
				this.messageCode = "Business.Administration.Bulletin.SaveNew.BulletinInsertSuccessful";
				this.messageParams.Add("#m#BulletinId#m#", this.bulletinId);
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}
        
		/// <summary>
		/// Shared field checks for insert and update, run in a fixed order where the first failure
		/// wins. With both a blank code and a blank message, only the code error is reported.
		/// </summary>
		protected	virtual	bool IsValidForSave()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Checking field validity";
				if (!IsValidBulletinImportanceTypeCode()) return false;
				if (!IsValidStartDt()) return false;
				if (!IsValidEndDt()) return false;
				if (!IsValidMessage()) return false;
				return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		/// <summary>
		/// Insert adds nothing beyond the shared checks; no id is required here, since SaveNew
		/// takes the id from the procedure.
		/// </summary>
		protected	virtual	bool IsValidForSaveNew()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Validating Bulletin object for save";
				return IsValidForSave();
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		/// <summary>
		/// Update runs the field checks before the id check, so a zero id is reported only once
		/// every field is valid.
		/// </summary>
		protected	virtual	bool IsValidForSaveExisting()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Validating Bulletin object for save";
				if (!IsValidForSave()) return false;
				if (!IsValidBulletinId()) return false;
				return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		/// <summary>
		/// Rejects only zero, so a negative id or one with no matching row passes. On failure it
		/// writes messageNumber 100 and its message, which is why even reading Loaded changes the
		/// message fields.
		/// </summary>
		protected	virtual	bool IsValidBulletinId()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Checking BulletinId";
				if (this.bulletinId.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "bulletinId not specified.";
					this.messageCode = "Business.Administration.Bulletin.IsValidBulletinId.BulletinIdNotSpecified";
					return false;
				}
				return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		/// <summary>
		/// Validates and normalises at once: null becomes empty and surrounding spaces are trimmed
		/// in the field itself, so '  HIGH ' is stored and sent as 'HIGH'.
		/// </summary>
		protected	virtual	bool IsValidBulletinImportanceTypeCode()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Checking bulletinTypeImportanceCode";
				if (bulletinImportanceTypeCode == null) bulletinImportanceTypeCode = "";
				bulletinImportanceTypeCode = bulletinImportanceTypeCode.Trim();
				if (bulletinImportanceTypeCode.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "bulletinTypeImportanceCode not specified.";
					this.messageCode = "Business.Administration.Bulletin."
													  + "IsValidBulletinImportanceTypeCode.BulletinImportanceTypeCodeNotSpecified";
					return false;
				}
				// The limit of 24 matches the size given to @BulletinImportanceTypeCode in both
				// parameter builders.
				if (!SqlAccessor.IsValidVarChar(bulletinImportanceTypeCode, 24))
				{
					this.messageNumber = 100;
					this.messageText = "bulletinTypeImportanceCode is too long.";
					this.messageCode = "Business.Administration.Bulletin."
													  + "IsValidBulletinImportanceTypeCode.BulletinImportanceTypeCodeTooLong";
					return false;
				}
				return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		/// <summary>
		/// Besides requiring a value, this rejects any start before today. The comparison is
		/// against DateTime.Now.Date, midnight of the current day, so any time today passes: a
		/// start at 23:59 the previous day fails, while 00:00 today passes. It runs for updates as
		/// well as inserts, so saving an existing bulletin also needs a start of today or later.
		/// </summary>
		protected	virtual	bool IsValidStartDt()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Checking StartDt";
				if (startDate.Equals(DateTime.MinValue))
				{
					this.messageNumber = 100;
					this.messageText = "Start Date not specified.";
					this.messageCode = "Business.Administration.Bulletin.IsValidStartDt.StartDateNotSpecified";
					return false;
				}
				if (startDate < DateTime.Now.Date)
				{
					this.messageNumber = 100;
					this.messageText = "Start Date must be earlier than or equal to end date.";
					this.messageCode = "Business.Administration.Bulletin.IsValidStartDt.StartDateNotValid";
					return false;
				}
				return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		/// <summary>
		/// Only checks that an end date was set; no ordering against the start date is checked
		/// here.
		/// </summary>
		protected	virtual	bool IsValidEndDt()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Checking EndDt";
				if (endDate.Equals(DateTime.MinValue))
				{
					this.messageNumber = 100;
					this.messageText = "End Date not specified.";
					this.messageCode = "Business.Administration.Bulletin.IsValidEndDt.EndDateNotSpecified";
					return false;
				}
				return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
        
		protected	virtual	bool IsValidMessage()
		{
			string	parseObject = "";
            
			try
			{
				parseObject = "Checking Message";
				if (message == null) message = "";
				message = message.Trim();
				if (message.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Message not specified.";
					this.messageCode = "Business.Administration.Bulletin.IsValidMessage.MessageNotSpecified";
					return false;
				}
				if (!SqlAccessor.IsValidVarChar(message, 255))
				{
					this.messageNumber = 100;
					this.messageText = "Message is too long.";
					this.messageCode = "Business.Administration.Bulletin.IsValidMessage.MessageTooLong";
					return false;
				}
				return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
		/// <summary>
		/// Copies one row's columns into every field, including the read-only type details and the
		/// creation date. It clears messageCode and messageParams but leaves messageNumber and
		/// messageText alone. Fields are filled in the order of the parseObject steps, so a failure
		/// names the column that broke, and the earlier fields are already overwritten.
		/// </summary>
		public	virtual	void SetValues(DataRowView row)
		{
			string	parseObject = "";
			try
			{
				this.messageCode = "";
				this.messageParams.Clear();
				parseObject = "Getting BulletinID from the dataset";
				bulletinId = SqlAccessor.GetIntValue(row, BULLETINIDFIELD);
				parseObject = "Getting BulletinImportanceTypeID from the dataset";
				bulletinImportanceTypeId = SqlAccessor.GetIntValue(row, BULLETINIMPORTANCETYPEIDFIELD);
				parseObject = "Getting BulletinImportanceTypeRank from the dataset";
				bulletinImportanceTypeRank = SqlAccessor.GetIntValue(row, BULLETINIMPORTANCETYPERANKFIELD);
				parseObject = "Getting BulletinImportanceTypeCode from the dataset";
				bulletinImportanceTypeCode = SqlAccessor.GetStringValue(row, BULLETINIMPORTANCETYPECODEFIELD);
				parseObject = "Getting BulletinImportanceTypeName from the dataset";
				bulletinImportanceTypeName = SqlAccessor.GetStringValue(row, BULLETINIMPORTANCETYPENAMEFIELD);
				parseObject = "Getting BulletinImportanceTypeDescription from the dataset";
				bulletinImportanceTypeDescription = SqlAccessor.GetStringValue(row, BULLETINIMPORTANCETYPEDESCRFIELD);
				parseObject = "Getting CreatedDt from the dataset";
				createdDate = SqlAccessor.GetDateTimeValue(row, CREATEDDTFIELD);
				parseObject = "Getting StartDt from the dataset";
				startDate = SqlAccessor.GetDateTimeValue(row, STARTDTFIELD);
				parseObject = "Getting EndDt from the dataset";
				endDate = SqlAccessor.GetDateTimeValue(row, ENDDTFIELD);
				parseObject = "Getting Message from the dataset";
				message = SqlAccessor.GetStringValue(row, MSGFIELD);
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", parseObject, true, false);
			}
		}
		/// <summary>
		/// Same mapping as the DataRowView overload, but taken from the current record of an open
		/// reader. Load calls it after a successful Read; advancing and closing the reader stay
		/// with the caller.
		/// </summary>
		public	virtual	void SetValues(SqlDataReader reader)
		{
			string	parseObject = "";
			try
			{
				this.messageCode = "";
				this.messageParams.Clear();
				parseObject = "Getting BulletinID from the dataset";
				bulletinId = SqlAccessor.GetIntValue(reader, BULLETINIDFIELD);
				parseObject = "Getting BulletinImportanceTypeID from the dataset";
				bulletinImportanceTypeId = SqlAccessor.GetIntValue(reader, BULLETINIMPORTANCETYPEIDFIELD);
				parseObject = "Getting BulletinImportanceTypeRank from the dataset";
				bulletinImportanceTypeRank = SqlAccessor.GetIntValue(reader, BULLETINIMPORTANCETYPERANKFIELD);
				parseObject = "Getting BulletinImportanceTypeCode from the dataset";
				bulletinImportanceTypeCode = SqlAccessor.GetStringValue(reader, BULLETINIMPORTANCETYPECODEFIELD);
				parseObject = "Getting BulletinImportanceTypeName from the dataset";
				bulletinImportanceTypeName = SqlAccessor.GetStringValue(reader, BULLETINIMPORTANCETYPENAMEFIELD);
				parseObject = "Getting BulletinImportanceTypeDescription from the dataset";
				bulletinImportanceTypeDescription = SqlAccessor.GetStringValue(reader, BULLETINIMPORTANCETYPEDESCRFIELD);
				parseObject = "Getting CreatedDt from the dataset";
				createdDate = SqlAccessor.GetDateTimeValue(reader, CREATEDDTFIELD);
				parseObject = "Getting StartDt from the dataset";
				startDate = SqlAccessor.GetDateTimeValue(reader, STARTDTFIELD);
				parseObject = "Getting EndDt from the dataset";
				endDate = SqlAccessor.GetDateTimeValue(reader, ENDDTFIELD);
				parseObject = "Getting Message from the dataset";
				message = SqlAccessor.GetStringValue(reader, MSGFIELD);
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", parseObject, true, false);
			}
		}
		/// <summary>
		/// Sets the id before delegating, so even a failed lookup leaves the object carrying the
		/// requested id.
		/// </summary>
		public	virtual	void Load(int bulletinId)
		{
			string	parseObject = "";
			try
			{
				parseObject = "Loading for bulletin id: " + bulletinId.ToString();
				this.bulletinId = bulletinId;
				Load();
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", parseObject, true, false);
			}
		}
		/// <summary>
		/// Reads the row for the current bulletinId. With id zero the procedure is still called,
		/// since nothing checks the id beforehand.
		/// </summary>
		public	virtual	void Load()
		{
			string				parseObject = "";
			SqlAccessor			sqlAccessor = null;
			System.Collections.ArrayList	parameters = null;
			SqlDataReader		reader = null;
			
			try
			{
				this.messageCode = "";
				this.messageParams.Clear();
				parseObject = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new System.Collections.ArrayList();
				parseObject = "Adding parameters";
				parameters.Add(new SqlAccessor.Parameter("@BulletinID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, bulletinId, 4));
				parseObject = "Retrieving data";
				reader = sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				// Only the first row is used. Finding no row is not an error: messageNumber
				// becomes 1000 with the NoRecordsFound code, and the other fields keep whatever
				// they held before.
				if (reader.Read())
				{
					SetValues(reader);
					this.messageNumber = 0;
					this.messageText = "";
				}
				else
				{
					this.messageText = "No records were found for bulletin id: " + bulletinId.ToString();
					this.messageNumber = 1000;
					this.messageCode = "Business.Administration.Bulletin.Load.NoRecordsFound";
					this.messageParams.Add("#m#BulletinId#m#", this.bulletinId);
                    
				}
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
			finally
			{
				// The reader is closed here on success and failure alike; by then SetValues has
				// already copied what it needs.
				sqlAccessor = null;
				parameters = null;
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		/// <summary>
		/// Single public entry point for writing: messages are reset, then a nonzero id updates and
		/// a zero id inserts. Validation failures do not throw, so callers tell a successful save
		/// from a rejected one by messageNumber, which is 0 after success and 100 after a failed
		/// check.
		/// </summary>
		public	virtual	void Save()
		{
			string	parseObject = "";
            
			this.messageCode = "";
			this.messageParams.Clear();
			this.messageNumber = 0;

			try
			{
				if (this.Loaded)
				{
					parseObject = "Saving Bulletin: " + this.bulletinId;
					SaveExisting();
				}
				else
				{
					parseObject = "Saving new Bulletin record";
					SaveNew();
				}
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
		/// <summary>
		/// Makes the same choice as Save, but both branches pass the caller's connection and
		/// transaction down so the write becomes part of a larger unit of work.
		/// </summary>
		public	virtual	void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string		parseObject = "";
            
            
			this.messageCode = "";
			this.messageParams.Clear();
			this.messageNumber = 0;

			try
			{
				if (this.Loaded)
				{
					parseObject = "Saving Bulletin: " + this.bulletinId;
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					parseObject = "Saving new Bulletin record";
					SaveNew(ref conn, ref trans);
				}
                
			}
			catch(VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", parseObject, true, false);
			}
		}
		#endregion
	}
}
