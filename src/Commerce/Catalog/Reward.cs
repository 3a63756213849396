/*
 * Holds one catalogue reward, read from and written to its Award row through stored procedures,
 * and reaches the reward's fees, attributes, custom attributes, inventories and categories lazily.
 * Load or Load(int) runs the get-by-id procedure and passes the row to SetValues, which also
 * accepts a DataRowView; SetValues drops every cached child so the next read reloads them for the
 * new id. Save inserts when RewardId is not positive and updates otherwise, and keeps the role
 * association's RewardId in step. Outcomes go to the message fields, and unexpected exceptions are
 * wrapped in VaultException naming the step that was running.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Core.Business.Accounting;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// A reward of the catalogue (an Award row): its points, type, fulfilment and shipping codes,
	/// the dates it is offered between and the channels it is shown and redeemed on. Its fees,
	/// attributes, custom attributes, inventory and categories are loaded on first use.
	/// </summary>
	public class Reward : VaultObjectBase, iVaultDataObject
	{
		/// <summary>
		/// The procedure names are virtual so a subclass can point Load and Save at other
		/// procedures without changing their code.
		/// </summary>
		protected virtual string SP_GETBYIDNAME { get { return "GetAward"; } }
		protected virtual string SP_SAVENEWNAME { get { return "SaveNewAward"; } }
		protected virtual string SP_SAVEEXISTINGNAME { get { return "SaveExistingAward"; } }

		/// <summary>
		/// 0 means not yet loaded or saved; Loaded and Save both decide between insert and update
		/// by whether this is above 0.
		/// </summary>
		protected int rewardId = 0;
		protected string name = "";
		protected string description = "";
		protected decimal points = 0;
		protected int rewardTypeId = 0;
		protected string awardTypeCode = "";
		protected string fulfillmentChannelCode = "";
		protected string shippingMethodCode = "";
		protected string rushShippingMethodCode = "";
		protected string rushShippingMethodName = "";
		protected bool rushShipFlag = false;
		protected decimal rushShipFee = 0;
		protected string sampleProductCode = "";
		/// <summary>
		/// MinValue stands for a missing date in both directions: SetValues reads a NULL date as
		/// MinValue and BuildSaveParameters sends MinValue as NULL.
		/// </summary>
		protected DateTime startDate = DateTime.MinValue;
		protected DateTime endDate = DateTime.MinValue;
		protected bool customerWebDisplayFlag = false;
		protected bool customerWebRedeemFlag = false;
		protected bool serviceCenterDisplayFlag = false;
		protected bool serviceCenterRedeemFlag = false;
		protected bool ivrDisplayFlag = false;
		protected bool ivrRedeemFlag = false;
		protected int tierId = 0;
		protected bool isTravelAward = false;
		protected bool isCertificate = false;

		/// <summary>
		/// The child collections start null and are filled on the first read of their property, for
		/// whatever rewardId holds at that moment; SetValues sets them back to null so they follow
		/// a newly loaded reward.
		/// </summary>
		protected Fees fees = null;
		protected RewardAttributes attributes = null;
		protected RewardCustomAttributes customAttributes = null;
		protected RewardInventories inventory = null;
		protected RewardCategories categories = null;
		protected RewardRoleAssociation roleAssociation = null;

		public Reward() : base()
		{
			// Created up front rather than lazily, so RoleAssociation is never null and SetValues
			// and Save can copy the id into it without a check.
			this.roleAssociation = Obvifen.PRIVAVEX.Vault.Core.Business.Factory.CurrentFactory.CreateRewardRoleAssociation();
		}

		#region Properties

		public virtual int RewardId { get { return rewardId; } set { rewardId = value; } }
		public virtual string Name { get { return name; } set { name = value; } }
		public virtual string Description { get { return description; } set { description = value; } }

		/// <summary>
		/// Points one unit of the reward costs; a point-conversion custom attribute may set it for
		/// the amount a member asks for.
		/// </summary>
		public virtual decimal Points { get { return points; } set { points = value; } }
		public virtual int RewardTypeId { get { return rewardTypeId; } set { rewardTypeId = value; } }

		/// <summary>
		/// Code of the reward's type, read with the reward (not saved with it).
		/// </summary>
		public virtual string AwardTypeCode { get { return awardTypeCode; } }
		public virtual string FulfillmentChannelCode { get { return fulfillmentChannelCode; } set { fulfillmentChannelCode = value; } }
		public virtual string ShippingMethodCode { get { return shippingMethodCode; } set { shippingMethodCode = value; } }
		public virtual string RushShippingMethodCode { get { return rushShippingMethodCode; } set { rushShippingMethodCode = value; } }
		public virtual string RushShippingMethodName { get { return rushShippingMethodName; } set { rushShippingMethodName = value; } }
		public virtual bool RushShipFlag { get { return rushShipFlag; } set { rushShipFlag = value; } }
		public virtual decimal RushShipFee { get { return rushShipFee; } set { rushShipFee = value; } }
		public virtual string SampleProductCode { get { return sampleProductCode; } set { sampleProductCode = value; } }

		/// <summary>
		/// First moment the reward is offered; MinValue when it has no start.
		/// </summary>
		public virtual DateTime StartDate { get { return startDate; } set { startDate = value; } }

		/// <summary>
		/// Last moment the reward is offered; MinValue when it has no end.
		/// </summary>
		public virtual DateTime EndDate { get { return endDate; } set { endDate = value; } }
		public virtual bool CustomerWebDisplayFlag { get { return customerWebDisplayFlag; } set { customerWebDisplayFlag = value; } }
		public virtual bool CustomerWebRedeemFlag { get { return customerWebRedeemFlag; } set { customerWebRedeemFlag = value; } }
		public virtual bool ServiceCenterDisplayFlag { get { return serviceCenterDisplayFlag; } set { serviceCenterDisplayFlag = value; } }
		public virtual bool ServiceCenterRedeemFlag { get { return serviceCenterRedeemFlag; } set { serviceCenterRedeemFlag = value; } }
		public virtual bool IVRDisplayFlag { get { return ivrDisplayFlag; } set { ivrDisplayFlag = value; } }
		public virtual bool IVRRedeemFlag { get { return ivrRedeemFlag; } set { ivrRedeemFlag = value; } }

		/// <summary>
		/// Gift-code tier the reward belongs to; 0 when it has none.
		/// </summary>
		public virtual int TierID { get { return tierId; } set { tierId = value; } }
		public virtual bool IsTravelAward { get { return isTravelAward; } set { isTravelAward = value; } }
		public virtual bool IsCertificate { get { return isCertificate; } set { isCertificate = value; } }

		/// <summary>
		/// Looks only at the id, so a reward built by hand with a positive RewardId counts as
		/// loaded and Save will run the update procedure for it.
		/// </summary>
		public virtual bool Loaded { get { return rewardId > 0; } }

		/// <summary>
		/// The fees charged with the reward.
		/// </summary>
		public virtual Fees Fees
		{
			get
			{
				if (fees == null)
				{
					// Read before any Load, this loads the fees for reward id 0, and that result
					// stays cached until SetValues runs.
					fees = Accounting.Factory.CurrentFactory.CreateFees();
					fees.Filter.Add(Fees.FilterOptions.RewardId, rewardId);
					fees.Load();
				}
				return fees;
			}
		}

		/// <summary>
		/// The reward's attributes, with their types.
		/// </summary>
		public virtual RewardAttributes Attributes
		{
			get
			{
				if (attributes == null)
				{
					attributes = Factory.CurrentFactory.CreateRewardAttributes();
					attributes.RewardIdFilter = rewardId;
					attributes.Load(true);
				}
				return attributes;
			}
		}

		/// <summary>
		/// The reward's custom attributes, with their types and properties.
		/// </summary>
		public virtual RewardCustomAttributes CustomAttributes
		{
			get
			{
				if (customAttributes == null)
				{
					customAttributes = Factory.CurrentFactory.CreateRewardCustomAttributes();
					customAttributes.RewardIdFilter = rewardId;
					customAttributes.Load(true);
				}
				return customAttributes;
			}
		}

		/// <summary>
		/// The reward's inventories.
		/// </summary>
		public virtual RewardInventories Inventory
		{
			get
			{
				if (inventory == null)
				{
					inventory = Factory.CurrentFactory.CreateRewardInventories();
					// Unlike the other children, the inventory collection takes the reward id as a
					// Load argument rather than through a filter property.
					inventory.Load(rewardId);
				}
				return inventory;
			}
		}

		/// <summary>
		/// The categories the reward is in; Rewards.LoadCategories sets them for a whole list.
		/// </summary>
		public virtual RewardCategories Categories
		{
			get
			{
				if (categories == null)
				{
					categories = Factory.CurrentFactory.CreateRewardCategories();
					categories.RewardIdFilter = rewardId;
					categories.Load();
				}
				return categories;
			}
			set { categories = value; }
		}

		/// <summary>
		/// The reward's link to a role, as Role.SaveRewards keeps it.
		/// </summary>
		public virtual RewardRoleAssociation RoleAssociation
		{
			get { return roleAssociation; }
		}

		/// <summary>
		/// Whether the reward can be redeemed now: it is inside its dates and one of its
		/// inventories is not discontinued. When it cannot, the message fields tell why.
		/// </summary>
		public virtual bool IsAvailable
		{
			get
			{
				// Updated before each step so that a wrapped exception names the step that failed.
				string blockName = "";
				try
				{
					this.ClearMessages();
					blockName = "Checking the reward's dates";
					DateTime now = DateTime.Now;
					// With endDate at MinValue only the start is checked, and a startDate of
					// MinValue never blocks because no moment is earlier, so a reward with neither
					// date always passes this test.
					if (now < startDate || (endDate != DateTime.MinValue && now > endDate))
					{
						this.SetMessage(100, "This reward is not offered at this time.", "IsAvailable.RewardNotOffered");
						return false;
					}
					blockName = "Checking the reward's inventory";
					// Reading Inventory may trigger its load; the first inventory not DISCONTINUED
					// makes the reward available, so an empty inventory list falls through to the
					// discontinued message.
					foreach (RewardInventory item in this.Inventory)
					{
						if (item.OnHandStatusCode != RewardOnHandStatus.DISCONTINUED)
						{
							return true;
						}
					}
					this.SetMessage(100, "This reward is no longer available.", "IsAvailable.RewardDiscontinued");
					return false;
				}
				catch (VaultException exc)
				{
					// Handle is called and the same exception rethrown, so a VaultException from a
					// child keeps its own step text instead of being wrapped again.
					exc.Handle(exc, "");
					throw exc;
				}
				catch (Exception exc)
				{
					// Any other exception is wrapped together with the step held in blockName.
					throw new VaultException(exc, "", blockName, true, false);
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Whether the reward is offered to one of the account's segment values.
		/// </summary>
		public virtual bool IsValidSegmentForAccount(Account account)
		{
			string blockName = "";
			try
			{
				blockName = "Loading the reward's segment values";
				// The reward's segment values are loaded from the database on every call and not
				// cached; the message fields are not reset by this method.
				SegmentValues rewardSegmentValues = Membership.Factory.CurrentFactory.CreateSegmentValues();
				rewardSegmentValues.Filter.Add(SegmentValues.FilterOptions.RewardId, rewardId);
				rewardSegmentValues.Load();
				blockName = "Matching the account's segment values";
				// Returns true at the first account segment value the reward also has, so an
				// account with no segment values gives false; a null account throws inside the try
				// and comes out wrapped as a VaultException.
				foreach (SegmentValue segmentValue in account.SegmentValues)
				{
					if (rewardSegmentValues.ExistsInCollection(segmentValue.SegmentValueId))
					{
						return true;
					}
				}
				return false;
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
		}

		/// <summary>
		/// Loads the reward by RewardId; message 1000 when there is none.
		/// </summary>
		public virtual void Load()
		{
			string blockName = "";
			// Declared outside the try so the finally block can close it whichever step fails; it
			// stays null when the procedure call itself throws.
			SqlDataReader reader = null;
			try
			{
				this.ClearMessages();
				blockName = "Adding parameters";
				ArrayList parameters = new ArrayList();
				// 4 is the byte size of an SQL int.
				parameters.Add(new SqlAccessor.Parameter("@AwardID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, rewardId, 4));
				blockName = "Retrieving data";
				reader = new SqlAccessor(this.ConnectionStringKey).RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
				// Only the first row is read; any further rows are ignored.
				if (reader.Read())
				{
					this.SetValues(reader);
				}
				else
				{
					// Only the message fields change here: the other fields keep whatever they
					// held before, and rewardId stays the id that was asked for.
					this.SetMessage(1000, "No reward was found with id " + rewardId + ".", "Load.RewardNotFound");
					// ClearMessages emptied messageParams at the start, so this is its only entry.
					this.messageParams.Add("#m#RewardId#m#", rewardId);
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

		public virtual void Load(int rewardId)
		{
			// Sets the field first because Load takes the id from it.
			this.rewardId = rewardId;
			this.Load();
		}

		public virtual void SetValues(SqlDataReader reader)
		{
			// Both overloads turn their source into the same column lookup, so the column list in
			// SetValues(Func) serves readers and rows alike.
			this.SetValues(field => reader[field]);
		}

		public virtual void SetValues(DataRowView row)
		{
			this.SetValues(field => row[field]);
		}

		/// <summary>
		/// Reads the Award columns through the given lookup; the loaded children are dropped so
		/// that they load again for this reward.
		/// </summary>
		protected virtual void SetValues(Func<string, object> column)
		{
			string blockName = "";
			try
			{
				// Cleared so that filling after a failed Load leaves no stale error behind.
				this.ClearMessages();
				blockName = "Getting the reward's values";
				// Numbers go through Convert, which accepts any numeric column type; the direct
				// casts for strings, flags and dates need the column to hold exactly that type and
				// otherwise throw InvalidCastException, which the catch below wraps.
				rewardId = Convert.ToInt32(Value(column, "AwardID", 0));
				name = (string)Value(column, "Name", "");
				description = (string)Value(column, "Descr", "");
				points = Convert.ToDecimal(Value(column, "Points", 0m));
				rewardTypeId = Convert.ToInt32(Value(column, "AwardTypeID", 0));
				awardTypeCode = (string)Value(column, "AwardTypeCode", "");
				fulfillmentChannelCode = (string)Value(column, "FulfillmentChannelCd", "");
				shippingMethodCode = (string)Value(column, "ShippingMethodCd", "");
				rushShippingMethodCode = (string)Value(column, "RushShippingMethodCd", "");
				rushShippingMethodName = (string)Value(column, "RushShippingMethodName", "");
				rushShipFlag = (bool)Value(column, "RushShipFl", false);
				rushShipFee = Convert.ToDecimal(Value(column, "RushShipFee", 0m));
				sampleProductCode = (string)Value(column, "SampleProductCd", "");
				startDate = (DateTime)Value(column, "StartDate", DateTime.MinValue);
				endDate = (DateTime)Value(column, "EndDate", DateTime.MinValue);
				customerWebDisplayFlag = (bool)Value(column, "CustomerWebDisplayFl", false);
				customerWebRedeemFlag = (bool)Value(column, "CustomerWebRedeemFl", false);
				serviceCenterDisplayFlag = (bool)Value(column, "ServiceCenterDisplayFl", false);
				serviceCenterRedeemFlag = (bool)Value(column, "ServiceCenterRedeemFl", false);
				ivrDisplayFlag = (bool)Value(column, "IVRDisplayFl", false);
				ivrRedeemFlag = (bool)Value(column, "IVRRedeemFl", false);
				tierId = Convert.ToInt32(Value(column, "TierID", 0));
				isTravelAward = (bool)Value(column, "TravelFl", false);
				isCertificate = (bool)Value(column, "CertificateFl", false);

				// Dropped so the next property read loads children for the id just read instead of
				// keeping another reward's.
				fees = null;
				attributes = null;
				customAttributes = null;
				inventory = null;
				categories = null;
				// The role association object is kept and only re-pointed at the new id.
				roleAssociation.RewardId = rewardId;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		private static object Value(Func<string, object> column, string field, object defaultValue)
		{
			object value = column(field);
			// A DBNull becomes the caller's default, so a NULL column yields the same value the
			// field starts with.
			return value == DBNull.Value ? defaultValue : value;
		}

		/// <summary>
		/// Inserts the reward, or updates it when it has a RewardId. A name is required.
		/// </summary>
		public virtual void Save()
		{
			string blockName = "";
			try
			{
				this.ClearMessages();
				// The name must be non-blank and pass IsValidVarChar for 100, the size @Name is
				// sent with; on failure message 100 is set and Save returns before any database
				// call.
				if (name == null || name.Trim().Length == 0 || !SqlAccessor.IsValidVarChar(name, 100))
				{
					this.SetMessage(100, "Please assign the Name of the reward (up to 100 characters).", "Save.NameNotValid");
					return;
				}
				ArrayList parameters = new ArrayList();
				// Built before the branch because both procedures take the same columns; only the
				// update adds @AwardID.
				this.BuildSaveParameters(parameters);
				SqlAccessor accessor = new SqlAccessor(this.ConnectionStringKey);
				if (!this.Loaded)
				{
					blockName = "Creating the Award record";
					// The returned id replaces 0, so Loaded turns true and a second Save updates
					// this row instead of inserting another; the role association is re-pointed at
					// the new row.
					rewardId = accessor.RunSPReturnNumber(SP_SAVENEWNAME, "@AwardID", ref parameters);
					roleAssociation.RewardId = rewardId;
					this.SetMessage(0, "Reward " + rewardId + " was inserted successfully.", "SaveNew.RewardInsertSuccessful");
				}
				else
				{
					blockName = "Updating the Award record";
					// @AwardID is appended after the shared parameters, so it comes last in the
					// update call.
					parameters.Add(new SqlAccessor.Parameter("@AwardID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, rewardId, 4));
					accessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters);
					this.SetMessage(0, "Reward " + rewardId + " was updated successfully.", "SaveExisting.RewardUpdateSuccessful");
				}
				// Both branches end with success message 0 and the id as its parameter.
				this.messageParams.Add("#m#RewardId#m#", rewardId);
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
		}

		protected virtual void BuildSaveParameters(ArrayList parameters)
		{
			parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, name, 100));
			parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, description, 1000));
			parameters.Add(new SqlAccessor.Parameter("@Points", SqlAccessor.DataTypes.Decimal, SqlAccessor.ParamDirections.Input, points));
			// 0 is sent as NULL, so an unset type is stored as no type; TierID below has no such
			// mapping and goes out as 0.
			parameters.Add(new SqlAccessor.Parameter("@AwardTypeID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, rewardTypeId == 0 ? null : (object)rewardTypeId, 4));
			parameters.Add(new SqlAccessor.Parameter("@FulfillmentChannelCd", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, fulfillmentChannelCode, 24));
			parameters.Add(new SqlAccessor.Parameter("@ShippingMethodCd", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, shippingMethodCode, 24));
			parameters.Add(new SqlAccessor.Parameter("@RushShippingMethodCd", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, rushShippingMethodCode, 24));
			parameters.Add(new SqlAccessor.Parameter("@RushShippingMethodName", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, rushShippingMethodName, 50));
			parameters.Add(new SqlAccessor.Parameter("@RushShipFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, rushShipFlag, 1));
			parameters.Add(new SqlAccessor.Parameter("@RushShipFee", SqlAccessor.DataTypes.Money, SqlAccessor.ParamDirections.Input, rushShipFee));
			parameters.Add(new SqlAccessor.Parameter("@SampleProductCd", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, sampleProductCode, 40));
			// MinValue is sent as NULL, the reverse of what SetValues does on reading.
			parameters.Add(new SqlAccessor.Parameter("@StartDate", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, startDate == DateTime.MinValue ? null : (object)startDate));
			parameters.Add(new SqlAccessor.Parameter("@EndDate", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, endDate == DateTime.MinValue ? null : (object)endDate));
			parameters.Add(new SqlAccessor.Parameter("@CustomerWebDisplayFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, customerWebDisplayFlag, 1));
			parameters.Add(new SqlAccessor.Parameter("@CustomerWebRedeemFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, customerWebRedeemFlag, 1));
			parameters.Add(new SqlAccessor.Parameter("@ServiceCenterDisplayFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, serviceCenterDisplayFlag, 1));
			parameters.Add(new SqlAccessor.Parameter("@ServiceCenterRedeemFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, serviceCenterRedeemFlag, 1));
			parameters.Add(new SqlAccessor.Parameter("@IVRDisplayFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, ivrDisplayFlag, 1));
			parameters.Add(new SqlAccessor.Parameter("@IVRRedeemFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, ivrRedeemFlag, 1));
			parameters.Add(new SqlAccessor.Parameter("@TierID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, tierId, 4));
			parameters.Add(new SqlAccessor.Parameter("@TravelFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, isTravelAward, 1));
			parameters.Add(new SqlAccessor.Parameter("@CertificateFl", SqlAccessor.DataTypes.Bit, SqlAccessor.ParamDirections.Input, isCertificate, 1));
		}

		private void ClearMessages()
		{
			// Resets all four message fields, so a call that ends without SetMessage leaves
			// SUCCESS and no parameters.
			this.messageNumber = SUCCESS;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
		}

		private void SetMessage(int number, string text, string code)
		{
			// The code is prefixed with this class's namespace path so codes from different
			// classes stay distinct; messageParams is left alone and callers add to it afterwards.
			this.messageNumber = number;
			this.messageText = text;
			this.messageCode = "Business.Commerce.Catalog.Reward." + code;
		}

		#endregion
	}
}
