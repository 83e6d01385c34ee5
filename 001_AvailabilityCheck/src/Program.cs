using System;
using System.Net;
using Microsoft.Win32;

namespace AvailabilityCheck
{
    internal static class Program
    {
        private const string ApiAddress = "http://worldtimeapi.org/api/timezone/America/New_York.txt";
        private const string HourValueName = "ModAvailability";
        private const string DayOfWeekValueName = "DOW";

        private static void Main(string[] args)
        {
            RegistryKey regSubKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\PelnoLor");

            try
            {
                string webData;

                using (WebClient wc = new WebClient())
                {
                    webData = wc.DownloadString(ApiAddress);
                }

                if (string.IsNullOrEmpty(webData))
                {
                    throw new Exception("Did not receive data from API.");
                }

                // Offset 10 skips the nine-character label and its following space.
                int strStart = webData.IndexOf("datetime:", StringComparison.Ordinal) + 10;
                int strEnd = webData.IndexOf("day_of_week", StringComparison.Ordinal);
                string time = webData.Substring(strStart, strEnd - strStart);
                // Keeps the clock text between 'T' and '.', such as "14:05:33", whose first two
                // characters become the stored hour.
                strStart = time.IndexOf('T') + 1;
                strEnd = time.IndexOf('.');
                time = time.Substring(strStart, strEnd - strStart);
                // Offset 13 skips the twelve-character label and its space.
                int strStart2 = webData.IndexOf("day_of_week:", StringComparison.Ordinal) + 13;
                int strEnd2 = webData.IndexOf("day_of_year", StringComparison.Ordinal);
                string dow = webData.Substring(strStart2, strEnd2 - strStart2).Trim();

                regSubKey.SetValue(HourValueName, time.Substring(0, 2));
                regSubKey.SetValue(DayOfWeekValueName, dow);
            }
            catch (Exception ex)
            {
                // Only the hour value is replaced here, so DOW keeps its earlier value.
                regSubKey.SetValue(HourValueName, "ERROR");
            }

            Environment.Exit(0);
        }
    }
}
