using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;

using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// Business object class for RewardCategory.
	/// </summary>
	public class RewardCategory : VaultObjectBase, iVaultDataObject
	{
		private const string CATEGORYIDFIELD						= "CategoryID";
		private const string CODEFIELD								= "Code";
		private const string DESCRFIELD								= "Descr";
		private const string NAMEFIELD								= "Name";

		/// <summary>
		/// Zero means not saved yet. Loaded and Save both depend on it, so no stored category can
		/// use id 0.
		/// </summary>
		protected int categoryId											= 0;
		protected string name												= "";
		protected string descr											= "";
		protected string code												= "";
		
		protected RewardCategoryAssociation rewardAssociation = null;
		
		public RewardCategory() : base()
		{
			// Created here so RewardAssociation is never null on a new instance. The getter
			// creates a fresh one if it is later set to null.
			rewardAssociation = Factory.CurrentFactory.CreateRewardCategoryAssociation();
		}

		#region Abstract Stored Procedures
		//The stored procedures will be different based on the child class.
		protected virtual string SP_SAVEEXISTINGNAME { get { return "SaveExistingAwardCategory"; } }
		protected virtual string SP_SAVENEWNAME { get { return "SaveNewAwardCategory"; } }
		protected virtual string SP_GETBYIDNAME { get { return "GetAwardCategory"; } }
		protected virtual string SP_GETBYCODE { get { return "GetAwardCategoryByCode"; } }
		#endregion

		#region Properties
		/// <summary>
		/// Unique value that represents a RewardCategory.
		/// <para></para>
		/// Type: <see cref="Int32"/>
		/// <para></para>
		/// Range: >0
		/// <para></para>
		/// Mandatory: Yes
		/// </summary>
		public virtual int CategoryId
		{
			get
			{
				return categoryId;
			}
			set
			{ 
				categoryId = value;
			}
		}

		/// <summary>
		/// Name of the RewardCategory.
		/// <para></para>
		/// Type: <see cref="String"/>
		/// <para></para>
		/// Mandatory: Yes
		/// </summary>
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

		/// <summary>
		/// Description of the RewardCategory.
		/// <para></para>
		/// Type: <see cref="String"/>
		/// <para></para>
		/// Mandatory: No
		/// </summary>
		public virtual string Description
		{
			get
			{
				return descr;
			}
			set
			{ 
				descr = value;
			}
		}

		/// <summary>
		/// The Code of the RewardCategory.
		/// <para></para>
		/// Type: <see cref="String"/>
		/// <para></para>
		/// Mandatory: Yes
		/// </summary>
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
		
		/// <summary>
		/// Class object that manages the associations between Rewards and RewardsCategory.
		/// <para></para>
		/// Unique Keys: Reward, RewardsCategory
		/// </summary>
		public virtual RewardCategoryAssociation RewardAssociation
		{
			get
			{
				if (rewardAssociation == null)
					rewardAssociation = Factory.CurrentFactory.CreateRewardCategoryAssociation();
				return rewardAssociation;
			}
			set
			{
				rewardAssociation = value;
			}
		}


		#endregion
		#region Overrides / Interfaces
		public virtual bool Loaded
		{
			get
			{
				// This is the only test for new versus existing. Setting CategoryId to a nonzero
				// value by hand makes Save update instead of insert. A Load by id that finds no
				// row keeps the id, so Loaded stays true even though nothing was read.
				return (CategoryId != 0);
			}
		}

		/// <summary>
		/// Load (SELECT) a record based on the RewardCategoryId.
		/// <para>RewardCategoryId required for this method.</para>
		/// </summary>
		public virtual void Load()
		{
			string stepName										= "";
			SqlAccessor accessor							= null;
			ArrayList parameters							= null;
			SqlDataReader reader							= null;
            
			// These are reset first so the message fields report only this call. On success they
			// stay empty, with messageNumber 0.
			messageNumber = 0;
			messageText = "";            
			messageCode = "";
			this.messageParams.Clear();
			
			try
			{
				stepName = "Creating instances of objects";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();
                
				stepName = "Adding parameters";
                
				parameters.Add(new SqlAccessor.Parameter("@" + CATEGORYIDFIELD, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, categoryId, 4));
				stepName = "Retrieving data";
				reader = accessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				// Only the first row is used. When no row comes back, no exception is thrown: the
				// properties keep their prior values and messageNumber 1000 signals the miss.
				if (reader.Read())
					SetValues(reader);
				else
				{					
					messageNumber = 1000;
					messageText = "No records were found.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.Load.RewardCategoryNotFound";
				}

			}
			catch (VaultException v)
			{
				// A VaultException is handled and passed on as it is, so it is not wrapped twice.
				// Any other exception is wrapped with the step that was running.
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
			finally
			{
				accessor = null;
				parameters = null;
				// The reader is closed here on every path, including when SetValues throws. It can
				// still be null if the procedure call failed before returning.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		
		/// <summary>
		/// Load (SELECT) a record based on the categoryId passed as a parameter.
		/// </summary>
		/// <param name="categoryId">RewardCategoryId of the RewardCategory to be loaded.</param>
		public virtual void Load(int categoryId)
		{
			string stepName										= "";

			try
			{
				// The id is stored before the lookup, so it remains set even when no row matches.
				this.categoryId = categoryId;
				this.Load();
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}
		
		/// <summary>
		/// Load (SELECT) a record based on the category code.
		/// </summary>
		/// <param name="categoryCode">Code of the RewardCategory to be loaded.</param>
		public virtual void Load(string categoryCode)
		{
			string stepName										= "";
			SqlAccessor accessor							= null;
			ArrayList parameters							= null;
			SqlDataReader reader							= null;
            
			messageNumber = 0;
			messageText = "";            
			messageCode = "";
			this.messageParams.Clear();
			
			try
			{
				stepName = "Creating instances of objects";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();
                
				stepName = "Adding parameters";
                
				// The size 24 matches the length IsValidCode allows for Code.
				parameters.Add(new SqlAccessor.Parameter("@CategoryCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, categoryCode, 24));
				stepName = "Retrieving data";
				reader = accessor.RunSPReturnDataReader(SP_GETBYCODE, ref parameters);
				// On a miss every field, including categoryId, keeps its earlier value, so Loaded
				// reflects whatever the object held before.
				if (reader.Read())
					SetValues(reader);
				else
				{					
					messageNumber = 1000;
					messageText = "No records were found.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.Load.RewardCategoryNotFound";
				}

			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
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
		/// Sets the property values of the RewardCategory object given a SqlDataReader.
		/// </summary>
		/// <param name="reader">A SqlDataReader that contains the property values to assign.</param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string stepName								 		="";
			
			try
			{
				messageText = "";
				messageCode = "";
				this.messageParams.Clear();
				stepName = "Getting CategoryID from the reader";
				// All four fields are overwritten, including categoryId. After this the object
				// counts as Loaded whenever the row's id is nonzero. messageNumber is not reset
				// here.
				categoryId = SqlAccessor.GetIntValue(reader, CATEGORYIDFIELD);

				stepName = "Getting Name from the reader";
				name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

				stepName = "Getting Descr from the reader";
				descr = SqlAccessor.GetStringValue(reader, DESCRFIELD);
				
				stepName = "Getting Code from the reader";
				code = SqlAccessor.GetStringValue(reader, CODEFIELD);
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}

		/// <summary>
		/// Same mapping as the reader overload, for a row taken from a DataView.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string stepName								 		="";
			
			try
			{
				messageText = "";
				messageCode = "";
				this.messageParams.Clear();
				stepName = "Getting CategoryID from the DataSet";
				categoryId = SqlAccessor.GetIntValue(row, CATEGORYIDFIELD);

				stepName = "Getting Name from the DataSet";
				name = SqlAccessor.GetStringValue(row, NAMEFIELD);

				stepName = "Getting Descr from the DataSet";
				descr = SqlAccessor.GetStringValue(row, DESCRFIELD);
				
				stepName = "Getting Code from the DataSet";
				code = SqlAccessor.GetStringValue(row, CODEFIELD);
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}

		/// <summary>
		/// Save a new or existing record to the DataBase.
		/// </summary>
		public virtual void Save()
		{
			// Insert or update is chosen from Loaded alone. Neither path throws on invalid data:
			// it returns with messageNumber 100 and the text of the last check that failed.
			string stepName										= "";
			this.messageParams.Clear();
			
        try
			{
				//Determine if we need to save new or existing
				if (!this.Loaded) //If it is not loaded
				{
					stepName = "Calling RewardCategory.SaveNew";
					SaveNew();
				}
				else
				{
					stepName = "Calling RewardCategory.SaveExisting";
					SaveExisting();
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}

		/// <summary>
		/// Save a new or existing record to the DataBase.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			// Same choice as Save(), but the procedure runs on the caller's connection and
			// transaction. Commit and rollback are left to the caller.
			string stepName										= "";
			this.messageParams.Clear();
			
			try
			{
				//Determine if we need to save new or existing
				if (!this.Loaded) //If it is not loaded
				{
					stepName = "Calling RewardCategory.SaveNew";
					SaveNew(ref conn, ref trans);
				}
				else
				{
					stepName = "Calling RewardCategory.SaveExisting";
					SaveExisting(ref conn, ref trans);
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}
		#endregion
		#region Validation Methods.

		/// <summary>
		/// Validates if a mandatory CategoryId has been set for the instance.
		/// </summary>
		/// <returns>True if CategoryId has been set, false if it has not.</returns>
		protected virtual bool IsValidCategoryId()
		{
			string stepName										= "";
			
			try
			{
				stepName = "Checking CategoryID";
				return (this.CategoryId != 0) ;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}

		/// <summary>
		/// Validates if a mandatory Name has been set for the instance.
		/// </summary>
		/// <returns>True if Name has been set, false if it has not.</returns>
		protected virtual bool IsValidName()
		{
			string stepName										= "";
			
			try
			{
				stepName = "Checking CategoryName";
				
				// Null, empty and whitespace-only names fail. The limit of 50 matches the size of
				// the @name parameter.
				if (this.name == null || this.name.Trim().Equals("") ||
				!SqlAccessor.IsValidVarChar(this.name, 50) )
					return false;

				return true;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}

		/// <summary>
		/// Validates if a mandatory Code has been set for the instance.
		/// </summary>
		/// <returns>True if Code has been set, false if it has not.</returns>
		protected virtual bool IsValidCode()
		{
			string stepName										= "";
			
			try
			{
				stepName = "Checking CategoryCode";
				
				// The limit of 24 matches the @code parameter and the @CategoryCode lookup.
				if (this.code == null || this.code.Trim().Equals("") ||
					!SqlAccessor.IsValidVarChar(this.code, 24) )
					return false;

				return true;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}


		/// <summary>
		/// Validates if a this RewardCategory object has all the mandatory parameters set so it can be saved to database.
		/// </summary>
		/// <returns>True if all the values are validated successfully, false if not.</returns>
		protected virtual bool IsValidForSave()
		{
			string stepName										= "";
			// Both checks always run. When both fail, the Code message overwrites the Name
			// message, so only the last failure is reported.
			bool retVal												= true;
			
			try
			{
				//Do we have a name?
				if (!this.IsValidName())
				{
					messageText = "Please assign the Name of the category.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.IsValidForSave.NameNotSpecified";
					retVal = false;
				}

				//Do we have a code?
				if (!this.IsValidCode())
				{
					messageText = "Please assign the category Code.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.IsValidForSave.CodeNotSpecified";
					retVal = false;
				}

				// messageNumber is set only on failure. A passing check leaves whatever value it
				// held before.
				if (!retVal) messageNumber = 100;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
			return retVal;
		}

		/// <summary>
		/// Validates if a this RewardCategory object has all the mandatory parameters set so it can be saved to database.
		/// </summary>
		/// <returns>True if all the values are validated successfully, false if not.</returns>
		protected virtual bool IsValidForSaveExisting()
		{
			string stepName										= "";
			bool retVal												= true;
			
			try
			{
				stepName = "Validating RewardCategory object for save";
				// The CategoryId check below runs even when this fails, and its message then
				// replaces the Name or Code one.
				if (!this.IsValidForSave())
				{
					retVal = false;
				}

				//If we have a categoryId
				if (!this.IsValidCategoryId())
				{
					messageNumber = 100;
					messageText = "Please assign the CategoryId.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.IsValidForSaveExisting.CategoryIdNotSpecified";
					retVal = false;
				}
				return retVal;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}

		/// <summary>
		/// Validates if a this RewardCategory object has all the mandatory parameters set so it can be saved to database.
		/// </summary>
		/// <returns>True if all the values are validated successfully, false if not.</returns>
		protected virtual bool IsValidForSaveNew()
		{
			string stepName										= "";
			
			try
			{
				stepName = "Validating RewardCategory object for save";
				return IsValidForSave();
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}
		#endregion
		#region Save Methods
		/// <summary>
		/// Saves an existing RewardCategory record.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string stepName										= "";
			SqlAccessor accessor								= null;
			ArrayList parameters								= null;

			try
			{
				accessor = new SqlAccessor(ConnectionStringKey);

				// When validation fails, nothing is sent to the database and no exception is
				// raised. The outcome is visible only in the message fields.
				if (this.IsValidForSaveExisting())
				{
					stepName = "Creating instances of objects";

					parameters = new ArrayList();

					this.BuildSaveExistingParameters(ref parameters);
					stepName = "Updating Award Category Record";
					accessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters);

					messageNumber = 0;
					messageText = "Award Category Record: " +
						this.categoryId.ToString() + " was updated successfully.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.SaveExisting.RewardCategoryUpdateSuccessful";
					this.messageParams.Add("#m#CategoryId#m#", (Object) this.categoryId);
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}

		}

		/// <summary>
		/// Saves an existing RewardCategory record.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string stepName										= "";
			SqlAccessor accessor								= null;
			ArrayList parameters								= null;

			try
			{
				accessor = new SqlAccessor(ConnectionStringKey);

				if (this.IsValidForSaveExisting())
				{
					stepName = "Creating instances of objects";

					parameters = new ArrayList();

					this.BuildSaveExistingParameters(ref parameters);
					stepName = "Updating Award Category Record";
					// Runs inside the caller's transaction. A later rollback undoes the update but
					// not the success message set below.
					accessor.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

					messageNumber = 0;
					messageText = "Award Category Record: " +
						this.categoryId.ToString() + " was updated successfully.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.SaveExisting.RewardCategoryUpdateSuccessful";
					this.messageParams.Add("#m#CategoryId#m#", (Object) this.categoryId);
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}

		}
		
		/// <summary>
		/// Creates a new RewardCategory record.
		/// </summary>
		protected virtual void SaveNew()
		{
			string theStep										= "";
			SqlAccessor accessor								= null;
			ArrayList parameters								= null;
            
			try
			{
				if (this.IsValidForSave())
				{
					theStep = "Creating instances of objects";
					accessor = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					this.BuildSaveNewParameters(ref parameters);
					theStep = "Creating Award Category Record";
					// The new id comes back through the @CategoryID output. Once it is nonzero,
					// Loaded is true and the next Save updates this row.
					categoryId = accessor.RunSPReturnNumber(this.SP_SAVENEWNAME,
						"@CategoryID", ref parameters);

					messageNumber = 0;
					messageText = "Award Category Record: " +
						this.categoryId.ToString() + " was inserted successfully.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.SaveNew.RewardCategoryInsertSuccessful";
					this.messageParams.Add("#m#CategoryId#m#", (Object) this.categoryId);
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", theStep, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}

		/// <summary>
		/// Creates a new RewardCategory record.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string theStep										= "";
			SqlAccessor accessor								= null;
			ArrayList parameters								= null;
            
			try
			{
				if (this.IsValidForSave())
				{
					theStep = "Creating instances of objects";
					accessor = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					this.BuildSaveNewParameters(ref parameters);
					theStep = "Creating Award Category Record";
					// categoryId is set as soon as the procedure returns. If the caller then rolls
					// back, the row is gone but this object still reports Loaded, so a further
					// Save goes to SaveExisting.
					categoryId = accessor.RunSPReturnNumber(this.SP_SAVENEWNAME,
						"@CategoryID", ref parameters, ref conn, ref trans);

					messageNumber = 0;
					messageText = "Award Category Record: " +
						this.categoryId.ToString() + " was inserted successfully.";
					messageCode = "Business.Commerce.Catalog.RewardCategory.SaveNew.RewardCategoryInsertSuccessful";
					this.messageParams.Add("#m#CategoryId#m#", (Object) this.categoryId);
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", theStep, true, false);
			}
			finally
			{
				parameters = null;
				accessor = null;
			}
		}
		
		/// <summary>
		/// Method that creates the ArrayList containing all parameters to save an existing RewardCategory record.
		/// </summary>
		/// <param name="parameters">ArrayList that will contain all the parameters.</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string stepName = "";
			try
			{
				// The sizes match the validation limits: Name 50, Code 24. Description is not
				// validated, so only the parameter size of 255 applies to it.
				parameters.Add(new SqlAccessor.Parameter("@categoryID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.categoryId, 4));
				parameters.Add(new SqlAccessor.Parameter("@name", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.name, 50));
				parameters.Add(new SqlAccessor.Parameter("@descr", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.descr, 255));
				parameters.Add(new SqlAccessor.Parameter("@code", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.code, 24));
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}
		
		/// <summary>
		/// Method that creates the parameters to save a new RewardCategory record.
		/// </summary>
		/// <param name="parameters">ArrayList that will contain all the parameters.</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string stepName = "";
			try
			{
				// Same list as for an update but without @categoryID, which the insert procedure
				// returns instead.
				parameters.Add(new SqlAccessor.Parameter("@name", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.name, 50));
				parameters.Add(new SqlAccessor.Parameter("@descr", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.descr, 255));
				parameters.Add(new SqlAccessor.Parameter("@code", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, this.code, 24));
			}
			catch (Exception x)
			{
				throw new VaultException(x, "", stepName, true, false);
			}
		}
		#endregion
	}
}
