using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Trade.Tests
{
	public class BootTests
	{
		/// <summary>An address on this machine where no server listens.</summary>
		private static string NoServer()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return "http://127.0.0.1:" + port + "/";
		}

		[Fact]
		public void FirstBootWithoutServerShowsTheBootErrorAndEnds()
		{
			string output = ProgramRun.Play("wait 100\nanswer 2\nwait 5\n", null, NoServer());

			Assert.Contains("[dialog] 错误", output);
			Assert.Contains("(the program has ended)", output);
		}
	}
}
