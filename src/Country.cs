/*
 * Holds a country's name, numeric ID and the holidays loaded for it. The name and ID come from a
 * file header and cannot change after construction.
 */
using System;


namespace VeldeRix.SharePointHolidayLoader
{
    class Country
    {
        public Country(string name, int id)
        {
            Name = name;
            ID = id;
        }

        public string Name { get; private set; }
        public int ID { get; private set; }

        readonly HolidayList holidays = new HolidayList();
        public HolidayList Holidays { get { return holidays; } }

        internal void AddHoliday(string name, DateTime date)
        {
            holidays.Add(name, date);
        }
    }
}
