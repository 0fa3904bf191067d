using System;
using System.Windows.Forms;
using System.Net;
using System.Collections;
using System.Threading;
using System.Globalization;
using EtiVo.Service.UI;
using EtiVo.Service.Management;

namespace EtiVo.Service {
	/// <summary>
	/// Scans the local /24 subnet for recorders that answer a TiVo To Go test and collects the
	/// addresses that pass.
	/// </summary>
	class AutoDetectTiVoToGoOld : TestBaseClass {
		ConfigWriter m_writer = null;
		object m_lock = new object();
		ArrayList m_validTtgs = new ArrayList();
		int m_currentCount = 0;

		internal AutoDetectTiVoToGoOld(ConfigWriter writer) {
			m_writer = writer;
		}

		internal override int Steps {
			get {
			  return 1;
			}
		}

		internal override int TestCount {
			get {
			  return 256;
			}
		}

		internal ArrayList ValidTiVos {
			get {
			  return m_validTtgs;
			}
		}

		protected override void Job() {
		  // Test all the 256 ip addresses on our local subnet to see what responds. With timeout, this could take some time. 
		  // Let's limit the concurrent threads to testing to the size of the maximum thread pool available. 

		  int workerThreads, completionPortThreads;
		  ThreadPool.GetMaxThreads(out workerThreads, out completionPortThreads);
		  // Only half the pool's worker limit is used for probes, so pool threads stay free for
		  // downloads running at the same time.
		  workerThreads = workerThreads / 2;	// in case the server is actually fetching shows.

		  // Get our ip address.
		  string name = Environment.MachineName;

		  IPHostEntry ipEntry;

		  try {
			// Dns.Resolve returns the machine's addresses. The first one decides which subnet is
			// scanned, so on a multi-homed host only one network is probed.
			ipEntry  = Dns.Resolve(name);
		  } catch {
			return;
		  }

		  IPAddress address = ipEntry.AddressList[0];

		  // The last octet runs from 0 to 254, so 255 is never probed. A byte counter could never
		  // end a loop that needed to reach 255 with this condition.
		  for (byte i = 0; i < 255; i++) {

			// This throttles the scan to workerThreads probes in flight. WaitUntilDone returning
			// true ends the job early.
			while (m_currentCount >= workerThreads) {

			  if (WaitUntilDone(100)) {
				return;
			  }
				
			}

			// Initiate our check.

			// Get our bytes.
			byte[] bytes = new byte[4];
			address.GetAddressBytes().CopyTo(bytes, 0);
			bytes[3] = i;

			ThreadPool.QueueUserWorkItem(new WaitCallback(TestIP), bytes);
			// The counter is raised after queuing, so a fast probe may decrement first and briefly
			// leave the count one lower.
			Interlocked.Increment(ref m_currentCount);

		  }

		  WaitUntilDone(-1);
		}

		/// <summary>
		/// Runs on a pool thread. Any failure counts as "not a recorder", and the counter and
		/// progress step are always released in finally.
		/// </summary>
		private void TestIP(object o) {
		  try {

			byte[] bytes = (byte[])o;

			string ip = string.Empty;

			foreach (byte b in bytes) {
			  if (ip.Length > 0) {
				ip += ".";
			  }
			  ip += b.ToString(CultureInfo.InvariantCulture);
			}

			// Every probe builds its own info and source from the shared config element, so no
			// test state is shared between threads.
			TiVoToGoInfo info = new TiVoToGoInfo(m_writer.GetElement("tivoToGo", false), false);
			TiVoToGoSource source = new TiVoToGoSource(ip, info);

			Exception e  = null;
			bool result = source.Test(ref e);

			// m_validTtgs is an ArrayList, which is not thread-safe, so concurrent probes add
			// under m_lock.
			lock (m_lock) {
			  if (result) {
				m_validTtgs.Add(ip);
			  }
			}
		  }catch{
		  } finally {
			Interlocked.Decrement(ref m_currentCount);
			try {
			  NextItem(null);
			} catch { }
		  }
		}

