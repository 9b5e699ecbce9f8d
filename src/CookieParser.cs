/*
 * Splits a "name=data" cookie string at its first '=' into a name and a data part, so "SID=a=b"
 * gives name "SID" and data "a=b". If there is no '=', both getters return null.
 */
using System;

namespace DSBackstageAddIn
{
    class CookieParser
    {
        private string cookieName;
        private string cookieData;

        public CookieParser(string cookie)
        {
            // Find the location of the =
            int i = cookie.IndexOf('=');
            // Break up the string
            if (i != -1)
            {
                cookieName = cookie.Substring(0, i);
                cookieData = cookie.Substring(i+1);
            }
        }
        public string GetCookieData()
        {
            return cookieData;
        }
        public string GetCookieName()
        {
            return cookieName;
        }
    }
}
