using System;
using System.Collections.Generic;
using System.IO;

namespace jp.lanleto.filedivider {

    /// <summary>
    /// An in-memory picture of the folder tree under the folder being divided. Listings, moves and
    /// new folders work on the picture, and each change is recorded so that flush can replay the
    /// changes on disk in the order they were made. Entries are listed as folder + "\\" + name, and
    /// paths are compared with '/' and '\' as the same separator and no trailing one. On disk the
    /// paths are made absolute, since Mono maps '\' only in absolute paths.
    /// </summary>
    public class FileLists {
        private FileDivider fileDivider;
        private string root;
        private Node rootNode;
        private List<Action> changes = new List<Action>();
        private HashSet<Node> keptTimes = new HashSet<Node>();

        /// <summary>
        /// A file or a folder. Only folders have children, sorted by name.
        /// </summary>
        private class Node {
            internal bool isDirectory;
            internal DateTime creationTime;
            internal DateTime lastWriteTime;
            internal DateTime lastAccessTime;
            internal SortedDictionary<string, Node> children;
        }

        /// <summary>
        /// Reads every file and folder under folder, with its times. Any earlier picture and its
        /// changes are dropped.
        /// </summary>
        public void init(FileDivider fileDivider, string folder) {
            this.fileDivider = fileDivider;
            this.root = folder;
            this.rootNode = read(folder, true);
            changes.Clear();
            keptTimes.Clear();
        }

        private Node read(string path, bool isDirectory) {
            Node node = newNode(isDirectory);
            node.creationTime = File.GetCreationTime(path);
            node.lastWriteTime = File.GetLastWriteTime(path);
            node.lastAccessTime = File.GetLastAccessTime(path);
            if (isDirectory) {
                foreach (string dir in Directory.GetDirectories(path)) {
                    node.children[Path.GetFileName(dir)] = read(dir, true);
                }
                foreach (string file in Directory.GetFiles(path)) {
                    node.children[Path.GetFileName(file)] = read(file, false);
                }
            }
            return node;
        }

        private static Node newNode(bool isDirectory) {
            Node node = new Node();
            node.isDirectory = isDirectory;
            if (isDirectory) {
                node.children = new SortedDictionary<string, Node>(StringComparer.Ordinal);
            }
            return node;
        }

