namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Marks a business object that loads and saves itself through stored procedures.
	/// </summary>
	public interface iVaultDataObject
	{
	}

	/// <summary>
	/// Marks a collection that loads itself through stored procedures.
	/// </summary>
	public interface iVaultDataCollection
	{
	}

	/// <summary>
	/// Marks a class that reports the outcome of its calls through message fields.
	/// </summary>
	public interface iMessageReporter
	{
	}
}
