using System;
using System.Collections;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Collection of wish list items belonging to a customer.
	/// </summary>
	public class WishList : Vault.Toolkit.VaultCollectionBase, Vault.Toolkit.iVaultDataCollection
	{
		/// <summary>
		/// Must match the customer parameter name the load stored procedure expects.
		/// </summary>
		private const string CUSTOMERIDPARAM = "@CustomerId";

		protected Vault.Toolkit.VaultFilter filter;
		protected bool loaded;		

		/// <summary>
		/// WishList constructor
		/// </summary>
		public WishList() : base()
		{
			// The filter must exist before the two Build calls below, because both write into it
			// and derived classes can override them.
			this.filter = Factory.CurrentFactory.CreateWishListFilter();
			this.BuildFilterParameters();
			this.BuildFilterCombinations();
		}

		/// <summary>
		/// Specifies property names for the filters to use and what type they are.
		/// </summary>
        protected virtual void BuildFilterParameters()
		{
            // Registers the customer filter as a 4-byte integer input parameter bound to the name
            // above.
            this.filter.Parameters.Add(FilterOptions.CustomerId, CUSTOMERIDPARAM, DataAccess.SqlAccessor.DataTypes.Int, DataAccess.SqlAccessor.ParamDirections.Input, 4);
		}

		/// <summary>
		/// Specifies filter combinations to help determine the appropriate stored procedure to call.
		/// </summary>
        protected virtual void BuildFilterCombinations()
		{
            // Ties the customer filter option to the load procedure, so the filter can choose this
            // procedure when that option is set.
            this.filter.Combinations.Add(SP_GETBYCUSTOMERNAME, FilterOptions.CustomerId);
		}

		/// <summary>
		/// Name of stored procedure for loading by customer filter
		/// </summary>
        protected virtual string SP_GETBYCUSTOMERNAME
		{
			get { return "GetWishListByCustomer";}
		}

		/// <summary>
		/// Returns the VaultFilter object containing the current values for this collection
		/// of IVaultData objects.
		/// </summary>
        public virtual Vault.Toolkit.VaultFilter Filter
		{
			get{ return this.filter; }
		}

		/// <summary>
		/// Gets / sets the customer id filter.
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
        public virtual int CustomerIdFilter
		{
			get
			{
				// A missing filter value reads back as 0, which matches the setter, where 0 means
				// no customer filter.
				object id = this.filter[FilterOptions.CustomerId];
				if (id == null)
					return 0;

				return (int)id;
			}
			set
			{
				// Setting 0 removes the option instead of storing 0, so 0 never becomes a real
				// customer filter value.
				if(value == 0)
					this.filter.Remove(FilterOptions.CustomerId);
				else
					this.filter.Add(FilterOptions.CustomerId, value);
			}
		}

		/// <summary>
		/// Get the total points for the wish list.
		/// </summary>
        public virtual decimal Total
		{
			get
			{
				// An empty list totals 0. Example: quantity 3 at 100 points plus quantity 1 at 250
				// points gives 550.
				decimal total = 0;

				foreach(WishListItem item in base.List)
					total += ((WishListItem)item).ItemTotal;

				return total;
			}
		}

		/// <summary>
		/// Indicates whether wishlist has been loaded.
		/// </summary>
		public virtual bool Loaded
		{
			get { return this.loaded; }
		}

		/// <summary>
		/// Get an item based on its index within the collection.
		/// </summary>
		public new WishListItem this[int index]
		{
			get 
			{
				string sErrLocation = "Getting wish list item, index: " + index.ToString();
				// An index out of range is rethrown as a VaultException that records the index.
				try{return (WishListItem)base.List[index];}
				catch(Exception e)
				{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
			}
		}

		/// <summary>
		/// Add a reward to the wish list and save the new wish list item.
		/// </summary>
		public virtual int Add(int rewardId, int quantity)
		{
			try
			{
				int i = 0;

				//   If the award is already in the wish list, just increment the quantity
				//   and save the change to the existing record.
			foreach(WishListItem item in base.InnerList)
			{
				// Items are matched by reward id, so a reward appears once and a repeat Add raises
				// its quantity. Example: reward 7 at index 2 with quantity 1, then Add(7, 2),
				// gives quantity 3 and returns 2.
				if(item.Reward.RewardId == rewardId)
				{
					item.Quantity += quantity;
					// The existing row is updated in the database at once, not only in memory.
					item.Save();
					return i;
				}

				// Tracks the position of the current item so a match can return its index.
				i++;
			}

			//   Create and populate the new item object.
			WishListItem newItem = Factory.CurrentFactory.CreateWishListItem();
				// The reward is loaded from the catalog so the new item carries its points for
				// ItemTotal.
				Catalog.Reward newReward = Catalog.Factory.CurrentFactory.CreateReward();
				newReward.Load(rewardId);
			newItem.Reward = newReward;
				// The customer id is copied only when the filter holds one. Otherwise it stays 0
				// and save validation rejects the item.
				if (this.Filter.IsSet((int) WishList.FilterOptions.CustomerId))
					newItem.CustomerId = (int) this.Filter[WishList.FilterOptions.CustomerId];              
			newItem.Quantity = quantity;

			//   Save the item. If this was successful, it will have a new WishListItemId. 
			newItem.Save();

			//   Finally, add the item to the wish list collection.
			return base.List.Add(newItem);
			}
			catch(Vault.Toolkit.VaultException ve)
			{
				// An existing VaultException is handled and rethrown as it is, not wrapped again.
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e, "", "Creating the new wishlist item", true, false);}
		}

		/// <summary>
		/// Add a new wish list item.
		/// </summary>
        public virtual int Add(WishListItem item)
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Adding item to wish list";
				// This overload only adds to the collection and never saves. Fill relies on this
				// for rows already in the database.
				return base.List.Add(item);
			}
			catch(Vault.Toolkit.VaultException e)
			{
				e.Handle(e);
				throw e;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Remove an item from the wish list collection and database.
		/// </summary>
        public virtual void RemoveAt(int itemIndex)
		{
			string sErrLocation = "";
			try
			{
			sErrLocation = "Deleting item from wish list";

			// The row is deleted from the database first. If that throws, the item is still in the
			// collection.
			WishListItem wishListItem = (WishListItem) List[itemIndex];

			//   Delete from the database
			wishListItem.Delete();

			//   Remove from the collection
			List.RemoveAt(itemIndex);
		}
			catch(Vault.Toolkit.VaultException e)
			{
				e.Handle(e);
				throw e;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Load all objects matching the current filter parameters.
		/// </summary>
        public virtual void Load()
		{
			SqlAccessor sqlAccessor = null;
			System.Data.SqlClient.SqlDataReader reader = null;
            System.Collections.ArrayList txParameters = null;

			string sErrLocation = "";
			try
			{
				// Reset state and contents before loading so results from an earlier load cannot
				// linger.
				this.loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
                this.messageParams.Clear();

				this.Clear();

				sErrLocation = "Creating object instance";		
				txParameters = new System.Collections.ArrayList();

				string txSPName;

                // The filter chooses the stored procedure from the options that are set and fills
                // in their parameters.
                txSPName = this.filter.GetProcedureParameters(ref txParameters);

				// A filter error stops the load before any database call. Loaded stays false and
				// the message number is 1000.
				if(this.filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = this.filter.MessageText;
                    this.messageCode = this.filter.MessageCode;
                    this.messageParams = this.filter.MessageParams;
					return;
				}

				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				sErrLocation = "Getting the data reader for the current filter.";
				reader = sqlAccessor.RunSPReturnDataReader(txSPName, ref txParameters);

				sErrLocation = "Looping through the DataReader object.";
				this.Fill(reader);

				// Fill may have set a message. If so, the collection is not marked loaded.
				if(this.messageNumber != 0)
				{
					return;
				}

               sErrLocation = "Checking the item count of the collection to determine if the collection is loaded.";

               // An empty result is not an exception. It sets message 1010 and leaves Loaded
               // false.
               if (this.List.Count == 0) 
               {
                  this.messageNumber = 1010;
                  this.messageText = "No wish list items match the current selection.";
                  this.messageCode = "Business.Commerce.WishList.Load.WishListItemNotFound";
               }
               else
               {
                  this.loaded = true;
               }

			}
			catch(Vault.Toolkit.VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
			finally
			{
				// The reader is closed on every path, including the early returns above and thrown
				// exceptions.
				if(reader != null)
				{
					reader.Close();
				}

				reader = null;
			}
		}

		/// <summary>
		/// This function fills the inner collection with VaultObject based objects.
		/// </summary>
		/// <param name="reader">System.Data.SqlClient.SqlDataReader object to utilize and retrieve data from.</param>
        protected virtual void Fill(System.Data.SqlClient.SqlDataReader reader)
		{
			string sErrLocation = "";

			WishListItem obj = null;
			try
			{
				// Each row becomes one item. Add(item) only collects it and does not save.
				while(reader.Read())
				{
					sErrLocation = "Creating WishListItem.";
					obj = Factory.CurrentFactory.CreateWishListItem();

					sErrLocation = "Setting values for new WishListItem.";
					obj.SetValues(reader);

					sErrLocation = "Adding WishListItem to collection.";
					this.Add(obj);
				}
			}
			catch(Vault.Toolkit.VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
			finally
			{
				obj = null;
			}
		}

		/// <summary>
		/// This method attempts to load the inner collection with data based on the
		/// passed in customer identification code.
		/// </summary>
		/// <param name="customerId">Identification code for the customer.</param>
		[Obsolete("Instead set the Filter and then Load().", false)]
        protected virtual void LoadByCustomer(int customerId)
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Obsolete method called, delegating the call to Load()";
				// Clears any other filter values so only the given customer drives the load.
				this.filter.Clear();
				this.filter.Add(FilterOptions.CustomerId, customerId);

				this.Load();
			}
			catch(Vault.Toolkit.VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Deletes all the records in the inner collection.
		/// </summary>
        public virtual void Delete()
		{
			string sErrLocation = "";
			
			// clear any error condition
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();

			try
			{
				// Items are deleted one at a time. If one delete throws, those already deleted
				// stay in the collection, because Clear is never reached.
				foreach(WishListItem item in this.InnerList)
				{
					item.Delete();
				}

				this.Clear();
			}
			catch(Vault.Toolkit.VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, true);}
		}

		/// <summary>
		/// Compare two wish list items according to the current sort options.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string sErrLocation = "";

			int result = 0;
			try
			{
				sErrLocation = "Looping through sort options";
			
				// Sort options are applied in order, and the first nonzero result decides. If
				// every option ties, the result is 0.
				foreach(WishList.SortOptions sortOption in this.sortOptions )
				{
					switch(sortOption)
					{
					case SortOptions.WishListItemIDAsc:
						result = ((WishListItem)x).WishListItemId.CompareTo(
							((WishListItem)y).WishListItemId);
						break;
					case SortOptions.WishListItemIDDesc:
						// Descending order swaps the operands instead of negating the result.
						result = ((WishListItem)y).WishListItemId.CompareTo(
							((WishListItem)x).WishListItemId);
						break;
					}

                    if (result != 0) break;
				}

				return result;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}


        public class FilterOptions : Vault.Toolkit.VaultCollectionBase.FilterOptions
        {
            public new const int CustomerId = 1;

            private static Hashtable names;

            /// <summary>
            /// The parent's names are cloned so adding this class's names leaves the base table
            /// unchanged.
            /// </summary>
            static FilterOptions()
            {
                // get parent names
                names = (Hashtable)Vault.Toolkit.VaultCollectionBase.FilterOptions.Names.Clone();

                // add our names
                names.Add(FilterOptions.CustomerId, "CustomerId");
            }


            /// <summary>
            /// Return names of filter options as a Hashtable.
            /// (Int Values, names)
            /// </summary>
            new public static Hashtable Names
            {
                get { return WishList.FilterOptions.names; }
            }


            /// <summary>
            /// Return name of filter options.
            /// </summary>
            new public static string GetName(int option)
            {
                // An unknown option gives an empty name instead of throwing.
                if (WishList.FilterOptions.names.ContainsKey(option))
                    return (string)WishList.FilterOptions.names[option];
                else
                    return "";
            }

        }
        public enum SortOptions
        {
            WishListItemIDAsc = 1,
            WishListItemIDDesc = 2,
        }

    }
}
