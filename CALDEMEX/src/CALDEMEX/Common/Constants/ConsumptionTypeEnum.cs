namespace CALDEMEX.Common.Constants
{
    /// <summary>
    /// Enumeration of all consumption types
    /// </summary>
    public enum ConsumptionTypeEnum
    {
        /// <summary>
        /// Unknown Consumption Type
        /// </summary>
        Unknown,

        /// <summary>
        /// Data Warehouse Storage
        /// </summary>
        DataWarehouseStorage,

        /// <summary>
        /// BlobStorage
        /// </summary>
        BlobStorage,
    }
}
