/*
 * Sorts the files of a folder tree into subfolders named after words that several file names
 * share, with an option to group entries by timestamp first. sub_main reads options into fields
 * and then does one of three things: it hands the tree to filelists.move2root, runs moveDateTime,
 * or calls divide on the root; moveDateTime ends by calling divide on each folder it made. divide
 * strips each name's extension and cuts the rest into candidate words with character-class
 * splitters built on convCode. It then runs picking, counting, adding and moving in that order and
 * recurses into subfolders. Listing, creating and moving go through filelists, which sub_main
 * initialises first and flushes last; setDateTime then stamps the time folders through Directory.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;
using System.IO;

namespace jp.lanleto.filedivider {

    /// <summary>
    /// Options are plain fields filled by sub_main before any work starts. Per-folder state
    /// (tmpUseFileLength, ignoreWords, pIgnoreWords, pPriWords) and the per-word regexes pEquals,
    /// pStartsWith and pContains are fields too. divide, counting and adding overwrite them as they
    /// go, so NamesSort and the one-argument match helpers read whatever the latest step stored.
    /// </summary>
    public class FileDivider {
        /// <summary>
        /// Segmenter whose Segment output wordSplit03X puts in front of the wordSplit03 pieces.
        /// </summary>
        private TinySegmenterDotNet.TinySegmenter gSeg = new TinySegmenterDotNet.TinySegmenter();

        /// <summary>
        /// Default regex for splitting a name: group 1 is the base and group 2 the extension. The
        /// greedy first group puts the split at the last dot, so "a.b.txt" gives "a.b" and ".txt".
        /// A name without a dot does not match and is kept whole with an empty extension.
        /// </summary>
        private string strPostfix = "^(.*)(\\..*)$";
        /// <summary>
        /// When false, moving still logs its choices but skips creating folders and moving files.
        /// </summary>
        private bool useMoveFile = true;
        /// <summary>
        /// Selects how strPostfix is read: true treats it as a regex with two groups, false as a
        /// '|' separated list of literal suffixes.
        /// </summary>
        private bool useRegexPostfix = true;
        /// <summary>
        /// When true, divide and moveDateTime call divide again on each subfolder.
        /// </summary>
        private bool useRecurse = true;
        /// <summary>
        /// Verbosity. Steps log at thresholds such as &gt; 0, &gt; 1, &gt; 2 and == 1; 0 silences
        /// those gated messages, while ungated writeLine calls still print.
        /// </summary>
        private int logLevel = 5;
        /// <summary>
        /// Passed to convCode. When false, kanji, hiragana and katakana all come back as NIHONNGO,
        /// so the splitters treat them as one class.
        /// </summary>
        private bool useKANA = true;
        /// <summary>
        /// In picking, true drops a word only when it equals an ignore word; false drops any word
        /// that contains one.
        /// </summary>
        private bool useShrinkWords = true;
        /// <summary>
        /// Splitter chosen by wordSplits: 1 to 4 pick wordSplit01 to wordSplit04, and any other
        /// value picks wordSplit05.
        /// </summary>
        private int wordsplitVersion = 3;
        /// <summary>
        /// Minimum trimmed length, checked by isMinName, for a piece to count as a word.
        /// </summary>
        private int minName = 2;
        /// <summary>
        /// A word needs at least this many matching files (allFolderMatches) before adding will
        /// move its files.
        /// </summary>
        private int minMoveCounts = 2;
        /// <summary>
        /// moveDateTime starts a new time folder when the gap to the previous entry has a day part
        /// of 1 or more, or an hour part of at least this value.
        /// </summary>
        private int dateHours = 4;
        /// <summary>
        /// User setting. divide copies it into tmpUseFileLength for each folder, and isNoFileLength
        /// may turn the copy off.
        /// </summary>
        private bool useFileLength = true;
        /// <summary>
        /// Per-folder copy that NamesSort reads to decide whether its word-length rule applies.
        /// </summary>
        private bool tmpUseFileLength = true;
        /// <summary>
        /// Match count a longer word must exceed to be sorted first by NamesSort's length rule;
        /// sub_main overwrites it with minFiles.
        /// </summary>
        private int countsWordsLength = 8;
        /// <summary>
        /// wordSplit_alltype keeps a kana run only if it is longer than this many characters.
        /// </summary>
        private int countsOneType = 4;
        private bool useRootFileLength = true;

        /// <summary>
        /// Front for listing, existence checks, folder creation, time stamps and moves in every
        /// step except setDateTime. init must run before divide, and flush after it.
        /// </summary>
        private FileLists filelists = new FileLists();

        /// <summary>
        /// Output callback. writeLine falls back to Console when it is null, as with the
        /// parameterless constructor.
        /// </summary>
        private System.Action<string> stdout;

        /// <summary>
        /// Names of the folder being divided and of its ancestors up to the root. picking skips
        /// words that match them, so a word is not chosen again inside the folder already named
        /// after it.
        /// </summary>
        private List<string> ignoreWords;

        private String strPriUp;
        /// <summary>
        /// Case-insensitive regex; picking skips every word it matches.
        /// </summary>
        private String strIgnoreWords;
        private bool help;
        /// <summary>
        /// -demoving: the tree goes to move2root, and divide still runs afterwards.
        /// </summary>
        private bool demovingFolders;
        /// <summary>
        /// -restore: the tree goes to move2root and nothing else is done.
        /// </summary>
        private bool restore;
        /// <summary>
        /// -timeFolder: moveDateTime runs instead of divide at the root, and setDateTime runs at
        /// the end.
        /// </summary>
        private bool usetimes;
        /// <summary>
        /// When true, movePriorityWords also runs below the root, not only at the root and the
        /// first time-folder levels.
        /// </summary>
        private bool useRecurseWords;
        /// <summary>
        /// When above zero, divide leaves folders holding 1 to minFiles files untouched. sub_main
        /// also copies the value into countsWordsLength.
        /// </summary>
        private int minFiles;
        /// <summary>
        /// Maximum depth divide visits, counting the root as 1; 0 means no limit.
        /// </summary>
        private int recurseLevel;
        /// <summary>
        /// Passed to convCode. When true, full-width letters and digits are classed with Japanese
        /// text instead of as ALPHABET and NUMBER.
        /// </summary>
        private bool useZENKAKU;
        private String regexPriWords;
        private const string regexBlank = "\\s+";
        /// <summary>
        /// Tested in NamesSort to enable priority ordering; divide resets it to null for each
        /// folder.
        /// </summary>
        private Regex pPriWords;
        private Regex pIgnoreWords;
        private const string priFolder = "";
        /// <summary>
        /// When above zero, divide reads at most this many files per folder; later files are left
        /// out of the word steps.
        /// </summary>
        private int limit;
        /// <summary>
        /// Patterns for the current word, rebuilt by counting and adding; the one-argument isEquals
        /// and isStartsWith read them.
        /// </summary>
        internal Regex pEquals = null;
        internal Regex pStartsWith;
        internal Regex pContains;
        /// <summary>
        /// Whitespace test used by convCode and the splitters. Every constructor must create it
        /// before any name is classified.
        /// </summary>
        private Regex pBlank;

        /// <summary>
        /// Output goes to Console through writeLine.
        /// </summary>
        public FileDivider() {
            pBlank = new Regex(regexBlank, RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// Every message from writeLine goes to output instead of Console.
        /// </summary>
        public FileDivider(System.Action<string> output) {
            this.stdout = output;
            pBlank = new Regex(regexBlank, RegexOptions.IgnoreCase);
        }

        private void movePriorityWords(string folder, string root, bool is1stDatetimeFolder) {
            // Files and folders are both candidates.
            string[] entries = filelists.GetFileSystemEntries(folder);

            writeLine("picking priority words");
            foreach (string entry in entries) {
                string basename = Path.GetFileName(entry);
                // Only the base name takes part in matching, so text in the extension cannot
                // trigger a move.
                if (this.strPostfix != null) {
                    string postfix = this.strPostfix;
                    if (useRegexPostfix) {
                        MatchCollection ms = new Regex(postfix, RegexOptions.IgnoreCase).Matches(basename);
                        if (ms.Count > 0) {
                            basename = ms[0].Groups[1].Value;
                        }
                    } else {
                        // Literal mode: the first suffix in the list that is found cuts the name
                        // at that point.
                        string[] postfixs = this.strPostfix.Split('|');
                        foreach (string word in postfixs) {
                            int index = basename.IndexOf(word, StringComparison.Ordinal);
                            // A suffix written "*.ext" or "?.ext" is searched from the end without
                            // its first character, so "*.txt" on "a.txt.txt" cuts at the last
                            // ".txt". Other suffixes cut at their first occurrence.
                            if (word.Substring(0, 2) == "*." || word.Substring(0, 2) == "?.") {
                                index = basename.LastIndexOf(word.Substring(1, word.Length - 1), StringComparison.Ordinal);
                            }
                            if (index >= 0) {
                                basename = basename.Substring(0, index);
                                break;
                            }
                        }
                    }
                }

                if (this.strPriUp != null && this.strPriUp.Length > 0) {
                    string[] words = this.strPriUp.Split('|');
                    string bprefix = "";
                    string folderName = "";
                    foreach (string word in words) {
                        // An "@" entry replaces the prefix for all later entries and moves nothing
                        // itself.
                        if (word.Substring(0, 1).Equals("@")) {
                            bprefix = word.Substring(1);
                            folderName = "";
                        } else {
                            string[] priWord = word.Split(',');
                            folderName = "";
                            foreach (string priWord1 in priWord) {
                                // Only the first word sets folderName, so every word of the group
                                // moves entries into the folder named by the first one.
                                if (folderName == null || folderName.Length == 0) {
                                    if (is1stDatetimeFolder) {
                                        folderName = priWord1;
                                    } else {
                                        folderName = bprefix + "\\" + priWord1;
                                    }
                                }
                                bool isExists = false;
                                // Words holding the full-width markers "？？？" or "＊＊＊" are matched
                                // as patterns through convRegex; other words are matched by
                                // case-insensitive substring.
                                if (priWord1.Contains("？？？") || priWord1.Contains("＊＊＊")) {
                                    isExists = isContainsRegex(basename, priWord1);
                                } else {
                                    isExists = isContains(basename, priWord1);
                                }
                                // An entry that already is, or lies in, its priority folder below
                                // the root is left where it is, so a pass below the root does not
                                // move it one level deeper again.
                                if (isExists && !(entry.Substring(root.Length) + "\\").Contains("\\" + folderName.TrimStart('\\') + "\\")) {
                                    // The target is built under the current folder, not the root,
                                    // so with useRecurseWords each level gets its own priority
                                    // folders.
                                    string newfolder = folder + "\\" + folderName + "\\";
                                    filelists.CreateDirectory(newfolder);
                                    try {
                                        string src = entry;
                                        string dst = newfolder + Path.GetFileName(entry);
                                        // A failed move is logged and the loop goes on with the
                                        // next word and entry.
                                        this.filelists.Move(src, dst);
                                    } catch (Exception) {
                                        writeLine("ERR:'" + entry + "'のファイルが移動できませんでした。");
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Groups the entries of folder into yyyyMMdd_HHmm subfolders by their earliest timestamp,
        /// then divides every subfolder. Example with dateHours 4 and times 10:00, 12:30 and 17:00
        /// on one day: the gaps are 2h30 and 4h30. The first two entries go into a folder ending
        /// _1000, and the third into one ending _1700.
        /// </summary>
        private void moveDateTime(string folder, string root) {
            string[] entries = filelists.GetFileSystemEntries(folder);
            List<FileTime> filetimes = new List<FileTime>();

            writeLine("picking timestamp");
            foreach (string entry in entries) {
                DateTime t1 = filelists.GetCreationTime(entry);
                DateTime t2 = filelists.GetLastWriteTime(entry);
                DateTime t3 = filelists.GetLastAccessTime(entry);
                // The earliest of the three times stands for the entry.
                DateTime tmp = t1;
                if (tmp > t2) {
                    tmp = t2;
                }
                if (tmp > t3) {
                    tmp = t3;
                }
                FileTime filetime = new FileTime();
                filetime.filename = entry;
                filetime.time = tmp;
                filetimes.Add(filetime);
            }
            // Ascending order means each gap below is measured to the previous, earlier entry.
            filetimes.Sort((FileTime s1, FileTime s2) => {
                return DateTime.Compare(s1.time, s2.time);
            });
            // Starting from this fixed early time makes the first entry's gap span days, so the
            // first entry opens a folder named after its own time; the initial part is only a
            // placeholder.
            DateTime oldtime = new DateTime(1970, 1, 1);
            string part = folder + "\\" + oldtime.ToString("yyyyMMdd_HHmm") + "\\";
            foreach (FileTime filetime in filetimes) {
                TimeSpan elpased = (filetime.time).Subtract(oldtime);
                oldtime = filetime.time;
                // Days and Hours are components of the span, so with dateHours up to 24 this
                // equals a total gap of at least dateHours hours. A larger dateHours leaves only
                // the one-day test, since Hours never exceeds 23.
                if (elpased.Days >= 1 || elpased.Hours >= dateHours) {
                    part = folder + "\\" + oldtime.ToString("yyyyMMdd_HHmm") + "\\";
                    writeLine("moving timestamp ==> " + part);
                }
                // Entries after the first of a group reuse part, so the same folder is requested
                // once per entry.
                filelists.CreateDirectory(part);
                try {
                    string src = filetime.filename;
                    string dst = part + Path.GetFileName(src);
                    filelists.Move(src, dst);
                } catch (Exception) {
                    writeLine("ERR:'" + filetime.filename + "'のファイルが移動できませんでした。");
                }
            }
            // Recursing with the same root makes each time folder depth 2, which divide and
            // isNoFileLength treat as the first datetime level.
            if (useRecurse) {
                string[] dirctories = filelists.GetDirectories(folder);
                if (dirctories.Length > 0) {
                    foreach (String f in dirctories) {
                        if (!f.Equals(".") && !f.Equals("..") && !f.Equals(folder)) {
                            divide(f, root);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses each direct subfolder name as yyyyMMdd_HHmm and sets all three folder times to
        /// it. It reads the disk through Directory rather than filelists, so sub_main runs it after
        /// flush. A subfolder whose name does not parse makes ParseExact throw, and the exception
        /// reaches main.
        /// </summary>
        private void setDateTime(string folder) {
            foreach (String str in Directory.GetDirectories(folder)) {
                DateTime datetime = DateTime.ParseExact(Path.GetFileName(str), "yyyyMMdd_HHmm", null);
                Directory.SetCreationTime(str, datetime);
                Directory.SetLastWriteTime(str, datetime);
                Directory.SetLastAccessTime(str, datetime);
            }
        }

        /// <summary>
        /// Entry point that logs the stack trace of any exception from sub_main instead of letting
        /// it escape.
        /// </summary>
        virtual public void main(string[] args) {
            try {
                sub_main(args);
            } catch (Exception e) {
                writeLine("Exception:" + e.StackTrace);
            }
        }

        /// <summary>
        /// Reads options from the front of args until one is not recognised; that argument is taken
        /// as the folder, and anything after it is ignored. Options match case-insensitively as
        /// whole strings through isEquals, and a later option overrides an earlier one. An option
        /// whose value is missing at the end is skipped, while a value that is not an integer makes
        /// int.Parse throw, which main logs.
        /// </summary>
        virtual public void sub_main(string[] args) {
            string folder = "";
            int i = 0;
            // Because parsing stops at the first non-option, the folder must come last, and a
            // folder named like an option would be read as one.
            while (args.Length > i) {
                if (isEquals(args[i], "-help") || isEquals(args[i], "--help")) {
                    this.help = true;
                    i++;
                } else if (isEquals(args[i], "-demoving")) {
                    this.demovingFolders = true;
                    i++;
                } else if (isEquals(args[i], "-restore")) {
                    this.restore = true;
                    i++;
                } else if (isEquals(args[i], "-useOutputLog") || isEquals(args[i], "-v")) {
                    i++;
                    this.logLevel = 5;
                } else if (isEquals(args[i], "-unuseOutputLog")) {
                    i++;
                    this.logLevel = 0;
                } else if (isEquals(args[i], "-useRecurse") || isEquals(args[i], "-R")) {
                    i++;
                    this.useRecurse = true;
                } else if (isEquals(args[i], "-unuseRecurse")) {
                    i++;
                    this.useRecurse = false;
                } else if (isEquals(args[i], "-useRecurseWords")) {
                    i++;
                    this.useRecurseWords = true;
                } else if (isEquals(args[i], "-useKana")) {
                    i++;
                    this.useKANA = true;
                } else if (isEquals(args[i], "-unuseKana")) {
                    i++;
                    this.useKANA = false;
                } else if (isEquals(args[i], "-useShrinkWords")) {
                    i++;
                    this.useShrinkWords = true;
                } else if (isEquals(args[i], "-unuseShrinkWords")) {
                    i++;
                    this.useShrinkWords = false;
                } else if (isEquals(args[i], "-useRootFileLength")) {
                    i++;
                    this.useRootFileLength = true;
                } else if (isEquals(args[i], "-unuseRootFileLength")) {
                    i++;
                    this.useRootFileLength = false;
                } else if (isEquals(args[i], "-useFileLength")) {
                    i++;
                    this.useFileLength = true;
                } else if (isEquals(args[i], "-unuseFileLength")) {
                    i++;
                    this.useFileLength = false;
                } else if (isEquals(args[i], "-useRegexPostfix")) {
                    i++;
                    this.useRegexPostfix = true;
                } else if (isEquals(args[i], "-unuseRegexPostfix")) {
                    i++;
                    this.useRegexPostfix = false;
                } else if (isEquals(args[i], "-minMoveCounts")) {
                    i++;
                    if (args.Length > i) {
                        this.minMoveCounts = int.Parse(args[i]);
                        i++;
                    }
                } else if (isEquals(args[i], "-minFiles")) {
                    i++;
                    if (args.Length > i) {
                        this.minFiles = int.Parse(args[i]);
                        i++;
                    }
                } else if (isEquals(args[i], "-dateHours")) {
                    i++;
                    if (args.Length > i) {
                        this.dateHours = int.Parse(args[i]);
                        i++;
                    }
                } else if (isEquals(args[i], "-recurseLevel")) {
                    i++;
                    if (args.Length > i) {
                        this.recurseLevel = int.Parse(args[i]);
                        i++;
                    }
                } else if (isEquals(args[i], "-wordsplitVersion")) {
                    i++;
                    if (args.Length > i) {
                        this.wordsplitVersion = int.Parse(args[i]);
                        i++;
                    }
                } else if (isEquals(args[i], "-limit")) {
                    i++;
                    if (args.Length > i) {
                        this.limit = int.Parse(args[i]);
                        i++;
                    }
                } else if (isEquals(args[i], "-strIgnoreWords")) {
                    i++;
                    if (args.Length > i) {
                        this.strIgnoreWords = args[i];
                        i++;
                    }
                } else if (isEquals(args[i], "-strPriUp")) {
                    i++;
                    if (args.Length > i) {
                        this.strPriUp = args[i];
                        i++;
                    }
                } else if (isEquals(args[i], "-regexPostfix")) {
                    i++;
                    if (args.Length > i) {
                        this.strPostfix = args[i];
                        i++;
                    }
                    // The mode is set even when the value is missing, so the current strPostfix is
                    // then read as a regex.
                    this.useRegexPostfix = true;
                } else if (isEquals(args[i], "-postfix")) {
                    i++;
                    if (args.Length > i) {
                        this.strPostfix = args[i];
                        i++;
                    }
                    // Likewise the current strPostfix is then read as a '|' list of literal
                    // suffixes.
                    this.useRegexPostfix = false;
                } else if (isEquals(args[i], "-timeFolder")) {
                    i++;
                    this.usetimes = true;
                } else {
                    break;
                }
            }
            // From here the NamesSort length threshold equals minFiles, which is 0 unless
            // -minFiles was given.
            this.countsWordsLength = minFiles;
            if (args.Length > i) {
                folder = args[i];
            }
            // One trailing slash is removed. Paths below are joined with backslashes, and divide
            // compares them with root by string prefix and length.
            if (folder.EndsWith("/", StringComparison.Ordinal)) {
                folder = folder.Substring(0, folder.Length - 1);
            }
            // Help or a missing folder prints usage; the flush and end messages below still run.
            if (this.help||folder.Length==0) {
                writeLine("usage FileDivide [options] folder");
            } else {
                bool isDemoved = false;
                // A folder that does not exist ends the run before filelists is initialised or
                // flushed.
                if (!Directory.Exists(folder)) {
                    writeLine("folder not exist." + folder);
                    return;
                }
                // filelists must be initialised on the root before any listing, moving or
                // flushing.
                filelists.init(this, folder);
                if (this.restore) {
                    isDemoved = demoving(folder, folder);
                } else {
                    if (this.demovingFolders) {
                        isDemoved = demoving(folder, folder);
                    }
                    // demoving always returns false, so -demoving hands the tree to move2root and
                    // then divides it again, while -restore stops after move2root.
                    if (!isDemoved) {
                        if (this.usetimes) {
                            moveDateTime(folder, folder);
                        } else {
                            divide(folder, folder);
                        }
                    }
                }
            }
            writeLine("flushing..." + folder);
            // Flush comes before setDateTime, which reads the folders on disk.
            filelists.flush(this, folder);
            if (this.usetimes) {
                setDateTime(folder);
            }
            writeLine("FileDivide end");
        }
        /// <summary>
        /// Hands the whole tree under root to filelists.move2root; folder is not used, and the
        /// result is always false.
        /// </summary>
        private bool demoving(string folder, string root) {
            filelists.move2root(root);
            return false;
        }
        /// <summary>
        /// Decides whether NamesSort's word-length rule is off for folder. It is off at the root,
        /// at the first two levels in time-folder mode, and at depth 2 when folder is
        /// root\prefix\first word of a priority group. Depth is the number of backslash-separated
        /// parts after the root path: root is 1, root\A is 2 and root\A\B is 3.
        /// </summary>
        private bool isNoFileLength(string folder, string root) {
            bool ret = false;
            bool isRoot = folder.Equals(root);
            int targetRecurse = folder.Substring(root.Length).Split('\\').Length;
            if (isRoot) {
                ret = true;
            } else if (usetimes && targetRecurse < 3) {
                ret = true;
            } else if (targetRecurse == 2 && strPriUp != null && strPriUp.Length > 0) {
                string bprefix = null;
                string[] words = strPriUp.Split('|');
                foreach (string word in words) {
                    string priWord = word;
                    // Unlike movePriorityWords, which replaces the prefix, here "@name" extends it
                    // and a bare "@" removes its last part. Example: "@A|@B|X" gives root\A\B\X,
                    // and "@A|@B|@|Y" gives root\A\Y.
                    if (priWord.Substring(0, 1).Equals("@")) {
                        priWord = priWord.Substring(1);
                        if (priWord.Length == 0) {
                            if (bprefix != null) {
                                int index = bprefix.LastIndexOf("\\", StringComparison.Ordinal);
                                if (index >= 0) {
                                    bprefix = bprefix.Substring(0, index);
                                } else {
                                    bprefix = null;
                                }
                                // Popping the last part leaves null rather than an empty prefix,
                                // so findFolder does not get a doubled backslash.
                                if (bprefix != null && bprefix.Length == 0) {
                                    bprefix = null;
                                }
                            }
                        } else {
                            if (bprefix == null) {
                                bprefix = priWord;
                            } else {
                                bprefix = bprefix + "\\" + priWord;
                            }
                        }
                    } else {
                        string[] names = priWord.Split(',');
                        string findFolder = root + "\\";
                        if (bprefix != null) {
                            findFolder = findFolder + bprefix + "\\";
                        }
                        // Only the group's first word names its folder, as in movePriorityWords.
                        findFolder = findFolder + names[0];
                        if (folder.Equals(findFolder)) {
                            ret = true;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Divides one folder and then, when useRecurse is set, each of its subfolders with the
        /// same root. Files are listed through filelists, stripped of their extension and split
        /// into candidate words. picking, counting, adding and moving then choose words and move
        /// the files that contain them. Returning early for depth or minFiles also skips the
        /// subfolders below.
        /// </summary>
        private void divide(string folder, string root) {

            bool isRoot = folder.Equals(root);
            // Depth counts the root as 1: root\A leaves "\A", which splits into "" and "A", so 2.
            int targetRecurse = folder.Substring(root.Length).Split('\\').Length;
            // Example: recurseLevel 2 divides the root and its direct subfolders only.
            if (recurseLevel > 0 && targetRecurse > recurseLevel) {
                return;
            }

            // Reset from the user setting on every folder, since the previous folder may have
            // turned it off.
            tmpUseFileLength = useFileLength;
            if (isNoFileLength(folder, root)) {
                tmpUseFileLength = false;
            }

            bool is1stDatetimeFolder = false;
            // In time-folder mode, the root and the time folders directly under it count as the
            // first level.
            if (usetimes && targetRecurse < 3) {
                is1stDatetimeFolder = true;
            }

            // Rebuilt per folder, so names from a sibling's path do not block words here.
            this.ignoreWords = new List<string>();
            // Both folder and root must pass filelists.Exists; otherwise this folder and its
            // subfolders are skipped.
            if (filelists.Exists(folder, true) && filelists.Exists(root, true)) {
                this.pPriWords = null;
                // Priority words apply at the root, at the first time-folder levels, or everywhere
                // with useRecurseWords. They run before the file listing below.
                if ((isRoot || this.useRecurseWords) || is1stDatetimeFolder) {
                    if (strPriUp != null && strPriUp.Length > 0) {
                        movePriorityWords(folder, root, is1stDatetimeFolder);
                    }
                }
                if (strIgnoreWords != null) {
                    // A new Regex is built from strIgnoreWords for each folder, and an invalid
                    // pattern throws here.
                    this.pIgnoreWords = new Regex(strIgnoreWords, RegexOptions.IgnoreCase);
                }
                if (!isRoot) {
                    // Walks up from folder while the path is at least as long as root, adding each
                    // name, root's own included. Example: root D:\x and folder D:\x\A\B add "B",
                    // "A" and "x"; the next parent, D:\, is shorter than root and ends the loop.
                    string tmpfolder = folder;
                    for (; tmpfolder.Length >= root.Length; tmpfolder = Path.GetDirectoryName(tmpfolder)) {
                        string foldername = Path.GetFileName(tmpfolder);
                        ignoreWords.Add(foldername);
                    }
                }

                writeLine("parting... :" + folder);
                string[] files = filelists.GetFiles(folder);
                // Example: minFiles 3 skips a folder with 1 to 3 files, but an empty folder still
                // goes on, so its subfolders are reached.
                if (minFiles > 0 && files.Length > 0 && files.Length <= minFiles) {
                    return;
                }
                if (files != null) {
                    List<Filename> filenames = new List<Filename>();

                    string postfix = this.strPostfix;
                    int count = 0;
                    foreach (string entry in files) {
                        if (count > 0 && count % 100 == 0) {
                            writeLine("part(" + count + "/" + files.Length + ") -> " + entry);
                        }
                        string name = Path.GetFileName(entry);
                        if (name.Equals(".") || name.Equals("..")) {
                            continue;
                        }

                        // Same extension split as in movePriorityWords, but the extension is kept
                        // in ext so moving can rebuild the full file name as name + ext.
                        String ext = "";
                        if (this.strPostfix != null) {
                            if (useRegexPostfix) {
                                MatchCollection ms = new Regex(postfix, RegexOptions.IgnoreCase).Matches(name);
                                if (ms.Count > 0) {
                                    name = ms[0].Groups[1].Value;
                                    ext = ms[0].Groups[2].Value;
                                }
                            }
                            else {
                                string[] postfixs = this.strPostfix.Split('|');
                                foreach (string word in postfixs) {
                                    int index = name.IndexOf(word, StringComparison.Ordinal);
                                    if (word.Substring(0, 2) == "*." || word.Substring(0, 2) == "?.") {
                                        index = name.LastIndexOf(word.Substring(1, word.Length-1), StringComparison.Ordinal);
                                    }
                                    if (index >= 0) {
                                        ext = name.Substring(index);
                                        name = name.Substring(0, index);
                                        break;
                                    }
                                }
                            }
                        }
                        Filename filename = new Filename();
                        filename.filelist = new Filelist();
                        filename.filelist.name = name;
                        filename.filelist.ext = ext;
                        filename.parts = new Hashtable();
                        // Each piece that passes the number, punctuation, length and isLength
                        // filters is trimmed at both ends below and stored in parts. Keys are
                        // upper case, so one file counts a word once whatever its case.
                        foreach (string str in wordSplits(wordsplitVersion, name)) {
                            if (str.Length > 0 && !isNumber(str) && !isPunct(str) && isMinName(str) && isLength(str)) {
                                string str2 = str;
                                if (str2.Length > 0) {
                                    string start1 = str2.Substring(0, 1);
                                    string start2 = str2.Substring(1);
                                    int startCode1 = convCode(start2.Substring(0, 1), useKANA, useZENKAKU);
                                    string end1 = str2.Substring(str2.Length - 1);
                                    string end2 = str2.Substring(0, str2.Length - 1);
                                    int endCode1 = convCode(end2.Substring(end2.Length - 1), useKANA, useZENKAKU);
                                    // A leading symbol or closing bracket is dropped: "）Rock"
                                    // becomes "Rock".
                                    if (str2.Length > 1) {
                                        start1 = str2.Substring(0, 1);
                                        start2 = str2.Substring(1);
                                        startCode1 = convCode(start1, useKANA, useZENKAKU);
                                        if (startCode1 == CodeType.KIGOU || startCode1 == CodeType.RIGHT_B) {
                                            str2 = start2;
                                        }
                                    }
                                    // A trailing opening bracket is dropped: "Rock（" becomes
                                    // "Rock".
                                    if (str2.Length > 1) {
                                        end1 = str2.Substring(str2.Length - 1);
                                        end2 = str2.Substring(0, str2.Length - 1);
                                        endCode1 = convCode(end1, useKANA, useZENKAKU);
                                        if (endCode1 == CodeType.LEFT_B) {
                                            str2 = end2;
                                        }
                                    }
                                    // A leading particle character is dropped only when the
                                    // character after it is not hiragana: "の音楽" becomes "音楽",
                                    // while "のんびり" stays. With useKANA false nothing is classed
                                    // HIRAGANA, so a leading particle is always dropped.
                                    if (str2.Length > 1) {
                                        start1 = str2.Substring(0, 1);
                                        start2 = str2.Substring(1);
                                        startCode1 = convCode(start2.Substring(0, 1), useKANA, useZENKAKU);
                                        end1 = str2.Substring(str2.Length - 1);
                                        end2 = str2.Substring(0, str2.Length - 1);
                                        endCode1 = convCode(end2.Substring(end2.Length - 1), useKANA, useZENKAKU);
                                        //助詞に相当する１文字は無視する。
                                        if (start1 == "が" ||
                                                start1 == "は" ||
                                                start1 == "な" ||
                                                start1 == "と" ||
                                                start1 == "で" ||
                                                start1 == "て" ||
                                                start1 == "の" ||
                                                start1 == "に" ||
                                                start1 == "を") {
                                            if (startCode1 != CodeType.HIRAGANA) {
                                                str2 = start2;
                                            }
                                        }
                                    }
                                    // Likewise a trailing particle is dropped when the character
                                    // before it is not hiragana: "音楽の" becomes "音楽".
                                    if (str2.Length > 1) {
                                        start1 = str2.Substring(0, 1);
                                        start2 = str2.Substring(1);
                                        startCode1 = convCode(start2.Substring(0, 1), useKANA, useZENKAKU);
                                        end1 = str2.Substring(str2.Length - 1);
                                        end2 = str2.Substring(0, str2.Length - 1);
                                        endCode1 = convCode(end2.Substring(end2.Length - 1), useKANA, useZENKAKU);
                                        //助詞に相当する１文字は無視する。
                                        if (end1 == "が" || end1 == "は" || end1 == "な" || end1 == "と" || end1 == "で" || end1 == "て" || end1 == "の" || end1 == "に" || end1 == "を") {
                                            if (endCode1 != CodeType.HIRAGANA) {
                                                str2 = end2;
                                            }
                                        }

                                    }

                                }


                                // Symbol-only results and pieces already stored under this exact
                                // key are skipped. The first filters run again because trimming
                                // may have made the piece too short.
                                if (isKigouOnly(str2)) {

                                } else if (filename.parts.ContainsKey(str2)) {
                                } else if (str2.Length > 0 && !isNumber(str2) && !isPunct(str2) && isMinName(str2) && isLength(str2)) {
                                    // The key is upper case, but ContainsKey above tests the piece
                                    // as written, so a later spelling of the same word in another
                                    // case replaces the stored one.
                                    filename.parts[toCase(str2)] = str2;
                                }
                            }
                        }
                        filenames.Add(filename);

                        count++;
                        // Files after the limit are not read at all, so they take no part in
                        // picking or moving for this folder.
                        if (this.limit > 0 && count >= this.limit) {
                            writeLine("********** limit **********");
                            break;
                        }
                    }

                    writeLine("prioriting... :" + folder);
                    {
                        // The array index of each entry is the position that counting stores and
                        // adding uses to find a file again.
                        Filename[] files2 = filenames.ToArray();


                        {

                            Hashtable words = new Hashtable();
                            writeLine("picking...");
                            // The order matters: picking builds the word table, counting needs it
                            // to find each word's files, adding consumes those lists, and moving
                            // acts on what adding returns.
                            words = picking(words, files2);

                            writeLine("counting...");
                            List<Names> namelists;
                            {
                                namelists = counting(words, files2);
                                shrinking(namelists, files2, isRoot);
                                writeLine("adding...");
                                {
                                    List<Names> lists = adding(namelists, files2, isRoot);
                                    writeLine("moving...");
                                    moving(lists, folder, isRoot, is1stDatetimeFolder);
                                }
                            }
                        }
                    }
                }



                // Subfolders are listed after the moves, so the word folders just made are divided
                // too, and their own names then become ignore words there.
                if (useRecurse) {
                    //全てのフォルダについて同じように処理を行う。
                    string[] dirctories = filelists.GetDirectories(folder);
                    if (dirctories.Length > 0) {
                        foreach (String child_folder in dirctories) {
                            if (!child_folder.Equals(".") && !child_folder.Equals("..") && !child_folder.Equals(folder)) {
                                divide(child_folder, root);
                            }
                        }
                    }
                }
            }
        }

        //return new words
        private Hashtable picking(Hashtable words, Filename[] files) {
            // Adds a Word for each part of each file unless it is too short or matches an ignore
            // word or pIgnoreWords. Keys are upper case, so the first file to show a word sets its
            // stored spelling: "Rock" and then "ROCK" give one Word named "Rock". The table passed
            // in is filled and returned.
            int count = 0;
            foreach (Filename file in files) {
                if (count > 0 && count % 100 == 0 && logLevel >= 1) {
                    writeLine("pick(" + count + "/" + files.Length + ") -> " + file.filelist.name);
                }
                foreach (string part in file.parts.Keys) {
                    bool ignore = false;
                    foreach (string ignoreWord in ignoreWords) {
                        if (useShrinkWords) {
                            // isEquals turns the ignore word into a whole-string, case-insensitive
                            // pattern, so in folder "Rock" only "ROCK" is dropped. The isContains
                            // branch would also drop "ROCKLIVE".
                            ignore |= isEquals(part, ignoreWord);
                        } else {
                            ignore |= isContains(part, ignoreWord);
                        }
                    }
                    // Tested against the upper-case key; the pattern ignores case anyway.
                    if (pIgnoreWords != null) {
                        ignore |= pIgnoreWords.IsMatch(part);
                    }

                    if (!ignore) {
                        if (isMinName(part) && words[part] == null) {
                            Word word = new Word();
                            word.name = (string)file.parts[part];
                            // The target folder is the word's own spelling, so each of counting's
                            // folder groups holds one word.
                            word.folder = word.name;
                            word.isOneCodeType = isOneCodeType(word.name, useKANA, useZENKAKU);
                            // Each new word starts as non-priority; isPriUp and priUpNum only
                            // matter to NamesSort.
                            word.priUpNum = 100000;
                            word.isPriUp = false;
                            words[toCase(word.name)] = word;
                        }
                    }
                }
                count++;
            }
            return words;
        }
        //return new files
        private List<Names> counting(Hashtable words, Filename[] files) {
            // Builds one Names per word, listing the files whose base name contains the word
            // case-insensitively, each with its position in files. Example: words Rock and Live
            // over "Rock Live", "Rock Best" and "Jazz Live" give Rock positions 0 and 1 and Live
            // positions 0 and 2. A second pass sums matches over the Names that share a folder
            // into allFolderMatches.
            List<Names> namelist = new List<Names>();
            Hashtable folders = new Hashtable();
            int wordsCount = words.Values.Count;
            if (words.Count > 0) {
                int count = 0;
                foreach (Word word in words.Values) {
                    if (count > 0 && count % 1000 == 0 && logLevel == 1) {
                        writeLine("counting-1(" + count + "/" + words.Count + ") : " + word.name);
                    }
                    if (word != null) {
                        Names names = new Names();
                        names.word = word;
                        names.matches = 0;
                        names.allFolderMatches = 0;
                        names.matchFiles = new List<Filelist>();

                        pEquals = new Regex("^" + convRegex(names.word.name) + "$", RegexOptions.IgnoreCase);
                        pStartsWith = new Regex("^" + convRegex(names.word.name) + ".*$", RegexOptions.IgnoreCase);
                        pContains = new Regex(".*" + convRegex(names.word.name) + ".*", RegexOptions.IgnoreCase);

                        string wordStr = names.word.name;
                        int line = 0;
                        foreach (Filename file in files) {
                            string realname = file.filelist.name;
                            string realext = file.filelist.ext;

                            // Files with an empty base name, such as ".txt" under the default
                            // pattern, are skipped, but line still advances so positions stay
                            // equal to indexes in files.
                            if (realname != null && realname.Length > 0) {
                                Filelist filelist = new Filelist();
                                filelist.name = realname;
                                filelist.ext = realext;
                                filelist.position = line;
                                if (names.word.isPriUp) {
                                    if (isContains(realname, wordStr)) {
                                        names.matches++;
                                        names.matchFiles.Add(filelist);
                                    }
                                } else {
                                    if (isContains(realname, wordStr)) {
                                        names.matches++;
                                        names.matchFiles.Add(filelist);
                                    }
                                }
                            }
                            line++;
                        }
                        namelist.Add(names);
                        // Groups are keyed by the upper-case folder name. Since picking sets
                        // folder to the name and keys words by it, each group holds exactly one
                        // Names, and allFolderMatches ends equal to matches.
                        object obj = folders[toCase(names.word.folder)];
                        List<Names> foldernames;
                        if (obj == null) {
                            foldernames = new List<Names>();
                            folders[toCase(names.word.folder)] = foldernames;
                        } else {
                            foldernames = (List<Names>)obj;
                        }
                        foldernames.Add(names);
                        if (logLevel > 2 && names.matches > 0 && count > 0 && count % 100 == 0) {
                            writeLine("count(" + count + "/" + wordsCount + ") -> " + names.word.name + "(" + names.matchFiles.Count + ", " + names.matches + ")");
                        }
                        count++;
                    }
                }
            }
            int count2 = 0;
            foreach (Names names in namelist) {
                if (count2 > 0 && count2 % 1000 == 0 && logLevel == 1) {
                    writeLine("counting-2(" + count2 + "/" + words.Count + ") : " + names.word.name);
                }
                // isMatchKey returns null for a missing key, though every Names was put into a
                // group above.
                List<Names> foldernames = (List<Names>)isMatchKey(folders, toCase(names.word.folder));
                if (foldernames != null) {
                    int matches = 0;
                    foreach (Names foldername in foldernames) {
                        matches += foldername.matches;
                    }
                    foreach (Names foldername in foldernames) {
                        foldername.allFolderMatches = matches;
                    }
                }
                count2++;
            }
            return namelist;
        }

        private void shrinking(List<Names> namelists, Filename[] files, bool isRoot) {
            writeLine("shrinking...");
        }

        /// <summary>
        /// Greedy selection: sort the words with NamesSort and take the first with allFolderMatches
        /// at least minMoveCounts and matches above zero. Give it its files, remove them from every
        /// other word, and sort again until none qualifies. Returns the words in the order chosen.
        /// Example with minMoveCounts 2, Rock {0,1} and Live {0,2} at the root: if Rock sorts first
        /// it is taken, Live loses file 0 and drops to 1, so it no longer qualifies and file 2
        /// stays.
        /// </summary>
        private List<Names> adding(List<Names> namelists, Filename[] files, bool isRoot) {
            List<Names> namelists2 = new List<Names>();
            Names[] names = namelists.ToArray();
            writeLine("adding...");
            int count = 0;
            // count is the number of unclaimed files; it starts as the number of non-null entries.
            foreach (Filename filename in files) {
                if (filename != null) {
                    count++;
                }
            }
            if (names.Length > 0) {
                bool end = false;
                while (!end) {
                    end = true;
                    if (logLevel > 2) {
                        writeLine("sorting...");
                    }
                    // Counts drop as files are claimed, so the array is sorted again on every
                    // pass; nulls sort last.
                    Array.Sort(names, new NamesSort(this, this.pPriWords));
                    for (int i = 0; i < names.Length; i++) {
                        Names word = names[i];
                        if (word != null) {

                            pEquals = new Regex("^" + convRegex(word.word.name) + "$", RegexOptions.IgnoreCase);
                            pStartsWith = new Regex("^" + convRegex(word.word.name) + ".*$", RegexOptions.IgnoreCase);
                            pContains = new Regex(".*" + convRegex(word.word.name) + ".*", RegexOptions.IgnoreCase);

                            // allFolderMatches is the group total; with one word per group it
                            // equals matches.
                            int matches = word.allFolderMatches;
                            if (matches >= minMoveCounts && word.matches > 0) {
                                // Below the root, a word that matches every unclaimed file is
                                // passed over, since it would only move all of them one level
                                // down; at the root it is accepted.
                                if (isRoot || matches < count) {
                                    namelists2.Add(word);
                                    if (logLevel > 0) {
                                        writeLine("  add -> " + word.word.name + "(" + word.matchFiles.Count + ", " + word.matches + ")");
                                    }
                                    //file 移動予約
                                    foreach (Filelist filename in word.matchFiles) {
                                        if (filename != null) {
                                            int position = filename.position;
                                            // Marks the file as claimed in the shared array.
                                            files[position].filelist.name = null;
                                            files[position].filelist.ext = null;
                                            //field matches 減算
                                            //field allFolderMatches 減算
                                            foreach (Names fieldNames in names) {
                                                if (fieldNames != null) {
                                                    if (fieldNames != word) {
                                                        // Matching entries are collected first and nulled
                                                        // afterwards, so the indexes j stay valid while
                                                        // scanning; later loops skip the null holes.
                                                        ArrayList delList = new ArrayList();
                                                        int j = 0;
                                                        foreach (Filelist fieldFilename in fieldNames.matchFiles) {
                                                            if (fieldFilename != null) {
                                                                if (fieldFilename.position == position) {
                                                                    delList.Add(j);
                                                                }
                                                            }
                                                            j++;
                                                        }
                                                        foreach (int n in delList) {
                                                            fieldNames.matchFiles[n] = null;
                                                            // Both counters drop together, keeping
                                                            // allFolderMatches equal to matches for single-word
                                                            // groups.
                                                            fieldNames.matches--;
                                                            fieldNames.allFolderMatches--;
                                                        }
                                                    }
                                                }
                                            }
                                            count--;
                                        }
                                    }
                                    // The chosen word leaves the pool, and the loop restarts with
                                    // a fresh sort because counts have changed.
                                    names[i] = null;
                                    end = false;
                                    break;
                                }

                            }
                        }
                    }
                }
            }
            return namelists2;
        }

        /// <summary>
        /// For each chosen word with files left, creates folder\word.folder and stamps it with the
        /// current time. At the root, word.group is put in front when it is set and folder's path
        /// does not already contain it. Each remaining file is then moved from folder\name+ext into
        /// that folder. Because adding removed claimed files from later words, each file is moved
        /// at most once.
        /// </summary>
        private void moving(List<Names> lists, string folder, bool isRoot, bool is1stDatetimeFolder) {
            List<Names> lists2 = new List<Names>();
            for (int i = 0; i < lists.Count; i++) {
                if (lists[i].matches > 0) {
                    if (logLevel > 1) {
                        writeLine("move : " + lists[i].word.name + "  : " + lists[i].matches);
                    }
                    string newfolder = lists[i].word.folder;
                    if (lists[i].word.group != null && !isContains(folder, lists[i].word.group)) {
                        if (isRoot) {
                            newfolder = lists[i].word.group + "\\" + newfolder;
                        }
                    }

                    string src, dst;
                    string path = folder + "\\" + newfolder;
                    if (this.useMoveFile) {
                        try {
                            filelists.CreateDirectory(path);
                            // Create and time-stamp failures are logged, and the files are still
                            // attempted.
                            filelists.SetCreationTime(path, DateTime.Now);
                            filelists.SetLastAccessTime(path, DateTime.Now);
                            filelists.SetLastWriteTime(path, DateTime.Now);
                        } catch (Exception) {
                            writeLine("ERR:'" + path + "'のフォルダが作成できませんでした。");
                        }
                    }
                    foreach (Filelist filename in lists[i].matchFiles) {
                        if (filename != null) {
                            if (logLevel > 2) {
                                writeLine(" --> " + filename.name + filename.ext);
                            }
                            // Source and target rebuild the full name from the base and extension
                            // split off in divide.
                            src = folder + "\\" + filename.name + filename.ext;
                            dst = path + "\\" + filename.name + filename.ext;
                            if (this.useMoveFile) {
                                try {
									// Each failed move is logged, and the rest continue.
									filelists.Move(src, dst);
                                } catch (Exception) {
                                    writeLine("ERR:'" + src + "'のファイルが移動できませんでした。");
                                }
                            }
                        }
                    }
                } else {
                    if (logLevel > 2) {
                        writeLine("not move : " + lists[i].word.name + "  : " + lists[i].matches);
                    }
                    foreach (Filelist filename in lists[i].matchFiles) {
                        if (filename != null) {
                            if (logLevel > 1) {
                                writeLine(" --> " + filename.name);
                            }
                        }
                    }
                }
            }
            foreach (Names names in lists2) {
                if (logLevel > 1) {
                    writeLine("move : " + names.word.name + "  : " + names.matches);
                }
                string folderName = names.word.folder;
                if (names.word.group != null && !isContains(folder, names.word.group)) {
                    if (isRoot) {
                        folderName = names.word.group + "\\" + folderName;
                    }
                }
                string path = folder + "\\" + folderName;
                if (useMoveFile) {
                    try {
                        filelists.CreateDirectory(path);
                        filelists.SetCreationTime(path, DateTime.Now);
                        filelists.SetLastAccessTime(path, DateTime.Now);
                        filelists.SetLastWriteTime(path, DateTime.Now);
                    } catch (Exception) {
                        writeLine("ERR:'" + path + "'のフォルダが作成できませんでした。");
                    }
                }
                foreach (Filelist filename in names.matchFiles) {
                    if (filename != null) {
                        if (logLevel > 2) {
                            writeLine(" --> " + filename.name + filename.ext);
                        }
                        string src = folder + "\\" + filename.name + filename.ext;
                        string dst = path + "\\" + filename.name + filename.ext;
                        if (useMoveFile) {
                            try {
                                filelists.Move(src, dst);
                            } catch (Exception) {
                                writeLine("ERR:'" + src + "'のファイルが移動できませんでした。");
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Rejects pieces of one or two characters that start with a digit, letter, hiragana,
        /// symbol or bracket, or end with hiragana, a symbol or a bracket; anything longer passes.
        /// Examples: "ab" fails, "abc" passes, and two-kanji "音楽" and two-katakana "ロク" pass. With
        /// useKANA false, kana are NIHONNGO and pass this test.
        /// </summary>
        virtual public bool isLength(string str) {
            string start1 = str.Substring(0, 1);
            int startCode1 = convCode(start1, useKANA, useZENKAKU);
            {
                string end1 = str.Substring(str.Length - 1, 1);
                int endCode1 = convCode(end1, useKANA, useZENKAKU);
                if (startCode1 == CodeType.NUMBER || startCode1 == CodeType.ZENKAKUNUMBER ||
                    startCode1 == CodeType.ALPHABET || startCode1 == CodeType.ZENKAKUALPHABET ||
                    startCode1 == CodeType.HIRAGANA || startCode1 == CodeType.KIGOU ||
                    startCode1 == CodeType.LEFT_B || startCode1 == CodeType.RIGHT_B ||
                    endCode1 == CodeType.HIRAGANA || endCode1 == CodeType.KIGOU ||
                    endCode1 == CodeType.LEFT_B || endCode1 == CodeType.RIGHT_B) {
                    if (str.Length <= 2) {
                        return false;
                    }
                }

            }

            return true;
        }
        /// <summary>
        /// True when every character is classed UNKOWN by convCode, such as "・、"; an empty string
        /// also gives true.
        /// </summary>
        virtual public bool isPunct(string str) {
            for (int i = 0; i < str.Length; i++) {
                if (convCode(str.Substring(i, 1), useKANA, useZENKAKU) != CodeType.UNKOWN) {
                    return false;
                }
            }
            return true;
        }
        //記号文字なら true
        virtual public bool isKigouOnly(string str) {
            // True when no character is a letter, digit, kana or kanji, only unknown, blank,
            // symbol or bracket classes; an empty string gives true.
            int i = 0;
            int startCode1;
            for (i = 0; i < str.Length; i++) {
                startCode1 = convCode(str.Substring(i, 1), useKANA, useZENKAKU);
                switch (startCode1) {
                    case CodeType.UNKOWN:
                    case CodeType.BLANK:
                    case CodeType.KIGOU:
                    case CodeType.LEFT_B:
                    case CodeType.RIGHT_B: continue;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when every character is classed NUMBER. With useZENKAKU false, full-width digits
        /// count too, so "１２" is a number; an empty string gives true.
        /// </summary>
        virtual public bool isNumber(string str) {
            for (int i = 0; i < str.Length; i++) {
                if (convCode(str.Substring(i, 1), useKANA, useZENKAKU) != CodeType.NUMBER) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Length is measured after trimming whitespace, so " a " fails with minName 2.
        /// </summary>
        virtual public bool isMinName(string str) {
            if (str.Trim().Length >= minName) {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Whole-string, case-insensitive match of src against dst turned into a pattern by
        /// convRegex; used for option names and ignore words.
        /// </summary>
        private bool isEquals(string src, string dst) {
            Regex pattern = new Regex("^" + convRegex(dst) + "$", RegexOptions.IgnoreCase);
            return pattern.IsMatch(src);
        }

        /// <summary>
        /// Uses the pattern of the word that counting or adding set last.
        /// </summary>
        private bool isEquals(string src) {
            return pEquals.IsMatch(src);
        }

        private bool isStartsWith(string src) {
            return pStartsWith.IsMatch(src);
        }

        private bool isStartsWith(string src, string dst)
        {
            Regex pattern = new Regex("^" + convRegex(dst) + ".*$", RegexOptions.IgnoreCase);
            return pattern.IsMatch(src);
        }
        /// <summary>
        /// Unanchored match of dst as converted by convRegex, so full-width wildcards in dst take
        /// effect; used for priority words.
        /// </summary>
        private bool isContainsRegex(string src, string dst) {
            Regex pattern = new Regex(".*" + convRegex(dst) + ".*", RegexOptions.IgnoreCase);
            return pattern.IsMatch(src);
        }

        /// <summary>
        /// Case-insensitive substring test that upper-cases both sides in the current culture.
        /// </summary>
        private bool isContains(string src, string dst) {
            return src.ToUpper().Contains(dst.ToUpper());
        }

        /*
	     * 先頭文字のワードを返す。
	     */
        virtual public string wordPrefix(string str) {
            // Returns the part before the trailing run of one character class, scanning back from
            // the end; long-vowel marks and the wave dash take the class of a kana run. Example:
            // "ABCあいう" stops at "C" and returns "ABC". A string of fewer than two characters gives
            // an empty result, as does one made of a single class.
            string ret = "";
            int end = str.Length - 1;

            if (end > 0) {
                int type = convCode(str.Substring(end, 1), useKANA, useZENKAKU);
                int type2 = type;

                for (; end > 0; end--) {
                    string a = str.Substring(end, 1);
                    type2 = convCode(a, useKANA, useZENKAKU);
                    if (a.Equals("ー") || a.Equals("ー") || a.Equals("－") || a.Equals("～")) {
                        if (type == CodeType.KATAKANA || type == CodeType.HIRAGANA) {
                            type2 = type;
                        }
                    }
                    // end++ points back at the first character of the trailing run, so
                    // Substring(0, end) leaves it out.
                    if (type != type2) {
                        end++;
                        break;
                    }
                }

                ret = str.Substring(0, end);
            }

            return ret;
        }

        //ファイル名を分割する
        public string[] wordSplits(int wordsplitVersion, string str) {
            string[] ret;
            // Version 5 and any unknown number use wordSplit05; the field default is 3.
            switch (wordsplitVersion) {
                case 1:
                    ret = wordSplit01(str);
                    break;
                case 2:
                    ret = wordSplit02(str);
                    break;
                case 3:
                    ret = wordSplit03(str);
                    break;
                case 4:
                    ret = wordSplit04(str);
                    break;
                case 5:
                default:
                    ret = wordSplit05(str);
                    break;
            }
            return ret;
        }

        //簡易分解
        virtual public string[] wordSplit_alltype(string str) {
            // Cuts at every class change and at blanks, which are dropped. A kana run is kept only
            // when longer than countsOneType, except the final run, which is always kept. Example
            // with useKANA true: "Rock音楽ライブ 2" gives "Rock" and "音楽", drops the three-character
            // "ライブ" at the blank, and keeps the final "2".
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType2 = codeType1;
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            if (codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HANKAKU_KANA) {
                                if (strStart.Length > this.countsOneType) {
                                    array.Add(strStart);
                                }
                            } else {
                                array.Add(strStart);
                            }
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        start++;
                    } else {
                        // A wave dash or long-vowel mark after kana joins the kana run instead of
                        // starting a new one.
                        if (codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) {
                            if (str2 == "～" || str2 == "ー" || str2 == "－") {
                                codeType2 = codeType1;
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                if (codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HANKAKU_KANA) {
                                    if (strStart.Length > this.countsOneType) {
                                        array.Add(strStart);
                                    }
                                } else {
                                    array.Add(strStart);
                                }
                            }

                            strStart = "";
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }
        //簡易分解
        virtual public string[] wordSplit_nihongo(string str) {
            // Classifies with useKana false and useZenkaku true, so kanji, kana and full-width
            // letters and digits share the NIHONNGO class. Pieces break where that class meets
            // ASCII letters, digits or other classes, and at blanks. Example: "ABC日本語" gives "ABC"
            // and "日本語".
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), false, true);
                int codeType2StartStr = codeType1;
                int codeType2 = codeType1;
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, false, true);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType2StartStr = codeType2;
                        start++;
                    } else {
                        // A wave dash or long-vowel mark after Japanese text stays in the same
                        // piece.
                        if ((codeType1 == CodeType.HANKAKU_KANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA || codeType1 == CodeType.KANJI) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType2StartStr == CodeType.NUMBER) {
                            // A piece that began with a digit takes in following Japanese text,
                            // letters and digits: "2nd日本" stays one piece.
                            if ((codeType1 == CodeType.NIHONNGO || codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA ||
                                 codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                                (codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                                 codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER || codeType2 == CodeType.KANJI)) {
                                codeType1 = codeType2;
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType2StartStr = codeType2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        //簡易分解+漢字と日本語の間の助詞と、字種に変化があれば分ける。
        virtual public string[] wordSplit_nihongoJunction(string str) {
            // Same as wordSplit_nihongo, except that て, に, を and は get a class of their own. They
            // therefore cut the text and come out as separate one-character pieces: "音楽を聴く" gives
            // "音楽", "を" and "聴く". divide later drops such pieces through isMinName.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), false, true);
                int codeType2StartStr = codeType1;
                int codeType2 = codeType1;
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, false, true);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType2StartStr = codeType2;
                        start++;
                    } else {
                        // Reusing BLANK as the class makes the particle differ from its
                        // neighbours, but it is still appended as a piece rather than dropped like
                        // real whitespace.
                        if (str2 == "て" ||
                            str2 == "に" ||
                            str2 == "を" ||
                            str2 == "は") {
                            codeType2 = CodeType.BLANK;
                        }
                        if ((codeType1 == CodeType.HANKAKU_KANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA || codeType1 == CodeType.KANJI) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType2StartStr == CodeType.NUMBER) {
                            if ((codeType1 == CodeType.NIHONNGO || codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA ||
                                 codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                                (codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                                 codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER || codeType2 == CodeType.KANJI)) {
                                codeType1 = codeType2;
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType2StartStr = codeType2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        //簡易分解漢字から始まるものは最初から間引かない。
        virtual public string[] wordSplit_kanjistart(string str) {
            // Classes with useKANA. A piece that starts with kanji keeps taking kana, letters and
            // digits, so "音楽ライブ2" stays one piece. In other pieces, hiragana followed by kanji
            // does not cut ("かわいい猫" stays whole), and a kanji or kana right after one of the
            // listed particle characters joins. Those last two rules apply only when the piece did
            // not itself begin with a particle character.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                string str1 = "";
                string str1StartStr = str.Substring(0, 1);
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        str1 = "";
                        str1StartStr = str2;
                    } else {
                        if ((codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType1StartStr == CodeType.KANJI &&
                            (codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                            (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                             codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER)) {
                            codeType1 = codeType2;
                        } else if (!str1StartStr.Equals("な") && !str1StartStr.Equals("に") && !str1StartStr.Equals("ぬ") && !str1StartStr.Equals("ね") &&
                            !str1StartStr.Equals("の") && !str1StartStr.Equals("て") && !str1StartStr.Equals("に") && !str1StartStr.Equals("を") &&
                            !str1StartStr.Equals("は") && !str1StartStr.Equals("が") && !str1StartStr.Equals("と")
                            ) {
                            // Hiragana followed by kanji continues the piece.
                            if (codeType1 == CodeType.HIRAGANA && codeType2 == CodeType.KANJI) {
                                codeType1 = codeType2;
                            }
                            if (str1.Equals("な") || str1.Equals("に") || str1.Equals("ぬ") ||
                                str1.Equals("ね") || str1.Equals("の") || str1.Equals("て") ||
                                str1.Equals("に") || str1.Equals("を") || str1.Equals("は") ||
                                str1.Equals("が") || str1.Equals("と")
                                ) {
                                if (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA ||
                                    codeType2 == CodeType.HIRAGANA) {
                                    codeType1 = codeType2;
                                }
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            // A cut makes the new character the start of the next piece, which the
                            // rules above test through codeType1StartStr and str1StartStr.
                            codeType1StartStr = codeType2;
                            str1StartStr = str2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                        str1 = str2;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        //字種がXcnt回変わるごとに分割する。括弧で囲まれた部分はまとめて取り出す。
        virtual public string[] wordSplit_Xstart(string str, int Xcnt) {
            // Cuts after every Xcnt class changes, so each piece spans Xcnt class runs, and blanks
            // always cut. Example with Xcnt 2: "AB12あい" gives "AB12" and "あい"; with Xcnt 1 it cuts
            // at every change. A piece that starts with an opening bracket runs to the next
            // closing bracket and is emitted whole, brackets included, so "[Live]Rock" with Xcnt 1
            // gives "[Live]" and "Rock".
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                int cntX = 1;
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                    } else {
                        if (codeType1StartStr == CodeType.LEFT_B) {
                            // The character after the closing bracket is read but not consumed;
                            // continue makes the next pass start a new piece with it.
                            if (codeType2 == CodeType.RIGHT_B) {
                                strStart = strStart + str2;
                                start++;
                                if (start < str.Length) {
                                    str2 = str.Substring(start, 1);
                                } else {
                                    str2 = "";
                                }
                                codeType2 = convCode(str2, useKANA, useZENKAKU);
                                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                    array.Add(strStart);
                                }
                                strStart = "";
                                codeType1StartStr = codeType1 = codeType2;
                                continue;
                            }
                        } else if (codeType2 != codeType1) {
                            if (cntX >= Xcnt) {
                                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                    array.Add(strStart);
                                }
                                strStart = "";
                                codeType1StartStr = codeType2;
                                cntX = 0;
                            }
                            cntX++;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        //字種がXcnt回変わるごとに分割し、最初の変化位置から読み直す。
        virtual public string[] wordSplit_Xstart1(string str, int Xcnt) {
            // Like wordSplit_Xstart, but when Xcnt is above 1 it goes back after each cut to where
            // the piece's first class change was, so pieces overlap. Example with Xcnt 2: "AB12あい"
            // gives "AB12" and then "12あい". With Xcnt 1 it cuts at every change, as
            // wordSplit_Xstart does.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                int cntX = 0;
                int indx = 0;

                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        indx = start;
                    } else {
                        if (codeType1StartStr == CodeType.LEFT_B) {
                            if (codeType2 == CodeType.RIGHT_B) {
                                strStart = strStart + str2;
                                start++;
                                if (start < str.Length) {
                                    str2 = str.Substring(start, 1);
                                } else {
                                    str2 = "";
                                }
                                codeType2 = convCode(str2, useKANA, useZENKAKU);
                                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                    array.Add(strStart);
                                }
                                strStart = "";
                                codeType1StartStr = codeType1 = codeType2;
                                continue;
                            }
                        } else if (codeType2 != codeType1) {
                            cntX++;
                            if (cntX >= Xcnt) {
                                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                    array.Add(strStart);
                                }

                                strStart = "";
                                codeType1StartStr = codeType2;
                                cntX = 0;
                                if (Xcnt > 1) {
                                    // After the rewind, codeType1 still holds the class of the
                                    // character before the cut and cntX restarts at -1, which
                                    // decides where the next overlapping piece ends.
                                    start = indx; cntX--;
                                } else {
                                    codeType1 = codeType2;
                                    strStart = strStart + str2;
                                    start++;
                                }
                                indx = start;
                                continue;
                            }
                            if (cntX == 1)
                                indx = start;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        //区切りの先頭と同じ字種に戻ったところで分割する。括弧で囲まれた部分はまとめて取り出す。
        virtual public string[] wordSplit_Xstart2(string str, int Xcnt) {
            // Cuts when the class returns to the one the current piece started with, so a piece
            // holds one run of its starting class plus what follows before that class recurs.
            // Example: "AB12CD34" gives "AB12" and "CD34". Bracket groups are emitted whole, as in
            // wordSplit_Xstart.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                    } else {
                        if (codeType1StartStr == CodeType.LEFT_B) {
                            if (codeType2 == CodeType.RIGHT_B) {
                                strStart = strStart + str2;
                                start++;
                                if (start < str.Length) {
                                    str2 = str.Substring(start, 1);
                                } else {
                                    str2 = "";
                                }
                                codeType2 = convCode(str2, useKANA, useZENKAKU);
                                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                    array.Add(strStart);
                                }
                                strStart = "";
                                codeType1StartStr = codeType1 = codeType2;
                                continue;
                            }
                        } else if ((codeType2 != codeType1) && codeType1StartStr == codeType2) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType1StartStr = codeType2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        //簡易分解カタカナで始まるものは最初から間引かない。
        virtual public string[] wordSplit_kanastart(string str) {
            // Kanji followed by kana does not cut, so "聴く" stays whole. A piece that starts with
            // katakana or hiragana keeps taking kanji, kana, letters and digits, so "ライブ2" stays
            // whole. A letter before kana still cuts: "Liveライブ" gives "Live" and "ライブ". The
            // particle rules are those of wordSplit_kanjistart.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                string str1 = "";
                string str1StartStr = str.Substring(0, 1);
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        str1 = "";
                        str1StartStr = str2;
                    } else {
                        if ((codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType1 == CodeType.KANJI &&
                            (codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA)) {
                            codeType1 = codeType2;
                        } else if ((codeType1StartStr == CodeType.KATAKANA || codeType1StartStr == CodeType.HIRAGANA) &&
                            (codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                            (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                             codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER)) {
                            codeType1 = codeType2;
                        } else if (!str1StartStr.Equals("な") && !str1StartStr.Equals("に") && !str1StartStr.Equals("ぬ") && !str1StartStr.Equals("ね") &&
                            !str1StartStr.Equals("の") && !str1StartStr.Equals("て") && !str1StartStr.Equals("に") && !str1StartStr.Equals("を") &&
                            !str1StartStr.Equals("は") && !str1StartStr.Equals("が") && !str1StartStr.Equals("と")
                            ) {
                            if (codeType1 == CodeType.HIRAGANA && codeType2 == CodeType.KANJI) {
                                codeType1 = codeType2;
                            }
                            if (str1.Equals("な") || str1.Equals("に") || str1.Equals("ぬ") ||
                                str1.Equals("ね") || str1.Equals("の") || str1.Equals("て") ||
                                str1.Equals("に") || str1.Equals("を") || str1.Equals("は") ||
                                str1.Equals("が") || str1.Equals("と")
                                ) {
                                if (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA ||
                                    codeType2 == CodeType.HIRAGANA) {
                                    codeType1 = codeType2;
                                }
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType1StartStr = codeType2;
                            str1StartStr = str2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                        str1 = str2;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        //簡易分解、括弧で始まるものは最初から間引かない。
        virtual public string[] wordSplit_kigoustart(string str) {
            // A piece that starts with an opening bracket takes kana, kanji, letters, digits and
            // brackets up to a closing bracket. It is emitted with that bracket, and the next
            // character starts a new piece at once. Example: "（ライブ）音楽" gives "（ライブ）" and "音楽".
            // Other pieces follow wordSplit_kanastart's rules, without its kana-start rule.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                string str1 = "";
                string str1StartStr = str.Substring(0, 1);
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        str1 = "";
                        str1StartStr = str2;
                    } else {
                        if ((codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType1 == CodeType.KANJI &&
                            (codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA)) {
                            codeType1 = codeType2;
                        } else if (codeType1StartStr == CodeType.LEFT_B &&
                            (codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.ALPHABET ||
                             codeType1 == CodeType.NUMBER || codeType1 == CodeType.RIGHT_B || codeType1 == CodeType.LEFT_B ||
                             codeType1 == CodeType.KANJI) &&
                            (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                             codeType2 == CodeType.RIGHT_B || codeType2 == CodeType.LEFT_B || codeType2 == CodeType.ALPHABET ||
                             codeType2 == CodeType.NUMBER)) {
                            // The character after the closing bracket goes straight into the new
                            // piece, without the class checks the loop would apply to it.
                            if (codeType2 == CodeType.RIGHT_B && strStart.Length > 0) {
                                strStart = strStart + str2;
                                array.Add(strStart);
                                strStart = "";
                                str1StartStr = str2;
                                start++;
                                if (start < str.Length) {
                                    str2 = str.Substring(start, 1);
                                } else {
                                    str2 = "";
                                }
                                strStart = strStart + str2;
                                str1 = str2;
                                codeType2 = convCode(str2, useKANA, useZENKAKU);
                                codeType1StartStr = codeType2;
                                codeType1 = codeType2;
                                start++;
                                continue;
                            }
                            codeType1 = codeType2;
                            strStart = strStart + str2;
                            start++;
                            str1 = str2;
                            continue;
                        } else if (!str1StartStr.Equals("な") && !str1StartStr.Equals("に") && !str1StartStr.Equals("ぬ") && !str1StartStr.Equals("ね") &&
                            !str1StartStr.Equals("の") && !str1StartStr.Equals("て") && !str1StartStr.Equals("に") && !str1StartStr.Equals("を") &&
                            !str1StartStr.Equals("は") && !str1StartStr.Equals("が") && !str1StartStr.Equals("と")
                            ) {
                            if (codeType1 == CodeType.HIRAGANA && codeType2 == CodeType.KANJI) {
                                codeType1 = codeType2;
                            }
                            if (str1.Equals("な") || str1.Equals("に") || str1.Equals("ぬ") ||
                                str1.Equals("ね") || str1.Equals("の") || str1.Equals("て") ||
                                str1.Equals("に") || str1.Equals("を") || str1.Equals("は") ||
                                str1.Equals("が") || str1.Equals("と")
                                ) {
                                if (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA ||
                                    codeType2 == CodeType.HIRAGANA) {
                                    codeType1 = codeType2;
                                }
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType1StartStr = codeType2;
                            str1StartStr = str2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                        str1 = str2;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }
        //簡易分解数字で始まるものは最初から間引かない。
        virtual public string[] wordSplit_numstart(string str) {
            // Same rules as wordSplit_kanastart, but the class that makes a piece take in what
            // follows is a digit: "2nd音楽" stays one piece.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                string str1 = "";
                string str1StartStr = str.Substring(0, 1);
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        str1 = "";
                        str1StartStr = str2;
                    } else {
                        if ((codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType1 == CodeType.KANJI &&
                            (codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA)) {
                            codeType1 = codeType2;
                        } else if (codeType1StartStr == CodeType.NUMBER &&
                            (codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                            (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                             codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER)) {
                            codeType1 = codeType2;
                        } else if (!str1StartStr.Equals("な") && !str1StartStr.Equals("に") && !str1StartStr.Equals("ぬ") && !str1StartStr.Equals("ね") &&
                            !str1StartStr.Equals("の") && !str1StartStr.Equals("て") && !str1StartStr.Equals("に") && !str1StartStr.Equals("を") &&
                            !str1StartStr.Equals("は") && !str1StartStr.Equals("が") && !str1StartStr.Equals("と")
                            ) {
                            if (codeType1 == CodeType.HIRAGANA && codeType2 == CodeType.KANJI) {
                                codeType1 = codeType2;
                            }
                            if (str1.Equals("な") || str1.Equals("に") || str1.Equals("ぬ") ||
                                str1.Equals("ね") || str1.Equals("の") || str1.Equals("て") ||
                                str1.Equals("に") || str1.Equals("を") || str1.Equals("は") ||
                                str1.Equals("が") || str1.Equals("と")
                                ) {
                                if (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA ||
                                    codeType2 == CodeType.HIRAGANA) {
                                    codeType1 = codeType2;
                                }
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType1StartStr = codeType2;
                            str1StartStr = str2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                        str1 = str2;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }
        //簡易分解アルファベットで始まるものは最初から間引かない。
        virtual public string[] wordSplit_alphabetstart(string str) {
            // Same rules as wordSplit_kanastart, but the class that makes a piece take in what
            // follows is an ASCII letter: "Rock音楽" stays one piece.
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                string str1 = "";
                string str1StartStr = str.Substring(0, 1);
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        str1 = "";
                        str1StartStr = str2;
                    } else {
                        if ((codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType1 == CodeType.KANJI &&
                            (codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA)) {
                            codeType1 = codeType2;
                        } else if (codeType1StartStr == CodeType.ALPHABET &&
                            (codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                            (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                             codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER)) {
                            codeType1 = codeType2;
                        } else if (!str1StartStr.Equals("な") && !str1StartStr.Equals("に") && !str1StartStr.Equals("ぬ") && !str1StartStr.Equals("ね") &&
                            !str1StartStr.Equals("の") && !str1StartStr.Equals("て") && !str1StartStr.Equals("に") && !str1StartStr.Equals("を") &&
                            !str1StartStr.Equals("は") && !str1StartStr.Equals("が") && !str1StartStr.Equals("と")
                            ) {
                            if (codeType1 == CodeType.HIRAGANA && codeType2 == CodeType.KANJI) {
                                codeType1 = codeType2;
                            }
                            if (str1.Equals("な") || str1.Equals("に") || str1.Equals("ぬ") ||
                                str1.Equals("ね") || str1.Equals("の") || str1.Equals("て") ||
                                str1.Equals("に") || str1.Equals("を") || str1.Equals("は") ||
                                str1.Equals("が") || str1.Equals("と")
                                ) {
                                if (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA ||
                                    codeType2 == CodeType.HIRAGANA) {
                                    codeType1 = codeType2;
                                }
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType1StartStr = codeType2;
                            str1StartStr = str2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                        str1 = str2;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        /// <summary>
        /// Runs nine splitters on the same name and concatenates their pieces in a fixed order. The
        /// same piece usually appears several times; divide's parts table keeps one entry per word.
        /// </summary>
        virtual public string[] wordSplit03(string str) {
            string[] s1 = wordSplit_alltype(str); //基本分割
            string[] s2 = wordSplit_nihongo(str); //日本語に関してだけ分割する
            string[] s3 = wordSplit01(str);
            string[] s4 = wordSplit_numstart(str); //数字で始まるものは最初から分割しない
            string[] s5 = wordSplit_kanjistart(str); //漢字で始まるものは最初から分割しない
            string[] s6 = wordSplit_kanastart(str); //カタカナで始まるものは最初から分割しない
            string[] s7 = wordSplit_kigoustart(str); //記号で始まるものは最初から分割しない
            string[] s8 = wordSplit_alphabetstart(str); //アルファベットで始まるものは最初から分割しない
            string[] s9 = wordSplit_nihongoJunction(str); //漢字と日本語に関して、さらに接続も含めて分ける。

            // The size is the sum of all piece counts, and each CopyTo offset is the running total
            // of the lengths before it.
            string[] s = new string[s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length + s8.Length + s9.Length];

            s1.CopyTo(s, 0);
            s2.CopyTo(s, s1.Length);
            s3.CopyTo(s, s1.Length + s2.Length);
            s4.CopyTo(s, s1.Length + s2.Length + s3.Length);
            s5.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length);
            s6.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length);
            s7.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length);
            s8.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length);
            s9.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length + s8.Length);

            return s;

        }

        /// <summary>
        /// wordSplit03's nine splitters plus the three class-change splitters at Xcnt 2,
        /// concatenated in that order.
        /// </summary>
        virtual public string[] wordSplit04(string str) {
            string[] s1 = wordSplit_alltype(str); //基本分割
            string[] s2 = wordSplit_nihongo(str); //日本語に関してだけ分割する
            string[] s3 = wordSplit01(str);
            string[] s4 = wordSplit_numstart(str); //数字で始まるものは最初から分割しない
            string[] s5 = wordSplit_kanjistart(str); //漢字で始まるものは最初から分割しない
            string[] s6 = wordSplit_kanastart(str); //カタカナで始まるものは最初から分割しない
            string[] s7 = wordSplit_kigoustart(str); //記号で始まるものは最初から分割しない
            string[] s8 = wordSplit_alphabetstart(str); //アルファベットで始まるものは最初から分割しない
            string[] s9 = wordSplit_nihongoJunction(str); //漢字と日本語に関して、さらに接続も含めて分ける。
            string[] s10 = wordSplit_Xstart(str, 2);
            string[] s11 = wordSplit_Xstart1(str, 2);
            string[] s12 = wordSplit_Xstart2(str, 2);
            string[] s = new string[s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length + s8.Length + s9.Length + s10.Length + s11.Length + s12.Length];

            s1.CopyTo(s, 0);
            s2.CopyTo(s, s1.Length);
            s3.CopyTo(s, s1.Length + s2.Length);
            s4.CopyTo(s, s1.Length + s2.Length + s3.Length);
            s5.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length);
            s6.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length);
            s7.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length);
            s8.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length);
            s9.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length + s8.Length);
            s10.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length + s8.Length + s9.Length);
            s11.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length + s8.Length + s9.Length + s10.Length);
            s12.CopyTo(s, s1.Length + s2.Length + s3.Length + s4.Length + s5.Length + s6.Length + s7.Length + s8.Length + s9.Length + s10.Length + s11.Length);
            return s;

        }

        //wordSplit_Xstart系を使ったアルゴリズム
        virtual public string[] wordSplit05(string str) {
            // Runs wordSplit_Xstart, wordSplit_Xstart1 and wordSplit_Xstart2 for each Xcnt from 1
            // to 6 and appends all pieces, 18 splits per name. The first pass sets ret, so the
            // result is never null.
            string[] ret = null;

            for (int i = 1; i < 7; i++) {
                string[] s10X = wordSplit_Xstart(str, i);
                string[] s11X = wordSplit_Xstart1(str, i);
                string[] s12X = wordSplit_Xstart2(str, i);

                if (ret == null) {
                    string[] ss = new string[s10X.Length + s11X.Length + s12X.Length];


                    s10X.CopyTo(ss, 0);
                    s11X.CopyTo(ss, s10X.Length);
                    s12X.CopyTo(ss, s10X.Length + s11X.Length);
                    ret = ss;

                } else {
                    string[] ss = new string[ret.Length + s10X.Length + s11X.Length + s12X.Length];

                    ret.CopyTo(ss, 0);
                    s10X.CopyTo(ss, ret.Length);
                    s11X.CopyTo(ss, ret.Length + s10X.Length);
                    s12X.CopyTo(ss, ret.Length + s10X.Length + s11X.Length);
                    ret = ss;
                }
            }
            return ret;
        }

        /// <summary>
        /// Puts the trimmed pieces of gSeg.Segment in front of the wordSplit03 result.
        /// </summary>
        virtual public string[] wordSplit03X(string str) {
            string[] s1 = gSeg.Segment(str);
            for (int i = 0; i < s1.Length; i++) {
                s1[i] = s1[i].Trim();
            }
            string[] s2 = wordSplit03(str);

            string[] ss = new string[s1.Length + s2.Length];

            System.Array.Copy(s1, ss, s1.Length);
            System.Array.Copy(s2, 0, ss, s1.Length, s2.Length);

            return ss;
        }

        /// <summary>
        /// Like wordSplit01, except that pieces starting with katakana, hiragana or a digit also
        /// keep taking kanji, kana, letters and digits, not only pieces starting with kanji.
        /// </summary>
        virtual public string[] wordSplit02(string str) {
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                string str1 = "";
                string str1StartStr = str.Substring(0, 1);
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        str1 = "";
                        str1StartStr = str2;
                    } else {
                        if ((codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType1 == CodeType.KANJI &&
                            (codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA)) {
                            codeType1 = codeType2;
                        } else if ((codeType1StartStr == CodeType.KANJI || codeType1StartStr == CodeType.KATAKANA ||
                                    codeType1StartStr == CodeType.HIRAGANA || codeType1StartStr == CodeType.NUMBER) &&
                            (codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                            (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                             codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER)) {
                            codeType1 = codeType2;
                        } else if (!str1StartStr.Equals("な") && !str1StartStr.Equals("に") && !str1StartStr.Equals("ぬ") && !str1StartStr.Equals("ね") &&
                            !str1StartStr.Equals("の") && !str1StartStr.Equals("て") && !str1StartStr.Equals("に") && !str1StartStr.Equals("を") &&
                            !str1StartStr.Equals("は") && !str1StartStr.Equals("が") && !str1StartStr.Equals("と")
                            ) {
                            if (codeType1 == CodeType.HIRAGANA && codeType2 == CodeType.KANJI) {
                                codeType1 = codeType2;
                            }
                            if (str1.Equals("な") || str1.Equals("に") || str1.Equals("ぬ") || str1.Equals("ね") ||
                                str1.Equals("の") || str1.Equals("て") || str1.Equals("に") || str1.Equals("を") ||
                                str1.Equals("は") || str1.Equals("が") || str1.Equals("と")
                                ) {
                                if (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA) {
                                    codeType1 = codeType2;
                                }
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType1StartStr = codeType2;
                            str1StartStr = str2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                        str1 = str2;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }
        /// <summary>
        /// Cuts at class changes and blanks, with these exceptions: a wave dash or long-vowel mark
        /// after kana joins, kanji followed by kana joins, and a piece starting with kanji keeps
        /// taking kana, letters and digits. Hiragana followed by kanji joins, and so does a kanji
        /// or kana after a listed particle character, these two only when the piece did not start
        /// with a particle. Example: "ABC音楽ライブ" gives "ABC" and "音楽ライブ".
        /// </summary>
        virtual public string[] wordSplit01(string str) {
            List<string> array = new List<string>();
            if (str.Length > 0) {
                int start = 0;
                string strStart = "";
                int codeType1 = convCode(str.Substring(start, 1), useKANA, useZENKAKU);
                int codeType1StartStr = codeType1;
                int codeType2 = codeType1;
                string str1 = "";
                string str1StartStr = str.Substring(0, 1);
                while (start < str.Length) {
                    string str2 = str.Substring(start, 1);
                    codeType2 = convCode(str2, useKANA, useZENKAKU);
                    if (codeType2 == CodeType.BLANK) {
                        if (strStart.Length > 0) {
                            array.Add(strStart);
                        }
                        strStart = "";
                        codeType1 = codeType2;
                        codeType1StartStr = codeType2;
                        start++;
                        str1 = "";
                        str1StartStr = str2;
                    } else {
                        if ((codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.KATAKANA) &&
                            (str2 == "～" || str2 == "ー" || str2 == "－")) {
                            codeType2 = codeType1;
                        } else if (codeType1 == CodeType.KANJI &&
                            (codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA)) {
                            codeType1 = codeType2;
                        } else if (codeType1StartStr == CodeType.KANJI &&
                            (codeType1 == CodeType.KATAKANA || codeType1 == CodeType.HIRAGANA || codeType1 == CodeType.NIHONNGO ||
                             codeType1 == CodeType.ALPHABET || codeType1 == CodeType.NUMBER || codeType1 == CodeType.KANJI) &&
                            (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA ||
                             codeType2 == CodeType.NIHONNGO || codeType2 == CodeType.ALPHABET || codeType2 == CodeType.NUMBER)) {
                            codeType1 = codeType2;
                        } else if (!str1StartStr.Equals("な") && !str1StartStr.Equals("に") && !str1StartStr.Equals("ぬ") && !str1StartStr.Equals("ね") &&
                            !str1StartStr.Equals("の") && !str1StartStr.Equals("て") && !str1StartStr.Equals("に") && !str1StartStr.Equals("を") &&
                            !str1StartStr.Equals("は") && !str1StartStr.Equals("が") && !str1StartStr.Equals("と")
                            ) {
                            if (codeType1 == CodeType.HIRAGANA && codeType2 == CodeType.KANJI) {
                                codeType1 = codeType2;
                            }
                            if (str1.Equals("な") || str1.Equals("に") || str1.Equals("ぬ") || str1.Equals("ね") ||
                                str1.Equals("の") || str1.Equals("て") || str1.Equals("に") || str1.Equals("を") ||
                                str1.Equals("は") || str1.Equals("が") || str1.Equals("と")
                                ) {
                                if (codeType2 == CodeType.KANJI || codeType2 == CodeType.KATAKANA || codeType2 == CodeType.HIRAGANA) {
                                    codeType1 = codeType2;
                                }
                            }
                        }
                        if (codeType2 != codeType1) {
                            if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                                array.Add(strStart);
                            }
                            strStart = "";
                            codeType1StartStr = codeType2;
                            str1StartStr = str2;
                        }
                        codeType1 = codeType2;
                        strStart = strStart + str2;
                        start++;
                        str1 = str2;
                    }
                }
                if (strStart.Length > 0 && !pBlank.IsMatch(strStart)) {
                    array.Add(strStart);
                }
            }
            return array.ToArray();
        }

        /// <summary>
        /// Collects every substring that begins at a kanji, kana, digit or letter, longest first,
        /// keeping those that pass isMinName and are not pure whitespace. Example with minName 2:
        /// "AB1" gives "AB1", "AB" and "B1". A name of n characters can yield about n²/2 pieces.
        /// </summary>
        virtual public string[] wordSplit2(string str) {
            List<string> array = new List<string>();

            int len = str.Length;
            for (int i = 0; i < str.Length; i++) {
                int codeType = convCode(str.Substring(i, 1), useKANA, useZENKAKU);
                if (codeType == CodeType.KANJI || codeType == CodeType.HIRAGANA || codeType == CodeType.KATAKANA || codeType == CodeType.NUMBER || codeType == CodeType.ALPHABET) {
                    for (int j = len - i; j > 0; j--) {
                        int codeType2 = convCode(str.Substring(i+j-1, 1), useKANA, useZENKAKU);
                        if (codeType == CodeType.KANJI || codeType == CodeType.HIRAGANA || codeType == CodeType.KATAKANA || codeType == CodeType.NUMBER || codeType == CodeType.ALPHABET) {
                            string str2 = str.Substring(i, j);

                            if (str2.Length > 0 && isMinName(str2) && !pBlank.IsMatch(str2)) {
                                array.Add(str2);
                            }
                        }
                    }
                }
            }
            return array.ToArray();
        }

        //キーフレーズ抽出サービスによる分割
        virtual public string[] wordSplit3(string str) {
			string APPID = "YOUR_APP_ID";
            // Blocking request that sends the name, URL-escaped, to a remote web service.
            // GetResponse throws on network or HTTP errors, and nothing here catches it.
            System.Net.WebRequest req = System.Net.WebRequest.Create("http://jlp.yahooapis.jp/KeyphraseService/V1/extract?appid=" + APPID
                              + "&sentence=" + System.Uri.EscapeDataString(str) + "&output=json");
            req.Headers.Add("Accept-Language:ja,en-us;q=0.7,en;q=0.3");
            System.Net.WebResponse response = req.GetResponse();
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
            Stream st = response.GetResponseStream();
            StreamReader sr = new StreamReader(st, enc);
            String jsonText = sr.ReadToEnd();
            sr.Close();
            st.Close();

            List<String> ret = new List<String>();
            // The JSON is read by hand: the outer braces are cut off, and the rest is split at
            // commas and then at colons. The text between the first pair of quotes before each
            // colon is unescaped and split at spaces. Example: {"Rock":100,"Live Tour":60} yields
            // "Rock", "Live" and "Tour".
            jsonText = jsonText.Substring(1, jsonText.Length - 2);
            String[] columns = jsonText.Split(',');

            for (int i = 0; i < columns.Length; ++i) {
                String[] pair = columns[i].Split(':');
                if (pair.Length >= 1) {
                    string[] values = pair[0].Split('"');
                    if (values.Length >= 2) {
                        foreach (String w in System.Text.RegularExpressions.Regex.Unescape(values[1]).Split(' ')) {
                            ret.Add(w);
                        }
                    }
                }
            }

            return ret.ToArray();
        }
        /// <summary>
        /// Sends the name to a remote web service and reads its XML reply with regexes. Within each
        /// MorphemList, Surface texts are joined until a surface that is a single space; the
        /// surfaces after it carry over as the start of the next MorphemList's text. Each joined
        /// text is split at spaces into the result.
        /// </summary>
        virtual public string[] wordSplit4(string str) {
			string APPID = "YOUR_APP_ID";
			System.Net.WebRequest req = System.Net.WebRequest.Create("http://jlp.yahooapis.jp/DAService/V1/parse?appid=" + APPID
			                  + "&sentence=" + System.Uri.EscapeDataString(str));
			req.Headers.Add("Accept-Language:ja,en-us;q=0.7,en;q=0.3");
			System.Net.WebResponse response = req.GetResponse();
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("UTF-8");
			Stream st = response.GetResponseStream();
			StreamReader sr = new StreamReader(st, enc);
			String xmlText = sr.ReadToEnd();
			sr.Close();
			st.Close();
			List<String> ret = new List<String>();
			string w = "";
			string rest = "";

			// Newlines are replaced because "." in the patterns below does not match a newline.
			xmlText = xmlText.Replace('\n', ' ');
			foreach (Match morphemList in System.Text.RegularExpressions.Regex.Matches(xmlText, "\\<MorphemList\\>.*?\\<\\/MorphemList\\>")) {
				MatchCollection ss = System.Text.RegularExpressions.Regex.Matches(morphemList.Value, "\\<Surface\\>.*?\\<\\/Surface\\>");
				bool afterBlank = false;
				foreach (Match surfaceMatch in ss) {
					string surface = surfaceMatch.Value;
					int index = surface.IndexOf("</Surface>");
					// 9 is the length of "<Surface>", so this keeps the text between the tags.
					surface = surface.Substring(9, index - 9);
					if (afterBlank) {
						rest += surface;
					} else if (surface == " ") {
						afterBlank = true;
					} else {
						w += surface;
					}
				}
				foreach (String s in w.Split(' ')) {
					ret.Add(s);
				}
				if (rest.Length > 0) {
					w = rest;
					rest = "";
				} else {
					w = "";
				}
			}

			return ret.ToArray();
		}

		/// <summary>
		/// True when every character has the class of the first one. str must be non-empty, since
		/// its first character is read unconditionally.
		/// </summary>
		virtual public bool isOneCodeType(string str, bool useKana, bool useZenkaku) {
			int start = 0;
			int codeType = convCode(str.Substring(start, 1), useKana, useZenkaku);
			for (; start < str.Length; start++) {
				string str2 = str.Substring(start, 1);
				if (codeType != convCode(str2, useKana, useZenkaku)) {
					return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Classifies one character; the checks run in a fixed order, and the first hit wins.
        /// Whitespace is BLANK, the listed full-width marks are UNKOWN, and brackets are LEFT_B or
        /// RIGHT_B. Kanji, hiragana and katakana get their own class with useKana, otherwise
        /// NIHONNGO. Full-width letters and digits are ALPHABET and NUMBER unless useZenkaku moves
        /// them to the Japanese class. ASCII letters and digits follow, then half-width katakana,
        /// and anything else is UNKOWN.
        /// </summary>
        int convCode(string c, bool useKana, bool useZenkaku) {
            if (pBlank.IsMatch(c)) {
                return CodeType.BLANK;
            }
            if (c.Equals("・") || c.Equals("、") || c.Equals("？") || c.Equals("！") || c.Equals("＃") || c.Equals("＄") || c.Equals("％") || c.Equals("＆") || c.Equals("’") || c.Equals("＠") || c.Equals("＿")) {
                return CodeType.UNKOWN;
            }
            if (c.Equals("[") || c.Equals("<") || c.Equals("(") || c.Equals("{") || c.Equals("{") || c.Equals("【") || c.Equals("「") || c.Equals("『") || c.Equals("［") || c.Equals("〈") || c.Equals("≪") || c.Equals("《") || c.Equals("〔") || c.Equals("（") || c.Equals("＜") || c.Equals("｛")) return CodeType.LEFT_B;
            if (c.Equals("]") || c.Equals(">") || c.Equals(")") || c.Equals("}") || c.Equals("}") || c.Equals("】") || c.Equals("」") || c.Equals("』") || c.Equals("］") || c.Equals("〉") || c.Equals("≫") || c.Equals("》") || c.Equals("〕") || c.Equals("）") || c.Equals("＞") || c.Equals("｝")) return CodeType.RIGHT_B;
            // The iteration mark is classed with kanji.
            if (c.Equals("々")) {
                if (!useKana) {
                    return CodeType.NIHONNGO;
                } else {
                    return CodeType.KANJI;
                }
            }
            if (c.Equals("゚") || c.Equals("゙") || c.Equals("！")) {
                if (!useKana) {
                    return CodeType.NIHONNGO;
                } else {
                    return CodeType.KATAKANA;
                }
            }

            Regex KJ = new Regex("[\\p{IsCJKUnifiedIdeographs}\\p{IsCJKCompatibilityIdeographs}\\p{IsCJKUnifiedIdeographsExtensionA}]"
                   + "|[\\uD840-\\uD869][\\uDC00-\\uDFFF]"
                   + "|\\uD869[\\uDC00-\\uDEDF]");
            if (KJ.IsMatch(c)) {
                if (!useKana) {
                    return CodeType.NIHONNGO;
                } else {
                    return CodeType.KANJI;
                }
            }


            // With useZenkaku true, full-width letters count as Japanese text: KANJI with useKana,
            // otherwise NIHONNGO. The digit check below does the same for full-width digits.
            Regex EL = new Regex("[ａ-ｚＡ-Ｚ]");
            if (EL.IsMatch(c)) {
                if (!useZenkaku) {
                    return CodeType.ALPHABET;
                } else {
                    if (!useKana) {
                        return CodeType.NIHONNGO;
                    } else {
                        return CodeType.KANJI;
                    }
                }
            }
            Regex NU = new Regex("[０-９]");
            if (NU.IsMatch(c)) {
                if (!useZenkaku) {
                    return CodeType.NUMBER;
                } else {
                    if (!useKana) {
                        return CodeType.NIHONNGO;
                    } else {
                        return CodeType.KANJI;
                    }
                }
            }
            Regex HR = new Regex("^\\p{IsHiragana}+$");
            if (HR.IsMatch(c)) {
                if (!useKana) {
                    return CodeType.NIHONNGO;
                } else {
                    return CodeType.HIRAGANA;
                }
            }
            Regex KT = new Regex("^[\\p{IsKatakana}\\u31F0-\\u31FF\\u3099-\\u309C]+$");
            if (KT.IsMatch(c)) {
                if (!useKana) {
                    return CodeType.NIHONNGO;
                } else {
                    return CodeType.KATAKANA;
                }
            }
            Regex el = new Regex("[a-zA-Z]");
            if (el.IsMatch(c)) {
                return CodeType.ALPHABET;
            }
            Regex nu = new Regex("[0-9]");
            if (nu.IsMatch(c)) {
                return CodeType.NUMBER;
            }

            // The range covers half-width katakana and its punctuation; the final '-' in the class
            // also puts an ASCII hyphen here.
            Regex HW = new Regex("^[\\uFF65-\\uFF9F-]+$");
            if (HW.IsMatch(c)) {
                return CodeType.HANKAKU_KANA;
            }
            return CodeType.UNKOWN;
        }

        /// <summary>
        /// Builds a regex fragment from a word. If it holds "？？？", each occurrence becomes ".+";
        /// failing that, if it holds "＊＊＊", each becomes ".*", and in these two cases the rest is
        /// left as it is. Otherwise the characters . * ( ) [ ] ^ $ \ + - are escaped one by one.
        /// Examples: "a.b" gives "a\.b", and "Live？？？Tour" gives "Live.+Tour".
        /// </summary>
        private string convRegex(string str) {
            string str2 = "";
            if (str.Contains("？？？")) {
                str2 = str.Replace("？？？", ".+");
            } else if (str.Contains("＊＊＊")) {
                str2 = str.Replace("＊＊＊", ".*");
            } else {
                for (int i = 0; i < str.Length; i++) {
                    string s = str.Substring(i, 1);
                    if (s == "." || s == "*" || s == "(" || s == ")" || s == "[" || s == "]" || s == "^" || s == "$" || s == "\\" || s == "+" || s == "-") {
                        str2 = str2 + "\\";
                    }
                    str2 = str2 + s;
                }
            }
            return str2;
        }

        /// <summary>
        /// Sends every message to the callback given to the constructor, or to Console when there
        /// is none.
        /// </summary>
        public void writeLine(string str) {
            if (stdout != null) {
                stdout(str);
            } else {
                Console.WriteLine(str);
            }
        }

        /// <summary>
        /// One candidate word. name keeps the first spelling seen, and folder is the subfolder name
        /// its files go to. group is an optional parent folder that moving uses at the root.
        /// isPriUp and priUpNum are its priority for NamesSort, and isOneCodeType records whether
        /// all its characters share one class.
        /// </summary>
        private class Word {
            internal string name;
            internal string folder;
            internal bool isOneCodeType;
            internal bool isPriUp;
            internal int priUpNum;
            internal string group;
        }

        /// <summary>
        /// A file's base name and extension as split in divide, plus position, its index in the
        /// array divide builds. adding nulls name and ext when the file is claimed.
        /// </summary>
        private class Filelist {
            internal string name;
            internal string ext;
            internal int position;
        }

        /// <summary>
        /// One file of the folder with its candidate words; parts maps each upper-case word to its
        /// spelling.
        /// </summary>
        private class Filename {
            internal Filelist filelist;
            internal Hashtable parts;
        }

        /// <summary>
        /// A word with its matching files. matches counts the non-null entries of matchFiles, and
        /// allFolderMatches sums matches over the words sharing its folder. matchFiles holds null
        /// holes where adding removed files claimed by other words.
        /// </summary>
        private class Names {
            internal Word word;
            internal int matches;
            internal int allFolderMatches;
            internal List<Filelist> matchFiles;
        }

        /// <summary>
        /// An entry path with the earliest of its three timestamps, for sorting in moveDateTime.
        /// </summary>
        private class FileTime {
            public string filename;
            public DateTime time;
        }

        /// <summary>
        /// Orders words for adding, best first, with nulls last. Each step is used only if the
        /// earlier ones tie: priority words first when outerInstance.pPriWords is set, then more
        /// matches first if either word has priority. Next comes the word-length rule when
        /// tmpUseFileLength is on, then more allFolderMatches first, priority first, and finally
        /// the longer name first.
        /// </summary>
        private class NamesSort : IComparer<Names> {
            private readonly FileDivider outerInstance;

            public NamesSort(FileDivider outerInstance, Regex regex) {
                this.outerInstance = outerInstance;
                this.pPriWords = regex;
            }
            private Regex pPriWords;
            public virtual int Compare(Names o1, Names o2) {
                int compare = 0;
                if (o1 == null && o2 == null) {
                    return 0;
                }

                if (o1 != null && o2 == null) {
                    return -1;
                }

                if (o1 == null && o2 != null) {
                    return 1;
                }
                int s1 = o1.allFolderMatches;
                int s2 = o2.allFolderMatches;
                if (outerInstance.pPriWords != null) {
                    bool pri1 = o1.word.isPriUp;
                    bool pri2 = o2.word.isPriUp;
                    if (pri1 && pri2) {
                        compare = o1.word.priUpNum - o2.word.priUpNum;
                    } else if (pri1) {
                        compare = -1;
                    } else if (pri2) {
                        compare = 1;
                    }
                    if (compare != 0) {
                        return compare;
                    }
                }
                if (compare == 0) {
                    if (o1.word.isPriUp || o2.word.isPriUp) {
                        compare = s2 - s1;
                    }
                }
                if (compare == 0) {
                    // Length rule: a longer name wins only when its own count exceeds
                    // countsWordsLength. Example with countsWordsLength 3: "Live" with 5 matches
                    // and "LiveTour" with 4 puts "LiveTour" first. If "LiveTour" had only 3, the
                    // rule would give 0, and "Live" would win on count below.
                    if (outerInstance.tmpUseFileLength) {
                        int min = outerInstance.countsWordsLength;
                        int m1 = o2.word.name.Length;
                        int n1 = o1.word.name.Length;

                        if (m1 > n1) {
                            if (s2 > min) {
                                compare = 1;
                            }
                        } else if (m1 < n1) {
                            if (s1 > min) {
                                compare = -1;
                            }
                        } else {
                            // With equal lengths, names sort in descending string order if o2's
                            // count exceeds the threshold, or else in ascending order if o1's
                            // does; both use culture-aware CompareTo.
                            if (s2 > min) {
                                compare = o2.word.name.CompareTo(o1.word.name);
                            } else if (s1 > min) {
                                compare = o1.word.name.CompareTo(o2.word.name);
                            }
                        }
                    }
                }
                if (compare == 0) {
                    // Positive when o2 has more matches, so larger counts come first.
                    compare = s2 - s1;

                }

                if (compare == 0) {
                    if (o1.word.isPriUp && !o2.word.isPriUp) {
                        compare = -1;
                    } else if (!o1.word.isPriUp && o2.word.isPriUp) {
                        compare = 1;
                    }
                }

                if (compare == 0) {
                    // The last tie-break puts the longer name first; equal lengths return 0, and
                    // Array.Sort may then order the two either way.
                    compare = o2.word.name.Length - o1.word.name.Length;

                }

                return compare;
            }
        }

        /// <summary>
        /// Character classes returned by convCode, compared only for equality; the numbers carry no
        /// order.
        /// </summary>
        private class CodeType {
            internal const int UNKOWN = 0;
            internal const int BLANK = 1;
            internal const int NUMBER = 2;
            internal const int ALPHABET = 3;
            internal const int HANKAKU_KANA = 4;
            internal const int KIGOU = 5;
            internal const int ZENKAKUNUMBER = 6;
            internal const int ZENKAKUALPHABET = 7;
            internal const int HIRAGANA = 8;
            internal const int KATAKANA = 9;
            internal const int KANJI = 10;
            internal const int NIHONNGO = 11;
            internal const int LEFT_B = 12;
            internal const int RIGHT_B = 13;
        }

        /// <summary>
        /// Returns null when key is absent, as the Hashtable indexer does.
        /// </summary>
        object isMatchKey(Hashtable tbl, string key) {
            return tbl[key];
        }

        /// <summary>
        /// Upper-cases in the current culture; every word-table key goes through this.
        /// </summary>
        private string toCase(string str) {
            return str.ToUpper();
        }
    }
}