		/// <summary>
		/// Requires TiVo To Go credentials before scanning, then adds only hosts not already
		/// configured, after the user confirms.
		/// </summary>
		internal static void AutoDetect(ConfigWriter writer, Form parent) {

		  if (TiVoToGoStationConfigForm.PopDialogIfNoInfo(writer, parent) == DialogResult.Cancel) {
			MessageBox.Show(parent, "Before detecting your TiVos, EtiVo needs to know your TiVo To Go information. Cancelling auto-detect operation.");
			return;
		  }

		  // First, run the TiVo detection.
		  AutoDetectTiVoToGoOld detector = new AutoDetectTiVoToGoOld(writer);
		  TestForm form = new TestForm(detector);
		  form.Text = "Searching...";
		  form.Description = "Searching for TiVos supporting TiVo To Go...";
		  form.ShowDialog(parent);

		  // Now see how many new TiVos this found that we dont know about.
		  ArrayList newTiVos = new ArrayList();
		  if (detector.ValidTiVos.Count == 0) {
			MessageBox.Show(parent, "Could not find any TiVos supporting TiVo To Go in your home network.\r\n\r\nReasons may be because:\r\n1. Your TiVo is not connected.\r\n2. Your home network is not standard and EtiVo cannot find your TiVo.\r\n3. Your TiVo did not reply soon enough.\r\n4. Aliens stole your network connection and the goverment is covering it up.", "TiVo To Go", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return;
		  }

		  foreach (string ip in detector.ValidTiVos) {

			bool found = false;
			foreach (VideoSourceSettings vs in writer.VideoSourceSettingsCollection) {

			  // Only TiVoToGoSource entries are compared. Host strings are trimmed on both sides
			  // before the match.
			  if (vs.TypeName == "EtiVo.Service.TiVoToGoSource") {

				// Check if they are the same.
				string existingIp = vs.XmlElement.GetAttribute("host");
				if (ip.Trim() == existingIp.Trim()) {
				  found = true;
				  break;
				}
			  }
			}

			if (!found) {
			  newTiVos.Add(ip);
			}
		  }

		  if (newTiVos.Count == 0) {
			MessageBox.Show(parent, string.Format("Found {0} TiVo(s) on your network, but EtiVo is aware of all of them.\r\n\r\nIf you think you have a TiVo that is on the network that was not recognized, parent may be because:\r\n1. Your TiVo is not connected.\r\n2. Your home network is not standard and EtiVo cannot find your TiVo.\r\n3. Your TiVo did not reply soon enough.\r\n4. Your network cables are dirty dirty little network cables and don't let electrons through.", detector.ValidTiVos.Count), "TiVo To Go", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return;
		  }

		  // Let the user know what new TiVos we found he can add.
		  string list = string.Empty;
		  foreach (string ip in newTiVos) {
			if (!Utils.IsNullOrEmpty(list)) {
			  list += Environment.NewLine;
			}
			list += ip;
		  }


		  DialogResult result = MessageBox.Show(parent, string.Format("Found the following TiVos that are not currently configured to work with EtiVo.\r\nEtiVo is going to name your TiVos arbitrarily, you may want to give them meaningful names such as 'Living room', 'Bedroom' or 'Restroom'\r\nDo you wish to add them?\r\n\r\n{0}", list), "TiVo To Go", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
		  if (result != DialogResult.Yes) {
			return;
		  }

		  // Now: Add / note them down in the config file.
		  int x = 1;

		  foreach (string ip in newTiVos) {

			string name = "TiVo";
			// This is always true inside the loop, so every new name gets a numeric suffix.
			if (newTiVos.Count > 0) {
			  name += "-" + x;
			}

			// This skips names already in use. For example, if TiVo-1 and TiVo-2 exist, the first
			// new recorder becomes TiVo-3 and the next starts from TiVo-4.
			while (writer.VideoSourceSettingsCollection.Contains(name)) {
			  x++;
			  name = "TiVo-" + x;
			}

			VideoSourceSettings vs = writer.VideoSourceSettingsCollection.Add(name, "EtiVo.Service.TiVoToGoSource");
			vs.XmlElement.SetAttribute("host", ip);

			x++;
		  }
		}
	}
}
