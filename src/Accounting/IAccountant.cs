/*
 * Declares one operation that takes a ledger entry, a vault collection and fees.
 */
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	public interface IAccountant
	{
		void Generate(GeneralLedgerEntry ledgerEntry, VaultCollectionBase transactableCollection, IFees fees);
	}
}
