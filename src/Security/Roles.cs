/*
 * Loads a filtered list of Role objects from the database and looks them up by name, index or id.
 * The constructor gets a filter from the factory, then registers one stored-procedure parameter
 * per id option and the option combinations, each paired with a procedure name. Load resets the
 * collection and its message state, asks the filter for the procedure and parameters for the
 * options now set, and runs it through SqlAccessor. Fill turns each row into a Role and fills the
 * association for whichever option is set. Expected problems are reported through message number,
 * text and code, and unexpected exceptions are wrapped in VaultException.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
	public class Roles: VaultCollectionBase, iVaultDataCollection
	{
		//parameter names for filters only
		private const string PROCESSIDPARAM = "@ProcessID";
		private const string REWARDIDPARAM = "@AwardID";
		private const string ACCOUNTHISTORYTYPEIDPARAM = "@AccountHistoryTypeID"; //really event, but not used to avoid confusion.
		private const string ROLECODEPARAM = "@Code";
		private const string USERIDPARAM = "@UserID";

		/// <summary>
		/// Created in the constructor and shared by Load and Fill; Fill reads its set options row
		/// by row to decide which associations to fill.
		/// </summary>
		protected VaultFilter filter;
		
		/// <summary>
		/// True only after a Load that returned at least one role; every Load sets it to false
		/// first.
		/// </summary>
		protected bool loaded = false;

		public enum SortOptions
		{
			/// <summary>
			/// NameAsc is 1, and each later member counts up by one, to RoleIdDesc at 4.
			/// </summary>
			NameAsc = 1, NameDesc, RoleIdAsc, RoleIdDesc
		}

		/// <summary>
		/// The options are distinct powers of two so they can be OR-ed into combination masks, for
		/// example UserId | NotFilter = 1 | 16 = 17.
		/// </summary>
		public class FilterOptions: VaultCollectionBase.FilterOptions
		{
			public const int UserId = 1;
			public const int ProcessId = 2;
			public const int RewardId = 4;
			public const int AccountHistoryTypeId = 8;
			public const int NotFilter = 16;
			public const int RoleCode = 32;

			
			/// <summary>
			/// Built once per process by the static constructor and shared by every Roles instance.
			/// </summary>
			private static Hashtable names;

			//Add our additional bit flags to the inherited names in a static constructor.
			static FilterOptions()
			{
				// Cloned so the additions below leave the base table unchanged; Hashtable.Add
				// throws if the clone already holds a key of the same value.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();
				names.Add(UserId, "UserId");
				names.Add(ProcessId, "ProcessId");
				names.Add(RewardId, "RewardId");
				names.Add(AccountHistoryTypeId, "AccountHistoryTypeId");
				names.Add(NotFilter, "NotFilter");
				names.Add(RoleCode, "RoleCode");
			}

			//The Names Hashtable and the GetNames method should be used to convert the bit flags to/from strings.
			public static Hashtable Names
			{
				get
				{
					return names;
				}
			}
			/// <summary>
			/// Unknown options yield an empty string rather than null; for example GetName(32)
			/// returns "RoleCode".
			/// </summary>
			public static string GetName(int option)
			{
				if (names.ContainsKey(option))
				{
					return (string)(names[option]);
				}
				else
				{
					return "";
				}
			}

		}

		/// <summary>
		/// Initializes the object with the default loaded state.
		/// </summary>
		public Roles()
		{
			// The filter must exist before the two build calls below; both are virtual, so a
			// subclass override runs before that subclass's own constructor body.
			filter = Factory.CurrentFactory.CreateRolesFilter();

			BuildFilterParameters();
			BuildFilterCombinations();
		}
		
		/// <summary>
		/// Initializes the object with a user filter.
		/// </summary>
		public Roles(int userId)
			: this()
		{
			// Clears the filter before adding UserId, so the user option is set for the next Load.
			filter.Clear();
			filter.Add(Roles.FilterOptions.UserId, userId);
		}
		
		/// <summary>
		/// Adds the stored procedure parameters to the filter
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
			// Integer options use size 4 and the role code is an NVarChar of size 24; NotFilter
			// gets no parameter and only changes which combination the options match.
			filter.Parameters.Add(Roles.FilterOptions.AccountHistoryTypeId, ACCOUNTHISTORYTYPEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add(Roles.FilterOptions.RewardId, REWARDIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add(Roles.FilterOptions.UserId, USERIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add(Roles.FilterOptions.ProcessId, PROCESSIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
			filter.Parameters.Add(Roles.FilterOptions.RoleCode, ROLECODEPARAM, SqlAccessor.DataTypes.NVarChar, SqlAccessor.ParamDirections.Input, 24);
		}


		/// <summary>
		/// Defines all possible option combinations for the roles filter.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			//None
			filter.Combinations.Add(SP_GETALLNAME, 0);
			//AwardId
			filter.Combinations.Add(SP_GETBYREWARDNAME, Roles.FilterOptions.RewardId);
			//AccountHistoryTypeId
			filter.Combinations.Add(SP_GETBYACCOUNTHISTORYTYPENAME, Roles.FilterOptions.AccountHistoryTypeId);
			//RoleCode, NotFilter
			filter.Combinations.Add(SP_GETBYNOTHAVINGROLECODENAME, Roles.FilterOptions.RoleCode | Roles.FilterOptions.NotFilter);
			//UserId, NotFilter
			filter.Combinations.Add(SP_GETBYNOTHAVINGUSERNAME, Roles.FilterOptions.UserId | Roles.FilterOptions.NotFilter);
			//ProcessId
			filter.Combinations.Add(SP_GETBYPROCESSNAME, Roles.FilterOptions.ProcessId);
			//RoleCode
			filter.Combinations.Add(SP_GETBYROLECODENAME, Roles.FilterOptions.RoleCode);
			//UserId
			filter.Combinations.Add(SP_GETBYUSERNAME, Roles.FilterOptions.UserId);
		}

		/// <summary>
		/// Each procedure name is virtual so a subclass can point a combination at a different
		/// procedure; BuildFilterCombinations reads these during construction.
		/// </summary>
		protected virtual string SP_GETALLNAME
		{
			get
			{
				return "GetRoleList";
			}
		}
		
		protected virtual string SP_GETBYREWARDNAME
		{
			get
			{
				return "GetRoleListByAward";
			}
		}


		protected virtual string SP_GETBYUSERNAME
		{
			get
			{
				return "GetRoleListByUser";
			}
		}

		protected virtual string SP_GETBYNOTHAVINGUSERNAME
		{
			get
			{
				// Registered for UserId | NotFilter, the mask 17.
				return "GetRoleListByNotInUser";
			}
		}

		protected virtual string SP_GETBYACCOUNTHISTORYTYPENAME
		{
			get
			{
				return "GetRoleListByAccountHistoryType";
			}
		}

		protected virtual string SP_GETBYROLECODENAME
		{
			get
			{
				return "GetRoleListByCode";
			}
		}

		protected virtual string SP_GETBYNOTHAVINGROLECODENAME
		{
			get
			{
				// Registered for RoleCode | NotFilter, the mask 48.
				return "GetRoleListByNotInCode";
			}
		}

		protected virtual string SP_GETBYPROCESSNAME
		{
			get
			{
				return "GetRoleListByProcess";
			}
		}

		/// <summary>
		/// Gets a role by its name.
		/// </summary>
		public new Role this[string name]
		{
			get
			{
				// Linear scan returning the first role whose Name equals the argument by ordinal
				// comparison; null when none matches.
				foreach (Role rol in InnerList)
				{
					if (rol.Name == name)
						return rol;
				}

				return null;
			}
		}


		/// <summary>
		/// Gets a role by its index in the collection.
		/// </summary>
		public new Role this[int index]
		{
			get
			{
				string progressInfo = "";
				try
				{
					progressInfo = "Accessing a role by index.";

					// An index outside the list returns null instead of throwing.
					if ((index >= 0) && (index < InnerList.Count))
						return (Role)InnerList[index];

					return null;
				}
				catch(Exception e)
				{
					throw new VaultException(e, "", progressInfo, true, false);
				}
			}
		}

		public virtual VaultFilter Filter
		{
			get
			{
				return this.filter;
			}
		}


		public virtual bool Loaded
		{
			get
			{
				return this.loaded;
			}
		}


		#region Select filters
		[Obsolete("Use Filter property instead.", false)]
		public virtual int ProcessIdFilter
		{
			get
			{
				// Zero stands for "no filter", since the setter removes the option when given
				// zero; a stored value that is not an int makes the cast throw.
				object val = this.filter[Roles.FilterOptions.ProcessId];
				if (val == null)
					return 0;
				else
					return (int)val;
			}
			set
			{
				if (value == 0)
				{
					filter.Remove(Roles.FilterOptions.ProcessId);
				}
				else
				{
					filter.Add(Roles.FilterOptions.ProcessId, value);
				}
			}
		}

		[Obsolete("Use Filter property instead.", false)]
		public virtual int UserIdFilter
		{
			get
			{
				object val = this.filter[Roles.FilterOptions.UserId];
				if (val == null)
					return 0;
				else
					return (int)val;
			}
			set
			{
				if (value == 0)
				{
					filter.Remove(Roles.FilterOptions.UserId);
				}
				else
				{
					filter.Add(Roles.FilterOptions.UserId, value);
				}
			}
		}

		[Obsolete("Use Filter property instead.", false)]
		public virtual bool NotFilter
		{
			get
			{
				object val = this.filter[Roles.FilterOptions.NotFilter];
				if (val == null)
					return false;
				else
					return (bool)val;
			}
			set
			{
				// Unlike the other setters, false is stored as a value rather than removing the
				// option.
				filter.Add(Roles.FilterOptions.NotFilter, value);
			}
		}

		[Obsolete("Use Filter property instead.", false)]
		public virtual int RewardIdFilter
		{
			get
			{
				object val = this.filter[Roles.FilterOptions.RewardId];
				if (val == null)
					return 0;
				else
					return (int)val;
			}
			set
			{
				if (value == 0)
				{
					filter.Remove(Roles.FilterOptions.RewardId);
				}
				else
				{
					filter.Add(Roles.FilterOptions.RewardId, value);
				}
			}
		}


		[Obsolete("Use Filter property instead.", false)]
		public virtual int AccountHistoryTypeIdFilter
		{
			get
			{
				object val = this.filter[Roles.FilterOptions.AccountHistoryTypeId];
				if (val == null)
					return 0;
				else
					return (int)val;
			}
			set
			{
				if (value == 0)
				{
					filter.Remove(Roles.FilterOptions.AccountHistoryTypeId);
				}
				else
				{
					filter.Add(Roles.FilterOptions.AccountHistoryTypeId, value);
				}
			}
		}

		[Obsolete("Use Filter property instead.", false)]
		public virtual string RoleCodeFilter
		{
			get
			{
				object val = this.filter[Roles.FilterOptions.RoleCode];
				if (val == null)
					return "";
				else
					return (string)val;
			}
			set
			{
				// A null or empty code removes the option instead of filtering on an empty value.
				if (value == null || value == string.Empty)
				{
					filter.Remove(Roles.FilterOptions.RoleCode);
				}
				else
				{
					filter.Add(Roles.FilterOptions.RoleCode, value);
				}
			}
		}
		#endregion

		//Public Methods
		/// <summary>
		/// Load the object with values from the database.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor data = null;

			SqlDataReader reader = null;

			ArrayList sqlParams = null;

			string progressInfo = "";

			try
			{
				// Resets the load flag and message state so results of an earlier Load cannot leak
				// into this one.
				loaded = false;
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				// Empties the collection so repeated loads replace rather than accumulate roles.
				this.Clear();

				progressInfo = "Creating object instance";

				sqlParams = new ArrayList();

				// Fills sqlParams by reference with the parameters for the options now set and
				// returns the procedure name to run.
				string proc = filter.GetProcedureParameters(ref sqlParams);

				// When the filter reports a problem, its message is copied under number 1000 and
				// Load returns before any database access.
				if (filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = filter.MessageText;
					this.messageCode = filter.MessageCode;
					this.messageParams = filter.MessageParams;
					return;
				}

				data = new SqlAccessor(this.ConnectionStringKey);

				progressInfo = "Getting the data reader for the current filter.";

				reader = data.RunSPReturnDataReader(proc, ref sqlParams);

				progressInfo = "Fill the collection from the reader.";
				// Fill may stop early with message 1000 after a bad row; Load then returns with
				// loaded false and only the roles read before it.
				Fill(reader);

				if (messageNumber != 0)
				{
					return;
				}

				progressInfo = "Checking the item count of the collection to determine if the collection is loaded.";
				// An empty result is not an error: it sets message 1010 and leaves loaded false.
				if (this.List.Count == 0)
				{
					messageNumber = 1010;
					messageText = "No roles match the current selection.";
					messageCode = "Business.Security.Roles.Load.RolesNotFound";
				}
				else
				{
					loaded = true;
				}

			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
			finally
			{
				// Closes the reader on every path, including the early returns and exceptions
				// above.
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			} 

		}

		//Private and protected methods
		/// <summary>
		///		Adds a <code>rol</code> to the end of the <code>Roles</code>.
		/// </summary>
		/// <param name="rol">
		///		The <code>Role</code> to be added to the end of the  <code>Roles</code>.
		///	</param>
		/// <returns>
		///		An <code>int</code> containing the index of the <code>Role</code> added.
		/// </returns>
		public virtual int Add (Role rol)
		{
			string progressInfo = "";
			try
			{
				progressInfo = "Adding Role object to collection";
				// Returns the index of the new entry, which is one less than the new count.
				return List.Add(rol);
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", progressInfo, true, false);
			}
		}

		public virtual void Save()
		{
			// Always throws; roles cannot be saved through this collection.
			throw new NotSupportedException();
		}

		public virtual bool ExistsInCollection(int roleId)
		{
			string progressInfo = "";
			try
			{
				// Same linear scan as FindById, so it costs one pass over the list.
				if (FindById(roleId) == null) return false;
				else return true;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", progressInfo, true, false);
			}
		}

		public virtual Role FindById(int roleId)
		{
			string progressInfo = "";
			try
			{
				// Returns the first role with a matching id, or null when the collection holds
				// none.
				foreach (Role rol in this.InnerList)
				{
					if (rol.RoleId == roleId) return rol;
				}
				return null;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", progressInfo, true, false);
			}
		}

		protected virtual void Fill(SqlDataReader reader)
		{
			string progressInfo = "";
			Role rol = null;
			try
			{
				progressInfo = "Filling role objects.";

				// Each row becomes a new role from the factory, so a subclass factory can supply
				// its own Role type.
				while (reader.Read())
				{
					rol = Factory.CurrentFactory.CreateRole();

					rol.SetValues(reader);

					//Set these only if we are loading user associations.
					if (filter.IsSet(Roles.FilterOptions.UserId))
						if (!filter.IsSet(Roles.FilterOptions.NotFilter))
							rol.UserAssociation.SetValues(reader);

					if (filter.IsSet(Roles.FilterOptions.RewardId))
						rol.RewardAssociation.SetValues(reader);

					if (filter.IsSet(Roles.FilterOptions.ProcessId))
						rol.ProcessAssociation.SetValues(reader);

					if (filter.IsSet(Roles.FilterOptions.AccountHistoryTypeId))
						rol.AccountHistoryTypeAssociation.SetValues(reader);

					//Error catching on the Role object instance
					if (rol.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = rol.MessageText;
						messageCode = rol.MessageCode;
						messageParams = rol.MessageParams;
						return;
					}


					this.Add(rol);

				}
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
			finally
			{
				rol = null;
			}
		}

		///<summary>
		///Obsolete, clear filters and call Load() instead.
		///</summary>
		[Obsolete("Clear filters and call Load() instead", false)]
		protected virtual void LoadAll()
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading all roles";

				// Every obsolete loader clears the filter first, so options set earlier are
				// dropped before its own are added.
				filter.Clear();
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
		}

		///<summary>
		///Obsolete, set the UserId filter and call Load() instead.
		///</summary>
		[Obsolete("Set UserId filter and call Load() instead", false)]
		protected virtual void LoadByUser(int userId)
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading roles for a user";

				filter.Clear();
				filter.Add(Roles.FilterOptions.UserId, userId);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}

		}

		///<summary>
		///Obsolete, set the UserId and NotFilter filters and call Load() instead.
		///</summary>
		[Obsolete("Set UserId and NotFilter and call Load() instead", false)]
		protected virtual void LoadByNotHavingUserID(int userId)
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading roles not existing for a user";

				filter.Clear();
				filter.Add(Roles.FilterOptions.UserId, userId);
				// Sets options 1 | 16, the combination registered with SP_GETBYNOTHAVINGUSERNAME.
				filter.Add(Roles.FilterOptions.NotFilter, true);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
		}

		///<summary>
		///Obsolete, set the RewardId filter and call Load() instead.
		///</summary>
		[Obsolete("Set RewardId filter and call Load() instead", false)]
		protected virtual void LoadByReward(int rewardId)
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading roles for a reward";

				filter.Clear();
				filter.Add(Roles.FilterOptions.RewardId, rewardId);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
		}

		///<summary>
		///Obsolete, set the AccountHistoryTypeId filter and call Load() instead.
		///</summary>
		[Obsolete("Set AccountHistoryTypeId filter and call Load() instead", false)]
		protected virtual void LoadByAccountHistoryType(int accountHistoryTypeId)
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading roles for an event";

				filter.Clear();
				filter.Add(Roles.FilterOptions.AccountHistoryTypeId, accountHistoryTypeId);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
		}

		///<summary>
		///Obsolete, set the RoleCode filter and call Load() instead.
		///</summary>
		[Obsolete("Set RoleCode filter and call Load() instead", false)]
		protected virtual void LoadByCode(string roleCode)
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading roles for a code";

				filter.Clear();
				filter.Add(Roles.FilterOptions.RoleCode, roleCode);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
		}

		///<summary>
		///Obsolete, set the RoleCode and NotFilter filters and call Load() instead.
		///</summary>
		[Obsolete("Set RoleCode and NotFilter and call Load() instead", false)]
		protected virtual void LoadByNotHavingCode(string roleCode)
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading roles not matching a code";

				filter.Clear();
				filter.Add(Roles.FilterOptions.RoleCode, roleCode);
				// Sets options 32 | 16, the combination registered with
				// SP_GETBYNOTHAVINGROLECODENAME.
				filter.Add(Roles.FilterOptions.NotFilter, true);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
		}

		///<summary>
		///Obsolete, set the ProcessId filter and call Load() instead.
		///</summary>
		[Obsolete("Set ProcessId filter and call Load() instead", false)]
		protected virtual void LoadByProcess(int processId)
		{
			string progressInfo = "";

			try
			{
				progressInfo = "Loading roles for a process";

				filter.Clear();
				// A processId of zero is still added here, unlike the ProcessIdFilter setter,
				// which removes the option for zero.
				filter.Add(Roles.FilterOptions.ProcessId, processId);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve);
				throw ve;
			}
			catch (Exception ex)
			{
				throw new VaultException(ex, "",
					progressInfo, true, false);
			}
		}

		public override int Compare(object x, object y)
		{
			string progressInfo = "";
			int returnValue = 0;

			try
			{
				progressInfo = "Looping through sort options";

				// Sort options are tried in order and the first nonzero result decides; with
				// NameAsc then RoleIdDesc, two roles named alike with ids 3 and 7 give
				// 7.CompareTo(3) = 1, so id 7 sorts first. An empty option list returns 0.
				foreach (SortOptions option in sortOptions)
				{
					switch (option)
					{
						case SortOptions.NameAsc:
							// String.CompareTo is culture-sensitive, and a role with a null Name
							// throws here, which the catch wraps in VaultException.
							returnValue = ((Role)x).Name.CompareTo(((Role)y).Name);
							break;
						case SortOptions.NameDesc:
							returnValue = ((Role)y).Name.CompareTo(((Role)x).Name);
							break;
						case SortOptions.RoleIdAsc:
							returnValue = ((Role)x).RoleId.CompareTo(((Role)y).RoleId);
							break;
						case SortOptions.RoleIdDesc:
							returnValue = ((Role)y).RoleId.CompareTo(((Role)x).RoleId);
							break;
					}

					if (returnValue != 0)
					{
						break;
					}
				}

				return returnValue;
			}
			catch(Exception e)
			{
				throw new VaultException(e, "", progressInfo, true, false);
			}
		}

	}
}
