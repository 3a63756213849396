using System;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// The filter of SegmentValues: a VaultFilter over SegmentValues.FilterOptions that also keeps
	/// the account whose segment values it last loaded.
	/// </summary>
	public class SegmentValuesFilter : VaultFilter
	{
		protected int accountId = 0;

		public SegmentValuesFilter(Type filterOptionsType) : base(filterOptionsType)
		{
		}

		/// <summary>
		/// The account id SegmentValues.Load read from the AccountId option; 0 until then.
		/// </summary>
		public virtual int AccountID
		{
			get { return accountId; }
			set { accountId = value; }
		}

		/// <summary>
		/// The options of SegmentValues, reachable through the filter's type.
		/// </summary>
		public class FilterOptions : SegmentValues.FilterOptions
		{
		}
	}
}
