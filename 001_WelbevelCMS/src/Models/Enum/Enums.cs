/*
 * Nested as Enums.DayOfWeek, apart from System.DayOfWeek; both number the days 0 to 6 from Sunday,
 * so casts between them keep the day.
 */
using System;

namespace Welbevel.CMS.Models.Enum
{
    public class Enums
    {
        public enum DayOfWeek
        {
            Sunday = 0,
            Monday = 1,
            Tuesday = 2,
            Wednesday = 3,
            Thursday = 4,
            Friday = 5,
            Saturday = 6
        }
    }
}
