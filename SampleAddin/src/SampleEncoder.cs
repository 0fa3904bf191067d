/*
 * Simulates an encoding job: a run may fail at random, reports progress once a second for twenty
 * seconds, then writes a .wmv result into WorkDir. That result is copied from a fixed movie file
 * when the file exists, and is empty otherwise. OutputFileName returns that path, which stays
 * empty until a run sets it.
 */
using System;
using System.Text;
using EtiVo.Service.Addin;
using System.Threading;
using System.IO;

namespace SampleAddin
{
    [EncoderInfo(ShortName = "Sample Encoder", ConfigurationType=typeof(SampleConfig))]
    public class SampleEncoder : EtiVo.Service.Addin.Encoder
    {
        private string m_outputFile = string.Empty;

        public SampleEncoder()
        {
        }

        protected override void InternalRunEncoder()
        {
            Random random = new Random();
            // Next(30) yields 0 to 29, so about one run in thirty fails before any progress is
            // reported.
            if (random.Next(30) == 0)
            {
                throw new InvalidOperationException("Simulated Encoder Failure occurred.");
            }

            for (int i = 0; i < 20; i++)
            {
                Thread.Sleep(1000);
                // Reported fractions run 0, 0.05 up to 0.95; i = 10 gives 0.5.
                SetComplete(i / 20.0);
            }

            const string movieFile = @"c:\movie.wmv";
            if (File.Exists(movieFile)) {
                m_outputFile = Path.Combine(WorkDir, LocalResultPrefix + ".wmv");

                File.Copy(movieFile, m_outputFile, true);
            }
            else
            {
                // Without the sample movie, an empty file is the output.
                m_outputFile = Path.Combine(WorkDir, LocalResultPrefix + ".wmv");
                using (StreamWriter f = File.CreateText(m_outputFile)) { }
            }
        }

        protected override string OutputFileName
        {
            get { return m_outputFile; }
        }
    }

}
