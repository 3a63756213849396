using System.Configuration;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// The program variables (failed logons allowed, password ages, domestic country, ...) that
	/// the business classes read, from the appSettings of the caller's .config file.
	/// </summary>
	public class AppConfig
	{
		private static readonly AppConfig instance = new AppConfig();

		protected AppConfig()
		{
		}

		public static AppConfig GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// The variable's value, or null when the .config file does not set it.
		/// </summary>
		public virtual string GetProgramVariable(string name)
		{
			return ConfigurationManager.AppSettings[name];
		}
	}
}
