/*
 * Binds a user to a role as a VaultAssociationBase subclass. The overrides supply the column
 * names, parameter names and stored procedure names that the base class works with. UserId and
 * RoleId read and write the base fields firstId and secondId.
 */
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
  #region Class: UserRoleAssociation

  public class UserRoleAssociation : VaultAssociationBase
  {
		protected override string FIRSTIDFIELD { get{return "UserId";}}
		protected override string SECONDIDFIELD { get{return "RoleId";}}
		protected override string ASSOCIATIONIDFIELD { get{return "AssociationID";}}
		protected override string FIRSTIDPARAM { get{return "@UserId";}}
		protected override string SECONDIDPARAM { get{return "@RoleId";}}
		protected override string ASSOCIATIONIDPARAMETER{ get{return "@UserRoleID";} }
		/// <summary>
		/// The procedure name is empty, and both SaveExisting overrides below do nothing, so only
		/// the new-save and delete procedures are named here.
		/// </summary>
		protected override string SP_SAVEEXISTINGNAME { get{ return ""; } }
		protected override string SP_SAVENEWNAME { get{return "SaveNewUserRoleAssociation";}}
		protected override string SP_DELETENAME { get{return "DeleteUserRoleAssociation";}}

		public virtual int UserId 
		{
			get{return firstId;} 
			set{firstId = value;}
		}

		public virtual int RoleId 
		{
			get{return secondId;} 
			set{secondId = value;}
		}

		protected override void SaveExisting(){}
		protected override void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans){}

	}

	#endregion

} // End of namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
