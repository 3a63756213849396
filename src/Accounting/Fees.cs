/*
 * Holds a list of fees for one selection and reports totals over it. The constructor gets a filter
 * from the factory and registers its two integer parameters and three stored-procedure
 * combinations on it. Load asks that filter for a procedure name and parameters, reads rows
 * through SqlAccessor and Fill into Fee objects, and sets Loaded only when at least one row came
 * back. Problems are passed back through the inherited message fields rather than thrown. Save
 * writes each fee inside one connection and transaction and commits only if every fee saved
 * without a message.
 */
using System;
using System.Data.SqlClient;
using System.Collections;

using Obvifen.PRIVAVEX.DataAccess;

using Obvifen.PRIVAVEX.Vault.Toolkit;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Accounting
{
	/// <summary>
	/// A collection of Fee objects.
	/// Primarily used in the shopping cart but could be used as info about what fees are available.
	/// Don't forget the mapper for each usage of this class is going to need AirAwardID and RewardID
	/// loaded.
	/// </summary>
	/// <CreateDate>7/28/2005</CreateDate>
	public class Fees : VaultCollectionBase, iVaultDataCollection
	{
		#region Constants

		/// <summary>
		/// Both parameters are registered as 4-byte Int inputs in BuildFilterParameters, keyed by
		/// the FilterOptions ids.
		/// </summary>
		protected const string TRAVELAWARDIDPARAM = "@AirAwardID";
		protected const string AWARDIDPARAM = "@AwardId";

		#endregion


		#region Class Instance Variables

        /// <summary>
        /// Object that holds the filter of the collection.
        /// </summary>
        /// <remarks>Mimic filter in your custom filter subclass.</remarks>
		protected VaultFilter filter;

		#endregion


        #region Protected Virtual Properties (For Overriding).

        /// <summary>
        /// The procedure names are virtual so a subclass can point the same filter combinations at
        /// other procedures without overriding BuildFilterCombinations.
        /// </summary>
        protected virtual string SP_GETBYAWARD 
        {
            get { return "GetFeeListByReward"; }
        }

        protected virtual string SP_GETALLNAME 
        {
            get { return "GetFeeListAll"; }
        }

        protected virtual string SP_GETBYAIRAWARD
        {
            get { return "GetFeeListByAirAward"; }
        }

        #endregion

        /// <CreateDate>7/28/2005</CreateDate>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			#region Constants

			public const int AirAwardId = 1;
			public const int RewardId = 2;

			#endregion

			#region Class Variables

			/// <summary>
			/// Shared by all instances: maps each filter id to its display name, base-class ids
			/// included.
			/// </summary>
			private static Hashtable names;

			#endregion


			#region Class Constructors

			static FilterOptions()
			{
				// The base table is cloned so adding the two ids below does not change the base
				// class's own Names table; Hashtable.Add throws if the base table already uses key
				// 1 or 2.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				// Add the Derived Classes Filter ID's and Names
				names.Add(AirAwardId, "AirAwardId");
				names.Add(RewardId, "RewardId");
			}

			#endregion


			#region Class Properties

			public static Hashtable Names { get { return names; } }

			#endregion


			#region Class Methods

			/// <summary>
			/// Returns the empty string, not null, for an id that is not in the table.
			/// </summary>
			public static string GetName(int option)
			{
				if (names.ContainsKey(option))
					return (string)names[option];
				else
					return "";
			}

			#endregion
		}


		public enum SortOptions { AmountAsc = 1, AmountDesc = 2 }

		protected bool loaded = false;

		#region Class Constructors & Destructors

		/// <summary>
		/// The filter must exist before the two Build calls because both add to its collections.
		/// Both are virtual, so an override runs before any derived constructor body and cannot
		/// rely on fields that body sets.
		/// </summary>
		public Fees() : base()
		{
			filter = Factory.CurrentFactory.CreateFeesFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}

		#endregion

		#region Private Methods

        protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add((Int32)FilterOptions.AirAwardId,
				TRAVELAWARDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add((Int32)FilterOptions.RewardId,
				AWARDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
		}

        protected virtual void BuildFilterCombinations()
		{
			// A combination of 0 selects the procedure used when no filter option is set, that is,
			// all fees.
			filter.Combinations.Add(SP_GETALLNAME, 0);
			// Each remaining combination ties one filter option to its procedure, so setting
			// RewardId routes Load to the by-reward procedure and AirAwardId to the by-air-award
			// one.
			filter.Combinations.Add(SP_GETBYAWARD, FilterOptions.RewardId);
            filter.Combinations.Add(SP_GETBYAIRAWARD, FilterOptions.AirAwardId);
		}

		#endregion

        /// <CreateDate>7/28/2005</CreateDate>
        public new Fee this[int index]
        {
            get { return ((Fee)(List[index])); }
        }

        public virtual VaultFilter Filter
        {
            get { return filter; }
        }

        public virtual bool Loaded
        {
            get { return loaded; }
        }

		#region Class Properties

        /// <summary>
        /// Returns whether or not there are additional fees in the collection.
        /// The RushShip fee is not included as an additional fee.
        /// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual bool HasAdditionalFees
		{
			get
			{
				bool retVal = false;
				// The loop does not stop at the first match, but the result is the same: true as
				// soon as any fee is not RushShip, and false for an empty list.
				foreach(Fee fee in this.List)
				{
					if(fee.FeeTypeCode != "RushShip")
					{
						retVal = true;
					}
				}

				return retVal;
			}
		}

        /// <summary>
        /// Returns whether or not there are rush ship fees in the collection.
        /// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual bool HasRushShipFees
		{
			get
			{
				bool retVal = false;
				foreach(Fee fee in this.List)
				{
					if(fee.FeeTypeCode == "RushShip")
					{
						retVal = true;
					}
				}

				return retVal;
			}
		}

		/// <summary>
		/// TOTAL_RUSHSHIP_AMNT
		/// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual decimal TotalRushShipFeesDisplay
		{
			get 
			{ 
				// Sums every RushShip amount whatever its point or payment type, so it can mix
				// points and dollars. With a 10 CREDIT fee and a 200 Primary fee, both RushShip,
				// it returns 210.
				decimal retVal = 0;
				foreach(Fee fee in this.List)
				{
					if(fee.FeeTypeCode == "RushShip")
					{
						retVal = retVal + fee.Amount;
					}
				}
				return retVal; 
			}
		}

		/// <summary>
		/// TOTAL_RUSHSHIP_PNT
		/// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual decimal TotalRushShipPoints
		{
			get 
			{ 
				decimal retVal = 0;
				foreach(Fee fee in this.List)
				{
					// Only RushShip fees whose point type is Primary count here. The dollar total
					// below filters on payment method instead, so one fee can count in both totals
					// or in neither.
					if(fee.PointType.Code == "Primary" && fee.FeeTypeCode == "RushShip")
					{
						retVal = retVal + fee.Amount;
					}
				}
				return retVal; 
			}
		}

        /// <summary>
        /// TOTAL_RUSHSHIP_DOLLARS
        /// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual decimal TotalRushShipDollars
		{
			get 
			{ 
				decimal retVal = 0;
				foreach(Fee fee in this.List)
				{
					if(fee.PaymentMethodType.Code == "CREDIT" && fee.FeeTypeCode == "RushShip")
					{
						retVal = retVal + fee.Amount;
					}
				}
				return retVal; 
			}
		}
		/// <summary>
		/// TOTAL_FEE_AMNT
		/// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual decimal TotalAdditionalFeeDollars
		{
			get 
			{ 
				decimal retVal = 0;
				foreach(Fee fee in this.List)
				{
					// Counts every fee except RushShip that is paid by CREDIT, so
					// TotalRushShipDollars plus this value equals TotalFeeDollars.
					if(fee.PaymentMethodType.Code == "CREDIT" && fee.FeeTypeCode != "RushShip")
					{
						retVal = retVal + fee.Amount;
					}
				}
				return retVal; 
			}
		}

        /// <summary>
        /// TOTAL_FEE_PNT
        /// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual decimal TotalAdditionalFeePoints
		{
			get 
			{ 
				decimal retVal = 0;
				foreach(Fee fee in this.List)
				{
					if(fee.PointType.Code == "Primary" && fee.FeeTypeCode != "RushShip")
					{
						retVal = retVal + fee.Amount;
					}
				}
				return retVal; 
			}
		}


        /// <summary>
        /// TOTAL_ADDITIONAL_DOLLARS
        /// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual decimal TotalFeeDollars
		{
			get 
			{ 
				decimal retVal = 0;
				foreach(Fee fee in this.List)
				{
					// Unlike TotalFeesDisplay, only CREDIT-paid fees count. With a 10 CREDIT fee
					// and a 200 Primary fee this gives 10 where the display total gives 210.
					if(fee.PaymentMethodType.Code == "CREDIT")
					{
						retVal = retVal + fee.Amount;
					}
				}
				return retVal; 
			}
		}

		/// <summary>
		/// TOTAL_FEES_DISPLAY
		/// </summary>
        /// <CreateDate>7/28/2005</CreateDate>
		public virtual decimal TotalFeesDisplay
		{
			get 
			{ 
				decimal retVal = 0;
				foreach(Fee fee in this.List)
				{
					// Sums every fee, so an empty collection gives 0.
					retVal = retVal + fee.Amount;
				}
				return retVal; 
			}
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Fill takes in a reader and creates new Fee objects.
		/// </summary>
		/// <param name="reader">A populated SqlDataReader.</param>
        /// <CreateDate>7/28/2005</CreateDate>
		protected virtual void Fill(SqlDataReader reader)
		{

			string task = "";
			Fee fee = null;

			try
			{
				task = "Filling Fee objects.";
				// Reads until the reader runs out of rows. Each row becomes a new Fee built by the
				// factory and populated by SetValues.
				while (reader.Read())
				{
					task = "Creating Fee.";
					fee = Factory.CurrentFactory.CreateFee();

					task = "Setting values for new Fee.";
					fee.SetValues(reader);

					// At the first fee that reports a message, filling stops. That fee is not
					// added, fees added before it stay in the list, and the rest of the reader is
					// not read. Load sees the copied message and returns before it sets Loaded.
					if(fee.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = fee.MessageText;
						messageCode = fee.MessageCode;
						messageParams = fee.MessageParams;
						return;
					}

					task = "Adding Fee to collection.";
					this.Add(fee);
				}
			}
			catch(VaultException ve)
			{
				// A VaultException is handled and rethrown as is; any other exception is wrapped
				// with the current task text so the failing step can be traced.
				ve.Handle(ve, "");
				throw ve;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
            finally { fee = null; }
		}

        /// <CreateDate>7/28/2005</CreateDate>
		public virtual Fee FindById(int feeID)
		{
			string task = "Searching for Fee by feeID.";

			try
			{
				// The message fields are reset before the search, so a miss leaves no message and
				// just returns null.
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				// Returns the first fee with a matching id. Duplicates after it are never reached.
				foreach( Fee fee in this)
				{
					if( fee.FeeID == feeID )
						return fee;
				}

                return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
		}

		public virtual Fee FindByFeeType(string feeTypeCode)
		{
			string task = "Searching for Fee by fee type code.";

			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				foreach( Fee fee in this)
				{
					// The match is exact and case-sensitive. When several fees share the type
					// code, the first one in list order is returned.
					if( fee.FeeTypeCode == feeTypeCode )
						return fee;
				}

				return null;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
		}

        /// <CreateDate>7/28/2005</CreateDate>
        public virtual void Load()
        {
            SqlAccessor sqlAccessor = null;
            SqlDataReader reader = null;
            ArrayList paramsArray = null;

            string task = "";

            // Loaded is reset first so that an early return or an exception leaves the collection
            // marked not loaded.
            loaded = false;

            try
            {
                // Clear the message collection
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();

                // Clear out the list with each request
                base.Clear();

                task = "Creating object instance";
                paramsArray = new System.Collections.ArrayList();

                // The filter chooses the procedure from the options set on it and fills
                // paramsArray with their values. An error it reports is copied into this
                // collection's message fields and Load stops before touching the database.
                string procName = filter.GetProcedureParameters(ref paramsArray);
                if (filter.MessageNumber != 0)
                {
                    messageNumber = 1000;
                    messageText = filter.MessageText;
                    messageCode = filter.MessageCode;
                    messageParams = filter.MessageParams;
                    return;
                }

                sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

                task = "Getting the data reader for the current filter.";
                // paramsArray is passed by reference so the accessor can hand back the parameters
                // it used.
                reader = sqlAccessor.RunSPReturnDataReader(procName, ref paramsArray);

                task = "Fill the collection from the reader.";
                Fill(reader);
                // Fill reports a bad row through the message fields. Returning here keeps Loaded
                // false and leaves the 1010 "not found" message from overwriting the fee's
                // message.
                if (this.MessageNumber != 0)
                {
                    return;
                }

                task = "Checking the item count of the collection to determine if the collection is loaded.";
                // An empty result is not an error: it sets message 1010 and leaves Loaded false
                // instead of throwing.
                if (this.List.Count == 0)
                {
                    messageNumber = 1010;
                    messageText = "No Fees match the current selection.";
                    messageCode = "Business.Accounting.Fees.Load.FeesNotFound";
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
                throw new VaultException(ex, "", task, true, false);
            }
            finally
            {
                // The reader is closed on every path, including the early returns after Fill and
                // after the empty-result check.
                if (reader != null)
                {
                    reader.Close();
                }
                reader = null;
                // No need for try..finally when closing db based upon usage pattern of sqlAccessor and the superclass's connection management.
            }

        }

		/// <CreateDate>7/28/2005</CreateDate>
		public virtual int Add(Fee fee)
		{
			string task = "";
			try
			{
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                messageParams.Clear();
                
				task = "Adding Fee object to collection";
				// Returns the index the new fee was placed at.
				return List.Add(fee);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
		}

		/// <CreateDate>7/28/2005</CreateDate>
		public virtual void Save()
		{
			string task = "";
			SqlAccessor sqlAccessor = null;
			SqlConnection sqlConnection = null;
			SqlTransaction sqlTransaction = null;
			// Starts true and is cleared by any message or exception, so the finally block commits
			// only when every fee saved cleanly.
			bool commitTransaction = true;

			try
			{
				task = "Initializing objects.";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);

				task = "Saving Fees.";
				// The connection and transaction start as null and are passed by reference, so
				// anything the fee saves leave in them is finalized below by this method.
				this.Save(ref sqlConnection, ref sqlTransaction);

				if(this.MessageNumber != 0)
				{
					commitTransaction = false;
				}
			}
			catch(VaultException vex)
			{
				commitTransaction = false;
				vex.Handle(vex, "");

				throw vex;
			}
			catch(Exception ex)
			{
				commitTransaction = false;
				throw new VaultException(ex, "", task, true, false);
			}
			finally 
			{
				// Finalize the transaction.
				if(sqlTransaction != null)
				{
					// The transaction is finalized before the connection; FinalizeTransaction
					// receives the commit flag and so decides between commit and rollback.
					sqlAccessor.FinalizeTransaction(ref sqlTransaction, commitTransaction);
				}

				// Finalize the connection.
				if (sqlConnection != null)
				{
					sqlAccessor.FinalizeConnection(ref sqlConnection);
				}

				sqlAccessor = null;
			}
		}


		/// <CreateDate>7/28/2005</CreateDate>
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{       
			string task = "";

			try 
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				task = "Saving Fee objects";
				// Every fee is saved on the same connection and transaction passed in.
				foreach(Fee fee in this.List)
				{
					task = "Saving Fee: " + fee.FeeID;
					fee.Save(ref conn, ref trans);
					// At the first fee that reports a message, saving stops and its message is
					// copied up. Fees saved before it are only undone if the caller rolls back, as
					// Save() does when MessageNumber is nonzero.
					if(fee.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = fee.MessageText;
						messageCode = fee.MessageCode;
						messageParams = fee.MessageParams;
						return;
					}
				}

                messageNumber = 0;
			}
			catch(VaultException vex)
			{
				vex.Handle(vex, "");
				throw vex;
			}
			catch(System.Exception ex)
			{
				throw new VaultException(ex, "", task, true, false);
			}
		}


		/// <summary>
		/// Compares two items in the collection to determine their sortability.
		/// </summary>
		/// <CreateDate>7/28/2005</CreateDate>
		public override int Compare(object x, object y)
		{
			string task = "";
			int retVal = 0;

			try
			{
				task = "Looping through sort options";
				// Sort options are tried in order, and the first one that tells the two fees apart
				// decides. Fees with equal amounts, or an empty option list, give 0.
				foreach(SortOptions sortBy in this.sortOptions)
				{
					switch(sortBy)
					{
						case SortOptions.AmountAsc:
							// Ascending: for amounts 5 and 3, 5.CompareTo(3) is positive, so x
							// sorts after y. AmountDesc swaps the operands to reverse this.
							retVal = ((Fee)x).Amount.CompareTo(((Fee)y).Amount);
							break;
						case SortOptions.AmountDesc:
							retVal = ((Fee)y).Amount.CompareTo(((Fee)x).Amount);
							break;
					}
					if(retVal != 0) break;
				}
				return retVal;
			}
			catch (Exception ex)
			{
				// A cast to Fee that fails because the collection holds some other object type
				// ends up here and is wrapped.
				throw new VaultException(ex, "", task, true, false);
			}
		}

		#endregion
	}
}
