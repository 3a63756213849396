using System;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// An attribute a reward comes in (a size, a colour ...), of one attribute type. Selected
	/// marks the attribute a member picked; RewardAssociation holds the link to the reward it was
	/// loaded for.
	/// </summary>
	public class RewardAttribute : VaultObjectBase, iVaultDataObject
	{
		protected int attributeId = 0;
		protected int attributeTypeId = 0;
		protected string name = "";
		protected string code = "";
		protected string description = "";
		protected bool selected = false;
		protected RewardAttributeType attributeType = null;
		protected RewardAttributeAssociation rewardAssociation = null;

		public RewardAttribute() : base()
		{
			this.rewardAssociation = Factory.CurrentFactory.CreateRewardAttributeAssociation();
		}

		public virtual int AttributeId { get { return attributeId; } set { attributeId = value; } }

		public virtual int AttributeTypeId { get { return attributeTypeId; } set { attributeTypeId = value; } }

		public virtual string Name { get { return name; } set { name = value; } }

		public virtual string Code { get { return code; } set { code = value; } }

		public virtual string Description { get { return description; } set { description = value; } }

		/// <summary>
		/// The attribute was picked for the reward a member orders.
		/// </summary>
		public virtual bool Selected { get { return selected; } set { selected = value; } }

		/// <summary>
		/// The attribute's type; null until FillAssociations or a load with child objects sets it.
		/// </summary>
		public virtual RewardAttributeType AttributeType { get { return attributeType; } set { attributeType = value; } }

		public virtual RewardAttributeAssociation RewardAssociation
		{
			get { return rewardAssociation; }
			set { rewardAssociation = value; }
		}

		/// <summary>
		/// Takes the attribute's type from the loaded list of types.
		/// </summary>
		public virtual void FillAssociations(ref RewardAttributeTypes attributeTypes)
		{
			this.attributeType = attributeTypes.FindById(this.attributeTypeId);
		}

		public virtual void SetValues(SqlDataReader reader)
		{
			string blockName = "";
			try
			{
				this.messageNumber = SUCCESS;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				blockName = "Getting the attribute's values from the reader";
				this.attributeId = SqlAccessor.GetIntValue(reader, "AttributeID");
				this.attributeTypeId = SqlAccessor.GetIntValue(reader, "AttributeTypeID");
				this.name = SqlAccessor.GetStringValue(reader, "Name");
				this.code = SqlAccessor.GetStringValue(reader, "Code");
				this.description = SqlAccessor.GetStringValue(reader, "Descr");
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}
	}
}
