using System;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// A custom attribute of a reward: a value a member gives when ordering (an engraving, an
	/// amount ...). Its properties (name and value pairs) say how it is shown and used.
	/// </summary>
	public class RewardCustomAttribute : RewardAttribute
	{
		protected string customAttributeTypeCode = "";
		protected RewardCustomAttributeProperties properties = null;

		public RewardCustomAttribute() : base()
		{
		}

		/// <summary>
		/// A copy of another custom attribute, for the subclasses that take its place.
		/// </summary>
		protected RewardCustomAttribute(RewardCustomAttribute attribute) : this()
		{
			this.attributeId = attribute.attributeId;
			this.attributeTypeId = attribute.attributeTypeId;
			this.name = attribute.name;
			this.code = attribute.code;
			this.description = attribute.description;
			this.selected = attribute.selected;
			this.attributeType = attribute.attributeType;
			this.rewardAssociation = attribute.rewardAssociation;
			this.customAttributeTypeCode = attribute.customAttributeTypeCode;
			this.properties = attribute.properties;
		}

		public virtual int RewardCustomAttributeId { get { return attributeId; } set { attributeId = value; } }

		public virtual int CustomAttributeTypeId { get { return attributeTypeId; } set { attributeTypeId = value; } }

		public virtual string CustomAttributeTypeCode { get { return customAttributeTypeCode; } set { customAttributeTypeCode = value; } }

		/// <summary>
		/// The attribute's properties; null until loaded with child objects.
		/// </summary>
		public virtual RewardCustomAttributeProperties Properties { get { return properties; } set { properties = value; } }

		public override void SetValues(SqlDataReader reader)
		{
			string blockName = "";
			try
			{
				this.messageNumber = SUCCESS;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				blockName = "Getting the custom attribute's values from the reader";
				this.attributeId = SqlAccessor.GetIntValue(reader, "CustomAttributeID");
				this.attributeTypeId = SqlAccessor.GetIntValue(reader, "CustomAttributeTypeID");
				this.customAttributeTypeCode = SqlAccessor.GetStringValue(reader, "CustomAttributeTypeCode");
				this.name = SqlAccessor.GetStringValue(reader, "Name");
				this.code = SqlAccessor.GetStringValue(reader, "Code");
				this.description = SqlAccessor.GetStringValue(reader, "Description");
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// The value of the named property (matched without regard to case), or null.
		/// </summary>
		protected virtual string GetPropertyValue(string propertyName)
		{
			if (this.properties != null)
			{
				foreach (RewardCustomAttributeProperty property in this.properties)
				{
					if (string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase))
					{
						return property.Value;
					}
				}
			}
			return null;
		}
	}
}
