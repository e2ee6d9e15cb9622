using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace Syvevia.Utils
{
    public static class UString
    {
        public static void GenerateRandomString(StringBuilder sb, int size)
        {
            char[] chars;
            string allowedChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

            chars = allowedChars.ToCharArray();

            byte[] data = new byte[size];

            RNGCryptoServiceProvider crypto = new RNGCryptoServiceProvider();
            crypto.GetNonZeroBytes(data);

            byte b;
            int length = chars.Length;
            for (int i = 0; i < size; i++)
            {
                b = data[i];
                // Each nonzero byte from 1 to 255 picks chars[b % 52], e.g. 53 gives index 1, 'b'.
                // Exactly size letters are appended to sb.
                sb.Append(chars[b % length]);
            }
        }

        /// <summary>
        /// Trims the input and then each piece, e.g. " a, b ,c " with "," gives a, b, c, while
        /// "a,,b" keeps an empty middle item. A trailing delimiter adds no empty last item, and an
        /// empty input gives an empty list. size only sets the initial capacity.
        /// </summary>
        public static List<string> ToList(string str, string delimiter, int size)
        {
            str = str.Trim();
            int currentIndex = 0;
            int delimiterIndex = 0;
            int length = str.Length;
            List<string> list = new List<string>(size);
            string temp = string.Empty;

            while (currentIndex < length)
            {
                delimiterIndex = str.IndexOf(delimiter, currentIndex);

                if (delimiterIndex != -1)
                {
                    temp = str.Substring(currentIndex, delimiterIndex - currentIndex);
                    currentIndex = delimiterIndex + delimiter.Length;
                }
                else
                {
                    temp = str.Substring(currentIndex);
                    currentIndex = length;
                }

                temp = temp.Trim();
                list.Add(temp);
            }

            return list;
        }
        
        public static object ConvertTo(string value, TypeCode code)
        {
            // With the invariant culture, "1.5" converted to Double gives 1.5 under any thread
            // culture; input that does not fit the type throws.
            return Convert.ChangeType(value, code, System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string DecodeUTF(string str)
        {
            string pattern = @"\\u[a-f0-9A-F]{4}";
            Regex regex = new Regex(pattern, RegexOptions.Compiled);
            MatchEvaluator evaluator = new MatchEvaluator(DecodeUTFReplaceHandler);

            return regex.Replace(str, evaluator);
        }

        private static string DecodeUTFReplaceHandler(Match m)
        {
            int charCode = Int32.Parse(m.Value.Substring(2, 4), System.Globalization.NumberStyles.HexNumber);
            return ((char)charCode).ToString();
        }
    }
}
