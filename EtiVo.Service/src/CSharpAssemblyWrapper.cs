/*
 * Compiles a C# source file into a library DLL in the same directory and returns the DLL's path.
 * GenerateAssembly reuses an existing output when its last-write time matches the source's.
 * Otherwise it reads the file and collects reference assemblies from the leading comment header,
 * adding the two server DLLs. It then compiles the whole text with the library target. Compiler
 * diagnostics are logged, and any error ends in an AddinCompileException instead of a returned
 * path.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Microsoft.CSharp;
using System.Collections.Specialized;

namespace EtiVo.Service {
  internal class CSharpAssemblyWrapper : CompiledAssemblyWrapper {
    internal CSharpAssemblyWrapper(string filename) {
      m_fileName = filename;
    }

    /// <summary>
    /// Hides the base class's static Factory with new, so a call through this type yields a C#
    /// wrapper for the given path.
    /// </summary>
    internal static new CompiledAssemblyWrapper Factory(string filename) {
      return new CSharpAssemblyWrapper(filename);
    }

    #region properties

    internal override string FileName {
      get {
        return m_fileName;
      }
    }

    #endregion

    #region protected methods

    protected override string GenerateAssembly() {
      Logger.Log("Preparing to compile {0}.", FileName);
      // For dir\Show.cs the output is dir\Show.Generated.Dll, placed beside the source.
      string outputAssembly = Path.GetFileNameWithoutExtension(FileName) +".Generated.Dll";
      outputAssembly = Path.Combine(Path.GetDirectoryName(FileName), outputAssembly);

      if(File.Exists(outputAssembly)) {
        // Reuse needs exactly equal last-write times. An output that is older or newer leads to a
        // fresh compile to the same path.
        if(File.GetLastWriteTime(FileName) == File.GetLastWriteTime(outputAssembly)) {
          Logger.Log("{0} is already compiled. Using existing assembly.", FileName);
          return outputAssembly;
        }
      }
      StringCollection source = new StringCollection();
      StringCollection imports = new StringCollection();
      string line = String.Empty;
      Logger.Log("----------------- Processing file...");
      using (StreamReader reader = File.OpenText(FileName)) {
        while ((line = reader.ReadLine()) != null) {
          source.Add(line);
        }
      }
      Logger.Log("Finished reading the file.");

      // Only the leading block of lines that start with // is scanned. The first other line, a
      // blank one included, ends the header.
      foreach(string l in source) {
        if(l.StartsWith("//")) {
          if(l.StartsWith("// Import:")) {
            // The text after the prefix is kept as is, so "// Import: System.Xml.dll" adds "
            // System.Xml.dll" with its leading space.
            string import = l.Substring("// Import:".Length);
            imports.Add(import);
            Logger.Log("Found import: {0}", import);
          }
        }
        else {
          break;
        }
      }
      // The two server DLLs are referenced on every compile, after any header imports.
      imports.Add(Path.Combine(Config.EtiVoServerDirectory, "EtiVoSrvDll.dll"));
      imports.Add(Path.Combine(Config.EtiVoServerDirectory, "EtiVoLib.dll"));

      Logger.Log("Target file will be: {0}", outputAssembly);
      StringBuilder combinedSources = new StringBuilder();
      string[] importsArray = new string[imports.Count];
      imports.CopyTo(importsArray, 0);
      foreach(string sourceLine in source) {
        combinedSources.Append(sourceLine);
        combinedSources.Append(Environment.NewLine);
      }

      Logger.Log("Compiling {0}:", FileName);
      Hashtable providerOptions = new Hashtable();
      providerOptions.Add("target", "library");
      CompilerError[] compileErrors = Microsoft.CSharp.Compiler.Compile(new string[] {combinedSources.ToString()}, new string[] {FileName}, outputAssembly,
        importsArray, providerOptions);
      int errors = 0;
      int warnings = 0;
      string type = String.Empty;
      // Warnings are counted and the loop goes on. Any other level, fatal or not, is counted as an
      // error and ends the loop once it is logged, so errors never exceeds 1.
      foreach(CompilerError e in compileErrors) {
        bool breakNow = (e.ErrorLevel == ErrorLevel.FatalError);

        if(e.ErrorLevel == ErrorLevel.Warning) {
          type = "warning";
          warnings++;
        }
        else {
          type = "error";
          errors++;
          breakNow = true;
        }

        Logger.Log("Line:{0} Char:{1} - {2} CS{3}: {4}", e.SourceLine, e.SourceColumn,type, e.ErrorNumber, e.ErrorMessage);
        if(breakNow) {
          break;
        }
      }
      // Severity is Error when an error was seen and Warning otherwise, even when no warnings were
      // reported.
      LogType severity = (errors > 0) ? LogType.Error : LogType.Warning;
      Logger.Log(severity, "Build complete -- {0} errors, {1} warnings", errors, warnings);

      if(errors > 0) {
        Logger.Log("Failed to compile {0}", FileName);
        throw new AddinCompileException();
      }

      Logger.Log("----------------- Finished processing file...");
      return outputAssembly;
    }

    #endregion

    #region private fields

    private Logger Logger = new Logger(LogMod.AssemblyManager);
    string m_fileName = String.Empty;

    #endregion
  }
}
