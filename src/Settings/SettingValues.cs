/*
 * Holds a list of SettingValue items that are loaded through stored procedures and saved one
 * customer setting at a time. Load picks LoadByCustomer when CustomerIDFilter is nonzero and
 * LoadAll otherwise. Both clear the list, read rows through a data reader, build each item through
 * Factory.CurrentFactory and set message 1010 when no rows come back. The parameterless
 * SaveCustomerSettingValues passes a null connection and a null transaction by ref to its
 * overload, which hands them to each item. It then finalizes whatever the overload's calls left in
 * them. Each failure is wrapped in a VaultException that carries the errorStep text of the step
 * that failed.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Settings
{
	/// <summary>
	/// 
	///		<para><b>Change Log</b></para>
	///
	///		<list type="table">
	///			<listheader>
	///				<term>Date</term>
	///				<description>Description</description>
	///			</listheader>
	///			<item>
	///				<term><b>2007/10/01</b></term>
	///				<description>Template Created</description>
	///			</item>
	///		</list>
	/// </summary>
	public class SettingValues : VaultCollectionBase, iVaultDataCollection
	{
		#region Properties

		/// <summary>
		/// Zero means no customer filter, so Load falls through to LoadAll.
		/// </summary>
		protected int customerIDFilter = 0;


		public int CustomerIDFilter
		{
			get { return customerIDFilter; }
			set { customerIDFilter = value; }
		}


		#endregion

		/// <summary>
		/// Sorting options for the collection
		/// </summary>
		public enum SortOptions 
		{
			/// <summary>
			/// Sort by Name Ascending
			/// </summary>
			NameAsc = 1,
			/// <summary>
			/// Sort by Name Descending
			/// </summary>
			NameDesc = 2
		}


		/// <summary>
		///	Constructor
		/// </summary>
		public SettingValues() : base()
		{
			// The list starts empty, so Compare returns 0 for every pair until options are added.
			sortOptions = new ArrayList();
		}


		/// <summary>
		/// Walks the list in order and returns the first item whose Code equals settingCode under
		/// ordinal, case-sensitive string equality. It returns null when nothing matches.
		/// </summary>
		public virtual SettingValue FindByCode(string settingCode)
		{
			string errorStep = "";

			try
			{
				errorStep = "Searching list of settingValues";
				foreach (SettingValue tmp in this.List)
					if (tmp.Code == settingCode)
						return tmp;
				
				return null;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"", errorStep, true, false);
			}
			finally
			{
			}
		}


		#region iVaultDataCollection Members

		/// <summary>
		/// SP for getting list for a customer
		/// </summary>
		protected virtual string SP_GETBYCUSTOMERID
		{
			get { return "GetSettingValueListByCustomerID"; }
		}


		/// <summary>
		/// SP for getting all
		/// </summary>
		protected virtual string SP_GETALL
		{
			get { return "GetSettingValueListAll"; }
		}


		/// <summary>
		/// Loads the SettingValues based on current sorting and filter options
		/// </summary>
		public virtual void Load()
		{
			string errorStep = "";

			try
			{
				// Load SettingValues
				if (this.CustomerIDFilter != 0)
				{
					// The errorStep text is set before the call, so an exception that is not a
					// VaultException gets wrapped with the branch that was running.
					errorStep = "Loading SettingValues by Customer";
					LoadByCustomer();
				}
				else
				{
					errorStep = "Loading all SettingValues";
					LoadAll();
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"", errorStep, true, false);
			}
		}

		/// <summary>
		/// Saving the whole collection is not supported
		/// </summary>
		public virtual void Save()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Save the SettingValues collection
		/// </summary>
		public virtual void SaveCustomerSettingValues()
		{
			string errorStep = "";
			// Resets the message state so that after the save it reflects only this call.
			this.messageNumber = 0;
			this.messageText = "";
            this.messageCode = "";
			this.messageParams.Clear();

			SqlConnection conn = null;
			SqlTransaction trans = null;
			SqlAccessor db = null;
			bool success = true;

			try
			{
				db = new SqlAccessor();

				errorStep = "Saving SettingValue objects";
				// conn and trans start null and are passed by ref. Whatever they hold when the
				// call returns or throws is finalized in the finally block below.
				SaveCustomerSettingValues(ref conn, ref trans);
				// Besides exceptions, a nonzero messageNumber (1000 from the overload) also counts
				// as failure, so the transaction is finalized with success false.
				if (this.messageNumber != 0)
					success = false;
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				success = false;
				throw ex;
			}
			catch(Exception ex)
			{
				success = false;
				throw new VaultException(ex,"", errorStep, true, false);
			}
			finally
			{
				// Runs on success and on exceptions alike. The catch blocks set success to false
				// before rethrowing, so FinalizeTransaction receives the right flag.
				if (trans != null)
					db.FinalizeTransaction(ref trans, success);
				if (conn != null)
					db.FinalizeConnection(ref conn);
				trans = null;
				conn = null;
				db = null;
			}
		}

		/// <summary>
		/// Save the SettingValues collection
		/// </summary>
		public virtual void SaveCustomerSettingValues(ref SqlConnection conn, ref SqlTransaction trans)
		{
			string errorStep = "";
			// When this overload is called through the wrapper, this reset repeats the wrapper's
			// reset.
			this.messageNumber = 0;
			this.messageText = "";
            this.messageCode = "";
			this.messageParams.Clear();

			try
			{
				errorStep = "Saving CustomerSettingValue objects";
				foreach(SettingValue c in List)
				{
					// Updated for each item, so a wrapped exception names the SettingValueID being
					// saved.
					errorStep = "Saving CustomerSettingValue: " + c.SettingValueID.ToString();
					c.SaveCustomerSettingValue(ref conn, ref trans);
					if (c.MessageNumber != 0)
					{
						// The first item that reports a message stops the loop, so later items are
						// not saved. The collection always reports 1000 but copies the item's text
						// and code. For example, an item reporting 5 leaves the collection with
						// 1000 and that item's text. The item's MessageParams reference is
						// assigned rather than copied.
						this.messageNumber = 1000;
						this.messageText = c.MessageText;
                        this.messageCode = c.MessageCode;
                        this.messageParams = c.MessageParams;
						return;
					}
				}				
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"", errorStep, true, false);
			}
		}

		#endregion


		#region Protected methods

		public virtual int Add(SettingValue settingValue)
		{
			string errorStep = "";

			try
			{
				errorStep = "Adding SettingValue object to collection";
				return this.List.Add(settingValue);
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"", errorStep, true, false);
			}
		}

		/// <summary>
		/// Load
		/// </summary>
		protected virtual void LoadByCustomer()
        {
        	string errorStep = "";
			SqlDataReader reader = null;
        	SqlAccessor accessor = null;
        	ArrayList rgList = null;
			SettingValue tmp = null;

        	try
        	{
				this.Clear();
				this.messageNumber = 0;
				this.messageText = "";

        		errorStep = "Creating instances of objects";
				accessor = new SqlAccessor();
				rgList = new ArrayList();

				errorStep = "Retrieving data";
        		// Passes CustomerIDFilter as a 4-byte Int input parameter to the by-customer
        		// procedure.
        		rgList.Add(new Obvifen.PRIVAVEX.DataAccess.SqlAccessor.Parameter("@CustomerID", SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, this.CustomerIDFilter, 4));
        		reader = accessor.RunSPReturnDataReader(this.SP_GETBYCUSTOMERID, ref rgList);
				while (reader.Read())
				{
					// Each row becomes an item built by the factory and filled from the reader's
					// current row. This is the same steps that Fill performs.
					tmp = Factory.CurrentFactory.CreateSettingValue();
					tmp.SetValues(reader);
					Add(tmp);
				}

				// An empty result is reported through message 1010 rather than an exception. The
				// filter value is added under the #m#CustomerIdFilter#m# key, which the message
				// code's text can use.
				if (this.Count == 0)
				{
                    this.messageNumber = 1010;
                    this.messageText = "No records were found for customer: " + customerIDFilter.ToString();
                    this.messageCode = "Business.Setting.SettingValues.LoadByCustomer.SettingValuesNotFound";
					messageParams.Add ("#m#CustomerIdFilter#m#", this.customerIDFilter);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
        	catch(Exception ex)
        	{
        		throw new VaultException(ex,"", errorStep, true, false);
			}
			finally
			{
				rgList = null;
				tmp = null;
				accessor = null;
				// The reader is closed in finally, so it is released even when reading or building
				// an item throws.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
        }

		/// <summary>
		/// Load
		/// </summary>
		protected virtual void LoadAll()
        {
        	string errorStep = "";
			SqlDataReader reader = null;
        	SqlAccessor accessor = null;
        	ArrayList rgList = null;
        	try
        	{
				this.Clear();
				this.messageNumber = 0;
				this.messageText = "";
				
				errorStep = "Creating instances of objects";
				accessor = new SqlAccessor();
				rgList = new ArrayList();

				errorStep = "Retrieving data";
        		// rgList stays empty because the all-rows procedure is called with no parameters.
        		reader = accessor.RunSPReturnDataReader(this.SP_GETALL, ref rgList);
				Fill(reader);

				if (this.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No records were found.";
                    this.messageCode = "Business.Setting.SettingValues.LoadAll.SettingValuesNotFound";
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
        	catch(Exception ex)
        	{
        		throw new VaultException(ex,"", errorStep, true, false);
			}
			finally
			{
				rgList = null;
				accessor = null;
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
        }

		/// <summary>
		/// Fill
		/// </summary>
		/// <param name="reader"></param>
		protected virtual void Fill(SqlDataReader reader)
		{
			string errorStep = "";
			SettingValue o = null;

			try
			{
				errorStep = "Filling order objects.";
				// Appends to the existing list without clearing it. LoadAll has already cleared
				// it.
				while (reader.Read())
				{
					o = Factory.CurrentFactory.CreateSettingValue();
					o.SetValues(reader);
					Add(o);
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"", errorStep, true, false);
			}
			finally
			{
				o = null;
			}
		}


		#endregion

		/// <summary>
		/// Compare
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		public override int Compare(object x, object y)
		{
			string errorStep = "";
			int retVal = 0;
			
			try
			{
				errorStep = "Looping through sort options";
				// Each option in sortOptions is applied in order, and the first nonzero result
				// decides, so later options only break ties. With options [NameAsc], names "b" and
				// "a" give a positive result, putting "a" first. When every option ties, or no
				// options are set, the result is 0.
				foreach (SortOptions o in sortOptions)
				{
					switch (o)
					{
						case SortOptions.NameAsc:
							retVal = ((SettingValue)x).Name.CompareTo(((SettingValue)y).Name);
							break;
						case SortOptions.NameDesc:
							// Swapping the operands reverses the ascending order.
							retVal = ((SettingValue)y).Name.CompareTo(((SettingValue)x).Name);
							break;
					}
					if (retVal != 0)
						break;
				}
				return retVal;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"", errorStep, true, false);
			}
		}
	}
}
