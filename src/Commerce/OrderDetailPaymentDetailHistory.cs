using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Business object for a payment detail recorded against an order detail history entry.
	/// </summary>
	public class OrderDetailPaymentDetailHistory : VaultObjectBase, iVaultDataObject
	{
		#region "Constant table field declarations"

		/// <summary>
		/// Constant value of the OrderDetailPaymentDetailHistoryID Field
		/// </summary>
		private const string ORDERDETAILPAYMENTHISTORYIDFIELD = "OrderDetailPaymentDetailHistoryId";
		/// <summary>
		/// Constant value of the OrderDetailHistoryID Field
		/// </summary>
		private const string ORDERDETAILHISTORYIDFIELD = "OrderDetailHistoryID";
		/// <summary>
		/// Constant value of the Feeid Field
		/// </summary>
		private const string FEEIDFIELD = "FeeID";
		/// <summary>
		/// Constant value of the Amount Field
		/// </summary>
		private const string AMOUNTFIELD = "Amount";
		/// <summary>
		/// Constant value of the PaymentMethodTypeId Field
		/// </summary>
		private const string PAYMENTMETHODTYPEIDFIELD = "PaymentMethodTypeId";
		/// <summary>
		/// Constant value of the PaymentMethodTypeCode Field
		/// </summary>
		private const string PAYMENTMETHODTYPECODEFIELD = "PaymentMethodTypeCode";
		/// <summary>
		/// Constant value of the CurrencyTypeId Field
		/// </summary>
		private const string CURRENCYTYPEID = "CurrencyTypeId";
		/// <summary>
		/// Constant value of the CurrencyTypeCode Field
		/// </summary>
		private const string CURRENCYTYPECODE = "CurrencyTypeCode";

		/// <summary>
		/// Constant value of the FeeTypeCode Field
		/// </summary>
		private const string FEETYPECODE = "FeeTypeCode";

		/// <summary>
		/// Constant value of the FeeCode Field
		/// </summary>
		private const string FEECODE = "FeeCode";


		/// <summary>
		/// Constant value of the PaymentRequestId Field
		/// </summary>
		private const string PAYMENTREQUESTIDFIELD = "PaymentRequestId";

		#endregion

		#region "Constant stored procedure declarations"

		/// <summary>
		/// These names are virtual so a derived class can point the same load and insert logic at
		/// other stored procedures.
		/// </summary>
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get
			{
				return "SaveExistingOrderDetailPaymentDetailHistory";
			}
		}

		protected virtual string SP_SAVENEWNAME
		{
			get
			{
				return "SaveNewOrderDetailPaymentDetailHistory";
			}
		}

		protected virtual string SP_GETBYIDNAME
		{
			get
			{
				return "GetOrderDetailPaymentDetailHistory";
			}
		}
		#endregion

		#region "Class Properties"

		/// <summary>
		/// Property to contain the OrderDetailPaymentDetailHistoryId
		/// </summary>
		public virtual int OrderDetailPaymentDetailHistoryId
		{
			get
			{
				return this.orderDetailPaymentDetailHistoryId;
			}
		}

		/// <summary>
		/// property to contain the OrderDetailHistoryId of this object
		/// </summary>
		public virtual int OrderDetailHistoryId
		{
			get
			{
				return this.orderDetailHistoryId;
			}
		}

		/// <summary>
		/// property to contain the Feeid of this object
		/// </summary>
		public virtual int FeeId
		{
			get
			{
				return this.feeId;
			}
		}

		/// <summary>
		/// property to contain the FeeTypeCode of this object
		/// </summary>
		public virtual string FeeTypeCode
		{
			get
			{
				return this.feeTypeCode;
			}
			set
			{
				this.feeTypeCode = value;
			}
		}

		/// <summary>
		/// property to contain the FeeCode of this object
		/// </summary>
		public virtual string FeeCode
		{
			get
			{
				return this.feeCode;
			}
			set
			{
				this.feeCode = value;
			}
		}

		/// <summary>
		/// property to contain the amount of this object
		/// </summary>
		public virtual decimal Amount
		{
			get
			{
				return this.amount;
			}
			set
			{
				this.amount = value;
			}
		}

		/// <summary>
		/// Property to contain the PaymentMethodTypeId of this object
		/// </summary>
		public virtual int PaymentMethodTypeId
		{
			get
			{
				return this.paymentMethodTypeId;
			}
		}

		/// <summary>
		/// Property to contain the PaymentMethodTypeCode of this object
		/// </summary>
		public virtual string PaymentMethodTypeCode
		{
			get
			{
				return this.paymentMethodTypeCode;
			}
			set
			{
				this.paymentMethodTypeCode = value;
			}
		}

		/// <summary>
		/// Property to contain the CurrencyTypeId of this object
		/// </summary>
		public virtual int CurrencyTypeId
		{
			get
			{
				return this.currencyTypeId;
			}
		}

		/// <summary>
		/// Property to contain the CurrencyTypeCode of this object
		/// </summary>
		public virtual string CurrencyTypeCode
		{
			get
			{
				return this.currencyTypeCode;
			}
			set
			{
				this.currencyTypeCode = value;
			}
		}

		/// <summary>
		/// Property to define whether this object has been loaded
		/// </summary>
		public virtual bool Loaded
		{
			get
			{
				bool result = false;
				// Only a positive id counts as loaded, e.g. 5 gives true while 0 or -1 give false.
				// Save uses this to choose between insert and update.
				if(this.orderDetailPaymentDetailHistoryId > 0)
				{
					result = true;
				}
				return result;
			}
		}

		/// <summary>
		/// property to contain the PaymentRequestId
		/// </summary>
		public virtual int PaymentRequestId
		{
			get
			{
				return this.paymentRequestId;
			}
		}
		#endregion

		#region "Class variables"

		/// <summary>
		/// Field to contain the value of the OrderDetailPaymentDetailHistoryId
		/// </summary>
		protected int orderDetailPaymentDetailHistoryId = 0;

		/// <summary>
		/// Field to contain the value of the OrderDetailHistoryId
		/// </summary>
		protected int orderDetailHistoryId = 0;

		/// <summary>
		/// Field to contain the value of the FeeId
		/// </summary>
		protected int feeId = 0;

		/// <summary>
		/// Field to contain the value of the Amount
		/// </summary>
		protected decimal amount = 0;

		/// <summary>
		/// Field to contain the value of the PaymentMethodTypeId
		/// </summary>
		protected int paymentMethodTypeId = 0;

		/// <summary>
		/// Field to contain the value of the PaymentMethodTypeCode
		/// </summary>
		protected string paymentMethodTypeCode = "";

		/// <summary>
		/// Field to contain the value of the CurrencyTypeId
		/// </summary>
		protected int currencyTypeId = 0;

		/// <summary>
		/// Field to contain the value of the CurrencyTypeCode
		/// </summary>
		protected string currencyTypeCode = "";

		/// <summary>
		/// Field to contain the value of the FeeTypeCode
		/// </summary>
		protected string feeTypeCode = "";

		/// <summary>
		/// Field to contain the value of the FeeCode
		/// </summary>
		protected string feeCode = "";


		/// <summary>
		/// Field to contain the value of the PaymentRequestId
		/// </summary>
		protected int paymentRequestId = 0;

		#endregion
		
		#region "Constructor"

		/// <summary>
		/// Default Class constructor
		/// </summary>
		public OrderDetailPaymentDetailHistory():base()
		{
			
		}


		/// <summary>
		/// Constructor to set the OrderDetailPaymentDetailHistoryId property
		/// </summary>
		/// <param name="paymentHistoryId"></param>
		public OrderDetailPaymentDetailHistory(int paymentHistoryId):base()
		{
			// Setting an id here makes Loaded true, so Save on this instance takes the update path
			// and fails; this constructor only suits objects that are about to be loaded.
			this.orderDetailPaymentDetailHistoryId = paymentHistoryId;
		}

		#endregion

		#region "Public Methods"

		/// <summary>
		/// Method to set the object's properties from a DataRowView
		/// </summary>
		/// <param name="row"></param>
		public virtual void SetValues(DataRowView row)
		{
			string stage="";

			try
			{
				// Each stage names the field being read, so a missing or mistyped column is
				// reported with that field in the wrapped VaultException. Every field, the id
				// included, is overwritten, so afterwards Loaded follows the row's id.
				stage="Getting OrderDetailHistoryPaymentHistoryID from the datarow";
				this.orderDetailPaymentDetailHistoryId = SqlAccessor.GetIntValue(row, OrderDetailPaymentDetailHistory.ORDERDETAILPAYMENTHISTORYIDFIELD);

				stage="Getting OrderDetailHistoryID from the datarow";
				this.orderDetailHistoryId = SqlAccessor.GetIntValue(row, OrderDetailPaymentDetailHistory.ORDERDETAILHISTORYIDFIELD);

				stage="Getting Feeid from the datarow";
				this.feeId = SqlAccessor.GetIntValue(row, OrderDetailPaymentDetailHistory.FEEIDFIELD);


				stage="Getting FeeCode from the datarow";
				this.feeCode = SqlAccessor.GetStringValue(row, OrderDetailPaymentDetailHistory.FEECODE);

				stage="Getting FeeTypeCode from the datarow";
				this.feeTypeCode = SqlAccessor.GetStringValue(row, OrderDetailPaymentDetailHistory.FEETYPECODE);

				stage="Getting Amount from the datarow";
				this.amount = SqlAccessor.GetDecimalValue(row, OrderDetailPaymentDetailHistory.AMOUNTFIELD);

				stage="Getting PaymentMethodTypeId from the datarow";
				this.paymentMethodTypeId = SqlAccessor.GetIntValue(row, OrderDetailPaymentDetailHistory.PAYMENTMETHODTYPEIDFIELD);

				stage="Getting PaymentMethodTypeCode from the datarow";
				this.paymentMethodTypeCode = SqlAccessor.GetStringValue(row, OrderDetailPaymentDetailHistory.PAYMENTMETHODTYPECODEFIELD);

				stage="Getting CurrencyTypeId from the datarow";
				this.currencyTypeId = SqlAccessor.GetIntValue(row, OrderDetailPaymentDetailHistory.CURRENCYTYPEID);

				stage="Getting CurrencyTypeCode from the datarow";
				this.currencyTypeCode = SqlAccessor.GetStringValue(row, OrderDetailPaymentDetailHistory.CURRENCYTYPECODE);

				stage="Getting CurrencyTypeCode from the datarow";
				this.paymentRequestId = SqlAccessor.GetIntValue(row, OrderDetailPaymentDetailHistory.PAYMENTREQUESTIDFIELD);

			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}

		}

		/// <summary>
		/// Method to set the object's properties from a SqlDataReader
		/// </summary>
		/// <param name="reader"></param>
		public virtual void SetValues(SqlDataReader reader)
		{
			string stage="";

			try
			{
				stage="Getting OrderDetailHistoryPaymentHistoryID from the reader";
				// Same reads in the same order as the DataRowView overload; the reader must
				// already be positioned on a row.
				this.orderDetailPaymentDetailHistoryId = SqlAccessor.GetIntValue(reader, OrderDetailPaymentDetailHistory.ORDERDETAILPAYMENTHISTORYIDFIELD);

				stage="Getting OrderDetailHistoryID from the reader";
				this.orderDetailHistoryId = SqlAccessor.GetIntValue(reader, OrderDetailPaymentDetailHistory.ORDERDETAILHISTORYIDFIELD);

				stage="Getting Feeid from the reader";
				this.feeId = SqlAccessor.GetIntValue(reader, OrderDetailPaymentDetailHistory.FEEIDFIELD);

				stage="Getting FeeCode from the reader";
				this.feeCode = SqlAccessor.GetStringValue(reader, OrderDetailPaymentDetailHistory.FEECODE);

				stage="Getting FeeTypeCode from the reader";
				this.feeTypeCode = SqlAccessor.GetStringValue(reader, OrderDetailPaymentDetailHistory.FEETYPECODE);

				stage="Getting Amount from the reader";
				this.amount = SqlAccessor.GetDecimalValue(reader, OrderDetailPaymentDetailHistory.AMOUNTFIELD);

				stage="Getting PaymentMethodTypeId from the reader";
				this.paymentMethodTypeId = SqlAccessor.GetIntValue(reader, OrderDetailPaymentDetailHistory.PAYMENTMETHODTYPEIDFIELD);

				stage="Getting PaymentMethodTypeCode from the reader";
				this.paymentMethodTypeCode = SqlAccessor.GetStringValue(reader, OrderDetailPaymentDetailHistory.PAYMENTMETHODTYPECODEFIELD);

				stage="Getting CurrencyTypeId from the reader";
				this.currencyTypeId = SqlAccessor.GetIntValue(reader, OrderDetailPaymentDetailHistory.CURRENCYTYPEID);

				stage="Getting CurrencyTypeCode from the reader";
				this.currencyTypeCode = SqlAccessor.GetStringValue(reader, OrderDetailPaymentDetailHistory.CURRENCYTYPECODE);

				stage="Getting CurrencyTypeCode from the reader";
				this.paymentRequestId = SqlAccessor.GetIntValue(reader, OrderDetailPaymentDetailHistory.PAYMENTREQUESTIDFIELD);

			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}

		}

		/// <summary>
		/// Method to allow a shallow copy of the object to be made safely
		/// </summary>
		/// <returns></returns>
		public virtual OrderDetailPaymentDetailHistory Clone()
		{
			string stage="";

			try
			{
				stage="Cloning this OrderDetailPaymentDetailHistory object";
				// The copy is shallow: reference-typed fields, including any held by the base
				// class, point to the same objects as the original.
				OrderDetailPaymentDetailHistory clone = (OrderDetailPaymentDetailHistory)this.MemberwiseClone();

				// Clear the id to force a new record to be inserted.
				clone.orderDetailPaymentDetailHistoryId = 0;
				// With the id at 0 Loaded is false, so Save on the clone inserts instead of taking
				// the unsupported update path.
				return clone;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method used to set the message property and retrieve an object based on its id.
		/// </summary>
		public virtual void Load()
		{	
			// Message state is reset on every call, so an id of 0 skips the query and still
			// reports success with the fields unchanged.
			this.messageText = "";
			this.messageNumber = 0;
			this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory.Load.Successful";
			this.messageParams.Clear();

			string stage = "";
			SqlAccessor sql =null;
			ArrayList param = null;
			SqlDataReader reader=null;

			try
			{
				this.messageNumber = 0;

				// Use the designated database
				stage="Creating instances of objects";
				sql = new SqlAccessor(this.ConnectionStringKey);
				param = new ArrayList();

				// The load method will only attempt to query the database
				// if the OrderDetailPaymentDetailHistoryId has been set.
				if(IsValidOrderDetailPaymentDetailHistoryId())
				{
					stage="Adding parameters";
					param.Add(new SqlAccessor.Parameter("@OrderDetailPaymentDetailHistoryID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.orderDetailPaymentDetailHistoryId, 4));

					stage="Retrieving data";
					reader = sql.RunSPReturnDataReader(SP_GETBYIDNAME, ref param);

					// Read the data
					if(reader.Read())
					{
						// Only the first row is read; any further rows are ignored.
						SetValues(reader);
					}
					else
					{
						// A missing record is not an exception: the caller has to check for
						// messageNumber 1000. The other fields keep their previous values, and the
						// requested id stays set, so Loaded is true even though nothing was found.
						this.messageNumber = 1000;
						this.messageText = "The OrderDetailPaymentDetailHistory record: " + this.orderDetailPaymentDetailHistoryId.ToString() + " could not be found.";
						this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory.Load.OrderDetailNotFound";
						this.messageParams.Add("#m#OrderDetailPaymentDetailHistoryId#m#", this.orderDetailPaymentDetailHistoryId);
					}
				}
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
			finally
			{
				// Null the objects
				sql = null;
				param = null;
				// Closing the reader here releases it whether the read succeeded, found nothing or
				// threw.
				if(reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// Method used to initialize this object's PK and retrieve an object based on its id.
		/// </summary>
		/// <param name="orderDetailPaymentDetailHistoryId"></param>
		public virtual void Load(int orderDetailPaymentDetailHistoryId)
		{	
			// Load() resets the message fields on entry, so the values set here are replaced
			// before the caller sees them.
			this.messageText = "Succeeded";
			this.messageNumber = 0;
			this.messageCode = "Business.Commerce.OrderDetail.Load.Successful";
			string stage = "";

			try
			{
				// The id is stored before loading and stays set whether or not the record is
				// found.
				this.orderDetailPaymentDetailHistoryId = orderDetailPaymentDetailHistoryId;

				stage="Retrieving data";
				Load();
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method used to set the related ids and save this objects properties to the database.
		/// </summary>
		public virtual void Save(int paymentRequestId, int orderDetailHistoryId, int feeId)
		{
			string stage="";

			try
			{
				stage="Initializing ids to save OrderDetailPaymentDetailHistory";
				// The related ids are assigned before validation, so they remain on the object
				// even when Save rejects them.
				this.feeId = feeId;
				this.orderDetailHistoryId = orderDetailHistoryId;
				this.paymentRequestId = paymentRequestId;
				Save();
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}


		/// <summary>
		/// Method used to save this objects properties to the database. If the object has not been loaded previously,
		/// SaveNew is called and a new record is created, otherwise SaveExisting is called and a current record is updated.
		/// </summary>
		public virtual void Save()
		{
			// Validation failure does not throw: SaveNew returns with messageNumber 100 and the
			// reason in messageText, so callers must check messageNumber after Save.
			this.messageText = "Succeeded";
			this.messageNumber = 0;
			this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory.Save.Successful";
			this.messageParams.Clear();

			string stage="";

			try
			{
				// After a successful insert the id is set and Loaded becomes true, so calling Save
				// a second time on the same instance takes the update path, which throws
				// NotSupportedException wrapped in a VaultException.
				if(Loaded)
				{
					stage="Saving existing OrderDetailPaymentDetailHistory";
					SaveExisting();
				}
				else
				{
					stage="Saving new OrderDetailPaymentDetailHistory";
					SaveNew();
				}
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{	
				// We have encountered an exception caused by external code, so encapsulate it.
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Same routing as Save(), but the insert joins the caller's connection and transaction;
		/// nothing in this class commits, rolls back or closes them, so the caller owns that.
		/// </summary>
		public virtual void Save(ref SqlConnection conn , ref SqlTransaction trans)
		{
			this.messageText = "Succeeded";
			this.messageNumber = 0;
			this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory.Save.Successful";
			this.messageParams.Clear();

			string stage="";

			try
			{
				if(Loaded)
				{
					stage="Saving existing OrderDetailPaymentDetailHistory in a transaction";
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					stage="Saving new OrderDetailPaymentDetailHistory in a transaction";
					SaveNew(ref conn, ref trans);
				}
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{	
				// We have encountered an exception caused by external code, so encapsulate it.
				throw new VaultException(err, "", stage);
			}
		}

		#endregion

		#region "Protected Methods"

		/// <summary>
		/// Method to build the parameter list for SaveNew
		/// </summary>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string stage = "";
			try
			{
				stage="Building parameters for insert";
				// An insert sends only the shared parameters; the new id comes back from the
				// stored procedure instead.
				BuildSaveParameters(ref parameters);
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method to build the parameter list for SaveExisting
		/// </summary>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string stage = "";
			try
			{
				stage="Building parameters for update";
				parameters.Add(new SqlAccessor.Parameter("@OrderDetailPaymentDetailHistoryId", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.orderDetailPaymentDetailHistoryId, 4));
				BuildSaveParameters(ref parameters);
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method to build the common parameter list for the SaveExisting and SaveNew methods
		/// </summary>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string stage = "";
			try
			{
				stage="Building parameters for save";
				// Only these six values are written. FeeCode, FeeTypeCode, PaymentMethodTypeId and
				// CurrencyTypeId are never sent; payment method and currency go by code, and those
				// four fields are filled only by SetValues.
				parameters.Add(new SqlAccessor.Parameter("@OrderDetailHistoryID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.orderDetailHistoryId, 4));
				parameters.Add(new SqlAccessor.Parameter("@FeeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.feeId, 4));
				parameters.Add(new SqlAccessor.Parameter("@Amount", SqlAccessor.DataTypes.Money, SqlAccessor.ParamDirections.Input, this.amount, 8));
				// The size 24 matches the limit checked in IsValidPaymentMethodTypeCode and
				// IsValidCurrencyTypeCode, so a value that passed validation fits this parameter.
				parameters.Add(new SqlAccessor.Parameter("@PaymentMethodTypeCode", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, this.paymentMethodTypeCode, 24));
				parameters.Add(new SqlAccessor.Parameter("@CurrencyTypeCode", SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, this.currencyTypeCode, 24));
				parameters.Add(new SqlAccessor.Parameter("@PaymentRequestId", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.paymentRequestId, 4));
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method to validate the object's properties. This determines whether it is safe to perform a save operation
		/// </summary>
		/// <returns>Whether the object is valid to save</returns>
		protected virtual bool IsValidForSave()
		{
			string stage = "Checking is valid for save";
			try
			{
				// The checks short-circuit in this order, so only the first failing check reports
				// its message; with FeeId 0 and an empty currency code, only the FeeId message is
				// set. Amount is not checked, so 0 or a negative amount passes.
				return (IsValidOrderDetailHistoryId() && IsValidFeeId() && IsValidPaymentMethodTypeCode() && IsValidCurrencyTypeCode()&& IsValidPaymentRequestId());
			}
			catch(Exception err)
			{
				throw new VaultException(err, "", stage);
			}
		}


		/// <summary>
		/// Method to check whether it is valid to perform a save operation as a NEW action
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidForSaveNew()
		{
			try
			{
				return IsValidForSave();
			}
			catch(Exception err)
			{
				throw err;
			}
		}

		/// <summary>
		/// Method to check whether it is valid to perform a save operation as an UPDATE action
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidForSaveExisting()
		{
			try
			{
				return IsValidForSave();
			}
			catch(Exception err)
			{
				throw err;
			}
		}

		/// <summary>
		/// Method to evaluate whether the Paymentmethodtype is valid. This will check that the length is valid
		/// and that it is not empty.
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidPaymentMethodTypeCode()
		{
			string stage = "";
			try
			{
				// Check PaymentMethodType
				stage="Validating PaymentMethod Type Code";
				// Validation also normalises the field: null becomes empty and surrounding spaces
				// are removed, so the trimmed value is the one saved later. For example " X1 " is
				// stored as "X1", and a value of only spaces counts as empty.
				if(this.paymentMethodTypeCode == null)
				{
					this.paymentMethodTypeCode="";
				}
				this.paymentMethodTypeCode = this.paymentMethodTypeCode.Trim();

				if(this.paymentMethodTypeCode.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "PaymentMethod Type Code must have a value.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidPaymentMethodTypeCode.PaymentMethodTypeCodeNotSpecified";
					return false;
				}

				// Length is checked after trimming, so a 25-character code fails while a
				// 24-character code padded with spaces passes.
				if(!SqlAccessor.IsValidVarChar(this.paymentMethodTypeCode, 24))
				{
					this.messageNumber = 100;
					this.messageText = "PaymentMethod Type Code too long.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidPaymentMethodTypeCode.PaymentMethodTypeCodeTooLong";
					return false;
				}

				return true;
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method to evaluate whether the Currencytype is valid. This will check that the length is valid
		/// and that it is not empty.
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidCurrencyTypeCode()
		{
			string stage = "";
			try
			{
				stage="Validating Currency Type Code";
				// Same normalisation and limits as the payment method code: null becomes empty,
				// the value is trimmed, then it must be 1 to 24 characters.
				if(this.currencyTypeCode == null)
				{
					this.currencyTypeCode="";
				}
				this.currencyTypeCode = this.currencyTypeCode.Trim();

				if(this.currencyTypeCode.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Currency Type Code must have a value.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidCurrencyTypeCode.CurrencyTypeCodeNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.currencyTypeCode, 24))
				{
					this.messageNumber = 100;
					this.messageText = "Currency Type Code too long.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidCurrencyTypeCode.CurrencyTypeCodeTooLong";
					return false;
				}

				return true;
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method to evaluate whether the FeeCode is valid. This will check that the length is valid,
		/// that it is not empty.
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidFeeCode()
		{
			string stage = "";
			try
			{
				stage="Validating Fee Code";
				if(this.feeCode == null)
				{
					this.feeCode="";
				}
				this.feeCode = this.feeCode.Trim();

				if(this.feeCode.Length == 0)
				{
					this.messageNumber = 100;
					this.messageText = "Fee Code must have a value.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidfeeCode.FeeCodeNotSpecified";
					return false;
				}

				if(!SqlAccessor.IsValidVarChar(this.feeCode, 24))
				{
					this.messageNumber = 100;
					this.messageText = "Fee Code too long.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidFeeCode.FeeCodeTooLong";
					return false;
				}

				return true;
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method to evaluate whether the OrderDetailHistoryId has been set.
		/// </summary>
		/// <returns>Whether the object contains a non-zero OrderDetailHistoryId</returns>
		protected virtual bool IsValidOrderDetailHistoryId()
		{
			string stage = "Checking is valid OrderDetailHistory id";
			try
			{
				stage="Checking OrderDetailHistoryId";
				// Only 0 counts as unset; a negative id passes.
				if(this.orderDetailHistoryId.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "OrderDetailHistory Id must have a value.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidOrderDetailHistoryId.OrderDetailHistoryIdNotSpecified";
					return false;
				}
				return true;	
			}
			catch(Exception err)
			{
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method to evaluate whether the FeeId has been set.
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidFeeId()
		{
			string stage = "";
			try
			{
				// Check Fee
				stage="Checking is valid Feeid in OrderDetailPaymentDetailHistory";
				// Only 0 is rejected; any other value, negative included, passes.
				if(this.feeId.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "Fee Id must have a value.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidfeeId.FeeIdNotSpecified";
					return false;
				}

				return true;
			}
			catch(Exception err)
			{
				throw new VaultException(err, "", stage);
			}
		}

		
		/// <summary>
		/// Method to validate PaymentRequest Id
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidPaymentRequestId()
		{
			string stage = "";
			try
			{
				stage="Checking is valid PaymentRequestid in OrderDetailPaymentDetailHistory";
				if(this.paymentRequestId.Equals(0))
				{
					this.messageNumber = 100;
					this.messageText = "PaymentRequest Id must have a value.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory." + "IsValidfeeId.PaymentRequestIdNotSpecified";
					return false;
				}

				return true;
			}
			catch(Exception err)
			{
				throw new VaultException(err, "", stage);
			}
		}


		/// <summary>
		/// Method to evaluate whether the OrderDetailPaymentDetailHistoryId is valid.
		/// </summary>
		/// <returns></returns>
		protected virtual bool IsValidOrderDetailPaymentDetailHistoryId()
		{
			string stage = "Checking is valid OrderDetailPaymentDetailHistoryId id";
			try
			{
				stage="Checking OrderDetailPaymentDetailHistoryId";
				// Only 0 is rejected here, while Loaded requires a positive id: with an id of -1
				// the object is not Loaded, but Load still queries the database with it.
				if(this.orderDetailPaymentDetailHistoryId.Equals(0))
				{
					return false;
				}
				return true;	
			}
			catch(Exception err)
			{
				throw new VaultException(err, "", stage);
			}
		}

		/// <summary>
		/// Method used to save this objects properties to the database as a new record.
		/// </summary>
		/// <remarks>
		/// If validation fails the messageText property will be populated with the type of failure that occurred
		/// </remarks>
		protected virtual void SaveNew()
		{
			string stage="";
			SqlAccessor sql = null;
			ArrayList parameters = null;
			
			try
			{
				// If validation fails the method returns without touching the database or the id,
				// leaving the reason in the message fields set by the failing check.
				sql = new SqlAccessor(this.ConnectionStringKey);
				
				// Perform business rule validation
				if(IsValidForSaveNew())
				{
					// Initialise local variables
					stage="Creating instances of objects";
					parameters = new ArrayList();

					// Build SQL command
					BuildSaveNewParameters(ref parameters);

					// Execute Stored Procedure
					stage="Creating Order Detail Record";
					// The number returned for the output parameter becomes this object's id, which
					// makes Loaded true from here on.
					this.orderDetailPaymentDetailHistoryId = sql.RunSPReturnNumber(SP_SAVENEWNAME, "@OrderDetailPaymentDetailHistoryID", ref parameters);		

					// Update success status
					this.messageNumber = 0;
					this.messageText = "OrderDetailPaymentDetailHistory " + this.orderDetailPaymentDetailHistoryId.ToString() + " was inserted successfully.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory.SaveNew.OrderDetailPaymentDetailHistoryInsertSuccessful";
					// When reached through Save, messageParams was cleared first, so this is its
					// only entry after a successful insert.
					this.messageParams.Add("#m#OrderDetailPaymentDetailHistoryId#m#", this.orderDetailPaymentDetailHistoryId);
				}
				
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
			finally
			{
				// Null the objects
				parameters = null;
				sql = null;
			}
		}

		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string stage="";
			SqlAccessor sql = null;
			ArrayList parameters = null;
			
			try
			{
				// The accessor is still built from ConnectionStringKey, but the insert below runs
				// on the caller's conn and trans.
				sql = new SqlAccessor(this.ConnectionStringKey);
				
				// Perform business rule validation
				if(IsValidForSaveNew())
				{
					// Initialise local variables
					stage="Creating instances of objects";
					parameters = new ArrayList();

					// Build SQL command
					BuildSaveNewParameters(ref parameters);

					// Execute Stored Procedure
					stage="Creating OrderDetailPaymentDetailHistory Record within a transaction";
					// The id is set as soon as the procedure returns; if the caller later rolls
					// back the transaction, this object keeps an id with no row behind it and
					// Loaded stays true.
					this.orderDetailPaymentDetailHistoryId = sql.RunSPReturnNumber(SP_SAVENEWNAME, "@OrderDetailPaymentDetailHistoryID", ref parameters, ref conn, ref trans);		

					// Update success status
					this.messageNumber = 0;
					this.messageText = "OrderDetailPaymentDetailHistory " + this.orderDetailPaymentDetailHistoryId.ToString() + " was inserted successfully.";
					this.messageCode = "Business.Commerce.OrderDetailPaymentDetailHistory.SaveNew.OrderDetailPaymentDetailHistoryInsertSuccessful";
					this.messageParams.Add("#m#OrderDetailPaymentDetailHistoryId#m#", this.orderDetailPaymentDetailHistoryId);
				}
				
			}
			catch(VaultException e)
			{
				// If we have already encapsulated this exception then rethrow it as is
				e.Handle(e);
				throw e;
			}
			catch(Exception err)
			{
				// We have encountered an exception caused by external code, so encapsulate it and add context information
				throw new VaultException(err, "", stage);
			}
			finally
			{
				// Null the objects
				parameters = null;
				sql = null;
			}
		}

		/// <summary>
		/// Updating an existing record is not supported by this class.
		/// </summary>
		protected virtual void SaveExisting()
		{
			// Save reaches this whenever Loaded is true; the exception is caught there and wrapped
			// in a VaultException.
			throw new NotSupportedException();
		}


		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			// The transactional Save reaches this whenever Loaded is true, and wraps the exception
			// the same way; the caller's transaction is left for the caller to roll back.
			throw new NotSupportedException();
		}

		#endregion

	}
}
