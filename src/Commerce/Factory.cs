using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Obvifen.PRIVAVEX.Vault.Toolkit;
using Obvifen.PRIVAVEX.DataAccess;
using CustomerWebBusiness;

namespace Obvifen.PRIVAVEX.Vault.Core.Business
{
    namespace Commerce
    {
        /// <summary>
        /// Provides ALL classes within this package
        /// </summary>
        public class Factory
        {
            /// <summary>
            /// Process-wide slot read by every caller in the AppDomain. Under ASP.NET that means
            /// every request, so swapping it changes what all later Create calls return.
            /// </summary>
            private static Factory currentFactory = null;

            /// <summary>
            /// Protected so callers go through CurrentFactory, while subclasses can still derive
            /// and override the virtual Create methods.
            /// </summary>
            protected Factory()
            {
            }

            /// <summary>
            /// The static constructor runs before the first access to any static member.
            /// GetCurrentFactory therefore already sees a default instance even if no one has
            /// assigned a factory.
            /// </summary>
            static Factory()
            {
                // Passes through SetCurrentFactory(null), which installs a plain Factory rather
                // than leaving the slot empty.
                SetCurrentFactoryToDefault();
            }

            /// <summary>
            /// Gets the current factory instance
            /// </summary>
            public static Factory GetCurrentFactory()
            {
                // Any failure, including the empty-slot check below, reaches the caller as a
                // VaultException wrapping the cause.
                try
                {
                    // Every assignment path shown replaces null with a new Factory, so the slot is
                    // filled once the static constructor has run.
                    if (currentFactory == null) throw new Exception("Commerce.Factory has not been created.");
                    return currentFactory;
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", "Getting the factory instance.");
                }
            }
            /// <summary>
            /// Sets the current factory
            /// </summary>
            /// <param name="factory">factory</param>
            public static void SetCurrentFactory(Factory factory)
            {
                try 
                {
                    // Null is read as "reset to default", not as "clear". Assigning CurrentFactory
                    // = null leaves a working base Factory in place.
                    if (factory == null)
                    {
                        currentFactory = new Factory();
                    }
                    else
                    {
                        // The instance is stored by reference, so state the subclass holds is
                        // shared by all users of CurrentFactory.
                        currentFactory = factory;
                    }
                }
                catch (Exception x)
                {
                    // Only construction of the base Factory can throw here; a plain reference
                    // assignment does not.
                    throw new VaultException(x, "", "Assigning the factory.");
                }
            }
            /// <summary>
            /// Gets or sets the current factory instance
            /// </summary>
            public static Factory CurrentFactory
            {
                // Property form of GetCurrentFactory, so reads get the same exception wrapping.
                get { return GetCurrentFactory(); }
                // Property form of SetCurrentFactory; null resets to the default rather than
                // storing null.
                set { SetCurrentFactory(value); }
            }
            /// <summary>
            /// Sets the current factory instance to the default instance of this class.
            /// </summary>
            public static void SetCurrentFactoryToDefault()
            {
                // Delegates to SetCurrentFactory, which has its own catch. A failure therefore
                // comes out as a VaultException nested inside another VaultException, and callers
                // must unwrap two levels to reach the cause.
                try
                {
                    // Null is the agreed signal for "use the base Factory"; see SetCurrentFactory.
                    SetCurrentFactory(null);
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", "Resetting the factory.");
                }
            }
            
