using System;
using Obvifen.PRIVAVEX.Vault.Core.Business.Geography;

namespace Vault.Example
{
	/// <summary>
	/// Plays the part of an address page: lists every country, then the states of the country
	/// named on the command line (US when none is named).
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			string countryCode = args.Length > 0 ? args[0] : "US";

			Countries countries = Factory.GetCurrentFactory().CreateCountries();
			countries.Load();
			if (countries.MessageNumber != 0)
			{
				Console.WriteLine(countries.MessageText);
				return 1;
			}
			Console.WriteLine("Countries:");
			foreach (Country country in countries)
			{
				Console.WriteLine("  {0}  {1}", country.Code, country.Name);
			}

			States states = Factory.GetCurrentFactory().CreateStates();
			states.LoadByCountry(countryCode);
			Console.WriteLine("States of {0}:", countryCode);
			if (states.Count == 0)
			{
				Console.WriteLine("  No states found for {0}.", countryCode);
			}
			foreach (State state in states)
			{
				Console.WriteLine("  {0}  {1}{2}", state.Code, state.Name, state.Domestic ? " (domestic)" : "");
			}
			return 0;
		}
	}
}
