namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Message numbers shared by every business class.
	/// </summary>
	public static class GlobalMessageConstants
	{
		/// <summary>
		/// A load found no rows (the collections' DataNotFound).
		/// </summary>
		public const int NONE_FOUND_MESSAGE_NUMBER = VaultCollectionBase.Messages.DataNotFound;
	}
}