            /// <summary>
            /// Create an instance of the Order class.
            /// </summary>
            public virtual Order CreateOrder()
            {
                // Every Create method follows this pattern: construct, and on failure wrap the
                // cause in a VaultException whose text names the concrete factory type.
                try
                {
                    return new Order();
                }
                catch (Exception x)
                {
                    // GetType() reports the runtime type, so with a subclass installed the message
                    // names the subclass, not Factory. For example, a derived factory shows its
                    // own full name before the colon.
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Order instance.");
                }
            }
            /// <summary>
            /// Create an instance of the Order class.
            /// </summary>
            public virtual Order CreateOrder(int orderId)
            {
                try
                {
                    // Constructor exceptions for this ID, such as a lookup failure inside Order,
                    // surface wrapped rather than raw.
                    return new Order(orderId);
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Order instance with unique ID.");
                }
            }
            /// <summary>
            /// Create an instance of the Order class where we pass the cart in as a parameter.
            /// </summary>
            public virtual Order CreateOrder(ShoppingCart cart)
            {
                try
                {
                    // The cart is handed to Order as is; this method adds no null check, so
                    // behaviour on a null cart is Order's own.
                    return new Order(cart);
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Order instance with cart assignment.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderDetail class.
            /// </summary>
            public virtual OrderDetail CreateOrderDetail()
            {
                try
                {
                    return new OrderDetail();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetail instance.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderDetail class.
            /// </summary>
            public virtual OrderDetail CreateOrderDetail(int orderId, int quantity, decimal points, int rewardId, string orderStatusCode, int customerId, string shipMethodCode)
            {
                try
                {
                    // Arguments are forwarded in the same order the OrderDetail constructor takes
                    // them. Keep this order when overriding, because the two int pairs and two
                    // string codes would compile even if swapped.
                    return new OrderDetail(orderId, quantity, points, rewardId, orderStatusCode, customerId, shipMethodCode);
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetail instance with order ID and other assignment.");
                }
            }
            /// <summary>
            /// Create an instance of the VaultFilter class based on the OrderDetails.FilterOptions Enumerator.
            /// </summary>
            /// <returns>
            /// The created instance of the OrderDetails VaultFilter class.
            /// </returns>
            public virtual VaultFilter CreateOrderDetailsFilter()
            {
                try
                {
                    // The filter is keyed by the enum type, so the criteria it accepts are the
                    // members of OrderDetails.FilterOptions.
                    return new VaultFilter(typeof(OrderDetails.FilterOptions));
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetails VaultFilter instance.");
                }
            }
            /// <summary>
            /// Create an instance of the VaultFilter class based on the OrderDetailHistories.FilterOptions Enumerator.
            /// </summary>
            /// <returns>
            /// The created instance of the OrderDetailHistories VaultFilter class.
            /// </returns>
            public virtual VaultFilter CreateOrderDetailHistoriesFilter()
            {
                try
                {
                    // Keyed by OrderDetailHistories.FilterOptions; a filter built here lists only
                    // that enum's options.
                    return new VaultFilter(typeof(OrderDetailHistories.FilterOptions));
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetailHistories VaultFilter instance.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderDetail class.
            /// </summary>
            public virtual OrderDetail CreateOrderDetail(int quantity, decimal points, int rewardInventoryId, string orderStatusCode, int accountId, string shipMethodCode)
            {
                try
                {
                    // This overload takes a reward inventory ID and account ID in place of order,
                    // reward and customer IDs. Both overloads carry six int, decimal or string
                    // values, so overload choice rests on argument count.
                    return new OrderDetail(quantity, points, rewardInventoryId, orderStatusCode, accountId, shipMethodCode);
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetail instance with quantity and other assignments.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderDetailHistory class.
            /// </summary>
            public virtual OrderDetailHistory CreateOrderDetailHistory()
            {
                try
                {
                    // Creates a single history entry; CreateOrderDetailHistories creates the
                    // collection type.
                    return new OrderDetailHistory();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetailHistory instance.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderDetailHistories class.
            /// </summary>
            public virtual OrderDetailHistories CreateOrderDetailHistories()
            {
                try
                {
                    return new OrderDetailHistories();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetailHistories instance.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderDetails class.
            /// </summary>
            public virtual OrderDetails CreateOrderDetails()
            {
                try
                {
                    return new OrderDetails();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetails instance.");
                }
            }
            /// <summary>
            /// Create an instance of the Orders class.
            /// </summary>
            public virtual Orders CreateOrders()
            {
                try
                {
                    return new Orders();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Orders instance.");
                }
            }
            /// <summary>
            /// Create an instance of the VaultFilter class based on the Orders.FilterOptions Enumerator.
            /// </summary>
            /// <returns>
            /// The created instance of the Orders VaultFilter class.
            /// </returns>
            public virtual VaultFilter CreateOrdersFilter()
            {
                try
                {
                    // Keyed by Orders.FilterOptions, the enum for the Orders collection.
                    return new VaultFilter(typeof(Orders.FilterOptions));
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetails VaultFilter instance.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderStatus class.
            /// </summary>
            public virtual OrderStatus CreateOrderStatus()
            {
                try
                {
                    // Single status; the OrderStatuses collection has its own Create method below.
                    return new OrderStatus();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Orders instance.");
                }
            }
            /// <summary>
            /// Create an instance of the OrderStatuses class.
            /// </summary>
            public virtual OrderStatuses CreateOrderStatuses()
            {
                try
                {
                    return new OrderStatuses();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Orders instance.");
                }
            }
            /// <summary>
            /// Create an instance of the Source class.
            /// </summary>
            public virtual Source CreateSource()
            {
                try
                {
                    // Single source record; Sources is the collection form.
                    return new Source();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Source instance.");
                }
            }
            /// <summary>
            /// Create an instance of the Sources class.
            /// </summary>
            public virtual Sources CreateSources()
            {
                try
                {
                    return new Sources();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating Sources instance.");
                }
            }
            /// <summary>
            /// Create an instance of the ReturnReason class.
            /// </summary>
            public virtual ReturnReason CreateReturnReason()
            {
                try
                {
                    // Single return reason; ReturnReasons is the collection form.
                    return new ReturnReason();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ReturnReason instance.");
                }
            }
            /// <summary>
            /// Create an instance of the ReturnReasons class.
            /// </summary>
            public virtual ReturnReasons CreateReturnReasons()
            {
                try
                {
                    return new ReturnReasons();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ReturnReason instance.");
                }
            }
            /// <summary>
            /// Create an instance of the ShippingMethod class.
            /// </summary>
            public virtual ShippingMethod CreateShippingMethod()
            {
                try
                {
                    // Single shipping method; ShippingMethods is the collection form.
                    return new ShippingMethod();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShippingMethod instance.");
                }
            }
            /// <summary>
            /// Create an instance of the ShippingMethods class.
            /// </summary>
            public virtual ShippingMethods CreateShippingMethods()
            {
                try
                {
                    return new ShippingMethods();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShippingMethods instance.");
                }
            }
            /// <summary>
            /// Create an instance of the Shopping Cart class.
            /// </summary>
            public virtual ShoppingCart CreateShoppingCart()
            {
                try
                {
                    // Parameterless; CreateOrder(ShoppingCart) is the place where a cart and an
                    // order meet.
                    return new ShoppingCart();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShoppingCart instance.");
                }
            }
            /// <summary>
            /// Create an instance of the Shopping Cart Item class.
            /// </summary>
            public virtual ShoppingCartItem CreateShoppingCartItem()
            {
                try
                {
                    // Item created standalone; attaching it to a cart is up to the caller.
                    return new ShoppingCartItem();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShoppingCartItem instance.");
                }
            }
            /// <summary>
            /// Create an instance of the ShoppingCartItemCustomAttributes class.
            /// </summary>
            public virtual ShoppingCartItemCustomAttributes CreateShoppingCartItemCustomAttributes()
            {
                try
                {
                    // Collection of custom attributes for a cart item. Filtering it uses
                    // CreateShoppingCartItemCustomAttributesFilter.
                    return new ShoppingCartItemCustomAttributes();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShoppingCartItemCustomAttributes instance.");
                }
            }
            /// <summary>
            /// Create an instance of the ShoppingCartItemCustomAttribute class.
            /// </summary>
            public virtual ShoppingCartItemCustomAttribute CreateShoppingCartItemCustomAttribute()
            {
                try
                {
                    // Single custom attribute, separate from the customization types further down.
                    return new ShoppingCartItemCustomAttribute();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShoppingCartItemCustomAttribute instance.");
                }
            }
            /// <summary>
            /// Create an instance of the VaultFilter class based on the ShoppingCartItemCustomAttributes.FilterOptions Enumerator.
            /// </summary>
            /// <returns>
            /// The created instance of the ShoppingCartItemCustomAttributes VaultFilter class.
            /// </returns>
            public virtual VaultFilter CreateShoppingCartItemCustomAttributesFilter()
            {
                try
                {
                    // Keyed by ShoppingCartItemCustomAttributes.FilterOptions.
                    return new VaultFilter(typeof(ShoppingCartItemCustomAttributes.FilterOptions));
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShoppingCartItemCustomAttributes VaultFilter instance.");
                }
            }


            /// <summary>
            /// Creates an instance of the WishList class.
            /// </summary>
            /// <returns>
            /// The created instance of the WishList class.
            /// </returns>
            public virtual WishList CreateWishList()
            {
                try
                {
                    // Wish list container; items come from CreateWishListItem.
                    return new WishList();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating WishList instance.");
                }
            }
            /// <summary>
            /// Creates an instance of the WishListItem class.
            /// </summary>
            /// <returns>
            /// The created instance of the WishListItem class.
            /// </returns>
            public virtual WishListItem CreateWishListItem()
            {
                try
                {
                    // Wish list entry created standalone; the caller attaches it to a WishList.
                    return new WishListItem();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating WishListItem instance.");
                }
            }
            /// <summary>
            /// Create an instance of the VaultFilter class based on the WishList.FilterOptions Enumerator.
            /// </summary>
            /// <returns>
            /// The created instance of the WishList VaultFilter class.
            /// </returns>
            public virtual VaultFilter CreateWishListFilter()
            {
                try
                {
                    // Keyed by WishList.FilterOptions, an enum on the single WishList type rather
                    // than on a collection.
                    return new VaultFilter(typeof(WishList.FilterOptions));
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating WishList VaultFilter instance.");
                }
            }

            /// <summary>
            /// Create an instance of the VaultFilter class based on the OrderDetailPaymentDetailHistories.FilterOptions Enumerator.
            /// </summary>
            /// <returns>
            /// The created instance of the OrderDetailPaymentDetailHistories VaultFilter class.
            /// </returns>
            public virtual VaultFilter CreateOrderDetailPaymentDetailHistoriesFilter()
            {
                try
                {
                    // Keyed by OrderDetailPaymentDetailHistories.FilterOptions, for searching
                    // payment history collections.
                    return new VaultFilter(typeof(OrderDetailPaymentDetailHistories.FilterOptions));
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetailPaymentDetailHistories VaultFilter instance.");
                }
            }
            /// <summary>
            /// Creates an instance of the OrderDetailPaymentDetailHistories object.
            /// </summary>
            /// <returns>
            /// The created instance of the OrderDetailPaymentDetailHistories object.
            /// </returns>
            public virtual OrderDetailPaymentDetailHistories CreateOrderDetailPaymentDetailHistoriess()
            {
                try
                {
                    // Collection form; overrides must use this exact method name, including its
                    // spelling, to take effect.
                    return new OrderDetailPaymentDetailHistories();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetailPaymentDetailHistories instance.");
                }
            }
            /// <summary>
            /// Creates an instance of the OrderDetailPaymentDetailHistory object.
            /// </summary>
            /// <returns>
            /// The created instance of the OrderDetailPaymentDetailHistory object.
            /// </returns>
            public virtual OrderDetailPaymentDetailHistory CreateOrderDetailPaymentDetailHistory()
            {
                try
                {
                    // Empty payment history record; the overload below builds one for a given ID.
                    return new OrderDetailPaymentDetailHistory();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetailPaymentDetailHistory instance.");
                }
            }
            /// <summary>
            /// Creates an instance of the OrderDetailPaymentDetailHistory object.
            /// </summary>
            /// <returns>
            /// The created instance of the OrderDetailPaymentDetailHistory object.
            /// </returns>
            public virtual OrderDetailPaymentDetailHistory CreateOrderDetailPaymentDetailHistory(int paymentHistoryId)
            {
                try
                {
                    // Builds the record for an existing payment history ID. Failures from that
                    // constructor arrive wrapped in a VaultException.
                    return new OrderDetailPaymentDetailHistory(paymentHistoryId);
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating OrderDetailPaymentDetailHistory instance.");
                }
            }

            /// <summary>
            /// Create an instance of the VaultFilter class based on the PmtRqstODPaymentHistAssociations.FilterOptions Enumerator.
            /// </summary>
            /// <returns>
            /// The created instance of the PmtRqstODPaymentHistAssociations VaultFilter class.
            /// </returns>
            public virtual VaultFilter CreatePmtRqstODPaymentHistAssociationsFilter()
            {
                try
                {
                    // Keyed by PmtRqstODPaymentHistAssociations.FilterOptions.
                    return new VaultFilter(typeof(PmtRqstODPaymentHistAssociations.FilterOptions));
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating PmtRqstODPaymentHistAssociations VaultFilter instance.");
                }
            }
            /// <summary>
            /// Create an instance of the PmtRqstODPaymentHistAssociation class.
            /// </summary>
            public virtual PmtRqstODPaymentHistAssociation CreatePmtRqstODPaymentHistAssociation()
            {
                try
                {
                    // Single association record; the plural type is the collection.
                    return new PmtRqstODPaymentHistAssociation();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating PmtRqstODPaymentHistAssociation instance.");
                }
            }
            /// <summary>
            /// Create an instance of the PmtRqstODPaymentHistAssociations object.
            /// </summary>
            /// <returns>
            /// The created instance of the PmtRqstODPaymentHistAssociations object.
            /// </returns>
            public virtual PmtRqstODPaymentHistAssociations CreatePmtRqstODPaymentHistAssociations()
            {
                try
                {
                    // Collection of association records, created empty.
                    return new PmtRqstODPaymentHistAssociations();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating PmtRqstODPaymentHistAssociations instance.");
                }
            }

            /// <summary>
            /// Create an instance of the Payment Credit Card class.
            /// </summary>
            public virtual PaymentCreditCard CreatePaymentCreditCard()
            {
                try
                {
                    // Empty credit-card payment; this factory fills in none of its values.
                    return new PaymentCreditCard();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating payment credit card instance.");
                }
            }


            /// <summary>
            /// Create an instance of the ShoppingCartItemCustomizations class.
            /// </summary>
            public virtual ShoppingCartItemCustomizations CreateShoppingCartItemCustomizations()
            {
                try
                {
                    // Customizations collection for a cart item, separate from the custom
                    // attribute types above.
                    return new ShoppingCartItemCustomizations();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShoppingCartItemCustomizations instance.");
                }
            }

            /// <summary>
            /// Create an instance of the ShoppingCartItemCustomization class.
            /// </summary>
            public virtual ShoppingCartItemCustomization CreateShoppingCartItemCustomization()
            {
                try
                {
                    // Single customization entry; the caller attaches it to a
                    // ShoppingCartItemCustomizations collection.
                    return new ShoppingCartItemCustomization();
                }
                catch (Exception x)
                {
                    throw new VaultException(x, "", this.GetType().FullName + ": " + "Creating ShoppingCartItemCustomization instance.");
                }
            }

        }
    }
}
