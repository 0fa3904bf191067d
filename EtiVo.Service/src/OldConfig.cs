/*
 * Reads the service's settings from the application's appSettings and from custom XML config
 * sections. Each value is looked up once, on first access, and then cached in a static field,
 * where null (or, for the protocol list, an empty array) marks a value not yet read. Scalar
 * settings go through GetValue, which parses int and short values with the invariant culture and
 * returns the caller's default when a key is missing. List settings are split on ';'. The
 * section-backed arrays build one object per child element through its ReadFromNode and use
 * built-in defaults when the section is absent or has no such children. CopyTransformationFiles
 * also copies the configured encoder profile files from the service's own directory into every
 * storage location.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Xml;

using EtiVo.Service.Management;
using EtiVo.Lib;

namespace EtiVo.Service
{
    /// <summary>
    /// Holds only static members, and the private constructor keeps it from being instantiated.
    /// </summary>
    internal class OldConfig
	{
		// The old config file handling.
		private static AppSettingsReader reader = new AppSettingsReader();

		private OldConfig()
		{
		}

		/// <summary>
		/// Boxed so that null can mean not yet read; once set, it always holds a boxed short.
		/// </summary>
		private static object listenPort = null;
        internal static short ListenPort
        {
            get
            {
                if (listenPort == null)
                {
                    // The default is cast to short so that the boxed value unboxes with the
                    // (short) cast below; a boxed int would fail that cast. A value outside
                    // -32768..32767, such as 70000, makes Int16.Parse throw OverflowException,
                    // which GetValue does not catch.
                    listenPort = GetValue("listenPort", typeof(short), (short)6969);
                }

                return (short)listenPort;
            }
        }

		private static string tivoHost = null;
        internal static string TivoHostName
        {
            get
            {
                if (tivoHost == null)
                {
                    tivoHost = (string)GetValue("tivoHost", typeof(string), "tivo");
                }

                return tivoHost;
            }
        }

        private static object mfsFtpPort = null;
        internal static int MfsFtpPort
        {
            get
            {
                if (mfsFtpPort == null)
                {
                    // The int default boxes as int, which matches the (int) unbox on return.
                    mfsFtpPort = GetValue("mfsFtpPort", typeof(int), 3105);
                }

                return (int)mfsFtpPort;
            }
        }

        /// <summary>
        /// Fixed at 5 and not read from the config file.
        /// </summary>
        internal static int MaxRetries
        {
            get
            {
                return 5;
            }
        }

		/// <summary>
		/// Filled lazily by the LocationInfo property. CopyTransformationFiles reads it through
		/// that property, so the locations are loaded before any copy.
		/// </summary>
		private static LocationInfo[] locationInfo = null;

		private static StringCollection wmeFiles = null;
        /// <summary>
        /// Does its work only while wmeFiles is null. A setting of "A.wme;B.wme;" gives two names.
        /// Unless the command-line encoder is in use, each name is copied from the service
        /// directory into every location's Dir. The name list is still built when copying is
        /// skipped.
        /// </summary>
        internal static void CopyTransformationFiles()
        {
            if (wmeFiles == null)
            {
                string files = (string)GetValue("wmeFile", typeof(string), "WmvLow.wme");
                // A trailing or doubled ';' yields no empty name.
                string[] listOfFiles = files.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                StringCollection collection = new StringCollection();
                foreach (string file in listOfFiles)
                {
                    collection.Add(file);

					// Do not copy WME Files if commandline encoding is used.
					if (!EtiVoServiceSurrogate.CommandLineEncoder)
					{
						foreach (LocationInfo locInfo in LocationInfo)
						{
							// Make sure we have a copy.
							string fileDir = locInfo.Dir;
							string src = Path.Combine(EtiVoServerDirectory, file);
							string dest = Path.Combine(fileDir, file);

							try
							{
								// Passing true overwrites a file already at the destination.
								File.Copy(src, dest, true);
							}
							catch (Exception e)
							{
								// Any copy failure ends the method before wmeFiles is set, so the
								// next call reads the setting and copies again from the start.
								throw new LocationException("Could not copy file to " + dest + ". Please check your .config file, under the <location> element.", e);
							}
						}
					}
                }

                // Assigned only after every copy has succeeded.
                wmeFiles = collection;
            }
        }
        /// <summary>
        /// The first access triggers the copy, so reading this property can throw
        /// LocationException.
        /// </summary>
        internal static StringCollection TransformationFiles
        {
            get
            {
                // Make sure that the transformation files are at the storage locations.
                if (wmeFiles == null)
                {
                    CopyTransformationFiles();
                }

                return wmeFiles;
            }
        }

		private static object autoTivo = null;
        internal static bool AutoTivo
        {
            get
            {
                if (autoTivo == null)
                {
                    // Only the exact, case-sensitive text "true" turns this on; "True" or "1" give
                    // false. Every boolean setting in this class uses the same comparison.
                    autoTivo = ((string)GetValue("autoTivo", typeof(string), "false") == "true");
                }

                return (bool)autoTivo;
            }

            // A value set here replaces any cached config value and is returned by later reads.
            // The config file is not read again for this key.
            set
            {
                autoTivo = value;
            }
        }

		private static object logToFile = null;
        internal static bool LogToFile
        {
            get
            {
                if (logToFile == null)
                {
                    logToFile = ((string)GetValue("logToFile", typeof(string), "false") == "true");
                }

                return (bool)logToFile;
            }
        }

		private static object encoderBridgeMode = null;
        internal static bool EncoderBridgeMode
        {
            get
            {
                if (encoderBridgeMode == null)
                {
                    encoderBridgeMode = ((string)GetValue("encoderBridgeMode", typeof(string), "false") == "true");
                }

                return (bool)encoderBridgeMode;
            }
        }

		private static object simulate = null;
		internal static bool Simulate
		{
			get
			{
				if (simulate == null)
				{
					simulate = ((string)GetValue("simulate", typeof(string), "false") == "true");
				}

				return (bool)simulate;
			}
		}

		internal static TimeSpan SaveSpan
		{
			get
			{
				// 0.2 minutes is 12 seconds; the value is fixed and not configurable.
				return TimeSpan.FromMinutes(0.2);
			}
		}

		private static object checkVersion = null;
        internal static bool CheckVersion
        {
            get
            {
                if (checkVersion == null)
                {
                    // A missing key gives true. In the file, only the exact text "true" keeps it
                    // on, and any other text turns it off.
                    checkVersion = ((string)GetValue("checkVersion", typeof(string), "true") == "true");
                }

                return (bool)checkVersion;
            }
        }

		private static object waitTime = null;
        internal static int ThreadWaitTime
        {
            get
            {
                if (waitTime == null)
                {
					waitTime = GetValue("waitTime", typeof(int), 20000);
                }

				return (int)waitTime;
            }
        }

		private static object idleStartup = null;
        internal static bool IdleStartup
        {
            get
            {
                if (idleStartup == null)
                {
                    idleStartup = ((string)GetValue("idleStartup", typeof(string), "false") == "true");
                }

                return (bool)idleStartup;
            }
        }

		private static object idleEncoding = null;
        internal static bool IdleEncoding
        {
            get
            {
                if (idleEncoding == null)
                {
                    // Like CheckVersion, this defaults to on when the key is absent.
                    idleEncoding = ((string)GetValue("idleEncoding", typeof(string), "true") == "true");
                }

                return (bool)idleEncoding;
            }
        }

        internal static int MaxFilesFetched
        {
            get
            {
				// Fixed at 4 and not read from the config file.
				return 4;
            }
        }

		private static object secondsBetweenImages = null;
        internal static int SecondsBetweenImages
        {
            get
            {
                if (secondsBetweenImages == null)
                {
                    secondsBetweenImages = GetValue("secondsBetweenImages", typeof(int), 0);
                }

                return (int)secondsBetweenImages;
            }
        }

		private static object imagesPerFile = null;
        internal static int ImagesPerFile
        {
            get
            {
                if (imagesPerFile == null)
                {
                    imagesPerFile = GetValue("imagesPerFile", typeof(int), 0);
                }

                return (int)imagesPerFile;
            }
        }

        internal static int MinimumSourceFileSize
        {
            get
            {
                // 1048576 is 1024 × 1024, fixed here rather than read from the config file.
                return 1048576;
            }
        }

		private static string encoderClass = null;
        internal static string EncoderClass
        {
            get
            {
				// Simulate is checked before the cache, so the Null class name is returned
				// whenever simulation is on. In that case the configured name is never loaded.
				if (Simulate)
				{
					return "EtiVo.Service.NullEncoder";
				}

                if (encoderClass == null)
                {
                    encoderClass = (string)GetValue("encoderClass", typeof(string), "EtiVo.Service.WM9Encoder");
                }

                return encoderClass;
            }
        }

		private static string fetcherClass = null;
        internal static string FetcherClass
        {
            get
            {
				// Same simulation override as EncoderClass.
				if (Simulate)
				{
					return "EtiVo.Service.NullFetcher";
				}

                if (fetcherClass == null)
                {
                    fetcherClass = (string)GetValue("fetcherClass", typeof(string), "EtiVo.Service.MfsFtpFetcherFactory");
                }

                return fetcherClass;
            }
        }

		private static string listFetcherClass = null;
        internal static string ListFetcherClass
        {
            get
            {
				// Same simulation override as EncoderClass.
				if (Simulate)
				{
					return "EtiVo.Service.NullListFetcher";
				}

                if (listFetcherClass == null)
                {
                    listFetcherClass = (string)GetValue("listFetcherClass", typeof(string), "EtiVo.Service.MfsFtpListFetcherFactory");
                }

                return listFetcherClass;
            }
        }

        internal static string EtiVoServerDirectory
        {
            get
            {
                // Recomputed on every call from the location of the assembly running this code;
                // the result is not cached.
                Assembly ent = Assembly.GetExecutingAssembly();
                return Path.GetDirectoryName(ent.Location);
            }
        }

        internal static string EtiVoAddinDirectory
        {
            get
            {
                // The Addins subfolder of the service directory.
                string retVal = Path.Combine(EtiVoServerDirectory, "Addins");
                return retVal;
            }
        }

		private static string etiVoWebUrl = null;
        internal static string EtiVoWebUrl
        {
            get
            {
                if (etiVoWebUrl == null)
                {
                    etiVoWebUrl = (string)GetValue("etiVoWebUrl", typeof(string), "http://localhost/EtiVoWeb");
                }

                return etiVoWebUrl;
            }
        }

		private static string[] availableProtocols = new string[0];
        internal static string[] AvailableProtocols
        {
            get
            {
                // An empty array marks the list as not yet read. A split always yields at least
                // one entry, so the setting is read only once.
                if (availableProtocols.Length == 0)
                {
                    string items = (string)GetValue("availableProtocols", typeof(string), "http;file");
                    // Upper-cased before splitting, so the default "http;file" becomes {"HTTP",
                    // "FILE"}. Empty entries from ";;" are kept.
                    items = items.ToUpper();

                    availableProtocols = items.Split(';');
                }

                return availableProtocols;
            }
        }

        /// <summary>
        /// Returns the raw string, a boxed int or short parsed with the invariant culture, or
        /// defaultValue when the key is absent. Any other type throws ApplicationException. A
        /// malformed number such as "12a" raises FormatException to the caller. The default is
        /// returned as given, so its boxed type must match what the caller unboxes.
        /// </summary>
        internal static object GetValue(string id, Type type, object defaultValue)
        {
            try
            {
                string value = ConfigurationSettings.AppSettings.Get(id);

                if (value == null)
                {
                    return defaultValue;
                }

                if (type == typeof(int))
                {
                    return Int32.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (type == typeof(short))
                {
                    return Int16.Parse(value, CultureInfo.InvariantCulture);
                }
                else if (type == typeof(string))
                {
                    return value;
                }

                throw new ApplicationException("Unsupported type in Config!");
            }
            catch (InvalidOperationException)
            {
                // Only an InvalidOperationException from inside the try is turned into the
                // default. The ApplicationException thrown above still propagates.
                return defaultValue;
            }
        }

        private static StringCollection deleteShowsAfterEncode = null;
        internal static StringCollection DeleteShowsAfterEncode
        {
            get
            {
                if (deleteShowsAfterEncode == null)
                {
                    string items = (string)GetValue("deleteAfterEncode", typeof(string), "");
                    items = items.ToUpper();

                    // Unlike the wmeFile split, empty entries are kept here. The default empty
                    // setting gives a collection holding one empty string, and "A;;B" gives three
                    // entries.
                    string[] stringItems = items.Split(';');
                    StringCollection retVal = new StringCollection();
                    retVal.AddRange(stringItems);

                    deleteShowsAfterEncode = retVal;
                }

                return deleteShowsAfterEncode;
            }
        }

        private static string notificationFrom = null;
		

		internal static string NotificationFrom
		{
			get
			{
				if (notificationFrom == null)
				{
					notificationFrom = (string)GetValue("notificationFrom", typeof(string), "EtiVo@mailhost.example");
				}

				return notificationFrom;
			}
		}

		private static string excludeList = null;
        internal static string ExcludeList
        {
            get
            {
                if (excludeList == null)
                {
                    excludeList = (string)GetValue("excludeList", typeof(string), string.Empty);
					// Upper-cased once when read, so the cached text is already normalized.
					excludeList = excludeList.ToUpper();
                }

                return excludeList;
            }
        }

        private static string includeList = null;
        internal static string IncludeList
        {
            get
            {
                if (includeList == null)
                {
                    includeList = (string)GetValue("includeList", typeof(string), string.Empty);
					// Same one-time upper-casing as ExcludeList.
					includeList = includeList.ToUpper();
                }

                return includeList;
            }
        }

		private static string sendUsing = null;
		internal static string SendUsing
		{
			get
			{
				if (sendUsing == null)
				{
					sendUsing = (string)GetValue("sendUsing", typeof(string), string.Empty);
					// Same one-time upper-casing as ExcludeList.
					sendUsing = sendUsing.ToUpper();
				}

				return sendUsing;
			}
		}

		private static object keepTYFiles = null;
        internal static bool KeepTYFiles
        {
            get
            {
                if (keepTYFiles == null)
                {
                    keepTYFiles = ((string)GetValue("keepTYFiles", typeof(string), "false") == "true");
                }

                return (bool)keepTYFiles;
            }
        }

		private static string password = null;
        internal static string Password
        {
            get
            {
                if (password == null)
                {
                    password = (string)GetValue("password", typeof(string), string.Empty);
                }

                return password;
            }
        }

		private static string readyMailFile = null;
        internal static string ReadyMailFile
        {
            get
            {
                if (readyMailFile == null)
                {
                    readyMailFile = (string)GetValue("readyMailFile", typeof(string), string.Empty);
                }

                return readyMailFile;
            }
        }

		// Simulate Values
		
        internal static int SimulateSleep
        {
            get
            {
                return 500;
            }
        }

		// Remote TiVos
		private static RemoteEncoderInfo[] remoteEncoders = null;
        /// <summary>
        /// Built from the remoteEncoders section, with one entry per remoteEncoder child filled by
        /// ReadFromNode. If the section is missing or has no such children, a single localhost
        /// entry with this service's ListenPort and Password is used, so the array is never empty.
        /// </summary>
        internal static RemoteEncoderInfo[] RemoteEncodersInfo
        {
            get
            {
                if (remoteEncoders == null)
                {
					RemoteEncoderInfo[] retVal = null;
					
					#region COnfig reading
					// Whatever the section handler returns that is not an XmlNode becomes null
					// through the as cast and is treated as a missing section.
					XmlNode loadedConfig = ConfigurationSettings.GetConfig(RemoteEncodersElement) as XmlNode;
					if (loadedConfig != null)
					{
						XmlNodeList nodes = loadedConfig.SelectNodes(RemoteEncoderElement);
						// Zero matching children leave retVal null, so the default below applies.
						if (nodes.Count > 0)
						{
							retVal = new RemoteEncoderInfo[nodes.Count];
							int i = 0;
							// i tracks the array slot, because a foreach over an XmlNodeList has
							// no index.
							foreach (XmlElement element in nodes)
							{
								RemoteEncoderInfo entry = new RemoteEncoderInfo();
								entry.ReadFromNode(element);
								retVal[i] = entry;
								i += 1;
							}
						}
					}
					#endregion
							
				

                    if (retVal == null)
                    {
                        RemoteEncoderInfo localEncoder = new RemoteEncoderInfo();
                        localEncoder.HostName = "localhost";
                        localEncoder.Port = ListenPort;
                        localEncoder.Password = Password;

                        retVal = new RemoteEncoderInfo[1]
                            {
                                localEncoder
                            };
                    }

                    // Cached for the life of the process; later changes to the config file are not
                    // seen.
                    remoteEncoders = retVal;
                }

                return remoteEncoders;
            }
        }

		private static VideoFormat[] videoFormats = null;
		/// <summary>
		/// Same pattern as RemoteEncodersInfo, over the formats section and its format elements.
		/// The fallback is three built-in formats: wmv, avi and ty.
		/// </summary>
		internal static VideoFormat[] VideoFormats
		{
			get
			{
				if (videoFormats == null)
				{
					VideoFormat[] retVal = null;
					
					#region COnfig reading
					XmlNode loadedConfig = ConfigurationSettings.GetConfig(VideoFormatsElement) as XmlNode;
					if (loadedConfig != null)
					{
						XmlNodeList nodes = loadedConfig.SelectNodes(VideoFormatElement);
						if (nodes.Count > 0)
						{
							retVal = new VideoFormat[nodes.Count];
							int i = 0;
							foreach (XmlElement element in nodes)
							{
								VideoFormat entry = new VideoFormat();
								entry.ReadFromNode(element);
								retVal[i] = entry;
								i += 1;
							}
						}
					}
					#endregion
							
				

					if (retVal == null)
					{
						VideoFormat wmv = new VideoFormat("wmv", "Windows Media");
						VideoFormat avi = new VideoFormat("avi", "DivX/XviD");
						VideoFormat ty = new VideoFormat("ty", "TiVo TY File");

						retVal = new VideoFormat[]
						{
							wmv, 
							avi, 
							ty
						};
					}

					videoFormats = retVal;
				}

				return videoFormats;
			}
		}

		/// <summary>
		/// Same pattern, over the locations section and its location elements. The fallback is one
		/// location whose Dir comes from the OutputDir appSetting, or from a fixed default
		/// directory when that key is unset.
		/// </summary>
		internal static LocationInfo[] LocationInfo
		{
			get
			{
				if (locationInfo == null)
				{
					LocationInfo[] retVal = null;
	
					#region Config reading
					XmlNode loadedConfig = ConfigurationSettings.GetConfig(LocationsElement) as XmlNode;
					if (loadedConfig != null)
					{
						XmlNodeList nodes = loadedConfig.SelectNodes(LocationElement);
						if (nodes.Count > 0)
						{
							retVal = new LocationInfo[nodes.Count];
							int i = 0;
							foreach (XmlElement element in nodes)
							{
								LocationInfo entry = new LocationInfo();
								entry.ReadFromNode(element);
								retVal[i] = entry;
								i += 1;
							}
						}
					}
					#endregion
					
					#region Default config fix
					if (retVal == null)
					{
						LocationInfo defaultLocation = new LocationInfo();
						defaultLocation.Dir = (string)GetValue("OutputDir", typeof(string), @"d:\data");
						defaultLocation.Http = "http://localhost/data";

						retVal = new LocationInfo[1]
						{
							defaultLocation
						};
					}
					#endregion

					locationInfo = retVal;
				}

				return locationInfo;
			}
		}

		private static ShowSignature[] showSignatures = null;
		/// <summary>
		/// Falls back to an empty array rather than null, so callers can iterate without a null
		/// check. The empty array is cached like any other result.
		/// </summary>
		internal static ShowSignature[] ShowSignatures
		{
			get
			{
				if (showSignatures == null)
				{
					ShowSignature[] retVal = null;
					#region Config reading
					XmlNode loadedConfig = ConfigurationSettings.GetConfig(ShowSignaturesElement) as XmlNode;
					if (loadedConfig != null)
					{
						XmlNodeList nodes = loadedConfig.SelectNodes(ShowSignatureElement);
						if (nodes.Count > 0)
						{
							retVal = new ShowSignature[nodes.Count];
							int i = 0;
							foreach (XmlElement element in nodes)
							{
								ShowSignature entry = new ShowSignature();
								entry.ReadFromNode(element);
								retVal[i] = entry;
								i += 1;
							}
						}
					}
					#endregion
					
					#region Default config fix
					if (retVal == null)
					{
						retVal = new ShowSignature[0];
					}
					#endregion

					showSignatures = retVal;
				}

				return showSignatures;
			}
		}
		
		/// <summary>
		/// The plural names are section names passed to GetConfig; the singular ones are child
		/// element names selected with SelectNodes inside those sections.
		/// </summary>
		private const string RemoteEncodersElement = "remoteEncoders";
		private const string RemoteEncoderElement = "remoteEncoder";
		private const string LocationsElement = "locations";
		private const string ShowSignaturesElement = "showSignatures";
		private const string LocationElement = "location";
		private const string ShowSignatureElement = "showSignature";
		private const string VideoFormatElement = "format";
		private const string VideoFormatsElement = "formats";

		internal static int Timeout
		{
			get
			{
				// Fixed at 10000 and not read from the config file.
				return 10000;
			}
		}
	}
}
