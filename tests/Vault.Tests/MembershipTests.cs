/*
 * Exercises the membership business objects against a live database. Each test builds its own
 * rows, through factory objects and their Save methods or through parameterised SQL, and then
 * reads them back through single-record Load calls and filtered collection loads. Outcomes are
 * mostly checked through MessageNumber and MessageCode, which Save and Load set instead of
 * throwing. In these tests 0 marks success. 100 comes from a failed field check or a missing
 * single record. 1000 comes from a filter combination that is not accepted or an update that hit
 * no row. 1010 comes from a collection load that found nothing. A few failures instead surface as
 * a VaultException.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Web;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;
using Obvifen.PRIVAVEX.Vault.Core.Business.Security;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;
using static Vault.Tests.TestSupport;
using Factory = Obvifen.PRIVAVEX.Vault.Core.Business.Membership.Factory;
using SecurityFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Security.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// Membership, part one, through SqlClient and the SQL Server stand-in: segments and segment
	/// values, account history and its types, gift codes, password hint questions and the other
	/// account records. Rows the library has no save for are written with plain SQL.
	/// </summary>
	public class MembershipTests
	{
		/// <summary>
		/// Every business object here comes from the factory's current instance, which is read
		/// afresh on each use instead of being held in a field.
		/// </summary>
		private static Factory F { get { return Factory.CurrentFactory; } }

		private static int NewAccount()
		{
			// Inserts a bare account with enrollment status 'E' and returns the id from RETURNING,
			// converted because the scalar comes back as an object. The external account comes
			// from Unique("A"), and the account history test later expects the account number to
			// start with that A.
			return Convert.ToInt32(Sql("INSERT INTO account (externalaccount, enrollmentstatuscode, createdt) VALUES ("
				+ "@p0, 'E', now()) RETURNING accountid", Unique("A")));
		}

		private static int NewCustomer(int accountId)
		{
			int customerId = Convert.ToInt32(Sql("INSERT INTO customer (accountid, firstname) VALUES (@p0, 'Pat') RETURNING customerid", accountId));
			// coalesce only fills an empty primary customer, so the first customer added to an
			// account stays primary. For example, adding customers 10 and then 11 leaves
			// primarycustomerid at 10.
			Sql("UPDATE account SET primarycustomerid = coalesce(primarycustomerid, @p0) WHERE accountid = @p1", customerId, accountId);
			return customerId;
		}

		private static Segment NewSegment(bool isRewardSegment)
		{
			// Fills code, name and description, which Save checks; leaving out the description
			// gives message 100, as a later test shows. The assertion on MessageNumber 0 stops the
			// calling test here if the save fails.
			Segment segment = F.CreateSegment();
			segment.Code = Unique("S");
			segment.Name = "Segment " + segment.Code;
			segment.Description = "Test segment";
			segment.IsRewardSegment = isRewardSegment;
			segment.Save();
			Assert.Equal(0, segment.MessageNumber);
			return segment;
		}

		private static SegmentValue NewSegmentValue(Segment segment)
		{
			// The value is tied to its segment through SegmentCode, not a segment id. Its ratio of
			// 1.25 is read back in the load test.
			SegmentValue value = F.CreateSegmentValue();
			value.Code = Unique("V");
			value.Name = "Value " + value.Code;
			value.Description = "Test value";
			value.Ratio = 1.25m;
			value.SegmentCode = segment.Code;
			value.Save();
			Assert.Equal(0, value.MessageNumber);
			return value;
		}

		private static SegmentValues LoadSegmentValues(params object[] optionsAndValues)
		{
			// Takes filter options and values as alternating pairs: (SegmentCode, "S1", Name, "")
			// becomes Filter.Add(SegmentCode, "S1") and then Filter.Add(Name, ""). With no
			// arguments the filter stays empty and every value loads.
			SegmentValues values = F.CreateSegmentValues();
			for (int i = 0; i < optionsAndValues.Length; i += 2)
			{
				// The step of two reads option i and its value at i + 1, so an odd number of
				// arguments fails on the last option with an index outside the array.
				values.Filter.Add((int)optionsAndValues[i], optionsAndValues[i + 1]);
			}
			values.Load();
			return values;
		}

		#region Segments and segment values

		[Fact]
		public void SegmentSavesNewLoadsByIdAndCodeAndSavesChanges()
		{
			Segment segment = NewSegment(true);
			Assert.True(segment.SegmentId > 0);
			// A successful insert fills SegmentId and reports a SaveNew message code; the
			// follow-up save on a loaded segment reports SaveExisting instead.
			Assert.Equal("Business.Membership.Segment.SaveNew.SegmentInsertSuccessful", segment.MessageCode);

			Segment byId = F.CreateSegment();
			byId.Load(segment.SegmentId);
			Assert.Equal(segment.Code, byId.Code);
			Assert.True(byId.IsRewardSegment);

			byId.Name = "Renamed";
			byId.Save();
			Assert.Equal("Business.Membership.Segment.SaveExisting.SegmentUpdateSuccessful", byId.MessageCode);

			Segment byCode = F.CreateSegment();
			// The code is lowercased before the parameterless Load, and it still finds the
			// segment, so lookup by code ignores case.
			byCode.Code = segment.Code.ToLower();
			byCode.Load();
			Assert.Equal(segment.SegmentId, byCode.SegmentId);
			Assert.Equal("Renamed", byCode.Name);
		}

		[Fact]
		public void SegmentSaveRejectsMissingFieldsAndATakenCode()
		{
			Segment segment = NewSegment(false);

			Segment noDescription = F.CreateSegment();
			noDescription.Code = Unique("S");
			noDescription.Name = "No description";
			// With the description missing, Save stops at the description check with message 100
			// and writes nothing.
			noDescription.Save();
			Assert.Equal(100, noDescription.MessageNumber);
			Assert.Equal("Business.Membership.Segment.IsValidDescription.DescriptionNotSpecified", noDescription.MessageCode);

			Segment sameCode = F.CreateSegment();
			sameCode.Code = segment.Code;
			sameCode.Name = "Copy";
			sameCode.Description = "Copy";
			// A second segment with a code already in use is refused, and the object is left not
			// loaded.
			sameCode.Save();
			Assert.Equal("Business.Membership.Segment.IsCodeExisting.CoreAlreadyExists", sameCode.MessageCode);
			Assert.False(sameCode.Loaded);

			Segment missing = F.CreateSegment();
			// int.MaxValue is used as an id no row has, so Load reports message 100 with
			// RecordsNotFound.
			missing.Load(int.MaxValue);
			Assert.Equal(100, missing.MessageNumber);
			Assert.Equal("Business.Membership.Segment.Load.RecordsNotFound", missing.MessageCode);
		}

		[Fact]
		public void SegmentsLoadAllOrByExtendedCriteriaAndFindByCode()
		{
			Segment segment = NewSegment(false);

			Segments all = F.CreateSegments();
			all.Load();
			Assert.True(all.Loaded);
			// The collection indexer also accepts a segment code.
			Assert.Equal(segment.SegmentId, all[segment.Code].SegmentId);

			Segments found = F.CreateSegments();
			// Code matches on a fragment: the code from its third character on still finds the
			// segment. The empty name matches any name, and "test" matches the description "Test
			// segment".
			found.Filter.Add(Segments.FilterOptions.Code, segment.Code.Substring(2));
			found.Filter.Add(Segments.FilterOptions.Name, "");
			found.Filter.Add(Segments.FilterOptions.Description, "test");
			found.Load();
			Assert.Single(found);
			Assert.Equal(segment.Code, found[0].Code);

			Segments codeOnly = F.CreateSegments();
			// Code on its own is not an accepted filter combination, so Load reports 1000 and the
			// collection stays empty.
			codeOnly.Filter.Add(Segments.FilterOptions.Code, segment.Code);
			codeOnly.Load();
			Assert.Equal(1000, codeOnly.MessageNumber);
			Assert.Empty(codeOnly);
		}

		[Fact]
		public void SegmentValueSavesNewLoadsByIdAndCodeAndSavesChanges()
		{
			Segment segment = NewSegment(true);
			SegmentValue value = NewSegmentValue(segment);
			Assert.True(value.SegmentValueId > 0);
			Assert.Equal("Business.Membership.SegmentValue.SaveNew.SegmentValueInsertSuccessful", value.MessageCode);

			// The id is passed to the factory, so the parameterless Load reads by that id.
			SegmentValue byId = F.CreateSegmentValue(value.SegmentValueId);
			byId.Load();
			Assert.Equal(0, byId.MessageNumber);
			Assert.Equal(1.25m, byId.Ratio);
			Assert.Equal(segment.SegmentId, byId.SegmentId);
			// SegmentName and IsRewardSegment are not stored on the value; they come back from its
			// segment, which was created as a reward segment.
			Assert.Equal(segment.Name, byId.SegmentName);
			Assert.True(byId.IsRewardSegment);
			Assert.True(byId.IsSaved);

			byId.Description = "Changed";
			// The update names the segment by code again, as the insert did.
			byId.SegmentCode = segment.Code;
			byId.Save();
			Assert.Equal("Business.Membership.SegmentValue.SaveExisting.SegmentValueUpdateSuccessful", byId.MessageCode);

			SegmentValue byCode = F.CreateSegmentValue();
			byCode.Code = value.Code;
			byCode.Load();
			Assert.Equal(0, byCode.MessageNumber);
			Assert.Equal(value.SegmentValueId, byCode.SegmentValueId);
			Assert.Equal("Changed", byCode.Description);
		}

		[Fact]
		public void SegmentValueSaveChecksRatioCodeAndSegment()
		{
			Segment segment = NewSegment(false);
			SegmentValue value = NewSegmentValue(segment);

			// Id 0 marks a new value. The negative ratio fails the ratio check before any code or
			// segment check is reported.
			SegmentValue negative = F.CreateSegmentValue(0, "Negative", -1m);
			negative.Name = "Negative";
			negative.Code = Unique("V");
			negative.SegmentCode = segment.Code;
			negative.Save();
			Assert.Equal("Business.Membership.SegmentValue.IsValidRatio.RatioNotValid", negative.MessageCode);

			SegmentValue sameCode = F.CreateSegmentValue(0, "Copy", 1m);
			sameCode.Name = "Copy";
			sameCode.Code = value.Code;
			sameCode.SegmentCode = segment.Code;
			sameCode.Save();
			Assert.Equal("Business.Membership.SegmentValue.IsCodeExisting.CodeAlreadyExists", sameCode.MessageCode);

			SegmentValue noSegment = F.CreateSegmentValue(0, "Orphan", 1m);
			noSegment.Name = "Orphan";
			noSegment.Code = Unique("V");
			noSegment.SegmentCode = Unique("NoSuch");
			// An unknown segment code does not produce a message code. Save throws a
			// VaultException, and the reason is in its inner exception's message.
			VaultException exception = Assert.Throws<VaultException>(() => noSegment.Save());
			Assert.Contains("No segment has the code", exception.InnerException.Message);
		}

		[Fact]
		public void SegmentValuesLoadAllBySegmentAndByExtendedCriteriaAndFindValues()
		{
			Segment segment = NewSegment(false);
			SegmentValue first = NewSegmentValue(segment);
			SegmentValue second = NewSegmentValue(segment);
			// Only the second value is made hidden from the contact centre, so the two
			// FindByContactCenterVisibleFl calls below each find exactly one.
			Sql("UPDATE segmentvalue SET iscontactcentervisiblefl = false WHERE segmentvalueid = @p0", second.SegmentValueId);

			SegmentValues all = LoadSegmentValues();
			Assert.True(all.Loaded);
			Assert.NotNull(all.FindById(first.SegmentValueId));

			SegmentValues bySegment = LoadSegmentValues(SegmentValues.FilterOptions.SegmentCode, segment.Code);
			Assert.Equal(2, bySegment.Count);
			Assert.Equal(second.SegmentValueId, bySegment.FindByCode(second.Code).SegmentValueId);
			// FindByCode and the code indexer return the same instance from the collection.
			Assert.Same(bySegment.FindByCode(first.Code), bySegment[first.Code]);
			// ExistsInCollection takes either an id or a code.
			Assert.True(bySegment.ExistsInCollection(second.SegmentValueId));
			Assert.False(bySegment.ExistsInCollection("NoSuchCode"));
			Assert.Equal(first.Code, bySegment.FindByContactCenterVisibleFl(true)[0].Code);
			Assert.Equal(second.Code, bySegment.FindByContactCenterVisibleFl(false)[0].Code);
			// GetSegmentValueCode puts the separator before every id, so values 12 and 13 give
			// ",12,13".
			Assert.Equal("," + bySegment[0].SegmentValueId + "," + bySegment[1].SegmentValueId, bySegment.GetSegmentValueCode(","));

			// Every criterion must hold. The lowercased code still matches first, and empty name
			// and description strings match anything, so only first remains.
			SegmentValues byCriteria = LoadSegmentValues(SegmentValues.FilterOptions.SegmentCode, segment.Code,
				SegmentValues.FilterOptions.Name, "", SegmentValues.FilterOptions.Code, first.Code.ToLower(),
				SegmentValues.FilterOptions.Description, "");
			Assert.Single(byCriteria);
			Assert.Equal(first.SegmentValueId, byCriteria[0].SegmentValueId);
		}

		[Fact]
		public void SegmentValuesOfAnAccountByProgramKindAndGroup()
		{
			int accountId = NewAccount();
			Segment accountSegment = NewSegment(false);
			Segment rewardSegment = NewSegment(true);
			SegmentValue accountValue = NewSegmentValue(accountSegment);
			SegmentValue rewardValue = NewSegmentValue(rewardSegment);
			string programUrn = Unique("urn:program:");
			// The account holds one value from a plain segment and one from a reward segment.
			Sql("INSERT INTO accountsegmentvalue (accountid, segmentvalueid) VALUES (@p0, @p1"
				+ "), (@p0, @p2)", accountId, accountValue.SegmentValueId, rewardValue.SegmentValueId);
			// Only the plain segment's value belongs to the program, so account plus program
			// yields that value alone.
			Sql("INSERT INTO programsegmentvalue (programurn, segmentvalueid) VALUES (@p0, @p1)", programUrn, accountValue.SegmentValueId);

			SegmentValues inProgram = LoadSegmentValues(SegmentValues.FilterOptions.AccountId, accountId,
				SegmentValues.FilterOptions.ProgramUrn, programUrn);
			Assert.Single(inProgram);
			Assert.Equal(accountValue.Code, inProgram[0].Code);

			// IsAccountSegment true selects the account's values from segments that are not reward
			// segments; false selects those from reward segments.
			SegmentValues accountSegments = LoadSegmentValues(SegmentValues.FilterOptions.AccountId, accountId,
				SegmentValues.FilterOptions.IsAccountSegment, true);
			Assert.Single(accountSegments);
			Assert.Equal(accountValue.Code, accountSegments[0].Code);

			SegmentValues rewardSegments = LoadSegmentValues(SegmentValues.FilterOptions.AccountId, accountId,
				SegmentValues.FilterOptions.IsAccountSegment, false);
			Assert.Equal(rewardValue.Code, rewardSegments[0].Code);

			// The account is in no group, so only the Everyone group comes back.
			SegmentValues groups = LoadSegmentValues(SegmentValues.FilterOptions.AccountId, accountId,
				SegmentValues.FilterOptions.IsGroupSegment, true);
			Assert.Single(groups);
			Assert.Equal("Everyone", groups[0].Code);
			Assert.True(groups[0].Loaded);
			// The filter can be cast to SegmentValuesFilter, and after the load it still carries
			// the account id it was given.
			Assert.Equal(accountId, ((SegmentValuesFilter)groups.Filter).AccountID);
		}

		[Fact]
		public void SegmentValuesByDefaultRewardSurveyAndProgramForAnonymousVisitors()
		{
			Segment segment = NewSegment(false);
			SegmentValue value = NewSegmentValue(segment);
			// A random id from a high range keeps this reward from colliding with reward rows from
			// other runs. The same number is also used as the survey id below.
			int rewardId = new Random().Next(1000000, int.MaxValue);
			string programUrn = Unique("urn:program:");
			Sql("UPDATE segmentvalue SET isdefaultsegmentvalue = true WHERE segmentvalueid = @p0", value.SegmentValueId);
			Sql("INSERT INTO surveysegmentvalue (surveyid, segmentvalueid) VALUES (@p0, @p1)", rewardId, value.SegmentValueId);
			Sql("INSERT INTO programsegmentvalue (programurn, segmentvalueid, anonymousfl) VALUES (@p0, @p1, true)", programUrn, value.SegmentValueId);
			// The reward link goes through the value's RewardAssociation and its own Save, while
			// the survey and program links are written as SQL.
			value.RewardAssociation.RewardId = rewardId;
			value.RewardAssociation.SegmentValueId = value.SegmentValueId;
			value.RewardAssociation.Save();

			Assert.NotNull(LoadSegmentValues(SegmentValues.FilterOptions.IsDefaultSegmentValue, true).FindById(value.SegmentValueId));
			Assert.Equal(value.Code, LoadSegmentValues(SegmentValues.FilterOptions.RewardId, rewardId)[0].Code);
			Assert.Equal(value.Code, LoadSegmentValues(SegmentValues.FilterOptions.SurveyId, rewardId)[0].Code);
			Assert.Equal(value.Code, LoadSegmentValues(SegmentValues.FilterOptions.ProgramUrn, programUrn,
				SegmentValues.FilterOptions.AnonymousFl, true)[0].Code);

			// The program's only value is marked anonymous, so asking for signed-in values finds
			// none: message 1010, and the collection is not marked loaded.
			SegmentValues signedIn = LoadSegmentValues(SegmentValues.FilterOptions.ProgramUrn, programUrn,
				SegmentValues.FilterOptions.AnonymousFl, false);
			Assert.Equal(1010, signedIn.MessageNumber);
			Assert.False(signedIn.Loaded);

			// An account id on its own is not an accepted filter combination, so the VaultFilter
			// reports 1000 before any query, whatever the account.
			SegmentValues accountOnly = LoadSegmentValues(SegmentValues.FilterOptions.AccountId, 1);
			Assert.Equal(1000, accountOnly.MessageNumber);
			Assert.Equal("Toolkit.VaultFilter.GetProcedureParameters.NoMatchingCombination", accountOnly.MessageCode);
		}

		#endregion

		#region Account history

		private static AccountHistoryType NewAccountHistoryType(bool autoFollowUp, bool displayOnWeb)
		{
			// Creates a type with code, name and description plus the two flags the tests vary:
			// automatic follow-up and display on the customer web site.
			AccountHistoryType type = F.CreateAccountHistoryType();
			type.Code = Unique("T");
			type.Name = "Type " + type.Code;
			type.Description = "Test type";
			type.AutoFollowUpFlag = autoFollowUp;
			type.CustomerWebDisplayableFlag = displayOnWeb;
			type.Save();
			Assert.Equal(0, type.MessageNumber);
			return type;
		}

		private static AccountHistory At(AccountHistories histories, int index)
		{
			// Reads an entry by position through the collection's non-generic IList view and casts
			// it back to AccountHistory.
			return (AccountHistory)((IList)histories)[index];
		}

		private static AccountHistory NewAccountHistory(int accountId, int customerId, string typeCode, DateTime date, bool followUp)
		{
			// The arguments run user, follow-up flag, comment, customer id, account id and type
			// code. The comment is made unique, and the history date is set after construction so
			// callers control the order of entries.
			AccountHistory history = F.CreateAccountHistory("tester", followUp, "Comment " + Unique(""), customerId, accountId, typeCode);
			history.HistoryDate = date;
			history.Save();
			Assert.Equal(0, history.MessageNumber);
			return history;
		}

		[Fact]
		public void AccountHistorySavesNewLoadsAndSavesChanges()
		{
			int accountId = NewAccount();
			// The comment has surrounding spaces, which the load shows were trimmed on save. The
			// type is given by code ("Enrolled"), and the source by the code "C".
			AccountHistory history = F.CreateAccountHistory("tester", true, "  Called the member.  ", 0, accountId, "Enrolled", 0, "C", 0);
			history.Save();
			Assert.Equal("Business.Membership.AccountHistory.SaveNew.AccountHistoryInsertSuccessful", history.MessageCode);

			AccountHistory loaded = F.CreateAccountHistory();
			loaded.Load(history.AccountHistoryId);
			Assert.Equal(0, loaded.MessageNumber);
			Assert.Equal("Called the member.", loaded.Comment);
			Assert.Equal("Enrolled", loaded.AccountHistoryTypeCode);
			Assert.Equal(accountId, loaded.AccountId);
			Assert.Equal("C", loaded.SourceCode);
			// Only the source code was given; the source id and its description are filled from
			// the source row when the entry is loaded.
			Assert.True(loaded.SourceId > 0);
			Assert.Equal("Placed by the member on the customer web site", loaded.SourceDescription);
			Assert.True(loaded.FollowUp);
			// Customer id 0 stays 0, so an entry need not belong to a customer.
			Assert.Equal(0, loaded.CustomerId);
			Assert.StartsWith("A", loaded.AccountNumber);

			loaded.Comment = "Changed";
			loaded.Save();
			Assert.Equal("Business.Membership.AccountHistory.SaveExisting.AccountHistoryUpdateSuccessful", loaded.MessageCode);
			AccountHistory reloaded = F.CreateAccountHistory();
			reloaded.Load(history.AccountHistoryId);
			Assert.Equal("Changed", reloaded.Comment);

			// Two sources share the code K: the account's history still lists the entry once.
			Sql("INSERT INTO source (name, code, descr) VALUES ('Kiosk', 'K', 'Kiosk'), ('Kiosk 2', 'K', 'Second kiosk')");
			reloaded.SourceCode = "K";
			reloaded.Save();
			AccountHistories byAccount = F.CreateAccountHistories();
			byAccount.Filter.Add(AccountHistories.FilterOptions.AccountId, accountId);
			byAccount.Filter.Add(AccountHistories.FilterOptions.FollowUpOnly, false);
			byAccount.Load();
			Assert.Single(byAccount);
			// The description comes from the first of the two 'K' sources that were inserted.
			Assert.Equal("Kiosk", At(byAccount, 0).SourceDescription);
		}

		[Fact]
		public void AccountHistorySaveChecksItsFieldsAndType()
		{
			int accountId = NewAccount();
			// A comment made only of spaces counts as missing.
			AccountHistory noComment = F.CreateAccountHistory(null, false, " ", 0, accountId, "Enrolled");
			noComment.Save();
			Assert.Equal("Business.Membership.AccountHistory.IsValidComment.CommentNotSpecified", noComment.MessageCode);

			// Account id 0 counts as no account.
			AccountHistory noAccount = F.CreateAccountHistory("tester", false, "No account", 0, 0, "Enrolled");
			noAccount.Save();
			Assert.Equal("Business.Membership.AccountHistory.IsValidAccountId.AccountIdNotSpecified", noAccount.MessageCode);

			AccountHistory missing = F.CreateAccountHistory();
			missing.Load(int.MaxValue);
			Assert.Equal("Business.Membership.AccountHistory.Load.AccountHistoryNotFound", missing.MessageCode);

			// A type that does not exist fails the insert, and nothing is stored.
			AccountHistory unknownType = F.CreateAccountHistory("tester", false, "Unknown type", 0, accountId, Unique("NoSuch"));
			Assert.Throws<VaultException>(() => unknownType.Save());
			// The count of stored entries for the account confirms that the failed insert left
			// nothing behind.
			Assert.Equal(0L, Convert.ToInt64(Sql("SELECT count(*) FROM accounthistory WHERE accountid = @p0", accountId)));
		}

		[Fact]
		public void AccountHistoryOfATypeWithAutoFollowUpIsQueuedForACall()
		{
			int accountId = NewAccount();
			AccountHistoryType type = NewAccountHistoryType(true, false);

			// The entry itself asks for no follow-up. It still lands in the call follow-up queue
			// because its type has automatic follow-up set.
			AccountHistory history = NewAccountHistory(accountId, 0, type.Code, DateTime.Now, false);

			Assert.Equal(1L, Convert.ToInt64(Sql("SELECT count(*) FROM callfollowupqueue WHERE accounthistoryid = @p0", history.AccountHistoryId)));
		}

		[Fact]
		public void AccountHistoriesByAccountCustomerDateRangeWebDisplayAndProgram()
		{
			int accountId = NewAccount();
			int customerId = NewCustomer(accountId);
			AccountHistoryType hidden = NewAccountHistoryType(false, false);
			// The older entry uses the "Enrolled" type and asks for follow-up. The newer one uses
			// a type hidden from the web and does not.
			AccountHistory old = NewAccountHistory(accountId, customerId, "Enrolled", new DateTime(2020, 1, 15), true);
			AccountHistory recent = NewAccountHistory(accountId, customerId, hidden.Code, new DateTime(2021, 6, 1), false);
			string programUrn = Unique("urn:program:");
			SegmentValue programValue = NewSegmentValue(NewSegment(false));
			// The account gets a segment value that belongs to the program, which is how the
			// program filter finds the account's entries.
			Sql("INSERT INTO accountsegmentvalue (accountid, segmentvalueid) VALUES (@p0, @p1)", accountId, programValue.SegmentValueId);
			Sql("INSERT INTO programsegmentvalue (programurn, segmentvalueid) VALUES (@p0, @p1)", programUrn, programValue.SegmentValueId);

			AccountHistories byAccount = F.CreateAccountHistories();
			byAccount.Filter.Add(AccountHistories.FilterOptions.AccountId, accountId);
			byAccount.Filter.Add(AccountHistories.FilterOptions.FollowUpOnly, false);
			byAccount.Load();
			Assert.Equal(2, byAccount.Count);
			// Entries come back newest first, so the newer entry is at position 0.
			Assert.Equal(recent.AccountHistoryId, At(byAccount, 0).AccountHistoryId);

			// Adding FollowUpOnly again replaces the earlier value, and reloading the same
			// collection then returns only the entry that asked for follow-up.
			byAccount.Filter.Add(AccountHistories.FilterOptions.FollowUpOnly, true);
			byAccount.Load();
			Assert.Equal(old.AccountHistoryId, At(byAccount, 0).AccountHistoryId);
			Assert.Single(byAccount);

			AccountHistories byCustomerDates = F.CreateAccountHistories();
			byCustomerDates.Filter.Add(AccountHistories.FilterOptions.CustomerId, customerId);
			// The date range covers only the newer entry, which also carries its type's name.
			byCustomerDates.Filter.Add(AccountHistories.FilterOptions.StartDate, new DateTime(2021, 1, 1));
			byCustomerDates.Filter.Add(AccountHistories.FilterOptions.EndDate, new DateTime(2021, 12, 31));
			byCustomerDates.Filter.Add(AccountHistories.FilterOptions.FollowUpOnly, false);
			byCustomerDates.Load();
			Assert.Single(byCustomerDates);
			Assert.Equal(hidden.Name, At(byCustomerDates, 0).AccountHistoryTypeName);

			AccountHistories onWeb = F.CreateAccountHistories();
			onWeb.Filter.Add(AccountHistories.FilterOptions.AccountId, accountId);
			// Only types shown on the customer web qualify. The hidden type was created with that
			// flag off, so only the "Enrolled" entry comes back.
			onWeb.Filter.Add(AccountHistories.FilterOptions.DisplayOnCustomerWebFl, true);
			onWeb.Load();
			Assert.Single(onWeb);
			Assert.Equal(old.AccountHistoryId, At(onWeb, 0).AccountHistoryId);

			AccountHistories byProgram = F.CreateAccountHistories();
			byProgram.Filter.Add(AccountHistories.FilterOptions.ProgramURN, programUrn);
			byProgram.Filter.Add(AccountHistories.FilterOptions.FollowUpOnly, false);
			// Both entries are found through the program's segment value held by the account.
			byProgram.Load();
			Assert.Equal(2, byProgram.Count);

			AccountHistories none = F.CreateAccountHistories();
			// A fresh account has no history, so the load reports 1010 and is not marked loaded.
			none.Filter.Add(AccountHistories.FilterOptions.AccountId, NewAccount());
			none.Filter.Add(AccountHistories.FilterOptions.FollowUpOnly, false);
			none.Load();
			Assert.Equal(1010, none.MessageNumber);
			Assert.False(none.Loaded);
		}

		[Fact]
		public void AccountHistoryTypeSavesNewLoadsByIdAndCodeAndSavesChanges()
		{
			AccountHistoryType type = NewAccountHistoryType(true, true);
			Assert.Equal("Business.Membership.AccountHistoryType.SaveNew.AccountHistoryTypeInsertSuccessful", type.MessageCode);

			// The id is given to the factory, so the parameterless Load reads by id; Load(code)
			// below reads by code.
			AccountHistoryType byId = F.CreateAccountHistoryType(type.AccountHistoryTypeId);
			byId.Load();
			Assert.Equal(type.Code, byId.Code);
			Assert.True(byId.AutoFollowUpFlag);
			Assert.True(byId.CustomerWebDisplayableFlag);

			byId.Name = "Renamed";
			// PurgeFlag is set on update only, and the reload by code shows it was stored.
			byId.PurgeFlag = true;
			byId.Save();
			Assert.Equal("Business.Membership.AccountHistoryType.SaveExisting.AccountHistoryTypeUpdateSuccessful", byId.MessageCode);

			AccountHistoryType byCode = F.CreateAccountHistoryType();
			byCode.Load(type.Code);
			Assert.Equal(type.AccountHistoryTypeId, byCode.AccountHistoryTypeId);
			Assert.Equal("Renamed", byCode.Name);
			Assert.True(byCode.PurgeFlag);
		}

		[Fact]
		public void AccountHistoryTypeChecksNameAndNeedsAnIdOrCodeToLoad()
		{
			AccountHistoryType noName = F.CreateAccountHistoryType();
			noName.Code = Unique("T");
			// A code alone is not enough: Save fails the name check and the type stays not loaded.
			noName.Save();
			Assert.Equal("Business.Membership.AccountHistoryType.IsValidName.NameNotSpecified", noName.MessageCode);
			Assert.False(noName.Loaded);

			AccountHistoryType neither = F.CreateAccountHistoryType();
			// With neither id nor code set, Load reports 1000 without reading anything.
			neither.Load();
			Assert.Equal(1000, neither.MessageNumber);
			Assert.Equal("Business.Membership.AccountHistoryType.Load.IdOrCodeNotSpecified", neither.MessageCode);

			AccountHistoryType unknown = F.CreateAccountHistoryType();
			unknown.Load(Unique("NoSuch"));
			Assert.Equal("Business.Membership.AccountHistoryType.Load.AccountHistoryTypeNotFound", unknown.MessageCode);
			// A failed Load by code leaves the object usable: giving it a name is enough for Save
			// to succeed.
			unknown.Name = "Named after a failed load";
			unknown.Save();
			Assert.Equal(0, unknown.MessageNumber);
		}

		[Fact]
		public void AccountHistoryTypeSaveRolesLinksEveryRoleAndLoadsThemBack()
		{
			AccountHistoryType type = NewAccountHistoryType(false, false);
			// Two roles are inserted directly, and only the first is given a link to the type
			// below.
			int agentId = Convert.ToInt32(Sql("INSERT INTO role (name, code, descr) VALUES ('Agent', @p0, 'Agent') RETURNING roleid", Unique("R")));
			int otherId = Convert.ToInt32(Sql("INSERT INTO role (name, code, descr) VALUES ('Other', @p0, 'Other') RETURNING roleid", Unique("R")));
			Role agent = SecurityFactory.CurrentFactory.CreateRole();
			agent.Load(agentId);
			// The link settings are set on the role's own AccountHistoryTypeAssociation before the
			// role is added to the type's Roles.
			agent.AccountHistoryTypeAssociation.RoleId = agentId;
			agent.AccountHistoryTypeAssociation.AccountHistoryTypeId = type.AccountHistoryTypeId;
			agent.AccountHistoryTypeAssociation.AdjustmentSelectFlag = true;
			type.Roles.Add(agent);

			// SaveRoles writes the links for the type from its Roles collection and reports its
			// own message code.
			type.SaveRoles();
			Assert.Equal("Business.Membership.AccountHistoryType.SaveRoles.AccountHistoryTypeSaveSuccessfull", type.MessageCode);

			// Every other role is linked too, with every flag off.
			AccountHistoryType loaded = F.CreateAccountHistoryType(type.AccountHistoryTypeId);
			// Load(true) also loads the type's roles with their link flags, which lets each role
			// be found by id.
			loaded.Load(true);
			Assert.True(loaded.Roles.FindById(agentId).AccountHistoryTypeAssociation.AdjustmentSelectFlag);
			Assert.False(loaded.Roles.FindById(otherId).AccountHistoryTypeAssociation.AdjustmentSelectFlag);
		}

		[Fact]
		public void AccountHistoryTypesLoadAllByCodeByRoleAndByUserFlag()
		{
			AccountHistoryType type = NewAccountHistoryType(false, false);
			int roleId = Convert.ToInt32(Sql("INSERT INTO role (name, code, descr) VALUES ('Agent', @p0, 'Agent') RETURNING roleid", Unique("R")));
			// The user reaches the type only through the role, by way of userrole and
			// roleaccounthistorytype.
			int userId = Convert.ToInt32(Sql("INSERT INTO vaultuser (logonuser, lastname, firstname, password) VALUES ("
				+ "@p0, 'User', 'Test', 'x') RETURNING userid", Unique("u")));
			Sql("INSERT INTO userrole (userid, roleid) VALUES (@p0, @p1)", userId, roleId);
			Sql("INSERT INTO roleaccounthistorytype (roleid, accounthistorytypeid, adjustmentselectfl) VALUES (@p0, @p1, true)", roleId, type.AccountHistoryTypeId);

			AccountHistoryTypes all = F.CreateAccountHistoryTypes();
			all.Load();
			Assert.Equal(type.Code, all.FindById(type.AccountHistoryTypeId).Code);
			Assert.Equal(type.AccountHistoryTypeId, all[type.Code].AccountHistoryTypeId);

			AccountHistoryTypes byCode = F.CreateAccountHistoryTypes();
			byCode.Filter.Add(AccountHistoryTypes.FilterOptions.Code, type.Code);
			// The client code is given along with the type code, and the type is still found.
			byCode.Filter.Add(AccountHistoryTypes.FilterOptions.ClientCode, "Client");
			byCode.Load();
			Assert.Equal(type.AccountHistoryTypeId, byCode.FindByCode(type.Code).AccountHistoryTypeId);

			AccountHistoryTypes byRole = F.CreateAccountHistoryTypes();
			byRole.Filter.Add(AccountHistoryTypes.FilterOptions.RoleId, roleId);
			byRole.Load();
			Assert.Single(byRole);
			// Loading by role fills each type's RoleAssociation with that role's link, including
			// its adjustment flag.
			Assert.Equal(roleId, byRole[0].RoleAssociation.RoleId);
			Assert.True(byRole[0].RoleAssociation.AdjustmentSelectFlag);

			AccountHistoryTypes adjustable = F.CreateAccountHistoryTypes();
			// A user id plus the adjustment flag finds the type through the user's role, whose
			// link has that flag on.
			adjustable.Filter.Add(AccountHistoryTypes.FilterOptions.UserId, userId);
			adjustable.Filter.Add(AccountHistoryTypes.FilterOptions.AdjustmentSelectFlag, true);
			adjustable.Load();
			Assert.Single(adjustable);

			AccountHistoryTypes shown = F.CreateAccountHistoryTypes();
			shown.Filter.Add(AccountHistoryTypes.FilterOptions.UserId, userId);
			// The link row sets only the adjustment flag, so asking for types the user may see
			// returns none and reports 1010.
			shown.Filter.Add(AccountHistoryTypes.FilterOptions.AccountHistoryShowFlag, true);
			shown.Load();
			Assert.Equal(1010, shown.MessageNumber);
		}

		#endregion

		#region Gift codes

		private static GiftCode NewGiftCode(int accountId, int customerId)
		{
			// Created with status Available, promo segment value 7 and an empty last argument. The
			// account and customer are set afterwards.
			GiftCode giftCode = F.CreateGiftCode(Unique("G"), GiftCode.GiftStatus.Available, 2, DateTime.MinValue, DateTime.MinValue, 7, "");
			giftCode.AccountID = accountId;
			giftCode.CustomerID = customerId;
			// A positive id is an existing code, and a new one with a code must have an id: any
			// negative id saves a new code.
			giftCode.GiftCodeID = -1;
			giftCode.Save();
			Assert.Equal(0, giftCode.MessageNumber);
			return giftCode;
		}

		[Fact]
		public void GiftCodeSavesNewLoadsUpdatesAndDeletes()
		{
			int accountId = NewAccount();
			int customerId = NewCustomer(accountId);
			GiftCode giftCode = NewGiftCode(accountId, customerId);
			Assert.True(giftCode.GiftCodeID > 0);

			GiftCode loaded = F.CreateGiftCode();
			// Lookup by a lowercased code finds the row, so Load by code ignores case.
			loaded.Load(giftCode.Code.ToLower());
			Assert.Equal(giftCode.GiftCodeID, loaded.GiftCodeID);
			Assert.Equal(GiftCode.GiftStatus.Available, loaded.Status);
			// The status description is filled on load from the status.
			Assert.Equal("Available to Redeem", loaded.StatusDescription);
			Assert.Equal(customerId, loaded.CustomerID);
			Assert.Equal(7, loaded.PromoSegmentValueID);

			// A loaded code has a positive id, so this Save takes the update path.
			loaded.Status = GiftCode.GiftStatus.Redeemed;
			loaded.OrderID = 42;
			loaded.Save();
			Assert.Equal("Business.Membership.GiftCode.SaveExisting.GiftCodeUpdateSuccessful", loaded.MessageCode);
			GiftCode redeemed = F.CreateGiftCode();
			redeemed.Load(giftCode.Code);
			Assert.Equal(GiftCode.GiftStatus.Redeemed, redeemed.Status);
			Assert.Equal(42, redeemed.OrderID);

			// Delete is handed empty connection and transaction references and works inside them.
			// The deletion only shows up for the later Load once the transaction is finalized with
			// true and the connection is finalized.
			SqlConnection conn = null;
			SqlTransaction trans = null;
			SqlAccessor accessor = new SqlAccessor();
			redeemed.Delete(ref conn, ref trans);
			accessor.FinalizeTransaction(ref trans, true);
			accessor.FinalizeConnection(ref conn);
			GiftCode deleted = F.CreateGiftCode();
			deleted.Load(giftCode.Code);
			Assert.Equal("Business.Membership.GiftCode.Load.GiftCodeNotFound", deleted.MessageCode);
		}

		[Fact]
		public void GiftCodeValidationRules()
		{
			// No customer is set, so the first Save fails the customer check; the message code it
			// reports carries the Address prefix.
			GiftCode giftCode = F.CreateGiftCode(Unique("G"), GiftCode.GiftStatus.Available, 1, DateTime.MinValue, DateTime.MinValue, 1, "");

			giftCode.Save();
			Assert.Equal("Business.Membership.Address.IsValidCustomerID.CustomerIdNotSpecified", giftCode.MessageCode);

			// A new gift code keeps the id 0 until the insert gives it one.
			giftCode.CustomerID = 5;
			giftCode.Save();
			Assert.Equal("Business.Membership.GiftCode.SaveNew.GiftCodeInsertSuccessful", giftCode.MessageCode);
			Assert.True(giftCode.GiftCodeID > 0);

			// IsValidGiftCode is called directly, without Save, so each rule can be tripped in
			// turn without writing a row.
			giftCode.GiftCodeID = -1;
			giftCode.TierID = 0;
			Assert.False(giftCode.IsValidGiftCode());
			Assert.Equal("Business.Membership.GiftCode.IsValidTierID.TierIDNotSpecified", giftCode.MessageCode);

			giftCode.TierID = 1;
			giftCode.PromoSegmentValueID = 0;
			Assert.False(giftCode.IsValidGiftCode());
			Assert.Equal("Business.Membership.GiftCode.IsValidPromoSegmentValueID.PromoSegmentValueIDNotSpecified", giftCode.MessageCode);

			// Fifty-one characters is over the limit, so a code of 50 characters or fewer passes
			// this check.
			giftCode.Code = new string('x', 51);
			Assert.False(giftCode.IsValidCode());
			Assert.Equal("Business.Membership.GiftCode.IsValidCode.CodeTooLong", giftCode.MessageCode);

			// IsValidGiftCode accepts the empty code here, and its success resets MessageNumber to
			// 0.
			giftCode.Code = "";
			Assert.True(giftCode.IsValidGiftCode());
			Assert.Equal(0, giftCode.MessageNumber);
		}

		[Fact]
		public void GiftCodePastItsExpirationLoadsAsExpiredAndAMissingRowIsNotUpdated()
		{
			int accountId = NewAccount();
			GiftCode giftCode = NewGiftCode(accountId, NewCustomer(accountId));
			// The stored status stays Available. Only the expiration date is moved two days into
			// the past, and the gift code's id is the accountgiftid column.
			Sql("UPDATE giftcode SET expirationdate = now() - interval '2 days' WHERE accountgiftid = @p0", giftCode.GiftCodeID);

			GiftCode loaded = F.CreateGiftCode();
			loaded.Load(giftCode.Code);
			// Load reports the code as Expired because of its date, whatever status is stored.
			Assert.Equal(GiftCode.GiftStatus.Expired, loaded.Status);

			// A positive id makes Save update instead of insert. No row has id int.MaxValue, so
			// the update fails with 1000. The fields are filled first so that validation passes
			// and the update is reached.
			GiftCode gone = F.CreateGiftCode(int.MaxValue);
			gone.Code = Unique("G");
			gone.CustomerID = 1;
			gone.TierID = 1;
			gone.PromoSegmentValueID = 1;
			gone.Save();
			Assert.Equal(1000, gone.MessageNumber);
			Assert.Equal("Business.Membership.GiftCode.SaveExisting.GiftCodeUpdateFailed", gone.MessageCode);
		}

		[Fact]
		public void GiftCodesOfACustomerAreTheCodesOfTheCustomersAccount()
		{
			int accountId = NewAccount();
			// The first customer becomes the account's primary customer, and both gift codes
			// belong to the second one.
			NewCustomer(accountId);
			int secondCustomer = NewCustomer(accountId);
			GiftCode first = NewGiftCode(accountId, secondCustomer);
			GiftCode second = NewGiftCode(accountId, secondCustomer);

			GiftCodes giftCodes = F.CreateGiftCodes();
			giftCodes.Filter.Add(GiftCodes.FilterOptions.CustomerID, secondCustomer);
			giftCodes.Load();
			Assert.True(giftCodes.Loaded);
			// The codes come back in the order they were created, which is by ascending id here.
			Assert.Equal(new[] { first.GiftCodeID, second.GiftCodeID }, new[] { giftCodes[0].GiftCodeID, giftCodes[1].GiftCodeID });
			Assert.Equal(secondCustomer, giftCodes[1].CustomerID);

			GiftCodes none = F.CreateGiftCodes();
			// A customer on an account with no gift codes gets 1010.
			none.Filter.Add(GiftCodes.FilterOptions.CustomerID, NewCustomer(NewAccount()));
			none.Load();
			Assert.Equal(1010, none.MessageNumber);
		}

		#endregion

		#region Password hint questions

		[Fact]
		public void PasswordHintQuestionsOfTheProgramLoadAsAListAndOneById()
		{
			string programUrn = Unique("urn:program:");
			// One question belongs to this program, and one belongs to a different program URN.
			int own = Convert.ToInt32(Sql("INSERT INTO passwordhintquestion (question, programurn) VALUES ('Own?', @p0) RETURNING passwordhintquestionid", programUrn));
			int other = Convert.ToInt32(Sql("INSERT INTO passwordhintquestion (question, programurn) VALUES ('Other?', 'urn:other') RETURNING passwordhintquestionid"));
			PasswordHintQuestions questions = F.CreatePasswordHintQuestions();
			try
			{
				// The question list is loaded while a web context for the program is current. The
				// finally block clears HttpContext.Current so a failing Load cannot leave that
				// context in place for later tests.
				BeAWebPage(programUrn);
				questions.Load();
			}
			finally
			{
				HttpContext.Current = null;
			}
			Assert.True(questions.Loaded);
			Assert.Equal("Own?", questions.FindById(own).Question);
			// The question from the other program is not included.
			Assert.Null(questions.FindById(other));
			// At least five questions come back although only one was inserted for this program.
			Assert.True(questions.Count >= 5);

			PasswordHintQuestion question = F.CreatePasswordHintQuestion();
			question.Load(questions[0].PasswordHintQuestionID);
			Assert.Equal(questions[0].Question, question.Question);

			// Id 0 fails the id check with 100, while an id with no row reports
			// PasswordHintQuestionNotFound.
			question.Load(0);
			Assert.Equal(100, question.MessageNumber);
			question.Load(int.MaxValue);
			Assert.Equal("Business.Membership.PasswordHintQuestion.Load.PasswordHintQuestionNotFound", question.MessageCode);
		}

		#endregion

		#region Other account records

		[Fact]
		public void EnrollmentsLoadAndFindByCodeAndForfeitFlag()
		{
			Enrollments enrollments = F.CreateEnrollments();
			enrollments.Load();
			Assert.True(enrollments.Loaded);

			// FindByCode returns a collection, and it matches the exact case only: "E" finds one
			// enrollment and "e" finds none.
			Enrollments enrolled = enrollments.FindByCode("E");
			Assert.Single(enrolled);
			Assert.True(((Enrollment)((IList)enrolled)[0]).RedeemFlag);
			Assert.Empty(enrollments.FindByCode("e"));
			// Status X forfeits points and E does not. An unknown code such as "?" also returns
			// false rather than failing.
			Assert.True(enrollments.FindForfeitPointsByCode("X"));
			Assert.False(enrollments.FindForfeitPointsByCode("E"));
			Assert.False(enrollments.FindForfeitPointsByCode("?"));
		}

		[Fact]
		public void EnrollmentLoadsTheStatusOfAnAccount()
		{
			int accountId = NewAccount();
			Enrollment enrollment = F.CreateEnrollment();

			// Load takes an account id and returns that account's enrollment status, which
			// NewAccount sets to 'E'.
			enrollment.Load(accountId);
			Assert.Equal(0, enrollment.MessageNumber);
			Assert.Equal("E", enrollment.EnrollmentStatusCode);
			Assert.Equal("Enrolled", enrollment.EnrollmentStatusName);
			Assert.True(enrollment.CustomerWebAccessibleFl);

			// Id -1 has no account, so the load reports 1000 with EnrollmentNotFound.
			enrollment.Load(-1);
			Assert.Equal(1000, enrollment.MessageNumber);
			Assert.Equal("Business.Membership.Enrollment.Load.EnrollmentNotFound", enrollment.MessageCode);
		}

		[Fact]
		public void AccountGroupsListTheAccountsGroupedWithAnAccount()
		{
			int accountId = NewAccount();
			int otherId = NewAccount();
			// The rows are written in column order without a column list. Each row holds the
			// group's account, the member account, a last-4 value, a balance and a segment name;
			// accountId heads both rows.
			Sql("INSERT INTO accountgroup VALUES (@p0, @p0, '1111', 250.5, 'Gold'), ("
				+ "@p0, @p1, '2222', 10, 'Classic')", accountId, otherId);

			AccountGroups groups = F.CreateAccountGroups();
			groups.Filter.Add(AccountGroups.FilterOptions.AccountID, otherId);
			groups.Load();
			Assert.True(groups.Loaded);
			// The member account finds the whole group. Its own row comes first, followed by the
			// group account's row with its 250.5 balance.
			Assert.Equal(new[] { "2222", "1111" }, new[] { groups[0].Last4, groups[1].Last4 });
			Assert.Equal(250.5m, groups[1].AccountBalance);

			AccountGroup group = F.CreateAccountGroup();
			group.AccountId = accountId;
			// AccountGroup loads by the AccountId set on it, here the account heading the group,
			// whose segment name is Gold.
			group.Load();
			Assert.Equal("Gold", group.SegmentName);

			// The same object is reused for a fresh account with no group, and the load reports
			// AccountGroupsNotFound.
			group.AccountId = NewAccount();
			group.Load();
			Assert.Equal("Business.Membership.AccountGroup.Load.AccountGroupsNotFound", group.MessageCode);
		}

		[Fact]
		public void AnnualBalancesOfAnAccountLoadAndSortByYear()
		{
			int accountId = NewAccount();
			Sql("INSERT INTO loyaltyhq.annualbalancebonus (accountid, customattributeid, annualbalancebonus, loginuser, anniversaryyear) VALUES ("
				+ "@p0, 3, 100, 'batch', 2021), (@p0, 3, 75.25, 'batch', 2022)", accountId);

			AnnualBalances balances = F.CreateAnnualBalances();
			balances.Filter.Add(AnnualBalances.FilterOptions.AccountID, accountId);
			balances.Load();
			Assert.True(balances.Loaded);
			// Sorting is separate from loading: AddSort chooses descending anniversary year, and
			// Sort reorders the loaded list, putting the later year first.
			balances.AddSort(AnnualBalances.SortOptions.AnniversaryYearDesc);
			balances.Sort();
			Assert.Equal(2022, balances[0].AnniversaryYear);
			Assert.Equal(75.25m, balances[0].AnnualBalanceBonus);
			Assert.Equal("batch", balances[0].LoginUser);
			Assert.True(balances[0].Loaded);

			AnnualBalances none = F.CreateAnnualBalances();
			none.Filter.Add(AnnualBalances.FilterOptions.AccountID, NewAccount());
			none.Load();
			Assert.Equal(1010, none.MessageNumber);
		}

		[Fact]
		public void PointBankAccountsSaveAndLoadByAccountPrimaryFlagAndClientProduct()
		{
			int accountId = NewAccount();
			int customerId = NewCustomer(accountId);
			// Two client products let the test load the point bank accounts by product.
			int cardProduct = Convert.ToInt32(Sql("INSERT INTO clientproduct (productnumber, subclientnumber, productname) VALUES ('001', 'SUB1', 'Card') RETURNING clientproductid"));
			int loanProduct = Convert.ToInt32(Sql("INSERT INTO clientproduct (productnumber, subclientnumber, productname) VALUES ('002', 'SUB1', 'Loan') RETURNING clientproductid"));
			int[] ids = new int[2];
			for (int i = 0; i < 2; i++)
			{
				PointBankAccount pointBank = F.CreatePointBankAccount();
				pointBank.AccountNumber = Unique("P");
				pointBank.CustomerID = customerId;
				// The first account gets the card product and the second the loan product.
				pointBank.ClientProductID = i == 0 ? cardProduct : loanProduct;
				pointBank.CreatedBy = "tester";
				pointBank.Save();
				// A point bank account reports the Account.SaveNew message code on insert.
				Assert.Equal("Business.Membership.Account.SaveNew.AccountInsertSuccessful", pointBank.MessageCode);
				ids[i] = pointBank.PointBankAccountID;
			}

			PointBankAccounts all = F.CreatePointBankAccounts();
			all.Filter.Add(PointBankAccounts.FilterOptions.AccountID, accountId);
			all.Load();
			Assert.Equal(2, all.Count);
			Assert.Equal("Loan", all.GetPointBankAccountByID(ids[1]).ProductName);
			Assert.Equal(ids[1], all.GetPointBankAccountsByClientProductID(loanProduct)[0].PointBankAccountID);
			// The first account saved for the customer is the primary one, and the PrimaryFl false
			// filter below returns only the second.
			Assert.Equal(ids[0], all.GetPointBankAccountsByPrimaryFl(true)[0].PointBankAccountID);

			PointBankAccounts primary = F.CreatePointBankAccounts();
			primary.Filter.Add(PointBankAccounts.FilterOptions.AccountID, accountId);
			primary.Filter.Add(PointBankAccounts.FilterOptions.PrimaryFl, false);
			primary.Load();
			Assert.Single(primary);
			Assert.Equal(ids[1], primary[0].PointBankAccountID);

			PointBankAccounts portal = F.CreatePointBankAccounts();
			// The gift portal filter takes the account id as a string and finds the same two
			// accounts.
			portal.Filter.Add(PointBankAccounts.FilterOptions.GiftPortalAccountID, accountId.ToString());
			portal.Load();
			Assert.Equal(2, portal.Count);
		}

		[Fact]
		public void RedemptionVehiclesOfAnAccountAndTheirPointBankAssociations()
		{
			int accountId = NewAccount();
			Segment segment = NewSegment(false);
			SegmentValue program = NewSegmentValue(segment);
			SegmentValue product = NewSegmentValue(segment);
			// The account must hold both the program and the product segment values that the
			// vehicle points to.
			Sql("INSERT INTO accountsegmentvalue (accountid, segmentvalueid) VALUES (@p0, @p1"
				+ "), (@p0, @p2)", accountId, program.SegmentValueId, product.SegmentValueId);
			int vehicleId = Convert.ToInt32(Sql("INSERT INTO redemptionvehicle (typecode, displayname, programsegmentvalueid, productsegmentvalueid) VALUES ('AwardHQ', 'Awards', "
				+ "@p0, @p1) RETURNING redemptionvehicleid", program.SegmentValueId, product.SegmentValueId));

			RedemptionVehicles vehicles = F.CreateRedemptionVehicles();
			vehicles.Filter.Add(RedemptionVehicles.FilterOptions.AccountID, accountId);
			vehicles.Load();
			Assert.True(vehicles.Loaded);
			Assert.Equal(vehicleId, vehicles[0].RedemptionVehicleID);
			Assert.Equal(program.Code, vehicles[0].ProgramSegmentCode);
			Assert.Equal(product.SegmentValueId, vehicles[0].ProductSegmentValueID);
			// DisplayFlag comes back true although the insert did not set it.
			Assert.True(vehicles[0].DisplayFlag);
			// Lookup by type code ignores case, so "awardhq" finds the AwardHQ vehicle.
			Assert.Single(vehicles.GetRedemptionVehiclesByTypeCode("awardhq"));
			Assert.Empty(vehicles.GetRedemptionVehiclesByTypeCode("LoyaltyHQ"));

			// The associations are built in memory and are not loaded, so only the lookup methods
			// on the collection are exercised.
			RedemptionVehiclePointBankAccountAssociations associations = F.CreateRedemptionVehiclePointBankAccountAssociations();
			RedemptionVehiclePointBankAccountAssociation association = F.CreateRedemptionVehiclePointBankAccountAssociation();
			association.RedemptionVehicleID = vehicleId;
			association.RedemptionVehicleTypeCode = vehicles[0].TypeCode;
			associations.Add(association);
			// The fragment "hq" matches the type code AwardHQ, so this lookup ignores case and
			// needs only part of the code.
			Assert.Same(association, associations.GetAssociationsByTypeCode("hq")[0]);
			Assert.Same(association, associations.GetAssociationsByRedemptionVehicleID(vehicleId)[0]);
			Assert.Empty(associations.GetAssociationsByRedemptionVehicleID(vehicleId + 1));
		}

		[Fact]
		public void TsysAccountsOfAnAccountLoadWithTheirCardProductType()
		{
			int accountId = NewAccount();
			int typeId = Convert.ToInt32(Sql("INSERT INTO loyaltyhq.cardproducttype (name) VALUES ('Platinum') RETURNING cardproducttypeid"));
			// Adding the account id to 5000000000 gives an id past the int range that is distinct
			// for each account; account 12 gives 5000000012.
			long tsysId = 5000000000L + accountId;
			Sql("INSERT INTO loyaltyhq.tsysaccount (tsysaccountid, accountid, statementdt, status, cardproducttypeid, earningsamount, opendt) VALUES ("
				+ "@p0, @p1, 20240131, 'A', @p2, 12.5, '2020-03-04')", tsysId, accountId, typeId);

			TsysAccounts accounts = F.CreateTsysAccounts();
			accounts.Filter.Add(TsysAccounts.FilterOptions.AccountID, accountId);
			accounts.Load();
			Assert.True(accounts.Loaded);
			Assert.Equal(tsysId, accounts[0].TsysAccountId);
			Assert.Equal("Platinum", accounts[0].CardProductType);
			// The statement date comes back as the integer it was stored as, while OpenDt becomes
			// a DateTime.
			Assert.Equal(20240131, accounts[0].StatementDt);
			Assert.Equal(new DateTime(2020, 3, 4), accounts[0].OpenDt);

			TsysAccounts none = F.CreateTsysAccounts();
			none.Filter.Add(TsysAccounts.FilterOptions.AccountID, NewAccount());
			none.Load();
			// A fresh account with no rows gives 1010.
			Assert.Equal(1010, none.MessageNumber);
		}

		#endregion
	}
}
