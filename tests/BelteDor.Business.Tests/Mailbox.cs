/*
 * Reads the mail files in the "new" subfolder of the MAILDIR folder and returns each message as
 * its headers plus a decoded body. A message counts as addressed to someone when the address
 * appears anywhere in that decoded text. Decoding handles base64 and quoted-printable bodies and
 * leaves any other body as it is.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace BelteDor.Business.Tests
{
    /// <summary>
    /// The messages that the SMTP stand-in kept in its Maildir (folder in MAILDIR), as headers
    /// followed by the decoded body.
    /// </summary>
    public static class Mailbox
    {
        public static string[] MessagesTo(string address)
        {
            // If MAILDIR is unset, Path.Combine throws because its first argument is null.
            var folder = Path.Combine(Environment.GetEnvironmentVariable("MAILDIR"), "new");
            // The address is matched as a plain substring of headers and body together, so an
            // address in any header or in the text counts.
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder).Select(f => Decode(File.ReadAllText(f))).Where(m => m.Contains(address)).ToArray()
                : new string[0];
        }

        private static string Decode(string message)
        {
            // The headers end at the first empty line written as two line feeds.
            var split = message.IndexOf("\n\n", StringComparison.Ordinal);
            var headers = message.Substring(0, split);
            var body = message.Substring(split + 2);
            if (Regex.IsMatch(headers, "Content-Transfer-Encoding: *base64", RegexOptions.IgnoreCase))
            {
                // Whitespace around the base64 body is trimmed before decoding, and the bytes are
                // read as UTF-8.
                body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim()));
            }
            else if (Regex.IsMatch(headers, "Content-Transfer-Encoding: *quoted-printable", RegexOptions.IgnoreCase))
            {
                // Soft line breaks, an "=" at the end of a line, are removed first so that escapes
                // split across lines join up.
                var bytes = Regex.Replace(body, "=\r?\n", "");
                // Each =XX escape, with upper-case hex, becomes one char holding that byte value.
                // Every char is then cast back to a byte and the bytes are read as UTF-8, so for
                // example "=C3=A9" becomes the two bytes C3 A9 and decodes to "é".
                body = Encoding.UTF8.GetString(Regex.Replace(bytes, "=([0-9A-F]{2})", m => ((char)Convert.ToByte(m.Groups[1].Value, 16)).ToString())
                    .Select(c => (byte)c).ToArray());
            }
            // The decoded body is joined back onto the headers with one empty line between them.
            return headers + "\n\n" + body;
        }
    }
}
