/*
 * Links a customer to a setting value as a VaultAssociationBase subclass. It supplies the column,
 * parameter and stored procedure names the base class uses, and exposes CustomerID and
 * SettingValueID over firstId and secondId.
 */
using System;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings
{
	
	

    #region Class: CustomerSettingValueAssociation

    public class CustomerSettingValueAssociation : VaultAssociationBase
  {
		protected override string	FIRSTIDFIELD { get{return "CustomerID";}}
		protected override string	SECONDIDFIELD { get{return "SettingValueID";}}
		protected override string	ASSOCIATIONIDFIELD { get{return "CustomerSettingValueID";}}
		protected override string	FIRSTIDPARAM { get{ return "@CustomerID";}}
		protected override string	SECONDIDPARAM { get{return "@SettingValueID";}}
		protected override string	ASSOCIATIONIDPARAMETER{ get{return "@CustomerSettingValueID";} }
		protected override string	SP_SAVEEXISTINGNAME { get{return "SaveExistingCustomerSettingValueAssociation";}}
		protected override string	SP_SAVENEWNAME { get{return "SaveNewCustomerSettingValueAssociation";}}
		/// <summary>
		/// Reading this name throws NotSupportedException, so any base-class step that asks for the
		/// delete procedure fails instead of running one.
		/// </summary>
		protected override string	SP_DELETENAME { get{ throw new NotSupportedException();}}

		public virtual int CustomerID
		{
			get{return firstId;}
			set{firstId = value;}
		}
	
		public virtual int SettingValueID
		{
			get{return secondId;} 
			set{secondId = value;}
		}

	}

	#endregion Class: CustomerSettingValueAssociation

} // End of namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings
