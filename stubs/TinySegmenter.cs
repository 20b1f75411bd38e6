// Stand-in for the TinySegmenterDotNet library (a Japanese word segmenter), which no registry here
// serves. It cuts the text wherever the character type changes, and a run of blanks is a segment
// of its own.
using System.Collections.Generic;

namespace TinySegmenterDotNet {

    public class TinySegmenter {
        public string[] Segment(string text) {
            List<string> segments = new List<string>();
            int start = 0;
            for (int i = 1; i <= text.Length; i++) {
                if (i == text.Length || type(text[i]) != type(text[i - 1])) {
                    segments.Add(text.Substring(start, i - start));
                    start = i;
                }
            }
            return segments.ToArray();
        }

        /// <summary>
        /// 0 blank, 1 kanji, 2 hiragana, 3 katakana, 4 digit, 5 letter, 6 any other character.
        /// </summary>
        private static int type(char c) {
            if (char.IsWhiteSpace(c)) {
                return 0;
            }
            if ((c >= '\u4E00' && c <= '\u9FFF') || (c >= '\u3400' && c <= '\u4DBF') || (c >= '\uF900' && c <= '\uFAFF') || c == '々') {
                return 1;
            }
            if (c >= '\u3040' && c <= '\u309F') {
                return 2;
            }
            if ((c >= '\u30A0' && c <= '\u30FF') || (c >= '\uFF66' && c <= '\uFF9F')) {
                return 3;
            }
            if (char.IsDigit(c)) {
                return 4;
            }
            return char.IsLetter(c) ? 5 : 6;
        }
    }
}
