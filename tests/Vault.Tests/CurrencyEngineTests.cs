/*
 * Tests the currency engine against a live database: look-up types, bonuses, point adjustments, an
 * account's points, transfers, consolidation and transaction history. Helpers at the top build a
 * staff user whose role carries an adjustment limit, an account enrolled in a fresh program, and
 * saved adjustments. Tests chain these helpers and read balances back through Available. Raw SQL
 * through Sql seeds rows the business objects do not create and counts history rows. A second
 * class swaps the static CurrencyEngine factory so a transfer's second adjustment fails; it runs
 * in a collection with parallelization off and restores the default factory in finally.
 */
using System;
using System.Collections;
using System.Linq;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Core.Business.Security;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;
using static Vault.Tests.TestSupport;
using CurrencyFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine.Factory;
using MembershipFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Membership.Factory;
using SecurityFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// The currency engine through SqlClient, the SQL Server stand-in and PostgreSQL: currency,
	/// payment method and point types, bonuses, point adjustments and the points and transactions
	/// of an account, transfers and consolidation.
	/// </summary>
	public class CurrencyEngineTests
	{
		/// <summary>
		/// Shared by every caller of NewAccountId. Random is not thread-safe, so each draw is made
		/// under a lock on this instance.
		/// </summary>
		private static readonly Random random = new Random();

		/// <summary>An account id no other test uses (adjustments need no account row).</summary>
		internal static int NewAccountId()
		{
			// Next's upper bound is exclusive, so ids fall from 1,000,000,000 to 1,999,999,999,
			// within int range.
			lock (random) { return random.Next(1000000000, 2000000000); }
		}

		/// <summary>
		/// A staff user with a role (of one process) whose adjustment limit applies to the "Adjustment" history type.
		/// </summary>
		internal static string NewStaff(int adjustmentLimit)
		{
			// The steps run in a fixed order. The process is saved before it joins the role, so it
			// has a ProcessId. The role is saved before SaveProcesses and the raw INSERT, both of
			// which need role.RoleId.
			Role role = SecurityFactory.CurrentFactory.CreateRole();
			role.Name = Unique("Role");
			role.Code = Unique("R");
			role.Description = "Adjusts points";
			role.AdjustmentLimit = adjustmentLimit;
			Process process = SecurityFactory.CurrentFactory.CreateProcess(Unique("Process"), "Adjusts points");
			process.Code = Unique("P");
			process.Save();
			// The role's association row is pointed at the saved process; without it,
			// SaveProcesses would have no process id to store.
			process.RoleAssociation.ProcessId = process.ProcessId;
			role.Processes.Add(process);
			role.Save();
			role.SaveProcesses();
			// Grants the role the Adjustment history type with adjustmentselectfl set. This link
			// is how the role's AdjustmentLimit reaches adjustments made by this user. @p0 is the
			// role id.
			Sql("INSERT INTO roleaccounthistorytype (roleid, accounthistorytypeid, adjustmentselectfl) SELECT @p0"
				+ ", accounthistorytypeid, true FROM accounthistorytype WHERE code = 'Adjustment'", role.RoleId);
			User user = SecurityFactory.CurrentFactory.CreateUser();
			user.LogonUser = Unique("staff");
			user.FirstName = "Pat";
			user.LastName = "Staff";
			user.Password = "Secret1!";
			// The user's association needs the saved role id before
			// Save(User.AssociatedObjects.Roles) stores the role link along with the user.
			role.UserAssociation.RoleId = role.RoleId;
			user.Roles.Add(role);
			user.Save(User.AssociatedObjects.Roles);
			// A MessageNumber of 0 is success throughout these tests. The returned logon name is
			// what adjustments carry as LogonUser.
			Assert.True(user.MessageNumber == 0, user.MessageCode);
			return user.LogonUser;
		}

		/// <summary>
		/// Saves a Primary-point adjustment from source W under the Adjustment history type and
		/// fails the test unless the save succeeds. For points 120m the comment is "Goodwill 120",
		/// which later tests compare against.
		/// </summary>
		internal static Adjustment NewAdjustment(int accountId, decimal points, DateTime date, string staff)
		{
			Adjustment adjustment = CurrencyFactory.CurrentFactory.CreateAdjustment();
			adjustment.AccountId = accountId;
			adjustment.Points = points;
			// Both dates take the same value. The date-range filters and transaction dates checked
			// later are tested against it.
			adjustment.AdjustmentDate = adjustment.EffectiveDate = date;
			adjustment.SourceCode = "W";
			adjustment.PointTypeCode = "Primary";
			adjustment.AccountHistoryTypeCode = "Adjustment";
			adjustment.LogonUser = staff;
			adjustment.AdjustmentComment = "Goodwill " + points;
			adjustment.Save();
			Assert.True(adjustment.MessageNumber == 0, adjustment.MessageCode + " " + adjustment.MessageText);
			return adjustment;
		}

		/// <summary>
		/// An account enrolled through Account.Save in a new program, with the web page's session
		/// naming that program (customers are read in the program of the session).
		/// </summary>
		internal static Account NewAccount()
		{
			// One statement chains three inserts through CTEs: a segment, a segment value under
			// it, and the link from the program URN to that value. It returns the new
			// segmentvalueid. @p0 is the code for both the segment and its value; @p1 is the URN.
			string code = Unique("P");
			string programUrn = "urn:program:" + code;
			int valueId = Convert.ToInt32(Sql("WITH s AS (INSERT INTO segment (code, name, descr) VALUES (@p0, 'Programs', 'Programs') RETURNING segmentid), "
				+ "v AS (INSERT INTO segmentvalue (segmentid, code, name, descr) SELECT segmentid, @p0, 'Rewards', 'A program' FROM s RETURNING segmentvalueid), "
				+ "p AS (INSERT INTO programsegmentvalue (programurn, segmentvalueid) SELECT @p1, segmentvalueid FROM v) "
				+ "SELECT segmentvalueid FROM v", code, programUrn));
			// The session must name the program before Account.Save, because customers are read in
			// the session's program.
			BeAWebPage(programUrn);

			Account account = MembershipFactory.CurrentFactory.CreateAccount();
			account.ExternalAccount = Unique("A");
			account.LogonUser = "tester";
			account.SourceCode = "W";
			account.CurrentCustomer.FirstName = "Pat";
			account.CurrentCustomer.LastName = Unique("Lee");
			// The first Save enrolls the account. The segment value is added afterwards and stored
			// by the second Save, whose message is then checked.
			account.Save();
			account.SegmentValues.Add(MembershipFactory.CurrentFactory.CreateSegmentValue(valueId));
			account.Save();
			Assert.Equal(0, account.MessageNumber);
			return account;
		}

		/// <summary>
		/// Reads the balance fresh from the database for any account id. This includes ids from
		/// NewAccountId that have no account row, which the adjustment tests rely on.
		/// </summary>
		internal static decimal Available(int accountId)
		{
			Account account = MembershipFactory.CurrentFactory.CreateAccount(accountId);
			account.LoadPoints();
			return account.AvailablePoints;
		}

		// ---- Look-ups ----------------------------------------------------------------------------

		[Fact]
		public void CurrencyTypeIsSavedLoadedByIdAndCodeAndFoundInTheList()
		{
			// Code look-up through Load ignores case, because the lower-cased code still finds the
			// row. The list's FindByCode does not, as the final assertion shows.
			string code = Unique("C");
			CurrencyType saved = CurrencyFactory.CurrentFactory.CreateCurrencyType();
			saved.Code = code;
			saved.Name = "Test currency";
			saved.ExchangeRate = 1.25m;
			saved.Save();
			Assert.Equal(0, saved.MessageNumber);
			Assert.True(saved.CurrencyTypeID > 0);

			// Saving again once CurrencyTypeID is set updates the same row, so both loads see 1.5
			// rather than 1.25.
			saved.ExchangeRate = 1.5m;
			saved.Save();
			CurrencyType byCode = CurrencyFactory.CurrentFactory.CreateCurrencyType();
			byCode.Load(code.ToLower());
			Assert.Equal(saved.CurrencyTypeID, byCode.CurrencyTypeID);
			Assert.Equal(1.5m, byCode.ExchangeRate);
			CurrencyType byId = CurrencyFactory.CurrentFactory.CreateCurrencyType();
			byId.Load(saved.CurrencyTypeID);
			Assert.Equal(code, byId.Code);

			CurrencyTypes all = CurrencyFactory.CurrentFactory.CreateCurrencyTypes();
			all.Load();
			Assert.True(all.Loaded);
			Assert.Equal(code, all.FindById(saved.CurrencyTypeID).Code);
			// Relies on a seeded USD currency that DOLLARS looks up.
			Assert.Equal("USD", all.FindByCode(CurrencyType.DOLLARS).Code);
			Assert.Null(all.FindByCode(code.ToLower()));
		}

		[Fact]
		public void PaymentMethodTypeIsSavedLoadedByIdAndCodeAndFoundInTheList()
		{
			// The second Save updates the saved row, and the load by id returns the new
			// description.
			string code = Unique("P");
			PaymentMethodType saved = CurrencyFactory.CurrentFactory.CreatePaymentMethodType();
			saved.Code = code;
			saved.Name = "Voucher";
			saved.Save();
			Assert.Equal(0, saved.MessageNumber);
			saved.Description = "Paid by voucher";
			saved.Save();

			PaymentMethodType byId = CurrencyFactory.CurrentFactory.CreatePaymentMethodType();
			byId.Load(saved.PaymentMethodTypeID);
			Assert.Equal("Paid by voucher", byId.Description);
			PaymentMethodType byCode = CurrencyFactory.CurrentFactory.CreatePaymentMethodType();
			// Loads a built-in type through its code constant and not through a saved id.
			byCode.Load(PaymentMethodType.POINTS);
			Assert.True(byCode.Loaded);

			PaymentMethodTypes all = CurrencyFactory.CurrentFactory.CreatePaymentMethodTypes();
			all.Load();
			Assert.Equal("Voucher", all.FindById(saved.PaymentMethodTypeID).Name);
			Assert.NotNull(all.FindByCode(PaymentMethodType.CREDITCARD));
		}

		[Fact]
		public void PointTypeIsSavedLoadedByIdAndListedWithThePrimaryType()
		{
			// A point type needs a currency type id, so the dollar type is loaded first to supply
			// it.
			CurrencyType dollars = CurrencyFactory.CurrentFactory.CreateCurrencyType();
			dollars.Load(CurrencyType.DOLLARS);
			PointType saved = CurrencyFactory.CurrentFactory.CreatePointType();
			saved.Code = Unique("T");
			saved.Name = "Bonus miles";
			saved.Description = "Miles given as bonuses";
			saved.Weight = 2;
			// ExpiredDate must be set; the validation test shows that a point type without it is
			// refused.
			saved.ExpiredDate = new DateTime(2030, 1, 1);
			saved.ConversionRatio = 0.5;
			saved.CurrencyTypeId = dollars.CurrencyTypeID;
			saved.Save();
			Assert.Equal(0, saved.MessageNumber);
			// After the second Save, the load by id shows Weight 3, not 2, so the update reached
			// the row.
			saved.Weight = 3;
			saved.Save();

			PointType byId = CurrencyFactory.CurrentFactory.CreatePointType();
			byId.Load(saved.PointTypeId);
			Assert.Equal(saved.Code, byId.Code);
			Assert.Equal(3, byId.Weight);
			Assert.Equal(0.5, byId.ConversionRatio);
			Assert.Equal(new DateTime(2030, 1, 1), byId.ExpiredDate);

			PointTypes all = CurrencyFactory.CurrentFactory.CreatePointTypes();
			all.Load();
			// Cast<PointType> gives a typed sequence of the loaded types, so their codes can be
			// checked for both the built-in Primary and the new type.
			string[] codes = all.Cast<PointType>().Select(p => p.Code).ToArray();
			Assert.Contains("Primary", codes);
			Assert.Contains(saved.Code, codes);
		}

		[Fact]
		public void LookUpsThatAreNotValidAreNotSavedAndUnknownOnesAreNotFound()
		{
			// Validation failures in these tests report MessageNumber 100 and leave the object not
			// Loaded. Unknown ids or codes report 1000.
			CurrencyType negative = CurrencyFactory.CurrentFactory.CreateCurrencyType();
			negative.Code = Unique("C");
			negative.Name = "Negative";
			negative.ExchangeRate = -1m;
			negative.Save();
			Assert.Equal(100, negative.MessageNumber);
			Assert.EndsWith("ExchangeRateNotValid", negative.MessageCode);
			Assert.False(negative.Loaded);

			// Every field but ExpiredDate is set, so the refusal isolates that check.
			PointType noExpiry = CurrencyFactory.CurrentFactory.CreatePointType();
			noExpiry.Code = Unique("T");
			noExpiry.Name = noExpiry.Description = "No expiry";
			noExpiry.Weight = 1;
			noExpiry.Save();
			Assert.EndsWith("ExpiredDateNotSpecified", noExpiry.MessageCode);

			CurrencyType unknown = CurrencyFactory.CurrentFactory.CreateCurrencyType();
			unknown.Load(Unique("C"));
			Assert.Equal(1000, unknown.MessageNumber);
			PaymentMethodType unknownId = CurrencyFactory.CurrentFactory.CreatePaymentMethodType();
			// int.MaxValue is used as an id that no row holds.
			unknownId.Load(int.MaxValue);
			Assert.EndsWith("PaymentMethodTypeNotFound", unknownId.MessageCode);
		}

		[Fact]
		public void ASecondTypeWithTheSameCodeIsRefusedByTheDatabase()
		{
			// "credit" is assumed to exist already. Validation lets the duplicate through, the
			// database refuses it, and Save throws a VaultException wrapping the provider
			// exception.
			PaymentMethodType duplicate = CurrencyFactory.CurrentFactory.CreatePaymentMethodType();
			duplicate.Code = "credit";
			duplicate.Name = "Another credit card";

			VaultException exception = Assert.Throws<VaultException>(() => duplicate.Save());
			Assert.IsType<System.Data.SqlClient.SqlException>(exception.InnerException);
			Assert.False(duplicate.Loaded);
		}

		// ---- Bonuses -----------------------------------------------------------------------------

		[Fact]
		public void BonusIsSavedLoadedAndListedWithItsPointType()
		{
			// The point type is given as lower-case "primary". The load returns the stored code
			// "Primary" and its name, so the code is matched without regard to case on save.
			Bonus saved = CurrencyFactory.CurrentFactory.CreateBonus();
			saved.Code = Unique("B");
			saved.Description = "Double points weekend";
			saved.BonusPoints = 250;
			saved.PointTypeCode = "primary";
			saved.Save();
			Assert.Equal(0, saved.MessageNumber);
			Assert.True(saved.BonusId > 0);
			// A second Save of a bonus that already has an id takes the update path and reports
			// BonusUpdateSuccessful.
			saved.BonusPoints = 300;
			saved.Save();
			Assert.EndsWith("BonusUpdateSuccessful", saved.MessageCode);

			Bonus loaded = CurrencyFactory.CurrentFactory.CreateBonus();
			loaded.BonusId = saved.BonusId;
			loaded.Load();
			Assert.Equal(300, loaded.BonusPoints);
			Assert.Equal("Primary", loaded.PointTypeCode);
			Assert.Equal("Primary points", loaded.PointTypeName);

			Bonuses all = CurrencyFactory.CurrentFactory.CreateBonuses();
			all.Load();
			Assert.True(all.Loaded);
			Assert.Contains(all.Cast<Bonus>(), b => b.BonusId == saved.BonusId && b.Code == saved.Code);
		}

		[Fact]
		public void BonusWithoutPointsIsNotSavedAndOneOfAnUnknownPointTypeFailsInTheDatabase()
		{
			// BonusPoints is left unset, so validation refuses the bonus with 100.
			Bonus noPoints = CurrencyFactory.CurrentFactory.CreateBonus();
			noPoints.Code = Unique("B");
			noPoints.Description = "Nothing";
			noPoints.PointTypeCode = "Primary";
			noPoints.Save();
			Assert.Equal(100, noPoints.MessageNumber);
			Assert.EndsWith("BonusPointsNotSpecified", noPoints.MessageCode);

			Bonus unknownType = CurrencyFactory.CurrentFactory.CreateBonus();
			unknownType.Code = Unique("B");
			unknownType.Description = "Unknown point type";
			unknownType.BonusPoints = 10;
			// An unknown point type code passes validation and fails only in the database, whose
			// message says the value does not exist.
			unknownType.PointTypeCode = Unique("X");
			VaultException exception = Assert.Throws<VaultException>(() => unknownType.Save());
			Assert.Contains("does not exist", exception.InnerException.Message);

			Bonus missing = CurrencyFactory.CurrentFactory.CreateBonus();
			missing.BonusId = int.MaxValue;
			missing.Load();
			Assert.Equal(1000, missing.MessageNumber);
		}

		// ---- Adjustments -------------------------------------------------------------------------

		[Fact]
		public void AdjustmentIsSavedLoadedUpdatedAndCountedInTheAccountsPoints()
		{
			// Worked balance: the 120 adjustment is updated to 150, then a -20 adjustment is
			// added, giving 150 - 20 = 130 for both AdjustedPoints and AvailablePoints.
			int accountId = NewAccountId();
			string staff = NewStaff(1000);
			Adjustment saved = NewAdjustment(accountId, 120m, new DateTime(2024, 3, 1), staff);
			Assert.True(saved.AdjustmentID > 0);
			Assert.True(saved.AccountHistoryId > 0);

			Adjustment loaded = CurrencyFactory.CurrentFactory.CreateAdjustment();
			loaded.Load(saved.AdjustmentID);
			Assert.Equal(120m, loaded.Points);
			Assert.Equal("Primary", loaded.PointTypeCode);
			Assert.Equal("Goodwill 120", loaded.AdjustmentComment);
			Assert.Equal("Adjustment", loaded.AccountHistoryTypeCode);
			Assert.Equal("Point Adjustment", loaded.AccountHistoryTypeName);
			// ExpiredDate was never set, so it loads as DateTime.MinValue.
			Assert.Equal(DateTime.MinValue, loaded.ExpiredDate);

			loaded.Points = 150m;
			// The update needs a staff user just as the insert does; without LogonUser, Save
			// reports LogonUserNotSpecified.
			loaded.LogonUser = staff;
			// Two sources share the code J: the account's adjustments still list it once.
			Sql("INSERT INTO source (name, code, descr) VALUES ('Jobs', 'J', 'Jobs'), ('Jobs 2', 'J', 'Second jobs')");
			loaded.SourceCode = "J";
			loaded.Save();
			Assert.EndsWith("AdjustmentUpdateSuccessful", loaded.MessageCode);
			loaded.Load(saved.AdjustmentID);
			// Reloading shows that code J was resolved to a source id even though two sources
			// share that code.
			Assert.True(loaded.SourceId > 0);
			NewAdjustment(accountId, -20m, new DateTime(2024, 3, 2), staff);
			Adjustments all = CurrencyFactory.CurrentFactory.CreateAdjustments();
			all.Filter.Add(Adjustments.FilterOptions.AccountId, accountId);
			all.Load();
			Assert.Equal(2, all.Count);

			Account account = MembershipFactory.CurrentFactory.CreateAccount(accountId);
			account.LoadPoints();
			Assert.Equal(130m, account.AdjustedPoints);
			Assert.Equal(130m, account.AvailablePoints);
		}

		[Fact]
		public void AdjustmentsLoadByAccountAndByDateRange()
		{
			int accountId = NewAccountId();
			string staff = NewStaff(1000);
			// The adjustments are saved out of date order (20, 1 and 10 May). The load returns
			// them as 10, 20, 30, so results come back in date order.
			NewAdjustment(accountId, 30m, new DateTime(2024, 5, 20), staff);
			NewAdjustment(accountId, 10m, new DateTime(2024, 5, 1), staff);
			NewAdjustment(accountId, 20m, new DateTime(2024, 5, 10), staff);

			Adjustments all = CurrencyFactory.CurrentFactory.CreateAdjustments();
			all.Filter.Add(Adjustments.FilterOptions.AccountId, accountId);
			all.Load();
			Assert.True(all.Loaded);
			Assert.Equal(new[] { 10m, 20m, 30m }, all.Cast<Adjustment>().Select(a => a.Points));

			Adjustments range = CurrencyFactory.CurrentFactory.CreateAdjustments();
			range.Filter.Add(Adjustments.FilterOptions.AccountId, accountId);
			// Only the 10 May adjustment falls between 5 and 15 May.
			range.Filter.Add(Adjustments.FilterOptions.StartDate, new DateTime(2024, 5, 5));
			range.Filter.Add(Adjustments.FilterOptions.EndDate, new DateTime(2024, 5, 15));
			range.Load();
			Assert.Equal(20m, Assert.Single(range.Cast<Adjustment>()).Points);

			// Adding StartDate and EndDate again sets new values. The 2025 range then finds
			// nothing, and the collection reports DataNotFound and not Loaded.
			range.Filter.Add(Adjustments.FilterOptions.StartDate, new DateTime(2025, 1, 1));
			range.Filter.Add(Adjustments.FilterOptions.EndDate, new DateTime(2025, 2, 1));
			range.Load();
			Assert.Equal(VaultCollectionBase.Messages.DataNotFound, range.MessageNumber);
			Assert.False(range.Loaded);

			// A StartDate without an EndDate fails filter validation, and the message names
			// StartDate.
			range.Filter.Remove(Adjustments.FilterOptions.EndDate);
			range.Load();
			Assert.Equal(VaultCollectionBase.Messages.FilterNotValid, range.MessageNumber);
			Assert.Contains("StartDate", range.MessageText);
		}

		[Fact]
		public void AdjustmentsStopAtARefusedAdjustmentAndReportIt()
		{
			int accountId = NewAccountId();
			string staff = NewStaff(1000);
			// Both adjustments are already saved by NewAdjustment; only then are they changed. The
			// second loses its account id, so the batch Save stops with 1000 and
			// AccountIdNotSpecified.
			Adjustment good = NewAdjustment(accountId, 5m, DateTime.Now, staff);
			good.MerchantCode = "MERCH-A";
			Adjustment noAccount = NewAdjustment(accountId, 6m, DateTime.Now, staff);
			noAccount.AccountId = 0;
			Adjustments batch = CurrencyFactory.CurrentFactory.CreateAdjustments();
			batch.Add(good);
			batch.Add(noAccount);
			batch.Save();
			Assert.Equal(1000, batch.MessageNumber);
			Assert.EndsWith("AccountIdNotSpecified", batch.MessageCode);
			// After the batch, the first adjustment's MerchantID reads "0" even though
			// MerchantCode was set.
			Assert.Equal("0", good.MerchantID);
		}

		[Fact]
		public void AdjustmentNeedsAKnownStaffUserWithinTheRolesAdjustmentLimit()
		{
			int accountId = NewAccountId();
			// Each Save retries the same object after one more condition is met: no user, an
			// unknown user (100), then a staff user whose limit of 100 is below the 500 points
			// requested.
			Adjustment adjustment = CurrencyFactory.CurrentFactory.CreateAdjustment();
			adjustment.AccountId = accountId;
			adjustment.Points = 500m;
			adjustment.AdjustmentDate = adjustment.EffectiveDate = DateTime.Now;
			adjustment.SourceCode = "W";
			adjustment.PointTypeCode = "Primary";
			adjustment.AccountHistoryTypeCode = "Adjustment";
			adjustment.AdjustmentComment = "Correction";
			adjustment.Save();
			Assert.EndsWith("LogonUserNotSpecified", adjustment.MessageCode);

			adjustment.LogonUser = Unique("nobody");
			adjustment.Save();
			Assert.Equal(100, adjustment.MessageNumber);

			adjustment.LogonUser = NewStaff(100);
			adjustment.Save();
			Assert.EndsWith("PointsNotSufficient", adjustment.MessageCode);
			Assert.False(adjustment.Loaded);

			// -100 is accepted under the limit of 100. The account had no points, so its available
			// balance becomes -100.
			adjustment.Points = -100m;
			adjustment.Save();
			Assert.True(adjustment.Loaded, adjustment.MessageCode);
			Assert.Equal(-100m, Available(accountId));
		}

		// ---- Transfers and consolidation ---------------------------------------------------------

		[Fact]
		public void TransferPointsMovesPointsBetweenTwoEnrolledAccounts()
		{
			// Worked transfer: 500 credited, 200 moved, leaving 300 on the source and 200 on the
			// target. The target's credit is one PointTransfer adjustment whose comment names the
			// source account.
			string staff = NewStaff(10000);
			Account from = NewAccount();
			Account to = NewAccount();
			NewAdjustment(from.AccountId, 500m, DateTime.Now, staff);

			AccountManager manager = CurrencyFactory.CurrentFactory.CreateAccountManager();
			manager.TransferPoints(from.AccountId, to.AccountId, 200m, "W", staff, from.PrimaryCustomerId);

			Assert.Equal(0, manager.MessageNumber);
			Assert.Equal(300m, Available(from.AccountId));
			Assert.Equal(200m, Available(to.AccountId));
			Adjustments credits = CurrencyFactory.CurrentFactory.CreateAdjustments();
			credits.Filter.Add(Adjustments.FilterOptions.AccountId, to.AccountId);
			credits.Load();
			Adjustment credit = Assert.Single(credits.Cast<Adjustment>());
			Assert.Equal("PointTransfer", credit.AccountHistoryTypeCode);
			Assert.Contains(from.ExternalAccount, credit.AdjustmentComment);
		}

		[Fact]
		public void TransferRefusedForMissingPrimaryPointsOrAnAccountNotEnrolledChangesNothing()
		{
			string staff = NewStaff(10000);
			Account from = NewAccount();
			Account to = NewAccount();
			NewAdjustment(from.AccountId, 300m, DateTime.Now, staff);
			AccountManager manager = CurrencyFactory.CurrentFactory.CreateAccountManager();

			// 500 requested against 300 available is refused, and the message parameters carry the
			// available amount as the string "300".
			manager.TransferPoints(from.AccountId, to.AccountId, 500m, "W", staff, 0);
			Assert.EndsWith("TransferPoints.InsufficientPoints", manager.MessageCode);
			Assert.Equal("300", manager.MessageParams["#m#AvailablePoints#m#"]);
			// Gives the target 60 points of a new non-Primary point type. With no Primary points,
			// transferring 60 from it is refused as NoPointsToTransfer.
			Sql("WITH t AS (INSERT INTO pointtype (code, name, descr, weight, durationdays, expireddt, conversionratio, currencytypeid) SELECT @p0, "
				+ "'Tier', 'Tier', 2, 0, '9999-12-31', 1, currencytypeid FROM currencytype WHERE code = 'USD' RETURNING pointtypeid) INSERT INTO adjustment "
				+ "(adjustmentdt, effectivedt, points, accountid, sourcecode, pointtypeid) SELECT now(), now(), 60, @p1, 'W', pointtypeid FROM t RETURNING 1", Unique("T"), to.AccountId);
			manager.TransferPoints(to.AccountId, from.AccountId, 60m, "W", staff, 0);
			Assert.EndsWith("TransferPoints.NoPointsToTransfer", manager.MessageCode);
			// Zero and negative amounts are both refused as PointsToTransferNotSpecified.
			manager.TransferPoints(from.AccountId, to.AccountId, 0m, "W", staff, 0);
			Assert.EndsWith("TransferPoints.PointsToTransferNotSpecified", manager.MessageCode);
			manager.TransferPoints(from.AccountId, to.AccountId, -100m, "W", staff, 0);
			Assert.EndsWith("TransferPoints.PointsToTransferNotSpecified", manager.MessageCode);

			// Status 'X' takes the target out of enrollment, so the transfer is refused and names
			// the target's external account.
			Sql("UPDATE account SET enrollmentstatuscode = 'X' WHERE accountid = @p0", to.AccountId);
			manager.TransferPoints(from.AccountId, to.AccountId, 100m, "W", staff, 0);
			Assert.EndsWith("TransferPoints.AccountNotEnrolled", manager.MessageCode);
			Assert.Equal(to.ExternalAccount, manager.MessageParams["#m#ExternalAccount#m#"]);

			// No refused call moved any points. The target's 60 non-Primary points do not count
			// toward its AvailablePoints, which stays 0.
			Assert.Equal(300m, Available(from.AccountId));
			Assert.Equal(0m, Available(to.AccountId));
		}

		[Fact]
		public void ConsolidateMovesEveryPointAndMarksTheAccountConsolidated()
		{
			// Worked consolidation: 250 on the origin plus 50 on the target gives 300 on the
			// target and 0 on the origin. The origin's status becomes C.
			string staff = NewStaff(10000);
			Account origin = NewAccount();
			Account into = NewAccount();
			NewAdjustment(origin.AccountId, 250m, DateTime.Now, staff);
			NewAdjustment(into.AccountId, 50m, DateTime.Now, staff);

			AccountManager manager = CurrencyFactory.CurrentFactory.CreateAccountManager();
			manager.Consolidate(origin.AccountId, into.AccountId, "W", staff, origin.PrimaryCustomerId);

			Assert.Equal(0, manager.MessageNumber);
			Assert.Equal(0m, Available(origin.AccountId));
			Assert.Equal(300m, Available(into.AccountId));
			Account reloaded = MembershipFactory.CurrentFactory.CreateAccount(origin.AccountId);
			reloaded.Load();
			Assert.Equal("C", reloaded.EnrollmentStatusCode);
			// count(*) comes back as a 64-bit integer, hence 2L: two consolidation history rows
			// across the two accounts.
			Assert.Equal(2L, Sql("SELECT count(*) FROM accounthistory h JOIN accounthistorytype t ON t.accounthistorytypeid = h.accounthistorytypeid "
				+ "WHERE t.code = 'AcctConsolidation' AND h.accountid IN (@p0, @p1)", origin.AccountId, into.AccountId));

			// The origin is no longer enrolled, so a second consolidation is refused.
			manager.Consolidate(origin.AccountId, into.AccountId, "W", staff, origin.PrimaryCustomerId);
			Assert.EndsWith("Consolidate.AccountNotEnrolled", manager.MessageCode);
		}

		// ---- Vault transactions ------------------------------------------------------------------

		[Fact]
		public void VaultTransactionsOfAnAccountLoadAllAndByDateRange()
		{
			// Two adjustments, 40 on 1 July and -15 on 1 August, become the account's transactions
			// in date order. Each transaction carries the adjustment's id, history type name,
			// point type name, comment and date.
			int accountId = NewAccountId();
			string staff = NewStaff(1000);
			Adjustment first = NewAdjustment(accountId, 40m, new DateTime(2024, 7, 1), staff);
			NewAdjustment(accountId, -15m, new DateTime(2024, 8, 1), staff);

			VaultTransactions all = CurrencyFactory.CurrentFactory.CreateVaultTransactions(accountId);
			all.Load();
			Assert.Equal(0, all.MessageNumber);
			Assert.True(all.Loaded);
			Assert.Equal(new[] { 40m, -15m }, all.Cast<VaultTransaction>().Select(t => t.Amount));
			VaultTransaction transaction = all.Cast<VaultTransaction>().First();
			Assert.Equal(first.AdjustmentID, transaction.RecordID);
			Assert.Equal("Point Adjustment", transaction.TransactionType);
			Assert.Equal("Primary points", transaction.PointType);
			Assert.Equal("Goodwill 40", transaction.Comment);
			Assert.Equal(new DateTime(2024, 7, 1), transaction.TransactionDate);

			// The 1 to 31 July range holds only the 40-point transaction. A 2023 range holds none
			// and reports 1010.
			VaultTransactions july = CurrencyFactory.CurrentFactory.CreateVaultTransactions(accountId, new DateTime(2024, 7, 1), new DateTime(2024, 7, 31));
			july.Load();
			Assert.True(july.Loaded);
			Assert.Equal(40m, Assert.Single(july.Cast<VaultTransaction>()).Amount);

			VaultTransactions none = CurrencyFactory.CurrentFactory.CreateVaultTransactions(accountId, new DateTime(2023, 1, 1), new DateTime(2023, 2, 1));
			none.Load();
			Assert.Equal(1010, none.MessageNumber);
		}

		[Fact]
		public void VaultTransactionsNeedAnAccountAndAStartBeforeTheEnd()
		{
			// A start date after the end date is refused with StartDateNotValid and does not
			// throw.
			VaultTransactions reversed = CurrencyFactory.CurrentFactory.CreateVaultTransactions(NewAccountId(), new DateTime(2024, 2, 1), new DateTime(2024, 1, 1));
			reversed.Load();
			Assert.EndsWith("StartDateNotValid", reversed.MessageCode);

			// Without an account id, Load throws, and the exception message names accountIdFilter.
			VaultException exception = Assert.Throws<VaultException>(() => CurrencyFactory.CurrentFactory.CreateVaultTransactions().Load());
			Assert.Contains("accountIdFilter", exception.Message);
		}
	}

	/// <summary>
	/// Non-parallel collection for tests that replace CurrencyFactory.CurrentFactory. That static
	/// factory is read by every test, so a replaced one must not be in place while others run.
	/// </summary>
	[CollectionDefinition("CurrencyEngine factory override", DisableParallelization = true)]
	public class CurrencyEngineFactoryOverride
	{
	}

	/// <summary>
	/// A transfer whose credit fails rolls back its debit. The failing credit comes from a
	/// replacement CurrencyEngine factory, so the test runs while no other test does.
	/// </summary>
	[Collection("CurrencyEngine factory override")]
	public class CurrencyEngineTransferRollbackTests
	{
		/// <summary>
		/// Its new-record procedure name is one the database lacks, so saving a new adjustment of
		/// this class fails inside the database.
		/// </summary>
		private class MissingProcedureAdjustment : Adjustment
		{
			protected override string SP_SAVENEWNAME { get { return "SaveNewAdjustmentThatIsMissing"; } }
		}

		/// <summary>
		/// Counts CreateAdjustment calls. Call 1 gets a normal adjustment, call 2 gets the failing
		/// one, and calls 3 and later are normal again.
		/// </summary>
		private class FailingCreditFactory : CurrencyFactory
		{
			private int made;

			public override Adjustment CreateAdjustment()
			{
				return ++made == 2 ? new MissingProcedureAdjustment() : base.CreateAdjustment();
			}
		}

		[Fact]
		public void ATransferWhoseCreditFailsLeavesBothAccountsAsTheyWere()
		{
			string staff = CurrencyEngineTests.NewStaff(10000);
			Account from = CurrencyEngineTests.NewAccount();
			Account to = CurrencyEngineTests.NewAccount();
			CurrencyEngineTests.NewAdjustment(from.AccountId, 400m, DateTime.Now, staff);

			// The swap comes after setup. Otherwise the NewAdjustment call above would use up the
			// first count and shift the failure to a different adjustment.
			CurrencyFactory.CurrentFactory = new FailingCreditFactory();
			try
			{
				AccountManager manager = CurrencyFactory.CurrentFactory.CreateAccountManager();
				VaultException exception = Assert.Throws<VaultException>(() =>
					manager.TransferPoints(from.AccountId, to.AccountId, 150m, "W", staff, 0));
				// The database's error names the missing procedure in lower case.
				Assert.Contains("savenewadjustmentthatismissing", exception.InnerException.Message);
			}
			finally
			{
				// Restores the default factory even when an assertion fails, so later tests build
				// normal adjustments.
				CurrencyFactory.SetCurrentFactoryToDefault();
			}

			// Read after the factory is restored. The source keeps all 400 points and the target
			// has none, so the debit made before the failed credit did not remain.
			Assert.Equal(400m, CurrencyEngineTests.Available(from.AccountId));
			Assert.Equal(0m, CurrencyEngineTests.Available(to.AccountId));
		}
	}
}
