using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// The order header: the account and customer that ordered, when and through which source, the
	/// ship-to address and the credit card, with the order details (one line per reward). An order
	/// placed from a shopping cart takes the cart's items, shipping fields and credit card; Save
	/// writes the header and its details in one transaction.
	/// </summary>
	public class Order : VaultObjectBase, iVaultDataObject
	{
		#region Database Constants
		private const string ORDERIDFIELD = "OrderID";
		private const string ORDERDATEFIELD = "OrderDt";
		private const string ACCOUNTIDFIELD = "AccountID";
		private const string CUSTOMERIDFIELD = "CustomerID";
		private const string SOURCECODEFIELD = "SourceCd";
		private const string LOGONUSERFIELD = "LogonUser";
		private const string FIRSTNAMEFIELD = "FirstName";
		private const string LASTNAMEFIELD = "LastName";
		private const string ADDRESS1FIELD = "Address1";
		private const string ADDRESS2FIELD = "Address2";
		private const string CITYFIELD = "City";
		private const string STATEPROVFIELD = "StateProv";
		private const string POSTALCODEFIELD = "PostalCode";
		private const string COUNTRYCODEFIELD = "CountryCode";
		private const string PRIMARYPHONEFIELD = "PrimaryPhone";
		private const string EMAILADDRESSFIELD = "EmailAddress";
		private const string PAYMENTTYPEFIELD = "PaymentType";
		private const string NAMEONCARDFIELD = "NameOnCard";
		private const string CARDNUMBERDISPLAYFIELD = "CardNumberDisplay";
		private const string AUTHORIZATIONCODEFIELD = "AuthorizationCode";
		private const string PAYMENTRESPONSEIDFIELD = "PaymentResponseID";
		private const string AUTHORIZATIONSUCCESSFIELD = "AuthorizationSuccessFl";

		/// <summary>
		/// The account history type that the order's lines record their redemption under.
		/// </summary>
		protected const string REDEMPTIONHISTORYTYPECODE = "Redemption";
		#endregion

		#region Dynamic Constants
		protected virtual string SP_GETBYIDNAME
		{
			get { return "GetOrder"; }
		}
		protected virtual string SP_SAVENEWNAME
		{
			get { return "SaveNewOrder"; }
		}
		protected virtual string SP_SAVEEXISTINGNAME
		{
			get { return "SaveExistingOrder"; }
		}
		protected virtual string SP_SAVENEWORDERACCOUNTHISTORYNAME
		{
			get { return "SaveNewOrderAccountHistory"; }
		}
		#endregion

		/// <summary>
		/// The objects that Load and Save can take along with the header.
		/// </summary>
		public class AssociatedObjects
		{
			/// <summary>
			/// The order details.
			/// </summary>
			public const uint OrderDetails = 1;
		}

		#region Protected Fields
		protected int orderId = 0;
		protected DateTime orderDate = DateTime.MinValue;
		protected int accountId = 0;
		protected int customerId = 0;
		/// <summary>
		/// "C" is the default source code, as on the order details.
		/// </summary>
		protected string sourceCode = "C";
		protected string logonUser = "";
		protected Membership.Address shipAddress = null;
		protected PaymentCreditCard creditCard = null;
		protected OrderDetails details = null;
		/// <summary>
		/// The cart the order was made from, if any; Save checks that it is still valid for saving.
		/// </summary>
		protected ShoppingCart cart = null;
		#endregion

		#region Constructors
		public Order() : base()
		{
			this.details = Factory.CurrentFactory.CreateOrderDetails();
			this.shipAddress = Membership.Factory.CurrentFactory.CreateAddress();
		}

		/// <summary>
		/// An order to be loaded: Load reads the order with this id.
		/// </summary>
		public Order(int orderId) : this()
		{
			this.orderId = orderId;
		}

		/// <summary>
		/// A new order of the cart's customer, shipped to the cart's shipping fields, paid with the
		/// cart's credit card, with one order detail per cart item. The caller sets the AccountId.
		/// </summary>
		public Order(ShoppingCart cart) : this()
		{
			this.cart = cart;
			this.customerId = cart.CustomerId;
			this.creditCard = cart.CreditCard;
			this.shipAddress = Membership.Factory.CurrentFactory.CreateAddress(cart.ShippingFirstName,
				cart.ShippingLastName, "", cart.ShippingAddress1, cart.ShippingAddress2, cart.ShippingCity,
				cart.ShippingStateProv, cart.ShippingPostalCode, cart.ShippingCountryCode,
				cart.ShippingTelephone, cart.ShippingEmailAddress);
			this.shipAddress.CustomerId = cart.CustomerId;
			foreach (ShoppingCartItem item in cart)
			{
				this.details.Add(this.CreateDetail(item));
			}
		}
		#endregion

		#region Properties
		public virtual int OrderId
		{
			get { return orderId; }
		}
		public virtual DateTime OrderDate
		{
			get { return orderDate; }
			set { orderDate = value; }
		}
		public virtual int AccountId
		{
			get { return accountId; }
			set { accountId = value; }
		}
		public virtual int CustomerId
		{
			get { return customerId; }
		}
		public virtual string SourceCode
		{
			get { return sourceCode; }
			set { sourceCode = value; }
		}
		public virtual string LogonUser
		{
			get { return logonUser; }
			set { logonUser = value; }
		}
		/// <summary>
		/// The last name the order is shipped to.
		/// </summary>
		public virtual string LastName
		{
			get { return shipAddress.LastName; }
		}
		public virtual Membership.Address ShipAddress
		{
			get { return shipAddress; }
			set { shipAddress = value; }
		}
		/// <summary>
		/// The card the order is paid with, or null. Only its masked number is stored, so a card read
		/// back holds the number as FormatCreditCardNumberForDisplay gave it.
		/// </summary>
		public virtual PaymentCreditCard CreditCard
		{
			get { return creditCard; }
			set { creditCard = value; }
		}
		public virtual OrderDetails Details
		{
			get { return details; }
		}
		/// <summary>
		/// An id above zero marks the order as stored; Save then updates it.
		/// </summary>
		public virtual bool Loaded
		{
			get { return orderId > 0; }
		}
		#endregion

		#region Load
		/// <summary>
		/// Loads the order header with the preset order id.
		/// </summary>
		public virtual void Load()
		{
			messageText = "";
			messageNumber = 0;
			messageCode = "Business.Commerce.Order.Load.Successful";
			messageParams.Clear();

			string theProcess = "";
			SqlAccessor mySqlAccessor = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;
			try
			{
				theProcess = "Checking the order id";
				if (!this.IsValidOrderId())
				{
					return;
				}
				theProcess = "Adding parameters";
				mySqlAccessor = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				parameters.Add(new SqlAccessor.Parameter("@OrderID", SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, this.orderId, 4));

				theProcess = "Retrieving data";
				reader = mySqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				if (reader.Read())
				{
					SetValues(reader);
				}
				else
				{
					messageNumber = 1000;
					messageText = "The order record: " + orderId.ToString() + " could not be found.";
					messageCode = "Business.Commerce.Order.Load.OrderNotFound";
					messageParams.Add("#m#OrderId#m#", orderId);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle();
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		public virtual void Load(int orderId)
		{
			this.orderId = orderId;
			Load();
		}

		/// <summary>
		/// Loads the order header and the associated objects named (AssociatedObjects values OR-ed).
		/// </summary>
		public virtual void Load(int orderId, uint associatedObjects)
		{
			string theProcess = "";
			try
			{
				theProcess = "Loading order " + orderId.ToString();
				Load(orderId);
				if (messageNumber != 0)
				{
					return;
				}
				if ((associatedObjects & AssociatedObjects.OrderDetails) != 0)
				{
					theProcess = "Loading the details of order " + orderId.ToString();
					LoadDetails();
				}
			}
			catch (VaultException ex)
			{
				ex.Handle();
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
		}

		/// <summary>
		/// Loads the order's details. An order whose details are not found keeps an empty list.
		/// </summary>
		protected virtual void LoadDetails()
		{
			details.Filter.Clear();
			details.Filter.Add(OrderDetails.FilterOptions.OrderId, orderId);
			details.Load();
			if (details.MessageNumber != 0 && details.MessageNumber != VaultCollectionBase.Messages.DataNotFound)
			{
				messageNumber = 1000;
				messageText = details.MessageText;
				messageCode = details.MessageCode;
				messageParams = details.MessageParams;
			}
		}

		/// <summary>
		/// Takes into this order's details those of the given details that belong to it.
		/// </summary>
		public virtual void FillAssociations(ref OrderDetails orderDetails)
		{
			string theProcess = "";
			try
			{
				theProcess = "Filling the details of order " + orderId.ToString();
				details.Clear();
				foreach (OrderDetail detail in orderDetails)
				{
					if (detail.OrderId == this.orderId)
					{
						details.Add(detail);
					}
				}
			}
			catch (VaultException ex)
			{
				ex.Handle();
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
		}

		public virtual void SetValues(SqlDataReader reader)
		{
			string theProcess = "";
			try
			{
				theProcess = "Getting the order header from the reader";
				this.orderId = SqlAccessor.GetIntValue(reader, ORDERIDFIELD);
				this.orderDate = SqlAccessor.GetDateTimeValue(reader, ORDERDATEFIELD);
				this.accountId = SqlAccessor.GetIntValue(reader, ACCOUNTIDFIELD);
				this.customerId = SqlAccessor.GetIntValue(reader, CUSTOMERIDFIELD);
				this.sourceCode = SqlAccessor.GetStringValue(reader, SOURCECODEFIELD);
				this.logonUser = SqlAccessor.GetStringValue(reader, LOGONUSERFIELD);

				theProcess = "Getting the ship-to address from the reader";
				this.shipAddress = Membership.Factory.CurrentFactory.CreateAddress(
					SqlAccessor.GetStringValue(reader, FIRSTNAMEFIELD), SqlAccessor.GetStringValue(reader, LASTNAMEFIELD), "",
					SqlAccessor.GetStringValue(reader, ADDRESS1FIELD), SqlAccessor.GetStringValue(reader, ADDRESS2FIELD),
					SqlAccessor.GetStringValue(reader, CITYFIELD), SqlAccessor.GetStringValue(reader, STATEPROVFIELD),
					SqlAccessor.GetStringValue(reader, POSTALCODEFIELD), SqlAccessor.GetStringValue(reader, COUNTRYCODEFIELD),
					SqlAccessor.GetStringValue(reader, PRIMARYPHONEFIELD), SqlAccessor.GetStringValue(reader, EMAILADDRESSFIELD));
				this.shipAddress.CustomerId = this.customerId;

				theProcess = "Getting the credit card from the reader";
				this.creditCard = null;
				string cardNumber = SqlAccessor.GetStringValue(reader, CARDNUMBERDISPLAYFIELD);
				if (cardNumber.Length > 0)
				{
					this.creditCard = Factory.CurrentFactory.CreatePaymentCreditCard();
					this.creditCard.CardNumber = cardNumber;
					this.creditCard.PaymentType = SqlAccessor.GetStringValue(reader, PAYMENTTYPEFIELD);
					this.creditCard.NameOnCard = SqlAccessor.GetStringValue(reader, NAMEONCARDFIELD);
					this.creditCard.AuthorizationCode = SqlAccessor.GetStringValue(reader, AUTHORIZATIONCODEFIELD);
					this.creditCard.PaymentResponseID = SqlAccessor.GetIntValue(reader, PAYMENTRESPONSEIDFIELD);
					this.creditCard.IsAuthorizationSuccess = SqlAccessor.GetBoolValue(reader, AUTHORIZATIONSUCCESSFIELD);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle();
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
		}
		#endregion

		#region Save
		/// <summary>
		/// Saves the order header and its details in a transaction of its own, committed only when
		/// everything saved.
		/// </summary>
		public virtual void Save()
		{
			string theProcess = "";
			SqlAccessor mySqlAccessor = new SqlAccessor(ConnectionStringKey);
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool goodTransaction = false;
			try
			{
				theProcess = "Saving the order and its details";
				this.Save(ref conn, ref trans, AssociatedObjects.OrderDetails);
				goodTransaction = (messageNumber == 0);
			}
			catch (VaultException ex)
			{
				ex.Handle();
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
			finally
			{
				if (trans != null)
				{
					mySqlAccessor.FinalizeTransaction(ref trans, goodTransaction);
				}
				if (conn != null)
				{
					mySqlAccessor.FinalizeConnection(ref conn);
				}
			}
		}

		/// <summary>
		/// Saves the order header, and the associated objects named, in the caller's transaction; the
		/// caller commits or rolls back by MessageNumber.
		/// </summary>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans, uint associatedObjects)
		{
			messageText = "Succeeded";
			messageNumber = 0;
			messageCode = "Business.Commerce.Order.Save.Successful";
			messageParams.Clear();

			string theProcess = "";
			try
			{
				theProcess = "Validating the order";
				if (!this.IsValidForSave())
				{
					return;
				}
				if (this.Loaded)
				{
					theProcess = "Saving existing order";
					SaveExisting(ref conn, ref trans);
				}
				else
				{
					theProcess = "Saving new order";
					SaveNew(ref conn, ref trans);
				}
				if ((associatedObjects & AssociatedObjects.OrderDetails) != 0)
				{
					theProcess = "Saving the details of order " + orderId.ToString();
					SaveDetails(ref conn, ref trans);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle();
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
		}

		/// <summary>
		/// Links an account history record to this order, in the caller's transaction.
		/// </summary>
		public virtual void SaveNewOrderAccountHistory(int accountHistoryId, ref SqlConnection conn, ref SqlTransaction trans)
		{
			messageText = "";
			messageNumber = 0;
			messageCode = "";
			messageParams.Clear();

			string theProcess = "";
			try
			{
				theProcess = "Adding parameters";
				ArrayList parameters = new ArrayList();
				parameters.Add(new SqlAccessor.Parameter("@OrderID", SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, this.orderId, 4));
				parameters.Add(new SqlAccessor.Parameter("@AccountHistoryID", SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, accountHistoryId, 4));

				theProcess = "Linking account history " + accountHistoryId.ToString() + " to order " + orderId.ToString();
				new SqlAccessor(ConnectionStringKey).RunSP(SP_SAVENEWORDERACCOUNTHISTORYNAME, ref parameters, ref conn, ref trans);
				messageText = "Account history " + accountHistoryId.ToString() + " was linked to order " + orderId.ToString() + ".";
				messageCode = "Business.Commerce.Order.SaveNewOrderAccountHistory.OrderAccountHistoryInsertSuccessful";
			}
			catch (VaultException ex)
			{
				ex.Handle();
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
		}

		/// <summary>
		/// A copy of the order header with no order id, so that it saves as a new order, holding
		/// copies of the details (also with no ids). Used for reissue processing.
		/// </summary>
		public virtual Order Clone()
		{
			string theProcess = "";
			try
			{
				theProcess = "Cloning Order";
				Order clone = (Order)this.MemberwiseClone();
				clone.orderId = 0;
				clone.messageParams = new Hashtable();
				clone.details = Factory.CurrentFactory.CreateOrderDetails();
				foreach (OrderDetail detail in this.details)
				{
					clone.details.Add(detail.Clone());
				}
				return clone;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", theProcess, true, false);
			}
		}

		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			ArrayList parameters = new ArrayList();
			BuildSaveParameters(ref parameters);
			orderId = new SqlAccessor(ConnectionStringKey).RunSPReturnNumber(SP_SAVENEWNAME, "@OrderID",
				ref parameters, ref conn, ref trans);
			messageText = "Order " + orderId.ToString() + " was inserted successfully.";
			messageCode = "Business.Commerce.Order.SaveNew.OrderInsertSuccessful";
			messageParams.Add("#m#OrderId#m#", orderId);
		}

		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			ArrayList parameters = new ArrayList();
			parameters.Add(new SqlAccessor.Parameter("@OrderID", SqlAccessor.DataTypes.Int,
				SqlAccessor.ParamDirections.Input, orderId, 4));
			BuildSaveParameters(ref parameters);
			new SqlAccessor(ConnectionStringKey).RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);
			messageText = "Order " + orderId.ToString() + " was updated successfully.";
			messageCode = "Business.Commerce.Order.SaveExisting.OrderUpdateSuccessful";
			messageParams.Add("#m#OrderId#m#", orderId);
		}

		/// <summary>
		/// Saves each detail under this order; the first detail that does not save stops the save
		/// with its message.
		/// </summary>
		protected virtual void SaveDetails(ref SqlConnection conn, ref SqlTransaction trans)
		{
			foreach (OrderDetail detail in details)
			{
				detail.OrderId = this.orderId;
				if (detail.AccountId == 0)
				{
					detail.AccountId = this.accountId;
				}
				if (string.IsNullOrEmpty(detail.LogonUser))
				{
					detail.LogonUser = this.logonUser;
				}
				detail.Save(ref conn, ref trans);
				// A detail that fails the order id or reward inventory check is not saved and sets
				// no message, so its id is checked as well.
				if (detail.MessageNumber != 0 || !detail.Loaded)
				{
					messageNumber = 1000;
					messageText = "An order detail of order " + orderId.ToString() + " could not be saved. " + detail.MessageText;
					messageCode = "Business.Commerce.Order.SaveDetails.SaveOrderDetailFailed";
					messageParams = new Hashtable(detail.MessageParams);
					messageParams["#mc#OrderDetailMessage#mc#"] = detail.MessageCode;
					return;
				}
			}
		}

		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			if (orderDate == DateTime.MinValue)
			{
				orderDate = DateTime.Now;
			}
			parameters.Add(new SqlAccessor.Parameter("@OrderDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, orderDate, 8));
			parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountId, 4));
			parameters.Add(new SqlAccessor.Parameter("@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
				customerId == 0 ? (object)DBNull.Value : customerId, 4));
			parameters.Add(new SqlAccessor.Parameter("@SourceCd", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, sourceCode, 1));
			parameters.Add(new SqlAccessor.Parameter("@LogonUser", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, logonUser, 256));

			parameters.Add(new SqlAccessor.Parameter("@FirstName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.FirstName, 30));
			parameters.Add(new SqlAccessor.Parameter("@LastName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.LastName, 50));
			parameters.Add(new SqlAccessor.Parameter("@Address1", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.Address1, 40));
			parameters.Add(new SqlAccessor.Parameter("@Address2", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.Address2, 40));
			parameters.Add(new SqlAccessor.Parameter("@City", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.City, 40));
			parameters.Add(new SqlAccessor.Parameter("@StateProv", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.StateProv, 30));
			parameters.Add(new SqlAccessor.Parameter("@PostalCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.PostalCode, 10));
			parameters.Add(new SqlAccessor.Parameter("@CountryCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.CountryCode, 3));
			parameters.Add(new SqlAccessor.Parameter("@PrimaryPhone", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.PrimaryPhone, 17));
			parameters.Add(new SqlAccessor.Parameter("@EmailAddress", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shipAddress.EmailAddress, 100));

			// Only the masked card number is stored. A card read back from an order holds the masked
			// number already ("XXXX-..."), which is kept as it is.
			PaymentCreditCard card = (creditCard != null && creditCard.Loaded) ? creditCard : null;
			string cardNumberDisplay = card == null ? null
				: card.CardNumber.StartsWith("XXXX") ? card.CardNumber : card.FormatCreditCardNumberForDisplay();
			parameters.Add(new SqlAccessor.Parameter("@PaymentType", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, card == null ? null : card.PaymentType, 24));
			parameters.Add(new SqlAccessor.Parameter("@NameOnCard", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, card == null ? null : card.NameOnCard, 50));
			parameters.Add(new SqlAccessor.Parameter("@CardNumberDisplay", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, cardNumberDisplay, 24));
			parameters.Add(new SqlAccessor.Parameter("@AuthorizationCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, card == null ? null : card.AuthorizationCode, 24));
			parameters.Add(new SqlAccessor.Parameter("@PaymentResponseID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input,
				card == null || card.PaymentResponseID == 0 ? (object)DBNull.Value : card.PaymentResponseID, 4));
			parameters.Add(new SqlAccessor.Parameter("@AuthorizationSuccessFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, card != null && card.IsAuthorizationSuccess, 1));
		}
		#endregion

		#region Validation
		protected virtual bool IsValidOrderId()
		{
			if (orderId == 0)
			{
				messageNumber = 100;
				messageText = "Please assign the OrderId property.";
				messageCode = "Business.Commerce.Order.IsValidOrderId.OrderIdNotSpecified";
				return false;
			}
			return true;
		}

		/// <summary>
		/// The checks short-circuit in this order, so only the first failure's message is set.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			return IsValidAccountId() && IsValidDetails() && IsValidCart();
		}

		protected virtual bool IsValidAccountId()
		{
			if (accountId == 0)
			{
				messageNumber = 100;
				messageText = "The Account ID is required";
				messageCode = "Business.Commerce.Order.IsValidAccountId.AccountIdNotSpecified";
				return false;
			}
			return true;
		}

		protected virtual bool IsValidDetails()
		{
			if (details.Count == 0)
			{
				messageNumber = 100;
				messageText = "The order has no order details.";
				messageCode = "Business.Commerce.Order.IsValidDetails.OrderDetailsNotSpecified";
				return false;
			}
			return true;
		}

		/// <summary>
		/// An order made from a cart saves only while the cart is valid for saving as a pending
		/// order; the cart's message is reported otherwise.
		/// </summary>
		protected virtual bool IsValidCart()
		{
			if (cart != null && !cart.IsValidForSave())
			{
				messageNumber = cart.MessageNumber;
				messageText = cart.MessageText;
				messageCode = cart.MessageCode;
				messageParams = cart.MessageParams;
				return false;
			}
			return true;
		}
		#endregion

		/// <summary>
		/// The order detail for a cart item: its quantity and reward (the reward's first inventory),
		/// the reward's unit points and fulfilment channel, the status the reward's type gives new
		/// orders (Pending when it names none), the rush or standard shipping method, and the item's
		/// rush and additional fees with their point types.
		/// </summary>
		protected virtual OrderDetail CreateDetail(ShoppingCartItem item)
		{
			Catalog.Reward reward = item.Reward;
			Catalog.RewardType rewardType = Catalog.Factory.CurrentFactory.CreateRewardType();
			rewardType.Load(reward.RewardTypeId);
			string orderStatusCode = (rewardType.OrderStatusCode == null || rewardType.OrderStatusCode.Length == 0)
				? OrderStatusCodes.Pending.ToString() : rewardType.OrderStatusCode;
			int rewardInventoryId = reward.Inventory.Count > 0 ? reward.Inventory[0].RewardInventoryId : 0;

			OrderDetail detail = Factory.CurrentFactory.CreateOrderDetail(item.Quantity, reward.Points, rewardInventoryId,
				orderStatusCode, this.accountId, item.RushShipFlag ? reward.RushShippingMethodCode : reward.ShippingMethodCode);
			detail.RewardId = reward.RewardId;
			detail.FulfillmentCode = reward.FulfillmentChannelCode;
			detail.RushShipFlag = item.RushShipFlag;
			detail.PointTypeCode = PointTypeCodes.Primary.ToString();
			detail.AccountHistoryTypeCode = REDEMPTIONHISTORYTYPECODE;
			detail.AdditionalInfo1 = item.AdditionalInfo1;
			detail.AdditionalInfo2 = item.AdditionalInfo2;
			detail.RedeemedValue = item.RedeemedValue;
			detail.SourceCode = this.sourceCode;
			if (item.RushShipFlag)
			{
				// The fee is held per unit: a certificate's fee (charged once per cart) as the item
				// figures it, any other reward's rush fee as its fees give it.
				detail.SetRushShipFee(reward.IsCertificate ? item.RushShipFee : reward.Fees.TotalRushShipFeesDisplay,
					item.RushShipFeePointTypeCode);
			}
			if (item.AdditionalChargesPointTypeCode == PointTypeCodes.Dollars)
			{
				detail.SetAdditionalFee(item.AdditionalFeeDollars, PointTypeCodes.Dollars);
			}
			else
			{
				detail.SetAdditionalFee(item.AdditionalChargesFlag ? item.Quantity * item.Reward.Fees.TotalAdditionalFeePoints : 0,
					item.AdditionalChargesPointTypeCode);
			}
			return detail;
		}
	}
}
