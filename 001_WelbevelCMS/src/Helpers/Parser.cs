/*
 * Static helpers that pull pieces out of URL text with regular expressions, returning an empty
 * string when nothing matches.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;

namespace Welbevel.CMS.Helpers
{
    public class Parser
    {
        public static string GetParameterValue(string url, string paramName)
        {
            // new Uri throws on a relative or malformed url, so callers must pass an absolute URL.
            var uri = new Uri(url);
            if (uri != null && uri.Query != null && uri.Query.Length > 0 && (uri.Query.ToLower().Contains(paramName)))
            {
                // Example: query ?v=abc&t=1 with paramName v gives abc; the value ends at the next
                // & or #.
                var regex = new Regex(@"[?&]" + paramName + "=([^&#]*)");
                Match match = regex.Match(uri.Query);
                if (match.Success)
                {
                    return match.Groups[1].Value;
                }
            }
            return string.Empty;
        }

        public static string GetVimeoId(string url)
        {
            var match = new Regex("vimeo\\.com/(?:.*#|.*/videos/)?([0-9]+)").Match(url);
            if (!match.Success)
                return string.Empty;

            return match.Groups[1].Value;
        }

        public static string GetYoutubeId(string url)
        {
            // Both youtu.be/abc and youtube.com/watch?v=abc give abc; the id ends at the first
            // character outside the class, such as &.
            var match = new Regex("youtu(?:\\.be|be\\.com)/(?:.*v(?:/|=)|(?:.*/)?)([a-zA-Z0-9-_]+)").Match(url);
            if (!match.Success)
                return string.Empty;

            return match.Groups[1].Value;
        }

        public static string GetSoundCloudId(string url)
        {
            // Takes the first nine consecutive digits anywhere in the url; a longer run gives its
            // first nine digits, and no match gives an empty string.
            var regex = new Regex(@"\d{9}");
            return regex.Match(url).Value;
        }
    }
}
