using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.Vault;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Core.Business;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>
	/// This is the collection class used to manage the enrollment statuses in 
	/// the Vault database.
	/// </summary>
	/// <remarks>
	/// This class derives from the VaultCollectionBase class which in turn derives
	/// From the CollectionBase .NET object.
	/// The collection is type safe by creating a method for adding Enrollment "items"
	/// rather than using the Item[object idx] indexer.
	/// Additionally this class implements the IComparer interface and therefore
	/// provides a Compare method in addition to the traditional Sort() method.  This
	/// is to allow for more control when doing sorts of the data.
	/// </remarks>
	public class Enrollments : VaultCollectionBase, iVaultDataCollection
	{
		#region Constructors
		/// <summary>
		/// Public constructor.
		/// </summary>
		public Enrollments() 
		{
			// Create the filter (Every Enrollments class has one)
			filter = Factory.GetCurrentFactory().CreateEnrollmentsFilter();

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
		/// Provides public access to the VaultFilter for the class
		/// </summary>
		/// <remarks>
		/// This property is read-only as you do not want a consumer of this class
		///   changing the filter object.  If they need a different filter they can 
		///   call the Load() method passing in the different filter.
		/// </remarks>
		public virtual VaultFilter Filter
		{
			// The filter instance is fixed at construction, after the factory creates it and the
			// no-parameter combination is registered. Callers set filter values through this
			// reference rather than replacing it.
			get { return this.filter; }
		}

		/// <summary>
		/// Read-only flag indicating whether or not a collection has been loaded
		/// </summary>
		public bool Loaded
		{
			get { return this.loaded; }
		}

		/// <summary>
		/// Name of the stored procedure used to fill the Enrollments collection
		/// </summary>
		protected virtual string SP_GETENROLLMENTLISTALL { get { return "GetEnrollmentListAll"; } }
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
			// Add the spenrollmentgetlistall stored procedure as a 
			//   valid combination for the filter.  Must have no
			//   parameters.
			this.filter.Combinations.Add(this.SP_GETENROLLMENTLISTALL, 0);
		}

		/// <summary>
		/// Adds the passed in Enrollment to a strongly typed collection.
		/// </summary>
		/// <param name="enrollment">An instance of the Enrollment class</param>
		/// <returns></returns>
		public virtual int Add(Enrollment enrollment)
		{
			// Holds the step reached when an exception is wrapped, so a failure reports which
			// block it came from.
			string blockName = "";
			
			try 
			{
				// Add the Enrollment to the collection
				blockName = "Adding Enrollment object to collection";
				// Goes through the CollectionBase List wrapper, so the OnValidate and OnInsert
				// hooks run. Returns the zero-based index of the new item.
				return base.List.Add(enrollment);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// This method locates all EnrollmentStatus objects in the collection
		///   with the passed in code.
		/// </summary>
		/// <remarks>After a collection has been loaded<br/>
		/// you can use this method to find the an EnrollmentStatus in the collection<br/>
		/// by the EnrollmentStatusCode.<br/><br/>
		/// NOTE:  A new collection object of the same type is returned<br/>
		///   with all of the EnrollmentStatus objects that have the same code<br/>
		///   value.
		/// </remarks>
		/// <param name="code">The code used to compare the EnrollmentStatusCode of an<br/>
		/// EnrollmentStatus object against.</param>
		/// <returns>Collection of Enrollment objects</returns>
		public virtual Enrollments FindByCode(string code)
		{
			string blockName = "";
			
			try 
			{
				// Create the Enrollments object that the found Enrollment objects
				//   will be added to later.
				Enrollments statuses = (Enrollments)Factory.GetCurrentFactory().CreateEnrollments();

				// Assign a block name for troubleshooting purposes
				blockName = "Getting setting by EnrollmentStatusCode";

				// Loop through all of the EnrollmentStatusCode objects in the inner collection
				foreach (Enrollment status in this.InnerList) 
				{
					// Compare the EnrollmentStatusCode with the passed in code value.  
					// If they are the same then add it to the collection that will be returned.
					if (status.EnrollmentStatusCode == code)
						statuses.Add(status);
				}
				// The result is a fresh collection from the factory and is never null. It is empty
				// when nothing matches and is not marked Loaded. Matching uses string equality,
				// which is ordinal and case-sensitive, so "a" does not match "A".
				return statuses;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}

		/// <summary>
		/// This method looks up the EnrollmentStatus objects in the collection
		///   with the passed in code and returns their forfeit points flag.
		/// </summary>
		/// <remarks>After a collection has been loaded<br/>
		/// you can use this method to find the an EnrollmentStatus in the collection<br/>
		/// by the EnrollmentStatusCode.<br/><br/>
		/// NOTE:  If several EnrollmentStatus objects have the same code<br/>
		///   the flag of the last one is returned.
		/// </remarks>
		/// <param name="code">The code used to compare the EnrollmentStatusCode of an<br/>
		/// EnrollmentStatus object against.</param>
		/// <returns>The forfeit points flag of the matching status, false if none matches</returns>
		public virtual bool FindForfeitPointsByCode(string code)
		{
			string blockName = "";
			
			try 
			{
				// Create the Enrollments object that the found Enrollment objects
				//   will be added to later.
				Enrollments statuses = (Enrollments)Factory.GetCurrentFactory().CreateEnrollments();
				// The loop has no break, so when several statuses share the code the flag of the
				// last one wins. False is returned both when no status matches and when the
				// matching status has the flag off.
				bool foundStatus = false;

				// Assign a block name for troubleshooting purposes
				blockName = "Getting setting by EnrollmentStatusCode";

				// Loop through all of the EnrollmentStatusCode objects in the inner collection
				foreach (Enrollment status in this.InnerList)
				{
					// Compare the EnrollmentStatusCode with the passed in code value.  
					// If they are the same then take over its forfeit points flag.
					if (status.EnrollmentStatusCode == code)
						foundStatus = status.ForfeitPointsFl;
				}
				return foundStatus;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", blockName, true, false);
			}
		}
		
		/// <summary>
		/// Method invokes the stored procedure to load all Enrollments that match 
		///   the current filter options.
		/// </summary>
		/// <remarks>The conditions for the stored procedures are added to the @filter.<br/>
		/// Before making the call you should setup the Filter option with the proper<br/>
		/// values.<br/><br/>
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
				// Every message field is reset before the filter is consulted, so a warning left
				// by an earlier Load never carries over to this one.
				this.messageNumber = SUCCESS;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();
				// The items are cleared up front, so any early return below leaves loaded false
				// with the collection empty or only partly filled by Fill.
				base.Clear();

				// Assign a block name for troubleshooting purposes
				blockName = "Creating object instance";

				// Create an arraylist to hold arguments for the
				arrayParams = new ArrayList();

				// Now pass the filter options to the SQLAccessor object
				string procName = this.filter.GetProcedureParameters(ref arrayParams);

				// See if there were any problems with the filter object
				//   If so then raise the warning back to the consumer.
				if (this.filter.MessageNumber != SUCCESS)
				{
					// A filter problem is reported as warning 1000 with the filter's own text,
					// code and parameters. No query is run and nothing is thrown.
					this.messageNumber = 1000;
					this.messageText = filter.MessageText;
					this.messageCode = this.filter.MessageCode;
					this.messageParams = this.filter.MessageParams;
					return;
				}

				// Create a SQLAccessor object
				//   and get a DataReader for all enrollments
				dataObject = new SqlAccessor(this.ConnectionStringKey);

				// Assign a block name for troubleshooting purposes
				blockName = "Getting the data reader for the current filter.";

				// Make the call
				resultSet = dataObject.RunSPReturnDataReader(procName, ref arrayParams);
				
				// Assign a block name for troubleshooting purposes
				blockName = "Looping thru the DataReader object.";

				// Now call the fill methods of the class to fill the inner collection
				//   with Enrollment objects from the datareader
				this.Fill(resultSet);

				// If there was a warning or error along the way then we should exit the method
				if (this.messageNumber != SUCCESS)
				{
					// Fill stops at the first row whose SetValues reports a warning. Rows added
					// before that row stay in the collection, but loaded is left false.
					return;
				}
			
				// After the enrollments have been filled for the collection we should
				//   make a check to see if any Enrollments were found to add to the collection
				blockName = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is warning 1010, not an exception. Loaded becomes true only when
				// at least one row was added.
				if (base.List.Count == 0) 
				{
					// No records were found so we set a warning
					this.messageNumber = 1010;
					this.messageText = "No Enrollments match the current selection.";
					this.messageCode = "Business.Membership.Enrollments.Load.EnrollmentsNotFound";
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
				// A VaultException is rethrown rather than wrapped again, so an exception raised
				// in Fill or the factory keeps its original block name and is wrapped only once.
				throw exc;
			}
			catch (Exception exc)
			{
				// Any other exception is wrapped with the last block name reached, which pinpoints
				// the failing step.
				throw new VaultException(exc, "", blockName, true, false);
			}
			finally 
			{
				// Perform necessary cleanup work
				if (resultSet != null)
				{
					// Fill never closes the reader, so it is closed here on every path: success,
					// warning return and exception.
					resultSet.Close();
				}
				resultSet = null;
			}
		}

		/// <summary>
		/// Method does not apply to this class, will throw an error if called
		/// </summary>
		public virtual void Save()
		{
			// The collection is read-only and is only filled through Load.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Method that loops through the passed in datareader and 
		///   populates the internal collection with Enrollment objects.
		/// </summary>
		/// <remarks>This method does not close the passed in SqlDataReader</remarks>
		/// <param name="reader">A datareader returned from the database</param>
		protected virtual void Fill(SqlDataReader reader)
		{
			string blockName = "";
			Enrollment status = null;
			
			try 
			{
				// Assign a block name for troubleshooting purposes
				blockName = "Filling Enrollment objects.";

				// Loop through the collection of records and add to the collection
				while (reader.Read())
				{
					blockName = "Creating Setting.";
					// Created through the factory so a replacement factory can supply a derived
					// Enrollment. The cast fails if the factory returns anything else.
					status = (Enrollment)Factory.GetCurrentFactory().CreateEnrollment();

					blockName = "Setting values for new enrollment.";
					status.SetValues(reader);

					// After the object has been filled let's check to see if there were any warnings
					//   or errors (namely a code lookup error).  We will bubble these back to the 
					//   called.
					if (status.MessageNumber != SUCCESS)
					{
						// The row that raised the warning is not added, and no further rows are
						// read.
						this.messageNumber   = 1000;
						this.messageText     = status.MessageText;
						this.messageCode     = status.MessageCode;
						this.messageParams   = status.MessageParams;
						break;
					}
					
					// Since we are looping and filling available Enrollment's 
					//   we need to make sure to call the Add method
					blockName = "Adding Enrollment to collection.";
					// Uses the virtual Add so derived collections that override it see every
					// loaded item.
					this.Add(status);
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
				// Release the Enrollment object
				status = null;
			}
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
				filter.Clear();
				// Clearing the filter first leaves no parameters set, which matches the
				// no-parameter combination registered in BuildFilterCombinations.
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
		#endregion

		#region IComparer Members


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
				// Sort options are applied in their listed order, and each one breaks ties left by
				// the previous one. With CodeAsc then NameDesc, two statuses both coded "A" are
				// ordered by name descending. With no options set, every pair compares as 0.
				foreach ( SortOptions sortOption in this.sortOptions )
				{
					switch ( sortOption )
					{
						case SortOptions.EnrollmentStatusIDAsc:
							retVal = ((Enrollment)x).EnrollmentStatusID.CompareTo(((Enrollment)y).EnrollmentStatusID);
							break;
						case SortOptions.EnrollmentStatusIDDesc:
							// Descending options swap the operands instead of negating the result.
							retVal = ((Enrollment)y).EnrollmentStatusID.CompareTo(((Enrollment)x).EnrollmentStatusID);
							break;
						case SortOptions.CodeAsc:
							// The string comparison here is culture-sensitive. A null value on x
							// throws and is wrapped below. A null value on y makes x compare as
							// greater.
							retVal = ((Enrollment)x).EnrollmentStatusCode.CompareTo(((Enrollment)y).EnrollmentStatusCode);
							break;

						case SortOptions.CodeDesc:
							retVal = ((Enrollment)y).EnrollmentStatusCode.CompareTo(((Enrollment)x).EnrollmentStatusCode);
							break;

						case SortOptions.NameAsc:
							retVal = ((Enrollment)x).EnrollmentStatusName.CompareTo(((Enrollment)y).EnrollmentStatusName);
							break;

						case SortOptions.NameDesc:
							retVal = ((Enrollment)y).EnrollmentStatusName.CompareTo(((Enrollment)x).EnrollmentStatusName);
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
				// This also covers the invalid-cast case, when the list holds something other than
				// Enrollment objects.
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
			// Public Constants
			/// <summary>
			/// Filter Options (Exact Match)
			/// </summary>
			public const int Code = 1;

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
				// Hashtable.Add throws on a duplicate key, so this option value must not already
				// be in the base names. A throw here surfaces as a TypeInitializationException on
				// the first use of FilterOptions.
				names.Add(Code, "Code");
			}

			/// <summary>
			/// Returns a Hashtable of the option names
			/// </summary>
            public new static Hashtable Names
			{
				// Returns the shared static table itself, so changes made through it are seen by
				// every caller.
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
					// An unknown option yields an empty string instead of an exception.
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
			/// Sort by EnrollmentStatusID (Ascending)
			/// </summary>
			EnrollmentStatusIDAsc = 1,
			/// <summary>
			/// Sort by EnrollmentStatusID (Descending)
			/// </summary>
			EnrollmentStatusIDDesc = 2,
			/// <summary>
			/// Sort by EnrollmentStatusCode only (Ascending)
			/// </summary>
			CodeAsc = 3,
			/// <summary>
			/// Sort by EnrollmentStatusCode only (Descending)
			/// </summary>
			CodeDesc = 4,
			/// <summary>
			/// Sort by EnrollmentStatusName only (Ascending)
			/// </summary>
			NameAsc = 5,
			/// <summary>
			/// Sort by EnrollmentStatusName only (Descending)
			/// </summary>
			NameDesc = 6
		}
		#endregion
	}

}
