/*
 * Represents one bulletin importance type record (code, name, description, rank) and moves it
 * between object fields and the database through stored procedures called via SqlAccessor. Load
 * reads a row by id and copies its columns in through SetValues; Save picks an insert or an update
 * by whether the id is nonzero, runs the field validators first, and builds the matching parameter
 * list. Outcomes are reported through the inherited message fields (messageNumber, messageText,
 * messageCode, messageParams) rather than by return value. Unexpected exceptions are wrapped in
 * VaultException tagged with the step name held in currProcName. Overloads taking a SqlConnection
 * and SqlTransaction run the same write on the caller's connection and transaction.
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
	/// Summary description for BulletinImportanceType.
	/// </summary>
	public class BulletinImportanceType : VaultObjectBase, iVaultDataObject
	{
		#region Constants

		//Field Names
		private const string BULLETINIMPORTANCETYPEIDFIELD = "BulletinImportanceTypeID";
		/// <summary>
		/// Column names looked up by SetValues, together with the id column above; they must match
		/// the columns returned by both the get-by-id procedure and the collection's list
		/// procedure, since rows from both pass through SetValues.
		/// </summary>
		private const string CODEFIELD = "Code";
		private const string DESCRFIELD = "Descr";
		private const string NAMEFIELD = "Name";
		private const string RANKFIELD = "Rank";

		#endregion

		#region Instance Variables

		/// <summary>
		/// Zero means no record yet: Loaded, Save and IsValidBulletinImportanceTypeId all treat an
		/// id of 0 as a new, unsaved object.
		/// </summary>
		protected int bulletinImportanceTypeId = 0;
		/// <summary>
		/// String fields start empty rather than null; the validators also turn a null assigned
		/// through a property back into an empty string before checking it.
		/// </summary>
		protected string code = "";
		protected string name = "";
		protected string description = "";
		/// <summary>
		/// IsValidRank rejects 0, so a new object must have Rank set to a nonzero value before it
		/// can be saved; negative values pass.
		/// </summary>
		protected int rank = 0;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor to load a new object with default values
		/// </summary>
		public BulletinImportanceType() : base (){}

		/// <summary>
		/// Constructor to load an existing object.
		/// </summary>
		/// <param name="bulletinImportanceTypeId">The PK field for an existing record.</param>
		public BulletinImportanceType(int bulletinImportanceTypeId) : this()
		{
			// Only records the key; no database call happens until Load() runs, yet Loaded already
			// reports true because it tests nothing but a nonzero id.
			this.bulletinImportanceTypeId = bulletinImportanceTypeId;
		}

		#endregion

		#region Stored Procedure Names

		//Create Stored Procedure Names (These are defaults and can be changed in the derived class)

		protected virtual string SP_SAVEEXISTINGNAME {get{return "SaveExistingBulletinImportanceType";}}
		/// <summary>
		/// SaveExisting, SaveNew and Load read these names through the virtual properties, so an
		/// override takes effect in every overload, including the transactional ones.
		/// </summary>
		protected virtual string SP_SAVENEWNAME {get{return "SaveNewBulletinImportanceType";}}
		protected virtual string SP_GETBYIDNAME {get{return "GetBulletinImportanceType";}}

		#endregion

		#region Properties

		//Create Instance Variables
		public virtual int BulletinImportanceTypeId
		{
			get {return bulletinImportanceTypeId;}
			set {bulletinImportanceTypeId = value;}
		}
		public virtual string Code
		{
			get {return code;}
			set {code = value;}
		}
		public virtual string Name
		{
			get {return name;}
			set {name = value;}
		}
		public virtual string Description
		{
			get {return description;}
			set {description = value;}
		}
		public virtual int Rank
		{
			get {return rank;}
			set {rank = value;}
		}

		public virtual bool Loaded
		{
			get
			{
				// Loaded reflects only whether an id is set, not whether a row was read: after
				// Load(5) finds no row the id stays 5 and Loaded is true, so a following Save
				// would take the update path.
				if (bulletinImportanceTypeId == 0)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
		}

		#endregion

		#region Create Build Paramatars Function

		/// <summary>
		/// This function builds the paramaters collection for the create SP
		/// </summary>
		/// <param name="parameters">Parameter Collection</param>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
		
			// The insert list leaves out the id, which SaveNew gets back from the procedure
			// instead. The sizes 24, 50 and 255 match the widths checked in IsValidCode,
			// IsValidName and IsValidDescription, so a width change must be made in both places.
			string currProcName = "";

			try
			{
				currProcName = "Building new parameters for save new in BulletinImportanceType.";
				parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.LongVarChar, SqlAccessor.ParamDirections.Input,code,24));
				parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.LongVarChar, SqlAccessor.ParamDirections.Input,name,50));
				parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.LongVarChar, SqlAccessor.ParamDirections.Input,description,255));
				parameters.Add(new SqlAccessor.Parameter("@Rank", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input,rank,4));

			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		#endregion

		#region Saving Functions

		#region Build Paramaters Function

		/// <summary>
		/// This function builds the paramaters collection
		/// </summary>
		/// <param name="parameters">Parameter Collection</param>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
		
			string currProcName = "";

			try
			{
				currProcName = "Building parameters for save existing in BulletinImportanceType.";
				// The update list is the insert list with the key put first; every @-name must
				// match a parameter declared by the update procedure.
				parameters.Add(new SqlAccessor.Parameter("@BulletinImportanceTypeID", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input,bulletinImportanceTypeId,4));
				parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.LongVarChar, SqlAccessor.ParamDirections.Input,code,24));
				parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.LongVarChar, SqlAccessor.ParamDirections.Input,name,50));
				parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.LongVarChar, SqlAccessor.ParamDirections.Input,description,255));
				parameters.Add(new SqlAccessor.Parameter("@Rank", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input,rank,4));

			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		#endregion

		#region Save Existing

		/// <summary>
		/// Writes the current fields over the existing row, using its own SqlAccessor built from
		/// ConnectionStringKey. When IsValidForSaveExisting fails, nothing is sent and the method
		/// returns without throwing, leaving the failing validator's messageNumber 100 and text for
		/// the caller to read.
		/// </summary>
		protected virtual void SaveExisting()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";
			SqlAccessor datasource = null;
			ArrayList parameters = null;

			#endregion

			try
			{
				if (this.IsValidForSaveExisting())
				{
					currProcName = "Creating instances of objects";
					datasource = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();

					// Function specific code

					// Build paramaters
					BuildSaveExistingParameters(ref parameters);

					currProcName = "Creating Bulletin Importance Type Record";
					datasource.RunSP(SP_SAVEEXISTINGNAME,ref parameters);

					// Success is signalled by messageNumber 0 plus a code and text naming the id;
					// the id is also added to messageParams under a #m#-bracketed key alongside
					// messageCode.
					this.messageNumber = 0;
					messageText = "Bulletin Importance Type Record: " + BulletinImportanceTypeId.ToString() + " was updated successfully.";
					messageCode = "Business.Administration.BulletinImportanceType.SaveExisting.BulletinImportanceTypeUpdateSuccessful";
					messageParams.Add("#m#BulletinImportanceTypeId#m#",bulletinImportanceTypeId);

				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
			finally
			{
				//Dispose of object instances
				datasource = null;
				parameters = null;

			}
		}

		/// <summary>
		/// Same update as SaveExisting(), but the procedure is run on the caller's connection and
		/// transaction, so the write can be grouped with other work on that transaction; this
		/// method itself does not commit or close either of them.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";
			SqlAccessor datasource = null;
			ArrayList parameters = null;

			#endregion

			try
			{
				if (IsValidForSaveExisting())
				{
					currProcName = "Creating instances of objects";
					// The accessor is still built from ConnectionStringKey, although the
					// connection passed in is what RunSP is given below.
					datasource = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();

					// Function specific code

					// Build paramaters
					BuildSaveExistingParameters(ref parameters);

					currProcName = "Creating Bulletin Importance Type Record";
					datasource.RunSP(SP_SAVEEXISTINGNAME,ref parameters,ref conn,ref trans);

					this.messageNumber = 0;
					messageText = "Bulletin Importance Type Record: " + BulletinImportanceTypeId.ToString() + " was updated successfully.";
					messageCode = "Business.Administration.BulletinImportanceType.SaveExisting.BulletinImportanceTypeUpdateSuccessful";
					messageParams.Add("#m#BulletinImportanceTypeId#m#",bulletinImportanceTypeId);

				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
			finally
			{
				//Dispose of object instances
				datasource = null;
				parameters = null;
			}
		}

		#endregion

		#region Save New

		/// <summary>
		/// Inserts the fields as a new row once IsValidForSave passes, with no id check because the
		/// id is still 0, then stores the key the procedure returns.
		/// </summary>
		protected virtual void SaveNew()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";
			SqlAccessor datasource = null;
			ArrayList parameters = null;

			#endregion

			try
			{
				if (IsValidForSaveNew())
				{
					currProcName = "Creating instances of objects";
					datasource = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();

					// Function specific code

					// Build paramaters
					BuildSaveNewParameters(ref parameters);

					currProcName = "Creating Bulletin Importance Type Record";
					// RunSPReturnNumber reads the output named @BulletinImportanceTypeID into the
					// field. Example: an object with id 0 is saved, the procedure yields 7, the
					// field becomes 7, Loaded turns true, and the next Save() runs SaveExisting
					// instead of inserting again.
					bulletinImportanceTypeId = datasource.RunSPReturnNumber(SP_SAVENEWNAME,"@BulletinImportanceTypeID",ref parameters);

					this.messageNumber = 0;
					messageText = "Bulletin Importance Type Record: " + bulletinImportanceTypeId.ToString() + " was inserted successfully.";
					messageCode = "Business.Administration.BulletinImportanceType.SaveNew.BulletinImportanceTypeInsertSuccessful";
					messageParams.Add("#m#BulletinImportanceTypeId#m#",bulletinImportanceTypeId);

				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
			finally
			{
				//Dispose of object instances
				datasource = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Transactional form of SaveNew: the insert runs on the caller's connection and
		/// transaction, and the returned key is stored in the field at once, before the caller
		/// decides the outcome of that transaction.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";
			SqlAccessor datasource = null;
			ArrayList parameters = null;

			#endregion

			try
			{
				if (IsValidForSaveNew())
				{
					currProcName = "Creating instances of objects";
					datasource = new SqlAccessor(ConnectionStringKey);
					parameters = new ArrayList();

					// Function specific code

					// Build paramaters
					BuildSaveNewParameters(ref parameters);

					currProcName = "Creating Bulletin Importance Type Record";
					bulletinImportanceTypeId = datasource.RunSPReturnNumber(SP_SAVENEWNAME,"@BulletinImportanceTypeID",ref parameters,ref conn,ref trans);

					this.messageNumber = 0;
					messageText = "Bulletin Importance Type Record: " + bulletinImportanceTypeId.ToString() + " was inserted successfully.";
					messageCode = "Business.Administration.BulletinImportanceType.SaveNew.BulletinImportanceTypeInsertSuccessful";
					messageParams.Add("#m#BulletinImportanceTypeId#m#",bulletinImportanceTypeId);

				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
			finally
			{
				//Dispose of object instances
				datasource = null;
				parameters = null;
			}
		}

		#endregion

		#endregion

		#region Set From Reader/Dataset Functions

		/// <summary>
		/// Copies one DataRowView into the fields by column name using SqlAccessor's typed getters.
		/// It resets messageCode and messageParams but leaves messageNumber and messageText as they
		/// were.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{

			// The function generic header and footer section
			string currProcName = "";

			try
			{

				messageCode = "";
				messageParams.Clear();

				// Function specific code
				currProcName = "Getting BulletinImportanceTypeID from the DataSet";
				// currProcName is updated before each column, so a wrapped exception names the
				// column that was being read when it failed.
				bulletinImportanceTypeId = SqlAccessor.GetIntValue(row,BULLETINIMPORTANCETYPEIDFIELD);
				currProcName = "Getting Code from the DataSet";
				code = SqlAccessor.GetStringValue(row,CODEFIELD);
				currProcName = "Getting Name from the DataSet";
				name = SqlAccessor.GetStringValue(row,NAMEFIELD);
				currProcName = "Getting Descr from the DataSet";
				description = SqlAccessor.GetStringValue(row,DESCRFIELD);
				currProcName = "Getting Rank from the DataSet";
				rank = SqlAccessor.GetIntValue(row,RANKFIELD);

			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		/// <summary>
		/// Reader form of SetValues, used by Load and by the collection's Fill; the caller must
		/// already have advanced the reader with Read() to the wanted row, since only the current
		/// row is read.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			// The function generic header 

			#region Local variable declarationas
			string currProcName = "";
			#endregion

			try
			{
				messageCode = "";
				messageParams.Clear();

				#region Function specific code

				currProcName = "Getting BulletinImportanceTypeID from the reader";
				bulletinImportanceTypeId = SqlAccessor.GetIntValue(reader,BULLETINIMPORTANCETYPEIDFIELD);
				currProcName = "Getting Code from the reader";
				code = SqlAccessor.GetStringValue(reader,CODEFIELD);
				currProcName = "Getting Name from the reader";
				name = SqlAccessor.GetStringValue(reader,NAMEFIELD);
				currProcName = "Getting Descr from the reader";
				description = SqlAccessor.GetStringValue(reader,DESCRFIELD);
				currProcName = "Getting Rank from the reader";
				rank = SqlAccessor.GetIntValue(reader,RANKFIELD);

				#endregion
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		#endregion

		#region Load Functions

		/// <summary>
		/// This function loads the object given a key
		/// </summary>
		/// <param name="bulletinImportanceTypeId">The PK for an existing record.</param>
		public virtual void Load(int bulletinImportanceTypeId)
		{
			// The function generic header and footer section

			#region Local variable declarationas
			string currProcName = "";
			#endregion

			try
			{
				currProcName = "Loading for BulletinImportance type id: " + bulletinImportanceTypeId.ToString();
				// The id is stored before Load() runs because Load() takes the key from the field;
				// it stays set even if no row is found.
				this.bulletinImportanceTypeId = bulletinImportanceTypeId;
				Load();
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}

		}

		/// <summary>
		/// Fetches the row for the current id through the get-by-id procedure and copies it in with
		/// SetValues; only the first row returned is read.
		/// </summary>
		public virtual void Load()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";
			SqlAccessor datasource = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;

			#endregion

			try
			{
				messageCode = "";
				messageParams.Clear();
				currProcName = "Creating instances of objects";
				datasource = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				currProcName = "Adding parameters";
				// The key is sent as an input integer of size 4, the same way the update parameter
				// list sends it.
				parameters.Add(new SqlAccessor.Parameter("@BulletinImportanceTypeID", SqlAccessor.DataTypes.Integer, SqlAccessor.ParamDirections.Input,bulletinImportanceTypeId,4));
				currProcName = "Retrieving data";
				reader = datasource.RunSPReturnDataReader(SP_GETBYIDNAME,ref parameters);
				// A missing row is not an exception: it sets messageNumber 1000 and a not-found
				// code, and the fields keep whatever values they held before the call.
				if (reader.Read())
				{
					SetValues(reader);
					messageNumber = 0;
					messageText = "";
				}
				else
				{
					messageText = "No records were found for BulletinImportanceType Id: " + bulletinImportanceTypeId.ToString();
					messageNumber = 1000;
					messageCode = "Business.Administration.BulletinImportanceType.Load.BulletinImportanceTypeRecordNotFound";
					messageParams.Add("#m#BulletinImportanceTypeId#m#",bulletinImportanceTypeId);
				}

			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
			finally
			{
				//Dispose of object instances
				datasource = null;
				parameters = null;
				
				//Close active readers and reset to null
				if (reader != null)
				{
					// Closing the reader in finally releases it whether SetValues succeeded or
					// threw.
					reader.Close();
					reader = null;
				}
			}
		}

		#endregion

		#region Save Functions

		/// <summary>
		/// Saves the data for a new or existing object.
		/// </summary>
		public virtual void Save()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Only messageCode and messageParams are cleared here; messageNumber and
				// messageText are then overwritten by a completed save or by the first failing
				// validator. The branch follows Loaded, so an object with id 0 is inserted and any
				// nonzero id is updated.
				messageCode = "";
				messageParams.Clear();
				// Function specific code
				if (Loaded)
				{
					currProcName = "Saving existing BulletinImportanceType: " + bulletinImportanceTypeId;
					SaveExisting();
				}
				else
				{
					currProcName = "Saving new BulletinImportanceType";
					SaveNew();
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		/// <summary>
		/// Saves the data for an object using current sql connection and transaction
		/// </summary>
		/// <param name="conn">An existing sql connection.</param>
		/// <param name="trans">An existing sql transaction.</param>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Transactional form of Save; it branches on Loaded in the same way and hands conn
				// and trans on to SaveExisting or SaveNew.
				messageCode = "";
				messageParams.Clear();
				
				// Function specific code
				if (Loaded)
				{
					currProcName = "Saving existing BulletinImportanceType: " + bulletinImportanceTypeId;
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					currProcName = "Saving new BulletinImportanceType";
					SaveNew(ref conn, ref trans);
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		#endregion

		#region Is Valid Functions

		/// <summary>
		/// This function is a default for create and save routines. It can be overwritten.
		/// </summary>
		/// <returns>Boolean</returns>
		protected virtual bool IsValidForSave()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code
				currProcName = "Checking field validity";

				// The || chain stops at the first failure, checking Code, Name, Description and
				// Rank in that order, so only that one check's message is left. Example: with both
				// Code and Name empty, the caller sees only "Code is required".
				if (!IsValidCode() ||
					!IsValidName() ||
					!IsValidDescription() ||
				    !IsValidRank())
				{
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		/// <summary>
		/// Insert validation is exactly the field checks, since a new object has no id to check.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code
				currProcName = "Validating BulletinImportanceType object for save";

				return IsValidForSave();
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		protected virtual bool IsValidForSaveExisting()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code
				currProcName = "Validating object for save existing";

				// The && runs the id check only after the field checks pass, so a field error's
				// message is never replaced by the id message.
				return (IsValidForSave() &&
						IsValidBulletinImportanceTypeId());
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		protected virtual bool IsValidBulletinImportanceTypeId()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code
				currProcName = "Checking BulletinImportanceTypeId";
				// Through Save this branch is reached only when Loaded is true, where the id is
				// already nonzero, so it matters for derived code that calls SaveExisting
				// directly.
				if (BulletinImportanceTypeId == 0)
				{
					messageNumber = 100;
					messageText = "Please populate the BulletinImportanceTypeId property";
					messageCode = "Business.Administration.BulletinImportanceType." + 
						"IsValidBulletinImportanceTypeId.BulletinImportanceTypeIdNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		/// <summary>
		/// Only zero is rejected; negative ranks pass, and the collection's Compare orders by Rank
		/// when RankAsc or RankDesc is chosen.
		/// </summary>
		protected virtual bool IsValidRank()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code

				currProcName = "Checking Rank";
				//Required
				
				if (rank == 0)
				{
					messageNumber = 100;
					messageText = "Rank is a required value";
					messageCode = "Business.Administration.BulletinImportanceType.IsValidRank.RankNotSpecified";
					return false;
				}
				
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		protected virtual bool IsValidName()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code

				currProcName = "Checking Name for validity";

				// Null is normalized to an empty string in the field itself, so after validation
				// Name reads back as empty instead of null. A value of only spaces fails as
				// missing, but the untrimmed value is what gets saved.
				if (name == null) name = "";
				//Required but Can Max out config

				if (name.Trim().Length == 0)
				{
					messageNumber = 100;
					messageText = "Name is required";
					messageCode = "Business.Administration.BulletinImportanceType.IsValidName.NameNotSpecified";
					return false;
				}
				
				// The width 50 must agree with the size given to @Name in both parameter builders.
				if (!SqlAccessor.IsValidVarChar(name,50))
				{
					messageNumber = 100;
					messageText = "Name exceeds allowed width";
					messageCode = "Business.Administration.BulletinImportanceType.IsValidName.NameTooLong";
					return false;
				}
				
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		protected virtual bool IsValidCode()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code

				currProcName = "Checking Code for validity";

				// Same rules as IsValidName with a width of 24: null becomes empty, blank fails as
				// missing, and then the width is checked.
				if (code == null) code = "";
				//Required but Can Max out config

				if (code.Trim().Length == 0)
				{
					messageNumber = 100;
					messageText = "Code is required";
					messageCode = "Business.Administration.BulletinImportanceType.IsValidCode.CodeNotSpecified";
					return false;
				}
				
				if (!SqlAccessor.IsValidVarChar(code,24))
				{
					messageNumber = 100;
					messageText = "Code exceeds allowed width";
					messageCode = "Business.Administration.BulletinImportanceType.IsValidCode.CodeTooLong";
					return false;
				}
				
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		protected virtual bool IsValidDescription()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				// Function specific code

				currProcName = "Checking Description for validity";

				// Description is required as well, not optional, and is limited to 255 characters,
				// matching the @Descr parameter size.
				if (description == null) description = "";
				//Required but Can Max out config

				if (description.Trim().Length == 0)
				{
					messageNumber = 100;
					messageText = "Description is required";
					messageCode = "Business.Administration.BulletinImportanceType.IsValidDescription.DescriptionNotSpecified";
					return false;
				}
				
				if (!SqlAccessor.IsValidVarChar(description,255))
				{
					messageNumber = 100;
					messageText = "Description exceeds allowed width";
					messageCode = "Business.Administration.BulletinImportanceType.IsValidDescription.DescriptionTooLong";
					return false;
				}
				
				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		#endregion

	}
}
