using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Threading;
using System.Reflection;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
using System.Security.Cryptography;
using System.Drawing;
using System.Diagnostics;

using Microsoft.Win32;
using EnterpriseDT.Net.Ftp;

using EtiVo.Lib;
using EtiVo.Service.Addin;

namespace EtiVo.Service {
	/// <remarks> This class is a bag of somewhat random utilities </remarks>
	public sealed class Utils {

		internal const int MaxUniqueDigits = 3;         // 000..999
		internal const int MaxShowFileNameLength = 47;	// When we name the file we cut it to some length
		internal const int MaxShowDirNameLength = 97;	// When we name the directory we may longer
		internal const string EncryptionParam = "Microsoft Strong Cryptographic Provider";
		internal const string TiVoToGoDateFormat = "yyyy-MM-ddTHH:mm:ssZ";

		static LogDevice logDevice = new NullLogDevice();
		static readonly DateTimeFormatInfo s_shortMfsFtpDate;
		static readonly DateTimeFormatInfo s_longMfsFtpDate;

		private Utils() {
		}
	/*
	 * Method		: EnsureUniqueDirName
	 * Description	: In EtiVo should use this whenever we need a new directory.
	 *                This will ensures that the directory doesn't exist, and if so, append
	 *                numbers to create an available name.
	 * 
	 */
		public static string EnsureUniqueDirName(string dirName)
		{
			if (!Directory.Exists(dirName)) {
				return dirName;
			}
			int i = 0;
			string withoutExtension = Path.GetFileNameWithoutExtension(dirName);
			string extension = Path.GetExtension(dirName);

			withoutExtension = Path.Combine(Path.GetDirectoryName(dirName), withoutExtension);
			// Tries names from name0 to name9999, with the number placed before the extension, and
			// throws once all of them exist.
			while (i < 10000) {
				string candidate = 
					string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", withoutExtension, i, extension);
				if (!Directory.Exists(candidate)) {
					return candidate;
				}
				i++;
			}
			throw new InvalidOperationException(
				"Culd not find a unique directory name for " + dirName);
		}
	/*
	 * Method		: CutFileNameLength
	 * Description	: The TivoName can be quite longer. When and if we git export the show,
	 *                and the name is too long, cut it to the where its remain less then length.
	*/
		public static string CutFileNameLength(string name, int length)
		{
			if (name.Length <= length) {
				return name;
			}
			string withoutExtension = Path.GetFileNameWithoutExtension(name);
			string extension = Path.GetExtension(name);

			// Only the part without the extension is cut, so the result can still be up to the
			// extension's length longer than the given limit.
			int max = withoutExtension.Length < length ? withoutExtension.Length : length;
			string candidate = withoutExtension.Substring(0, max);
			candidate += extension;
			return candidate;
		}
		public static bool IsNullOrEmpty(string st) 
		{
			return st == null || st.Length == 0;
		}

		internal static LogDevice LogDevice {
			get {
				return logDevice;
			}
			set {
				// An advanced log device is replaced by its alternate device, so the getter can
				// return a different object from the one that was set.
				AdvancedLogDevice ald = value as AdvancedLogDevice;
				if (ald != null) {
					logDevice = ald.GetAlternateLogDevice();
				} else {
					logDevice = value;
				}
			}
		}
	/*
	 * Method		: GetListenEndPoint
	 * Description	: Usually for ListenPort to tivo TCP based communication.
	*/
		internal static EndPoint GetListenEndPoint()
		{
			EndPoint ep = new IPEndPoint(IPAddress.Any, Config.ListenPort);
			return ep;
		}
		internal static void TurnFlat(Control ctrl) {
			SetFlat(ctrl);
			foreach (Control c in ctrl.Controls) {
				TurnFlat(c);
			}
		}
		private static void SetFlat(object o) {
			Type t = o.GetType();
			PropertyInfo pi = t.GetProperty("FlatStyle");
			if (pi != null) {
				object[] index = null;
				pi.SetValue(o, FlatStyle.System, index);
			}
		}

