using System;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// Manages the association between a reward and a reward category.
	/// </summary>
	public class RewardCategoryAssociation : Toolkit.VaultAssociationBase
	{
		#region Constructors
		public RewardCategoryAssociation() : base()
		{
		}

		/// <summary>
		/// rewardId becomes the first id and categoryId the second. The base class maps them to the
		/// column and parameter names defined below.
		/// </summary>
		public RewardCategoryAssociation(int rewardId, int categoryId) : this()
		{
			this.firstId = rewardId;
			this.secondId = categoryId;
		}
		#endregion
		#region Abstract Definitions
		/// <summary>
		/// Database names use Award for what this class calls Reward, so RewardId reads and writes
		/// the AwardID column.
		/// </summary>
		protected override string FIRSTIDFIELD { get { return "AwardID"; } }
		protected override string SECONDIDFIELD { get { return "CategoryId"; } }
		protected override string ASSOCIATIONIDFIELD { get { return "AssociationID"; } }
		protected override string FIRSTIDPARAM { get { return "@AwardID"; } }
		protected override string SECONDIDPARAM { get { return "@CategoryId"; } }
		protected override string ASSOCIATIONIDPARAMETER { get { return "@AssociationID"; } }
        
		/// <summary>
		/// Stored procedure that saves an existing record; must have 3 parameters:
		/// the first ids, the second ids, and the association id.
		/// </summary>
		protected override string SP_SAVEEXISTINGNAME { get { return "SaveExistingAwardCategoryAssociation"; } }

		/// <summary>
		/// Stored procedure that saves a new record; must have 2 parameters:
		/// the first ids, and the second ids.
		/// </summary>
		protected override string SP_SAVENEWNAME { get { return "SaveNewAwardCategoryAssociation"; } }

		/// <summary>
		/// Stored procedure that deletes a record; must have 2 parameters:
		/// the first ids, and the second ids.
		/// </summary>
		protected override string SP_DELETENAME { get { return "DeleteAwardCategoryAssociation"; } }
		#endregion


		#region Properties
		/// <summary>
		/// Award Id property that references the Id as it appears in the Award table.
		/// </summary>
		public virtual int RewardId
		{
			get
			{
				return this.firstId;
			}
			set
			{
				this.firstId = value;
			}
		}

        /// <summary>
        /// Category Id property that references the Id as it appears in the AwardCategory table.
        /// </summary>
        public virtual int CategoryId
        {
            get
            {
                return this.secondId;
            }
            set
            {
                this.secondId = value;
            }
        }
		#endregion
		#region Validation Methods
		/// <summary>
		/// Kept under the older name. It only forwards to IsValidForDelete.
		/// </summary>
		[Obsolete]
		protected virtual bool IsValidForDeleting()
		{
			return IsValidForDelete();
		}

		#endregion
	}
}
