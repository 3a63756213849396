/*
 * Holds one redemption vehicle row read from a SqlDataReader. SetValues copies eleven columns into
 * private fields, and plain virtual properties expose those fields. Loaded treats any positive
 * RedemptionVehicleID as proof that a row was read. Every other persistence member throws
 * NotSupportedException, so SetValues is the only loading path in this class, although each
 * property can also be set directly.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class RedemptionVehicle : VaultObjectBase, iVaultDataObject
    {
        public enum RedemptionVehicleTypes
        {
            LoyaltyHQ,
            AwardHQ
        }

        private int redemptionVehicleID;
        private string typeCode;
        private string displayName;
        private string guestAccountNumber;
        private string guestAccountPassword;
        private bool displayFl;
        /// <summary>
        /// The segment fields use shortened names; the properties ProgramSegmentCode,
        /// ProductSegmentCode, ProgramSegmentValueID and ProductSegmentValueID expose them under
        /// the column names SetValues reads.
        /// </summary>
        private string programSegmentCd;
        private string productSegmentCd;
        private int programSegmentID;
        private int productSegmentID;
        private int clientProductID;

        // ReSharper disable once InconsistentNaming
        public virtual int RedemptionVehicleID
        {
            get { return redemptionVehicleID; }
            set { redemptionVehicleID = value; }
        }

        public virtual string TypeCode
        {
            get { return typeCode; }
            set { typeCode = value; }
        }

        public virtual string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        public virtual string GuestAccountNumber
        {
            get { return guestAccountNumber; }
            set { guestAccountNumber = value; }
        }

        public virtual string GuestAccountPassword
        {
            get { return guestAccountPassword; }
            set { guestAccountPassword = value; }
        }

        public virtual string ProgramSegmentCode
        {
            get { return programSegmentCd; }
            set { programSegmentCd = value; }
        }

        public virtual string ProductSegmentCode
        {
            get { return productSegmentCd; }
            set { productSegmentCd = value; }
        }

        public virtual int ProgramSegmentValueID
        {
            get { return programSegmentID; }
            set { programSegmentID = value; }
        }

        public virtual int ProductSegmentValueID
        {
            get { return productSegmentID; }
            set { productSegmentID = value; }
        }

        public virtual bool DisplayFlag
        {
            get { return displayFl; }
            set { displayFl = value; }
        }

        public virtual int ClientProductID
        {
            get { return clientProductID; }
            set { clientProductID = value; }
        }

        /// <summary>
        /// Derived from the ID rather than stored. A new instance with ID 0 reports false, and
        /// after SetValues reads an ID of 17 it reports true; a zero or negative ID from the row
        /// also reports false.
        /// </summary>
        public bool Loaded
        {
            get
            {
                // Has load occurred?
                if (redemptionVehicleID > 0)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Reads each column by name in a fixed order and updates methodName before each read, so a
        /// failure is reported against that column. A failure stops the sequence, leaving fields
        /// read earlier updated and later ones holding their previous values.
        /// </summary>
        public virtual void SetValues(SqlDataReader reader)
        {
            string methodName = "";

            try
            {
                methodName = "Getting RedemptionVehicleID from the reader";
                redemptionVehicleID = SqlAccessor.GetIntValue(reader, "RedemptionVehicleID");

                methodName = "Getting TypeCode from the reader";
                typeCode = SqlAccessor.GetStringValue(reader, "TypeCode");

                methodName = "Getting DisplayName from the reader";
                displayName = SqlAccessor.GetStringValue(reader, "DisplayName");

                methodName = "Getting ProgramSegmentCode from the reader";
                programSegmentCd = SqlAccessor.GetStringValue(reader, "ProgramSegmentCode");

                methodName = "Getting ProductSegmentCode from the reader";
                productSegmentCd = SqlAccessor.GetStringValue(reader, "ProductSegmentCode");

                methodName = "Getting DisplayFlag from the reader";
                displayFl = SqlAccessor.GetBoolValue(reader, "DisplayFlag");

                methodName = "Getting GuestAccountNumber from the reader";
                guestAccountNumber = SqlAccessor.GetStringValue(reader, "GuestAccountNumber");

                methodName = "Getting GuestAccountPassword from the reader";
                guestAccountPassword = SqlAccessor.GetStringValue(reader, "GuestAccountPassword");

                methodName = "Getting ClientProductID from the reader";
                clientProductID = SqlAccessor.GetIntValue(reader, "ClientProductID");

                methodName = "Getting ProgramSegmentID from the reader";
                programSegmentID = SqlAccessor.GetIntValue(reader, "ProgramSegmentValueID");

                methodName = "Getting ProductSegmentID from the reader";
                productSegmentID = SqlAccessor.GetIntValue(reader, "ProductSegmentValueID");
            }
            catch (VaultException vex)
            {
                // VaultExceptions raised by the accessor helpers are handled and rethrown; any
                // other exception is wrapped with the column step that was running.
                vex.Handle(vex);
                throw vex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, this, methodName);
            }
        }

        /// <summary>
        /// In this class every call throws, and the other Save overload, the DataRowView SetValues
        /// and Load behave the same unless a derived class overrides them.
        /// </summary>
        public virtual void Save()
        {
            // Method is virtual to be overridden in a derived class should the developer decide to override it to implement some unique functionality.
            throw new NotSupportedException();
        }

        public virtual void Save(ref SqlConnection conn, ref SqlTransaction trans)
        {
            // Method is virtual to be overridden in a derived class should the developer decide to override it to implement some unique functionality.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only the SqlDataReader overload of SetValues reads data; this DataRowView overload
        /// throws.
        /// </summary>
        public virtual void SetValues(DataRowView reader)
        {
            // Method is virtual to be overridden in a derived class should the developer decide to override it to implement some unique functionality.
            throw new NotSupportedException();
        }

        public virtual void Load()
        {
            // Method is virtual to be overridden in a derived class should the developer decide to override it to implement some unique functionality. 
            throw new NotSupportedException();
        }
    }
}
