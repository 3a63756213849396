using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Child class to access the OrderStatus table.
	/// </summary>
	public class OrderStatuses : VaultCollectionBase, iVaultDataCollection
	{
		#region SortOptions
		/// <summary>
		/// Contains an enumeration of the sortable property names.
		/// </summary>
		public enum SortOptions : int
		{ 
			/// <summary>
			/// Values start at 1. The order of entries in sortOptions, not these values, sets
			/// precedence.
			/// </summary>
			CodeAsc = 1,
			CodeDesc = 2,
			DescriptionAsc = 3,
			DescriptionDesc = 4,
			NameAsc = 5,
			NameDesc = 6,
		}
		#endregion

		/// <summary>
		/// Class constructor.
		/// </summary>
		public OrderStatuses()
		{}

		#region load/fill...
		/// <summary>
		/// Identifies the stored procedure used to load the collection.
		/// </summary>
		protected virtual string SP_LOADALLNAME
		{
			get{return "GetOrderStatusListAll";}
		}

		/// <summary>
		/// Loads all records.
		/// </summary>
		public virtual void Load()
		{
			string mark = "";

			try
			{
				// Only the code and params are reset here; LoadAll resets the rest.
				this.messageCode = "";
				this.messageParams.Clear();

				this.LoadAll();
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}

		/// <summary>
		/// Saves all objects in the collection.
		/// Note that this method is included only for completion, as this class serves a lookup class only.
		/// Saving is not supported.
		/// </summary>
		/// <exception cref="System.NotSupportedException">An exception is always thrown.</exception>
		public virtual void Save()
		{
			// Always throws; this collection is only loaded.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// Loads all records into the collection.
		/// </summary>
		protected virtual void LoadAll()
		{
			string mark = "";
			SqlDataReader reader = null;
			SqlAccessor accessor = null;
			ArrayList parameters = null;
			OrderStatus item = null;

			try
			{
				// The collection is emptied first so repeated loads do not accumulate items.
				this.Clear();

				// Clear any prior error state...
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				mark = "Getting OrderStatuses";
				accessor = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				mark = "Retrieving all OrderStatuses.";
				reader = accessor.RunSPReturnDataReader(this.SP_LOADALLNAME, ref parameters);
				while(reader.Read())
				{
					// Items are created through the factory so any OrderStatus subclass it returns
					// is used.
					item = Factory.CurrentFactory.CreateOrderStatus();
					item.SetValues(reader);
					this.InnerList.Add(item);
				}

				// An empty result is reported as message 1010, not an exception.
				if(this.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No order status records could be found.";
					this.messageCode = "Business.Commerce.OrderStatuses.LoadAll.OrderStatusNotFound";
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
			finally
			{
				accessor = null;
				parameters = null;
				if(reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		#endregion

		#region sorting...
		/// <summary>
		/// Compares two objects.
		/// </summary>
		/// <param name="x">Object to compare.</param>
		/// <param name="y">Object to compare.</param>
		/// <returns>A number indicating the ordinal relationship of the two objects.</returns>
		public override int Compare(object x, object y)
		{
			string mark = "";
			int returnValue = 0;
			try
			{
				mark = "Looping through sort options";
				// Options apply in order, and later ones only break ties. With NameAsc then
				// CodeDesc, equal names are ordered by Code descending.
				foreach (OrderStatuses.SortOptions so in this.sortOptions)
				{
					switch(so)
					{
						case SortOptions.CodeAsc: 
							returnValue = ((OrderStatus)x).Code.CompareTo(((OrderStatus)y).Code);
							break;
						case SortOptions.CodeDesc: 
							returnValue = ((OrderStatus)y).Code.CompareTo(((OrderStatus)x).Code);
							break;
						case SortOptions.DescriptionAsc: 
							returnValue = ((OrderStatus)x).Description.CompareTo(((OrderStatus)y).Description);
							break;
						case SortOptions.DescriptionDesc: 
							returnValue = ((OrderStatus)y).Description.CompareTo(((OrderStatus)x).Description);
							break;
						case SortOptions.NameAsc: 
							returnValue = ((OrderStatus)x).Name.CompareTo(((OrderStatus)y).Name);
							break;
						case SortOptions.NameDesc: 
							returnValue = ((OrderStatus)y).Name.CompareTo(((OrderStatus)x).Name);
							break;
					}

					if(returnValue != 0)
						break;
				}

				return returnValue;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", mark);
			}
		}
		#endregion
	}
}
