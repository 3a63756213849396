using System;
using System.Collections.Generic;

using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.Vault.Core.Business.Commerce.Catalog;
using Obvifen.PRIVAVEX.Vault.Core.Business.Membership;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    /// <summary>
    /// Represents a collection of Vault Commerce.ShoppingCartItem objects.
    /// </summary>
    public class ShoppingCart : VaultCollectionBase, Toolkit.iMessageReporter
    {
        private PaymentCreditCard _PaymentCreditCard;
        private bool _isAddressSavedForEdit;

        /// <summary>
        /// Constructs a ShoppingCart object
        /// </summary>
        public ShoppingCart() : base() {}

        /// <summary>
        /// Required by the framework. Constructs a ShoppingCartItem object
        /// </summary>
        /// <param name="customerId">Integer, Identifier to the owner of this shopping cart</param>
        public ShoppingCart(int customerId)
            : this()
        {
            this.customerId = customerId;
        }

        #region " Properties "

        /// <summary>
        /// Read/write only. Accesses the identifier of the member who owns this shopping cart.
        /// </summary>
        public virtual int CustomerId
        {
            get { return customerId ; }
            set { customerId = value ; }
        }

        protected int customerId = 0 ;

        /// <summary>
        /// Read only. Returns the total number of points for all items in the cart.
        /// </summary>
        public virtual decimal TotalPoints
        {
            get { 
                decimal total = new decimal(0);
                foreach(ShoppingCartItem item in InnerList)
                {
                    total += item.ItemPrimaryTotal;
                }
                return total;
            }
        }

        /// <summary>
        /// Read only. Returns the total number of dollars for all items in the cart.
        /// </summary>
        public virtual decimal TotalDollars
        {
            get
            {
                decimal total = new decimal(0);
                foreach (ShoppingCartItem item in InnerList)
                {
                    total += item.ItemDollarTotal;

                }
                return total;
            }
        }

        /// <summary>
        /// Read only. Returns the total rush ship fee froe all items in the cart.
        /// </summary>
        public virtual decimal RushShipTotal
        {
            get
            {
                decimal total = new decimal(0);
                foreach (ShoppingCartItem item in InnerList)
                {
                        total += item.RushShipFee;
                }
                return total;
            }
        }

        /// <summary>
        /// Read only. Returns the total number of points for all items in the cart.
        /// </summary>
        public virtual decimal ProductTotal
        {
            get
            {
                decimal total = new decimal(0);
                foreach(ShoppingCartItem item in InnerList)
                {
                    // Unlike TotalPoints, this uses the reward's base Points times quantity, so
                    // item-level fees and adjustments are left out. The balance check in
                    // IsValidToAdd relies on this figure.
                    total += item.Quantity * item.Reward.Points;
                }
                return total;
            }
        }


        /// <summary>
        /// Read only. Returns the total quantity of all items in the cart.
        /// </summary>
        public virtual decimal TotalQuantity
        {
            get 
            { 
                int runningtotal = 0;
                foreach (ShoppingCartItem item in InnerList)
                    runningtotal += item.Quantity;

                return runningtotal;
            }
        } // TotalQuantity property

        /// <summary>
        /// Set only. Determines if the shopping cart items mark for rush shipping
        /// and records the value in the database.
        /// </summary>
        public virtual bool RushShipFlag
        {
            get { return rushShipFlag; }
            set
            {
                rushShipFlag = value;
                // Setting the flag to true is undone immediately when no rush-capable item is in
                // the cart, so reading it back can return false.
                MarkItemsForRushShipping();
            }
        }

        protected bool rushShipFlag = false;

        public virtual bool AdditionalChargesFlag
        {
            get { return additionalChargesFlag; }
            set
            {
                additionalChargesFlag = value;
                // Setting the flag to true is kept only if some item has additional fees;
                // otherwise it reverts to false.
                MarkItemsForAdditionalCharges();
            }
        }

        /// <summary>
        /// Read only. Determines if the shopping cart contains an item that has
        /// the capability of being rush shipped.
        /// </summary>
        public virtual bool RushShippingItemInCart
        {
            get 
            {
                foreach (ShoppingCartItem item in InnerList)
                {
                    if (item.Reward.Fees.HasRushShipFees && item.Reward.RushShipFlag && item.Reward.RushShippingMethodName != "")
                        return true;
                }

                return false;
            }
        } 

        public virtual bool IsBackOrderItemInCart
        {
            get
            {
                foreach (ShoppingCartItem item in InnerList)
                {
                    // This reads only the first inventory entry, so every reward in the cart must
                    // have at least one entry or the index throws.
                    if (item.Reward.Inventory[0].OnHandStatusCode == "DROPSHIP" || item.Reward.Inventory[0].OnHandStatusCode == "DISCONT")
                        return true;
                }

                return false;
            }
        }

        public virtual bool AddlFeeItemInCart
        {
            get
            {
                foreach (ShoppingCartItem item in InnerList)
                {
                    if (item.Reward.Fees.HasAdditionalFees)
                        return true;
                }

                return false;
            }
        }

        public virtual decimal TotalAdditionalPointFees
        {
            get
            {
                decimal total = new decimal(0);
                foreach (ShoppingCartItem item in InnerList)
                {
                    total += (item.Reward.Fees.TotalAdditionalFeePoints * item.Quantity);
                }
                return total;
            }
        }

        public virtual bool ShippingAddressIsDomestic
        {
            // "Domestic" means exactly the code "USA". An empty or differently cased code counts
            // as non-domestic.
            get { return shippingCountryCode == "USA"; }
        }

        public virtual decimal CertificatePointTotal
        {
            get
            {
                decimal total = new decimal(0);
                foreach (ShoppingCartItem item in InnerList)
                {
                    if (item.Reward.IsCertificate)
                        total += item.Reward.Points;
                }
                return total;
            }
        }


        #endregion

        public virtual PaymentCreditCard CreditCard
        {
            get { return _PaymentCreditCard; }
            set { _PaymentCreditCard = value; }
        }

        public virtual bool IsAddressSavedForEdit
        {
            get { return _isAddressSavedForEdit; }
            set { _isAddressSavedForEdit = value; }
        }

        #region " Methods "

        #region Shipping and Contact Methods

        protected int maxItemQuantity = 50;
        protected string shippingLastName = "";
        protected string shippingFirstName = "";
        protected string shippingCity = "";
        protected string shippingAddress1 = "";
        protected string shippingAddress2 = "";
        protected string shippingStateProv = "";
        protected string shippingCountryCode = "";
        protected string shippingTelephone = "";
        protected string shippingPostalCode = "";
        protected string shippingEmailAddress = "";

        /// <summary>
        /// Read/write only. Accesses the max amount of any item that can be added to this shopping cart.
        /// </summary>
        public virtual int MaxItemQuantity
        {
            get { return maxItemQuantity ; }
            set { maxItemQuantity = value ; }
        }	

        /// <summary>
        /// Read/write only. Accesses the member shipping last name to be used on the stored order.
        /// </summary>
        public virtual string ShippingLastName
        {
            get { return shippingLastName ; }
            set { shippingLastName = value ; }
        }	
	

        /// <summary>
        /// Read/write only. Accesses the member shipping first name to be used on the stored order.
        /// </summary>
        public virtual string ShippingFirstName
        {
            get { return shippingFirstName ; }
            set { shippingFirstName = value ; }
        }	
	

        /// <summary>
        /// Read/write only. Accesses the member shipping city to be used on the stored order.
        /// </summary>
        public virtual string ShippingCity
        {
            get { return shippingCity ; }
            set { shippingCity = value ; }
        }	
	

        /// <summary>
        /// Read/write only. Accesses the member shipping address line 1 to be used on the stored order.
        /// </summary>
        public virtual string ShippingAddress1
        {
            get { return shippingAddress1 ; }
            set { shippingAddress1 = value ; }
        }

        /// <summary>
        /// Read/write only. Accesses the member shipping address line 2 to be used on the stored order.
        /// </summary>
        public virtual string ShippingAddress2
        {
            get { return shippingAddress2; }
            set { shippingAddress2 = value; }
        }
	

        /// <summary>
        /// Read/write only. Accesses the member shipping state or province to be used on the stored order.
        /// </summary>
        public virtual string ShippingStateProv
        {
            get { return shippingStateProv ; }
            set { shippingStateProv = value ; }
        }	
	

        /// <summary>
        /// Read/write only. Accesses the Vault country code for the member shipping destination.
        /// </summary>
        public virtual string ShippingCountryCode
        {
            get { return shippingCountryCode ; }
            set { shippingCountryCode = value ; }
        }	
	

        /// <summary>
        /// Read/write only. Accesses the member shipping telephone to be used on the stored order.
        /// </summary>
        public virtual string ShippingTelephone
        {
            get { return shippingTelephone ; }
            set { shippingTelephone = value ; }
        }	
	
        /// <summary>
        /// Read/write only. Accesses the shipping postal code to be used on the stored order.
        /// </summary>
        public virtual string ShippingPostalCode
        {
            get { return shippingPostalCode ; }
            set { shippingPostalCode = value ; }
        }

        /// <summary>
        /// Read/write only. Accesses the shipping email address to be used for the stored order.
        /// </summary>
        public virtual string ShippingEmailAddress
        {
            get { return shippingEmailAddress ; }
            set { shippingEmailAddress = value ; }
        }



        #endregion




        #region Indexers

        /// <summary>
        /// Present to assist in the accessing of the values contained in the collection.
        /// </summary>
        public ShoppingCartItem this[int index] { get { return (ShoppingCartItem)List[index]; } }

        #endregion


        /// <SUMMARY>
        /// Adds the specified ShoppingCartItem to this ShoppingCart.
        /// </SUMMARY>
        /// <PARAM name="cartItem">The ShoppingCartItem.</PARAM>
        /// <RETURNS>Integer, 0-based index to the duplicate item or new item added.</RETURNS>
        public int Add(ShoppingCartItem item)
        {
            string WorkingStep = "";
            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                WorkingStep = "Validating reward";

                // On rejection the method returns 0, which is also a valid index for the first
                // item. Callers must read MessageNumber to tell a failure from a success.
                if (!this.IsValidReward(item.Reward))
                {
                    //messageText and messageNumber are set by the IsValidReward
                    return 0;
                }

                WorkingStep = "Adding item to cart";
               
                
                // Rush-ship marking is rerun after each add so that the new item picks up the
                // cart-wide flag, and so that the one-certificate-fee rule is recomputed over the
                // whole list.
                int index = this.List.Add(item);
                MarkItemsForRushShipping();
                return index;
                
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingStep, true, false);
            }
        }

        /// <SUMMARY>
        /// Adds the specified reward to this ShoppingCart.
        /// </SUMMARY>
        /// <PARAM name="reward">The Reward to add to this ShoppingCart.</PARAM>
        /// <PARAM name="quantity">The desired quantity.</PARAM>
        /// <RETURNS>Integer, 0-based index to the duplicate item or new item added.</RETURNS>
        public virtual int Add(Reward reward, int quantity, ShoppingCartItemCustomAttributes itemCustomAttributes, ShoppingCartItemCustomizations itemCustomizations)
        {
            try
            {
                // Add(reward, quantity) returns 0 both for a rejected reward and for an item
                // placed at index 0, so the message tells them apart: a rejected add returns here
                // and changes no item.
                int iIndex = Add(reward, quantity);
                if (this.messageNumber != SUCCESS)
                {
                    return iIndex;
                }
                ((ShoppingCartItem)InnerList[iIndex]).ItemCustomAttributes = itemCustomAttributes;
                ((ShoppingCartItem)InnerList[iIndex]).OrderItemCustomizations = itemCustomizations;

                // Loop through all of the custom attributes in the shopping cart item.
                foreach (RewardCustomAttribute currentCustomAttribute in reward.CustomAttributes)
                {
                    // Determine if the current custom attribute is a display custom attribute.
                    if (currentCustomAttribute.GetType() == typeof(RewardCustomAttributeDisplay) ||
                        currentCustomAttribute.GetType() == typeof(RewardCustomAttributePointConversion))
                    {
                        // Check if this is an 1FS custom attribute.
                        if ((((RewardCustomAttributeDisplay)currentCustomAttribute).OnlineDisplayable == false)
                            && ((RewardCustomAttributeDisplay)currentCustomAttribute).RequiredFl)
                        {
                            // Create the shopping cart item custom attribute.
                            ShoppingCartItemCustomAttribute newItemCustomAttribute = Factory.CurrentFactory.CreateShoppingCartItemCustomAttribute();
                            // The attribute built in this block is never added to any collection,
                            // so it has no effect here. UpdateShoppingCartItemAttributes creates
                            // and persists the required default instead.
                            newItemCustomAttribute.ShoppingCartItemId = 0;
                            newItemCustomAttribute.RewardCustomAttributeId = currentCustomAttribute.RewardCustomAttributeId;
                            newItemCustomAttribute.CustomAttributevalue = ((RewardCustomAttributeDisplay)currentCustomAttribute).DefaultValue;
                        }
                    }

                    if (currentCustomAttribute.GetType() == typeof(RewardCustomAttributePointConversion))
                    {
                        foreach (ShoppingCartItemCustomAttribute sci in itemCustomAttributes)
                        {
                            if (sci.RewardCustomAttributeId == currentCustomAttribute.RewardCustomAttributeId)
                            {
                                ((ShoppingCartItem)List[iIndex]).Reward.Points = ((RewardCustomAttributePointConversion)currentCustomAttribute).CalculatePointsNeeded(Convert.ToDecimal(sci.CustomAttributevalue));
                            }
                        }
                    }

                }

                return iIndex;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <SUMMARY>
        /// Adds the specified reward to this ShoppingCart.
        /// </SUMMARY>
        /// <PARAM name="rewardId">The identifier of the reward</PARAM>
        /// <PARAM name="quantity">The desired quantity.</PARAM>
        /// <RETURNS>Integer, 0-based index to the duplicate item or new item added.</RETURNS>
        public virtual int Add(int rewardId, int quantity, ShoppingCartItemCustomAttributes itemCustomAttributes)
        {
            try
            {
                // Add(rewardId, quantity) returns 0 both for a rejected reward and for an item at
                // index 0, so the message tells them apart: a rejected add receives no attributes.
                int iIndex = Add(rewardId, quantity);
                if (this.messageNumber == SUCCESS)
                {
                    ((ShoppingCartItem)InnerList[iIndex]).ItemCustomAttributes = itemCustomAttributes;
                }
                return iIndex;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the specified reward to this ShoppingCart.
        /// </summary>
        /// <param name="reward">The Reward to add to this ShoppingCart.</param>
        /// <param name="quantity">The desired quantity.</param>
        /// <returns>Integer, 0-based index to the duplicate item or new item added.</returns>
        public virtual int Add(Reward reward, int quantity)
        {
            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                if (!this.IsValidReward(reward))
                {
                    //messageText and messageNumber are set by the IsValidReward
                    return 0;
                }

                //Is this a duplicate Reward?

                if (reward.FulfillmentChannelCode.ToUpper() != "QRT" && reward.AwardTypeCode.ToUpper() != "DIRECTDEP")
                {
                    for (int i = 0; i < this.InnerList.Count; i++)
                    {
                        ShoppingCartItem item = (ShoppingCartItem)InnerList[i];
                        if (item.Reward.RewardId == reward.RewardId)
                        {
                            if (!reward.CustomAttributes.Has1FSCustomAttributes)
                            {
                                if (item.Reward.Attributes.SameSelected(reward.Attributes))
                                {
                                    // A merged quantity is not checked against MaxItemQuantity or
                                    // the point balance here; IsValidToAdd is the separate place
                                    // for the balance check.
                                    item.Quantity += quantity;
                                    return i;
                                }
                            }
                        }
                    }
                }

                //No Dup, so Create and add a new item.

                ShoppingCartItem newItem = Factory.CurrentFactory.CreateShoppingCartItem();
                newItem.Reward = reward;
                newItem.Quantity = quantity;

                int index = this.List.Add(newItem);
                MarkItemsForRushShipping();
                return index;
                
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", "Adding the item to the cart", true, false);
            }
        }

        /// <summary>
        /// Adds the specified reward to this ShoppingCart.
        /// </summary>
        /// <param name="rewardId">The identifier of the reward</param>
        /// <param name="quantity">The desired quantity.</param>
        /// <returns>Integer, 0-based index to the duplicate item or new item added.</returns>
        public virtual int Add(int rewardId, int quantity)
        {
            string WorkingStep = "";
            
            try
            {
            

                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                WorkingStep = String.Concat("Loading reward with reward id ", rewardId);
                Reward reward = Catalog.Factory.CurrentFactory.CreateReward();
                reward.Load(rewardId);
                // A failed load is reported as messageNumber 1000 with the reward's own text, code
                // and parameters, and returns 0, the same value as a success at index 0.
                if (reward.MessageNumber != 0)
                {
                    messageNumber = 1000;
                    messageText = reward.MessageText;
                    messageCode = reward.MessageCode;
                    // This assigns the reward's parameter collection itself, so later Clear()
                    // calls on messageParams also clear the reward's parameters.
                    messageParams = reward.MessageParams;
                    return 0;
                }

                WorkingStep = "Adding reward to cart";

                return Add(reward, quantity);
                
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");

                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingStep, true, false);
            }
        }

        /// <summary>
        /// Clears this ShoppingCart collection and resets all related context properties.
        /// </summary>
        public virtual void Clear()
        {
            string WorkingCall = "";
            
            try
            {
               
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                WorkingCall = "Clearing ShoppingCart Items";
                this.List.Clear();

                // Clear resets rushShipFlag but not additionalChargesFlag, MaxItemQuantity,
                // CustomerId, CreditCard or IsAddressSavedForEdit; those values survive into the
                // next use of the cart.
                this.rushShipFlag = false;

                shippingLastName = "";
                shippingFirstName = "";
                shippingCity = "";
                shippingAddress1 = "";
                shippingAddress2 = "";
                shippingStateProv = "";
                shippingCountryCode = "";
                shippingTelephone = "";
                shippingPostalCode = "";
                shippingEmailAddress = "";
            }

            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingCall, true, false);
            }
        }

        /// <summary>
        /// Removes the item at the specified index and re-marks the remaining items for rush shipping.
        /// </summary>
        /// <param name="itemIndex">The 0-based index of the item to remove.</param>
        public virtual void RemoveAt(int itemIndex)
        {
            string WorkingCall = "";

            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                WorkingCall = "Removing shopping cart item from index: " + itemIndex.ToString();
                this.List.RemoveAt(itemIndex);
                MarkItemsForRushShipping();
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingCall, true, false);
            }
        }



        #region CompareTo method

        /// <summary>
        /// Compares two shopping cart items according to the configured sort options.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns>The result of the first sort option that distinguishes the items, otherwise 0.</returns>
        public override int Compare(object x, object y)
        {
            string WorkingCall = "";
            int returnVal = 0;

            try
            {
                WorkingCall = "Looping through sort options";
                foreach (SortOptions item in sortOptions)
                {
                    switch (item)
                    {
                        case SortOptions.RewardNameAsc:
                            returnVal = ((ShoppingCartItem)x).Reward.Name.CompareTo(((ShoppingCartItem)y).Reward.Name);
                            break;
                        case SortOptions.RewardNameDesc:
                            returnVal = ((ShoppingCartItem)y).Reward.Name.CompareTo(((ShoppingCartItem)x).Reward.Name);
                            break;
                        case SortOptions.RewardIdAsc:
                            returnVal = ((ShoppingCartItem)x).Reward.RewardId.CompareTo(((ShoppingCartItem)y).Reward.RewardId);
                            break;
                        case SortOptions.RewardIdDesc:
                            returnVal = ((ShoppingCartItem)y).Reward.RewardId.CompareTo(((ShoppingCartItem)x).Reward.RewardId);
                            break;
                    }

                    // If we reach this point and the value is not 0, then we know that item was the desired sorted position
                    if (returnVal != 0)
                    {
                        break;
                    }
                }

                return returnVal;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingCall, true, false);
            }
        }

        /// <summary>
        /// Defines the sort options available for the items in this ShoppingCart.
        /// </summary>
        public enum SortOptions : int
        {
            RewardNameAsc = 1,
            RewardNameDesc = 2,
            RewardIdAsc = 3,
            RewardIdDesc = 4,
        }

        #endregion



        // Manage Additional Fees
        protected bool additionalChargesFlag = false;



        #region Manage Additional Fees

        /// <summary>
        /// Determines of any item in this cart has a addition payment associated with it.
        /// </summary>
        /// <remarks>
        /// Additional payment includes fees for transportation charges and handling charges.
        /// </remarks>
        public virtual void MarkItemsForAdditionalCharges()
        {
            string WorkingStep = "";

            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                // The charge flag stays set only while at least one item carries additional fees.
                // Once such items are gone, the flag is forced back to false even if it was set
                // earlier.
                this.additionalChargesFlag = (AddlFeeItemInCart) ? additionalChargesFlag : false;
                
                WorkingStep = "Loading pgm variable to determine if additional payments are paid with points or dollars";
                AppConfig appConfig = AppConfig.GetInstance();

                // The program variable must parse as a Boolean. Any other text makes
                // Convert.ToBoolean throw, and the exception is wrapped with the current
                // WorkingStep.
                bool chargeInDollars = Convert.ToBoolean(appConfig.GetProgramVariable("AddlFeesUsingCreditCardFl"));

                WorkingStep = "Marking each item in cart for additional payment";

                foreach(ShoppingCartItem item in this.InnerList)
                {
                    item.AdditionalChargesFlag = additionalChargesFlag;
                    if (this.additionalChargesFlag)
                    {
                        if (chargeInDollars)
                            item.AdditionalChargesPointTypeCode = PointTypeCodes.Dollars;
                        else
                            item.AdditionalChargesPointTypeCode = PointTypeCodes.Primary;
                    }
                    else
                    {
                        // Items that are not charged still get Primary as their point type, so a
                        // previous Dollars setting never lingers on an item.
                        item.AdditionalChargesPointTypeCode = PointTypeCodes.Primary;
                    }
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingStep, true, false);
            }
        }

        #endregion

        #region Manage Rush Ship

        /// <summary>
        /// Marks all of the shopping cart items when at least one item is marked for rush shipping
        /// and vice versa.
        /// </summary>
        public virtual void MarkItemsForRushShipping()
        {
            string WorkingStep = "";

            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                bool certAlreadyHasRushShipFee = false;

                // The rush flag stays set only while some item can actually be rush shipped: it
                // has rush fees, its reward's rush flag is on and it has a non-empty method name.
                // Otherwise the flag is forced off for the cart.
                this.rushShipFlag = (RushShippingItemInCart) ? rushShipFlag : false;

                WorkingStep = "Loading pgm variable to determine if rush shipping is paid with points or dollars";
                AppConfig appConfig = AppConfig.GetInstance();

                bool chargeInDollars = Convert.ToBoolean(appConfig.GetProgramVariable("RushShipUsingCreditCardFl"));
       
                WorkingStep = "Marking each item in cart for rush shipping";
                foreach (ShoppingCartItem item in this.InnerList)
                {
                    // Every item shares the cart's flag, so rush shipping is all or nothing across
                    // the cart.
                    item.RushShipFlag = rushShipFlag;
                    if (rushShipFlag)
                    {
                        if (chargeInDollars)
                            item.RushShipFeePointTypeCode = PointTypeCodes.Dollars;
                        else
                            item.RushShipFeePointTypeCode = PointTypeCodes.Primary;

                        // Only the first certificate item in list order is charged the certificate
                        // rush fee. With three certificates and rush on, only the earliest has
                        // ChargeCertificateRushShipFee set to true. When rush is off this field
                        // and the point type are left as they were.
                        item.ChargeCertificateRushShipFee = false;
                        if (!certAlreadyHasRushShipFee && item.Reward.IsCertificate)
                        {
                            item.ChargeCertificateRushShipFee = true;
                            certAlreadyHasRushShipFee = true;
                        }
                    }
                }
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingStep, true, false);
            }
        }

        #endregion

        #region " Behavior Methods "

        #region Perform Cart Validation


        /// <SUMMARY>
        /// Determines if this shopping cart can be added to.
        /// </SUMMARY>
        /// <PARAM name="account">The account using this shopping cart.</PARAM>
        /// <PARAM name="reward">The reward that should be added to this cart.</PARAM>
        /// <PARAM name="quantity">The quantity to add.</PARAM>
        /// <RETURNS>Boolean indicating whether quantity can be added.</RETURNS>
        public bool IsValidToAdd(Account account, Reward reward, int quantity)
        {
            string WorkingStep = "";

            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                //Check account status.
                WorkingStep = "Checking Customer Status";

                if (account.Enrollment.RedeemFlag == false)
                {
                    messageText = "This account cannot redeem for rewards.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.AccountNotValid";
                    messageNumber = Messages.RedeemNotPermitted;
                    return false;
                }

                //Check reward available.
                WorkingStep = "Checking the reward availability";
                if (!reward.IsAvailable)
                {
                    messageText = reward.MessageText;
                    messageNumber = Messages.ItemUnavailable;
                    messageCode = reward.MessageCode;
                    messageParams = reward.MessageParams;
                    return false;
                }

                //Check sufficient points.
                WorkingStep = "Checking point balance.";
                // This is the per-reward balance check. The next check also subtracts what the
                // cart already holds: with 1000 available, 600 already in the cart and a reward of
                // 300 × 2, this one passes (600 ≤ 1000) but the next fails (600 > 400).
                if (reward.Points * quantity > account.AvailablePoints)
                {
                    messageText = "This account does not have enough points to order this item.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.InsufficientPoints";
                    messageNumber = Messages.InsufficientPoints;
                    return false;
                }

                //Check sufficient points remaining before proceeding with checks that hit the DB.
                if (reward.Points * quantity > (account.AvailablePoints - this.ProductTotal))
                {
                    messageText = "This account does not have enough points left to order this item. Please review the cart contents.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.InsufficientRemainingPoints";
                    messageNumber = Messages.InsufficientPoints;
                    return false;
                }

                //Check reward segment.
                WorkingStep = "Checking Segment";
                if (!reward.IsValidSegmentForAccount(account))
                {
                    messageText = "This item is not assigned to the customer's reward program.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.SegmentNotValid";
                    messageNumber = Messages.ItemNotInAccountSegment;
                    return false;
                }

                // The gift-code checks apply only when the current customer's gift code is tied to
                // an account (AccountID ≠ 0). Redeemed, Declined and Expired each produce their
                // own message code.
                if (account.CurrentCustomer.CurrentGiftCode.AccountID != 0 && account.CurrentCustomer.CurrentGiftCode.Status == GiftCode.GiftStatus.Redeemed)
                {
                    messageText = "This item has been redeemed.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.AlreadyRedeemed";
                    messageNumber = Messages.RedeemNotPermitted;
                    return false;
                }

                if (account.CurrentCustomer.CurrentGiftCode.AccountID != 0 && account.CurrentCustomer.CurrentGiftCode.Status == GiftCode.GiftStatus.Declined)
                {
                    messageText = "This item has been declined.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.Declined";
                    messageNumber = Messages.RedeemNotPermitted;
                    return false;
                }

                if (account.CurrentCustomer.CurrentGiftCode.AccountID != 0 && account.CurrentCustomer.CurrentGiftCode.Status == GiftCode.GiftStatus.Expired)
                {
                    messageText = "This item has expired.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.Expired";
                    messageNumber = Messages.RedeemNotPermitted;
                    return false;
                }

                // With an account-linked gift code, a reward with TierID 0 is refused, and so is
                // any reward whose tier is above the gift code's tier. Equal or lower tiers pass.
                if (reward.TierID == 0 && account.CurrentCustomer.CurrentGiftCode.AccountID != 0)
                {
                    messageText = "This award cannot be redeemed";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.NotValidAward";
                    messageNumber = Messages.RedeemNotPermitted;
                    return false;
                }
                if (reward.TierID > account.CurrentCustomer.CurrentGiftCode.TierID && account.CurrentCustomer.CurrentGiftCode.AccountID != 0)
                {
                    messageText = "This award cannot be redeemed";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidToAdd.NotAbletoRedeem";
                    messageNumber = Messages.RedeemNotPermitted;
                    return false;
                }
                
                return true;
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingStep, true, false);
            }
        }


        /// <summary>
        /// Determines if this ShoppingCart is valid for saving as a pending order.
        /// </summary>
        /// <returns>Boolean value indicating whether the cart can be saved as a pending order.</returns>
        public virtual bool IsValidForSave()
        {
            string WorkingStep = "";

            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                foreach (ShoppingCartItem item in this)
                {
                    WorkingStep = "Investigating shopping cart item for a null reward record";
                    // A null reward fails at once with messageNumber 100. The first unavailable
                    // reward stops the scan and reports that reward's own message.
                    if (item.Reward != null)
                    {
                        //Check reward available.
                        WorkingStep = "Investigating shopping cart item for a discontinued reward record";
                        if (!item.Reward.IsAvailable)
                        {
                            messageText = item.Reward.MessageText;
                            messageCode = item.Reward.MessageCode;
                            messageParams = item.Reward.MessageParams;
                            messageNumber = Messages.ItemUnavailable;
                            return false;
                        }
                    }
                    else
                    {
                        messageText = "There is at least one item in the cart that has no reward record.";
                        messageCode = "Business.Commerce.ShoppingCart.IsValidForSave.RewardNotSpecified";
                        messageNumber = 100;
                        return false;
                    }
                }

                return true;
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingStep, true, false);
            }
        }

        #region Messages

        /// <summary>
        /// Defines message return options specific to the ShoppingCart object.
        /// </summary>
        /// <example>
        /// if (myShoppingCart.IsValidToAdd == false)
        /// {
        ///     if (this.messageNumber = ShoppingCart.Messages.InsufficientPoints)
        ///     {
        ///         //points not sufficient
        ///     }
        ///     else if (this.messageNumber = ShoppingCart.Messages.ItemUnavailable)
        ///     {
        ///         //cannot add this reward
        ///     }                
        /// }
        /// </example>
        new public class Messages : VaultCollectionBase.Messages
        {
            /// <summary>
            /// The account cannot afford to add the item(s) to the ShoppingCart.
            /// </summary>
            public const int InsufficientPoints = 2000;
            /// <summary>
            /// The item cannot be purchased for some other reason.
            /// </summary>
            public const int ItemUnavailable = 2001;
            /// <summary>
            /// The item is not assigned to the account's segment.
            /// </summary>
            public const int ItemNotInAccountSegment = 2002;
            /// <summary>
            /// Customer cannot redeem for rewards
            /// </summary>
            public const int RedeemNotPermitted = 2003;
        }//Messages Class

        #endregion


        /// <SUMMARY>
        /// Determines if this cart contains the Travel Reward type
        /// </SUMMARY>
        /// <RETURNS>Boolean indicating whether cart contains Travel reward type</RETURNS>
        public bool ContainsTravelItem()
        {
            string WorkingStep = "";

            try
            {
                //Clear message details.
                messageText = "";
                messageNumber = 0;
                messageCode = "";
                messageParams.Clear();

                for (int i = 0; i < this.Count; i++)
                {
                    WorkingStep = "Getting the next cart item.";
                    ShoppingCartItem item = this[i];

                    WorkingStep = "Getting the reward from the cart item.";
                    Reward reward = item.Reward;
                    
                    WorkingStep = "Creating a new reward type.";
                    RewardType rewardType = Catalog.Factory.CurrentFactory.CreateRewardType();

                    WorkingStep = "Loading the next reward type.";
                    // The loaded reward type is used only to confirm that it exists; a failed load
                    // throws instead of returning false. The travel test itself reads
                    // reward.IsTravelAward.
                    rewardType.Load(reward.RewardTypeId);
                    if (rewardType.MessageNumber != 0)
                    {
                        // This throw is caught by the VaultException handler below, which calls
                        // Handle and rethrows.
                        throw new VaultException("Reward type for an existing cart item could not be determined.");
                    }

                    if (reward.IsTravelAward)
                        return true;
                }

                return false;
            }
            catch (VaultException ex)
            {
                ex.Handle(ex, "");
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VaultException(ex, "", WorkingStep, true, false);
            }
        }

        #endregion // Perform Validation

        #region Maintenance

        /// <summary>
        /// Recalculates point conversion values for each item and makes sure every required,
        /// non-displayable custom attribute is present, then persists the item custom attributes.
        /// </summary>
        public virtual void UpdateShoppingCartItemAttributes()
        {
            foreach (ShoppingCartItem item in this.List)
            {
                RewardCustomAttributeDisplay requiredAttribute = null;
                bool attributeFound = false;

                foreach (RewardCustomAttribute currentCustomAttribute in item.Reward.CustomAttributes)
                {
                    // Points for point-conversion rewards are recomputed from the item's stored
                    // value. If more than one matching attribute exists, the last one wins.
                    if (currentCustomAttribute.GetType() == typeof(RewardCustomAttributePointConversion))
                    {
                        foreach (ShoppingCartItemCustomAttribute sci in item.ItemCustomAttributes)
                        {
                            if (sci.RewardCustomAttributeId == currentCustomAttribute.RewardCustomAttributeId)
                            {
                                item.Reward.Points = ((RewardCustomAttributePointConversion)currentCustomAttribute).CalculatePointsNeeded(Convert.ToDecimal(sci.CustomAttributevalue));
                            }
                        }
                    }

                    if (currentCustomAttribute.GetType() == typeof(RewardCustomAttributeDisplay) ||
                        currentCustomAttribute.GetType() == typeof(RewardCustomAttributePointConversion))
                    {
                        RewardCustomAttributeDisplay displayAttribute = (RewardCustomAttributeDisplay)currentCustomAttribute;
                        if (displayAttribute.RequiredFl && !displayAttribute.OnlineDisplayable)
                        {
                            // Only the last required, non-displayable attribute is kept. If a
                            // reward has several, only that last one is given a default when it is
                            // missing.
                            requiredAttribute = displayAttribute;
                        }
                    }
                }

                if (requiredAttribute != null)
                {
                    foreach (ShoppingCartItemCustomAttribute sci in item.ItemCustomAttributes)
                    {
                        if (sci.RewardCustomAttributeId == requiredAttribute.RewardCustomAttributeId)
                        {
                            attributeFound = true;
                            break;
                        }
                    }
                }

                if (!attributeFound && requiredAttribute != null)
                {
                    ShoppingCartItemCustomAttribute newItemCustomAttribute = new ShoppingCartItemCustomAttribute();
                    newItemCustomAttribute.RewardCustomAttributeId = requiredAttribute.RewardCustomAttributeId;
                    newItemCustomAttribute.CustomAttributevalue = requiredAttribute.DefaultValue;
                    newItemCustomAttribute.ShoppingCartItemId = item.ShoppingCartItemId;
                    item.ItemCustomAttributes.Add(newItemCustomAttribute);
                }

                // Persist runs for every item, including items where nothing was added.
                item.ItemCustomAttributes.Persist();
            }
        }

        /// <summary>
        /// Loads the stored customizations for each item in this ShoppingCart.
        /// </summary>
        public virtual void UpdateShoppingCartItemCustomizations()
        {
            foreach (ShoppingCartItem item in this.List)
            {
                ShoppingCartItemCustomizations customizations = Factory.CurrentFactory.CreateShoppingCartItemCustomizations();
                // Each item triggers its own load, filtered by its ShoppingCartItemId, so this
                // makes one round trip per item.
                customizations.Filter.Add(ShoppingCartItemCustomizations.FilterOptions.ShoppingCartItemId, item.ShoppingCartItemId);
                customizations.Load();
                item.OrderItemCustomizations = customizations;
            }
        }

        /// <SUMMARY>
        /// If specified a travel type reward item is added the ShoppingCart to 
        /// an ShoppingCart that is empty. If this is not applicable, then the reward 
        /// is not verified against other items in the cart.
        /// </SUMMARY>
        /// <PARAM name="reward">The Reward to be verified.</PARAM>
        /// <RETURNS>Boolean indicating whether item is a valid reward for this shopping cart.</RETURNS>
        protected bool IsValidReward(Reward reward)
        {
            //Assumes that messageText and messageNumber have been initialized
            if (this.Count > 0)
            {
                //Validate that we know what kind of reward we've been passed.
                RewardType type = Catalog.Factory.CurrentFactory.CreateRewardType();
                // Each call loads a reward type for the incoming reward and for every cart item,
                // so its cost grows with the cart size.
                type.Load(reward.RewardTypeId);
                if (type.MessageNumber != 0)
                {
                    messageNumber = 1000;
                    messageText = "The reward must have a known RewardType assigned.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidReward.RewardTypeNotSpecified";
                    return false;
                }

                if (reward.IsTravelAward)
                {
                    messageNumber = 1000;
                    messageText = "Cannot add a travel reward to the cart, when there are already other items in the cart.";
                    messageCode = "Business.Commerce.ShoppingCart.IsValidReward.AddTravelReward";
                    return false;
                }
                
                //Validate that no existing cart items are Travel or Travel related.
                for (int i = 0;  i < this.Count; i++)
                {
                    ShoppingCartItem item = this[i];
                    Reward currentReward = item.Reward;
                    RewardType currentRewardType = Catalog.Factory.CurrentFactory.CreateRewardType();
                    currentRewardType.Load(currentReward.RewardTypeId);
                    if (currentRewardType.MessageNumber != 0)
                    {
                        messageNumber = 1000;
                        messageText = "reward type for an existing cart item could not be determined.";
                        messageCode = "Business.Commerce.ShoppingCart.IsValidReward.RewardTypeNotValid";
                        return false;
                    }

                    if (currentReward.IsTravelAward)
                    {
                        messageNumber = 1000;
                        messageText = "Cannot add another reward to the cart, when there is already a travel item in the cart.";
                        messageCode = "Business.Commerce.ShoppingCart.IsValidReward.TravelRewardFound";
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion // Maintenance
        #endregion
        #endregion // Methods
    }
}
