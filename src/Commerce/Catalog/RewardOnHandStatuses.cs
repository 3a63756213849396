/*
 * Keeps a list of on-hand status objects, loads all of them from one stored procedure and sorts
 * them by chained keys. Load clears the message fields and calls LoadAll, which empties the list,
 * reads each row into a new status from the factory and adds it through Add. An empty result sets
 * a not-found message instead of throwing. Compare walks the collection's sortOptions in order,
 * and later options only break ties left by earlier ones.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	public class RewardOnHandStatuses : VaultCollectionBase, iVaultDataCollection
	{
		#region Constructors

		public RewardOnHandStatuses() : base() {}

		#endregion

		#region Enums

		public enum SortOptions
		{
			/// <summary>
			/// Numbering starts at 1 and each later member is one higher, so NameDesc is 2 and
			/// RankDesc is 8.
			/// </summary>
			NameAsc = 1,
			NameDesc,
			CodeAsc,
			CodeDesc,
			DescriptionAsc,
			DescriptionDesc,
			RankAsc,
			RankDesc
		}
		#endregion

		#region Properties
		protected virtual string SP_GETALLNAME
		{
			// Because this is virtual, a subclass can point LoadAll at another procedure that
			// returns the same columns.
			get { return "GetAwardOnHandStatusListAll"; }
		}
		#endregion

		#region Methods

		public virtual int Add(RewardOnHandStatus status)
		{
			string state = "";
			try
			{
				//Clear the messaging
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				state = "Adding RewardOnHandStatus object to the collection.";
				// Every Add clears the message fields, so items added after a load wipe any
				// not-found message that LoadAll set.
				return List.Add(status);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
		}

		public virtual void Load()
		{
			string state = "";
			try
			{
				//Clear the messaging
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// The state here stays empty, so a failure that is not a VaultException is wrapped
				// without a step name; a VaultException from LoadAll is passed to Handle and
				// thrown again.
				this.LoadAll();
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
		}

		protected virtual void LoadAll()
		{
			string state = "";
			SqlAccessor data = null;
			ArrayList parameters = null;
			SqlDataReader reader = null;
			RewardOnHandStatus status = null;
			try
 			{
				// Clearing first makes a second load replace the list rather than append to it.
				this.Clear();

				state = "Creating instances of objects";
				data = new SqlAccessor(this.ConnectionStringKey);
				parameters = new ArrayList();

				state = "Retrieving data";
				reader = data.RunSPReturnDataReader(SP_GETALLNAME, ref parameters);
			
				while(reader.Read())
				{
					// Each row gets a fresh object from Factory.CurrentFactory, which is filled
					// from the current reader row before it is added.
					status = Factory.CurrentFactory.CreateRewardOnHandStatus();
					status.SetValues(reader);

					this.Add(status);
				}
				
				//Make sure there were records found
				if (this.Count == 0)
				{
					// When no rows come back, the code reports it through messageNumber 1010 and
					// messageCode rather than an exception, so callers must check the message
					// fields.
					this.messageNumber = 1010;
					this.messageText = "No award on-hand status records were found.";
					this.messageCode = "Business.Commerce.Catalog.RewardOnHandStatuses.LoadAll.RewardOnHandStatusesNotFound";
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
				parameters = null;
				data = null;
				status = null;

				// Closing the reader in finally releases it even when a row fails to map.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		public override int Compare(object x, object y)
		{
			string state = "";
			int retVal = 0;

			try
			{
				state = "Looping through sort options";
				// For example, with the options RankAsc then NameAsc, two items both ranked 2 tie
				// on rank and their names decide, while items ranked 1 and 3 return a negative
				// result at once.
				foreach (SortOptions option in this.sortOptions)
				{
					switch(option)
					{
						case SortOptions.NameAsc:
							retVal = ((RewardOnHandStatus)x).Name.CompareTo(((RewardOnHandStatus)y).Name);
							break;

						case SortOptions.NameDesc:
							retVal = ((RewardOnHandStatus)y).Name.CompareTo(((RewardOnHandStatus)x).Name);
							break;
						case SortOptions.CodeAsc:
							retVal = ((RewardOnHandStatus)x).Code.CompareTo(((RewardOnHandStatus)y).Code);
							break;

						case SortOptions.CodeDesc:
							retVal = ((RewardOnHandStatus)y).Code.CompareTo(((RewardOnHandStatus)x).Code);
							break;

						case SortOptions.DescriptionAsc:
							retVal = ((RewardOnHandStatus)x).Description.CompareTo(((RewardOnHandStatus)y).Description);
							break;

						case SortOptions.DescriptionDesc:
							retVal = ((RewardOnHandStatus)y).Description.CompareTo(((RewardOnHandStatus)x).Description);
							break;

						case SortOptions.RankAsc:
							retVal = ((RewardOnHandStatus)x).Rank.CompareTo(((RewardOnHandStatus)y).Rank);
							break;

						case SortOptions.RankDesc:
							retVal = ((RewardOnHandStatus)y).Rank.CompareTo(((RewardOnHandStatus)x).Rank);
							break;
					}
					// The first nonzero result ends the loop; an empty option list or a tie on
					// every option leaves 0, which means equal.
					if (retVal != 0)
						break;
				}
				
				return retVal;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", state, true, false);
			}
		}
		#endregion
	}
}
