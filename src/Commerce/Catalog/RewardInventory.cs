/*
 * Loads one stock item of a reward from the database, either by its own id or, through the
 * reward-id constructor, as the first row the by-reward procedure returns. Both paths send one
 * integer to the shared protected Load. That Load resets the message fields, runs the named
 * procedure and copies the first row into the fields through SetValues. When no row comes back,
 * the fields stay as they were and message 1000 is set. Any other failure is rethrown as a
 * VaultException.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	/// <summary>
	/// A stock item of a reward (one product of it) with its on-hand status (ONHAND, BACKORDER,
	/// DROPSHIP, DISCONT).
	/// </summary>
	public class RewardInventory : VaultObjectBase, iVaultDataObject
	{
		protected int rewardInventoryId = 0;
		protected int rewardId = 0;
		protected string name = "";
		protected string onHandStatusCode = "";

		/// <summary>
		/// Subclasses may return other procedure names here; the protected Load runs whichever name
		/// it is given.
		/// </summary>
		protected virtual string SP_GETBYIDNAME { get { return "GetAwardInventory"; } }
		protected virtual string SP_GETBYREWARDNAME { get { return "GetAwardInventoryListByAward"; } }

		public RewardInventory() : base()
		{
		}

		/// <summary>
		/// The first inventory of the reward; message 1000 when it has none.
		/// </summary>
		public RewardInventory(int rewardId) : this()
		{
			// Set before loading so RewardId keeps the requested reward even when no row is found
			// and SetValues does not run.
			this.rewardId = rewardId;
			this.Load(SP_GETBYREWARDNAME, "@AwardID", rewardId);
		}

		public virtual int RewardInventoryId { get { return rewardInventoryId; } set { rewardInventoryId = value; } }

		public virtual int RewardId { get { return rewardId; } set { rewardId = value; } }

		public virtual string Name { get { return name; } set { name = value; } }

		public virtual string OnHandStatusCode { get { return onHandStatusCode; } set { onHandStatusCode = value; } }

		/// <summary>
		/// Loads the inventory by RewardInventoryId; message 1000 when there is none.
		/// </summary>
		public virtual void Load()
		{
			this.Load(SP_GETBYIDNAME, "@AwardInventoryID", rewardInventoryId);
		}

		public virtual void Load(int rewardInventoryId)
		{
			// Load() reads this field, so it must be set before the call.
			this.rewardInventoryId = rewardInventoryId;
			this.Load();
		}

		protected virtual void Load(string procedureName, string parameterName, int id)
		{
			string blockName = "";
			SqlDataReader reader = null;
			this.messageNumber = SUCCESS;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();
			try
			{
				blockName = "Adding parameters";
				ArrayList parameters = new ArrayList();
				// Each procedure gets just this one 4-byte Int input parameter.
				parameters.Add(new SqlAccessor.Parameter(parameterName, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, id, 4));
				blockName = "Retrieving data";
				reader = new SqlAccessor(this.ConnectionStringKey).RunSPReturnDataReader(procedureName, ref parameters);
				// Only the first row is read; any further rows from the by-reward procedure are
				// ignored.
				if (reader.Read())
				{
					this.SetValues(reader);
				}
				else
				{
					this.messageNumber = 1000;
					this.messageText = "No reward inventory was found.";
					this.messageCode = "Business.Commerce.Catalog.RewardInventory.Load.RewardInventoryNotFound";
				}
			}
			catch (VaultException exc)
			{
				// A VaultException raised inside is handled and rethrown as it is, not wrapped
				// again.
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
			finally
			{
				// The reader stays null when the procedure call throws, so it is closed only if it
				// was opened.
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		public virtual void SetValues(SqlDataReader reader)
		{
			string blockName = "";
			try
			{
				this.messageNumber = SUCCESS;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				blockName = "Getting the inventory's values from the reader";
				// The columns carry Award names, which fill the reward fields here.
				this.rewardInventoryId = SqlAccessor.GetIntValue(reader, "AwardInventoryID");
				this.rewardId = SqlAccessor.GetIntValue(reader, "AwardID");
				this.name = SqlAccessor.GetStringValue(reader, "Name");
				this.onHandStatusCode = SqlAccessor.GetStringValue(reader, "OnHandStatusCode");
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}
	}
}
