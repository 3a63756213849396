/*
 * Reads country and state reference data through the geography factory and checks it against rows
 * expected in the database. The checks cover known country names, Canada's thirteen states, an
 * empty state list with no message for a country that has none, and more than 51 states in all.
 * The last test overrides the protected procedure name so that LoadByCountry calls a procedure
 * that isn't there. It shows that the SqlException reaches the caller wrapped in VaultException,
 * whose BlockName names the procedure.
 */
using System.Collections.Generic;
using Obvifen.PRIVAVEX.Vault.Core.Business.Geography;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Xunit;

namespace Vault.Tests
{
	/// <summary>
	/// Countries and states read from PostgreSQL through SqlClient and the SQL Server stand-in.
	/// </summary>
	public class GeographyTests
	{
		[Fact]
		public void CountriesLoadReadsEveryCountry()
		{
			Countries countries = Factory.GetCurrentFactory().CreateCountries();

			countries.Load();

			Assert.True(countries.Loaded);
			Assert.Equal(0, countries.MessageNumber);
			Dictionary<string, string> names = new Dictionary<string, string>();
			foreach (Country country in countries)
			{
				names[country.Code] = country.Name;
			}
			Assert.Equal("United States", names["US"]);
			Assert.Equal("Canada", names["CA"]);
		}

		[Fact]
		public void StatesLoadByCountryReadsThatCountrysStates()
		{
			States states = Factory.GetCurrentFactory().CreateStates();

			states.LoadByCountry("CA");

			Assert.Equal(13, states.Count);
			foreach (State state in states)
			{
				Assert.False(state.Domestic);
				Assert.True(state.Loaded);
			}
		}

		[Fact]
		public void StatesOfACountryWithNoneIsAnEmptyListWithNoMessage()
		{
			States states = Factory.GetCurrentFactory().CreateStates();

			states.LoadByCountry("GB");

			Assert.Empty(states);
			Assert.Equal(0, states.MessageNumber);
		}

		[Fact]
		public void AllStatesLoadThroughTheFactory()
		{
			States states = Factory.GetCurrentFactory().CreateStates(true);

			Assert.True(states.Count > 51);
		}

		private class StatesFromAMissingProcedure : States
		{
			/// <summary>
			/// Only the procedure name changes; LoadByCountry itself runs as it does in States.
			/// </summary>
			protected override string SP_GETALLNAMEBYCOUNTRY { get { return "GetStatesByNoSuchCode"; } }
		}

		[Fact]
		public void AProcedureThatFailsReachesTheCallerAsVaultException()
		{
			VaultException exception = Assert.Throws<VaultException>(() => new StatesFromAMissingProcedure().LoadByCountry("US"));

			Assert.Equal("Running stored procedure GetStatesByNoSuchCode", exception.BlockName);
			Assert.IsType<System.Data.SqlClient.SqlException>(exception.InnerException);
			// The server's message names the procedure in lower case.
			Assert.Contains("getstatesbynosuchcode", exception.InnerException.Message);
		}
	}
}
