/*
 * Loads, searches and sorts an in-memory list of Process objects that it fetches by stored
 * procedure. The constructor builds a VaultFilter that holds typed SQL parameters and a table
 * mapping sets of filter options to procedure names. Load asks the filter for a procedure name and
 * parameter list, runs it through SqlAccessor, and Fill turns each reader row into a Process made
 * by the current factory. Mapping and parameter errors are not thrown; they are copied into the
 * inherited message fields, and Loaded stays false. Lookups by index, name, code and id scan the
 * loaded list, and Compare orders items by the configured sort options.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;


namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security 
{
	/// <summary>
	/// Summary description for Processes.
    /// This is a sortable, filterable collection class for the Process class.
	/// </summary>	
	public class Processes : VaultCollectionBase, iVaultDataCollection
	{
		#region Fields
		/// <summary>
		/// These are the names under which each filter value is passed along with the stored
		/// procedure call.
		/// </summary>
		protected const string USERIDPARAM = "@UserId";
		protected const string ROLEIDPARAM = "@RoleId";
		protected const string CODEPARAM = "@Code";
		protected const string NAMEPARAM = "@Name";
		protected const string DESCRIPTIONPARAM = "@Descr";
		/// <summary>
		/// It is created once in the constructor and reused across loads. Load never clears it, so
		/// options set for one load stay in effect for the next until they are removed.
		/// </summary>
		protected VaultFilter filter=null;
		/// <summary>
		/// It is reset to false at the start of every Load and set to true only when a Load
		/// finishes with at least one row.
		/// </summary>
		protected bool loaded=false;
        #endregion Fields

        #region Constructors 

		public Processes() : base()
		{
			// The filter must exist before the two Build calls, because both register into it.
			// Both are virtual and run from the constructor, so a subclass override runs before
			// that subclass's own constructor body.
			filter = Factory.CurrentFactory.CreateProcessesFilter();
			BuildFilterParameters();
			BuildFilterCombinations();
		}

		public Processes(int userId) : this()
		{
			// This runs after the parameterless constructor via this(), so the filter is already
			// set up, and the user id becomes an active option for the next Load.
			filter.Add(FilterOptions.UserId,userId);
		}        
		#endregion Constructors 
		
		#region Filtering 
		protected virtual void BuildFilterParameters()
		{
			// Each option is registered with its SQL type, direction and size. Ints take 4 bytes,
			// and the varchar sizes 24, 48 and 1024 bound the code, name and description values.
			filter.Parameters.Add(FilterOptions.UserId ,USERIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);					
			filter.Parameters.Add(FilterOptions.RoleId ,ROLEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add(FilterOptions.Code ,CODEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, 24);
			filter.Parameters.Add(FilterOptions.Name ,NAMEPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, 48);
			filter.Parameters.Add(FilterOptions.Description ,DESCRIPTIONPARAM, SqlAccessor.DataTypes.VarChar, SqlAccessor.ParamDirections.Input, 1024);
		}

		protected virtual void BuildFilterCombinations()
		{
            // Each entry maps a procedure name to the bitwise OR of the options it accepts. A mask
            // of 0 means no options are set, and the extended search takes Code, Name and
            // Description together: 4 | 8 | 16 = 28.
            filter.Combinations.Add(SP_GETALLNAME, 0);
            filter.Combinations.Add(SP_GETBYUSERNAME,FilterOptions.UserId);
            filter.Combinations.Add(SP_GETBYROLENAME,FilterOptions.RoleId);
            filter.Combinations.Add(SP_GETBYEXTENDEDCRITERIA, FilterOptions.Code | FilterOptions.Name | FilterOptions.Description);
		}
		#endregion Filtering


		#region Searches
		/// <summary>
		/// These getters are read by BuildFilterCombinations, so overriding one changes which
		/// procedure its combination runs.
		/// </summary>
		protected virtual string SP_GETALLNAME
		{
			get {return "GetProcessList";}
		}

		protected virtual string SP_GETBYROLENAME
		{
			get {return "GetProcessesByRole";}
        }

        protected virtual string SP_GETBYUSERNAME
		{
			get {return "GetProcessesByUser";}
		}

        protected virtual string SP_GETBYEXTENDEDCRITERIA
        {
            get { return "GetProcessesByExtendedCriteria"; }
        }
        #endregion Searches


        #region Properties 

		public virtual VaultFilter Filter
		{
			get{return filter;}
		}

		public virtual bool Loaded
		{
			get {return loaded;}
		}

        /// <summary>
        /// Return the process instance based on its position in the collection. 
        /// </summary>
        /// <param name="index">The index in the collection.</param>
        /// <returns>Returns a Process instance.</returns>
        public virtual Process this[int index]
        {
            get { return (Process)List[index]; }
        }

        /// <summary>
        /// Find a process by it's name. 
        /// </summary>
        /// <param name="processName">The process name.</param>
        /// <returns>Process. The process requested.</returns>
        public virtual Process this[string processName]
        {
            get
            {
                // The scan returns the first item whose name equals processName, using exact,
                // case-sensitive string equality. It returns null when nothing matches, including
                // on an empty or unloaded collection.
                foreach (Process p in List)
                    if (p.Name == processName) return p;
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the user id filter. 
        /// </summary>
		[Obsolete("Use Filter property instead.", false)]
        public virtual int UserIdFilter
        {
            get
            {
                // An unset option reads as 0, so a filter on id 0 cannot be told apart from no
                // filter. The cast assumes the stored value is a boxed int.
                object obj = filter[FilterOptions.UserId];
                if (obj != null) return (int)obj;
                else return 0;
            }
            set
            {
                // Assigning 0 removes the option instead of filtering on id 0, so UserId drops out
                // of the option set used on the next Load.
                if (value == 0)
                {
                    filter.Remove(FilterOptions.UserId);
                }
                else
                {
                    filter.Add(FilterOptions.UserId, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the role id filter. 
        /// </summary>
        [Obsolete("Use Filter property instead.", false)]
		public virtual int RoleIdFilter
		{
			get 
			{
                // The same rules as UserIdFilter apply: an unset option reads as 0, and assigning
                // 0 removes the role option.
                object obj = filter[FilterOptions.RoleId];
                if (obj != null) return (int)obj;
                else return 0;
			}
			set 
			{
				if (value==0)
				{
					filter.Remove(FilterOptions.RoleId);
				}
				else
				{
					filter.Add(FilterOptions.RoleId,value);
				}
			}
		}
		#endregion Properties 
		
		#region Methods

        /// <summary>
        /// Returns true or false based on whether the process exists in the collection.
        /// </summary>
        /// <param name="processId">The id of the process requested.</param>
        /// <returns>A bool that is true if the process exists in the collection.</returns>
        /// <exception cref="VaultException"></exception>
        public virtual bool ExistsInCollection(int processId)
        {
            string methodName = "";
            try
            {
                // It delegates to FindById, so it only sees what the last Load or Add put in the
                // list.
                if (FindById(processId) == null)
                    return false;
                else
                    return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName, true, false);
            }
        }

        /// <summary>
        /// Find a process by its Id.
        /// </summary>
        /// <param name="processId">The process's id.</param>
        /// <returns>The process if found, or null if not.</returns>
        /// <exception cref="VaultException"></exception>
        public virtual Process FindById(int processId)
        {
            string methodName = "";
            try
            {
                // The scan by id returns the first match, so duplicate ids resolve to the earliest
                // item added.
                foreach (Process p in InnerList)
                    if (p.ProcessId == processId) return p;
                return null;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", methodName, true, false);
            }
        }
        /// <summary>        
        /// Fills the Process collection based on filter values. 
        /// </summary>
        /// <exception cref="VaultException"></exception>
        public virtual void Load()
        {
                SqlAccessor sa = null;
                SqlDataReader reader = null;
                ArrayList parms = null;
                string methodName="";
                try
                {
                    // Status and contents are reset first, so a failed or empty load never keeps
                    // results or messages from an earlier call.
                    loaded=false;
                    messageNumber=0;
                    messageText="";
                    messageCode="";
                    messageParams.Clear();
                    Clear();
                    methodName="Creating object instance";
                    parms= new ArrayList();
                    // The filter fills parms for the active options and returns the procedure name
                    // to run. It reports problems through its own message fields rather than by
                    // throwing.
                    string prodName= filter.GetProcedureParameters(ref parms);
                    if (filter.MessageNumber!=0) 
                    {
                        // A filter error surfaces as message 1000 with the filter's text, code and
                        // params, and no database call is made.
                        messageNumber=1000;
                        messageText=filter.MessageText;
                        messageCode=filter.MessageCode;
                        messageParams=filter.MessageParams;
                        return;
                    }
                    sa= new SqlAccessor(ConnectionStringKey);
                    methodName="Getting the data reader for the current filter.";
                    reader = sa.RunSPReturnDataReader(prodName, ref parms);
                    methodName="Fill the collection from the reader.";
                    Fill(reader);
                    // Fill stops at the first row that fails to map and sets the message fields.
                    // Rows read before that row stay in the collection, while Loaded remains
                    // false.
                    if (messageNumber!=0)	//error somewhere while filling collection
                    {
                        return;
                    }
                    methodName="Checking the item count of the collection to determine if the collection is loaded.";
                    // An empty result is reported as message 1010 rather than as an exception, so
                    // callers must check Loaded or the message number, not only catch errors.
                    if (List.Count==0) {
                        messageNumber=1010;
                        messageText="No Permissions match the current selection.";
                        messageCode="Business.Security.Processes.Load.ProcessesNotFound";
                    }else {loaded=true;}
                }
                catch (VaultException pex) 
                {
                    // A VaultException is handled and rethrown as is. Any other exception is
                    // wrapped with the current methodName, which names the last step reached.
                    pex.Handle(pex, "");
                    throw pex;
                }
                catch (Exception e)
                {
                    throw new VaultException(e, "", methodName, true, false);
                }
                finally
                {                    
                    //Close the SQL objects.
                    if (reader!=null)
                    {
                        // The reader is closed on every path, including the early returns.
                        reader.Close();
                    }
                    reader=null;
                }
        }
		#endregion Methods
	
		#region Collection Methods 
		public virtual int Add(Process proc)
		{
			string methodName="";
			try
			{
				methodName="Adding Process object to collection";
				// This returns the index at which the process was placed in the list.
				return List.Add(proc);
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", methodName, true, false);
			}
		}

		public virtual void Save()
		{
			// Saving is not offered at the collection level, and every call throws.
			throw new NotSupportedException();
		}

		[Obsolete("Please use FindByCode().")]
		public virtual Process GetProcess(string processCode)
		{
			try 
			{
				// Unlike FindByCode, a missing code yields a fresh Process from the factory rather
				// than null, so callers cannot use null to detect absence.
				Process p=FindByCode(processCode);
				if (p==null)
					return Factory.CurrentFactory.CreateProcess();
				else
					return p;
			}
			catch(Exception ex) 
			{
				throw ex;
			}
		}

		public virtual Process FindByCode(string processCode)
		{
			string methodName="";
			try
			{

				methodName="Searching list of processes";
				foreach(Process p in List) 
				{
					// It uses exact string equality; the first process with a matching code wins,
					// and null means no match.
					if (p.Code==processCode)
						return p;
				}
				return null;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", methodName, true, false);
			}
		}
		#endregion Collection Methods
		
		#region Helper Methods 
		protected virtual void Fill(SqlDataReader reader)
		{
			string methodName="";
			Process p=null;
			try
			{				
				methodName="Filling process objects.";
				while (reader.Read())
				{					
					methodName="Creating process.";
					// Each row gets a new Process from the current factory, so the factory decides
					// the concrete item type.
					p=Factory.CurrentFactory.CreateProcess();
					methodName="Setting values for new process.";
					p.SetValues(reader);
					// A mapping error copies the process's status into the collection as message
					// 1000 and stops reading. This is how Load learns that the fill failed.
					if (p.MessageNumber!=0)	//some error setting values for the process
					{
						messageNumber=1000;
						messageText=p.MessageText;
						messageCode=p.MessageCode;
						messageParams=p.MessageParams;
						return;
					}
					// When a role filter is active, role association fields are also read from the
					// same row before the process is added.
					if (filter.IsSet(FilterOptions.RoleId)) //Role Association Filter
					{
						methodName="Filling the role association fields";
						p.RoleAssociation.SetValues(reader);
						if (p.RoleAssociation.MessageNumber!=0)
						{
							messageNumber=1000;
							messageText=p.RoleAssociation.MessageText;
							messageCode=p.RoleAssociation.MessageCode;
							messageParams=p.RoleAssociation.MessageParams;
							return;						
						}
					}
					methodName="Adding process to collection.";
					Add(p);					
				}				
			}
			catch (VaultException vltex)
			{
				vltex.Handle(vltex, "");
				throw vltex;
			}
			catch(Exception ex)
			{
                throw new VaultException(ex, "", methodName, true, false);
			}
			finally
			{
				p=null;
			}
		}

		[Obsolete("Clear filters and call Load() instead", false)]
		protected virtual void LoadAll()
		{
			string methodName="";
			try
			{
				methodName="Clearing filter.";
				// Clearing first drops every option, so Load runs with no options set, which is
				// the case mapped to SP_GETALLNAME.
				filter.Clear();
				methodName="delegating to Load()";
				Load();
			}
			catch (VaultException vltex)
			{
				vltex.Handle(vltex, "");
				throw vltex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName, true, false);
			}
		}

		[Obsolete("Set filter and call Load() instead", false)]
		protected virtual void LoadByUser(int userId)
		{
			string methodName="";
			try
			{
				methodName="Clearing filter.";
				filter.Clear();
				// Every other option is removed before the user id is set, so UserId is the only
				// active option for this load.
				filter.Add(FilterOptions.UserId,userId);
				methodName="delegating to Load()";
				Load();
			}
			catch (VaultException vltex)
			{
				vltex.Handle(vltex, "");
				throw vltex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName, true, false);
			}
		}
	
		[Obsolete("Set filter and call Load() instead", false)]
		protected virtual void LoadByRole(int roleId)
		{
			string methodName="";
			try
			{
				methodName="Clearing filter.";
				filter.Clear();
				// After clearing, RoleId is the only active option, so Fill will also read role
				// association fields for each row.
				filter.Add(FilterOptions.RoleId,roleId);
				methodName="delegating to Load()";
				Load();
			}
			catch (VaultException vltex)
			{
				vltex.Handle(vltex, "");
				throw vltex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex, "", methodName, true, false);
			}
		}
		#endregion Helper Methods
	
		#region Comparer 

		/// <summary>
		/// Provides the comparison between two objects for the Sort method.
		/// This class implements default ascending sort order of:
		/// Process Name
		/// </summary>
		/// <param name="x">Object to be compared (this should be an object stored in the collection)</param>
		/// <param name="y">object comparing to the first object passed in</param>
		/// <returns>Int value less than zero, equal to zero, or greater than zero based on the 1st object being less than, equal to, or greater than the 2nd.</returns>
		public override int Compare(object x,object y) 
		{
			string					methodName	= "";
			int						returnValue	= 0;
			try			
			{
				methodName="Looping through sort options";
				// Sort options are tried in order, and the first nonzero result decides. Take
				// NameAsc then ProcessIdAsc with two processes both named A, with ids 3 and 7: the
				// name test gives 0 and the id test gives a negative value, so id 3 comes first.
				// With no options set, every pair compares equal.
				foreach (SortOptions option in sortOptions)
				{
					switch (option)
					{
						case SortOptions.NameAsc:
							returnValue = ((Process)x).Name.CompareTo(((Process)y).Name);
							break;
						case SortOptions.NameDesc:
							// Descending orders swap x and y rather than negating the result.
							returnValue = ((Process)y).Name.CompareTo(((Process)x).Name);
							break;
						case SortOptions.ProcessIdAsc:
							returnValue = ((Process)x).ProcessId.CompareTo(((Process)y).ProcessId);
							break;
						case SortOptions.ProcessIdDesc:
							returnValue = ((Process)y).ProcessId.CompareTo(((Process)x).ProcessId);
							break;
					}
					if (returnValue != 0) break;
				}
				return returnValue;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", methodName, true, false);
			}
		}

        public new class FilterOptions : VaultCollectionBase.FilterOptions
        {
            /// <summary>
            /// The values are distinct powers of two, so they combine with bitwise OR into the
            /// masks used by BuildFilterCombinations.
            /// </summary>
            public const int UserId=1;
            public const int RoleId=2;
            public const int Code=4;
            public const int Name=8;
            public const int Description=16;

            private static Hashtable names;

            static FilterOptions()
            {
                // The base table is cloned so that adding these names leaves it unchanged.
                // Hashtable.Add throws on a duplicate key, so these values must not already be
                // keys in the base names.
                names=(Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
                names.Add(UserId,"UserId");
                names.Add(RoleId,"RoleId");
                names.Add(Code,"Code");
                names.Add(Name,"Name");
                names.Add(Description,"Description");
            }

            public new static Hashtable Names
            {
                get{return names;}
            }

            public static string GetName(int option)
            {
                // Only single registered values have names. A combined mask such as UserId |
                // RoleId = 3 is not a key and yields an empty string.
                if (names.ContainsKey(option))
                {
                    return (string)names[option];
                }
                return "";
            }
        }

        /// <summary>
        /// This hides the base SortOptions, so Compare reads the sortOptions entries as these
        /// values. A value outside the four cases leaves Compare's result unchanged.
        /// </summary>
        public new enum SortOptions
        {
            NameAsc=1,
            NameDesc=2,
            ProcessIdAsc=3,
            ProcessIdDesc=4,
        }


		#endregion Comparer
	}
}
