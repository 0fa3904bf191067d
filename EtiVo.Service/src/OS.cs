/*
 * Wraps the free-space lookup through DriveInfo and declares the Win32 account, logon, token and
 * profile functions, together with their enums and struct. The extern calls set last-error, so
 * Marshal.GetLastWin32Error reads their failure codes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace EtiVo.Service
{
	/// <summary>
	/// Calls into the operating system: the free disk space, and the Windows account and logon
	/// functions that user impersonation and the user SID lookup use.
	/// </summary>
	internal class OS
	{
		/// <summary>
		/// The constructor is private so the class is never instantiated; all its members are
		/// static.
		/// </summary>
		private OS() {}

		/// <summary>
		/// Free bytes available to the caller on the volume that holds the directory.
		/// </summary>
		internal static long GetDiskFreeSpace(string dir)
		{
			// A relative directory is resolved against the current directory first.
			return new DriveInfo(Path.GetFullPath(dir)).AvailableFreeSpace;
		}

		internal enum SidNameUse
		{
			/// <summary>
			/// Starts at 1 to match the Win32 SID_NAME_USE values, so Group is 2 and Computer is 9.
			/// </summary>
			User = 1, Group, Domain, Alias, WellKnownGroup, DeletedAccount, Invalid, Unknown, Computer
		}

		internal enum LogonType
		{
			Interactive = 2
		}

		internal enum LogonProvider
		{
			Default = 0
		}

		internal enum SecurityImpersonationLevel
		{
			Anonymous, Identification, Impersonation, Delegation
		}

		/// <summary>
		/// Sequential layout keeps the field order of Win32 PROFILEINFO. dwSize must hold the
		/// struct's marshaled size before LoadUserProfile is called.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct ProfileInfo
		{
			public int dwSize;
			public int dwFlags;
			public string lpUserName;
			public string lpProfilePath;
			public string lpDefaultPath;
			public string lpServerName;
			public string lpPolicyPath;
			/// <summary>
			/// Filled by LoadUserProfile and passed to UnloadUserProfile.
			/// </summary>
			public IntPtr hProfile;
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool LookupAccountName(string systemName, string accountName, byte[] sid,
			ref uint sidLength, StringBuilder domainName, ref uint domainLength, out SidNameUse use);

		/// <summary>
		/// The returned string is allocated by the system and freed with LocalFree.
		/// </summary>
		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool ConvertSidToStringSid(byte[] sid, out IntPtr stringSid);

		[DllImport("kernel32.dll")]
		internal static extern IntPtr LocalFree(IntPtr mem);

		[DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool LogonUser(string user, string domain, string password,
			LogonType logonType, LogonProvider logonProvider, ref IntPtr token);

		[DllImport("advapi32.dll", SetLastError = true)]
		internal static extern bool DuplicateToken(IntPtr token, SecurityImpersonationLevel level, ref IntPtr newToken);

		[DllImport("userenv.dll", CharSet = CharSet.Auto, SetLastError = true)]
		internal static extern bool LoadUserProfile(IntPtr token, ref ProfileInfo profile);

		[DllImport("userenv.dll", SetLastError = true)]
		internal static extern bool UnloadUserProfile(IntPtr token, IntPtr profile);

		/// <summary>
		/// Tokens from LogonUser and DuplicateToken are released with this call.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		internal static extern bool CloseHandle(IntPtr handle);
	}
}
