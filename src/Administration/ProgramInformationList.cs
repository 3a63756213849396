using System;

using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
	/// <summary>
	/// A list of ProgramInformation objects, as the administration Factory creates it
	/// (CreateProgramInformationList) with its filter (CreateProgramInformationListFilter). Nothing
	/// in the library loads it yet.
	/// </summary>
	public class ProgramInformationList : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// The filter options of the list: only the base option None so far, whose names the
		/// filter's messages use.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
		}

		public ProgramInformationList()
		{
		}
	}
}