		/// <summary>Turn an error code into an error string</summary>
		/// <param name="code">The error code</param>
		/// <returns>The error text</returns>
		internal static string GetErrorFromEnum(ReturnCode code) {
			if (code == ReturnCode.Success) { 
				return string.Empty;
			}
			return string.Format(
				CultureInfo.InvariantCulture,
				"<Result Code=\"{0}\">{1}</Result>",	// brittle
				(int) code,
				code.ToString());
		}

		internal static FTPClient CreateFtpClient(string name, short port)
		{
			FTPClient ftp = null;
			for (int i = 0; i < Config.MaxRetries; ++i) {
				try {
					// Timeout is given in milliseconds here: 120000 is two minutes. Login uses
					// empty credentials for an anonymous session.
					ftp = new FTPClient(name, port, 120000);
					ftp.Login(string.Empty, string.Empty);
					break;
				}
				catch {
					try {
						// A half-opened client is shut down before the next attempt. If the
						// constructor threw, ftp is still null or the earlier client, and any
						// exception from Quit is ignored.
						ftp.Quit();
					}
					catch {}

					// Only the last failed attempt rethrows, so the caller sees the final error
					// after Config.MaxRetries tries with a 5-second pause between them.
					if (i == Config.MaxRetries - 1) {
						throw;
					}
					Thread.Sleep(5000);	// Wait 5 seconds between retries
				}
			}
			return ftp;
		}

		internal static Ftp.FtpClient CreateOldFtpClient(string name, short port)
		{
			Ftp.FtpClient ftpObj = null;
			for (int i = 0; i < Config.MaxRetries; ++i) {
				try
				{
					// Alternate Method to authenticate anonymously
					ftpObj = new Ftp.FtpClient();
					ftpObj.Port = port;
					ftpObj.Server = name;
					// This client takes the timeout in seconds, unlike the 120000 milliseconds
					// given to FTPClient.
					ftpObj.Timeout = 120;
					ftpObj.VerboseDebugging = true;

					// Login with connection settings declared previously
					ftpObj.Login();
					break;
				}
				catch (Ftp.FtpClient.FtpException){
					// Close initial connection attempt
					ftpObj.Close();

					if (i == Config.MaxRetries - 1) {
						throw;
					}
					Thread.Sleep(5000);	// Wait 5 seconds between retries
				}
			}
			return ftpObj;
		}

		internal static string FileNameFromFtpLine(string row) {
			// The file name is taken from the first '{' to the end of the row, keeping the brace.
			int index = row.IndexOf("{");
			if (index == -1) {
				throw new InvalidOperationException(
					string.Format(
					CultureInfo.InvariantCulture,
					"Got invalid 'File list' row from Ftp. Line is: {0}.",
					row));
			}
			string st = row.Substring(index, row.Length - index);
			st = st.Substring(0, st.Length);
			return st;
		}

		internal static long SizeFromFtpLine(string row) {
			// Relies on fixed-width listing rows, with the size in the 12 characters starting at
			// column 30; shorter rows throw ArgumentOutOfRangeException.
			string st = row.Substring(30, 12);
			return long.Parse(st, CultureInfo.InvariantCulture);
		}

		internal static LogDevice AddFileLogIfNeeded(LogDevice ld, string fileName) {
			if (Config.LogToFile) {
				return new TLogDevice(ld, new FileLogDevice(fileName));
			}
			return ld;
		}

		internal static string PrepareFullExceptionReport(Exception e) {
			return e.ToString();
		}

		internal static FixResult FixXmlFile(string fileName) {
			string st;
			try {
				using (StreamReader sr = File.OpenText(fileName)) {
					st = sr.ReadToEnd();
				}
			}
			catch (IOException) {
				return FixResult.Error;
			}
			// An ampersand not followed by 2 to 6 letters and a semicolon cannot start a named
			// entity, so it is escaped; numeric references such as &#38; are escaped as well.
			Regex reg = new Regex("&(?![a-zA-Z]{2,6};)");
			bool result = reg.IsMatch(st);
			st = reg.Replace(st, "&amp;");
			// When an XML declaration is present, everything up to and including the first '>' is
			// removed so the rewritten file no longer starts with that declaration.
			if (st.IndexOf("?>") > -1) {
				st = st.Substring(st.IndexOf(">") + 1);
			}
			try {
				using (StreamWriter sw = File.CreateText(fileName)) {
					sw.Write(st);
				}
			} catch (IOException) {
				return FixResult.Error;
			}
			// Reports FileFixed only when an ampersand was escaped. The file is rewritten in every
			// case that reaches this point, including when only the declaration was removed.
			if (!result) {
				return FixResult.FileOK;
			}
			return FixResult.FileFixed;
		}

