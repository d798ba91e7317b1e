/*
 * Extension readers that fetch a named member from a Windows.Data.Json object and convert it to a
 * typed value. They return null, or an empty sequence, instead of throwing when the member is
 * missing, has the wrong JSON type or doesn't parse. Every typed reader except the array one goes
 * through GetStringFromJson, so only string members count: a JSON number or boolean gives null
 * even if its text would parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Windows.Data.Json;

namespace GaldaBex.Utils
{
    static class JSONUtils
    {
        public static string GetStringFromJson(this JsonObject jo, string name)
        {
            if (!jo.TryGetValue(name, out var value))
            {
                return null;
            }

            if (value.ValueType != JsonValueType.String)
            {
                return null;
            }

            return value.GetString();
        }

        public static Guid? GetGuidFromJson(this JsonObject jo, string name)
        {
            // A missing or non-string member becomes "" so TryParse gets a non-null input; the
            // parse then fails and the result is null.
            if (!Guid.TryParse(GetStringFromJson(jo, name) ?? "", out var result))
            {
                return null;
            }
            else
            {
                return result;
            }
        }

        public static Uri GetUriFromJson(this JsonObject jo, string name)
        {
            var str = GetStringFromJson(jo, name);

            if (str == null)
            {
                return null;
            }

            try
            {
                return new Uri(str);
            }
            catch (UriFormatException)
            {
                return null;
            }
        }

        public static DateTime? GetDateTimeFromJson(this JsonObject jo, string name)
        {
            // TryParse follows the current culture's date rules, so the same text can parse
            // differently on different machines.
            if (!DateTime.TryParse(GetStringFromJson(jo, name) ?? "", out var res))
            {
                return null;
            }
            else
            {
                return res;
            }
        }

        public static CultureInfo GetCultureInfoFromJson(this JsonObject jo, string name)
        {
            // The coalesce keeps null away from the CultureInfo constructor, which is not guarded
            // here for ArgumentNullException.
            string languageName = GetStringFromJson(jo, name) ?? string.Empty;

            try
            {
                return new CultureInfo(languageName);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }

        public static IEnumerable<string> GetStringArrayFromJson(this JsonObject jo, string name)
        {
            if (!jo.TryGetValue(name, out var value) || value.ValueType != JsonValueType.Array)
            {
                return Enumerable.Empty<string>();
            }

            // Non-string elements are dropped silently, and the query is lazy, so it runs each
            // time the caller enumerates it.
            return value.GetArray().Where(jav => jav.ValueType == JsonValueType.String).Select(jav => jav.GetString());
        }
    }
}
