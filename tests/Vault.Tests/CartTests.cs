/*
 * Drives the commerce cart, cart-item attributes and customizations, and the wish list against a
 * real database, then checks return values, message numbers, message codes and totals. The helpers
 * build each fixture: NewReward, Fee, CustomAttribute and NewAccount. Rewards are saved through
 * the catalogue factory, and the rows around them are written with SQL that takes its @p0, @p1
 * values from the arguments that follow. Each test makes its own rewards, accounts and item ids
 * with unique values, so tests don't see each other's rows. Stored state is re-read into fresh
 * collections before it is asserted, so the assertions check the database and not the objects in
 * memory.
 */
using System;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;
using static Vault.Tests.TestSupport;
using CatalogFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog.Factory;
using CommerceFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Factory;
using MembershipFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Membership.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// The shopping cart and the wish list through SqlClient, the SQL Server stand-in and
	/// PostgreSQL. Rewards are saved through the catalogue; the rows other areas own and the library
	/// only reads here (accounts, their points and segments, inventories, fees, reward types and
	/// custom attributes) are put in with plain SQL. The tests' .config pays rush shipping by credit
	/// card and additional fees with points.
	/// </summary>
	public class CartTests
	{
		/// <summary>
		/// Reads CommerceFactory.CurrentFactory on every use rather than keeping a copy, so every
		/// Create call goes to whatever factory is current at that moment.
		/// </summary>
		private static CommerceFactory F { get { return CommerceFactory.CurrentFactory; } }

		/// <summary>A reward of a new reward type, in stock unless told otherwise.</summary>
		private static Reward NewReward(decimal points, Action<Reward> set = null, string onHand = "ONHAND")
		{
			// Each reward gets a new award type row of its own. The test then asserts a message
			// number of 0, so a failed Save stops the test here and not in a later assertion.
			Reward reward = CatalogFactory.CurrentFactory.CreateReward();
			reward.Name = Unique("Reward ");
			reward.Points = points;
			reward.RewardTypeId = SqlInt("INSERT INTO awardtype (awardtypename, code) VALUES ('Merchandise', @p0) RETURNING awardtypeid", Unique("T"));
			if (set != null)
			{
				set(reward);
			}
			reward.Save();
			Assert.Equal(0, reward.MessageNumber);
			// The inventory row gives the reward its on-hand status. Passing "DISCONT" is how
			// IsValidToAdd is made to report a discontinued reward.
			Sql("INSERT INTO awardinventory (awardid, name, productcd, onhandstatuscode) VALUES (@p0, 'Stock', "
				+ "@p1, @p2) RETURNING 1", reward.RewardId, Unique("P"), onHand);
			return reward;
		}

		/// <summary>A fee of the type on the reward, in primary points or by credit card.</summary>
		private static void Fee(Reward reward, string feeTypeCode, decimal amount, bool creditCard)
		{
			// The fee type comes from the feetype row with the given code. A credit card fee is
			// written with no point type, and a points fee is written with the Primary point type.
			int feeId = SqlInt("INSERT INTO fee (amount, feetypeid, code, name, paymentmethodtypecode, pointtypecode) SELECT @p0"
				+ ", feetypeid, @p1, 'Fee', @p2, @p3"
				+ " FROM feetype WHERE code = @p4 RETURNING feeid", amount, Unique("F"), creditCard ? "CREDIT" : "POINTS", creditCard ? null : "Primary", feeTypeCode);
			Sql("INSERT INTO awardfeeassociation (awardid, feeid) VALUES (@p0, @p1) RETURNING 1", reward.RewardId, feeId);
		}

		/// <summary>A custom attribute of the reward with the given properties; returns its id.</summary>
		private static int CustomAttribute(Reward reward, params string[] properties)
		{
			// Every call adds a new attribute type and custom attribute, then links them to the
			// reward. The properties come in name/value pairs, read two at a time by the loop
			// below.
			int typeId = SqlInt("INSERT INTO awardattributetype (code, name, seqno) VALUES ('Amount', 'Amount', 1) RETURNING attributetypeid");
			int id = SqlInt("INSERT INTO customattribute (customattributetypeid, name, code) VALUES (@p0, 'Amount', 'AMT') RETURNING customattributeid", typeId);
			Sql("INSERT INTO awardcustomattribute (awardid, customattributeid) VALUES (@p0, @p1) RETURNING 1", reward.RewardId, id);
			for (int i = 0; i < properties.Length; i += 2)
			{
				Sql("INSERT INTO customattributeproperty (customattributeid, name, value) VALUES (@p0, @p1, "
					+ "@p2) RETURNING 1", id, properties[i], properties[i + 1]);
			}
			return id;
		}

		/// <summary>
		/// An account (enrolled with its customer as the currency engine's tests do) put in the
		/// enrollment status with the points, holding a new segment value that the rewards given are
		/// offered to, loaded as a page would.
		/// </summary>
		private static Account NewAccount(string enrollmentStatus, decimal points, params Reward[] offered)
		{
			// The account is put into the enrollment status after it is enrolled. Loading happens
			// last, so the loaded Account sees the status, the segment and the points adjustment.
			int accountId = CurrencyEngineTests.NewAccount().AccountId;
			Sql("UPDATE account SET enrollmentstatuscode = @p0 WHERE accountid = @p1 RETURNING 1", enrollmentStatus, accountId);
			int valueId = SqlInt("WITH s AS (INSERT INTO segment (code, name, descr) VALUES (@p0, 'Tier', 'Tier') RETURNING segmentid) "
				+ "INSERT INTO segmentvalue (segmentid, code, name, descr) SELECT segmentid, @p1, 'Gold', 'Gold' FROM s RETURNING segmentvalueid", Unique("S"), Unique("V"));
			Sql("INSERT INTO accountsegmentvalue (accountid, segmentvalueid) VALUES (@p0, @p1) RETURNING 1", accountId, valueId);
			foreach (Reward reward in offered)
			{
				Sql("INSERT INTO awardsegmentvalue (awardid, segmentvalueid) VALUES (@p0, @p1) RETURNING 1", reward.RewardId, valueId);
			}
			// The points come from a single Primary adjustment, so the loaded account holds
			// exactly the amount passed in.
			Sql("INSERT INTO adjustment (adjustmentdt, effectivedt, points, accountid, sourcecode, pointtypeid) SELECT now(), now(), "
				+ "@p0, @p1, 'W', pointtypeid FROM pointtype WHERE code = 'Primary' RETURNING 1", points, accountId);
			Account account = MembershipFactory.CurrentFactory.CreateAccount();
			account.Load(accountId);
			return account;
		}

		private static T At<T>(System.Collections.IList list, int index)
		{
			return (T)list[index];
		}

		/// <summary>
		/// Builds a new collection filtered by item id and loads it, so callers assert on the rows
		/// in the database rather than on the cart's own collection.
		/// </summary>
		private static ShoppingCartItemCustomAttributes StoredAttributes(int shoppingCartItemId)
		{
			ShoppingCartItemCustomAttributes attributes = F.CreateShoppingCartItemCustomAttributes();
			attributes.ShoppingCartItemIdFilter = shoppingCartItemId;
			attributes.Load();
			return attributes;
		}

		private static ShoppingCartItemCustomizations StoredCustomizations(int shoppingCartItemId)
		{
			ShoppingCartItemCustomizations customizations = F.CreateShoppingCartItemCustomizations();
			customizations.ShoppingCartItemIdFilter = shoppingCartItemId;
			customizations.Load();
			return customizations;
		}

		/// <summary>
		/// Builds the customization without saving it, so tests can call Save themselves or put it
		/// into a collection to Persist.
		/// </summary>
		private static ShoppingCartItemCustomization Customization(int shoppingCartItemId, string code, string value)
		{
			ShoppingCartItemCustomization customization = F.CreateShoppingCartItemCustomization();
			customization.ShoppingCartItemID = shoppingCartItemId;
			customization.CustomCode = code;
			customization.CustomValue = value;
			return customization;
		}

		#region Shopping cart

		[Fact]
		public void ACartTakesRewardsByIdAndByObjectAndTotalsTheirPoints()
		{
			Reward lamp = NewReward(100);
			Reward mug = NewReward(25);
			ShoppingCart cart = F.CreateShoppingCart();

			// Add returns the item's index. Adding the lamp again merges into index 0 and returns
			// 0, giving quantity 3. Totals: 3 × 100 + 1 × 25 = 325 points over 4 units, and no
			// dollars.
			Assert.Equal(0, cart.Add(lamp.RewardId, 2));
			Assert.Equal(1, cart.Add(mug, 1));
			Assert.Equal(0, cart.Add(lamp.RewardId, 1));

			Assert.Equal(0, cart.MessageNumber);
			Assert.Equal(2, cart.Count);
			Assert.Equal(lamp.Name, cart[0].Reward.Name);
			Assert.Equal(3, cart[0].Quantity);
			Assert.Equal(4m, cart.TotalQuantity);
			Assert.Equal(325m, cart.TotalPoints);
			Assert.Equal(325m, cart.ProductTotal);
			Assert.Equal(0m, cart.TotalDollars);
			Assert.True(cart.IsValidForSave());
		}

		[Fact]
		public void AnUnknownRewardOrATravelRewardBesideOtherItemsIsNotAdded()
		{
			ShoppingCart cart = F.CreateShoppingCart();
			int missing = UniqueNumber();
			// An unknown id still returns 0. The cart stays empty and takes on the Reward.Load
			// not-found code with message number 1000.
			Assert.Equal(0, cart.Add(missing, 1));
			Assert.Equal(1000, cart.MessageNumber);
			Assert.Equal("Business.Commerce.Catalog.Reward.Load.RewardNotFound", cart.MessageCode);
			Assert.Empty(cart);

			Reward trip = NewReward(5000, r => r.IsTravelAward = true);
			// The test expects a travel reward to be refused beside other items. Once it is alone
			// in the cart, any later item is refused, and only the trip remains.
			cart.Add(NewReward(10), 1);
			cart.Add(trip, 1);
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidReward.AddTravelReward", cart.MessageCode);
			cart.RemoveAt(0);
			cart.Add(trip, 1);
			cart.Add(NewReward(10), 1);
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidReward.TravelRewardFound", cart.MessageCode);
			Assert.Single(cart);
			Assert.True(cart.ContainsTravelItem());
		}

		[Fact]
		public void IsValidToAddChecksTheAccountsStatusTheRewardsStockPointsAndSegment()
		{
			Reward lamp = NewReward(300);
			Reward gone = NewReward(10, null, "DISCONT");
			Reward elsewhere = NewReward(10);
			Account account = NewAccount("E", 1000, lamp, gone);
			ShoppingCart cart = F.CreateShoppingCart();

			// 1000 points cover 3 × 300 = 900 but not 4 × 300 = 1200. With 2 lamps (600) already
			// in the cart, only 400 remains, so 2 more (600) fail with the remaining-points code.
			Assert.True(cart.IsValidToAdd(account, lamp, 3));
			Assert.False(cart.IsValidToAdd(account, lamp, 4));
			Assert.Equal(ShoppingCart.Messages.InsufficientPoints, cart.MessageNumber);
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidToAdd.InsufficientPoints", cart.MessageCode);
			cart.Add(lamp, 2);
			Assert.False(cart.IsValidToAdd(account, lamp, 2));
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidToAdd.InsufficientRemainingPoints", cart.MessageCode);

			Assert.False(cart.IsValidToAdd(account, gone, 1));
			Assert.Equal(ShoppingCart.Messages.ItemUnavailable, cart.MessageNumber);
			Assert.Equal("Business.Commerce.Catalog.Reward.IsAvailable.RewardDiscontinued", cart.MessageCode);

			// Neither NewAccount call offers this reward to its segment value, which is why it
			// fails on the segment check.
			Assert.False(cart.IsValidToAdd(account, elsewhere, 1));
			Assert.Equal(ShoppingCart.Messages.ItemNotInAccountSegment, cart.MessageNumber);

			// Status "C" is expected to be refused, while "E" passes in the checks above.
			Account closed = NewAccount("C", 1000, lamp);
			Assert.False(cart.IsValidToAdd(closed, lamp, 1));
			Assert.Equal(ShoppingCart.Messages.RedeemNotPermitted, cart.MessageNumber);
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidToAdd.AccountNotValid", cart.MessageCode);
		}

		[Fact]
		public void AnAccountsGiftCodeLimitsWhatItRedeems()
		{
			Reward tierTwo = NewReward(10, r => r.TierID = 2);
			Account account = NewAccount("E", 100, tierTwo);
			// The gift code is set up in memory only. IsValidToAdd is expected to use it: a
			// matching tier (2) passes, tier 1 gives NotAbletoRedeem, and a redeemed code gives
			// AlreadyRedeemed.
			GiftCode giftCode = account.CurrentCustomer.CurrentGiftCode;
			giftCode.AccountID = account.AccountId;
			giftCode.TierID = 2;
			giftCode.Status = GiftCode.GiftStatus.Available;
			ShoppingCart cart = F.CreateShoppingCart();
			Assert.True(cart.IsValidToAdd(account, tierTwo, 1));

			giftCode.TierID = 1;
			Assert.False(cart.IsValidToAdd(account, tierTwo, 1));
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidToAdd.NotAbletoRedeem", cart.MessageCode);

			giftCode.Status = GiftCode.GiftStatus.Redeemed;
			Assert.False(cart.IsValidToAdd(account, tierTwo, 1));
			Assert.Equal(ShoppingCart.Messages.RedeemNotPermitted, cart.MessageNumber);
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidToAdd.AlreadyRedeemed", cart.MessageCode);
		}

		[Fact]
		public void RushShippingIsChargedInDollarsAndAdditionalFeesInPoints()
		{
			Reward lamp = NewReward(100, r => { r.RushShipFlag = true; r.RushShippingMethodName = "Next day"; });
			Fee(lamp, "RushShip", 15, true);
			Fee(lamp, "AgencyService", 10, false);
			Reward mug = NewReward(25);
			ShoppingCart cart = F.CreateShoppingCart();

			// Setting the flag on an empty cart, or on a cart with no rush-eligible item, is
			// expected to leave it false.
			cart.RushShipFlag = true;
			Assert.False(cart.RushShipFlag);
			cart.Add(mug, 1);
			cart.Add(lamp, 2);
			// 245 is 25 + 2 × 100 = 225, plus 20, which is 2 × the 10-point agency fee.
			// RushShipTotal is already 2 × 15 = 30, but it only enters TotalDollars once the flag
			// is set.
			Assert.Equal(245m, cart.TotalPoints);
			Assert.Equal(0m, cart.TotalDollars);
			Assert.Equal(30m, cart.RushShipTotal);

			cart.RushShipFlag = true;
			Assert.True(cart.RushShipFlag && cart[1].RushShipFlag);
			Assert.False(cart[0].RushShipFlag);
			Assert.Equal(PointTypeCodes.Dollars, cart[1].RushShipFeePointTypeCode);
			Assert.Equal(30m, cart.TotalDollars);

			// Additional charges are expected to be counted in points, so TotalDollars stays at
			// the 30 of rush shipping.
			cart.AdditionalChargesFlag = true;
			Assert.True(cart.AdditionalChargesFlag && cart[1].AdditionalChargesFlag);
			Assert.Equal(PointTypeCodes.Primary, cart[1].AdditionalChargesPointTypeCode);
			Assert.Equal(20m, cart.TotalAdditionalPointFees);
			Assert.Equal(30m, cart.TotalDollars);

			// Removing the lamp leaves only the mug, which has neither fee, so both flags are
			// expected to read false.
			cart.RemoveAt(1);
			Assert.False(cart.RushShipFlag);
			cart.AdditionalChargesFlag = true;
			Assert.False(cart.AdditionalChargesFlag);
		}

		[Fact]
		public void OnlyTheFirstCertificateInARushCartPaysItsRushFeeOnce()
		{
			Action<Reward> certificate = r => { r.IsCertificate = true; r.RushShipFlag = true; r.RushShippingMethodName = "Next day"; };
			Reward first = NewReward(50, certificate);
			Reward second = NewReward(50, certificate);
			Fee(first, "RushShip", 8, true);
			Fee(second, "RushShip", 8, true);
			ShoppingCart cart = F.CreateShoppingCart();
			cart.Add(first, 3);
			cart.Add(second, 2);

			cart.RushShipFlag = true;

			// Only the first certificate carries the rush fee: RushShipTotal is 8, not 16.
			// CertificatePointTotal 100 is 50 + 50, one of each certificate, not 3 × 50 + 2 × 50.
			Assert.True(cart[0].ChargeCertificateRushShipFee);
			Assert.False(cart[1].ChargeCertificateRushShipFee);
			Assert.Equal(8m, cart[0].ItemDollarTotal);
			Assert.Equal(16m, cart[1].ItemDollarTotal);
			Assert.Equal(8m, cart.RushShipTotal);
			Assert.Equal(100m, cart.CertificatePointTotal);
		}

		[Fact]
		public void ACartWithAnUnavailableOrMissingRewardIsNotValidForSave()
		{
			ShoppingCart cart = F.CreateShoppingCart();
			// An end date of yesterday makes the reward not offered. Clearing the item's Reward
			// afterwards switches the failure to RewardNotSpecified.
			cart.Add(NewReward(10, r => r.EndDate = DateTime.Now.AddDays(-1)), 1);
			Assert.False(cart.IsValidForSave());
			Assert.Equal(ShoppingCart.Messages.ItemUnavailable, cart.MessageNumber);
			Assert.Equal("Business.Commerce.Catalog.Reward.IsAvailable.RewardNotOffered", cart.MessageCode);

			cart[0].Reward = null;
			Assert.False(cart.IsValidForSave());
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidForSave.RewardNotSpecified", cart.MessageCode);
		}

		[Fact]
		public void ClearEmptiesTheCartAndItsShippingButKeepsTheCustomer()
		{
			Reward lamp = NewReward(100, r => { r.RushShipFlag = true; r.RushShippingMethodName = "Next day"; });
			Fee(lamp, "RushShip", 15, true);
			ShoppingCart cart = F.CreateShoppingCart();
			// The customer id and shipping city are set so the test can show that Clear resets
			// shipping fields but keeps the customer.
			cart.CustomerId = 12;
			cart.ShippingCity = "Springfield";
			cart.Add(lamp, 1);
			cart.RushShipFlag = true;

			cart.Clear();

			Assert.Empty(cart);
			Assert.False(cart.RushShipFlag);
			Assert.Equal("", cart.ShippingCity);
			Assert.Equal(12, cart.CustomerId);
		}

		[Fact]
		public void ItemsTakeTheirCustomAttributesAndAPointConversionPricesThemUnlessTheAddIsRefused()
		{
			Reward card = NewReward(1);
			int amountId = CustomAttribute(card, "PointsPerCurrencyUnit", "2");
			ShoppingCartItemCustomAttributes attributes = F.CreateShoppingCartItemCustomAttributes();
			ShoppingCartItemCustomAttribute amount = F.CreateShoppingCartItemCustomAttribute();
			amount.RewardCustomAttributeId = amountId;
			amount.CustomAttributevalue = "25";
			attributes.Add(amount);
			ShoppingCartItemCustomizations customizations = F.CreateShoppingCartItemCustomizations();
			customizations.Add(Customization(7, "NAME", "Ada"));
			ShoppingCartItemCustomAttributes byId = F.CreateShoppingCartItemCustomAttributes();
			ShoppingCart cart = F.CreateShoppingCart();

			// Attributes passed with an id-based Add stay on the item as the same instance.
			Assert.Equal(0, cart.Add(NewReward(5).RewardId, 1, byId));
			Assert.Same(byId, cart[0].ItemCustomAttributes);
			// The refused adds below must not replace index 0's attributes or reprice it. The trip
			// is linked to the same attribute so that an accepted add would have been priced by
			// it.
			Assert.Equal(0, cart.Add(UniqueNumber(), 1, attributes));
			Assert.Equal(1000, cart.MessageNumber);
			Assert.Same(byId, cart[0].ItemCustomAttributes);
			Reward trip = NewReward(1, r => r.IsTravelAward = true);
			Sql("INSERT INTO awardcustomattribute (awardid, customattributeid) VALUES (@p0, @p1) RETURNING 1", trip.RewardId, amountId);
			Assert.Equal(0, cart.Add(trip, 1, attributes, customizations));
			Assert.Equal("Business.Commerce.ShoppingCart.IsValidReward.AddTravelReward", cart.MessageCode);
			Assert.Single(cart);
			Assert.Same(byId, cart[0].ItemCustomAttributes);
			Assert.Equal(5m, cart[0].Reward.Points);

			// The card is priced at 25 × 2 PointsPerCurrencyUnit = 50, replacing its saved 1
			// point. The cart item keeps the exact attributes and customizations instances that
			// were passed in.
			Assert.Equal(1, cart.Add(card, 1, attributes, customizations));
			Assert.Equal(50m, cart[1].Reward.Points);
			Assert.Same(attributes, cart[1].ItemCustomAttributes);
			Assert.Same(customizations, cart[1].OrderItemCustomizations);
		}

		[Fact]
		public void UpdatingTheCartsItemAttributesStoresARequiredHiddenDefaultAndPricesByTheValue()
		{
			Reward card = NewReward(1);
			int amountId = CustomAttribute(card, "PointsPerCurrencyUnit", "2", "RequiredFl", "Y", "OnlineDisplayable", "N", "DefaultValue", "10");
			ShoppingCart cart = F.CreateShoppingCart();
			cart.Add(card, 1);
			// The item needs an id before UpdateShoppingCartItemAttributes can store attribute
			// rows under it.
			cart[0].ShoppingCartItemId = UniqueNumber();

			// The item has no attribute value yet, so the test expects the required, hidden
			// attribute to be stored with its DefaultValue of 10.
			cart.UpdateShoppingCartItemAttributes();

			ShoppingCartItemCustomAttributes stored = StoredAttributes(cart[0].ShoppingCartItemId);
			Assert.Single(stored);
			Assert.Equal(amountId, At<ShoppingCartItemCustomAttribute>(stored, 0).RewardCustomAttributeId);
			Assert.Equal("10", At<ShoppingCartItemCustomAttribute>(stored, 0).CustomAttributevalue);

			// Changing the value to 30 and updating again is expected to reprice the card to 30 ×
			// 2 = 60 and to overwrite the stored row rather than add a second one.
			At<ShoppingCartItemCustomAttribute>(cart[0].ItemCustomAttributes, 0).CustomAttributevalue = "30";
			cart.UpdateShoppingCartItemAttributes();

			Assert.Equal(60m, cart[0].Reward.Points);
			stored = StoredAttributes(cart[0].ShoppingCartItemId);
			Assert.Single(stored);
			Assert.Equal("30", At<ShoppingCartItemCustomAttribute>(stored, 0).CustomAttributevalue);
		}

		[Fact]
		public void AnItemCustomAttributeSavesLoadsUpdatesAndDeletes()
		{
			int itemId = UniqueNumber();
			ShoppingCartItemCustomAttribute attribute = F.CreateShoppingCartItemCustomAttribute();
			attribute.ShoppingCartItemId = itemId;
			attribute.RewardCustomAttributeId = 4;
			attribute.CustomAttributevalue = "Blue";
			// The first Save inserts the row and marks the attribute Loaded, so the second Save
			// updates that row.
			attribute.Save();
			Assert.True(attribute.Loaded);

			attribute.CustomAttributevalue = "Red";
			attribute.Save();
			Assert.Equal(0, attribute.MessageNumber);
			ShoppingCartItemCustomAttribute loaded = F.CreateShoppingCartItemCustomAttribute();
			loaded.Load(attribute.ShoppingCartItemCustomAttributeId);
			Assert.Equal("Red", loaded.CustomAttributevalue);
			Assert.Equal(itemId, loaded.ShoppingCartItemId);

			// After the row is deleted, both Load and Save on objects that still hold its id are
			// expected to report 1000.
			StoredAttributes(itemId).RemoveAll();
			Assert.Empty(StoredAttributes(itemId));
			loaded.Load();
			Assert.Equal(1000, loaded.MessageNumber);
			attribute.Save();
			Assert.Equal(1000, attribute.MessageNumber);
		}

		[Fact]
		public void PersistingItemCustomizationsReplacesWhatTheItemsHadStored()
		{
			int itemId = UniqueNumber();
			ShoppingCartItemCustomization first = Customization(itemId, "NAME", "Ada");
			first.Save();
			Assert.True(first.Loaded);
			first.CustomValue = "Ada L.";
			first.Save();
			ShoppingCartItemCustomization loaded = F.CreateShoppingCartItemCustomization();
			loaded.Load(first.ShoppingCartItemCustomizationID);
			Assert.Equal("Ada L.", loaded.CustomValue);

			ShoppingCartItemCustomizations replacement = F.CreateShoppingCartItemCustomizations();
			replacement.Add(Customization(itemId, "LINE1", "Happy"));
			replacement.Add(Customization(itemId, "LINE2", "Birthday"));
			// Persist is expected to replace the item's stored rows, so the earlier NAME row is
			// gone: only the two new rows are left, with LINE1 first.
			replacement.Persist();

			ShoppingCartItemCustomizations stored = StoredCustomizations(itemId);
			Assert.Equal(2, stored.Count);
			Assert.Equal("LINE1", At<ShoppingCartItemCustomization>(stored, 0).CustomCode);

			ShoppingCart cart = F.CreateShoppingCart();
			cart.Add(NewReward(10), 1);
			cart[0].ShoppingCartItemId = itemId;
			// The cart item takes its customizations from the rows stored under its
			// ShoppingCartItemId.
			cart.UpdateShoppingCartItemCustomizations();
			Assert.Equal(2, cart[0].OrderItemCustomizations.Count);

			stored.RemoveAll();
			Assert.Empty(StoredCustomizations(itemId));
		}

		[Fact]
		public void RemovingACustomizationTwiceFindsNothingTheSecondTime()
		{
			ShoppingCartItemCustomization customization = Customization(UniqueNumber(), "NAME", "Ada");
			customization.Save();

			customization.Remove();
			Assert.Equal(0, customization.MessageNumber);

			// The second Remove is expected to fail with the not-found code from Load, with
			// message number 1000.
			customization.Remove();
			Assert.Equal(1000, customization.MessageNumber);
			Assert.Equal("Business.Commerce.ShoppingCartItemCustomization.Load.ShoppingCartItemCustomizationNotFound", customization.MessageCode);
		}

		[Fact]
		public void AnItemCustomizationNeedsItsItemACodeOfUpToTenCharactersAndAValue()
		{
			// Each Save fails on one rule at a time: no item id (0), an eleven-character code, and
			// a value of only white space.
			ShoppingCartItemCustomization noItem = Customization(0, "NAME", "Ada");
			noItem.Save();
			Assert.Equal("Business.Commerce.ShoppingCartItemCustomization.IsValidShoppingCartItemID.ShoppingCartItemIDNotSpecified", noItem.MessageCode);

			ShoppingCartItemCustomization longCode = Customization(UniqueNumber(), "NAMEONCARD1", "Ada");
			longCode.Save();
			Assert.Equal("Business.Commerce.ShoppingCartItemCustomization.IsValidCode.CodeTooLong", longCode.MessageCode);

			ShoppingCartItemCustomization noValue = Customization(UniqueNumber(), "NAME", " ");
			noValue.Save();
			// Validation failures use message number 100, and the object is not marked Loaded.
			Assert.Equal(100, noValue.MessageNumber);
			Assert.Equal("Business.Commerce.ShoppingCartItemCustomization.IsValidCustomValue.ValueNotSpecified", noValue.MessageCode);
			Assert.False(noValue.Loaded);
		}

		#endregion

		#region Wish list

		/// <summary>
		/// Loads the list with only the CustomerId filter option set, so the filter picks the
		/// procedure registered for exactly that option.
		/// </summary>
		private static WishList CustomersWishList(int customerId)
		{
			WishList wishList = F.CreateWishList();
			wishList.Filter.Add(WishList.FilterOptions.CustomerId, customerId);
			wishList.Load();
			return wishList;
		}

		[Fact]
		public void ACustomersWishListKeepsItsItemsUntilTheyAreRemovedOrDeleted()
		{
			int customerId = UniqueNumber();
			Reward lamp = NewReward(100);
			Reward mug = NewReward(25);
			WishList wishList = CustomersWishList(customerId);
			// A customer with no rows loads with 1010 rather than with an error.
			Assert.Equal(1010, wishList.MessageNumber);

			// As with the cart, Add returns the index and merges the same reward, so the lamp ends
			// at 1 + 2 = 3. Total: 3 × 100 + 2 × 25 = 350.
			Assert.Equal(0, wishList.Add(lamp.RewardId, 1));
			Assert.Equal(1, wishList.Add(mug.RewardId, 2));
			Assert.Equal(0, wishList.Add(lamp.RewardId, 2));

			WishList loaded = CustomersWishList(customerId);
			Assert.True(loaded.Loaded);
			Assert.Equal(2, loaded.Count);
			Assert.Equal(lamp.Name, loaded[0].Reward.Name);
			Assert.Equal(3, loaded[0].Quantity);
			Assert.Equal(350m, loaded.Total);
			// An update goes through the item's own connection key, as its insert and delete do.
			loaded[1].ConnectionStringKey = "NoSuchConnection";
			Assert.Throws<VaultException>(() => loaded[1].Save());

			// RemoveAt is expected to delete the stored row as well, since the list reloaded
			// afterwards holds only the mug.
			loaded.RemoveAt(0);
			WishList afterRemove = CustomersWishList(customerId);
			Assert.Single(afterRemove);
			Assert.Equal(mug.RewardId, afterRemove[0].Reward.RewardId);

			afterRemove.Delete();
			Assert.Equal(1010, CustomersWishList(customerId).MessageNumber);
		}

		[Fact]
		public void AWishListItemNeedsACustomerARewardAndAQuantity()
		{
			WishListItem item = F.CreateWishListItem();
			item.Quantity = 1;
			item.Reward = NewReward(10);
			// Checks run in the order customer, reward, quantity. A reward that was created but
			// never saved counts as no reward.
			item.Save();
			Assert.Equal("Business.Commerce.WishListItem.IsValidCustomerId.CustomerIdNotSpecified", item.MessageCode);

			item.CustomerId = UniqueNumber();
			item.Reward = CatalogFactory.CurrentFactory.CreateReward();
			item.Save();
			Assert.Equal("Business.Commerce.WishListItem.IsValidAwardId.RewardNotSpecified", item.MessageCode);

			item.Reward = NewReward(10);
			item.Quantity = 0;
			item.Save();
			Assert.Equal("Business.Commerce.WishListItem.IsValidQuantity.QuantityNotSpecified", item.MessageCode);
			Assert.Equal(100, item.MessageNumber);
			Assert.False(item.Loaded);
		}

		#endregion
	}
}
