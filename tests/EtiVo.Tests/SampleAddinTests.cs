/*
 * Runs the service with SampleAddin.SampleEncoder, loaded from SampleAddin.dll, in place of the
 * simulated NullEncoder. A show queued on one connection must reach the completed list, while a
 * second connection runs a remote encoding session with the same encoder.
 */
using System.IO;
using System.Linq;
using EtiVo.Service.Api;
using Xunit;

namespace EtiVo.Tests
{
	/// <summary>The sample encoder add-in (SampleAddin), loaded from Addins/ by the service.</summary>
	public class SampleAddinTests
	{
		[Fact]
		public void QueuedShowIsEncodedByTheSampleEncoder()
		{
			// Both Replace calls match the exact text of SimulationSettings. If either does not
			// match, the simulated settings stay as they are.
			string settings = ServiceHost.SimulationSettings("")
				.Replace("<simulate>true</simulate>", "")
				.Replace("<encoder type=\"EtiVo.Service.NullEncoder\"><settings fail=\"0\" time=\"1\" /></encoder>",
					"<encoder type=\"SampleAddin.SampleEncoder, SampleAddin.dll\" />");
			using (ServiceHost host = new ServiceHost(settings).Start())
			using (EtiVoServer server = host.Connect())
			using (EtiVoServer remote = host.Connect())
			{
				string show = ((QueueListResult)server.GetNotQueuedList("Simulation")).List.Cast<ShowQueueItem>().First().ShowName;
				server.Enqueue(show);
				// meanwhile the encoder runs for a remote encoding session too, with no sample movie
				string work = Directory.CreateDirectory(Path.Combine(host.Dir, "work")).FullName;
				// The session is set up by the SRC, WORK and RESULT details before RunEncoder, and
				// its output is expected at WORK/RESULT.wmv.
				remote.SetEncoderDetail("SRC", Path.Combine(host.Dir, "sample.mpg"));
				remote.SetEncoderDetail("WORK", work);
				remote.SetEncoderDetail("RESULT", "remote");
				remote.RunEncoder();
				bool progressed = false;
				host.WaitFor(() =>
				{
					ShowQueueItem item = server.GetQueueList()[show];
					// progressed records whether polling ever saw the show encoding with more than
					// zero percent done.
					progressed |= item != null && item.ItemStatusString == "Encoding" && item.PercentComplete > 0;
					return server.GetCompletedList()[show] != null;
				}, 90, "the show to finish");
				EncoderStatusResult encoded = null;
				host.WaitFor(() => (encoded = (EncoderStatusResult)remote.GetEncoderStatus()).EncoderStatus != EtiVo.Lib.EncoderStatus.Running, 60, "the remote encoding");
				// The remote session may end in the sample's simulated failure, and either outcome
				// is accepted.
				if (encoded.EncoderStatus == EtiVo.Lib.EncoderStatus.Failed)
					Assert.Contains("Simulated Encoder Failure", encoded.FailureString);
				else
					Assert.Equal(Path.Combine(work, "remote.wmv"), encoded.OutputFileName);
				ShowQueueItem done = server.GetCompletedList()[show];
				// The sample encoder fails one run in thirty on purpose, before any progress: that is
				// a failed show.
				if (done.ItemStatusString == "Failed")
				{
					Assert.Contains("Simulated Encoder Failure", done.FailReason);
					return;
				}
				// Progress is required only for a successful show, since a failed run stops before
				// any progress.
				Assert.True(progressed);
				Assert.Equal("Success", done.ItemStatusString);
				// Single requires exactly one show folder, holding exactly one WMV.
				string folder = Directory.GetDirectories(host.ShowsDir).Single();
				Assert.Single(Directory.GetFiles(folder, "*.wmv"));
			}
		}
	}
}
