using System;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// A custom attribute whose value is an amount of currency the member asks for; the reward's
	/// points are that amount times the PointsPerCurrencyUnit property.
	/// </summary>
	public class RewardCustomAttributePointConversion : RewardCustomAttributeDisplay
	{
		public RewardCustomAttributePointConversion(RewardCustomAttribute attribute) : base(attribute)
		{
		}

		/// <summary>
		/// The points the amount costs.
		/// </summary>
		public virtual decimal CalculatePointsNeeded(decimal amount)
		{
			string rate = this.GetPropertyValue("PointsPerCurrencyUnit");
			return amount * Convert.ToDecimal(rate, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
