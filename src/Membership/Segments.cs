/*
 * Holds a list of Segment objects read through stored procedures that a filter chooses. The
 * constructor gets a filter from the factory and then registers the three nvarchar parameters and
 * the procedure combinations on it. Load asks the filter for a procedure name and its parameters,
 * runs that procedure, and lets Fill turn each reader row into a Segment through SetValues.
 * Outcomes are reported in messageNumber, messageText and messageCode: 1000 means the filter or a
 * segment reported a message, and 1010 means no rows came back. Other exceptions are wrapped in
 * VaultException.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	/// <summary>The business object used to store and manage collections of segments.</summary>
	public class Segments : VaultCollectionBase, iVaultDataCollection
	{
		#region Constants & Member Variables
		
		protected const string CODEPARAM="@Code";
		
		protected const string NAMEPARAM="@Name";
		
		protected const string DESCRIPTIONPARAM="@Descr";
		
		protected VaultFilter filter;
		#endregion
		#region Constructors
		/// <summary>Implements the default contructor.</summary>
		public Segments()
		{
			// The filter must exist before the two Build calls, because both add entries to its
			// Parameters and Combinations collections.
			filter = Factory.CurrentFactory.CreateSegmentsFilter();
			this.BuildFilterParameters();
			this.BuildFilterCombinations();
		}
		#endregion
		#region Properties
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			/// <summary>
			/// The values are powers of two so they can be summed into a mask. For example, Code +
			/// Name + Description = 1 + 2 + 4 = 7.
			/// </summary>
			public const int Code = 1;
			public const int Name = 2;
			public const int Description = 4;

			private static Hashtable names;
			static FilterOptions()
			{
				// The base table is cloned so that adding these entries leaves the shared base
				// lookup unchanged. Hashtable.Add throws if the base table already holds key 1, 2
				// or 4.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(Code, "Code");
				names.Add(Name, "Name");
				names.Add(Description, "Description");
			}

			/// <summary>Gets the Lookup of FilterOptions names, with the Constant Value as key</summary>
			public static Hashtable Names
			{
				get { return names; }
			}

			/// <summary>Gets the name for a specific FilterOption based on its constant value</summary>
			public static string GetName(int option)
			{
				// An unknown option yields an empty string instead of an exception.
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
		
		/// <summary>
		/// NameAsc is pinned to 1, and the remaining members follow in order as 2 through 6.
		/// </summary>
		public enum SortOptions
		{
			NameAsc = 1,
			NameDesc,
			SegmentIdAsc,
			SegmentIdDesc,
			SegmentCodeAsc,
			SegmentCodeDesc
		}
		
		public virtual VaultFilter Filter
		{
			get { return filter; }
		}
		
		public virtual bool Loaded
		{
			get {return loaded;}
		}
		protected bool loaded = false;

		protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add(
				FilterOptions.Code,
				CODEPARAM,
				SqlAccessor.DataTypes.nvarchar,
				SqlAccessor.ParamDirections.Input,
				24);
			filter.Parameters.Add(
				FilterOptions.Name,
				NAMEPARAM,
				SqlAccessor.DataTypes.nvarchar,
				SqlAccessor.ParamDirections.Input,
				50);
			filter.Parameters.Add(
				FilterOptions.Description,
				DESCRIPTIONPARAM,
				SqlAccessor.DataTypes.nvarchar,
				SqlAccessor.ParamDirections.Input,
				255);
		}
		protected virtual void BuildFilterCombinations()
		{
			// Mask 0, meaning no filter option is set, is mapped to the get-all procedure. Mask 7,
			// meaning all three options, is mapped to the extended-criteria procedure.
			filter.Combinations.Add(SP_GETALLNAME, 0);
			filter.Combinations.Add(SP_GETBYEXTENDEDCRITERIA, FilterOptions.Code + FilterOptions.Name + FilterOptions.Description);
		}
		#endregion
		#region Sp Names
		protected virtual string SP_GETALLNAME
		{
			get
			{ return "GetSegmentListAll"; }
		}
		protected virtual string SP_GETBYEXTENDEDCRITERIA
		{
			get
			{ return "GetSegmentsByExtendedCriteria"; }
		}
		#endregion
		#region Methods (including event handlers and overridden methods, if applicable)
		/// <summary>
		/// Reads the reader to its end and appends one Segment per row. If a segment reports a
		/// non-zero MessageNumber, it copies that message, sets 1000 and stops. Segments already
		/// added stay in the collection.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string progressItem = "";
			Segment temp = null;
			try
			{
				progressItem = "Filling segment objects.";
				while(reader.Read())
				{
					progressItem = "Creating segments.";
					temp = Factory.CurrentFactory.CreateSegment();	
					progressItem = "Setting values for new segment.";	
					temp.SetValues(reader);
					if(temp.MessageNumber != 0)
					{
                        messageNumber = 1000;
						this.messageText = temp.MessageText;
						this.messageCode = temp.MessageCode;
						messageParams = temp.MessageParams;
						return;
					}
					progressItem = "Adding segment to collection.";
					this.Add(temp);
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				temp = null;
			}
		}
		/// <summary>
		/// Appends every row of the get-all procedure to whatever the collection already holds. It
		/// does not touch loaded, and it sets 1010 when the list ends up empty.
		/// </summary>
		protected virtual void LoadAll()
		{
			string progressItem = "";
			SqlDataReader reader = null;
			SqlAccessor objData = null;
			ArrayList parameters = null;
			Segment temp = null;
			try
			{
				progressItem = "Creating instances of objects";
				objData = new SqlAccessor(ConnectionStringKey);
				parameters = new ArrayList();
				progressItem = "Retrieving data";
				reader = objData.RunSPReturnDataReader(SP_GETALLNAME, ref parameters);
				while(reader.Read())
				{
					temp = Factory.CurrentFactory.CreateSegment();
					temp.SetValues(reader);
					this.Add(temp);
				}
				// The count covers the whole list, so items left from an earlier load count toward
				// success.
				if (this.List.Count == 0)
				{
					messageNumber = 1010;
					this.messageText = "No segment records were found.";
					messageCode = "Business.Membership.Segments.LoadAll.SegmentNotFound";
				}
				else
				{
					messageNumber = 0;
					messageText = "Segments loaded successfully.";
					messageCode = "Business.Membership.Segments.LoadAll.SegmentsLoadSuccessful";
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				parameters = null;
				objData = null;
				temp = null;
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		public Segment this[int index]
		{
			get
			{
				return (Segment)this.List[index];
			}
		}
		/// <summary>
		/// Searches linearly with string equality, which is case-sensitive, and returns the first
		/// Segment whose Code matches. It returns null when none matches.
		/// </summary>
		public Segment this[string index]
		{
			get
			{
				foreach(Segment s in this)
				{
					if(s.Code == index)
					{
						return s;
					}
				}
				return null;
			}
		}
		public virtual int Add(Segment segment)
		{
			string progressItem = "";
			try
			{
				progressItem = "Adding Segment object to collection";
				// Returns the position that IList.Add assigned to the new item.
				return this.List.Add(segment);
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}
		public virtual void Load()
		{
			SqlAccessor objData = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;
			string progressItem = "";
			try
			{
				// State is reset and the list cleared first, so an early return or an empty result
				// leaves loaded false and no stale segments.
				this.loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode="";
				this.messageParams.Clear();
				this.Clear();				
				progressItem = "Creating object instance";
				parameters = new ArrayList();
				string spName = filter.GetProcedureParameters(ref parameters);
				// A filter message stops the load before any database work is done, and it is
				// reported as 1000.
				if(this.filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = this.filter.MessageText;
					this.messageCode = this.filter.MessageCode;
					this.messageParams = filter.MessageParams;
					return;
				}
				objData = new SqlAccessor(ConnectionStringKey);
				
				progressItem = "Getting the data reader for the current filter.";
				reader = objData.RunSPReturnDataReader(spName, ref parameters);
				progressItem = "Fill the collection from the reader.";
				this.Fill(reader);
				// messageNumber was zeroed at the start, so a non-zero value here can only come
				// from Fill stopping on a segment's message.
				if(this.messageNumber != 0)
				{
					return;
				}
				progressItem = "Checking the item count of the collection to determine if the collection is loaded.";
				// loaded becomes true only when at least one segment was read.
				if (this.List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No Segments match the current selection.";
					this.messageCode = "Business.Membership.Segments.Load.SegmentsNotFound";
				}
				else
				{
					this.loaded = true;
				}
			}
			catch (VaultException v)
			{
				v.Handle(v, "");
				throw v;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}
		
		/// <summary>
		/// Tries each entry in sortOptions in turn and stops at the first non-zero result, so later
		/// options only break ties. For example, with NameAsc and then SegmentIdDesc, two segments
		/// both named "Gold" with ids 3 and 5 tie on name. Then 5.CompareTo(3) is positive, so x,
		/// the segment with id 3, sorts after y. An empty sortOptions returns 0.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string progressItem = "";
			int result = 0;
			try
			{
				progressItem = "Looping through sort options";
				foreach(SortOptions option in this.sortOptions)
				{
					switch(option)
					{
						case (SortOptions.NameAsc):
							result = ((Segment)x).Name.CompareTo(((Segment)y).Name);
							break;
						case (SortOptions.NameDesc):
							result = ((Segment)y).Name.CompareTo(((Segment)x).Name);
							break;
						case (SortOptions.SegmentIdAsc):
							result = ((Segment)x).SegmentId.CompareTo(((Segment)y).SegmentId);
							break;
						case (SortOptions.SegmentIdDesc):
							result = ((Segment)y).SegmentId.CompareTo(((Segment)x).SegmentId);
							break;
						case (SortOptions.SegmentCodeAsc):
							result = ((Segment)x).Code.CompareTo(((Segment)y).Code);
							break;
						case (SortOptions.SegmentCodeDesc):
							result = ((Segment)y).Code.CompareTo(((Segment)x).Code);
							break;
					}
					if (result != 0)
					{
						break;
					}
				}
				// The success message is written on every call, including calls that end in a tie.
				messageNumber = 0;
				messageText = "Objects compared successfully";
				messageCode = "Business.Membership.Segments.Compare.ObjectsCompareSuccessful";
				return result;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", progressItem, true, false);
			}
		}

		#endregion
	}
}
