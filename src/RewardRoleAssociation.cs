/*
 * Maps a reward-to-role link onto the shared association base class. The overrides supply the
 * column and parameter names and the stored procedures that save new links and delete them.
 * RewardId and RoleId read and write the base's first and second ids. Both SaveExisting overloads
 * have empty bodies, matching the empty SP_SAVEEXISTINGNAME.
 */
using System;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business
{
    public class RewardRoleAssociation : VaultAssociationBase
    {
        /// <summary>
        /// The column and parameter names use AwardId, while the property exposing the same id is
        /// named RewardId.
        /// </summary>
        protected override string FIRSTIDFIELD { get { return "AwardId"; } }
        protected override string SECONDIDFIELD { get { return "RoleId"; } }
        protected override string ASSOCIATIONIDFIELD { get { return "AssociationID"; } }
        protected override string FIRSTIDPARAM { get { return "@AwardId"; } }
        protected override string SECONDIDPARAM { get { return "@RoleId"; } }
        protected override string ASSOCIATIONIDPARAMETER { get { return "@AssociationID"; } }
        protected override string SP_SAVEEXISTINGNAME { get { return ""; } }
        protected override string SP_SAVENEWNAME { get { return "SaveNewAwardRoleAssociation"; } }
        protected override string SP_DELETENAME { get { return "DeleteAwardRoleAssociation"; } }

        public virtual Int32 RewardId { get { return this.firstId; } set { this.firstId = value; } }
        
        public virtual Int32 RoleId { get { return this.secondId; } set { this.secondId = value; } }

        /// <summary>
        /// Empty because there is no procedure for updating an existing link.
        /// </summary>
        protected override void SaveExisting()
        {
            // This basically has nothing to do
        }

        protected override void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            // This basically has nothing to do
        }
	}
}
