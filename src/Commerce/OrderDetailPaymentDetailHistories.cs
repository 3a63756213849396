/*
 * Loads the payment-detail history rows linked to one order-detail history record into a sortable
 * collection, and can save new items in bulk. The constructor registers the OrderDetailHistoryID
 * option and its stored procedure on a VaultFilter. Load gets the procedure name and parameters
 * from that filter, runs the procedure through SqlAccessor and adds one
 * OrderDetailPaymentDetailHistory per row. Loaded and the inherited message fields report the
 * outcome, with message 1010 meaning no rows. TotalFees and GetPaymentHistoryById work on whatever
 * the list currently holds.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Collections.Generic;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// OrderDetailPaymentDetailHistories object.
	/// </summary>
	public class OrderDetailPaymentDetailHistories : VaultCollectionBase, iVaultDataCollection
	{
		#region Enums
		/// <summary>
		/// Sort keys used by Compare. Only the two id pairs have comparison cases; the other values
		/// add a zero result.
		/// </summary>
		public enum SortOptions
		{
			OrderDetailPaymentDetailHistoryIdAsc = 1,
			OrderDetailPaymentDetailHistoryIdDesc = 2,
			OrderDetailHistoryIdAsc = 3,
			OrderDetailHistoryIdDesc = 4,
			PaymentMethodIdAsc = 5,
			PaymentMethodIdDesc = 6,
			CurrencyTypeIdAsc = 7,
			CurrencyTypeIdDesc = 8

		}
		#endregion
		#region FilterOptions Class
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			public const int OrderDetailHistoryID = 1;

			static private Hashtable names;

			static FilterOptions()
			{
				// Cloned so that adding this class's option leaves the inherited Names table
				// unchanged.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				// Hashtable.Add throws on an existing key, so OrderDetailHistoryID must not reuse
				// a value from the inherited table, or type initialization fails.
				names.Add(OrderDetailHistoryID, "OrderDetailHistoryID");
			}

			static public Hashtable Names
			{
				get
				{
					return names;
				}
			}

			static public string GetName(int option)
			{
				if(names.ContainsKey(option))
				{
					return (string)names[option];
				}
				else
				{
					return "";
				}
			}

        }
        #endregion

        #region Constants
        /// <summary>
        /// Virtual so a subclass can use another procedure for the OrderDetailHistoryID filter; it
        /// is read during construction by BuildFilterCombinations.
        /// </summary>
        protected virtual string SP_GETBYORDERDETAILHISTORYIDNAME
        {
            get
            {
                return "GetODPaymentDetailHistoryListByODHistoryId";
            }
        }
        private const string ORDERDETAILHISTORYIDPARAM = "@OrderDetailHistoryID";
        #endregion

        #region Instance Variables
        protected Obvifen.PRIVAVEX.Vault.Toolkit.VaultFilter filter;
		protected bool loaded = false;
        protected int orderDetailHistoryID = 0;
        #endregion

        #region Initialization
        public OrderDetailPaymentDetailHistories()
		{
			// Creates the filter through the factory, then registers this collection's parameter
			// and, after it, the procedure that uses it.
			filter = Factory.CurrentFactory.CreateOrderDetailHistoriesFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}
		protected virtual void BuildFilterParameters()
        {
            // Maps the OrderDetailHistoryID option to the @OrderDetailHistoryID input parameter,
            // an Int of size 4.
            filter.Parameters.Add(FilterOptions.OrderDetailHistoryID, ORDERDETAILHISTORYIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);		}

		protected virtual void BuildFilterCombinations()
		{
			filter.Combinations.Add(SP_GETBYORDERDETAILHISTORYIDNAME, FilterOptions.OrderDetailHistoryID);
        }
        #endregion

		#region Public Properties
		/// <summary>
		/// Gets total amount of the fees associated with this payment.
		/// </summary>
		public virtual decimal TotalFees
        {
            get
            {
                // Sums Amount over every item in the list, so an empty or unloaded collection
                // gives 0; for example, amounts 2.50 and 1.25 give 3.75.
                decimal total = 0;

                foreach (OrderDetailPaymentDetailHistory opdh in this.List)
                {
                    total += opdh.Amount;
                }

                return total;
            }
        }
		public virtual VaultFilter Filter
		{
			get
			{
				return filter;
			}
		}
		public virtual bool Loaded
		{
			get
			{
				return loaded;
			}
		}
        #endregion

        #region Public Methods
        /// <summary>
        /// Saves the new orderdetailpaymenthistories via the orderdetail save method.
        /// </summary>
        /// <param name="paymentRequestId">Has to be the same id for all payments in the collection.</param>
        /// <param name="orderDetailHistoryId">Has to be the same id for all payments in the collection.</param>
        public virtual void SaveNewOrderDetailPaymentHistories(int paymentRequestId, int orderDetailHistoryId)
        {
            string errorDesc = "";

            try
            {
                // Every item is saved with the same payment request and history ids plus its own
                // FeeId. The loop stops at the first item whose MessageNumber is non-zero after
                // its save. Items before it have already been saved and later items are not tried.
                // The message is not copied onto the collection, so callers must check the items
                // themselves.
                errorDesc = "saving orderdetailpaymentdetailhistory objects";
                foreach (OrderDetailPaymentDetailHistory opdh in this.List)
                {
                    opdh.Save(paymentRequestId, orderDetailHistoryId, opdh.FeeId);
                    if (opdh.MessageNumber != 0)
                        return;
                }

            }
            catch (VaultException ve)
            {
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", errorDesc, true, false);
            }
            finally
            {
            }
        }
        /// <summary>
		/// Add OrderDetailPaymentDetailHistory object to OrderDetailPaymentDetailHistories collection.
		/// </summary>
		public virtual int Add(OrderDetailPaymentDetailHistory orderDetailPaymentDetailHistory)
		{
			string errorDesc = "";

			try
			{
				errorDesc = "Adding OrderDetailPaymentDetailHistory object to collection";
				// Returns the new item's index, as IList.Add does; any failure is rethrown as a
				// VaultException.
				return this.List.Add(orderDetailPaymentDetailHistory);
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", errorDesc, true, false);
			}

		}
		public OrderDetailPaymentDetailHistory this[int index]
		{
			get
			{
				string errorDesc = "";
				try
				{
					errorDesc = "Retrieving OrderDetailPaymentDetailHistory object from index: " + index.ToString();
					// An out-of-range index, or an item of another type, surfaces as a
					// VaultException whose description includes the index.
					return (OrderDetailPaymentDetailHistory)(this.List[index]);
				}
				catch(Exception e)
				{
					throw new VaultException(e, "", errorDesc, true,  false);
				}
			}
        }
		/// <summary>
		/// Gets the payment history with the specified id from the collection.
		/// </summary>
		/// <param name="paymentHistoryId">ID of payment history.</param>
		/// <returns>Payment history.</returns>
		public virtual OrderDetailPaymentDetailHistory GetPaymentHistoryById(int paymentHistoryId)
		{
			string errorDesc = "Getting orderdetailpaymentdetailhistory object from collection";

			OrderDetailPaymentDetailHistory newOrderDetailPaymentDetailHistory = null;
			try
			{
				// Scans the whole list without stopping, so when several items share the id the
				// last one wins; null is returned when none matches.
				foreach(OrderDetailPaymentDetailHistory opdh in this.List)
				{
					if(opdh.OrderDetailPaymentDetailHistoryId == paymentHistoryId)
					{
						newOrderDetailPaymentDetailHistory = opdh;
					}
				}
			}
            catch (VaultException ve)
            {
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
			{
				throw new VaultException(e, "", errorDesc, true, false);
			}

			return newOrderDetailPaymentDetailHistory;
		}

        #endregion

        #region Load Methods
        /// <summary>
        /// Loads OrderDetailPaymentDetailHistory object.
        /// </summary>
        public virtual void Load()
		{
			SqlAccessor accessor = null;
			SqlDataReader reader = null;

			ArrayList procedureParameters = null;

			string errorDesc = "";


			try
			{
				// Clears flags, messages and items from any earlier load before anything else
				// runs.
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				Clear();

				errorDesc = "Creating object instance";

				procedureParameters = new ArrayList();
				string spName = filter.GetProcedureParameters(ref procedureParameters);

				// A filter message ends the load before any database call, reported as message
				// 1000 with an empty collection and Loaded false.
				if (filter.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}

				accessor = new SqlAccessor(this.ConnectionStringKey);

				errorDesc = "Getting the data reader for the current filter.";
				reader = accessor.RunSPReturnDataReader(spName, ref procedureParameters);

				errorDesc = "Fill the collection from the reader.";
				Fill(reader);

				if(messageNumber != 0) return;

				errorDesc = "Checking the item count of the collection to determine if the collection is loaded.";
				// No rows sets message 1010 and leaves Loaded false; one or more rows set Loaded
				// true.
				if(this.List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No OrderDetailHistories match the current selection.";
					messageCode = "Business.Commerce.OrderDetailHistories.Load.OrderDetailHistoriesNotFound";
				}
				else
				{
					loaded = true;
				}

				return;
			}
			catch (VaultException ve)
			{
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
			{
				throw new VaultException(e, "", errorDesc, true, false);
			}
			finally
			{
				// Closes the reader on success, on an early return and on an exception; on the
				// filter-message return it is still null.
				if (reader != null)
				{
					reader.Close();
				}

				reader = null;
			}

		}
        /// <summary>
		/// Save isn't supported in OrderDetailHistories.  A iVaultDataCollection object can't be saved.
		/// </summary>
		public virtual void Save()
		{
			throw new NotImplementedException();
        }
        #endregion

        #region Protected Methods
        protected virtual void Fill(SqlDataReader reader)
		{
			string errorDesc = "";

			OrderDetailPaymentDetailHistory orderDetailPaymentDetailHistory = null;

			try
			{
				// Each row gets a new factory-created item, filled from the reader and appended,
				// so items keep the procedure's row order. Rows already added stay in the list if
				// a later one fails.
				while(reader.Read())
				{
					orderDetailPaymentDetailHistory = Factory.CurrentFactory.CreateOrderDetailPaymentDetailHistory();
					orderDetailPaymentDetailHistory.SetValues(reader);
					Add(orderDetailPaymentDetailHistory);
				}
            }
            catch (VaultException ve)
            {
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
			{
				throw new VaultException(e, "", errorDesc, true, false);
			}
			finally
			{
				orderDetailPaymentDetailHistory = null;
			}

        }
        #endregion

        #region Overrides
        /// <summary>
        /// Tries the inherited sortOptions in order and returns the first non-zero result. Example:
        /// with [OrderDetailHistoryIdAsc, OrderDetailPaymentDetailHistoryIdDesc], equal history ids
        /// and payment ids 3 and 8, the first key gives 0, then 8.CompareTo(3) = 1, so the item
        /// with id 8 sorts first.
        /// </summary>
        public override int Compare(object x, object y)
		{
			string errorDesc = "";

			int i = 0;

			try
			{
				errorDesc = "Looping through sort options";
				foreach(SortOptions option in this.sortOptions)
				{
					switch(option)
					{
						case	SortOptions.OrderDetailPaymentDetailHistoryIdAsc:
							i = ((OrderDetailPaymentDetailHistory)x).OrderDetailPaymentDetailHistoryId.CompareTo(((OrderDetailPaymentDetailHistory)y).OrderDetailPaymentDetailHistoryId);
							break;
						case	SortOptions.OrderDetailPaymentDetailHistoryIdDesc:
							i = ((OrderDetailPaymentDetailHistory)y).OrderDetailPaymentDetailHistoryId.CompareTo(((OrderDetailPaymentDetailHistory)x).OrderDetailPaymentDetailHistoryId);
							break;
						case	SortOptions.OrderDetailHistoryIdAsc:
							i = ((OrderDetailPaymentDetailHistory)x).OrderDetailHistoryId.CompareTo(((OrderDetailPaymentDetailHistory)y).OrderDetailHistoryId);
							break;
						case	SortOptions.OrderDetailHistoryIdDesc:
							i = ((OrderDetailPaymentDetailHistory)y).OrderDetailHistoryId.CompareTo(((OrderDetailPaymentDetailHistory)x).OrderDetailHistoryId);
							break;

					}
					// Each handled case overwrites i and the loop breaks on a non-zero result. So
					// an option with no case is only reached while i is 0, and it leaves i at 0.
					if(i != 0)
						break;
				}
				return i;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", errorDesc, true, false);
			}

        }
        #endregion
    }
}
