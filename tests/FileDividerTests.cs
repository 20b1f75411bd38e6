/*
 * Drives FileDivider through main and through its word-splitting and part-checking helpers, and
 * compares the output with what each case expects. Every line main writes is gathered in lines
 * through the constructor's line sink.
 */
using System.Collections.Generic;
using System.Linq;
using jp.lanleto.filedivider;
using Xunit;

namespace jp.lanleto.filedivider.tests {

    public class FileDividerTests {
        private readonly List<string> lines = new List<string>();

        /// <summary>
        /// lines is never cleared between calls, so two runs in one test leave their output one
        /// after the other.
        /// </summary>
        private void run(params string[] args) {
            new FileDivider(lines.Add).main(args);
        }

        [Fact]
        public void usageForHelpAndWithoutFolder() {
            run("-help");
            run();
            // Both -help and an empty argument list print the usage line and still reach flushing
            // and the end line; FileLists.flush returns at once when init never built a picture,
            // so nothing on disk changes.
            Assert.Equal(new[] { "usage FileDivide [options] folder", "flushing...", "FileDivide end",
                                 "usage FileDivide [options] folder", "flushing...", "FileDivide end" }, lines);
        }

        [Fact]
        public void missingFolder() {
            run("/no/such/folder");
            // A folder that does not exist is expected to give this single line, with no flushing
            // or end line after it.
            Assert.Equal(new[] { "folder not exist./no/such/folder" }, lines);
        }

        [Fact]
        public void numericOptionThatIsNotANumber() {
            run("-minFiles", "x", "/tmp");
            // A value after -minFiles that is not a number is expected to end the run with exactly
            // one line, starting with Exception:.
            Assert.Single(lines);
            Assert.StartsWith("Exception:", lines[0]);
        }

        [Fact]
        public void wordSplitsFindsTheWordsOfAName() {
            string[] words = new FileDivider().wordSplits(3, "東京タワー 夜景 01");
            Assert.Contains("東京タワー", words);
            Assert.Contains("夜景", words);
        }

        [Fact]
        public void partRules() {
            FileDivider divider = new FileDivider();
            Assert.False(divider.isLength("ab"));
            Assert.True(divider.isLength("東京"));
            Assert.True(divider.isNumber("0123"));
            Assert.False(divider.isNumber("01a"));
            Assert.True(divider.isPunct("・、"));
            Assert.False(divider.isPunct("・東"));
            Assert.True(divider.isKigouOnly("【 】"));
            Assert.False(divider.isKigouOnly("【東】"));
        }

        [Fact]
        public void wordSplit03XPutsTheSegmentsFirst() {
            FileDivider divider = new FileDivider();
            string[] words = divider.wordSplit03X("東京タワー 夜景 01");
            // TinySegmenter cuts at each change of character type, so this name gives 東京 (kanji),
            // タワー (katakana), a blank, 夜景, a blank and 01. The expected first six entries are
            // those segments, with each blank as an empty string.
            Assert.Equal(new[] { "東京", "タワー", "", "夜景", "", "01" }, words.Take(6));
            Assert.Equal(divider.wordSplit03("東京タワー 夜景 01"), words.Skip(6));
        }
    }
}
