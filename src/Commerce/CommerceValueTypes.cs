/*
 * Defines commerce enumerations for order status, point categories, and whether rush-ship fees
 * display as currency or points.
 */
using Obvifen.PRIVAVEX.Vault.Core.Business.BusinessValueTypes;

namespace Obvifen.PRIVAVEX.Vault.Core.Business.Commerce
{
    /// <summary>
    /// Each status has an explicit value, so reordering members keeps their integers.
    /// </summary>
    public enum OrderStatusCodes
    {
        CanceledAdjusted = 0,

        Completed = 1,

        NeverReceived = 2,

        OPENDROP = 3,

        OrderCanceled = 4,

        OrderCanceledSystem = 5,

        Pending = 6,

        PendingRetCanceled = 7,

        Reissue = 8,

        ReturnCompleted = 9,

        Returned = 10,

        RETURNING = 11,

        ReturnPending = 12,

        Shipped = 13,

        ENTERED = 14,

        BACKORDR = 15
    }

    /// <summary>
    /// Implicit values: Other is 0, Primary 1, Dollars 2; reordering members changes them.
    /// </summary>
    public enum PointTypeCodes
    {
        Other,

        Primary,

        Dollars
    }

    public enum RushShipFeeDisplyPointTypes
    {
        Currency = 0,

        Points = 1
    }
}
