/*
 * Holds one shipping method record and moves it between its fields and stored procedures through
 * SqlAccessor. Load looks the record up by ID when the ID is nonzero and by Code otherwise, then
 * copies the first row into the fields through SetValues. Save inserts when the ID is 0 and
 * updates otherwise. Both paths run the field validators first and build their parameter lists
 * from the same fields. Outcomes are reported through the inherited messageNumber, messageText,
 * messageCode and messageParams rather than by return value, so callers read those after each
 * call. Every method records a processStep text and wraps unexpected exceptions in a
 * VaultException that carries it.
 */
using System;
using System.Data;
using System.Collections;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    /// <summary>
    /// This object represents a touch point to the Shipping Method Table.
    /// </summary>
    /// <remarks>Shipping Methods are crucial to fulfillment. This object models the 
    /// records that define to the system what entries exist.</remarks>
    public class ShippingMethod : VaultObjectBase, iVaultDataObject 
    {
        #region Constants
        /// <summary>
        /// Column names read by both SetValues overloads; each must match the column name in the
        /// rows the get procedures return.
        /// </summary>
        private const String CODEFIELD = "Code";
        private const String DESCRFIELD = "Descr";
        private const String INTERNETDESCRFIELD = "InternetDescr";
        private const String SHIPPINGMETHODIDFIELD = "ShippingMethodID";
        private const String SHIPTIMEFIELD = "ShipTime";
        private const String TRACKINGURLPREFIXFIELD = "TrackingURLPrefix";
        private const String TRACKINGURLSUFFIXFIELD = "TrackingURLSuffix";
        private const String CANSHIPPOBFLAG = "CanShipPOBFl";
        private const String NAMEFIELD = "Name";
        #endregion
        #region Protected Member Attributes
        /// <summary>
        /// Fields start at 0, empty strings and false, so a new object is not Loaded and Save
        /// treats it as an insert until an ID is assigned or loaded.
        /// </summary>
        protected Int32 shippingMethodId = 0;
        protected String descr = "";
        protected String shipTime = "";
        protected String internetDescr = "";
        protected String code = "";
        protected String trackingURLPrefix = "";
        protected String trackingURLSuffix = "";
        protected String name = "";
        protected Boolean canShipPOBFlag = false;
        #endregion
        #region Construction & Destruction
        /// <summary>
        /// Default constructor
        /// </summary>
        public ShippingMethod()
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// The procedure names are virtual properties rather than constants, so a derived class can
        /// point the same load and save logic at other procedures.
        /// </summary>
        protected virtual String SP_SAVEEXISTINGNAME
        {
            get { return "SaveExistingShippingMethod"; }
        }
        protected virtual String SP_SAVENEWNAME
        {
            get { return "SaveNewShippingMethod"; }
        }

        protected virtual String SP_GETBYIDNAME
        {
            get { return "GetShippingMethod"; }
        }

        protected virtual String SP_GETBYCODENAME
        {
            get { return "GetShippingMethodByCode"; }
        }
        /// <summary>
        /// The primary key of this entity 
        /// </summary>
        public virtual Int32 ShippingMethodID
        {
            // Any nonzero value makes Loaded true, so setting this by hand turns a later Save into
            // an update of that ID.
            get { return shippingMethodId; }
            set { shippingMethodId = value; }
        }
        /// <summary>
        /// The description of this Shipping Method
        /// </summary>
        public virtual String Description
        {
            get { return descr; }
            set { descr = value; }
        }
        /// <summary>
        /// Holds the amount of time the shipment may requires when using this shipping method. This
        /// will be assigned to a field sent to the shipper pass thru.
        /// </summary>
        public virtual String ShipTime
        {
            // Required by IsValidShipTime: a blank or whitespace-only value fails the save, and
            // the value must fit in 50 characters.
            get { return shipTime; }
            set { shipTime = value; }
        }
        /// <summary>
        /// The name of the shipping method as it appears on the website
        /// </summary>
        public virtual String Name
        {
            // Required and limited to 50 characters by IsValidName, and sent to the save
            // procedures as @Name.
            get { return name; }
            set { name = value; }
        }
        /// <summary>
        /// The description of this shipping method that goes to the shipper.
        /// </summary>
        public virtual String InternetDescription
        {
            // Optional. Only its 32-character length is checked, so an empty value passes
            // validation.
            get { return internetDescr; }
            set { internetDescr = value; }
        }
        /// <summary>
        /// The code field. This is similar to the description archaically.
        /// </summary>
        public virtual String Code
        {
            // Required and limited to 24 characters. Load also uses it as the lookup key when the
            // ID is 0.
            get { return code; }
            set { code = value; }
        }
        /// <summary>
        /// This is the Shipper specific string that prefixes the Waybill Number in 
        /// a URL. It should be fully qualified URL.
        /// </summary>
        public virtual String TrackingURLPrefix
        {
            // IsValidTrackingURLPrefix replaces null with an empty string and trims this field
            // during a save, so the getter can return a different value after Save than the one
            // that was set.
            get { return trackingURLPrefix; }
            set { trackingURLPrefix = value; }
        }
        /// <summary>
        /// This is the Shipper specific string that suffixes the Waybill Number in 
        /// a URL.
        /// </summary>
        public virtual String TrackingURLSuffix
        {
            // Normalized the same way as the prefix during a save: null becomes empty and
            // surrounding whitespace is removed.
            get { return trackingURLSuffix; }
            set { trackingURLSuffix = value; }
        }
        /// <summary>
        /// Whether or not this shipping method can ship to a PO Box.
        /// </summary>
        public virtual Boolean CanShipPOBFlag
        {
            // Sent as a Bit parameter and never validated, so both values are always accepted.
            get { return canShipPOBFlag; }
            set { canShipPOBFlag = value; }
        }
        /// <summary>
        /// has this object been loaded with data
        /// </summary>
        public virtual Boolean Loaded
        {
            // Reflects only a nonzero ID, not whether a row was actually read. For example,
            // Load(5) for a missing row still leaves Loaded true, because the ID stays 5.
            get { return (shippingMethodId != 0); }
        }
        #endregion
        #region Field Validation Methods
        /// <summary>
        /// Validates the description state of the object
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidDescription()
        {
            // processStep names the stage reached, so the VaultException raised in the catch block
            // can say where validation stopped.
            String processStep = "";
            
            try
            {
                processStep = "Validating Description";
                // Null, empty and whitespace-only values all fail here; for example, "   " trims
                // to length 0.
                if ((descr == null) || (descr.Trim().Length.Equals(0)))
                {
                    // Every validator uses messageNumber 100 for a failed field; messageCode
                    // carries the specific reason.
                    messageNumber = 100;
                    messageText = "Please assign the Description property.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidDescription.DescriptionNotSpecified";
                    return false;
                }
                // The untrimmed value is checked against 255, the same size the @Descr parameter
                // declares, so leading or trailing spaces count toward the limit.
                if (!SqlAccessor.IsValidVarChar(descr, 255))
                {
                    messageNumber = 100;
                    messageText = "The Description property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidDescription.DescriptionTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        protected virtual Boolean IsValidTrackingURLPrefix()
        {
            String processStep = "";

            try
            {
                processStep = "Validating TrackingURLPrefix";
                // Unlike Description, the prefix is optional: a null value is replaced with an
                // empty string, which passes.
                if (trackingURLPrefix == null)
                    trackingURLPrefix = "";

                // Trimming writes back to the field, so " abc " is stored and sent as "abc". The
                // length check then applies to the trimmed text.
                trackingURLPrefix = trackingURLPrefix.Trim();

                // 1000 matches the size declared for @TrackingURLPrefix in BuildSaveNewParameters.
                if (!SqlAccessor.IsValidVarChar(trackingURLPrefix, 1000))
                {
                    messageNumber = 100;
                    messageText = "The TrackingURLPrefix property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidTrackingURLPrefix.TrackingURLPrefixTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        protected virtual Boolean IsValidTrackingURLSuffix()
        {
            String processStep = "";

            try
            {
                processStep = "Validating TrackingURLSuffix";
                // Same normalization as the prefix: null becomes empty, and surrounding whitespace
                // is removed from the stored field before the 1000-character check.
                if (trackingURLSuffix == null)
                    trackingURLSuffix = "";

                trackingURLSuffix = trackingURLSuffix.Trim();

                if (!SqlAccessor.IsValidVarChar(trackingURLSuffix, 1000))
                {
                    messageNumber = 100;
                    messageText = "The TrackingURLSuffix property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidTrackingURLSuffix.TrackingURLSuffixTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }
        protected virtual Boolean IsValidName()
        {
            String processStep = "";

            try
            {
                processStep = "Validating Name";
                // Name is required: null, empty and whitespace-only values fail before the length
                // check runs.
                if ((name == null) || (name.Trim().Length.Equals(0)))
                {
                    messageNumber = 100;
                    messageText = "Please assign the Name property.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidName.NameNotSpecified";
                    return false;
                }
                // 50 matches the size declared for @Name, and the untrimmed value is what gets
                // measured.
                if (!SqlAccessor.IsValidVarChar(name, 50))
                {
                    messageNumber = 100;
                    messageText = "The Name property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidName.NameTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Validates the ShippingMethodId state of the object
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidShippingMethodId()
        {
            String processStep = "";

            try
            {
                processStep = "Validating Shipping Method Id";
                // Zero is the only rejected value, so negative IDs pass. Load relies on this check
                // failing for an unsaved object so that it falls through to the Code lookup.
                if (shippingMethodId == 0)
                {
                    messageNumber = 100;
                    messageText = "Please assign the ShippingMethodId property.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidShippingMethodId.ShippingMethodIdNotSpecified";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }
        /// <summary>
        /// Validates the ship time state of the object
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidShipTime()
        {
            String processStep = "";

            try
            {
                processStep = "Validating ship time";
                
                // Ship time is required: a null or blank value fails here and stops IsValidForSave
                // before the tracking URL checks run.
                if ((shipTime == null) || (shipTime.Trim().Length.Equals(0)))
                {
                    messageNumber = 100;
                    messageText = "Please assign the ShipTime property.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidShipTime.ShipTimeNotSpecified";
                    return false;
                }
                // 50 matches the size declared for @ShipTime when the parameters are built.
                if (!SqlAccessor.IsValidVarChar(shipTime, 50))
                {
                    messageNumber = 100;
                    messageText = "The ShipTime property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidShipTime.ShipTimeTooLong";
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }
        /// <summary>
        /// Validates the Internet Description state of the object
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidInternetDescription()
        {
            String processStep = "";

            try
            {
                processStep = "Validating Internet Description";
                // No null or emptiness check here: an empty InternetDescription is valid, and only
                // the 32-character limit applies.
                if (!SqlAccessor.IsValidVarChar(internetDescr, 32))
                {
                    messageNumber = 100;
                    messageText = "The InternetDescription property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidInternetDescription.InternetDescriptionTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Validates the Code state of the object
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidCode()
        {
            String processStep = "";

            try
            {
                processStep = "Validating Code";
                // Code must be non-blank both for saving and for Load's fallback lookup. Load
                // reaches this check only when the ID is 0.
                if ((code == null) || (code.Trim().Length.Equals(0)))
                {
                    messageNumber = 100;
                    messageText = "Please assign the Code property.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidCode.CodeNotSpecified";
                    return false;
                }
                // 24 matches the size of the @Code parameter in both the save and load-by-code
                // calls.
                if (!SqlAccessor.IsValidVarChar(code, 24))
                {
                    messageNumber = 100;
                    messageText = "The Code property exceeds the allowable length of the field.";
                    this.messageCode = "Business.Commerce.ShippingMethod.IsValidCode.CodeTooLong";
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        #endregion
        #region Save Methods
        /// <summary>
        /// Checks validity of the shipping method object state for the save new or save existing action
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidForSave()
        {
            String processStep = "";

            try
            {
                processStep = "Checking field validity";
                // The && chain stops at the first failing validator, so only that field's message
                // is kept. For example, with an empty Code and a 60-character Name, the caller
                // sees only CodeNotSpecified. The tracking URL validators run last, so they
                // normalize their fields only when every earlier check passes.
                if (IsValidCode() && IsValidName() && IsValidDescription() && IsValidInternetDescription() &&
                   IsValidShipTime() && IsValidTrackingURLPrefix() && IsValidTrackingURLSuffix())
                {
                    // Resetting to 0 here is what lets SaveNew and SaveExisting treat
                    // messageNumber == 0 as the signal to write their success message.
                    messageNumber = 0;
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Checks validity of the shipping method object state for the save existing action
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidForSaveExisting()
        {
            String processStep = "";

            try
            {
                processStep = "Validating shipping method object for save";
                // Field checks run before the ID check, so an update with both a bad field and a
                // zero ID reports the field problem. Through Save the ID check cannot fail,
                // because Save only reaches SaveExisting when Loaded, which means the ID is
                // nonzero.
                return (IsValidForSave() && IsValidShippingMethodId());
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Checks validity of the shipping method object state for the save new action
        /// </summary>
        /// <returns>true if valid</returns>
        protected virtual Boolean IsValidForSaveNew()
        {
            String processStep = "";

            try
            {
                processStep = "Validating shipping method object for save";
                // A new record needs no ID here, since the value returned by the insert procedure
                // supplies it in SaveNew.
                return (IsValidForSave());
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Saves a new record to the shipping method table.
        /// </summary>
        protected virtual void SaveNew()
        {

            String processStep = "";
            SqlAccessor dataLayer = null;
            ArrayList parameters = null;
            // Clears the number and text before validation, so a result left from an earlier call
            // is not mistaken for this one's.
            messageNumber = 0;
            messageText = "";
            try
            {
                processStep = "Creating instances of objects";
                // The accessor is built from the inherited ConnectionStringKey even when
                // validation then fails and no procedure runs.
                dataLayer = new SqlAccessor(this.ConnectionStringKey);

                // When validation fails, the method returns without throwing; the caller learns of
                // it only through messageNumber 100 and the message fields.
                if (IsValidForSaveNew())
                {
                    parameters = new ArrayList();
                    BuildSaveNewParameters(ref parameters);
                    
                    // insert shipping method
                    processStep = "Creating Shipping Method Record";
                    // The number returned for @ShippingMethodID becomes this object's ID, which
                    // makes Loaded true. A second Save on the same object therefore updates
                    // instead of inserting again.
                    shippingMethodId = dataLayer.RunSPReturnNumber(SP_SAVENEWNAME, "@ShippingMethodID", ref parameters);

                    if (messageNumber == 0)
                    {
                        this.messageText = "Shipping Method Record: " + shippingMethodId.ToString() + " was inserted successfully.";
                        this.messageCode = "Business.Commerce.ShippingMethod.SaveNew.ShippingMethodInsertSuccessful";
                        // Stores the new ID under the #m#ShippingMethodId#m# key, next to the
                        // success code, for whatever formats the message.
                        this.messageParams.Add("#m#ShippingMethodId#m#", shippingMethodId );
                    }
                }
            }
            catch (VaultException v)
            {
                // VaultExceptions from deeper calls are passed to Handle and rethrown, while any
                // other exception is wrapped with the current processStep.
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
            finally
            {
                parameters = null;
                dataLayer = null;
            }
        }

        /// <summary>
        /// Saves a new record to the shipping method table using the supplied sqlClient and
        /// sqlTransaction
        /// </summary>
        /// <param name="conn">SqlClient to use for the save</param>
        /// <param name="trans">SqlTransaction to use for the save</param>
        protected virtual void SaveNew(ref System.Data.SqlClient.SqlConnection conn, 
            ref System.Data.SqlClient.SqlTransaction trans)
        {

            String processStep = "";
            SqlAccessor dataLayer = null;
            ArrayList parameters = null;
            messageNumber = 0;
            messageText = "";
            try
            {
                processStep = "Creating instances of objects";
                // Even in the transactional overload, a SqlAccessor is created from
                // ConnectionStringKey; the caller's conn and trans are used only for the insert
                // call itself.
                dataLayer = new SqlAccessor(this.ConnectionStringKey);

                if (IsValidForSaveNew())
                {
                    parameters = new ArrayList();
                    BuildSaveNewParameters(ref parameters);

                    // insert shipping method
                    processStep = "Creating Shipping Method Record";
                    // Runs the insert on the caller's connection and transaction, so finishing the
                    // transaction stays with the caller. This overload does not pass the
                    // transaction to FinalizeTransaction when it fails.
                    shippingMethodId = dataLayer.RunSPReturnNumber(SP_SAVENEWNAME, "@ShippingMethodID", ref parameters, ref conn, ref trans);

                    if (messageNumber == 0)
                    {
                        this.messageText = "Shipping Method Record: " + shippingMethodId.ToString() + " was inserted successfully.";
                        this.messageCode = "Business.Commerce.ShippingMethod.SaveNew.ShippingMethodInsertSuccessful";
                        this.messageParams.Add("#m#ShippingMethodId#m#", shippingMethodId);
                    }
                }
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
            finally
            {
                parameters = null;
                dataLayer = null;
            }
        }
        /// <summary>
        /// Updates the row identified by shippingMethodId, sending the same field values as an
        /// insert plus the ID. Validation requires the ID to be nonzero.
        /// </summary>
        protected virtual void SaveExisting()
        {
            String processStep = "";
            SqlAccessor dataLayer = null;
            ArrayList parameters = null;
            messageNumber = 0;
            messageText = "";
            Int32 rowsAffected = 0;
            try
            {
                processStep = "Creating instances of objects";
                dataLayer = new SqlAccessor(this.ConnectionStringKey);

                if (IsValidForSaveExisting())
                {
                    parameters = new ArrayList();
                    // BuildSaveExistingParameters puts @ShippingMethodID first and then appends
                    // the eight insert parameters, nine in all.
                    BuildSaveExistingParameters(ref parameters);

                    // update shipping method
                    processStep = "Updating existing Shipping Method Record";
                    rowsAffected = dataLayer.RunSP(SP_SAVEEXISTINGNAME, ref parameters);

                    if (messageNumber == 0)
                    {
                        this.messageText = "Shipping Method Record: " + shippingMethodId.ToString() + " was inserted successfully.";
                        this.messageCode = "Business.Commerce.ShippingMethod.SaveExisting.ShippingMethodUpdateSuccessful";
                        this.messageParams.Add("#m#ShippingMethodId#m#", shippingMethodId);
                    }
                }
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
            finally
            {
                parameters = null;
                dataLayer = null;
            }

        }

        /// <summary>
        /// Saves an existing shipping method record to the datastore.
        /// </summary>
        /// <param name="conn">SqlClient to use for the save</param>
        /// <param name="trans">SqlTransaction to use for the save</param>
        protected virtual void SaveExisting(ref System.Data.SqlClient.SqlConnection conn,
            ref System.Data.SqlClient.SqlTransaction trans)
        {
            String processStep = "";
            SqlAccessor dataLayer = null;
            ArrayList parameters = null;
            messageNumber = 0;
            messageText = "";
            Int32 rowsAffected = 0;
            try
            {
                processStep = "Creating instances of objects";
                dataLayer = new SqlAccessor(this.ConnectionStringKey);

                if (IsValidForSaveExisting())
                {
                    parameters = new ArrayList();
                    BuildSaveExistingParameters(ref parameters);

                    // update shipping method
                    processStep = "Updating existing Shipping Method Record";
                    // Same update as the plain overload, but run on the caller's connection and
                    // transaction so it can be grouped with other writes.
                    rowsAffected = dataLayer.RunSP(SP_SAVEEXISTINGNAME, ref parameters, ref conn, ref trans);

                    if (messageNumber == 0)
                    {
                        this.messageText = "Shipping Method Record: " + shippingMethodId.ToString() + " was inserted successfully.";
                        this.messageCode = "Business.Commerce.ShippingMethod.SaveExisting.ShippingMethodUpdateSuccessful";
                        this.messageParams.Add("#m#ShippingMethodId#m#", shippingMethodId);
                    }
                }
            }
            catch (VaultException v)
            {
                // On failure this overload passes the caller's transaction to FinalizeTransaction
                // with false before the exception propagates. The transactional SaveNew does not,
                // so the two transactional save paths leave the transaction in different hands
                // after an error.
                dataLayer.FinalizeTransaction(ref trans, false);
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                dataLayer.FinalizeTransaction(ref trans, false);
                throw new VaultException(e, "", processStep);
            }
            finally
            {
                parameters = null;
                dataLayer = null;
            }

        }
        /// <summary>
        /// Build the parameter list for the save existing stored procedures
        /// </summary>
        protected virtual void BuildSaveExistingParameters(ref ArrayList parameters)
        {
            String processStep = "";

            try
            {
                processStep = "Adding ShippingMethodID parameter";
                // Size 4 is the byte width of an Integer parameter; the ID is added first, ahead
                // of the field parameters.
                parameters.Add(new SqlAccessor.Parameter("@ShippingMethodID", SqlAccessor.DataTypes.Integer,
                SqlAccessor.ParamDirections.Input, shippingMethodId, 4));

                // Reusing the insert builder keeps both procedures' field parameters identical, so
                // the update procedure must accept the insert's parameter names as well as
                // @ShippingMethodID.
                BuildSaveNewParameters(ref parameters);
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Build the parameter list for the save new stored procedures
        /// </summary>
        protected virtual void BuildSaveNewParameters(ref ArrayList parameters)
        {
            String processStep = "";

            try
            {
                // Descr
                processStep = "Adding Descr parameter";
                // These sizes mirror the validator limits (255, 50, 32, 24, 1000, 1000, 50), so a
                // change to a column size means changing both places together.
                parameters.Add(new SqlAccessor.Parameter("@Descr", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, descr, 255));

                // ShipTime
                processStep = "Adding ShipTime parameter";
                // Fields are sent as they stand after validation: the tracking URLs go out
                // trimmed, while Description, Name, ShipTime and Code keep any surrounding spaces.
                parameters.Add(new SqlAccessor.Parameter("@ShipTime", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, this.shipTime, 50));

                // Internet Descr
                processStep = "Adding InternetDescr parameter";
                parameters.Add(new SqlAccessor.Parameter("@InternetDescr", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, internetDescr, 32));

                // Code
                processStep = "Adding Code parameter";
                parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.VarChar,
                SqlAccessor.ParamDirections.Input, code, 24));

                //Tracking URL Prefix
                processStep = "Adding TrackingURLPrefix parameter";
                parameters.Add(new SqlAccessor.Parameter("@TrackingURLPrefix", SqlAccessor.DataTypes.VarChar,
                SqlAccessor.ParamDirections.Input, trackingURLPrefix, 1000));

                //Tracking URL Suffix
                processStep = "Adding TrackingURLSuffix parameter";
                parameters.Add(new SqlAccessor.Parameter("@TrackingURLSuffix", SqlAccessor.DataTypes.VarChar,
                SqlAccessor.ParamDirections.Input, trackingURLSuffix, 1000));

                // Can ship to PO Boxes flag
                processStep = "Adding CanShipPOBFlag parameter";
                // The flag goes as a Bit of size 1 under @CanShipPOBFl, the same spelling as the
                // column constant read back in SetValues.
                parameters.Add(new SqlAccessor.Parameter("@CanShipPOBFl", SqlAccessor.DataTypes.Bit,
                SqlAccessor.ParamDirections.Input, canShipPOBFlag, 1));
                
                // Name
                processStep = "Adding Name parameter";
                parameters.Add(new SqlAccessor.Parameter("@Name", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, name, 50));
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        #endregion

        #region Load Methods
        /// <summary>
        /// Loads a single ShippingMethod record from the data store using the ID or, failing that,
        /// the Code to locate the record. This is the generic service for the Load() method.
        /// </summary>
        public virtual void Load()
        {
            String processStep = "";
            SqlAccessor dataLayer = null;
            System.Data.SqlClient.SqlDataReader reader = null;
            ArrayList parameters = null;
            try
            {
                processStep = "Preparing to load Shipping Method.";
                // Load clears all four message members first, so afterwards they describe only
                // this lookup.
                messageNumber = 0;
                messageText = "";
                messageCode = "";
                this.messageParams.Clear();

                // prepare parameters for data load
                processStep = "Creating instances of objects";
                dataLayer = new SqlAccessor(this.ConnectionStringKey);
                parameters = new ArrayList();

                // The ID takes priority: a nonzero ID loads by ID and ignores Code, even when both
                // are set. Code is tried only when the ID is 0.
                if (IsValidShippingMethodId())
                {
                    processStep = "Adding parameters for Load by Shipping method Id.";
                    parameters.Add(new SqlAccessor.Parameter("@ShippingMethodID", SqlAccessor.DataTypes.Integer,
                    SqlAccessor.ParamDirections.Input, shippingMethodId, 4));
                    
                    processStep = String.Format("running stored procedure {0}",SP_GETBYIDNAME);
                    // The reader is closed in the finally block whether or not a row was found or
                    // an exception occurred.
                    reader = dataLayer.RunSPReturnDataReader(SP_GETBYIDNAME, ref parameters);
                }
                else if (IsValidCode())
                {
                    processStep = "Adding Code parameter";
                    parameters.Add(new SqlAccessor.Parameter("@Code", SqlAccessor.DataTypes.VarChar,
                    SqlAccessor.ParamDirections.Input, code, 24));

                    processStep = String.Format("running stored procedure {0}", SP_GETBYCODENAME);
                    reader = dataLayer.RunSPReturnDataReader(SP_GETBYCODENAME, ref parameters);
                }
                else
                {
                    // With neither a nonzero ID nor a non-blank Code, the method returns without a
                    // query. The result is then the Code validator's messageNumber 100 and
                    // CodeNotSpecified message.
                    return;
                }

                // Only the first row is read; any further rows from the procedure are ignored.
                if (reader.Read())
                {
                    // SetValues overwrites every field, including the ID, so a Load by Code also
                    // fills in the ID and makes Loaded true.
                    SetValues(reader);
                    this.messageNumber = 0;
                }
                else
                {
                    // A miss is reported with messageNumber 1000 rather than an exception, and the
                    // fields keep the key values used for the lookup. For example, Load(5) that
                    // finds nothing leaves the ID at 5 and Code empty.
                    this.messageText = string.Format("Shiping Method '{0}' '{1}' not found.", this.shippingMethodId, this.code);
                    this.messageCode = "Business.Commerce.ShippingMethod.Load.ShippingMethodNotFound";
                    this.messageParams.Add("#m#ShippingMethodId#m#", shippingMethodId);
                    this.messageParams.Add("#m#ShippingMethodCode#m#", code);
                    messageNumber = 1000;
                }
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
            finally
            {
                //clean up
                if (reader != null)
                    reader.Close();
            }
        }

        /// <summary>
        /// Overload for Load. Loads by code
        /// </summary>
        public virtual void Load(String code)
        {
            String processStep = "";
            try
            {
                // Clearing the ID forces the Code branch in Load; without it, a previously loaded
                // ID would win and the code argument would be ignored.
                this.shippingMethodId = 0;
                this.code = code;
                Load();
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Overload for Load. loads by shipping method Id
        /// </summary>
        public virtual void Load(Int32 shippingMethodId)
        {
            String processStep = "";
            try
            {
                // Clearing Code means an argument of 0 leaves no key at all, so Load returns with
                // the CodeNotSpecified message instead of querying.
                this.shippingMethodId = shippingMethodId;
                this.code = "";
                Load();
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }
        #endregion

        #region ISetPropData Members
        /// <summary>
        /// Sets the values of this object from the supplied reader 
        /// </summary>
        /// <param name="reader">The reader to use for settings</param>
        public virtual void SetValues(System.Data.SqlClient.SqlDataReader reader)
        {
            String processStep = "";
            try
            {
                processStep = "Getting ShippingMethodID from the reader";
                // Every column is copied without validation, so values beyond the validator limits
                // are only caught on the next Save.
                shippingMethodId = SqlAccessor.GetIntValue(reader, SHIPPINGMETHODIDFIELD);

                processStep = "Getting Descr from the reader";
                this.descr = SqlAccessor.GetStringValue(reader, DESCRFIELD);

                processStep = "Getting ShipTime from the reader";
                this.shipTime = SqlAccessor.GetStringValue(reader, SHIPTIMEFIELD);

                processStep = "Getting InternetDescr from the reader";
                this.internetDescr = SqlAccessor.GetStringValue(reader, INTERNETDESCRFIELD);

                processStep = "Getting Code from the reader";
                this.code = SqlAccessor.GetStringValue(reader, CODEFIELD);

                processStep = "Getting TrackingURLPrefix from the reader";
                this.trackingURLPrefix = SqlAccessor.GetStringValue(reader, TRACKINGURLPREFIXFIELD);

                processStep = "Getting TrackingURLSuffix from the reader";
                this.trackingURLSuffix = SqlAccessor.GetStringValue(reader, TRACKINGURLSUFFIXFIELD);

                processStep = "Getting Name from the data set.";
                this.name = SqlAccessor.GetStringValue(reader, NAMEFIELD);

                processStep = "Getting PO box flag from the data set.";
                // The flag is read last here; the DataRowView overload reads it before Name, which
                // makes no difference because the fields are independent.
                this.canShipPOBFlag = SqlAccessor.GetBoolValue(reader, CANSHIPPOBFLAG);
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }
        /// <summary>
        /// Sets the values of this object from the supplied DataRowView
        /// </summary>
        /// <param name="row">The row to use for settings</param>
        public virtual void SetValues(System.Data.DataRowView row)
        {
            String processStep = "";
            try
            {
                processStep = "Getting ShippingMethodID from the DataSet";
                // Same column-to-field mapping as the reader overload, for a row taken from a
                // DataView; it also sets the ID, so Loaded follows the row's ID.
                shippingMethodId = SqlAccessor.GetIntValue(row, SHIPPINGMETHODIDFIELD);

                processStep = "Getting Descr from the DataSet";
                this.descr = SqlAccessor.GetStringValue(row, DESCRFIELD);

                processStep = "Getting ShipTime from the DataSet";
                this.shipTime = SqlAccessor.GetStringValue(row, SHIPTIMEFIELD);

                processStep = "Getting InternetDescr from the DataSet";
                this.internetDescr = SqlAccessor.GetStringValue(row, INTERNETDESCRFIELD);

                processStep = "Getting Code from the DataSet";
                this.code = SqlAccessor.GetStringValue(row, CODEFIELD);

                processStep = "Getting TrackingURLPrefix from the DataSet";
                this.trackingURLPrefix = SqlAccessor.GetStringValue(row, TRACKINGURLPREFIXFIELD);

                processStep = "Getting TrackingURLSuffix from the DataSet";
                this.trackingURLSuffix = SqlAccessor.GetStringValue(row, TRACKINGURLSUFFIXFIELD);

                processStep = "Getting CanShipPOBFlag from the DataSet";
                this.canShipPOBFlag = SqlAccessor.GetBoolValue(row, CANSHIPPOBFLAG);

                processStep = "Getting Name from the data set.";
                this.name = SqlAccessor.GetStringValue(row, NAMEFIELD);
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }
        #endregion
        
        #region ISaveable Members

        /// <summary>
        /// Chooses insert or update from Loaded alone: an ID of 0 goes to SaveNew and any other ID
        /// to SaveExisting. A new object saved once gets its ID from the insert, so the next Save
        /// updates the same row.
        /// </summary>
        public virtual void Save()
        {
            String processStep = "";
            // Clears all message members, so messageNumber afterwards reflects this save: 0 for
            // success and 100 for a failed field check.
            this.messageText = "";
            this.messageNumber = 0;
            this.messageCode = "";
            this.messageParams.Clear();

            try
            {
                if (!Loaded)
                {
                    processStep = "Calling ShippingMethod.SaveNew";
                    SaveNew();
                }
                else
                {
                    processStep = "Calling ShippingMethod.SaveExisting";
                    SaveExisting();
                }
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }

        /// <summary>
        /// Same insert-or-update choice as Save, but passes the caller's connection and transaction
        /// through so the write can share a transaction with other records.
        /// </summary>
        public virtual void Save(ref System.Data.SqlClient.SqlConnection conn,
            ref System.Data.SqlClient.SqlTransaction trans)
        {
            String processStep = "";
            this.messageText = "";
            this.messageNumber = 0;
            this.messageCode = "";
            this.messageParams.Clear();

            try
            {
                if (!Loaded)
                {
                    processStep = "Calling ShippingMethod.SaveNew";
                    SaveNew(ref conn, ref trans);
                }
                else
                {
                    processStep = "Calling ShippingMethod.SaveExisting";
                    // On an update failure, SaveExisting has already passed the transaction to
                    // FinalizeTransaction before the exception reaches this catch.
                    SaveExisting(ref conn, ref trans);
                }
            }
            catch (VaultException v)
            {
                v.Handle(v);
                throw v;
            }
            catch (Exception e)
            {
                throw new VaultException(e, "", processStep);
            }
        }
        #endregion
    }
}
