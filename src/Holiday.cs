/*
 * Pairs an event name with its date; unlike Country, both can change after creation.
 */
using System;

namespace VeldeRix.SharePointHolidayLoader
{
    class Holiday
    {
        public Holiday(string name, DateTime date)
        {
            Event = name;
            Date = date;
        }

        public string Event { get; set; }
        public DateTime Date { get; set; }
    }
}
