// Stand-in for cscompmgd.dll (Microsoft.CSharp.Compiler), the framework's old wrapper of the C#
// compiler that the add-in loader (CSharpAssemblyWrapper) compiles scripts with. Mono's copy reads
// the compiler's messages from the wrong stream and so reports no error. This one hands on to the
// framework's CodeDom compiler and returns its errors and warnings.
using System.CodeDom.Compiler;
using System.Collections;

namespace Microsoft.CSharp
{
	public enum ErrorLevel
	{
		None,
		Warning,
		Error,
		FatalError
	}

	public class CompilerError
	{
		public ErrorLevel ErrorLevel;
		public string ErrorMessage;
		public int ErrorNumber;
		public int SourceColumn;
		public string SourceFile;
		public int SourceLine;
	}

	public class Compiler
	{
		private Compiler()
		{
		}

		/// <summary>
		/// Compiles the sources into target, referencing imports. Of the options, "target" (library,
		/// exe, winexe) is honoured.
		/// </summary>
		public static CompilerError[] Compile(string[] sourceTexts, string[] sourceTextNames, string target, string[] imports, IDictionary options)
		{
			CompilerParameters parameters = new CompilerParameters(imports, target);
			string kind = options == null ? null : options["target"] as string;
			parameters.GenerateExecutable = kind == "exe" || kind == "winexe";
			CompilerResults results;
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				results = provider.CompileAssemblyFromSource(parameters, sourceTexts);
			}
			ArrayList errors = new ArrayList();
			foreach (System.CodeDom.Compiler.CompilerError found in results.Errors)
			{
				CompilerError error = new CompilerError();
				error.ErrorLevel = found.IsWarning ? ErrorLevel.Warning : ErrorLevel.Error;
				error.ErrorMessage = found.ErrorText;
				int number;
				int.TryParse(found.ErrorNumber.Replace("CS", ""), out number);
				error.ErrorNumber = number;
				error.SourceColumn = found.Column;
				error.SourceFile = found.FileName;
				error.SourceLine = found.Line;
				errors.Add(error);
			}
			return (CompilerError[])errors.ToArray(typeof(CompilerError));
		}
	}
}
