/*
 * Starts the text-analysis service on a free loopback port and makes it the default WebRequest
 * proxy, so FileDivider's requests are answered locally. Dispose restores the earlier proxy and
 * stops the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using jp.lanleto.filedivider.stubs;
using Xunit;

namespace jp.lanleto.filedivider.tests {

    /// <summary>
    /// Runs wordSplit3 and wordSplit4 against the text-analysis stand-in, reached as a proxy.
    /// </summary>
    public class JlpServiceTests : IDisposable {
        private readonly IWebProxy proxy = WebRequest.DefaultWebProxy;
        private readonly HttpListener service;

        public JlpServiceTests() {
            // Port 0 lets the system choose a free port, which is read and released before the
            // service binds it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            service = JlpService.start(port);
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        public void Dispose() {
            WebRequest.DefaultWebProxy = proxy;
            service.Stop();
        }

        [Fact]
        public void wordSplit3GivesTheKeyPhrases() {
            // The の and the blank end the non-hiragana runs, giving 東京タワー, 夜景 and 写真 with scores
            // 3, 2 and 1.
            Assert.Equal(new[] { "東京タワー", "夜景", "写真" }, new FileDivider().wordSplit3("東京タワーの夜景 写真"));
        }

        [Fact]
        public void wordSplit4GivesTheChunks() {
            // A chunk ends after の and after the blank. The middle chunk is "夜景 " with its blank,
            // and the expected result drops that blank.
            Assert.Equal(new[] { "東京タワーの", "夜景", "写真" }, new FileDivider().wordSplit4("東京タワーの夜景 写真"));
        }
    }
}