		internal static Assembly LoadAddinAssembly(string assemblyName) {

			Assembly a = null;

			// EtiVo Addin files are located in the \addin directory:

			string fullName = Path.Combine(Config.EtiVoAddinDirectory, assemblyName);

			try {
				a = Assembly.LoadFrom(fullName);
			}
			catch (FileNotFoundException ex) {
				string msg = 
					String.Format("Could not load the {0} Addin DLL. Please make sure it is " +
					"properly installed and is located in the addin directory.", assemblyName);
				throw new AddinInitializationException(msg, ex);
			}
			return a;
		}

		// The assemblyName is optional
		internal static Assembly GetAddinAssembly(string compoundName, ref string typeName) {
			// Takes the "Type, Assembly" form. Without a comma the type is looked up in this
			// assembly, and anything after a second comma is ignored.
			string[] names = compoundName.Split(new char[] { ',' });
			//this will get a ref for the current executing assembly,
			//i.e. the assembly that this method resides in
			Assembly callingAssembly = Assembly.GetExecutingAssembly();
			if (names.Length > 1) {
				callingAssembly = LoadAddinAssembly(names[1].Trim());
			}
			typeName = names[0];
			return callingAssembly;
		}

		internal static string EtiVoErrorLogFile {
			get {
				return Path.Combine(Config.EtiVoServerDirectory, "EtiVoError.log");
			}
		}

		// Used to instantiate addin methods (ApplicationRecord, TiVoFileSet etc.)
		internal static object CreateAddinObject(string name) {
			string typeName = string.Empty;
			Assembly a = GetAddinAssembly(name, ref typeName);
			const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public;
			// Returns null when no type matches the name, ignoring case. Callers must check for
			// that.
			object ret = a.CreateInstance(
				typeName,
				true,   // Ignore case
				Flags,  // We use both public + private constructors here
				null,   // The binder - null is default
				null,   // Constructor arguments
				null,   // We're not using localization
				null);  // No activation attributes (I think...)
			return ret;
		}

		internal static Type GetAddinType(string name) {
			string typeName = string.Empty;
			Assembly a = GetAddinAssembly(name, ref typeName);
			Type t = a.GetType(typeName, false);  // Case matters
			if (t == null) {
				throw new AddinInitializationException(
					string.Format("The '{0}' class could not be found in assembly {1}.",
					typeName,
					a.FullName));
			}
			return t;
		}

		internal static Encoder CreateEncoder(string encoderClass) {

			string[] cNames = encoderClass.Split(new char[] { ',' });
			//this will get a ref for the current executing assembly,
			//i.e. the assembly that this method resides in
			Assembly callingAssembly = Assembly.GetExecutingAssembly();
			if (cNames.Length > 1) {
				callingAssembly = LoadAddinAssembly(cNames[1].Trim());
			}
			object encObj = callingAssembly.CreateInstance(
				cNames[0],  // Type
				true,       // Ignore case
				BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public,
				null,       // The binder - null is default
				null,       // Constructor arguments
				null,       // We're not using localization
				null);      // No activation attributes (I think...)
			Encoder enc = encObj as Encoder;
			if (enc == null) {
				throw new InvalidOperationException(
					string.Format(
					CultureInfo.InvariantCulture,
					"Could not create encoder {0}, or it is of the wrong type. Check your settings in the .config file.",
					Config.EncoderClass));
			}
			return enc;
		}

		internal static Encoder CreateEncoder() {
			return CreateEncoder(Config.EncoderClass);
		}

