// STAND-IN: the customer web site's own business layer (namespace CustomerWebBusiness) is another
// product's code and can't be had here. Commerce's Factory (src/Commerce/Factory.cs) names the
// namespace in a using directive but takes no type from it, so this stand-in only declares the
// namespace.
namespace CustomerWebBusiness
{
}
