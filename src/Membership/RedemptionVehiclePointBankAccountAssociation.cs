namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    /// <summary>
    /// This class summarizes a single row of data.
    /// Columns: RedemptionVehicleID, PointBankAccountID, ABSAccountNumber, RedemptionVehicleDisplayName, RedemptionVehicleTypeCode, PrimaryFlag
    /// </summary>
    public class RedemptionVehiclePointBankAccountAssociation : Toolkit.VaultObjectBase
    {
        /// <summary>
        /// Plain auto-properties. Nothing in this class reads them from the database, so whoever
        /// builds the item sets them.
        /// </summary>
        public int RedemptionVehicleID { get; set; }
        public int PointBankAccountID { get; set; }
        public string ABSAccountNumber { get; set; }
        public string RedemptionVehicleDisplayName { get; set; }
        public string RedemptionVehicleTypeCode { get; set; }
        public bool PrimaryFl { get; set; }
    }
}
