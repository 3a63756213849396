using System;

using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
	/// <summary>
	/// A program's information, as the administration Factory creates it (CreateProgramInformation).
	/// Nothing in the library reads or saves it yet: it carries only the message fields of
	/// VaultObjectBase.
	/// </summary>
	public class ProgramInformation : VaultObjectBase, iVaultDataObject
	{
		public ProgramInformation()
		{
		}
	}
}
