/*
 * Maps one fee row to and from the database through stored procedures. A fee is read by ID with a
 * data reader, its columns are copied into the protected fields, and it is saved as either an
 * update or an insert, chosen by whether feeID is nonzero. Validation runs before every save. A
 * failed check returns quietly and leaves a message number, code and text in the inherited message
 * fields, so callers must inspect those after Save. Point, currency and payment method type
 * helpers come from the currency engine factory and load lazily on first property read. Each save
 * path has an overload that runs inside a caller's connection and transaction.
 */
using System;
using System.Data;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit.Logging;
using Obvifen.PRIVAVEX.Vault.Core.Business.Accounting;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	public class Fee : VaultObjectBase, iVaultDataObject, ITransactable
	{
		/// <summary>
		/// Because these names are virtual, a subclass can run different procedures while reusing
		/// this class's parameter building, validation and save flow.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME { get { return "SaveExistingFee"; } }
		protected virtual string SP_SAVENEWNAME { get { return "SaveNewFee"; } }
		protected virtual string SP_GETBYIDNAME { get { return "GetFee"; } }
		/// <summary>
		/// Column names that both SetValues overloads read. Load reads IDs for currency and point
		/// type, but saving sends their codes, so the read and write shapes differ.
		/// </summary>
		protected const string FEEIDFIELD = "FeeID";
		protected const string AMOUNTFIELD = "Amount";
		protected const string PAYMENTMETHODTYPEIDFIELD = "PaymentMethodTypeID";
		protected const string FEETYPEIDFIELD = "FeeTypeID";
		protected const string FEETYPECODEFIELD = "FeeTypeCode";
		protected const string CODEFIELD = "Code";
		protected const string DESCRFIELD = "Descr";
		protected const string NAMEFIELD = "Name";
		protected const string CURRENCYTYPEIDFIELD = "CurrencyTypeId";
		protected const string POINTTYPEIDFIELD = "PointTypeId";
		protected const string PAYMENTMETHODTYPECODEFIELD = "PaymentMethodTypeCode";
		protected const string BILLABLECOMPONENTCODEFIELD = "BillableComponentCode";
		protected const string COMPONENTTYPECODEFIELD = "ComponentTypeCode";
		protected const string COSTINGCATEGORYFIELD = "CostingCategory";
		protected const string CLIENTPAYFLFIELD = "ClientPayFl";
		protected const string TAXABLEFIELD = "Taxable";
		protected const string REFUNDABLEFLFIELD = "RefundableFl";

		/// <summary>
		/// Parameter names for the save and load procedures. FEEIDPARAM is an input on update and
		/// load, while SaveNew passes its name to RunSPReturnNumber to get the new ID back.
		/// </summary>
		protected const string FEEIDPARAM = "@FeeID";
		protected const string AMOUNTPARAM = "@Amount";
		protected const string FEETYPECODEPARAM = "@FeeTypeCode";
		protected const string CODEPARAM = "@Code";
		protected const string DESCRPARAM = "@Descr";
		protected const string NAMEPARAM = "@Name";
		protected const string CURRENCYTYPECODEPARAM= "@CurrencyTypeCode";
		protected const string POINTTYPECODEPARAM= "@PointTypeCode";
		protected const string PAYMENTMETHODTYPECODEPARAM= "@PaymentMethodTypeCode";
		protected const string BILLABLECOMPONENTCODEPARAM = "@BillableComponentCode";
		protected const string COMPONENTTYPECODEPARAM = "@ComponentTypeCode";
		protected const string COSTINGCATEGORYPARAM = "@CostingCategory";
		protected const string CLIENTPAYFLPARAM = "@ClientPayFl";
		protected const string TAXABLEPARAM = "@Taxable";
		protected const string REFUNDABLEFLPARAM = "@RefundableFl";

		/// <summary>
		/// Zero means the fee has no database row yet. Loaded and Save both branch on this value.
		/// </summary>
		protected int feeID = 0;
		protected decimal amount = 0;
		protected int paymentMethodTypeID = 0;
		protected int feeTypeID = 0;
		protected string feeTypeCode = "";
		protected int accountId = 0;
		protected int sourceId = 0;
		/// <summary>
		/// GetCurrencyType loads by this code when it is non-empty, and otherwise falls back to
		/// currencyTypeID.
		/// </summary>
		protected string currencyTypeCode = null;
		protected int currencyTypeID = 0;
		protected string code = "";
		protected string name = "";
		protected string description = "";
		/// <summary>
		/// The three type IDs are filled only by SetValues. The lazy getters below use them to load
		/// their helper objects.
		/// </summary>
		protected int pointTypeID = 0;
		/// <summary>
		/// These strings start as null, unlike code, name and description, which start as "". Only
		/// paymentMethodTypeCode is normalised to "" during validation; the rest are sent to the
		/// save procedure as they stand.
		/// </summary>
		protected string paymentMethodTypeCode;
		protected string billableComponentCode;
		protected string componentTypeCode;
		protected string costingCategory;
		protected string clientPayFl;
		protected string taxable;
		protected string refundableFl;


		/// <summary>
		/// The getters dereference these with no null check, so they must stay non-null. The
		/// constructor fills them, and a setter given null would make the next get fail.
		/// </summary>
		protected PointType pointType = null;
		protected CurrencyType currencyType = null;
		protected PaymentMethodType paymentMethodType = null;

		/// <summary>
		/// Creates unloaded helper objects from the currency engine's current factory. No database
		/// work happens until a matching property getter is read.
		/// </summary>
		public Fee()
    {
			pointType = Commerce.CurrencyEngine.Factory.CurrentFactory.CreatePointType();
			paymentMethodType = Commerce.CurrencyEngine.Factory.CurrentFactory.CreatePaymentMethodType();
			currencyType = Commerce.CurrencyEngine.Factory.CurrentFactory.CreateCurrencyType();
		}

		public Fee(int feeID) : this()
    {
			this.feeID = feeID;
		}

		/// <summary>
		/// Reflects only a nonzero feeID, not a successful read. For example, Load(7) with no
		/// matching row still leaves feeID at 7, so Loaded returns true.
		/// </summary>
		public virtual bool Loaded { get { return (feeID == 0) ? false : true; } }
		

		/// <summary>
		/// Setting this switches Save between insert (0) and update (any other value).
		/// </summary>
		public virtual int FeeID
		{
			get { return feeID; }
			set { feeID = value; }
		}
		public virtual int PointTypeID
		{
			get { return pointTypeID; }
		}

		public virtual decimal Amount
		{
			get { return amount; }
			set { amount = value; }
		}

		public virtual int PaymentMethodTypeID
		{
			get { return paymentMethodTypeID; }
		}

		/// <summary>
		/// On first read, loads the helper by paymentMethodTypeID unless it already reports Loaded.
		/// An already loaded object assigned through the setter is returned untouched.
		/// </summary>
		public virtual PaymentMethodType PaymentMethodType
		{
			get
			{
				if (!paymentMethodType.Loaded) paymentMethodType.Load(paymentMethodTypeID);
				return paymentMethodType;
			}
			set
			{
				paymentMethodType = value;
			}
		}

		/// <summary>
		/// Same lazy pattern, keyed by currencyTypeID. BuildParametersSave reads Code through this
		/// property, so saving can trigger this load.
		/// </summary>
		public virtual CurrencyType CurrencyType
		{
			get
			{
				if (!currencyType.Loaded) currencyType.Load(currencyTypeID);
				return currencyType;
			}
			set
			{
				currencyType = value;
			}
		}

		/// <summary>
		/// Same lazy pattern, keyed by pointTypeID. It is also reached during save through
		/// PointType.Code.
		/// </summary>
		public virtual PointType PointType
		{
			get
			{
				if (!pointType.Loaded) pointType.Load(pointTypeID);
				return pointType;
			}
			set
			{
				pointType = value;
			}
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

		public virtual string Code
		{
			get { return code; }
			set { code = value; }
		}

		public virtual int FeeTypeID
		{
			get { return feeTypeID; }
		}
		
		public virtual string FeeTypeCode
		{
			get { return feeTypeCode; }
			set { feeTypeCode = value; }
		}

    public virtual string PaymentMethodTypeCode
    {
      get
      {
        return paymentMethodTypeCode;
      }
      set
      {
        paymentMethodTypeCode = value;
      }
    }

    public virtual string BillableComponentCode
    {
      get
      {
        return billableComponentCode;
      }
      set
      {
        billableComponentCode = value;
      }
    }

    public virtual string ComponentTypeCode
    {
      get
      {
        return componentTypeCode;
      }
      set
      {
        componentTypeCode = value;
      }
    }

    public virtual string CostingCategory
    {
      get
      {
        return costingCategory;
      }
      set
      {
        costingCategory = value;
      }
    }

    public virtual string ClientPayFl
    {
      get
      {
        return clientPayFl;
      }
      set
      {
        clientPayFl = value;
      }
    }

    public virtual string Taxable
    {
      get
      {
        return taxable;
      }
      set
      {
        taxable = value;
      }
    }

    public virtual string RefundableFl
    {
      get
      {
        return refundableFl;
      }
      set
      {
        refundableFl = value;
      }
    }

    /// <summary>
    /// Appends the fields shared by insert and update. msg is updated before each Add, so a wrapped
    /// exception names the field that was being added. Sizes match the validators: 24 for codes,
    /// 255 for description, 100 for name, 10 for flag strings.
    /// </summary>
    protected virtual void BuildParametersSave(ref ArrayList parameters)
		{
			string msg = "";

			try
			{

				msg = "Adding parameter for field Amount";
				// The amount goes as a Money parameter of size 8, taken straight from the field.
				// IsValidAmount accepts any value.
				parameters.Add(new SqlAccessor.Parameter(AMOUNTPARAM, SqlAccessor.DataTypes.Money, SqlAccessor.ParamDirections.Input, amount, 8));

				msg = "Adding parameter for field PaymentMethodTypeCode";
				parameters.Add(new SqlAccessor.Parameter(PAYMENTMETHODTYPECODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, paymentMethodTypeCode, 24));

				msg = "Adding parameter for field FeeTypecode";
				parameters.Add(new SqlAccessor.Parameter(FEETYPECODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, feeTypeCode, 24));

				msg = "Adding parameter for field Code";
				parameters.Add(new SqlAccessor.Parameter(CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, code, 24));

				msg = "Adding parameter for field Description";
				parameters.Add(new SqlAccessor.Parameter(DESCRPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, description, 255));

				msg = "Adding parameter for field Name";
				parameters.Add(new SqlAccessor.Parameter(NAMEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, name, 100));

				msg = "Adding parameter for field CurrencyTypeCode";
				// Reads through the CurrencyType property, not a field. An unloaded helper is
				// therefore loaded from currencyTypeID first. For a Fee built in code without
				// SetValues, that ID is still 0.
				parameters.Add(new SqlAccessor.Parameter(CURRENCYTYPECODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, CurrencyType.Code, 24));

				msg = "Adding parameter for field PointTypeCode";
				// Also goes through the property, so PointType may be loaded from pointTypeID as
				// part of building the parameters.
				parameters.Add(new SqlAccessor.Parameter(POINTTYPECODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, PointType.Code, 24));

        msg = "Adding parameter for field BillableComponentCode";
        parameters.Add(new SqlAccessor.Parameter(BILLABLECOMPONENTCODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, billableComponentCode, 24));

        msg = "Adding parameter for field ComponentTypeCode";
        parameters.Add(new SqlAccessor.Parameter(COMPONENTTYPECODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, componentTypeCode, 24));

        msg = "Adding parameter for field CostingCategory";
        parameters.Add(new SqlAccessor.Parameter(COSTINGCATEGORYPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, costingCategory, 24));

        msg = "Adding parameter for field ClientPayFl";
        parameters.Add(new SqlAccessor.Parameter(CLIENTPAYFLPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, clientPayFl, 10));

        msg = "Adding parameter for field Taxable";
        parameters.Add(new SqlAccessor.Parameter(TAXABLEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, taxable, 10));

        msg = "Adding parameter for field RefundableFl";
        parameters.Add(new SqlAccessor.Parameter(REFUNDABLEFLPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, refundableFl, 10));
      }
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// Insert uses exactly the shared set. FeeID is not added here, because SaveNew hands its
		/// name to RunSPReturnNumber and assigns the returned number to feeID.
		/// </summary>
		protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
		{
			string msg = "";

			try
			{
				msg = "Building new parameters for save new in Fee.";
				BuildParametersSave(ref parameters);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
		{
			string msg = "";

			try
			{
				msg = "Adding parameter for field FeeID";
				// FeeID is added ahead of the shared fields and only for updates, so the update
				// procedure receives the key of the row to change.
				parameters.Add(new SqlAccessor.Parameter(FEEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, feeID, 4));
				msg = "Building new parameters for save existing in Fee.";
				BuildParametersSave(ref parameters);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// The order is validate, build parameters, run the update, then set the success message.
		/// An invalid fee returns without throwing, and its message fields hold the reason.
		/// </summary>
		protected virtual void SaveExisting()
		{
			string msg = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				if (!IsValidForSaveExisting())
					return;

				msg = "Creating instances of objects";
				// A new SqlAccessor is built per call from the inherited ConnectionStringKey.
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				BuildParametersSaveExisting(ref parameters);

				msg = "Saving existing Fee Record";
				sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

				messageNumber = 0;
				messageText = string.Format("Fee Record: {0} was updated successfully.", feeID);
				messageCode = "Business.Accounting.Fee.SaveExisting.FeeUpdateSuccessful";
				// Save clears messageParams first, so when reached through Save this Add starts
				// from an empty collection.
				messageParams.Add("#m#FeeId#m#", feeID);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
			finally
			{
				// The locals are only set to null here; nothing in this method disposes the
				// accessor.
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Runs the same steps as the plain overload, but inside the caller's connection and
		/// transaction. This method neither commits nor rolls back; that stays with the caller.
		/// </summary>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string msg = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{

				if (!IsValidForSaveExisting())
					return;

				msg = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				BuildParametersSaveExisting(ref parameters);

				msg = "Saving existing Fee Record";
				// The ref connection and transaction are passed through, so the update takes part
				// in the caller's unit of work.
				sqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

				messageNumber = 0;
				messageText = string.Format("Fee Record: {0} was updated successfully.", feeID);
				messageCode = "Business.Accounting.Fee.SaveExisting.FeeUpdateSuccessful";
				messageParams.Add("#m#FeeId#m#", feeID);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Inserts a new row and adopts the returned key. An invalid fee returns early and feeID
		/// stays 0.
		/// </summary>
		protected virtual void SaveNew()
		{
			string msg = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				if (!IsValidForSaveNew())
					return;

				msg = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				msg = "Building parameters to Save a new Fee.";
				BuildParametersSaveNew(ref parameters);

				msg = "Saving new Fee Record";		
				// After success feeID is nonzero, so Loaded becomes true. If a new fee gets back
				// 15, a second Save runs the update for 15 instead of inserting a duplicate.
				feeID = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, FEEIDPARAM, ref parameters);

				messageNumber = 0;
				messageText = string.Format("Fee Record: {0} was inserted successfully.", feeID);
				messageCode = "Business.Accounting.Fee.SaveNew.FeeInsertSuccessful";
				messageParams.Add("#m#FeeId#m#", feeID);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// This is the transactional insert. feeID is set as soon as the procedure returns. If the
		/// caller later rolls back, the object still holds that key, and a later Save would try to
		/// update it.
		/// </summary>
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string msg = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				if (!IsValidForSaveNew())
					return;

				msg = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				msg = "Building parameters to Save a new Fee.";
				BuildParametersSaveNew(ref parameters);

				msg = "Saving new Fee Record";
				feeID = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, FEEIDPARAM, ref parameters, ref conn, ref trans);

				messageNumber = 0;
				messageText = string.Format("Fee Record: {0} was inserted successfully.", feeID);
				messageCode = "Business.Accounting.Fee.SaveNew.FeeInsertSuccessful";
				messageParams.Add("#m#FeeId#m#", feeID);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
			}
		}

		/// <summary>
		/// Checks amount, payment method type code and fee type code, in that order. The first
		/// failure stops the chain, and its message is the one left in the message fields.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			string msg = "";

			try
			{
				msg = "Validating Amount.";
				if (!IsValidAmount())
					return false;

				msg = "Validating PaymentMethodTypeCode.";
				if (!IsValidPaymentMethodTypeCode())
					return false;

				msg = "Validating FeeTypeCode.";
				if (!IsValidFeeTypeCode())
					return false;

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// Insert adds no checks beyond the shared ones.
		/// </summary>
		protected virtual bool IsValidForSaveNew()
		{
			string msg = "";

			try
			{
				msg = "Validating Fee object for save.";
				return IsValidForSave();
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// The key check comes first. With feeID 0, the caller sees the FeeID message, not a code
		/// message.
		/// </summary>
		protected virtual bool IsValidForSaveExisting()
		{
			string msg = "";

			try
			{
				msg = "Validating FeeID.";
				if (!IsValidFeeID())
					return false;

				msg = "Validating Fee object for save.";
				if (!IsValidForSave())
					return false;

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}


		/// <summary>
		/// Validation failures use message number 100. Not-found and helper-load failures elsewhere
		/// use 1000, which lets callers tell the two apart.
		/// </summary>
		protected virtual bool IsValidFeeID()
		{
			string msg = "";

			try
			{
				msg = "Checking FeeID";
				if (feeID.Equals(0))
				{
					messageNumber = 100;
					messageText = "FeeID not specified.";
					messageCode = "Business.Accounting.Fee.IsValidFeeID.FeeIdNotSpecified";
					return false;
				}
				else
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}
		protected virtual bool IsValidAmount()
		{
			string msg = "";

			try
			{
				msg = "Checking Amount";

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}
		/// <summary>
		/// This check also changes state. null becomes "" and the value is trimmed, so " CC " is
		/// validated and later saved as "CC". Only after trimming is the length compared with the
		/// 24-character parameter size.
		/// </summary>
		protected virtual bool IsValidPaymentMethodTypeCode()
		{
			string msg = "";

			try
			{
				msg = "Checking PaymentMethodTypeCode";

				if (paymentMethodTypeCode == null)
					paymentMethodTypeCode = "";

				paymentMethodTypeCode = paymentMethodTypeCode.Trim();

				if (paymentMethodTypeCode.Length == 0)
				{
					messageNumber = 100;
					messageText = "PaymentMethodTypeCode not specified.";
					messageCode = "Business.Accounting.Fee.IsValidPaymentMethodTypeCode.PayMethodTypeCodeNotSpecified";
					return false;
				}

				else if (!SqlAccessor.IsValidVarChar(paymentMethodTypeCode, 24))
				{
					messageNumber = 100;
					messageText = "PaymentMethodTypeCode is too long.";
					messageCode = "Business.Accounting.Fee.IsValidPaymentMethodTypeCode.PayMethodTypeCodeTooLong";
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}
		/// <summary>
		/// Same normalise-then-check steps as the payment method code. An all-space code trims to
		/// length 0 and is reported as not specified.
		/// </summary>
		protected virtual bool IsValidFeeTypeCode()
		{
			string msg = "";

			try
			{
				msg = "Checking FeeTypeCode";

				if (feeTypeCode == null)
					feeTypeCode = "";

				feeTypeCode = feeTypeCode.Trim();

				if (feeTypeCode.Length == 0)
				{
					messageNumber = 100;
					messageText = "FeeTypeCode not specified.";
					messageCode = "Business.Accounting.Fee.IsValidFeeTypeCode.FeeTypeCodeNotSpecified";
					return false;
				}

				else if (!SqlAccessor.IsValidVarChar(feeTypeCode, 24))
				{
					messageNumber = 100;
					messageText = "FeeTypeCode is too long.";
					messageCode = "Business.Accounting.Fee.IsValidFeeTypeCode.FeeTypeCodeTooLong";
					return false;
				}

				return true;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// Clears prior messages, then overwrites every persisted field, feeID included, from the
		/// row. Already loaded helper objects are not refreshed. If currencyTypeID changes, the
		/// cached CurrencyType still reports Loaded and keeps its old data.
		/// </summary>
		public virtual void SetValues(DataRowView row)
		{
			string msg = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				msg = "Getting FeeID from the dataset.";
				// Null and missing-column handling is left to SqlAccessor's Get helpers. Keep this
				// column list in step with the reader overload below.
				feeID = SqlAccessor.GetIntValue(row, FEEIDFIELD);

				msg = "Getting Amount from the dataset.";
				amount = SqlAccessor.GetDecimalValue(row, AMOUNTFIELD);

				msg = "Getting PaymentMethodTypeID from the dataset.";
				paymentMethodTypeID = SqlAccessor.GetIntValue(row, PAYMENTMETHODTYPEIDFIELD);

				msg = "Getting FeeTypeID from the dataset.";
				feeTypeID = SqlAccessor.GetIntValue(row, FEETYPEIDFIELD);

				msg = "Getting FeeTypeCode from the dataset.";
				feeTypeCode = SqlAccessor.GetStringValue(row, FEETYPECODEFIELD);

				msg = "Getting Code from the dataset.";
				code = SqlAccessor.GetStringValue(row, CODEFIELD);

				msg = "Getting Name from the dataset.";
				name = SqlAccessor.GetStringValue(row, NAMEFIELD);

				msg = "Getting Description from the dataset.";
				description = SqlAccessor.GetStringValue(row, DESCRFIELD);

				msg = "Getting CurrencyTypeID from the dataset.";
				currencyTypeID = SqlAccessor.GetIntValue(row, CURRENCYTYPEIDFIELD);

				msg = "Getting PointTypeID from the dataset.";
				pointTypeID = SqlAccessor.GetIntValue(row, POINTTYPEIDFIELD);

				msg = "Getting PaymentMethodTypeCode from the dataset.";
				paymentMethodTypeCode = SqlAccessor.GetStringValue(row, PAYMENTMETHODTYPECODEFIELD);

				msg = "Getting BillableComponentCode from the dataset.";
				billableComponentCode = SqlAccessor.GetStringValue(row, BILLABLECOMPONENTCODEFIELD);

				msg = "Getting ComponentTypeCode from the dataset.";
				componentTypeCode = SqlAccessor.GetStringValue(row, COMPONENTTYPECODEFIELD);

				msg = "Getting CostingCategory from the dataset.";
				costingCategory = SqlAccessor.GetStringValue(row, COSTINGCATEGORYFIELD);

				msg = "Getting ClientPayFl from the dataset.";
				clientPayFl = SqlAccessor.GetStringValue(row, CLIENTPAYFLFIELD);

				msg = "Getting Taxable from the dataset.";
				taxable = SqlAccessor.GetStringValue(row, TAXABLEFIELD);

				msg = "Getting RefundableFl from the dataset.";
				refundableFl = SqlAccessor.GetStringValue(row, REFUNDABLEFLFIELD);
     }
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// The reader must already be positioned on a row. Load calls Read before it calls this
		/// overload.
		/// </summary>
		public virtual void SetValues(SqlDataReader reader)
		{
			string msg = "";
			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				msg = "Getting FeeID from the dataset.";
				feeID = SqlAccessor.GetIntValue(reader, FEEIDFIELD);

				msg = "Getting Amount from the dataset.";
				amount = SqlAccessor.GetDecimalValue(reader, AMOUNTFIELD);

				msg = "Getting PaymentMethodTypeID from the dataset.";
				paymentMethodTypeID = SqlAccessor.GetIntValue(reader, PAYMENTMETHODTYPEIDFIELD);

				msg = "Getting FeeTypeID from the dataset.";
				feeTypeID = SqlAccessor.GetIntValue(reader, FEETYPEIDFIELD);

				msg = "Getting FeeTypeCode from the dataset.";
				feeTypeCode = SqlAccessor.GetStringValue(reader, FEETYPECODEFIELD);

				msg = "Getting Code from the dataset.";
				code = SqlAccessor.GetStringValue(reader, CODEFIELD);

				msg = "Getting Name from the dataset.";
				name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

				msg = "Getting Description from the dataset.";
				description = SqlAccessor.GetStringValue(reader, DESCRFIELD);

				msg = "Getting CurrencyTypeID from the dataset.";
				currencyTypeID = SqlAccessor.GetIntValue(reader, CURRENCYTYPEIDFIELD);

				msg = "Getting PointTypeID from the dataset.";
				pointTypeID = SqlAccessor.GetIntValue(reader, POINTTYPEIDFIELD);

				msg = "Getting PaymentMethodTypeCode from the dataset.";
				paymentMethodTypeCode = SqlAccessor.GetStringValue(reader, PAYMENTMETHODTYPECODEFIELD);

				msg = "Getting BillableComponentCode from the dataset.";
				billableComponentCode = SqlAccessor.GetStringValue(reader, BILLABLECOMPONENTCODEFIELD);

				msg = "Getting ComponentTypeCode from the dataset.";
				componentTypeCode = SqlAccessor.GetStringValue(reader, COMPONENTTYPECODEFIELD);

				msg = "Getting CostingCategory from the dataset.";
				costingCategory = SqlAccessor.GetStringValue(reader, COSTINGCATEGORYFIELD);

				msg = "Getting ClientPayFl from the dataset.";
				clientPayFl = SqlAccessor.GetStringValue(reader, CLIENTPAYFLFIELD);

				msg = "Getting Taxable from the dataset.";
				taxable = SqlAccessor.GetStringValue(reader, TAXABLEFIELD);

				msg = "Getting RefundableFl from the dataset.";
				refundableFl = SqlAccessor.GetStringValue(reader, REFUNDABLEFLFIELD);
      }
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// Stores the ID and delegates. Load() clears the messages again, so the clearing here
		/// matters only if an exception is raised before that call.
		/// </summary>
		public virtual void Load(int feeID)
		{
			string msg = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				msg = string.Format("Loading for FeeID: {0}", feeID);
				this.feeID = feeID;
				Load();
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// With feeID 0, IsValidFeeID records message 100 and the method returns before any query.
		/// In that case reader stays null and the finally block skips Close.
		/// </summary>
		public virtual void Load()
		{
			string msg = "";
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				msg = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();

				msg = "Loading Fee record.";
				if (IsValidFeeID())
				{
					msg = "Adding parameters for Load by FeeID.";
					parameters.Add(new SqlAccessor.Parameter(FEEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, feeID, 4));

					msg = string.Format("running stored procedure {0}", SP_GETBYIDNAME);
					reader = sqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				}
				
				else
				{
					return;
				}

				// Only the first returned row is used; any further rows are ignored.
				if (reader.Read())
				{
					SetValues(reader);
					messageNumber = 0;
				}
				else
				{
					// Not found does not throw. Fields keep their prior values, except feeID,
					// which Load(int) already set, and the caller must check for message number
					// 1000.
					messageText = string.Format("Fee '{0}' not found.", feeID);
					messageNumber = 1000;
					messageCode = "Business.Accounting.Fee.Load.FeeNotFound";
					messageParams.Add("#m#FeeId#m#", feeID);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
			finally
			{
				// Closing the reader here covers both the found and the not-found paths, as well
				// as exceptions raised after the query.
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
		/// Resets messages, then branches on Loaded. A fresh Fee() with feeID 0 is inserted, while
		/// one that came through Load or has FeeID set is updated.
		/// </summary>
		public virtual void Save()
		{
			string msg = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				if (Loaded)
				{
					msg = string.Format("Saving existing Fee: {0}", feeID);
					SaveExisting();
				}
				else
				{
					msg = "Saving new Fee record";
					SaveNew();
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// Same branching for the transactional overloads. Validation failures return quietly here
		/// too, so check the message fields before committing.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string msg = "";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				if (Loaded)
				{
					msg = string.Format("Saving existing Fee: {0}", feeID);
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					msg = "Saving new Fee record";
					SaveNew(ref conn, ref trans);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}
		/// <summary>
		/// Returns the same field as Amount. Because this method is not virtual, an override of the
		/// Amount property does not change its result.
		/// </summary>
		public decimal GetAmount()
		{
			string msg = "";

			try
			{
				msg = "Returning the amount";

				return amount;

			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// Builds a fresh PaymentMethodType, separate from the cached one behind the property. The
		/// code is preferred over the ID: a null or empty code with paymentMethodTypeID 3 loads by
		/// ID 3.
		/// </summary>
		public PaymentMethodType GetPaymentMethod()
		{
			string msg = "";
			PaymentMethodType paymentMethodType = null;
						
			try
			{
				msg = "Loading the payment method";

				paymentMethodType = Commerce.CurrencyEngine.Factory.CurrentFactory.CreatePaymentMethodType();
				if (paymentMethodTypeCode != null && paymentMethodTypeCode != string.Empty)
					paymentMethodType.Code = paymentMethodTypeCode;
				else
					paymentMethodType.PaymentMethodTypeID = paymentMethodTypeID;

				paymentMethodType.Load();

				// A nonzero helper message counts as failure. This object takes the helper's text,
				// code and parameters, sets message number 1000, and returns null instead of
				// throwing.
				if (paymentMethodType.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = paymentMethodType.MessageText;
					messageCode = paymentMethodType.MessageCode;
					messageParams = paymentMethodType.MessageParams;

					return null;
				}
				else
				{
					return paymentMethodType;
				}
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// Loads the whole general ledger entry type collection and returns the entry with code
		/// "FEE", cast to GeneralLedgerEntryType. A failed load sets message 1000 and returns null.
		/// Exceptions here are rethrown unwrapped, unlike the other methods.
		/// </summary>
		public GeneralLedgerEntryType GetGeneralLedgerEntryType()
		{
			GeneralLedgerEntryTypes glets = null;

			try
			{
				glets = Factory.CurrentFactory.CreateGeneralLedgerEntryTypes();
				glets.Load();

				if (glets.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = glets.MessageText;
					messageCode = glets.MessageCode;
					messageParams = glets.MessageParams;

					return null;
				}
				else
				{
					return (GeneralLedgerEntryType)glets.FindByCode("FEE");
				}
			}
			catch (Exception ex)
			{
				throw ex;
			} 
		}


		/// <summary>
		/// Mirrors GetPaymentMethod. It loads by currencyTypeCode when that is non-empty, otherwise
		/// by the currencyTypeID read in SetValues, and returns null with message 1000 when the
		/// helper reports a message.
		/// </summary>
		public CurrencyType GetCurrencyType()
		{
			string msg = "";
			CurrencyType currencyType = null;
						
			try
			{
				msg = "Loading the currency type";

				currencyType = Commerce.CurrencyEngine.Factory.CurrentFactory.CreateCurrencyType();
				if (currencyTypeCode != null && currencyTypeCode != string.Empty)
					currencyType.Code = currencyTypeCode;
				else
					currencyType.CurrencyTypeID = currencyTypeID;

				currencyType.Load();

				if (currencyType.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = currencyType.MessageText;
					messageCode = currencyType.MessageCode;
					messageParams = currencyType.MessageParams;

					return null;
				}
				else
				{
					return currencyType;
				}
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", msg, true, false);
			}
		}

		/// <summary>
		/// AccountID and SourceId are plain properties. SetValues does not fill them and the save
		/// parameters do not include them.
		/// </summary>
		public int AccountID
		{
			get { return accountId; }
			set { accountId = value; }
		}

		public int SourceId
		{
			get { return sourceId; }
			set { sourceId = value; }
		}
	}
}
