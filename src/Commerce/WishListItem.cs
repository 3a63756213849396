using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// A single reward and quantity on a customer's wish list.
	/// </summary>
	public class WishListItem : Vault.Toolkit.VaultObjectBase, Vault.Toolkit.iVaultDataObject 
	{
		protected Catalog.Reward reward;
		protected int wishListItemId = 0;
		protected int customerId = 0;
		protected int quantity = 0;

		/// <summary>
		/// WishListItem constructor.
		/// </summary>
		public WishListItem() : base()
		{
		}

		/// <summary>
		/// Name of stored procedure used to save existing wish list.
		/// </summary>
        protected virtual string SP_SAVEEXISTINGNAME
		{
			get { return "SaveExistingWishListItem";}
		}

		/// <summary>
		/// Name of stored procedure used to save new wish list.
		/// </summary>
        protected virtual string SP_SAVENEWNAME
		{
			get { return "SaveNewWishListItem";}
		}

		/// <summary>
		/// Name of stored procedure used to delete a wish list item.
		/// </summary>
        protected virtual string SP_DELETENAME
		{
			get { return "DeleteWishListItem";}
		}

		/// <summary>
		/// Gets and sets reward associated with this item.
		/// </summary>
        public virtual Catalog.Reward Reward
		{
			get
			{
				return this.reward;
			}
			set
			{
				this.reward = value;
			}
		}
		/// <summary>
		/// Gets wish list item identification number.
		/// </summary>
        public virtual int WishListItemId
		{
			get
			{
				return this.wishListItemId;
			}

        }

		/// <summary>
		/// Gets / sets customer ID of the wish list to which the item belongs.
		/// </summary>
		public virtual int CustomerId
		{
			get{return this.customerId;}
			set{this.customerId = value;}
		}

		/// <summary>
		/// Get / sets the quantity of the wish list item.
		/// </summary>
        public virtual int Quantity
		{
			get{return this.quantity;}
			set{this.quantity = value;}
		}

		/// <summary>
		/// Total points for this wish list item.
		/// </summary>
        public virtual decimal ItemTotal
		{
			// Quantity times reward points. Example: 3 × 100 = 300. A null reward throws here.
			get{return this.quantity * this.reward.Points;}
		}

		/// <summary>
		/// Indicates whether the object has been loaded.
		/// </summary>
        public virtual bool Loaded
		{
			get
			{
				// Loaded depends only on the id being positive. Save uses it to choose update or
				// insert, and SaveNew sets the id, so a later Save updates.
				if(wishListItemId > 0)
					return true;
				else
					return false;
			}
		}

		/// <summary>
		/// Method either called by the Fill method of the WishList object, or 
		/// explicitly by the developer.  This method expects the proper column
		/// names in the data row.
		/// </summary>
		/// <param name="row">DataRowView containing valid column names and data.</param>
        public virtual void SetValues(DataRowView row)
		{
			string sErrLocation = "";
			try
			{
				this.messageCode = "";
				this.messageParams.Clear();

				sErrLocation = "Getting the values from the dataset";			
				this.quantity = SqlAccessor.GetIntValue(row, "Quantity");
				this.customerId = SqlAccessor.GetIntValue(row, "CustomerID");
				this.wishListItemId = SqlAccessor.GetIntValue(row, "WishListItemID");

				sErrLocation = "Populating the reward object for this item.";
                // The reward is built from the same row, so the row must also carry the reward's
                // columns.
                this.reward = Catalog.Factory.CurrentFactory.CreateReward();
				this.reward.SetValues(row);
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
		/// Method either called by the Fill method of the WishList object, or 
		/// explicitly by the developer.  This method expects the proper column
		/// names in the data row.
		/// </summary>
		/// <param name="reader">SqlDataReader containing valid column names and data.</param>
        public virtual void SetValues(SqlDataReader reader)
		{
			string sErrLocation = "";
			try
			{
				this.messageCode = "";
				this.messageParams.Clear();

				sErrLocation = "Getting the values from the dataset";			
				this.quantity = SqlAccessor.GetIntValue(reader, "Quantity");
				this.customerId = SqlAccessor.GetIntValue(reader, "CustomerID");
				this.wishListItemId = SqlAccessor.GetIntValue(reader, "WishListItemID");

				sErrLocation = "Populating the reward object for this item.";
                // The reward is built from the same reader row, so that row must include the
                // reward's columns.
                this.reward = Catalog.Factory.CurrentFactory.CreateReward();
				this.reward.SetValues(reader);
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
		///  Delete the wish list item and clear the property values of the object.
		/// </summary>
        public virtual void Delete()
		{
			SqlAccessor sqlAccessor = null;
			ArrayList txParameters = null;
			DataSet ds = null;
			string sErrLocation = "";
			try
			{
				this.messageCode = "";
				this.messageParams.Clear();

				sErrLocation = "Creating instances of objects";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				txParameters = new ArrayList();
				
				sErrLocation = "Adding parameters";
				txParameters.Add(new SqlAccessor.Parameter(
					"@WishListItemID",
					SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, 
					this.wishListItemId,
					4));

				sErrLocation = "Runing the sp";
				sqlAccessor.RunSP(SP_DELETENAME,ref txParameters);
				// The message is cleared only after the procedure returns. If it throws, the old
				// message stays.
				this.messageNumber = 0;
				this.messageText = "";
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
				txParameters = null;
				sqlAccessor = null;

				if(ds != null)
				{
					ds.Dispose();
					ds = null;
				}
			}
		}

		/// <summary>
		/// Saves existing object if the Loaded property is true, saves a new object
		/// if the Loaded property is false.
		/// </summary>
        public virtual void Save()
		{
			string sErrLocation = "";

			this.messageCode = "";
			this.messageParams.Clear();

			try
			{
				// Save routes by Loaded. Items with id 0 are inserted and items with a positive id
				// are updated.
				if(this.Loaded == true)
				{
					sErrLocation = "Saving an existing wish list item.";
					this.SaveExisting();
				}
				else
				{
					sErrLocation = "Saving a new wish list item.";
					this.SaveNew();
				}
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
		/// Saves existing object if the Loaded property is true, saves a new object
		/// if the Loaded property is false.
		/// </summary>
        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string sErrLocation = "";

			this.messageCode = "";
			this.messageParams.Clear();

			try
			{
				if(this.Loaded == true)
				{
					sErrLocation = "Saving an existing wish list item.";
					this.SaveExisting(ref conn, ref trans);
				}
				else
				{
					sErrLocation = "Saving a new wish list item.";
					this.SaveNew(ref conn, ref trans);
				}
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
		/// Builds the save paramters used for saving new and existing objects.
		/// </summary>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Building save parameters.";
				// These parameter names must match the save procedures. @AwardID carries the
				// reward's RewardId. This assumes the reward is set, which validation checks
				// first.
				parameters.Add(new SqlAccessor.Parameter(
					"@CustomerID",
					SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, 
					this.customerId,
					4));

				parameters.Add(new SqlAccessor.Parameter(
					"@AwardID",
					SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, 
					this.reward.RewardId,
					4));

				parameters.Add(new SqlAccessor.Parameter(
					"@Quantity",
					SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, 
					this.quantity,
					4));

			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}
		
		/// <summary>
		/// Build save existing parameters.
		/// </summary>
        protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Building parameters for update";
				this.BuildSaveParameters(ref parameters);
				// The update uses the shared parameters plus the item id that identifies the row.
				parameters.Add(new SqlAccessor.Parameter(
					"@WishListItemID",
					SqlAccessor.DataTypes.Int,
					SqlAccessor.ParamDirections.Input, 
					this.wishListItemId,
					4));
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Build save new parameters.
		/// </summary>
        protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string sErrLocation = "";

			try
			{
				sErrLocation = "Building parameters for insert";
				this.BuildSaveParameters(ref parameters);
			
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Returns true if the WishListItemId property value is valid.
		/// </summary>
        protected virtual bool IsValidWishListItemId()
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Validating wish list item ID.";
				// Only zero counts as unset here.
				if(this.wishListItemId == 0)
				{
					this.messageText = "Please assign the WishListItemId property.";
					this.messageCode = "Business.Commerce.WishListItem.IsValidWishListItemId.WishListItemIdNotSpecified";
					this.messageNumber = 100;
					return false;
				}
				return true;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Returns true if the CustomerId property value is valid.
		/// </summary>
        protected virtual bool IsValidCustomerId()
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Validating customer ID.";
				if(this.customerId == 0)
				{
					this.messageText = "Please assign the CustomerId property.";
					this.messageCode = "Business.Commerce.WishListItem.IsValidCustomerId.CustomerIdNotSpecified";
					this.messageNumber = 100;
					return false;
				}
				return true;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Returns true if the AwardId property value is valid.
		/// </summary>
        protected virtual bool IsValidAwardId()
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Validating reward ID.";
				if(this.reward == null || this.reward.RewardId == 0)
				{
					this.messageText = "Please select a reward.";
					this.messageCode = "Business.Commerce.WishListItem.IsValidAwardId.RewardNotSpecified";
					this.messageNumber = 100;
					return false;
				}
				return true;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Returns true if the Quantity property value is valid.
		/// </summary>
        protected virtual bool IsValidQuantity()
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Validating quantity.";
				// Only zero is rejected, so a negative quantity passes this check.
				if(this.quantity == 0)
				{
					this.messageText = "Please assign the Quantity property.";
					this.messageCode = "Business.Commerce.WishListItem.IsValidQuantity.QuantityNotSpecified";
					this.messageNumber = 100;
					return false;
				}
				return true;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Returns true if the properties are valid for insert.
		/// </summary>
        protected virtual bool IsValidForSave()
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Validating wish list item properties.";

				// The checks stop at the first failure, so its message is the one kept. The order
				// is customer, reward, then quantity.
				if(	!this.IsValidCustomerId() || 
					!this.IsValidAwardId() || 
					!this.IsValidQuantity())
					return false;

				return true;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Returns true if the properties are valid for update.
		/// </summary>
        protected virtual bool IsValidForSaveExisting()
		{
			string sErrLocation = "";
			try
			{
				sErrLocation = "Checking validity for saving an existing record.";

				// The shared field checks run before the id check, so a field error is reported
				// before a missing id.
				if(	!this.IsValidForSave() ||
					!this.IsValidWishListItemId())
					return false;

				return true;
			}
			catch(Exception e)
			{throw new Vault.Toolkit.VaultException(e,"", sErrLocation, true, false);}
		}

		/// <summary>
		/// Saves the wish list item to the database.
		/// </summary>
        protected virtual void SaveExisting()
		{
			string sErrLocation = "";

			SqlAccessor sqlAccessor = null;
			ArrayList txParameters = null;

			// Clears any earlier validation message so a successful save leaves none behind.
			this.messageNumber = 0;
			this.messageText = "";

			try
			{
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				// Invalid data causes no database call and no exception. The caller must check
				// messageNumber, which is 100 on failure.
				if(this.IsValidForSaveExisting())
				{
					sErrLocation = "Creating instances of objects";
					txParameters = new ArrayList();

					this.BuildSaveExistingParameters(ref txParameters);

					sErrLocation = "Updating WishListItem record.";
					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME,ref txParameters);
					this.messageNumber = 0;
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
				txParameters = null;
				sqlAccessor = null;
			}
		}

		/// <summary>
		/// Saves the wish list item to the database.
		/// </summary>
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string sErrLocation = "";

			SqlAccessor sqlAccessor = null;
			ArrayList txParameters = null;

			this.messageNumber = 0;
			this.messageText = "";

			try
			{
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				if(this.IsValidForSaveExisting())
				{
					sErrLocation = "Creating instances of objects";
					txParameters = new ArrayList();

					this.BuildSaveExistingParameters(ref txParameters);

					sErrLocation = "Updating WishListItem record.";
					sqlAccessor.RunSP(SP_SAVEEXISTINGNAME,ref txParameters, ref conn, ref trans);
					this.messageNumber = 0;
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
				txParameters = null;
				sqlAccessor = null;
			}
		}

		/// <summary>
		/// Saves the wish list item to the database.
		/// </summary>
        protected virtual void SaveNew()
		{
			string sErrLocation = "";

			SqlAccessor sqlAccessor = null;
			ArrayList txParameters = null;

			this.messageNumber = 0;
			this.messageText = "";

			try
			{
				// Invalid data skips the insert without throwing, and the item keeps id 0 and
				// stays not Loaded.
				if(this.IsValidForSave())
				{
					sErrLocation = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
					txParameters = new ArrayList();

					this.BuildSaveNewParameters(ref txParameters);
					
					sErrLocation = "Creating WishListItem record.";
					// The new id comes back through the @WishListItemID parameter. Once it is
					// positive, Loaded is true and the next Save updates.
					this.wishListItemId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@WishListItemID",ref txParameters);
					this.messageNumber = 0;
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
				txParameters = null;
				sqlAccessor = null;
			}
		}

		/// <summary>
		/// Saves the wish list item to the database.
		/// </summary>
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string sErrLocation = "";

			SqlAccessor sqlAccessor = null;
			ArrayList txParameters = null;

			this.messageNumber = 0;
			this.messageText = "";

			try
			{
				if(this.IsValidForSave())
				{
					sErrLocation = "Creating instances of objects";
					sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
					txParameters = new ArrayList();

					this.BuildSaveNewParameters(ref txParameters);
					
					sErrLocation = "Creating WishListItem record.";
					// The returned id becomes this item's id, so later saves go through the update
					// path.
					this.wishListItemId = sqlAccessor.RunSPReturnNumber(SP_SAVENEWNAME, "@WishListItemID",ref txParameters, ref conn, ref trans);
					this.messageNumber = 0;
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
				txParameters = null;
				sqlAccessor = null;
			}
		}
	}
}
