namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	/// <summary>
	/// Used to set up Fees and Additional Fee Percentage as business
	/// rules that may vary by program.
	/// </summary>
	public interface IFees
	{
		/// <summary>
		/// The returned Fees are the ones that apply to the caller's program.
		/// </summary>
		Fees GetApplicableFees();
	}
}
