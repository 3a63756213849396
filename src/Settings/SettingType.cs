/*
 * Represents one setting type record: columns from a data reader or row view fill the protected
 * fields, and Save writes the record back through stored procedures. Save resets the message state
 * and uses Loaded (an ID above zero) to choose a path. The insert path stores the number the
 * procedure returns as the new ID; the update path sends the ID as a parameter. Each path has one
 * overload that opens and finalizes its own connection and transaction, and one that runs inside a
 * connection and transaction the caller supplies and leaves them open. Outcomes are reported
 * through messageNumber, messageText, messageCode and messageParams, and unexpected errors are
 * wrapped in VaultException with the current stage text.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings 
{
	/// <summary>
	/// Inherits the message fields and ConnectionStringKey from VaultObjectBase, and is created by
	/// the factory when SettingTypes fills its list.
	/// </summary>
	public class SettingType : VaultObjectBase, iVaultDataObject
	{
		#region Constants

		/// <summary>
		/// Column names read by both SetValues overloads; a renamed result column has to change
		/// here, or the matching Get call fails with that column's stage text.
		/// </summary>
		private const string SETTINGTYPEIDFIELD				= "SettingTypeID";
		private const string NAMEFIELD						= "Name";
		private const string DESCRFIELD						= "Descr";
		private const string CODEFIELD						= "Code";
		private const string DEFAULTSETTINGVALUEIDFIELD		= "DefaultSettingValueID";
		private const string ISBITVALUEFLFIELD				= "IsBitValueFl";
		private const string TRUESETTINGVALUEIDFIELD		= "TrueSettingValueID";
		private const string SETTABLEBYCUSTOMERFLFIELD		= "SettableByCustomerFl";
		private const string SETTABLEBYCONTACTCENTERFLFIELD	= "SettableByContactCenterFl";
		private const string WEBLABELFIELD					= "WebLabel";
		private const string WEBSUBLABELFIELD				= "WebSubLabel";
		private const string SETTINGIDFIELD					= "SettingID";

		/// <summary>
		/// Sent as an input by the update path and named as the value to return by the self-managed
		/// insert path.
		/// </summary>
		private const string SETTINGTYPEIDPARAM				= "@SettingTypeID";
		#endregion

		#region SP Names
		/// <summary>
		/// The procedure names are virtual properties, so a subclass can point saves at other
		/// procedures without changing the save logic.
		/// </summary>
		protected virtual string SP_SAVEEXISTING
		{
			get { return "SetExistingSettingType"; }
		}

		protected virtual string SP_SAVENEW
		{
			get { return "SetNewSettingType"; }
		}

        protected virtual string SP_GETCUSTOMERSETTINGTYPE
        {
            get { return "GetSettingTypeByCustomerID"; }
        }

		#endregion


		public SettingType(){}

		#region Fields

		/// <summary>
		/// Zero or negative means the record has not been stored yet; Loaded and Save rely on this
		/// to pick insert or update.
		/// </summary>
		protected int			settingTypeID				= 0;
		protected string		name						= string.Empty;
		protected string		description					= string.Empty;
		protected string		code						= string.Empty;
		protected int			defaultSettingValueID		= 0;
		protected bool			isBitValueFl				= false;
		protected int			trueSettingValueID			= 0;
		protected bool			settableByCustomerFl		= false;
		protected bool			settableByContactCenterFl	= false;
		protected string		webLabel					= string.Empty;
		protected string		webSubLabel					= string.Empty;
		/// <summary>
		/// Filled from the SettingID column when values are read; no save path in this class sends
		/// it.
		/// </summary>
		protected int			settingID					= 0;
		#endregion

		#region Public Properties

		public int SettingTypeID
		{
			get{ return settingTypeID; }
			set{ settingTypeID = value; }
		}

		public string Name
		{
			get{ return name; }
			set{ name = value; }
		}

		public string Description
		{
			get{ return description; }
			set{ description = value; }
		}

		public string Code
		{
			get{ return code; }
			set{ code = value; }
		}
		public int DefaultSettingValueID
		{
			get{ return defaultSettingValueID; }
			set{ defaultSettingValueID = value; }
		}

		public bool IsBitValueFl
		{
			get{ return isBitValueFl; }
			set{ isBitValueFl= value; }
		}

		public int TrueSettingValueID
		{
			get{ return trueSettingValueID; }
			set{ trueSettingValueID = value; }
		}

		public bool SettableByCustomerFl
		{
			get{ return settableByCustomerFl; }
			set{ settableByCustomerFl = value; }
		}

		public bool SettableByContactCenterFl
		{
			get{ return settableByContactCenterFl; }
			set{ settableByContactCenterFl = value; }
		}

		public string WebLabel
		{
			get{ return webLabel; }
			set{ webLabel = value; }
		}

		public string WebSubLabel
		{
			get{ return webSubLabel; }
			set{ webSubLabel = value; }
		}

		public int SettingID
		{
			get{ return settingID; }
			set{ settingID = value; }
		}
		#endregion

		#region Validation
		/// <summary>
		/// Fails only for an ID of exactly zero, setting message 100 and its code; any other value,
		/// negative ones included, passes.
		/// </summary>
		protected virtual bool IsValidSettingTypeID()
		{
			string stage = "";
			try
			{
				stage = "Checking SettingTypeID";
				if(settingTypeID.Equals(0))
				{
					messageNumber = 100;
					messageText = "SettingTypeID not specified.";
                    messageCode = "Business.Settings.SettingType.IsValidSettingTypeID.SettingTypeNotSpecified";
					return false;
				}
				
				return true;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		protected virtual bool IsValidForSave()
		{
			string stage = "";
			try
			{
				stage = "Checking field validity";
				
				// A new record with ID 0 skips the ID check here, so insert validation can pass
				// before the database has assigned an ID.
				if(settingTypeID != 0 && !IsValidSettingTypeID())
				{
					return false;
				}
				// All validations has passed - return true
				
				return true;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		protected virtual bool IsValidForSaveNew()
		{
			string stage = "";
			try
			{
				// Insert and update validation both delegate to IsValidForSave, and only the stage
				// text differs, so a subclass can override either one separately.
				stage = "Validating settingType object for save";
				return IsValidForSave();
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		protected virtual bool IsValidForSaveExisting()
		{
			string stage = "";
			try
			{
				stage = "Validating SettingType object for save existing";
				return IsValidForSave();
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		#endregion
		#region Data Access

		/// <summary>
		/// The ID parameter is added before the shared field parameters, so the update procedure
		/// receives the key first and then the same field list as the insert.
		/// </summary>
		protected virtual void BuildSaveExistingParameters( ref ArrayList parameters )
		{
			string stage = "";
			try
			{
				stage = "Adding parameters for update";
				parameters.Add(new SqlAccessor.Parameter(SETTINGTYPEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, settingTypeID, 4));
				BuildSaveParameters(ref parameters);
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}
		
		protected virtual void BuildSaveNewParameters( ref ArrayList parameters )
		{
			string stage = "";
			try
			{
				stage = "Adding parameters for insert";
				BuildSaveParameters(ref parameters);
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		protected virtual void BuildSaveParameters( ref ArrayList parameters )
		{
			string stage = "";
			try
			{
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		/// <summary>
		/// Owns its connection and transaction: conn and trans start as null and are passed by ref,
		/// so the finally block finalizes them only if the accessor call left them set.
		/// </summary>
		protected virtual void SaveNew()
		{
			string stage = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;
			bool save = false;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			try
			{	// Create instances of objects
				stage = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				// A failed validation returns without throwing; the caller sees the result only in
				// the message fields the validator set, and save stays false.
				if(!IsValidForSaveNew())
				{
					return;
				}

				// Build parameters for inserting a new setting type record
				parameters = new ArrayList();
				BuildSaveNewParameters( ref parameters );
				// Create a setting type record
				stage = "Creating email Setting type Record";
				// The procedure's returned number replaces settingTypeID, which makes Loaded true,
				// so a later Save on the same object takes the update path.
				settingTypeID = sqlAccessor.RunSPReturnNumber(SP_SAVENEW, SETTINGTYPEIDPARAM, ref parameters, ref conn, ref trans);
				
				// Any non-zero messageNumber after the insert is replaced by 1000 with an
				// insert-failed code, and save stays false for the finally block.
				if(this.messageNumber != 0)
				{
					messageNumber = 1000;
					messageText = "The SettingTypeID record was not inserted.";
                    messageCode = "Business.Settings.SettingType.SaveNew.SettingTypeInsertFailed";
					return;
				}
				// Set only after every step succeeded; each exception path resets it, so the
				// transaction is finalized with true only for a completed insert.
				save = true;
				messageText = "Setting type : " + settingTypeID.ToString() + " was inserted successfully.";
                messageCode = "Business.Settings.SettingType.SaveNew.SettingTypeInsertSuccessful";
				// Save clears messageParams before calling here, so this entry is added once per
				// save.
				messageParams.Add("#m#SettingTypeID#m#", settingTypeID);
			}
			catch( VaultException e )
			{
				save = false;
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				save = false;
				throw new VaultException( e, "", stage, true, false );
			}
			finally
			{
				if( trans != null )
				{
					// Receives save as its flag, so a failed or thrown insert is finalized
					// differently from a successful one.
					sqlAccessor.FinalizeTransaction( ref trans, save );
				}
				if( conn != null )
				{
					sqlAccessor.FinalizeConnection( ref conn );
				}
				parameters = null;
				sqlAccessor = null;
			}
		}

				
		/// <summary>
		/// Runs inside the caller's connection and transaction and does not finalize them; the
		/// caller decides the outcome of the whole unit of work.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string stage = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;
			try
			{
				if(!IsValidForSaveNew())
				{
					return;
				}
				// Create instances of objects
				stage = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				// Build parameters for inserting a new setting records
				parameters = new ArrayList();
				BuildSaveNewParameters( ref parameters );

				// Create a settingType record
				stage = "Creating Setting type Record within a transaction";
				settingTypeID = sqlAccessor.RunSPReturnNumber(SP_SAVENEW, SETTINGTYPEIDFIELD, ref parameters, ref conn, ref trans);
				if(this.messageNumber != 0)
				{
					messageNumber = 1000;
					messageText = "The settingTypeID record was not inserted.";
                    messageCode = "Business.Settings.SettingType.SaveNew.SettingTypeInsertFailed";
					return;
				}
				messageText = "Setting type : " + settingTypeID.ToString() + " was inserted successfully.";
                messageCode = "Business.Settings.SettingType.SaveNew.SettingTypeIDInsertSuccessful";
				messageParams.Add("#m#SettingTypeID#m#", settingTypeID);
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
			finally
			{
				parameters = null;
				sqlAccessor = null;
			}
		}

		/// <summary>
		/// Update counterpart of SaveNew with its own connection and transaction; the ID is sent as
		/// a parameter and nothing is returned into the object.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string stage = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;
			bool save = false;
			SqlConnection conn = null;
			SqlTransaction trans = null;

			try
			{	// Create instances of objects
				stage = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				if(!IsValidForSaveExisting())
				{
					return;
				}

				// Create instances of objects
				parameters = new ArrayList();

				// Build parameters for updating the setting type record
				BuildSaveExistingParameters( ref parameters );

				// Update a setting type record
				stage = "Updating Setting Type Record";
				sqlAccessor.RunSP(SP_SAVEEXISTING, ref parameters, ref conn, ref trans);
				// Success is judged only by messageNumber still being 0 after RunSP; on failure
				// messageNumber keeps its value and only the text, code and ID parameter change.
				if (messageNumber == 0)
				{
					save = true;
					messageText = "Setting Type Record: " + settingTypeID.ToString() + " was updated successfully.";
					messageCode = "Business.Settings.SettingType.SaveExisting.SettingTypeUpdateSuccessful";
					messageParams.Add("#m#SettingTypeID#m#", settingTypeID);
				}
				else
				{
					messageText = "Setting type Record: " + settingTypeID.ToString() + " was updation failed.";
					messageCode = "Business.Settings.SettingType.SaveExisting.SettingTypeUpdateFailed";
					messageParams.Add("#m#SettingTypeID#m#", settingTypeID);
				}
			}
			catch( VaultException e )
			{
				save = false;
				e.Handle( e, "" );
				throw e;
			}
			catch(Exception e)
			{
				save = false;
				throw new VaultException( e, "", stage, true, false );
			}
			finally
			{
				if( trans != null )
				{
					sqlAccessor.FinalizeTransaction( ref trans, save );
				}
				if( conn != null )
				{
					sqlAccessor.FinalizeConnection( ref conn );
				}
				parameters = null;
				sqlAccessor = null;
			}
		}

		/// <summary>
		/// Update inside the caller's transaction: it sets messages the same way as the
		/// self-managed version but does not finalize conn or trans.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string stage = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;
			try
			{	// Create instances of objects
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				if(!IsValidForSaveExisting())
				{
					return;
				}
				
				// Create instances of objects
				stage = "Creating instances of objects";
				parameters = new ArrayList();

				// Build parameters for updating the setting type record
				BuildSaveExistingParameters( ref parameters );

				// Update a setting type record
				stage = "Updating setting type Record within a transaction";
				sqlAccessor.RunSP(SP_SAVEEXISTING, ref parameters, ref conn, ref trans);
				if (this.messageNumber == 0)
				{

					messageText = "Setting type Record: " + settingTypeID.ToString() + " was updated successfully.";
					messageCode = "Business.Settings.SettingType.SaveExisting.SettingTypeUpdateSuccessful";
					messageParams.Add("#m#SettingTypeID#m#", settingTypeID);
				}
				else
				{
					messageText = "Setting type Record: " + settingTypeID.ToString() + " was updation failed.";
					messageCode = "Business.Settings.SettingType.SaveExisting.SettingTypeUpdateFailed";
					messageParams.Add("#m#SettingTypeID#m#", settingTypeID);
				}
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
			finally
			{
				parameters = null;
				sqlAccessor = null;
			}
		}
		#endregion
		#region Public

		public virtual bool Loaded
		{
			// Example: an ID of 0 or -5 gives false, so Save inserts; an ID of 12 gives true, so
			// Save updates record 12.
			get{ return (settingTypeID > 0); }
		}

		/// <summary>
		/// Always throws; a single setting type is populated only through SetValues, usually by
		/// SettingTypes.Fill.
		/// </summary>
		public virtual void Load()
		{	// This method is not supported and therefore not implemented
			throw new NotSupportedException();
		}

		/// <summary>
		/// Resets messageNumber, messageCode and messageParams, then chooses insert or update from
		/// Loaded.
		/// </summary>
		public virtual void Save()
		{
			string stage = "";
			// The reset has to come first, because the save paths and SettingTypes.Save read
			// messageNumber as the success signal.
			messageNumber = 0;
			messageCode = "";
            messageParams.Clear();
			try
			{
				//check if settingTypeID is specified
				if(!Loaded)
				{
					stage = "Calling SettingType.SaveNew";
					SaveNew();
				}
				else
				{
					stage = "Calling SettingType.SaveExisting";
					SaveExisting();
				}
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		/// <summary>
		/// Same choice as Save(), but both branches use the caller's conn and trans, which lets
		/// SettingTypes save many records in one transaction.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string stage = "";
			messageNumber = 0;
			messageCode = "";
            messageParams.Clear();
			try
			{
				//check if settingTypeID is specified
				if(!Loaded)
				{
					stage = "Calling SettingType.SaveNew using a transaction";
					SaveNew(ref conn, ref trans);
				}
				else
				{
					stage = "Calling SettingType.SaveExisting using a transaction";
					SaveExisting(ref conn, ref trans);
				}
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}
		/// <summary>
		/// Called by SettingTypes.Fill once per row, after reader.Read() has positioned the reader;
		/// the reader is neither advanced nor closed here.
		/// </summary>
		public void SetValues(SqlDataReader reader)
		{
			string stage = "";
			// Clears messageCode and messageParams but leaves messageNumber and messageText as
			// they were.
			messageCode = "";
            messageParams.Clear();
			try
			{
				// Each column updates stage before it is read, so a wrapped exception names the
				// column that failed; fields read before the failure keep their new values.
				stage = "Getting SettingTypeID from the reader";
				settingTypeID =	SqlAccessor.GetIntValue(reader, SETTINGTYPEIDFIELD);

				stage = "Getting Name from the reader";
				name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

				stage = "Getting Descr from the reader";
				description = SqlAccessor.GetStringValue(reader, DESCRFIELD);

				stage = "Getting code from the reader";
				code = SqlAccessor.GetStringValue(reader, CODEFIELD);

				stage = "Getting DefaultSettingValueID from the reader";
				defaultSettingValueID = SqlAccessor.GetIntValue(reader, DEFAULTSETTINGVALUEIDFIELD);

				stage = "Getting IsBitValueFl from the reader";
				isBitValueFl = SqlAccessor.GetBoolValue(reader, ISBITVALUEFLFIELD);

				stage = "Getting TrueSettingValueID from the reader";
				trueSettingValueID = SqlAccessor.GetIntValue(reader, TRUESETTINGVALUEIDFIELD);

				stage = "Getting SettableByCustomerFl from the reader";
				settableByCustomerFl = SqlAccessor.GetBoolValue(reader, SETTABLEBYCUSTOMERFLFIELD);

				stage = "Getting SettableByContactCenterFl from the reader";
				settableByContactCenterFl = SqlAccessor.GetBoolValue(reader, SETTABLEBYCONTACTCENTERFLFIELD);

				stage = "Getting WebLabel from the reader";
				webLabel = SqlAccessor.GetStringValue(reader, WEBLABELFIELD);

				stage = "Getting WebSubLabel from the reader";
				webSubLabel = SqlAccessor.GetStringValue(reader, WEBSUBLABELFIELD);

				stage = "Getting SettingID from the reader";
				settingID = SqlAccessor.GetIntValue(reader, SETTINGIDFIELD);

				
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}
		/// <summary>
		/// Same column mapping as the reader overload, for rows from a DataView; both overloads
		/// have to change together when a column is added.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string stage = "";
			messageCode = "";
            messageParams.Clear();
			try
			{
				stage = "Getting SettingTypeID from the reader";
				settingTypeID =	SqlAccessor.GetIntValue(row, SETTINGTYPEIDFIELD);

				stage = "Getting Name from the reader";
				name = SqlAccessor.GetStringValue(row, NAMEFIELD);

				stage = "Getting Descr from the reader";
				description = SqlAccessor.GetStringValue(row, DESCRFIELD);

				stage = "Getting code from the reader";
				code = SqlAccessor.GetStringValue(row, CODEFIELD);

				stage = "Getting DefaultSettingValueID from the reader";
				defaultSettingValueID = SqlAccessor.GetIntValue(row, DEFAULTSETTINGVALUEIDFIELD);

				stage = "Getting IsBitValueFl from the reader";
				isBitValueFl = SqlAccessor.GetBoolValue(row, ISBITVALUEFLFIELD);

				stage = "Getting TrueSettingValueID from the reader";
				trueSettingValueID = SqlAccessor.GetIntValue(row, TRUESETTINGVALUEIDFIELD);

				stage = "Getting SettableByCustomerFl from the reader";
				settableByCustomerFl = SqlAccessor.GetBoolValue(row, SETTABLEBYCUSTOMERFLFIELD);

				stage = "Getting SettableByContactCenterFl from the reader";
				settableByContactCenterFl = SqlAccessor.GetBoolValue(row, SETTABLEBYCONTACTCENTERFLFIELD);

				stage = "Getting WebLabel from the reader";
				webLabel = SqlAccessor.GetStringValue(row, WEBLABELFIELD);

				stage = "Getting WebSubLabel from the reader";
				webSubLabel = SqlAccessor.GetStringValue(row, WEBSUBLABELFIELD);

				stage = "Getting SettingID from the reader";
				settingID = SqlAccessor.GetIntValue(row, SETTINGIDFIELD);

				
			}
			catch( VaultException e )
			{
				e.Handle( e, "" );
				throw e;
			}
			catch( Exception e )
			{
				throw new VaultException( e, "", stage, true, false );
			}
		}

		#endregion
	}
}
