namespace Quabemex
{
    //calendar operations interval
    public enum eCalendarOperationsInterval
    {
        /// <summary>
        /// Month or year scope for calendar operations.
        /// </summary>
        coiMonth = 0,
        coiYear = 1,
    }

    //calendar selection operations
    public enum eCalendarOperationsType
    {
        /// <summary>
        /// Selection operations on calendar entries.
        /// </summary>
        cotSelectAll = 0,
        cotDeselectAll = 1,
        cotInvertSelection = 2,
    }
}
