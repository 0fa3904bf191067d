/*
 * Three test jobs check the items a ConfigWriter holds: remote encoders (connect, then ask for
 * encoder availability), encoder profile files (must exist under the server directory) and
 * locations (create a probe file, reopen it, optionally fetch it over HTTP, then delete it). Each
 * class reports Steps per item and a TestCount taken from its collection. Job walks that
 * collection, calls NextStep where a stage passes, and calls NextItem once per item with null on
 * success or the failed stage's text. m_lastStep is set before each stage so that the catch in Job
 * can report where the item failed.
 */
using System;
using System.IO;
using EtiVo.Service.Api;
using EtiVo.Service.Management;

namespace EtiVo.Service.UI
{
	/// <summary>
	/// Summary description for EncodersTestClass.
	/// </summary>
	internal class EncodersTestClass: TestBaseClass
	{
		private ConfigWriter m_writer;
		/// <summary>
		/// Text of the stage under way; Job reads it after a failure, so it must be set before each
		/// call that can throw.
		/// </summary>
		private string m_lastStep;

		internal EncodersTestClass(ConfigWriter writer) : base()
		{
			m_writer = writer;
		}

		internal override int Steps
		{
			// Connecting and the availability query; the second step is counted by NextItem, not
			// NextStep.
			get { return 2; }
		}

		internal override int TestCount
		{
			get { return m_writer.RemoteEncoderSettingsCollection.Count; }
		}

		protected override void Job()
		{
			foreach (RemoteEncoderSettings settings in m_writer.RemoteEncoderSettingsCollection)
			{
				string msg = null;
				try
				{
					TestEncoder(settings);
				}
				catch 
				{
					// The bare catch also takes non-CLS exceptions; the item is recorded with the
					// stage text instead of the exception message, and the loop goes on with the
					// next encoder.
					msg = m_lastStep;
				}
				NextItem(msg);
			}
		}

        //--------------------------------------------------------------------------------
        // EtiVoServer
        //--------------------------------------------------------------------------------
        private void TestEncoder(RemoteEncoderSettings s)
        {
            m_lastStep = "Trying to create server..";

            EtiVoServer server = null;
            try
            {
                try
                {
                    server = EtiVoServer.CreateEtiVoServer(s.Host, s.Port, 120000, s.Password);
                }
                catch (Api.EtiVoException e)
                {
                    // An EtiVoException's message replaces the stage text, so the user sees the
                    // server's reason; other errors get a fixed message. The rethrow lets Job
                    // record the failure.
                    m_lastStep = e.Message;
                    throw;
                }
                catch (System.Exception)
                {
                    m_lastStep = "Failed to connect to EtiVo";
                    throw;
                }

                //We're done with connecting
                NextStep();

                m_lastStep = "Getting encoder availability.";
                server.GetEncoderAvailability();

                //No need to call NextStep because
                //the NextItem call will do it.
            }
            finally
            {
                // server stays null when creation threw, so Dispose only runs on a created
                // connection.
                if (server != null)
                {
                    server.Dispose();
                }
            }
        }
	}

	/// <summary>
	/// Summary description for EncoderProfileTestClass.
	/// </summary>
	internal class EncoderProfileTestClass: TestBaseClass
	{
		private ConfigWriter m_writer;
		private string m_lastStep;

        internal EncoderProfileTestClass(ConfigWriter writer)
			: base()
		{
			m_writer = writer;
		}

		internal override int Steps
		{
			get { return 1; }
		}

		internal override int TestCount
		{
			get { return m_writer.EncoderProfileSettingsCollection.Count; }
		}

		protected override void Job()
		{
            foreach (EncoderProfileSettings settings in m_writer.EncoderProfileSettingsCollection)
			{
				string msg = null;
				try
				{
                    TestProfile(settings);
				}
				catch (System.Exception)
				{
					msg = m_lastStep;
				}
				NextItem(msg);
			}
		}

        //--------------------------------------------------------------------------------
        // EncoderProfiles
        //--------------------------------------------------------------------------------
        private void TestProfile(EncoderProfileSettings s)
        {
            m_lastStep = "File does not exist";

            // If s.FileName is rooted, Path.Combine returns it unchanged and the server directory
            // is ignored.
            string fileName = Path.Combine(Config.EtiVoServerDirectory, s.FileName);
            if (!File.Exists(fileName))
            {
                // This message is never shown; Job reports m_lastStep instead.
                throw new InvalidOperationException("Test Encoder Profiles: File did not exist");
            }

            //No need to call NextStep because
            //the NextItem call will do it.
        }
    }

	internal class LocationTestClass: TestBaseClass
	{
		private ConfigWriter m_writer;
		private string m_lastStep;

		internal LocationTestClass(ConfigWriter writer): base()
		{
			m_writer = writer;
		}

		internal override int Steps
		{
			// Create, read back and HTTP; the third step is counted even when s.Http is empty, so
			// each item still fills three units of the bar.
			get { return 3; }
		}

		internal override int TestCount
		{
			get { return m_writer.LocationSettingsCollection.Count; }
		}

		protected override void Job()
		{
			foreach (LocationSettings settings in m_writer.LocationSettingsCollection)
			{
				string msg = null;
				try
				{
					TestLocation(settings);
				}
				catch (System.Exception)
				{
					msg = m_lastStep;
				}
				NextItem(msg);
			}
		}

		private void TestLocation(LocationSettings s)
		{
			//---When files are created on the directory or share, do we have access?---
			m_lastStep = "Creating a file on the network share/directory.";
			// A GUID suffix gives a fresh name on each run, so the probe does not overwrite an
			// existing file.
			string rname = "EtiVoTest" + Guid.NewGuid().ToString();
			string path = Path.Combine(s.Dir, rname);
			try
			{
	            using (StreamWriter writer = File.CreateText(path)) { }
				NextStep();

				//---Can we read back the file that was created?---
				m_lastStep = "Reading file from network share/directory.";
	            using (FileStream reader = new FileStream(path, FileMode.Open)) { }
				NextStep();

				if (!Utils.IsNullOrEmpty(s.Http))
				{
					//---Can we access the file or directory through HTTP?---
					m_lastStep = "Trying to access file through HTTP (if your web-server is password protected this will fail, that's normal)";
					string requestUrl = Path.Combine(s.Http, rname);
					System.Net.WebRequest request = System.Net.WebRequest.Create(requestUrl);
	                // An error status makes GetResponse throw, failing this stage; the response is
	                // disposed unread.
	                using (System.Net.WebResponse response = request.GetResponse()) { }
				}
				NextStep();
			}
			finally
			{
				//---Cleanup---		
				File.Delete(path);
			}
		}
	}
}
