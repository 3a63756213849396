// STAND-IN: the fulfilment part of the Obvifen Loyalty product (namespace
// Obvifen.Loyalty.Core.Business.Fulfillment) is another product's code and can't be had here.
// OrderDetail (src/Commerce/OrderDetail.cs) names the namespace in a using directive but takes no
// type from it, so this stand-in only declares the namespace.
namespace Obvifen.Loyalty.Core.Business.Fulfillment
{
}
