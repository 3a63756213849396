/*
 * Bonus holds one bonus record and moves it between its fields and the database through stored
 * procedures run by SqlAccessor. Load reads the row for the current bonusId and copies its columns
 * in with SetValues. Save picks SaveNew when bonusId is 0 and SaveExisting otherwise; each
 * validates the fields, builds the parameter list and runs the matching procedure, optionally on a
 * caller's connection and transaction. Outcomes and validation failures are reported through the
 * inherited messageNumber, messageText, messageCode and messageParams fields, so callers must
 * check them after each call, while unexpected errors surface as VaultException.
 */
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary>
	/// Class to handle the properties of a bonus object
	/// </summary>
	public class Bonus : VaultObjectBase, Toolkit.iVaultDataObject
	{
		/// <summary>
		/// Column names that both SetValues overloads read from a result row or data row view; a
		/// column renamed in the result set needs the matching change here.
		/// </summary>
		private const string BONUSIDFIELD = "BonusID";
		private const string CODEFIELD = "Code";
		private const string DESCRIPTIONFIELD = "Descr";
		private const string BONUSPOINTSFIELD = "BonusPoints";
		private const string POINTTYPEIDFIELD = "PointTypeID";
		private const string POINTTYPECODEFIELD = "PointTypeCode";
		private const string POINTTYPENAMEFIELD = "PointTypeName";

		/// <summary>
		/// A bonusId of 0 marks a record not yet in the database: Loaded, and so Save, treat any
		/// other value, negative ones included, as an existing row.
		/// </summary>
		protected int bonusId = 0 ;
		/// <summary>
		/// Strings start empty rather than null, but the setters accept null, which is why the
		/// validators turn null into an empty string before checking.
		/// </summary>
		protected string code = "" ;
		protected string descr = "";
		protected int bonusPoints = 0 ;
		/// <summary>
		/// pointTypeId and pointTypeName have no setters and are filled only by SetValues; saves
		/// identify the point type by pointTypeCode instead.
		/// </summary>
		protected int pointTypeId = 0 ;
		protected string pointTypeCode = "" ;
		protected string pointTypeName = "";

		/// <summary>
		/// Creates a new instance of the Bonus class
		/// </summary>
		public Bonus()
		{
		}

		/// <summary>
		/// Bonus id property
		/// </summary>
		virtual public int BonusId
		{
			get { return this.bonusId; }
			set { this.bonusId = value; }
		}

        /// <summary>
        /// Code property
        /// </summary>
        virtual public string Code
        {
            get { return code; }
            set { code = value; }
        }

        /// <summary>
        /// Description property
        /// </summary>
        virtual public string Description
        {
            get { return descr; }
            set { descr = value; }
        }

		/// <summary>
		/// Bonus points property
		/// </summary>
		virtual public int BonusPoints
		{
			get { return this.bonusPoints; }
			set { this.bonusPoints = value; }
		}

		/// <summary>
		/// Point type id property
		/// </summary>
		virtual public int PointTypeId
		{
			get { return this.pointTypeId; }
		}

        /// <summary>
        /// Point type code
        /// </summary>
        virtual public string PointTypeCode
        {
            get { return pointTypeCode; }
            set { pointTypeCode = value; }
        }

		/// <summary>
		/// Gets the name of the point type.
		/// </summary>
		/// <value>The name of the point type.</value>
		virtual public string PointTypeName
		{
			get { return this.pointTypeName; }
		}

        /// <summary>
        /// Loaded property
        /// </summary>
        virtual public bool Loaded
        {
            // Loaded only tests that bonusId is nonzero, not that a row exists; when bonusId is 0
            // reading it also sets messageNumber 100 and its text and code as a side effect,
            // overwriting earlier messages.
            get { return IsValidBonusId(); }
        }

        /// <summary>
        /// Stored procedures
        /// </summary>
        virtual protected string SP_SAVENEWNAME { get { return "SaveNewBonus"; } }
        /// <summary>
        /// Virtual so a subclass can point loads and saves at other procedures; SaveNew runs
        /// SP_SAVENEWNAME and SaveExisting runs SP_SAVEEXISTINGNAME.
        /// </summary>
        virtual protected string SP_GETBYIDNAME { get { return "GetBonus"; } }
        virtual protected string SP_SAVEEXISTINGNAME { get { return "SaveExistingBonus"; } }

        /// <summary>
        /// Loads the object based on the current value of the BonusId property of the object
        /// </summary>
        virtual public void Load()
        {
            // These success values are set first, but on a found row SetValues clears them again,
            // leaving messageNumber 0 with empty text and code; the early return and the not-found
            // branch replace them with their own values.
            messageText = "Succeeded";
            messageNumber = 0;
            messageCode = "Business.Commerce.CurrencyEngine.Bonus.Load.LoadSuccessful";
            messageParams.Clear();

            string procedureName = "";
            SqlAccessor sa = null;
            ArrayList parameters = null;
            SqlDataReader dr = null;

            try
            {
                // procedureName is updated before each step so that a wrapped VaultException
                // records the last step reached, the same pattern used by every method in the
                // class.
                procedureName = "Creating instances of objects";
                sa = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                // With bonusId 0 the method returns before any procedure runs, leaving
                // messageNumber 100 from IsValidBonusId; the finally block still runs.
                if (!IsValidBonusId())
                    return;

                procedureName = "Adding parameters";
				// The id is the only input, sent as an Int of size 4, the same form the update
				// parameter list uses.
				parameters.Add(new SqlAccessor.Parameter("@BonusID",
					SqlAccessor.DataTypes.Int, 
					SqlAccessor.ParamDirections.Input,
					this.bonusId,
					4)
					);

                procedureName = "Retrieving data";
                dr = sa.RunSPReturnDataReader(this.SP_GETBYIDNAME, ref parameters);

                // Only the first row of the result is read; any further rows are ignored.
                if (dr.Read())
                {
                    SetValues(dr);
                }
                else
                {
                    // A missing row is reported, not thrown: the fields keep whatever values they
                    // held before, and the id is added to messageParams alongside the number, text
                    // and code.
                    this.messageNumber = 1000;
                    this.messageText = "The Bonus record: " + this.bonusId.ToString() + " could not be found.";
                    this.messageCode = "Business.Commerce.CurrencyEngine.Bonus.Load.BonusNotFound";
                    this.messageParams.Add("#m#BonusId#m#", this.bonusId);
                }
            }
            catch (VaultException ex)
            {
                // An existing VaultException is handled and rethrown as is rather than wrapped a
                // second time; any other exception is wrapped below with the step name.
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
            finally
            {
                sa = null;
                parameters = null;
                // The reader is closed here so it is released even when SetValues throws; dr is
                // still null if the procedure call itself failed.
                if (dr != null)
                {
                    dr.Close();
                    dr = null;
                }
            }
        }

        /// <summary>
        /// Setts the value of the object properties using the values of the objetct
        /// returned by a datareader object
        /// </summary>
        /// <param name="reader">Reader</param>
        virtual public void SetValues(SqlDataReader reader)
        {
            string procedureName = "";

            try
            {
                // Messages are reset before reading so a successful fill leaves messageNumber 0,
                // which the Bonuses collection's Fill checks after each row before adding the
                // bonus.
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();
                

                procedureName = "Getting BonusId from the reader";
                // Columns are copied one at a time in this order; if a read throws, fields already
                // copied keep their new values while the later ones keep their old values.
                this.bonusId = SqlAccessor.GetIntValue(reader, BONUSIDFIELD);

                procedureName = "Getting Code from the reader";
                this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);

                procedureName = "Getting Description from the reader";
                this.descr = SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);

                procedureName = "Getting BonusPoints from the reader";
                this.bonusPoints = SqlAccessor.GetIntValue(reader, BONUSPOINTSFIELD);

                procedureName = "Getting PointTypeId from the reader";
                this.pointTypeId = SqlAccessor.GetIntValue(reader, POINTTYPEIDFIELD);

                procedureName = "Getting PointTypeCode from the reader";
		        this.pointTypeCode = SqlAccessor.GetStringValue(reader, POINTTYPECODEFIELD);

                procedureName = "Getting PointTypeName from the reader";
                this.pointTypeName = SqlAccessor.GetStringValue(reader, POINTTYPENAMEFIELD);
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                // The wrapped exception carries the step reached, for example "Getting BonusPoints
                // from the reader" when that read fails.
                throw new VaultException(ex, "", procedureName, true, false);
            }
        }



        /// <summary>
        /// Setts the value of the object properties using the values of a
        /// data row view
        /// </summary>
        /// <param name="row">Row</param>
        virtual public void SetValues(DataRowView row)
        {
            string procedureName = "";

            try
            {
                // Same column mapping and message reset as the reader overload, so both sources
                // must expose the same column names.
                this.messageNumber = 0;
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();
                

                procedureName = "Getting BonusId from the reader";
                this.bonusId = SqlAccessor.GetIntValue(row, BONUSIDFIELD);

                procedureName = "Getting Code from the reader";
                this.code = SqlAccessor.GetStringValue(row, CODEFIELD);

                procedureName = "Getting Description from the reader";
                this.descr = SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);

                procedureName = "Getting BonusPoints from the reader";
                this.bonusPoints = SqlAccessor.GetIntValue(row, BONUSPOINTSFIELD);

                procedureName = "Getting PointTypeId from the reader";
                this.pointTypeId = SqlAccessor.GetIntValue(row, POINTTYPEIDFIELD);

                procedureName = "Getting PointTypeCode from the reader";
		        this.pointTypeCode = SqlAccessor.GetStringValue(row, POINTTYPECODEFIELD);

                procedureName = "Getting PointTypeName from the reader";
                this.pointTypeName = SqlAccessor.GetStringValue(row, POINTTYPENAMEFIELD);
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
        }
		/// <summary>
		/// Saves the object data
		/// </summary>
		virtual public void Save()
		{
            string procedureName = "";
            try
            {
                // Because the choice rests on Loaded, a bonus whose id was set by hand but has no
                // row is sent to the update procedure, and a new bonus gets message 100 here until
                // SaveNew overwrites it.
                if (!Loaded)
                {
                    procedureName = "Calling SaveNew";
                    SaveNew();
                }
                else
                {
                    procedureName = "Calling SaveExisting";
                    SaveExisting();
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
		}

        /// <summary>
        /// Saves the object data
        /// </summary>
        /// <param name="conn">SqlConnection</param>
        /// <param name="trans">SqlTransaction</param>
        virtual public void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string procedureName = "";
            try
            {
                // Same choice as Save(), with the caller's connection and transaction passed by
                // reference to the chosen method so the write runs on them.
                if (!Loaded)
                {
                    procedureName = "Calling SaveNew";
                    SaveNew(ref conn, ref trans);
                }
                else
                {
                    procedureName = "Calling SaveExisting";
                    SaveExisting(ref conn, ref trans);
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
        }
		/// <summary>
		/// Saves a new Bonus object
		/// </summary>
		virtual protected void SaveNew()
		{
            string procedureName = "";
            SqlAccessor sa = null;
            ArrayList parameters = null;

            try
            {
                // An invalid bonus returns without an exception; the failing validator's message
                // is the only sign, so callers must check messageNumber. Validation has already
                // trimmed code, description and point type code in place.
                if (!IsValidForSaveNew())
                    return;

                procedureName = "Creating instances of objects";
                sa = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                BuildSaveNewParameters(ref parameters);

                procedureName = "Creating Bonus record.";
                // The number returned under @BonusID is stored through BonusId, so a later Save on
                // this same object goes to SaveExisting instead of inserting again.
                this.BonusId = sa.RunSPReturnNumber(this.SP_SAVENEWNAME, "@BonusID", ref parameters);

                // Only number, text and code are set here; messageParams is left as it was.
                messageNumber = 0;
                messageText = "The bonus was created successfully.";
                messageCode = "Business.Commerce.CurrencyEngine.Bonus.SaveNew.BonusInsertSuccessful";
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
            finally
            {
                parameters = null;
                sa = null;
            }
		}

        /// <summary>
        /// Saves a new Bonus object
        /// </summary>
        /// <param name="conn">SqlConnection</param>
        /// <param name="trans">SqlTransaction</param>
        virtual protected void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string procedureName = "";
            SqlAccessor sa = null;
            ArrayList parameters = null;

            try
            {
                if (!IsValidForSaveNew())
                    return;

                procedureName = "Creating instances of objects";
                sa = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                BuildSaveNewParameters(ref parameters);

                procedureName = "Creating Bonus record.";
                // Runs the insert on the caller's connection and transaction; the id it returns
                // becomes BonusId just as in the overload without them.
                this.BonusId = sa.RunSPReturnNumber(this.SP_SAVENEWNAME, BONUSIDFIELD, ref parameters, ref conn, ref trans);

                messageNumber = 0;
                messageText = "The bonus was created successfully.";
                messageCode = "Business.Commerce.CurrencyEngine.Bonus.SaveNew.BonusInsertSuccessful";
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
            finally
            {
                parameters = null;
                sa = null;
            }
        }

		/// <summary>
		/// Saves an existing Bonus object
		/// </summary>
		virtual protected void SaveExisting()
		{
            string procedureName = "";
            SqlAccessor sa = null;
            ArrayList parameters = null;

            try
            {
                sa = new SqlAccessor(this.ConnectionStringKey);

                // If validation fails nothing is written and no exception is raised; the fields
                // are checked before bonusId, so the message names the first problem found.
                if (IsValidForSaveExisting())
                {
                    procedureName = "Creating instances of objects";
                    parameters = new ArrayList();

                    BuildSaveExistingParameters(ref parameters);

                    procedureName = "Updating Bonus record.";
                    // The update returns nothing, so bonusId is unchanged after it.
                    sa.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters);

                    messageNumber = 0;
                    messageText = "The bonus was updated successfully.";
                    messageCode = "Business.Commerce.CurrencyEngine.Bonus.SaveExisting.BonusUpdateSuccessful";
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
            finally
            {
                parameters = null;
                sa = null;
            }
		}

        /// <summary>
        /// Saves an existing Bonus object
        /// </summary>
        /// <param name="conn">SqlConnection</param>
        /// <param name="trans">SqlTransaction</param>
        virtual protected void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string procedureName = "";
            SqlAccessor sa = null;
            ArrayList parameters = null;

            try
            {
                sa = new SqlAccessor(this.ConnectionStringKey);

                if (IsValidForSaveExisting())
                {
                    procedureName = "Creating instances of objects";
                    parameters = new ArrayList();

                    BuildSaveExistingParameters(ref parameters);

                    procedureName = "Updating Bonus record.";
                    // Same update as SaveExisting(), run on the caller's connection and
                    // transaction.
                    sa.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                    messageNumber = 0;
                    messageText = "The bonus was updated successfully.";
                    messageCode = "Business.Commerce.CurrencyEngine.Bonus.SaveExisting.BonusUpdateSuccessful";
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex);
                throw ex;
            }
            catch (System.Exception ex)
            {
                throw new VaultException(ex, "", procedureName, true, false);
            }
            finally
            {
                parameters = null;
                sa = null;
            }
        }

		/// <summary>
		/// Adds the SqlAccessor.Parameter objects for save existing to the list
		/// </summary>
		virtual protected void BuildSaveExistingParameters(ref ArrayList parameters)
		{
            string procedureName = "";
            try
            {
                //The Bonus Id parameter
                procedureName = "Adding BonusId parameter";
				// Parameters go in this order: id as Int size 4, code VarChar 24, description
				// VarChar 250, points Int size 4, point type code VarChar 24; the VarChar sizes
				// equal the limits the validators pass to IsValidVarChar, so validated values fit.
				parameters.Add(new SqlAccessor.Parameter("@BonusID",
					SqlAccessor.DataTypes.Int, 
					SqlAccessor.ParamDirections.Input,
					this.bonusId,
					4)
					);

                //The code parameter
                procedureName = "Adding Code parameter";
				parameters.Add(new SqlAccessor.Parameter("@Code",
					SqlAccessor.DataTypes.VarChar, 
					SqlAccessor.ParamDirections.Input,
					this.code,
					24)
					);

                //The description parameter
                procedureName = "Adding Description parameter";
				parameters.Add(new SqlAccessor.Parameter("@Descr",
					SqlAccessor.DataTypes.VarChar, 
					SqlAccessor.ParamDirections.Input,
					this.descr,
					250)
					);

                //The bonus points parameter
                procedureName = "Adding BonusPoints parameter";
				parameters.Add(new SqlAccessor.Parameter("@BonusPoints",
					SqlAccessor.DataTypes.Int, 
					SqlAccessor.ParamDirections.Input,
					this.bonusPoints,
					4)
					);

                //The point type code parameter
                procedureName = "Adding PointTypeCode parameter";
				// The point type is sent only as its code; pointTypeId is never passed to either
				// save procedure.
				parameters.Add(new SqlAccessor.Parameter("@PointTypeCode",
					SqlAccessor.DataTypes.VarChar, 
					SqlAccessor.ParamDirections.Input,
					this.pointTypeCode,
					24)
					);
			}
			catch(System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true,false);
			}
		}

		/// <summary>
		/// Adds the SqlAccessor.Parameter objects for save new to the list
		/// </summary>
		virtual protected void BuildSaveNewParameters(ref ArrayList parameters)
		{
            string procedureName = "";

            try
            {
                procedureName = "Adding BonusId parameter";

                //The code parameter
                procedureName = "Adding Code parameter";
				// Same list as the update without @BonusID, because the id comes back from the
				// insert rather than going in.
				parameters.Add(new SqlAccessor.Parameter("@Code",
					SqlAccessor.DataTypes.VarChar, 
					SqlAccessor.ParamDirections.Input,
					this.code,
					24)
					);

                //The description parameter
                procedureName = "Adding Description parameter";
				parameters.Add(new SqlAccessor.Parameter("@Descr",
					SqlAccessor.DataTypes.VarChar, 
					SqlAccessor.ParamDirections.Input,
					this.descr,
					250)
					);

                //The bonus points parameter
                procedureName = "Adding BonusPoints parameter";
				parameters.Add(new SqlAccessor.Parameter("@BonusPoints",
					SqlAccessor.DataTypes.Int, 
					SqlAccessor.ParamDirections.Input,
					this.bonusPoints,
					4)
					);

                //The point type code parameter
                procedureName = "Adding PointTypeCode parameter";
				parameters.Add(new SqlAccessor.Parameter("@PointTypeCode",
					SqlAccessor.DataTypes.VarChar, 
					SqlAccessor.ParamDirections.Input,
					this.pointTypeCode,
					24)
					);
			}
			catch(System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true,false);
			}
		}

		/// <summary>
		/// Validates the current value of the bonusId property
		/// </summary>
		/// <returns>bool</returns>
		virtual protected bool IsValidBonusId()
		{
			string procedureName = "";

			try
			{
                // Only 0 counts as missing, so negative ids pass; on success nothing is written to
                // the message fields, so earlier messages stay in place.
                if (bonusId == 0)
				{
					messageNumber = 100;
					messageText = "Please assign the BonusId property.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidBonusId.BonusIdNotSpecified";
					return false;
				}

				return true;
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}

		/// <summary>
		/// Validates the current value of the code property
		/// </summary>
		/// <returns>bool</returns>
		virtual protected bool IsValidCode()
		{
			string procedureName = "";

			try
			{
                // Validation also normalises the field in place: null becomes empty and
                // surrounding whitespace is trimmed, so "  B10 " is stored as "B10" even if a
                // later check fails.
                procedureName = "Checking Code";
                //----------------------------------------------
                //Verifying that code is not null
                //--------------------------------------
                if(code == null)
				{
					code = "";
				}

				//Removing the white spaces from the value
				code = code.Trim();


				//Verifying that the variable contains some characters
				if(code.Length == 0)
				{
					messageNumber = 100;
					messageText = "Code not specified.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidCode.CodeNotSpecified";
					return false;
				}

				//Sending the value of the variable to be varified on its length
				if(!SqlAccessor.IsValidVarChar(code, 24))
				{
					// The length check runs on the trimmed value, so padding does not count
					// against the limit of 24, which equals the @Code parameter size.
					messageNumber = 100;
					messageText = "Code is too long.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidCode.CodeTooLong";
					return false;
				}

				return true;
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}

		/// <summary>
		/// Validates the current value of the description property
		/// </summary>
		/// <returns>bool</returns>
		virtual protected bool IsValidDescription()
		{
			string procedureName = "";

			try
			{
                // Same null-to-empty and trim normalisation as IsValidCode, with a limit of 250
                // that equals the @Descr parameter size.
                procedureName = "Checking Description";
                //----------------------------------------------
                //Verifying that description is not null
                //--------------------------------------
                if (descr == null)
				{
					descr = "";
				}

				//Removing the white spaces from the value
				descr = descr.Trim();


				//Verifying that the variable contains some characters
				if(descr.Length == 0)
				{
					messageNumber = 100;
					messageText = "Description not specified.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidDescription.DescriptionNotSpecified";
					return false;
				}

				//Sending the value of the variable to be varified on its length
				if(!SqlAccessor.IsValidVarChar(descr, 250))
				{
					messageNumber = 100;
					messageText = "Description is too long.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidDescription.DescriptionTooLong";
					return false;
				}

				return true;
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}

		/// <summary>
		/// Validates the current value of the bonusPoints property
		/// </summary>
		/// <returns>bool</returns>
		virtual protected bool IsValidBonusPoints()
		{
			string procedureName = "";

			try
			{
                // Only 0 is rejected, so negative point values pass validation and are saved.
                if (bonusPoints == 0)
				{
					messageNumber = 100;
					messageText = "Please assign the BonusPoints property.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidBonusPoints.BonusPointsNotSpecified";
					return false;
				}

				return true;
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}

		/// <summary>
		/// Validates the current value of the pointTypeId property
		/// </summary>
		/// <returns>bool</returns>
		virtual protected bool IsValidPointTypeId()
		{
			string procedureName = "";

			try
			{
				// IsValidForSave does not call this check, so saves never require pointTypeId; the
				// point type is identified by pointTypeCode.
				procedureName = "Validating the point type id";
				if(pointTypeId == 0)
				{
					messageNumber = 100;
					messageText = "Please assign the PointTypeId property.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidPointTypeId." + 
						"PointTypeIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}

		/// <summary>
		/// Validates the current value of the pointTypeCode property
		/// </summary>
		/// <returns>bool</returns>
		virtual protected bool IsValidPointTypeCode()
		{
			string procedureName = "";

			try
			{
				// Same normalisation as IsValidCode; the trimmed pointTypeCode is what both
				// parameter builders send, checked against 24 to match the @PointTypeCode size.
				procedureName = "Checking point type code";
				//----------------------------------------------
				//Verifying that code is not null
				//--------------------------------------
				if(pointTypeCode == null)
				{
					pointTypeCode = "";
				}

				//Removing the white spaces from the value
				pointTypeCode = pointTypeCode.Trim();


				//Verifying that the variable contains some characters
				if(pointTypeCode.Length == 0)
				{
					messageNumber = 100;
					messageText = "point type code not specified.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidPointTypeCode.PointTypeCodeNotSpecified";
					return false;
				}

				//Sending the value of the variable to be varified on its length
				if(!SqlAccessor.IsValidVarChar(pointTypeCode, 24))
				{
					messageNumber = 100;
					messageText = "point type code is too long.";
					messageCode = "Business.Commerce.CurrencyEngine.Bonus.IsValidPointTypeCode.PointTypeCodeTooLong";
					return false;
				}

				return true;
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}


		/// <summary>
		/// Validates the all the properties of the object for Save
		/// </summary>
		/// <returns>boolean</returns>
		virtual protected bool IsValidForSave()
		{
			string procedureName = "";

			try
			{
				//Sending the object to be verified by the specific 
				//procedures defined on the class
				procedureName = "Calling individual isValid procedures";
				// Checks run in this fixed order and stop at the first failure, so only that
				// validator's message is set; a bonus with an empty code and 0 points reports
				// "Code not specified." and its points are never checked.
				if(!IsValidCode()) {return false;}
				if(!IsValidDescription()) {return false;}
				if(!IsValidBonusPoints()) {return false;}
				if(!IsValidPointTypeCode()) { return false; }
                return true;
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}

		/// <summary>
		/// Validates the object for save existing
		/// </summary>
		/// <returns>boolean</returns>
		virtual protected bool IsValidForSaveExisting()
		{
			string procedureName = "";
			try
			{
				procedureName = "Checking validity for saving an existing record.";
                // bonusId is checked after the fields, so an update with a bad code and an id of 0
                // reports the code problem, not the missing id.
                if (!IsValidForSave()) { return false; }
                return IsValidBonusId();
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}

		/// <summary>
		/// Validates the object for save new
		/// </summary>
		/// <returns>boolean</returns>
		virtual protected bool IsValidForSaveNew()
		{
			string procedureName = "";
			try
			{
				procedureName = "Checking validity for saving an existing record.";
				// An insert needs no id, so only the field checks apply here.
				return IsValidForSave();
			}
			catch (System.Exception exception)
			{
				throw new VaultException(exception, "", procedureName, true, false);
			}
		}


	}
}