        /// <summary>
        /// The names in path below the root, or null when path is not under the root.
        /// </summary>
        private string[] names(string path) {
            string key = FileLists.key(path);
            string rootKey = FileLists.key(root);
            if (key == rootKey) {
                return new string[0];
            }
            if (!key.StartsWith(rootKey + "/", StringComparison.Ordinal)) {
                return null;
            }
            return key.Substring(rootKey.Length).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The node at path, or null when the picture does not hold it.
        /// </summary>
        private Node find(string path) {
            string[] parts = rootNode == null ? null : names(path);
            if (parts == null) {
                return null;
            }
            Node node = rootNode;
            foreach (string name in parts) {
                if (node.children == null || !node.children.TryGetValue(name, out node)) {
                    return null;
                }
            }
            return node;
        }

        private Node get(string path) {
            Node node = find(path);
            if (node == null) {
                throw new FileNotFoundException("Could not find '" + path + "'.", path);
            }
            return node;
        }

        /// <summary>
        /// path with '/' for every separator and no trailing one.
        /// </summary>
        private static string key(string path) {
            return path.Replace('\\', '/').TrimEnd('/');
        }

        private static string parentOf(string path) {
            string key = FileLists.key(path);
            return key.Substring(0, Math.Max(key.LastIndexOf('/'), 0));
        }

        private string[] list(string folder, bool files, bool directories) {
            Node node = find(folder);
            if (node == null || !node.isDirectory) {
                throw new DirectoryNotFoundException("Could not find '" + folder + "'.");
            }
            List<string> entries = new List<string>();
            foreach (KeyValuePair<string, Node> child in node.children) {
                if (child.Value.isDirectory ? directories : files) {
                    entries.Add(folder + "\\" + child.Key);
                }
            }
            return entries.ToArray();
        }

        public string[] GetFiles(string folder) {
            return list(folder, true, false);
        }

        public string[] GetDirectories(string folder) {
            return list(folder, false, true);
        }

        public string[] GetFileSystemEntries(string folder) {
            return list(folder, true, true);
        }

        public bool Exists(string path, bool isDirectory) {
            Node node = find(path);
            return node != null && node.isDirectory == isDirectory;
        }

        /// <summary>
        /// Adds the folder and any parents it lacks.
        /// </summary>
        public void CreateDirectory(string path) {
            string[] parts = names(path);
            if (rootNode == null || parts == null) {
                throw new IOException("'" + path + "' is not under the folder being divided.");
            }
            Node node = rootNode;
            bool created = false;
            foreach (string name in parts) {
                Node child;
                if (!node.children.TryGetValue(name, out child)) {
                    child = newNode(true);
                    child.creationTime = child.lastWriteTime = child.lastAccessTime = DateTime.Now;
                    node.children[name] = child;
                    created = true;
                } else if (!child.isDirectory) {
                    throw new IOException("'" + path + "' is a file.");
                }
                node = child;
            }
            if (created) {
                changes.Add(() => Directory.CreateDirectory(Path.GetFullPath(path)));
            }
        }

        /// <summary>
        /// Moves a file, or a folder with everything under it. Throws as File.Move does when src is
        /// not there or dst is taken.
        /// </summary>
        public void Move(string src, string dst) {
            Node node = get(src);
            Node from = get(parentOf(src));
            Node to = find(parentOf(dst));
            string name = Path.GetFileName(key(dst));
            if (to == null || !to.isDirectory) {
                throw new DirectoryNotFoundException("Could not find a part of the path '" + dst + "'.");
            }
            if (to.children.ContainsKey(name)) {
                throw new IOException("Cannot create '" + dst + "' because a file or folder with the same name already exists.");
            }
            if (key(dst).StartsWith(key(src) + "/", StringComparison.Ordinal)) {
                throw new IOException("Cannot move '" + src + "' into itself.");
            }
            from.children.Remove(Path.GetFileName(key(src)));
            to.children[name] = node;
            changes.Add(() => {
                if (node.isDirectory) {
                    Directory.Move(Path.GetFullPath(src), Path.GetFullPath(dst));
                } else {
                    File.Move(Path.GetFullPath(src), Path.GetFullPath(dst));
                }
            });
        }

        public DateTime GetCreationTime(string path) {
            return get(path).creationTime;
        }

        public DateTime GetLastWriteTime(string path) {
            return get(path).lastWriteTime;
        }

        public DateTime GetLastAccessTime(string path) {
            return get(path).lastAccessTime;
        }

        public void SetCreationTime(string path, DateTime time) {
            keep(path).creationTime = time;
        }

        public void SetLastAccessTime(string path, DateTime time) {
            keep(path).lastAccessTime = time;
        }

        public void SetLastWriteTime(string path, DateTime time) {
            keep(path).lastWriteTime = time;
        }

        private Node keep(string path) {
            Node node = get(path);
            keptTimes.Add(node);
            return node;
        }

        /// <summary>
        /// Moves every file below root into root itself and drops the folders that this leaves
        /// empty. A file whose name is already taken in root stays where it is.
        /// </summary>
        public void move2root(string root) {
            foreach (string folder in GetDirectories(root)) {
                moveFilesUp(root, folder);
            }
        }

        private void moveFilesUp(string root, string folder) {
            foreach (string file in GetFiles(folder)) {
                try {
                    Move(file, root + "\\" + Path.GetFileName(file));
                } catch (Exception) {
                    fileDivider.writeLine("ERR:'" + file + "'のファイルが移動できませんでした。");
                }
            }
            foreach (string child in GetDirectories(folder)) {
                moveFilesUp(root, child);
            }
            if (get(folder).children.Count == 0) {
                get(parentOf(folder)).children.Remove(Path.GetFileName(key(folder)));
                changes.Add(() => Directory.Delete(Path.GetFullPath(folder)));
            }
        }

        /// <summary>
        /// Makes the disk match the picture: replays the changes in order, then sets the kept folder
        /// times. Whatever fails on disk gets an ERR: line, and the rest goes on. Does nothing when
        /// init never ran.
        /// </summary>
        public void flush(FileDivider fileDivider, string folder) {
            if (rootNode == null) {
                return;
            }
            foreach (Action change in changes) {
                flushing(fileDivider, change);
            }
            changes.Clear();
            flushTimes(fileDivider, Path.GetFullPath(folder), rootNode);
            keptTimes.Clear();
        }

        private void flushTimes(FileDivider fileDivider, string path, Node node) {
            if (keptTimes.Contains(node)) {
                flushing(fileDivider, () => {
                    Directory.SetCreationTime(path, node.creationTime);
                    Directory.SetLastAccessTime(path, node.lastAccessTime);
                    Directory.SetLastWriteTime(path, node.lastWriteTime);
                });
            }
            foreach (KeyValuePair<string, Node> child in node.children) {
                if (child.Value.isDirectory) {
                    flushTimes(fileDivider, path + "\\" + child.Key, child.Value);
                }
            }
        }

        private static void flushing(FileDivider fileDivider, Action change) {
            try {
                change();
            } catch (Exception e) {
                fileDivider.writeLine("ERR:" + e.Message);
            }
        }
    }
}
