/*
 * Plain data holder for an expiration date and a point balance, with no loading, validation or
 * database logic.
 */
namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership {
	public class ExpiredPoints {
		private System.DateTime _ExpirationDate;
		private decimal _PointBalance;

		public System.DateTime ExpirationDate {
			get { return _ExpirationDate; }
			set { _ExpirationDate = value; }
		}

		public decimal PointBalance {
			get { return _PointBalance; }
			set { _PointBalance = value; }
		}
	}
}
