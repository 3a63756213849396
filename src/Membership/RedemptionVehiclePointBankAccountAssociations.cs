/*
 * Keeps a sortable in-memory list of redemption vehicle to point bank account association rows and
 * returns filtered subsets of it. It has no filter or Load, so items arrive only through Add or
 * the indexer, and Loaded stays false unless a derived class sets it. The lookups return new
 * collections that hold the matching items, and Compare orders items by the inherited sort
 * options.
 */
using System.Data.SqlClient;
using Obvifen.PRIVAVEX.DataAccess;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Membership
{
    public class RedemptionVehiclePointBankAccountAssociations : VaultCollectionBase
    {
        protected bool loaded;

        public bool Loaded
        {
            get { return loaded; }
        }

        public enum SortOptions
        {
            PointBankAccountIDAsc = 1,
            PointBankAccountIDDesc = 2,
            RedemptionVehicleTypeCodeAsc = 3,
            RedemptionVehicleTypeCodeDesc = 4
        }


        public virtual int Add(RedemptionVehiclePointBankAccountAssociation association)
        {
            return List.Add(association);
        }

        /// <summary>
        /// Case-insensitive substring match that lowers both sides: "award" matches "AwardHQ" and
        /// an empty argument matches every item, while a null argument or a null item type code
        /// throws NullReferenceException.
        /// </summary>
        public RedemptionVehiclePointBankAccountAssociations GetAssociationsByTypeCode(string typeCode)
        {
            RedemptionVehiclePointBankAccountAssociations associations = new RedemptionVehiclePointBankAccountAssociations();

            foreach (RedemptionVehiclePointBankAccountAssociation association in InnerList)
            {
                if (association.RedemptionVehicleTypeCode.ToLower().Contains(typeCode.ToLower()))
                {
                    associations.Add(association);
                }
            }

            return associations;
        }

        /// <summary>
        /// Exact match on RedemptionVehicleID; the result is empty, not null, when nothing matches.
        /// </summary>
        public RedemptionVehiclePointBankAccountAssociations GetAssociationsByRedemptionVehicleID(int redemptionVehicleID)
        {
            RedemptionVehiclePointBankAccountAssociations associations = new RedemptionVehiclePointBankAccountAssociations();

            foreach (RedemptionVehiclePointBankAccountAssociation association in InnerList)
            {
                if (association.RedemptionVehicleID == redemptionVehicleID)
                {
                    associations.Add(association);
                }
            }

            return associations;
        }

        public RedemptionVehiclePointBankAccountAssociation this[int pIndex]
        {
            get { return (RedemptionVehiclePointBankAccountAssociation)List[pIndex]; }
            set { List[pIndex] = value; }
        }

        /// <summary>
        /// Applies the sort options in order until one of them tells the items apart. With
        /// PointBankAccountIDAsc then RedemptionVehicleTypeCodeDesc, rows with equal account IDs
        /// fall through to the type code, which is compared from y's side so the order is reversed.
        /// With no options the result is 0.
        /// </summary>
        public override int Compare(object x, object y)
        {
            string methodName = "";
            int returnValue = 0;

            try
            {
                methodName = "Looping through sort options";
                foreach (SortOptions sortOption in sortOptions)
                {
                    switch (sortOption)
                    {
                        case SortOptions.PointBankAccountIDAsc:
                            returnValue = ((RedemptionVehiclePointBankAccountAssociation)x).PointBankAccountID.CompareTo(((RedemptionVehiclePointBankAccountAssociation)y).PointBankAccountID);
                            break;
                        case SortOptions.PointBankAccountIDDesc:
                            returnValue = ((RedemptionVehiclePointBankAccountAssociation)y).PointBankAccountID.CompareTo(((RedemptionVehiclePointBankAccountAssociation)x).PointBankAccountID);
                            break;
                        case SortOptions.RedemptionVehicleTypeCodeAsc:
                            returnValue = ((RedemptionVehiclePointBankAccountAssociation)x).RedemptionVehicleTypeCode.CompareTo(((RedemptionVehiclePointBankAccountAssociation)y).RedemptionVehicleTypeCode);
                            break;
                        case SortOptions.RedemptionVehicleTypeCodeDesc:
                            returnValue = ((RedemptionVehiclePointBankAccountAssociation)y).RedemptionVehicleTypeCode.CompareTo(((RedemptionVehiclePointBankAccountAssociation)x).RedemptionVehicleTypeCode);
                            break;
                    }

                    if (returnValue != 0)
                    {
                        break;
                    }
                }

                return returnValue;
            }
            catch (System.Exception ex)
            {
                // Cast failures and null type codes on the compared side end up here and are
                // rethrown as a VaultException with the step name.
                throw new VaultException(ex, this, methodName);
            }
        }
    }
}
