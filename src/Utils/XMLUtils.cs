/*
 * Escapes text for XML by replacing <, >, &, " and ' with entities.
 */
using System.Security;

namespace GaldaBex.Utils
{
    static class XMLUtils
    {
        public static string Escape(string text)
        {
            return SecurityElement.Escape(text);
        }
    }
}
