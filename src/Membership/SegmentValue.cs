using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// This component is designed to serve as a SegmentValue Business Component.
	/// </summary>
	public class SegmentValue : VaultObjectBase, iVaultDataObject
	{
		// Names of the fields returned by the load procedures
		private const string SEGMENTVALUEIDFIELD = "SegmentValueID";
		private const string NAMEFIELD = "Name";
		private const string CODEFIELD = "Code";
		private const string DESCRIPTIONFIELD = "Descr";
		private const string RATIOFIELD = "Ratio";
		private const string SEGMENTIDFIELD = "SegmentID";
		private const string DEFAULTSEGMENTVALUEFIELD = "IsDefaultSegmentValue";
		
		/// <summary>
		/// Define the name of the sql stored procedure to use when loading a SegmentValue by id.
		/// </summary>
		protected virtual string SP_LOADNAME
		{
			get
			{
				// Virtual so a subclass can point at other procedures. Those procedures must
				// accept the parameters built below and return the fields named above.
				return "GetSegmentValue";
			}
		}
		
		/// <summary>
		/// Define the name of the sql stored procedure to use when loading a SegmentValue by code.
		/// </summary>
		protected virtual string SP_LOADCODE
		{
			get
			{
				return "GetSegmentValueByCode";
			}
		}
		/// <summary>
		/// Define the name of the sql stored procedure to use when saving an exiting SegmentValue.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get 
			{
				return "SaveExistingSegmentValue";
			}
		}
		
		/// <summary>
		/// Define the name of the sql stored procedure to use when saving a new SegmentValue.
		/// </summary>
		protected virtual string SP_SAVENEWNAME
		{
			get
			{
				return "SaveNewSegmentValue";
			}
		}

		
		// Provide internal variables for properties
		protected int segmentValueId = 0;
		/// <summary>
		/// Strings start empty rather than null, so validation reports an unassigned field as not
		/// specified instead of failing on null.
		/// </summary>
		protected string name = "";
		protected string code = "";
		protected string description = "";
		/// <summary>
		/// Defaults to 0, which passes IsValidRatio.
		/// </summary>
		protected decimal ratio;
		protected int segmentId = 0 ;
		protected string segmentName = "";
		protected string segmentCode = "";
		protected string segmentDescription = "";
		protected bool isRewardSegment = false;
		protected bool isSaved = false;
		protected bool isDefaultSegmentValue = false;
		protected bool isContactCenterVisibleFl = false;

		/// <summary>
		/// Stays null until RewardAssociation is first read.
		/// </summary>
		protected RewardSegmentValueAssociation rewardAssociation = null ;

		#region Public Constructors 
			
		/// <summary>
		/// This constructor simply creates a new instance of SegmentValue
		/// </summary>
		public SegmentValue()
		{
		}
		/// <summary>
		/// This constructor creates a new instance of SegmentValue with the SegmentValueID passed 
		/// </summary>
		/// <param name="segmentValueId">Pass an SegmentValueId in order to load the corresponding values.</param>
		public SegmentValue(int segmentValueId) : this()
		{
			// Only stores the id. Call Load to read the record.
			this.segmentValueId = segmentValueId;
		}

		/// <summary>
		/// Pass the segmentValueId,  description (Descr), and selection ratio to create an instance
		/// of the component for those values.
		/// </summary>
		public SegmentValue(int segmentValueId, string descr, decimal ratio) : this()
		{
			// Name, code and segment code stay empty, so this instance fails IsValidForSave until
			// they are assigned.
			this.segmentValueId = segmentValueId;
			this.description = descr;
			this.ratio = ratio;
		}

		#endregion


		#region Externally Available Public Properties and Methods

		/// <summary>
		/// Indicates if the segment value has been saved to the database during this instance.
		/// </summary>
		public virtual bool IsSaved
		{
			get
			{
				return this.isSaved;
			}
			set
			{
				this.isSaved = value;
			}
		}

		/// <summary>
		/// Unique system generated primary key.
		/// </summary>
		public virtual int SegmentValueId
		{
			get
			{
				return this.segmentValueId;
			}
			set
			{
				this.segmentValueId = value;
			}
		}

		/// <summary>
		/// Segment Value value.
		/// </summary>
		public virtual string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		/// <summary>
		/// Segment Value code.
		/// </summary>
		public virtual string Code
		{
			get
			{
				return this.code;
			}
			set
			{
				this.code = value;
			}
		}

		/// <summary>
		/// Segment Value description.
		/// </summary>
		public virtual string Description
		{
			get
			{
				return this.description;
			}
			set
			{
				this.description = value;
			}
		}

		/// <summary>
		/// Segment Value ratio.
		/// </summary>
		public virtual decimal Ratio
		{
			get
			{
				return this.ratio;
			}
			set
			{
				this.ratio = value;
			}
		}

		/// <summary>
		/// Property returning a Reward SegmentValue Association object, representing the association between this 
		/// Segment Value and a Reward Segment Value.
		/// </summary>
		public virtual RewardSegmentValueAssociation RewardAssociation
		{
			get
			{
				// Created through the factory on first read, so the getter never returns null
				// unless a subclass overrides it.
				if( this.rewardAssociation == null )
					rewardAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRewardSegmentValueAssociation();

				return rewardAssociation;
			}
			set
			{
				this.rewardAssociation = value ;
			}

		}

		/// <summary>
		/// Property returning an SegmentId.
		/// </summary>
		public virtual int SegmentId
		{
			get
			{
				return this.segmentId;
			}
		}

		/// <summary>
		/// Property returning an SegmentName.
		/// </summary>
		public virtual string SegmentName
		{
			get
			{
				return this.segmentName;
			}
		}

		/// <summary>
		/// Property indicating the Code of the segment this segment value is a part of
		/// </summary>
		public virtual string SegmentCode
		{
			get
			{
				return this.segmentCode;
			}
			set
			{
				this.segmentCode = value;
			}
		}

		/// <summary>
		/// Property returning an SegmentDescription.
		/// </summary>
		public virtual string SegmentDescription
		{
			get
			{
				return this.segmentDescription;
			}
		}

		/// <summary>
		/// TRUE if this segment value is part of a reward segment, FALSE otherwise.
		/// </summary>
		public virtual bool IsRewardSegment
		{
			get
			{
				return this.isRewardSegment;
			}
		}

		/// <summary>
		/// Property returning IsContactCenterVisibleFl.
		/// </summary>
		public virtual bool IsContactCenterVisibleFl
		{
			get
			{
				return isContactCenterVisibleFl;
			}
		}

		/// <summary>
		/// Property indicating if this segment value is the default segment value for the segment that contains it
		/// </summary>
		public virtual bool IsDefaultSegmentValue
		{
			get
			{
				return isDefaultSegmentValue;
			}
		}

		/// <summary>
		/// Check to see if this instance has been loaded with an SegmentValue
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				// A positive id counts as loaded even if no record was read, and Save relies on
				// this to choose an update.
				if (this.segmentValueId > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Load the instance based upon the SegmentValueID set
		/// </summary>
		public virtual void Load()
		{
			string processingStep = "";
	
			SqlDataReader dr = null;
			SqlAccessor sqlAccess = null;
			ArrayList parameters = null;

			try
			{

				processingStep = "Creating instances of objects";
				sqlAccess = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();	

				// Reset before validation, since the checks below may set it to 100.
				this.messageNumber = 0;  // Success
				
				// Only an id of zero is rejected, so a negative id still goes to the load
				// procedure. The code is used only when the id is 0.
				if (this.IsValidSegmentValueId())
				{
					processingStep = "Retrieving data";
					parameters.Add(new SqlAccessor.Parameter("@SegmentValueID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, segmentValueId, 4)); 
					dr = sqlAccess.RunSPReturnDataReader(this.SP_LOADNAME, ref parameters);
				}
				else if (this.IsValidCode())
				{
					processingStep = "Retrieving data";
					parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, code, 24)); 
					dr = sqlAccess.RunSPReturnDataReader(this.SP_LOADCODE, ref parameters);
				}

				
				// dr is null when neither the id nor the code passed validation, and the check
				// below then reports not found.
				if (dr != null)
				{
					if (dr.Read())
					{
						this.SetValues(dr);
						this.messageNumber = 0;
						this.messageText = "";
						this.messageCode = "";
					}
					else
					{
						this.messageNumber = 100;
						this.messageText = "No SegmentValue record was found for the id: " + this.segmentValueId.ToString();
						this.messageCode =  "Business.Membership.SegmentValue.Load.SegmentValueNotFound";
						this.messageParams.Add("#m#SegmentValueId#m#", this.segmentValueId);
						return;    // No load performed, return
					}
				}

				// Covers the case where no query ran, and a returned row whose id is not above
				// zero.
				if (!this.Loaded)
				{
					this.messageNumber = 100;
					this.messageText = "No SegmentValue record was found for the id: " + this.segmentValueId.ToString();
					this.messageCode =  "Business.Membership.SegmentValue.Load.SegmentValueNotFound";
					this.messageParams.Add("#m#SegmentValueId#m#", this.segmentValueId);

				}
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				// Other exceptions are wrapped with the current processing step, so the failure
				// names where it happened. VaultExceptions are handled once and rethrown as they
				// are.
				throw new VaultException(exc ,"",processingStep, true, false);
			}
			finally
			{
				parameters = null;
				sqlAccess = null;
				if (dr != null)
				{
					// The reader is closed here on every path, including the early return when no
					// row was found.
					dr.Close();
					dr = null;
				}
			}
		}
	
		/// <summary>
		/// Set the SegmentValueID and load this instance based upon the SegmentValueID
		/// </summary>
		/// <param name="segmentValueId">Pass in the value of the records primary key in order to load the record.</param>
		public virtual void Load(int segmentValueId)
		{
			string processingStep = "";
			try
			{
				processingStep = "Loading SegmentValue: " + segmentValueId.ToString();
				
				// Setting the id first makes Load take the by-id branch and ignore any code
				// already set.
				this.segmentValueId = segmentValueId;
				Load();
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Set the property values from a DataSet containing the values
		/// </summary>
		/// <param name="row">Dataset containing the values returned from the sql stored procedure call.</param>
		public virtual void SetValues(DataRowView row)
		{
			string processingStep = "";
			try
			{
				processingStep = "Getting SegmentValueId from the DataSet";
				segmentValueId = SqlAccessor.GetIntValue(row, SEGMENTVALUEIDFIELD);
				processingStep = "Getting Name from the DataSet";
				name = SqlAccessor.GetStringValue(row, NAMEFIELD);
				processingStep = "Getting Code from the DataSet";
				code = SqlAccessor.GetStringValue(row, CODEFIELD);
				processingStep = "Getting Description from the DataSet";
				description = SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);
				processingStep = "Getting Ratio from the DataSet";
				ratio = SqlAccessor.GetDecimalValue(row, RATIOFIELD);
				processingStep = "Getting SegmentId from the DataSet";
				segmentId = SqlAccessor.GetIntValue(row, SEGMENTIDFIELD);
				processingStep = "Getting DefaultFl from the DataSet";
				isDefaultSegmentValue = SqlAccessor.GetBoolValue(row, DEFAULTSEGMENTVALUEFIELD);
				processingStep = "Reading SegmentCode from data";
				this.segmentCode = SqlAccessor.GetStringValue(row, "SegmentCode");
				processingStep = "Reading SegmentName from data";
				this.segmentName = SqlAccessor.GetStringValue(row, "SegmentName");
				processingStep = "Reading SegmentDescr from data";
				this.segmentDescription = SqlAccessor.GetStringValue(row, "SegmentDescr");
				processingStep = "Reading IsRewardSegment from data";
				isRewardSegment = SqlAccessor.GetBoolValue(row, "IsRewardSegment");
			 
				// This overload does not read IsContactCenterVisibleFl, so that flag keeps its
				// previous value. IsSaved only marks that the data came from the database; Save
				// uses Loaded, not this flag.
				this.IsSaved = true;
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}


		/// <summary>
		/// Set the property values from a data reader containing the values
		/// </summary>
		/// <param name="reader">Reader containing the values returned from the sql stored procedure call.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string processingStep = "";
			try
			{
				processingStep = "Getting SegmentValueId from the reader";
				this.segmentValueId = SqlAccessor.GetIntValue(reader, SEGMENTVALUEIDFIELD);
				processingStep = "Getting Name from the reader";
				this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);
				processingStep = "Getting Code from the reader";
				this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);
				processingStep = "Getting Description from the reader";
				this.description = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);
				processingStep = "Getting Ratio from the reader";
				this.ratio = SqlAccessor.GetDecimalValue(reader, RATIOFIELD);
				processingStep = "Getting SegmentId from the reader";
				this.segmentId = SqlAccessor.GetIntValue(reader, SEGMENTIDFIELD);
				processingStep = "Getting DefaultFl from the reader";
				this.isDefaultSegmentValue = SqlAccessor.GetBoolValue(reader, DEFAULTSEGMENTVALUEFIELD);
				processingStep = "Reading SegmentCode from data";
				this.segmentCode = SqlAccessor.GetStringValue(reader, "SegmentCode");
				processingStep = "Reading SegmentName from data";
				this.segmentName = SqlAccessor.GetStringValue(reader, "SegmentName");
				processingStep = "Reading SegmentDescr from data";
				this.segmentDescription = SqlAccessor.GetStringValue(reader, "SegmentDescr");
				processingStep = "Reading IsRewardSegment from data";
				this.isRewardSegment = SqlAccessor.GetBoolValue(reader, "IsRewardSegment");
				processingStep = "Reading IsContactCenterVisibleFl from data";
				this.isContactCenterVisibleFl = SqlAccessor.GetBoolValue(reader, "IsContactCenterVisibleFl");
			 
				// Marks the instance as read from the database. Save does not consult this flag.
				this.IsSaved = true;
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Save the instance, determine if this is an update or an insert
		/// </summary>
		public virtual void Save()
		{
			string processingStep = "";

			try
			{
				// Insert or update is chosen by the id alone, not by IsSaved. Any positive id set
				// by hand makes this an update.
				if (!this.Loaded)
				{
					processingStep = "Calling SaveNew";
					this.SaveNew();
				}
				else
				{
					processingStep = "Calling SaveExisting";
					this.SaveExisting();
				}
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Save the instance, with transactions, determine if this is an update or an insert
		/// </summary>
		/// <param name="conn">Sql database connection to use in saving the transaction.</param>
		/// <param name="trans">Sql database transaction instance to use in saving the transaction.</param>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string processingStep = "";

			try
			{
				if (!this.Loaded)
				{
					processingStep = "Calling SaveNew";
					SaveNew(ref conn, ref trans);
				}
				else
				{
					processingStep = "Calling SaveExisting";
					SaveExisting(ref conn, ref trans);
				}
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}
		#endregion
		#region Protected Methods and Functions
		/// <summary>
		/// Save the parameters that are common to both the update and insert procedures
		/// </summary>
		/// <param name="parameters">Pass an arrayList that holds the collection of parameter objects 
		/// that will be used to save the entity.  This method is used to build that collection for the extending 
		/// procedures.</param>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string processingStep = "";
			try
			{
				processingStep = "Adding Name parameter";
				parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, name, 50)); 
				
				processingStep = "Adding Code parameter";
				parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, code, 24)); 
				
				processingStep = "Adding Description parameter";
				parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, description, 255)); 
				
				processingStep = "Adding Ratio parameter";
				// Sent as smallmoney, which keeps four decimal places, so a ratio of 0.12345 is
				// not stored past its fourth decimal.
				parameters.Add(new SqlAccessor.Parameter("@Ratio", SqlAccessor.DataTypes.SmallMoney, SqlAccessor.ParamDirections.Input, ratio, 4)); 
								
				processingStep = "Adding SegmentId parameter";
				// The owning segment is sent by its code, not by segmentId. A value read by Load
				// keeps the code it was loaded with unless SegmentCode is changed.
				parameters.Add(new SqlAccessor.Parameter("@SegmentCode", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, this.segmentCode, 24)); 

				processingStep = "Adding Default Fl parameter";
				// Only the SetValues overloads assign this flag in this class, so an instance not
				// loaded from the database sends false.
				parameters.Add(new SqlAccessor.Parameter("@IsDefaultSegmentValue", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, IsDefaultSegmentValue, 1)); 
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Save the parameters that are common to both the update and insert procedures, then add the parameter unique to the update
		/// </summary>
		/// <param name="parameters">Pass an arrayList that holds the collection of parameter objects 
		/// that will be used to save the entity.  This method is used to build that collection for the extending 
		/// procedures.</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string processingStep = "";

			try
			{
				processingStep = "Adding SegmentValueId parameter";
				// The update needs the key to pick the row, while the insert gets the key back
				// instead. The shared fields follow.
				parameters.Add(new SqlAccessor.Parameter("@SegmentValueID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, segmentValueId, 4)); 

				processingStep = "Building save existing parameter list.";
				BuildSaveParameters(ref parameters);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Save the parameters that are common to both the update and insert procedures
		/// </summary>
		/// <param name="parameters">Pass an arrayList that holds the collection of parameter objects 
		/// that will be used to save the entity.  This method is used to build that collection for the extending 
		/// procedures.</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string processingStep = "";

			try
			{
				processingStep = "Building save new parameter list.";
				BuildSaveParameters(ref parameters);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Validate the SegmentValueID
		/// </summary>
		/// <returns>True if the segmentValueId is properly legitamit, false if not</returns>
		protected virtual bool IsValidSegmentValueId()
		{
			string processingStep = "";
			try
			{
				// Zero is the unset id and is the only value rejected. This also sets the failure
				// message when Load then goes on to try the code.
				if(this.segmentValueId == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the SegmentValueId property.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidSegmentValueId.SegmentValueIdNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Validate the Name
		/// </summary>
		/// <returns>True if the Name is legitamit, false if not</returns>
		protected virtual bool IsValidName()
		{
			string processingStep = "";
			try
			{
				if(this.name == null)
					this.name = "";

				// The trimmed name is written back, so a saved name never keeps leading or
				// trailing spaces.
				this.name = this.name.Trim();

				if(this.name.Length.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Name property.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidName.NameNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.name, 50))
				{
					this.messageNumber = 100;
					this.messageText = "The Name property exceeds the allowable length of the field.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidName.NameTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}
		
		/// <summary>
		/// Validate the Code
		/// </summary>
		/// <returns>True if the Code is legitamit, false if not</returns>
		protected virtual bool IsValidCode()
		{
			string processingStep = "";
			try
			{
				// Unlike the name, the code is not trimmed in place. Whitespace around it is saved
				// and counts toward the 24-character limit.
				if((this.code == null) || (this.code.Trim().Length.Equals(0)))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Code property.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidCode.CodeNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.code, 24))
				{
					this.messageNumber = 100;
					this.messageText = "The Code property exceeds the allowable length of the field.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidCode.CodeTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}
		
		
		/// <summary>
		/// Validate the Description
		/// </summary>
		/// <returns>True if the Description is legitamit, false if not</returns>
		protected virtual bool IsValidDescription()
		{
			string processingStep = "";
			try
			{
				// Checked but not trimmed, so surrounding spaces are saved and count toward the
				// 255-character limit.
				if((this.description == null) || (this.description.Trim().Length.Equals(0)))
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the Description property.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidDescription.DescriptionNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.description, 255))
				{
					this.messageNumber = 100;
					this.messageText = "The Description property exceeds the allowable length of the field.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidDescription.DescriptionTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}
		/// <summary>
		/// Validate the Ratio
		/// </summary>
		/// <returns>True if the Ratio is legitamit, false if not</returns>
		protected virtual bool IsValidRatio()
		{
			string processingStep = "";
			try
			{
				// Only negatives are refused. The upper bound comes from the smallmoney parameter
				// type at save time, so a value too large for it fails in the database, not here.
				if(this.ratio < 0)
				{
					this.messageNumber = 100;
					this.messageText = "Ratio cannot be negative.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidRatio.RatioNotValid";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Checks the Segment Code for validity
		/// </summary>
		/// <returns>True if the SegmentCode is legitamit, false if not</returns>
		protected virtual bool IsValidSegmentCode()
		{
			string processingStep = "" ;
			try
			{
				// Checked but not trimmed, so surrounding spaces are sent to the save procedure
				// and count toward the 24-character limit.
				if(this.segmentCode == null || this.segmentCode.Trim() == String.Empty)
				{
					this.messageNumber = 100;
					this.messageText = "Please assign the SegmentCode property.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidSegmentCode.SegmentCodeNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.segmentCode, 24))
				{
					this.messageNumber = 100;
					this.messageText = "The SegmentCode property exceeds the allowable length of the field.";
					this.messageCode = "Business.Membership.SegmentValue.IsValidSegmentCode.SegmentCodeTooLong";
					return false;
				}

				return true ;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}



		/// <summary>
		/// Validate the instance for saving
		/// </summary>
		/// <returns>True if the instance is valid for saving, false if not</returns>
		protected virtual bool IsValidForSave()
		{
			// The checks run in this order and stop at the first failure, so only that check's
			// message is left on the instance.
			if (IsValidName() && IsValidCode() && IsValidDescription() && IsValidRatio() && IsValidSegmentCode())
				return true;
			else
				return false;
		}


		/// <summary>
		/// Determines if the data is valid for saving an existing record.
		/// </summary>
		/// <returns>TRUE, if the data is valid to save, FALSE otherwise.</returns>
		protected virtual bool IsValidForSaveExisting()
		{
			string processingStep = "";
			try
			{
				processingStep = "Checking validity for saving an existing record.";
				if (!IsValidForSave())
					return false;
				// An update also needs a nonzero id. The duplicate-code check is not repeated for
				// it.
				return IsValidSegmentValueId();
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Validate the instance for saving a new record
		/// </summary>
		/// <returns>TRUE if the data is valid to save, FALSE otherwise</returns>
		protected virtual bool IsValidForSaveNew()
		{
			string processingStep = "";
			try
			{
				processingStep = "Checking validity for saving an existing record.";
				if (!IsValidForSave())
					return false;
				// The duplicate lookup costs one database read and runs only after the field
				// checks pass. Updates do not call it, so changing the code of an existing value
				// is not checked against other records here.
				if (IsCodeExisting())
					return false;

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
		}

		/// <summary>
		/// Determines if the Code being saved already exists in the database
		/// </summary>
		/// <returns>TRUE, if the Code already exists in the database, FALSE, otherwise</returns>
		protected virtual bool IsCodeExisting()
		{
			string processingStep = "";
			SegmentValue segValue = null;
			try
			{
				processingStep = "Checking whether code already exists";
				
				// A separate instance is used so the lookup does not overwrite this object's
				// fields. Its id is 0, so its Load takes the by-code branch.
				segValue = Factory.CurrentFactory.CreateSegmentValue();
				segValue.Code = this.code;
				// Any failure inside this Load is wrapped again below with the duplicate-check
				// step.
				segValue.Load();
				// Only a row read from the database sets segmentId, so a value above zero means
				// some record already uses this code. When nothing matches, it stays at its
				// initial 0.
				if (segValue.segmentId > 0)
				{
					this.messageNumber = 100;
					this.messageText = "Segment Value code already existis";
					this.messageCode = "Business.Membership.SegmentValue.IsCodeExisting.CodeAlreadyExists";
					return true;
				}
				return false;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
			finally
			{
				segValue = null;
			}
		}


		/// <summary>
		/// Save an existing instance
		/// </summary>
		protected virtual void SaveExisting()
		{
			string processingStep = "";
		
			SqlAccessor sqlAccess = new SqlAccessor(ConnectionStringKey);
			ArrayList parameters = null;
		

			try
			{

				if (this.IsValidForSaveExisting())
				{

					processingStep = "Creating instances of objects";
					parameters = new ArrayList();	

					// Build the list of parameters for the save
					BuildSaveExistingParameters(ref parameters);
				
					processingStep = "Updating SegmentValue record.";
					sqlAccess.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters);

					this.messageNumber = 0;
					this.messageText = "SegmentValue record: " + this.SegmentValueId.ToString() + " was updated successfully.";
					this.messageCode =  "Business.Membership.SegmentValue.SaveExisting.SegmentValueUpdateSuccessful";
					this.messageParams.Add("#m#SegmentValueId#m#", segmentValueId);


				}
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
			finally
			{
				parameters = null;
				sqlAccess = null;
			}
		}
		/// <summary>
		/// Save an existing instance with transactions
		/// </summary>
		/// <param name="conn">Sql database connection to use in saving the transaction.</param>
		/// <param name="trans">Sql database transaction instance to use in saving the transaction.</param>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string processingStep = "";
		
			SqlAccessor sqlAccess = new SqlAccessor(ConnectionStringKey);
			ArrayList parameters = null;
		

			try
			{

				if (this.IsValidForSaveExisting())
				{

					processingStep = "Creating instances of objects";
					parameters = new ArrayList();	

					// Build the list of parameters for the save
					BuildSaveExistingParameters(ref parameters);
				
					processingStep = "Updating SegmentValue record.";
					// Runs on the caller's connection and transaction, so the update commits or
					// rolls back with the rest of the caller's work.
					sqlAccess.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

					this.messageNumber = 0;
					this.messageText = "SegmentValue record: " + this.SegmentValueId.ToString() + " was updated successfully.";
					this.messageCode =  "Business.Membership.SegmentValue.SaveExisting.SegmentValueUpdateSuccessful";
					this.messageParams.Add("#m#SegmentValueId#m#", segmentValueId);


				}
			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
			finally
			{
				parameters = null;
				sqlAccess = null;
			}
		}


		/// <summary>
		/// Save a new instance
		/// </summary>
		protected virtual void SaveNew()
		{
			string processingStep = "";
			SqlAccessor sqlAccess = new SqlAccessor(ConnectionStringKey);
			ArrayList parameters = null;
		
			
			try
			{

				// When validation fails, nothing is written and no exception is thrown. The caller
				// must read messageNumber, which is then 100 instead of 0.
				if (this.IsValidForSaveNew())
				{

					processingStep = "Creating instances of objects";
					parameters = new ArrayList();	

					// Build the list of parameters for the save
					BuildSaveNewParameters(ref parameters);

					processingStep = "Creating SegmentValue record.";
					// The procedure returns the new key, which makes Loaded true, so a later Save
					// on this instance updates instead of inserting.
					this.SegmentValueId = sqlAccess.RunSPReturnNumber(this.SP_SAVENEWNAME, "@SegmentValueID", ref parameters);
					this.messageNumber = 0;
					this.messageText = "SegmentValue record: " + this.SegmentValueId.ToString() + " was created successfully.";
					this.messageCode =  "Business.Membership.SegmentValue.SaveNew.SegmentValueInsertSuccessful";
					this.messageParams.Add("#m#SegmentValueId#m#", segmentValueId);
				}

			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
			finally
			{
				parameters = null;
				sqlAccess = null;
			}
		}

		/// <summary>
		/// Save a new instance with transactions
		/// </summary>
		/// <param name="conn">Sql database connection to use in saving the transaction.</param>
		/// <param name="trans">Sql database transaction instance to use in saving the transaction.</param>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string processingStep = "";
			SqlAccessor sqlAccess = new SqlAccessor(ConnectionStringKey);
			ArrayList parameters = null;
		
			
			try
			{

				// Failing validation leaves the caller's transaction untouched. Committing or
				// rolling back stays with the caller.
				if (this.IsValidForSaveNew())
				{

					processingStep = "Creating instances of objects";
					parameters = new ArrayList();	

					// Build the list of parameters for the save
					BuildSaveNewParameters(ref parameters);

					processingStep = "Creating SegmentValue record.";
					// The new key is returned from the procedure and stored through the property,
					// so Loaded is true afterwards.
					this.SegmentValueId = sqlAccess.RunSPReturnNumber(this.SP_SAVENEWNAME, SEGMENTVALUEIDFIELD, ref parameters, ref conn, ref trans);
					this.messageNumber = 0;
					this.messageText = "SegmentValue record: " + this.SegmentValueId.ToString() + " was created successfully.";
					this.messageCode =  "Business.Membership.SegmentValue.SaveNew.SegmentValueInsertSuccessful";
					this.messageParams.Add("#m#SegmentValueId#m#", segmentValueId);
				}

			}
			catch (VaultException appExc)
			{
				appExc.Handle(appExc, "");
				throw appExc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc ,"",processingStep, true, false);
			}
			finally
			{
				parameters = null;
				sqlAccess = null;
			}
		}
		#endregion
	}
}
