/*
 * Small static helpers: random lowercase alphanumeric strings, GUID checks, byte counts formatted
 * with unit suffixes, and a JSON syntax check.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Json;

namespace Brivevex.Helpers
{
    class UtilityHelper
    {
        /// <summary>
        /// One shared generator for all calls, so quick successive calls do not reuse the same
        /// seed.
        /// </summary>
        private static Random random = new Random();
        public static string RandomString(int length)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyz0123456789";
            // Each of the length characters is drawn on its own from the 36 in chars; a length of
            // 0 gives an empty string.
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        public static bool IsGuid(string value)
        {
            Guid x;
            // Accepts the standard GUID text formats; null or other text gives false.
            return Guid.TryParse(value, out x);
        }

        public static string FormatBytes(long bytes)
        {
            string[] Suffix = { "B", "KB", "MB", "GB", "TB" };
            int i;
            double dblSByte = bytes;
            // Divides by 1024 while the value is at least 1024, stopping at TB; for 1536 one pass
            // gives 1.5 and i = 1, so "1.5 KB". Values under 1024, negative ones included, stay in
            // B.
            for (i = 0; i < Suffix.Length - 1 && bytes >= 1024; i++, bytes /= 1024)
            {
                dblSByte = bytes / 1024.0;
            }

            // Up to two decimals, trailing zeros dropped, using the current culture's decimal
            // separator.
            return String.Format("{0:0.##} {1}", dblSByte, Suffix[i]);
        }

        public static Boolean isValidJson(String strInput)
        {
            // Input must not be null, because Trim is called on it first.
            strInput = strInput.Trim();
            // Only text that opens and closes with matching braces or brackets is parsed at all;
            // anything else is false at once.
            if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
                (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
            {
                try
                {
                    JsonValue.Parse(strInput);
                    return true;
                }
                catch (JsonReaderException jex)
                {
                    //Exception in parsing json
                    Console.WriteLine(jex.Message);
                    return false;
                }
                catch (Exception ex) //some other exception
                {
                    // Any other parse error is printed as well and also gives false.
                    Console.WriteLine(ex.ToString());
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
