using System;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// A custom attribute a member fills in (type CUSTOMIZATION). How it is shown comes from its
	/// properties: DisplaySeq, ActiveFl, OnlineDisplayable, RequiredFl and DefaultValue.
	/// </summary>
	public class RewardCustomAttributeDisplay : RewardCustomAttribute
	{
		public RewardCustomAttributeDisplay(RewardCustomAttribute attribute) : base(attribute)
		{
		}

		/// <summary>
		/// Place among the reward's displayed custom attributes.
		/// </summary>
		public virtual int DisplaySeq
		{
			get { return Convert.ToInt32(this.GetPropertyValue("DisplaySeq") ?? "0"); }
		}

		/// <summary>
		/// The attribute is in use; true unless its ActiveFl property says otherwise.
		/// </summary>
		public virtual bool ActiveFl
		{
			get { return Flag("ActiveFl", true); }
		}

		/// <summary>
		/// The attribute is shown to members on line; true unless its property says otherwise.
		/// </summary>
		public virtual bool OnlineDisplayable
		{
			get { return Flag("OnlineDisplayable", true); }
		}

		/// <summary>
		/// An order of the reward must carry a value for the attribute.
		/// </summary>
		public virtual bool RequiredFl
		{
			get { return Flag("RequiredFl", false); }
		}

		/// <summary>
		/// The value used when a member gives none.
		/// </summary>
		public virtual string DefaultValue
		{
			get { return this.GetPropertyValue("DefaultValue") ?? ""; }
		}

		private bool Flag(string propertyName, bool defaultValue)
		{
			string value = this.GetPropertyValue(propertyName);
			if (value == null || value.Trim().Length == 0)
			{
				return defaultValue;
			}
			value = value.Trim().ToUpper();
			return value == "TRUE" || value == "1" || value == "Y";
		}
	}
}
