/*
 * Stores holidays in the order they were added; callers can only add holidays and enumerate them.
 * Each enumeration gets its own enumerator over the same list, so several loops can run at once
 * without interfering.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VeldeRix.SharePointHolidayLoader
{
    class HolidayList : IEnumerable<Holiday>
    {
        private readonly IList<Holiday> holidays = new List<Holiday>();

        public IEnumerator<Holiday> GetEnumerator()
        {
            return new HolidayListEnumerator(holidays);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new HolidayListEnumerator(holidays);
        }

        internal void Add(string name, DateTime date)
        {
            holidays.Add(new Holiday(name, date));
        }

        private class HolidayListEnumerator : IEnumerator<Holiday>
        {
            private readonly IList<Holiday> holidays;
            /// <summary>
            /// Starts before the first item, so Current is only valid after MoveNext has returned
            /// true.
            /// </summary>
            private int position = -1;

            public HolidayListEnumerator(IList<Holiday> holidays) {
                this.holidays = holidays;
            }

            public Holiday Current { get { return holidays[position]; } }

            public void Dispose() { }

            object IEnumerator.Current { get { return holidays[position]; } }

            public bool MoveNext()
            {
                position++;
                // The position keeps growing past the end, so Reset is needed before the
                // enumerator is reused. Holidays added during enumeration are picked up because
                // Count is read on every step.
                return position < holidays.Count;
            }

            public void Reset()
            {
                position = -1;
            }
        }
    }
}
