/*
 * Loads an assembly that a subclass builds first. Load asks GenerateAssembly for a file path, then
 * loads that file and keeps it for the Assembly property. If either step fails, the failure is
 * logged and Load returns false instead of throwing, leaving Assembly unset.
 */
using System;
using System.Reflection;

namespace EtiVo.Service
{
	internal abstract class CompiledAssemblyWrapper : AssemblyWrapper
	{
		Logger Logger = new Logger(LogMod.AssemblyManager);


		private Assembly m_assembly;

		internal CompiledAssemblyWrapper() {}

		protected abstract string GenerateAssembly();

		internal abstract string FileName {
			get;
		}


		internal override bool Load() {
			string compiledAssembly = string.Empty;
			try {
				compiledAssembly = GenerateAssembly();
			} catch {
				Logger.Log(LogType.Normal, "Failed to generate assembly out of {0}. Ignoring.", FileName);
				return false;
			}

			try {
				m_assembly = Assembly.LoadFile(compiledAssembly);
			} catch (Exception exc) {
				Logger.Log(LogType.Normal, "Failed to load generated assembly {0}. Ignoring. Error was: {1}",
					compiledAssembly, exc.ToString());
				return false;
			}

			return true;
		}

		internal override Assembly Assembly {
			get {
				return m_assembly;
			}
		}
	}
}
