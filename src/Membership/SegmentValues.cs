/*
 * Loads and holds a list of SegmentValue items, picking the stored procedure to run from the set
 * of filter options that are set. The constructor registers a SQL parameter for each filter
 * option, and each set of options that selects a procedure, on a filter built by the factory. Load
 * asks that filter for the chosen procedure and its parameter list, runs it, and Fill turns each
 * row into a SegmentValue built by the factory. Expected problems are reported through
 * messageNumber, messageText and messageCode, not exceptions; other errors are wrapped in
 * VaultException with a note of the step in progress. Lookups scan the list in order, and Compare
 * applies the sortOptions list in turn when the collection is sorted.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using System.Configuration;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using static Obvifen.PRIVAVEX.DataAccess.SqlAccessor;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
	public class SegmentValues : VaultCollectionBase, iVaultDataCollection
	{
		/// <summary>
		/// Each option is a distinct power of two so options can be OR-ed together in
		/// BuildFilterCombinations; a base option with the same value as one added here would make
		/// Hashtable.Add throw in the static constructor.
		/// </summary>
		public new class FilterOptions : VaultCollectionBase.FilterOptions
		{
			public const Int32 SegmentCode = 1;
			public const Int32 AccountId = 2;
			public const Int32 IsDefaultSegmentValue = 4;
			public const Int32 RewardId = 8;
			public const Int32 SurveyId = 16;
			public const Int32 Name = 32;
			public const Int32 Code = 64;
			public const Int32 Description = 128;
			public const Int32 SegmentId = 256;
			public const Int32 IsAccountSegment = 512;
            public const Int32 ProgramUrn = 1024;
            public const Int32 AnonymousFl = 2048;
            public const Int32 IsGroupSegment = 4096;

			private static Hashtable names;

			static FilterOptions()
			{
				// The base table is cloned so that adding this class's names leaves the base
				// class's shared table unchanged.
				names = (Hashtable)VaultCollectionBase.FilterOptions.Names.Clone();

				names.Add(SegmentCode, "SegmentCode");
				names.Add(AccountId, "AccountId");
				names.Add(IsDefaultSegmentValue, "IsDefaultSegmentValue");
				names.Add(RewardId, "RewardId");
				names.Add(SurveyId, "SurveyId");
				names.Add(Name, "Name");
				names.Add(Code, "Code");
				names.Add(Description, "Description");
				names.Add(SegmentId, "SegmentId");
				names.Add(IsAccountSegment, "IsAccountSegment");
                names.Add(ProgramUrn, "ProgramUrn");
                names.Add(AnonymousFl, "AnonymousFl");
                names.Add(IsGroupSegment, "IsGroupSegment");
			}

			/// <summary>
			/// Hides the base Names so callers going through this type see the base names plus the
			/// ones added here.
			/// </summary>
			public new static Hashtable Names
			{
				get { return names; }
			}

			/// <summary>
			/// Only values stored as keys have a name; any other value gives an empty string rather
			/// than null.
			/// </summary>
			public new static string GetName(Int32 option)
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
		}

		/// <summary>
		/// NameAsc is 1 and the rest follow as 2 to 8; Compare reads these from the sortOptions
		/// list.
		/// </summary>
		public enum SortOptions	{NameAsc = 1, NameDesc, SegmentCodeAsc, SegmentCodeDesc, 
									SegmentNameAsc, SegmentNameDesc, CodeAsc, CodeDesc}

		#region Fields

		/// <summary>
		/// Created by the factory in the constructor; Load casts it to SegmentValuesFilter, so a
		/// factory that returns another filter type makes Load fail with a wrapped cast error.
		/// </summary>
		protected VaultFilter filter;

		#endregion

		#region Constants

		/// <summary>
		/// These names are bound to the filter options in BuildFilterParameters and are passed as
		/// the stored procedure parameter names.
		/// </summary>
		private const string SEGMENTCODEPARAM = "@SegmentCode";
		private const string REWARDIDPARAM = "@RewardId";
		private const string ACCOUNTIDPARAM = "@AccountID";
		private const string ISDEFAULTSEGMENTVALUEPARAM = "@DefaultFl";
		private const string ISACCOUNTSEGMENTPARAM = "@IsAccountSegment";
		private const string SURVEYIDPARAM = "@SurveyID";
		private const string NAMEPARAM = "@Name";
		private const string SEGMENTIDPARAM = "@SegmentId";
		private const string CODEPARAM = "@Code";
		private const string DESCRIPTIONPARAM = "@Description";
        private const string PROGRAMURNPARAMETER = "@ProgramUrn";
        private const string ANONYMOUSFLPARAMETER = "@AnonymousFl";
        private const string ISGROUPSEGMENT = "@IsGroupSegment";

		#endregion

		#region Public Virtual Properties

		#region Sql Command Properties

		/// <summary>
		/// The procedure names are virtual and are read by BuildFilterCombinations while the base
		/// constructor runs, so a subclass override takes effect before the subclass constructor
		/// body runs.
		/// </summary>
		protected virtual string SP_LOADALLNAME
		{
			get
			{
				return "GetSegmentValueListAll";
			}
		}

		protected virtual string SP_LOADBYREWARDIDNAME
		{
			get 
			{
				return "GetSegmentValueListByReward"; 
			}
		}

		protected virtual string SP_LOADBYACCOUNTIDNAME
		{
			get
			{
				return "GetSegmentValueListByAccount"; 
			}
		}

		protected virtual string SP_LOADBYISDEFAULTSEGMENTVALUENAME
		{
			get
			{
				return "GetSegmentValueListByDefaultFl"; 
			}
		}
		protected virtual string SP_LOADBYISACCOUNTSEGMENT
		{
			get
			{
				return "GetSegmentValueListByAccountandIsAccountSegment"; 
			}
		}
        /// <summary>
        /// Load compares the chosen procedure name with this one to decide whether to append the
        /// Everyone entry, so an override changes both the query and that check.
        /// </summary>
        protected virtual string SP_LOADBYISGROUPSEGMENT
        {
            get
            {
                return "GetSegmentValueListByAccountandIsGroupSegment";
            }
        }
		protected virtual string SP_LOADBYSEGMENTCODENAME 
		{
			get
			{
				return "GetSegmentValueListBySegment"; 
			}
		}

		protected virtual string SP_LOADBYSURVEYNAME 
		{
			get
			{
				return "GetSegmentValueListBySurvey";
			}
		}

		/// <summary>
		/// Registered for SegmentCode, Name, Description and Code set together.
		/// </summary>
		protected virtual string SP_GETBYEXTENDEDCRITERIA
		{
			get
			{
				return "GetSegmentValuesByExtendedCriteria";
			}
		}

        protected virtual string SP_LOADBYPROGRAMURNANDANONYMOUSFL
        {
            get
            {
                return "GetSegmentValueListByProgramUrnAndAnonymousFl";
            }
        }

		#endregion

		#region Filter Connection Properties

		/// <summary>
		/// Read-only, but the returned filter is the live object: callers set options on it before
		/// calling Load.
		/// </summary>
		public virtual VaultFilter Filter
		{
			get {return filter;}
		}


		/// <summary>
		/// A null or empty value removes the option; the getter returns an empty string when the
		/// option is unset.
		/// </summary>
		[Obsolete("Use Filter property instead.")]
		public virtual string SegmentCodeFilter
		{
			set
			{
				if (value == null || value.Length == 0)
				{
					filter.Remove(FilterOptions.SegmentCode);
				}
				else
				{
					filter.Add(FilterOptions.SegmentCode, value);
				}
			}
			get
			{
				object code = filter[FilterOptions.SegmentCode];

				if (code == null)  return "";
				else               return (string)code;
			}
		}


		/// <summary>
		/// Zero removes the option, so account 0 cannot be filtered through this property; the
		/// getter returns 0 when unset.
		/// </summary>
		[Obsolete("Use Filter property instead.")]
		public virtual int AccountIdFilter
		{
			set
			{
				if (value == 0)
				{
					filter.Remove(FilterOptions.AccountId);
				}
				else
				{
					filter.Add(FilterOptions.AccountId, value);
				}
			}
			get
			{
				object accId = filter[FilterOptions.AccountId];

				if (accId == null) return 0;
				else               return (Int32)accId;
			}
		}


		/// <summary>
		/// Unlike the other setters, this one always adds the option, so setting false still leaves
		/// the option set with a false value. The getter returns false both when the option is
		/// unset and when it is set to false.
		/// </summary>
		[Obsolete("Use Filter property instead.")]
		public virtual bool IsDefaultSegmentValueFilter
		{
			set
			{
				filter.Add(FilterOptions.IsDefaultSegmentValue, value);
			}
			get
			{
				object isDefaultSegmentValue = filter[FilterOptions.IsDefaultSegmentValue];

				if (isDefaultSegmentValue == null) return false;
				else                               return (bool)isDefaultSegmentValue;
			}
		}


		/// <summary>
		/// Zero clears the option, and an unset option reads back as 0.
		/// </summary>
		[Obsolete("Use Filter property instead.")]
		public virtual int RewardIdFilter
		{
			set
			{
				if (value == 0)
				{
					filter.Remove(FilterOptions.RewardId);
				}
				else
				{
					filter.Add(FilterOptions.RewardId, value);
				}
			}
			get
			{
				object rewardId = filter[FilterOptions.RewardId];

				if (rewardId == null) return 0;
				else                  return (Int32)rewardId;
			}
		}


		/// <summary>
		/// Same zero-means-unset rule as RewardIdFilter.
		/// </summary>
		[Obsolete("Use Filter property instead.")]
		public virtual int SurveyIdFilter
		{
			set
			{
				if (value == 0)
				{
					filter.Remove(FilterOptions.SurveyId);
				}
				else
				{
					filter.Add(FilterOptions.SurveyId, value);
				}
			}
			get
			{
				object surveyId = filter[FilterOptions.SurveyId];

				if (surveyId == null) return 0;
				else                  return (Int32)surveyId;
			}
		}

		#endregion

		#region Other Public Properties

		/// <summary>
		/// Hides the base indexer to return a typed SegmentValue; the cast throws if the list holds
		/// another type.
		/// </summary>
		public new SegmentValue this[Int32 index]
		{
			get
			{
				return (SegmentValue)List[index];
			}
			set
			{
				List[index] = value;
			}
		}

		/// <summary>
		/// Scans the list in order and returns the first item whose Code equals the key with
		/// ordinal, case-sensitive string equality, or null when none matches.
		/// </summary>
		public virtual SegmentValue this[string code]
		{
			get
			{
				string obj = "";

				try
				{
					obj = "Referencing a segment value by Code.";

					foreach (SegmentValue segmentValue in List)
					{
						if (segmentValue.Code == code)
							return segmentValue;
					}

					// Code not found.
					return null;
				}
				catch (Exception e)
				{
					throw new VaultException(e, "", obj);
				}
			}
		}
        #endregion
        
        #region Public Virtual Flag Properties
        
        /// <summary>
        /// Cleared at the start of each Load and set only when that Load ends with at least one
        /// item in the list.
        /// </summary>
        protected bool loaded = false;
        public virtual bool Loaded
        {
            get { return this.loaded; }
        }

        #endregion

		#endregion

		

		#region Constructor

		/// <summary>
		/// The filter must be created before the two Build calls, because both add entries to it.
		/// sortOptions starts empty, so Compare returns 0 for every pair until options are added.
		/// </summary>
		public SegmentValues()
		{
			sortOptions = new ArrayList();
			filter = Factory.CurrentFactory.CreateSegmentValuesFilter();

			BuildFilterParameters();
			BuildFilterCombinations();
		}

		#endregion
               		
		#region Data Access Methods
		#region Load Methods

		#region Load Main Methods

		/// <summary>
		/// Loads the SegmentValues object with SegmentValue objects based on 
		/// the current filter settings.
		/// </summary>
		public virtual void Load()
		{
			SqlAccessor sqlAccessor = null;
			SqlDataReader reader = null;
			ArrayList parameters = null;

			string obj = "";

			try
			{
				// Initialize object instance.
				loaded = false;

				// Resets messages so a result from an earlier Load does not carry over into this
				// one.
				messageNumber = 0;
				messageText = "";
				messageCode = "";
				messageParams.Clear();

				// Empties the list so the rows from this load replace the earlier contents instead
				// of being appended to them.
				Clear();

				obj = "Creating object instance";

				// Get the procedure parameters and clear any messages
				// that the filter object may have set.
				parameters = new ArrayList();
				SegmentValuesFilter segmentFilter = (SegmentValuesFilter)filter;
				// The filter picks the procedure that matches the options now set and fills
				// parameters with their values.
				String sp = segmentFilter.GetProcedureParameters(ref parameters);

				// When the filter sets a message, no query runs: its text, code and parameters are
				// copied with messageNumber 1000, and the list stays empty with loaded false.
				if (filter.MessageNumber != 0)
				{
					messageNumber = 1000;
					messageText = filter.MessageText;
					messageCode = filter.MessageCode;
					messageParams = filter.MessageParams;
					return;
				}
                            
				// ConnectionStringKey comes from the base class.
				sqlAccessor = new SqlAccessor(ConnectionStringKey);
                            
				// Run the Data Stored Procedure.
				obj = "Getting the data reader for the current filter.";
                            
				reader = sqlAccessor.RunSPReturnDataReader(sp, ref parameters);
                            
				// Fill the list.
				obj = "Looping thru the DataReader object.";
                // When the AccountId option is set, its value is copied to the filter's AccountID
                // before Fill; the cast expects the value to be stored as an Int32, as
                // AccountIdFilter stores it.
                if (segmentFilter.IsSet(FilterOptions.AccountId))
                {
                    segmentFilter.AccountID = (Int32)segmentFilter[Obvifen.PRIVAVEX.Vault.Core.Business.Membership.SegmentValuesFilter.FilterOptions.AccountId];
                }

                Fill(reader);

				// If Fill stopped on a bad row, the rows read before it stay in the list, loaded
				// stays false, and the Everyone entry is not added.
				if (messageNumber != 0)
				{
					return;
				}

				// If the SP used was the GetSegmentValueListByAccountandIsGroupSegment
				// then we need to add the Everyone Group to the collection.
				if (sp == SP_LOADBYISGROUPSEGMENT)
				{
					obj = "Add the Everyone Group";

					// Loaded by code through its own Load and appended after the fetched rows, so
					// it is the last item in the list.
					SegmentValue segmentValue = Factory.CurrentFactory.CreateSegmentValue();
					segmentValue.Code = "Everyone";
					segmentValue.Load();
					Add(segmentValue);
				}

				obj = "Checking the item count of the collection to determine if the collection is loaded.";

				// An empty result is reported as message 1010 rather than an exception, and loaded
				// stays false.
				if (List.Count == 0)
				{
					// Data retrieved but no data returned.
					messageNumber = 1010;
					messageText   = "No segment values match the current selection.";
					messageCode   = "Business.Membership.SegmentValues.Load.SegmentValuesNotFound";
				}
				else
				{
					loaded = true;
				}
			}
			catch (VaultException ve)
			{
				// A VaultException from a lower layer is handled and rethrown as it is, not
				// wrapped again.
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
			finally
			{
				// Closes the reader on every exit once it has been opened; the early return after
				// the filter check leaves it null, hence the check.
				if (reader != null)
				{
					reader.Close();
				}
				reader = null;
			}
		}


		/// <summary>
		/// To be used in collection controllers to add SegmentValue objects 
		/// to a collection. This method does nothing more than delegate the 
		/// call to the ArrayList Add method. This method is here to be used 
		/// in a collection controller that has a collection of SegmentValues 
		/// objects.
		/// </summary>
		/// <param name="segmentValue">SegmentValue object to be added to 
		/// collection.</param>
		/// <returns>Returns the index of the added SegmentValue.</returns>
		public virtual Int32 Add(SegmentValue segmentValue)
		{
			// Returns the index at which the item was stored.
			return List.Add(segmentValue);
		}


		/// <summary>
		/// To be used in collection controllers to remove SegmentValue 
		/// objects from a collection. This method does nothing more than 
		/// delegate the call to the ArrayList's Remove method. This method 
		/// is here to be used in a collection controller that has a 
		/// collection of SegmentValues objects.
		/// </summary>
		/// <param name="segmentValue">SegmentValue object to be removed.</param>
		public virtual void Remove(SegmentValue segmentValue)
		{
			List.Remove(segmentValue);
		}		

		#endregion

		#region Obsolete Public Load Methods

		/// <summary>
		/// Clearing first leaves AccountId as the only option set, which selects the procedure
		/// registered for that option alone.
		/// </summary>
		[Obsolete("Instead set Filter then Load()")]
		protected virtual void LoadByAccount(Int32 accountId)
		{
			string obj = "";

			try
			{
				obj = "Obsolete method called, delegating the call to Load()";

				filter.Clear();
				filter.Add(FilterOptions.AccountId, accountId);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}		


		[Obsolete("Instead set Filter then Load()")]
		protected virtual void LoadByReward(Int32 rewardId)
		{
			string obj   = "";

			try
			{
				obj = "Obsolete method called, delegating the call to Load()";

				filter.Clear();
				filter.Add(FilterOptions.RewardId, rewardId);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}


		[Obsolete("Instead set Filter then Load()")]
		protected virtual void LoadBySegmentCode(string segmentCode)
		{
			string obj   = "";

			try
			{
				obj = "Obsolete method called, delegating the call to Load()";

				filter.Clear();
				filter.Add(FilterOptions.SegmentCode, segmentCode);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		/// <summary>
		/// Unlike the other obsolete loaders, this one keeps the current filter and requires
		/// SurveyId to be set already.
		/// </summary>
		[Obsolete("Instead set Filter then Load()")]
		protected virtual void LoadBySurvey()
		{
			string obj = "";

			try
			{
				obj = "Obsolete method called, delegating the call to Load()";

				// A missing SurveyId gives message 100 and returns without loading, so the list
				// keeps its earlier contents.
				if (!filter.IsSet(FilterOptions.SurveyId))
				{
					messageNumber = 100;
					messageText   = "Survey Id filter is not set.";
					messageCode   = "Business.Membership.SegmentValues.LoadBySurvey.SurveyIdFilterNotSpecified";
					return;
				}

				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		[Obsolete("Instead set Filter then Load()")]
		protected virtual void LoadByIsDefaultSegmentValue()
		{
			string obj   = "";

			try
			{
				obj = "Obsolete method called, delegating the call to Load()";

				filter.Clear();
				// Stored as true so that the default-flag procedure receives @DefaultFl as 1.
				filter.Add(FilterOptions.IsDefaultSegmentValue, true);
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}


		[Obsolete("Instead clear Filter then Load()")]
		protected virtual void LoadAll()
		{
			string obj = "";

			try
			{
				obj = "Obsolete method called, delegating the call to Load()";

				// With every option cleared, the filter selects the procedure registered for
				// FilterOptions.None.
				filter.Clear();
				Load();
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		#endregion

		#endregion
		#region DataReaderFill Methods

		/// <summary>
		/// Reads rows until the reader is exhausted, building each item with the factory and
		/// SetValues. The first row that sets a message stops the loop, and that message is copied
		/// with number 1000. The reader is left open; Load closes it.
		/// </summary>
		protected virtual void Fill(SqlDataReader reader)
		{
			string obj = "";
			SegmentValue segmentValue = null;

			try
			{
				while (reader.Read())
				{
					obj = "Creating segmentValue.";
					segmentValue = Factory.CurrentFactory.CreateSegmentValue();

					obj = "Setting values for new segmentValue.";
					segmentValue.SetValues(reader);

					if (segmentValue.MessageNumber != 0)
					{
						messageNumber = 1000;
						messageText   = segmentValue.MessageText;
						messageCode   = segmentValue.MessageCode;
						messageParams = segmentValue.MessageParams;
						return;
					}

					obj = "Adding segmentValue to collection.";

					Add(segmentValue);
				}
			}
			catch (VaultException ve)
			{
				ve.Handle(ve, "");
				throw ve;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
			finally
			{
				segmentValue = null;
			}
		}

		#endregion

		#region FilterCombination and FilterParameter Methods

		/// <summary>
		/// Binds each option to its parameter name, type, direction and size, for example
		/// SegmentCode as varchar 24, Name as 50 and Description as 255.
		/// </summary>
		protected virtual void BuildFilterParameters()
		{
			filter.Parameters.Add(FilterOptions.SegmentCode, SEGMENTCODEPARAM,
				DataTypes.vLnVarChar, ParamDirections.Input, 24);

			filter.Parameters.Add(FilterOptions.RewardId, REWARDIDPARAM,
				DataTypes.vLnInt, ParamDirections.Input, 4);

			filter.Parameters.Add(FilterOptions.AccountId, ACCOUNTIDPARAM,
				DataTypes.vLnInt, ParamDirections.Input, 4);

			filter.Parameters.Add(FilterOptions.IsDefaultSegmentValue, ISDEFAULTSEGMENTVALUEPARAM,
				DataTypes.vLnBit, ParamDirections.Input, 1);

			filter.Parameters.Add(FilterOptions.SurveyId, SURVEYIDPARAM,
				DataTypes.vLnInt, ParamDirections.Input, 4);

			filter.Parameters.Add(FilterOptions.Name, NAMEPARAM,
				DataTypes.vLnVarChar, ParamDirections.Input, 50);

			filter.Parameters.Add(FilterOptions.Description, DESCRIPTIONPARAM,
				DataTypes.vLnVarChar, ParamDirections.Input, 255);

			filter.Parameters.Add(FilterOptions.Code, CODEPARAM,
				DataTypes.vLnVarChar, ParamDirections.Input, 24);

			filter.Parameters.Add(FilterOptions.SegmentId, SEGMENTIDPARAM,
				DataTypes.vLnInt, ParamDirections.Input, 4);

			filter.Parameters.Add(FilterOptions.IsAccountSegment, ISACCOUNTSEGMENTPARAM,
				DataTypes.vLnBit, ParamDirections.Input, 1);

            filter.Parameters.Add(FilterOptions.ProgramUrn, PROGRAMURNPARAMETER,
                DataTypes.vLnVarChar, ParamDirections.Input, 255);

            filter.Parameters.Add(FilterOptions.AnonymousFl, ANONYMOUSFLPARAMETER,
                DataTypes.vLnBit, ParamDirections.Input, 1);

            filter.Parameters.Add(FilterOptions.IsGroupSegment, ISGROUPSEGMENT,
                DataTypes.vLnBit, ParamDirections.Input, 1);

		}


		/// <summary>
		/// Registers each procedure with the set of options that selects it. For example, AccountId
		/// with ProgramUrn selects the by-account procedure. AccountId with IsAccountSegment and
		/// AccountId with IsGroupSegment select two different procedures, and only the group one
		/// makes Load append Everyone.
		/// </summary>
		protected virtual void BuildFilterCombinations()
		{
			filter.Combinations.Add(SP_LOADALLNAME, FilterOptions.None);

			filter.Combinations.Add(SP_LOADBYREWARDIDNAME, FilterOptions.RewardId);

			filter.Combinations.Add(SP_LOADBYACCOUNTIDNAME,
				FilterOptions.AccountId | FilterOptions.ProgramUrn);

			filter.Combinations.Add(SP_LOADBYISDEFAULTSEGMENTVALUENAME,
				FilterOptions.IsDefaultSegmentValue);

			filter.Combinations.Add(SP_LOADBYSEGMENTCODENAME, FilterOptions.SegmentCode);

			filter.Combinations.Add(SP_LOADBYSURVEYNAME, FilterOptions.SurveyId);

			filter.Combinations.Add(SP_GETBYEXTENDEDCRITERIA, 
				FilterOptions.SegmentCode | FilterOptions.Name
				| FilterOptions.Description | FilterOptions.Code);

			filter.Combinations.Add(SP_LOADBYISACCOUNTSEGMENT, 
				FilterOptions.IsAccountSegment | FilterOptions.AccountId);

            filter.Combinations.Add(SP_LOADBYPROGRAMURNANDANONYMOUSFL,
               FilterOptions.ProgramUrn | FilterOptions.AnonymousFl);

            filter.Combinations.Add(SP_LOADBYISGROUPSEGMENT,
                FilterOptions.IsGroupSegment | FilterOptions.AccountId);
		}

		#endregion

		#endregion

		#region iVaultDataCollection Members

		#region Virtual Methods

        /// <summary>
        /// Saves the data in the collection to the database. Not supported.
        /// </summary>
        public virtual void Save()
		{
			// Always throws; this collection is read-only in the database.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Searches for segment value by code to determine if it is already in the collection.
		/// </summary>
		/// <param name="segmentValueCode">Segment value code</param>
		/// <returns>Returns true if code exists in the collection.</returns>
		public virtual bool ExistsInCollection(String segmentValueCode)
		{
			string obj = "";

			try
			{
				obj = "Determining whether a segment value exists by code.";
				
				// Uses the string indexer, so the match is the same exact, case-sensitive code
				// comparison.
				if (this[segmentValueCode] == null)			return false;

				return true;				
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		/// <summary>
		/// Searches for a Segment Value by its ID to determine if it's already in the collection.
		/// </summary>
		/// <param name="segmentValueId">Segment Value ID</param>
		/// <returns>Returns true if ID exists in the collection.</returns>
		public virtual bool ExistsInCollection(Int32 segmentValueId)
		{
			string obj = "";

			try
			{
				obj = "Determining whether a Segment Value exists by ID.";
				
				if (FindById(segmentValueId) == null)				return false;

				return true;				
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		/// <summary>
		/// Finds a segment value by its Id and returns it.
		/// </summary>
		/// <param name="segmentValueId">Segment value Id</param>
		/// <returns>Segment Value to return.</returns>
		public virtual SegmentValue FindById(Int32 segmentValueId)
		{
			string obj = "";

			try
			{
				obj = "Getting segment value by Id";

				// Linear scan of the base list; the first item with a matching id wins, and null
				// means no match.
				foreach (SegmentValue sv in InnerList)
				{
					if (sv.SegmentValueId == segmentValueId)
						return sv;
				}

				// Segment value not found.
				return null;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		/// <summary>
		/// Finds a segment value by its code and returns it.
		/// </summary>
		/// <param name="code">Segment value code</param>
		/// <returns>SegmentValue criteria.</returns>
		public virtual SegmentValue FindByCode(string code)
		{
			string obj = "";

			try
			{
				obj = "Getting segment value by code";

				foreach (SegmentValue sv in InnerList)
				{
					if (sv.Code == code)
					{
						return sv;
					}
				}

				// Segment value not found.
				return null;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		/// <summary>
		/// Builds a new factory-made collection holding the same SegmentValue objects, in their
		/// current order. The new collection's filter is untouched and its Loaded stays false.
		/// </summary>
		public virtual SegmentValues FindByContactCenterVisibleFl(bool isContactCenterVisible)
		{
			string obj = "";
		    SegmentValues segmentValues = Factory.CurrentFactory.CreateSegmentValues();

			try
			{
				obj = "Filtering segment values by code by IsContactCenterVisibleFl flag";

				foreach (SegmentValue sv in InnerList)
				{
				    if (sv.IsContactCenterVisibleFl == isContactCenterVisible)
				    {
				        segmentValues.Add(sv);
				    }
				}

                return segmentValues;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		/// <summary>
		/// Gets the segment value code to be associated with content
		/// Delimiter is used when there is more then 1 segment value associated with content.
		/// </summary>
		/// <param name="delimiter">character to use for value delimiter</param>
		/// <returns>returns the segment value codes</returns>
		public virtual string GetSegmentValueCode(string delimiter)
		{
			// The delimiter is written before each id, not between ids. For example, ids 5 and 9
			// with "," give ",5,9", and an empty collection gives "". The values joined are
			// SegmentValueId, not Code.
			string obj = "";
			string buildSegmentValueCode = "";

			try
			{
				obj = "Building segment value code";

				foreach (SegmentValue segmentValue in this)
				{
					buildSegmentValueCode = buildSegmentValueCode + delimiter + segmentValue.SegmentValueId;
				}

				return buildSegmentValueCode;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		#endregion

		#endregion

		#region IComparer Members

		/// <summary>
		/// Compare method. Used by the internal ArrayList to sort this object.
		/// </summary>
		/// <param name="x">First object to be compared.</param>
		/// <param name="y">Second object to be compared.</param>
		/// <returns>Returns an int indicating the order.</returns>
		public override int Compare(object x, object y)
		{
			// Sort options are tried in list order and the first nonzero result decides. For
			// example, with SegmentNameAsc then NameAsc, two items with equal segment names are
			// ordered by Name. Descending cases swap the operands. A null property on x in a
			// chosen key throws, and the error is wrapped in VaultException.
			string obj = "";
			int returnValue = 0;

			try
			{
				obj = "Looping through sort options";

				foreach (SortOptions sortOption in sortOptions)
				{
					switch (sortOption)
					{
						case SortOptions.NameAsc:
							returnValue = ((SegmentValue)x).Name.CompareTo(((SegmentValue)y).Name);
							break;

						case SortOptions.NameDesc:
							returnValue = ((SegmentValue)y).Name.CompareTo(((SegmentValue)x).Name);
							break;

						case SortOptions.SegmentCodeAsc:
							returnValue = ((SegmentValue)x).SegmentCode.CompareTo(((SegmentValue)y).SegmentCode);
							break;

						case SortOptions.SegmentCodeDesc:
							returnValue = ((SegmentValue)y).SegmentCode.CompareTo(((SegmentValue)x).SegmentCode);
							break;

						case SortOptions.SegmentNameAsc:
							returnValue = ((SegmentValue)x).SegmentName.CompareTo(((SegmentValue)y).SegmentName);
							break;

						case SortOptions.SegmentNameDesc:
							returnValue = ((SegmentValue)y).SegmentName.CompareTo(((SegmentValue)x).SegmentName);
							break;
						case SortOptions.CodeAsc:
							returnValue = ((SegmentValue)x).Code.CompareTo(((SegmentValue)y).Code);
							break;

						case SortOptions.CodeDesc:
							returnValue = ((SegmentValue)y).Code.CompareTo(((SegmentValue)x).Code);
							break;
					}

					if (returnValue != 0)
					{
						break;
					}
				}

				return returnValue;
			}
			catch (Exception e)
			{
				throw new VaultException(e, "", obj);
			}
		}

		#endregion
	}
}
