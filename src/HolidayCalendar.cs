/*
 * Reads a text file into countries and sends one chosen country's holidays to a SharePoint
 * calendar list through the Lists web service. In the file, each header in square brackets starts
 * a country, and the lines after it give that country's holidays. Load must run first, because
 * Publish only reads the countries that Load collected. Publish does not throw on failure: it
 * returns false and keeps the exception in LastException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Globalization;
using System.Text.RegularExpressions;

using SharePointListService.VeldeRix.SharePoint;

namespace VeldeRix.SharePointHolidayLoader
{
    class HolidayCalendar
    {
        public Exception LastException { get; private set; }

        /// <summary>
        /// Total number of holidays Load kept across all countries; it is read through EventCount.
        /// </summary>
        int eventCount;

        readonly CountryList countries = new CountryList();
        public Country this[int index] { get { return countries[index]; } }
        public Country this[string name] { get { return countries[name]; } }
        public CountryList Countries { get { return countries; } }

        internal static HolidayCalendar Load(string fileName)
        {
            var calendar = new HolidayCalendar();
            var loadedEventCount = 0;

            // Matches a header such as "[Norway] 47": the name is everything inside the brackets,
            // followed by one whitespace character and the digits of the ID.
            var countryRegex = new Regex(@"\[(?<Country>.+)\]\s(?<ID>\d+)");
            // The greedy event class also takes commas and spaces. So the event name runs up to
            // the last comma before the date, and any spaces before that comma stay in the name.
            var holidayRegex = new Regex(@"(?<Event>[\w\s\p{P}^,]+)\s*,\s*(?<Date>\d{4}/\d{1,2}/\d{1,2})");

            var minDate = new DateTime(1900, 1, 1);
            var maxDate = new DateTime(8900, 12, 31);

            // Blank lines are dropped and the rest are trimmed, so indented headers still start
            // with "[".
            var lines = from l in File.ReadAllLines(fileName) where !string.IsNullOrWhiteSpace(l) select l.Trim();
            Country currentCountry = null;            
            foreach (var line in lines)
            {
                // A line starting with "[" that fails the header pattern is ignored and leaves the
                // current country in place.
                if (line.StartsWith("["))
                {
                    var match = countryRegex.Match(line);
                    if (match.Success)
                    {
                        // The previous country is stored when the next header starts, if it
                        // has holidays.
                        if (currentCountry != null && currentCountry.Holidays.Count() > 0)
                        {
                            calendar.countries.Add(currentCountry);
                        }

                        var countryName = match.Groups["Country"].Value;
                        // The ID digits have no length limit; a value above int.MaxValue makes
                        // Convert.ToInt32 throw OverflowException, and Load does not catch it.
                        var countryID = Convert.ToInt32(match.Groups["ID"].Value);

                        currentCountry = new Country(countryName, countryID);
                    }
                }
                else if (currentCountry != null)
                {
                    // Holiday lines before the first header are skipped because no country exists
                    // to hold them; lines that do not match the pattern are skipped too.
                    var match = holidayRegex.Match(line);
                    if (match.Success)
                    {
                        var eventName = match.Groups["Event"].Value;
                        DateTime date;
                        try
                        {
                            // The pattern accepts dates such as 2024/2/30; the exact "yyyy/M/d"
                            // parse rejects these with a FormatException.
                            date = DateTime.ParseExact(match.Groups["Date"].Value, "yyyy/M/d", CultureInfo.InvariantCulture, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AdjustToUniversal);
                        }
                        catch (FormatException)
                        {
                            // Out-of-calendar dates are skipped silently, whatever the language of
                            // the framework's message.
                            continue;
                        }

                        // Dates outside 1900-01-01 to 8900-12-31 are dropped and not counted.
                        if (date >= minDate && date <= maxDate)
                        {
                            currentCountry.AddHoliday(eventName, date);
                            loadedEventCount++;
                        }
                    }
                }
            }
            // The last country, like the earlier ones, is kept only with holidays.
            if (currentCountry != null && currentCountry.Holidays.Count() > 0)
            {
                calendar.countries.Add(currentCountry);
            }

            calendar.eventCount = loadedEventCount;
            if (!calendar.countries.Any())
            {
                // Reached when no country kept any holiday, which includes an empty file.
                throw new Exception("No countries");
            }

            return calendar;
        }

        internal bool Publish(Uri sharePointUri, string calendarName, NetworkCredential credential, string country, Action<int> progressUpdate = null)
        {
            var proxy = new Lists();
            proxy.Url = string.Format(CultureInfo.CurrentCulture, "{0}/_vti_bin/lists.asmx", sharePointUri);
            // Credentials passed in take priority; without them, the current user's default
            // credentials are sent.
            if (credential != null)
            {
                proxy.Credentials = credential;
            }
            else
            {
                proxy.UseDefaultCredentials = true;
            }

            try
            {
                var node = proxy.GetListAndView(calendarName, string.Empty);
                // The first child node describes the list and the second describes the view. Their
                // Name attributes give the IDs used for the insert and for the batch.
                var listId = node.ChildNodes[0].Attributes["Name"].Value;
                var viewId = node.ChildNodes[1].Attributes["Name"].Value;

                var batch = SharePointHelpers.CreateBatch(viewId);

                int progressCounter = 0;
                // An unknown or duplicated country name throws here, and the catch turns that into
                // a false result.
                foreach (var holiday in countries[country].Holidays)
                {
                    var dictionary = new Dictionary<string, object>();
                    dictionary.Add("Title", holiday.Event);
                    dictionary.Add("Location", country);
                    dictionary.Add("fAllDayEvent", true);
                    dictionary.Add("EventDate", SharePointHelpers.ToSharePointDateTimeFormat(holiday.Date));
                    // Start and end are the same date, so each holiday becomes a one-day, all-day
                    // event.
                    dictionary.Add("EndDate", SharePointHelpers.ToSharePointDateTimeFormat(holiday.Date));
                    dictionary.Add("Category", "Holiday");

                    SharePointHelpers.AddNewItemsToBatch(batch, dictionary);
                    progressCounter++;

                    // The callback receives the running count of holidays added to the batch
                    // before anything is sent: 1, 2, 3 for three holidays.
                    if (progressUpdate != null)
                    {
                        progressUpdate(progressCounter);
                    }
                }

                // All items are sent in a single call after the loop, so nothing reaches the list
                // if building the batch fails.
                SharePointHelpers.Insert(batch, proxy, listId);

                return true;
            }
            catch (Exception e)
            {
                // Keeps only the most recent failure, replacing any earlier one.
                LastException = e;
                return false;
            }
        }

        public int EventCount { get { return eventCount; } }
    }
}
