using System;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// The collection of Customer objects that the Membership factory creates, with its filter.
	/// </summary>
	public class Customers : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// The filter used to choose the customers, from the factory.
		/// </summary>
		protected VaultFilter filter;

		public Customers()
		{
			filter = Factory.CurrentFactory.CreateCustomersFilter();
		}

		/// <summary>
		/// The filter options of the collection: the base options only.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			private static Hashtable names;

			static FilterOptions()
			{
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
			}

			public new static Hashtable Names
			{
				get { return names; }
			}
		}
	}
}
