namespace Obvifen.PRIVAVEX.Vault.Core.Business.BusinessValueTypes
{
	// The value types shared across the business areas. CommerceValueTypes.cs names this
	// namespace but uses none of its types, so it holds none yet.
}
