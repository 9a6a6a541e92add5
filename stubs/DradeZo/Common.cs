// Stand-in for the outside library DradeZo.Common: a small working replacement with only the
// members that the upgrade program calls, written from its callers.
using System;
using System.Text;

namespace DradeZo.Common
{
    public static class DataConverter
    {
        /// <summary>
        /// The text as an int; 0 when it is not a whole number that fits.
        /// </summary>
        public static int CLng(string input)
        {
            int result;
            int.TryParse(input, out result);
            return result;
        }
    }

    [Flags]
    public enum SpellOptions
    {
        None = 0,
        TranslateUnknowWordToInterrogation = 1,
        EnableUnicodeLetter = 2
    }

    public static class ChineseSpell
    {
        // First GB2312 code of the level-1 characters whose pinyin starts with each letter; the
        // level-1 block is ordered by pinyin, and ends before 0xD7FA.
        private static readonly int[] m_Starts = { 0xB0A1, 0xB0C5, 0xB2C1, 0xB4EE, 0xB6EA, 0xB7A2, 0xB8C1, 0xB9FE, 0xBBF7, 0xBFA6, 0xC0AC, 0xC2E8, 0xC4C3, 0xC5B6, 0xC5BE, 0xC6DA, 0xC8BB, 0xC8F6, 0xCBFA, 0xCDDA, 0xCEF4, 0xD1B9, 0xD4D1, 0xD7FA };
        private const string m_Letters = "ABCDEFGHJKLMNOPQRSTWXYZ";

        /// <summary>
        /// The pinyin initial of each Chinese character; ASCII letters and digits are kept with
        /// EnableUnicodeLetter, and anything else becomes '?' with
        /// TranslateUnknowWordToInterrogation or is left out.
        /// </summary>
        public static string MakeSpellCode(string text, SpellOptions options)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            Encoding gb2312 = Encoding.GetEncoding("gb2312");
            StringBuilder code = new StringBuilder();
            foreach (char c in text)
            {
                char letter = '\0';
                if (c < 128)
                {
                    if (char.IsLetterOrDigit(c) && (options & SpellOptions.EnableUnicodeLetter) != 0)
                    {
                        letter = char.ToUpperInvariant(c);
                    }
                }
                else
                {
                    byte[] bytes = gb2312.GetBytes(c.ToString());
                    if (bytes.Length == 2)
                    {
                        int value = bytes[0] * 256 + bytes[1];
                        for (int i = 0; i < m_Letters.Length; i++)
                        {
                            if (value >= m_Starts[i] && value < m_Starts[i + 1])
                            {
                                letter = m_Letters[i];
                                break;
                            }
                        }
                    }
                }
                if (letter == '\0' && (options & SpellOptions.TranslateUnknowWordToInterrogation) != 0)
                {
                    letter = '?';
                }
                if (letter != '\0')
                {
                    code.Append(letter);
                }
            }
            return code.ToString();
        }
    }
}
