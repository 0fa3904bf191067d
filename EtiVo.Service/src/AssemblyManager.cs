/*
 * Finds addin scripts in the configured addin folder, turns each marked one into a loaded assembly
 * through a factory, and collects those assemblies with this service's own assembly in one
 * AssemblyWrapperCollection. LoadAssemblies has to run first; AddinManager then walks the
 * collection, asks each wrapper for the types that carry an attribute, and creates instances of
 * them. AssemblyWrapper holds the shared lookup and creation logic, while subclasses decide how
 * Load works and which Assembly they expose.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;

namespace EtiVo.Service
{
	/// <summary>
	/// AssemblyManager manages the loading of assemblies. 
	/// C# addin scripts in the EtiVo Addins folder are
	/// compiled and loaded, and this assembly itself is
	/// added as well.
	/// </summary>
	class AssemblyManager
	{
		Logger Logger = new Logger(LogMod.AssemblyManager);
		AssemblyWrapperCollection m_assemblyCollection = new AssemblyWrapperCollection();

		internal const string GeneratedAssemblyExtension = ".Generated.Dll";

		internal AssemblyManager()
		{
		}

		internal void LoadAssemblies()
		{
			this.Logger.Log("Assembly Manager starting up...");

			try
			{
				// Only files with the cs extension whose first line begins with the marker text
				// are compiled, and CSharpAssemblyWrapper.Factory builds the wrapper for each one.
				LoadUncompiledFiles("cs", "// Addin", new CompiledAssemblyWrapperFactory(CSharpAssemblyWrapper.Factory));
			}
			finally
			{
				this.Logger.Log("Assembly Manager finished loading.");
			}
					
			// This assembly is added last, after any scripts. If LoadUncompiledFiles throws, for
			// instance because listing the folder fails, the finally block still logs but this
			// line is skipped.
			this.AssemblyWrapperCollection.Add(new ThisAssemblyWrapper());
		}

		internal AssemblyWrapperCollection AssemblyWrapperCollection
		{
			get
			{
				return m_assemblyCollection;
			}
		}

		internal Type[] GetTypesByAttribute(Type attribute)
		{
			// Get the assemblies using this attribute

			int total = 0;
			// Works in two passes: first it collects each assembly's matches and totals their
			// count, then it allocates one array and copies them in collection order. With 3
			// matches in the first assembly and 2 in the second, the total is 5 and the second
			// array lands at offset 3.
			Type[][] arrayofarray = new Type[this.AssemblyWrapperCollection.Count][];
			for(int i=0; i< this.AssemblyWrapperCollection.Count; i++)
			{
				AssemblyWrapper wrapper = this.AssemblyWrapperCollection[i];
				arrayofarray[i] = wrapper.GetTypesByAttribute(attribute);

				total += arrayofarray[i].Length;
			}

			// Now collect all the types
			int itCount = 0;
			Type[] types = new Type[total];

			foreach(Type[] array in arrayofarray)
			{
				if (array.Length > 0)
				{
					array.CopyTo(types, itCount);
					itCount += array.Length;
				}
			}

			return types;
		}

		private void LoadUncompiledFiles(string extension, string marker, CompiledAssemblyWrapperFactory factory)
		{
			this.Logger.Log("Starting to load *.{0} scripts...", extension);

			// Gets the addin scripts
			string[] files = Directory.GetFiles(Config.EtiVoAddinDirectory, "*." + extension);

			// Load any file marked as an addin
			foreach (string filename in files)
			{
				this.Logger.Log("Checking file {0}...", filename);

				// A failure on one file, whether opening, reading or compiling it, goes to the
				// catch below, and the loop moves on to the next file.
				try
				{

					bool isAddin = false;
				
					StreamReader reader = File.OpenText(filename);

					try
					{
						// Read the first line
						string firstLine = reader.ReadLine();
				
						
						if (!Utils.IsNullOrEmpty(firstLine) && firstLine.StartsWith(marker))
						{
							isAddin  = true;
						}


						// Files that pass the marker check are built by the factory; a wrapper
						// whose Load returns false is dropped and not added to the collection.
						if (isAddin)
						{
							this.Logger.Log("File is an addin script. ");

							// Create it
							CompiledAssemblyWrapper wrapper = factory(filename);

							// Load it
							if (wrapper.Load())
							{
								// Add this to the collection
								m_assemblyCollection.Add(wrapper);
							}
						}
						else
						{
							this.Logger.Log("File does not have \"{0}\" as the first line - " +
								"skipping.", 
								marker
								);
						}
					}
					finally
					{
						if (reader != null)
							reader.Dispose();
					}
				}
				catch(Exception x)
				{
					this.Logger.Log(LogType.Error, "Failed in creating addin DLL. Error was: {0}", x.ToString());
				}
			}

			this.Logger.Log("Finished loading scripts...");

		}
	}

	#region AssemblyWrapper
	abstract class AssemblyWrapper
	{
		internal AssemblyWrapper()
		{
		}

		internal object CreateInstance(Type type)
		{
			try
			{
				// Looks the type up by full name. Assembly.CreateInstance returns null, not an
				// exception, when the name is not found, and AddinManager then reports that the
				// object does not support the addin interface. Any thrown exception is wrapped so
				// that AddinManager logs it as a known addin failure.
				object obj = this.Assembly.CreateInstance(type.FullName);
				return obj;
			}
			catch (Exception x)
			{
				throw new AddinInitializationException(
					string.Format("Could not create \"{0}\" from assembly \"{1}\".", type, this.Assembly), 
					x
					);
			}
		}

		internal Type[] GetTypesByAttribute(Type attributeType)
		{
			Type[] types = this.Assembly.GetTypes();

			ArrayList retVal = new ArrayList();
			foreach(Type type in types)
			{
				// Passing true means an attribute placed on a base class also counts for the types
				// derived from it.
				object[] attr = type.GetCustomAttributes(
					attributeType, true);

				if (attr.Length > 0)
				{
					retVal.Add(type);
				}
			}

			Type[] typeArray = new Type[retVal.Count];

			retVal.CopyTo(typeArray);

			return typeArray;
		}

		internal abstract bool Load();

		internal abstract Assembly Assembly
		{
			get;
		}
	}
	#endregion

	#region AssemblyWrapperCollection
	class AssemblyWrapperCollection : System.Collections.IEnumerable
	{
		ArrayList m_list = new ArrayList();

		internal AssemblyWrapperCollection()
		{
		}

		internal void Add(AssemblyWrapper wrapper)
		{
			m_list.Add(wrapper);
		}

		internal AssemblyWrapper this [int index]
		{
			get
			{
				return (AssemblyWrapper)m_list[index];
			}
		}

		internal int Count
		{
			get
			{
				return m_list.Count;
			}
		}
		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return m_list.GetEnumerator();
		}

		#endregion
	}
	#endregion


}
