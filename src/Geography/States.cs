using System;
using System.Collections;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
#region data sqlclient
using System.Data.SqlClient;
#endregion 

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Geography
{
	/// <summary>
	/// Collection of State objects
	/// </summary>
    public class States : VaultCollectionBase, iVaultDataCollection, IComparer
	{
		//Constructors
		/// <summary>
        /// Creates a new instance of the <see cref="States"/> class.
		/// </summary>
		public States():base()
		{
			// Starts empty, so until options are added Compare returns 0 for every pair and
			// sorting gives no defined order.
			this.sortOptions = new ArrayList();
		}
		/// <summary>
		/// Creates a new instance of the <see cref="States"/> class initialized 
		/// with a collection of State objects loaded from the database, if flag is set.
		/// </summary>
		/// <param name="loadItems">If true, loads a list of State objects from the database.</param>
		public States(bool loadItems) : this()
		{
			if (loadItems)
				this.Load();
		}
		/// <summary>
		/// Name of stored procedure
		/// </summary>
		protected virtual string SP_GETALLNAME
		{
			// Virtual procedure names let a subclass load from other stored procedures.
			get {return "GetStates";}
		}
		/// <summary>
		/// Name of stored procedure
		/// </summary>
		protected virtual string SP_GETALLNAMEBYCOUNTRY
		{
			get {return "GetStatesByCountryCode";}
		}

		/// <summary>
		/// Sort options for adding to the sortOptions list.
		/// </summary>
		public enum SortOptions
		{
			CodeAsc = 1,
			CodeDesc = 2,
			NameAsc = 3,
			NameDesc = 4
		}
		//Methods
		/// <summary>
		/// Loads the list of states from the database
		/// </summary>
        /// <exception cref="VaultException">
        /// Program halting exception.  
        /// </exception>
		public virtual void Load() 
		{
			SqlAccessor objSqlAccessor = null;
			ArrayList Params = null;
            SqlDataReader objReader = null;
            State objState = null;

			try
			{
				// Clearing first makes a reload replace the list rather than append to it. Rows
				// read before a failure stay in the list.
				base.Clear();

				objSqlAccessor = new SqlAccessor(ConnectionStringKey);
				Params = new ArrayList();

				objReader = objSqlAccessor.RunSPReturnDataReader(SP_GETALLNAME, ref Params);

				// Each State comes from the current factory, so a replaced factory's subtype fills
				// the list.
				while( objReader.Read( ) )
				{
					// Instantiate new state
					objState = Factory.GetCurrentFactory().CreateState();
					objState.SetValues( objReader );

					// Add the state object to the collection
					this.InnerList.Add( objState );
				}

			}
			catch (VaultException ax)
			{
				ax.Handle(ax);
				throw ax;
			}
			catch (Exception ex)
			{	
				throw new VaultException(ex, "", "Loading the state list", true, false);
			}
			finally
			{
				Params = null;
				objSqlAccessor = null;
                // The null check covers failures before the reader exists. Closing in finally runs
                // on both success and error.
                if (objReader != null)
                {
                    objReader.Close();
                    objReader = null;
                }
			}
		}
		/// <summary>
		/// Loads the list of states of a country from the database
		/// </summary>
        /// <exception cref="VaultException">
        /// Program halting exception.  
        /// </exception>
		public virtual void LoadByCountry( string CountryCd) 
		{
			SqlAccessor objSqlAccessor = null;
			ArrayList Params = null;
            SqlDataReader objReader = null;
            State objState = null;

			try
			{
				base.Clear();

				objSqlAccessor = new SqlAccessor(ConnectionStringKey);
				Params = new ArrayList();
                Params.Add(new SqlAccessor.Parameter("@CountryCode", SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, CountryCd, 50));

				objReader = objSqlAccessor.RunSPReturnDataReader(SP_GETALLNAMEBYCOUNTRY, ref Params);

				while( objReader.Read( ) )
				{
					// Instantiate new state
					objState = Factory.GetCurrentFactory().CreateState();
					objState.SetValues( objReader );

					// Add the state object to the collection
					this.InnerList.Add( objState );
				}

			}
			catch (VaultException ax)
			{
				ax.Handle(ax);
				throw ax;
			}
			catch (Exception ex)
			{	
				throw new VaultException(ex, "", "Loading the state list", true, false);
			}
			finally
			{
				Params = null;
				objSqlAccessor = null;
                if (objReader != null)
                {
                    objReader.Close();
                    objReader = null;
                }
			}
		}

		/// <summary>
		/// Returns the comparison value for sorting.
		/// Loops through sorting options until not equal.
		/// Returns that sorting comparison value.
		/// </summary>
		/// <param name="x">Any object.</param>
		/// <param name="y">Any comparable object for the type you want to sort by.</param>
		/// <returns>
		/// Positive integer if x is greater than y.
		/// Negative integer if x is less than y.
		/// 0 if x is same as y.
		/// </returns>
        /// <exception cref="VaultException">
        /// Program halting exception.  
        /// </exception>
		public override int Compare(object x, object y)
		{
            string comment = "";
			int iComparison = 0;

			try
			{
                comment = "Looping through sort options";
				//Going through sorting options until comparison isn't 0 (is less than or greater than)
				foreach(SortOptions sortOption in this.sortOptions)
				{
					// Options are applied in list order, and the first non-zero result decides.
					// With NameAsc then CodeDesc, two states named "A" with codes "X1" and "X2"
					// come out as "X2", "X1".
					switch (sortOption)
					{
						case SortOptions.CodeAsc:
							// The casts throw for items that are not State, and a null Code or
							// Name throws. Both are wrapped in a VaultException by the catch
							// below.
							iComparison = ((State)x).Code.CompareTo(((State)y).Code);
							break;
						case SortOptions.CodeDesc:
							// Descending swaps x and y rather than negating the result.
							iComparison = ((State)y).Code.CompareTo(((State)x).Code);
							break;
						case SortOptions.NameAsc:
							iComparison = ((State)x).Name.CompareTo(((State)y).Name);
							break;
						case SortOptions.NameDesc:
							iComparison = ((State)y).Name.CompareTo(((State)x).Name);
							break;
					}//switch

					//If the first options isn't equal, no reason to go through rest of sort options.
					if (iComparison != 0)
					{
						break;
					}

				}//Loop thru options

				// Returns 0 when no options are set or every option compares equal.
				return iComparison;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "", comment, true, false);
			}
		}

	}
}
