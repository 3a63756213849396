using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>This business object is used to store segment information.</summary>
	public class Segment : VaultObjectBase, iVaultDataObject
	{

		#region ConstantsandMembers
		
		/// <summary>This is the table's SegmentID field.</summary>
		private const string SEGMENTIDFIELD = "SegmentID";
		
		/// <summary>This is the table's Code field.</summary>
		private const string CODEFIELD = "Code";
		
		/// <summary>This is the table's Name field.</summary>
		private const string NAMEFIELD = "Name";
		
		/// <summary>This is the table's Descr field.</summary>
		private const string DESCRFIELD = "Descr";
		
		/// <summary>This is the table's IsRewardSegment field.</summary>
		private const string ISREWARDSEGMENTFIELD = "IsRewardSegment";

		/// <summary>This is the name of the stored procedure used to save an existing Segments record.</summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get { return "SaveExistingSegment"; } 
		}

		/// <summary>This is the name of the stored procedure used to create a new Segments record.</summary>
		protected virtual string SP_SAVENEWNAME
		{
			get { return "SaveNewSegment"; }
		}
		
		/// <summary>This is the name of the stored procedure used to retrieve an Segments record by its primary key (Id).</summary>
		protected virtual string SP_GETBYIDNAME
		{
			get { return "GetSegment"; }
		}
		
		/// <summary>This is the name of the stored procedure used to retrieve Segments records by their code.</summary>
		protected virtual string SP_GETBYCODENAME
		{
			get { return "GetSegmentByCode"; }
		}

		/// <summary>The SegmentId property value.</summary>
		protected int segmentId = 0;

		/// <summary>The Name property value.</summary>
		protected string name = "";

		/// <summary>The Code property value.</summary>
		protected string code = "";

		/// <summary>The Description property value.</summary>
		protected string description = "";

		/// <summary>The IsRewardSegment property value.</summary>
		protected bool isRewardSegment = false;
		#endregion

		#region Constructors
		/// <summary>Implements the default contructor.</summary>
		public Segment()
		{
		}
		#endregion

		#region Properties
		/// <summary>Gets or sets thevalue assigned to SegmentId.</summary>
		public virtual int SegmentId
		{
			get { return segmentId; }
			set { segmentId = value; }
		}
		
		/// <summary>Gets or sets thevalue assigned to the name.</summary>
		public virtual string Name
		{
			get { return name; }
			set { name = value; }
		}
		
		/// <summary>Gets or sets thevalue assigned to the code field.</summary>
		public virtual string Code
		{
			get { return code; }
			set { code = value; }
		}
		
		/// <summary>Gets or sets thevalue assigned to the description field.</summary>
		public virtual string Description
		{
			get { return description; }
			set { description = value; }
		}
		
		/// <summary>Gets or sets thevalue assigned to the IsRewardSegment.</summary>
		public virtual bool IsRewardSegment
		{
			get { return isRewardSegment; }
			set { isRewardSegment = value; }
		}
		
		/// <summary>Returns a boolean indicating whether a segment record is loaded.</summary>
		public virtual bool Loaded
		{
			get
			{
				// Loaded means only that segmentId is nonzero, not that a row was read. Save
				// relies on this to choose between an update and an insert.
				if (segmentId != 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		#endregion

		#region Methods (including event handlers and overridden methods, if applicable)
		/// <summary>This method loads a segment record and populates the object's properties with the loaded values.</summary>
		/// <param name="segmentId">This parameter expects a segment ID number.</param>
		public virtual void Load(int segmentId)
		{
			string progressItem = "";
			try
			{
				progressItem = "Loading for segment id: " + segmentId.ToString();
				// The id is assigned before calling Load() so that the lookup goes by id rather
				// than by any code already set.
				this.segmentId = segmentId;
				this.Load();
			}
			catch (VaultException v)
			{
				// This overload handles a VaultException and rethrows it to the caller.
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method loads a segment record by its ID or code and populates the object's properties with the loaded values.</summary>
		public virtual void Load()
		{
			string progressItem = "";
			SqlAccessor objData = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;
			try
			{
				// Message fields are reset so that a message from an earlier validation or load
				// does not survive a successful read.
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				progressItem = "Creating instances of objects";
				objData = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				// The id takes precedence over the code, so when both are set the code is ignored.
				// If neither is set, IsValidCode leaves its "Code not specified" message, no
				// procedure runs and the properties keep their values.
				if (IsValidSegmentId())
				{
					progressItem = "Adding parameters";
					parameters.Add(new SqlAccessor.Parameter(
						"@SegmentID", 
						SqlAccessor.DataTypes.numeric, 
						SqlAccessor.ParamDirections.Input, 
						this.segmentId, 
						4));
					progressItem = "Retrieving data";
					reader = objData.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				}
				else if(IsValidCode())
				{
					progressItem = "Adding parameters";
					parameters.Add(new SqlAccessor.Parameter(
						"@Code",
						SqlAccessor.DataTypes.nvarchar,
						SqlAccessor.ParamDirections.Input,
						this.code,
						24));
					progressItem = "Retrieving data";
					reader = objData.RunSPReturnDataReader(SP_GETBYCODENAME, ref parameters);
				}
				if(reader != null)
				{
					// Only the first row is read. If a code matches several rows, the first one
					// returned is loaded.
					if(reader.Read())
					{
						SetValues(reader);
						messageNumber = 0;
						messageText = "";
						messageCode = "";
						messageParams.Clear();
					}
					else
					{
						// The properties are left unchanged. After Load(int) with an id that has
						// no row, segmentId still holds that id, so Loaded stays true and a later
						// Save would attempt an update.
						messageText = "No records were found.";
						messageCode = "Business.Membership.Segment.Load.RecordsNotFound";
						messageNumber = 100;
					}
				
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				objData = null;
				parameters = null;
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		
		
		/// <summary>This method saves a segment record by determining which save method should be called and calls it.</summary>
		public virtual void Save()
		{
			string progressItem = "";
			try
			{
				if(this.Loaded)
				{
					progressItem = "Saving Segment: " + this.segmentId;
					SaveExisting();
				}
				else
				{
					progressItem = "Saving new Segment record";
					SaveNew();
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}

		/// <summary>This method saves a segment record by determining which save method should be called and calls it.</summary>
		/// <param name="conn">A reference to a sql connection object.</param>
		/// <param name="trans">A reference to a sql transaction object.</param>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string progressItem = "";
			try
			{
				if(this.Loaded)
				{
					// The caller's connection and transaction are handed on unchanged. The same
					// Loaded rule picks update or insert.
					progressItem = "Saving Segment: " + this.segmentId;
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					progressItem = "Saving new Segment record";
					SaveNew(ref conn, ref trans);
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		

		/// <summary>This method is used to populate class properties using a SQL result set.</summary>
		/// <param name="row">This parameter expects a record from a data set.</param>
		public virtual void SetValues(DataRowView row)
		{
			string progressItem = "";
			try
			{
				progressItem = "Getting SegmentID from the dataset";
				// The description is read from the "Descr" column, but it is written through the
				// @Description parameter.
				this.segmentId = SqlAccessor.GetIntValue(row, SEGMENTIDFIELD);
				progressItem = "Getting Code from the dataset";
				this.code = SqlAccessor.GetStringValue(row, CODEFIELD);
				progressItem = "Getting Name from the dataset";
				this.name = SqlAccessor.GetStringValue(row, NAMEFIELD);
				progressItem = "Getting Descr from the dataset";
				this.description = SqlAccessor.GetStringValue(row, DESCRFIELD);
				progressItem = "Getting IsRewardSegment from the dataset";
				this.isRewardSegment = SqlAccessor.GetBoolValue(row, ISREWARDSEGMENTFIELD);
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to populate class properties using a SQL result set.</summary>
		/// <param name="reader">This parameter expects a SqlDataReader object that has been enabled to read.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string progressItem = "";
			try
			{
				progressItem = "Getting SegmentID from the reader";
				this.segmentId = SqlAccessor.GetIntValue(reader, SEGMENTIDFIELD);
				progressItem = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);
				progressItem = "Getting Name from the reader";
				this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);
				progressItem = "Getting Descr from the reader";
				this.description = SqlAccessor.GetStringValue(reader, DESCRFIELD);
				progressItem = "Getting IsRewardSegment from the reader";
				this.isRewardSegment = SqlAccessor.GetBoolValue(reader, ISREWARDSEGMENTFIELD);
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}

		/// <summary>This method is used to build the 
		/// Segment save existing parameters.</summary>
		/// <param name="parameters">This parameter expects an ArrayList reference.</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string progressItem = "";
			try
			{
				progressItem = "Building parameters for save existing in Segment.";
				// The sizes here (4, 50, 24, 255, 1) must agree with the validation limits and the
				// procedure's declared parameters.
				parameters.Add(
					new SqlAccessor.Parameter(
						"@SegmentID", 
						SqlAccessor.DataTypes.numeric, 
						SqlAccessor.ParamDirections.Input, 
						this.segmentId, 
						4));
				parameters.Add(
					new SqlAccessor.Parameter(
						"@Name", 
						SqlAccessor.DataTypes.nvarchar, 
						SqlAccessor.ParamDirections.Input, 
						this.name, 
						50));
				parameters.Add(
					new SqlAccessor.Parameter(
						"@Code", 
						SqlAccessor.DataTypes.nvarchar, 
						SqlAccessor.ParamDirections.Input, 
						this.code, 
						24));
				parameters.Add(
					new SqlAccessor.Parameter(
						"@Description", 
						SqlAccessor.DataTypes.nvarchar, 
						SqlAccessor.ParamDirections.Input, 
						this.description, 
						255));
				parameters.Add(
					new SqlAccessor.Parameter(
						"@IsRewardSegment",
						SqlAccessor.DataTypes.bit,
						SqlAccessor.ParamDirections.Input,
						isRewardSegment,
						1));
				
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to build the 
		/// Segment save new parameters.</summary>
		/// <param name="parameters">This parameter expects an ArrayList reference.</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string progressItem = "";
			try
			{
				progressItem = "Building parameters for save new in Segment.";
				// No @SegmentID input is sent for an insert. The new id is read back through the
				// "@SegmentID" name given to RunSPReturnNumber.
				parameters.Add(
					new SqlAccessor.Parameter(
						"@Name", 
						SqlAccessor.DataTypes.nvarchar, 
						SqlAccessor.ParamDirections.Input, 
						this.name, 
						50));
				parameters.Add(
					new SqlAccessor.Parameter(
						"@Code", 
						SqlAccessor.DataTypes.nvarchar, 
						SqlAccessor.ParamDirections.Input, 
						this.code, 
						24));
				parameters.Add(
					new SqlAccessor.Parameter(
						"@Description", 
						SqlAccessor.DataTypes.nvarchar, 
						SqlAccessor.ParamDirections.Input, 
						this.description, 
						255));
				parameters.Add(
					new SqlAccessor.Parameter(
						"@IsRewardSegment",
						SqlAccessor.DataTypes.bit,
						SqlAccessor.ParamDirections.Input,
						isRewardSegment,
						1));
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to save an existing segment record.</summary>
		protected virtual void SaveExisting()
		{
			string progressItem = "";
			SqlAccessor objData = null;
			ArrayList parameters = null;
			try
			{
				// If validation fails, nothing is saved and no exception is thrown. The reason is
				// left in the message fields with messageNumber 100, so callers must check them
				// after Save.
				if (this.IsValidForSaveExisting())
				{
					progressItem = "Creating instances of objects";
					objData = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();
					this.BuildSaveExistingParameters(ref parameters);
					progressItem = "Saving Existing Segment Record";
					objData.RunSP(SP_SAVEEXISTINGNAME, ref parameters);
					messageNumber = 0;
					messageText = "The Segment was updated successfully.";
					messageCode = "Business.Membership.Segment.SaveExisting.SegmentUpdateSuccessful";
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				objData = null;
				parameters = null;
			}
		}
		
		
		/// <summary>This method is used to save an existing segment record.</summary>
		/// <param name="conn">A reference to a sql connection object.</param>
		/// <param name="trans">A reference to a sql transaction object.</param>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string progressItem = "";
			SqlAccessor objData = null;
			ArrayList parameters = null;
			try
			{
				if (this.IsValidForSaveExisting())
				{
					progressItem = "Creating instances of objects";
					objData = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();
					this.BuildSaveExistingParameters(ref parameters);
					progressItem = "Saving Existing Segment Record";
					objData.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
					messageNumber = 0;
					messageText = "The Segment was updated successfully.";
					messageCode = "Business.Membership.Segment.SaveExisting.SegmentUpdateSuccessful";
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				objData = null;
				parameters = null;
			}
		}
		
		
		/// <summary>This method is used to save a new segment record.</summary>
		protected virtual void SaveNew()
		{
			string progressItem = "";
			SqlAccessor objData = null;
			ArrayList parameters = null;
			try
			{
				if (this.IsValidForSaveNew())
				{
					progressItem = "Creating instances of objects";
					objData = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();
					this.BuildSaveNewParameters(ref parameters);
					progressItem = "Creating New Role Record";
					// Storing the returned id makes Loaded true, so calling Save again on this
					// object updates the new row instead of inserting a second one.
					this.segmentId = objData.RunSPReturnNumber(SP_SAVENEWNAME, "@SegmentID", ref parameters);
					messageNumber = 0;
					messageText = "The Segment was successfully created.";
					messageCode = "Business.Membership.Segment.SaveNew.SegmentInsertSuccessful";
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				objData = null;
				parameters = null;
			}
		}
		
		
		/// <summary>This method is used to save a new segment record.</summary>
		/// <param name="conn">A reference to a sql connection object.</param>
		/// <param name="trans">A reference to a sql transaction object.</param>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string progressItem = "";
			SqlAccessor objData = null;
			ArrayList parameters = null;
			try
			{
				if (this.IsValidForSaveNew())
				{
					progressItem = "Creating instances of objects";
					objData = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();
					this.BuildSaveNewParameters(ref parameters);
					progressItem = "Creating New Role Record";
					// As in SaveNew(), the new id turns later saves into updates. The
					// duplicate-code check in IsValidForSaveNew runs through lookup.Load(), which
					// opens its own accessor without the connection and transaction passed in
					// here.
					this.segmentId = objData.RunSPReturnNumber(SP_SAVENEWNAME, "@SegmentID", ref parameters, ref conn, ref trans);
					messageNumber = 0;
					messageText = "The Segment was successfully created.";
					messageCode = "Business.Membership.Segment.SaveNew.SegmentInsertSuccessful";
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				objData = null;
				parameters = null;
			}
		}
		
		
		/// <summary>This method is used to determine if the class properties are valid for either a Save New or Save Existing.</summary>
		/// <returns>Returns a boolean indicating if the save can be attempted.</returns>
		protected virtual bool IsValidForSave()
		{
			string progressItem = "";
			try
			{
				progressItem = "Checking field validity";
				// The checks stop at the first failure, in the order code, description, name, so
				// only one message is reported per attempt.
				if(!this.IsValidCode())
				{
					return false;
				}
				if(!this.IsValidDescription())
				{
					return false;
				}
				if(!this.IsValidName())
				{
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to determine if the segment is valid for save existing.</summary>
		/// <returns>Returns a bool value indicating save attempt ability.</returns>
		protected virtual bool IsValidForSaveExisting()
		{
			string progressItem = "";
			bool bValid = true;
			try
			{
				progressItem = "Validating Segment object for save";
				if (!this.IsValidForSave())
				{
					bValid = false;
				}
				// When both the fields and the id are invalid, this message replaces the field
				// message. Both checks always run.
				if (!this.IsValidSegmentId())
				{
					bValid = false;
					messageText = "Please populate the SegmentId property";
					messageCode = "Business.Membership.Segment.IsValidForSaveExisting.SegmentIdNotSpecified";
				}
				if (!bValid)
				{
					messageNumber = 100;
				}
				return bValid;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to determine if the segment is valid for save new.</summary>
		/// <returns>Returns a bool value indicating save attempt ability.</returns>
		protected virtual bool IsValidForSaveNew()
		{
			string progressItem = "";
			try
			{
				progressItem = "Validating Segment object for save";
				// The duplicate-code check runs before field validation. An empty code is not
				// found, because the lookup takes neither branch in Load, and IsValidForSave then
				// reports the missing code.
				if (this.IsCodeExisting())
					return false;
				return this.IsValidForSave();
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to determine if a SegmentId is defined for the object.</summary>
		/// <returns>Returns the state of the check.</returns>
		protected virtual bool IsValidSegmentId()
		{
			string progressItem = "";
			try
			{
				progressItem = "Checking SegmentId";
				// Zero means "not assigned". Any other value, including a negative one, counts as
				// a valid id.
				if (this.segmentId.Equals(0))
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to determine if the code property is valid for save.</summary>
		/// <returns>Returns a bool value indicating save attempt ability.</returns>
		protected virtual bool IsValidCode()
		{
			string progressItem = "";
			try
			{
				progressItem = "Checking the code property for validation";
				// Null is replaced by an empty string here, so validation also changes the object.
				// After this call code is never null.
				if(this.code==null) this.code = "";
				// A value made only of whitespace is rejected, but a valid value is stored and
				// sent without trimming.
				if(this.code.Trim().Length == 0)
				{
					messageNumber = 100;
					messageText = "Please assign the Code property.";
					messageCode = "Business.Membership.Segment.IsValidCode.CodeNotSpecified";
					return false;
				}
				// The limit of 24 matches the @Code parameter size in Load and in both parameter
				// builders. Change them together.
				if(!SqlAccessor.IsValidVarChar(this.code, 24))
				{
					messageNumber = 100;
					messageText = "The Code length is over 24 characters.";
					messageCode = "Business.Membership.Segment.IsValidCode.CodeTooLong";
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to determine if the name property is valid for save.</summary>
		/// <returns>Returns a bool value indicating save attempt ability.</returns>
		protected virtual bool IsValidName()
		{
			string progressItem = "";
			try
			{
				progressItem = "Checking the name property for validation";
				if(this.name==null) this.name = "";
				if(this.name.Trim().Length == 0)
				{
					messageNumber = 100;
					messageText = "Please assign the Name property.";
					messageCode = "Business.Membership.Segment.IsValidName.NameNotSpecified";
					return false;
				}
				// The limit of 50 matches the @Name parameter size in both parameter builders.
				if(!SqlAccessor.IsValidVarChar(this.name, 50))
				{
					messageNumber = 100;
					messageText = "The Name length is over 50 characters.";
					messageCode = "Business.Membership.Segment.IsValidName.NameTooLong";
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method is used to determine if the description property is valid for save.</summary>
		/// <returns>Returns a bool value indicating save attempt ability.</returns>
		protected virtual bool IsValidDescription()
		{
			string progressItem = "";
			try
			{
				progressItem = "Checking the description property for validation";
				if(this.description==null) this.description = "";
				if(this.description.Trim().Length == 0)
				{
					messageNumber = 100;
					messageText = "Please assign the Description property.";
					messageCode = "Business.Membership.Segment.IsValidDescription.DescriptionNotSpecified";
					return false;
				}
				// The limit of 255 matches the @Description parameter size in both parameter
				// builders.
				if(!SqlAccessor.IsValidVarChar(this.description, 255))
				{
					messageNumber = 100;
					messageText = "The Description length is over 255 characters.";
					messageCode = "Business.Membership.Segment.IsValidDescription.DescriptionTooLong";
					return false;
				}
				return true;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		
		
		/// <summary>This method checks whether another Segment with the same code exists in the database.</summary>
		/// <returns>Returns true if the code already exists; false otherwise.</returns>
		protected virtual bool IsCodeExisting()
		{
			string progressItem = "";
			Segment lookup = null;
			try
			{
				progressItem = "Checking whether code already exists";
				// The lookup is created through the factory so that subclasses apply. Its
				// segmentId is 0, so its Load searches by code.
				lookup = Factory.CurrentFactory.CreateSegment();
				lookup.Code = this.code;
				lookup.Load();
				// Any stored row with this code counts as a duplicate. This check is used only for
				// new records, so no row can be this object's own.
				if(lookup.segmentId > 0)
				{
					messageNumber = 100;
					messageText = "Segment code already existis";
					messageCode = "Business.Membership.Segment.IsCodeExisting.CoreAlreadyExists";
					return true;
				}
				return false;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}

		#endregion
	}
}
