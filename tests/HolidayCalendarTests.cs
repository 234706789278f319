using System;
using System.IO;
using System.Linq;
using Xunit;

namespace VeldeRix.SharePointHolidayLoader.Tests
{
    public class HolidayCalendarTests
    {
        static HolidayCalendar LoadText(string text)
        {
            var fileName = Path.GetTempFileName();
            try
            {
                File.WriteAllText(fileName, text);
                return HolidayCalendar.Load(fileName);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        const string TwoCountries = "[Norway] 47\nNational Day, 2024/5/17\nChristmas Day, 2024/12/25\n[Sweden] 46\nNational Day, 2024/6/6\n";

        [Fact]
        public void LoadReadsCountriesAndHolidaysInFileOrder()
        {
            var calendar = LoadText(TwoCountries);

            Assert.Equal(new[] { "Norway", "Sweden" }, calendar.Countries.Select(c => c.Name));
            Assert.Equal(new[] { 47, 46 }, calendar.Countries.Select(c => c.ID));
            Assert.Equal(new[] { "National Day", "Christmas Day" }, calendar[0].Holidays.Select(h => h.Event));
            Assert.Equal(new[] { new DateTime(2024, 5, 17), new DateTime(2024, 12, 25) }, calendar[0].Holidays.Select(h => h.Date));
            Assert.Equal("National Day", calendar["sweden"].Holidays.Single().Event);
            Assert.Equal(new DateTime(2024, 6, 6), calendar["sweden"].Holidays.Single().Date);
            Assert.Same(calendar[1], calendar["SWEDEN"]);
            Assert.Equal(3, calendar.EventCount);
        }
    }
}
