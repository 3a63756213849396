/*
 * Reads order-detail status history rows from the database into a sortable collection of
 * OrderDetailHistory objects. The OrderDetailHistories constructor sets up a VaultFilter that ties
 * the OrderDetailID option to a stored procedure. Load asks that filter for the procedure name and
 * parameters, runs the procedure through SqlAccessor, and Fill turns each reader row into an item
 * through the factory and SetValues. Outcomes are reported through the inherited message fields,
 * and Loaded becomes true only after a run that returns at least one row. OrderDetailHistory holds
 * one row and can build save parameters, but its own Load and Save entry points throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// OrderDetailHistories object.
	/// </summary>
	public class OrderDetailHistories : VaultCollectionBase, iVaultDataCollection
	{
		#region Enums
		/// <summary>
		/// Sort keys used by Compare. Each Asc/Desc pair sorts on the same property, and the Desc
		/// case gets its order by swapping the two operands.
		/// </summary>
		public enum SortOptions
		{
			OrderDetailHistoryIdAsc = 1,
			OrderDetailHistoryIdDesc = 2,
			OrderDetailIdAsc = 3,
			OrderDetailIdDesc = 4,
			CreateDateAsc = 5,
			CreateDateDesc = 6,
			OrderStatusDateAsc = 7,
			OrderStatusDateDesc = 8

		}
		#endregion
		#region FilterOptions Class
		/// <summary>
		/// Adds OrderDetailID to the base filter option ids and keeps a name table that holds both
		/// the inherited names and this one.
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			public const int OrderDetailID = 1;

			static private Hashtable names;

			static FilterOptions()
			{
				// The inherited table is cloned, so adding this class's option leaves the base
				// Names table unchanged.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				// Hashtable.Add throws on a key that already exists, so OrderDetailID must not
				// reuse a value already in the inherited table, or type initialization fails.
				names.Add(OrderDetailID, "OrderDetailID");
			}

			static public Hashtable Names
			{
				get
				{
					return names;
				}
			}

			/// <summary>
			/// Looks up the registered name for an option id; for example
			/// GetName(FilterOptions.OrderDetailID) gives "OrderDetailID", and an unregistered id
			/// yields an empty string rather than an exception.
			/// </summary>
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
		/// Virtual so a subclass can point the OrderDetailID filter at another stored procedure;
		/// BuildFilterCombinations reads it during construction.
		/// </summary>
		protected virtual string SP_GETBYORDERDETAILIDNAME
		{
			get
			{
				return "GetOrderDetailHistoryListByOrderDetailId";
			}
		}
		private const string ORDERDETAILHISTORYIDPARAM = "@OrderDetailHistoryID";
		private const string ORDERDETAILIDPARAM = "@OrderDetailID";
		private const string ORDERSTATUSIDPARAM = "@OrderStatusID";
		private const string CREATEDTPARAM = "@CreateDt";
		private const string ORDERSTATUSDTPARAM = "@OrderStatusDt";
        #endregion

		#region Instance Variables
		/// <summary>
		/// Chooses the stored procedure and its parameter values for Load; it is created and
		/// configured once, in the constructor.
		/// </summary>
		protected Obvifen.PRIVAVEX.Vault.Toolkit.VaultFilter filter;
		/// <summary>
		/// Reset to false at the start of every Load and set true only when the load returned at
		/// least one row.
		/// </summary>
		protected bool loaded = false;
		protected int orderDetailID = 0;
		#endregion

		#region Initialization
		/// <summary>
		/// Both builder calls are virtual and run from this constructor, so a subclass override
		/// executes before any subclass constructor body has run and cannot rely on fields that
		/// body sets.
		/// </summary>
		public OrderDetailHistories()
		{
			filter = Factory.CurrentFactory.CreateOrderDetailHistoriesFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}
		protected virtual void BuildFilterParameters()
		{
			// Maps the OrderDetailID option to the @OrderDetailID input parameter, an Int of size
			// 4.
			filter.Parameters.Add(FilterOptions.OrderDetailID, ORDERDETAILIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
		}
		protected virtual void BuildFilterCombinations()
		{
			// Registers the stored procedure under the OrderDetailID option; Load later gets the
			// procedure name back from filter.GetProcedureParameters.
			filter.Combinations.Add(SP_GETBYORDERDETAILIDNAME, FilterOptions.OrderDetailID);
		}
		#endregion

		#region Public Properties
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
		/// Returns the new item's index, as IList.Add does. Any failure is rethrown as a
		/// VaultException that carries the step description.
		/// </summary>
		public virtual int Add(OrderDetailHistory orderDetailHistory)
		{
			string errorDesc = "";

			try
			{
				errorDesc = "Adding OrderDetailHistory object to collection";
				return this.List.Add(orderDetailHistory);
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", errorDesc, true, false);
			}

		}
		/// <summary>
		/// Read-only typed access. An out-of-range index, or an item of another type, surfaces as a
		/// VaultException whose description includes the requested index.
		/// </summary>
		public OrderDetailHistory this[int index]
		{
			get
			{
				string errorDesc = "";
				try
				{
					errorDesc = "Retrieving OrderDetailHistory object from index: " + index.ToString();
					return (OrderDetailHistory)(this.List[index]);
				}
				catch(Exception e)
				{
					throw new VaultException(e, "", errorDesc, true,  false);
				}
			}
		}

        #endregion

        #region Load Methods
        /// <summary>
        /// Loads OrderDetailHistory object.
        /// </summary>
        public virtual void Load()
		{
			SqlAccessor accessor = null;
			SqlDataReader reader = null;

			ArrayList procedureParameters = null;

			string errorDesc = "";


			try
			{
				// All state from a previous load, including messages and items, is cleared first,
				// so a failed or empty run never leaves stale rows or a stale Loaded flag.
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				Clear();

				errorDesc = "Creating object instance";

				procedureParameters = new ArrayList();
				// The filter fills procedureParameters and returns the name of the procedure to
				// run; if it cannot build a request, it records a message instead.
				string spName = filter.GetProcedureParameters(ref procedureParameters);

				// A filter message stops the load before any database work. It is reported as
				// message number 1000 with the filter's text, code and parameters, and leaves the
				// collection empty and Loaded false.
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

				// If Fill left a message, the method returns here, so Loaded stays false.
				if(messageNumber != 0) return;

				errorDesc = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is not an exception: it sets message 1010 and leaves Loaded
				// false, while one or more rows set Loaded true.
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
                // A VaultException from a deeper call is handled and rethrown as the same object;
                // any other exception is wrapped with errorDesc, which names the last step
                // reached.
                ve.Handle(ve);
                throw ve;
            }
            catch (Exception e)
			{
				throw new VaultException(e, "", errorDesc, true, false);
			}
			finally
			{
				// Runs whether the load succeeded, returned early or threw. On the early
				// filter-message return the reader is still null, so nothing is closed.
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
        /// <summary>
        /// Reads until the reader is exhausted. Each row gets a new factory-created item, filled by
        /// SetValues(SqlDataReader) and appended through Add, so items keep the procedure's row
        /// order. If a later row fails, the earlier rows stay in the collection.
        /// </summary>
        protected virtual void Fill(SqlDataReader reader)
		{
			string errorDesc = "";

			OrderDetailHistory orderDetailHistory = null;

			try
			{
				while(reader.Read())
				{
					orderDetailHistory = Factory.CurrentFactory.CreateOrderDetailHistory();
					orderDetailHistory.SetValues(reader);
					Add(orderDetailHistory);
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
				orderDetailHistory = null;
			}

		}

        #endregion

        #region Overrides
		/// <summary>
		/// Multi-key comparison driven by the inherited sortOptions list: keys are tried in list
		/// order and the first non-zero result decides. Example: with [CreateDateDesc,
		/// OrderDetailHistoryIdAsc] and two items of equal CreateDate with ids 5 and 7, the first
		/// key gives 0 and the second gives 5.CompareTo(7) = -1, so the item with id 5 sorts first.
		/// An empty list returns 0. Operands that are not OrderDetailHistory fail the cast and are
		/// rethrown as a VaultException.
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
						case	SortOptions.OrderDetailHistoryIdAsc:
							i = ((OrderDetailHistory)x).OrderDetailHistoryId.CompareTo(((OrderDetailHistory)y).OrderDetailHistoryId);
							break;
						case	SortOptions.OrderDetailHistoryIdDesc:
							// Descending keys swap the operands instead of negating the result.
							i = ((OrderDetailHistory)y).OrderDetailHistoryId.CompareTo(((OrderDetailHistory)x).OrderDetailHistoryId);
							break;
						case	SortOptions.OrderDetailIdAsc:
							i = ((OrderDetailHistory)x).OrderDetailId.CompareTo(((OrderDetailHistory)y).OrderDetailId);
							break;
						case	SortOptions.OrderDetailIdDesc:
							i = ((OrderDetailHistory)y).OrderDetailId.CompareTo(((OrderDetailHistory)x).OrderDetailId);
							break;
						case	SortOptions.CreateDateAsc:
							i = ((OrderDetailHistory)x).CreateDate.CompareTo(((OrderDetailHistory)y).CreateDate);
							break;
						case	SortOptions.CreateDateDesc:
							i = ((OrderDetailHistory)y).CreateDate.CompareTo(((OrderDetailHistory)x).CreateDate);
							break;
						case	SortOptions.OrderStatusDateAsc:
							i = ((OrderDetailHistory)x).OrderStatusDate.CompareTo(((OrderDetailHistory)y).OrderStatusDate);
							break;
						case	SortOptions.OrderStatusDateDesc:
							i = ((OrderDetailHistory)y).OrderStatusDate.CompareTo(((OrderDetailHistory)x).OrderStatusDate);
							break;

					}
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

	/// <summary>
	/// OrderDetailHistory object.
	/// </summary>
	public class OrderDetailHistory : VaultObjectBase, iVaultDataObject
	{
		#region Constants

		/// <summary>
		/// Column names read by both SetValues overloads; they must match the columns in the
		/// procedure's result set.
		/// </summary>
		private const string ORDERDETAILHISTORYIDFIELD = "OrderDetailHistoryID";
		private const string ORDERDETAILIDFIELD = "OrderDetailID";
		private const string ORDERSTATUSIDFIELD = "OrderStatusID";
		private const string ORDERSTATUSCODEFIELD = "OrderStatusCode";
		private const string ORDERSTATUSDESCRIPTIONFIELD = "OrderStatusDescription";
		private const string CREATEDTFIELD = "CreateDt";
		private const string ORDERSTATUSDTFIELD = "OrderStatusDt";

		#endregion

		#region Instance Variables

		/// <summary>
		/// The defaults mark an unset object: id 0 makes Loaded false, and BuildSaveParameters
		/// treats DateTime.MinValue on either date as no value.
		/// </summary>
		protected int orderDetailHistoryId = 0;
		protected int orderDetailId = 0;
		protected int orderStatusId = 0;
		protected string orderStatusCode = "";
		protected string orderStatusDescription = "";
		protected DateTime createDate = DateTime.MinValue;
		protected DateTime orderStatusDate = DateTime.MinValue;

		#endregion

		#region Public Properties

		public virtual int OrderDetailHistoryId
		{
			get
			{
				return orderDetailHistoryId;
			}
			set
			{
				orderDetailHistoryId = value;
			}
		}
		public virtual int OrderDetailId
		{
			get
			{
				return orderDetailId;
			}
			set
			{
				orderDetailId = value;
			}
		}
		public virtual DateTime CreateDate
		{
			get
			{
				return createDate;
			}
			set
			{
				createDate = value;
			}
		}
		public virtual int OrderStatusId
		{
			get
			{
				return orderStatusId;
			}
			set
			{
				orderStatusId = value;
			}
		}
		public virtual string OrderStatusCode
		{
			get
			{
				return orderStatusCode;
			}
			set
			{
				orderStatusCode = value;
			}
		}
		public virtual string OrderStatusDescription
		{
			get
			{
				return orderStatusDescription;
			}
			set
			{
				orderStatusDescription = value;
			}
		}
		public virtual DateTime OrderStatusDate
		{
			get
			{
				return orderStatusDate;
			}
			set
			{
				orderStatusDate = value;
			}
		}
		public virtual bool Loaded
		{
			get
			{
				// True only for a positive history id, so a new object, or one read from a row
				// whose id came back as 0, reports false.
				return orderDetailHistoryId > 0;
			}
		}

		#endregion

		#region Initialization

		public OrderDetailHistory()
		{
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Copies the items from the datarow into the objects instance variables.
		/// </summary>
		/// <param name="row">DataRowView for the current row.</param>
		/// <seealso cref="Toolkit.SetValues()"/>
		public virtual void SetValues(DataRowView row)
		{
			// errorDesc is updated before each column read, so a wrapped failure names the column
			// being read. Fields are assigned one by one, so a failure partway through leaves the
			// earlier fields already overwritten.
			string errorDesc = "";

			try
			{
				errorDesc = "Getting OrderDetailHistoryID from the datarow";
				orderDetailHistoryId = SqlAccessor.GetIntValue(row, ORDERDETAILHISTORYIDFIELD);

				errorDesc = "Getting OrderDetailID from the datarow";
				orderDetailId = SqlAccessor.GetIntValue(row, ORDERDETAILIDFIELD);

				errorDesc = "Getting OrderDetailHistory Status id from the datarow";
				orderStatusId = SqlAccessor.GetIntValue(row, ORDERSTATUSIDFIELD);

				errorDesc = "Getting OrderDetailHistory Status Code from the datarow";
				orderStatusCode = SqlAccessor.GetStringValue(row, ORDERSTATUSCODEFIELD);

				errorDesc = "Getting OrderDetailHistory Status Description from the datarow";
				orderStatusDescription = SqlAccessor.GetStringValue(row, ORDERSTATUSDESCRIPTIONFIELD);

				errorDesc = "Getting Order Create Date from the datarow";
				createDate = SqlAccessor.GetDateTimeValue(row, CREATEDTFIELD);

				errorDesc = "Getting Order Status Date from the datarow";
				orderStatusDate = SqlAccessor.GetDateTimeValue(row, ORDERSTATUSDTFIELD);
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
		}
		/// <summary>
		/// Copies the items from the datarow into the objects instance variables.
		/// </summary>
		/// <param name="reader">DataReader for the current row.</param>
		/// <seealso cref="Toolkit.SetValues()"/>
		/// <see cref="Obvifen.PRIVAVEX.DataAccess.SqlAccessor.RunSPReturnDataReader">
		/// RunSPReturnDataReader method in the SqlAccessor class in the mlmdbaccessor assembly.</see>
		public virtual void SetValues(SqlDataReader reader)
		{

			// Reads the same seven columns, in the same order, as the DataRowView overload, but
			// from the reader's current row. The caller must have moved onto a row with Read
			// first, as Fill does.
			string errorDesc = "";

			try
			{
				errorDesc = "Getting OrderDetailHistoryID from the dataset";
				orderDetailHistoryId = SqlAccessor.GetIntValue(reader, ORDERDETAILHISTORYIDFIELD);

				errorDesc = "Getting OrderDetailID from the dataset";
				orderDetailId = SqlAccessor.GetIntValue(reader, ORDERDETAILIDFIELD);

				errorDesc = "Getting OrderDetailHistory Status id from the dataset";
				orderStatusId = SqlAccessor.GetIntValue(reader, ORDERSTATUSIDFIELD);

				errorDesc = "Getting OrderDetailHistory Status Code from the dataset";
				orderStatusCode = SqlAccessor.GetStringValue(reader, ORDERSTATUSCODEFIELD);

				errorDesc = "Getting OrderDetailHistory status Description from the dataset";
				orderStatusDescription = SqlAccessor.GetStringValue(reader, ORDERSTATUSDESCRIPTIONFIELD);

				errorDesc = "Getting Order Create Date from the dataset";
				createDate = SqlAccessor.GetDateTimeValue(reader, CREATEDTFIELD);

				errorDesc = "Getting Order Status Date from the dataset";
				orderStatusDate = SqlAccessor.GetDateTimeValue(reader, ORDERSTATUSDTFIELD);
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
		}
		public virtual void Load()
		{
			// This type offers no direct load or save: these entry points throw
			// NotSupportedException, and instances get their values through SetValues.
			throw new NotSupportedException();
		}
		public virtual void Save()
		{
			throw new NotSupportedException();
		}
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region Save Methods

		/// <summary>
		/// Creates arraylist of parameters to be used with the insert stored procedure.
		/// </summary>
		/// <param name="parameters">If null initializes the parameters to a new arraylist. </param>
		/// <returns>Updated copy of the parameters parameter.</returns>
		/// <seealso cref="ToolkitObject.BuildSaveNewParameters">BuildSaveParameters in Toolkit</seealso>
		protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
		{
			string errorDesc = "";

			try
			{
				errorDesc = "Building parameters for insert";
				// parameters must already be a list; a null reference fails inside
				// BuildSaveParameters and comes back as a VaultException.
				BuildSaveParameters(ref parameters);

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
		}
		/// <summary>
		/// Creates arraylist of parameters to be used with the update stored procedure.
		/// </summary>
		/// <param name="parameters">
		/// If null initializes the parameters to a new arraylist.
		/// Any current values in the will remain.
		/// </param>
		/// <returns>Updated copy of the parameters parameter.</returns>
		/// <seealso cref="ToolkitObject.BuildSaveExistingParameters">BuildSaveParameters in Toolkit</seealso>
		protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
		{
			string errorDesc = "";

			try
			{
				errorDesc = "Building parameters for update";
				// For updates the record id is added first, ahead of the shared parameters that
				// BuildSaveParameters appends.
				parameters.Add(new SqlAccessor.Parameter("@OrderDetailHistoryID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, orderDetailHistoryId,4));
				BuildSaveParameters(ref parameters);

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
		}
		/// <summary>
		/// Builds the parameters that need to be supplied for both inserts and updates.
		/// </summary>
		/// <param name="parameters">
		/// If null initializes the parameters to a new arraylist.
		/// Any current values in the will remain.
		/// </param>
		/// <returns>Updated copy of the parameters parameter.</returns>
		protected virtual void BuildSaveParameters(ref ArrayList parameters)
		{
			string errorDesc = "";

			try
			{
				errorDesc = "Building parameters for save";
				// An unset create date is replaced by the current local time and written back to
				// the field, so the object keeps the timestamp it sent.
				if(createDate == DateTime.MinValue)
				{
					createDate = DateTime.Now;
				}
				parameters.Add(new SqlAccessor.Parameter("@OrderDetailID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, orderDetailId,4));
				parameters.Add(new SqlAccessor.Parameter("@OrderStatusID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, orderStatusId,4));
				parameters.Add(new SqlAccessor.Parameter("@CreateDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, createDate,4));
				// An unset status date is sent as DBNull, so the column receives NULL instead of
				// DateTime.MinValue, which lies below the lowest value SQL Server's datetime type
				// accepts.
				if (orderStatusDate == DateTime.MinValue)
					parameters.Add(new SqlAccessor.Parameter("@OrderStatusDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, DBNull.Value, 4));
				else
					parameters.Add(new SqlAccessor.Parameter("@OrderStatusDt", SqlAccessor.DataTypes.DateTime, SqlAccessor.ParamDirections.Input, orderStatusDate, 4));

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
		}
		/// <summary>
		/// Validation and every save routine below throw NotSupportedException for this type.
		/// </summary>
		protected virtual bool IsValidForSave()
		{
			throw new NotSupportedException();		
		}
		/// <summary>
		/// Checks if the current values are valid for an existing record.
		/// </summary>
		/// <returns>True if the values are valid for a save of an existing record, otherwise false.</returns>
		protected virtual bool IsValidForSaveExisting()
		{
			throw new NotSupportedException();
		}
		protected virtual bool IsValidForSaveNew()
		{
			throw new NotSupportedException();
		}
		protected virtual void SaveNew()
		{
			throw new NotSupportedException();
		}
		protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
		{
			throw new NotSupportedException();
		}
		protected virtual void SaveExisting()
		{
			throw new NotSupportedException();
		}
		/// <summary>
		/// Saves the updates to the database for a single iVaultObject object.
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="trans"></param>
		protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
		{
			throw new NotSupportedException();
		}

        #endregion
    }
}
