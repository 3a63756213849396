using System;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Creates and manages objects of type ShoppingCartItemCustomization.
	/// </summary>
	public class ShoppingCartItemCustomizations : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// Set true only after a Load that ends with message number 0.
		/// </summary>
		protected bool loaded;

		protected Obvifen.PRIVAVEX.Vault.Toolkit.VaultFilter filter;

		public virtual Obvifen.PRIVAVEX.Vault.Toolkit.VaultFilter Filter
		{
			get { return filter; }
		}

		public virtual Int32 ShoppingCartItemIdFilter
		{
			get
			{
				// A null filter entry reads as 0.
				int? iVal = (int?) this.filter[FilterOptions.ShoppingCartItemId];
				return iVal == null ? 0 : (int)iVal;
			}
			set
			{
				// 0 means no item filter, so setting 0 removes the entry instead of storing 0.
				if(value == 0)
					this.filter.Remove((int)FilterOptions.ShoppingCartItemId);
				else
					this.filter.Add((int)FilterOptions.ShoppingCartItemId, value);
			}
		}

		public virtual bool Loaded
		{
			get { return loaded; }
		}


		/// <summary>
		/// Class constructor
		/// </summary>
		public ShoppingCartItemCustomizations()
		{
			// The filter must exist before its parameters and combinations are registered.
			this.filter = Factory.CurrentFactory.CreateShoppingCartItemCustomAttributesFilter();
			this.BuildFilterParameters();
			this.BuildFilterCombinations();
		}

		private const string SHOPPINGCARTITEMCUSTOMATTRIBUTEIDPARAM = "@ShoppingCartItemCustomizationID";
		private const string SHOPPINGCARTITEMIDPARAM = "@ShoppingCartItemId";
		protected virtual string SP_GETBYSHOPPINGCARTITEMID
		{
			get { return "Loyaltyhq.GetShoppingCartItemCustomizationsByShoppingCartItemID"; }
		}

		protected virtual void BuildFilterParameters()
		{
			this.filter.Parameters.Add(FilterOptions.ShoppingCartItemId, SHOPPINGCARTITEMIDPARAM, SqlAccessor.DataTypes.INT, SqlAccessor.ParamDirections.INPUT, 4);
		}

		/// <summary>
		/// Defines the different FilterOptions combinations, and assigns a key to
		/// each combination. This provides a hashtable lookup to get the procedure
		/// to use for the data load based on the filter.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			// Maps the item-ID option to the load-by-item procedure, so Load uses that procedure
			// whenever this option is set.
			this.filter.Combinations.Add(SP_GETBYSHOPPINGCARTITEMID, FilterOptions.ShoppingCartItemId);
		}

		/// <summary>
		/// This method uses the reader to create ShoppingCartItemCustomization objects. It was
		/// created for base classes to utilize when performing custom loads of the
		/// collection. After the objects have been create they are added to the collection.
		/// </summary>
		/// <param name="reader">SqlDataReader used to create objects with cursors.</param>
		protected virtual void Fill(SqlDataReader reader)
		{
			string section = "";

			ShoppingCartItemCustomization backupType = null;

			try
			{
				// On the first row whose SetValues leaves a nonzero message, the message is copied
				// with number 1000 and filling stops. Rows already added stay in the collection.
				while(reader.Read())
				{
					section = "Creating Reward.";
					backupType = Factory.CurrentFactory.CreateShoppingCartItemCustomization();
					
					section = "Setting values for new Reward.";
					backupType.SetValues(reader);

					if(backupType.MessageNumber != 0)
					{
						this.messageNumber = 1000;
						this.messageText = backupType.MessageText;
						this.messageCode = backupType.MessageCode;
						this.messageParams = backupType.MessageParams;
						return;
					}
					
					section = "Adding Reward to collection.";
					this.Add(backupType);
				}
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				backupType = null;
			}
		}

		/// <summary>
		/// This method is used to get a collection of ShoppingCartItemCustomization
		/// objects based on the current filter.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor sqlAccessor = null;
			SqlDataReader reader = null;
			System.Collections.ArrayList parameters = null;
			string section = "";

			try
			{
				// The collection is emptied so a reload does not append to earlier results.
				this.loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				this.Clear();

				section = "Creating object instance";
				parameters = new System.Collections.ArrayList();

				string spName = filter.GetProcedureParameters(ref parameters);
				// A filter error ends the load with message 1000, and Loaded stays false.
				if(filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = filter.MessageText;
					this.messageCode = filter.MessageCode;
					this.messageParams = filter.MessageParams;
					return;
				}
				
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
					
				section = "Getting the data reader for the current filter.";
				reader = sqlAccessor.RunSPReturnDataReader(spName, ref parameters);
				
				section = "Fill the collection from the reader.";
				this.Fill(reader);
				
				if(this.messageNumber != 0)
				{
					return;
				}

				this.loaded = true;
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				if(reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}

		/// <summary>
		/// This method adds ShoppingCartItemCustomization objects to the
		/// collection.
		/// </summary>
		/// <returns>The index of the record being added.</returns>
		public virtual int Add(ShoppingCartItemCustomization type)
		{
			string section = "";

			try
			{
				section = "Adding ShoppingCartItemCustomization object to collection" ;
				return this.List.Add(type);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", section, true, false);
			}
		}

		/// <summary>
		/// Replaces stored options per cart item. It gathers the distinct item IDs, deletes every
		/// stored option for them, then inserts every option in this list as a new row.
		/// </summary>
		public virtual void Persist()
		{
			SqlAccessor sqlAccessor = null;
			SqlConnection conn = null;
			SqlTransaction trans = null;
			bool success = true;
			string section = "Persisting Shopping Cart Item Customizations";

			// Distinct IDs mean each item's stored options are loaded and deleted only once,
			// however many options it has here.
			System.Collections.Generic.List<int> cartIds = new System.Collections.Generic.List<int>() ;
			foreach(ShoppingCartItemCustomization itemCustomAttribute in this.InnerList)
				if (!cartIds.Contains(itemCustomAttribute.ShoppingCartItemID))
					cartIds.Add(itemCustomAttribute.ShoppingCartItemID);

			try
			{
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
				foreach(int cartId in cartIds)
				{
					ShoppingCartItemCustomizations itemCustomAttributes = Factory.CurrentFactory.CreateShoppingCartItemCustomizations();
					// LoadByShoppingCartItem has the value 1, the same as ShoppingCartItemId, so
					// it sets the same filter entry.
					itemCustomAttributes.Filter.Add(FilterOptions.LoadByShoppingCartItem,
						cartId);
					itemCustomAttributes.Load();
					if (itemCustomAttributes.messageNumber != 0)
					{
						throw new Exception(itemCustomAttributes.messageText);
					}
					foreach(ShoppingCartItemCustomization itemCustomization in itemCustomAttributes)
					{
						// The deletes run in the same transaction as the inserts below, so a failed
						// insert also undoes them.
						itemCustomization.Remove(ref conn, ref trans);
					}
				}
				foreach(ShoppingCartItemCustomization itemCustomization in this.InnerList)
				{
					//Set ShoppingCartItemCustomizationID = 0, which forces new record on Save.
					itemCustomization.ShoppingCartItemCustomizationID = 0;
					itemCustomization.Save(ref conn, ref trans);
				}
			}
			catch(VaultException vex)
			{
				// A false success is passed to FinalizeTransaction so it gets the failure.
				success = false;
				vex.Handle(vex, "");
				throw vex;
			}
			catch(Exception ex)
			{
				success = false;
				throw new VaultException(ex, "", section, true, false);
			}
			finally
			{
				// Both start null, so each is finalized only if it was set.
				if(trans != null)
				{
					sqlAccessor.FinalizeTransaction(ref trans,success);
				}
				if(conn != null)
				{
					sqlAccessor.FinalizeConnection(ref conn);
				}
				trans = null;
				conn = null;
				sqlAccessor = null;
			}
		}
		
		/// <summary>
		/// Deletes each stored record, then empties the list. If a delete throws, the list keeps
		/// all its items.
		/// </summary>
		public virtual void RemoveAll()
		{
			foreach(ShoppingCartItemCustomization shoppingCartItemCustomization in this.InnerList)
			{
				shoppingCartItemCustomization.Remove();
			}
			this.InnerList.Clear();
		}

		/// <summary>
		/// This class is used to specify filter options. Because enums may
		/// not be exposed, these const values are used in their place.
		/// 
		/// IMPORTANT
		/// When adding to this class be sure to add the same const value 
		/// and string name to the base and to the Names class variable which 
		/// will be used to identify the filter options 
		/// 
		/// </summary>
		
		public class FilterOptions : Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions
		{
			private static System.Collections.Hashtable names;

			public const Int32 ShoppingCartItemId = 1;
			/// <summary>
			/// Same value as ShoppingCartItemId, so both names refer to one filter entry.
			/// </summary>
			public const Int32 LoadByShoppingCartItem = 1;

			static FilterOptions()
			{
				// Cloning keeps this class's addition out of the base table. Hashtable.Add throws
				// if key 1 is already in the base names.
				names = (System.Collections.Hashtable) Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(1, "ShoppingCartItemId");
			}

			public new static System.Collections.Hashtable Names
			{
				get { return names; }
			}

			/// <summary>
			/// An unknown option returns "" instead of throwing.
			/// </summary>
			public static string GetName(Int32 option)
			{
				if (names.ContainsKey(option))
					return (string) names[option];

				return "";
			}
		}
	}
}
