/*
 * Represents one order line item and keeps it in sync with the database through stored procedures.
 * SetValues fills the fields from a data row or reader, Load runs the get procedure by id, and
 * Save inserts or updates depending on whether orderDetailId is positive, once the IsValid chain
 * passes. Cancel, Reset, Reissue and Return each change status and quantity fields, then write
 * this line, related lines or orders and account history records through one shared connection and
 * transaction, which the outer method finalizes in its finally block together with a success flag.
 * Results come back through the inherited messageNumber, messageText, messageCode and
 * messageParams, where messageNumber 0 means success and each step checks it before going on;
 * unexpected exceptions are wrapped in VaultException along with the current process text.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Xml.Serialization;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.Loyalty.Core.Business.Fulfillment;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    /// <summary>
    /// Object used to manipulate the OrderDetail table
    /// </summary>
    public class OrderDetail : Obvifen.PRIVAVEX.Vault.Toolkit.VaultObjectBase, Obvifen.PRIVAVEX.Vault.Toolkit.iVaultDataObject
    {
        #region Database Constants
        /// <summary>
        /// Column names read by both SetValues overloads; each helper call looks its column up by
        /// this name, so a renamed result column must be renamed here too. The two fee point-type
        /// columns hold text that is parsed into PointTypeCodes, and returnablefl is the only
        /// source of returnableFl.
        /// </summary>
        private const string ORDERDETAILIDFIELD = "OrderDetailID";
        private const string QTYFIELD = "Qty";
        private const string POINTSFIELD = "Points";
        private const string FULFILLMENTCDFIELD = "FulfillmentCd";
        private const string RUSHSHIPFIELD = "RushShipFl";
        private const string EXPECTEDRETURNQTYFIELD = "ExpectedReturnQty";
        private const string UNLOADRETURNQTYFIELD = "UnloadReturnQty";
        private const string RETURNQTYFIELD = "ReturnQty";
        private const string CANCELQTYFIELD = "CancelQty";
        private const string SHIPPEDQTYFIELD = "ShippedQty";
        private const string SHIPDTFIELD = "ShipDt";
        private const string SHIPMETHODIDFIELD = "ShippingMethodID";
        private const string SHIPMETHODCODEFIELD = "ShippingMethodCode";
        private const string SHIPMETHODDESCFIELD = "ShippingMethodDescription";
        private const string SHIPPERFIELD = "Shipper";
        private const string TRACKINGNUMBERFIELD = "TrackingNumber";
        private const string TRACKINGURLPREFIX = "TrackingUrlPrefix";
        private const string TRACKINGURLSUFFIX = "TrackingUrlSuffix";
        private const string LASTCHGDATEFIELD = "LastChgDt";
        private const string ADDITIONALINFO1FIELD = "AdditionalInfo1";
        private const string ADDITIONALINFO2FIELD = "AdditionalInfo2";
        private const string REISSUECOUNTFIELD = "ReissueCount";
        private const string REISSUEABLEFIELD = "ReissueableFl";
        private const string CHANNELORDERNOFIELD = "ChannelOrderNo";
        private const string CHANNELORDERDETAILNOFIELD = "ChannelOrderDetailNo";
        private const string ORDERIDFIELD = "OrderID";
        private const string AWARDINVENTORYIDFIELD = "AwardInventoryID";
        private const string AWARDNAMEFIELD = "AwardName";
        private const string AWARDIDFIELD = "AwardID";
        private const string PRODUCTCDFIELD = "ProductCd";
        private const string IMPORTBATCHIDFIELD = "ImportBatchID";
        private const string ORDERSTATUSIDFIELD = "OrderStatusID";
        private const string ORDERSTATUSCODEFIELD = "OrderStatusCode";
        private const string ORDERSTATUSDESCFIELD = "OrderStatusDescription";
        private const string ACCOUNTIDFIELD = "AccountID";
        private const string EVENTIDFIELD = "AccountHistoryTypeID";
        private const string ACCOUNTHISTORYTYPECODEFIELD = "AccountHistoryTypeCode";
        private const string CHANNELBATCHIDFIELD = "ChannelBatchID";
        private const string POINTTYPEIDFIELD = "PointTypeID";
        private const string POINTTYPECODEFIELD = "PointTypeCode";
        private const string STMTBATCHIDFIELD = "StmtBatchID";
        private const string ORDERSTATUSDTFIELD = "OrderStatusDt";
        private const string RUSHSHIPFEEFIELD = "RushShipFee";
        private const string RUSHSHIPFEEPOINTTYPECODE = "RushShipFeePointTypeCode";
        private const string ADDLPAYMENTFIELD = "AddlPayment";
        private const string ADDLPAYMENTPOINTTYPECODE = "AddlPaymentPointTypeCode";
        private const string RETURNABLEFLAGFIELD = "returnablefl";
        private const string PENDINGRETURNQTYFIELD = "PendingReturnQty";
        private const string REISSUEPARENTORDERDETAILIDFIELD = "ReissueParentOrderDetailId";
        private const string REISSUESOURCECODEFIELD = "ReissueSourceCode";
        private const string REDEEMEDVALUECODEFIELD = "RedeemedValue";
        #endregion
        #region Dynamic Constants
        /// <summary>
        /// Stored procedure names are virtual properties rather than constants, so a subclass that
        /// overrides one changes which procedure every call in this class runs. SaveExisting runs
        /// this one, in both its plain and transactional forms.
        /// </summary>
        protected virtual string SP_SAVEEXISTINGNAME
        {
            get { return "SaveExistingOrderDetail"; }
        }
        protected virtual string SP_SAVENEWNAME
        {
            get { return "SaveNewOrderDetail"; }
        }
        protected virtual string SP_GETBYIDNAME
        {
            get { return "GetOrderDetail"; }
        }
        protected virtual string SP_SAVENEWORDERDETAILHISTORYNAME
        {
            get { return "SaveNewOrderDetailHistory"; }
        }
        /// <summary>
        /// Run by Return to insert the return request inside the same connection and transaction as
        /// the line update and history record.
        /// </summary>
        protected virtual string SP_SAVENEWRMANAME
        {
            get { return "SaveNewRMARequest"; }
        }
        /// <summary>
        /// These status strings are marked Obsolete as a warning only; status comparisons in this
        /// class use OrderStatusCodes member names via ToString, or literal strings such as
        /// "Pending" and "OrderCanceled".
        /// </summary>
        [Obsolete("Please use Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.OrderStatusCodes enumeration")]
        protected virtual string ORDERSTATUSSHIPPED
        {
            get { return "Shipped"; }
        }
        [Obsolete("Please use Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.OrderStatusCodes enumeration")]
        protected virtual string ORDERSTATUSREISSUED
        {
            get { return "Reissue"; }
        }
        [Obsolete("Please use Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.OrderStatusCodes enumeration")]
        protected virtual string ORDERSTATUSCOMPLETED
        {
            get { return "Completed"; }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Zero until the row is inserted or loaded; Loaded tests it for greater than zero, SaveNew
        /// overwrites it with the id the insert returns, and Clone resets it to zero.
        /// </summary>
        public virtual int OrderDetailId
        {
            get { return orderDetailId; }
            set { orderDetailId = value; }
        }
        /// <summary>
        /// Total units on the line; Cancel copies it into CancelQuantity, ItemTotalPoints
        /// multiplies by it, and IsValidQuantity refuses 0 at save.
        /// </summary>
        public virtual int Quantity
        {
            get { return quantity; }
            set { quantity = value; }
        }
        /// <summary>
        /// Points per unit; ItemTotalPoints multiplies it by Quantity, and Reissue creates its new
        /// line with 0 points.
        /// </summary>
        public virtual decimal Points
        {
            get { return points; }
            set { points = value; }
        }
        public virtual string FulfillmentCode
        {
            get { return fulfillmentCode; }
            set { fulfillmentCode = value; }
        }
        /// <summary>
        /// Stored as a bit; Reissue sets it true on the line it creates.
        /// </summary>
        public virtual bool RushShipFlag
        {
            get { return rushShipFlag; }
            set { rushShipFlag = value; }
        }
        /// <summary>
        /// Units that can still be returned: ShippedQuantity minus pending, expected and completed
        /// returns, floored at zero. Shipped 5, pending 1, expected 1 and returned 2 give 1;
        /// shipped 3, pending 2, expected 1 and returned 1 give a raw -1 that becomes 0. Return
        /// refuses any request larger than this, and IsReturnCountValidForReturn fails when it is
        /// 0. CancelQuantity plays no part here, unlike in ReissuableQuantity.
        /// </summary>
        public virtual int ReturnableQuantity
        {
            get
            {
                try
                {
                    int quantity = 
                        shippedQuantity - pendingReturnQuantity - expectedReturnQuantity 
                        - ReturnQuantity;
                    if (quantity < 0) quantity = 0;
                    return quantity;
                }
                catch (Exception ex)
                {
                    throw new Toolkit.VaultException(ex, "", 
                        "Calculating ReturnableQuantity", true, false);
                }
            }
        }
        /// <summary>
        /// Decides how the rush ship fee is counted. Dollars puts it in RushShipFeeDollars and
        /// TotalDollars; any other value puts it in RushShipFeePoints and in the per-unit sum of
        /// ItemTotalPoints. The default is Primary, so a fee stored without a type counts as
        /// points.
        /// </summary>
        public PointTypeCodes RushShipFeePointTypeCode
        {
            get { return rushShipFeePointTypeCode; }
            set { rushShipFeePointTypeCode = value; }
        }
        /// <summary>
        /// Only Dollars makes AdditionalPayment count in ItemTotalDollars and TotalDollars; with
        /// any other type neither total includes the payment.
        /// </summary>
        public PointTypeCodes AddlPaymentPointTypeCode
        {
            get { return addlPaymentPointTypeCode; }
            set { addlPaymentPointTypeCode = value; }
        }
        /// <summary>
        /// Units with an expected return; subtracted in ReturnableQuantity but not in
        /// ReissuableQuantity.
        /// </summary>
        public virtual int ExpectedReturnQuantity
        {
            get { return expectedReturnQuantity; }
            set { expectedReturnQuantity = value; }
        }
        public virtual int UnloadReturnQuantity
        {
            get { return unloadReturnQuantity; }
            set { unloadReturnQuantity = value; }
        }
        /// <summary>
        /// Units already returned; subtracted in ReturnableQuantity only.
        /// </summary>
        public virtual int ReturnQuantity
        {
            get { return returnQuantity; }
            set { returnQuantity = value; }
        }
        /// <summary>
        /// Cancel sets it to the full Quantity; it is subtracted in ReissuableQuantity only.
        /// </summary>
        public virtual int CancelQuantity
        {
            get { return cancelQuantity; }
            set { cancelQuantity = value; }
        }
        /// <summary>
        /// The starting figure of both ReturnableQuantity and ReissuableQuantity; no method in this
        /// class changes it, so it comes from SetValues or the setter.
        /// </summary>
        public virtual int ShippedQuantity
        {
            get { return shippedQuantity; }
            set { shippedQuantity = value; }
        }
        /// <summary>
        /// DateTime.MinValue stands for no ship date: the save builders send DBNull for it, and the
        /// return and reissue checks treat it as not shipped.
        /// </summary>
        public virtual DateTime ShipDate
        {
            get { return shipDate; }
            set { shipDate = value; }
        }
        public virtual string ShipMethodCode
        {
            get { return shipMethodCode; }
            set { shipMethodCode = value; }
        }
        public virtual string ShipMethodDescription
        {
            get { return shipMethodDescription; }
            set { shipMethodDescription = value; }
        }
        public virtual string Shipper
        {
            get { return shipper; }
            set { shipper = value; }
        }
        public virtual string TrackingNumber
        {
            get { return trackingNumber; }
            set { trackingNumber = value; }
        }
        /// <summary>
        /// Empty when there is no tracking number; otherwise built by BuildTrackingUrl from the
        /// prefix and suffix that SetValues read, so a line that was never loaded gets just the
        /// bare number.
        /// </summary>
        public virtual string TrackingNumberUrl
        {
            get {
                    if (trackingNumber == null || trackingNumber == "")
                    {
                        return "";
                    }
                    else
                    {
                        return BuildTrackingUrl(ShipMethodCode);
                    }
                }
        }
        /// <summary>
        /// Read-only here; filled by SetValues, or set to the current time by the save parameter
        /// builders when it is still MinValue.
        /// </summary>
        public virtual DateTime LastChangeDate
        {
            get { return lastChangeDate; }
        }
        public virtual string AdditionalInfo1
        {
            get { return additionalInfo1; }
            set { additionalInfo1 = value; }
        }
        public virtual string AdditionalInfo2
        {
            get { return additionalInfo2; }
            set { additionalInfo2 = value; }
        }
        /// <summary>
        /// Count of reissues made from this line. Reissue adds 1 to the parent line, cancelling a
        /// reissue child subtracts 1 from its parent when the count is above 0, and
        /// IsReissueCountValidForReissue compares it with the reward type's limit.
        /// </summary>
        public virtual int ReIssueCount
        {
            get { return reIssueCount; }
            set { reIssueCount = value; }
        }
        /// <summary>
        /// Stored flag; Reissue sets it false on the lines it creates, but IsReissuable decides
        /// from other rules and does not read it.
        /// </summary>
        public virtual bool ReIssuable
        {
            get { return reIssuableFlag; }
            set { reIssuableFlag = value; }
        }
        public virtual string ChannelOrderNo
        {
            get { return channelOrderNo; }
            set { channelOrderNo = value; }
        }
        public virtual string ChannelOrderDetailNo
        {
            get { return channelOrderDetailNo; }
            set { channelOrderDetailNo = value; }
        }
        /// <summary>
        /// Required nonzero at save; Cancel, IsReissuable and SaveNewAccountHistory load the order
        /// by this id.
        /// </summary>
        public virtual int OrderId
        {
            get { return orderId; }
            set { orderId = value; }
        }
        /// <summary>
        /// Required nonzero at save; IsReissuable loads this inventory row and refuses a reissue
        /// when its on-hand status is DISCONT.
        /// </summary>
        public virtual int RewardInventoryId
        {
            get { return rewardInventoryId; }
            set { rewardInventoryId = value; }
        }
        /// <summary>
        /// Read-only and filled only by SetValues from the AwardName column; neither save builder
        /// sends it.
        /// </summary>
        public virtual string RewardName
        {
            get { return rewardName; }
        }
        /// <summary>
        /// Catalog reward id: Cancel loads it for the certificate test, IsReissuable for the
        /// reissue rules, and Reissue for the rush shipping method and fulfillment channel of the
        /// new line.
        /// </summary>
        public virtual int RewardId
        {
            get { return rewardId; }
            set { rewardId = value; }
        }
        public virtual string ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }
        /// <summary>
        /// Zero is sent to the save procedures as DBNull.
        /// </summary>
        public virtual int ImportBatchId
        {
            get { return importBatchId; }
            set { importBatchId = value; }
        }
        /// <summary>
        /// Holds OrderStatusCodes member names or literals such as "OrderCanceled".
        /// IsValidOrderStatusCode only requires non-null and within the 24 limit, so any such
        /// string is accepted on save.
        /// </summary>
        public virtual string OrderStatusCode
        {
            get { return orderStatusCode; }
            set { orderStatusCode = value; }
        }
        public virtual string OrderStatusDescription
        {
            // Read-only and filled only by SetValues; not sent on save.
            get { return orderStatusDescription; }
        }
        public virtual int AccountId
        {
            get { return accountId; }
            set { accountId = value; }
        }
        /// <summary>
        /// Required non-blank by IsValidAccountHistoryTypeCode; none of the constructors sets it,
        /// so a line built with a constructor needs it assigned before Save.
        /// </summary>
        public virtual string AccountHistoryTypeCode
        {
            get { return accountHistoryTypeCode; }
            set { accountHistoryTypeCode = value; }
        }
        /// <summary>
        /// Read-only from outside but sent on every save; Reset sets the field to 0, which both
        /// builders turn into DBNull.
        /// </summary>
        public virtual int ChannelBatchId
        {
            get { return channelBatchId; }
        }
        /// <summary>
        /// Required non-blank and trimmed in place by IsValidPointTypeCode at save; this string is
        /// separate from the two PointTypeCodes values used for the fee and payment.
        /// </summary>
        public virtual string PointTypeCode
        {
            get { return pointTypeCode; }
            set { pointTypeCode = value; }
        }
        /// <summary>
        /// Zero is sent to the save procedures as DBNull.
        /// </summary>
        public virtual int StatementBatchId
        {
            get { return statementBatchId; }
            set { statementBatchId = value; }
        }
        /// <summary>
        /// Stamped with the current time by Cancel, Reset and Reissue when they change status, and
        /// by the save builders when still MinValue; Return changes the status without stamping it.
        /// </summary>
        public virtual DateTime OrderStatusDate
        {
            get { return orderStatusDate; }
            set { orderStatusDate = value; }
        }
        /// <summary>
        /// Raised by Return by the requested amount; subtracted in both ReturnableQuantity and
        /// ReissuableQuantity.
        /// </summary>
        public virtual int PendingReturnQuantity
        {
            get { return pendingReturnQuantity; }
            set { pendingReturnQuantity = value; }
        }
        /// <summary>
        /// Obsolete with the error flag set, so any reference fails to compile; the fee is written
        /// through SetRushShipFee and read through RushShipFeeDollars or RushShipFeePoints.
        /// </summary>
        [Obsolete("Use SetRushShipFee, or RushShipFeeDollars or RushShipFeePoints instead", true)]
        public virtual decimal RushShipFee
        {
            get { return rushShipFee; }
            set { rushShipFee = value; }
        }

        /// <summary>
        /// Zero is sent to the save procedures as DBNull; neither SetValues overload reads it back,
        /// so it keeps whatever a constructor or the setter gave it.
        /// </summary>
        public virtual decimal RedeemedValue
        {
            get { return redeemedValue; }
            set { redeemedValue = value; }
        }

        
        /// <summary>
        /// A method that sets the rush ship fee and the point type
        /// </summary>
        /// <param name="rushShipFee"></param>
        public void SetRushShipFee(decimal rushShipFee, PointTypeCodes pointType)
        {
            string returnValue = "";
            try
            {
                returnValue = "Setting rush ship fee.";

                // Fee and type are set together so the Dollars/points split in RushShipFeeDollars,
                // RushShipFeePoints, ItemTotalPoints and TotalDollars stays consistent; Cancel
                // uses this to move a certificate fee onto another line of the same order.
                this.rushShipFee = rushShipFee;
                this.rushShipFeePointTypeCode = pointType;
            }
            catch (Exception ex)
            {
                throw new Obvifen.PRIVAVEX.Vault.Toolkit.VaultException(ex, "", returnValue, true, false);
            }
        }

        /// <summary>
        /// Sets the additional payment and the point type
        /// </summary>
        /// <param name="additionalFee"></param>
        /// <param name="pointType"></param>
        public void SetAdditionalFee(decimal additionalFee, PointTypeCodes pointType)
        {
            string returnValue = "";
            try
            {
                returnValue = "Setting rush ship fee.";

                // Stores the payment with its type; only a Dollars type makes ItemTotalDollars and
                // TotalDollars include it.
                this.additionalPayment = additionalFee;
                this.AddlPaymentPointTypeCode = pointType;
            }
            catch (Exception ex)
            {
                throw new Obvifen.PRIVAVEX.Vault.Toolkit.VaultException(ex, "", returnValue, true, false);
            }
        }
        

        /// <summary>
        /// Returns the fee only when its type is Dollars and 0 otherwise; RushShipFeePoints is the
        /// exact complement, so for a nonzero fee one of the two is nonzero. A fee of 25 typed
        /// Dollars gives 25 here and 0 there.
        /// </summary>
        public virtual decimal RushShipFeeDollars
        {
            get
            {
                string returnValue = "";
                try
                {
                    returnValue = "Getting rush ship fee dollars";
                    if (RushShipFeePointTypeCode == PointTypeCodes.Dollars)
                        return rushShipFee;
                    else
                        return 0;
                }
                catch (Exception ex)
                {
                    throw new Toolkit.VaultException(ex, "", returnValue, true, false);
                }
            }
        }
        public virtual decimal RushShipFeePoints
        {
            get
            {
                string returnValue = "";
                try
                {
                    returnValue = "Getting rush ship fees.";
                    if (RushShipFeePointTypeCode != PointTypeCodes.Dollars)
                        return rushShipFee;
                    else
                        return 0;
                }
                catch (Exception ex)
                {
                    throw new Toolkit.VaultException(ex, "", returnValue, true, false);
                }

            }
        }
        
        /// <summary>
        /// This setter leaves AddlPaymentPointTypeCode as it is; SetAdditionalFee sets both
        /// together.
        /// </summary>
        public virtual decimal AdditionalPayment
        {
            get { return additionalPayment; }
            set { additionalPayment = value; }
        }
        /// <summary>
        /// Points total for the line: when the rush fee is not in Dollars it is added per unit
        /// before multiplying by quantity. Points 500, fee 50 and quantity 2 give (500 + 50) * 2 =
        /// 1100; with the fee typed Dollars the result is 500 * 2 = 1000. AdditionalPayment never
        /// enters this total.
        /// </summary>
        public virtual decimal ItemTotalPoints
        {
            get
            {
                if (RushShipFeePointTypeCode != PointTypeCodes.Dollars)
                    return (points + rushShipFee) * quantity;
                else
                    return points * quantity;
            }
        }
        /// <summary>
        /// Only the additional payment, and only when typed Dollars; it is not multiplied by
        /// quantity and, unlike TotalDollars, leaves out a Dollars rush fee.
        /// </summary>
        public virtual decimal ItemTotalDollars
        {
            get
            {
                if (addlPaymentPointTypeCode == PointTypeCodes.Dollars)
                    return additionalPayment;
                else
                    return 0;
            }
        }
        /// <summary>
        /// Adds each of the two amounts whose type is Dollars. Payment 10 and fee 5, both Dollars,
        /// give 15; with the fee typed Primary the result is 10. Neither amount is multiplied by
        /// quantity.
        /// </summary>
        public virtual decimal TotalDollars
        {
            get
            {
                decimal total = 0;

                if (addlPaymentPointTypeCode == PointTypeCodes.Dollars) 
                    total += additionalPayment;

                if (rushShipFeePointTypeCode == PointTypeCodes.Dollars) 
                    total += rushShipFee;

                return total;
            }
        }
        /// <summary>
        /// Drives the choice in both Save overloads between update and insert, and Reset requires
        /// it; Clone sets the id to 0 so a clone saves as a new row.
        /// </summary>
        public virtual bool Loaded
        {
            get { return orderDetailId > 0; }
        }
        /// <summary>
        /// Nonzero marks this line as a reissue child: Reissue and IsReissuable then defer to the
        /// parent line, Cancel lowers the parent's ReIssueCount, and the save builders send DBNull
        /// for 0.
        /// </summary>
        public virtual int ReissueParentOrderDetailId
        {
            get { return reissueParentOrderDetailId; }
            set { reissueParentOrderDetailId = value; }
        }
        public virtual string ReissueSourceCode
        {
            // Read-only and filled only by SetValues; not sent on save.
            get { return reissueSourceCode; }
        }
		/// <summary>
		/// Units still eligible for reissue: ShippedQuantity minus PendingReturnQuantity and
		/// CancelQuantity, or 0 when that is not positive. Shipped 4, pending 1 and cancelled 0
		/// give 3. IsReissuable fails its last rule when this is 0; completed and expected returns
		/// are not subtracted, unlike in ReturnableQuantity.
		/// </summary>
		public virtual int ReissuableQuantity
		{
			get
			{
				if (ShippedQuantity - PendingReturnQuantity - CancelQuantity > 0)
					return ShippedQuantity - PendingReturnQuantity - CancelQuantity;
				else
					return 0;
			}
		}
        /// <summary>
        /// Copied onto the account history record by Cancel and by SaveNewAccountHistory; Reissue
        /// overwrites it with its logonUser argument.
        /// </summary>
        public virtual string LogonUser
        {
            get { return logonUser; }
            set { logonUser = value; }
        }
        /// <summary>
        /// Defaults to "C" and is copied onto account history records; Reissue also sets "C" on the
        /// order and line it creates.
        /// </summary>
        public virtual string SourceCode
        {
            get { return sourceCode; }
            set { sourceCode = value; }
        }

		public int AccountHistoryID
		{
			get{return this.accountHistoryID;}
			set{this.accountHistoryID = value;}
		}
        #endregion
        #region Protected Fields
        /// <summary>
        /// Fields use 0, empty strings and DateTime.MinValue as their unset values; the save
        /// builders turn several of these into DBNull or the current time, and the validators
        /// refuse some of them, so a changed default changes what is saved.
        /// </summary>
        protected int orderDetailId = 0;
        protected int quantity = 0;
        protected decimal points = 0;
        protected string fulfillmentCode = "";
        protected bool rushShipFlag = false;
        protected int expectedReturnQuantity = 0;
        protected int unloadReturnQuantity = 0;
        protected int returnQuantity = 0;
        protected int cancelQuantity = 0;
        protected int shippedQuantity = 0;
        protected DateTime shipDate = DateTime.MinValue;
        protected string shipMethodCode = "";
        protected string shipMethodDescription = "";
        protected string shipper = "";
        protected string trackingNumber = "";
        protected string trackingUrlPrefix = "";
        protected string trackingUrlSuffix = "";
        protected DateTime lastChangeDate = DateTime.MinValue;
        protected string additionalInfo1 = "";
        protected string additionalInfo2 = "";
        protected int reIssueCount = 0;
        protected bool reIssuableFlag = false;
        protected string channelOrderNo = "";
        protected string channelOrderDetailNo = "";
        protected int orderId = 0;
        protected int rewardInventoryId = 0;
        protected string rewardName = "";
        protected int rewardId = 0;
        protected string productCode = "";
        protected int importBatchId = 0;
        protected string orderStatusCode = "";
        protected string orderStatusDescription = "";
        protected int accountId = 0;
        protected string accountHistoryTypeCode = "";
        protected int channelBatchId = 0;
        protected string pointTypeCode = "";
        protected int statementBatchId = 0;
        protected DateTime orderStatusDate = DateTime.MinValue;
        protected decimal rushShipFee = 0;
        /// <summary>
        /// Primary as the default makes both the fee and the payment count as points until a
        /// Dollars type is set.
        /// </summary>
        protected PointTypeCodes rushShipFeePointTypeCode = PointTypeCodes.Primary;
        protected PointTypeCodes addlPaymentPointTypeCode = PointTypeCodes.Primary;
        protected decimal additionalPayment = 0;
        /// <summary>
        /// Filled only from the returnablefl column; the class has no public setter for it, so a
        /// line not filled through SetValues fails IsAwardValidForReturn.
        /// </summary>
        protected bool returnableFl = false;
        protected int pendingReturnQuantity = 0;
        protected int reissueParentOrderDetailId = 0;
        protected string reissueSourceCode = "";
        protected string logonUser = "";
        protected string sourceCode = "C";
		protected int accountHistoryID = 0;
        protected decimal redeemedValue=0;
        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every field at its default, so OrderDetailId is 0 and Save would insert. Either
        /// set OrderDetailId and call Load, or set the fields IsValidForSave requires before
        /// saving.
        /// </summary>
        public OrderDetail() : base()
        {
        }

        /// <summary>
        /// Sets the fields a new line most needs; orderId, accountHistoryTypeCode and pointTypeCode
        /// stay unset, and IsValidForSave requires all three before the row can be inserted.
        /// </summary>
        public OrderDetail(int quantity, decimal points, int rewardInventoryId,
            string orderStatusCode, int accountId, string shipMethodCode)
        {
            this.quantity = quantity;
            this.points = points;
            this.rewardInventoryId = rewardInventoryId;
            this.orderStatusCode = orderStatusCode;
            this.accountId = accountId;
            this.shipMethodCode = shipMethodCode;
        }

        /// <summary>
        /// Same as the six-argument constructor, then stores redeemedValue through its property; a
        /// value of 0 is still saved as DBNull.
        /// </summary>
        public OrderDetail(int quantity, decimal points, int rewardInventoryId,
            string orderStatusCode, int accountId, string shipMethodCode, decimal redeemedValue) :
            this(quantity, points, rewardInventoryId,
            orderStatusCode, accountId, shipMethodCode)
        {
            this.RedeemedValue = redeemedValue;
        }

        /// <summary>
        /// Chains to the six-argument constructor and then adds orderId, which leaves the account
        /// history type and point type codes as the remaining fields IsValidForSave requires.
        /// </summary>
        public OrderDetail(int orderId, int quantity, decimal points,
            int rewardId, string orderStatusCode, int accountId, string shipMethodCode)
            : this(quantity, points, rewardId,
            orderStatusCode, accountId, shipMethodCode)
        {
            this.orderId = orderId;
        }

        /// <summary>
        /// Cancels a detail line item.  This is different from how an order
        /// is canceled, because the order processor only cancels orders and
        /// not detail line items.
        /// </summary>
        public virtual void Cancel()
        {
            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            SqlConnection myConnection = null;
            SqlTransaction myTransaction = null;
            // Starts true and is cleared on each failure path; it is handed with the transaction
            // to FinalizeTransaction in the finally block.
            bool goodTransaction = true;

            // Message state is cleared first because every later step tests messageNumber == 0 to
            // decide whether to continue.
            messageNumber = 0;
            messageText = "";
            messageCode = "";
            messageParams.Clear();

            try
            {
                // myConnection and myTransaction start null and are passed by ref to every save
                // below, so all writes in this method share whatever connection and transaction
                // those calls set up.
                mySqlAccessor = new SqlAccessor(ConnectionStringKey);

                // reward is certificate (load it)
                Commerce.Catalog.Reward certReward =
                    Commerce.Catalog.Factory.CurrentFactory.CreateReward();
                // The line's own reward decides whether the certificate fee branch runs; a failed
                // load stops here with 1000 and the reward's messages, before anything is written.
                certReward.Load(this.rewardId);

                // check if reward was loaded
                if (certReward.MessageNumber != 0)
                {
                    // no through error back to calling class
                    goodTransaction = false;
                    // 1000 marks a failure passed on from another object; that object's text, code
                    // and parameters are copied unchanged.
                    messageNumber = 1000;
                    messageText = certReward.MessageText;
                    messageCode = certReward.MessageCode;
                    messageParams = certReward.MessageParams;

                    return;
                }
                
                // reward is a certificate (process it)
                if (certReward.IsCertificate && (this.rushShipFee != 0M))
                {
                    // reset message attributes
                    messageNumber = 0;

                    // load order (to get order detail)
                    Order orderObject = Commerce.Factory.CurrentFactory.CreateOrder();
                    // The order is loaded with its lines so the other lines can be scanned;
                    // Details includes this line too, which the loop skips by comparing ids.
                    orderObject.Load(this.orderId, Order.AssociatedObjects.OrderDetails);

                    // check if order failed to load
                    if (orderObject.MessageNumber != 0)
                    {
                        // no through error back to calling class
                        goodTransaction = false;
                        messageNumber = 1000;
                        messageText = orderObject.MessageText;
                        messageCode = orderObject.MessageCode;
                        messageParams = orderObject.MessageParams;

                        return;
                    }

                    // for each (other) order detail
                    foreach (OrderDetail detailObject in orderObject.Details)
                    {
                        // reward is certificate (load it)
                        Commerce.Catalog.Reward reward =
                            Commerce.Catalog.Factory.CurrentFactory.CreateReward();
                        // Each other line's reward is loaded to test IsCertificate and to supply
                        // the RushShipFee that line will take over, typed like this line's fee.
                        // Only lines in Pending, Completed or Shipped qualify, and one failed
                        // reward load aborts the whole cancel.
                        reward.Load(detailObject.rewardId);

                        // check if reward was loaded
                        if (reward.MessageNumber != 0)
                        {
                            // no through error back to calling class
                            goodTransaction = false;
                            messageNumber = 1000;
                            messageText = reward.MessageText;
                            messageCode = reward.MessageCode;
                            messageParams = reward.MessageParams;

                            return;
                        }


                        // if order detail is reward cert && is not this own
                        if (reward.IsCertificate &&
                            detailObject.orderDetailId != this.orderDetailId 
                                 && (detailObject.OrderStatusCode == "Pending" ||
                                     detailObject.OrderStatusCode == "Completed" ||
                                     detailObject.OrderStatusCode == "Shipped"))
                        {
                            // update other order detail with this one's deposit fee
                            detailObject.SetRushShipFee(reward.RushShipFee,
                                this.rushShipFeePointTypeCode);

                            // save other order detail
                            detailObject.Save(ref myConnection, ref myTransaction);

                            // other order detail failed to save
                            if (detailObject.messageNumber != 0)
                            {
                                // A failed save of the other line makes this line's messageNumber
                                // nonzero, so the cancel steps below are skipped and the
                                // transaction is finalized with false. The loop stops after the
                                // first qualifying line whether or not its save succeeded, so at
                                // most one other line takes over the fee.
                                goodTransaction = false;
                                messageNumber = detailObject.messageNumber;
                                this.messageText = "Could not set" +
                                    " rush ship fee on order detail: " +
                                    detailObject.OrderDetailId.ToString() +
                                    " Reason: " + detailObject.MessageText;
                                this.messageCode = "Business.Commerce.OrderDetail.Cancel.SetRushShipFeeFailed";
                                this.messageParams = detailObject.MessageParams;
                                this.messageParams.Add("#m#OrderDetailId#m#",
                                    detailObject.OrderDetailId);
                                this.messageParams.Add("#mc#OrderDetailMessage#mc#",
                                    detailObject.MessageCode);

                            }

                            // if other deposit is pending, we can't cancel, otherwise fee
                            // would be lost on completion
                            break;
                        }
                    }
                }

                // if no error 
                if (messageNumber == 0)
                {
                    // update order detail fields
                    theProcess = "Canceling order detail";
                    // The fee is zeroed and every unit counted as cancelled: with quantity 3 and 3
                    // shipped, CancelQuantity 3 makes ReissuableQuantity 0.
                    this.rushShipFee = 0M;
                    this.cancelQuantity = quantity;
                    // Status becomes the literal OrderCanceled and the date is stamped; none of
                    // these changes is written until the final Save in this method.
                    this.OrderStatusCode = "OrderCanceled";
                    this.OrderStatusDate = DateTime.Now;

                    // if this order detail has parent
                    if (this.reissueParentOrderDetailId != 0)
                    {
                        // <<get parent order detail>>
                        OrderDetail parentDetail = Commerce.Factory.CurrentFactory.CreateOrderDetail();
                        theProcess = "Loading parent order detail: " + parentDetail.OrderDetailId.ToString();
                        // For a reissue child the parent is loaded by id; its count is only
                        // lowered when above zero, so it never goes negative, and the parent save
                        // joins the same transaction.
                        parentDetail.OrderDetailId = this.reissueParentOrderDetailId;
                        parentDetail.Load();

                        // take parent order out of reissue count
                        if (parentDetail.ReIssueCount > 0)
                        {
                            parentDetail.reIssueCount--;

                            // save parent order detail
                            theProcess = "Saving parent order detail: " + parentDetail.OrderDetailId.ToString();
                            parentDetail.Save(ref myConnection, ref myTransaction);
                            // parent order detail failed to save
                            if (parentDetail.messageNumber != 0)
                            {
                                goodTransaction = false;
                                messageNumber = parentDetail.messageNumber;
                                this.messageText = "Could not save " +
                                    "parent order detail: " + 
                                    parentDetail.OrderDetailId.ToString() +
                                    " Reason: " + parentDetail.MessageText;
                                this.messageCode = "Business.Commerce.OrderDetail.Cancel.ParentSaveFailed";
                                this.messageParams = parentDetail.MessageParams;
                                this.messageParams.Add("#m#ParentOrderDetailId#m#",
                                    parentDetail.OrderDetailId);
                                this.messageParams.Add("#mc#ParentOrderDetailMessage#mc#",
                                    parentDetail.messageCode);
                            }

                        }
                    }

                }

                // if no errors have occured
                if (messageNumber == 0)
                {
                    // create history
                    theProcess = "Inserting account history record";
                    // The history record gets type CancelPending and a comment naming the line and
                    // order; its save joins the transaction, and a failure sets messageNumber 100
                    // rather than the 1000 used by the other failures in this method.
                    Membership.AccountHistory accountHistoryObject = 
                        Membership.Factory.CurrentFactory.CreateAccountHistory(
                        this.logonUser, false, "Line item #" + this.OrderDetailId.ToString() +
                        " on order #" + this.OrderId.ToString() + 
                        " was cancelled.", 0, this.accountId, "CancelPending");
                    accountHistoryObject.SourceCode = this.sourceCode;
                    accountHistoryObject.Save(ref myConnection, ref myTransaction);

                    // could not create history
                    if (accountHistoryObject.MessageNumber != 0)
                    {
                        goodTransaction = false;
                        messageNumber = 100;
                        messageText = accountHistoryObject.MessageText;
                        messageCode = accountHistoryObject.MessageCode;
                        messageParams = accountHistoryObject.MessageParams;
                    }
					else
					{
						// The new history id is kept on this line and sent as @AccountHistoryID by
						// the save that follows, so the line is saved only after its history row
						// exists; goodTransaction then reflects that final save.
						this.accountHistoryID = accountHistoryObject.AccountHistoryId;
						theProcess = "Saving order detail";
						this.Save(ref myConnection, ref myTransaction);
						goodTransaction = (messageNumber == 0);
					}
                }
            }
            catch (Toolkit.VaultException ex)
            {
                // Any exception marks the transaction bad before it propagates, so the finally
                // block finalizes with false.
                goodTransaction = false;
                throw ex;
            }
            catch (Exception ex)
            {
                goodTransaction = false;
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                // ensure transaction was completed
                if (myTransaction != null)
                {
                    // Runs on every exit path, including the early returns; when no save ever ran,
                    // the connection and transaction are still null and nothing is finalized.
                    mySqlAccessor.FinalizeTransaction(ref myTransaction, goodTransaction);
                }

                if (myConnection != null)
                {
                    mySqlAccessor.FinalizeConnection(ref myConnection);
                }

                mySqlAccessor = null;

            }
        }

        /// <summary>
        /// sets the values of an object based upon a datarowview from the dataset classes
        /// </summary>
        /// <param name="row"></param>
        public virtual void SetValues(DataRowView row)
        {
            // theProcess is updated before each column so a wrapped exception names the column
            // being read.
            string theProcess = "";
            try
            {
                theProcess = "Getting OrderDetailID from the dataset";
                this.orderDetailId = SqlAccessor.GetIntValue(row, ORDERDETAILIDFIELD);
                theProcess = "Getting quantity from the dataset";
                this.quantity = SqlAccessor.GetIntValue(row, QTYFIELD);
                theProcess = "Getting points from the dataset";
                this.points = SqlAccessor.GetDecimalValue(row, POINTSFIELD);
                theProcess = "Getting fulfillmentcd from the dataset";
                this.fulfillmentCode = SqlAccessor.GetStringValue(row, FULFILLMENTCDFIELD);
                theProcess = "Getting RushShip from the dataset";
                this.rushShipFlag = SqlAccessor.GetBoolValue(row, RUSHSHIPFIELD);
                theProcess = "Getting ExpectedReturnQuantity from the dataset";
                this.expectedReturnQuantity = SqlAccessor.GetIntValue(row, EXPECTEDRETURNQTYFIELD);
                theProcess = "Getting UnloadReturnQuantity from the dataset";
                this.unloadReturnQuantity = SqlAccessor.GetIntValue(row, UNLOADRETURNQTYFIELD);
                theProcess = "Getting ReturnQuantity from the dataset";
                this.returnQuantity = SqlAccessor.GetIntValue(row, RETURNQTYFIELD);
                theProcess = "Getting CancelQuantity from the dataset";
                this.cancelQuantity = SqlAccessor.GetIntValue(row, CANCELQTYFIELD);
                theProcess = "Getting ShippedQuantity from the dataset";
                this.shippedQuantity = SqlAccessor.GetIntValue(row, SHIPPEDQTYFIELD);
                theProcess = "Getting ShipDate from the dataset";
                this.shipDate = SqlAccessor.GetDateTimeValue(row, SHIPDTFIELD);
                theProcess = "Getting ShipMethodCode from the dataset";
                this.shipMethodCode = SqlAccessor.GetStringValue(row, SHIPMETHODCODEFIELD);
                theProcess = "Getting Shipper from the dataset";
                this.shipper = SqlAccessor.GetStringValue(row, SHIPPERFIELD);
                theProcess = "Getting ShipMethodDescription from the dataset";
                this.shipMethodDescription =
                    SqlAccessor.GetStringValue(row, SHIPMETHODDESCFIELD);
                theProcess = "Getting TrackingNumber from the dataset";
                this.trackingNumber =
                    SqlAccessor.GetStringValue(row, TRACKINGNUMBERFIELD);
                theProcess = "Getting TrackingUrlPrefix from the dataset";
                this.trackingUrlPrefix =
                    SqlAccessor.GetStringValue(row, TRACKINGURLPREFIX);
                theProcess = "Getting TrackingUrlSuffix from the dataset";
                this.trackingUrlSuffix =
                    SqlAccessor.GetStringValue(row, TRACKINGURLSUFFIX);
                theProcess = "Getting LastChangeDate from the dataset";
                this.lastChangeDate = SqlAccessor.GetDateTimeValue(row, LASTCHGDATEFIELD);
                theProcess = "Getting AdditionalInfo1 from the dataset";
                this.additionalInfo1 = SqlAccessor.GetStringValue(row, ADDITIONALINFO1FIELD);
                theProcess = "Getting AdditionalInfo2 from the dataset";
                this.additionalInfo2 = SqlAccessor.GetStringValue(row, ADDITIONALINFO2FIELD);
                theProcess = "Getting ReissueCount from the dataset";
                this.reIssueCount =
                    SqlAccessor.GetIntValue(row, REISSUECOUNTFIELD);
                theProcess = "Getting Reissuable from the dataset";
                this.reIssuableFlag =
                    SqlAccessor.GetBoolValue(row, REISSUEABLEFIELD);
                theProcess = "Getting ChannelOrderNo from the dataset";
                this.channelOrderNo =
                    SqlAccessor.GetStringValue(row, CHANNELORDERNOFIELD);
                theProcess = "Getting ChannelOrderDetailNo from the dataset";
                this.channelOrderDetailNo =
                    SqlAccessor.GetStringValue(row, CHANNELORDERDETAILNOFIELD);
                theProcess = "Getting OrderId from the dataset";
                this.orderId = SqlAccessor.GetIntValue(row, ORDERIDFIELD);
                theProcess = "Getting Reward Inventory Id from the dataset";
                this.rewardInventoryId = SqlAccessor.GetIntValue(row, AWARDINVENTORYIDFIELD);
                theProcess = "Getting RewardName from the dataset";
                // RewardName, OrderStatusDescription and ReissueSourceCode have no setters, so
                // reads like this one are their only source.
                this.rewardName = SqlAccessor.GetStringValue(row, AWARDNAMEFIELD);
                theProcess = "Getting RewardId from the dataset";
                this.rewardId = SqlAccessor.GetIntValue(row, AWARDIDFIELD);
                theProcess = "Getting ProductCode from the dataset";
                this.productCode = SqlAccessor.GetStringValue(row, PRODUCTCDFIELD);
                theProcess = "Getting ImportBatchId from the dataset";
                this.importBatchId = SqlAccessor.GetIntValue(row, IMPORTBATCHIDFIELD);
                theProcess = "Getting OrderStatusCode from the dataset";
                this.orderStatusCode =
                    SqlAccessor.GetStringValue(row, ORDERSTATUSCODEFIELD);
                theProcess = "Getting OrderStatusDescription from the dataset";
                this.orderStatusDescription =
                    SqlAccessor.GetStringValue(row, ORDERSTATUSDESCFIELD);
                theProcess = "Getting AccountId from the dataset";
                this.accountId = SqlAccessor.GetIntValue(row, ACCOUNTIDFIELD);
                theProcess = "Getting accountHistoryTypeCode from the dataset";
                this.accountHistoryTypeCode =
                    SqlAccessor.GetStringValue(row, ACCOUNTHISTORYTYPECODEFIELD);
                theProcess = "Getting ChannelBatchId from the dataset";
                this.channelBatchId = SqlAccessor.GetIntValue(row, CHANNELBATCHIDFIELD);
                theProcess = "Getting PointTypeCode from the dataset";
                this.pointTypeCode = SqlAccessor.GetStringValue(row, POINTTYPECODEFIELD);
                theProcess = "Getting StmtBatchId from the dataset";
                this.statementBatchId = SqlAccessor.GetIntValue(row, STMTBATCHIDFIELD);
                theProcess = "Getting OrderStatusDate from the dataset";
                this.orderStatusDate = SqlAccessor.GetDateTimeValue(row, ORDERSTATUSDTFIELD);
                theProcess = "Getting RushShipFee from the dataset";
                // The fee amount is read before its type; together they decide how the fee counts
                // in the point and dollar totals.
                this.rushShipFee = SqlAccessor.GetDecimalValue(row, RUSHSHIPFEEFIELD);
                theProcess = "Getting RushShipFeePointTypeCode from the DataSet";
                // The point type column is text; it is parsed into PointTypeCodes with
                // PointTypeCodes.Other given as the fallback argument.
                this.RushShipFeePointTypeCode = (PointTypeCodes)Obvifen.PRIVAVEX.Vault.Toolkit.EnumHelper.OptimisticParse(
                    typeof(PointTypeCodes), SqlAccessor.GetStringValue(row, RUSHSHIPFEEPOINTTYPECODE),
                    true, PointTypeCodes.Other);
                theProcess = "Getting AdditionalPayment from the dataset";
                this.additionalPayment = SqlAccessor.GetDecimalValue(row, ADDLPAYMENTFIELD);
                theProcess = "Getting AddlPaymentPointTypeCode from the dataset";
                this.AddlPaymentPointTypeCode = (PointTypeCodes)Obvifen.PRIVAVEX.Vault.Toolkit.EnumHelper.OptimisticParse(
                    typeof(PointTypeCodes), SqlAccessor.GetStringValue(row, ADDLPAYMENTPOINTTYPECODE),
                    true, PointTypeCodes.Other);
                theProcess = "Getting returnablefl from the dataset";
                this.returnableFl = SqlAccessor.GetBoolValue(row, RETURNABLEFLAGFIELD);
                theProcess = "Getting pendingReturnQuantity from the dataset";
                this.pendingReturnQuantity = SqlAccessor.GetIntValue(row, PENDINGRETURNQTYFIELD);
                // RedeemedValue, AccountHistoryID, LogonUser and SourceCode are not read in this
                // method, so they keep their current values.
                this.reissueParentOrderDetailId = SqlAccessor.GetIntValue(row, REISSUEPARENTORDERDETAILIDFIELD);
                this.reissueSourceCode = SqlAccessor.GetStringValue(row, REISSUESOURCECODEFIELD);
            }
            catch (Toolkit.VaultException ex)
            {
                // A VaultException raised inside a helper is handled and rethrown as is; any other
                // exception is wrapped with the current step text.
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// sets the values of an object based on a datareader (arbitrary records)
        /// </summary>
        /// <param name="reader"></param>
        public virtual void SetValues(SqlDataReader reader)
        {
            // Mirrors the DataRowView overload column for column and maps only the reader's
            // current row; Load calls it after Read returns true.
            string theProcess = "";
            try
            {
                theProcess = "Getting OrderDetailID from the reader";
                this.orderDetailId = SqlAccessor.GetIntValue(reader, ORDERDETAILIDFIELD);
                theProcess = "Getting Quantity from the reader";
                this.quantity = SqlAccessor.GetIntValue(reader, QTYFIELD);
                theProcess = "Getting points from the reader";
                this.points = SqlAccessor.GetDecimalValue(reader, POINTSFIELD);
                theProcess = "Getting fulfillmentcd from the reader";
                this.fulfillmentCode = SqlAccessor.GetStringValue(reader, FULFILLMENTCDFIELD);
                theProcess = "Getting RushShip from the reader";
                this.rushShipFlag = SqlAccessor.GetBoolValue(reader, RUSHSHIPFIELD);
                theProcess = "Getting ExpectedReturnQuantity from the reader";
                this.expectedReturnQuantity = SqlAccessor.GetIntValue(reader, EXPECTEDRETURNQTYFIELD);
                theProcess = "Getting UnloadReturnQty from the reader";
                this.unloadReturnQuantity = SqlAccessor.GetIntValue(reader, UNLOADRETURNQTYFIELD);
                theProcess = "Getting ReturnQuantity from the reader";
                this.returnQuantity = SqlAccessor.GetIntValue(reader, RETURNQTYFIELD);
                theProcess = "Getting CancelQuantity from the reader";
                this.cancelQuantity = SqlAccessor.GetIntValue(reader, CANCELQTYFIELD);
                theProcess = "Getting ShippedQuantity from the reader";
                this.shippedQuantity = SqlAccessor.GetIntValue(reader, SHIPPEDQTYFIELD);
                theProcess = "Getting ShipDate from the reader";
                this.shipDate = SqlAccessor.GetDateTimeValue(reader, SHIPDTFIELD);
                theProcess = "Getting ShipMethodCode from the dataset";
                this.shipMethodCode = SqlAccessor.GetStringValue(reader, SHIPMETHODCODEFIELD);
                theProcess = "Getting Shipper from the reader";
                this.shipper = SqlAccessor.GetStringValue(reader, SHIPPERFIELD);
                theProcess = "Getting ShipMethodDescription from the reader";
                this.shipMethodDescription =
                    SqlAccessor.GetStringValue(reader, SHIPMETHODDESCFIELD);
                theProcess = "Getting TrackingNumber from the reader";
                this.trackingNumber =
                    SqlAccessor.GetStringValue(reader, TRACKINGNUMBERFIELD);
                theProcess = "Getting TrackingUrlPrefix from the reader";
                this.trackingUrlPrefix =
                    SqlAccessor.GetStringValue(reader, TRACKINGURLPREFIX);
                theProcess = "Getting TrackingUrlSuffix from the reader";
                this.trackingUrlSuffix =
                    SqlAccessor.GetStringValue(reader, TRACKINGURLSUFFIX);
                theProcess = "Getting LastChangeDate from the reader";
                this.lastChangeDate = SqlAccessor.GetDateTimeValue(reader, LASTCHGDATEFIELD);
                theProcess = "Getting AdditionalInfo1 from the reader";
                this.additionalInfo1 =
                    SqlAccessor.GetStringValue(reader, ADDITIONALINFO1FIELD);
                theProcess = "Getting AdditionalInfo2 from the reader";
                this.additionalInfo2 =
                    SqlAccessor.GetStringValue(reader, ADDITIONALINFO2FIELD);
                theProcess = "Getting ReissueCount from the reader";
                this.reIssueCount =
                    SqlAccessor.GetIntValue(reader, REISSUECOUNTFIELD);
                theProcess = "Getting Reissuable from the reader";
                this.reIssuableFlag =
                    SqlAccessor.GetBoolValue(reader, REISSUEABLEFIELD);
                theProcess = "Getting ChannelOrderNo from the reader";
                this.channelOrderNo = 
                    SqlAccessor.GetStringValue(reader, CHANNELORDERNOFIELD);
                theProcess = "Getting ChannelOrderDetailNo from the reader";
                this.channelOrderDetailNo = 
                    SqlAccessor.GetStringValue(reader, CHANNELORDERDETAILNOFIELD);
                theProcess = "Getting OrderId from the reader";
                this.orderId = SqlAccessor.GetIntValue(reader, ORDERIDFIELD);
                theProcess = "Getting reward Inventory Id from the reader";
                this.rewardInventoryId = SqlAccessor.GetIntValue(reader, AWARDINVENTORYIDFIELD);
                theProcess = "Getting RewardName from the reader";
                this.rewardName = SqlAccessor.GetStringValue(reader, AWARDNAMEFIELD);
                theProcess = "Getting ImportBatchId from the reader";
                this.importBatchId = SqlAccessor.GetIntValue(reader, IMPORTBATCHIDFIELD);
                theProcess = "Getting RewardId from the reader";
                this.rewardId = SqlAccessor.GetIntValue(reader, AWARDIDFIELD);
                theProcess = "Getting ProductCode from the reader";
                this.productCode = SqlAccessor.GetStringValue(reader, PRODUCTCDFIELD);
                theProcess = "Getting OrderStatusCode from the reader";
                this.orderStatusCode = 
                    SqlAccessor.GetStringValue(reader, ORDERSTATUSCODEFIELD);
                theProcess = "Getting OrderStatusDescription from the reader";
                this.orderStatusDescription =
                    SqlAccessor.GetStringValue(reader, ORDERSTATUSDESCFIELD);
                theProcess = "Getting AccountId from the reader";
                this.accountId = SqlAccessor.GetIntValue(reader, ACCOUNTIDFIELD);
                theProcess = "Getting accountHistoryTypeCode from the reader";
                this.accountHistoryTypeCode = 
                    SqlAccessor.GetStringValue(reader, ACCOUNTHISTORYTYPECODEFIELD);
                theProcess = "Getting ChannelBatchId from the reader";
                this.channelBatchId = SqlAccessor.GetIntValue(reader, CHANNELBATCHIDFIELD);
                theProcess = "Getting PointTypeCode from the dataset";
                this.pointTypeCode = SqlAccessor.GetStringValue(reader, POINTTYPECODEFIELD);
                theProcess = "Getting StmtBatchId from the reader";
                this.statementBatchId = SqlAccessor.GetIntValue(reader, STMTBATCHIDFIELD);
                theProcess = "Getting OrderStatusDate from the reader";
                this.orderStatusDate = SqlAccessor.GetDateTimeValue(reader, ORDERSTATUSDTFIELD);
                theProcess = "Getting RushShipFee from the reader";
                this.rushShipFee = SqlAccessor.GetDecimalValue(reader, RUSHSHIPFEEFIELD);
                theProcess = "Getting RushShipFeePointTypeCode from the reader";
                // Parsed the same way as in the DataRowView overload, with PointTypeCodes.Other
                // given as the fallback argument.
                this.RushShipFeePointTypeCode = (PointTypeCodes)Obvifen.PRIVAVEX.Vault.Toolkit.EnumHelper.OptimisticParse(
                    typeof(PointTypeCodes), SqlAccessor.GetStringValue(reader, RUSHSHIPFEEPOINTTYPECODE),
                    true, PointTypeCodes.Other);
                theProcess = "Getting AdditionalPayment from the reader";
                this.additionalPayment = SqlAccessor.GetDecimalValue(reader, ADDLPAYMENTFIELD);
                theProcess = "Getting AddlPaymentPointTypeCode from the dataset";
                this.AddlPaymentPointTypeCode = (PointTypeCodes)Obvifen.PRIVAVEX.Vault.Toolkit.EnumHelper.OptimisticParse(
                    typeof(PointTypeCodes), SqlAccessor.GetStringValue(reader, ADDLPAYMENTPOINTTYPECODE),
                    true, PointTypeCodes.Other);
                theProcess = "Getting returnablefl from the dataset";
                this.returnableFl = SqlAccessor.GetBoolValue(reader, RETURNABLEFLAGFIELD);
                theProcess = "Getting pendingReturnQuantity from the dataset";
                this.pendingReturnQuantity = SqlAccessor.GetIntValue(reader, PENDINGRETURNQTYFIELD);
                // As in the other overload, RedeemedValue, AccountHistoryID, LogonUser and
                // SourceCode are left untouched.
                this.reissueParentOrderDetailId = SqlAccessor.GetIntValue(reader, REISSUEPARENTORDERDETAILIDFIELD);
                this.reissueSourceCode = SqlAccessor.GetStringValue(reader, REISSUESOURCECODEFIELD);
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// Loads an order detail record using the preset order detail ID value.
        /// </summary>
        public virtual void Load()
        {
            //  set messages to default values
            messageText = "";
            messageNumber = 0;
            // Messages default to the success code before any lookup, so a call with OrderDetailId
            // 0 skips the query and still reports success with no fields changed.
            messageCode = "Business.Commerce.OrderDetail.Load.Successful"; // default to success
            messageParams.Clear();

            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            ArrayList parameters = null;
            SqlDataReader reader = null;
            try
            {
                messageNumber = 0;
                theProcess = "Creating instances of objects";
                mySqlAccessor = new SqlAccessor(ConnectionStringKey);
                parameters = new ArrayList();
                // IsValidOrderDetailId refuses only 0, so the query runs for any other id,
                // negative ones included.
                if (this.IsValidOrderDetailId())
                {
                    theProcess = "Adding parameters";

                    // Create each parameter and add to the parameters collection.
                    parameters.Add(new SqlAccessor.Parameter("@OrderDetailID",
                                                SqlAccessor.DataTypes.Int,
                                                SqlAccessor.ParamDirections.Input,
                                                this.orderDetailId,
                                                4));

                    theProcess = "Retrieving data";
                    //fetch the result rows from database

                    reader = mySqlAccessor.RunSPReturnDataReader(SP_GETBYIDNAME,
                        ref parameters);
                    // if the row is found in the database
                    if (reader.Read())
                    {
                        // Only the first row is mapped; any further rows are ignored.
                        SetValues(reader);
                    }
                    else
                    {
                        // A missing row is not an exception: it sets 1000 with the not-found code
                        // and the id as a message parameter, and leaves the fields as they were.
                        messageNumber = 1000;
                        messageText = "The order detail record: " + orderDetailId.ToString() + " could not be found.";
                        messageCode = "Business.Commerce.OrderDetail.Load.OrderDetailNotFound";
                        messageParams.Add("#m#OrderDetailId#m#", orderDetailId);
                    }
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                mySqlAccessor = null;
                parameters = null;
                // The reader is closed in finally so it is released even if SetValues throws
                // partway through, which can leave the object partly filled.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// Loads an order detail based on the values passed in, validates orderDetailID
        /// is not null.
        /// </summary>
        /// <param name="orderDetailId"></param>
        public virtual void Load(int orderDetailId)
        {
            //  set messages to default values
            messageText = "Succeeded";
            // Sets the id and delegates; Load() resets messageText and messageParams again, so the
            // "Succeeded" text set here does not survive the call.
            messageNumber = 0;
            messageCode = "Business.Commerce.OrderDetail.Load.Successful"; // default to success

            string theProcess = "";
            try
            {
                this.orderDetailId = orderDetailId;
                theProcess = "Retrieving data";
                Load();
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// This method resets an order.
        /// Puts the order back to pending.
        /// </summary>
        public virtual void Reset()
        {
            // Transaction wrapper around Reset(ref, ref): the connection and transaction start
            // null, are set up by the inner save calls, and are finalized here with the success
            // flag.
            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            SqlConnection myConnection = null;
            SqlTransaction myTransaction = null;
            bool goodTransaction = true;

            messageText = "";
            messageNumber = 0;
            messageCode = "";
            messageParams.Clear();

            try
            {
                mySqlAccessor = new SqlAccessor(ConnectionStringKey);

                theProcess = "Reseting an order detail.";
                this.Reset(ref myConnection, ref myTransaction);

                // The inner method reports failures in messageNumber rather than throwing, so the
                // wrapper turns a nonzero number into a bad transaction here.
                if (messageNumber != 0)
                {
                    goodTransaction = false;
                }
            }
            catch (Toolkit.VaultException ex)
            {
                goodTransaction = false;
                throw ex;
            }
            catch(Exception ex)
            {
                goodTransaction = false;
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                // ensure transaction was completed
                if (myTransaction != null)
                {
                    mySqlAccessor.FinalizeTransaction(ref myTransaction, goodTransaction);
                }

                if (myConnection != null)
                {
                    mySqlAccessor.FinalizeConnection(ref myConnection);
                }
                
                mySqlAccessor = null;
            }
        }

        /// <summary>
        /// This is the main work function for the Reset method,
        /// It does not set the messages back to default
        /// to give the Reset function the chance to look to
        /// see what's happening.
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="trans"></param>
        public virtual void Reset(ref SqlConnection conn, ref SqlTransaction trans)
        {
            //  set messages to default values
            messageText = "Succeeded";
            // Messages are reset first because the wrapper reads messageNumber after this returns.
            messageNumber = 0;
            messageCode = "Business.Commerce.OrderDetail.Reset.Successful"; // default to success
            messageParams.Clear();

            string theProcess = "";
            try
            {
                #region Workflow
                theProcess = "Reseting an order detail.";
                // Only a line that is Loaded and whose status is Completed is reset; otherwise
                // nothing is saved. When Loaded is false IsResetable is not evaluated and the
                // success message above remains; when IsResetable returns false it has already
                // cleared the text and code, with messageNumber still 0.
                if (this.Loaded && this.IsResetable())
                {
                    // clear channelbatch id
                    this.channelBatchId = 0;
                    // Clearing the channel batch id makes the save send DBNull for
                    // @ChannelBatchID, and the line returns to Pending with a fresh status date.
                    this.OrderStatusCode = OrderStatusCodes.Pending.ToString(); // pending
                    this.OrderStatusDate = System.DateTime.Now;

                    // loaded and fulfillment type allows undelivered reset
                    this.Save(ref conn, ref trans);

                    // spawn order save error
                    if (messageNumber != 0)
                    {
                        // A failed save replaces the save's own message with a not-resetable
                        // message at 1000, and no history is written.
                        this.messageText = "Order is not resetable.";

                        messageNumber = 1000;
                        messageCode = "Business.Commerce.OrderDetail.Reset.OrderResetNotValid";
                        return;
                    }

                    // save history
                    this.SaveNewAccountHistory("Order Detail has been reset",
                        "Reset", ref conn, ref trans);

                    // account history save error
                    if (messageNumber != 0)
                    {
                        // A history failure keeps the previous code as the CurrentMessage
                        // parameter before replacing it with the reset-failed code; the line
                        // update has already gone into the same transaction, which the wrapper
                        // then finalizes with false.
                        this.messageText = "Order could not be reset." + this.MessageText;
                        this.messageParams.Add("#mc#CurrentMessage#mc#",
                            this.messageCode);
                        this.messageCode = "Business.Commerce.OrderDetail.Reset.OrderResetFailed";

                        messageNumber = 1000;
                        return;
                    }
                }
                #endregion
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch(Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// This method saves an order.
        /// It decides whether to add a new record or to update an existing record.
        /// </summary>
        public virtual void Save()
        {
            //  set messages to default values
            messageText = "Succeeded";
            // Messages are reset so callers can rely on messageNumber afterwards: if validation
            // fails, SaveNew or SaveExisting write nothing and the failing validator's 100 is what
            // remains.
            messageNumber = 0;
            messageCode = "Business.Commerce.OrderDetail.Save.Successful"; // default to success
            messageParams.Clear();

            string theProcess = "";
            try
            {
                // Loaded means orderDetailId > 0, so an update; otherwise an insert, after which
                // orderDetailId holds the new id and a second Save updates the same row.
                if (this.Loaded)
                {
                    theProcess = "Saving existing OrderDetail";
                    this.SaveExisting();
                }
                else
                {
                    theProcess = "Saving new OrderDetail";
                    this.SaveNew();
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        /// <summary>
        /// This method saves an order line in a transaction.
        /// It decides whether to add a new record or to update an existing record.
        /// </summary>
        /// <param name="conn">a valid connection</param>
        /// <param name="trans">a pending transaction</param>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            //  set messages to default values
            messageText = "Succeeded";
            // Same dispatch as Save() but passes the caller's connection and transaction by ref,
            // so the write joins the caller's unit of work; every workflow method in this class
            // checks messageNumber after calling it.
            messageNumber = 0;
            messageCode = "Business.Commerce.OrderDetail.Save.Successful"; // default to success
            messageParams.Clear();

            string theProcess = "";
            try
            {
                if (Loaded)
                {
                    theProcess = "Saving existing OrderDetail in a transaction";
                    SaveExisting(ref conn, ref trans);
                }
                else
                {
                    theProcess = "Saving new OrderDetail in a transaction";
                    SaveNew(ref conn, ref trans);
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        /// <summary>
        /// Reissues an order detail.
        /// </summary>
        /// <param name="quantity"></param>
        public virtual void Reissue(int quantity, string logonUser)
        {
            string theProcess = "";

            // Clears messages, then delegates with a null address, which makes the other overload
            // reuse the parent order's ship address and refuse a PO box address.
            this.messageText = "";
            this.messageNumber = 0;
            this.messageCode = "";
            this.messageParams.Clear();

            try
            {
                theProcess = "Reissue OrderDetail: " + orderDetailId.ToString();
                this.Reissue(null, quantity, logonUser);
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch(Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// recursive method that sets the appropriate order status for parent & child order details
        /// and sets the appropriate fields in each.
        /// </summary>
        /// <param name="newAddress"></param>
        /// <param name="quantity"></param>
        /// <param name="logonUser"></param>
        public virtual void Reissue(Membership.Address newAddress, int quantity, string logonUser)
        {
            SqlTransaction trans = null;
            SqlConnection conn = null;
            SqlAccessor mySqlAccessor = null;
            // Starts false and is set true only at the end of the successful parent path or after
            // a successful reissue of the parent line, so every early return finalizes with false.
            bool goodTransaction = false;
            string theProcess = "";

            this.messageCode = "";
            this.messageParams.Clear();

            try
            {
                theProcess = "Reissue OrderDetail: " + orderId.ToString();
                mySqlAccessor = new SqlAccessor(ConnectionStringKey);

                // if this is the parent order
                if (this.reissueParentOrderDetailId == 0)
                {
                    theProcess += " IsReissuable";
                    // IsReissuable resets the message fields and leaves the reason text and code
                    // of the failing rule, which this return keeps alongside 2001.
                    if (!this.IsReissuable())
                    {
                        messageNumber = 2001;
                        messageText = "Cannot reissue";
                        messageCode = "Business.Commerce.OrderDetail.Reissue.ReissueNotValid";
                        return;
                    }

                    theProcess += " Getting parent order";
                    Order parentOrder
                        = Commerce.Factory.CurrentFactory.CreateOrder(this.orderId);
                    // The line's order is loaded for its ship address and cloned so the reissue
                    // order starts from the same order data; a failed load returns 1000 with the
                    // order's messages.
                    parentOrder.Load();

                    // if error loading order
                    if (parentOrder.MessageNumber != 0)
                    {
                        messageNumber = 1000;
                        messageText = parentOrder.MessageText;
                        messageCode = parentOrder.MessageCode;
                        messageParams = parentOrder.MessageParams;
                        return;
                    }

                    theProcess += " Cloning parent order";
                    // Only the ship address, source code, order date, logon user and details are
                    // changed on the clone below; every other order field stays as the clone has
                    // it.
                    Order reissueOrder = parentOrder.Clone();

                    // if new address is not set and order has a po box address
                    if (newAddress == null && parentOrder.ShipAddress.IsPOBAddress())
                    {
                        this.messageNumber = 2001;
                        this.messageText = "You must provide a non-PO Box address to reissue this item.";
                        this.messageCode =
                            "Business.Commerce.OrderDetail.Reissue.AddressNotValid";
                        return;
                    }

                    // initialize reissue fields

                    // update reissue count of parent order
                    this.ReIssueCount += 1;

                    // set order to use new or use parent's address
                    if (newAddress == null)
                        reissueOrder.ShipAddress = parentOrder.ShipAddress;
                    else
                        reissueOrder.ShipAddress = newAddress;

                    // The reissue order gets source "C", the current date, the caller's logon and
                    // an empty detail list, so only the line built below is saved with it.
                    reissueOrder.SourceCode = "C";

                    reissueOrder.OrderDate = DateTime.Now;
                    reissueOrder.LogonUser = logonUser;
                    reissueOrder.Details.Clear();

                    // initialize reissue order and detail fields
                    // get reward for reissue item

                    // load reward
                    Commerce.Catalog.Reward certReward =
                            Commerce.Catalog.Factory.CurrentFactory.CreateReward();
                    // The reward supplies the rush shipping method and fulfillment channel for the
                    // new line; IsRewardValidForReissue has already required the rush method to be
                    // non-empty.
                    certReward.Load(this.rewardId);

                    // build new order line item for reissue
                    OrderDetail reissueDetail
                        = Commerce.Factory.CurrentFactory.CreateOrderDetail();
                    // The new line links back through ReissueParentOrderDetailId, which later
                    // makes Cancel lower this line's count and makes Reissue and IsReissuable
                    // defer here. It costs 0 points, ships rush, starts Pending, cannot itself be
                    // reissued, and copies account, reward, inventory, point type, history type
                    // and additional info from this line.
                    reissueDetail.ReissueParentOrderDetailId = this.orderDetailId; // set parent id
                    reissueDetail.quantity = quantity;
                    reissueDetail.OrderStatusCode = OrderStatusCodes.Pending.ToString(); //pending c
                    reissueDetail.OrderStatusDate = System.DateTime.Now;
                    reissueDetail.AccountId = this.AccountId;

                    reissueDetail.Points = 0;
                    reissueDetail.RushShipFlag = true; // true c
                    reissueDetail.ShipMethodCode = certReward.RushShippingMethodCode;
                    reissueDetail.AdditionalInfo1 = this.AdditionalInfo1;
                    reissueDetail.AdditionalInfo2 = this.AdditionalInfo2;
                    reissueDetail.FulfillmentCode = certReward.FulfillmentChannelCode;
                    reissueDetail.PointTypeCode = this.PointTypeCode;

                    // no future reissues for old
                    reissueDetail.ReIssuable = false;
                    // Points are set from the other order line item
                    reissueDetail.RewardId = this.RewardId;
                    reissueDetail.RewardInventoryId = this.RewardInventoryId;

                    reissueDetail.SourceCode = "C";

                    reissueDetail.AccountHistoryTypeCode = this.AccountHistoryTypeCode;

                    // This line moves to the Reissue status, which IsOrderStatusValidForReissue
                    // still accepts, so it can be reissued again until ReIssueCount reaches the
                    // reward type's limit: with a limit of 2, the third attempt fails.
                    this.OrderStatusCode = OrderStatusCodes.Reissue.ToString();
                    this.OrderStatusDate = System.DateTime.Now;
                    // The caller's logon user is stored on this line so SaveNewAccountHistory
                    // records it on the reissue history.
                    this.logonUser = logonUser;

                    // save reissue order detail to re-issued collection
                    reissueOrder.Details.Add(reissueDetail);

                    theProcess += " Saving reissue order";
                    // The reissue order and its single line are written first, in the shared
                    // transaction; a failure returns 1000 with the order's messages.
                    reissueOrder.Save(ref conn, ref trans, Commerce.Order.AssociatedObjects.OrderDetails);

                    // if error saving reissue detail
                    if (reissueOrder.MessageNumber != 0)
                    {
                        messageNumber = 1000;
                        messageText = reissueOrder.MessageText;
                        messageCode = reissueOrder.MessageCode;
                        messageParams = reissueOrder.MessageParams;
                        return;
                    }

                    // need to update the previous record to set the reissue count and flag
                    this.Save(ref conn, ref trans);

                    // if no errors have occurred with save previous detail
                    if (this.messageNumber == 0)
                    {
                        // The preceding save writes the raised ReIssueCount and the Reissue
                        // status; on success its message is replaced with the reissue text, and on
                        // failure the save's text stays with 1000.
                        this.messageText = "Order was reissued";
                        this.messageCode = "Business.Commerce.OrderDetail.Reissue.ReissueSuccessful";
                    }
                    else
                    {
                        messageNumber = 1000;
                        return;
                    }

                    // save account history for the reissue
                    this.SaveNewAccountHistory("Order was reissued",
                        "Reissued", ref conn, ref trans);

                    // error saving account history
                    if (messageNumber != 0)
                    {
                        // A history failure keeps the earlier code as CurrentMessage and reports
                        // the reissue as failed; goodTransaction is still false, so the writes
                        // above are finalized with false.
                        messageText = "Order could not be reissued. " + this.MessageText;
                        this.messageParams.Add("#mc#CurrentMessage#mc#",
                            this.messageCode);
                        this.messageCode = "Business.Commerce.OrderDetail.Reissue.ReissueFailed";
                        messageNumber = 1000;
                        return;
                    }

                    // reissue was sucessfull
                    goodTransaction = true;
                }
                else  // if this order detail has a parent
                {
                    // load parent order detail
                    OrderDetail parent = Commerce.Factory.CurrentFactory.CreateOrderDetail();

                    // A reissue child reissues its parent instead: the parent is loaded and, if it
                    // passes IsReissuable, Reissue is called on it, recursing upward until a line
                    // with no parent does the work, so new lines always link to such a line.
                    parent.Load(this.reissueParentOrderDetailId);

                    // check if parent order detail was loaded
                    if (parent.MessageNumber != 0)
                    {
                        // throw message to calling class
                        goodTransaction = false;
                        messageNumber = 1000;
                        messageText = parent.messageText;
                        messageCode = parent.messageCode;
                        messageParams = parent.MessageParams;

                        return;
                    }
                    // this is actually probably unneccesary. it is 
                    // a albeit rare, but possible condition.
                    // if parent order detail is reissueable
                    if (parent.IsReissuable())
                    {
                        // The parent's call opens and finalizes its own connection and
                        // transaction; this call's conn and trans stay null, so its finally block
                        // finalizes nothing. Only the parent's number, text and code are copied
                        // back.
                        parent.Reissue(newAddress, quantity, logonUser);
                        if (parent.messageNumber == 0) goodTransaction = true;
                        messageNumber = parent.MessageNumber;
                        messageText = parent.MessageText;
                        messageCode = parent.MessageCode;
                    }
                    else
                    {
                        // A parent that fails IsReissuable leaves 2001 here; the reason text stays
                        // on the parent object and is not copied.
                        messageNumber = 2001;
                        return;
                    }

                }
            }
            catch (Exception ex)
            {
                // Any exception clears goodTransaction before being wrapped, so the finally block
                // finalizes with false.
                goodTransaction = false;
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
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

                mySqlAccessor = null;
            }
        }

        


        /// <summary>
        /// Initiates a return of the given quantity for this order line item.
        /// </summary>
        /// <param name="returnQty"></param>
        public virtual void Return(int returnQty)
        {
            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            SqlTransaction myTrans = null;
            SqlConnection myConnection = null;
            // Becomes true only after the return request row, the line update and the history
            // record are all written; every early return finalizes with false.
            bool goodTransaction = false;

            this.messageText = "";
            this.messageNumber = 0;
            this.messageCode = "";
            this.messageParams.Clear();

            // by default no transaction should happen (validation)
            try
            {
                // create needed objects
                mySqlAccessor = new SqlAccessor(this.ConnectionStringKey);

                // if Order detail cannot be returned
                if (!this.IsReturnable())
                {
                    // IsReturnable runs the award flag, status and count rules; its specific
                    // message is overwritten here with the generic cannot-return message at 2000.
                    messageText = "Cannot return";
                    messageNumber = 2000;
                    messageCode = "Business.Commerce.OrderDetail.Return.ReturnNotValid";
                    return;
                }

                // requested quantity must not exceed what can still be returned
                if (returnQty > this.ReturnableQuantity)
                {
                    // Asking for more than ReturnableQuantity fails with Messages.TooManyReturned,
                    // 2002: with 5 shipped and 2 already pending, 3 is allowed and 4 is refused.
                    messageNumber = Messages.TooManyReturned;
                    messageText = "Too many items have already been returned from this Order Line Item.";
                    messageCode = "Business.Commerce.OrderDetail.IsReturnCountValidForReturn.ReturnCountNotValid";
                    return;
                }

                theProcess = "Creating objects";
                // A second accessor runs the procedure, but it gets myConnection and myTrans by
                // ref, so the request joins the same transaction that mySqlAccessor finalizes.
                SqlAccessor sqlObject = new SqlAccessor(ConnectionStringKey);
                int requestID = 0;

                // assign values to parameters
                theProcess = "adding parameters";
                ArrayList storedProcedureParameters = new ArrayList();
                storedProcedureParameters.Add(new SqlAccessor.Parameter("@RequestDate",
                    SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input,
                    DateTime.Now));
                storedProcedureParameters.Add(new SqlAccessor.Parameter("@ExpectedReturnQty",
                    SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, returnQty));
                // The RMA number is sent as two spaces, and @RMARequestID is declared as an
                // output.
                storedProcedureParameters.Add(new SqlAccessor.Parameter("@RMANumber",
                    SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, "  ",
                    18));
                storedProcedureParameters.Add(new SqlAccessor.Parameter("@OrderDetailID",
                    SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.orderDetailId));
                storedProcedureParameters.Add(new SqlAccessor.Parameter("@RMARequestID",
                    SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Output, requestID));

                theProcess = "Running stored procedure";
                // The request row is written first; if the line save or the history write fails
                // afterwards, the early return leaves goodTransaction false for the whole unit,
                // request included.
                sqlObject.RunSP(SP_SAVENEWRMANAME, ref storedProcedureParameters, ref myConnection, ref myTrans);

                // update count of returned quantity
                this.pendingReturnQuantity += returnQty;
                // Adding to PendingReturnQuantity lowers ReturnableQuantity by the same amount, so
                // 5 shipped with 2 pending leaves 3; ReturnPending is a status
                // IsStatusValidForReturn accepts, so further partial returns stay possible.
                this.OrderStatusCode = OrderStatusCodes.ReturnPending.ToString();

                // save the change(s) to qty of returned 
                // and order status code
                theProcess = "Saving";
                this.Save(ref myConnection, ref myTrans);

                // save error
                if (this.messageNumber != 0)
                {
                    // A failed line save replaces its message with a generic save-failed message
                    // at 1000; the pending quantity and status in memory have already changed.
                    messageNumber = 1000;
                    messageText = "Save OrderDetail failed";
                    messageCode = "Business.Commerce.OrderDetail.Return.SaveOrderDetailFailed";
                    return;
                }

                // save account history and catch status message
                this.SaveNewAccountHistory("A return has been initiated",
                    "Return", ref myConnection, ref myTrans);
                if (this.messageNumber != 0)
                {
                    // A history failure discards the detailed message from SaveNewAccountHistory
                    // in favour of a fixed one at 1000.
                    this.messageText = "Saving account history failed.";
                    messageNumber = 1000;
                    messageCode = "Business.Commerce.OrderDetail.Return.SaveAccountHistoryFailed";
                    return;
                }

                // change transaction to successful
                goodTransaction = true;
            }
            catch (Exception ex)
            {
                // database is restored
                goodTransaction = false;
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                // ensure transactions are handled
                if (myTrans != null)
                {
                    mySqlAccessor.FinalizeTransaction(ref myTrans, goodTransaction);
                }
                if (myConnection != null)
                {
                    mySqlAccessor.FinalizeConnection(ref myConnection);
                }

                mySqlAccessor = null;
            }

        }


		

        /// <summary>
        /// returns a bool that indicates whether the reward in this order meets other 
        /// business rules for re-issuability (e.g., whether it has been received).
        /// </summary>
        /// <returns></returns>
        public virtual bool IsReissuable()
        {
            string theProcess = "";

            // Clears every message field; callers such as Reissue read the text and code left by
            // whichever rule decides the result.
            messageText = "";
            messageNumber = 0;
            messageCode = "";
            messageParams.Clear();

            try
            {
                // if this is a reissue child
                if (this.reissueParentOrderDetailId != 0)
                {
                    // A reissue child is judged by its parent: the parent is loaded and checked
                    // recursively, and its answer is returned unchanged. On success the parent's
                    // messages are copied; on failure this line reports the parent's order id.
                    // messageNumber always comes from the parent on this branch.
                    theProcess = "Checking reissue parent.";
                    OrderDetail parentOrderDetail =
                        Commerce.Factory.CurrentFactory.CreateOrderDetail();
                    parentOrderDetail.orderDetailId = this.reissueParentOrderDetailId;
                    theProcess = "Loading parent";
                    parentOrderDetail.Load();
                    // check if parent order detail is reissuable
                    bool isParentReissuable = parentOrderDetail.IsReissuable();
                    if (isParentReissuable)
                    {
                        messageText = parentOrderDetail.MessageText;
                        messageCode = parentOrderDetail.MessageCode;
                        messageParams = parentOrderDetail.MessageParams;
                    }
                    else
                    {
                        messageText = "This order was reissued from order number " +
                        parentOrderDetail.OrderId + ".  That order is not reissuable";
                        messageCode = "Business.Commerce.OrderDetail.IsReissuable.ReissueFailed";
                        messageParams.Add("#m#ParentOrderId#m#",
                            parentOrderDetail.OrderId);
                    }

                    messageNumber = parentOrderDetail.messageNumber;

                    return isParentReissuable; // return true/false if parent is/is not reissuable
                }

                // These success values are set before the rules run; each failing rule overwrites
                // text and code, and the chain stops at the first failure with 2001.
                messageNumber = 0;
                messageText = "This item can be reissued";
                messageCode = "Business.Commerce.OrderDetail.IsReissuable.ReissueSuccessful";

                theProcess = "Creating reward object";
                // Reward, reward type, order and inventory are loaded up front, and a failed load
                // throws, which the catch below wraps with the current step text, instead of
                // returning false.
                Commerce.Catalog.Reward reward = Commerce.Catalog.Factory.CurrentFactory.CreateReward();
                reward.Load(this.rewardId);
                if (reward.MessageNumber != 0)
                    throw new Toolkit.VaultException("Could not load reward from id" +
                        reward.MessageText);

                theProcess = "Creating RewardType";
                Commerce.Catalog.RewardType rewardType = Commerce.Catalog.Factory.CurrentFactory.CreateRewardType();
                rewardType.Load(reward.RewardTypeId);
                if (reward.MessageNumber != 0)
                    throw new Toolkit.VaultException("Could not load rewardType from id " +
                        reward.MessageText);

                theProcess = "Creating Order";
                Order order = Commerce.Factory.CurrentFactory.CreateOrder();
                order.Load(this.orderId);
                if (order.MessageNumber != 0)
                    throw new Toolkit.VaultException("Could not load order from orderid " +
                        order.MessageText);

                theProcess = "Creating RewardInventory";
                Commerce.Catalog.RewardInventory rewardInv = 
                    Commerce.Catalog.Factory.CurrentFactory.CreateRewardInventory();
                rewardInv.Load(this.rewardInventoryId);
                if (rewardInv.MessageNumber != 0)
                    throw new Toolkit.VaultException("Could load reward inventory from id " +
                        rewardInv.MessageText);

                // check reissue count first, make sure messages don't get overwritten
                // if criteria not met
                if (!IsReissueCountValidForReissue(rewardType))
                {
                    // The rules run as count, status, ship date, reward, inventory, quantity, so
                    // the earliest failure's text and code are reported.
                    // IsReissueCountValidForReissue clears messageText and messageNumber on entry
                    // but leaves messageCode.
                    messageNumber = 2001;
                    return false;
                }

                if (!IsOrderStatusValidForReissue(rewardType))
                {
                    messageNumber = 2001;
                    return false;
                }

                if (!IsShipDateValidForReissue(rewardType))
                {
                    messageNumber = 2001;
                    return false;
                }

                if (!IsRewardValidForReissue(reward))
                {
                    messageNumber = 2001;
                    return false;
                }

                if (!IsRewardInventoryValidForReissue(rewardInv))
                {
                    messageNumber = 2001;
                    return false;
                }

                // The quantity rule comes last: with 4 shipped, 1 pending return and 3 cancelled,
                // ReissuableQuantity is 0 and the line fails even when every other rule passes.
                if (ReissuableQuantity <= 0)
                {
                    messageNumber = 2001;
                    this.messageText = "This line item has no items that can be reissued.";
                    this.messageCode = "Business.Commerce.OrderDetail.IsReissuable.QuantityNotValid";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// The reward type's ReissueCount is the limit per line: 0 or less means the type allows no
        /// reissues, otherwise this line's count must stay below it. With a limit of 2, counts 0
        /// and 1 pass and 2 fails; Reissue raises the count only after this passes.
        /// </summary>
        protected virtual bool IsReissueCountValidForReissue(Commerce.Catalog.RewardType rewardType)
        {
            string theProcess = "Checking reissue count";

            this.messageText = "";
            this.messageNumber = 0;

            try
            {
                if (rewardType.ReissueCount <= 0 )
                {
                    messageText = "This award type is not reissuable";
                    messageCode = "Business.Commerce.OrderDetail.IsReissueCountValidForReissue.AwardTypeNotValid";
                    return false;
                }

                if (this.reIssueCount >= rewardType.ReissueCount)
                {
                    messageText = "Reissue Count is too high";
                    messageCode = "Business.Commerce.OrderDetail.IsReissueCountValidForReissue.ReissueCountTooHigh";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        /// <summary>
        /// Returns a bool to indicate whether an order line item is resetable
        /// </summary>
        /// <returns></returns>
        public virtual bool IsResetable()
        {
            // Only the Completed status allows a reset. Every other status returns false with
            // messageNumber still 0 and empty text and code, so a refusal shows only in the return
            // value.
            string theProcess = "";

            messageText = "";
            messageNumber = 0;
            messageCode = "";
            messageParams.Clear();

            try
            {
                if (this.OrderStatusCode == OrderStatusCodes.Completed.ToString())
                {
                    messageNumber = 0;
                    messageText = "This item can be reset.";
                    messageCode = "Business.Commerce.OrderDetail.IsResetable.ItemResetValid";
                    return true;
                }
                
                return false;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// returns a bool to indicate whether the reward in this order meets
        /// the necessary business rules for being returnable.
        /// </summary>
        /// <returns>bool result</returns>
        public virtual bool IsReturnable()
        {
            // Sets the success message first, then runs three rules in order: the award flag,
            // status with ship date, and remaining quantity. The first failure keeps its own
            // number, text and code and returns false.
            string theProcess = "";

            try
            {
                theProcess = "Checking IsReturnable";
                this.messageText = "This item can be returned";
                this.messageCode = "Business.Commerce.OrderDetail.IsReturnable.ItemReturnValid";
                this.messageNumber = 0;
                this.messageParams.Clear();

                // set up bool and messages for checking
                bool returnable = true;

                // check if row represents returnable award
                if (!this.IsAwardValidForReturn())
                {
                    return false;
                }

                // make sure we have a status that can be returned
                if (!this.IsStatusValidForReturn())
                {
                    return false;
                }

                // check if the return count is ok with qty
                if (!this.IsReturnCountValidForReturn())
                {
                    return false;
                }
                
                if (returnable)
                    return true;
                else
                    return false;

          }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// Rests only on returnableFl, filled from the returnablefl column; failure sets 2000.
        /// </summary>
        public virtual bool IsAwardValidForReturn()
        {
            string theProcess = "";

            try
            {
                theProcess = "Checking is award valid";

                // check returnable flag
                if (!returnableFl)
                {
                    messageNumber = 2000;
                    messageText = "This reward is not returnable";
                    messageCode = "Business.Commerce.OrderDetail.IsAwardValidForReturn.AwardReturnNotValid";
                    return false;
                }
                return true;

            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// Accepts Shipped and also ReturnPending, the status Return sets, so a partly returned
        /// line can take a second return; then requires a ship date other than DateTime.MinValue.
        /// Both failures use 2000.
        /// </summary>
        public virtual bool IsStatusValidForReturn()
        {
            string theProcess = "";
           
            try
            {
                //check status code
                theProcess = "Checking statuses";
                if (OrderStatusCode != OrderStatusCodes.Shipped.ToString()
                    && OrderStatusCode != OrderStatusCodes.ReturnPending.ToString())
                {
                    messageNumber = 2000;
                    messageText = "This item is in a order status that prohibits" +
                        " it from being returned.";
                    messageCode = "Business.Commerce.OrderDetail.IsStatusValidForReturn.StatusNotValid";
                    return false;
                }

                theProcess = "Checking datetime";
                if (this.shipDate != System.DateTime.MinValue)
                {
                    return true;
                }
                else
                {
                    messageNumber = 2000;
                    messageText = "The ship date is null";
                    messageCode = "Business.Commerce.OrderDetail.IsStatusValidForReturn.ShipDateNotValid";
                    return false;
                }

            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }

        }
        /// <summary>
        /// Fails with 2002 when ReturnableQuantity is 0; Return separately checks the requested
        /// amount against the same value.
        /// </summary>
        public virtual bool IsReturnCountValidForReturn()
        {
            string theProcess = "";
            try
            {
                theProcess = "Checking return counts";
                if (ReturnableQuantity <= 0)
                {
                    messageNumber = 2002;
                    messageText = "Too many items have already been returned from this Order Line Item.";
                    messageCode = "Business.Commerce.OrderDetail.IsReturnCountValidForReturn.ReturnCountNotValid";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// This method creates a copy of an orderdetail 
        /// but with no orderdetailid. Used for reissue processing.
        /// </summary>
        /// <returns></returns>
        public virtual OrderDetail Clone()
        {
            string theProcess = "";
            try
            {
                theProcess = "Cloning OrderDetail";
                // MemberwiseClone makes a shallow copy: value fields are copied, while
                // reference-type fields, including any collections inherited from the base class,
                // are shared with the original. Zeroing the id makes Loaded false, so Save on the
                // clone inserts a new row.
                OrderDetail tempObject = (OrderDetail) this.MemberwiseClone();
                tempObject.orderDetailId = 0;
                return tempObject;
                
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        protected virtual bool IsOrderStatusValidForReissue(
            Commerce.Catalog.RewardType rewardType)
        {
            string theProcess = "Checking Order status";

            try
            {
                // Accepts only Shipped and Reissue; unlike the other reissue rules it sets no
                // message of its own.
                return //order status is shipped 
                    OrderStatusCode == OrderStatusCodes.Shipped.ToString()
                    // order status is reissued
                    || OrderStatusCode == OrderStatusCodes.Reissue.ToString();
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        protected virtual bool IsShipDateValidForReissue(
            Commerce.Catalog.RewardType rewardType)
        {
            string theProcess =
                "Checking Ship Date";

            try
            {
                // check if shipdate is null
                if (shipDate == DateTime.MinValue)
                {
                    messageText = 
                        "The item has not shipped.";
                    messageCode = "Business.Commerce.OrderDetail.IsShipDateValidForReissue.ItemNotShipped";
                    return false;
                }

                if (DateTime.Now
                    < this.shipDate.AddDays(rewardType.ReissueDays))
                {
                    messageText = rewardType.ReissueDays +
                        " days must pass, after shipment, before this order may be reissued";
                    messageCode = "Business.Commerce.OrderDetail.IsShipDateValidForReissue.ReissueDaysNotValid";
                    this.messageParams.Add("#m#ReissueDays#m#",
                        rewardType.ReissueDays);
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        protected virtual bool IsRewardValidForReissue(
            Commerce.Catalog.Reward reward)
        {
            string theProcess =
                "Checking Reward data";

            try
            {
                // check if reward rush shipping method code is missing
                if (reward.RushShippingMethodCode == "")
                {
                    this.messageText =
                        "The reward for this item has no rush shipping method defined.";
                    this.messageCode = "Business.Commerce.OrderDetail.IsRewardValidForReissue.RushShippingMethodCodeNotSpecified";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }

        }
        protected virtual bool IsRewardInventoryValidForReissue(
            Commerce.Catalog.RewardInventory rewardInventory)
        {
            string theProcess =
                "Checking Reward Inventory data";

            try
            {
                // check if reward inventory is discontinued
                if (rewardInventory.OnHandStatusCode == "DISCONT")
                {
                    this.messageText =
                        "There is not enough inventory available.";
                    this.messageCode = "Business.Commerce.OrderDetail." +
                        "IsRewardInventoryValidForReissue.InsufficientInventory";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }

        }


        /// <summary>
        /// Sets values for the save new procedure
        /// </summary>
        /// <param name="parameters"></param>
        protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
        {
            string theProcess = "";
            try
            {
                // Appends the insert procedure's inputs. Several unset values go as DBNull
                // instead: a MinValue ship date, and zero import, channel, statement, reissue
                // parent and redeemed values.
                theProcess = "Building parameters";
                parameters.Add(new SqlAccessor.Parameter("@Qty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, quantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@Points", SqlAccessor.DataTypes.Numeric,
                    SqlAccessor.ParamDirections.Input, points, 8));
                parameters.Add(new SqlAccessor.Parameter("@FulfillmentCd", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, fulfillmentCode, 128));
                parameters.Add(new SqlAccessor.Parameter("@RushShipFl", SqlAccessor.DataTypes.Bit,
                    SqlAccessor.ParamDirections.Input, rushShipFlag, 1));
                // ExpectedReturnQuantity is read through the virtual property here but through the
                // field in BuildSaveExistingParameters, so an override of the property affects
                // inserts only.
                parameters.Add(new SqlAccessor.Parameter("@ExpectedReturnQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, ExpectedReturnQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@UnloadReturnQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, unloadReturnQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@ReturnQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, returnQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@CancelQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, cancelQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@ShippedQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, shippedQuantity, 4));

                // A MinValue ship date is sent as DBNull, so an unshipped line stores no ship
                // date.
                if (shipDate != DateTime.MinValue)
                    parameters.Add(new SqlAccessor.Parameter("@ShipDt", SqlAccessor.DataTypes.SmallDateTime,
                        SqlAccessor.ParamDirections.Input, shipDate, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@ShipDt", SqlAccessor.DataTypes.SmallDateTime,
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));

                // @ShipMethod carries the description, while @ShippingMethodCode further down
                // carries the code.
                parameters.Add(new SqlAccessor.Parameter("@ShipMethod", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, this.ShipMethodDescription, 24));
                parameters.Add(new SqlAccessor.Parameter("@Shipper", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, shipper, 24));
                parameters.Add(new SqlAccessor.Parameter("@TrackingNumber", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, trackingNumber, 32));

                // An unset last change date is replaced with the current time and the field itself
                // is updated, so the object keeps the value that was sent.
                if (lastChangeDate == DateTime.MinValue)
                    lastChangeDate = DateTime.Now;

                parameters.Add(new SqlAccessor.Parameter("@LastChgDt", SqlAccessor.DataTypes.DateTime,
                    SqlAccessor.ParamDirections.Input, lastChangeDate, 8));
                parameters.Add(new SqlAccessor.Parameter("@AdditionalInfo1", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, additionalInfo1, 128));
                parameters.Add(new SqlAccessor.Parameter("@AdditionalInfo2", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, additionalInfo2, 128));
                parameters.Add(new SqlAccessor.Parameter("@ReissueCount", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, reIssueCount, 4));
                parameters.Add(new SqlAccessor.Parameter("@ReissueableFl", SqlAccessor.DataTypes.Bit,
                    SqlAccessor.ParamDirections.Input, reIssuableFlag, 1));
                parameters.Add(new SqlAccessor.Parameter("@ChannelOrderNo",
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, channelOrderNo, 128));
                parameters.Add(new SqlAccessor.Parameter("@ChannelOrderDetailNo",
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, channelOrderDetailNo, 128));
                parameters.Add(new SqlAccessor.Parameter("@OrderID", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, orderId, 4));
                parameters.Add(new SqlAccessor.Parameter("@AwardInventoryID", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, rewardInventoryId, 4));

                // Zero import, channel and statement batch ids go as DBNull, so 0 is never stored
                // in those columns.
                if (importBatchId != 0)
                    parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, importBatchId, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
                

                parameters.Add(new SqlAccessor.Parameter("@OrderStatusCode", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, orderStatusCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@AccountID", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, accountId, 4));
                parameters.Add(new SqlAccessor.Parameter("@AccountHistoryTypeCode", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, accountHistoryTypeCode, 24));

                if (channelBatchId != 0)
                    parameters.Add(new SqlAccessor.Parameter("@ChannelBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, channelBatchId, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@ChannelBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));

                parameters.Add(new SqlAccessor.Parameter("@ShippingMethodCode",
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, shipMethodCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@PointTypeCode",
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, pointTypeCode, 24));

                if (statementBatchId != 0)
                    parameters.Add(new SqlAccessor.Parameter("@StmtBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, statementBatchId, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@StmtBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));

                // Like the last change date, an unset status date becomes the current time and is
                // written back to the field.
                if (orderStatusDate == DateTime.MinValue)
                    orderStatusDate = DateTime.Now;
                parameters.Add(new SqlAccessor.Parameter("@OrderStatusDt",
                    SqlAccessor.DataTypes.DateTime,
                    SqlAccessor.ParamDirections.Input, orderStatusDate, 8));
                parameters.Add(new SqlAccessor.Parameter("@RushShipFee", 
                    SqlAccessor.DataTypes.Decimal,
                    SqlAccessor.ParamDirections.Input, rushShipFee, 4));
                // The fee and payment types are passed as PointTypeCodes values to VarChar
                // parameters; SetValues reads the same columns back as text and parses them.
                parameters.Add(new SqlAccessor.Parameter("@RushShipFeePointTypeCode",
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, RushShipFeePointTypeCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@AddlPayment",
                    SqlAccessor.DataTypes.Decimal,
                    SqlAccessor.ParamDirections.Input, additionalPayment, 4));
                parameters.Add(new SqlAccessor.Parameter("@AddlPaymentPointTypeCode",
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, AddlPaymentPointTypeCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@PendingReturnQty",
                    SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, pendingReturnQuantity));
                // Sent even when 0; only Cancel assigns AccountHistoryID in this class.
                parameters.Add(new SqlAccessor.Parameter("@AccountHistoryID",
                    SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, accountHistoryID, 20));
                // 0 marks a line with no reissue parent and is sent as DBNull.
                if (reissueParentOrderDetailId == 0)
                    parameters.Add(new SqlAccessor.Parameter("@reissueParentOrderDetailId",
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, DBNull.Value));
                else
                    parameters.Add(new SqlAccessor.Parameter("@reissueParentOrderDetailId",
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, reissueParentOrderDetailId));
				// A zero redeemed value is sent as DBNull, so 0 and unset are stored the same way.
				if (redeemedValue == 0)
					parameters.Add(new SqlAccessor.Parameter("@RedeemedValue",
						SqlAccessor.DataTypes.Numeric,
						SqlAccessor.ParamDirections.Input, DBNull.Value));
				else
					parameters.Add(new SqlAccessor.Parameter("@RedeemedValue",
						SqlAccessor.DataTypes.Numeric,
						SqlAccessor.ParamDirections.Input, redeemedValue, 8));
			}
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        
        /// <summary>
        /// Sets values for the save existing procedure
        /// </summary>
        /// <param name="parameters"></param>
        protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
        {
            string theProcess = "";
            try
            {
                // Same list as BuildSaveNewParameters with @OrderDetailID first to identify the
                // row, and the same DBNull and current-time substitutions; a parameter added to
                // one builder needs adding to the other to keep insert and update in step.
                theProcess = "Building parameters";
                parameters.Add(new SqlAccessor.Parameter("@OrderDetailID", 
                    SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, orderDetailId, 4));
                parameters.Add(new SqlAccessor.Parameter("@Qty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, quantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@Points", SqlAccessor.DataTypes.Numeric,
                    SqlAccessor.ParamDirections.Input, points, 8));
                parameters.Add(new SqlAccessor.Parameter("@FulfillmentCd", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, fulfillmentCode, 128));
                parameters.Add(new SqlAccessor.Parameter("@RushShipFl", SqlAccessor.DataTypes.Bit,
                    SqlAccessor.ParamDirections.Input, rushShipFlag, 1));
                parameters.Add(new SqlAccessor.Parameter("@ExpectedReturnQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, expectedReturnQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@UnloadReturnQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, unloadReturnQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@ReturnQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, returnQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@CancelQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, cancelQuantity, 4));
                parameters.Add(new SqlAccessor.Parameter("@ShippedQty", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, shippedQuantity, 4));

                if (shipDate != DateTime.MinValue)
                    parameters.Add(new SqlAccessor.Parameter("@ShipDt", SqlAccessor.DataTypes.SmallDateTime,
                        SqlAccessor.ParamDirections.Input, shipDate, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@ShipDt", SqlAccessor.DataTypes.SmallDateTime,
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));

                parameters.Add(new SqlAccessor.Parameter("@ShipMethod", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, this.ShipMethodDescription, 24));
                parameters.Add(new SqlAccessor.Parameter("@Shipper", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, shipper, 24));
                parameters.Add(new SqlAccessor.Parameter("@TrackingNumber", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, trackingNumber, 32));

                if (lastChangeDate == DateTime.MinValue)
                    lastChangeDate = DateTime.Now;
                parameters.Add(new SqlAccessor.Parameter("@LastChgDt", SqlAccessor.DataTypes.DateTime,
                    SqlAccessor.ParamDirections.Input, lastChangeDate, 8));
                parameters.Add(new SqlAccessor.Parameter("@AdditionalInfo1", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, additionalInfo1, 128));
                parameters.Add(new SqlAccessor.Parameter("@AdditionalInfo2", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, additionalInfo2, 128));
                parameters.Add(new SqlAccessor.Parameter("@ReissueCount", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, reIssueCount, 4));
                parameters.Add(new SqlAccessor.Parameter("@ReissueableFl", SqlAccessor.DataTypes.Bit,
                    SqlAccessor.ParamDirections.Input, reIssuableFlag, 1));
                parameters.Add(new SqlAccessor.Parameter("@ChannelOrderNo", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, channelOrderNo, 128));
                parameters.Add(new SqlAccessor.Parameter("@ChannelOrderDetailNo", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, channelOrderDetailNo, 128));
                parameters.Add(new SqlAccessor.Parameter("@OrderID", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, orderId, 4));
                parameters.Add(new SqlAccessor.Parameter("@AwardInventoryID", SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, rewardInventoryId, 4));

                if (importBatchId != 0)
                    parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", 
                        SqlAccessor.DataTypes.Int, 
                        SqlAccessor.ParamDirections.Input, importBatchId, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@ImportBatchID", 
                        SqlAccessor.DataTypes.Int, 
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
                
                parameters.Add(new SqlAccessor.Parameter("@OrderStatusCode", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, orderStatusCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@AccountID", 
                    SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, accountId, 4));
                parameters.Add(new SqlAccessor.Parameter("@AccountHistoryTypeCode", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, accountHistoryTypeCode, 24));

                if (channelBatchId != 0)
                    parameters.Add(new SqlAccessor.Parameter("@ChannelBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, channelBatchId, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@ChannelBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));

                parameters.Add(new SqlAccessor.Parameter("@ShippingMethodCode", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, shipMethodCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@PointTypeCode", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, pointTypeCode, 24));

                if (statementBatchId != 0)
                    parameters.Add(new SqlAccessor.Parameter("@StmtBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, statementBatchId, 4));
                else
                    parameters.Add(new SqlAccessor.Parameter("@StmtBatchID", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, DBNull.Value, 4));

                if (orderStatusDate == DateTime.MinValue)
                    orderStatusDate = DateTime.Now;
                parameters.Add(new SqlAccessor.Parameter("@OrderStatusDt", 
                    SqlAccessor.DataTypes.DateTime,
                    SqlAccessor.ParamDirections.Input, orderStatusDate, 8));
                parameters.Add(new SqlAccessor.Parameter("@RushShipFee", 
                    SqlAccessor.DataTypes.Decimal,
                    SqlAccessor.ParamDirections.Input, rushShipFee, 4));
                parameters.Add(new SqlAccessor.Parameter("@RushShipFeePointTypeCode", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, RushShipFeePointTypeCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@AddlPayment", 
                    SqlAccessor.DataTypes.Decimal,
                    SqlAccessor.ParamDirections.Input, additionalPayment, 4));
                parameters.Add(new SqlAccessor.Parameter("@AddlPaymentPointTypeCode", 
                    SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, AddlPaymentPointTypeCode, 24));
                parameters.Add(new SqlAccessor.Parameter("@PendingReturnQty", 
                    SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, pendingReturnQuantity));
                parameters.Add(new SqlAccessor.Parameter("@AccountHistoryID", 
                    SqlAccessor.DataTypes.Int,
                    SqlAccessor.ParamDirections.Input, accountHistoryID, 20));
                if (reissueParentOrderDetailId == 0)
                    parameters.Add(new SqlAccessor.Parameter("@reissueParentOrderDetailId", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, DBNull.Value));
                else
                    parameters.Add(new SqlAccessor.Parameter("@reissueParentOrderDetailId", 
                        SqlAccessor.DataTypes.Int,
                        SqlAccessor.ParamDirections.Input, reissueParentOrderDetailId));
				if (redeemedValue == 0)
					parameters.Add(new SqlAccessor.Parameter("@RedeemedValue",
						SqlAccessor.DataTypes.Numeric,
						SqlAccessor.ParamDirections.Input, DBNull.Value));
				else
					parameters.Add(new SqlAccessor.Parameter("@RedeemedValue",
						SqlAccessor.DataTypes.Numeric,
						SqlAccessor.ParamDirections.Input, redeemedValue, 8));
			}
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        /// <summary>
        /// Builds the tracking URL from values received from the database
        /// this makes it so the updater does not have to use concat strings
        /// to build a URL
        /// </summary>
        /// <returns>string</returns>
        protected virtual string BuildTrackingUrl(string shippingMethodCode)
        {
            string theProcess = "";
            string rtnCode = "";
            try
            {
                // Concatenates prefix, tracking number and suffix as stored, so prefix P, number
                // 123 and suffix S give P123S, and a line without prefix or suffix yields the bare
                // number. One fulfillment code returns the tracking number alone; a null or empty
                // tracking number yields an empty string.
                theProcess = "Checking tracking number";
                if (trackingNumber != null && trackingNumber != "")
                {
                    theProcess = "Building tracking number";
                    if (FulfillmentCode == "TRAVELOCITY")
                    {
                        rtnCode = TrackingNumber;
                    }
                	else
                    {
                        rtnCode = trackingUrlPrefix + trackingNumber + trackingUrlSuffix;
                    }
                }
                return rtnCode;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        

        /// <summary>
        /// The checks short-circuit in this order, so only the first failure's message is set.
        /// </summary>
        protected virtual bool IsValidForSave()
        {
            string theProcess = "Checking is valid for save";

            try
            {
                // Each failing check sets messageNumber 100 with its own text and code. The point
                // type and history type checks trim their fields in place, and only when every
                // earlier check has passed.
                return IsValidQuantity()
                    && IsValidOrderId()
                    && IsValidOrderStatusCode()
                    && IsValidAccountId()
                    && IsValidAccountHistoryTypeCode()
                    && IsValidPointTypeCode()
                    && IsValidRewardInventoryId();

            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        
        protected virtual bool IsValidForSaveExisting()
        {
            try
            {
                // Separate hooks for update and insert, so an override can add rules to one
                // without the other; here both apply the full IsValidForSave chain.
                return this.IsValidForSave();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        protected virtual bool IsValidForSaveNew()
        {
            try
            {
                return this.IsValidForSave();
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }


        protected virtual bool IsValidPointTypeCode()
        {
            string theProcess = "";
            try
            {
                theProcess = "Validating Point Type Code";
                // Normalizes as it validates: null becomes empty and surrounding whitespace is
                // trimmed from the field itself, so " A " is saved as "A". Blank fails, and so
                // does a value failing IsValidVarChar with the 24 limit, reported as too long.
                if (pointTypeCode == null)
                {
                    pointTypeCode = "";
                }
                pointTypeCode = pointTypeCode.Trim();
                if (pointTypeCode.Length == 0)
                {
                    messageNumber = 100;
                    messageText =
                        "Point Type Code must have a value.";
                    messageCode = "Business.Commerce.OrderDetail." +
                        "IsValidPointTypeCode.PointTypeCodeNotSpecified";
                    return false;
                }
                if (!SqlAccessor.IsValidVarChar(pointTypeCode, 24))
                {
                    messageNumber = 100;
                    messageText =
                        "Point Type Code too long.";
                    messageCode =
                        "Business.Commerce.OrderDetail." +
                        "IsValidPointTypeCode.PointTypeCodeTooLong";
                    return false;
                }
                return true;
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
		protected virtual bool IsValidRewardInventoryId()
		{
			string theProcess =
				"Checking is valid rewardInventory id";

			try
			{
				theProcess = "Checking RewardInventoryId";
				// Only 0 is refused.
				if (rewardInventoryId.Equals(0))
				{
					messageNumber = 100;
					messageText = "The Reward Inventory ID is required";
					messageCode = "Business.Commerce.OrderDetail.IsValidRewardInventoryId.RewardInventoryIdNotSpecified";
					return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				throw new Toolkit.VaultException(ex, "", theProcess, true, false);
			}
		}
        protected virtual bool IsValidAccountHistoryTypeCode()
        {
            string theProcess = "";

            try
            {
                theProcess = "Validating AccountHistory Type Code";
                // Same null-to-empty, trim and 24-limit rules as the point type code, and it also
                // rewrites the field.
                if (accountHistoryTypeCode == null)
                {
                    accountHistoryTypeCode = "";
                }
                accountHistoryTypeCode = accountHistoryTypeCode.Trim();
                if (accountHistoryTypeCode.Length == 0)
                {
                    messageNumber = 100;
                    messageText =
                        "AccountHistory Type Code must have a value.";
                    messageCode =
                        "Business.Commerce.OrderDetail." +
                        "IsValidAccountHistoryTypeCode.AccountHistoryTypeCodeNotSpecified";
                    return false;
                }
                if (!SqlAccessor.IsValidVarChar(accountHistoryTypeCode, 24))
                {
                    messageNumber = 100;
                    messageText =
                        "AccountHistory Type Code too long.";
                    messageCode =
                        "Business.Commerce.OrderDetail." +
                        "IsValidAccountHistoryTypeCode.AccountHistoryTypeCodeTooLong";
                    return false;
                }
                return true;
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }
        
        protected virtual bool IsValidOrderDetailId()
        {
            string theProcess =
                "Checking OrderDetailId";

            try
            {
                // Load uses this to decide whether to query; it refuses only 0, whereas Loaded
                // needs a value above 0.
                return this.orderDetailId != 0;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }

        }

        protected virtual bool IsValidOrderId()
        {
            string theProcess = "Checking is valid order id";

            try
            {
                theProcess = "Checking OrderId";
                // Only 0 fails; whether the order exists is not checked here.
                if (orderId.Equals(0))
                {
                    messageNumber = 100;
                    messageText = "The Order ID is required";
                    messageCode = "Business.Commerce.OrderDetail.IsValidOrderId.OrderIdNotSpecified";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        protected virtual bool IsValidOrderStatusCode()
        {
            string theProcess = "";

            try
            {
                theProcess =
                    "Checking the order status property for validation";
                // Null fails, but unlike the two code checks an empty string passes and the value
                // is not trimmed.
                if (orderStatusCode == null)
                {
                    messageNumber = 100;
                    messageText = "Please assign the OrderStatusCode property.";
                    messageCode = "Business.Commerce.OrderDetail." +
                        "IsValidOrderStatusCode.OrderStatusCodeNotSpecified";
                    return false;
                }
                if (!SqlAccessor.IsValidVarChar(orderStatusCode, 24))
                {
                    messageNumber = 100;
                    messageText = "The OrderStatusCode length is over 24 characters.";
                    messageCode = "Business.Commerce.OrderDetail." +
                        "IsValidOrderStatusCode.OrderStatusCodeTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        protected virtual bool IsValidAccountId()
        {
            string theProcess = "";
            try
            {
                theProcess = "Checking AccountId";
                // Only 0 fails.
                if (accountId.Equals(0))
                {
                    messageNumber = 100;
                    messageText =
                        "The Account ID is required";
                    messageCode =
                        "Business.Commerce.OrderDetail.IsValidAccountId.AccountIdNotSpecified";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        protected virtual bool IsValidQuantity()
        {
            string theProcess = "";
            try
            {
                theProcess = "Checking Quantity";
                // Only 0 fails.
                if (quantity.Equals(0))
                {
                    messageNumber = 100;
                    messageText =
                        "The Quantity is required";
                    messageCode =
                        "Business.Commerce.OrderDetail.IsValidQuantity.QuantityNotSpecified";
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
        }

        /// <summary>
        /// Saves a new order detail.
        /// </summary>
        protected virtual void SaveNew()
        {
            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            ArrayList parameters = null;
            try
            {
                // If IsValidForSaveNew fails nothing is written and the validator's 100 message
                // stands. On success the number RunSPReturnNumber returns for "@OrderDetailID"
                // becomes orderDetailId, so Loaded turns true and the next Save updates this row.
                mySqlAccessor = new SqlAccessor(this.ConnectionStringKey);
                //  <validate>
                if (IsValidForSaveNew())
                {
                    theProcess = "Creating instances of objects";
                    parameters = new ArrayList();
                    this.BuildSaveNewParameters(ref parameters);

                    theProcess = "Creating Order Detail Record";
                    orderDetailId = mySqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@OrderDetailID", ref parameters);

                    // The "new" transaction has been succeded
                    messageNumber = 0;
                    messageText = "OrderDetail " + orderDetailId.ToString() + " was inserted successfully.";
                    messageCode = "Business.Commerce.OrderDetail.SaveNew.OrderDetailInsertSuccessful";
                    messageParams.Add("#m#OrderDetailId#m#", orderDetailId);

                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                parameters = null;
                mySqlAccessor = null;
            }
        }

        /// <summary>
        /// Saves a new order detail within a transaction.
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="trans"></param>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            ArrayList parameters = null;
            try
            {
                // Same as SaveNew but inside the caller's connection and transaction; Cancel and
                // Reissue reach it through Save(ref, ref) for new lines and check messageNumber
                // afterwards.
                mySqlAccessor = new SqlAccessor(this.ConnectionStringKey);
                //  <validate>
                if (IsValidForSaveNew())
                {
                    theProcess = "Creating instances of objects";
                    parameters = new ArrayList();
                    this.BuildSaveNewParameters(ref parameters);

                    theProcess = "Creating Order Detail Record within a transaction";
                    orderDetailId =
                        mySqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@OrderDetailID",
                            ref parameters, ref conn, ref trans);

                    // The "new" transaction has been succeded
                    messageNumber = 0;
                    messageText = "OrderDetail " + orderDetailId.ToString() + " was inserted successfully.";
                    messageCode = "Business.Commerce.OrderDetail.SaveNew.OrderDetailInsertSuccessful";
                    messageParams.Add("#m#OrderDetailId#m#", orderDetailId);
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                parameters = null;
                mySqlAccessor = null;
            }
        }

        protected virtual int SaveNewAccountHistory(string comment,
            string accountHistoryTypeCode, ref SqlConnection conn, ref SqlTransaction trans)
        {
            string theProcess = "";
            Order myOrder = null;
            Membership.AccountHistory accountHistoryObject = null;
            
            try
            {
                // Writes one history record with the given comment and type, copying account,
                // logon user and source code from this line, then links it to this line's order,
                // both inside the caller's transaction. Returns the new history id, or 0 with
                // messageNumber 1000 on any failure; the callers in this class check
                // messageNumber, not the return value.
                theProcess = "Inserting new order history record";
                accountHistoryObject = Membership.Factory.CurrentFactory.CreateAccountHistory();
                accountHistoryObject.FollowUp = false;
                accountHistoryObject.Comment = comment;
                accountHistoryObject.AccountId = this.accountId;
                accountHistoryObject.AccountHistoryTypeCode = accountHistoryTypeCode;
                accountHistoryObject.LogonUser = this.logonUser;
                accountHistoryObject.SourceCode = this.sourceCode;
               
                theProcess = "Saving account history record";
                accountHistoryObject.Save(ref conn, ref trans);
                // check if account history save failed
                if (accountHistoryObject.MessageNumber != 0)
                {
                    messageText = "Account history record could not be created." +
                        accountHistoryObject.MessageText;
                    messageCode = "Business.Commerce.OrderDetail.SaveNewAccountHistory.SaveAccountHistoryFailed";
                    messageParams.Add("#mc#AccountHistoryMessage#mc#",
                        accountHistoryObject.MessageCode);
                    messageNumber = 1000;
                    return 0;
                }

                // The order is loaded only to call its association method; a failed load copies
                // the order's messages and returns 0 after the history record has already been
                // saved in the transaction.
                myOrder = Commerce.Factory.CurrentFactory.CreateOrder();
                myOrder.Load(this.OrderId);

                // check if order object failed
                if (myOrder.MessageNumber != 0)
                {
                    messageText = myOrder.MessageText;
                    messageCode = myOrder.MessageCode;
                    messageParams = myOrder.MessageParams;
                    messageNumber = 1000;
                    return 0;
                }

                // Save a new Order-AccountHistory association
                myOrder.SaveNewOrderAccountHistory(accountHistoryObject.AccountHistoryId,
                    ref conn, ref trans);

                // check if order - account history association failed
                if (myOrder.MessageNumber != 0)
                {
                    messageText = "Order association for new account history record could not be created." +
                        myOrder.MessageText;
                    messageCode = "Business.Commerce.OrderDetail.SaveNewAccountHistory.SaveOrderAssociationFailed";
                    messageParams.Add("#mc#OrderMessage#mc#",
                        myOrder.MessageCode);
                    messageNumber = 1000;
                    return 0;
                }

                // return history id;
                return accountHistoryObject.AccountHistoryId;

            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                myOrder = null;
                accountHistoryObject = null;
            }
        }

        [Obsolete("This functionality is now handled by a trigger" +
            " on the OrderDetail table", false)]
        protected virtual void SaveNewHistory(ref SqlConnection conn, ref SqlTransaction trans)
        {
            // Marked Obsolete as a warning only; the body just zeroes messageNumber and
            // messageText.
            try
            {
                messageNumber = 0;
                messageText = "";
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", "Save New History", true, false);
            }
        }
        /// <summary>
        /// Updates an existing order detail record.
        /// </summary>
        protected virtual void SaveExisting()
        {
            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            ArrayList parameters = null;
            try
            {
                mySqlAccessor = new SqlAccessor(this.ConnectionStringKey);
                // Updates the row identified by @OrderDetailID with the full field list; when
                // validation fails nothing runs and the validator's 100 message stands.
                if (IsValidForSaveExisting())
                {
                    theProcess = "Creating instances of objects";
                    parameters = new ArrayList();
                    BuildSaveExistingParameters(ref parameters);

                    theProcess = "Updating OrderDetail record: " + orderDetailId.ToString();
                    mySqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

                    // The update transaction has been succeded
                    messageNumber = 0;
                    messageText = "OrderDetail " + orderDetailId.ToString() + " was updated successfully.";
                    messageCode = "Business.Commerce.OrderDetail.SaveExisting.OrderDetailUpdateSuccessful";
                    messageParams.Add("#m#OrderDetailId#m#", orderDetailId);
                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                parameters = null;
                mySqlAccessor = null;
            }
        }

        /// <summary>
        /// Updates an existing order detail record within a transaction.
        /// </summary>
        /// <param name="conn">a valid connection</param>
        /// <param name="trans">a pending transaction</param>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            string theProcess = "";
            SqlAccessor mySqlAccessor = null;
            ArrayList parameters = null;
            try
            {
                mySqlAccessor = new SqlAccessor(this.ConnectionStringKey);
                // The path Save(ref, ref) takes for a loaded line, which is how Cancel, Reset,
                // Reissue and Return write their line updates into the same transaction as their
                // history and related-line writes.
                if (IsValidForSaveExisting())
                {
                    theProcess = "Creating instances of objects";
                    parameters = new ArrayList();
                    BuildSaveExistingParameters(ref parameters);

                    theProcess = "Updating Order Detail Record within a transaction: " + orderDetailId.ToString();
                    mySqlAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                    // The update transaction has been succeded
                    messageNumber = 0;
                    messageText = "OrderDetail " + orderDetailId.ToString() + " was updated successfully.";
                    messageCode = "Business.Commerce.OrderDetail.SaveExisting.OrderDetailUpdateSuccessful";
                    messageParams.Add("#m#OrderDetailId#m#", orderDetailId);

                }
            }
            catch (Toolkit.VaultException ex)
            {
                ex.Handle();
                throw ex;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", theProcess, true, false);
            }
            finally
            {
                parameters = null;
                mySqlAccessor = null;
            }
        }
        #endregion

        /// <summary>
        /// The new modifier hides base constants of the same names. Return uses TooManyReturned,
        /// while the rule methods write the same numbers as literals: 2000 for return rules, 2001
        /// for reissue rules, 2002 for an exhausted return count.
        /// </summary>
        public class Messages : Toolkit.VaultCollectionBase.Messages
        {
            public new const int CannotReturn = 2000;
            public new const int CannotReissue = 2001;
            public new const int TooManyReturned = 2002;
        }
    }
}
