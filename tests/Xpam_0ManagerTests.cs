/*
 * Each test starts a server peer and a client peer in separate AppDomains and calls across TCP or
 * IPC. The checks expect the echo handler's results: the data reversed and the status equal to cmd
 * plus the data length.
 */
using System;
using System.Threading;
using FcXpam_0;
using Xunit;

namespace FcXpam_0.Tests
{
	public class Xpam_0ManagerTests
	{
		private static readonly byte[] Hello = { 0x68, 0x65, 0x6C, 0x6C, 0x6F };

		// サーバーを公開し、別の AppDomain のクライアントから呼んで結果を返す
		private static Peer ServeAndConnect(string url, bool handler = true, bool service = true, bool shortLease = false) {
			Peer server = Peer.Create("server " + url);
			if (shortLease) {
				server.ShortLease();
			}
			Assert.True(server.Serve(url, handler, service));
			Peer client = Peer.Create("client " + url);
			Assert.True(client.Connect(url));
			return client;
		}

		[Fact]
		public void ServesAndCallsOverTcp() {
			// A manager that never ran InitClient returns null from DataTrance0.
			Assert.Null(new Xpam_0ManagerTCP().DataTrance0(1, Hello));

			Xpam_0RemoteResult r = ServeAndConnect("tcp://127.0.0.1:" + Peer.FreePort() + "/Xpam_0").Call(3, Hello);
			Assert.Equal(8, r.GetStatus());
			Assert.Equal(new byte[] { 0x6F, 0x6C, 0x6C, 0x65, 0x68 }, r.GetData());

			// With no handler registered, the served object answers the call with null.
			Assert.Null(ServeAndConnect("tcp://127.0.0.1:" + Peer.FreePort() + "/Xpam_0", handler: false).Call(3, Hello));
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ServesAndCallsOverIpc(bool service) {
			// Putting the service flag in the channel name gives the two theory cases distinct IPC
			// names. The expected status is 1 + 5 = 6.
			Xpam_0RemoteResult r = ServeAndConnect("ipc://Xpam_0Test" + service + "/Xpam_0", service: service).Call(1, Hello);
			Assert.Equal(6, r.GetStatus());
			Assert.Equal(new byte[] { 0x6F, 0x6C, 0x6C, 0x65, 0x68 }, r.GetData());
		}

		[Fact]
		public void ServedObjectOutlivesItsLease() {
			Peer client = ServeAndConnect("tcp://127.0.0.1:" + Peer.FreePort() + "/Xpam_0", shortLease: true);
			Assert.Equal(5, client.Call(0, Hello).GetStatus());
			// Three seconds is well past the 1 second lease and the 200 ms poll, so the second
			// call shows the served object was not released.
			Thread.Sleep(3000);
			Assert.Equal(5, client.Call(0, Hello).GetStatus());
		}

		[Fact]
		public void CheckConnectPingsTheServer() {
			Xpam_0Manager m = new Xpam_0ManagerTCP();
			Assert.True(m.CheckConnect("127.0.0.1", 0));
			Assert.False(m.CheckConnect("", 0));
		}

		[Fact]
		public void ResultToStringShowsData() {
			// A default result has status -1 and null data.
			Assert.Equal("Status:-1 / Data:NULLです", new Xpam_0RemoteResult().ToString());
			Assert.Equal("Status:0 / Data:空です", new Xpam_0RemoteResult(new byte[0], 0).ToString());
			Assert.Equal("Status:2 / Data:68-65", new Xpam_0RemoteResult(new byte[] { 0x68, 0x65 }, 2).ToString());
		}
	}
}
