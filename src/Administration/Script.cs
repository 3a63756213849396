using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Administration
{
	/// <summary>
	/// Script text stored for an object reference and section.
	/// </summary>
	public class Script : VaultObjectBase
	{
		/// <summary>
		/// Unique script id
		/// </summary>
		protected int scriptId = 0;
		/// <summary>
		/// Object reference for the script, which is like a key value
		/// </summary>
		protected string objectReference = "";
		/// <summary>
		/// Used to break up different scripts associated with the same object reference
		/// </summary>
		protected string section = "";
		/// <summary>
		/// actual script text
		/// </summary>
		protected string text = "";
		/// <summary>
		/// Flag used to indicate that the script is the default for a particular
		/// object reference
		/// </summary>
		protected bool defaultFlag = false;
		/// <summary>
		/// Flag indicating that the script has been load
		/// </summary>
		protected bool loaded = false;
		/// <summary>
		/// Name of stored procedure to fetch by objectRef value
		/// </summary>
		protected virtual string SP_GETBYOBJECTNAME
		{
			// This and the two properties below are virtual, so a subclass can point the same
			// loading logic at other procedures without changing the parameters it sends.
			get{return "GetScriptByObject";}
		}
		/// <summary>
		/// Name of stored procedure to fetch by objectRef and section values
		/// </summary>
		protected virtual string SP_GETBYOBJECTANDSECTIONNAME
		{
			get{return "GetScriptByObjectAndSection";}
		}
		/// <summary>
		/// Name of stored procedure to fetch by script id value
		/// </summary>
		protected virtual string SP_GETBYIDNAME
		{
			get{return "GetScriptByScriptID";}
		}
		/// <summary>
		/// Current account preferences will be based upon
		/// </summary>
		protected int accountId = 0;
		/// <summary>
		/// Account id value used as a filter against the sql access
		/// </summary>
		public virtual int AccountIdFilter
		{
			get{return this.accountId;}
			set{this.accountId = value;}
		}
		/// <summary>
		/// Unique script id key value
		/// </summary>
		public virtual int ScriptId
		{
			get{return this.scriptId;}
			set{this.scriptId = value;}
		}
		/// <summary>
		/// Object reference for the script, which is like a key value
		/// </summary>
		public virtual string ObjectReference
		{
			get{return this.objectReference;}
			set{this.objectReference = value;}
		}
		/// <summary>
		/// Flag used to indicate that this script is the default for a particular
		/// </summary>
		/// <remarks>
		/// object reference, and should only be set for the individual object
		/// reference for the sql script item
		/// </remarks>
		public virtual bool DefaultFlag
		{
			get{return this.defaultFlag;}
			set{this.defaultFlag = value;}
		}
		/// <summary>
		/// Used to break up different scripts associated with the same object reference
		/// </summary>
		public virtual string Section
		{
			get{return this.section;}
			set{this.section = value;}
		}
		/// <summary>
		/// Actual script text value
		/// </summary>
		public virtual string Text
		{
			get{return this.text;}
			set{this.text = value;}
		}
		/// <summary>
		/// Script id field name
		/// </summary>
		private const string SCRIPTIDFIELD = "ScriptID";
		/// <summary>
		/// Object field name
		/// </summary>
		private const string OBJECTFIELD = "Object";
		/// <summary>
		/// Section field name
		/// </summary>
		private const string SECTIONFIELD = "Section";
		/// <summary>
		/// Script field name
		/// </summary>
		private const string TEXTFIELD = "Script";
		/// <summary>
		/// Flag to indicate if this it the default script
		/// </summary>
		private const string DEFAULTFLFIELD = "DefaultFl";
		/// <summary>
		/// Constructor
		/// </summary>
		public Script() {}
		/// <summary>
		/// The messages that can be returned from the Load method
		/// </summary>
		public class Messages : VaultCollectionBase.Messages
		{
			/// <summary>
			/// Expected message code number
			/// </summary>
			public const int InvalidFilterCriteria = 2001;
		}
		#region SetValues method
		/// <summary>
		/// Sets the values of this object from the current reader
		/// </summary>
		/// <param name="reader">SQL reader containing valid records</param>
		/// <exception cref="VaultException">All exceptions bubble up for handling</exception>
		public virtual void SetValues(SqlDataReader reader)
		{
			string currentOperation = "";
			try
			{
				//Always clear the message code and params
				this.messageCode = "";
				this.messageParams.Clear();

				// currentOperation names the column being read, so a wrapped failure shows which
				// field broke the mapping. The order of the reads has no effect on the result.
				currentOperation = "Getting ScriptID from the reader";
				this.scriptId = SqlAccessor.GetIntValue(reader,SCRIPTIDFIELD);

				currentOperation = "Getting Object from the reader";
				this.objectReference = SqlAccessor.GetStringValue(reader,OBJECTFIELD);
		
				currentOperation = "Getting Section from the reader";
				this.section = SqlAccessor.GetStringValue(reader,SECTIONFIELD);
		
				currentOperation = "Getting DefaultFl from the reader";
				this.defaultFlag = SqlAccessor.GetBoolValue(reader,DEFAULTFLFIELD);
		
				currentOperation = "Getting Text from the reader";
				this.text = SqlAccessor.GetStringValue(reader,TEXTFIELD);

				// Setting this flag is what Load() relies on to know that at least one row was
				// mapped.
				this.loaded = true;
			}
			catch(VaultException ex)
			{
				// The original exception is rethrown after Handle. Using "throw ex" resets its
				// stack trace to this point.
				ex.Handle(ex,"");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"",currentOperation);
			}
		}
		/// <summary>
		/// Sets the values of this object from the current data row
		/// </summary>
		/// <remarks>Called once at initialization and then called
		/// once for each with iteration of row enumerator</remarks>
		/// <param name="row">data row containing valid data</param>
		/// <exception cref="VaultException">All exceptions bubble up for handling</exception>
		public virtual void SetValues(DataRowView row)
		{
			string currentOperation = "";
			try
			{
				//Always clear the message code and params
				this.messageCode = "";
				this.messageParams.Clear();

				currentOperation = "Getting ScriptID from the row";
				this.scriptId = SqlAccessor.GetIntValue(row,SCRIPTIDFIELD);

				currentOperation = "Getting Object from the row";
				this.objectReference = SqlAccessor.GetStringValue(row,OBJECTFIELD);
		
				currentOperation = "Getting Section from the row";
				this.section = SqlAccessor.GetStringValue(row,SECTIONFIELD);
		
				currentOperation = "Getting DefaultFl from the row";
				this.defaultFlag = SqlAccessor.GetBoolValue(row,DEFAULTFLFIELD);
		
				currentOperation = "Getting Text from the row";
				this.text = SqlAccessor.GetStringValue(row,TEXTFIELD);

				// The same contract as the reader overload: the flag is set only after every
				// column has been copied.
				this.loaded = true;
			}
			catch(VaultException ex)
			{
				ex.Handle(ex,"");
				throw ex;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"",currentOperation);
			}
		}
		#endregion

		#region Load method
		/// <summary>
		/// Loads by the script id
		/// </summary>
		/// <param name="scriptId">Script Id for this script</param>
		/// <exception cref="VaultException">All exceptions bubble up for handling</exception>
		public virtual void Load(int scriptId)
		{
			string currentOperation = "";
			try
			{
				//Always clear the message code and params
				this.messageCode = "";
				this.messageParams.Clear();

				currentOperation = "Loading for script id: "+scriptId.ToString();
				// Only scriptId is assigned. Because a non-zero id takes precedence in Load(),
				// objectReference and section left over from earlier have no effect on this call.
				this.scriptId = scriptId;
				Load();
			}
			catch(VaultException ex)
			{
				// Like Load() and SetValues, this handler rethrows a VaultException raised by
				// Load() after it has been handled.
				ex.Handle(ex,"");
				throw;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"",currentOperation);
			}
		}
		/// <summary>
		/// Loads by the object reference and section
		/// </summary>
		/// <param name="objectReference">Unique script object reference for this script</param>
		/// <param name="section">Section of for this script</param>
		/// <exception cref="VaultException">All exceptions bubble up for handling</exception>
		public virtual void Load(string objectReference, string section)
		{
			string currentOperation = "";
			try
			{
				//Always clear the message code and params
				this.messageCode = "";
				this.messageParams.Clear();

				currentOperation = "Loading for script object: "+objectReference.ToString()
					+ " Section: "+section.ToString();
				// scriptId is reset so that Load() searches by these values and not by an id
				// left over from an earlier load.
				this.scriptId = 0;
				this.objectReference = objectReference;
				this.section = section;
				Load();
			}
			catch(VaultException ex)
			{
				// Same rethrow as the id overload. A null objectReference or section throws a
				// NullReferenceException at the ToString calls before any field is assigned, and
				// that is rethrown wrapped.
				ex.Handle(ex,"");
				throw;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"",currentOperation);
			}
		}
		/// <summary>
		/// Loads by the object reference
		/// </summary>
		/// <param name="objectReference">Unique script object reference for this script</param>
		/// <exception cref="VaultException">All exceptions bubble up for handling</exception>
		public virtual void Load(string objectReference)
		{
			string currentOperation = "";
			try
			{
				//Always clear the message code and params
				this.messageCode = "";
				this.messageParams.Clear();

				currentOperation = "Loading for script object: "+objectReference.ToString();
				this.scriptId = 0;
				this.objectReference = objectReference;
				this.section = "";
				Load();
			}
			catch(VaultException ex)
			{
				// Same rethrow as the other overloads. The section is cleared too, so a section
				// left over from an earlier load does not route Load() to the object-and-section
				// procedure.
				ex.Handle(ex,"");
				throw;
			}
			catch(Exception ex)
			{
				throw new VaultException(ex,"",currentOperation);
			}
		}
		/// <summary>
		/// Loads the values
		/// </summary>
		/// <remarks>filter criteria should be used before this Load operation is called</remarks>
		/// <exception cref="VaultException">All exceptions bubble up for handling</exception>
		public virtual void Load()
		{
			string currentOperation = "";
			SqlDataReader dr = null;
			SqlAccessor sql = null;
			ArrayList parms = null;
			int outputParamValue = 0;
			try
			{
				//Always clear the message code and params
				this.messageCode = "";
				this.messageParams.Clear();

				currentOperation = "Creating instances of objects";
				sql = new SqlAccessor();
				parms = new ArrayList();
				this.messageNumber = 0;

				currentOperation = "Retrieving data";
				// Lookup precedence: a non-zero scriptId wins over objectReference and section,
				// even when those are also set. To search by object after an id load, reset
				// ScriptId to 0 first.
				if(this.scriptId == 0)
				{
					// Neither key is given, so no procedure runs and dr stays null. The coded
					// message replaces the exception and is the only result, and the outcome is
					// loaded == false.
					if(this.objectReference == "")
					{
						// Code 2001 comes from Messages.InvalidFilterCriteria. The messageCode
						// string is the stable key callers can match on.
						this.messageNumber = Messages.InvalidFilterCriteria;
						this.messageText = "No valid filter criteria was found for script search.";
						this.messageCode = "Business.Administration.Script.Load.FilterCriteriaNotValid";
						this.loaded = false;
					}
					else //they'll either call pull section or no section version
					{
						// An empty section picks the object-only procedure. A null section would
						// throw here and get wrapped as a VaultException with "Retrieving data" as
						// the operation.
						if (this.section.Length == 0)
						{
							//make parameters and call SQL without a section
							parms.Add(new SqlAccessor.Parameter("@Object",
								SqlAccessor.DataTypes.NVarChar,
								SqlAccessor.ParamDirections.Input,
								this.objectReference,
								100));
							// A zero AccountIdFilter is still sent as-is. What 0 means as a filter
							// is up to the procedure.
							parms.Add(new SqlAccessor.Parameter("@AccountID",
								SqlAccessor.DataTypes.Int,
								SqlAccessor.ParamDirections.Input,
								this.AccountIdFilter));
							// RecordCount is declared as an output to match the procedure's
							// signature. Its returned value is never read back from parms, so the
							// row count comes only from dr.Read().
							parms.Add(new SqlAccessor.Parameter("@RecordCount",
								SqlAccessor.DataTypes.Int,
								SqlAccessor.ParamDirections.Output,
								outputParamValue));
							//Get back the results from the stored procedure in a sqldatareader
							dr = sql.RunSPReturnDataReader(SP_GETBYOBJECTNAME, ref parms);
							this.loaded = true;
						}
						else
						{
							//make parameters and call SQL with the section as well
							parms.Add(new SqlAccessor.Parameter("@Object",
								SqlAccessor.DataTypes.NVarChar,
								SqlAccessor.ParamDirections.Input,
								this.objectReference,
								100));
							parms.Add(new SqlAccessor.Parameter("@AccountID",
								SqlAccessor.DataTypes.Int,
								SqlAccessor.ParamDirections.Input,
								this.AccountIdFilter));
                            parms.Add(new SqlAccessor.Parameter("@Section",
								SqlAccessor.DataTypes.NVarChar,
								SqlAccessor.ParamDirections.Input,
								this.section,
								100));
							parms.Add(new SqlAccessor.Parameter("@RecordCount",
								SqlAccessor.DataTypes.Int,
								SqlAccessor.ParamDirections.Output,
								outputParamValue));
							//Get back the results from the stored procedure in a sqldatareader
							dr = sql.RunSPReturnDataReader(SP_GETBYOBJECTANDSECTIONNAME, ref parms);
							this.loaded = true;
						}
					}
				}
				//They have scriptid so call sql and handle count there
				else
				{
					//make parameters and call SQL by the script id
					parms.Add(new SqlAccessor.Parameter("@ScriptID",
						SqlAccessor.DataTypes.Int,
						SqlAccessor.ParamDirections.Input,
						this.scriptId));
					//Get back the results from the stored procedure in a sqldatareader
					dr = sql.RunSPReturnDataReader(SP_GETBYIDNAME, ref parms);
					this.loaded = true;
				}

				currentOperation = "Setting the values";
				if(this.loaded)
				{
					// From here on, loaded means "a row was found". It is true just before this
					// line only because a procedure ran and dr is not null, so reading inside this
					// block cannot hit a null reader.
					this.loaded = false;  //reset, and set to true if anything found
					// Each row read overwrites every field through SetValues, so when the
					// procedure returns several rows the object ends up holding the last one.
					// SetValues sets loaded back to true, so loaded is true only if at least one
					// row was read.
					while(dr.Read())
					{
						SetValues(dr);
					}
				}
				// Only a successful read clears the message fields. When no row comes back,
				// messageNumber stays at 0, set above, with no message text, and loaded stays
				// false. Callers must check loaded to tell "not found" apart from "found".
				if(this.loaded){this.messageNumber = 0; this.messageText = "";}
			}
			//Handle the vault exceptions
			catch(VaultException ex)
			{
				ex.Handle(ex,"");
				throw ex;
			}
			//handle the rest
			catch(Exception ex)
			{
				throw new VaultException(ex,"",currentOperation);
			}
			finally
			{
				//dereference
				parms = null;
				sql = null;
				// The reader is closed in finally, so it is released on success, on a not-found
				// result and on an exception. It is null when no procedure ran.
				if(dr != null)
				{
					dr.Close();
					dr = null;
				}
			}
		}
		#endregion
	}
}
