/*
 * Maps the link between an award and a fee onto the generic association base by supplying its
 * column names, parameter names and stored procedure names. AwardId and FeeId read and write the
 * base's firstId and secondId. The save-existing overrides are empty and that procedure name is
 * empty, so an existing association has no update step here.
 */
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	public class RewardFeeAssociation : VaultAssociationBase
	{
		protected override string FIRSTIDFIELD => "AwardId";
		protected override string SECONDIDFIELD => "FeeId";
		protected override string ASSOCIATIONIDFIELD => "AssociationId";
		protected override string FIRSTIDPARAM => "@AwardId";
		protected override string SECONDIDPARAM => "@FeeId";
		protected override string ASSOCIATIONIDPARAMETER => "@AssociationId";
		protected override string SP_SAVEEXISTINGNAME => "";
		protected override string SP_SAVENEWNAME => "SaveNewAwardFeeAssociation";
		protected override string SP_DELETENAME => "DeleteAwardFeeAssociation";

		public virtual int AwardId
		{
			get { return firstId; }
			set { firstId = value; }
		}
		public virtual int FeeId
		{
			get { return secondId; }
			set { secondId = value; }
		}

		protected override void SaveExisting()
		{   }

		protected override void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{ }

		public RewardFeeAssociation()
		{ }
	}
}
