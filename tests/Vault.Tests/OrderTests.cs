/*
 * Takes orders through their life against the database. A cart becomes an Order whose Save writes
 * the order, its lines and a first status history row; OrderDetail then cancels, returns, reissues
 * or resets a line; and the collections look orders, lines, histories and lookup tables back up.
 * Rows that other areas own, namely accounts, reward types, rewards with inventory and fees, are
 * inserted with SQL through helpers that return the new ids. Results are checked both through
 * fresh objects loaded by id and with SQL against the tables. Return and reissue tests start from
 * a line put through Ship.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;
using static Vault.Tests.TestSupport;
using CommerceFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// Orders placed from a cart, order service (cancel, return, reissue, reset) and the order
	/// look-ups, through SqlClient, the SQL Server stand-in and PostgreSQL. Accounts and rewards,
	/// which other areas own, are put in with plain SQL.
	/// </summary>
	public class OrderTests
	{
		private static CommerceFactory F { get { return CommerceFactory.CurrentFactory; } }

		private static int MakeAccount()
		{
			// Inserts an account with enrollment status A and returns its new accountid through
			// RETURNING.
			return SqlInt("INSERT INTO account (externalaccount, enrollmentstatuscode, createdt) VALUES (@p0"
				+ ", 'A', now()) RETURNING accountid", Unique("A"));
		}

		/// <summary>A reward of a new reward type, with one inventory; returns the reward id.</summary>
		private static int MakeReward(string orderStatusCode = "Pending", int reissueCount = 0, bool returnable = false,
			string onHand = "ONHAND", string rushMethod = "")
		{
			// The reward type sets the status that new lines of this reward start in (an unknown
			// one makes the order's Save throw) and how many reissues a line may have.
			int typeId = SqlInt("INSERT INTO awardtype (awardtypename, orderstatuscode, reissuecount, reissuedays, code) VALUES ('T', "
				+ "@p0, @p1, 0, @p2) RETURNING awardtypeid", orderStatusCode, reissueCount, Unique("T"));
			// Each reward costs 250 points and ships GROUND; rushMethod is the method a reissued
			// line ships by, as the reissue test shows.
			int rewardId = SqlInt("INSERT INTO award (name, points, awardtypeid, fulfillmentchannelcd, shippingmethodcd, rushshippingmethodcd, returnablefl) VALUES ("
				+ "@p0, 250, @p1, 'VENDOR', 'GROUND', @p2, @p3) RETURNING awardid", Unique("Lamp "), typeId, rushMethod, returnable);
			// The inventory's on-hand status decides availability: DISCONT still lets the cart add
			// the reward but makes the order's Save fail with ItemUnavailable.
			Sql("INSERT INTO awardinventory (awardid, name, productcd, onhandstatuscode) VALUES (@p0, 'Lamp', "
				+ "@p1, @p2) RETURNING 1", rewardId, Unique("P"), onHand);
			return rewardId;
		}

		/// <summary>
		/// Adds the reward and asserts that both the return value and MessageNumber are 0, then
		/// fills the shipping fields. address1 lets a test ship to a post office box.
		/// </summary>
		private static ShoppingCart MakeCart(int rewardId, int quantity, string address1 = "12 Elm Street")
		{
			ShoppingCart cart = F.CreateShoppingCart();
			cart.CustomerId = 7;
			Assert.Equal(0, cart.Add(rewardId, quantity));
			Assert.Equal(0, cart.MessageNumber);
			cart.ShippingFirstName = "Ada";
			cart.ShippingLastName = Unique("Byron");
			cart.ShippingAddress1 = address1;
			cart.ShippingCity = "Springfield";
			cart.ShippingStateProv = "IL";
			cart.ShippingPostalCode = "62701";
			cart.ShippingCountryCode = "USA";
			cart.ShippingTelephone = "2175550100";
			cart.ShippingEmailAddress = "ada@example.com";
			return cart;
		}

		private static Order PlaceOrder(int accountId, int rewardId, int quantity = 1, string address1 = "12 Elm Street")
		{
			// Saves an order for the account as user web and asserts that it succeeded, so callers
			// can use OrderId and Details at once.
			Order order = F.CreateOrder(MakeCart(rewardId, quantity, address1));
			order.AccountId = accountId;
			order.LogonUser = "web";
			order.Save();
			Assert.Equal(0, order.MessageNumber);
			return order;
		}

		private static OrderDetail LoadDetail(int orderDetailId)
		{
			// Returns a fresh copy of the line, with LogonUser set to clerk, for the service calls
			// that follow.
			OrderDetail detail = F.CreateOrderDetail();
			detail.Load(orderDetailId);
			Assert.Equal(0, detail.MessageNumber);
			detail.LogonUser = "clerk";
			return detail;
		}

		/// <summary>Marks the line shipped the day before, through the library.</summary>
		private static OrderDetail Ship(Order order)
		{
			OrderDetail detail = LoadDetail(order.Details[0].OrderDetailId);
			// The full quantity ships with yesterday's date, the shipped state that Return and
			// Reissue are tested from.
			detail.ShippedQuantity = detail.Quantity;
			detail.ShipDate = DateTime.Now.AddDays(-1);
			detail.OrderStatusCode = OrderStatusCodes.Shipped.ToString();
			detail.Save();
			Assert.Equal(0, detail.MessageNumber);
			return detail;
		}

		private static List<string> HistoryCodes(int orderDetailId)
		{
			// Returns the status codes of the line's history rows in the order the collection
			// gives them; tests compare the whole sequence, such as Pending then OrderCanceled.
			OrderDetailHistories histories = F.CreateOrderDetailHistories();
			histories.Filter.Add(OrderDetailHistories.FilterOptions.OrderDetailID, orderDetailId);
			histories.Load();
			return histories.Cast<OrderDetailHistory>().Select(h => h.OrderStatusCode).ToList();
		}

		#region Placing an order

		[Fact]
		public void AnOrderFromACartSavesWithItsDetailsAndReadsBackById()
		{
			int accountId = MakeAccount();
			int rewardId = MakeReward();
			ShoppingCart cart = MakeCart(rewardId, 2);
			PaymentCreditCard card = F.CreatePaymentCreditCard();
			card.NameOnCard = "Ada Byron";
			// The full card number is saved; reading the order back gives it masked to the last
			// four digits.
			card.CardNumber = "4111111111111111";
			card.PaymentType = "Visa";
			card.AuthorizationCode = "A1";
			card.IsAuthorizationSuccess = true;
			cart.CreditCard = card;

			Order order = F.CreateOrder(cart);
			order.AccountId = accountId;
			order.Save();

			Assert.Equal(0, order.MessageNumber);
			Order read = F.CreateOrder(order.OrderId);
			// Load is asked for OrderDetails, so the lines come back with the order.
			read.Load(order.OrderId, Order.AssociatedObjects.OrderDetails);
			Assert.Equal(0, read.MessageNumber);
			Assert.Equal(accountId, read.AccountId);
			Assert.Equal(7, read.CustomerId);
			Assert.Equal(cart.ShippingLastName, read.LastName);
			Assert.Equal("Springfield", read.ShipAddress.City);
			Assert.Equal("XXXX-XXXX-XXXX-1111", read.CreditCard.CardNumber);
			Assert.Equal("A1", read.CreditCard.AuthorizationCode);
			Assert.True(read.CreditCard.IsAuthorizationSuccess);
			OrderDetail detail = Assert.Single(read.Details.Cast<OrderDetail>());
			Assert.Equal(2, detail.Quantity);
			// Points holds the reward's 250 per unit, not 250 × 2. A new line starts with one
			// Pending history row.
			Assert.Equal(250m, detail.Points);
			Assert.Equal(rewardId, detail.RewardId);
			Assert.Equal("Pending", detail.OrderStatusCode);
			Assert.Equal("GROUND", detail.ShipMethodCode);
			Assert.Equal(accountId, detail.AccountId);
			Assert.Equal(new[] { "Pending" }, HistoryCodes(detail.OrderDetailId));
		}

		[Fact]
		public void SaveIsRefusedWithoutAnAccountOrWhenACartRewardIsDiscontinued()
		{
			Order noAccount = F.CreateOrder(MakeCart(MakeReward(), 1));
			// Without an account the save is refused with MessageNumber 100, and the order isn't
			// loaded.
			noAccount.Save();
			Assert.Equal(100, noAccount.MessageNumber);
			Assert.Equal("Business.Commerce.Order.IsValidAccountId.AccountIdNotSpecified", noAccount.MessageCode);
			Assert.False(noAccount.Loaded);

			// The cart accepted the discontinued reward; the check only happens at Save.
			Order discontinued = F.CreateOrder(MakeCart(MakeReward(onHand: "DISCONT"), 1));
			discontinued.AccountId = MakeAccount();
			discontinued.Save();
			Assert.Equal(ShoppingCart.Messages.ItemUnavailable, discontinued.MessageNumber);
			Assert.False(discontinued.Loaded);
		}

		[Fact]
		public void ADetailThatFailsRollsBackTheWholeOrder()
		{
			int accountId = MakeAccount();
			Order order = F.CreateOrder(MakeCart(MakeReward(orderStatusCode: "NoSuchStatus"), 1));
			order.AccountId = accountId;

			// An unknown starting status makes the line fail, so Save throws. No order row is left
			// for the account, so the order was rolled back with its line.
			VaultException exception = Assert.Throws<VaultException>(() => order.Save());

			Assert.Contains("No order status has the code NoSuchStatus", exception.ToString());
			Assert.Equal(0, SqlInt("SELECT count(*)::int4 FROM orders WHERE accountid = @p0", accountId));
		}

		#endregion

		#region Order service

		[Fact]
		public void AnOrderSpendsThePrimaryPointsAndItsFeesAndCancelSavesTheLineAndGivesThemBack()
		{
			int accountId = MakeAccount();
			Sql("INSERT INTO adjustment (adjustmentdt, effectivedt, points, accountid, sourcecode, pointtypeid) SELECT now(), now(), "
				+ "1000, @p0, 'W', pointtypeid FROM pointtype WHERE code = 'Primary' RETURNING 1", accountId);
			int rewardId = MakeReward();
			// A 15-point AgencyService fee is tied to the reward, and AdditionalChargesFlag makes
			// the order charge it per unit: 3 × 15 = 45.
			Sql("WITH f AS (INSERT INTO fee (amount, feetypeid, code, name, paymentmethodtypecode, pointtypecode) SELECT 15, feetypeid, @p0, "
				+ "'Fee', 'POINTS', 'Primary' FROM feetype WHERE code = 'AgencyService' RETURNING feeid) "
				+ "INSERT INTO awardfeeassociation (awardid, feeid) SELECT @p1, feeid FROM f RETURNING 1", Unique("F"), rewardId);
			ShoppingCart cart = MakeCart(rewardId, 3);
			cart.AdditionalChargesFlag = true;
			Order order = F.CreateOrder(cart);
			order.AccountId = accountId;
			order.Save();
			OrderDetail detail = LoadDetail(order.Details[0].OrderDetailId);
			Assert.Equal(45m, detail.AdditionalPayment);
			// Worked numbers: 1000 points credited, less 3 × 250 for the reward and 3 × 15 for the
			// fee, leaves 1000 − 750 − 45 = 205.
			Assert.Equal(205m, CurrencyEngineTests.Available(accountId));

			// Cancel cancels all 3 units and gives back both the points and the fee, so the
			// balance is 1000 again. It also writes an OrderCanceled history row and records
			// account history of type CancelPending.
			detail.Cancel();
			Assert.Equal(0, detail.MessageNumber);
			Assert.True(detail.AccountHistoryID > 0);

			Assert.Equal(1000m, CurrencyEngineTests.Available(accountId));
			OrderDetail read = LoadDetail(detail.OrderDetailId);
			Assert.Equal("OrderCanceled", read.OrderStatusCode);
			Assert.Equal(3, read.CancelQuantity);
			Assert.Equal(new[] { "Pending", "OrderCanceled" }, HistoryCodes(detail.OrderDetailId));
			Assert.Equal("CancelPending", Sql("SELECT t.code FROM accounthistory h JOIN accounthistorytype t USING (accounthistorytypeid) WHERE h.accounthistoryid = "
				+ "@p0", detail.AccountHistoryID));
		}

		[Fact]
		public void ReturnIsRefusedByTheRewardTheStatusAndTheCount()
		{
			int accountId = MakeAccount();
			OrderDetail notReturnable = Ship(PlaceOrder(accountId, MakeReward()));
			// A reward that isn't returnable is refused even when shipped: IsReturnable sets the
			// text and Return sets CannotReturn.
			Assert.False(notReturnable.IsReturnable());
			Assert.Equal("This reward is not returnable", notReturnable.MessageText);
			notReturnable.Return(1);
			Assert.Equal(OrderDetail.Messages.CannotReturn, notReturnable.MessageNumber);
			Assert.Equal("Business.Commerce.OrderDetail.Return.ReturnNotValid", notReturnable.MessageCode);

			// A returnable reward that is still Pending is refused for its status.
			OrderDetail pending = LoadDetail(PlaceOrder(accountId, MakeReward(returnable: true)).Details[0].OrderDetailId);
			Assert.False(pending.IsReturnable());
			Assert.Equal("Business.Commerce.OrderDetail.IsStatusValidForReturn.StatusNotValid", pending.MessageCode);

			OrderDetail shipped = Ship(PlaceOrder(accountId, MakeReward(returnable: true), 1));
			// Only 1 unit shipped, so asking for 2 gives TooManyReturned. Returning the 1
			// succeeds, after which nothing is left to return and a single RMA row exists.
			shipped.Return(2);
			Assert.Equal(OrderDetail.Messages.TooManyReturned, shipped.MessageNumber);
			shipped.Return(1);
			Assert.Equal(0, shipped.MessageNumber);
			Assert.False(shipped.IsReturnable());
			Assert.Equal(OrderDetail.Messages.TooManyReturned, shipped.MessageNumber);
			Assert.Equal(1, SqlInt("SELECT count(*)::int4 FROM rmarequest WHERE orderdetailid = @p0", shipped.OrderDetailId));
		}

		[Fact]
		public void ReturnRequestsTheRmaAndMarksTheLineReturnPending()
		{
			Order order = PlaceOrder(MakeAccount(), MakeReward(returnable: true), 2);
			OrderDetail detail = Ship(order);

			// 2 units shipped and 1 returned, so the line goes ReturnPending with 1 pending and 1
			// still returnable. An RMA expects 1 back, and a Return account history row is linked
			// to the order.
			detail.Return(1);

			Assert.Equal(0, detail.MessageNumber);
			OrderDetail read = LoadDetail(detail.OrderDetailId);
			Assert.Equal("ReturnPending", read.OrderStatusCode);
			Assert.Equal(1, read.PendingReturnQuantity);
			Assert.Equal(1, read.ReturnableQuantity);
			Assert.Equal(1, SqlInt("SELECT expectedreturnqty FROM rmarequest WHERE orderdetailid = @p0", detail.OrderDetailId));
			Assert.Equal("Return", Sql("SELECT t.code FROM orderaccounthistory o JOIN accounthistory h USING (accounthistoryid) "
				+ "JOIN accounthistorytype t USING (accounthistorytypeid) WHERE o.orderid = @p0", order.OrderId));
		}

		[Fact]
		public void ReissuePlacesANewRushOrderLinkedToTheShippedLineUntilTheTypeCountIsUsed()
		{
			int accountId = MakeAccount();
			Order order = PlaceOrder(accountId, MakeReward(reissueCount: 1, rushMethod: "NEXTDAY"), 1);
			OrderDetail parent = Ship(order);

			// With a type limit of 1, the first reissue places a separate order whose line names
			// this one as its reissue parent and ships by the reward's rush method at 0 points.
			// The parent is marked Reissue with a count of 1.
			parent.Reissue(1, "clerk");

			Assert.Equal(0, parent.MessageNumber);
			Assert.Equal("Business.Commerce.OrderDetail.Reissue.ReissueSuccessful", parent.MessageCode);
			OrderDetails children = F.CreateOrderDetails();
			children.Filter.Add(OrderDetails.FilterOptions.ReissueParentOrderDetailID, parent.OrderDetailId);
			children.Load();
			OrderDetail child = Assert.Single(children.Cast<OrderDetail>());
			Assert.NotEqual(order.OrderId, child.OrderId);
			Assert.Equal("NEXTDAY", child.ShipMethodCode);
			Assert.True(child.RushShipFlag);
			Assert.Equal(0m, child.Points);
			OrderDetail read = LoadDetail(parent.OrderDetailId);
			Assert.Equal("Reissue", read.OrderStatusCode);
			Assert.Equal(1, read.ReIssueCount);

			// The count now equals the limit of 1, so IsReissuable reports ReissueCountTooHigh and
			// Reissue refuses with ReissueNotValid.
			Assert.False(read.IsReissuable());
			Assert.Equal("Business.Commerce.OrderDetail.IsReissueCountValidForReissue.ReissueCountTooHigh", read.MessageCode);
			read.Reissue(1, "clerk");
			Assert.Equal(OrderDetail.Messages.CannotReissue, read.MessageNumber);
			Assert.Equal("Business.Commerce.OrderDetail.Reissue.ReissueNotValid", read.MessageCode);
		}

		[Fact]
		public void ReissueToAPostOfficeBoxNeedsANewAddress()
		{
			OrderDetail detail = Ship(PlaceOrder(MakeAccount(), MakeReward(reissueCount: 1, rushMethod: "NEXTDAY"), 1, "PO Box 12"));

			// The only difference from the successful reissue is the post office box address,
			// which Reissue refuses with AddressNotValid.
			detail.Reissue(1, "clerk");

			Assert.Equal(OrderDetail.Messages.CannotReissue, detail.MessageNumber);
			Assert.Equal("Business.Commerce.OrderDetail.Reissue.AddressNotValid", detail.MessageCode);
		}

		[Fact]
		public void ResetPutsACompletedLineBackToPendingAndLeavesOthersAlone()
		{
			Order order = PlaceOrder(MakeAccount(), MakeReward(), 1);
			OrderDetail pending = LoadDetail(order.Details[0].OrderDetailId);
			// A Pending line isn't resettable; setting Completed through Save makes it one, and
			// that change adds its own history row.
			Assert.False(pending.IsResetable());
			pending.OrderStatusCode = OrderStatusCodes.Completed.ToString();
			pending.Save();

			OrderDetail completed = LoadDetail(pending.OrderDetailId);
			completed.Reset();

			Assert.Equal(0, completed.MessageNumber);
			Assert.Equal("Pending", LoadDetail(completed.OrderDetailId).OrderStatusCode);
			// Each status change writes a history row, so Pending, then Completed, then back to
			// Pending gives three.
			Assert.Equal(new[] { "Pending", "Completed", "Pending" }, HistoryCodes(completed.OrderDetailId));
		}

		[Fact]
		public void PaymentDetailHistoriesAreWrittenReadAndLinkedToPaymentRequests()
		{
			Order order = PlaceOrder(MakeAccount(), MakeReward(), 1);
			OrderDetailHistories histories = F.CreateOrderDetailHistories();
			histories.Filter.Add(OrderDetailHistories.FilterOptions.OrderDetailID, order.Details[0].OrderDetailId);
			histories.Load();
			// The line's first history row, written by Save, is the parent of the payment history.
			int historyId = histories[0].OrderDetailHistoryId;
			// A fee of type RushShip gives the payment a fee code and a fee type to read back.
			int feeId = SqlInt("INSERT INTO fee (amount, feetypeid, code) SELECT 5, feetypeid, 'RUSH' FROM feetype WHERE code = 'RushShip' RETURNING feeid");

			OrderDetailPaymentDetailHistory payment = F.CreateOrderDetailPaymentDetailHistory();
			payment.Amount = 12.5m;
			payment.PaymentMethodTypeCode = "CREDIT";
			payment.CurrencyTypeCode = "USD";
			// A fee id of 0 is refused with MessageNumber 100 and FeeIdNotSpecified; the same call
			// with the real fee id then succeeds.
			payment.Save(9001, historyId, 0);
			Assert.Equal(100, payment.MessageNumber);
			Assert.Equal("Business.Commerce.OrderDetailPaymentDetailHistory.IsValidfeeId.FeeIdNotSpecified", payment.MessageCode);
			payment.Save(9001, historyId, feeId);
			Assert.Equal(0, payment.MessageNumber);

			OrderDetailPaymentDetailHistories payments = F.CreateOrderDetailPaymentDetailHistoriess();
			payments.Filter.Add(OrderDetailPaymentDetailHistories.FilterOptions.OrderDetailHistoryID, historyId);
			payments.Load();
			OrderDetailPaymentDetailHistory read = payments.GetPaymentHistoryById(payment.OrderDetailPaymentDetailHistoryId);
			Assert.Equal("CREDIT", read.PaymentMethodTypeCode);
			Assert.Equal("RUSH", read.FeeCode);
			Assert.Equal("RushShip", read.FeeTypeCode);
			// TotalFees sums the Amount of the one payment, 12.5.
			Assert.Equal(12.5m, payments.TotalFees);

			PmtRqstODPaymentHistAssociation link = F.CreatePmtRqstODPaymentHistAssociation();
			link.AwardId = 9001;
			// The association's FeeId carries the payment history id, and that is the id the
			// collection is filtered by.
			link.FeeId = payment.OrderDetailPaymentDetailHistoryId;
			link.Save();
			PmtRqstODPaymentHistAssociations links = F.CreatePmtRqstODPaymentHistAssociations();
			links.Filter.Add(PmtRqstODPaymentHistAssociations.FilterOptions.OrderDetailPaymentDetailHistoryId, payment.OrderDetailPaymentDetailHistoryId);
			links.Load();
			Assert.Equal(9001, links.FindById(link.AssociationId).AwardId);
			// After Delete, reloading with the same filter finds nothing and sets DataNotFound.
			link.Delete();
			links.Load();
			Assert.Equal(VaultCollectionBase.Messages.DataNotFound, links.MessageNumber);
		}

		#endregion

		#region Look-ups

		[Fact]
		public void OrdersAndDetailsLoadByAccountDatesOrderAndExtendedCriteria()
		{
			int accountId = MakeAccount();
			Order first = PlaceOrder(accountId, MakeReward(), 1);
			Order second = PlaceOrder(accountId, MakeReward(), 2);

			Orders orders = F.CreateOrders();
			orders.Filter.Add(Orders.FilterOptions.AccountId, accountId);
			orders.Load(Orders.AssociatedObjects.OrderDetails);
			// Orders come back newest first: the second order, quantity 2, then the first.
			Assert.Equal(new[] { second.OrderId, first.OrderId }, orders.Cast<Order>().Select(o => o.OrderId));
			Assert.Equal(2, orders[0].Details[0].Quantity);

			Orders inDates = F.CreateOrders();
			inDates.Filter.Add(Orders.FilterOptions.AccountId, accountId);
			inDates.Filter.Add(Orders.FilterOptions.StartDate, DateTime.Now.AddDays(-1));
			inDates.Filter.Add(Orders.FilterOptions.EndDate, DateTime.Now.AddDays(1));
			inDates.Load(Orders.AssociatedObjects.OrderDetails);
			// Within the window around now both orders load, and inDates[1] is the first one,
			// quantity 1.
			Assert.Equal(1, inDates[1].Details[0].Quantity);
			// With the window moved a day ahead no order matches. Loading with details reports
			// OrderDetailsNotFound; loading without them reports the collection's DataNotFound.
			inDates.Filter.Add(Orders.FilterOptions.StartDate, DateTime.Now.AddDays(1));
			inDates.Filter.Add(Orders.FilterOptions.EndDate, DateTime.Now.AddDays(2));
			inDates.Load(Orders.AssociatedObjects.OrderDetails);
			Assert.Equal(1000, inDates.MessageNumber);
			Assert.Equal("Business.Commerce.OrderDetails.Load.OrderDetailsNotFound", inDates.MessageCode);
			inDates.Load();
			Assert.Equal(VaultCollectionBase.Messages.DataNotFound, inDates.MessageNumber);

			Orders found = F.CreateOrders();
			// The last name in upper case and the city in lower case still find the second order,
			// so these criteria ignore case.
			found.Filter.Add(Orders.FilterOptions.LastName, second.LastName.ToUpper());
			found.Filter.Add(Orders.FilterOptions.City, "springfield");
			found.Load();
			Assert.Equal(second.OrderId, Assert.Single(found.Cast<Order>()).OrderId);

			OrderDetails details = F.CreateOrderDetails();
			details.Filter.Add(OrderDetails.FilterOptions.OrderId, first.OrderId);
			details.Load();
			Assert.Equal(first.Details[0].OrderDetailId, Assert.Single(details.Cast<OrderDetail>()).OrderDetailId);
			details.Filter.Clear();
			// A start date on its own, although the lines were placed after it, still gives
			// MessageNumber 1000.
			details.Filter.Add(OrderDetails.FilterOptions.StartDate, DateTime.Now.AddDays(-1));
			details.Load();
			Assert.Equal(1000, details.MessageNumber);
		}

		[Fact]
		public void RushShipFeesTotalInTheFirstLinesPointType()
		{
			Order order = F.CreateOrder(MakeCart(MakeReward(), 2));
			order.AccountId = MakeAccount();
			// The rush fee is set in dollars on the line before Save, so it is stored with the
			// line.
			order.Details[0].SetRushShipFee(7.5m, PointTypeCodes.Dollars);
			order.Save();
			OrderDetails details = F.CreateOrderDetails();
			details.Filter.Add(OrderDetails.FilterOptions.OrderId, order.OrderId);
			details.Load();
			RushShipFeeDisplyPointTypes type;

			// The fee was set in dollars, and the display comes back as Currency showing 7.5, the
			// same as TotalDollars. An empty collection shows 0 in points.
			string total = details.GetTotalRushShipFeesDisplay(out type);

			Assert.Equal(RushShipFeeDisplyPointTypes.Currency, type);
			Assert.Equal(7.5m, decimal.Parse(total, System.Globalization.CultureInfo.InvariantCulture));
			Assert.Equal(7.5m, details.TotalDollars);
			Assert.Equal("0", F.CreateOrderDetails().GetTotalRushShipFeesDisplay(out type));
			Assert.Equal(RushShipFeeDisplyPointTypes.Points, type);
		}

		[Fact]
		public void OrderStatusesShippingMethodsReturnReasonsAndSourcesSaveLoadAndList()
		{
			ReturnReasons reasons = F.CreateReturnReasons();
			reasons.Load();
			// DAMAGED is a return reason expected in the database; loading by its id gives the
			// same description.
			ReturnReason damaged = reasons.Cast<ReturnReason>().Single(r => r.Code == "DAMAGED");
			ReturnReason reason = F.CreateReturnReason();
			reason.ReturnReasonId = damaged.ReturnReasonId;
			reason.Load();
			Assert.Equal(damaged.Description, reason.Description);

			OrderStatus status = F.CreateOrderStatus();
			status.Code = Unique("S");
			status.Name = "Held";
			status.Save();
			status.Description = "Held at the warehouse";
			status.Save();
			OrderStatus readStatus = F.CreateOrderStatus();
			readStatus.OrderStatusId = status.OrderStatusId;
			readStatus.Load();
			Assert.Equal("Held at the warehouse", readStatus.Description);
			OrderStatuses statuses = F.CreateOrderStatuses();
			statuses.Load();
			Assert.Contains(status.Code, statuses.Cast<OrderStatus>().Select(s => s.Code));

			ShippingMethod method = F.CreateShippingMethod();
			method.Code = Unique("M");
			method.Name = "Two day";
			method.Description = "Two day air";
			method.Save();
			// ShipTime is required: the first Save is refused, and the second, with ShipTime set,
			// succeeds.
			Assert.Equal("Business.Commerce.ShippingMethod.IsValidShipTime.ShipTimeNotSpecified", method.MessageCode);
			method.ShipTime = "2 days";
			method.TrackingURLPrefix = "http://track.example.com/?n=";
			method.Save();
			Assert.Equal(0, method.MessageNumber);
			ShippingMethod byCode = F.CreateShippingMethod();
			byCode.Load(method.Code);
			Assert.Equal(method.ShippingMethodID, byCode.ShippingMethodID);
			ShippingMethods methods = F.CreateShippingMethods();
			methods.Load();
			Assert.Contains(method.Code, methods.Cast<ShippingMethod>().Select(m => m.Code));

			Source source = F.CreateSource();
			source.Name = "Phone";
			source.Code = "PH";
			source.Description = "Taken by phone";
			source.Save();
			// A two-character source code is too long; P is accepted.
			Assert.Equal("Business.Commerce.Source.IsValidCode.CodeTooLong", source.MessageCode);
			source.Code = "P";
			source.Save();
			Sources sources = F.CreateSources();
			sources.Load();
			Assert.Equal("Taken by phone", sources.FindById(source.SourceId).Description);
		}

		#endregion
	}
}
