/*
 * Simulates an encoder. It may throw at random according to the configured failure percentage,
 * then sleeps in steps while reporting progress, and finally produces a .wmv in the work
 * directory: a copy of a fixed sample path when that file exists, or else an empty file. Configure
 * reads the "fail" and "time" attributes, and OutputFileName stays empty until a run completes.
 */
using System;
using System.Xml;
using static EtiVo.Service.Utils;
using EtiVo.Service.Addin;
using System.IO;
using System.Threading;
namespace EtiVo.Service
{
	/// <summary>
	/// Summary description for NullEncoder.
	/// </summary>
	internal class NullEncoder : Encoder
	{
		#region Members
		private int m_failPercent = 10; // default amount of failure.
		private int m_totalTime = 5; // default total time to wait = 5 seconds.
		private string m_outputFile = string.Empty;
		#endregion

		#region Ctor
		public NullEncoder()
		{
		}
		#endregion


		#region Implementation
		protected override void InternalRunEncoder()
		{
			// Integer division, and Config.SimulateSleep must not be zero. With 5 seconds and a
			// 500 ms sleep, parts is 10, and progress runs 0, 0.1 … 0.9, never reaching 1.
			int parts = (WaitSeconds * 1000) / Config.SimulateSleep;
			// The failure is decided before any waiting, so a failing run ends immediately.
			if (ShouldFail())
			{
				throw new InvalidOperationException("Simulated Encoder Failure occurred.");
			}
			for (int i=0; i < parts; ++i)
			{
				Thread.Sleep(Config.SimulateSleep);
				SetComplete(i / (double) parts);
			}
			if (File.Exists("c:\\movie.wmv"))
			{
				m_outputFile = Path.Combine(WorkDir, LocalResultPrefix + ".wmv");
				File.Copy("c:\\movie.wmv", m_outputFile, true);
			}
			else
			{
				// Without a sample movie, an empty .wmv is created and is the output.
				m_outputFile = Path.Combine(WorkDir, LocalResultPrefix + ".wmv");
				StreamWriter sfile = File.CreateText(m_outputFile);
				sfile.Dispose();
			}
		}

		protected internal override void Configure(XmlElement settings)
		{
			base.Configure (settings);
			// Missing attributes keep the defaults; non-numeric text makes Int32.Parse throw.
			string s = settings.GetAttribute("fail");
			if (!Utils.IsNullOrEmpty(s))
			{
				m_failPercent = System.Int32.Parse(s);
			}
			s = settings.GetAttribute("time");
			if (!Utils.IsNullOrEmpty(s))
			{
				m_totalTime = System.Int32.Parse(s);
			}
		}
		#endregion

		#region Access

		internal bool ShouldFail()
		{
			Random rand = new Random();
			// Next(100) gives 0 to 99, so a percent of 10 fails on 10 of the 100 values, 0 never
			// fails and 100 or more always fails.
			return rand.Next(100) < m_failPercent;
		}

		internal int WaitSeconds
		{
			get
			{
				return m_totalTime;
			}
		}

		protected internal override string OutputFileName
		{
			get
			{
				return m_outputFile;
			}
		}
		#endregion

	}
}
