namespace RaldaRel.Commercial.Core
{
    /// <summary>
    /// Order statuses the pipeline sets, by their numbers in RENBELIX_OrderStatus_lkp.
    /// </summary>
    public enum KnownOrderStatus
    {
        Completed = 7,
        Problem = 99
    }

    /// <summary>
    /// Order statuses by their numbers in RENBELIX_OrderStatus_lkp, as KnownOrderStatus.
    /// </summary>
    public enum OrderStatusType
    {
        Completed = KnownOrderStatus.Completed
    }
}
