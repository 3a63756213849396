using System;
using System.ComponentModel;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Helpers for the enumerations of the business classes.
	/// </summary>
	public static class EnumHelper
	{
		/// <summary>
		/// The text of the value's Description attribute, or the value's name when it has none.
		/// </summary>
		public static string DescriptionFromEnum(Enum value)
		{
			string name = value.ToString();
			System.Reflection.FieldInfo field = value.GetType().GetField(name);
			DescriptionAttribute[] attributes = field == null ? new DescriptionAttribute[0]
				: (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
			return attributes.Length > 0 ? attributes[0].Description : name;
		}

		/// <summary>
		/// The value of the enumeration named by the text (a member name or number), or the default
		/// value when the text is empty or names no member.
		/// </summary>
		public static object OptimisticParse(Type enumType, string value, bool ignoreCase, object defaultValue)
		{
			if (value == null || value.Trim().Length == 0)
			{
				return defaultValue;
			}
			try
			{
				object result = Enum.Parse(enumType, value.Trim(), ignoreCase);
				return Enum.IsDefined(enumType, result) ? result : defaultValue;
			}
			catch (ArgumentException)
			{
				return defaultValue;
			}
		}
	}
}