		// Convert the number of days to a DateTime
		internal static DateTime DateFromDays(string daysSince1970String) {
			int days = 0;
			DateTime ret = DateTime.MinValue;

			if (daysSince1970String != null && daysSince1970String != string.Empty) {
				try {
					days = int.Parse(daysSince1970String, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					// caught below
				}
				catch (OverflowException) {
					// caught below
				}
			}
			// A missing, unparsable or zero day count leaves DateTime.MinValue, which marks "no
			// date". Day 1 is 1970-01-02.
			if (days != 0) {
				TimeSpan day = TimeSpan.FromDays(days);
				DateTime t1970 = new DateTime(1970, 1, 1, 0, 0, 0);
				ret = t1970 + day;
			}
			return ret;
		}

		// Combine the number of days + number of seconds from TiVo to a DateTime
		internal static DateTime DateTimeFromTivo(string daysSince1970, string secondsSinceMidnightString) {
			int seconds = 0;
			TimeSpan secs = TimeSpan.FromSeconds(0);

			if (secondsSinceMidnightString != null && secondsSinceMidnightString != string.Empty) {
				try {
					seconds = int.Parse(secondsSinceMidnightString, CultureInfo.InvariantCulture);
				}
				catch (FormatException) {
					// caught below
				}
				catch (OverflowException) {
					// caught below
				}
			}
			// Bad or missing seconds count as zero, so the result falls back to midnight of that
			// day.
			if (seconds != 0) {
				secs = TimeSpan.FromSeconds(seconds);
			}
			DateTime days = DateFromDays(daysSince1970);
			DateTime ret = days + secs;
			return ret;
		}

		internal static string MfsFtpDateString(DateTime dt) {
			// MinValue is not converted to local time, so the "no date" value is not shifted by
			// the time zone offset.
			if (dt != DateTime.MinValue) {
				dt = dt.ToLocalTime();
			}
			DateTime t1970 = new DateTime(1970, 1, 1, 0, 0, 0);
			TimeSpan ts = dt.Subtract(t1970);
			double secs = ts.TotalSeconds;
			// round to closest minute.
			secs = (Math.Round((secs / 60d))) * 60d;
			TimeSpan tsSeconds = TimeSpan.FromSeconds(secs);
			dt = t1970 + tsSeconds;
			return dt.ToString("hh.mm tt ddd MMM dd, yyyy");
		}

		internal static DateTimeFormatInfo MfsFtpLongDateFormat {
			get { return Utils.s_longMfsFtpDate; }
		}

		internal static DateTimeFormatInfo MfsFtpShortDateFormat {
			get { return Utils.s_shortMfsFtpDate; }
		}

		static Utils() {

			s_shortMfsFtpDate = new DateTimeFormatInfo();
			s_longMfsFtpDate = new DateTimeFormatInfo();
			s_shortMfsFtpDate.FullDateTimePattern = "yyyy-MM-dd";
			s_longMfsFtpDate.FullDateTimePattern = "hh.mm tt ddd MMM dd, yyyy";
		}

		internal static object TryParseEnum(Type type, string value, object defaultValue) {
			// IsDefined is case-sensitive and accepts only a single name, so combined flag values
			// or numeric strings fall back to the default.
			if (Enum.IsDefined(type, value)) {
				return Enum.Parse(type, value);
			}
			return defaultValue;
		}
    
		internal static bool TryParse(string value, ref int result) {
			if (IsNullOrEmpty(value)) {
				return false;
			}
			try {
				result = int.Parse(value, CultureInfo.InvariantCulture);
			}
			catch {
				return false;
			}
			return true;
		}
		internal static bool TryParse(string value, ref short result) {
			if (IsNullOrEmpty(value)) {
				return false;
			}
			try {
				result = short.Parse(value, CultureInfo.InvariantCulture);
			}
			catch {
				return false;
			}
			return true;
		}
		internal static bool TryParse(string value, ref bool result) {
			if (IsNullOrEmpty(value)) {
				return false;
			}
			try {
				// Any value other than "true", in any casing, gives false and still returns true,
				// meaning the text was read.
				result = string.Compare(value, "true", true) == 0;
			}
			catch {
				return false;
			}
			return true;
		}
		internal static bool TryParse(string value, ref long result) {
			if (IsNullOrEmpty(value)) {
				return false;
			}
			try {
				result = long.Parse(value, CultureInfo.InvariantCulture);
			}
			catch {
				return false;
			}
			return true;
		}
		internal static bool TryParse(string value, ref DateTime result) {
			if (IsNullOrEmpty(value)) {
				return false;
			}
			try {
				result = DateTime.Parse(value, CultureInfo.InvariantCulture);
			}
			catch {
				return false;
			}
			return true;
		}
		internal static bool TryParseExact(string value, string format, ref DateTime result) {
			if (IsNullOrEmpty(value)) {
				return false;
			}
			try {
				result = DateTime.ParseExact(value, format, CultureInfo.InvariantCulture);
			}
			catch {
				return false;
			}
			return true;
		}

		// Used only by EtiVoTest to report back exception in test.
		internal static void WriteTestErrorLog(Exception e)
		{
			int i = 0;
			EtiVoException eve = e as EtiVoException;
			// Walks at most 20 inner exceptions looking for an EtiVoException that has Action and
			// Help. If none is found, e ends on the innermost exception reached.
			while (eve == null && e.InnerException != null && i++ < 20) {
				e = e.InnerException;
				eve = e as EtiVoException;
			}
			string msg = e.Message;
			string action = string.Empty;
			string help = string.Empty;
			if (eve != null) {
				action = eve.Action;
				help = eve.Help;
			}
			string sttr = e.StackTrace;
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("EtiVoErrorLog");
			doc.AppendChild(root);
			Xml.CreateChildIfMissing(root, "Message", msg);
			if (!IsNullOrEmpty(action)) {
				Xml.CreateChildIfMissing(root, "Action", action);
			}
			if (!IsNullOrEmpty(help)) {
				Xml.CreateChildIfMissing(root, "Help", help);
			}
			Xml.CreateChildIfMissing(root, "Details", e.ToString());
			doc.Save(EtiVoErrorLogFile);
		}

		internal static void LaunchLink(string link) {
			ProcessStartInfo psi = new ProcessStartInfo(link);
			Process.Start(psi);
		}

		internal static bool IsIPAddress(string ip) {

			// Only checks for a dotted four-part number somewhere in the string. Octets above 255
			// and surrounding text are still accepted.
			Regex reg = new Regex(@"\b\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3}\b");
			return reg.IsMatch(ip);
		}

		internal static RegistryKey CreateUnownedRegistryKey(IntPtr hkey) {
			BindingFlags flags = 
				BindingFlags.Instance | 
				BindingFlags.NonPublic | 
				BindingFlags.CreateInstance;
			// Builds a RegistryKey around an existing native handle by calling a non-public
			// constructor through reflection; the four arguments must match that constructor's
			// parameter list or creation fails at run time.
			object ret = Activator.CreateInstance(typeof(RegistryKey),
				flags,
				null,
				new object[4] {
								  hkey,
								  true,
								  true,
								  false
							  },
				CultureInfo.CurrentCulture);
			return (RegistryKey)ret;
		}

		internal static string GetUserSid(string userName)
		{
			OS.SidNameUse use;
			System.Text.StringBuilder domain = new System.Text.StringBuilder();
			uint domainLength = (uint) domain.Capacity;
			uint sidLength = 0;
			bool success = OS.LookupAccountName(null, userName, null, ref sidLength,
				domain, ref domainLength, out use);
			Win32Exception ex = new Win32Exception();

			// Error 122 is the expected result of the first call, which passes no SID buffer and
			// only asks for the required sizes; any other failure is a real error.
			if (!success && ex.NativeErrorCode != 122) {
				// error is not ERROR_INSUFFICIENT_BUFFER
				throw ex;
			}

			// else success or failure
			domain.EnsureCapacity((int) domainLength);
			byte[] sid = new byte[sidLength];
			success = OS.LookupAccountName(null, userName, sid, ref sidLength,
				domain, ref domainLength, out use);
			if (!success) {
				ex = new Win32Exception();
				throw ex;
			}
			// Assert: success
			IntPtr ptrSid = IntPtr.Zero;
			string ret = string.Empty;
			try {
				OS.ConvertSidToStringSid(sid, out ptrSid);
				ret = Marshal.PtrToStringAuto(ptrSid);
			} finally {
				// The string SID is allocated by the system and has to be released with LocalFree,
				// even if the conversion to a managed string throws.
				if (ptrSid != IntPtr.Zero) {
					OS.LocalFree(ptrSid);
				}
			}
			return ret;
		}

		internal static string EncryptToBase64(string st) {

			// The key pair is kept in the named key container, where DecryptFromBase64 finds the
			// same key.
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = "EtiVo" });
			RSACryptoServiceProvider encryptoServiceProvider = new RSACryptoServiceProvider();

