/*
 * Runs the settings, bulletin, custom-attribute, script, program-configuration and e-mail business
 * objects against a live database and checks the outcome of each call. Objects come from the
 * settings and administration factories or their constructors, and every call is judged by the
 * MessageNumber and MessageCode the object sets afterwards or by the exception it throws. Rows
 * with no save path in the library are inserted through the Sql helper, and the ids it returns
 * link those rows to the objects under test. The web-cache test sets HttpContext.Current and
 * clears it again in a finally block, so no later test runs with a request current.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Web;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.Vault.Core.Business.Administration;
using Obvifen.PRIVAVEX.Vault.Core.Business.Program;
using Obvifen.PRIVAVEX.Vault.Core.Business.Settings;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;
using static Vault.Tests.TestSupport;
using AdminFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Administration.Factory;
using SettingsFactory = Obvifen.PRIVAVEX.Vault.Core.Business.Settings.Factory;

namespace Vault.Tests
{
	/// <summary>
	/// Settings, bulletins, custom attributes, scripts, program configuration and e-mail, through
	/// SqlClient, the SQL Server stand-in and PostgreSQL. Rows the library cannot write itself
	/// (setting types and values, scripts, program configurations) are put in with plain SQL.
	/// </summary>
	public class SettingsTests
	{
		/// <summary>
		/// Shared by UniqueDay. System.Random is not thread-safe, so every use takes a lock on this
		/// instance.
		/// </summary>
		private static readonly Random random = new Random();

		/// <summary>A setting type of the LifeStyleSettings setting with two values; returns the value ids.</summary>
		private static int[] MakeLifeStyleType(string programUrn, string typeCode)
		{
			// RETURNING hands back the new key, which Sql returns as a scalar. settingid 2 is the
			// setting that a type filter on the code LifeStyleSettings finds;
			// SettingTypesLoadBySettingCodeAndProgramWithTheirValues checks this.
			int typeId = Convert.ToInt32(Sql("INSERT INTO settingtype (settingid, programurn, name, code) VALUES (2, @p0"
				+ ", 'Sports', @p1) RETURNING settingtypeid", programUrn, typeCode));
			// Value codes are derived from the type code, so a type code "T1" yields "T1G" for
			// Golf and "T1T" for Tennis. The sequence numbers 1 and 2 put Golf before Tennis.
			int golf = Convert.ToInt32(Sql("INSERT INTO settingvalue (settingtypeid, name, code, sequenceno) VALUES (@p0"
				+ ", 'Golf', @p1, 1) RETURNING settingvalueid", typeId, typeCode + "G"));
			int tennis = Convert.ToInt32(Sql("INSERT INTO settingvalue (settingtypeid, name, code, sequenceno) VALUES (@p0"
				+ ", 'Tennis', @p1, 2) RETURNING settingvalueid", typeId, typeCode + "T"));
			// Callers index this array: [0] is the type id, [1] is Golf and [2] is Tennis.
			return new[] { typeId, golf, tennis };
		}

		/// <summary>
		/// The business collections are non-generic lists, so each element must be cast. A wrong T
		/// throws InvalidCastException.
		/// </summary>
		private static T Item<T>(IList list, int index)
		{
			return (T)list[index];
		}

		/// <summary>
		/// Loads every value held by one customer. On an empty result the caller reads
		/// MessageNumber rather than getting an exception.
		/// </summary>
		private static SettingValues CustomerValues(int customerId)
		{
			SettingValues values = SettingsFactory.CurrentFactory.CreateSettingValues();
			values.CustomerIDFilter = customerId;
			values.Load();
			return values;
		}

		#region Settings

		[Fact]
		public void SettingSavesLoadsAndIsFoundInItsCollection()
		{
			Setting setting = SettingsFactory.CurrentFactory.CreateSetting();
			// Two leading and two trailing spaces around 80 characters. The load below expects the
			// 80 characters back with the spaces trimmed.
			setting.Name = "  Newsletter" + new string('s', 70) + "  ";
			setting.Code = Unique("N").PadRight(46, 'n');
			setting.Description = "Monthly news";

			setting.Save();
			// The same object inserts on its first Save and updates on the second, because the
			// insert gives it a SettingID.
			Assert.Equal("Business.Settings.Setting.SaveNew.InsertSuccessful", setting.MessageCode);
			setting.Description = new string('w', 256);
			setting.Save();
			Assert.Equal("Business.Settings.Setting.SaveExisting.SettingUpdateSuccessful", setting.MessageCode);

			Setting loaded = SettingsFactory.CurrentFactory.CreateSetting();
			loaded.SettingID = setting.SettingID;
			loaded.Load();
			Assert.Equal(0, loaded.MessageNumber);
			Assert.Equal("Newsletter" + new string('s', 70), loaded.Name);
			Assert.Equal(setting.Code, loaded.Code);
			Assert.Equal(new string('w', 256), loaded.Description);

			Settings settings = SettingsFactory.CurrentFactory.CreateSettings();
			settings.Load();
			Assert.Equal(0, settings.MessageNumber);
			Assert.Equal(setting.Code, settings.FindById(setting.SettingID).Code);
			// The built-in LifeStyleSettings row sits in the same collection as the new setting,
			// so FindById works on both the new id and the enum value.
			Assert.Equal("LifeStyleSettings", settings.FindById((int)Setting.SettingCode.LifeStyleSettings).Code);
		}

		[Fact]
		public void SettingReportsBadFieldsAndMissingRecords()
		{
			Setting setting = SettingsFactory.CurrentFactory.CreateSetting();
			setting.Code = Unique("N");
			setting.Description = "No name";
			setting.Save();
			// Validation stops the save before any insert, so SettingID stays 0.
			Assert.Equal(100, setting.MessageNumber);
			Assert.Equal("Business.Settings.Setting.IsValidName.NameNotSpecified", setting.MessageCode);
			Assert.Equal(0, setting.SettingID);

			// An id with no row makes Load report a message instead of throwing.
			setting.SettingID = int.MaxValue;
			setting.Load();
			Assert.Equal(1000, setting.MessageNumber);
			Assert.Equal("Business.Setting.Setting.Load.SettingNotFound", setting.MessageCode);

			setting.SettingID = 0;
			// With id 0 there is nothing to look up, and Load throws rather than setting a
			// message.
			Assert.Throws<VaultException>(() => setting.Load());
		}

		[Fact]
		public void SettingTypesLoadBySettingCodeAndProgramWithTheirValues()
		{
			string programUrn = Unique("urn:program:");
			string typeCode = Unique("T");
			int[] ids = MakeLifeStyleType(programUrn, typeCode);

			SettingTypes types = SettingsFactory.CurrentFactory.CreateSettingTypes();
			// Both filters are needed together. Removing ProgramUrn below leaves a combination the
			// filter cannot map to a procedure.
			types.Filter.Add(SettingTypes.FilterOptions.SettingCode, "LifeStyleSettings");
			types.Filter.Add(SettingTypes.FilterOptions.ProgramUrn, programUrn);
			types.Load();

			Assert.True(types.Loaded);
			Assert.Single(types);
			Assert.Equal(ids[0], types.FindByCode(typeCode).SettingTypeID);
			Assert.Equal(2, types.FindBySettingTypeID(ids[0]).SettingID);
			// SettingValues on the types collection holds the values of the loaded types, so Golf
			// can be found by code without a separate load.
			Assert.Equal(ids[1], types.SettingValues.FindByCode(typeCode + "G").SettingValueID);
			Assert.Null(types.FindByCode(typeCode + "X"));

			types.Filter.Remove(SettingTypes.FilterOptions.ProgramUrn);
			types.Load();
			Assert.Equal(1000, types.MessageNumber);
			Assert.Equal("Toolkit.VaultFilter.GetProcedureParameters.NoMatchingCombination", types.MessageCode);

			// This is a valid filter combination for a program with no types, so it gives a
			// different message number from the missing-filter case and Loaded is false.
			types.Filter.Add(SettingTypes.FilterOptions.ProgramUrn, Unique("urn:none:"));
			types.Load();
			Assert.Equal(1010, types.MessageNumber);
			Assert.False(types.Loaded);
		}

		[Fact]
		public void SettingTypeSavesNewAndExisting()
		{
			// A new type keeps the id 0 until the insert gives it one.
			SettingType type = SettingsFactory.CurrentFactory.CreateSettingType();
			// Saving a type with no fields set still succeeds.
			type.Save();
			Assert.Equal("Business.Settings.SettingType.SaveNew.SettingTypeInsertSuccessful", type.MessageCode);
			Assert.True(type.SettingTypeID > 0);

			// A negative id asks for a new type; the procedure gives its id.
			type = SettingsFactory.CurrentFactory.CreateSettingType();
			type.SettingTypeID = -1;
			type.Save();
			Assert.True(type.SettingTypeID > 0);
			Assert.Equal("Business.Settings.SettingType.SaveNew.SettingTypeInsertSuccessful", type.MessageCode);
			// The second Save updates the row it just inserted, so the count check below still
			// finds exactly one row for the id.
			type.Save();
			Assert.Equal("Business.Settings.SettingType.SaveExisting.SettingTypeUpdateSuccessful", type.MessageCode);
			Assert.Equal(1L, Convert.ToInt64(Sql("SELECT count(*) FROM settingtype WHERE settingtypeid = @p0", type.SettingTypeID)));
		}

		[Fact]
		public void CustomerSettingValuesSaveAndReadBack()
		{
			int[] ids = MakeLifeStyleType(Unique("urn:program:"), Unique("T"));
			int customerId = UniqueNumber();

			SettingValue value = SettingsFactory.CurrentFactory.CreateSettingValue();
			// CustomerAssociation carries the customer and value ids into the save, and the save
			// writes AssociationId back into it.
			value.CustomerAssociation.CustomerID = customerId;
			value.CustomerAssociation.SettingValueID = ids[1];
			value.ModifiedBy = "web";
			value.SaveCustomerSettingValue();
			Assert.Equal(0, value.MessageNumber);
			// Kept so that the next save can be checked against the same association row.
			int associationId = value.CustomerAssociation.AssociationId;
			Assert.True(associationId > 0);

			// A customer holds one value of a type: the next save replaces it in the same row.
			value.CustomerAssociation.SettingValueID = ids[2];
			value.SaveCustomerSettingValue();
			Assert.Equal(associationId, value.CustomerAssociation.AssociationId);
			SettingValues values = CustomerValues(customerId);
			Assert.Single(values);
			Assert.Equal("Tennis", Item<SettingValue>(values, 0).Name);
			SettingTypes types = SettingsFactory.CurrentFactory.CreateSettingTypes();
			types.Filter.Add(SettingTypes.FilterOptions.CustomerID, customerId);
			types.Load();
			// Filtering types by customer finds the type behind the customer's value.
			Assert.Equal(ids[0], Item<SettingType>(types, 0).SettingTypeID);

			SettingValue lifeStyle = SettingsFactory.CurrentFactory.CreateSettingValue();
			lifeStyle.CustomerAssociation.CustomerID = customerId;
			// A comma-separated id list. Unlike SaveCustomerSettingValue, this lets one customer
			// hold both values of the same type, so the count becomes 2.
			lifeStyle.SelectedSettingValueIDs = ids[1] + "," + ids[2];
			lifeStyle.SaveCustomerLifeStyleSettingValue();
			Assert.Equal(0, lifeStyle.MessageNumber);
			Assert.Equal(2, CustomerValues(customerId).Count);

			// An empty list leaves the customer with no values. The load then reports not found
			// and the collection is empty.
			lifeStyle.SelectedSettingValueIDs = "";
			lifeStyle.SaveCustomerLifeStyleSettingValue();
			values = CustomerValues(customerId);
			Assert.Equal(1010, values.MessageNumber);
			Assert.Empty(values);
		}

		[Fact]
		public void SettingValuesCollectionSavesUntilAnInvalidValue()
		{
			int[] ids = MakeLifeStyleType(Unique("urn:program:"), Unique("T"));
			int customerId = UniqueNumber();
			SettingValues values = SettingsFactory.CurrentFactory.CreateSettingValues();
			SettingValue good = SettingsFactory.CurrentFactory.CreateSettingValue();
			good.CustomerAssociation.CustomerID = customerId;
			good.CustomerAssociation.SettingValueID = ids[1];
			values.Add(good);

			// Saves each item's association in turn.
			values.SaveCustomerSettingValues();
			Assert.Equal(0, values.MessageNumber);
			Assert.Equal(ids[1], Item<SettingValue>(CustomerValues(customerId), 0).SettingValueID);

			// The invalid value stops the save, and the transaction takes back the valid one.
			good.CustomerAssociation.SettingValueID = ids[2];
			// The blank value has no customer or value id, so it fails validation on the second
			// item. The first item's change to Tennis is undone, and the read-back still shows
			// Golf.
			values.Add(SettingsFactory.CurrentFactory.CreateSettingValue());
			values.SaveCustomerSettingValues();
			Assert.Equal(1000, values.MessageNumber);
			Assert.Equal("Business.Settings.SettingValue.SaveCustomerSettingValue.InvalidInputData", values.MessageCode);
			Assert.Equal(ids[1], Item<SettingValue>(CustomerValues(customerId), 0).SettingValueID);
		}

		[Fact]
		public void CustomerSettingValueAssociationSavesAndReadsBackButDoesNotDelete()
		{
			int[] ids = MakeLifeStyleType(Unique("urn:program:"), Unique("T"));
			int customerId = UniqueNumber();
			CustomerSettingValueAssociation association = SettingsFactory.CurrentFactory.CreateCustomerSettingValueAssociation();
			association.CustomerID = customerId;
			association.SettingValueID = ids[1];
			// Save sets Loaded. The second Save then changes the same association to Tennis.
			association.Save();
			Assert.True(association.Loaded);
			association.SettingValueID = ids[2];
			association.Save();

			CustomerSettingValueAssociation read = SettingsFactory.CurrentFactory.CreateCustomerSettingValueAssociation();
			ArrayList parameters = new ArrayList();
			// Calls the stored procedure directly through SqlAccessor. The parameter list is
			// passed by ref as the accessor's signature requires.
			parameters.Add(new SqlAccessor.Parameter("@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, customerId));
			using (SqlDataReader reader = new SqlAccessor().RunSPReturnDataReader("GetSettingValueListByCustomerID", ref parameters))
			{
				// SetValues reads the reader's current row, so Read must succeed before it is
				// called. The using block closes the reader.
				Assert.True(reader.Read());
				read.SetValues(reader);
			}
			Assert.Equal(association.AssociationId, read.AssociationId);
			Assert.Equal(customerId, read.CustomerID);
			Assert.Equal(ids[2], read.SettingValueID);

			// Associations can be saved and read but not deleted through this object.
			Assert.Throws<NotSupportedException>(() => read.Delete());
		}

		[Fact]
		public void ACustomerWithNoValuesHasNoSettingValues()
		{
			// A customer number with no rows makes the load report not found, and no exception is
			// thrown.
			SettingValues values = CustomerValues(UniqueNumber());
			Assert.Equal(1010, values.MessageNumber);
			Assert.Equal("Business.Setting.SettingValues.LoadByCustomer.SettingValuesNotFound", values.MessageCode);

			SettingValue value = SettingsFactory.CurrentFactory.CreateSettingValue();
			// With no customer id set, the lifestyle save fails validation.
			value.SaveCustomerLifeStyleSettingValue();
			Assert.Equal(100, value.MessageNumber);
		}

		#endregion

		#region Bulletins

		private static DateTime UniqueDay()
		{
			// Picks a day between 10,000 and 2,499,999 days ahead, which is about 27 to 6,845
			// years. The result always passes the start-date check that rejects past days, and two
			// tests seldom draw the same day.
			lock (random) { return DateTime.Today.AddDays(random.Next(10000, 2500000)); }
		}

		private static Bulletin NewBulletin(string code, DateTime start, string message)
		{
			Bulletin bulletin = AdminFactory.CurrentFactory.CreateBulletin();
			bulletin.BulletinImportanceTypeCode = code;
			bulletin.StartDate = start;
			// Each bulletin runs two days past its start. A bulletin starting on day S covers S to
			// S+2; one starting on S+1 covers S+1 to S+3.
			bulletin.EndDate = start.AddDays(2);
			bulletin.Message = message;
			return bulletin;
		}

		[Fact]
		public void BulletinSavesLoadsAndDeletes()
		{
			DateTime start = UniqueDay();
			// The importance code is given with surrounding spaces and is still accepted.
			Bulletin bulletin = NewBulletin(" HIGH ", start, "Double points this week");
			bulletin.Save();
			Assert.Equal("Business.Administration.Bulletin.SaveNew.BulletinInsertSuccessful", bulletin.MessageCode);
			bulletin.BulletinImportanceTypeCode = "LOW";
			bulletin.Message = "Triple points this week";
			bulletin.Save();
			Assert.Equal("Business.Administration.Bulletin.SaveExisting.BulletinUpdateSuccessful", bulletin.MessageCode);

			Bulletin loaded = AdminFactory.CurrentFactory.CreateBulletin();
			loaded.Load(bulletin.BulletinId);
			Assert.Equal(0, loaded.MessageNumber);
			Assert.Equal("Triple points this week", loaded.Message);
			Assert.Equal("LOW", loaded.BulletinImportanceTypeCode);
			// The name and rank are not set on the bulletin. They come back from the importance
			// type row matching the code.
			Assert.Equal("Low", loaded.BulletinImportanceTypeName);
			Assert.Equal(3, loaded.BulletinImportanceTypeRank);
			Assert.Equal(start, loaded.StartDate);
			Assert.True((DateTime.Now - loaded.CreatedDate).TotalMinutes < 5);

			loaded.Delete();
			Assert.Equal("Business.Administration.Bulletin.Delete.BulletinDeleteSuccessful", loaded.MessageCode);
			// Load without an argument reuses the object's own BulletinId. After the delete, that
			// id has no row.
			loaded.Load();
			Assert.Equal(1000, loaded.MessageNumber);
			Assert.Equal("Business.Administration.Bulletin.Load.NoRecordsFound", loaded.MessageCode);
		}

		[Fact]
		public void BulletinChecksItsFieldsAndItsImportanceCode()
		{
			Bulletin bulletin = NewBulletin("", UniqueDay(), "x");
			bulletin.Save();
			Assert.Equal("Business.Administration.Bulletin.IsValidBulletinImportanceTypeCode.BulletinImportanceTypeCodeNotSpecified", bulletin.MessageCode);

			// A start date of yesterday fails validation, so nothing is inserted and the id stays
			// 0.
			bulletin = NewBulletin("HIGH", DateTime.Today.AddDays(-1), "x");
			bulletin.Save();
			Assert.Equal(100, bulletin.MessageNumber);
			Assert.Equal("Business.Administration.Bulletin.IsValidStartDt.StartDateNotValid", bulletin.MessageCode);
			Assert.Equal(0, bulletin.BulletinId);

			// An unknown code passes validation but fails in the database. That error comes back
			// wrapped in VaultException, with the database message as its inner exception.
			bulletin = NewBulletin(Unique("X"), UniqueDay(), "x");
			VaultException exception = Assert.Throws<VaultException>(() => bulletin.Save());
			Assert.Contains("no bulletin importance type", exception.InnerException.Message);

			bulletin = AdminFactory.CurrentFactory.CreateBulletin();
			// A bulletin that was never saved has no id to delete.
			bulletin.Delete();
			Assert.Equal("Business.Administration.Bulletin.IsValidBulletinId.BulletinIdNotSpecified", bulletin.MessageCode);
		}

		[Fact]
		public void BulletinNeedsAMessageAndSavesInTheCallersTransaction()
		{
			Bulletin bulletin = NewBulletin("HIGH", UniqueDay(), " ");
			// Both start as null. Save opens a connection and transaction and hands them back
			// through the refs, so both calls below share one transaction.
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bulletin.Save(ref conn, ref trans);
			// A message of only a space counts as missing.
			Assert.Equal("Business.Administration.Bulletin.IsValidMessage.MessageNotSpecified", bulletin.MessageCode);

			bulletin.Message = "Rolled back";
			bulletin.Save(ref conn, ref trans);
			Assert.Equal(0, bulletin.MessageNumber);
			SqlAccessor accessor = new SqlAccessor();
			// Passing false ends the transaction without committing. The load below therefore
			// finds no row, although Save reported success.
			accessor.FinalizeTransaction(ref trans, false);
			accessor.FinalizeConnection(ref conn);
			bulletin.Load();
			Assert.Equal(1000, bulletin.MessageNumber);
		}

		[Fact]
		public void BulletinsLoadByViewDateAndByDateCriteria()
		{
			DateTime start = UniqueDay();
			// Taken before either save. With LastViewDate one minute after now, both new bulletins
			// fall in the window.
			DateTime before = DateTime.Now.AddMinutes(-1);
			Bulletin low = NewBulletin("LOW", start, "low");
			low.Save();
			Bulletin high = NewBulletin("HIGH", start.AddDays(1), "high");
			high.Save();

			Bulletins bulletins = AdminFactory.CurrentFactory.CreateBulletins();
			bulletins.Filter.Add(Bulletins.FilterOptions.ViewDate, start.AddDays(1));
			bulletins.Load();
			Assert.True(bulletins.Loaded);
			// Both bulletins cover S+1, and the high one is expected first.
			Assert.Equal(new[] { high.BulletinId, low.BulletinId }, new[] { Item<Bulletin>(bulletins, 0).BulletinId, Item<Bulletin>(bulletins, 1).BulletinId });

			// ViewDate is added again without being removed. The test relies on Add replacing the
			// earlier value: at S+3 only the high bulletin (S+1 to S+3) is still running.
			bulletins.Filter.Add(Bulletins.FilterOptions.ViewDate, start.AddDays(3));
			bulletins.Load();
			Assert.Equal(new[] { high.BulletinId }, new[] { Item<Bulletin>(bulletins, 0).BulletinId });

			bulletins.Filter.Add(Bulletins.FilterOptions.ViewDate, before);
			bulletins.Filter.Add(Bulletins.FilterOptions.LastViewDate, DateTime.Now.AddMinutes(1));
			bulletins.Load();
			Assert.Contains(bulletins.Cast<Bulletin>(), b => b.BulletinId == low.BulletinId);
			Assert.Contains(bulletins.Cast<Bulletin>(), b => b.BulletinId == high.BulletinId);

			// No bulletins fall between these two days, so Loaded is false.
			bulletins.Filter.Add(Bulletins.FilterOptions.ViewDate, new DateTime(1990, 1, 1));
			bulletins.Filter.Add(Bulletins.FilterOptions.LastViewDate, new DateTime(1990, 1, 2));
			bulletins.Load();
			Assert.Equal(1010, bulletins.MessageNumber);
			Assert.False(bulletins.Loaded);

			// LastViewDate alone is not a filter combination the collection accepts.
			bulletins.Filter.Remove(Bulletins.FilterOptions.ViewDate);
			bulletins.Load();
			Assert.Equal(1000, bulletins.MessageNumber);
		}

		[Fact]
		public void BulletinImportanceTypesSaveLoadAndList()
		{
			BulletinImportanceType type = AdminFactory.CurrentFactory.CreateBulletinImportanceType();
			type.Code = Unique("U");
			type.Name = "Urgent";
			type.Description = "Shown above all others.";
			type.Save();
			// Rank is checked on save and is missing here, so no row is written and the id stays
			// 0.
			Assert.Equal("Business.Administration.BulletinImportanceType.IsValidRank.RankNotSpecified", type.MessageCode);
			Assert.Equal(0, type.BulletinImportanceTypeId);

			type.Rank = 4;
			type.Save();
			Assert.Equal("Business.Administration.BulletinImportanceType.SaveNew.BulletinImportanceTypeInsertSuccessful", type.MessageCode);
			type.Name = "Very urgent";
			type.Save();
			Assert.Equal("Business.Administration.BulletinImportanceType.SaveExisting.BulletinImportanceTypeUpdateSuccessful", type.MessageCode);

			// This factory overload presets the id, so Load needs no argument.
			BulletinImportanceType loaded = AdminFactory.CurrentFactory.CreateBulletinImportanceType(type.BulletinImportanceTypeId);
			loaded.Load();
			Assert.Equal(new object[] { type.Code, "Very urgent", "Shown above all others.", 4 },
				new object[] { loaded.Code, loaded.Name, loaded.Description, loaded.Rank });

			BulletinImportanceTypes types = AdminFactory.CurrentFactory.CreateBulletinImportanceTypes();
			types.Load();
			Assert.True(types.Loaded);
			// The first three entries are the built-in codes in this order. The new type, with
			// rank 4, is only expected somewhere in the list.
			Assert.Equal(new[] { "HIGH", "NORMAL", "LOW" }, new[] { Item<BulletinImportanceType>(types, 0).Code,
				Item<BulletinImportanceType>(types, 1).Code, Item<BulletinImportanceType>(types, 2).Code });
			Assert.Contains(types.Cast<BulletinImportanceType>(), t => t.Code == type.Code);

			loaded = AdminFactory.CurrentFactory.CreateBulletinImportanceType(int.MaxValue);
			loaded.Load();
			Assert.Equal(1000, loaded.MessageNumber);
			// Load with an id switches the same object to that row and clears the earlier
			// not-found message.
			loaded.Load(type.BulletinImportanceTypeId);
			Assert.Equal(0, loaded.MessageNumber);

			types.Clear();
			types.Add(AdminFactory.CurrentFactory.CreateBulletinImportanceType());
			// The collection save stops on an item that fails validation and reports that in its
			// own message.
			types.Save();
			Assert.Equal(1000, types.MessageNumber);
		}

		#endregion

		#region Custom attributes

		/// <summary>
		/// Sets HttpContext.Current as a web page has it. The application's virtual and physical
		/// paths are what the ASP.NET host gives its domain; Mono's web configuration needs them to
		/// find the .config file while a request is current.
		/// </summary>
		private static void BeAWebPage(string host)
		{
			// The paths are set only once per domain. Later calls reuse them and only replace the
			// current request.
			if (AppDomain.CurrentDomain.GetData(".appVPath") == null)
			{
				AppDomain.CurrentDomain.SetData(".appVPath", "/");
				AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
			}
			// The request's host is the host given to this method, and the response output is
			// discarded.
			HttpContext.Current = new HttpContext(new HttpRequest("", "http://" + host + "/default.aspx", ""), new HttpResponse(TextWriter.Null));
		}

		[Fact]
		public void CustomAttributesSchemaLoadsOnceAndStaysInTheWebCache()
		{
			try
			{
				BeAWebPage("rewards.example.com");
				string table = Unique("Tbl"), programUrn = Unique("urn:program:");
				// The expected cache key is the host name without its dots, followed by the table
				// code and then the program URN.
				string key = "rewardsexamplecom" + table + programUrn;

				// A schema with no row is still cached. It comes back empty, with Loaded false and
				// Id 0.
				CustomAttributesSchema none = CustomAttributesSchema.Load(table, programUrn);
				Assert.False(none.Loaded);
				Assert.Equal(0, none.Id);
				Assert.Same(none, HttpContext.Current.Cache[key]);

				CustomAttributesSchema schema = new CustomAttributesSchema();
				schema.TableCode = table;
				schema.ProgramUrn = programUrn;
				schema.SchemaXml = "<attributes><size/></attributes>";
				schema.Save();
				Assert.Equal(0, schema.MessageNumber);
				Assert.True(schema.Id > 0);
				schema.SchemaXml = "<attributes><size/><colour/></attributes>";
				schema.Save();

				// The cached schema answers until the entry leaves the cache.
				Assert.Same(none, CustomAttributesSchema.Load(table, programUrn));
				HttpContext.Current.Cache.Remove(key);
				CustomAttributesSchema loaded = CustomAttributesSchema.Load(table, programUrn);
				Assert.Equal(schema.Id, loaded.Id);
				Assert.Equal("<attributes><size/><colour/></attributes>", loaded.SchemaXml);

				// Another host is another cache entry.
				BeAWebPage("other.example.com");
				// A different host builds a different key, so this load does not return the cached
				// object.
				Assert.NotSame(loaded, CustomAttributesSchema.Load(table, programUrn));

				// An empty program URN makes Load throw.
				Assert.Throws<VaultException>(() => CustomAttributesSchema.Load(Unique("Tbl"), ""));
			}
			finally
			{
				// Clearing the context keeps the request from leaking into other tests on the same
				// thread.
				HttpContext.Current = null;
			}
		}

		[Fact]
		public void AttributeForCustomAttributesSavesLoadsAndIsMarkedDeleted()
		{
			AttributeForCustomAttributes attribute = new AttributeForCustomAttributes();
			attribute.Name = Unique("Size");
			attribute.ValueType = "string";
			attribute.DefaultValue = "M";
			attribute.Save();
			Assert.True(attribute.Loaded);
			attribute.DefaultValue = "L";
			attribute.Save();

			AttributeForCustomAttributes loaded = new AttributeForCustomAttributes();
			loaded.Id = attribute.Id;
			loaded.Load();
			Assert.Equal(new[] { attribute.Name, "string", "L" }, new[] { loaded.Name, loaded.ValueType, loaded.DefaultValue });

			AttributeForCustomAttributesList list = new AttributeForCustomAttributesList();
			list.Load();
			Assert.Contains(list.Cast<AttributeForCustomAttributes>(), a => a.Id == attribute.Id);

			// MarkDeleted alone changes nothing in the database. The Save after it removes the row
			// and clears Loaded.
			loaded.MarkDeleted();
			loaded.Save();
			Assert.False(loaded.Loaded);
			list = new AttributeForCustomAttributesList();
			list.Load();
			Assert.DoesNotContain(list.Cast<AttributeForCustomAttributes>(), a => a.Id == attribute.Id);
			// The first object still holds the old id, so its load now reports no records.
			attribute.Load();
			Assert.Equal(1000, attribute.MessageNumber);
			Assert.Equal("Business.Administration.AttributeForCustomAttributes.Load.NoRecordsFound", attribute.MessageCode);

			// An attribute with no id cannot be loaded and throws.
			Assert.Throws<VaultException>(() => new AttributeForCustomAttributes().Load());
		}

		#endregion

		#region Scripts, program configuration, e-mail

		[Fact]
		public void ScriptLoadsByIdByObjectAndByObjectAndSection()
		{
			string obj = Unique("Page");
			// Three rows share one object name: a default row with an empty section, a non-default
			// row for account 77, and a default Footer row.
			int defaultId = Convert.ToInt32(Sql("INSERT INTO script (object, section, defaultfl, script) VALUES (@p0"
				+ ", '', true, 'Welcome') RETURNING scriptid", obj));
			Sql("INSERT INTO script (object, section, accountid, script) VALUES (@p0, '', 77, 'Welcome back')", obj);
			Sql("INSERT INTO script (object, section, defaultfl, script) VALUES (@p0, 'Footer', true, 'Bye')", obj);

			Script script = AdminFactory.CurrentFactory.CreateScript();
			// Without an account filter, the default row of the empty section is chosen.
			script.Load(obj);
			Assert.Equal(new object[] { defaultId, "Welcome", true }, new object[] { script.ScriptId, script.Text, script.DefaultFlag });

			script = AdminFactory.CurrentFactory.CreateScript();
			script.AccountIdFilter = 77;
			// The account filter picks that account's row over the default.
			script.Load(obj);
			Assert.Equal("Welcome back", script.Text);
			Assert.False(script.DefaultFlag);

			script = AdminFactory.CurrentFactory.CreateScript();
			script.Load(obj, "Footer");
			Assert.Equal("Bye", script.Text);
			// A load without a section goes back to the empty section. The Footer section from the
			// previous call is not kept.
			script.Load(obj);
			Assert.Equal("Welcome", script.Text);

			script = AdminFactory.CurrentFactory.CreateScript();
			script.Load(defaultId);
			Assert.Equal(obj, script.ObjectReference);
			Assert.Equal("Welcome", script.Text);

			script = AdminFactory.CurrentFactory.CreateScript();
			script.Load();
			// A load with no object or id is reported through this message number.
			Assert.Equal(Script.Messages.InvalidFilterCriteria, script.MessageNumber);
			// An unknown object reports no error. The script comes back with id 0 and empty text.
			script.Load(Unique("Page"));
			Assert.Equal(0, script.ScriptId);
			Assert.Equal("", script.Text);
		}

		[Fact]
		public void ProgramConfigurationLoadsByCodeAndProgramButIsNotSaved()
		{
			string code = Unique("C"), programUrn = Unique("urn:program:");
			Sql("INSERT INTO delivery.programconfiguration (code, programurn, configuration) VALUES (@p0, "
				+ "@p1, '<configuration points=\"2\"/>')", code, programUrn);

			ProgramConfiguration configuration = new ProgramConfiguration();
			configuration.Load(code, programUrn);
			Assert.True(configuration.Loaded);
			Assert.Equal("<configuration points=\"2\"/>", configuration.ConfigurationSchema);

			ProgramConfiguration missing = new ProgramConfiguration();
			missing.Load(code, Unique("urn:program:"));
			// Unlike the other objects, a missing program configuration still counts as loaded,
			// with a null schema.
			Assert.True(missing.Loaded);
			Assert.Null(missing.ConfigurationSchema);

			// An empty code throws instead of setting a message.
			Assert.Throws<VaultException>(() => missing.Load("", programUrn));
			Assert.Equal("Program information can only be saved in the portal.",
				Assert.Throws<NotSupportedException>(() => configuration.Save()).Message);
		}

		[Fact]
		public void SendEmailQueuesTheMessage()
		{
			string subject = Unique("Your points ");
			// Constructor arguments in order: sender name, sender address, recipient name,
			// recipient address, subject and body.
			SendEmail mail = new SendEmail("Rewards", "rewards@example.com", "Ann", "ann@example.com", subject, "You have 500 points.");
			mail.CCList = "desk@example.com";

			// Send returns 0 and writes the mail as a row in the aspmail table, which the query
			// below finds by its subject.
			Assert.Equal(0, mail.Send());

			// concat_ws joins the columns with '|'. The CC list sits between the recipient address
			// and the body.
			Assert.Equal("Rewards|rewards@example.com|Ann|ann@example.com|desk@example.com|You have 500 points.",
				Sql("SELECT concat_ws('|', fromname, fromaddress, recptname, recptaddress, cclist, bodytext) FROM aspmail WHERE subject = "
					+ "@p0", subject));
		}

		#endregion
	}
}
