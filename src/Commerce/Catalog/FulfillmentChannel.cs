/*
 * Maps one fulfillment channel row between the database and an in-memory object, loading it by id
 * or by code through stored procedures and writing it back as an insert or an update. Save picks
 * SaveNew or SaveExisting from Loaded, which is true when the id is above zero. Each save path
 * first runs the IsValid checks, which null-fill and trim the string fields in place, then builds
 * an ordered parameter list and runs the named procedure. Results are reported through the
 * inherited messageNumber, messageText, messageCode and messageParams state rather than by return
 * value: each public entry point clears that state first, validation failures set 100, and
 * not-found or nothing-saved results set 1000. Unexpected errors are rethrown as
 * Toolkit.VaultException carrying the step string of the work in progress.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;

using DataAccess = Obvifen.PRIVAVEX.DataAccess;
using Toolkit = Obvifen.PRIVAVEX.Vault.Toolkit;
using Core = Obvifen.PRIVAVEX.Vault.Core;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog
{
	//**
	// ** FulfillmentChannels are used to define the fashion in which an item must be ordered. Examples of fulfillment channels are:
	// **  	Vendor = Order goes straight to vendor.
	// ** 	Third party = Order goes to an outside company where it is fulfilled.
	// ** 	Rewards = Order is placed in the rewards software with a cost of points adjusted based on the cost of the item.
	// **
	// ** If an item has 2 fulfillment channels, when a participant orders the item, they will be required to select the channel with which they wish to fulfill the order.
	public class FulfillmentChannel : Toolkit.VaultObjectBase, Toolkit.iVaultDataObject
	{
        #region Private Constants

        //Field Names
        private const string FULFILLMENTCHANNELIDFIELD = "FulfillmentChannelId";
        /// <summary>
        /// Column names read by both SetValues overloads, so renaming a column in the result of the
        /// get procedures means changing it here, where both overloads pick it up.
        /// </summary>
        private const string FULFILLMENTCHANNELCODEFIELD = "FulfillmentChannelCd";
        private const string DESCRIPTIONFIELD = "Descr";
        private const string ACKNOWLEDGEMENTFLAGFIELD = "AcknowledgementFl";
        private const string WAITINGPERIODFIELD = "WaitingPeriod";
        private const string VIRTUALINVENTORYFLAGFIELD = "VirtualInventoryFl";
        private const string RETURNSSERIALNOFLAGFIELD = "ReturnsSerialNoFl";
        private const string USESEEDFORSERIALNOFLAGFIELD = "UseSeedForSerialNoFl";
        private const string USEBANKOFSERIALNOSFLAGFIELD = "UseBankOfSerialNosFl";
        private const string CHARITYFLAGFIELD = "CharityFl";
        private const string CCGSPECIALPROCESSINGFLAGFIELD = "CCGSpecialProcessingFl";

        //Parameter Names
        private const string FULFILLMENTCHANNELIDPARAM = "@FulfillmentChannelId";
        /// <summary>
        /// Parameter names passed to the stored procedures; FULFILLMENTCHANNELIDPARAM has three
        /// roles: the key for Load by id, the first parameter of an update, and the name handed to
        /// RunSPReturnNumber when inserting.
        /// </summary>
        private const string FULFILLMENTCHANNELCODEPARAM = "@FulfillmentChannelCd";
        private const string DESCRIPTIONPARAM = "@Descr";
        private const string ACKNOWLEDGEMENTFLAGPARAM = "@AcknowledgementFl";
        private const string WAITINGPERIODPARAM = "@WaitingPeriod";
        private const string VIRTUALINVENTORYFLAGPARAM = "@VirtualInventoryFl";
        private const string RETURNSSERIALNOFLAGPARAM = "@ReturnsSerialNoFl";
        private const string USESEEDFORSERIALNOFLAGPARAM = "@UseSeedForSerialNoFl";
        private const string USEBANKOFSERIALNOSFLAGPARAM = "@UseBankOfSerialNosFl";
        private const string CHARITYFLAGPARAM = "@CharityFl";
        private const string CCGSPECIALPROCESSINGFLAGPARAM = "@CCGSpecialProcessingFl";

        
        #endregion

        #region Private Variables

        /// <summary>
        /// Zero means no database record yet: Loaded and IsValidFulfillmentChannelId both test this
        /// value, and SaveNew overwrites it with the number the insert procedure returns.
        /// </summary>
        protected int fulfillmentChannelId = 0;     //Primary Key.
        protected string fulfillmentChannelCd = ""; //Combined with vendor number to build the SKU on the Vendor file.
        protected string description = "";          //Holds a description of the fulfillment channel.
        protected bool acknowledgementFl = false;   //Flags the ability to ask the vendor about the status of the shipment.
        protected string waitingPeriod = "";        //Time element (2 days, 3 weeks, etc) to describe how long until a backorder is reduced.
        protected bool virtualInventoryFl = false;  //Indicates if the vendor reports how many they have (false), or ships in blind and accounts for them at the end of the day (true).
        protected bool returnsSerialNoFl = false;   //Indicates that the vendor system ships with the serial number embedded in the box, and will fail to process if it is not there (and will send the item back if it is sent when not ordered).
        protected bool useSeedForSerialNoFl = false; //Indicates that the system should use a single value as the Serial number for ALL items shipped with this fulfillment channel.
        protected bool useBankOfSerialNosFl = false; //Indicates that the system should take assigned serial numbers from assigned ranges (not implemented as of 3/20/2009).
        protected bool charityFl = false;           //This fulfillment channel is for orders placed to donate to charity.
        protected bool cCGSpecialProcessingFl = false; //This fulfillment channel uses special processing for orders. Could be promotional items, could be gift cards or any other item used to fulfil rewards with.

        #endregion

        #region Constructors

		/// <summary>
		/// Leaves every field at its default, so the id is 0 and the code is empty; a caller sets
		/// FulfillmentChannelId or Code before Load, or fills the properties before Save.
		/// </summary>
		public FulfillmentChannel()
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// The stored procedure names are virtual properties, so a derived class can point the same
        /// load and save logic at other procedures without touching the method bodies.
        /// </summary>
        protected virtual string SP_SAVEEXISTINGNAME { get { return "SaveExistingFulfillmentChannel"; } }
        protected virtual string SP_SAVENEWNAME { get { return "SaveNewFulfillmentChannel"; } }
        protected virtual string SP_GETBYIDNAME { get { return "GetFulfillmentChannel"; } }
        protected virtual string SP_GETBYCODENAME { get { return "GetFulfillmentChannelByCode"; } }

        #endregion

        #region Public Properties

        /// <summary>
        /// Setters store values as given, null included; trimming, null-to-empty conversion and
        /// length checks happen only when a save or a load runs the IsValid methods.
        /// </summary>
        public int FulfillmentChannelId { get { return this.fulfillmentChannelId; } set { this.fulfillmentChannelId = value; } }
        public string Code { get { return this.fulfillmentChannelCd; } set { this.fulfillmentChannelCd = value; } }
        public string Description { get { return this.description; } set { this.description = value; } }
        public bool AcknowledgementFlag { get { return this.acknowledgementFl; } set { this.acknowledgementFl = value; } }
        public string WaitingPeriod { get { return this.waitingPeriod; } set { this.waitingPeriod = value; } }
        public bool VirtualInventoryFlag { get { return this.virtualInventoryFl; } set { this.virtualInventoryFl = value; } }
        public bool ReturnsSerialNoFlag { get { return this.returnsSerialNoFl; } set { this.returnsSerialNoFl = value; } }
        public bool UseSeedForSerialNoFlag { get { return this.useSeedForSerialNoFl; } set { this.useSeedForSerialNoFl = value; } }
        public bool UseBankOfSerialNosFlag { get { return this.useBankOfSerialNosFl; } set { this.useBankOfSerialNosFl = value; } }
        public bool CharityFlag { get { return this.charityFl; } set { this.charityFl = value; } }
        public bool CCGSpecialProcessingFlag { get { return this.cCGSpecialProcessingFl; } set { this.cCGSpecialProcessingFl = value; } }

        //Indicates whether this object holds a record from the database.
        public virtual bool Loaded
        {
            get
            {
                // Only a positive id counts; 0 and negative ids both report false, which sends
                // Save down the insert path.
                if (this.fulfillmentChannelId > 0) return true;
                return false;
            }
        }
        
        #endregion

        #region Save

        //This method saves this object to the database by calling Save.
        public virtual void Save()
		{
            #region Variable Declarations

            // conn and trans start null and are passed by reference down to the save calls; the
            // finally block acts only on whatever the call chain has assigned to them.
            DataAccess.SqlAccessor dataAccessor = null;
            SqlConnection conn = null;
            SqlTransaction trans = null;
            // Passed to FinalizeTransaction; set to false after any exception, or when the inner
            // save leaves a nonzero messageNumber from a failed validation or from an insert or
            // update that reported nothing saved.
            bool commitRollback = true;
            // Holds a description of the work in progress, so a wrapped exception says where it
            // failed.
            string step = "";

            #endregion

            try
            {
                // Reset properties to default values
                this.messageText = "";
                // Cleared here so that any nonzero messageNumber seen after the inner Save comes
                // from this run.
                this.messageCode = "";
                this.messageParams.Clear();
                this.messageNumber = 0;

                //Init object.
                step = "creating objects";
                // Created before the save so the finally block has an accessor to finalize the
                // transaction and connection with.
                dataAccessor = new DataAccess.SqlAccessor(this.connectionStringKey);

                //Save the FulfillmentChannel.
                step = "saving fulfillment channel";
                Save(ref conn, ref trans);

                //There were issues, so the commit should be rolled back.
                if (messageNumber != 0) commitRollback = false;
            }
            catch (Toolkit.VaultException exVault)
            {
                // A VaultException already carries its context, so it is handled and rethrown as
                // it is instead of being wrapped again.
                commitRollback = false;
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                commitRollback = false;
                // Other exceptions are wrapped with the current step text, so the message tells
                // whether the failure came while creating objects or while saving.
                throw new Toolkit.VaultException(ex, "", step, true, true);
            }
            finally
            {
                //Complete the transaction.
                if(trans != null) dataAccessor.FinalizeTransaction(ref trans, commitRollback);
                //If the connection was our own, close it.
                if (conn != null) dataAccessor.FinalizeConnection(ref conn);

                dataAccessor = null;
            }
        }
        //This method saves this object to the database within a supplied transaction and connection.
		public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
		{
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                // Reset properties to default values
                this.messageText = "";
                // Message state is reset here as well, because this public overload can be called
                // on its own with a connection and transaction that the caller shares across
                // several objects.
                this.messageCode = "";
                this.messageParams.Clear();
                this.messageNumber = 0;
                
                step = "Saving FulfillmentChannel to database.";

                //Create a new one, or update an existing one.
                if (this.Loaded)
                {
                    // Loaded is true for an id above zero, so a record that was loaded from or
                    // inserted into the database is updated rather than inserted again.
                    step = "Saving an existing FulfillmentChannel in a transaction.";
                    SaveExisting(ref conn, ref trans);
                }
                else
                {
                    step = "Saving a new FulfillmentChannel in a transaction.";
                    // For an object with id 0 this inserts and, on success, stores the new id, so
                    // a second Save call on the same object becomes an update.
                    SaveNew(ref conn, ref trans);
                }
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
		}

        #endregion
        
        #region Load

        //This method loads this object by querying the database, to find a record that has the same id as this object.        
        public virtual void Load()
        {
            #region Variable Declarations

            SqlDataReader reader = null;
            // The first reset leaves messageNumber alone; the reset inside the try block then
            // clears all four parts of the message state.
            this.messageText = "";
            this.messageCode = "";
            this.messageParams.Clear();
            string step = "";

            #endregion

            try
            {
                // Reset properties to default values
                this.messageNumber = 0; 
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();

                //Create the data objects.
                step = "Creating objects.";
                // Both branches below reuse this accessor and parameter list; only one parameter
                // is ever added, since the branches exclude each other.
                DataAccess.SqlAccessor dataAccessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);
                ArrayList parameters = new ArrayList();

                //Load the FulfillmentChannel record.
                step = "Loading FulfillmentChannel record.";
                //Load by ID.
                if (IsValidFulfillmentChannelId())
                {
                    // A nonzero id wins over the code: when both are set, the code is ignored and
                    // the row is fetched by id, sent as LongInt with size 4.
                    step = "Adding parameters for Load by FulfillmentChannelId.";
                    parameters.Add(new DataAccess.SqlAccessor.Parameter(FULFILLMENTCHANNELIDPARAM, DataAccess.SqlAccessor.DataTypes.LongInt, DataAccess.SqlAccessor.ParamDirections.Input, this.fulfillmentChannelId, 4));
                    step = string.Format("running stored procedure {0}", SP_GETBYIDNAME);
                    reader = dataAccessor.RunSPReturnDataReader(SP_GETBYIDNAME,ref parameters);
                }
                //Load by Code.
                else if (IsValidFulfillmentChannelCd())
                {
                    // Reached only when the id is 0, so the failed id check has already set
                    // messageNumber 100. IsValidFulfillmentChannelCd trims the stored field, so a
                    // code of ' VEND ' is looked up as 'VEND' and the object keeps the trimmed
                    // value.
                    step = "Adding FulfillmentChannelCd parameter";
                    parameters.Add(new DataAccess.SqlAccessor.Parameter(FULFILLMENTCHANNELCODEPARAM, DataAccess.SqlAccessor.DataTypes.DbVarChar, DataAccess.SqlAccessor.ParamDirections.Input, fulfillmentChannelCd, 32));
                    step = string.Format("running stored procedure {0}", SP_GETBYCODENAME);
                    reader = dataAccessor.RunSPReturnDataReader(SP_GETBYCODENAME,ref parameters);
                }
                else
                {
                    // Neither key is usable. Example: id 0 and code '  ': the id check sets
                    // messageNumber 100, then the code check trims the code to empty and
                    // overwrites the text with 'Code must have a value.', so the caller sees that
                    // message and no query runs.
                    return;
                }

                step = "Setting object values from reader.";
                // Only the first row is read. SetValues clears the message state, which erases the
                // 100 left by the id check when loading by code.
                if (reader.Read())
                {
                    //Set the values.
                    SetValues(reader);
                }
                else
                {
                    // An empty result reports 1000 instead of throwing, and the fields are not
                    // cleared. After a failed lookup by a positive id, Loaded still reports true,
                    // so messageNumber is the value to check.
                    messageNumber = 1000;
                    messageText = "FulfillmentChannel record not found.";
                    messageCode = "Business.Commerce.Catalog.FulfillmentChannel.Load.FulfillmentChannelNotFound";
                    return;
                }
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step, true, true);
            }
            finally
            {
                // Close the reader
                if (reader != null)
                {
                    // The reader is closed in the finally block whether SetValues succeeded or
                    // threw; on the early return the reader is still null, so nothing is closed.
                    reader.Close();
                    reader = null;
                }
            }
        }

        #endregion

        #region SetValues
        
        //This method sets the values of this object equal to the values returned from the Database.
        public virtual void SetValues(SqlDataReader reader)
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                // Reset properties to default values
                this.messageText = "";
                // Message state is reset before reading, so a successful load ends with
                // messageNumber 0.
                this.messageCode = "";
                this.messageParams.Clear();
                this.messageNumber = 0;

                // step is updated before each column is read, so a wrapped exception names the
                // field whose read failed.
                step = "Getting FulfillmentChannelId from the reader.";
                // The id is assigned first, so if a later column fails to read, the object already
                // holds the new id and Loaded reports true with the remaining fields only partly
                // filled.
                fulfillmentChannelId = DataAccess.SqlAccessor.GetIntValue(reader, FULFILLMENTCHANNELIDFIELD);
                step = "Getting FulfillmentChannelCode from the reader.";
                fulfillmentChannelCd = DataAccess.SqlAccessor.GetStringValue(reader, FULFILLMENTCHANNELCODEFIELD);
                step = "Getting Description from the reader.";
                description = DataAccess.SqlAccessor.GetStringValue(reader, DESCRIPTIONFIELD);
                step = "Getting AcknowledgementFlag from the reader.";
                acknowledgementFl = DataAccess.SqlAccessor.GetBoolValue(reader, ACKNOWLEDGEMENTFLAGFIELD);
                step = "Getting WaitingPeriod from the reader.";
                waitingPeriod = DataAccess.SqlAccessor.GetStringValue(reader, WAITINGPERIODFIELD);
                step = "Getting VirtualInventoryFlag from the reader.";
                virtualInventoryFl = DataAccess.SqlAccessor.GetBoolValue(reader, VIRTUALINVENTORYFLAGFIELD);
                step = "Getting ReturnsSerialNoFlag from the reader.";
                returnsSerialNoFl = DataAccess.SqlAccessor.GetBoolValue(reader, RETURNSSERIALNOFLAGFIELD);
                step = "Getting UseSeedForSerialNoFlag from the reader.";
                useSeedForSerialNoFl = DataAccess.SqlAccessor.GetBoolValue(reader, USESEEDFORSERIALNOFLAGFIELD);
                step = "Getting UseBankOfSerialNosFlag from the reader.";
                useBankOfSerialNosFl = DataAccess.SqlAccessor.GetBoolValue(reader, USEBANKOFSERIALNOSFLAGFIELD);
                step = "Getting CharityFlag from the reader.";
                charityFl = DataAccess.SqlAccessor.GetBoolValue(reader, CHARITYFLAGFIELD);
                step = "Getting CSGSpecialProcessingFlag from the reader.";
                // This overload and the DataRowView one below assign the same eleven fields from
                // the same column names; a column added to one must be added to the other.
                cCGSpecialProcessingFl = DataAccess.SqlAccessor.GetBoolValue(reader, CCGSPECIALPROCESSINGFLAGFIELD);
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        //This method sets the values of this object equal to the values returned from the Database.
        public virtual void SetValues(DataRowView row)
        {
            #region Variable Declarations
            
            // Same mapping as the reader overload, for a DataRowView instead of a live reader; the
            // step texts say 'row' instead of 'reader', so errors show which source was being
            // read.
            string step = "";

            #endregion

            try
            {
                // Reset properties to default values
                this.messageText = "";
                this.messageCode = "";
                this.messageParams.Clear();
                this.messageNumber = 0;
                
                step = "Getting FulfillmentChannelId from the row.";
                // Neither overload checks Loaded or the current id before assigning; every field
                // is overwritten, including the id, so the object takes on the identity of the
                // row.
                fulfillmentChannelId = DataAccess.SqlAccessor.GetIntValue(row, FULFILLMENTCHANNELIDFIELD);
                step = "Getting FulfillmentChannelCode from the row.";
                fulfillmentChannelCd = DataAccess.SqlAccessor.GetStringValue(row, FULFILLMENTCHANNELCODEFIELD);
                step = "Getting Description from the row.";
                description = DataAccess.SqlAccessor.GetStringValue(row, DESCRIPTIONFIELD);
                step = "Getting AcknowledgementFlag from the row.";
                acknowledgementFl = DataAccess.SqlAccessor.GetBoolValue(row, ACKNOWLEDGEMENTFLAGFIELD);
                step = "Getting WaitingPeriod from the row.";
                waitingPeriod = DataAccess.SqlAccessor.GetStringValue(row, WAITINGPERIODFIELD);
                step = "Getting VirtualInventoryFlag from the row.";
                virtualInventoryFl = DataAccess.SqlAccessor.GetBoolValue(row, VIRTUALINVENTORYFLAGFIELD);
                step = "Getting ReturnsSerialNoFlag from the row.";
                returnsSerialNoFl = DataAccess.SqlAccessor.GetBoolValue(row, RETURNSSERIALNOFLAGFIELD);
                step = "Getting UseSeedForSerialNoFlag from the row.";
                useSeedForSerialNoFl = DataAccess.SqlAccessor.GetBoolValue(row, USESEEDFORSERIALNOFLAGFIELD);
                step = "Getting UseBankOfSerialNosFlag from the row.";
                useBankOfSerialNosFl = DataAccess.SqlAccessor.GetBoolValue(row, USEBANKOFSERIALNOSFLAGFIELD);
                step = "Getting CharityFlag from the row.";
                charityFl = DataAccess.SqlAccessor.GetBoolValue(row, CHARITYFLAGFIELD);
                step = "Getting CSGSpecialProcessingFlag from the row.";
                cCGSpecialProcessingFl = DataAccess.SqlAccessor.GetBoolValue(row, CCGSPECIALPROCESSINGFLAGFIELD);
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }

        #endregion

        #region SaveNew

        //This method saves this product as a new one in the database.
        protected virtual void SaveNew()
        {
            #region Variable Declarations

            string step = "";
            DataAccess.SqlAccessor dataAccessor = null;
            ArrayList parameters = null;

            #endregion

            try
            {
                //Validate the values in this object.
                if (!IsValidForSaveNew()) return;

                // Reached only when IsValidForSave passed; on failure the method has returned with
                // the validation's messageNumber 100 and text set and without contacting the
                // database. After a pass the strings are non-null and trimmed, which
                // BuildParametersSave needs.
                step = "Creating instances of objects";
                dataAccessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();
                // The insert gets no id parameter; the list holds only the ten value fields built
                // by BuildParametersSave.
                this.BuildParametersSaveNew(ref parameters);

                step = "Creating FulfillmentChannel Record";
                // The number RunSPReturnNumber gives back for FULFILLMENTCHANNELIDPARAM is stored
                // as the id; this is what makes Loaded true after a successful insert.
                fulfillmentChannelId = dataAccessor.RunSPReturnNumber(SP_SAVENEWNAME, FULFILLMENTCHANNELIDPARAM, ref parameters);

                // A zero result is reported with messageNumber 1000 and the id stays 0, so a later
                // Save attempts the insert again.
                if (fulfillmentChannelId == 0)
                {
                    messageNumber = 1000;
                    this.messageText = "The FulfillmentChannel record was not inserted.";
                    messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveNew.FulfillmentChannelNotInserted";
                }
                else
                {
                    this.messageNumber = 0;
                    this.messageText = "FulfillmentChannel " + fulfillmentChannelId + " was inserted successfully.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveNew.FulfillmentChannelInsertSuccessful";
                    this.messageParams.Add("#m#FulfillmentChannelId#m#", fulfillmentChannelId);
                }
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
            finally
            {
                parameters = null;
                dataAccessor = null;
            }
        }
        //This method saves this product as a new one in the database.
        protected virtual void SaveNew(ref SqlConnection conn, ref SqlTransaction trans)
        {
            #region Variable Declarations

            // Same flow as the overload above, but the insert runs on the connection and
            // transaction passed by reference, so it commits or rolls back together with whatever
            // else the caller does in that transaction.
            string step = "";
            DataAccess.SqlAccessor dataAccessor = null;
            ArrayList parameters = null;

            #endregion

            try
            {
                //Validate the values in this object.
                if (!IsValidForSaveNew()) return;

                step = "Creating instances of objects";
                dataAccessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();
                this.BuildParametersSaveNew(ref parameters);

                step = "Creating FulfillmentChannel Record within a transaction";
                // conn and trans are passed on by reference; when the parameterless Save started
                // with both null, whatever this call assigns to them is what Save later finalizes.
                fulfillmentChannelId = dataAccessor.RunSPReturnNumber(SP_SAVENEWNAME, FULFILLMENTCHANNELIDPARAM, ref parameters, ref conn, ref trans);

                if (fulfillmentChannelId == 0)
                {
                    messageNumber = 1000;
                    this.messageText = "The FulfillmentChannel record was not inserted.";
                    messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveNew.FulfillmentChannelNotInserted";
                }
                else
                {
                    this.messageNumber = 0;
                    this.messageText = "FulfillmentChannel " + fulfillmentChannelId + " was inserted successfully.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveNew.FulfillmentChannelInsertSuccessful";
                    // messageParams was cleared by Save before this runs, so after a save through
                    // Save it holds only this id.
                    this.messageParams.Add("#m#FulfillmentChannelId#m#", fulfillmentChannelId);
                }
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
            finally
            {
                parameters = null;
                dataAccessor = null;
            }
        }

        #endregion

        #region SaveExisting

        //This method saves this product by updating an exsiting one in the database.
        protected virtual void SaveExisting()
        {
            #region Variable Declarations

            string step = "";
            DataAccess.SqlAccessor dataAccessor = null;
            ArrayList parameters = null;
            // Holds the number the update procedure hands back; zero is reported as not updated.
            int returnValue = 0;

            #endregion

            try
            {
                //Validate the values in this object if the record already exists
                if (!IsValidForSaveExisting()) return;

                // IsValidForSaveExisting has passed, so the id is nonzero and the strings are
                // trimmed.
                step = "Creating instances of objects";
                dataAccessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();
                // BuildParametersSaveExisting adds the id first and then the ten shared fields.
                this.BuildParametersSaveExisting(ref parameters);

                step = "Updating FulfillmentChannel Record";
                // Without a transaction the count comes from RunSPReturnNumber reading the
                // '@RowCount' parameter; the transactional overload below uses RunSP's return
                // value instead, so the two paths take their count from different places.
                returnValue = dataAccessor.RunSPReturnNumber(SP_SAVEEXISTINGNAME, "@RowCount", ref parameters);

                // When no row matches the id, for example because the record was removed after
                // loading, the result is 0 and messageNumber 1000 is set; the object keeps its
                // fields and its id.
                if (returnValue == 0)
                {
                    messageNumber = 1000;
                    this.messageText = "This FulfillmentChannel record was not updated.";
                    messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveExisting.FulfillmentChannelNotUpdated";
                }
                else
                {
                    this.messageNumber = 0;
                    this.messageText = "FulfillmentChannel " + fulfillmentChannelId + " was updated successfully.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveExisting.FulfillmentChannelUpdateSuccessful";
                    this.messageParams.Add("#m#FulfillmentChannelId#m#", fulfillmentChannelId);
                }
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
            finally
            {
                parameters = null;
                dataAccessor = null;
            }
        }
        //This method saves this product by updating an exsiting one in the database.
        protected virtual void SaveExisting(ref SqlConnection conn, ref SqlTransaction trans)
        {
            #region Variable Declarations

            string step = "";
            DataAccess.SqlAccessor dataAccessor = null;
            ArrayList parameters = null;
            int returnValue = 0;

            #endregion

            try
            {
                //Validate the values in this object if the record already exists
                if (!IsValidForSaveExisting()) return;

                step = "Creating instances of objects";
                dataAccessor = new DataAccess.SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();
                this.BuildParametersSaveExisting(ref parameters);

                step = "Updating FulfillmentChannel Record";
                // RunSP's return value is taken as the count of updated rows; 0 leads to
                // messageNumber 1000, which makes the parameterless Save pass false to
                // FinalizeTransaction.
                returnValue = dataAccessor.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                if (returnValue == 0)
                {
                    messageNumber = 1000;
                    this.messageText = "This FulfillmentChannel record was not updated.";
                    messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveExisting.FulfillmentChannelNotUpdated";
                }
                else
                {
                    this.messageNumber = 0;
                    this.messageText = "FulfillmentChannel " + fulfillmentChannelId + " was updated successfully.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.SaveExisting.FulfillmentChannelUpdateSuccessful";
                    this.messageParams.Add("#m#FulfillmentChannelId#m#", fulfillmentChannelId);
                }
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
            finally
            {
                parameters = null;
                dataAccessor = null;
            }
        }

        #endregion

        #region BuildParameters

        //This method builds the parameters for the save stored procedures.
        protected virtual void BuildParametersSave(ref ArrayList parameters)
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                // Called only after IsValidForSave, which turns null strings into empty ones and
                // trims them; the Length checks below would throw on a null description or waiting
                // period, and the exception would be wrapped with the step text.
                step = "Adding FulfillmentChannelCd parameter";
                // Size 32 matches the limit in IsValidFulfillmentChannelCd; validation has already
                // rejected an empty code, so a real value is sent.
                parameters.Add(new DataAccess.SqlAccessor.Parameter(FULFILLMENTCHANNELCODEPARAM, DataAccess.SqlAccessor.DataTypes.DbVarChar, DataAccess.SqlAccessor.ParamDirections.Input, this.fulfillmentChannelCd, 32));

                step = "Adding Description parameter";
                // An empty description is sent as DBNull rather than '', so a blank value is
                // stored as NULL; size 255 matches the limit in IsValidDescription.
                if (this.description.Length == 0)
                {
                    parameters.Add(new DataAccess.SqlAccessor.Parameter(DESCRIPTIONPARAM, DataAccess.SqlAccessor.DataTypes.DbVarChar, DataAccess.SqlAccessor.ParamDirections.Input, System.DBNull.Value, 255));
                }
                else
                {
                    parameters.Add(new DataAccess.SqlAccessor.Parameter(DESCRIPTIONPARAM, DataAccess.SqlAccessor.DataTypes.DbVarChar, DataAccess.SqlAccessor.ParamDirections.Input, this.description, 255));
                }

                step = "Adding AcknowledgementFl parameter";
                // Flags are sent straight from their fields as DbBoolean with size 1.
                parameters.Add(new DataAccess.SqlAccessor.Parameter(ACKNOWLEDGEMENTFLAGPARAM, DataAccess.SqlAccessor.DataTypes.DbBoolean, DataAccess.SqlAccessor.ParamDirections.Input, this.acknowledgementFl, 1));

                step = "Adding WaitingPeriod parameter";
                // Same empty-to-NULL rule as the description: a waiting period of '   ' is trimmed
                // to '' by validation and then sent as DBNull.
                if (this.waitingPeriod.Length == 0)
                {
                    parameters.Add(new DataAccess.SqlAccessor.Parameter(WAITINGPERIODPARAM, DataAccess.SqlAccessor.DataTypes.DbVarChar, DataAccess.SqlAccessor.ParamDirections.Input, System.DBNull.Value, 255));
                }
                else
                {
                    parameters.Add(new DataAccess.SqlAccessor.Parameter(WAITINGPERIODPARAM, DataAccess.SqlAccessor.DataTypes.DbVarChar, DataAccess.SqlAccessor.ParamDirections.Input, this.waitingPeriod, 255));
                }

                step = "Adding VirtualInventoryFl parameter";
                parameters.Add(new DataAccess.SqlAccessor.Parameter(VIRTUALINVENTORYFLAGPARAM, DataAccess.SqlAccessor.DataTypes.DbBoolean, DataAccess.SqlAccessor.ParamDirections.Input, this.virtualInventoryFl, 1));

                step = "Adding ReturnsSerialNoFl parameter";
                parameters.Add(new DataAccess.SqlAccessor.Parameter(RETURNSSERIALNOFLAGPARAM, DataAccess.SqlAccessor.DataTypes.DbBoolean, DataAccess.SqlAccessor.ParamDirections.Input, this.returnsSerialNoFl, 1));

                step = "Adding UseSeedForSerialNoFl parameter";
                parameters.Add(new DataAccess.SqlAccessor.Parameter(USESEEDFORSERIALNOFLAGPARAM, DataAccess.SqlAccessor.DataTypes.DbBoolean, DataAccess.SqlAccessor.ParamDirections.Input, this.useSeedForSerialNoFl, 1));

                step = "Adding UseBankOfSerialNosFl parameter";
                parameters.Add(new DataAccess.SqlAccessor.Parameter(USEBANKOFSERIALNOSFLAGPARAM, DataAccess.SqlAccessor.DataTypes.DbBoolean, DataAccess.SqlAccessor.ParamDirections.Input, this.useBankOfSerialNosFl, 1));

                step = "Adding CharityFl parameter";
                parameters.Add(new DataAccess.SqlAccessor.Parameter(CHARITYFLAGPARAM, DataAccess.SqlAccessor.DataTypes.DbBoolean, DataAccess.SqlAccessor.ParamDirections.Input, this.charityFl, 1));

                step = "Adding CCGSpecialProcessingFl parameter";
                // The order of the Add calls sets the order of the list; the update builder adds
                // the id before calling this method, so the id comes first there.
                parameters.Add(new DataAccess.SqlAccessor.Parameter(CCGSPECIALPROCESSINGFLAGPARAM, DataAccess.SqlAccessor.DataTypes.DbBoolean, DataAccess.SqlAccessor.ParamDirections.Input, this.cCGSpecialProcessingFl, 1));
            }
            catch (Exception ex)
            {
                // Any failure while building, including a null string, is wrapped with the name of
                // the parameter that was being added.
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        //This method builds the parameters for the new stored procedures.
        protected virtual void BuildParametersSaveNew(ref ArrayList parameters)
        {
            try
            {
                // Insert parameters are exactly the shared set; since this method is virtual, a
                // derived class can add insert-only parameters here without changing
                // BuildParametersSave.
                this.BuildParametersSave(ref parameters);
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "");
            }
        }
        //This method builds the parameters for the save existing stored procedures.
        protected virtual void BuildParametersSaveExisting(ref ArrayList parameters)
        {
            try
            {
                // The id goes in before the shared parameters, as LongInt with size 4 like the
                // Load-by-id parameter.
                parameters.Add(new DataAccess.SqlAccessor.Parameter(FULFILLMENTCHANNELIDPARAM, DataAccess.SqlAccessor.DataTypes.LongInt, DataAccess.SqlAccessor.ParamDirections.Input, this.fulfillmentChannelId, 4));
                this.BuildParametersSave(ref parameters);
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "");
            }

        }

        #endregion

        #region IsValid

        //This method determines if the property values are correct and if the object is ready to be saved.
        protected virtual bool IsValidForSave()
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                // Checks run in order and stop at the first failure, so only that check's message
                // is set and later fields are not trimmed. Example: an empty code fails here, and
                // a 300-character description is neither trimmed nor checked.
                step = "FulfillmentChannelCode Validation";
                if (!IsValidFulfillmentChannelCd()) return false;
                
                step = "Description Validation";
                if (!IsValidDescription()) return false;
                                
                step = "WaitingPeriod Validation";
                if (!IsValidWaitingPeriod()) return false;

                // Description and waiting period may be empty; only the code is required.
                return true;
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        //This method determines if the property values are correct and if the object is ready to be saved as a new one.
        protected virtual bool IsValidForSaveNew()
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                step = "Basic FulfillmentChannel Validation for save new.";
                // An insert needs no id check, so an object with id 0 passes as long as the code,
                // description and waiting period pass.
                return this.IsValidForSave();
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        //This method determines if the property values are correct and if the object is ready to be saved as an excisting one.
        protected virtual bool IsValidForSaveExisting()
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                step = "Basic FulfillmentChannel Validation for save existing.";
                // The && evaluates the id first; with id 0 the other fields are neither checked
                // nor trimmed, and the message is 'Please assign the fulfillmentChannelId.'
                return (this.IsValidFulfillmentChannelId() && this.IsValidForSave());
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }

        //This method determines if the FulfillmentChannelID is ok.
        protected virtual bool IsValidFulfillmentChannelId()
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                step = "Validating the fulfillmentChannelId property.";
                // Only zero is rejected. A negative id passes here while Loaded reports false for
                // it, so Save sends such an object to SaveNew and Load queries by that id.
                if (this.fulfillmentChannelId == 0)
                {
                    // 100 is the messageNumber each field check sets when it fails.
                    this.messageNumber = 100;
                    this.messageText = "Please assign the fulfillmentChannelId.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.IsValidFulfillmentChannelID.FulfillmentChannelIDNotSpecified";
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        //This method determines if the fulfillmentChannelCd is ok.
        protected virtual bool IsValidFulfillmentChannelCd()
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                step = "Validating fulfillmentChannelCd";
                // This changes the stored field, not a copy: after it runs, the object holds the
                // trimmed code, which is why Load by code and the saves send the trimmed value.
                if(this.fulfillmentChannelCd == null) this.fulfillmentChannelCd = "";
                this.fulfillmentChannelCd = this.fulfillmentChannelCd.Trim();

                // A code made only of whitespace counts as empty once trimmed.
                if (this.fulfillmentChannelCd.Length == 0)
                {
                    this.messageNumber = 100;
                    this.messageText = "Code must have a value.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.IsValidFulfillmentChannelCd.CodeNotSpecified";
                    return false;
                }

                // Length is checked after trimming, so surrounding spaces do not count toward the
                // limit of 32, the same size the code parameter uses.
                if (!DataAccess.SqlAccessor.IsValidVarChar(this.fulfillmentChannelCd, 32))
                {
                    this.messageNumber = 100;
                    this.messageText = "Code is too long.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.IsValidFulfillmentChannelCd.CodeTooLong";
                    return false;
                }

                return true;
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        //This method determines if the Description is ok.
        protected virtual bool IsValidDescription()
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                step = "Validating description";
                // Description is optional, so null becomes empty and no empty check follows; an
                // empty value is later sent as NULL.
                if(this.description == null) this.description = "";
                this.description = this.description.Trim();

                // 255 matches the size of the DESCRIPTIONPARAM parameter.
                if (!DataAccess.SqlAccessor.IsValidVarChar(this.description, 255))
                {
                    this.messageNumber = 100;
                    this.messageText = "description too long.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.IsValidDescription.DescriptionTooLong";
                    return false;
                }

                return true;
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        //This method determines if the WaitingPeriod is ok.
        protected virtual bool IsValidWaitingPeriod()
        {
            #region Variable Declarations

            string step = "";

            #endregion

            try
            {
                step = "Validating waitingPeriod";
                // As with the description, null becomes empty and the trimmed value is stored back
                // in the field.
                if(this.waitingPeriod == null) this.waitingPeriod = "";
                this.waitingPeriod = this.waitingPeriod.Trim();

                // Only the length is checked; the text is free-form, so any wording, such as a
                // number of days or weeks, passes.
                if (!DataAccess.SqlAccessor.IsValidVarChar(this.waitingPeriod, 255))
                {
                    this.messageNumber = 100;
                    this.messageText = "waitingPeriod too long.";
                    this.messageCode = "Business.Commerce.Catalog.FulfillmentChannel.IsValidWaitingPeriod.WaitingPeriodTooLong";
                    return false;
                }

                return true;
            }
            catch (Toolkit.VaultException exVault)
            {
                exVault.Handle(exVault);
                throw exVault;
            }
            catch (Exception ex)
            {
                throw new Toolkit.VaultException(ex, "", step);
            }
        }
        #endregion
	}
}
