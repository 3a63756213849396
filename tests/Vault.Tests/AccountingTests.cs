/*
 * Exercises the accounting objects end to end against the database: fee types, fees and their
 * filtered lists, general ledger entry types, single ledger entries and whole ledgers saved
 * together. Each test builds its rows through NewFeeType, NewFee and NewEntry, saves them, then
 * reads them back through fresh objects from the factory and compares fields and messages.
 * Validation failures are checked as a MessageCode, often with a MessageNumber of 1000, left on
 * the object with nothing thrown. The two tests that save a type code the database lacks expect a
 * VaultException instead.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Obvifen.PRIVAVEX.Vault.Core.Business.Accounting;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;
using static Vault.Tests.TestSupport;
using AccountingFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Accounting.Factory;
using CurrencyFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// Fees, fee types, the general ledger and its entry types through SqlClient, the SQL Server
	/// stand-in and PostgreSQL. The air award and air itinerary links, which the library only
	/// reads, are put in with plain SQL; award links through the catalogue's RewardFeeAssociation.
	/// </summary>
	public class AccountingTests
	{
		/// <summary>
		/// Shorthand for the accounting factory. Most objects here come from it; the exceptions are
		/// the currency type, taken from the currency factory, and RewardFeeAssociation, built
		/// directly.
		/// </summary>
		private static AccountingFactory F { get { return AccountingFactory.CurrentFactory; } }

		/// <summary>
		/// Saves a fee type under a new code and asserts MessageNumber 0, so a refused save stops
		/// the test here instead of showing up later when a fee refers to the code.
		/// </summary>
		private static FeeType NewFeeType()
		{
			FeeType type = F.CreateFeeType();
			type.Code = Unique("FT");
			type.Name = "Booking";
			type.Save();
			Assert.Equal(0, type.MessageNumber);
			return type;
		}

		/// <summary>A fee of a new fee type, paid by credit card in US dollars and primary points.</summary>
		private static Fee NewFee(decimal amount)
		{
			// The fee is returned unsaved, so callers can first break one field and then call Save
			// to see that field's message.
			Fee fee = F.CreateFee();
			fee.Amount = amount;
			// Each fee gets its own fee type, already saved, so the type code exists by the time
			// the fee is saved.
			fee.FeeTypeCode = NewFeeType().Code;
			fee.Code = Unique("F");
			fee.Name = "Booking fee";
			fee.PaymentMethodTypeCode = "CREDIT";
			CurrencyType dollars = CurrencyFactory.CurrentFactory.CreateCurrencyType();
			dollars.Load("USD");
			fee.CurrencyType = dollars;
			return fee;
		}

		/// <summary>
		/// Returns an unsaved entry of the FEE type, paid by credit card in US dollars, from source
		/// C. An accountId of 0 is how tests trigger AccountIdNotSpecified.
		/// </summary>
		private static GeneralLedgerEntry NewEntry(int accountId, decimal amount)
		{
			GeneralLedgerEntry entry = F.CreateGeneralLedgerEntry();
			entry.AccountID = accountId;
			entry.Amount = amount;
			entry.GeneralLedgerTypeCode = GeneralLedgerEntryType.FEE;
			entry.PaymentMethodTypeCode = "CREDIT";
			entry.CurrencyTypeCode = "USD";
			entry.SourceCode = "C";
			return entry;
		}

		// ---- Fees ----------------------------------------------------------------------------------

		[Fact]
		public void FeeTypeSavesLoadsAndIsFoundInTheList()
		{
			FeeType type = NewFeeType();
			type.Name = "Renamed";
			// The second Save updates the existing row, which is why the message asserted below is
			// SaveExisting.FeeTypeUpdateSuccessful.
			type.Save();

			FeeType byCode = F.CreateFeeType();
			// Loading by the lower-cased code still finds the same ID, so code lookups here don't
			// depend on case.
			byCode.Load(type.Code.ToLower());
			FeeTypes types = F.CreateFeeTypes();
			types.Load();

			Assert.Equal("Business.Accounting.FeeType.SaveExisting.FeeTypeUpdateSuccessful", type.MessageCode);
			Assert.Equal(type.FeeTypeID, byCode.FeeTypeID);
			Assert.Equal("Renamed", byCode.Name);
			Assert.True(types.Loaded);
			Assert.Equal(type.Code, types.FindById(type.FeeTypeID).Code);
			Assert.Equal(type.FeeTypeID, types.FindByCode(type.Code).FeeTypeID);
			// RushShip is a fee type expected to be in the database already; OrderTests inserts
			// fees of that type too.
			Assert.NotNull(types.FindByCode("RushShip"));
		}

		[Fact]
		public void FeeTypeChecksItsFieldsAndReportsAMissingType()
		{
			FeeType noCode = F.CreateFeeType();
			noCode.Name = "No code";
			// Without a code the save is refused before anything is written, so FeeTypeID stays 0.
			noCode.Save();
			FeeType longName = F.CreateFeeType();
			longName.Code = Unique("FT");
			// A 51-character name is refused with NameTooLong.
			longName.Name = new string('n', 51);
			longName.Save();
			FeeType missing = F.CreateFeeType();
			// A code with no row leaves MessageNumber 1000 rather than throwing.
			missing.Load(Unique("NO"));

			Assert.Equal("Business.Accounting.FeeType.IsValidCode.CodeNotSpecified", noCode.MessageCode);
			Assert.Equal(0, noCode.FeeTypeID);
			Assert.Equal("Business.Accounting.FeeType.IsValidName.NameTooLong", longName.MessageCode);
			Assert.Equal(1000, missing.MessageNumber);
		}

		[Fact]
		public void FeeSavesLoadsAndPostsAsAFee()
		{
			Fee fee = NewFee(12.5m);
			fee.Save();
			fee.Amount = 15m;
			// The first Save inserts the row and sets FeeID, and the second updates that row, so
			// the loaded amount is 15, not 12.5.
			fee.Save();

			// Here the id is given to CreateFee and Load takes no argument, unlike FeeType, which
			// loads by code.
			Fee loaded = F.CreateFee(fee.FeeID);
			loaded.Load();

			Assert.Equal("Business.Accounting.Fee.SaveExisting.FeeUpdateSuccessful", fee.MessageCode);
			Assert.Equal(15m, loaded.GetAmount());
			Assert.Equal(fee.FeeTypeCode, loaded.FeeTypeCode);
			Assert.Equal(fee.Code, loaded.Code);
			Assert.Equal("CREDIT", loaded.PaymentMethodTypeCode);
			// GetPaymentMethod looks the type up by PaymentMethodTypeCode; its ID must match the
			// PaymentMethodTypeID the fee was loaded with.
			Assert.Equal("CREDIT", loaded.GetPaymentMethod().Code);
			Assert.Equal(loaded.GetPaymentMethod().PaymentMethodTypeID, loaded.PaymentMethodTypeID);
			Assert.Equal("USD", loaded.GetCurrencyType().Code);
			Assert.Equal(GeneralLedgerEntryType.FEE, loaded.GetGeneralLedgerEntryType().Code);
		}

		[Fact]
		public void FeeChecksItsCodesAndReportsAMissingFee()
		{
			Fee noPaymentMethod = NewFee(1m);
			// A code of a single space counts as not specified and leaves FeeID at 0.
			noPaymentMethod.PaymentMethodTypeCode = " ";
			noPaymentMethod.Save();
			Fee noType = NewFee(1m);
			// A null fee type code is refused by the object's own IsValidFeeTypeCode check.
			noType.FeeTypeCode = null;
			noType.Save();
			// An id from UniqueNumber is expected to have no fee row, so Load reports FeeNotFound.
			Fee missing = F.CreateFee(UniqueNumber());
			missing.Load();

			Assert.Equal("Business.Accounting.Fee.IsValidPaymentMethodTypeCode.PayMethodTypeCodeNotSpecified", noPaymentMethod.MessageCode);
			Assert.Equal(0, noPaymentMethod.FeeID);
			Assert.Equal("Business.Accounting.Fee.IsValidFeeTypeCode.FeeTypeCodeNotSpecified", noType.MessageCode);
			Assert.Equal("Business.Accounting.Fee.Load.FeeNotFound", missing.MessageCode);
		}

		[Fact]
		public void AFeeOfAnUnknownTypeIsRefusedByTheDatabase()
		{
			Fee fee = NewFee(1m);
			// A non-empty code passes the object's checks, so the save reaches the database, which
			// refuses the unknown type. The SqlException comes back wrapped in VaultException.
			fee.FeeTypeCode = Unique("NO");

			VaultException exception = Assert.Throws<VaultException>(() => fee.Save());

			Assert.IsType<SqlException>(exception.InnerException);
		}

		[Fact]
		public void AFeeWithoutAPaymentMethodOrCurrencyGivesNoneAndSaysWhy()
		{
			Fee fee = NewFee(1m);
			// With an unknown payment method code, GetPaymentMethod gives null and copies the
			// lookup's not-found code onto the fee. GetCurrencyType then also gives null, although
			// NewFee attached a loaded USD currency.
			fee.PaymentMethodTypeCode = Unique("NO");

			Assert.Null(fee.GetPaymentMethod());
			Assert.Equal("Business.Commerce.CurrencyEngine.PaymentMethodType.Load.PaymentMethodTypeNotFound", fee.MessageCode);
			Assert.Null(fee.GetCurrencyType());
			Assert.Equal(1000, fee.MessageNumber);
		}

		[Fact]
		public void FeesLoadByRewardAndByAirAwardAndAreFound()
		{
			Fee rewardFee = NewFee(3m);
			rewardFee.Save();
			Fee airFee = NewFee(4m);
			airFee.Save();
			int awardId = UniqueNumber(), airAwardId = UniqueNumber();
			// Reward links go through the catalogue's association object and air award links go
			// straight into the table, so each filter has exactly one fee to find.
			new RewardFeeAssociation { AwardId = awardId, FeeId = rewardFee.FeeID }.Save();
			Sql("INSERT INTO airawardfee (airawardid, feeid) VALUES (@p0, @p1)", airAwardId, airFee.FeeID);

			Fees byReward = F.CreateFees();
			byReward.Filter.Add(Fees.FilterOptions.RewardId, awardId);
			byReward.Load();
			Fees byAirAward = F.CreateFees();
			byAirAward.Filter.Add(Fees.FilterOptions.AirAwardId, airAwardId);
			byAirAward.Load();
			Fees all = F.CreateFees();
			all.Load();

			// Only the reward's own fee matches its award id; FindById gives null for a fee that
			// isn't in the loaded collection.
			Assert.Single(byReward);
			Assert.Equal(rewardFee.FeeID, byReward.FindByFeeType(rewardFee.FeeTypeCode).FeeID);
			Assert.Null(byReward.FindById(airFee.FeeID));
			Assert.Equal(4m, byAirAward.FindById(airFee.FeeID).Amount);
			Assert.NotNull(all.FindById(rewardFee.FeeID));
			Assert.NotNull(all.FindById(airFee.FeeID));
		}

		[Fact]
		public void FeesOfNoAwardOrOfTwoFiltersLoadNothingAndSayWhy()
		{
			Fees none = F.CreateFees();
			none.Filter.Add(Fees.FilterOptions.RewardId, UniqueNumber());
			none.Load();
			Fees both = F.CreateFees();
			// RewardId and AirAwardId together match no procedure the filter knows, so Load stops
			// with NoMatchingCombination from VaultFilter and MessageNumber 1000.
			both.Filter.Add(Fees.FilterOptions.RewardId, 1);
			both.Filter.Add(Fees.FilterOptions.AirAwardId, 1);
			both.Load();

			Assert.False(none.Loaded);
			Assert.Equal("Business.Accounting.Fees.Load.FeesNotFound", none.MessageCode);
			Assert.Equal(1000, both.MessageNumber);
			Assert.Equal("Toolkit.VaultFilter.GetProcedureParameters.NoMatchingCombination", both.MessageCode);
		}

		// ---- General ledger ------------------------------------------------------------------------

		[Fact]
		public void GeneralLedgerEntryTypeSavesLoadsAndIsFoundInTheList()
		{
			GeneralLedgerEntryType type = F.CreateGeneralLedgerEntryType();
			type.Code = Unique("GT");
			type.Name = "Tax";
			type.Save();
			type.Description = "Sales tax";
			type.Save();

			GeneralLedgerEntryType byId = F.CreateGeneralLedgerEntryType(type.GeneralLedgerEntryTypeID);
			byId.Load();
			GeneralLedgerEntryTypes types = F.CreateGeneralLedgerEntryTypes();
			types.Load();

			Assert.Equal(type.Code, byId.Code);
			Assert.Equal("Sales tax", byId.Description);
			// FindByCode matches the lower-cased code too, as FeeType's Load did.
			Assert.Equal(type.GeneralLedgerEntryTypeID, types.FindByCode(type.Code.ToLower()).GeneralLedgerEntryTypeID);
			Assert.Equal(type.Code, types.FindById(type.GeneralLedgerEntryTypeID).Code);
		}

		[Fact]
		public void GeneralLedgerEntryTypeChecksItsCodeAndReportsAMissingType()
		{
			GeneralLedgerEntryType noCode = F.CreateGeneralLedgerEntryType();
			noCode.Name = "No code";
			noCode.Save();
			GeneralLedgerEntryType missing = F.CreateGeneralLedgerEntryType();
			missing.Load(Unique("NO"));

			Assert.Equal("Business.Accounting.GeneralLedgerEntryType.IsValidCode.CodeNotSpecified", noCode.MessageCode);
			Assert.Equal("Business.Accounting.GeneralLedgerEntryType.Load.GeneralLedgerEntryTypeNotFound", missing.MessageCode);
		}

		[Fact]
		public void GeneralLedgerEntrySavesAndLoads()
		{
			GeneralLedgerEntry entry = NewEntry(UniqueNumber(), 20m);
			// The loaded Date must equal this value exactly, time of day included.
			entry.Date = new DateTime(2024, 3, 1, 10, 30, 0);
			entry.Save();
			entry.Amount = 25m;
			entry.Save();

			GeneralLedgerEntry loaded = F.CreateGeneralLedgerEntry();
			loaded.Load(entry.GeneralLedgerEntryID);

			Assert.Equal("Business.Accounting.GeneralLedgerEntry.SaveExisting.GeneralLedgerEntryUpdateSuccessful", entry.MessageCode);
			Assert.Equal(25m, loaded.Amount);
			Assert.Equal(entry.Date, loaded.Date);
			Assert.Equal(entry.AccountID, loaded.AccountID);
			Assert.Equal("C", loaded.SourceCode);
			// Only codes were set on the entry, yet the IDs below are expected to be filled in
			// from those codes. FeeID stays 0 because no fee was given.
			Assert.True(loaded.SourceID > 0);
			Assert.Equal(0, loaded.FeeID);
			Assert.Equal("USD", loaded.CurrencyTypeCode);
			Assert.True(loaded.CurrencyTypeID > 0);
			Assert.True(loaded.PaymentMethodTypeID > 0);
			Assert.True(loaded.GeneralLedgerTypeID > 0);
		}

		[Fact]
		public void GeneralLedgerEntryChecksItsFieldsAndReportsAMissingEntry()
		{
			GeneralLedgerEntry longSource = NewEntry(UniqueNumber(), 1m);
			// Two characters is too long for a source code; the valid entries here use one.
			longSource.SourceCode = "WW";
			longSource.Save();
			// Account 0 counts as not specified, so the entry is refused and keeps ID 0.
			GeneralLedgerEntry noAccount = NewEntry(0, 1m);
			noAccount.Save();
			GeneralLedgerEntry missing = F.CreateGeneralLedgerEntry();
			missing.Load(UniqueNumber());
			GeneralLedgerEntry unknownType = NewEntry(UniqueNumber(), 1m);
			// An unknown ledger type code gets past the object's checks, and Save throws
			// VaultException rather than leaving a message.
			unknownType.GeneralLedgerTypeCode = Unique("NO");

			Assert.Equal("Business.Accounting.GeneralLedgerEntry.IsValidSourceCode.SourceCodeTooLong", longSource.MessageCode);
			Assert.Equal("Business.Accounting.GeneralLedgerEntry.IsValidAccountID.AccountIdNotSpecified", noAccount.MessageCode);
			Assert.Equal(0, noAccount.GeneralLedgerEntryID);
			Assert.Equal(1000, missing.MessageNumber);
			Assert.Throws<VaultException>(() => unknownType.Save());
		}

		[Fact]
		public void AFeePostsToTheGeneralLedgerThroughCreateTransaction()
		{
			Fee saved = NewFee(7.25m);
			saved.Save();
			Fee fee = F.CreateFee(saved.FeeID);
			// The fee is loaded fresh, and AccountID is set on it before CreateTransaction copies
			// from it.
			fee.Load();
			fee.AccountID = UniqueNumber();

			GeneralLedgerEntry entry = F.CreateGeneralLedgerEntry();
			// CreateTransaction fills the entry from the fee: the asserts show that the amount,
			// the FEE type, CREDIT, USD and the account all come from it.
			entry.CreateTransaction(fee);
			entry.FeeID = fee.FeeID;
			entry.SourceCode = "F";
			entry.Save();
			GeneralLedgerEntry loaded = F.CreateGeneralLedgerEntry(entry.GeneralLedgerEntryID);
			loaded.Load();

			Assert.Equal(7.25m, loaded.Amount);
			Assert.Equal(GeneralLedgerEntryType.FEE, loaded.GeneralLedgerTypeCode);
			Assert.Equal("CREDIT", loaded.PaymentMethodTypeCode);
			Assert.Equal("USD", loaded.CurrencyTypeCode);
			Assert.Equal(fee.AccountID, loaded.AccountID);
			Assert.Equal(fee.FeeID, loaded.FeeID);
		}

		[Fact]
		public void GeneralLedgerLoadsAllByAirItineraryAndByExtendedCriteria()
		{
			int accountId = UniqueNumber(), itineraryId = UniqueNumber();
			Fee fee = NewFee(5m);
			fee.Save();
			// Two entries share one account and fee. The first is dated inside the criteria window
			// below and the second after it, and only the second is linked to the itinerary.
			GeneralLedgerEntry first = NewEntry(accountId, 5m);
			first.FeeID = fee.FeeID;
			first.Date = new DateTime(2023, 5, 10);
			first.Save();
			GeneralLedgerEntry second = NewEntry(accountId, 6m);
			second.FeeID = fee.FeeID;
			second.Date = new DateTime(2023, 7, 10);
			second.Save();
			Sql("INSERT INTO airitinerarygeneralledgerentry (airitineraryid, generalledgerentryid) VALUES ("
				+ "@p0, @p1)", itineraryId, second.GeneralLedgerEntryID);

			GeneralLedger all = F.CreateGeneralLedger();
			all.Load();
			GeneralLedger byItinerary = F.CreateGeneralLedger();
			byItinerary.Filter.Add(GeneralLedger.FilterOptions.AirItineraryID, itineraryId);
			byItinerary.Load();
			GeneralLedger byCriteria = F.CreateGeneralLedger();
			// Only the first entry's date falls between StartDate and EndDate. Every other
			// criterion fits both entries, so the window alone picks the first.
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.StartDate, new DateTime(2023, 5, 1));
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.EndDate, new DateTime(2023, 6, 1));
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.GeneralLedgerTypeCode, "fee");
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.PaymentMethodTypeCode, "CREDIT");
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.CurrencyTypeCode, "USD");
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.FeeID, fee.FeeID);
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.SourceCode, "C");
			byCriteria.Filter.Add(GeneralLedger.FilterOptions.AccountID, accountId);
			byCriteria.Load();

			Assert.NotNull(all.FindById(first.GeneralLedgerEntryID));
			Assert.NotNull(all.FindById(second.GeneralLedgerEntryID));
			Assert.Equal(second.GeneralLedgerEntryID, byItinerary.Cast<GeneralLedgerEntry>().Single().GeneralLedgerEntryID);
			Assert.Equal(first.GeneralLedgerEntryID, byCriteria.Cast<GeneralLedgerEntry>().Single().GeneralLedgerEntryID);
		}

		[Fact]
		public void GeneralLedgerOfNoEntriesOrOfAnUnknownFilterSaysWhy()
		{
			GeneralLedger none = F.CreateGeneralLedger();
			none.Filter.Add(GeneralLedger.FilterOptions.AirItineraryID, UniqueNumber());
			none.Load();
			GeneralLedger mixed = F.CreateGeneralLedger();
			// AirItineraryID combined with AccountID is a filter combination that Load refuses,
			// with MessageNumber 1000 and Loaded false.
			mixed.Filter.Add(GeneralLedger.FilterOptions.AirItineraryID, 1);
			mixed.Filter.Add(GeneralLedger.FilterOptions.AccountID, 1);
			mixed.Load();

			Assert.Equal("Business.Accounting.GeneralLedger.Load.GeneralLedgerNotFound", none.MessageCode);
			Assert.Equal(1000, mixed.MessageNumber);
			Assert.False(mixed.Loaded);
		}

		[Fact]
		public void GeneralLedgerSavesItsEntriesInOneTransaction()
		{
			int accountId = UniqueNumber();
			GeneralLedger ledger = F.CreateGeneralLedger();
			// Both valid entries save together and the ledger reports 0. ledger[1] is the 2m
			// entry, which is read back below.
			ledger.Add(NewEntry(accountId, 1m));
			ledger.Add(NewEntry(accountId, 2m));
			ledger.Save();

			GeneralLedger failing = F.CreateGeneralLedger();
			GeneralLedgerEntry good = NewEntry(accountId, 3m);
			failing.Add(good);
			// The second entry has account 0. The first was given an ID while being saved, yet
			// loading that ID finds nothing: the whole save was rolled back, and the ledger
			// carries the failing entry's message.
			failing.Add(NewEntry(0, 4m));
			failing.Save();
			GeneralLedgerEntry rolledBack = F.CreateGeneralLedgerEntry();
			rolledBack.Load(good.GeneralLedgerEntryID);
			GeneralLedgerEntry stored = F.CreateGeneralLedgerEntry();
			stored.Load(ledger[1].GeneralLedgerEntryID);

			Assert.Equal(0, ledger.MessageNumber);
			Assert.Equal(2m, stored.Amount);
			Assert.Equal(1000, failing.MessageNumber);
			Assert.Equal("Business.Accounting.GeneralLedgerEntry.IsValidAccountID.AccountIdNotSpecified", failing.MessageCode);
			Assert.True(good.GeneralLedgerEntryID > 0);
			Assert.Equal("Business.Accounting.GeneralLedgerEntry.Load.GeneralLedgerEntryNotFound", rolledBack.MessageCode);
		}
	}
}