			// Import the RSA Key information. This only needs toinclude the public key information.
			encryptoServiceProvider.ImportParameters(
				rsa.ExportParameters(false));

			// Encrypt a byte array using the key information.
			System.Text.UnicodeEncoding ByteConverter = new System.Text.UnicodeEncoding();
			byte[] dataToEncrypt = ByteConverter.GetBytes(st);
			byte[] encryptedData = encryptoServiceProvider.Encrypt(dataToEncrypt,false);

			string encstr = Convert.ToBase64String(encryptedData);
			encstr =Convert.ToBase64String(encryptedData);

			return encstr;

	}
		internal static string DecryptFromBase64(string st) {
			//now decrypt the same string
			// The private key comes from the key container that EncryptToBase64 used.
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = "EtiVo" });
			RSACryptoServiceProvider rsaw = new RSACryptoServiceProvider();

			// Import the RSA Key information. This needs to include the private key information.
			rsaw.ImportParameters(
				rsa.ExportParameters(true));
			byte[] bdecr = Convert.FromBase64String(st);
			byte[] decryptedData = rsaw.Decrypt(bdecr,false);

			System.Text.UnicodeEncoding ByteConverter = new System.Text.UnicodeEncoding();
			string decstr = ByteConverter.GetString(decryptedData);
		
			return decstr;
	}

		internal class Xml
		{
			private Xml() {}

			/// <summary>Create a child element if it doesn't exist</summary>
			/// <param name="parent">Parent element</param>
			/// <param name="name">Child element name</param>
			/// <param name="value">Child element value</param>
			internal static XmlElement CreateChildIfMissing(XmlElement parent, string name, string value) {

				// Selects the first match only. Later elements with the same name are left as they
				// are, and a null value leaves existing text unchanged.
				XmlElement child = (XmlElement) parent.SelectSingleNode(name);
				if (child == null) {
					child = parent.OwnerDocument.CreateElement(name);
					parent.AppendChild(child);
				}
				if (value != null) {
					child.InnerText = value;
				}
				return child;
			}

			internal static XmlElement CreateChildIfMissing(XmlElement parent, string name) {
				return CreateChildIfMissing(parent, name, null);
			}

			/// <summary>read an xml element value</summary>
			/// <param name="parent">Parent element</param>
			/// <param name="name">Child element name</param>
			/// <returns>Child element value, or 'defaultValue' if the value is '', or element not found.</returns>
			internal static string ReadElement(XmlElement parent, string name, string defaultValue) {
				XmlElement child = (XmlElement) parent.SelectSingleNode(name);
				if (child == null) {
					return defaultValue;
				}
				string ret = child.InnerText;
				if (ret == null || ret == string.Empty) {
					return defaultValue;
				}
				return ret;
			}
			internal static string ReadElement(XmlElement parent, string name) {
				return ReadElement(parent, name, string.Empty);
			}

			internal static object ReadElement(XmlElement parent, string name, string defaultValue, Type enumType) {
				string st = ReadElement(parent, name, defaultValue.ToString(CultureInfo.InvariantCulture));
				// Enum.Parse throws when neither the stored value nor the default names a member
				// of the enum.
				object ret = Enum.Parse(enumType, st, true); // Careful, might throw.
				return ret;
			}

			internal static int ReadAttribute(XmlElement element, string attributeName, int defaultValue) {
				string st = element.GetAttribute(attributeName);
				if (st == null || st == string.Empty) {
					return defaultValue;
				}
				int ret;
				try {
					ret = int.Parse(st, CultureInfo.InvariantCulture);
				}
				catch {
					return defaultValue;
				}
				return ret;
			}

			internal static string GetElementValue(XmlElement el, string defaultValue) {
				if (el == null) {
					return defaultValue;
				}
				return el.InnerText;
			}

			internal static string GetSelectedElementValue(XmlElement el, string path, string defaultValue) {
				return GetSelectedElementValue(el, path, defaultValue, null);
			}
			internal static string GetSelectedElementValue(XmlElement el, string path,
				string defaultValue, XmlNamespaceManager mgr) {
				XmlElement child = (XmlElement) el.SelectSingleNode(path, mgr);
				if (child == null) {
					return defaultValue;
				}
				return child.InnerText;
			}
			internal static DateTime GetSelectedElementValue(XmlElement el, string path, DateTime defaultValue) {
				string st = GetSelectedElementValue(el, path, string.Empty);
				DateTime ret = defaultValue;
				if (!Utils.IsNullOrEmpty(st)) {
					try {
						ret = DateTime.Parse(st, CultureInfo.InvariantCulture);
					}
					catch {
						// Nothing
					}
				}
				return ret;
			}
			internal static TimeSpan GetSelectedElementValue(XmlElement el, string path, TimeSpan defaultValue) {
				string st = GetSelectedElementValue(el, path, string.Empty);
				TimeSpan ret = defaultValue;
				if (!Utils.IsNullOrEmpty(st)) {
					try {
						ret = TimeSpan.Parse(st);
					}
					catch {
						// Nothing
					}
				}
				return ret;
			}
			internal static int GetSelectedElementValue(XmlElement el, string path, int defaultValue) {
				string st = GetSelectedElementValue(el, path, string.Empty);
				int ret = defaultValue;
				if (!Utils.IsNullOrEmpty(st)) {
					try {
						ret = int.Parse(st, CultureInfo.InvariantCulture);
					}
					catch {
						// Nothing
					}
				}
				return ret;
			}
			internal static bool SetSelectedElementValue(XmlElement el, string path, string value) {
				XmlElement child = (XmlElement) el.SelectSingleNode(path);
				if (child != null) {
					child.InnerText = value;
				}
				return (child != null);
			}

			/// <summary>GetSelectedCollectionElementValue</summary>
			internal static StringCollection GetSelectedCollectionElementValue(XmlElement el, string path) {
				return GetSelectedCollectionElementValue(el, path, null);
			}
			internal static StringCollection GetSelectedCollectionElementValue(XmlElement el,
				string path, XmlNamespaceManager mgr) {

				StringCollection col = new StringCollection();
				XmlNodeList list = el.SelectNodes(path, mgr);
				foreach (XmlElement element in list) {
					col.Add(element.InnerText);
				}
				return col;
			}

			internal static XmlElement ForceMoveToElement(XmlElement el, string name) {
				XmlElement child = (XmlElement) el.SelectSingleNode(name);
				if (child == null) {
					child = el.OwnerDocument.CreateElement(name);
					el.AppendChild(child);
				}
				return child;
			}
		}

		internal class DibToImage
		{
			public DibToImage() { }

			#region For GDI+?
			[DllImport("gdi32.dll", ExactSpelling = true)]
			static extern bool DeleteObject(IntPtr obj);

			[DllImport("gdiplus.dll", ExactSpelling = true)]
			static extern int GdipCreateBitmapFromGdiDib(IntPtr bminfo, IntPtr pixdat,
				ref IntPtr image);
			[DllImport("gdiplus.dll", ExactSpelling = true)]
			static extern int GdipCreateHBITMAPFromBitmap(IntPtr image, out IntPtr hbitmap,
				int bkg);
			[DllImport("gdiplus.dll", ExactSpelling = true)]
			static extern int GdipDisposeImage(IntPtr image);
			#endregion

			// from MSDN DIB->Bitmap conversion
			static internal Bitmap WithStream(IntPtr dibPtr) {

				// Get size of bitmap file headr
				BITMAPFILEHEADER header;
				header = new BITMAPFILEHEADER();

				// Marshal bitmapInfoHeader from unmanaged to managed
				Type t = typeof(BITMAPINFOHEADER);
				Object info = Marshal.PtrToStructure(dibPtr, t);
				BITMAPINFOHEADER bitmapInfoHeader = (BITMAPINFOHEADER)info;

				// biSizeImage may be zero for uncompressed bitmaps.
				if (bitmapInfoHeader.biSizeImage == 0) {
					// When the header leaves the image size as zero, it is computed as rows padded
					// to 4-byte boundaries times the absolute height, since a negative height only
					// marks a top-down bitmap. Example: width 100 at 24 bits is 2400 bits, rounded
					// up to 2400 and shifted to 300 bytes per row; a height of -50 then gives
					// 15000 bytes.
					bitmapInfoHeader.biSizeImage =
						((bitmapInfoHeader.biWidth * bitmapInfoHeader.biBitCount + 31 & ~31) >> 3) *
						Math.Abs(bitmapInfoHeader.biHeight);
				}

				// Calculate # of quads in palette (up to 256)
				if (bitmapInfoHeader.biClrUsed == 0 && bitmapInfoHeader.biBitCount < 16) {
					// Formats below 16 bits per pixel carry a palette, and a zero colour count
					// means the full table, so 8 bits gives 1 << 8 = 256 entries of 4 bytes each.
					bitmapInfoHeader.biClrUsed = 1 << bitmapInfoHeader.biBitCount;
				}

				int headerSize = Marshal.SizeOf(typeof(BITMAPFILEHEADER));

				// Calculate size of image
				int dibInfoAndPixels = bitmapInfoHeader.biSize +
					(bitmapInfoHeader.biClrUsed * 4) + bitmapInfoHeader.biSizeImage;

				// Set file type to 'BM' (bitmap)
				header.Type = new Char[2] { 'B', 'M' };
				// Adjust file size
				header.Size = headerSize + dibInfoAndPixels;
				// Calculate offset to bits
				header.OffBits = headerSize + bitmapInfoHeader.biSize + bitmapInfoHeader.biClrUsed * 4;

				byte[] bitmapBytes = new byte[header.Size];

				// Fill in file header bytes
				RawSerializeInto(header, bitmapBytes);

				// Marshal the rest of the memory block directly into 
				// the file stream
				Marshal.Copy(dibPtr, bitmapBytes, headerSize, dibInfoAndPixels);

				MemoryStream stream = new MemoryStream(bitmapBytes);
				Bitmap img1 = new Bitmap(stream);
				// The copy gets its own pixel memory, which lets the first bitmap and its stream
				// be released; a Bitmap built on a stream needs that stream kept open for as long
				// as it is used.
				Bitmap img = new Bitmap(img1);
				img1.Dispose();
				img1 = null;
				stream.Close();
				stream = null;
				bitmapBytes = null;
				return img;
			}

			// Easy hack from http://www.ondotnet.com/pub/a/dotnet/2003/01/21/rawserialization.html
			static void RawSerializeInto(object anything, byte[] datas) {
				int rawSize = Marshal.SizeOf(anything);
				if (rawSize > datas.Length) {
					throw new ArgumentException(" buffer too small ", " byte[] datas ");  
				}
				// The array is pinned so the garbage collector cannot move it while StructureToPtr
				// writes through the raw address.
				GCHandle handle = GCHandle.Alloc(datas, GCHandleType.Pinned);
				IntPtr buffer = handle.AddrOfPinnedObject();
				Marshal.StructureToPtr(anything, buffer, false);
				handle.Free();
			}

			/// <summary>
			/// Pack = 1 keeps the file header at 14 bytes with no padding after the two type
			/// characters, so the offsets computed above line up with the bytes that follow it.
			/// </summary>
			[StructLayout(LayoutKind.Sequential, Pack = 1)]
			private class BITMAPFILEHEADER
			{
				[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
				internal char[] Type;
				internal int Size;
				internal short reserved1 = 0;
				internal short reserved2 = 0;
				internal int OffBits;
			}

			[StructLayout(LayoutKind.Sequential, Pack = 2)]
			private class BITMAPINFOHEADER
			{
				internal int biSize = 0;
				internal int biWidth = 0;
				internal int biHeight = 0;
				internal short biPlanes = 0;
				internal short biBitCount = 0;
				internal int biCompression = 0;
				internal int biSizeImage = 0;
				internal int biXPelsPerMeter = 0;
				internal int biYPelsPerMeter = 0;
				internal int biClrUsed = 0;
				internal int biClrImportant = 0;
			}
		}
	}
}
