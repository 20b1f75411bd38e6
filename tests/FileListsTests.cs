/*
 * Each test gets its own temporary folder. The test writes files whose content is their own
 * relative name, runs main with that folder as the last argument, and compares the files left on
 * disk with an expected layout. Reading a file's text therefore shows which original file ended up
 * at a path. Dispose deletes the whole folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using jp.lanleto.filedivider;
using Xunit;

namespace jp.lanleto.filedivider.tests {

    /// <summary>
    /// Runs main on a temporary folder and checks where the files end up.
    /// </summary>
    public class FileListsTests : IDisposable {
        /// <summary>
        /// A new GUID in "N" form gives each test instance a folder of its own.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "FileDivider" + Guid.NewGuid().ToString("N"));
        private readonly List<string> lines = new List<string>();
        private static readonly string[] names = {
            "東京タワー 夜景 01.jpg", "東京タワー 昼 02.jpg", "東京タワー 雪 03.jpg", "大阪城 桜 01.jpg", "大阪城 夜 02.jpg", "memo.txt"
        };

        public FileListsTests() {
            Directory.CreateDirectory(root);
        }

        public void Dispose() {
            Directory.Delete(root, true);
        }

        private void run(params string[] args) {
            // The root goes after the options, matching the "[options] folder" order of the usage.
            new FileDivider(lines.Add).main(args.Concat(new[] { root }).ToArray());
        }

        private void write(params string[] files) {
            foreach (string file in files) {
                string path = root + "/" + file;
                // Nested names such as "2024/memo c.txt" need their folders made before the file
                // can be written.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, file);
            }
        }

        /// <summary>
        /// Every file under the root, as a '/' path below it, in ordinal order.
        /// </summary>
        private string[] tree() {
            // Only files are listed, so folders left empty never show here. Tests that care about
            // folders check Directory.GetDirectories separately. Cutting root.Length + 1
            // characters drops the root and its separator.
            return Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(file => file.Substring(root.Length + 1).Replace('\\', '/'))
                .OrderBy(file => file, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Files sharing a first word, 東京タワー or 大阪城, are expected in a folder named by it, while
        /// memo.txt, which shares nothing, stays at the root.
        /// </summary>
        private string[] divided = {
            "memo.txt", "大阪城/大阪城 夜 02.jpg", "大阪城/大阪城 桜 01.jpg",
            "東京タワー/東京タワー 夜景 01.jpg", "東京タワー/東京タワー 昼 02.jpg", "東京タワー/東京タワー 雪 03.jpg"
        };

        [Fact]
        public void divideAFolderGivenAsARelativePath() {
            write(names);
            string current = Environment.CurrentDirectory;
            // With the current directory set to the root's parent, main gets a bare relative name.
            // FileLists resolves each path with Path.GetFullPath when it replays the moves.
            Environment.CurrentDirectory = Path.GetDirectoryName(root);
            new FileDivider(lines.Add).main(new[] { Path.GetFileName(root) });
            Environment.CurrentDirectory = current;
            Assert.Equal(divided, tree());
            Assert.Equal(new[] { "大阪城", "東京タワー" }, Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
            Assert.DoesNotContain(lines, line => line.StartsWith("ERR") || line.StartsWith("Exception"));
            // A "*." suffix list takes the extension off, so "JPG" is no word.
            run("-restore");
            run("-unuseRegexPostfix", "-postfix", "*.jpg|*.txt");
            Assert.Equal(divided, tree());
        }

        [Fact]
        public void priorityWords() {
            write("東京 昼 02.jpg", "タワー 雪 03.jpg", "大阪城 桜 01.jpg", "大阪城 夜 02.jpg", "memo.txt");
            // "FileDivider" is in the root's path only, so it moves no file.
            run("-strPriUp", "@旅行|東京,タワー|大阪城|FileDivider");
            // "東京,タワー" is expected to send the タワー file into the 東京 folder as well, and every
            // priority folder is expected to sit under 旅行.
            Assert.Equal(new[] {
                "memo.txt", "旅行/大阪城/大阪城 夜 02.jpg", "旅行/大阪城/大阪城 桜 01.jpg", "旅行/東京/タワー 雪 03.jpg", "旅行/東京/東京 昼 02.jpg"
            }, tree());
            // Below the top folder, -useRecurseWords leaves what already lies in its priority folder
            // where it is. -recurseLevel 4 makes a run that would not end stop instead.
            Directory.Delete(root, true);
            write("Lake Como 01.jpg", "Lake Como 02.jpg", "Lake Garda 03.jpg", "Lake Garda 04.jpg", "memo a.txt", "memo b.txt",
                  "2024/Lake Bled 1.jpg", "2024/Lake Bled 2.jpg", "2024/memo c.txt", "2024/memo d.txt");
            run("-useRecurseWords", "-recurseLevel", "4", "-strPriUp", "@Trip|Lake");
            // The Garda files are expected in a Garda subfolder of Trip/Lake, while the Como files
            // stay directly in Trip/Lake. The root memos go into memo, and the memos under 2024
            // stay put.
            Assert.Equal(new[] {
                "2024/Trip/Lake/Lake Bled 1.jpg", "2024/Trip/Lake/Lake Bled 2.jpg", "2024/memo c.txt", "2024/memo d.txt",
                "Trip/Lake/Garda/Lake Garda 03.jpg", "Trip/Lake/Garda/Lake Garda 04.jpg", "Trip/Lake/Lake Como 01.jpg", "Trip/Lake/Lake Como 02.jpg",
                "memo/memo a.txt", "memo/memo b.txt"
            }, tree());
        }

        [Fact]
        public void timeFolders() {
            Dictionary<string, DateTime> times = new Dictionary<string, DateTime> {
                { "東京タワー 夜景 01.jpg", new DateTime(2026, 1, 5, 10, 0, 0) }, { "東京タワー 昼 02.jpg", new DateTime(2026, 1, 5, 12, 30, 0) },
                { "東京タワー 雪 03.jpg", new DateTime(2026, 1, 5, 13, 0, 0) }, { "大阪城 桜 01.jpg", new DateTime(2026, 1, 6, 9, 15, 0) }
            };
            foreach (KeyValuePair<string, DateTime> file in times) {
                write(file.Key);
                File.SetLastWriteTime(root + "/" + file.Key, file.Value);
                File.SetLastAccessTime(root + "/" + file.Key, file.Value);
            }
            // With -dateHours 2 the 12:30 and 13:00 files share one folder, since they are half an
            // hour apart. The 10:00 file is 2.5 hours before 12:30, so it gets a folder of its
            // own. Each folder is named by the date and time of its first file.
            run("-timeFolder", "-dateHours", "2");
            Assert.Equal(new[] {
                "20260105_1000/東京タワー 夜景 01.jpg", "20260105_1230/東京タワー 昼 02.jpg", "20260105_1230/東京タワー 雪 03.jpg", "20260106_0915/大阪城 桜 01.jpg"
            }, tree());
            // FileLists.flush sets the kept folder times only after it has replayed every move. So
            // the folder keeps the time of its first file, 12:30, rather than whatever time the
            // moves into it left.
            Assert.Equal(new DateTime(2026, 1, 5, 12, 30, 0), Directory.GetLastWriteTime(root + "/20260105_1230"));
        }

        [Fact]
        public void restoreAndDemoving() {
            // Every file starts one level deeper, under old/, in the divided layout. -restore is
            // expected to bring all of them to the root and remove every folder it empties.
            write(divided.Select(file => "old/" + file).ToArray());
            run("-restore");
            Assert.Equal(names.OrderBy(name => name, StringComparer.Ordinal), tree());
            Assert.Empty(Directory.GetDirectories(root));
            write("old/new/" + names[0]);
            File.Delete(root + "/" + names[0]);
            // Only the copy under old/new/ remains. -demoving is expected to end in the same
            // divided layout as before.
            run("-demoving");
            Assert.Equal(divided, tree());
        }

        [Fact]
        public void recurseLevelAndUnuseRecurse() {
            string[] nested = { "東京タワー/夜景/東京タワー 夜景 01.jpg", "東京タワー/夜景/東京タワー 夜景 02.jpg", "東京タワー/東京タワー 昼 03.jpg" };
            write(nested.Select(Path.GetFileName).ToArray());
            // With -recurseLevel 2 the 夜景 files get a second-level folder inside 東京タワー. Level 1
            // and -unuseRecurse stop at the first level.
            run("-recurseLevel", "2");
            Assert.Equal(nested, tree());
            foreach (string[] args in new[] { new[] { "-recurseLevel", "1" }, new[] { "-unuseRecurse" } }) {
                // -restore flattens the tree first, so each variant starts from the same flat
                // files.
                run("-restore");
                run(args);
                Assert.Equal(new[] { "東京タワー/東京タワー 夜景 01.jpg", "東京タワー/東京タワー 夜景 02.jpg", "東京タワー/東京タワー 昼 03.jpg" }, tree());
            }
        }

        [Fact]
        public void moveOntoATakenName() {
            write("東京タワー 夜景 01.jpg", "東京タワー 昼 02.jpg", "東京タワー/x/東京タワー 夜景 01.jpg");
            File.Move(root + "/東京タワー/x/東京タワー 夜景 01.jpg", root + "/東京タワー/東京タワー 夜景 01.jpg");
            run("-unuseRecurse");
            // The expected text matches the line moveFilesUp writes when Move throws, with the
            // path in the folder + "\\" + name form that the listings return.
            Assert.Contains("ERR:'" + root + "\\東京タワー 夜景 01.jpg'のファイルが移動できませんでした。", lines);
            Assert.Equal(new[] { "東京タワー 夜景 01.jpg", "東京タワー/東京タワー 夜景 01.jpg", "東京タワー/東京タワー 昼 02.jpg" }, tree());
            // The root file still holding its own name as content shows it was never moved or
            // overwritten.
            Assert.Equal("東京タワー 夜景 01.jpg", File.ReadAllText(root + "/東京タワー 夜景 01.jpg"));
        }

        [Fact]
        public void move2rootMeetsANameClash() {
            write("a/memo.txt", "b/c/memo.txt");
            run("-restore");
            // Listings are sorted by ordinal name, so "a" is handled before "b". a/memo.txt moves
            // to the root, and a is emptied and deleted. b/c/memo.txt then finds memo.txt taken in
            // the picture, so Move throws and it stays. That leaves b/c non-empty, so it is kept.
            Assert.Equal(new[] { "b/c/memo.txt", "memo.txt" }, tree());
            Assert.Single(lines, line => line.StartsWith("ERR:'"));
            // The content shows the root file came from a.
            Assert.Equal("a/memo.txt", File.ReadAllText(root + "/memo.txt"));
        }

        [Fact]
        public void flushAfterUsageDoesNothing() {
            write(names);
            FileDivider divider = new FileDivider(lines.Add);
            divider.main(new[] { root });
            // The same instance runs a second time with -help. Its first flush already cleared the
            // recorded changes, so no move is replayed twice and the tree stays divided with no
            // ERR lines.
            divider.main(new[] { "-help", root });
            Assert.Equal(divided, tree());
            Assert.DoesNotContain(lines, line => line.StartsWith("ERR") || line.StartsWith("Exception"));
        }
    }
}
