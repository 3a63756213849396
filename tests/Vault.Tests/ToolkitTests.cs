/*
 * Checks Vault toolkit rules without a database: which procedure the Countries filter picks,
 * multi-key sorting through Compare, how VaultException wraps a failure inside Compare, the typed
 * SqlAccessor getters and their null defaults, and deleting an unsaved RoleProcessAssociation.
 * Each test builds its objects through the current geography Factory or directly, then asserts on
 * returned values, message numbers and message codes. The Load and Delete tests set an
 * unconfigured connection key, so they pass only if the expected message stops the call before any
 * query runs.
 */
using System;
using System.Collections;
using System.Data;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Core.Business.Geography;
using Factory = Obvifen.PRIVAVEX.Vault.Core.Business.Geography.Factory;
using Obvifen.PRIVAVEX.Vault.Core.Business.Security;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;

namespace Vault.Tests
{
	/// <summary>
	/// The rules the jobs rest on that need no database: the filter choosing a procedure, sorting
	/// through Compare, the SqlAccessor getters and VaultException.
	/// </summary>
	public class ToolkitTests
	{
		[Fact]
		public void CountriesFilterPicksTheAllCountriesProcedureWhenNoOptionIsSet()
		{
			Countries countries = Factory.GetCurrentFactory().CreateCountries();
			ArrayList parameters = new ArrayList();

			// With no filter option set, GetProcedureParameters returns the all-countries
			// procedure name and adds nothing to the ref list; MessageNumber 0 shows no warning
			// was raised.
			Assert.Equal("GetCountryListAll", countries.Filter.GetProcedureParameters(ref parameters));
			Assert.Empty(parameters);
			Assert.Equal(0, countries.Filter.MessageNumber);
		}

		[Fact]
		public void LoadWithAnOptionNoProcedureTakesWarnsAndRunsNothing()
		{
			// No connection string is configured for this key, so any query would throw.
			Countries countries = Factory.GetCurrentFactory().CreateCountries();
			countries.ConnectionStringKey = "NoSuchConnection";
			countries.Filter.Add(1, "X");

			// Option 1 with value "X" matches no procedure, so Load must stop with warning 1000,
			// name the option in MessageText and leave Loaded false.
			countries.Load();

			Assert.Equal(1000, countries.MessageNumber);
			Assert.Equal("Toolkit.VaultFilter.GetProcedureParameters.NoMatchingCombination", countries.MessageCode);
			Assert.Contains("1", countries.MessageText);
			Assert.False(countries.Loaded);
		}

		[Fact]
		public void CountriesSortByEachOptionInTurn()
		{
			Countries countries = Factory.GetCurrentFactory().CreateCountries();
			countries.Add(new Country { Code = "CA", Name = "Canada" });
			countries.Add(new Country { Code = "US", Name = "United States" });
			countries.Add(new Country { Code = "US", Name = "America" });

			// Sort options apply in the order they are added: code descending first, then name
			// ascending to break ties. Trace: both US rows precede CA, and between them "America"
			// precedes "United States", giving America, United States, Canada.
			countries.AddSort(Countries.SortOptions.CodeDesc);
			countries.AddSort(Countries.SortOptions.NameAsc);
			countries.Sort();

			ArrayList names = new ArrayList();
			foreach (Country country in countries)
			{
				names.Add(country.Name);
			}
			Assert.Equal(new[] { "America", "United States", "Canada" }, names.ToArray());
		}

		[Fact]
		public void VaultExceptionKeepsTheCauseAndTheBlockName()
		{
			Countries countries = Factory.GetCurrentFactory().CreateCountries();
			countries.AddSort(Countries.SortOptions.CodeAsc);

			// The string cannot be cast to Country inside the sort-option loop, and the
			// InvalidCastException comes back wrapped with the block name prefixed to the message.
			VaultException exception = Assert.Throws<VaultException>(() => countries.Compare("not a country", new Country()));

			Assert.IsType<InvalidCastException>(exception.InnerException);
			Assert.Equal("Looping through sort options", exception.BlockName);
			Assert.StartsWith("Looping through sort options: ", exception.Message);
		}

		[Fact]
		public void GettersReadValuesAndGiveDefaultsForNull()
		{
			DataTable table = new DataTable();
			table.Columns.Add("Code", typeof(string));
			table.Columns.Add("Id", typeof(long));
			table.Columns.Add("DomesticFl", typeof(bool));
			table.Columns.Add("Dt", typeof(DateTime));
			table.Columns.Add("Amount", typeof(decimal));
			table.Rows.Add("US", 7L, true, new DateTime(2020, 1, 2), 1.5m);
			// This second row is all DBNull, so each getter's null default can be checked.
			table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
			DataRowView value = table.DefaultView[0];
			DataRowView empty = table.DefaultView[1];

			Assert.Equal("US", SqlAccessor.GetStringValue(value, "Code"));
			// GetIntValue also reads the long column Id, giving 7.
			Assert.Equal(7, SqlAccessor.GetIntValue(value, "Id"));
			Assert.Equal(7L, SqlAccessor.GetLongValue(value, "Id"));
			Assert.True(SqlAccessor.GetBoolValue(value, "DomesticFl"));
			Assert.Equal(new DateTime(2020, 1, 2), SqlAccessor.GetDateTimeValue(value, "Dt"));
			Assert.Equal(1.5m, SqlAccessor.GetDecimalValue(value, "Amount"));

			Assert.Equal("", SqlAccessor.GetStringValue(empty, "Code"));
			// A third argument replaces the empty-string default returned for a null string.
			Assert.Equal("none", SqlAccessor.GetStringValue(empty, "Code", "none"));
			Assert.Equal(0, SqlAccessor.GetIntValue(empty, "Id"));
			Assert.False(SqlAccessor.GetBoolValue(empty, "DomesticFl"));
			Assert.Equal(DateTime.MinValue, SqlAccessor.GetDateTimeValue(empty, "Dt"));
			Assert.Equal(0m, SqlAccessor.GetDecimalValue(empty, "Amount"));
		}

		[Fact]
		public void AnUnsavedAssociationIsNotDeleted()
		{
			RoleProcessAssociation association = new RoleProcessAssociation { ConnectionStringKey = "NoSuchConnection" };

			// An association that was never saved fails its delete check with message 100.
			association.Delete();

			Assert.Equal(100, association.MessageNumber);
			Assert.Equal("Toolkit.VaultAssociationBase.IsValidForDelete.AssociationNotSaved", association.MessageCode);
		}
	}
}
