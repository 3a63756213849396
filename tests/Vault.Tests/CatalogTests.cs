/*
 * Checks the reward catalogue's business objects against a live database. Each test builds rows
 * through the library's own Save methods or through plain SQL via Sql and SqlInt. It then loads
 * collections with filters and asserts on names, points, message numbers and message codes. The
 * constructor turns each test into a web page for its own program urn, and Dispose clears that
 * page afterwards. The private helpers keep the setup short, and Names sorts its result so that
 * assertions never depend on the order rows come back in.
 */
using System;
using System.Collections;
using System.Web;
using System.Xml;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Toolkit.Enumerations;
using Xunit;
using static Vault.Tests.TestSupport;
using BusinessFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Factory;
using CatalogFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog.Factory;
using MembershipFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Membership.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// The reward catalogue through SqlClient, the SQL Server stand-in and PostgreSQL. Each test is
	/// a web page whose session holds the program (Rewards.Load builds the category menu from it).
	/// Rows the library only reads (attributes, custom attributes, inventories, point ranges, fees,
	/// segment values, account segments) are put in with plain SQL.
	/// </summary>
	public class CatalogTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for every test, so each test gets its own urn.
		/// NewSegmentValue ties segment values to it, and the by-segment load filters on it.
		/// </summary>
		private readonly string programUrn = Unique("urn:catalog:");

		public CatalogTests()
		{
			// Runs before every test body. Every Load and menu call in the test relies on the page
			// it sets up.
			BeAWebPage(programUrn);
		}

		public void Dispose()
		{
			// xUnit calls Dispose after each test. Clearing the current context keeps this test's
			// page and session from being seen by the next test on the thread.
			HttpContext.Current = null;
		}

		/// <summary>
		/// The optional set action runs after name, description and points are filled in but before
		/// Save, so flags, dates, types and codes go out in the same insert. The description is
		/// always "About " plus the name, which the keyword filter "about" and the "About Watch"
		/// check rely on.
		/// </summary>
		private static Reward NewReward(string name, decimal points, Action<Reward> set = null)
		{
			Reward reward = CatalogFactory.CurrentFactory.CreateReward();
			reward.Name = name;
			reward.Description = "About " + name;
			reward.Points = points;
			if (set != null)
			{
				set(reward);
			}
			reward.Save();
			// A failed save stops the test here rather than in a later, less clear assertion.
			Assert.Equal(0, reward.MessageNumber);
			return reward;
		}

		private static RewardCategory NewCategory()
		{
			RewardCategory category = CatalogFactory.CurrentFactory.CreateRewardCategory();
			// Name and code come from Unique, so repeated runs do not reuse a code that
			// Load(string) would then find twice.
			category.Name = Unique("Category ");
			category.Code = Unique("C");
			category.Save();
			return category;
		}

		private static void Link(Reward reward, RewardCategory category)
		{
			// Uses the association's constructor directly rather than the factory; its save result
			// is not checked.
			new RewardCategoryAssociation(reward.RewardId, category.CategoryId).Save();
		}

		/// <summary>A reward segment value (of a new segment) in the program; returns its id.</summary>
		private int NewSegmentValue(string code)
		{
			// Three inserts in order: a segment flagged as a reward segment, a value under it with
			// the given code, and a programsegmentvalue row binding that value to this test's
			// program urn. RETURNING hands back each generated id for the next insert.
			int segmentId = SqlInt("INSERT INTO segment (code, name, descr, isrewardsegment) VALUES (@p0"
				+ ", 'Rewards', 'Reward segment', true) RETURNING segmentid", Unique("S"));
			int id = SqlInt("INSERT INTO segmentvalue (segmentid, code, name, descr) VALUES (@p0, @p1"
				+ ", 'Value', 'Value') RETURNING segmentvalueid", segmentId, code);
			Sql("INSERT INTO programsegmentvalue (programurn, segmentvalueid) VALUES (@p0, @p1) RETURNING 1", programUrn, id);
			return id;
		}

		private static void Offer(Reward reward, int segmentValueId)
		{
			// Comes from the general business factory, not the catalogue factory. MessageNumber 0
			// is asserted so a failed link stops the test at once.
			RewardSegmentValueAssociation association = BusinessFactory.CurrentFactory.CreateRewardSegmentValueAssociation();
			association.RewardId = reward.RewardId;
			association.SegmentValueId = segmentValueId;
			association.Save();
			Assert.Equal(0, association.MessageNumber);
		}

		private static int Inventory(Reward reward, string productCode, string status)
		{
			// The status codes the tests use are ONHAND, BACKORDER, DISCONT and DROPSHIP. The
			// product code is what ProductCodeFilter and the inventory ProductCd filter match
			// against.
			return SqlInt("INSERT INTO awardinventory (awardid, name, productcd, onhandstatuscode) VALUES (@p0"
				+ ", 'Stock', @p1, @p2) RETURNING awardinventoryid", reward.RewardId, productCode, status);
		}

		/// <summary>
		/// The set action runs before Load because the filters must already be in place when Load
		/// reads them. The collection comes back even when loading fails, so callers can check
		/// MessageNumber and Loaded.
		/// </summary>
		private static Rewards Load(Action<Rewards> set)
		{
			Rewards rewards = CatalogFactory.CurrentFactory.CreateRewards();
			set(rewards);
			rewards.Load();
			return rewards;
		}

		/// <summary>
		/// Each item is cast to Reward. The names are sorted with the default comparer and joined
		/// with commas, so Lamp and Card loaded in either order give "Card,Lamp". An empty
		/// collection gives "".
		/// </summary>
		private static string Names(IEnumerable rewards)
		{
			ArrayList names = new ArrayList();
			foreach (Reward reward in rewards)
			{
				names.Add(reward.Name);
			}
			names.Sort();
			// The typed ToArray turns the ArrayList into the string[] that string.Join needs.
			return string.Join(",", (string[])names.ToArray(typeof(string)));
		}

		#region Browsing

		[Fact]
		public void ACategorysRewardsLoadWithTheirPointsAndMenu()
		{
			RewardCategory category = NewCategory();
			Link(NewReward("Mug", 500), category);
			Link(NewReward("Kettle", 2500.5m), category);

			// Only the category filter is set, so just the two rewards linked above match.
			Rewards rewards = Load(r => r.CategoryIdFilter = category.CategoryId);

			Assert.True(rewards.Loaded);
			// Sorting by PointsDesc puts Kettle (2500.5) before Mug (500). Checking 2500.5 shows
			// the fractional points survive the round trip.
			rewards.AddSort(Rewards.SortOptions.PointsDesc);
			rewards.Sort();
			Assert.Equal("Kettle", rewards[0].Name);
			Assert.Equal(2500.5m, rewards[0].Points);
			Assert.Equal(500m, rewards[1].Points);
			XmlDocument menu = rewards.GetRewardsMenu();
			// The XPath finds the menu Item carrying this category's id and reads its Name
			// attribute.
			Assert.Equal(category.Name, menu.SelectSingleNode("//Item[@CategoryID='" + category.CategoryId + "']/@Name").Value);
			// With a first argument, the root element's CategoryID attribute takes that value.
			Assert.Equal("Parent", rewards.GetRewardsMenu("Parent", "").DocumentElement.GetAttribute("CategoryID"));
		}

		[Fact]
		public void RewardsLoadBySegmentValueTypeRoleProductCodeAndOnHandStatus()
		{
			string code = Unique("SV");
			int segmentValueId = NewSegmentValue(code);
			RewardType type = CatalogFactory.CurrentFactory.CreateRewardType();
			type.RewardTypeName = "Gift card";
			type.Code = Unique("T");
			type.Save();
			// Only the card gets a type and a sample product code. Only the lamp later gets an
			// inventory row and a role link.
			Reward card = NewReward("Card", 100, r => { r.RewardTypeId = type.RewardTypeId; r.SampleProductCode = Unique("P"); });
			Reward lamp = NewReward("Lamp", 300);
			Offer(card, segmentValueId);
			Offer(lamp, segmentValueId);
			string lampProduct = Unique("P");
			Inventory(lamp, lampProduct, "BACKORDER");
			// The role id is just a unique number; no role row is created for it.
			int roleId = UniqueNumber();
			RewardRoleAssociation roleLink = BusinessFactory.CurrentFactory.CreateRewardRoleAssociation();
			roleLink.RewardId = lamp.RewardId;
			roleLink.RoleId = roleId;
			roleLink.Save();

			Assert.Equal("Card,Lamp", Names(Load(r => r.SegmentValueIdFilter = segmentValueId)));
			// Adding the type code narrows the segment's two rewards down to the one with that
			// type.
			Assert.Equal("Card", Names(Load(r => { r.SegmentValueIdFilter = segmentValueId; r.Filter.Add(Rewards.FilterOptions.RewardType, type.Code); })));
			Assert.Equal("Card", Names(Load(r => r.ProductCodeFilter = card.SampleProductCode)));
			// The lamp has no sample product code, so its match shows the product code filter also
			// reaches inventory product codes.
			Assert.Equal("Lamp", Names(Load(r => { r.SegmentValueIdFilter = segmentValueId; r.ProductCodeFilter = lampProduct; })));
			Rewards byRole = Load(r => r.RoleIdFilter = roleId);
			Assert.Equal("Lamp", Names(byRole));
			// A reward loaded by role carries the association it was found through, with both the
			// association id and the role id.
			Assert.Equal(roleLink.AssociationId, byRole[0].RoleAssociation.AssociationId);
			Assert.Equal(roleId, byRole[0].RoleAssociation.RoleId);
			// FindById is used instead of Names because the status filter is not narrowed to this
			// test's rows.
			Assert.NotNull(Load(r => r.OnHandStatusCodeFilter = "BACKORDER").FindById(lamp.RewardId));

			// A segment value code of the program: the menu and the categories are those of its rewards.
			RewardCategory both = NewCategory(), cards = NewCategory();
			Link(card, both);
			Link(lamp, both);
			Link(card, cards);
			// Every filter is set at once. Points 1 to 1000 cover both 100 and 300, and "about"
			// matches "About Card" and "About Lamp" despite the case difference.
			Rewards bySegment = Load(r =>
			{
				r.SegmentValueFilter = code;
				r.Filter.Add(Rewards.FilterOptions.ProgramUrn, programUrn);
				r.CategoryIdFilter = both.CategoryId;
				r.MinPointLevelFilter = 1;
				r.MaxPointLevelFilter = 1000;
				r.Keywords = "about";
				r.IncludeOutOfStockFilter = false;
				r.ForCustomerWebFilter = false;
				r.ForServiceCenterFilter = false;
			});
			Assert.Equal("Card,Lamp", Names(bySegment));
			// The load is filtered to "both", yet the menu still lists "cards", so the menu is
			// built from the loaded rewards' categories.
			Assert.NotNull(bySegment.GetRewardsMenu().SelectSingleNode("//Item[@CategoryID='" + cards.CategoryId + "']"));
			// Fills each reward's Categories: the card is in two categories and the lamp only in
			// "both".
			bySegment.LoadCategories(code, programUrn);
			Assert.Equal(2, bySegment.FindById(card.RewardId).Categories.Count);
			Assert.Equal(both.Code, bySegment.FindById(lamp.RewardId).Categories[0].Code);
		}

		[Fact]
		public void RewardsOfAnAccountFollowPointsKeywordsStockChannelsAndUserRoles()
		{
			int accountId = UniqueNumber();
			int segmentValueId = NewSegmentValue(Unique("SV"));
			// Gives the account the segment value directly in SQL, which is how the
			// AccountIdFilter reaches the rewards offered below.
			Sql("INSERT INTO accountsegmentvalue (accountid, segmentvalueid) VALUES (@p0, @p1) RETURNING 1", accountId, segmentValueId);
			RewardCategory category = NewCategory();
			string word = Unique("w");
			// Bike (900) and boat (5000) are web-display rewards, and desk (800) is service-center
			// only. All three carry the unique word.
			Reward bike = NewReward("Red bike " + word, 900, r => r.CustomerWebDisplayFlag = true);
			Reward boat = NewReward("Red boat " + word, 5000, r => r.CustomerWebDisplayFlag = true);
			Reward desk = NewReward("Desk " + word, 800, r => r.ServiceCenterDisplayFlag = true);
			foreach (Reward reward in new[] { bike, boat, desk })
			{
				Offer(reward, segmentValueId);
				Link(reward, category);
				// Only the bike has stock on hand; the boat and desk are discontinued.
				Inventory(reward, Unique("P"), reward == bike ? "ONHAND" : "DISCONT");
			}
			Action<Rewards> byAccount = r =>
			{
				r.AccountIdFilter = accountId;
				r.CategoryIdFilter = category.CategoryId;
				r.MinPointLevelFilter = 1;
				r.MaxPointLevelFilter = 1000;
				r.Keywords = word;
				r.IncludeOutOfStockFilter = false;
				r.ForCustomerWebFilter = false;
				r.ForServiceCenterFilter = false;
			};

			// The boat drops out at 5000 points, above the 1000 maximum. The desk stays despite
			// its discontinued stock because out-of-stock is not filtered here.
			Assert.Equal("Desk " + word + ",Red bike " + word, Names(Load(byAccount)));
			// The desk has the word but not "red", and "red WORD" never appears as a phrase. So
			// every keyword must appear somewhere in the reward, and case is ignored.
			Assert.Equal("Red bike " + word, Names(Load(r => { byAccount(r); r.Keywords = "red " + word.ToUpper(); })));
			// The flag goes out as @OnHandStatusFl: set, only rewards with stock on hand are kept.
			Assert.Equal("Red bike " + word, Names(Load(r => { byAccount(r); r.IncludeOutOfStockFilter = true; })));
			// Only the desk carries the service-center flag, so the bike is left out.
			Assert.Equal("Desk " + word, Names(Load(r => { byAccount(r); r.ForServiceCenterFilter = true; })));
			// The account's only segment value offers rewards in just this test's category, so
			// that category comes first in the list.
			Assert.Equal(category.Code, ((RewardCategory)CatalogFactory.CurrentFactory.CreateRewards().GetCategoryList(accountId)[0]).Code);

			string user = Unique("u");
			// A user, a role, the user's role membership and a role link for the desk, all in
			// plain SQL.
			int userId = SqlInt("INSERT INTO vaultuser (logonuser, lastname, firstname, password) VALUES (@p0, 'L', 'F', 'p') RETURNING userid", user);
			int roleId = SqlInt("INSERT INTO role (name, code, descr) VALUES ('Desks', @p0, 'd') RETURNING roleid", Unique("R"));
			Sql("INSERT INTO userrole (userid, roleid) VALUES (@p0, @p1) RETURNING 1", userId, roleId);
			Sql("INSERT INTO awardroleassociation (awardid, roleid) VALUES (@p0, @p1) RETURNING 1", desk.RewardId, roleId);
			// With UserNameFilter set, only rewards linked to one of the user's roles are kept.
			Assert.Equal("Desk " + word, Names(Load(r => { byAccount(r); r.UserNameFilter = user; })));
			// The user filter also works together with a segment value filter instead of an
			// account.
			Assert.Equal("Desk " + word, Names(Load(r => { r.SegmentValueIdFilter = segmentValueId; r.UserNameFilter = user; })));
		}

		[Fact]
		public void LoadExtendedCriteriaKeepsTheRewardsMatchingEveryCriterion()
		{
			RewardCategory category = NewCategory();
			DateTime day = new DateTime(2030, 5, 17);
			// Shown starts at 09:00 on the day and hidden at midnight. Only shown is flagged for
			// web display; both are IVR-redeemable.
			Reward shown = NewReward("Shown", 400, r => { r.CustomerWebDisplayFlag = true; r.IVRRedeemFlag = true; r.StartDate = day.AddHours(9); });
			Reward hidden = NewReward("Hidden", 600, r => { r.IVRRedeemFlag = true; r.StartDate = day; });
			Link(shown, category);
			Link(hidden, category);

			Rewards rewards = CatalogFactory.CurrentFactory.CreateRewards();
			rewards.CategoryIdFilter = category.CategoryId;
			rewards.IvrRedeemable = BooleanStates.True;
			rewards.StartDateFilter = day;
			rewards.LoadExtendedCriteria();
			// Both come back, so a start time later in the day still matches the date filter.
			Assert.Equal("Hidden,Shown", Names(rewards));

			// Clear empties the collection but keeps the filters. The next load still depends on
			// the category filter, or far more rewards would match.
			rewards.Clear();
			// False keeps only rewards without the web-display flag, which here is Hidden.
			rewards.CustomerWebDisplay = BooleanStates.False;
			rewards.LoadExtendedCriteria();
			Assert.Equal("Hidden", Names(rewards));

			rewards.Clear();
			// Empty drops the display criterion. A range of exactly 500 then matches neither 400
			// nor 600, so the load ends with 1010 and is not loaded.
			rewards.CustomerWebDisplay = BooleanStates.Empty;
			rewards.MinPointLevelFilter = 500;
			rewards.MaxPointLevelFilter = 500;
			rewards.LoadExtendedCriteria();
			Assert.Equal(1010, rewards.MessageNumber);
			Assert.False(rewards.Loaded);
		}

		[Fact]
		public void AFilterNoProcedureTakesIsWarning1000AndAnEmptyResult1010()
		{
			// Category and role filters together give message 1000, with a text naming both
			// filters.
			Rewards rewards = Load(r => { r.CategoryIdFilter = 1; r.RoleIdFilter = 2; });
			Assert.Equal(1000, rewards.MessageNumber);
			Assert.Contains("CategoryId, RoleId", rewards.MessageText);

			// A category with no rewards gives 1010 and leaves the collection unloaded.
			rewards = Load(r => r.CategoryIdFilter = NewCategory().CategoryId);
			Assert.Equal(1010, rewards.MessageNumber);
			Assert.False(rewards.Loaded);
		}

		[Fact]
		public void ARewardLoadsAloneWithItsFeesInventoryAttributesAndCustomAttributes()
		{
			Reward saved = NewReward("Watch", 1200, r => { r.RushShipFlag = true; r.RushShipFee = 12.5m; r.TierID = 3; r.IsCertificate = true; });
			// INSERT ... SELECT takes the fee type id from the feetype row coded RushShip. The
			// fee's amount is 40, separate from the reward's own RushShipFee of 12.5.
			int feeId = SqlInt("INSERT INTO fee (amount, feetypeid, code, name) SELECT 40, feetypeid, 'RS', 'Rush' FROM feetype WHERE code = 'RushShip' RETURNING feeid");
			RewardFeeAssociation feeLink = CatalogFactory.CurrentFactory.CreateRewardFeeAssociation();
			feeLink.AwardId = saved.RewardId;
			feeLink.FeeId = feeId;
			feeLink.Save();
			Inventory(saved, Unique("P"), "ONHAND");
			int typeId = SqlInt("INSERT INTO awardattributetype (code, name, seqno) VALUES ('Size', 'Size', 1) RETURNING attributetypeid");
			int attributeId = SqlInt("INSERT INTO awardattribute (attributetypeid, name, code) VALUES (@p0, 'Large', 'L') RETURNING attributeid", typeId);
			RewardAttributeAssociation attributeLink = CatalogFactory.CurrentFactory.CreateRewardAttributeAssociation();
			attributeLink.RewardId = saved.RewardId;
			attributeLink.AttributeId = attributeId;
			attributeLink.Save();
			// The custom attribute uses the Size type id as its custom attribute type, which is
			// why its type code reads back as "Size".
			int customId = SqlInt("INSERT INTO customattribute (customattributetypeid, name, code) VALUES (@p0, 'Engraving', 'ENG') RETURNING customattributeid", typeId);
			Sql("INSERT INTO awardcustomattribute (awardid, customattributeid) VALUES (@p0, @p1) RETURNING 1", saved.RewardId, customId);

			// A fresh object loaded by id, so every value asserted below comes from the database
			// rather than from the object that saved it.
			Reward reward = CatalogFactory.CurrentFactory.CreateReward();
			reward.Load(saved.RewardId);

			Assert.Equal(0, reward.MessageNumber);
			Assert.Equal("About Watch", reward.Description);
			Assert.Equal(12.5m, reward.RushShipFee);
			Assert.True(reward.RushShipFlag && reward.IsCertificate);
			Assert.Equal(3, reward.TierID);
			Assert.True(reward.Fees.HasRushShipFees);
			// The 40 total comes from the linked fee row, not from RushShipFee.
			Assert.Equal(40m, reward.Fees.TotalRushShipFeesDisplay);
			Assert.Equal("ONHAND", reward.Inventory[0].OnHandStatusCode);
			// The reward has on-hand stock and no start or end date, so it counts as available.
			Assert.True(reward.IsAvailable);
			Assert.Equal("L", reward.Attributes[0].Code);
			Assert.Equal("Size", reward.Attributes[0].AttributeType.Code);
			Assert.Equal(customId, reward.CustomAttributes[0].RewardCustomAttributeId);
			Assert.Equal("Size", reward.CustomAttributes[0].CustomAttributeTypeCode);
		}

		[Fact]
		public void ARewardIsAvailableInsideItsDatesWhileNotAllItsStockIsDiscontinued()
		{
			// It has on-hand stock, but its end date was yesterday, so it is not offered.
			Reward ended = NewReward("Ended", 10, r => r.EndDate = DateTime.Now.AddDays(-1));
			Inventory(ended, Unique("P"), "ONHAND");
			Assert.False(ended.IsAvailable);
			Assert.Equal("Business.Commerce.Catalog.Reward.IsAvailable.RewardNotOffered", ended.MessageCode);

			// It is inside its dates, but its only stock is discontinued.
			Reward gone = NewReward("Gone", 10, r => r.StartDate = DateTime.Now.AddDays(-1));
			Inventory(gone, Unique("P"), "DISCONT");
			Assert.False(gone.IsAvailable);
			Assert.Equal("Business.Commerce.Catalog.Reward.IsAvailable.RewardDiscontinued", gone.MessageCode);
			Inventory(gone, Unique("P"), "DROPSHIP");
			// A fresh load reads both inventory rows. With one row not discontinued, the reward is
			// available.
			Assert.True(NewLoad(gone.RewardId).IsAvailable);
		}

		[Fact]
		public void ARewardIsForAnAccountHoldingOneOfItsSegmentValues()
		{
			int segmentValueId = NewSegmentValue(Unique("SV"));
			Reward reward = NewReward("Hat", 15);
			Offer(reward, segmentValueId);
			Account account = MembershipFactory.CurrentFactory.CreateAccount();
			// A new account holds no segment values.
			Assert.False(reward.IsValidSegmentForAccount(account));

			SegmentValue held = MembershipFactory.CurrentFactory.CreateSegmentValue();
			// Only the id is set, so matching goes by SegmentValueId alone.
			held.SegmentValueId = segmentValueId;
			account.SegmentValues.Add(held);
			Assert.True(reward.IsValidSegmentForAccount(account));
		}

		private static Reward NewLoad(int rewardId)
		{
			Reward reward = CatalogFactory.CurrentFactory.CreateReward();
			reward.Load(rewardId);
			return reward;
		}

		#endregion

		#region Keeping the catalogue

		[Fact]
		public void ARewardSavesNewThenExistingAndNeedsAName()
		{
			// The second Save below updates the row already inserted here.
			Reward reward = NewReward("Tent", 700, r => { r.FulfillmentChannelCode = "QRT"; r.CustomerWebRedeemFlag = true; });
			reward.Points = 650;
			reward.EndDate = new DateTime(2031, 1, 2, 3, 4, 5);
			reward.Save();
			Assert.Equal("Business.Commerce.Catalog.Reward.SaveExisting.RewardUpdateSuccessful", reward.MessageCode);

			Reward loaded = NewLoad(reward.RewardId);
			Assert.Equal(650m, loaded.Points);
			Assert.Equal("QRT", loaded.FulfillmentChannelCode);
			Assert.True(loaded.CustomerWebRedeemFlag);
			Assert.Equal(new DateTime(2031, 1, 2, 3, 4, 5), loaded.EndDate);
			// A start date that was never set reads back as DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, loaded.StartDate);

			Reward nameless = CatalogFactory.CurrentFactory.CreateReward();
			nameless.Save();
			// A reward without a name does not save, giving message 100 and leaving it unloaded.
			Assert.Equal(100, nameless.MessageNumber);
			Assert.False(nameless.Loaded);
			// int.MaxValue is an id no row takes, so the load ends with 1000.
			Assert.Equal(1000, NewLoad(int.MaxValue).MessageNumber);
		}

		[Fact]
		public void CategoriesSaveLoadByIdAndCodeAndListByReward()
		{
			RewardCategory category = NewCategory();
			category.Description = "Changed";
			category.Save();
			Assert.Equal("Business.Commerce.Catalog.RewardCategory.SaveExisting.RewardCategoryUpdateSuccessful", category.MessageCode);
			RewardCategory byCode = CatalogFactory.CurrentFactory.CreateRewardCategory();
			// Load(string) finds the category by code, while Load(int) below finds it by id.
			byCode.Load(category.Code);
			Assert.Equal(category.CategoryId, byCode.CategoryId);
			RewardCategory byId = CatalogFactory.CurrentFactory.CreateRewardCategory();
			byId.Load(category.CategoryId);
			Assert.Equal("Changed", byId.Description);
			RewardCategory nameless = CatalogFactory.CurrentFactory.CreateRewardCategory();
			nameless.Code = "X";
			nameless.Save();
			// A code alone is not enough; the save is refused for the missing name.
			Assert.Equal("Business.Commerce.Catalog.RewardCategory.IsValidForSave.NameNotSpecified", nameless.MessageCode);

			Reward reward = NewReward("Pen", 5);
			RewardCategoryAssociation link = CatalogFactory.CurrentFactory.CreateRewardCategoryAssociation();
			link.RewardId = reward.RewardId;
			link.CategoryId = NewCategory().CategoryId;
			link.Save();
			// Saving again after changing the category updates the same association rather than
			// adding one, as the single category below shows.
			link.CategoryId = category.CategoryId;
			link.Save();
			RewardCategories categories = CatalogFactory.CurrentFactory.CreateRewardCategories();
			categories.RewardIdFilter = reward.RewardId;
			categories.Load();
			Assert.Single(categories);
			Assert.True(categories.ExistsInCollection(category.Code));
			// A category loaded by reward carries the association that links them.
			Assert.Equal(link.AssociationId, categories.FindById(category.CategoryId).RewardAssociation.AssociationId);
			// Adding an account filter to the reward filter gives message 100.
			categories.AccountIdFilter = 1;
			categories.Load();
			Assert.Equal(100, categories.MessageNumber);

			link.Delete();
			// With the link deleted, the category has no rewards left, so loading by it gives
			// 1010.
			Assert.Equal(1010, Load(r => r.CategoryIdFilter = category.CategoryId).MessageNumber);
			RewardCategories all = CatalogFactory.CurrentFactory.CreateRewardCategories();
			// Unfiltered, the category is still listed even though it has no rewards.
			all.Load();
			Assert.NotNull(all.FindById(category.CategoryId));
		}

		[Fact]
		public void RewardTypesSaveLoadAndListByAccount()
		{
			RewardType type = CatalogFactory.CurrentFactory.CreateRewardType();
			type.RewardTypeName = "Travel";
			type.Code = Unique("T");
			type.ReissueCount = 2;
			type.Save();
			type.ReissueDays = 30;
			// The first Save inserts; this one updates, and the load by code shows both values
			// kept.
			type.Save();
			RewardType loaded = CatalogFactory.CurrentFactory.CreateRewardType();
			loaded.Load(type.Code);
			Assert.Equal(type.RewardTypeId, loaded.RewardTypeId);
			Assert.Equal(30, loaded.ReissueDays);
			Assert.Equal(2, loaded.ReissueCount);

			int accountId = UniqueNumber();
			int segmentValueId = NewSegmentValue(Unique("SV"));
			Sql("INSERT INTO accountsegmentvalue (accountid, segmentvalueid) VALUES (@p0, @p1) RETURNING 1", accountId, segmentValueId);
			Offer(NewReward("Flight", 9000, r => r.RewardTypeId = type.RewardTypeId), segmentValueId);
			// This overload loads at once; the account is offered only the Flight reward, hence a
			// single type.
			RewardTypes types = CatalogFactory.CurrentFactory.CreateRewardTypes(accountId, true);
			Assert.Single(types);
			types.Load(0);
			Assert.True(types.Count >= 1);
			types = CatalogFactory.CurrentFactory.CreateRewardTypes();
			types.Load();
			Assert.True(types.Count >= 1);
		}

		[Fact]
		public void AttributesLoadByRewardAndTypeAndCompareTheirSelections()
		{
			Reward reward = NewReward("Shirt", 50);
			int typeId = SqlInt("INSERT INTO awardattributetype (code, name, seqno) VALUES (@p0, 'Colour', 2) RETURNING attributetypeid", Unique("A"));
			int[] ids = new int[3];
			string[] codes = { "RED", "BLUE", "GREEN" };
			for (int i = 0; i < 3; i++)
			{
				// Three attributes of one type, but the loop below links only RED (SeqNo 2) and
				// BLUE (SeqNo 1) to the shirt.
				ids[i] = SqlInt("INSERT INTO awardattribute (attributetypeid, name, code) VALUES (@p0, @p1, @p1) RETURNING attributeid", typeId, codes[i]);
			}
			for (int i = 0; i < 2; i++)
			{
				RewardAttributeAssociation link = CatalogFactory.CurrentFactory.CreateRewardAttributeAssociation();
				link.RewardId = reward.RewardId;
				link.AttributeId = ids[i];
				link.SeqNo = 2 - i;
				link.Save();
			}

			RewardAttributes owned = CatalogFactory.CurrentFactory.CreateRewardAttributes();
			owned.RewardIdFilter = reward.RewardId;
			owned.Load(true);
			Assert.Equal("BLUE", owned[0].Code);
			Assert.Equal(2, owned[0].AttributeType.SeqNo);
			// Sorting by SeqNoDesc puts RED, with SeqNo 2, first.
			owned.AddSort(RewardAttributes.SortOptions.SeqNoDesc);
			owned.Sort();
			Assert.Equal("RED", owned[0].Code);
			owned[0].Selected = true;
			Assert.Equal("RED", owned.CompareCode);
			RewardAttributes other = CatalogFactory.CurrentFactory.CreateRewardAttributes();
			other.RewardIdFilter = reward.RewardId;
			other.Load();
			// Nothing is selected in the other list yet, so the selections differ.
			Assert.False(owned.SameSelected(other));
			// In the other list's order (BLUE, RED) index 1 is RED, matching the one selected
			// above.
			other[1].Selected = true;
			Assert.True(owned.SameSelected(other));

			RewardAttributes notOwned = CatalogFactory.CurrentFactory.CreateRewardAttributes();
			notOwned.RewardIdFilter = reward.RewardId;
			notOwned.RewardAttributeTypeIdFilter = typeId;
			// Together with the type filter, this lists the type's attributes the reward does not
			// have, here only GREEN.
			notOwned.NotRewardIdFilter = true;
			notOwned.Load();
			Assert.Equal("GREEN", notOwned[0].Code);
			RewardAttributes ofType = CatalogFactory.CurrentFactory.CreateRewardAttributes();
			ofType.RewardAttributeTypeIdFilter = typeId;
			ofType.Load();
			Assert.Equal(3, ofType.Count);
			RewardAttributes none = CatalogFactory.CurrentFactory.CreateRewardAttributes();
			none.Load();
			// With no filter at all the load gives message 100.
			Assert.Equal(100, none.MessageNumber);

			// SameSelected left both lists in name order.
			owned[0].RewardAssociation.Delete();
			other.Load();
			Assert.Single(other);
			Assert.Equal("RED", other[0].Code);
			// A type id with no row gives 1000.
			Assert.Equal(1000, CatalogFactory.CurrentFactory.CreateRewardAttributeType(int.MaxValue, true).MessageNumber);
		}

		[Fact]
		public void CustomAttributesLoadWithPropertiesAndTakeTheirDisplayForms()
		{
			Reward reward = NewReward("Gift card", 0);
			int typeId = SqlInt("INSERT INTO awardattributetype (code, name) VALUES ('CUSTOMIZATION', 'Customization') RETURNING attributetypeid");
			int plainTypeId = SqlInt("INSERT INTO awardattributetype (code, name) VALUES ('ENGRAVING', 'Engraving') RETURNING attributetypeid");
			// Names starting with "Plain" get the ENGRAVING type and the rest CUSTOMIZATION. Each
			// "name=value" pair in the properties string becomes one property row.
			Func<string, int, string, int> custom = (name, seq, properties) =>
			{
				int id = SqlInt("INSERT INTO customattribute (customattributetypeid, name, code) VALUES (@p0, @p1, @p1) RETURNING customattributeid",
					name.StartsWith("Plain") ? plainTypeId : typeId, name);
				Sql("INSERT INTO awardcustomattribute (awardid, customattributeid, seqno) VALUES (@p0, @p1, @p2) RETURNING 1", reward.RewardId, id, seq);
				foreach (string pair in properties.Split(';'))
				{
					Sql("INSERT INTO customattributeproperty (customattributeid, name, value) VALUES (@p0, @p1, @p2) RETURNING 1", id, pair.Split('=')[0], pair.Split('=')[1]);
				}
				return id;
			};
			// Amount has five properties: display order 2, 80 points per currency unit, required,
			// not online-displayable, and default 25.
			custom("Amount", 1, "DisplaySeq=2;PointsPerCurrencyUnit=80;RequiredFl=true;OnlineDisplayable=false;DefaultValue=25");
			int messageId = custom("Message", 2, "DisplaySeq=1;ActiveFl=true");
			custom("Retired", 3, "DisplaySeq=3;ActiveFl=false");
			custom("Retired too", 4, "DisplaySeq=3;ActiveFl=false");
			custom("Plain initials", 0, "Font=Serif");
			custom("Plain gift wrap", 5, "Paper=Red");

			RewardCustomAttributes attributes = reward.CustomAttributes;

			Assert.True(attributes.Has1FSCustomAttributes);
			// Ordinary attributes keep their order and the customizations follow them by DisplaySeq.
			Assert.Equal(4, attributes.Count);
			// Initials (seqno 0) comes before gift wrap (seqno 5).
			Assert.Equal("Plain initials", attributes[0].Name);
			Assert.Equal("Plain gift wrap", attributes[1].Name);
			// Message (DisplaySeq 1) precedes Amount (DisplaySeq 2) even though Amount's seqno is
			// lower. It loads as the display subtype.
			RewardCustomAttributeDisplay message = Assert.IsType<RewardCustomAttributeDisplay>(attributes[2]);
			Assert.Equal(messageId, message.RewardCustomAttributeId);
			// Message has no OnlineDisplayable property, yet it reads true.
			Assert.True(message.OnlineDisplayable);
			RewardCustomAttributePointConversion amount = Assert.IsType<RewardCustomAttributePointConversion>(attributes[3]);
			Assert.True(amount.RequiredFl);
			Assert.Equal("25", amount.DefaultValue);
			// 25 units at 80 points per unit: 25 × 80 = 2000.
			Assert.Equal(2000m, amount.CalculatePointsNeeded(25));
			Assert.Equal("CUSTOMIZATION", amount.AttributeType.Code);
			Assert.Equal(5, amount.Properties.Count);
			// Only Message and Amount have the CUSTOMIZATION type.
			Assert.Equal(2, attributes.GetRewardCustomerAttributesByType("CUSTOMIZATION").Count);
		}

		[Fact]
		public void InventoriesOnHandStatusesAndPointRangesLoad()
		{
			Reward reward = NewReward("Camera", 3000);
			string product = Unique("P");
			int inventoryId = Inventory(reward, product, "BACKORDER");
			RewardInventories inventories = CatalogFactory.CurrentFactory.CreateRewardInventories();
			inventories.Load(reward.RewardId);
			Assert.True(inventories.ExistsInCollection(inventoryId));
			// The reward-id filter set by Load(int) is cleared so that only the product code
			// filters the next load.
			inventories.Filter.Clear();
			inventories.Filter.Add(RewardInventories.FilterOptions.ProductCd, product);
			inventories.Load();
			Assert.Equal(reward.RewardId, inventories[0].RewardId);
			RewardInventory inventory = CatalogFactory.CurrentFactory.CreateRewardInventory();
			inventory.Load(inventoryId);
			Assert.Equal("BACKORDER", inventory.OnHandStatusCode);
			// This factory overload takes a reward id and yields that reward's inventory.
			Assert.Equal(inventoryId, CatalogFactory.CurrentFactory.CreateRewardInventory(reward.RewardId).RewardInventoryId);
			Assert.Equal(1000, CatalogFactory.CurrentFactory.CreateRewardInventory(int.MaxValue).MessageNumber);

			RewardOnHandStatuses statuses = CatalogFactory.CurrentFactory.CreateRewardOnHandStatuses();
			statuses.Load();
			// The status list is not narrowed by anything in this test.
			Assert.Equal(4, statuses.Count);

			int accountId = UniqueNumber();
			int segmentValueId = NewSegmentValue(Unique("SV"));
			Sql("INSERT INTO accountsegmentvalue (accountid, segmentvalueid) VALUES (@p0, @p1) RETURNING 1", accountId, segmentValueId);
			// At 2990 points the reward falls inside the 2900 to 3000 range inserted next.
			Offer(NewReward("Web only", 2990, r => r.CustomerWebDisplayFlag = true), segmentValueId);
			int rangeId = SqlInt("INSERT INTO awardpointrange (minpoints, maxpoints, displaytext) VALUES (2900, 3000, '2900 - 3000') RETURNING pointrangeid");
			RewardPointRanges ranges = CatalogFactory.CurrentFactory.CreateRewardPointRanges();
			ranges.LoadLimitsByAccount(accountId);
			Assert.True(ranges.Loaded);
			bool found = false;
			foreach (RewardPointRange range in ranges)
			{
				// The loop only checks that the inserted range is among those loaded, since the
				// range table is shared.
				found |= range.PointRangeId == rangeId && range.DisplayText == "2900 - 3000";
			}
			Assert.True(found);
			ranges.IncludeCustomerWebRewardsFilter = false;
			ranges.IncludeServiceCenterRewardsFilter = true;
			// The account's only reward is a web-display one, so limiting to service-center
			// rewards leaves nothing: 1010.
			ranges.LoadLimitsByAccount(accountId);
			Assert.Equal(1010, ranges.MessageNumber);
		}

		[Fact]
		public void FeeAssociationsSaveListAndDelete()
		{
			Reward reward = NewReward("Trip", 20000);
			RewardFeeAssociation link = CatalogFactory.CurrentFactory.CreateRewardFeeAssociation();
			link.AwardId = reward.RewardId;
			// No fee row is inserted for this id, yet the association saves and lists.
			link.FeeId = UniqueNumber();
			link.Save();
			RewardFeeAssociations links = CatalogFactory.CurrentFactory.CreateRewardFeeAssociations();
			links.Filter.Add(RewardFeeAssociations.FilterOptions.RewardID, reward.RewardId);
			links.Load();
			Assert.Equal(link.FeeId, links.FindById(link.AssociationId).FeeId);

			link.Delete();
			links.Load();
			// After the delete the reward has no fee associations, so reloading gives 1010.
			Assert.Equal(1010, links.MessageNumber);
		}

		[Fact]
		public void FulfillmentChannelsSaveLoadByIdAndCodeAndList()
		{
			FulfillmentChannel channel = CatalogFactory.CurrentFactory.CreateFulfillmentChannel();
			channel.Code = Unique("FC");
			channel.CharityFlag = true;
			channel.Save();
			// With no id yet, Save inserts; the next Save, on the same object, updates.
			Assert.Equal("Business.Commerce.Catalog.FulfillmentChannel.SaveNew.FulfillmentChannelInsertSuccessful", channel.MessageCode);
			channel.Description = "Charity";
			channel.WaitingPeriod = "2 days";
			channel.Save();
			Assert.Equal("Business.Commerce.Catalog.FulfillmentChannel.SaveExisting.FulfillmentChannelUpdateSuccessful", channel.MessageCode);

			FulfillmentChannel byCode = CatalogFactory.CurrentFactory.CreateFulfillmentChannel();
			byCode.Code = channel.Code;
			// With only Code set, Load finds the channel by code; with an id set, as below, it
			// finds it by id.
			byCode.Load();
			Assert.Equal(channel.FulfillmentChannelId, byCode.FulfillmentChannelId);
			Assert.Equal("2 days", byCode.WaitingPeriod);
			Assert.True(byCode.CharityFlag);
			FulfillmentChannels channels = CatalogFactory.CurrentFactory.CreateFulfillmentChannels();
			channels.Load();
			FulfillmentChannel listed = channels.FindByCode(channel.Code);
			listed.Description = "Donations";
			// Saving the collection writes the edited member, which the load by id then confirms.
			channels.Save();
			Assert.Equal(0, channels.MessageNumber);
			FulfillmentChannel byId = CatalogFactory.CurrentFactory.CreateFulfillmentChannel();
			byId.FulfillmentChannelId = channel.FulfillmentChannelId;
			byId.Load();
			Assert.Equal("Donations", byId.Description);
			byId.FulfillmentChannelId = int.MaxValue;
			byId.Save();
			// No row has this id, so the update touches nothing and reports NotUpdated.
			Assert.Equal("Business.Commerce.Catalog.FulfillmentChannel.SaveExisting.FulfillmentChannelNotUpdated", byId.MessageCode);
		}

		[Fact]
		public void RoleAndSegmentValueLinksSaveAndDelete()
		{
			Reward reward = NewReward("Cap", 20);
			int roleId = UniqueNumber();
			// The reward's own role association already carries its reward id, so only the role id
			// is set.
			RewardRoleAssociation role = reward.RoleAssociation;
			role.RoleId = roleId;
			role.Save();
			Assert.Equal(reward.RewardId, Load(r => r.RoleIdFilter = roleId)[0].RewardId);
			role.Delete();
			Assert.Equal(1010, Load(r => r.RoleIdFilter = roleId).MessageNumber);

			int first = NewSegmentValue(Unique("SV")), second = NewSegmentValue(Unique("SV"));
			// Built through the constructor. The second Save after changing SegmentValueId updates
			// this link, so the first value no longer matches.
			RewardSegmentValueAssociation segment = new RewardSegmentValueAssociation(reward.RewardId, first);
			segment.Save();
			segment.SegmentValueId = second;
			segment.Save();
			Assert.Equal(1010, Load(r => r.SegmentValueIdFilter = first).MessageNumber);
			Assert.Equal("Cap", Names(Load(r => r.SegmentValueIdFilter = second)));
			// With the link deleted, the second segment value matches nothing either.
			segment.Delete();
			Assert.Equal(1010, Load(r => r.SegmentValueIdFilter = second).MessageNumber);
		}

		#endregion
	}
}
