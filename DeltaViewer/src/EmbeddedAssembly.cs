using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace DeltaViewer
{
	/// <summary>
	/// Assemblies shipped as resources of the exe: Load reads one and loads it, and the
	/// AssemblyResolve handler hands it out through Get when the runtime asks for it.
	/// </summary>
	static class EmbeddedAssembly
	{
		static readonly Dictionary<string, Assembly> assemblies = new Dictionary<string, Assembly>();

		/// <summary>
		/// Loads the assembly stored under resourceName. fileName is its file's name; the bytes
		/// are loaded from memory, so no file is written.
		/// </summary>
		public static void Load(string resourceName, string fileName)
		{
			using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
			using (var bytes = new MemoryStream())
			{
				stream.CopyTo(bytes);
				var assembly = Assembly.Load(bytes.ToArray());
				assemblies[assembly.FullName] = assembly;
			}
		}

		/// <summary>
		/// The loaded assembly of that full name, or null for any other name.
		/// </summary>
		public static Assembly Get(string fullName)
		{
			Assembly assembly;
			return assemblies.TryGetValue(fullName, out assembly) ? assembly : null;
		}
	}
}
