/*
 * Loads every reward attribute type into a list and finds one by id. The constructor registers one
 * filter combination, the all-types procedure with option None, and Load asks the filter for the
 * procedure and its parameters. Load clears the list and messages first, adds one
 * RewardAttributeType per row, and sets Loaded only when at least one row came back. FindById
 * searches whatever the last Load left in the list.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// Every reward attribute type; the attribute collections take each attribute's type from it.
	/// </summary>
	public class RewardAttributeTypes : VaultCollectionBase, iVaultDataCollection
	{
		protected VaultFilter filter;
		/// <summary>
		/// False until a Load returns rows; every Load sets it false first, so an empty or failed
		/// Load leaves it false.
		/// </summary>
		protected bool loaded = false;

		protected virtual string SP_GETALLNAME { get { return "GetAwardAttributeTypeListAll"; } }

		public RewardAttributeTypes() : base()
		{
			this.filter = Factory.CurrentFactory.CreateRewardAttributeTypesFilter();
			// SP_GETALLNAME is virtual, and a subclass's override is the one used here even though
			// it is called from this constructor.
			this.filter.Combinations.Add(SP_GETALLNAME, FilterOptions.None);
		}

		public virtual bool Loaded { get { return loaded; } }

		public virtual int Add(RewardAttributeType attributeType)
		{
			try
			{
				return this.List.Add(attributeType);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", "Adding RewardAttributeType to the collection", true, false);
			}
		}

		/// <summary>
		/// The type with the id, or null.
		/// </summary>
		public virtual RewardAttributeType FindById(int attributeTypeId)
		{
			// Linear scan returning the first match, so before any Load every id gives null.
			foreach (RewardAttributeType attributeType in this.InnerList)
			{
				if (attributeType.AttributeTypeId == attributeTypeId)
				{
					return attributeType;
				}
			}
			return null;
		}

		/// <summary>
		/// Loads every attribute type; message 1010 when there are none.
		/// </summary>
		public virtual void Load()
		{
			string blockName = "";
			SqlDataReader reader = null;
			try
			{
				this.loaded = false;
				this.messageNumber = SUCCESS;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				// Emptied so that a second Load replaces the list instead of appending duplicates.
				this.Clear();

				blockName = "Getting the procedure for the current filter";
				ArrayList parameters = new ArrayList();
				string procedureName = this.filter.GetProcedureParameters(ref parameters);
				// A filter problem becomes message 1000 and Load returns before the database is
				// called; messageParams then refers to the filter's own parameter object.
				if (this.filter.MessageNumber != SUCCESS)
				{
					this.messageNumber = 1000;
					this.messageText = this.filter.MessageText;
					this.messageCode = this.filter.MessageCode;
					this.messageParams = this.filter.MessageParams;
					return;
				}

				blockName = "Getting the data reader for the current filter";
				reader = new SqlAccessor(this.ConnectionStringKey).RunSPReturnDataReader(procedureName, ref parameters);
				blockName = "Filling the reward attribute types";
				while (reader.Read())
				{
					RewardAttributeType attributeType = Factory.CurrentFactory.CreateRewardAttributeType();
					attributeType.SetValues(reader);
					// Rows go in through InnerList, while Add goes through List.
					this.InnerList.Add(attributeType);
				}

				// No rows gives message 1010 and Loaded stays false.
				if (this.List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No reward attribute types were found.";
					this.messageCode = "Business.Commerce.Catalog.RewardAttributeTypes.Load.RewardAttributeTypesNotFound";
				}
				else
				{
					this.loaded = true;
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// The collection has no filter options of its own.
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
		}
	}
}
