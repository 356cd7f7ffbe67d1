using System;

namespace MideLix.CosplayCafe.Management
{
    /// <summary>
    /// The sales of one day, for a group or in total
    /// </summary>
    [Serializable]
    public struct SalesData
    {
        /// <summary>
        /// Whole-number amounts for one day; nothing here derives totalProfit from the other
        /// fields.
        /// </summary>
        public int customerCount;
        public int coffeeSales;
        public int snackSales;
        public int totalTips;
        public int totalProfit;
    }
}
