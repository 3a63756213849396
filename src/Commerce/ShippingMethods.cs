/*
 * Loads every shipping method row from a stored procedure into a list collection and sorts it by a
 * chain of keys. Load resets the status fields, clears the list, gets a data reader through
 * SqlAccessor and passes it to Fill, which builds each item and adds it through Add. An empty
 * result sets message 1010 instead of marking the collection loaded. Compare walks sortOptions in
 * order and uses later keys only to break ties. Errors other than VaultException are wrapped in a
 * VaultException that carries the debug text of the last step reached.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;

using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	/// <summary>
	/// Sortable collection of shipping methods loaded from the database.
	/// </summary>
	public class ShippingMethods : VaultCollectionBase, IComparer, iVaultDataCollection
	{
		/// <summary>
		/// True only after a Load that returned at least one row. Load sets it to false first, so a
		/// failed or empty reload leaves it false.
		/// </summary>
		protected bool		loaded							= false;
		
		
		public ShippingMethods()
		{
		}
		
		/// <summary>
		/// Virtual, so a derived collection can supply another procedure name and reuse the same
		/// Load and Fill flow.
		/// </summary>
		protected virtual string SP_LOADALL
		{
			get{return("GetShippingMethodListAll");}
		}

		public ShippingMethod this[int index]
		{
			get
			{
				string			dbgMessage		= null;
				
				try
				{
					dbgMessage = "calling the indexer to ShippingMethods";
					// An out-of-range index from List is rethrown wrapped in a VaultException
					// rather than passed up directly.
					return((ShippingMethod)List[index]);
				}
				catch(Exception ex)
				{
					throw(new VaultException(ex, "", dbgMessage, true, false));
				}	
			}
		}

		public bool Loaded
		{
			get
			{
				return(this.loaded);
			}
		}

		public virtual int Add(ShippingMethod shipMethod)
		{
			string		debugMessage						= "";
			
			try
			{
				debugMessage = "Adding ShippingMethod object";
				return(List.Add(shipMethod));
			}
			catch(Exception e)
			{
				throw(new VaultException(e, "", debugMessage, true, false));
			}	
		}
		
		public virtual void Load()
		{
			SqlAccessor			dataAccess			= null;
			SqlDataReader	  	rdr					= null;
			ArrayList			paramList			= null;
			string				debugMessage		= "";

			try
			{
				// Status from an earlier Load is cleared so it cannot be mistaken for the result
				// of this one.
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				
				// Clearing first makes a repeated Load replace the items rather than append to
				// them.
				Clear();

				debugMessage = "Creating object instance";
				paramList = new ArrayList();
				dataAccess = new SqlAccessor(ConnectionStringKey);

				debugMessage = "Getting the data reader for the current filter.";
				rdr = dataAccess.RunSPReturnDataReader(SP_LOADALL, ref paramList);

				debugMessage = "Looping through the DataReader object.";
				this.Fill(rdr);

				// A nonzero messageNumber after Fill ends Load early, with loaded still false and
				// the empty check skipped.
				if(messageNumber != 0)
				{
					return;
				}

				debugMessage = "Checking the item count of the collection to determine if the collection is loaded.";
				// With zero rows, no exception is thrown. messageNumber becomes 1010 and loaded
				// stays false, so callers must check Loaded or the message fields.
				if(this.List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No shipping method items match the current selection.";
					messageCode = "Business.Commerce.ShippingMethods.Load.ShippingMethodNotFound";
				}
				else
				{
					this.loaded = true;
				}
			}
			catch(VaultException ex)
			{
				// A VaultException is handled and rethrown as it is, not wrapped a second time.
				ex.Handle(ex, "");
				throw(ex);
			}
			catch(Exception ex)
			{
				throw(new VaultException(ex, "", debugMessage, true, false));
			}
			finally
			{
				// Runs on every exit path, including the early return, so the reader is always
				// closed.
				if(rdr != null)
				{
					rdr.Close();
				}
				rdr = null;
			}
		}

		protected virtual void Fill(SqlDataReader reader)
		{
			string				debugMessage		= "";
			ShippingMethod		shipMethod			= null;
			
			try
			{
				while(reader.Read())
				{
					debugMessage = "Creating shipping method.";
					// Each row gets a new object from Factory.CurrentFactory, filled from the
					// current reader row. It is then added through the virtual Add, so an override
					// of Add also sees loaded items.
					shipMethod = Factory.CurrentFactory.CreateShippingMethod();

					debugMessage = "Setting values for new shipping method.";
					shipMethod.SetValues(reader);

					debugMessage = "Adding shipping method to collection.";
					Add(shipMethod);
				}
			}
			catch(VaultException ex)
			{
				ex.Handle(ex, "");
				throw(ex);
			}
			catch(Exception e)
			{
				throw(new VaultException(e, "", debugMessage, true, false));
			}
			finally
			{
				shipMethod = null;
			}
		}
		
		
		/// <summary>
		/// Sorting options for the collection.
		/// </summary>
		public enum	SortOptions
		{DescriptionAsc=1, DescriptionDesc=2, ShipTimeAsc=3, ShipTimeDesc=4, InternetDescriptionAsc=5, InternetDescriptionDesc=6, CodeAsc=7, CodeDesc=8, NameAsc=9, NameDesc=10}

		/// <summary>
		/// For example, with sortOptions [ShipTimeAsc, NameAsc] and equal ship times, the first key
		/// gives 0. Names "A" and "B" then give a negative value. The Desc cases swap x and y, and
		/// all keys tying returns 0.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string			debugMessage						= "";
			int				sortValue							= 0;

			try
			{
				debugMessage = "Looping through sort options";
				foreach(SortOptions v in sortOptions)
				{
					switch(v)
					{
						case SortOptions.CodeAsc:
							sortValue = ((ShippingMethod)(x)).Code.CompareTo(((ShippingMethod)(y)).Code);
							break;
						case SortOptions.CodeDesc:
							sortValue = ((ShippingMethod)(y)).Code.CompareTo(((ShippingMethod)(x)).Code);
							break;
						case SortOptions.DescriptionAsc:
							sortValue = ((ShippingMethod)(x)).Description.CompareTo(((ShippingMethod)(y)).Description);
							break;
						case SortOptions.DescriptionDesc:
							sortValue = ((ShippingMethod)(y)).Description.CompareTo(((ShippingMethod)(x)).Description);
							break;
						case SortOptions.InternetDescriptionAsc:
							sortValue = ((ShippingMethod)(x)).InternetDescription.CompareTo(((ShippingMethod)(y)).InternetDescription);
							break;
						case SortOptions.InternetDescriptionDesc:
							sortValue = ((ShippingMethod)(y)).InternetDescription.CompareTo(((ShippingMethod)(x)).InternetDescription);
							break;
						case SortOptions.ShipTimeAsc:
							sortValue = ((ShippingMethod)(x)).ShipTime.CompareTo(((ShippingMethod)(y)).ShipTime);
							break;
						case SortOptions.ShipTimeDesc:
							sortValue = ((ShippingMethod)(y)).ShipTime.CompareTo(((ShippingMethod)(x)).ShipTime);
							break;
						case SortOptions.NameAsc:
							sortValue = ((ShippingMethod)(x)).Name.CompareTo(((ShippingMethod)(y)).Name);
							break;
						case SortOptions.NameDesc:
							sortValue = ((ShippingMethod)(y)).Name.CompareTo(((ShippingMethod)(x)).Name);
							break;
					} //end-select

					// The first nonzero key decides the order. Later options are consulted only on
					// ties.
					if(sortValue != 0)
					{
						break;
					}
				} //end-foreach

				return(sortValue);
			}
			catch(Exception ex)
			{
				throw(new VaultException(ex, "", debugMessage, true, false));
			}
		}
	}
}
