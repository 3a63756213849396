using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Orders object that houses a strongly typed collection for the order object
	/// </summary>
	public class Orders  : VaultCollectionBase, iVaultDataCollection 
	{
		#region FilterOptions stuff
		/// <summary>
		/// Filter values to be used with Filter property
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>
			/// Account id filter.
			/// </summary>
			/// <remarks>
			/// Value = 1
			/// </remarks>
			public const int AccountId = 1;
			/// <summary>
			/// Customer id unique filter.
			/// </summary>
			/// <remarks>
			/// Value = 2
			/// </remarks>
			public const int CustomerId = 2;
			/// <summary>
			/// Order date greater than filter.
			/// </summary>
			/// <remarks>
			/// Value = 4
			/// </remarks>
			public const int StartDate = 4;
			/// <summary>
			/// Order date less than filter.
			/// </summary>
			/// <remarks>
			/// Value = 8
			/// </remarks>
			public const int EndDate = 8;
			/// <summary>
			/// First Name filter.
			/// </summary>
			/// <remarks>
			/// Value = 16
			/// </remarks>
			public const int FirstName = 16;
			/// <summary>
			/// Last Name filter.
			/// </summary>
			/// <remarks>
			/// Value = 32
			/// </remarks>
			public const int LastName = 32;
			/// <summary>
			/// Address filter.
			/// </summary>
			/// <remarks>
			/// Value = 64
			/// </remarks>
			public const int Address1 = 64;
			/// <summary>
			/// City filter.
			/// </summary>
			/// <remarks>
			/// Value = 128
			/// </remarks>
			public const int City = 128;
			/// <summary>
			/// Primary Phone filter.
			/// </summary>
			/// <remarks>
			/// Value = 256
			/// </remarks>
			public const int PrimaryPhone = 256;

			// static to hold the Filter Option Names
			private static Hashtable names;

			/// <summary>
			/// Static constructor - Fill the names list
			/// </summary>
			static FilterOptions()
			{
				// use the base class dictionary
				names = (Hashtable) Obvifen.PRIVAVEX.Vault.Toolkit.VaultCollectionBase.FilterOptions.Names.Clone(); 
				// add the local values
				names.Add(FilterOptions.AccountId, "AccountId");
				names.Add(FilterOptions.CustomerId, "CustomerId");
				names.Add(FilterOptions.StartDate, "StartDate");
				names.Add(FilterOptions.EndDate, "EndDate");
				names.Add(FilterOptions.FirstName, "FirstName");
				names.Add(FilterOptions.LastName, "LastName");
				names.Add(FilterOptions.Address1, "Address1");
				names.Add(FilterOptions.City, "City");
				names.Add(FilterOptions.PrimaryPhone, "PrimaryPhone");
			}

			/// <summary>
			/// The names of all filter options, keyed by option value.
			/// </summary>
			public static new Hashtable Names
			{
				get { return names; }
			}

			/// <summary>
			/// Gets the name of the given filter option, or an empty string if it is unknown.
			/// </summary>
			public static string GetName(int option)
			{
				// Unknown options give an empty string rather than an exception, so callers can
				// pass any bit value.
				if(names.ContainsKey(option))
					return (string)names[option];
				else
					return "";
			}
		}
		#endregion

		#region SortOptions stuff
		/// <summary>
		/// Sort options
		/// </summary>
		public enum SortOptions { 
			/// <summary>
			/// Order Date elements will be sorted in Ascending order.
			/// </summary>
			/// <remarks>
			/// value = 1
			/// </remarks>
			OrderDateAsc=1, 
			/// <summary>
			/// Order Date elements will be sorted in Descending order.
			/// </summary>
			/// <remarks>
			/// value = 2
			/// </remarks>
			OrderDateDesc=2, 
			/// <summary>
			/// Last Name of order elements will be sorted in Ascending Order.
			/// </summary>
			/// <remarks>
			/// value = 3
			/// </remarks>
			OrderLastNameAsc=3, 
			/// <summary>
			/// Last Name of order elements will be sorted in Descending Order.
			/// </summary>
			/// <remarks>
			/// value = 4
			/// </remarks>
			OrderLastNameDesc=4, 
			/// <summary>
			/// Order elements will be sorted by Account Id in Ascending order.
			/// </summary>
			/// <remarks>
			/// value = 5
			/// </remarks>
			OrderAccountIdAsc=5, 
			/// <summary>
			/// Order elements will be sorted by Account Id in Decending order
			/// </summary>
			/// <remarks>
			/// value = 6
			/// </remarks>
			OrderAccountIdDesc=6, 
			/// <summary>
			/// Order elements will be sorted by Customer Id in ascending order
			/// </summary>
			/// <remarks>
			/// value = 7
			/// </remarks>
			OrderCustomerIdAsc=7, 
			/// <summary>
			/// Order elements will be sorted by Customer Id in descending order
			/// </summary>
			/// <remarks>
			/// value = 8
			/// </remarks>
			OrderCustomerIdDesc=8
		};
		#endregion

		#region Associated Object Types
		/// <summary>
		/// Types of associated objects that can be loaded along with the this parent container using the Load(uint) method.
		/// </summary>
		public class AssociatedObjects 
		{
			/// <summary>
			/// No associated objects
			/// </summary>
			/// <remarks>
			/// Value = 0
			/// </remarks>
			public const uint None = 0;
			/// <summary>
			/// All Available associated objects
			/// </summary>
			/// <remarks>
			/// Value = 2147483647
			/// </remarks>
			public const uint All = int.MaxValue;
			/// <summary>
			/// The counter is shared by every caller of GetNextNumberInSequence, so each call takes
			/// the next bit and the order of the calls fixes each value.
			/// </summary>
			private static uint nextNumber = 0;
			/// <summary>
			/// Gets the next bit value in the sequence.
			/// </summary>
			/// <returns>The next bit value.</returns>
			protected static uint GetNextNumberInSequence()
			{
				// bit shift to the next value
				uint returnNumber = ((nextNumber == 0) ? ++nextNumber : nextNumber *=2);
				return returnNumber;
			}
			/// <summary>
			/// The item that represents the order details.
			/// </summary>
			/// <remarks>
			/// Value = <see cref="GetNextNumberInSequence">derived</see>;
			/// </remarks>
			protected static uint orderDetails = Orders.AssociatedObjects.GetNextNumberInSequence();
			/// <summary>
			/// Read only access to the order details enum.
			/// </summary>
			public static uint OrderDetails
			{
				get { return Orders.AssociatedObjects.orderDetails; }
			}
		}
		#endregion

		#region protected class fields
		/// <summary>
		/// Construct the parameter for the @accountId
		/// </summary>
		protected const string ACCOUNTIDPARAM = "@AccountId";
		/// <summary>
		/// Construct the parameter for the @customerId
		/// </summary>
		protected const string CUSTOMERIDPARAM = "@CustomerId";
		/// <summary>
		/// Construct the parameter for the @startDate
		/// </summary>
		protected const string STARTDATEPARAM = "@StartDate";
		/// <summary>
		/// Construct the parameter for the @endDate
		/// </summary>
		protected const string ENDDATEPARAM = "@EndDate";
		/// <summary>
		/// Construct the parameter for the @FirstName
		/// </summary>
		protected const string FIRSTNAMEPARAM = "@FirstName";
		/// <summary>
		/// Construct the parameter for the @LastName
		/// </summary>
		protected const string LASTNAMEPARAM = "@LastName";
		/// <summary>
		/// Construct the parameter for the @Address1
		/// </summary>
		protected const string ADDRESS1PARAM = "@Address1";
		/// <summary>
		/// Construct the parameter for the @City
		/// </summary>
		protected const string CITYPARAM = "@City";
		/// <summary>
		/// Construct the parameter for the @PrimaryPhone
		/// </summary>
		protected const string PRIMARYPHONEPARAM = "@PrimaryPhone";
		#endregion

		#region Private properties
		/// <summary>
		/// Select Order header by account id, get all recordset back
		/// </summary>
		protected virtual string SP_GETBYACCOUNTNAME
		{ 
			// Derived classes can override these names to point at other procedures, because the
			// combinations are built through virtual calls.
			get{ return "GetOrderListByAccount";}
		} 
		/// <summary>
		/// Select Order header by account id, start date, and end date
		/// </summary>
		protected virtual string SP_GETBYACCOUNTDATECRITERIANAME
		{ 
			get{ return "GetOrderListByAccountDateRange";}
		} 
		/// <summary>
		/// Get a list of Order records based on validation passed in
		/// </summary>
		protected virtual string SP_GETORDERSBYEXTENDEDCRITERIA
		{ 
			get{ return "GetOrderListByExtendedCriteria";}
		} 
		#endregion

		/// <summary>
		/// Internal switch determining if the class is loaded
		/// </summary>
		protected bool loaded = false;
		/// <summary>
		/// Internal switch that determines if the order details should be loaded with the orders.
		/// </summary>
		protected bool getOrderDetails = false;
		/// <summary>
		/// Details object used to supply order details to associated orders.
		/// </summary>
		protected OrderDetails orderDetails = null;
		/// <summary>
		/// New base version of the filter.
		/// </summary>
		protected VaultFilter filter;

		/// <summary>
		/// Constructor
		/// </summary>
		public Orders()
		{
			// The filter must exist before BuildFilterParameters and BuildFilterCombinations run,
			// because both add to it.
			filter = Factory.CurrentFactory.CreateOrdersFilter();
			orderDetails = Factory.CurrentFactory.CreateOrderDetails();
			BuildFilterParameters();
			BuildFilterCombinations();
		}

		/// <summary>
		/// Builds the parameters collection.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
			// The last argument is the parameter size. It is 4 bytes for an int, 8 for a DateTime,
			// and the maximum length for the VarChar values (30, 50, 40, 40, 17).
			filter.Parameters.Add(
				FilterOptions.AccountId, 
				ACCOUNTIDPARAM, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.Int, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input, 
				4);
			filter.Parameters.Add(
				FilterOptions.CustomerId, 
				CUSTOMERIDPARAM, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.Int, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input, 
				4);
			filter.Parameters.Add(
				FilterOptions.StartDate, 
				STARTDATEPARAM, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.DateTime, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input, 
				8);
			filter.Parameters.Add(
				FilterOptions.EndDate, 
				ENDDATEPARAM, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.DateTime, 
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input, 
				8);
			filter.Parameters.Add(
				FilterOptions.FirstName,
				FIRSTNAMEPARAM,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.VarChar,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
				30);
			filter.Parameters.Add(
				FilterOptions.LastName,
				LASTNAMEPARAM,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.VarChar,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
				50);
			filter.Parameters.Add(
				FilterOptions.Address1,
				ADDRESS1PARAM,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.VarChar,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
				40);
			filter.Parameters.Add(
				FilterOptions.City,
				CITYPARAM,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.VarChar,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
				40);
			filter.Parameters.Add(
				FilterOptions.PrimaryPhone,
				PRIMARYPHONEPARAM,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.DataTypes.VarChar,
				Obvifen.PRIVAVEX.DataAccess.SqlAccessor.ParamDirections.Input,
				17);
		}

		/// <summary>
		/// Builds the valid combinations that are possible.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			// Each combination is a bit mask of filter options. Account only is 1, account with
			// both dates is 1|4|8 = 13, and the extended procedure accepts any of the nine options
			// (mask 511).
			filter.Combinations.Add(SP_GETBYACCOUNTNAME, FilterOptions.AccountId);
			filter.Combinations.Add(SP_GETBYACCOUNTDATECRITERIANAME, FilterOptions.AccountId | 
				FilterOptions.StartDate | FilterOptions.EndDate);
			filter.Combinations.Add(SP_GETORDERSBYEXTENDEDCRITERIA, 
				FilterOptions.AccountId | FilterOptions.CustomerId | 
				FilterOptions.StartDate | FilterOptions.EndDate | 
				FilterOptions.FirstName | FilterOptions.LastName | 
				FilterOptions.Address1 | FilterOptions.City | FilterOptions.PrimaryPhone);
		}
		/// <summary>
		/// Gets the filter values that are used to manage filter the result set.
		/// </summary>
		public virtual VaultFilter Filter
		{
			get { return filter; }
		}
		/// <summary>
		/// Gets a bool that indicates if this object is loaded
		/// </summary>
		public virtual bool Loaded
		{
			get {return loaded;}
		}
		/// <summary>
		/// Accessor for the AccountIdFilter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual int AccountIdFilter
		{
			get { object value = filter[FilterOptions.AccountId]; if(value == null) return 0; else return (int)value; }
			// Zero means "no filter", so an account id of 0 can never be filtered on through this
			// property.
			set { if(value == 0) filter.Remove(FilterOptions.AccountId); else filter.Add(FilterOptions.AccountId, value);}
		}
		/// <summary>
		/// Accessor for the start date filter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual System.DateTime OrderDateStartFilter
		{
			get { object value = filter[FilterOptions.StartDate]; if(value == null) return DateTime.MinValue; else return (System.DateTime)value; }
			// DateTime.MinValue means "no date", so it removes the option rather than storing it.
			set { if(value == DateTime.MinValue) filter.Remove(FilterOptions.StartDate); else filter.Add(FilterOptions.StartDate, value); }
		}
		/// <summary>
		/// Accessor for the end date filter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual System.DateTime OrderDateEndFilter
		{
			get { object value = filter[FilterOptions.EndDate]; if(value == null) return DateTime.MinValue; else return (System.DateTime)value; }
			set { if(value == DateTime.MinValue) filter.Remove(FilterOptions.EndDate); else filter.Add(FilterOptions.EndDate, value);}
		}
		/// <summary>
		/// Accessor for the get order details filter
		/// </summary>
		[Obsolete("Use child class, AssociatedObjects.OrderDetails property and call Load(uint) instead.", false)]
		public virtual bool GetOrderDetailsFilter
		{
			get { return getOrderDetails;}
			set {getOrderDetails = value;}
		}
		/// <summary>
		/// Accessor for the CustomerIdFilter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual int CustomerIdFilter
		{
			get { object value = filter[FilterOptions.CustomerId]; if(value == null) return 0; else return (int)value; }
			set { if(value == 0) filter.Remove(FilterOptions.CustomerId); else filter.Add(FilterOptions.CustomerId, value); } 
		}
		/// <summary>
		/// Accessor for the FirstNameFilter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual string FirstNameFilter
		{
			get { object value = filter[FilterOptions.FirstName]; if(value == null) return ""; else return (string)value; }
			// Null and empty strings both remove the option, so an empty value is never sent as a
			// filter.
			set { if(value == null || value.Length == 0) filter.Remove(FilterOptions.FirstName); else filter.Add(FilterOptions.FirstName, value); }
		}
		/// <summary>
		/// Accessor for the LastNameFilter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual string LastNameFilter
		{
			get { object value = filter[FilterOptions.LastName]; if(value == null) return ""; else return (string)value; }
			set { if(value == null || value.Length == 0) filter.Remove(FilterOptions.LastName); else filter.Add(FilterOptions.LastName, value); }
		}
		/// <summary>
		/// Accessor for the Address1Filter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual string Address1Filter
		{
			get { object value = filter[FilterOptions.Address1]; if(value == null) return ""; else return (string)value; }
			set { if(value == null || value.Length == 0) filter.Remove(FilterOptions.Address1); else filter.Add(FilterOptions.Address1, value);}
		}
		/// <summary>
		/// Accessor for the CityFilter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual string CityFilter
		{
			get { object value = filter[FilterOptions.City]; if(value == null) return ""; else return (string)value; }
			set { if(value == null || value.Length == 0) filter.Remove(FilterOptions.City); else filter.Add(FilterOptions.City, value); }
		}
		/// <summary>
		/// Accessor for the PrimaryPhoneFilter
		/// </summary>
		[Obsolete("Use Filter property instead.", false)]
		public virtual string PrimaryPhoneFilter
		{
			get { object value = filter[FilterOptions.PrimaryPhone]; if(value == null) return ""; else return (string)value; }
			set { if(value == null || value.Length == 0) filter.Remove(FilterOptions.PrimaryPhone); else filter.Add(FilterOptions.PrimaryPhone, value); }
		}

		/// <summary>
		/// Method to add the provided Order object to the collection.
		/// </summary>
		/// <param name="order"></param>
		/// <returns></returns>
		public virtual int Add(Order order)
		{
			string objectIndex = "";
			try
			{
				// The message is built before List.Add, so a failure names the order. A null order
				// fails here and is wrapped as well.
				objectIndex = "Adding Order: "+order.OrderId.ToString()+" to the list";
				return (List.Add(order));
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", objectIndex, true, false);
			}
		}

		/// <summary>
		/// Accessor for the element at the current index
		/// </summary>
		public virtual Order this[int index]
		{
			get
			{
				string objectIndex = "";
				try
				{
					objectIndex = "Obtaining Order object for index: "+index.ToString();
					return ((Order)List[index]);
				}
				catch(Exception ex)
				{
					throw new VaultException(ex, "", objectIndex, true, false);
				}
			}
		}

		#region Methods
		/// <summary>
		/// Load the collection based on the set filters.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor sqlRunner = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			System.String methodResult = "";
			try
			{
				// reset loaded bit
				loaded = false;
				// reset messageNumber
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				// clear the list before loading
				this.Clear();

				methodResult = "Creating object instance";
				parameters = new ArrayList();

				methodResult = "Adding Parameters to the Parameters collection.";
				string spName = filter.GetProcedureParameters(ref parameters);
				// When the set options fit no registered combination, the load is retried with the
				// extended-criteria procedure, which accepts any subset of the options.
				if(((VaultObjectBase) filter).MessageNumber != 0) // there were validation issues
				{
					filter.GetProcedureParameters(SP_GETORDERSBYEXTENDEDCRITERIA, ref parameters);
					spName = SP_GETORDERSBYEXTENDEDCRITERIA;
					// Only when the extended procedure also rejects the filter does the load stop.
					// It copies the filter's message under code 1000 and never touches the
					// database.
					if(((VaultObjectBase) filter).MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = ((VaultObjectBase) filter).MessageText;
						messageCode = ((VaultObjectBase) filter).MessageCode;
						messageParams = ((VaultObjectBase) filter).MessageParams;
						return;
					}
				}
				// The accessor is created only after validation passes, so a rejected filter opens
				// no connection.
				sqlRunner = new SqlAccessor(ConnectionStringKey);

				methodResult = "Getting the data reader for the current filter.";
				reader= sqlRunner.RunSPReturnDataReader(spName, ref parameters);


				methodResult = "Fill the collection from the reader.";
				Fill(reader);
				
				// check for fill messages
				if(messageNumber != 0)
				{
					return;
				}

				methodResult = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported as message 1010, not as an exception, and Loaded
				// stays false.
				if(List.Count  == 0)
				{
					// No order details found for inputted values.
					messageNumber = 1010;
					messageText = "No Order Details match the current selection.";
					messageCode = "Business.Commerce.Orders.Load.OrderDetailsNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch(VaultException ex)
			{
				// VaultExceptions are handled and rethrown as they are, so they are not wrapped a
				// second time below.
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
			finally
			{
				// The reader is closed in the finally block, so it is also closed on the early
				// returns and when an error occurs.
				if(reader != null) reader.Close();
				reader = null;
			}
		}

		/// <summary>
		/// Loads the collection based on the set filters
		/// </summary>
		/// <param name="loadDetails">The details that the load should also load.</param>
		public void Load(uint loadDetails)
		{
			string methodResult = "";
			try
			{
				// The details must be loaded before the orders, because Fill attaches details to
				// each order only when orderDetails already holds items.
				if((loadDetails & AssociatedObjects.OrderDetails) != 0)
				{
					methodResult = "Loading order details for the account";
					LoadOrderDetails();
					// When loading the details fails, the orders are not loaded, and the details
					// message is left for the caller.
					if(messageNumber != 0)
					{
						return;
					}
				}
				methodResult = "Loading list of Orders";
				Load();
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
		}

		/// <summary>
		/// Dummying up a method to allow this base to be constructed, need to modify to include orderDetails
		/// as well and correct API interface.
		/// </summary>
		public virtual void Save()
		{
			throw new NotImplementedException("The Orders.Save method is not implemented");
		}
		#endregion

		#region Protected methods
		/// <summary>
		/// The order details objects will be loaded via this method if needed.
		/// </summary>
		protected virtual void LoadOrderDetails()
		{
			string methodResult = "";
			try
			{
				methodResult = "Loading order details for account";
				// Details can be loaded only for an account. Without an account id, message 1000
				// is set and nothing is queried.
				if(Filter.IsSet(FilterOptions.AccountId)) // we have the account id loaded
				{
					// Clear the details filter so that criteria from an earlier load do not carry
					// over.
					orderDetails.Filter.Clear();
					orderDetails.Filter.Add(1, 
						(int) Filter[FilterOptions.AccountId]);
					// The dates are passed on only when both are set. A single start or end date
					// loads the details for the whole account.
					if(Filter.IsSet(FilterOptions.StartDate) && Filter.IsSet(FilterOptions.EndDate))
					{
						orderDetails.Filter.Add(4, 
							(DateTime) Filter[FilterOptions.StartDate]);
						orderDetails.Filter.Add(8, 
							(DateTime) Filter[FilterOptions.EndDate]);
					}
					orderDetails.Load();
					if(orderDetails.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = orderDetails.MessageText;
						messageCode = orderDetails.MessageCode;
						messageParams = orderDetails.MessageParams;
					}
				}
				else
				{
					// you have to have the account id or customer id (future requirement) to obtain orders
					messageText = "Account Id must be set to load the orders and details.";
					messageCode = "Business.Commerce.Orders.LoadOrderDetails.AccountIdNotSpecified";
					messageNumber = 1000;
				}
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
		}

		/// <summary>
		/// Loads the Orders collection based of passed in account
		/// </summary>
		[Obsolete("Instead set Filter then Load()", false)]
		protected virtual void LoadByAccount(int accountId, bool getDetails)
		{
			string methodResult = "";
			try
			{
				//Set the local variables so the code works
				this.GetOrderDetailsFilter = getDetails;

				methodResult = "Obsolete method called, delegating the call to Load()";
				filter.Clear();
				// Clear the filter first, so that only the given arguments take part in Load.
				filter.Add(FilterOptions.AccountId, accountId);
				Load(this.GetOrderDetailsFilter ? AssociatedObjects.OrderDetails : AssociatedObjects.None);
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
		}
		/// <summary>
		/// Loads the Orders collection based of passed in account and date criteria
		/// </summary>
		[Obsolete("Instead set Filter then Load()", false)]
		protected virtual void LoadByAccount(int accountId, System.DateTime startDate, 
			System.DateTime endDate, bool getDetails)
		{
			string methodResult = "";
			try
			{
				//Set the local variables so the code works
				this.GetOrderDetailsFilter = getDetails;

				methodResult = "Obsolete method called, delegating the call to Load()";
				filter.Clear();
				filter.Add(FilterOptions.AccountId, accountId);
				filter.Add(FilterOptions.StartDate, startDate);
				filter.Add(FilterOptions.EndDate, endDate);
				Load(this.GetOrderDetailsFilter ? AssociatedObjects.OrderDetails : AssociatedObjects.None);
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
		}
		/// <summary>
		/// Loads the object based on any criteria that is not a compound primary key
		/// </summary>
		[Obsolete("Instead set Filter then Load()", false)]
		protected virtual void LoadExtendedCriteria()
		{
			string methodResult = "";
			try
			{
				methodResult = "Obsolete method called, delegating the call to Load()";
				Load();
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
		}
		/// <summary>
		/// Fills the collection with Orders
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string methodResult = "";
			Order currentOrder = null;
			try
			{
				methodResult = "Filling order objects.";
				// Each row becomes one order through the factory, so a derived factory can supply
				// a subclass of Order.
				while(reader.Read())  // create all the orders from the reader
				{
					currentOrder = Factory.CurrentFactory.CreateOrder();
					currentOrder.SetValues(reader);
					// orderDetails lives as long as this collection, so details loaded by an
					// earlier Load(uint) are still attached on later loads.
					if(orderDetails.Count > 0) // there are details loaded
					{
						methodResult = "Filling detail records associated with order: "+currentOrder.OrderId.ToString();
						currentOrder.FillAssociations(ref orderDetails);
					}
					Add(currentOrder);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
		}
		/// <summary>
		/// Fills the collection with Orders
		/// </summary>
		[Obsolete("Use Fill(SqlDataReader) instead.", false)]
		protected virtual void Fill(SqlDataReader reader, int accountId, bool getDetails)
		{
			string methodResult = "";
			try
			{
				// DateTime.MinValue stands for "no date" in the overload this call delegates to.
				this.Fill(reader, accountId, DateTime.MinValue, DateTime.MinValue, getDetails);
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
		}
		/// <summary>
		/// Fills the collection with Orders
		/// </summary>
		[Obsolete("Use Fill(SqlDataReader) instead.", false)]
		protected virtual void Fill(SqlDataReader reader, int accountId, System.DateTime startDate, 
			System.DateTime endDate, bool getDetails)
		{
			string methodResult = "";
			Order tempOrder = null;
			OrderDetails tempDetails = null;
			try
			{
				// The details are loaded once, before the rows are read, and are then shared by
				// all orders in this fill.
				if (getDetails) // load the details collection
				{
					methodResult = "Filling associated details";
					tempDetails = Factory.CurrentFactory.CreateOrderDetails();
					tempDetails.Filter.Add(1, accountId);
					// A date is added to the details filter only when it differs from MinValue, so
					// either bound can be left out on its own.
					if (startDate != DateTime.MinValue)
					{
						tempDetails.Filter.Add(4, startDate);
					}
					if (endDate != DateTime.MinValue)
					{
						tempDetails.Filter.Add(8, endDate);
					}
					tempDetails.Load();
				}
				methodResult = "Filling order objects.";
				while(reader.Read()) // create all the orders
				{
					// create the object and set the data
					tempOrder = Factory.CurrentFactory.CreateOrder();
					tempOrder.SetValues(reader);
					if(getDetails)
					{
						methodResult = "Filling detail records associated with order: "+tempOrder.OrderId.ToString();
						tempOrder.FillAssociations(ref tempDetails);
					}
					Add(tempOrder);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodResult, true, false);
			}
			finally
			{
				tempOrder = null;
				tempDetails = null;
			}
		}

		#endregion

		#region VaultCollection Implementation
		#region sorting
		/// <summary>
		/// The compare method that is used for sorting collection objects.  This method works with 
		/// the SortOptions to provide stong typed sorts for a collection
		/// </summary>
		/// <param name="x">Object x instance</param>
		/// <param name="y">Object y instance</param>
		/// <returns>integer value indicating comparison results</returns>
		public override int Compare(object x, object y)
		{
			string objectIndex = "";
			int retValue = 0;
		try
		{
			objectIndex = "Looping through sort options";
			// The sort options are applied in order. A later option is used only when all earlier
			// ones tie, and a result of 0 means a full tie.
			foreach(SortOptions sortOption in sortOptions)
			{
				switch(sortOption)
				{
					case SortOptions.OrderDateAsc:
						retValue = ((Order)x).OrderDate.CompareTo(( (Order)y).OrderDate);
						break;
					case SortOptions.OrderDateDesc:
						retValue = ((Order)y).OrderDate.CompareTo(((Order)x).OrderDate);
						break;
					case SortOptions.OrderLastNameAsc:
						// LastName.CompareTo throws when x has a null LastName. The exception is
						// then wrapped below.
						retValue = ((Order)x).LastName.CompareTo(((Order)y).LastName);
						break;
					case SortOptions.OrderLastNameDesc:
						retValue = ((Order)y).LastName.CompareTo(((Order)x).LastName);
						break;
					case SortOptions.OrderAccountIdAsc:
						retValue = ((Order)x).AccountId.CompareTo(((Order)y).AccountId);
						break;
					case SortOptions.OrderAccountIdDesc:
						retValue = ((Order)y).AccountId.CompareTo(((Order)x).AccountId);
						break;
					case SortOptions.OrderCustomerIdAsc:
						retValue = ((Order)x).CustomerId.CompareTo(((Order)y).CustomerId);
						break;
					case SortOptions.OrderCustomerIdDesc:
						retValue = ((Order)y).CustomerId.CompareTo(((Order)x).CustomerId);
						break;
					// Unknown options keep the previous result, so they do not break a tie.
					default:
						break;
				}
				if(retValue != 0)
				{
					break;
				}
			}
			return retValue;
		}
		catch(Exception e)
		{
			throw new VaultException(e, "", objectIndex, true, false);
		}
		}
		#endregion
		#endregion
	}
}
