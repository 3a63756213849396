using Obvifen.PRIVAVEX.Vault.Core.Business.Accounting;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	/// <summary>
	/// This interface provides an abstraction that separates 
	/// the actual tracker from the business transactions 
	/// performed by the program.
	/// </summary>
	public interface IGeneralLedger
	{
		/// <summary>
		/// Records one transaction for the item. Save stores the transactions created so far.
		/// </summary>
		void CreateTransaction(ITransactable itemToTransact);

		void Save();
	}
}
