using System;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;
using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business
{
	/// <summary>
	/// RewardSegmentValueAssociation
	/// 
	/// VaultAssociationBase helper class to load/save associations between reward and segment values
	/// in the Aptitude privavex application.
	/// </summary>
    public class RewardSegmentValueAssociation : VaultAssociationBase
    {
        #region Constructors

        public RewardSegmentValueAssociation()
        {
        }

        /// <summary>
        /// Quick method to set all 2 parameters needed to store an association.
        /// </summary>
        /// <param name="rewardId">Id of the reward to create and store associationg</param>
        /// <param name="segmentValueId">Id of the segment value to create and store associationg</param>
        public RewardSegmentValueAssociation(Int32 rewardId, Int32 segmentValueId) : this()
        {
            // The reward goes into firstId and the segment value into secondId. FIRSTIDPARAM and
            // SECONDIDPARAM bind them as @AwardID and @SegmentValueId, so swapping the arguments
            // saves the pair reversed.
            firstId = rewardId;
            secondId = segmentValueId;
        }

        #endregion

        #region Properties

        #region Properties Overridden from the base class

        protected override string FIRSTIDFIELD { get { return "AwardID"; } }
        protected override string SECONDIDFIELD { get { return "SegmentValueId"; } }
        protected override string ASSOCIATIONIDFIELD { get { return "AwardSegmentID"; } }

        protected override string FIRSTIDPARAM { get { return "@AwardID"; } }
        protected override string SECONDIDPARAM { get { return "@SegmentValueId"; } }
        protected override string ASSOCIATIONIDPARAMETER { get { return "@AssociationID"; } }

        /// <summary>
        /// Unlike RewardRoleAssociation, this association has a procedure for saving an existing
        /// row.
        /// </summary>
        protected override string SP_SAVEEXISTINGNAME { get { return "SaveExistingAwardSegmentValueAssociation"; } }
        protected override string SP_SAVENEWNAME { get { return "SaveNewAwardSegmentValueAssociation"; } }
        protected override string SP_DELETENAME { get { return "DeleteAwardSegmentValueAssociation"; } }

        #endregion

        #region Convenience properties

        public virtual Int32 RewardId { get { return this.firstId; } set { this.firstId = value; } }

        public virtual Int32 SegmentValueId { get { return this.secondId; } set { this.secondId = value; } }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Forwards to the base IsValidForDelete and adds no checks of its own.
        /// </summary>
        [Obsolete]
        protected virtual Boolean IsValidForDeleting()
        {
            return this.IsValidForDelete();
        }

        #endregion
    }
}
