/*
 * Loads every point type through one stored procedure into a list-backed collection and orders its
 * items by configurable keys. Load hands off to LoadAll, which clears the collection and its
 * message fields, reads each row into a factory-created PointType and appends it through Add. An
 * empty result is reported through the message fields, not an exception. Compare walks the
 * sortOptions list in order, so the order in which options are added decides sort precedence.
 */
namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.CurrencyEngine
{
	/// <summary> 	
	/// A class representation of a collection of <see cref="PointType"/> objects from the database.
	/// </summary>
	public class PointTypes : Toolkit.VaultCollectionBase, Toolkit.iVaultDataCollection
	{
		public PointTypes() : base()
		{
			// Starts with no sort options, so Compare returns 0 for every pair until options are
			// added.
			sortOptions = new System.Collections.ArrayList();
		}		
		
		#region methods
		/// <summary>
		/// Virtual so a subclass can point LoadAll at another procedure without rewriting the read
		/// loop.
		/// </summary>
		protected virtual string SP_GETALLNAME
		{
			get	{return "GetPointTypeList";	}
		}

		/// <summary>
		/// Takes care of loading all available point types.
		/// </summary>
		protected virtual void LoadAll()
		{
			string location = "";

			System.Data.SqlClient.SqlDataReader reader = null;
			DataAccess.SqlAccessor accessor = null;
			System.Collections.ArrayList paramList = null;
			PointType pointType = null;

			try
			{
				// Clearing items and messages first makes a repeated load replace earlier results
				// rather than append to them, and drops a stale not-found message.
				Clear();
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				// location is updated before each step so that a wrapped exception records the
				// step that failed.
				location = "Creating instances of objects";
				accessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);

				paramList = new System.Collections.ArrayList();
				

				location = "Retrieving data";
				reader = accessor.RunSPReturnDataReader(SP_GETALLNAME, ref paramList);
				while(reader.Read())
				{
					pointType = Factory.CurrentFactory.CreatePointType();

					pointType.SetValues(reader);
					this.Add(pointType);
				}

				//There definitely should be at least 1 record here....
				if(this.Count == 0)
				{
					//return some message like no records found...
					this.messageNumber = 1010;
					// With no rows the load still returns normally, so callers must check the
					// message fields to tell an empty result from a filled one.
					this.messageText = "No point type records were found.";
					this.messageCode = "Business.Commerce.CurrencyEngine.PointTypes.LoadAll.PointTypesNotFound";
				}
			}
			catch (Toolkit.VaultException ex)
			{
				// A VaultException from a deeper call is handled and rethrown unwrapped; any other
				// exception is wrapped with the current location.
				ex.Handle(ex, "");  						
				throw (ex);
			}//try...catch...
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...
			finally
			{
				paramList = null;
				accessor  = null;
				pointType = null;

				// The reader is closed here whether the loop finished or threw, and the null check
				// covers a failure before the procedure returned a reader.
				if (reader != null)
				{
					reader.Close() ;
					reader = null;
				}//if...
			}//try...finally...
		}//void LoadAll...	

		/// <summary>
		/// Loads the collection with points types.
		/// </summary>
		public virtual void Load()
		{
			string location = "";

			try
			{
				location = "Loading all PointTypes.";
				this.LoadAll();
			}
			catch (Toolkit.VaultException ex)
			{
				ex.Handle(ex, "");  						
				throw (ex);
			}//try...catch...
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...
		}//void Load...

		public virtual int Add(PointType type)
		{
			string location = "";

			try
			{
				location = "Adding PointType object to collection";
				return this.List.Add(type);
			}
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...		
		}//Add...

		public virtual void Save()
		{
			throw new System.NotImplementedException();
		}
		#endregion methods
		
		#region Sorting		
		public enum SortOptions
		{ NameAsc = 1,NameDesc=2, DescriptionAsc = 3, DescriptionDesc = 4, CodeAsc = 5, CodeDesc = 6 }

		/// <summary>
		/// The first option that gives a nonzero result decides, and later options only break ties.
		/// Example: with options NameAsc then CodeDesc, two items both named Gold with codes A and
		/// B tie on name, then CodeDesc compares B to A and puts B first. A cast to PointType fails
		/// for any other item type and surfaces as a VaultException.
		/// </summary>
		public override int Compare(object x, object y) 
		{
			string location = "";
			int	result = 0;

			try
			{
				location = "Looping through sort options";
				foreach(SortOptions sortOption in this.sortOptions)
				{
					switch(sortOption)
					{
						case SortOptions.NameAsc:
							result = ((PointType)x).Name.CompareTo(((PointType)y).Name);
							break;
						case SortOptions.NameDesc:							
							result = ((PointType)y).Name.CompareTo(((PointType)x).Name);
							break;
						case SortOptions.DescriptionAsc:
							result = ((PointType)x).Description.CompareTo(((PointType)y).Description);
							break;
						case SortOptions.DescriptionDesc:
							result = ((PointType)y).Description.CompareTo(((PointType)x).Description);
							break;
						case SortOptions.CodeAsc:
							result = ((PointType)x).Code.CompareTo(((PointType)y).Code);
							break;
						case SortOptions.CodeDesc:
							result = ((PointType)y).Code.CompareTo(((PointType)x).Code);
							break;
					}//switch...

					if(result !=0)
					{
						break;
					}//if...
				}//foreach

				return result;
			}
			catch (System.Exception ex)
			{
				throw new Toolkit.VaultException(ex,"",location,true,false);
			}//try...catch...
		}//Compare...
		#endregion Sorting		
	}//PointTypes...	
}//namespace...
