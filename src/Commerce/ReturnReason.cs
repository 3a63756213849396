/*
 * Holds one return reason record (id, code, description) and fills it either through Load, which
 * runs a stored procedure by id and reads its first row, or through SetValues from a data reader
 * or a DataRowView. Not-found and validation failures are reported through the inherited message
 * number, text and code fields instead of an exception, so callers must check them. Unexpected
 * exceptions are wrapped in a VaultException carrying the current step text. The Build*Parameters
 * methods assemble stored-procedure parameters for insert and update, and the IsValid* checks
 * guard those values. ReturnReasonId must be set before Load is called.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	///<summary>
	///Business ReturnReason object
	///</summary>
	public class ReturnReason : VaultObjectBase, iVaultDataObject
	{
		#region Constants
		private const string RETURNREASONIDFIELD = "ReturnReasonID";
		private const string CODEFIELD = "Code";
		private const string DESCRIPTIONFIELD = "Descr";
		#endregion

		#region Variables
		/// <summary>
		/// Zero means unset; IsValidReturnReasonId rejects only zero, which makes Load skip the
		/// database call and makes existing-record validation fail.
		/// </summary>
		protected int returnReasonId = 0;
		protected string code = "";
		protected string descr = "";
		/// <summary>
		/// Set true only at the end of a SetValues overload and reset to false at the start of
		/// Load.
		/// </summary>
		protected bool loaded = false;
		#endregion

		#region Constructors
		public ReturnReason()
		{
		}
		#endregion

		#region Public Properties
		public virtual int ReturnReasonId
		{
			get { return this.returnReasonId; }
			set { this.returnReasonId = value; }
		}

		public virtual string Code
		{
			get { return this.code; }
			set { this.code = value; }
		}

		public virtual string Description
		{
			get { return this.descr; }
			set { this.descr = value; }
		}
		#endregion

		#region Implementation of iVaultDataObject

		public virtual bool Loaded
		{
			// Loaded is true only after values have been read from a row.
			get {return this.loaded;}
		}

		#region Load methods
		/// <summary>
		/// Load reads the procedure name through this virtual property, so an override can point it
		/// at another procedure.
		/// </summary>
		protected virtual string SP_GETBYIDNAME
		{
			get { return "GetReturnReason"; }
		}

		///<summary>
		///Loads an instance of ReturnReason
		///<br/><br/>
		///Before calling this method the ReturnReasonId property must be set.
		///</summary>
		public virtual void Load()
		{
			// Message state and the loaded flag are reset first, so a message or loaded state left
			// by an earlier call cannot survive a failed or successful load.
			this.messageText = "";
			this.messageNumber = 0;
			this.messageCode = "";
			this.messageParams.Clear();
			this.loaded = false;

			// step names the stage in progress and is passed into the VaultException when a
			// non-Vault exception is caught.
			string step = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;

			try
			{
				step = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				// With id 0 the validator sets message 100 and Load returns quietly: no query runs
				// and Loaded stays false.
				if (this.IsValidReturnReasonId())
				{
					step = "Adding parameters";
					parameters.Add(new SqlAccessor.Parameter("@" + RETURNREASONIDFIELD, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.returnReasonId, 4));

					step = "Retrieving data";
					reader = sqlAccessor.RunSPReturnDataReader(this.SP_GETBYIDNAME, ref parameters);

					// Only the first row is used; any further rows are ignored.
					if (reader.Read())
						this.SetValues(reader);
					else
					{
						// A missing record is not an exception; the id is put in the text and in
						// messageParams, so id 42 gives "The ReturnReason record: 42 could not be
						// found."
						this.messageNumber = 1000;
						this.messageText = "The ReturnReason record: " + this.returnReasonId + " could not be found.";
						this.messageCode = "Business.Commerce.ReturnReason.Load.ReturnReasonNotFound";
						this.messageParams.Add("#m#ReturnReasonId#m#", this.returnReasonId);
					}
				}
			}
			catch (VaultException ex)
			{
				// Exceptions that are already VaultException are handled and rethrown rather than
				// wrapped again.
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
				// The reader is closed on the found, not-found and exception paths alike.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}

		}

		/// <summary>
		/// Reads columns of the reader's current row by name, so the caller must already have
		/// called Read. If a read fails partway, fields assigned before it keep their new values
		/// while loaded keeps its previous value.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			string step = "";
			try
			{
				step = "Getting ReturnReasonId from the reader";
				this.returnReasonId = SqlAccessor.GetIntValue(reader, RETURNREASONIDFIELD);
				step = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);
				step = "Getting Description from the reader";
				this.descr = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);
				this.loaded = true;
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}
		#endregion

		#region SetValues, Save and other overridable methods
		/// <summary>
		/// Same mapping as the reader overload, for rows taken from a DataSet view.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string step = "";
			try
			{
				step = "Getting ReturnReasonId from the DataSet";
				this.returnReasonId = SqlAccessor.GetIntValue(row, RETURNREASONIDFIELD);
				step = "Getting Code from the DataSet";
				this.code = SqlAccessor.GetStringValue(row, CODEFIELD);
				step = "Getting Description from the DataSet";
				this.descr = SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);
				this.loaded = true;
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Shared by the insert and update builders; the sizes 24 and 250 match the lengths
		/// enforced by IsValidCode and IsValidDescription.
		/// </summary>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string step = "";
			try
			{
				step = "Adding Code parameter";
				parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.code, 24));
				step = "Adding Description parameter";
				parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.descr, 250));
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Update parameters put the id first, then the shared Code and Descr parameters.
		/// </summary>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string step = "";
			try
			{
				step = "Adding ReturnReasonId parameter";
				parameters.Add(new SqlAccessor.Parameter("@" + RETURNREASONIDFIELD, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.returnReasonId, 4));
				this.BuildSaveParameters(ref parameters);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		/// <summary>
		/// Insert parameters leave out the id.
		/// </summary>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string step = "";
			try
			{
				step = "Building parameters for insert";
				this.BuildSaveParameters(ref parameters);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		#endregion

		#region Validation methods
		/// <summary>
		/// Only zero is rejected; negative ids pass this check.
		/// </summary>
		protected virtual bool IsValidReturnReasonId()
		{
			string step = "";
			try
			{
				step = "Validating return reason id";
				if (this.returnReasonId == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the ReturnReasonId property.";
					this.messageCode = "Business.Commerce.ReturnReason.IsValidReturnReasonId.ReturnReasonIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		protected virtual bool IsValidCode()
		{
			string step = "";
			try
			{
				step = "Validation Code";
				// Null, empty and whitespace-only codes all count as missing.
				if (this.code == null || this.code.Trim().Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Code property.";
					this.messageCode = "Business.Commerce.ReturnReason.IsValidCode.CodeNotSpecified";
					return false;
				}
				// Length is checked against the 24 used for the @Code parameter.
				if (!SqlAccessor.IsValidVarChar(this.code, 24))
				{
					this.messageNumber = 100;
					this.messageText = "The Code property exceeds the allowable length of the field.";
					this.messageCode = "Business.Commerce.ReturnReason.IsValidCode.CodeTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		protected virtual bool IsValidDescription()
		{
			string step = "";
			try
			{
				step = "Validation Description";
				// Null, empty and whitespace-only descriptions all count as missing.
				if (this.descr == null || this.descr.Trim().Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Description property.";
					this.messageCode = "Business.Commerce.ReturnReason.IsValidDescription.DescriptionNotSpecified";
					return false;
				}
				// Length is checked against the 250 used for the @Descr parameter.
				if (!SqlAccessor.IsValidVarChar(this.descr, 250))
				{
					this.messageNumber = 100;
					this.messageText = "The Description property exceeds the allowable length of the field.";
					this.messageCode = "Business.Commerce.ReturnReason.IsValidDescription.DescriptionTooLong";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}

		protected virtual bool IsValidForSave()
		{
			try
			{
				// The && stops at the first failure, so the message fields describe only that
				// rule; an empty Code with an overlong Description reports the Code message.
				return this.IsValidCode() &&
							this.IsValidDescription();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		protected virtual bool IsValidForSaveExisting()
		{
			string step = "";
			try
			{
				step = "Checking validity for saving an existing record.";
				// Code and Description are checked before the id, so when both are wrong the field
				// message wins over the id message.
				return this.IsValidForSave() &&
							this.IsValidReturnReasonId();
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}
		#endregion
		#endregion

	}
}
