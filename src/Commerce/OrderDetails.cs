using System;
using System.Data.SqlClient;
using System.Collections;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	public class OrderDetails : VaultCollectionBase, iVaultDataCollection
	{

		#region Constants/Enumerations/Classes

		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>
			/// Each option is a distinct power of two so options can be ORed into one combination
			/// key and tested as bit flags; a new option must take the next unused bit (32) to
			/// avoid colliding with these or with the base class options.
			/// </summary>
			public const int AccountId = 1;
			public const int OrderId = 2;
			public const int StartDate = 4;
			public const int EndDate = 8;
            public const int ReissueParentOrderDetailID = 16;
			
			private static Hashtable names;
			
			static FilterOptions() 
			{
				// The base names are cloned rather than shared so adding these entries does not
				// change the base class table. Hashtable.Add throws on a duplicate key, so these
				// values must not reuse a base option value.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				
				names.Add(AccountId, "AccountId");
				names.Add(OrderId, "OrderId");
				names.Add(StartDate, "StartDate");
				names.Add(EndDate, "EndDate");
                names.Add(ReissueParentOrderDetailID, "ReissueParentOrderDetailID");
			}

			public static System.Collections.Hashtable Names
			{
				get
				{ 
					return names;
				}
			}

			/// <summary>
			/// Unknown options yield an empty string instead of throwing.
			/// </summary>
			public static string GetName(int option)
			{
				if (names.ContainsKey(option))
					return (string)names[option];
				else
					return "";
			}

		}

		// Sort options
		public enum SortOptions
		{
			AwardNameAsc = 1,
			AwardNameDesc = 2,
			TrackingNumberAsc = 3,
			TrackingNumberDesc = 4,
			OrderIDAsc = 5,
			OrderIDDesc = 6
		}		
		#endregion
		
		#region Variables

		private const string ACCOUNTIDPARAM = "@AccountID";
		private const string ORDERIDPARAM = "@OrderID";
		private const string STARTDATEPARAM = "@StartDate";
		private const string ENDDATEPARAM = "@EndDate";
        private const string REISSUEPARENTORDERDETAILIDPARAM = "@ReissueParentOrderDetailID";
		
		protected VaultFilter filter;

		protected bool loaded = false;
		
		// Filter Specific Properties
		protected int accountId = 0;
		protected int orderId = 0;
		protected DateTime orderDateStart = DateTime.MinValue;
		protected DateTime orderDateEnd = DateTime.MinValue;

		#endregion

		#region Constructors, cleanup

		//-----------------------------------------------------------------------------
		//Usage : public OrderDetails 
		//Purpose:  a constructor 
		//			this method takes no arguments
		//Returns : this is just a constructor
		//-----------------------------------------------------------------------------
		public OrderDetails()
		{
			// Create the filter instance
			filter = Factory.CurrentFactory.CreateOrderDetailsFilter();

			// Build filter parameters
			BuildFilterParameters();

			// Build filter combinations
			BuildFilterCombinations();
		}

		//-----------------------------------------------------------------------------
		//Usage : protected void BuildFilterParameters()
		//Purpose:  Build a list of filter parameters
		//Returns : None
		//-----------------------------------------------------------------------------
		protected virtual void BuildFilterParameters()
		{
			// Each parameter is registered against the same option bit the combinations use, so
			// the filter can map a set option to its stored procedure argument; sizes are the SQL
			// byte widths of int (4) and datetime (8).
			filter.Parameters.Add(FilterOptions.AccountId, ACCOUNTIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add(FilterOptions.OrderId, ORDERIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add(FilterOptions.StartDate, STARTDATEPARAM, SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, 8);
			filter.Parameters.Add(FilterOptions.EndDate, ENDDATEPARAM, SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, 8);
            filter.Parameters.Add(FilterOptions.ReissueParentOrderDetailID, REISSUEPARENTORDERDETAILIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
		}

		//-----------------------------------------------------------------------------
		//Usage : protected void BuildFilterCombinations()
		//Purpose: Build a list of filter parameter combinations 
		//Returns : None
		//-----------------------------------------------------------------------------
		protected virtual void BuildFilterCombinations()
		{
			// The filter picks the stored procedure whose combination matches the set options, so
			// each combination here needs a procedure property below and every option it names
			// must be registered in BuildFilterParameters.
			filter.Combinations.Add(SP_GETBYACCOUNTNAME, FilterOptions.AccountId);
			// Because the option values are single bits, the three-option date range key is 1 | 4
			// | 8 = 13, distinct from account alone (1). A filter with only a start or end date
			// matches neither key.
			filter.Combinations.Add(SP_GETBYACCOUNTDATECRITERIANAME, FilterOptions.AccountId | FilterOptions.StartDate | FilterOptions.EndDate);
			filter.Combinations.Add(SP_GETBYORDERNAME, FilterOptions.OrderId);
            filter.Combinations.Add(SP_GETBYREISSUEPARENTORDERDETAILID, FilterOptions.ReissueParentOrderDetailID);
		}

		#endregion
		
		#region Properties

		//-----------------------------------------------------------------------------
		//Usage : protected string SP_GETBYACCOUNTNAME
		//Purpose:  A get accessor 
		//Returns : The stored procedure name for the SP_GETBYACCOUNTNAME property
		//-----------------------------------------------------------------------------
		protected virtual string SP_GETBYACCOUNTNAME 
		{
			get{ return "GetOrderDetailListByAccount";}
		}
		
		
		//-----------------------------------------------------------------------------
		//Usage : protected string SP_GETBYACCOUNTDATECRITERIANAME
		//Purpose:  A get accessor 
		//Returns : The stored procedure name for the SP_GETBYACCOUNTDATECRITERIANAME property
		//-----------------------------------------------------------------------------
		protected virtual string SP_GETBYACCOUNTDATECRITERIANAME 
		{
			get{ return "GetOrderDetailListByAccountDateRange";}
		}

		
		//-----------------------------------------------------------------------------
		//Usage : protected string SP_GETBYORDERNAME
		//Purpose:  A get accessor 
		//Returns : The stored procedure name for the SP_GETBYORDERNAME property
		//-----------------------------------------------------------------------------
		protected virtual string SP_GETBYORDERNAME 
		{
			get{ return "GetOrderDetailListByOrder";}
		}

        //-----------------------------------------------------------------------------
        //Usage : protected string SP_GETBYREISSUEPARENTORDERDETAILID
        //Purpose:  A get accessor 
        //Returns : The stored procedure name for the SP_GETBYREISSUEPARENTORDERDETAILID property
        //-----------------------------------------------------------------------------
        protected virtual string SP_GETBYREISSUEPARENTORDERDETAILID
        {
            get { return "GetOrderDetailListByReissueParentOrderDetailID"; }
        }

		//-----------------------------------------------------------------------------
		//Usage :  public VaultFilter Filter
		//Purpose:  a read only get accessor
		//Returns :  The search filter instance
		//-----------------------------------------------------------------------------
		public virtual VaultFilter Filter
		{
			get
			{
				return filter;
			}
		}

		
		//-----------------------------------------------------------------------------
		//Usage :  public decimal TotalPoints
		//Purpose:  a read only get accessor
		//Returns :  the decimal reference for the ItemTotalPoints
		//-----------------------------------------------------------------------------
		public virtual decimal TotalPoints
		{
			get
			{ 
				decimal point_total = 0;
							
				// Sums only the items currently in the collection, so the total is 0 before Load
				// or after a load that found nothing.
				foreach (OrderDetail detail in this.InnerList)
					point_total += detail.ItemTotalPoints;

				return point_total;
			}		
		}

		//-----------------------------------------------------------------------------
		//Usage :   public decimal TotalDollars
		//Purpose:   a read only get accessor
		//Returns :  the decimal reference for the TotalDollars
		//-----------------------------------------------------------------------------
		public virtual decimal TotalDollars
		{
			get
			{ 
				decimal total = 0;

				foreach (OrderDetail detail in this.InnerList)
					total += detail.TotalDollars;
	
				return total;
			}		
		}

		//-----------------------------------------------------------------------------
		//Usage :  public decimal TotalItemPoints
		//Purpose:  a read only get accessor
		//Returns :  the decimal reference for the TotalItemPoints
		//-----------------------------------------------------------------------------
		public virtual decimal TotalItemPoints
		{
			get
			{ 
				decimal total = 0;
							
				// This recomputes item points from quantity times unit points, for example 3 × 250
				// = 750, instead of using the stored item total that TotalPoints sums.
				foreach (OrderDetail detail in this.InnerList)
					total += detail.Quantity * detail.Points;

				return total;
			}		
		}

        //-----------------------------------------------------------------------------
        //Usage :  public decimal TotalAdditionalPayment
        //Purpose:  a read only get accessor
        //Returns :  the decimal reference for the TotalAdditionalPayment
        //-----------------------------------------------------------------------------
        public virtual decimal TotalAdditionalPayment
        {
            get
            {
                decimal total = 0;

                foreach (OrderDetail detail in this.InnerList)
                    total += detail.AdditionalPayment;

                return total;
            }
        }

		//-----------------------------------------------------------------------------
		//Usage :  public decimal TotalItemDollars
		//Purpose:  a read only get accessor
		//Returns :  the decimal reference for the TotalItemDollars
		//-----------------------------------------------------------------------------
		public virtual decimal TotalItemDollars
		{
			get
			{ 
				decimal total = 0;
							
				foreach (OrderDetail detail in this.InnerList)
				{
					total += detail.ItemTotalDollars;
				}

				return total;
			}		
		}
		
		//-----------------------------------------------------------------------------
		//Usage :  public decimal TotalRushShipFees
		//Purpose:  a read only get accessor
		//Returns :  the decimal reference for the TotalRushShipFees
		//-----------------------------------------------------------------------------
		[Obsolete("Use GetTotalRushShipFeesDisplay instead", true)]
        public virtual decimal TotalRushShipFees
		{
			get
			{ 
				decimal total = 0;
							
				foreach (OrderDetail detail in this.InnerList)
					total += detail.RushShipFee;

				return total;
			}		
		}

		//-----------------------------------------------------------------------------
		//Usage :  public decimal TotalRushShipFeeDollars
		//Purpose:  a read only get accessor
		//Returns :  the decimal reference for the TotalRushShipFeeDollars
		//-----------------------------------------------------------------------------
        public virtual decimal TotalRushShipFeeDollars
		{
			get
			{ 
				decimal total = 0;
							
				foreach (OrderDetail detail in this.InnerList)
					total += detail.RushShipFeeDollars;

				return total;
			}		
		}

		//-----------------------------------------------------------------------------
		//Usage :  public decimal TotalRushShipFeePoints
		//Purpose:  a read only get accessor
		//Returns :  the decimal reference for the TotalRushShipFeePoints
		//-----------------------------------------------------------------------------
        public virtual decimal TotalRushShipFeePoints
		{
			get
			{ 
				decimal total = 0;
							
				foreach (OrderDetail detail in this.InnerList)
					total += detail.RushShipFeePoints;

				return total;
			}		
		}

		//-----------------------------------------------------------------------------
		//Usage :  public bool Loaded
		//Purpose:  a read only get accessor
		//Returns :  the boolean reference for the Loaded
		//-----------------------------------------------------------------------------
		public virtual bool Loaded
		{
			get{ return loaded;}		
		}

		//-----------------------------------------------------------------------------
		//Usage Obsolete : public int AccountIdFilter
		//Purpose:  Get and Set the AccountId filter criteria
		//Returns : The AccountIdFilter
		//-----------------------------------------------------------------------------
		[Obsolete("Use Filter property instead.", false)]
		public virtual int AccountIdFilter
		{
			get
			{
				object Value = filter[FilterOptions.AccountId];
				if (Value == null)
					return 0;
				else
					return (int)Value;		
			}
			set
			{
				// Zero means "no account filter", so setting 0 removes the option rather than
				// filtering on account 0; the getter likewise reports 0 when the option is absent.
				if (value == 0)
				{
					filter.Remove(FilterOptions.AccountId);
				}
				else
				{
					filter.Add(FilterOptions.AccountId, value);					
				}
			}
		}

		//-----------------------------------------------------------------------------
		//Usage Obsolete : public int OrderIdFilter
		//Purpose:  Get and Set the OrderId filter criteria
		//Returns : The OrderIdFilter
		//-----------------------------------------------------------------------------
		[Obsolete("Use Filter property instead.", false)]
		public virtual int OrderIdFilter
		{
			get
			{
				object Value = filter[FilterOptions.OrderId];
				if (Value == null)
					return 0;
				else
					return (int)Value;		
			}
			set
			{
				// Zero means "no order filter" and removes the option, mirroring the getter's 0
				// for an absent value.
				if (value == 0)
				{
					filter.Remove(FilterOptions.OrderId);
				}
				else
				{
					filter.Add(FilterOptions.OrderId, value);					
				}
			}
		}

		//-----------------------------------------------------------------------------
		//Usage Obsolete : public DateTime OrderDateStartFilter
		//Purpose:  Get and Set the OrderDateStart filter criteria
		//Returns : The OrderDateStartFilter
		//-----------------------------------------------------------------------------
		[Obsolete("Use Filter property instead.", false)]
		public virtual DateTime OrderDateStartFilter
		{
			get
			{
				object Value = filter[FilterOptions.StartDate];
				if (Value == null)
					return DateTime.MinValue;
				else
					return (DateTime)Value;		
			}
			set
			{
				// DateTime.MinValue stands for an unset date here, so assigning it removes the
				// option instead of filtering on that date.
				if (value == DateTime.MinValue)
				{
					filter.Remove(FilterOptions.StartDate);
				}
				else
				{
					filter.Add(FilterOptions.StartDate, value);					
				}
			}
		}

		//-----------------------------------------------------------------------------
		//Usage Obsolete : public DateTime OrderDateEndFilter
		//Purpose:  Get and Set the OrderDateEnd filter criteria
		//Returns : The OrderDateEndFilter
		//-----------------------------------------------------------------------------
		[Obsolete("Use Filter property instead.", false)]
		public virtual DateTime OrderDateEndFilter
		{
			get
			{
				object Value = filter[FilterOptions.EndDate];
				if (Value == null)
					return DateTime.MinValue;
				else
					return (DateTime)Value;		
			}
			set
			{
				// DateTime.MinValue removes the end date option, matching the getter's MinValue
				// for an absent value.
				if (value == DateTime.MinValue)
				{
					filter.Remove(FilterOptions.EndDate);
				}
				else
				{
					filter.Add(FilterOptions.EndDate, value);					
				}
			}
		}
        
        /// <summary>
        /// Returns the amount for display as a string. 
        /// </summary>
        /// <example>
        /// string total = GetTotalRushShipFeesDisplay(out type);
        /// </example>
        public string GetTotalRushShipFeesDisplay(out RushShipFeeDisplyPointTypes type)
        {
            // An empty collection reports "0" as points rather than currency, so callers always
            // get a type back even when there is nothing to total.
            if (this.InnerList.Count < 1)
            {
                type = RushShipFeeDisplyPointTypes.Points;
                return "0";
            }
            else
            {
                // The display type is decided by the first item alone, so every line item in the
                // collection is assumed to share its rush-ship fee point type; a mixed collection
                // is still totalled in the unit of item 0.
                OrderDetail detail = (OrderDetail)this.InnerList[0];
                if (detail.RushShipFeePointTypeCode == PointTypeCodes.Dollars)
                {
                    type = RushShipFeeDisplyPointTypes.Currency;
                    return this.TotalRushShipFeeDollars.ToString();
                }
                else
                {
                    type = RushShipFeeDisplyPointTypes.Points;
                    return this.TotalRushShipFeePoints.ToString();
                }
            }
        }

		#endregion

		#region IVaultDataCollection Members
		
		//-----------------------------------------------------------------------------
		//Usage : public virtual int Add(OrderDetail detail)
		//Purpose:  IVaultDataCollection method for adding an object to the collection.  
		//Returns : the int value for the List.add(value)
		//-----------------------------------------------------------------------------
		public virtual int Add(OrderDetail detail)
		{
			string logAction = "";

			try
			{
				logAction = "Adding OrderDetail object to collection";

				// Returns the position the item was added at, as IList.Add does.
				return this.List.Add(detail);
			
			}
			catch(Exception det)
			{
				throw new VaultException(det, "", logAction);
			}
		}                
		
		#endregion
		
		#region IEnumerable Members

		public OrderDetail this[int index]
		{
			get
			{
			
				string logAction = "";

				try
				{
					logAction = "Retrieving OrderDetail object from index: " + index.ToString();

					// An out-of-range index surfaces as a VaultException carrying the requested
					// index in its log action rather than as a bare ArgumentOutOfRangeException.
					return (OrderDetail)this.List[index];			
				}				
				catch(Exception det)
				{
					throw new VaultException(det, "", logAction);
				}
			}
		}
		
		#endregion
		
		#region IVaultDataCollection Members
		
		//-----------------------------------------------------------------------------
		//Usage : public virtual void Load()
		//Purpose:  IVaultDataCollection method that attempts to load the collection with any collection item 
		//			that corresponds to the current search parameters.  
		//Returns : None
		//-----------------------------------------------------------------------------
		public virtual void Load()
		{
			string logAction = "";

			SqlAccessor data_accessor = null;
			SqlDataReader reader = null;

			ArrayList paramlist = null;

			try
			{

				//Reset the loaded flag and the message objects
				loaded = false;
				// All state from a previous load is cleared first so a failed or empty reload
				// never leaves stale items or an old error visible, and Loaded stays false until a
				// non-empty fill succeeds.
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				((Hashtable)messageParams).Clear();
				Clear();

				logAction = "Creating object instance";
				paramlist = new ArrayList();

				// Create the stored procedure call
				string spName = filter.GetProcedureParameters(ref paramlist);
				
				// Test for error in the stored procedure creation
				if (((VaultObjectBase)this.filter).MessageNumber != 0)
				{
					// Copy error fields and return
					messageNumber = 1000;
					messageText = ((VaultObjectBase)this.filter).MessageText;
					messageCode = ((VaultObjectBase)this.filter).MessageCode;
					messageParams = ((VaultObjectBase)this.filter).MessageParams;
					return;
				}

				// Create the DataAccessor object
				data_accessor = new SqlAccessor(this.ConnectionStringKey);

				// Get the results from the data accessor in the form of a data reader.
				logAction = "Getting the data reader for the current filter.";
				reader = data_accessor.RunSPReturnDataReader(spName, ref paramlist);

				// fill the collection
				logAction = "Fill the collection from the reader.";
				this.Fill(reader);

				// Test to see if there were any errors during the fill operation, if so, leave
				if (messageNumber != 0)
				{
					return;
				}

				// Check the item count
				logAction = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported through message 1010 rather than an exception, so
				// callers must check Loaded or MessageNumber after Load.
				if (this.List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No Order Details match the current selection.";
					messageCode = "Business.Commerce.OrderDetails.Load.OrderDetailsNotFound";
				}
				else
				{
					// Set the flag
					loaded = true;
				}

			}
			catch(VaultException hdcE)
			{
				// VaultExceptions raised deeper are handled and rethrown as they are, while any
				// other exception is wrapped with the current logAction so the log shows which
				// step failed.
				hdcE.Handle(hdcE, "");
				throw hdcE;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", logAction);
			}
			finally
			{
				// The reader is closed in finally so the connection behind it is released on every
				// path, including early returns and exceptions.
				if (reader != null)
				{
					reader.Close();					
				}
				reader = null;
			}
		}

		#endregion

		#region protected methods

		[Obsolete("Instead set Filter then Load()", false)]
		protected virtual void LoadByAccount(int accountId)
		{
			string logAction = "";
			
			try
			{
				logAction = "Obsolete method called, delegating the call to Load()";
				
				// The filter is cleared first so options left from an earlier query cannot combine
				// with this one and select a different stored procedure.
				filter.Clear();
				filter.Add(FilterOptions.AccountId, accountId);
				
				Load();
			}
			catch(VaultException hdcE)
			{
				hdcE.Handle(hdcE, "");
				throw hdcE;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", logAction);
			}
		}
		
		//-----------------------------------------------------------------------------
		//Usage : protected void LoadByAccount(int accountId, DateTime startDate, DateTime endDate)
		//Purpose:  Stored Procedure speciic method to call the overloaded load method
		//Returns : None
		//-----------------------------------------------------------------------------
		[Obsolete("Instead set Filter then Load()", false)]
		protected virtual void LoadByAccount(int accountId, DateTime startDate, DateTime endDate)
		{
			string logAction = "";
			
			try
			{
				logAction = "Obsolete method called, delegating the call to Load()";
				
				// All three options are set so the filter matches the account date range
				// combination; both dates must be supplied together.
				filter.Clear();
				filter.Add(FilterOptions.AccountId, accountId);
				filter.Add(FilterOptions.StartDate, startDate);
				filter.Add(FilterOptions.EndDate, endDate);

				Load();
			}
			catch(VaultException hdcE)
			{
				hdcE.Handle(hdcE, "");
				throw hdcE;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", logAction);
			}
		}

		//-----------------------------------------------------------------------------
		//Usage : protected void LoadByOrder(int orderId)
		//Purpose:  Stored Procedure speciic method to call the overloaded load method
		//Returns : None
		//-----------------------------------------------------------------------------
		[Obsolete("Instead set Filter then Load()", false)]
		protected virtual void LoadByOrder(int orderId)
		{
			string logAction = "";
			
			try
			{
				logAction = "Obsolete method called, delegating the call to Load()";
				
				// Clearing first keeps only the order option set, so the order procedure is the
				// one chosen.
				filter.Clear();
				filter.Add(FilterOptions.OrderId, orderId);
				
				Load();
			}
			catch(VaultException hdcE)
			{
				hdcE.Handle(hdcE, "");
				throw hdcE;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", logAction);
			}
		}
		
		//-----------------------------------------------------------------------------
		//Usage : protected void Fill(SqlDataReader reader)
		//Purpose:  Fills the collection based on the information returned from the data accessor
		//Returns : None
		//-----------------------------------------------------------------------------
		protected virtual void Fill(SqlDataReader reader)
		{
			string logAction = "";
			OrderDetail detail = null;

			try
			{
				// Each row becomes one item in reader order; sorting, if wanted, is applied
				// separately through Compare.
				while (reader.Read())
				{
					detail = Factory.CurrentFactory.CreateOrderDetail();
					detail.SetValues(reader);
					Add(detail);
				}
		
			}
			catch(VaultException hdcE)
			{
				hdcE.Handle(hdcE, "");
				throw hdcE;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", logAction);
			}
			finally
			{
				detail = null;
			}
		}

		#endregion


		#region Sorting

		//-----------------------------------------------------------------------------
		//Usage : public override int Compare(object x, object y) 
		//Purpose:  Implements the base compare method to loop through the sortoption and determine the
		//			return sort value
		//Returns : int from -1 to 1 as to provide a sort value for the current object
		//-----------------------------------------------------------------------------
		public override int Compare(object x, object y) 
		{
			string logAction = "";
			int returnValue = 0;

			try
			{
				logAction = "Looping through sort options";

				// Loop through all the sort orders
				foreach (SortOptions option in this.sortOptions)
				{
					// Do the comparison
					switch(option)
					{
						case SortOptions.AwardNameAsc:
							// RewardName and TrackingNumber are compared with string CompareTo,
							// which uses the current culture; a null value on the left side throws
							// and is wrapped as a VaultException.
							returnValue = ((OrderDetail)x).RewardName.CompareTo(((OrderDetail)y).RewardName);
							break;
						
						case SortOptions.AwardNameDesc:
							// Descending orders swap x and y instead of negating the result.
							returnValue = ((OrderDetail)y).RewardName.CompareTo(((OrderDetail)x).RewardName);
							break;
						
						case SortOptions.OrderIDAsc:
							returnValue = ((OrderDetail)x).OrderId.CompareTo(((OrderDetail)y).OrderId);
							break;
						
						case SortOptions.OrderIDDesc:
							returnValue = ((OrderDetail)y).OrderId.CompareTo(((OrderDetail)x).OrderId);
							break;
						
						case SortOptions.TrackingNumberAsc:
							returnValue = ((OrderDetail)x).TrackingNumber.CompareTo(((OrderDetail)y).TrackingNumber);
							break;
						
						case SortOptions.TrackingNumberDesc:
							returnValue = ((OrderDetail)y).TrackingNumber.CompareTo(((OrderDetail)x).TrackingNumber);
							break;
					}
					
					// If the return value is anything but 0 because 0 means not greater nor less than...
					if (returnValue != 0)
					{
						break;
					}
				} // End foreach loop!

				return returnValue;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", logAction);
			}
		}
		#endregion
	}
}
