/*
 * Keeps countries in the order they were added. They can be reached by position, by name
 * (case-insensitive under the current culture) or through a forward-only enumerator. Each call to
 * GetEnumerator creates a new enumerator over the same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VeldeRix.SharePointHolidayLoader
{
    class CountryList : IEnumerable<Country>
    {
        private readonly IList<Country> countries = new List<Country>();

        public Country this[int index]
        {
            get
            {
                return countries[index];
            }
        }

        public Country this[string name]
        {
            get
            {
                // Single throws when no country matches the name, or when several do, so duplicate
                // names in the file make lookup by name fail.
                return (from c in countries where c.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase) select c).Single();
            }
        }

        public IEnumerator<Country> GetEnumerator() { return new CountryListEnumerator(countries); }
        IEnumerator IEnumerable.GetEnumerator() { return new CountryListEnumerator(countries); }

        internal void Add(Country country)
        {
            countries.Add(country);
        }

        private class CountryListEnumerator : IEnumerator<Country>
        {
            private readonly IList<Country> countries;
            /// <summary>
            /// Starts before the first item, so MoveNext must run before Current is read.
            /// </summary>
            private int position = -1;

            public CountryListEnumerator(IList<Country> countries) { this.countries = countries; }

            public Country Current { get { return countries[position]; } }

            public void Dispose() { }

            object IEnumerator.Current { get { return countries[position]; } }

            public bool MoveNext()
            {
                position++;
                // Count is read again on each step, so a country added during a loop is still
                // visited.
                return position < countries.Count;
            }

            public void Reset()
            {
                position = -1;
            }
        }
    }
}
