/*
 * Tests HolidayCalendar in two parts. The first checks how Load parses holiday text, which
 * LoadText writes to a temporary file first. PublishTests runs Publish against the in-memory
 * lists.asmx server and then inspects the items that server stored. xUnit makes a new PublishTests
 * instance for each test, so each test gets its own server on a fresh loopback port, and Dispose
 * stops it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using SharePointStub;
using Xunit;

namespace VeldeRix.SharePointHolidayLoader.Tests
{
    public class HolidayCalendarTests
    {
        /// <summary>
        /// Load takes a path, so the text goes through a temporary file, and finally deletes it
        /// even when Load throws.
        /// </summary>
        internal static HolidayCalendar LoadText(string text)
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

        /// <summary>
        /// Each country starts with a "[Name] ID" header line, followed by "Event, year/month/day"
        /// lines. Here Norway has two holidays and Sweden one, three in all.
        /// </summary>
        internal const string TwoCountries = "[Norway] 47\nNational Day, 2024/5/17\nChristmas Day, 2024/12/25\n[Sweden] 46\nNational Day, 2024/6/6\n";

        [Fact]
        public void LoadReadsCountriesAndHolidaysInFileOrder()
        {
            var calendar = LoadText(TwoCountries);

            Assert.Equal(new[] { "Norway", "Sweden" }, calendar.Countries.Select(c => c.Name));
            Assert.Equal(new[] { 47, 46 }, calendar.Countries.Select(c => c.ID));
            Assert.Equal(new[] { "National Day", "Christmas Day" }, calendar[0].Holidays.Select(h => h.Event));
            Assert.Equal(new[] { new DateTime(2024, 5, 17), new DateTime(2024, 12, 25) }, calendar[0].Holidays.Select(h => h.Date));
            // Countries can be looked up by name in any letter case, and the name and position
            // indexers return the same object.
            Assert.Equal("National Day", calendar["sweden"].Holidays.Single().Event);
            Assert.Equal(new DateTime(2024, 6, 6), calendar["sweden"].Holidays.Single().Date);
            Assert.Same(calendar[1], calendar["SWEDEN"]);
            Assert.Equal(3, calendar.EventCount);
        }

        [Fact]
        public void LoadSkipsLinesOutsideACountryAndImpossibleOrOutOfRangeDates()
        {
            // Expected trace: Preamble comes before any header and is dropped. "[Not a header]"
            // has no ID, so it is skipped and Christmas Day stays under Norway. 2023/2/29 does not
            // exist, and year 9000 is out of range.
            var calendar = LoadText("Preamble, 2024/1/1\n[Norway] 47\nNational Day, 2024/5/17\n[Not a header]\nChristmas Day, 2024/12/25\nLeap Day, 2023/2/29\nFar Future, 9000/1/1\n");

            Assert.Equal("Norway", calendar.Countries.Single().Name);
            Assert.Equal(new[] { "National Day", "Christmas Day" }, calendar[0].Holidays.Select(h => h.Event));
            Assert.Equal(2, calendar.EventCount);
        }

        [Fact]
        public void LoadLeavesOutCountriesWithNoHolidays()
        {
            // Countries left with no holidays are removed. When none remain, Load throws a plain
            // Exception with the message "No countries".
            var calendar = LoadText("[Denmark] 45\n[Norway] 47\nNational Day, 2024/5/17\n[Sweden] 46\n");
            Assert.Equal(new[] { "Norway" }, calendar.Countries.Select(c => c.Name));

            var ex = Assert.Throws<Exception>(() => LoadText("[Denmark] 45\n[Sweden] 46\n"));
            Assert.Equal("No countries", ex.Message);
        }
    }

    public class PublishTests : IDisposable
    {
        readonly Uri site;
        readonly SharePointServer server;
        readonly HolidayCalendar calendar = HolidayCalendarTests.LoadText(HolidayCalendarTests.TwoCountries);

        public PublishTests()
        {
            // Port 0 makes the system pick a free port. The probe is stopped at once, so the stub
            // server can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            // HttpListener prefixes must end in a slash, and Uri.ToString keeps the trailing slash
            // given here.
            site = new Uri(string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port));
            probe.Stop();
            server = new SharePointServer(site.ToString(), new[] { "Holidays" });
            server.Start();
        }

        public void Dispose()
        {
            server.Stop();
        }

        [Fact]
        public void PublishStoresOneAllDayItemForEachHoliday()
        {
            var progress = new List<int>();

            // The lower-case "holidays" still finds the stub's "Holidays" list, whose lookup
            // ignores case.
            Assert.True(calendar.Publish(site, "holidays", null, "Norway", progress.Add));

            var items = server.Lists[0].Items;
            Assert.Equal(new[] { "National Day", "Christmas Day" }, items.Select(i => i["Title"]));
            Assert.All(items, i => Assert.Equal("Norway", i["Location"]));
            Assert.All(items, i => Assert.Equal("Holiday", i["Category"]));
            Assert.All(items, i => Assert.Equal("True", i["fAllDayEvent"]));
            // Dates are sent as midnight with a Z suffix, such as 2024-05-17T00:00:00Z.
            Assert.Equal(new[] { "2024-05-17T00:00:00Z", "2024-12-25T00:00:00Z" }, items.Select(i => i["EventDate"]));
            Assert.All(items, i => Assert.Equal(i["EventDate"], i["EndDate"]));
            // The callback receives the running count after each holiday, so two holidays give 1
            // and then 2.
            Assert.Equal(new[] { 1, 2 }, progress);
        }

        [Fact]
        public void PublishReportsAnUnknownListOrCountry()
        {
            // The stub answers an unknown list with a SOAP fault. Publish returns false instead of
            // throwing, and keeps the fault text in LastException.
            Assert.False(calendar.Publish(site, "Tasks", null, "Norway"));
            Assert.Contains("List does not exist", calendar.LastException.Message);

            // An unknown country is expected to fail with InvalidOperationException, and no item
            // is stored.
            Assert.False(calendar.Publish(site, "Holidays", null, "Denmark"));
            Assert.IsType<InvalidOperationException>(calendar.LastException);
            Assert.Empty(server.Lists[0].Items);
        }
    }
}
