/*
 * Holds a list of User objects loaded from the database through a VaultFilter. The constructor
 * gets the filter from the factory, registers the RoleId parameter and maps each set of filter
 * options to a stored procedure. Load then asks the filter which procedure and parameters match
 * the options that are set, runs it, and hands the reader to Fill, which turns each row into a
 * User through the factory. Problems reported by the filter or by a User go into the message
 * fields instead of being thrown, while other errors are wrapped in VaultException. Compare orders
 * users by the configured sortOptions.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
{
	#region Class: Users

	public class Users : VaultCollectionBase, iVaultDataCollection, IComparer
	{
		#region FilterOptions

		/// <summary>
		/// Adds two options, 1 and 2, to the base option set so they can be combined with | and
		/// matched against the combinations built below.
		/// </summary>
		public class FilterOptions : VaultCollectionBase.FilterOptions
		{
			public const int RoleId		= 1;
			public const int NotFilter	= 2;

			private static Hashtable names;

			static FilterOptions()
			{
				// The base names table is cloned before adding, so the shared base table stays
				// unchanged; Hashtable.Add would throw if the base already used key 1 or 2.
				names = (Hashtable) VaultCollectionBase.FilterOptions.Names.Clone();

				names.Add(RoleId,	 "RoleId");
				names.Add(NotFilter, "NotFilter");
			}

			public static Hashtable Names{
				get{ return names; }
			}

			/// <summary>
			/// Returns an empty string for an option number with no registered name.
			/// </summary>
			public static string GetName(int option){
				if (names.ContainsKey(option))
					return (string) names[option];
				else
					return "";
			}
		}
		#endregion

		private const string ROLEIDPARAM = "@RoleId";

		protected VaultFilter filter;
		protected bool loaded;

	
		#region Constructors
		/// <summary>
		/// Registers the RoleId parameter and then the procedure combinations on the factory-made
		/// filter that Load later reads.
		/// </summary>
		public Users()
		{
			filter = Factory.CurrentFactory.CreateUsersFilter();

			BuildFilterParameters();
			BuildFilterCombinations();
		}

		#endregion

		#region Filter Parameters

		protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add(FilterOptions.RoleId, ROLEIDPARAM, SqlAccessor.DataTypes.Int, SqlAccessor.ParamDirections.Input, 4);
		}

		/// <summary>
		/// Each procedure is keyed by the options it needs: none (0) selects all users, RoleId (1)
		/// selects those in a role, and RoleId | NotFilter (1 | 2 = 3) selects those not in it.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			filter.Combinations.Add(SP_GETALLNAME, 0);
			filter.Combinations.Add(SP_GETBYROLENAME, FilterOptions.RoleId);
			filter.Combinations.Add(SP_GETBYNOTHAVINGROLENAME, FilterOptions.RoleId | FilterOptions.NotFilter);
		}

		#endregion

		protected virtual string SP_GETALLNAME{		get{return "GetUserListAll";}			}
		protected virtual string SP_GETBYROLENAME{	get{return "GetUserListByRole";}		}
		protected virtual string SP_GETBYNOTHAVINGROLENAME{	get{return "GetUserListByNotInRole";}	}

		public virtual VaultFilter Filter{	get{ return filter; }	}
		public virtual User this[int index]
		{
			get
			{
				return (User) this.List[index];
			}
		}

		/// <summary>
		/// Setting 0 removes the RoleId option instead of storing 0, and the getter maps an unset
		/// option back to 0.
		/// </summary>
		[Obsolete("Set appropriate Filter and call Load()", false)]
		public virtual int RoleIdFilter
		{
			get
			{
				object val = filter[FilterOptions.RoleId];
				if (val == null)
					return 0;
				else
					return (int) val;
			}
			set
			{
				if (value == 0)
				{
					filter.Remove(FilterOptions.RoleId);
				}
				else
				{
					filter.Add(FilterOptions.RoleId, value);
				}
			}
		}

		[Obsolete("Set appropriate Filter and call Load()", false)]
		public virtual bool NotFilter
		{
			get
			{
				object val = filter[FilterOptions.NotFilter];
				if (val == null)
					return false;
				else
					return (bool) val;
			}
			set
			{
				filter.Add(FilterOptions.NotFilter, value);
			}
		}

		/// <summary>
		/// Scans the loaded items in order and returns the first user with a matching UserId, or
		/// null when none matches.
		/// </summary>
		public virtual User FindById(int userId)
		{
			string caller = "";

			try
			{
				foreach (User user in this.InnerList)
					if (user.UserId == userId)
						return user;

				return null;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
			}

		}
	
		#region Public methods

		public virtual int Add(User user)
		{
			string caller = "";

			try
			{
				caller = "Adding user to collection";
				return this.InnerList.Add(user);
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
			}
		}

		/// <summary>
		/// Resets the loaded flag, the messages and the items, then asks the filter for the
		/// procedure and parameters. A filter problem sets message 1000 and returns before any
		/// database call. An empty result sets message 1010 and leaves loaded false; only a
		/// non-empty result sets loaded to true.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor		sql = null;
			SqlDataReader	reader = null;
			ArrayList		p = null;
			string			caller = "";

			try
			{
				this.loaded = false;
				this.messageNumber = 0;
				this.messageText = "";
				this.messageCode = "";
				this.messageParams.Clear();

				this.Clear();

				caller = "Creating object instance";
				p = new ArrayList();

				caller = "Filtering and getting procedure parameter";
				string spName = this.filter.GetProcedureParameters(ref p);

				if (filter.MessageNumber != 0)
				{
					this.messageNumber = 1000;
					this.messageText = filter.MessageText;
					this.messageCode = filter.MessageCode;
					this.messageParams = filter.MessageParams;
					return;
				}

				sql	= new SqlAccessor(this.ConnectionStringKey);

				caller = "Getting the data reader for the current filter.";
				reader = sql.RunSPReturnDataReader(spName, ref p);

				caller = "Looping thru the DataReader object.";
				Fill(reader);
				// Fill sets a nonzero message when a row could not become a user. Users added
				// before that row stay in the list, and loaded stays false.
				if(this.messageNumber != 0)
					return;

				caller = "Checking the item count of the collection to determine if the collection is loaded.";

				if (this.List.Count == 0)
				{
					this.messageNumber = 1010;
					this.messageText = "No user matches the current selection.";
					this.messageCode = "Business.Security.Users.Load.UserNotFound";
				}
				else
				{
					this.loaded = true;
				}

			}
			catch (VaultException exc)
			{
				// A VaultException is handled and rethrown as it is, so only other exceptions get
				// wrapped with the current caller step text.
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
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

		public virtual void Save()
		{
			throw new NotSupportedException();
		}

		#endregion Public methods

		#region Private/Protected methods

		/// <summary>
		/// Reads rows until the reader is exhausted and builds one User per row with the factory.
		/// On the first row a User rejects, it copies that user's message fields into the
		/// collection and stops.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string caller = "";
			User user = null;
		
			try
			{	
				caller = "Filling user objects.";
				while (reader.Read())
				{
					caller = "Creating user object";
					user = Factory.CurrentFactory.CreateUser();

					caller = "Setting values for user";
					user.SetValues(reader);
					if (user.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText = user.MessageText;
						messageCode = user.MessageCode;
						messageParams = user.MessageParams;
						return;
					}

					// Role association columns are read from the row only for the by-role query,
					// that is when RoleId is set and NotFilter is not.
					if (filter.IsSet(FilterOptions.RoleId) && !filter.IsSet(FilterOptions.NotFilter)) // at least one user assocaiton exists...
					{
						user.RoleAssociation.SetValues(reader);
					}

					caller = "Adding user to list";
					Add(user);
				}
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
			}
			finally
			{
				user = null;
			}
		}

		/// <summary>
		/// Each of these loaders clears the filter first, so options left from an earlier load
		/// can't change which procedure runs.
		/// </summary>
		[Obsolete("Set RoleId filter and call Load() instead", false)]
		protected virtual void LoadByRoleID(int roleId)
		{
			string caller = "";

			try
			{
				caller = "Obsolete method called, delegating the call to Load()";
				filter.Clear();
				filter.Add(FilterOptions.RoleId, roleId);
				Load();
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
			}
		}

		[Obsolete("Set NotFilter, RoleId filter and call Load() instead", false)]
		protected virtual void LoadByNotHavingRoleID(int roleId)
		{
			string caller = "";

			try
			{
				caller = "Obsolete method called, delegating the call to Load()";
				filter.Clear();
				filter.Add(FilterOptions.RoleId, roleId);
				filter.Add(FilterOptions.NotFilter, true);
				Load();
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
			}
		}

		[Obsolete("Clear filter and call Load() instead", false)]
		protected virtual void LoadAll()
		{
			string caller = "";

			try
			{
				caller = "Obsolete method called, delegating the call to Load()";
				filter.Clear();
				Load();
			}
			catch (VaultException exc)
			{
				exc.Handle(exc, "");
				throw exc;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
			}
		}

		#endregion Private/Protected methods

		#region IComparer

		public enum SortOptions
		{
			LastNameAsc = 1,
			LastNameDesc = 2,
			FirstNameAsc = 3,
			FirstNameDesc = 4,
			LogonUserAsc = 5,
			LogonUserDesc = 6
		}
	
		/// <summary>
		/// Applies sortOptions in order and stops at the first one that tells the two users apart;
		/// the descending options swap x and y. For example, with LastNameAsc then FirstNameAsc,
		/// two users named Smith compare 0 on the first key, so their first names decide.
		/// </summary>
		public override int Compare(object x, object y)
		{
			string caller = "";
			int retVal = 0;

		
			try
			{
				caller = "Looping through sort options";
				foreach (SortOptions option in this.sortOptions)
				{	
					switch (option)
					{
						case SortOptions.FirstNameAsc:		retVal = ((User)x).FirstName.CompareTo(((User)y).FirstName);		break;
						case SortOptions.FirstNameDesc:		retVal = ((User)y).FirstName.CompareTo(((User)x).FirstName);		break;
						case SortOptions.LastNameAsc:		retVal = ((User)x).LastName.CompareTo(((User)y).LastName);			break;	
						case SortOptions.LastNameDesc:		retVal = ((User)y).LastName.CompareTo(((User)x).LastName);			break;
						case SortOptions.LogonUserAsc:		retVal = ((User)x).LogonUser.CompareTo(((User)y).LogonUser);		break;	
						case SortOptions.LogonUserDesc:		retVal = ((User)y).LogonUser.CompareTo(((User)x).LogonUser);		break;
					}
					if (retVal != 0)
						break;
				}
			
				return retVal;
			}
			catch (Exception exc)
			{
				throw new VaultException(exc, "", caller , true);
			}
		}
	
		#endregion IComparer

	}

	#endregion Class: Users

} // End of namespace Obvifen.PRIVAVEX.Vault.Core.Business.Security
