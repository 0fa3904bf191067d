/*
 * Helpers for the configuration UI: opening a video source's own configuration dialog, giving
 * controls the system flat style, and managing a Windows Run registry value that starts the
 * control program with -status when a user logs on. The ListHandler subclasses connect ConfigForm
 * controls to the video format and video source settings collections. Their base class drives them
 * through the overrides, creating an item handler for each entry, whose strings fill the list view
 * columns.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using EtiVo.Service.Addin;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	public class UIUtils
	{
		/// <summary>
		/// A path relative to HKEY_LOCAL_MACHINE. Values under it run when users log on, and
		/// writing them needs write access to that hive.
		/// </summary>
		internal const string RunKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
		internal const string EtiVoValueName = "EtiVoSrv.exe";
	

		internal static DialogResult ConfigureVideoSource(IWin32Window parent, VideoSourceSettings s)
		{
			// Abort signals that nothing could be configured, either because no source was passed
			// in or because its configuration class offers no UI.
			if (s == null)
				return DialogResult.Abort;

			IConfigureUI cui = GetConfigureUI(s);

			if (cui == null)
				return DialogResult.Abort;

			return cui.ConfigureUI(parent, s);
		}

		internal static IConfigureUI GetConfigureUI(VideoSourceSettings s)
		{
			// Attempt to create the configuration type to query its
			// support for IConfigureUI.

			if (s.ConfigurationClass == null)
				return null;

			object obj = null;
			try
			{
				// The second argument allows a non-public parameterless constructor to be used.
				// Any exception from construction is swallowed and reported as null, the same as a
				// class that does not implement IConfigureUI.
				obj = Activator.CreateInstance(s.ConfigurationClass, true);
			}
			catch
			{
				return null;
			}

			IConfigureUI cui = obj as IConfigureUI;
			return cui;
		}

		/// <summary>
		/// Depth-first: the control itself comes first, then every child and each of its own
		/// children.
		/// </summary>
		public static void TurnFlat(Control ctrl)
		{
			SetFlat(ctrl);

			foreach (Control c in ctrl.Controls)
				TurnFlat(c);
		}

		private static void SetFlat(object o)
		{
			Type type = o.GetType();
			// Found by reflection, so any control type with a public FlatStyle property works;
			// types without one are left unchanged.
			System.Reflection.PropertyInfo info = type.GetProperty("FlatStyle");
			if (info == null) return;
			info.SetValue(o, FlatStyle.System, null);
		}

		

		/// <summary>
		/// The stored value is a command line: the control program, quoted, followed by the
		/// -status argument.
		/// </summary>
		public static void AddStartupProgram()
		{
			using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(UIUtils.RunKey, true))
			{
				rk.SetValue(UIUtils.EtiVoValueName, "\"" + Path.Combine(Config.EtiVoServerDirectory, "EtiVoControl.exe") + "\" -status");
			}
		}

		public static void RemoveStartupProgram()
		{
			using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(UIUtils.RunKey, true))
			{
				// Passing false means a missing value is ignored rather than causing an exception.
				rk.DeleteValue(UIUtils.EtiVoValueName, false);
			}
		}

		public static bool IsStatusStartup
		{
			get
			{
				using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(UIUtils.RunKey))
				{
					// True whenever the value exists, whatever command line it holds.
					return rk.GetValue(UIUtils.EtiVoValueName) != null;
				}
			}
		}

		public static void RunEtiVoStatus()
		{
			string path = Path.Combine(Config.EtiVoServerDirectory, "EtiVoControl.exe");
			System.Diagnostics.Process.Start(path, "-status");
		}

		internal static void ShowHelp(string contents)
		{
			string path = Path.Combine(Config.EtiVoServerDirectory, "Help");
			// For contents "setup", this opens Help\setup.htm under the server directory.
			path = Path.Combine(path, contents + ".htm");
			Utils.LaunchLink(path);
		}

		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private UIUtils()
		{
		}
	}

	class VideoFormatListHandler : ListHandler
	{
		private ConfigForm m_frm;
		private VideoFormatSettingsCollection m_coll;



		internal VideoFormatListHandler(ConfigForm frm, VideoFormatSettingsCollection coll)
		{
			m_frm = frm;
			m_coll = coll;
		}


		/// <summary>
		/// The base class passes each entry of ItemCollection here; the cast assumes the collection
		/// holds only VideoFormatSettings.
		/// </summary>
		protected override ListItemHandler CreateListItemHandler(object o)
		{
			return new VideoFormatListItemHandler((VideoFormatSettings)o, this);
		}

		protected override ListView ListView
		{
			get { return m_frm.videoFormatList; }
		}

		protected override void Remove(object o)
		{
			m_coll.Remove((VideoFormatSettings)o);
		}

		protected override Button RemoveButton
		{
			get { return m_frm.videoFormatRemoveButton; }
		}

		protected override void SetEditValues(object settings)
		{
			VideoFormatSettings s = (VideoFormatSettings)settings;

			m_frm.videoFormatExtensionTextbox.Text = s.Extension;
			m_frm.videoFormatNameTextbox.Text = s.Name;
			m_frm.videoFormatAvoidPreviewCheckbox.Checked = s.AvoidPreviews;
		}

		protected override ICollection ItemCollection
		{
			get { return m_coll; }
		}

		protected override Control[] GetControls()
		{
			return new Control[]
			{
				m_frm.videoFormatNameTextbox, 
				m_frm.videoFormatExtensionTextbox, 
				m_frm.videoFormatAvoidPreviewCheckbox,
				m_frm.testFormat,
			};
		}

		protected override void ItemChanged()
		{
			base.ItemChanged ();
		}
	}

	class VideoFormatListItemHandler : ListItemHandler
	{
		private VideoFormatSettings m_settings;
		private VideoFormatListHandler m_handler;

		internal VideoFormatListItemHandler(VideoFormatSettings s, VideoFormatListHandler h)
		{
			m_settings = s;
			m_handler = h;
		}

		internal override string[] GetStrings()
		{
			return new string[] {m_settings.Extension, m_settings.Name};
		}

		internal override object Settings
		{
			get { return m_settings;}
		}
	}

	class VideoSourceListHandler : ListHandler
	{
		private ConfigForm m_frm;
		private VideoSourceSettingsCollection m_coll;



		internal VideoSourceListHandler(ConfigForm frm, VideoSourceSettingsCollection coll)
		{
			m_frm = frm;
			m_coll = coll;
		}


		protected override ListItemHandler CreateListItemHandler(object o)
		{
			return new VideoSourceListItemHandler((VideoSourceSettings)o, this);
		}

		protected override ListView ListView
		{
			get { return m_frm.sourcesList; }
		}

		protected override void Remove(object o)
		{
			m_coll.Remove((VideoSourceSettings)o);
		}

		protected override Button RemoveButton
		{
			get { return m_frm.removeSourceButton; }
		}

		/// <summary>
		/// A constructor exception disables the configure button, as in GetConfigureUI. A null
		/// ConfigurationClass leaves the configure button as it was.
		/// </summary>
		protected override void SetEditValues(object settings)
		{
			VideoSourceSettings s = (VideoSourceSettings)settings;

			m_frm.videoSourceNameTextbox.Text = s.Name;
			if (s.ConfigurationClass != null)
			{
				IConfigureUI cui = UIUtils.GetConfigureUI(s);
				m_frm.configureVideoButton.Enabled = cui != null;
			}
		}

		protected override ICollection ItemCollection
		{
			get { return m_coll; }
		}

		protected override Control[] GetControls()
		{
			return new Control[]
			{
				m_frm.videoSourceNameTextbox, 
			};
		}

		protected override void ItemChanged()
		{
			base.ItemChanged ();
			// Re-evaluated on every selection change, and each check builds a fresh configuration
			// instance through GetConfigureUI. With no selection the button is disabled.
			m_frm.configureVideoButton.Enabled = CurrentItem != null && 
				UIUtils.GetConfigureUI((VideoSourceSettings)CurrentItem) != null;
		}
	}

	internal class VideoSourceListItemHandler : ListItemHandler
	{
		VideoSourceSettings m_settings;
		VideoSourceListHandler m_handler;

		internal VideoSourceListItemHandler(VideoSourceSettings s, VideoSourceListHandler h)
		{
			m_settings = s;
			m_handler = h;
		}

		internal override string[] GetStrings()
		{
			string name = m_settings.Name;
			// Entries with a null or empty name show a placeholder in the first column; the second
			// column holds the short name.
			if (Utils.IsNullOrEmpty(name))
				name = "[Automatic Name]";

			return new string[] {name, m_settings.ShortName};
		}

		internal override object Settings
		{
			get { return m_settings; }
		}
	}
}
