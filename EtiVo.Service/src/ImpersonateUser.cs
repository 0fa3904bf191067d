/*
 * Logs a user on with a password, duplicates the resulting token into an impersonation token and
 * makes the current thread run as that user, optionally loading the user's profile as well. The
 * constructor does all the work, and Dispose reverses it in order: it unloads the profile, undoes
 * the impersonation, then closes the token. If any step fails, the constructor calls Dispose
 * itself before rethrowing, so a partly built object releases what it had already acquired.
 */
using System;
using System.Security.Principal;
using System.Runtime.InteropServices;

namespace EtiVo.Service {
	internal class ImpersonateUser : IDisposable {
		private WindowsImpersonationContext m_context = null;

		internal ImpersonateUser(string user, string password) : this (user, password, false) {
		}

		private IntPtr m_token = IntPtr.Zero;
		private IntPtr m_userProfileKey = IntPtr.Zero;

		internal ImpersonateUser(string user, string password, bool loadProfile) {
			IntPtr tempPtr = IntPtr.Zero;
			try {
				bool LoggedIn = OS.LogonUser (user, null, password, OS.LogonType.Interactive, OS.LogonProvider.Default, ref tempPtr);

				if (!LoggedIn) {
					// A blank password gets its own help key, since such accounts need extra setup
					// before an interactive logon can work.
					if (Utils.IsNullOrEmpty (password)) {
						throw new EtiVoException ("Unable to log on " + user, 
							"Make sure that the password is correct. If the user does not have a password, you may need to do a few extra steps - see the help for more information.", 
							"User_With_Blank_Password");
					} else {
						throw new EtiVoException ("Unable to log on " + user, 
							"Make sure that the password is correct.");
					}
				}
				// Only the duplicated token is kept; the logon token in tempPtr is closed in the
				// finally block on success and on failure.
				LoggedIn = OS.DuplicateToken (tempPtr, OS.SecurityImpersonationLevel.Impersonation, ref m_token);

				if (!LoggedIn) {
					throw new InvalidOperationException ("Unable to duplicate handle for " + user);
				}

				WindowsIdentity id = new WindowsIdentity(m_token);
				m_context = id.Impersonate ();
				if (loadProfile) {
					OS.ProfileInfo prof = new OS.ProfileInfo ();
					// LoadUserProfile needs dwSize set to the structure's marshalled size.
					prof.dwSize = Marshal.SizeOf (typeof (OS.ProfileInfo));
					prof.lpUserName = user;
					LoggedIn = OS.LoadUserProfile (m_token, ref prof);
					if (!LoggedIn) {
						throw new InvalidOperationException ("Could not load user profile.");
					}
					// The profile handle is kept so Dispose can unload it with the same token.
					m_userProfileKey = prof.hProfile;
				}
			} catch {
				Dispose ();
				throw;
			} finally {
				if (tempPtr != IntPtr.Zero)
					OS.CloseHandle (tempPtr);
			}
		}

		internal IntPtr UserProfileKey {
			get { return m_userProfileKey; }
		}

		#region IDisposable Members

		public void Dispose ()
		{
			try {
				if (m_userProfileKey != IntPtr.Zero) {
					OS.UnloadUserProfile (m_token, m_userProfileKey);
				}
				if (m_context != null) {
					m_context.Undo ();
				}
			} finally {
				if (m_token != IntPtr.Zero) {
					OS.CloseHandle (m_token);
				}
				}
		}

		#endregion
	}
}
