/*
 * Walks the user through finding devices that TtgTracker has seen on the network and adds the
 * unknown ones as TiVoToGoSource video sources in a ConfigWriter. First it makes sure the station
 * information has been entered. If the tracker started less than 1.5 minutes ago, it then shows a
 * cancelable wait dialog, which a one-shot timer closes when that time is up. Discovered machines
 * are matched against existing sources by name or IP, and once the user agrees, each new one is
 * given a unique source name.
 */
using System;
using EtiVo.Service.Management;
using EtiVo.Service.UI;
using System.Windows.Forms;
using System.Threading;
using System.Collections;

namespace EtiVo.Service
{
	class AutoDetectTiVoToGo
	{
		internal static void AutoDetect(ConfigWriter writer, Form parent)
		{
			AutoDetectTiVoToGo me = new AutoDetectTiVoToGo();

			DialogResult result = TiVoToGoStationConfigForm.PopDialogIfNoInfo(writer, parent);
			if (result == DialogResult.Cancel)
			{
				MessageBox.Show(parent, "Before detecting your TiVos, EtiVo needs to know your TiVo To Go information. Cancelling auto-detect operation.");
				return;
			}

			// Reset so that, when no wait is needed, the code goes straight on to detection.
			result = DialogResult.OK;

			TimeSpan sinceStarted = DateTime.Now - TtgTracker.StartedAt;
			TimeSpan timeToWait = TimeSpan.FromMinutes(1.5);
			// For example, if the tracker started 30 seconds ago the wait is 60 seconds; if it
			// started 2 minutes ago the dialog is skipped.
			if (sinceStarted < timeToWait)
			{
				TimeSpan waitingFor = timeToWait-sinceStarted;

				me.m_frm = new CancelForm("EtiVo is waiting for your TiVos to publish themselves..");
				me.m_frm.OnCancel += new EventHandler(me.OnCancel);
				// A due time in milliseconds with a period of -1 fires the callback only once, and
				// OnDoneWaiting then closes the form. The timer is disposed once the dialog
				// returns.
				System.Threading.Timer t = new System.Threading.Timer(me.OnDoneWaiting, null, (long)waitingFor.TotalMilliseconds, -1);

				result = me.m_frm.ShowDialog(parent);
				t.Dispose();
			}

			if (result != DialogResult.OK)
				return;

			DiscoveredMachine[] discoveredMachines = TtgTracker.GetMachinesSnapshot();

			// Add machines that are not in our list.
			ArrayList newMachines = new ArrayList();

			if (discoveredMachines.Length == 0)
			{
				MessageBox.Show(parent, 
					"Could not find any TiVos supporting TiVo To Go in your home network.\r\n\r\n"+
					"Reasons may be because:\r\n"+
					"1. Your TiVo is not properly connected.\r\n"+
					"2. Your home network is not standard and EtiVo cannot find your TiVo.\r\n\r\n"
					+"You may wish to wait a few minutes and try again.", "TiVo To Go", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			foreach(DiscoveredMachine m in discoveredMachines)
			{
				bool found = false;
				foreach(VideoSourceSettings s in writer.VideoSourceSettingsCollection)
				{
					if (s.TypeName == "EtiVo.Service.TiVoToGoSource")
					{
						string host_name = s.XmlElement.GetAttribute("host");

						// Both sides are trimmed and compared exactly, case included, against
						// either the discovered name or its IP address.
						if (string.Compare(m.Name.Trim(), host_name.Trim()) == 0 || string.Compare(m.IP.Trim(), host_name.Trim()) == 0)
						{
							found = true;
							break;
						}
					}
				}

				if (!found)
					newMachines.Add(m);
			}

			if (newMachines.Count == 0)
			{
				MessageBox.Show(parent, 
					string.Format("Found {0} TiVo(s) on your network, but " +
					"EtiVo is aware of all of them.\r\n\r\nIf you think you have a TiVo that is " +
					"on the network that was not recognized, it may be that:\r\n"+
					"1. Your TiVo is not properly connected.\r\n"+
					"2. Your home network is not standard and EtiVo cannot find your other TiVos.\r\n\r\n"
					+"You may wish to wait a few minutes and try again.", discoveredMachines.Length),
					"TiVo To Go", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			string str = string.Empty;
			foreach(DiscoveredMachine m in newMachines)
			{
				if (!Utils.IsNullOrEmpty(str))
					str += Environment.NewLine;

				str += m.Name;
			}

			result = MessageBox.Show(parent, 
				string.Format("Found the following TiVo(s) that are not currently"+
				" configured to work with EtiVo.\r\n\r\n{0}\r\n\r\nDo you wish to add them?", str),
				"TiVo To Go", MessageBoxButtons.YesNo, MessageBoxIcon.Question);

			if (result != DialogResult.Yes)
				return;

			// The suffix counter starts at 1 and is shared by all new machines without being
			// reset. If a source named "Den" already exists, the loop tries "Den-2" first, and the
			// counter then moves on to 3 for the next machine.
			int i=1;
			foreach(DiscoveredMachine m in newMachines)
			{
				string name = m.Name;
				string nameBase = name;
				while(writer.VideoSourceSettingsCollection.Contains(name))
				{
					i++;
					name = nameBase + "-" + i;
				}

				VideoSourceSettings newSettings = writer.VideoSourceSettingsCollection.Add(name, "EtiVo.Service.TiVoToGoSource");
				// The host is stored as the discovered name, which the name-or-IP check above
				// matches against on later runs.
				newSettings.XmlElement.SetAttribute("host", m.Name);

				i++;
			}
		}

		#region Cancel Events
		private CancelForm m_frm;

		private void OnCancel(object sender, EventArgs e)
		{
			if (m_frm != null)
				m_frm.Exit();
		}

		private void OnDoneWaiting(object o)
		{
			if (m_frm != null)
				m_frm.Exit();
		}
		#endregion
	}
}
