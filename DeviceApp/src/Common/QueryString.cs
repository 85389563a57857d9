using System.Collections.Generic;
using System.Net;

namespace DeviceApp.Common
{
    /// <summary>
    /// Decodes the query or fragment of a redirect address ("?a=1&amp;b=2" or "#a=1&amp;b=2") into
    /// names and values, URL-unescaped ('+' as a space). A name without '=' gets an empty value,
    /// and a repeated name keeps its last value.
    /// </summary>
    public static class QueryString
    {
        public static IDictionary<string, string> FormDecode(string encodedString)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(encodedString))
            {
                return result;
            }
            foreach (var pair in encodedString.TrimStart('?', '#').Split('&'))
            {
                if (pair.Length == 0)
                {
                    continue;
                }
                var nameValue = pair.Split(new[] { '=' }, 2);
                result[WebUtility.UrlDecode(nameValue[0])] = nameValue.Length > 1 ? WebUtility.UrlDecode(nameValue[1]) : string.Empty;
            }
            return result;
        }
    }
}
