/*
 * Links a payment request to an order detail payment detail history row by filling in the column
 * names, parameter names and stored procedure names that the base association class works with.
 * Inserts and deletes each name a procedure here, while updates are turned into no-ops further
 * down.
 */
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Associates a payment request to an order detail payment detail.
	/// </summary>
	public class PmtRqstODPaymentHistAssociation : VaultAssociationBase
	{
		#region Constants...
		protected override string FIRSTIDFIELD
		{
			get{return "PaymentRequestId";}
		}

		protected override string SECONDIDFIELD
		{
			get{return "OrderDetailPaymentDetailHistoryId";}
		}

		protected override string ASSOCIATIONIDFIELD
		{
			get{return "AssociationId";}
		}

		protected override string FIRSTIDPARAM
		{
			get{return "@PaymentRequestId";}
		}

		protected override string SECONDIDPARAM
		{
			get{return "@OrderDetailPaymentDetailHistoryId";}
		}

		protected override string ASSOCIATIONIDPARAMETER
		{
			get{return "@AssociationId";}
		}

		/// <summary>
		/// Both SaveExisting overrides below have empty bodies, so this class never runs an update
		/// through them.
		/// </summary>
		protected override string SP_SAVEEXISTINGNAME
		{
			get{return "";}
		}

		protected override string SP_SAVENEWNAME
		{
			get{return "SaveNewPmtRqstODPaymentHistAssociation";}
		}

		protected override string SP_DELETENAME
		{
			get{return "DeletePmtRqstODPaymentHistAssociation";}
		}
		#endregion

		#region properties...
		/// <summary>
		/// AwardId reads and writes the base class's first ID, the column named by FIRSTIDFIELD.
		/// </summary>
		public virtual int AwardId
		{
			get{return this.firstId;}
			set{this.firstId = value;}
		}

		/// <summary>
		/// FeeId reads and writes the base class's second ID, the column named by SECONDIDFIELD.
		/// </summary>
		public virtual int FeeId
		{
			get{return this.secondId;}
			set{this.secondId = value;}
		}
		#endregion

		#region overrides to save...
		/// <summary>
		/// Saves an existing record.  Does nothing
		/// </summary>
		protected override void SaveExisting()
		{

		}

		/// <summary>
		/// Saves an existing record.  Does nothing
		/// </summary>
		protected override void SaveExisting(ref System.Data.SqlClient.SqlConnection conn, ref System.Data.SqlClient.SqlTransaction trans)
		{

		}
		#endregion

		public PmtRqstODPaymentHistAssociation()
		{}

	}
}
