/*
 * Loads the reward point ranges for one account through a stored procedure, filtered by whether
 * customer web rewards and service center rewards are included. Callers set AccountIdFilter and
 * the two include flags, then call Load, which refuses a zero account and passes on to
 * LoadLimitsByAccount; that method can also be called directly with an account ID. Each row
 * becomes a RewardPointRange from the factory, and Loaded together with the message fields reports
 * whether any rows came back.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	public class RewardPointRanges : VaultCollectionBase, iVaultDataCollection
	{
		#region Constructors

		public RewardPointRanges() : base() {}

		#endregion

		#region Properties
		protected virtual string SP_GETBYACCOUNTNAME
		{
			get { return "GetAwardPointRangeListByAccount"; }
		}

		/// <summary>
		/// Only LoadLimitsByAccount sets this: true when at least one row arrived and false when
		/// none did. A thrown failure leaves the earlier value in place.
		/// </summary>
		protected bool loaded = false;
		protected int accountIdFilter = 0;
		/// <summary>
		/// By default customer web rewards are included and service center rewards are left out
		/// unless a caller changes the flags.
		/// </summary>
		protected bool includeCustomerWebRewardsFilter = true;
		protected bool includeServiceCenterRewardsFilter = false;
		#endregion

		#region Methods

		public virtual bool Loaded
		{
			get { return this.loaded; }
		}

		public virtual int AccountIdFilter
		{
			get { return this.accountIdFilter; }
			set { this.accountIdFilter = value; }
		}

		public virtual bool IncludeCustomerWebRewardsFilter
		{
			get { return this.includeCustomerWebRewardsFilter; }
			set { this.includeCustomerWebRewardsFilter = value; }
		}

		public virtual bool IncludeServiceCenterRewardsFilter
		{
			get { return this.includeServiceCenterRewardsFilter; }
			set { this.includeServiceCenterRewardsFilter = value; }
		}

		public virtual int Add(RewardPointRange pointRange)
		{
			string state = "";
			try
			{
				state = "Adding RewardPointRange object";
				// Unlike the statuses collection, this Add leaves the message fields untouched, so
				// a message set by a load survives later adds.
				return List.Add(pointRange);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
		}


		/// <summary>
		/// The argument shadows the AccountIdFilter field, so a direct call uses the given ID
		/// without updating the property, while both include flags still come from the fields.
		/// </summary>
		public virtual void LoadLimitsByAccount(int accountIdFilter)
		{
			string state = "";
			SqlAccessor data = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;
			RewardPointRange pointRange = null;
			int rowCount = 0;

			//Clear the messaging
			this.messageNumber = 0;
			this.messageText = "";
			this.messageCode = "";
			this.messageParams.Clear();

			// The messages are cleared before the try block, so they reset even when setup fails.
			try
			{
				state = "Creating instances of objects";
				data = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				state = "Adding parameters";
				// The trailing number is the size given with each parameter: 4 for the int account
				// ID and 1 for each bit flag.
				parameters.Add(new SqlAccessor.Parameter("@AccountId", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, accountIdFilter, 4));
				parameters.Add(new SqlAccessor.Parameter("@IncludeCustomerWebRewards", SqlAccessor.DataTypes.bitType, SqlAccessor.ParamDirections.Input, includeCustomerWebRewardsFilter, 1));
				parameters.Add(new SqlAccessor.Parameter("@IncludeServiceCenterRewards", SqlAccessor.DataTypes.bitType, SqlAccessor.ParamDirections.Input, includeServiceCenterRewardsFilter, 1));

				state = "Retrieving data";
				reader = data.RunSPReturnDataReader(this.SP_GETBYACCOUNTNAME, ref parameters);
			
				while(reader.Read())
				{
					pointRange = Factory.CurrentFactory.CreateRewardPointRange();
					pointRange.SetValues(reader);
					this.Add(pointRange);
					rowCount ++;
				}
				// The rowCount counts only this call's rows, and the list is not cleared first, so
				// a second call appends its rows after the first call's.
				if (rowCount == 0)
				{
					this.loaded = false;
					this.messageNumber = 1010;
					this.messageText = "No records were found.";
					this.messageCode = "Business.Commerce.Catalog.RewardPointRanges.LoadLimitsByAccount.RewardPointRangesNotFound";
				}
				else
				{
					this.loaded = true;
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
			finally
			{
				data = null;
				parameters = null;
				// The reader is closed in finally, so it is released even when mapping a row
				// throws.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		public virtual void Load()
		{
			try
			{
				// Zero is the field's default and means the account was never set, so it is
				// refused before any database call. The plain Exception thrown here is caught
				// below and wrapped in a VaultException.
				if (this.accountIdFilter == 0)
					throw new Exception("The AccountIdFilter property must be populated before calling this method");
				this.LoadLimitsByAccount(this.accountIdFilter);
			}
			catch (VaultException ex)
			{
				ex.Handle(ex);
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", "Loading the point ranges", true, false);
			}
		}
		#endregion
	}
}
