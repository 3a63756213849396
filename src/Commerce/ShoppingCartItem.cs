/*
 * Models one cart line: a reward, its quantity, rush-ship and additional-charge settings, and
 * free-text and tracking data. The constructor fills the reward and both custom-attribute holders
 * from factories, so those objects exist before any property reads them. The computed totals take
 * fee amounts from the reward's Fees, multiply most of them by quantity, and use the point-type
 * codes to decide whether a charge counts as primary points or dollars. The RushShipFlag setter
 * reads the current Reward, so assign Reward before setting that flag.
 */
using System.Web.UI;

using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;
using Obvifen.PRIVAVEX.Vault.Toolkit;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
	public class ShoppingCartItem : VaultObjectBase, iMessageReporter
    {
        protected int shoppingCartItemId;
        protected Reward reward;
        /// <summary>
        /// Quantity starts at 0, so every per-quantity total is zero until it is set. No range
        /// check is applied, and whatever value is stored flows straight into the totals.
        /// </summary>
        protected int quantity = 0;
		protected bool rushShipFlag = false;
        protected bool chargeCertificateRushShipFee = false;
		/// <summary>
		/// Chooses whether the rush fee is counted in ItemPrimaryTotal (Primary) or in
		/// ItemDollarTotal (Dollars). It defaults to Primary.
		/// </summary>
		protected PointTypeCodes rushShipFeePointTypeCode = PointTypeCodes.Primary;
		protected decimal additionalCharges = 0;
		/// <summary>
		/// This flag gates additional fees in ItemDollarTotal, AdditionalFeeDollars and
		/// AdditionalFeePoints. ItemPrimaryTotal adds the additional fee points without checking
		/// it.
		/// </summary>
		protected bool additionalChargesFlag = false;
		protected PointTypeCodes additionalChargesPointTypeCode = PointTypeCodes.Primary;
		protected string trackingNumber = string.Empty;
		protected string additionalInfo1 = string.Empty;
		protected string additionalInfo2 = string.Empty;
        protected ShoppingCartItemCustomAttributes itemCustomAttributes = null;
        protected decimal redeemedValue = 0;
		protected ShoppingCartItemCustomizations orderCustomAttributes = null;

        #region Constructors
        public ShoppingCartItem() : base()
        {
            // The Catalog namespace is written out because the unqualified Factory on the next
            // lines resolves to the factory in the enclosing Commerce namespace, which C# prefers
            // over imported namespaces.
            reward = Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog.Factory.CurrentFactory.CreateReward();
            ItemCustomAttributes = Factory.CurrentFactory.CreateShoppingCartItemCustomAttributes();
            OrderItemCustomizations = Factory.CurrentFactory.CreateShoppingCartItemCustomizations();
        }
        #endregion

        #region Properties

        public virtual int ShoppingCartItemId
        {
            set
            {
                this.shoppingCartItemId = value;
            }
            get
            {
                return this.shoppingCartItemId;
            }
        }

        public virtual PointTypeCodes AdditionalChargesPointTypeCode
        {
            set
            {
                this.additionalChargesPointTypeCode = value;
            }
            get
            {
                return this.additionalChargesPointTypeCode;
            }
        }

        public virtual bool AdditionalChargesFlag
        {
            set
            {
                this.additionalChargesFlag = value;
            }
            get
            {
                return this.additionalChargesFlag;
            }
        }

        public virtual decimal AdditionalCharges
        {
            set
            {
                this.additionalCharges = value;
            }
            get
            {
                return this.additionalCharges;
            }
        }

        public virtual Reward Reward
        {
            set
            {
                this.reward = value;
            }
            get
            {
                return this.reward;
            }
        }

        public virtual int Quantity
        {
            set
            {
                quantity = value;
            }
            get
            {
                return quantity;
            }
        }

        public virtual PointTypeCodes RushShipFeePointTypeCode
        {
            set
            {
                this.rushShipFeePointTypeCode = value;
            }
            get
            {
                return this.rushShipFeePointTypeCode;
            }
        }

        public virtual bool RushShipFlag
        {
            set
            {
                // The requested value is kept only when the current reward allows rush shipping
                // and its method name is not the empty string; otherwise the flag is forced false.
                // The check runs only at set time, so replacing Reward later does not re-evaluate
                // it.
                if (this.reward.RushShipFlag && this.reward.RushShippingMethodName != "")
                    this.rushShipFlag = value;
                else
                    this.rushShipFlag = false;
            }
            get
            {
                return this.rushShipFlag;
            }
        }

        public virtual bool ChargeCertificateRushShipFee
        {
            set
            {
                this.chargeCertificateRushShipFee = value;
            }
            get
            {
                return this.chargeCertificateRushShipFee;
            }
        }

        public virtual decimal ItemPrimaryTotal
        {
            get
            {
                // Rush points are added once, not per unit. For example, quantity 2, Points 100,
                // additional fee points 10 and rush points 25 give 2 * (100 + 10) + 25 = 245.
                if (rushShipFlag && this.rushShipFeePointTypeCode == PointTypeCodes.Primary)
                    return (decimal)quantity * (reward.Points + Reward.Fees.TotalAdditionalFeePoints) + Reward.Fees.TotalRushShipPoints;
                else
                    return (decimal)quantity * (reward.Points + reward.Fees.TotalAdditionalFeePoints);
            }
        }

        public virtual decimal ItemDollarTotal
        {
            get
            {
                decimal returnValue = 0;

                // With ChargeCertificateRushShipFee on, rush dollars are charged once; otherwise
                // they are charged per unit. For example, quantity 3 and 5 rush dollars give 5 or
                // 15.
                if (rushShipFlag && rushShipFeePointTypeCode == PointTypeCodes.Dollars)
                {
                    if (ChargeCertificateRushShipFee)
                    {
                        returnValue += reward.Fees.TotalRushShipDollars;
                    }
                    else
                    {
                        returnValue += (decimal)quantity * reward.Fees.TotalRushShipDollars;
                    }
                }

                // This uses the same condition and amount as AdditionalFeeDollars, so the dollar
                // total includes exactly that property's value.
                if (additionalChargesPointTypeCode == PointTypeCodes.Dollars
                    && additionalChargesFlag)
                {
                    returnValue += (decimal)quantity * reward.Fees.TotalAdditionalFeeDollars;
                }


                return returnValue;
            }
        }

        public virtual decimal AdditionalFeeDollars
        {
            get
            {
                decimal returnValue = 0;

                if (additionalChargesFlag && additionalChargesPointTypeCode == PointTypeCodes.Dollars)
                {
                    returnValue += (decimal)quantity * Reward.Fees.TotalAdditionalFeeDollars;
                }

                return returnValue;
            }
        }

        public virtual decimal AdditionalFeePoints
        {
            get
            {
                decimal returnValue = 0;

                // This sum is returned only while AdditionalChargesFlag is on and the charge type
                // is Primary.
                if (additionalChargesFlag && additionalChargesPointTypeCode == PointTypeCodes.Primary)
                {
                    // For example, quantity 4 and 5 additional fee points per unit give 20.
                    returnValue += (decimal)quantity * Reward.Fees.TotalAdditionalFeePoints;
                }

                return returnValue;
            }
        }

        /// <summary>
        /// <remarks>
        /// This is based in part on quantity
        /// For Non-Certificates, this returns the Rush Ship Fee for this item multiplied by the quantity.
        /// For Certificates, it returns the rush ship fee a single time.
        /// </remarks>
        /// </summary>
        public virtual decimal RushShipFee
        {
            get
            {
                // This reads the reward's own RushShipFlag, not this item's rushShipFlag, and
                // ignores RushShipFeePointTypeCode, so it can return a fee that the totals leave
                // out. For example, a non-certificate with quantity 2 and a display fee of 7.50
                // gives 15.00.
                if (reward.IsCertificate)
                {
                    if (chargeCertificateRushShipFee)
                        return reward.Fees.TotalRushShipFeesDisplay;
                    else
                        return 0;
                }
                else
                {
                    if (reward.RushShipFlag)
                        return reward.Fees.TotalRushShipFeesDisplay * (decimal)quantity;
                    else
                        return 0;
                }
            }
        }

		/// <summary>
		/// Backed by orderCustomAttributes, which is a separate holder from ItemCustomAttributes.
		/// The constructor fills both.
		/// </summary>
		public virtual ShoppingCartItemCustomizations OrderItemCustomizations
		{
			set
			{
				this.orderCustomAttributes = value;
			}
			get
			{
				return this.orderCustomAttributes;
			}
		}
			
            /// <summary>
            /// A plain stored value: none of the totals in this class read or change it.
            /// </summary>
            public decimal RedeemedValue
        {
            get
            {
                return this.redeemedValue;
            }
            set
            {
                this.redeemedValue = value;
            }
        }
        /// <summary>
        /// TrackingNumber and the AdditionalInfo fields start as empty strings. Their setters store
        /// any value unchecked, including null.
        /// </summary>
        public string TrackingNumber
        {
            get
            {
                return this.trackingNumber;
            }
            set
            {
                this.trackingNumber = value;
            }
        }
        public string AdditionalInfo1
        {
            get
            {
                return this.additionalInfo1;
            }
            set
            {
                this.additionalInfo1 = value;
            }
        }
        public string AdditionalInfo2
        {
            get
            {
                return this.additionalInfo2;
            }
            set
            {
                this.additionalInfo2 = value;
            }
        }


        /// <summary>
        /// <para>This is the newer, custom attribute handler for shopping cart items.</para>
        /// </summary>
        public virtual ShoppingCartItemCustomAttributes ItemCustomAttributes
        {
            // The setter replaces the holder created by the constructor, and no other member here
            // touches it.
            set
            {
                this.itemCustomAttributes = value;
            }
            get
            {
                return this.itemCustomAttributes;
            }
        }
        #endregion
    }
}
