using System;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Toolkit
{
	/// <summary>
	/// Base of every business collection: the message fields of VaultObjectBase, the connection
	/// string key, and sorting through the sort options a subclass's Compare reads.
	/// </summary>
	public abstract class VaultCollectionBase : CollectionBase, IComparer
	{
		public const int SUCCESS = 0;

		/// <summary>
		/// Message numbers shared by all collections; subclasses add their own.
		/// </summary>
		public class Messages
		{
			public const int Success = 0;
			public const int FilterNotValid = 1000;
			public const int DataNotFound = 1010;
		}

		/// <summary>
		/// Filter options shared by all collections. Subclasses add bit flags from 1 on and
		/// clone Names to add their own names.
		/// </summary>
		public class FilterOptions
		{
			public const int None = 0;

			private static Hashtable names;

			static FilterOptions()
			{
				names = new Hashtable();
				names.Add(None, "None");
			}

			public static Hashtable Names
			{
				get { return names; }
			}

			public static string GetName(int option)
			{
				if (names.ContainsKey(option))
				{
					return (string)names[option];
				}
				return "";
			}
		}

		protected int messageNumber = SUCCESS;
		protected string messageText = "";
		protected string messageCode = "";
		protected Hashtable messageParams = new Hashtable();
		protected string connectionStringKey = SqlAccessor.DEFAULTCONNECTIONSTRINGKEY;

		/// <summary>
		/// The sort options Compare applies, in order.
		/// </summary>
		protected ArrayList sortOptions = new ArrayList();

		public virtual int MessageNumber { get { return this.messageNumber; } }

		public virtual string MessageText { get { return this.messageText; } }

		public virtual string MessageCode { get { return this.messageCode; } }

		public virtual Hashtable MessageParams { get { return this.messageParams; } }

		public virtual string ConnectionStringKey
		{
			get { return this.connectionStringKey; }
			set { this.connectionStringKey = value; }
		}

		public virtual void AddSort(object sortOption)
		{
			this.sortOptions.Add(sortOption);
		}

		public virtual void ClearSort()
		{
			this.sortOptions.Clear();
		}

		/// <summary>
		/// Sorts the items by the current sort options through Compare.
		/// </summary>
		public virtual void Sort()
		{
			this.InnerList.Sort(this);
		}

		/// <summary>
		/// Subclasses compare two of their items by the current sort options.
		/// </summary>
		public virtual int Compare(object x, object y)
		{
			return 0;
		}
	}
}
