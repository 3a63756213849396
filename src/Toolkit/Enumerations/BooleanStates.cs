namespace Obvifen.PRIVAVEX.Vault.Toolkit.Enumerations
{
	/// <summary>
	/// A flag filter that may also be left unset (Empty).
	/// </summary>
	public enum BooleanStates
	{
		Empty = 0,
		True = 1,
		False = 2
	}
}
