/*
 * Describes a link between a role and a process. It gives the base association type its column
 * names, parameter names and stored procedure names, and maps RoleId and ProcessId onto the base's
 * first and second ids. Only save-new and delete procedures are named, and both SaveExisting
 * overloads do nothing, so an existing association is never updated in place.
 */
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
	public class RoleProcessAssociation : VaultAssociationBase
	{
		//Implementation of base abstract properties.
		protected override string FIRSTIDFIELD
		{
			get
			{
				return "RoleId";
			}
		}
		
		protected override string SECONDIDFIELD
		{
			get
			{
				return "ProcessId";
			}
		}
		
		protected override string ASSOCIATIONIDFIELD
		{
			get
			{
				return "AssociationID";
			}
		}

		protected override string FIRSTIDPARAM
		{
			get
			{
				return "@RoleId";
			}
		}
		
		protected override string SECONDIDPARAM
		{
			get
			{
				return "@ProcessId";
			}
		}

		protected override string ASSOCIATIONIDPARAMETER
		{
			get
			{
				return "@AssociationID";
			}
		}
		
		protected override string SP_SAVEEXISTINGNAME
		{
			get
			{
				return "";
			}
		}
		
		protected override string SP_SAVENEWNAME
		{
			get
			{
				return "SaveNewRoleProcessAssociation";
			}
		}

		protected override string SP_DELETENAME
		{
			get
			{
				return "DeleteRoleProcessAssociation";
			}
		}

		//Constructors
		public RoleProcessAssociation()
		{
		}
		
		/// <summary>
		/// Reads and writes the base firstId field, so setting RoleId is the same as setting the
		/// first id the base works with.
		/// </summary>
		public virtual int RoleId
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
		/// Backed by the base secondId field, the partner of RoleId in the association.
		/// </summary>
		public virtual int ProcessId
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

		protected override void SaveExisting()
		{
			//do nothing, there is no update sp.
		}

		/// <summary>
		/// The transactional overload also does nothing, so a save of an existing association
		/// inside a caller's transaction changes no rows.
		/// </summary>
		protected override void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			//do nothing, there is no update sp.
		}
	}
}
