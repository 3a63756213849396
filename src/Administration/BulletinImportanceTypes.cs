using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
	/// <summary>
	/// Summary description for BulletinImportanceTypes.
	/// </summary>
	public class BulletinImportanceTypes : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// The base names are copied once, when the type is first used, so entries added here never
		/// change the base table.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			#region Names Hashtable
			private static Hashtable names;

			static FilterOptions()
			{
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
			}

			public static Hashtable Names
			{
				get { return names;}
			}

			/// <summary>
			/// An unknown option returns an empty string instead of throwing.
			/// </summary>
			public static string GetName(int option)
			{
				if (names.ContainsKey(option))
				{
					return (string)names[option];
				}
				else
				{
					return "";
				}
			}			
			#endregion
		}
		/// <summary>
		/// Sort Options
		/// </summary>
		public enum SortOptions
		{
			/// <summary>
			/// Compare applies these in the order they appear in sortOptions. The first option that
			/// tells two items apart decides their order.
			/// </summary>
			RankAsc = 1,
			RankDesc = 2,
			CodeAsc = 3,
			CodeDesc = 4,
			DescriptionAsc = 5,
			DescriptionDesc = 6
		}

		#region Defaults

		protected VaultFilter filter;
		protected bool loaded;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructs a default instance.
		/// </summary>
		public BulletinImportanceTypes()
		{
			// The cast throws if the factory returns anything other than a VaultFilter.
			filter = (VaultFilter)Factory.CurrentFactory.CreateBulletinImportanceTypesFilter();
			//Builds a list of filter constraints
			BuildFilterParameters();
			BuildFilterCombinations();
		}

		#endregion

		#region Build Filter Functions

		protected virtual void BuildFilterParameters()
		{
		}

		protected virtual void BuildFilterCombinations()
		{
			// This registers the list procedure as the only combination for the filter.
			filter.Combinations.Add(SP_GETALLNAME,0);
		}

		#endregion

		#region Database stored procedure names

		protected virtual string SP_GETALLNAME { get { return "GetBulletinImportanceTypeList";} }

		#endregion
		/// <summary>
		/// Returns a reference to the current filter object.
		/// </summary>
		public virtual VaultFilter Filter
		{
			get{return filter;}
		}
		/// <summary>
		/// Indicates whether the collection object is loaded with valid data or not.
		/// </summary>
		public virtual bool Loaded
		{
			get{return loaded;}
		}
	
		#region Add Function

		/// <summary>
		/// Adds a BulletinImportanceType object to the collection.
		/// </summary>
		/// <param name="bulletinImportanceType">BulletinImportanceType object to be added to the collection.</param>
		/// <returns>Position of the object being added</returns>
		public virtual int Add(BulletinImportanceType bulletinImportanceType)
		{
			string currProcName = "";
			try
			{
				currProcName = "Adding BulletinImportanceType object";
				return base.List.Add(bulletinImportanceType);
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}


		}
		#endregion

		#region Load Functions

		/// <summary>
		/// Executes against the database to get the records for the collection
		/// </summary>
		public virtual void Load()
		{
			// The function generic header and footer section

			#region Local variable declarationas

			SqlAccessor datasource = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string currProcName = "";

			#endregion

			try
			{
				// loaded is cleared and the list emptied before the query runs. An early return or
				// an exception therefore leaves an empty collection marked not loaded.
				loaded = false;

				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				// Function specific code
				// Each line of code in the try block falls on a separate line

				//Clear the current collection
				base.Clear();
				currProcName = "Creating object instance";
				parameters = new ArrayList();

				string SPname = filter.GetProcedureParameters(ref parameters);

				// A filter error is reported as 1000, and no database call is made.
				if (filter.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					// This shares the filter's collection instead of copying it, so a later Clear
					// here also empties the filter's parameters.
					messageParams = filter.MessageParams;
					return;
				}

				//Create Instance of the SQL Accessor
				datasource = new SqlAccessor(ConnectionStringKey);

				currProcName = "Getting the data reader for the current filter.";
				reader = datasource.RunSPReturnDataReader(SPname,ref parameters);

				currProcName = "Looping thru the DataReader object.";
				// For each record create an instance of BulletinImportanceType class and populate its properties
				// Then add this instance to the collection
				// The loop continues until all the records are read from the database
				Fill(reader);
				// This place errors that happened in the while loop
				if (messageNumber != 0) return;
				// When no active records exist then the table will be empty
				currProcName = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is reported as message 1010, not as an exception, and Loaded
				// stays false.
				if (base.List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No Bulletin Importance Type matches the current selection.";
					messageCode = "Business.Administration.BulletinImportanceTypes.Load." + 
						"BulletinImportanceTypesNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}

			finally
			{
				//Dispose of object instances

				//Close active readers and reset to null
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}

		#endregion

		#region Save Functions

		/// <summary>
		/// Issues a save command for each element in the list.
		/// </summary>
		public virtual void Save()
		{
			// The function generic header and footer section
			#region Local variable declarationas

			string currProcName = "";

			#endregion
			
			try
			{
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();
				currProcName = "Saving BulletinImportanceType objects";
				// Each element saves on its own connection and picks insert or update from its own
				// id. An exception stops the loop, and elements already saved are not undone.
				foreach (BulletinImportanceType element in this.List)
				{
					currProcName = "Saving BulletinImportanceType: " + element.BulletinImportanceTypeId.ToString();
					element.Save();
					if (element.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = element.MessageText;
						messageCode = element.MessageCode;
						messageParams = element.MessageParams;
						return;
					}
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}
		#endregion

		#region Filter Functions

		[Obsolete("Clear filter and call Load() instead",false)]
		protected virtual void LoadAll()
		{
			string currProcName = "";

			try
			{

				currProcName = "Obsolete method called, delegating the call to Load()";

				// With the filter cleared, Load returns the full list.
				filter.Clear();
				this.Load();
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		#endregion


		#region Fill Collection Functions

		/// <summary>
		/// Populates the collection given a reader object.
		/// </summary>
		/// <param name="reader">SqlDataReader object with data.</param>
		protected virtual void Fill(SqlDataReader reader)
		{
			// The function generic header and footer
			#region Local variable declarationas

			string currProcName = "";
			BulletinImportanceType currItem = null;

			#endregion

			try
			{
				currProcName = "Filling BulletinImportanceType objects.";
				while (reader.Read())
				{
					currProcName = "Creating BulletinImportanceType.";
					// Items come from the factory so a derived type can be substituted. It must
					// still be a BulletinImportanceType, or the cast throws.
					currItem = (BulletinImportanceType)Factory.CurrentFactory.CreateBulletinImportanceType();
					currProcName = "Setting values for new BulletinImportanceType.";
					currItem.SetValues(reader);
					// Loading stops at the first item that reports a message. Items already added
					// stay in the list, and Load returns with Loaded false.
					if (currItem.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = currItem.MessageText;
						messageCode = currItem.MessageCode;
						messageParams = currItem.MessageParams;
						return;
					}
					currProcName = "Adding BulletinImportanceType to collecton.";
					Add(currItem);
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc);
				throw exc;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
			finally
			{
				currItem = null;
			}
		}

		#endregion

		#region Comparison Function

		/// <summary>
		/// Compares two BulletinImportanceType objects based on the current sort definition.
		/// </summary>
		/// <param name="x">The first BulletinImportanceType object.</param>
		/// <param name="y">The second BulletinImportanceType object.</param>
		/// <returns>-1 if x is less than the y, 0 if x is equal to y, or 1 if x is greater than y.</returns>
		public override int Compare(object x, object y)
		{
			// The function generic header and footer section

			#region Local variable declarationas

			string currProcName = "";

			#endregion

			try
			{
				int i = 0;
				currProcName = "Looping through sort options";
				// If sortOptions is empty or every option ties, the result is 0.
				foreach (SortOptions sortOption in sortOptions)
				{
					switch (sortOption)
					{
							// AscendingCase For Text Fields
						case SortOptions.CodeAsc:
							// Text compares with string.CompareTo, which is culture-sensitive. A
							// null value on x throws, and the exception is wrapped below.
							i = ((BulletinImportanceType)x).Code.CompareTo(((BulletinImportanceType)y).Code);
							break;
							// DescendingCase For Text Fields
						case SortOptions.CodeDesc:
							// Descending order comes from swapping x and y, not from negating the
							// result.
							i = ((BulletinImportanceType)y).Code.CompareTo(((BulletinImportanceType)x).Code);
							break;
							// AscendingCase For Text Fields
						case SortOptions.DescriptionAsc:
							i = ((BulletinImportanceType)x).Description.CompareTo(((BulletinImportanceType)y).Description);
							break;
							// DescendingCase For Text Fields
						case SortOptions.DescriptionDesc:
							i = ((BulletinImportanceType)y).Description.CompareTo(((BulletinImportanceType)x).Description);
							break;
                            // AscendingCase For Numeric Fields
						case SortOptions.RankAsc:
							// For ranks 1 and 3, RankAsc gives -1 and RankDesc gives 1.
							i = ((BulletinImportanceType)x).Rank.CompareTo(((BulletinImportanceType)y).Rank);
							break;
							// DescendingCase For Numeric Fields
						case SortOptions.RankDesc:
							i = ((BulletinImportanceType)y).Rank.CompareTo(((BulletinImportanceType)x).Rank);
							break;
					}
					if (i != 0)
					{
						break;
					}
				}
				return i;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex,"",currProcName);
			}
		}

		#endregion
	}
}
