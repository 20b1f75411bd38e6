// Stand-in for the remote text-analysis web service (key phrases and dependency parse) that
// FileDivider.wordSplit3 and wordSplit4 call. Callers reach it as an HTTP proxy, through
// http_proxy=http://127.0.0.1:PORT. Start it with: mono JlpService.exe PORT
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace jp.lanleto.filedivider.stubs {

    public class JlpService {
        public static void Main(string[] args) {
            start(int.Parse(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Answers on http://*:port/ from a background thread until the listener is stopped.
        /// </summary>
        public static HttpListener start(int port) {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://*:" + port + "/");
            listener.Start();
            Thread thread = new Thread(() => {
                while (listener.IsListening) {
                    try {
                        answer(listener.GetContext());
                    } catch (Exception) {
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
            return listener;
        }

        private static void answer(HttpListenerContext context) {
            string sentence = "";
            foreach (string pair in context.Request.Url.Query.TrimStart('?').Split('&')) {
                if (pair.StartsWith("sentence=", StringComparison.Ordinal)) {
                    sentence = Uri.UnescapeDataString(pair.Substring(9).Replace('+', ' '));
                }
            }
            string body;
            string path = context.Request.Url.AbsolutePath;
            if (path == "/KeyphraseService/V1/extract") {
                context.Response.ContentType = "application/json; charset=UTF-8";
                body = keyphrases(sentence);
            } else if (path == "/DAService/V1/parse") {
                context.Response.ContentType = "text/xml; charset=UTF-8";
                body = parse(sentence);
            } else {
                context.Response.StatusCode = 404;
                body = "Not Found";
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static bool isHiragana(char c) {
            return c >= '\u3040' && c <= '\u309F';
        }

        /// <summary>
        /// The longest runs of kanji, katakana, letters and digits, each once, in the order they
        /// appear, with falling scores.
        /// </summary>
        private static string keyphrases(string sentence) {
            List<string> phrases = new List<string>();
            string run = "";
            foreach (char c in sentence + " ") {
                if (char.IsLetterOrDigit(c) && !isHiragana(c)) {
                    run += c;
                } else {
                    if (run.Length > 0 && !phrases.Contains(run)) {
                        phrases.Add(run);
                    }
                    run = "";
                }
            }
            StringBuilder json = new StringBuilder("{");
            for (int i = 0; i < phrases.Count; i++) {
                json.Append(i > 0 ? "," : "").Append("\"").Append(phrases[i]).Append("\":").Append(phrases.Count - i);
            }
            return json.Append("}").ToString();
        }

        /// <summary>
        /// Chunks end after a run of hiragana or after a blank. Each chunk depends on the next, and
        /// its morphemes are the segmenter's segments, a blank being a Surface of one space.
        /// </summary>
        private static string parse(string sentence) {
            List<string> chunks = new List<string>();
            string chunk = "";
            for (int i = 0; i < sentence.Length; i++) {
                char c = sentence[i];
                chunk += c;
                if (char.IsWhiteSpace(c) || (isHiragana(c) && (i + 1 == sentence.Length || !isHiragana(sentence[i + 1])))) {
                    chunks.Add(chunk);
                    chunk = "";
                }
            }
            if (chunk.Length > 0) {
                chunks.Add(chunk);
            }
            TinySegmenterDotNet.TinySegmenter segmenter = new TinySegmenterDotNet.TinySegmenter();
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ResultSet><Result><ChunkList>");
            for (int i = 0; i < chunks.Count; i++) {
                xml.Append("<Chunk><Id>" + i + "</Id><Dependency>" + (i + 1 < chunks.Count ? i + 1 : -1) + "</Dependency><MorphemList>");
                foreach (string segment in segmenter.Segment(chunks[i])) {
                    string surface = segment.Trim().Length == 0 ? " " : SecurityElement.Escape(segment);
                    xml.Append("<Morphem><Surface>" + surface + "</Surface></Morphem>");
                }
                xml.Append("</MorphemList></Chunk>");
            }
            return xml.Append("</ChunkList></Result></ResultSet>").ToString();
        }
    }
}
