using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Geography
{
	/// <summary>
	/// This is the collection class used to manage the Country objects in 
	/// the Vault database.
	/// </summary>
	/// <remarks>
	/// This class derives from the VaultCollectionBase class which in turn derives
	/// From the CollectionBase .NET object.
	/// The collection is type safe by creating a method for adding Country "items"
	/// rather than using the Item[object idx] indexer.
	/// Additionally this class implements the IComparer interface and therefore
	/// provides a Compare method in addition to the traditional Sort() method.  This
	/// is to allow for more control when doing sorts of the data.
	/// </remarks>
	public class Countries : VaultCollectionBase, iVaultDataCollection
	{
		#region Constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public Countries() : base()
		{
			// Create the filter (Every Countries class has one)
			this.filter = Factory.GetCurrentFactory().CreateCountriesFilter();

			// Add the needed parameters to the filter
			this.BuildFilterParameters();

			// Add the stored procedure combinations to the filter
			this.BuildFilterCombinations();
		}
		#endregion

		#region Private/Protected/Public Variables

		/// <summary>
		/// The filter to be used to load the collection
		///   MUST be set in the inherited constructor
		/// </summary>
		protected VaultFilter filter;

		/// <summary>
		/// Flag value indicating whether or not the collection has been loaded
		///   in the Load() method
		/// </summary>
		protected bool loaded;

		#endregion

		#region Properties

		/// <summary>
		/// Name of the stored procedure used to fill the collection
		/// </summary>
		protected virtual string SP_GETALLNAME { get { return "GetCountryListAll"; } }

		#endregion

		#region Methods

		/// <summary>
		/// This method prepares the filter by building the parameter
		///   objects for the various filter options
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
		}

		/// <summary>
		/// This method adds valid filter combinations to the filter
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			// Load all of the countries..
			this.filter.Combinations.Add(this.SP_GETALLNAME, 0);
		}

		/// <summary>
		/// Filter for the calling for select Country's.
		/// </summary>
		public virtual VaultFilter Filter
		{
			// Fixed at construction. Callers change filter values through it but cannot replace
			// it.
			get { return this.filter; }
		}

		/// <summary>
		/// Read-only flag indicating whether or not a collection has been loaded
		/// </summary>
		public virtual bool Loaded
		{
			get { return this.loaded; }
		}
		
		/// <summary>
		/// Will add a Country object to the collection.
		/// </summary>
		/// <param name="country">A Country object</param>
		/// <returns>index of object in collection</returns>
		public virtual int Add(Country country)
		{
			string blockName = "";
			
			try 
			{
				// Add the Country to the collection
				blockName = "Adding Country object to collection";
				// Goes through the List wrapper so the CollectionBase hooks run, and returns the
				// zero-based index.
				return this.List.Add(country);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// This method loads countries based on the current instance filter.
		/// </summary>
		/// <remarks>
		/// NOTE:  Always check the messageNumber after making the call because the<br/>
		///   method does NOT throw an exception if it doesn't locate records
		/// </remarks>		
		public virtual void Load()
		{
			// Local Variables
			SqlAccessor dataObject = null;
			SqlDataReader resultSet = null;
			ArrayList arrayParams = null;
			string blockName = "";

			try 
			{
				// Initialize the flags and clear the inner collection
				this.loaded = false;
				// Messages and items are reset before the filter is consulted, so a previous
				// Load's warning or rows never carry over.
				this.messageNumber = SUCCESS;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				// Any early return below leaves loaded false.
				this.Clear();

				// Assign a block name for troubleshooting purposes
				blockName = "Creating object instance";

				// Create an arraylist to hold arguments for the
				arrayParams = new ArrayList();

				// Set the filter parameters before accessing the filter object
				string procedureName = this.filter.GetProcedureParameters(ref arrayParams);
				
				// See if there were any problems with the filter object
				//   If so then raise the warning back to the consumer.
				if (this.filter.MessageNumber != SUCCESS)
				{
					// A filter problem becomes warning 1000 with the filter's text, code and
					// parameters. No query runs and nothing is thrown.
					this.messageNumber = 1000;
					this.messageText = filter.MessageText;
					this.messageCode = filter.MessageCode;
					this.messageParams = filter.MessageParams;
					return;
				}

				// Instantiate the objects
				dataObject = new SqlAccessor(this.ConnectionStringKey);
				
				// Now retreive the resultset 
				blockName = "Getting the data reader for the current filter.";
				resultSet = dataObject.RunSPReturnDataReader(procedureName, ref arrayParams);

				// And then fill this collection with the resultset
				blockName = "Looping thru the DataReader object.";
				this.Fill(resultSet);

				// Return if there were problems filling the collection..
				//		(Signal the caller by defining a warning message)
				if (this.messageNumber != SUCCESS)
				{
					// A warning from Fill leaves the rows read before the failing one in the
					// collection, with loaded false.
					return;
				}
			
				// After the Countries have been filled for the collection we should
				//   make a check to see if any Countries were found to add to the collection
				blockName = "Checking the item count of the collection to determine if the collection is loaded.";
				// No rows gives warning 1010, not an exception. Loaded is true only when at least
				// one country was added.
				if (this.List.Count == 0) 
				{
					// No records were found so we set a warning
					this.messageNumber = 1010;
					this.messageText = "No countries match the current selection.";
					this.messageCode = "Business.Geography.Countries.Load.CountriesNotFound";
				}
				else 
				{
					// Flag that the collection has now been successfully loaded
					this.loaded = true;
				}
			}
			catch (VaultException exc)
			{
				// Set the call stack and pass exception back to caller
				exc.Handle(exc, "");
				// Rethrown without rewrapping so the inner block name is kept.
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
			finally 
			{
				// Perform any required cleanup work
				if (resultSet != null)
				{
					// Fill never closes the reader, so it is closed here on every exit path.
					resultSet.Close();
				}
				resultSet = null;
			}
		}

		/// <summary>
		/// Method not supported for this class
		/// </summary>
		public virtual void Save()
		{
			throw new NotSupportedException();

		}

		/// <summary>
		/// Calls the Load() method.
		/// This method is obsolete and will be removed after all classes
		///   have been converted to use the new Load() signature.
		/// </summary>
		/// <remarks>Consumers of this class should clear the filter and then<br/>
		/// call Load()</remarks>
		[Obsolete("Clear filter and call Load() instead", false)]
		protected virtual void LoadAll()
		{
			string blockName = "";

			try 
			{
				// Assign a block name for troubleshooting purposes
				blockName = "Obsolete method called, delegating the call to Load()";

				// Call the filter's clear method and then Load()
				this.filter.Clear();
				// With the filter cleared no parameters are set, which matches the no-parameter
				// combination for the all-countries procedure.
				this.Load();
			}
			catch (VaultException exc)
			{
				// Set the call stack and pass exception back to caller
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc) 
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}
		
		/// <summary>
		/// The fill method populates the inner list based upon the filter that is current.
		///   This method will work in conjunction with the code in Load().  The SqlDataReader
		///   will not be closed by this method.  This method should NEVER be called independently, 
		///   as Country objects in an unstable state could occur.
		/// </summary>
		/// <remarks>Stand alone use of this method should be avoided if possible.  The Load()
		///  method is the preferred method.  Code is only visible for inheritors of the
		///  the class.</remarks>
		/// <param name="reader">A data reader that is ready to enumerate.</param>
		protected virtual void Fill(SqlDataReader reader)
		{
			// Local Variables
			string blockName = "";
			Country country = null;
			
			try 
			{
				// Assign a block name for troubleshooting purposes
				blockName = "Filling country objects.";

				// Read the data from the resultset until there is no more...
				while (reader.Read())
				{
					blockName = "Creating country.";
					// Created through the factory so a replacement factory can supply a derived
					// Country.
					country = Factory.GetCurrentFactory().CreateCountry();

					blockName = "Setting values for new country.";
					country.SetValues(reader);

					// After the object has been filled let's check to see if there were any warnings
					//   or errors (namely a code lookup error).  We will bubble these back to the 
					//   called.
					if (country.MessageNumber != SUCCESS)
					{
						this.messageNumber   = 1000;
						this.messageText     = country.MessageText;
						this.messageCode     = country.MessageCode;
						this.messageParams   = country.MessageParams;
						// Returning stops reading. The failing country is not added, and the
						// reader is left for Load to close.
						return;
					}
					
					// Since we are looping and the results will return one row for each
					//   row in the database, we need to call our Add method to add each one to the 
					//   inner collection.
					blockName = "Adding country to collecton.";
					this.Add(country);
				}
			}
			catch (VaultException exc)
			{
				// Set the call stack and pass exception back to caller
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
			finally 
			{
				// Release the Country object
				country = null;
			}
		}

		/// <summary>
		/// This method sorts the inner list based on the current sorting options<br/>
		/// that have been set.  This method is required due to implementing IComparer.
		/// </summary>
		/// <param name="x">An instance of an item in the inner collection list</param>
		/// <param name="y">Another instance of an item in the inner collection list</param>
		/// <returns>integer value indicating an item should be at an index location ahead or after another item in the inner collection</returns>
		public override int Compare( object x, object y )
		{
			string blockName = "";
			int retVal = 0;
			
			// Perform a comparison of the two objects
			//   based on all of the sorting options
			//   that have been supplied
			try 
			{
				// Check for in our current sort options
				//   and adjust the return value accordingly
				blockName = "Looping through sort options";
				// Options apply in their listed order, and each one breaks ties from the previous
				// one; with none set, every pair compares as 0. CodeDesc then NameAsc puts "US"
				// before "CA" and orders equal codes by name.
				foreach ( SortOptions sortOption in this.sortOptions )
				{
					switch ( sortOption )
					{
						case SortOptions.CodeAsc:
							// The string comparison is culture-sensitive. A null Code on x throws
							// and is wrapped, and a null on y makes x compare as greater.
							retVal = ((Country)x).Code.CompareTo(((Country)y).Code);
							break;
						
						case SortOptions.CodeDesc:
							retVal = ((Country)y).Code.CompareTo(((Country)x).Code);
							break;
						
						case SortOptions.NameAsc:
							retVal = ((Country)x).Name.CompareTo(((Country)y).Name);
							break;
						
						case SortOptions.NameDesc:
							retVal = ((Country)y).Name.CompareTo(((Country)x).Name);
							break;
					}

					// Check to see if we have a difference in values so we can break out
					if ( retVal != 0 ) break;
				}
				
				// Return the result
				return retVal;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// Defines valid options for filtering the data for this object
		/// </summary>
		/// <remarks>The integer values need to be sequential and any inherited<br/>
		/// objects will need to work off of the max value of this enum.</remarks>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
            /// <summary>
            /// Reference to the private names list passed into the base.
            /// </summary>
            private static new Hashtable names;
            
			/// <summary>
			/// Initializes the names list.
			/// </summary>
			static FilterOptions()
			{
				// Clone the base options and create a new list adding
				//   one for each new option.  Needed to avoid compiler
				//   error with new keyword.  Must reference a private static
				//   var in the base class for the initialization as well.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
			}

			/// <summary>
			/// Returns a Hashtable of the option names
			/// </summary>
            public new static Hashtable Names
			{
				// This is the base names clone with nothing added, since Countries defines no
				// filter options of its own.
				get { return FilterOptions.names; }
			}

			/// <summary>
			/// Returns a name from index
			/// </summary>
			/// <param name="option">Option to return</param>
			/// <returns></returns>
			public new static string GetName(int option)
			{
				if (FilterOptions.names.ContainsKey(option))
				{
					return (string)FilterOptions.names[option];
				}
				else
				{
					// An unknown option yields an empty string rather than an exception.
					return "";
				}
			}
			
		}
		/// <summary>
		/// Provides list of valid options for sorting the collection
		/// </summary>
		public enum SortOptions
		{
			/// <summary>
			/// Sort by Code Primary Key (Ascending)
			/// </summary>
			CodeAsc = 1,
			/// <summary>
			/// Sort by Code Primary Key (Descending)
			/// </summary>
			CodeDesc = 2,
			/// <summary>
			/// Sort by Country name (Ascending)
			/// </summary>
			NameAsc = 3,
			/// <summary>
			/// Sort by Country name (Descending)
			/// </summary>
			NameDesc = 4
		}
		#endregion
	}
}
