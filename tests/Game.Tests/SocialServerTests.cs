/*
 * Calls GamingService.CheckHealth against a test server and checks how the promise ends. It may
 * resolve, reject with a server error and its reason, reject with a connection error, or time out.
 * Each test resets the player loop and builds a fresh service on a new GameObject. Dispose
 * restores the static apiVersion, which one test lowers, so later tests talk to the server as
 * usual.
 */
using System;
using System.Net;
using System.Net.Sockets;
using SocialGaming;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // REST calls of GamingService to the game server and how their failures reach callers.
    public class SocialServerTests : IDisposable
    {
        readonly GamingService service_;

        public SocialServerTests()
        {
            PlayerLoop.Reset();
            service_ = new GameObject("GamingService").AddComponent<GamingService>();
            service_.SetServerUrl(GameServerFixture.Url);
        }

        public void Dispose()
        {
            GamingService.apiVersion = "1.0.0";
            PlayerLoop.Reset();
        }

        /// <summary>
        /// Runs the promise and steps frames until it resolves or rejects. It returns the
        /// rejection, or null, and resolved says whether it succeeded.
        /// </summary>
        static object RunToEnd<T>(UnityPromise.Promise<T> promise, out bool resolved)
        {
            object error = null;
            var ok = false;
            promise.Then(() => { ok = true; }).Catch(e => { error = e; }).Run();
            Frames.RunUntil(() => ok || error != null);
            resolved = ok;
            return error;
        }

        [Fact]
        public void Health_check_resolves_against_the_server()
        {
            bool resolved;
            Assert.Null(RunToEnd(service_.CheckHealth(), out resolved));
            Assert.True(resolved);
        }

        [Fact]
        public void Server_error_reaches_the_caller_with_its_reason()
        {
            // An older api version makes the server refuse with NOT_COMPATIBLE_VERSION; Dispose
            // sets it back to 1.0.0.
            GamingService.apiVersion = "0.9.0";
            bool resolved;
            var error = RunToEnd(service_.CheckHealth(), out resolved);
            Assert.False(resolved);
            Assert.Equal("NOT_COMPATIBLE_VERSION", Assert.IsType<PuppyRestServerError>(error).Reason);
        }

        [Fact]
        public void Unreachable_server_rejects_with_a_connection_error()
        {
            // Nothing listens on a free port, so the connection itself fails with WWWClientError.
            service_.SetServerUrl("http://127.0.0.1:" + GameServerFixture.FreePort());
            bool resolved;
            Assert.IsType<WWWClientError>(RunToEnd(service_.CheckHealth(), out resolved));
        }

        [Fact]
        public void A_server_that_never_answers_times_out_for_the_caller()
        {
            // Port 0 lets the system pick a free port. Connections reach the listener, but nothing
            // ever answers them, so only the 0.5 timeout ends the promise.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                service_.SetServerUrl("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
                bool resolved;
                Assert.IsType<TimeoutException>(RunToEnd(service_.CheckHealth().WithTimeout(0.5f), out resolved));
            }
            finally
            {
                // Stopped in finally so the port is released even when the assertion fails.
                silent.Stop();
            }
        }
    }
}
