using System;
using System.Reflection;

namespace EtiVo.Service
{
	#region Exceptions
	/// <summary>
	/// Base type for failures the add-in code raises itself. CreateAddins logs only the message for
	/// these, and the full text only in verbose logging.
	/// </summary>
	public class AddinException: System.Exception
	{
		internal AddinException(string msg, Exception inner) : base(msg, inner)
		{
		}


		internal AddinException(string msg) : base(msg)
		{
		}

        internal AddinException()
        {
        }
	}

	/// <summary>
	/// Raised when an add-in type cannot be created, does not implement IEtiVoAddin, or throws from
	/// Initialize.
	/// </summary>
	public class AddinInitializationException: AddinException
	{
		internal AddinInitializationException(string msg, Exception inner) : base(msg, inner)
		{
		}


		internal AddinInitializationException(string msg) : base(msg)
		{
		}
	}


	class AddinCompileException : AddinException
	{
		internal AddinCompileException():base()
		{
		}

	}
	#endregion

	/// <summary>
	/// Manages creation of "Addins" - classes that the user can write to customize
	/// the behavior of the Video Service. It uses the services of 
	/// AssemblyManager
	/// </summary>
	class AddinManager
	{
		Logger Logger = new Logger(LogMod.AddinManager);


		EtiVoServiceSurrogate m_service = null;
		#region Public Members

		AddinWrapperCollection m_addinCollection = new AddinWrapperCollection();


		internal AddinManager(EtiVoServiceSurrogate service)
		{
			m_service = service;
		}


		internal AddinWrapperCollection AddinWrapperCollection
		{	
			get
			{
				return m_addinCollection;
			}
		}
		#endregion

		internal EtiVoServiceSurrogate Service
		{
			get { return m_service;}
		}

		/// <summary>
		/// Only sees assemblies already in the AssemblyManager collection, so it finds nothing if
		/// those assemblies have not been loaded yet.
		/// </summary>
		internal void CreateAddins()
		{
			this.Logger.Log("Searching for Addins to create...");

			foreach(AssemblyWrapper wrapper in this.Service.AssemblyManager.AssemblyWrapperCollection)
			{
				this.Logger.Log("Searching {0} for addins...", wrapper.Assembly.GetName().Name);

				// Create all classes marked as EtiVoAddins
				System.Type[] types = wrapper.GetTypesByAttribute(typeof(EtiVo.Service.Addin.EtiVoAddinAttribute));

				foreach(System.Type type in types)
				{
					this.Logger.Log("Found {0}. Trying to create.", type.FullName);

					// Each type is tried on its own. Any failure is logged and that type skipped,
					// so one broken add-in does not stop the rest.
					try
					{
						// If we succeeded, a new instance has been
						// created of this type.

						object obj = wrapper.CreateInstance(type);

						// A null from CreateInstance also ends up here and is reported as missing
						// IEtiVoAddin.
						EtiVo.Service.Addin.IEtiVoAddin addinInstance = obj as EtiVo.Service.Addin.IEtiVoAddin;

						// Make sure the object supports IEtiVoAddin
						if (addinInstance == null)
							throw new AddinInitializationException("Addin marked as an EtiVoAddin but does not support IEtiVoAddin.");

						// Initialize it.
						try
						{
							// Initialization happens before the add, so the collection only ever
							// holds add-ins whose Initialize returned.
							addinInstance.Initialize(this.Service.Application);
						}
						catch(Exception x)
						{
							throw new AddinInitializationException(string.Format("Initializing the Addin caused an exception: {0}", x.Message), x);
						}

						// Successfuly created.
						this.Logger.Log("Successfuly created and initialized addin. Adding it.");

						// Add it to our collection
						AddinWrapper w = new AddinWrapper(wrapper, obj);
						this.AddinWrapperCollection.Add(w);

					}
					catch(Exception x)
					{
						// An AddinException message already names the cause. Other exceptions are
						// logged in full.
						if (x is AddinException)
						{
							// Addin Exception means we were the cause of the
							// exception, and therefore we know what
							// happened.
							this.Logger.Log(LogType.Error, x.Message);
							this.Logger.VLog("Detailed error: {0}", x.ToString());
							
						}
						else
						{
							this.Logger.Log(LogType.Error, "Failed to create addin. Error was: {0}", x.ToString());

						}

						this.Logger.Log("Skipping this addin.");
					}

				}
			}

			this.Logger.Log("Finished searching for Addins.");
		}
	}
}
