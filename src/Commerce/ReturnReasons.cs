/*
 * Loads every return reason into the collection through a stored procedure, creating each item
 * through the factory and filling it with ReturnReason.SetValues from the reader. Load only
 * delegates to LoadAll. Compare orders items by walking the inherited sortOptions in sequence,
 * using later options only to break ties.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	///<summary>
	///Business Return Reason collection object for ReturnReason.
	///</summary>
	public class ReturnReasons : VaultCollectionBase , iVaultDataCollection
	{
		#region Methods
		public ReturnReasons()
		{
		}

		/// <summary>
		/// step stays empty here, so an exception wrapped by this method carries no step text.
		/// </summary>
		public virtual void Load()
		{
			string step = "";
			try
			{
				this.LoadAll();
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}
		#endregion

		#region Client methods
		public virtual void LoadAll()
		{
			string step = "";
			SqlDataReader reader = null;
			SqlAccessor sqlAccessor = null;
			ArrayList parameters = null;

			try
			{
				// The collection and message state are cleared first, so repeated loads replace
				// rather than append.
				this.Clear();
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				step = "Getting ReturnReasons";
				sqlAccessor = new SqlAccessor(this.ConnectionStringKey);
				// The list-all procedure gets an empty parameter list.
				parameters = new ArrayList();

				step = "Retrieving all ReturnReasons.";
				reader = sqlAccessor.RunSPReturnDataReader(this.SP_GETALLNAME, ref parameters);

				while (reader.Read())
				{
					// The factory decides which ReturnReason instance is built, and the virtual
					// SetValues of that instance fills it from the current row.
					ReturnReason item = Factory.CurrentFactory.CreateReturnReason();
					item.SetValues(reader);
					this.InnerList.Add(item);
				}

				// An empty result is not an error; it is reported as message 1010 with no
				// exception.
				if (this.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No ReturnReason records exist.";
					this.messageCode = "Business.Commerce.ReturnReasons.LoadAll.ReturnReasonNotFound";
				}
			}
			catch (VaultException ex)
			{
				ex.Handle(ex, "");
				throw ex;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
			finally
			{
				sqlAccessor = null;
				parameters = null;
				// The reader is closed whether the loop finished or threw.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		protected virtual string SP_GETALLNAME
		{
			get { return "GetReturnReasonListAll"; }
		}
		#endregion

		#region Sorting methods
		/// <summary>
		/// Values start at 1; the order of entries in sortOptions sets their priority.
		/// </summary>
		public enum SortOptions
		{
			CodeAsc = 1,
			CodeDesc = 2,
			DescriptionAsc = 3,
			DescriptionDesc = 4
		}

		/// <summary>
		/// The first option that gives a nonzero result decides; with options CodeAsc then
		/// DescriptionDesc and equal codes, "Zip" sorts before "Box". Descending options swap x and
		/// y. Returns 0 when every option ties or sortOptions is empty. A null Code or Description
		/// throws, and that exception is wrapped in a VaultException.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string step = "";
			int result = 0;
			try
			{
				step = "Looping through sort options";
				foreach (ReturnReasons.SortOptions option in sortOptions)
				{
					switch (option)
					{
						case ReturnReasons.SortOptions.CodeAsc:
							result = ((ReturnReason)x).Code.CompareTo(((ReturnReason)y).Code);
							break;
						case ReturnReasons.SortOptions.CodeDesc:
							result = ((ReturnReason)y).Code.CompareTo(((ReturnReason)x).Code);
							break;
						case ReturnReasons.SortOptions.DescriptionAsc:
							result = ((ReturnReason)x).Description.CompareTo(((ReturnReason)y).Description);
							break;
						case ReturnReasons.SortOptions.DescriptionDesc:
							result = ((ReturnReason)y).Description.CompareTo(((ReturnReason)x).Description);
							break;
					}
					if (result != 0)
					{
						break;
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", step);
			}
		}
		#endregion
	}
}
