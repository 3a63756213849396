/*
 * Holds a list of award-to-fee associations loaded from a stored procedure chosen by a filter. The
 * constructor takes the filter from the factory, registers the RewardID parameter and binds it to
 * the list-by-award procedure. Load clears any earlier result and message, asks the filter for the
 * procedure and its parameters, runs it, and hands the reader to Fill. Fill builds each item
 * through the factory. Errors come back either as the messageNumber, messageText and messageCode
 * fields or as a VaultException.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	public class RewardFeeAssociations : VaultCollectionBase
	{
		#region Members
		protected const string REWARDIDPARAM = "@AwardID";
		protected virtual string SP_GETBYREWARDIDNAME => "GetAwardFeeAssociationListByAward";
		protected VaultFilter filter;
		protected bool loaded = false;
		#endregion

		#region Constructors
		/// <summary>
		/// Order matters: the filter must exist before parameters are added, and the RewardID
		/// parameter must be registered before the combination that refers to it.
		/// </summary>
		public RewardFeeAssociations()
		{
			filter = Factory.CurrentFactory.CreateRewardFeeAssociationsFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}

		protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add(FilterOptions.RewardID, REWARDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
		}

		protected virtual void BuildFilterCombinations()
		{
			filter.Combinations.Add(SP_GETBYREWARDIDNAME, FilterOptions.RewardID);
		}
		#endregion

		#region Properties
		public RewardFeeAssociation this[int index] => (RewardFeeAssociation) List[index];
		public virtual VaultFilter Filter => filter;
		public virtual bool Loaded => loaded;
		#endregion

		#region Protected Methods
		/// <summary>
		/// Each row becomes a factory-created item filled by SetValues. If an item reports a
		/// nonzero MessageNumber, its message is copied here under number 1000 and reading stops.
		/// Rows already added stay in the list and the rest of the reader is left unread.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string description = "";
			RewardFeeAssociation rewardFee = null;
			try
			{
				description = "Filling RewardFeeAssociation objects.";
				while (reader.Read())
				{
					description = "Creating RewardFeeAssociation.";
					rewardFee = Factory.CurrentFactory.CreateRewardFeeAssociation();
					description = "Setting values for new RewardFeeAssociation.";
					rewardFee.SetValues(reader);
					if (rewardFee.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = rewardFee.MessageText;
						messageCode = rewardFee.MessageCode;
						messageParams = rewardFee.MessageParams;
						return;
					}
					description = "Adding RewardFeeAssociation to collection.";
					Add(rewardFee);
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				// The description names the last step reached, so the wrapped exception shows
				// where the failure happened.
				throw new VaultException(ex, "", description, true, false);
			}
			finally
			{
				rewardFee = null;
			}
		}
		#endregion

		#region Public methods

		/// <summary>
		/// This is a linear scan that clears the message fields first. With duplicate ids the first
		/// match wins, and it returns null when nothing matches.
		/// </summary>
		public virtual RewardFeeAssociation FindById(int associationId)
		{
			string description = "Searching for RewardFeeAssociation by associationId.";
			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				foreach (RewardFeeAssociation association in this)
				{
					if (association.AssociationId == associationId)
						return association;
				}
				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}

		public virtual void Load()
		{
			SqlAccessor accessor = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string description = "";
			try
			{
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				Clear();
				description = "Creating object instance";
				parameters = new ArrayList();
				// The filter picks the procedure whose combination matches the options that are
				// set, and fills parameters with their values.
				string spName = filter.GetProcedureParameters(ref parameters);
				// A filter error is reported as message 1000 before any database call is made, and
				// Loaded stays false.
				if (filter.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}
				accessor = new SqlAccessor(ConnectionStringKey);
				description = "Getting the data reader for the current filter.";
				reader = accessor.RunSPReturnDataReader(spName, ref parameters);
				description = "Fill the collection from the reader.";
				Fill(reader);
				// An item error from Fill ends the load with Loaded false, though the list may
				// already hold the rows read before the bad one.
				if (messageNumber != 0) return;
				description = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result, for example an award with no fees, sets message 1010 instead of
				// throwing, and Loaded stays false.
				if (List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No RewardFeeAssociations match the current selection.";
					messageCode = "Business.Catalog.RewardFeeAssociations.Load.RewardFeeAssociationsNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch (VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
			finally
			{
				// The reader is closed on every path, including early returns and exceptions.
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}

		/// <summary>
		/// Each call resets the message fields, so adding an item after an empty Load clears its
		/// 1010 message.
		/// </summary>
		public virtual int Add(RewardFeeAssociation rewardFee)
		{
			string description = "";
			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				description = "Adding RewardFeeAssociation object to collection";
				return List.Add(rewardFee);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}

		/// <summary>
		/// The message fields are reset before the NotSupportedException, so callers that catch it
		/// see no stale message.
		/// </summary>
		public virtual void Save()
		{
			messageNumber = 0;
			messageText = "";
			messageCode = "";
			messageParams.Clear();
			throw new NotSupportedException();
		}

		public override int Compare(object x, object y)
		{
			string description = "";
			int rtn = 0;
			try
			{
				description = "Looping through sort options";
				return rtn;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", description, true, false);
			}
		}
		#endregion

		#region Subclasses
		/// <summary>
		/// The static constructor clones the base names table so that adding RewardID does not
		/// change the base's table. GetName returns an empty string for an unknown option.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			private static Hashtable names;
			static FilterOptions()
			{
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(RewardID, "RewardID");
			}
			public static new Hashtable Names
			{
				get { return names; }
			}
			public static new string GetName(int option)
			{
				return names.ContainsKey(option) ? (string) names[option] : "";
			}
			public const int RewardID = 1;
		}
		#endregion
	}
}
