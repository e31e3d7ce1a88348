/*
 * Get, Str, Bool and Num read a key leniently. A missing key, a value that is not an object or a
 * wrong type gives null, false or 0 instead of throwing. Parse builds its result from these
 * helpers, and MelveLor.GetAppInfo also uses them.
 */
using System;
using System.Globalization;
using LitJson;
using UnityEngine;

namespace MelveLor
{
    /// <summary>
    /// Reads a reply {success, message, session, profile{snake_case keys}} into a result. A
    /// transport error or unreadable text gives Succeeded = false with the error as Message.
    /// </summary>
    public static class WWWParser
    {
        public static T Parse<T>(WWW www) where T : IResult, new()
        {
            T res = new T();
            // On a transport error, Succeeded keeps its default of false and only Message is set.
            if (www.error != null)
            {
                res.Message = www.error;
                return res;
            }
            try
            {
                JsonData d = JsonMapper.ToObject(www.text);
                res.Succeeded = Bool(d, "success");
                res.Message = Str(d, "message");
                res.Session = Str(d, "session");
                JsonData p = Get(d, "profile");
                // A missing profile, or one that is not an object, leaves Profile null.
                if (p != null && p.IsObject)
                {
                    res.Profile = new UserProfile
                    {
                        Id = Str(p, "id"),
                        UserName = Str(p, "username"),
                        Email = Str(p, "email"),
                        NickName = Str(p, "nickname"),
                        Gender = Str(p, "gender"),
                        CountryCode = Str(p, "country_code"),
                        VipStatus = (int)Num(p, "vip_status"),
                        FreeBalance = Num(p, "free_balance"),
                        FenroRiaToken = Num(p, "fenroria_token")
                    };
                }
            }
            catch (Exception e)
            {
                // Catches errors from JsonMapper, such as text that is not JSON, and forces
                // failure even if success was already read.
                res.Succeeded = false;
                res.Message = e.Message;
            }
            return res;
        }

        internal static JsonData Get(JsonData d, string key)
        {
            return d != null && d.IsObject && d.ContainsKey(key) ? d[key] : null;
        }

        internal static string Str(JsonData d, string key)
        {
            JsonData v = Get(d, key);
            // Num parses this text, so a number sent as a string, such as "12.5", also reads.
            return v == null ? null : v.ToString();
        }

        internal static bool Bool(JsonData d, string key)
        {
            JsonData v = Get(d, key);
            // Only a JSON boolean true counts; the string "true" gives false.
            return v != null && v.IsBoolean && (bool)v;
        }

        internal static double Num(JsonData d, string key)
        {
            double n;
            string s = Str(d, key);
            // Uses the invariant culture so "12.5" parses on any device locale; missing or
            // unparseable values give 0.
            return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : 0;
        }
    }
}
