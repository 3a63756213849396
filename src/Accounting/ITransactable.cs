/*
 * Declares what a transactable item exposes: ledger entry type, amount, payment method, currency,
 * and settable account and source identifiers.
 */
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
    public interface ITransactable
    {
        GeneralLedgerEntryType GetGeneralLedgerEntryType();

        decimal GetAmount();

        PaymentMethodType GetPaymentMethod();

        int AccountID { get; set; }

        int SourceId { get; set; }

        CurrencyType GetCurrencyType();
    }
}
