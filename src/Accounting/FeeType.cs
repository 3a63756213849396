/*
 * Holds one fee type record (ID, code, name, description) and moves it to and from the database
 * through stored procedures run by SqlAccessor. Save picks an update when feeTypeID is nonzero and
 * an insert otherwise. Each save path validates first, builds the parameter list, runs the
 * procedure and writes a success message into the inherited message fields. Load looks a record up
 * by ID when one is set, otherwise by code, and copies the row in through SetValues. Validation
 * failures and missing rows come back as messageNumber 100 or 1000 rather than exceptions, so
 * callers must check MessageNumber after each call.
 */
#region

using System;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

#endregion

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
  /// <summary>
  /// messageNumber, messageText, messageCode, messageParams and ConnectionStringKey are not
  /// declared here and are inherited from VaultObjectBase.
  /// </summary>
  public class FeeType : VaultObjectBase, iVaultDataObject
  {
    #region Stored Procedure Names

    /// <summary>
    /// Gets the name of the SP_SAVEEXISTING.
    /// </summary>
    /// <value>The name of the SP_SAVEEXISTING.</value>
    protected virtual string SP_SAVEEXISTINGNAME
    {
      // The procedure names are virtual properties rather than constants, so a derived class can
      // point saving and loading at other procedures without rewriting the methods that run them.
      get { return "SaveExistingFeeType"; }
    }

    /// <summary>
    /// Gets the name of the SP_SAVENEW.
    /// </summary>
    /// <value>The name of the SP_SAVENEW.</value>
    protected virtual string SP_SAVENEWNAME
    {
      get { return "SaveNewFeeType"; }
    }

    /// <summary>
    /// Gets the name of the SP_GETBYID.
    /// </summary>
    /// <value>The name of the SP_GETBYID.</value>
    protected virtual string SP_GETBYIDNAME
    {
      get { return "GetFeeType"; }
    }

    /// <summary>
    /// Gets the name of the SP_GETBYCODE.
    /// </summary>
    /// <value>The name of the SP_GETBYCODE.</value>
    protected virtual string SP_GETBYCODENAME
    {
      get { return "GetFeeTypeByCode"; }
    }

    #endregion

    #region Fields

    /// <summary>
    /// Zero means the record has no database identity yet; Loaded, Save and Load all branch on this
    /// value.
    /// </summary>
    protected int feeTypeID = 0;

    /// <summary>
    /// Text fields start as empty strings rather than null; IsValidCode and IsValidName still guard
    /// against null because the property setters accept it.
    /// </summary>
    protected string code = "";

    protected string name = "";

    protected string description = "";

    #endregion

    #region Defaults and Validation Constants

    #endregion

    #region Database/Storage Field and Parameter Constants

    /// <summary>
    /// The FIELD constants are result column names read in SetValues, and the PARAM constants are
    /// stored procedure parameter names; the two sets must be kept in step with the procedures.
    /// </summary>
    protected const string FEETYPEIDFIELD = "FeeTypeID";

    protected const string FEETYPEIDPARAM = "@FeeTypeID";

    protected const string CODEFIELD = "Code";

    protected const string CODEPARAM = "@Code";

    protected const string NAMEFIELD = "Name";

    protected const string NAMEPARAM = "@Name";

    /// <summary>
    /// The column is named Descr even though the property is Description.
    /// </summary>
    protected const string DESCRFIELD = "Descr";

    protected const string DESCRPARAM = "@Descr";

    #endregion

    #region FeeTypes

    /// <summary>
    /// Code value for one particular fee type, suitable for Load(string) or FeeTypes.FindByCode.
    /// </summary>
    public const string AGENCYSERVICEFEE = "AgencyService";

    #endregion

    #region Constructors

    public FeeType()
    {
    }

    public FeeType(int feeTypeID)
      : this()
    {
      // Only the ID is stored and nothing is read, yet Loaded already reports true, so Load must
      // be called before the other fields hold data.
      this.feeTypeID = feeTypeID;
    }

    #endregion

    #region Properties

    public virtual bool Loaded
    {
      // Tests only the ID and not whether a row was read; after Load(int) finds no row, the
      // requested ID stays set and this still returns true.
      get { return !(feeTypeID == 0); }
    }

    public virtual int FeeTypeID
    {
      get { return feeTypeID; }
      set { feeTypeID = value; }
    }

    public virtual string Code
    {
      get { return code; }
      set { code = value; }
    }

    public virtual string Name
    {
      get { return name; }
      set { name = value; }
    }

    public virtual string Description
    {
      get { return description; }
      set { description = value; }
    }

    #endregion

    #region Parameters

    protected virtual void BuildParametersSave(ref ArrayList parameters)
    {
      string errMsg = "";

      try
      {
        #region Code

        errMsg = "Adding parameter for field Code";

        parameters.Add(
          new SqlAccessor.Parameter(CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input,
                                    code, 24));

        #endregion

        #region Name

        errMsg = "Adding parameter for field Name";

        parameters.Add(
          new SqlAccessor.Parameter(NAMEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input,
                                    name, 50));

        #endregion

        #region Description

        errMsg = "Adding parameter for field Description";
        // An empty or null description is sent as DBNull, so the column holds NULL rather than an
        // empty string; for example, Description = "" stores NULL.
        if (description == null || description == string.Empty)
        {
          parameters.Add(
            new SqlAccessor.Parameter(DESCRPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input,
                                      DBNull.Value, 255));
        }
        else
        {
          parameters.Add(
            new SqlAccessor.Parameter(DESCRPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input,
                                      description, 255));
        }

        #endregion
      }
      catch (Exception exc)
      {
        // errMsg names the field whose parameter was being added when the failure happened.
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
    {
      string errMsg = "";

      try
      {
        errMsg = "Building new parameters for save new in FeeType.";

        // No ID parameter is added for an insert; SaveNew names FEETYPEIDPARAM separately when it
        // calls RunSPReturnNumber.
        BuildParametersSave(ref parameters);
      }
      catch (VaultException exc)
      {
        // A VaultException raised lower down is handled and passed on unchanged, so it is not
        // wrapped a second time by the generic catch below.
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
    {
      string errMsg = "";

      try
      {
        #region FeeTypeID

        errMsg = "Adding parameter for field FeeTypeID";

        // The ID goes first, so the update list is ordered @FeeTypeID, @Code, @Name, @Descr.
        parameters.Add(
          new SqlAccessor.Parameter(FEETYPEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
                                    feeTypeID, 4));

        #endregion

        errMsg = "Building new parameters for save existing in FeeType.";

        BuildParametersSave(ref parameters);
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    #endregion

    #region Saving

    protected virtual void SaveExisting()
    {
      string errMsg = "";

      SqlAccessor accessor = null;
      ArrayList parameters = null;

      try
      {
        // A failed check returns quietly with messageNumber 100 and its text already set by the
        // validator; nothing is written to the database.
        if (!IsValidForSaveExisting())
        {
          return;
        }

        errMsg = "Creating instances of objects";

        accessor = new SqlAccessor(ConnectionStringKey);
        parameters = new ArrayList();

        BuildParametersSaveExisting(ref parameters);

        errMsg = "Saving existing FeeType Record";

        accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

        // Success is reported through the message fields; Save cleared messageParams before
        // dispatching here, so the placeholder key is added to an empty collection.
        messageNumber = 0;
        messageText = String.Format("FeeType Record: {0} was updated successfully.", feeTypeID);
        messageCode = "Business.Accounting.FeeType.SaveExisting.FeeTypeUpdateSuccessful";
        messageParams.Add("#m#FeeTypeId#m#", feeTypeID);
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
      finally
      {
        // The references are only dropped here; the accessor is not closed or disposed explicitly.
        accessor = null;
        parameters = null;
      }
    }

    /// <param name="conn">The conn.</param>
    /// <param name="trans">The trans.</param>
    protected virtual void SaveExisting(
      ref System.Data.SqlClient.SqlConnection conn,
      ref System.Data.SqlClient.SqlTransaction trans)
    {
      string errMsg = "";

      SqlAccessor accessor = null;
      ArrayList parameters = null;

      try
      {
        if (!IsValidForSaveExisting())
        {
          return;
        }

        errMsg = "Creating instances of objects";

        // The accessor is still built from ConnectionStringKey, but the call below runs on the
        // caller's connection and transaction, so committing or rolling back is left to the
        // caller.
        accessor = new SqlAccessor(ConnectionStringKey);
        parameters = new ArrayList();

        BuildParametersSaveExisting(ref parameters);

        errMsg = "Saving existing FeeType Record";

        accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
        messageNumber = 0;
        messageText = String.Format("FeeType Record: {0} was updated successfully.", feeTypeID);
        messageCode = "Business.Accounting.FeeType.SaveExisting.FeeTypeUpdateSuccessful";
        messageParams.Add("#m#FeeTypeId#m#", feeTypeID);
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
      finally
      {
        accessor = null;
        parameters = null;
      }
    }

    protected virtual void SaveNew()
    {
      string errMsg = "";

      SqlAccessor accessor = null;
      ArrayList parameters = null;

      try
      {
        if (!IsValidForSaveNew())
        {
          return;
        }

        errMsg = "Creating instances of objects";

        accessor = new SqlAccessor(ConnectionStringKey);
        parameters = new ArrayList();

        errMsg = "Building parameters to Save a new FeeType.";

        BuildParametersSaveNew(ref parameters);

        errMsg = "Saving new FeeType Record";

        // The new ID returned by the procedure is stored in feeTypeID, which makes Loaded true.
        // For example, a new object with ID 0 is inserted and receives ID 17, and the next Save
        // then updates record 17.
        feeTypeID = accessor.RunSPReturnNumber(SP_SAVENEWNAME, FEETYPEIDPARAM, ref parameters);

        messageNumber = 0;
        messageText = String.Format("FeeType Record: {0} was inserted successfully.", feeTypeID);
        messageCode = "Business.Accounting.FeeType.SaveNew.FeeTypeInsertSuccessful";
        messageParams.Add("#m#FeeTypeId#m#", feeTypeID);
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
      finally
      {
        accessor = null;
        parameters = null;
      }
    }

    /// <param name="conn">The conn.</param>
    /// <param name="trans">The trans.</param>
    protected virtual void SaveNew(
      ref System.Data.SqlClient.SqlConnection conn,
      ref System.Data.SqlClient.SqlTransaction trans)
    {
      string errMsg = "";

      SqlAccessor accessor = null;
      ArrayList parameters = null;

      try
      {
        if (!IsValidForSaveNew())
        {
          return;
        }

        errMsg = "Creating instances of objects";

        accessor = new SqlAccessor(ConnectionStringKey);
        parameters = new ArrayList();

        errMsg = "Building parameters to Save a new FeeType.";

        BuildParametersSaveNew(ref parameters);

        errMsg = "Saving new FeeType Record";

        // feeTypeID is set as soon as the procedure returns, even if the caller later rolls the
        // transaction back, so the object can then report Loaded for a row that was never
        // committed.
        feeTypeID = accessor.RunSPReturnNumber(SP_SAVENEWNAME, FEETYPEIDPARAM, ref parameters, ref conn, ref trans);
        messageNumber = 0;
        messageText = String.Format("FeeType Record: {0} was inserted successfully.", feeTypeID);
        messageCode = "Business.Accounting.FeeType.SaveNew.FeeTypeInsertSuccessful";
        messageParams.Add("#m#FeeTypeId#m#", feeTypeID);
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
      finally
      {
        accessor = null;
        parameters = null;
      }
    }

    #endregion

    #region Validation Methods

    /// <summary>
    /// Checks run in the order Code, Name, Description and stop at the first failure, so the
    /// message fields describe only the first problem found. IsValidCode and IsValidName also trim
    /// their fields in place, so validating changes the values that are saved; for example, " AB "
    /// is saved as "AB".
    /// </summary>
    protected virtual bool IsValidForSave()
    {
      string errMsg = "";

      try
      {
        errMsg = "Validating Code.";
        if (!IsValidCode())
        {
          return false;
        }

        errMsg = "Validating Name.";
        if (!IsValidName())
        {
          return false;
        }

        errMsg = "Validating Description.";
        if (!IsValidDescription())
        {
          return false;
        }

        return true;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    /// <summary>
    /// An insert needs only the field checks; the ID is not checked here.
    /// </summary>
    protected virtual bool IsValidForSaveNew()
    {
      string errMsg = "";

      try
      {
        errMsg = "Validating FeeType object for save.";
        return IsValidForSave();
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    /// <summary>
    /// An update requires a nonzero ID before the shared field checks run.
    /// </summary>
    protected virtual bool IsValidForSaveExisting()
    {
      string errMsg = "";

      try
      {
        errMsg = "Validating FeeTypeID.";
        if (!IsValidFeeTypeID())
        {
          return false;
        }

        errMsg = "Validating FeeType object for save.";
        if (!IsValidForSave())
        {
          return false;
        }

        return true;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    protected virtual bool IsValidFeeTypeID()
    {
      string errMsg = "";

      try
      {
        #region Check if FeeTypeID is specified

        errMsg = "Checking FeeTypeID";

        // Only zero is rejected; a negative ID passes this check.
        if (feeTypeID.Equals(0))
        {
          messageNumber = 100;
          messageText = "FeeTypeID not specified.";
          messageCode = "Business.Accounting.FeeType.IsValidFeeTypeId.FeeTypeIdNotSpecified";
          return false;
        }

        #endregion

        return true;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    protected virtual bool IsValidCode()
    {
      string errMsg = "";

      try
      {
        #region Code

        errMsg = "Checking Code";

        // Null is turned into an empty string so that Trim cannot fail, and the trimmed value is
        // written back to the field.
        if (code == null)
        {
          code = "";
        }

        code = code.Trim();

        #region Checking if Code is specified

        if (code.Length == 0)
        {
          messageNumber = 100;
          messageText = "Code not specified.";
          messageCode = "Business.Accounting.FeeType.IsValidCode.CodeNotSpecified";
          return false;
        }

        #endregion

        #region Checking if Code is too long.

        // The limit of 24 matches the size of the @Code parameter built for saving and loading.
        if (!SqlAccessor.IsValidVarChar(code, 24))
        {
          messageNumber = 100;
          messageText = "Code is too long.";
          messageCode = "Business.Accounting.FeeType.IsValidCode.CodeTooLong";
          return false;
        }

        #endregion

        #endregion

        return true;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    protected virtual bool IsValidName()
    {
      string errMsg = "";

      try
      {
        #region Name

        errMsg = "Checking Name";

        if (name == null)
        {
          name = "";
        }

        name = name.Trim();

        #region Checking if Name is specified

        if (name.Length == 0)
        {
          messageNumber = 100;
          messageText = "Name not specified.";
          messageCode = "Business.Accounting.FeeType.IsValidName.NameNotSpecified";
          return false;
        }

        #endregion

        #region Checking if Name is too long.

        // The limit of 50 matches the size of the @Name parameter.
        if (!SqlAccessor.IsValidVarChar(name, 50))
        {
          messageNumber = 100;
          messageText = "Name is too long.";
          messageCode = "Business.Accounting.FeeType.IsValidName.NameTooLong";
          return false;
        }

        #endregion

        #endregion

        return true;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    protected virtual bool IsValidDescription()
    {
      string errMsg = "";

      try
      {
        #region Checking if Description is too long.

        // The description is optional and is not trimmed; only its length is checked, against the
        // 255 used for @Descr.
        if (!SqlAccessor.IsValidVarChar(description, 255))
        {
          messageNumber = 100;
          messageText = "Description is too long.";
          messageCode = "Business.Accounting.FeeType.IsValidDescription.DescriptionTooLong";
          return false;
        }

        #endregion

        return true;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    #endregion

    #region Setting object values from databases

    /// <summary>
    /// Clears any earlier message and then overwrites all four fields from the row, including the
    /// ID, so Loaded follows the value that was read.
    /// </summary>
    public virtual void SetValues(System.Data.DataRowView row)
    {
      string errMsg = "";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        errMsg = "Getting FeeTypeID from the dataset.";

        feeTypeID = SqlAccessor.GetIntValue(row, FEETYPEIDFIELD);

        errMsg = "Getting Code from the dataset.";

        code = SqlAccessor.GetStringValue(row, CODEFIELD);

        errMsg = "Getting Name from the dataset.";

        name = SqlAccessor.GetStringValue(row, NAMEFIELD);

        errMsg = "Getting Description from the dataset.";

        description = SqlAccessor.GetStringValue(row, DESCRFIELD);
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    /// <summary>
    /// Reads the reader's current row, so the caller must already have called Read successfully;
    /// both Load and FeeTypes.Fill do this.
    /// </summary>
    public virtual void SetValues(System.Data.SqlClient.SqlDataReader reader)
    {
      string errMsg = "";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        errMsg = "Getting FeeTypeID from the datareader.";

        feeTypeID = SqlAccessor.GetIntValue(reader, FEETYPEIDFIELD);

        errMsg = "Getting Code from the datareader.";

        code = SqlAccessor.GetStringValue(reader, CODEFIELD);

        errMsg = "Getting Name from the datareader.";

        name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

        errMsg = "Getting Description from the datareader.";

        description = SqlAccessor.GetStringValue(reader, DESCRFIELD);
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    #endregion

    #region Loaders

    public virtual void Load(int feeTypeID)
    {
      string errMsg = "";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        errMsg = String.Format("Loading for FeeTypeID: {0}", feeTypeID);

        this.feeTypeID = feeTypeID;
        // Blanking the code means Load falls back to a code lookup with nothing to search for. If
        // feeTypeID is 0, both checks fail and Load returns with messageNumber 100 and "Code not
        // specified.", because the second validator's message overwrites the first.
        code = "";

        Load();
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    public virtual void Load()
    {
      string errMsg = "";

      SqlAccessor accessor = null;
      ArrayList parameters = null;

      System.Data.SqlClient.SqlDataReader reader = null;

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        errMsg = "Creating instances of objects";

        accessor = new SqlAccessor(ConnectionStringKey);
        parameters = new ArrayList();

        errMsg = "Loading FeeType record.";

        // A nonzero ID takes priority over the code. When the ID is 0, IsValidFeeTypeID still sets
        // messageNumber 100; a successful code lookup clears it again through SetValues.
        if (IsValidFeeTypeID())
        {
          errMsg = "Adding parameters for Load by FeeTypeID.";

          parameters.Add(
            new SqlAccessor.Parameter(FEETYPEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
                                      feeTypeID, 4));

          errMsg = String.Format("running stored procedure {0}", SP_GETBYIDNAME);
          reader = accessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
        }
        else if (IsValidCode())
        {
          errMsg = "Adding Code parameter";

          parameters.Add(
            new SqlAccessor.Parameter(CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, code,
                                      24));

          errMsg = String.Format("running stored procedure {0}", SP_GETBYCODENAME);
          reader = accessor.RunSPReturnDataReader(SP_GETBYCODENAME, ref parameters);
        }
        else
        {
          // Neither key is usable, so the method returns with the validator's message already set;
          // reader is still null, so the finally block has nothing to close.
          return;
        }

        // Only the first returned row is read. When there is none, the fields keep their current
        // values, the ID and code used for the lookup are reported, and messageNumber 1000 marks
        // the record as not found.
        if (reader.Read())
        {
          SetValues(reader);
          messageNumber = 0;
        }
        else
        {
          messageText = String.Format("FeeType '{0}' '{1}' not found.", feeTypeID, code);
          messageNumber = 1000;
          messageCode = "Business.Accounting.FeeType.Load.FeeTypeNotFound";
          messageParams.Add("#m#FeeTypeId#m#", feeTypeID);
          messageParams.Add("#m#FeeTypeCode#m#", code);
        }
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
      finally
      {
        accessor = null;
        parameters = null;

        // The reader is closed on every path, including after an exception, because it is opened
        // inside the try block.
        if (reader != null)
        {
          reader.Close();
          reader = null;
        }
      }
    }

    public virtual void Load(string code)
    {
      string errMsg = "";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        errMsg = String.Format("Loading for code: {0}", code);

        // The value goes through the virtual Code setter and is not trimmed here; IsValidCode
        // trims it during Load. The ID is zeroed so that Load takes the code path.
        Code = code;
        feeTypeID = 0;

        Load();
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }


    public virtual void Save()
    {
      string errMsg = "";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        // Loaded decides between update and insert. After this call, MessageNumber is 0 on success
        // and 100 when validation stopped the save.
        if (Loaded)
        {
          errMsg = String.Format("Saving existing FeeType: {0}", feeTypeID);

          SaveExisting();
        }
        else
        {
          errMsg = "Saving new FeeType record";

          SaveNew();
        }
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    /// <param name="conn">The conn.</param>
    /// <param name="trans">The trans.</param>
    public virtual void Save(
      ref System.Data.SqlClient.SqlConnection conn,
      ref System.Data.SqlClient.SqlTransaction trans)
    {
      string errMsg = "";

      try
      {
        messageNumber = 0;
        messageText = "";
        messageCode = "";
        messageParams.Clear();

        // Uses the same rule as Save() but passes the caller's connection and transaction down, so
        // the write joins the caller's unit of work.
        if (Loaded)
        {
          errMsg = String.Format("Saving existing FeeType: {0}", feeTypeID);

          SaveExisting(ref conn, ref trans);
        }
        else
        {
          errMsg = "Saving new FeeType record";

          SaveNew(ref conn, ref trans);
        }
      }
      catch (VaultException exc)
      {
        exc.Handle(exc);
        throw exc;
      }
      catch (Exception exc)
      {
        throw new VaultException(exc, "", errMsg, true, false);
      }
    }

    #endregion
  }
}
