using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using Parameter = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.Parameter;
using DataTypes = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes;
using ParamDirections = Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary>
	/// The business object for the L_PointType database table.
    /// 
	/// </summary>
	public class PointType : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// Column names read by SetValues. They must match the columns returned by the GetPointType
		/// procedure and any GetAll result set, or the GetXValue calls fail with the location
		/// naming that column.
		/// </summary>
		private const string CODEFIELD = "Code";
		private const string CONVERSIONRATIOFIELD = "ConversionRatio";
		private const string CURRENCYTYPEIDFIELD = "CurrencyTypeID";
		private const string DESCRFIELD = "Descr";
		private const string DURATIONDAYSFIELD = "DurationDays";
		private const string EXPIREDDTFIELD = "ExpiredDt";
		private const string NAMEFIELD = "Name";
		private const string POINTTYPEIDFIELD = "PointTypeID";
		private const string WEIGHTFIELD = "Weight";

		/// <summary>
		/// Zero means the object has no row yet. Loaded, Save and IsValidPointTypeId all depend on
		/// that.
		/// </summary>
		protected int pointTypeId = 0;
		protected string code = "";
		protected string name = "";
		protected string descr = "";
		protected int weight = 0;
		protected int durationDays = 0;
		/// <summary>
		/// MinValue stands for "no date set". IsValidExpiredDate rejects it, so a newly constructed
		/// object cannot be saved until a date is assigned.
		/// </summary>
		protected DateTime expiredDt = DateTime.MinValue;
		/// <summary>
		/// Held as a double but sent as a money parameter and read back as a decimal, then cast. A
		/// value may therefore not come back bit for bit identical after a save and reload.
		/// </summary>
		protected double conversionRatio = 0;
		protected int currencyTypeId = 0;

		/// <summary>
		/// A default constructor for the PointType Business object.
        /// 
		/// </summary>
		public PointType()
		{
		}

        #region Table Property Accessors
		/// <summary>
		/// Virtual so a subclass can point the same save and load logic at other stored procedures.
		/// The parameter lists built below must still fit those procedures.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME	{ get { return "SaveExistingPointType"; } }
		protected virtual string SP_SAVENEWNAME			{ get { return "SaveNewPointType"; } }
		protected virtual string SP_GETBYIDNAME			{ get { return "GetPointType"; } }

		/// <summary>
        /// Get or set the unique PointTypeId value for the current PointType object.
        /// 
		/// </summary>
        public virtual int PointTypeId
        {
            get { return this.pointTypeId; }
            set { this.pointTypeId = value; }
        }

		/// <summary>
        /// Get or set the Code value for the current PointType object.
        /// Maximum length = 24.
        /// 
		/// </summary>
        public virtual string Code
        {
            get { return this.code; }
            set { this.code = value; }
        }

		/// <summary>
        /// Get or set the Name value for the current PointType object.
        /// Maximum length = 50.
        /// 
		/// </summary>
        public virtual string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

		/// <summary>
        /// Get or set the Descr value for the current PointType object.
        /// Maximum length = 255.
        /// 
		/// </summary>
        public virtual string Description
        {
            get { return this.descr; }
            set { this.descr = value; }
        }

		/// <summary>
        /// Get or set the Weight value for the current PointType object.
        /// 
		/// </summary>
        public virtual int Weight
        {
            get { return this.weight; }
            set { this.weight = value; }
        }

		/// <summary>
        /// Get or set the DurationDays value for the current PointType object.
        /// 
		/// </summary>
        public virtual int DurationDays
        {
            get { return this.durationDays; }
            set { this.durationDays = value; }
        }

		/// <summary>
        /// Get or set the ExpiredDt value for the current PointType object.
        /// 
		/// </summary>
        public virtual DateTime ExpiredDate
        {
            get { return this.expiredDt; }
            set { this.expiredDt = value; }
        }

		/// <summary>
        /// Get or set the ConversionRatio value for the current PointType object.
        /// 
		/// </summary>
        public virtual double ConversionRatio
        {
            get { return this.conversionRatio; }
            set { this.conversionRatio = value; }
        }

		/// <summary>
        /// Get or set the CurrencyTypeId value for the current PointType object.
        /// 
		/// </summary>
        public virtual int CurrencyTypeId
        {
            get { return this.currencyTypeId; }
            set { this.currencyTypeId = value; }
        }

		/// <summary>
        /// Get the Loaded status for the current PointType object.
        /// Will return 'true' if 'PointTypeId' is set to a number other than 0.
        /// 
		/// </summary>
        public virtual bool Loaded
        {
            get
            {
                // Save uses this to choose between insert and update. Setting PointTypeId by hand
                // to a non-zero value turns the next Save into an update of that id rather than an
                // insert.
                if ((this.pointTypeId != 0))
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
		#region VaultDataObject Save methods

		/// <summary>
        /// Builds the ArrayList of Parameters for the Save New method.
        /// 
		/// </summary>
		/// <param name="parameters">The ArrayList of parameters that should be used 
        /// when filling out the stored procedure. The parameter to pass to
        /// this method should be filled with new Parameter objects and sent
        /// to the ArrayList ByRef.</param>
        protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
        {
            string location = "";

            try
            {
		        // Load the parameters
		        location	=	"Building new parameters for save new in PointType.";
				// The sizes 24, 50 and 255 must stay in step with the limits in IsValidCode,
				// IsValidName and IsValidDescription. Change both sides together.
				parameters.Add(new Parameter	("@Code",	DataTypes.dtVarChar,		ParamDirections.pdInput,	this.code,			24));
				parameters.Add(new Parameter	("@Name",	DataTypes.dtVarChar,		ParamDirections.pdInput,	this.name,			50));
				parameters.Add(new Parameter	("@Descr",	DataTypes.dtVarChar,		ParamDirections.pdInput,	this.descr,			255));
				parameters.Add(new Parameter	("@Weight",	DataTypes.dtInteger,		ParamDirections.pdInput,	this.weight,		4));
				parameters.Add(new Parameter	("@DurationDays",	DataTypes.dtInteger,		ParamDirections.pdInput,	this.durationDays,		4));
				parameters.Add(new Parameter	("@ExpiredDt",	DataTypes.dtDateTime,		ParamDirections.pdInput,	this.expiredDt,		4));
				parameters.Add(new Parameter	("@ConversionRatio",	DataTypes.dtMoney,		ParamDirections.pdInput,	this.conversionRatio,		4));
				parameters.Add(new Parameter	("@CurrencyTypeID",	DataTypes.dtInteger,		ParamDirections.pdInput,	this.currencyTypeId,		4));
			}
	        catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
		}

		/// <summary>
        /// Builds the ArrayList of parameters for the Save Existing method.
        /// 
		/// </summary>
		/// <param name="parameters">The ArrayList of parameters that should be used 
        /// when filling out the stored procedure.  The parameter to pass to
        /// this method should be filled with new Parameter objects and sent
        /// to the ArrayList ByRef.</param>
        protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
        {
            string location = "";

            try
            {
		        // Load the parameters
		        location	=	"Building parameters for save existing in PointType.";
				// The update procedure receives the id as an input. The insert omits it and gets
				// it back through @PointTypeID instead.
				parameters.Add(new Parameter	("@PointTypeID",	DataTypes.dtInteger,		ParamDirections.pdInput,	this.pointTypeId,		4));
				parameters.Add(new Parameter	("@Code",	DataTypes.dtVarChar,		ParamDirections.pdInput,	this.code,			24));
				parameters.Add(new Parameter	("@Name",	DataTypes.dtVarChar,		ParamDirections.pdInput,	this.name,			50));
				parameters.Add(new Parameter	("@Descr",	DataTypes.dtVarChar,		ParamDirections.pdInput,	this.descr,			255));
				parameters.Add(new Parameter	("@Weight",	DataTypes.dtInteger,		ParamDirections.pdInput,	this.weight,		4));
				parameters.Add(new Parameter	("@DurationDays",	DataTypes.dtInteger,		ParamDirections.pdInput,	this.durationDays,		4));
				parameters.Add(new Parameter	("@ExpiredDt",	DataTypes.dtDateTime,		ParamDirections.pdInput,	this.expiredDt,		4));
				parameters.Add(new Parameter	("@ConversionRatio",	DataTypes.dtMoney,		ParamDirections.pdInput,	this.conversionRatio,		4));
				parameters.Add(new Parameter	("@CurrencyTypeID",	DataTypes.dtInteger,		ParamDirections.pdInput,	this.currencyTypeId,		4));
			}
	        catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
		}

		/// <summary>
        /// Attempts to save an existing PointType object.
        /// 
		/// </summary>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        protected virtual void SaveExisting()
        {
            string location = "";
			SqlAccessor oDB = null;
			ArrayList parameters = null;

            try
            {
				// When validation fails, nothing is written and no exception is raised. The
				// failing check leaves messageNumber 100 and its own messageText, so callers must
				// inspect those after Save to tell a skipped save from a completed one.
				if  (this.IsValidForSaveExisting())
				{
					// Create instances of objects
					location	=	"Creating instances of objects";
					oDB = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					this.BuildSaveExistingParameters(ref parameters);

					// Update record
					location	=	"Creating Point Type Record";
					oDB.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters);

					// Success resets messageNumber to 0, which overwrites any message left by an
					// earlier call.
					this.messageNumber = 0;
					this.messageText = "Point Type Record: " + this.PointTypeId + " was updated successfully.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.SaveExisting.PointTypeUpdateSuccessful";
					this.messageParams.Add("#m#PointTypeId#m#", this.pointTypeId);
				}
            }
			catch (VaultException exc)
			{
				// VaultExceptions are handled and rethrown as they are, so a failure from a nested
				// method is not wrapped a second time. Any other exception is wrapped with the
				// current location text.
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
			finally
			{
				oDB = null;
				parameters = null;
			}
		}

		/// <summary>
        /// Attempts to save an existing PointType object.
        /// 
		/// </summary>
		/// <param name="conn">The SqlConnection to use to perform the save. Reference must be used to persist the connection.</param>
		/// <param name="trans">The SqlTransaction to use to perform the save. Reference must be used to persist to transaction.</param>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string location = "";
			SqlAccessor oDB = null;
			ArrayList parameters = null;

            try
            {
				if  (this.IsValidForSaveExisting())
				{
					// Create instances of objects
					location	=	"Creating instances of objects";
					oDB = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					this.BuildSaveExistingParameters(ref parameters);

					// Update record
					location	=	"Creating Point Type Record";
					// The caller's connection and transaction are passed through to the accessor,
					// so the update runs on them.
					oDB.RunSP(this.SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

					this.messageNumber = 0;
					this.messageText = "Point Type Record: " + this.PointTypeId + " was updated successfully.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.SaveExisting.PointTypeUpdateSuccessful";
					this.messageParams.Add("#m#PointTypeId#m#", this.pointTypeId);
				}
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
			finally
			{
				oDB = null;
				parameters = null;
			}
		}

		/// <summary>
        /// Attempts to create a new record for the current PointType object.
        /// 
		/// </summary>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        protected virtual void SaveNew()
        {
            string location = "";
			SqlAccessor oDB = null;
			ArrayList parameters = null;

            try
            {
				if (this.IsValidForSaveNew())
				{
					// Create instances of objects
					location	=	"Creating instances of objects";
					oDB = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					this.BuildSaveNewParameters(ref parameters);

					// Create record
					location	=	"Creating Point Type Record";
					// The id returned in @PointTypeID is stored on the object, which makes Loaded
					// true. A second Save on the same object then updates this row instead of
					// inserting another.
					this.PointTypeId = oDB.RunSPReturnNumber(this.SP_SAVENEWNAME, "@PointTypeID", ref parameters);

					this.messageNumber = 0;
					this.messageText = "Point Type Record: " + this.PointTypeId + " was inserted successfully.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.SaveNew.PointTypeInsertSuccessful";
					this.messageParams.Add("#m#PointTypeId#m#", this.pointTypeId);
				}
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
			finally
			{
				oDB = null;
				parameters = null;
			}
		}

		/// <summary>
        /// Attempts to create a new record for the current PointType object.
        /// 
		/// </summary>
		/// <param name="conn">The SqlConnection to use to perform the save. Reference must be used to persist the connection.</param>
		/// <param name="trans">The SqlTransaction to use to perform the save. Reference must be used to persist to transaction.</param>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string location = "";
			SqlAccessor oDB = null;
			ArrayList parameters = null;

            try
            {
				if (this.IsValidForSaveNew())
				{
					// Create instances of objects
					location	=	"Creating instances of objects";
					oDB = new SqlAccessor(this.ConnectionStringKey);
					parameters = new ArrayList();

					this.BuildSaveNewParameters(ref parameters);

					// Create record
					location	=	"Creating Point Type Record";
					// If the caller later rolls back the transaction, this object still holds the
					// returned id and Loaded stays true.
					this.PointTypeId = oDB.RunSPReturnNumber(this.SP_SAVENEWNAME, "@PointTypeID", ref parameters, ref conn, ref trans);

					this.messageNumber = 0;
					this.messageText = "Point Type Record: " + this.PointTypeId + " was inserted successfully.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.SaveNew.PointTypeInsertSuccessful";
					this.messageParams.Add("#m#PointTypeId#m#", this.pointTypeId);
				}
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
			finally
			{
				oDB = null;
				parameters = null;
			}
		}

		/// <summary>
        /// Used to save the current PointType object to the Point Type table.
        /// This method can perform an Insert or an Update based upon the Loaded
        /// status of the current object.
        /// 
		/// </summary>
		/// <param name="conn">The SqlConnection to use to perform the save. Reference must be used to persist the connection.</param>
		/// <param name="trans">The SqlTransaction to use to perform the save. Reference must be used to persist to transaction.</param>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string location = "";

            try
            {
				// Cleared before dispatch because the save methods add a PointTypeId entry on
				// success. Without this, entries from an earlier call would remain.
				this.messageParams.Clear();
				if (this.Loaded)
				{
					location = "Saving PointType: " + this.PointTypeId;
					this.SaveExisting(ref conn, ref trans);
				}
				else
				{
					location = "Saving new L_PointType record";
					this.SaveNew(ref conn, ref trans);
				}
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
		}
		#endregion
		#region VaultDataObject Load/Set methods

		/// <summary>
        /// Sets the current object based upon a populated
        /// DataRow.  This method is used primarily when populating
        /// business objects based upon returned collections such as from 
        /// GetAll methods.
        /// 
		/// </summary>
		/// <param name="row">The DataRow to use when populating the business object.</param>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        public virtual void SetValues(DataRowView row)
        {
            string location = "";

            try
            {
				// Populating resets the message state, so a message from an earlier validation or
				// save does not outlive the load.
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

                // Perform initial assignments
                location	=	"Getting PointTypeID from the DataSet";
				this.PointTypeId    = SqlAccessor.GetIntValue(row, POINTTYPEIDFIELD);
                location	=	"Getting Code from the DataSet";
				this.Code    = SqlAccessor.GetStringValue(row, CODEFIELD);
                location	=	"Getting Name from the DataSet";
				this.Name    = SqlAccessor.GetStringValue(row, NAMEFIELD);
                location	=	"Getting Descr from the DataSet";
				this.Description    = SqlAccessor.GetStringValue(row, DESCRFIELD);
                location	=	"Getting Weight from the DataSet";
				this.Weight    = SqlAccessor.GetIntValue(row, WEIGHTFIELD);
                location	=	"Getting DurationDays from the DataSet";
				this.DurationDays    = SqlAccessor.GetIntValue(row, DURATIONDAYSFIELD);
                location	=	"Getting ExpiredDt from the DataSet";
				this.ExpiredDate    = SqlAccessor.GetDateTimeValue(row, EXPIREDDTFIELD);
                location	=	"Getting ConversionRatio from the DataSet";
				// The stored value is decimal. The cast to double matches the property type.
				this.ConversionRatio    = (double)SqlAccessor.GetDecimalValue(row, CONVERSIONRATIOFIELD);
                location	=	"Getting CurrencyTypeID from the DataSet";
				// This assigns the field directly, so an override of the CurrencyTypeId setter is
				// not run here, unlike the other values.
				this.currencyTypeId    = SqlAccessor.GetIntValue(row, CURRENCYTYPEIDFIELD);
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc, "", location, true, false);
            }
		}

		/// <summary>
        /// Sets the current object based upon a populated
        /// SqlDataReader object.  This method is used primarily when populating
        /// business objects based upon returned collections such as from 
        /// GetAll methods.
        /// 
		/// </summary>
		/// <param name="reader">The SqlDataReader to use when populating the business object.</param>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        public virtual void SetValues(SqlDataReader reader)
        {
            string location = "";

            try
            {
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

                // Perform initial assignments
                location	=	"Getting PointTypeID from the reader";
				// The reader must already be positioned on a row. This method reads only the
				// current row and never advances it.
				this.PointTypeId    = SqlAccessor.GetIntValue(reader, POINTTYPEIDFIELD);
                location	=	"Getting Code from the reader";
				this.Code    = SqlAccessor.GetStringValue(reader, CODEFIELD);
                location	=	"Getting Name from the reader";
				this.Name    = SqlAccessor.GetStringValue(reader, NAMEFIELD);
                location	=	"Getting Descr from the reader";
				this.Description    = SqlAccessor.GetStringValue(reader, DESCRFIELD);
                location	=	"Getting Weight from the reader";
				this.Weight    = SqlAccessor.GetIntValue(reader, WEIGHTFIELD);
                location	=	"Getting DurationDays from the reader";
				this.DurationDays    = SqlAccessor.GetIntValue(reader, DURATIONDAYSFIELD);
                location	=	"Getting ExpiredDt from the reader";
				this.ExpiredDate    = SqlAccessor.GetDateTimeValue(reader, EXPIREDDTFIELD);
                location	=	"Getting ConversionRatio from the reader";
				this.ConversionRatio    = (double)SqlAccessor.GetDecimalValue(reader, CONVERSIONRATIOFIELD);
                location	=	"Getting CurrencyTypeID from the reader";
				// This assigns the field directly, so an override of the CurrencyTypeId setter is
				// not run here.
				this.currencyTypeId    = SqlAccessor.GetIntValue(reader, CURRENCYTYPEIDFIELD);
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc, "", location, true, false);
            }
		}

		/// <summary>
        /// Populates the current PointType object based upon
        /// the passed in pointTypeId.
        /// 
		/// </summary>
		/// <param name="pointTypeId">The PointTypeId for the current PointType object.</param>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        public virtual void Load(int pointTypeId)
        {
            string location = "";
 
            try
            {
                location  =  "Loading for Point type id: " + pointTypeId.ToString();
				// The id is stored before Load() so the lookup uses it. It stays set even when no
				// row matches, so Loaded then reports true and a later Save takes the update path
				// for that id.
				this.pointTypeId = pointTypeId;
				this.Load();
             }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc, "", location, true, false);
            }
		}

		/// <summary>
        /// Populates the current PointType object based upon
        /// the PointTypeId set on the current  object.
        /// 
		/// </summary>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        public virtual void Load()
        {
            string location = "";
			SqlAccessor oAccess = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;

			// The reset happens outside the try, so the message state is cleared even when
			// creating the accessor fails.
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();

            try
            {
                // Create instances of objects
                location = "Creating instances of objects";
				oAccess  =  new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				// Add Parameters
				location = "Adding parameters";
				parameters.Add(new Parameter(	"@PointTypeID",		DataTypes.dtInteger,		ParamDirections.pdInput,	this.PointTypeId,		4));

                // Get data from the database
				location = "Retrieving data";
				reader = oAccess.RunSPReturnDataReader(this.SP_GETBYIDNAME, ref parameters);

				// Only the first row is used. Any further rows the procedure returns are ignored.
				if (reader.Read())
				{
					this.SetValues(reader);
				}
				else
				{
					// A missing row is not an error. messageNumber 1000 is set and the other
					// fields keep whatever values they held before the call.
					this.messageText = "No records were found for PointType id: " + this.PointTypeId.ToString();
					this.messageNumber = 1000;
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.Load.PointTypeNotFound";
					this.messageParams.Add("#m#PointTypeId#m#", this.PointTypeId);
				}
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc, "", location, true, false);
            }
			finally
			{
				oAccess = null;
				parameters = null;
				// The reader is closed on every path, including when SetValues throws partway
				// through.
				if (reader != null)
				{
					reader.Close();
					reader =  null;
				}
			}
		}

		/// <summary>
        /// Used to save the current PointType object to the Point Type table.
        /// This method can perform an Insert or an Update based upon the Loaded
        /// status of the current object.
        /// 
		/// </summary>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
        public virtual void Save()
        {
            string location = "";

            try
            {
				this.messageParams.Clear();
				if (this.Loaded)
				{
					location = "Saving PointType: " + this.PointTypeId;
					this.SaveExisting();
				}
				else
				{
					location = "Saving new PointType record";
					this.SaveNew();
				}
            }
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
            catch (Exception exc)
            {
                throw new VaultException(exc,"", location, true, false);
            }
		}
		#endregion
		#region Validation methods

		/// <summary>
        /// Determines if the current PointType object is valid for save
        /// to the database.  This method checks all other IsValid methods
		/// on the current object.
        /// 
		/// </summary>
		/// <returns>A boolean value indicating if the current PointType object
		/// is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidForSave()
		{
			string location = "";

			try
			{
				// Checks run in this order and stop at the first failure, so messageText describes
				// only one field. For example, with both an empty name and an empty code, the
				// caller sees only the name message.
				location	=	"Checking name";
				if (!this.IsValidName())					return false;

				location	=	"Checking code";
				if (!this.IsValidCode())					return false;

				location	=	"Checking descr";
				if (!this.IsValidDescription())					return false;

				location	=	"Checking weight";
				if (!this.IsValidWeight())					return false;

				location	=	"Checking duration days";
				if (!this.IsValidDurationDays())					return false;

				location	=	"Checking expired date";
				if (!this.IsValidExpiredDate())					return false;

				location	=	"Checking conversion ratio";
				if (!this.IsValidConversionRatio())					return false;

				location	=	"Checking currency type";
				if (!this.IsValidCurrencyTypeId())					return false;

				return true;			
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", location, true, false);
			}
		}

		/// <summary>
        /// Determines if the current PointType object is valid for saving as 
		/// a new record.
        /// 
		/// </summary>
		/// <returns>A boolean value indicating if the current PointType object
		/// is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidForSaveNew()
		{
			string location = "";

			try
			{
				location	=	"Validating PointType object for save";
				// New records skip the id check. The id is expected to be 0 and is assigned by the
				// insert.
				return this.IsValidForSave();
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", location, true, false);
			}
		}

		/// <summary>
        /// Determines if the current PointType object is valid for saving as 
		/// an existing record.
        /// 
		/// </summary>
		/// <returns>A boolean value indicating if the current PointType object
		/// is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidForSaveExisting()
		{
			string location = "";


			try
			{
				location	=	"Validating PointTypeId and other fields for save existing";
				// The id is checked first and the || short-circuits. With id 0 the field checks
				// never run, so the message is the missing-id one even if other fields are also
				// invalid.
				if (!this.IsValidPointTypeId() || !this.IsValidForSave())						return false;

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", location, true, false);
			}
		}
		
		/// <summary>
        /// Determines if the PointTypeId is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the PointTypeId is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidPointTypeId()
		{
			string location = "";

			try
			{
				location	=	"Checking PointTypeId";
				// Only zero is rejected here. Negative ids pass.
				if (this.pointTypeId == 0)
				{
					// Across the IsValid methods, 100 marks a validation failure. Elsewhere 0
					// marks success and 1000 a missing row in Load.
					this.messageNumber = 100;
					this.messageText = "The point type id is required";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidPointTypeId.PointTypeIdNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", location, true, false);
			}
		}

		/// <summary>
        /// Determines if the Name field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the Name field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidName()
		{
			string location = "";

			try
			{
				location	=	"Checking Name";
				// Null is replaced with an empty string in the field itself, so validation changes
				// the object as a side effect.
				if (this.name == null)						this.name = "";
				// Whitespace-only names are rejected. A name that passes is kept and saved
				// untrimmed, and the length check below counts its spaces.
				if (this.name.Trim() == string.Empty)
				{
					this.messageNumber = 100;
					this.messageText = "The name field cannot be empty";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidName.NameNotSpecified";
					return false;
				}

				// 50 must match the @Name parameter size in both BuildSave methods.
				if (!SqlAccessor.IsValidVarChar(name, 50))
				{
					this.messageNumber = 100;
					this.messageText = "The Name property exceeds the allowed length";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidName.NameTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", location, true, false);
			}
		}

		/// <summary>
        /// Determines if the Code field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the Code field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidCode()
		{
			string location = "";

			try
			{
				location	=	"Checking Code";
				// Null is replaced with an empty string in the field itself, as in IsValidName.
				if (this.code == null)						this.code = "";
				if (this.code.Trim() == string.Empty)
				{
					this.messageNumber = 100;
					this.messageText = "The code field cannot be empty";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidCode.CodeNotSpecified";
					return false;
				}

				// 24 must match the @Code parameter size in both BuildSave methods.
				if (!SqlAccessor.IsValidVarChar(code, 24))
				{
					this.messageNumber = 100;
					this.messageText = "The Code property exceeds the allowed length";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidCode.CodeTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", location, true, false);
			}
		}

		/// <summary>
        /// Determines if the ConversionRatio field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the ConversionRatio field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidConversionRatio()
		{
			try
			{
				// Zero counts as "not specified" and is compared exactly. Negative ratios and very
				// small non-zero values pass.
				if (this.conversionRatio == 0)
				{
					this.messageNumber = 100;
					this.messageText = "The conversion ratio is required";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidConversionRatio.ConversionRatioNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Checking conversion ratio.", true, false);
			}
		}

		/// <summary>
        /// Determines if the CurrencyTypeId field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the CurrencyTypeId field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidCurrencyTypeId()
		{
			try
			{
				// Zero counts as "not specified". Any non-zero id passes here without checking
				// that the currency type exists.
				if (this.currencyTypeId == 0)
				{
					this.messageNumber = 100;
					this.messageText = "The currency type is required";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidCurrencyTypeId.CurrencyTypeIdNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Checking currency type.", true, false);
			}
		}

		/// <summary>
        /// Determines if the Description field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the Description field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidDescription()
		{
			try
			{
				// Null is replaced with an empty string in the field itself, so a description is
				// required, not optional.
				if (this.descr == null)						this.descr = "";
				if (this.descr.Trim() == string.Empty)
				{
					this.messageNumber = 100;
					this.messageText = "The description field cannot be empty";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidDescription.DescriptionNotSpecified";
					return false;
				}

				// 255 must match the @Descr parameter size in both BuildSave methods.
				if (!SqlAccessor.IsValidVarChar(descr, 255))
				{
					this.messageNumber = 100;
					this.messageText = "The Description property exceeds the allowed length";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidDescription.DescriptionTooLong";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Checking description", true, false);
			}
		}

		/// <summary>
        /// Determines if the DurationDays field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the DurationDays field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidDurationDays()
		{
			try
			{
				// Every value is accepted here, including zero and negatives.
				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Checking duration days.", true, false);
			}
		}

		/// <summary>
        /// Determines if the ExpiredDate field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the ExpiredDate field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidExpiredDate()
		{
			try
			{
				// Only MinValue is rejected. A date already in the past passes.
				if (this.expiredDt == DateTime.MinValue)
				{
					this.messageNumber = 100;
					this.messageText = "The expired date is required";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidExpiredDate.ExpiredDateNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Checking expiration date.", true, false);
			}
		}

		/// <summary>
        /// Determines if the Weight field is valid
        /// 
		/// </summary>
		/// <returns>A boolean value determining if the Weight field is valid or not.</returns>
		/// <exception cref="VaultException">This exception may occur while executing the main method,
		/// or if a nested method has a problem executing.  
		/// The innerException, errorLocation, and message fields of the 
		/// VaultException thrown may be set.</exception>
		protected virtual bool IsValidWeight()
		{
			try
			{
				// Zero is rejected. Negative weights pass.
				if (this.weight == 0)
				{
					this.messageNumber = 100;
					this.messageText = "The weight is required";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointType.IsValidWeight.WeightNotSpecified";
					return false;
				}

				return true;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Checking weight.", true, false);
			}
		}

		#endregion
	}
}
