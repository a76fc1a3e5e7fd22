/*
 * Loads a second assembly that this one carries as a manifest resource, and answers the runtime's
 * requests for that assembly and for the resources inside it. The static constructor hooks both
 * AppDomain resolve events before it calls Assembly.Load. That order lets the load be answered by
 * OnAssemblyResolve from the embedded bytes. OnResourceResolve then sends resource lookups to the
 * assembly that was loaded.
 */
using System;
using System.IO;
using System.Reflection;

namespace EmbeddedResources
{
    internal class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(String str)
        {

        }
    }

	internal class EmbeddedAssemblyLoader
	{
		private static readonly Assembly resourceAssembly;

		static EmbeddedAssemblyLoader()
		{
			AppDomain.CurrentDomain.ResourceResolve += new ResolveEventHandler(OnResourceResolve);
			AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
			var executingAssembly = Assembly.GetExecutingAssembly();
			var resourceName = GetResourceName(executingAssembly);
			resourceAssembly = Assembly.Load(resourceName);
		}

		/// <summary>
		/// This method has no body. Calling it makes the runtime run the static constructor first,
		/// and that constructor hooks the events.
		/// </summary>
		internal static void Initialize()
		{
		}

		private static Assembly OnAssemblyResolve(Object sender,
		            ResolveEventArgs args)
		{
			var executingAssembly = Assembly.GetExecutingAssembly();
			var resourceName = GetResourceName(executingAssembly);
			if (args.Name.StartsWith(resourceName))
			{
				Stream resourceStream;
				resourceStream = executingAssembly.GetManifestResourceStream(resourceName);
				Byte[] assemblyBytes;
				// The manifest resource with the same name is turned into assembly bytes through
				// StreamByteReader and loaded from memory. A request for any other name gets null,
				// so the runtime goes on with its normal lookup.
				assemblyBytes = StreamByteReader.ReadBytes(97L, resourceStream);
				return Assembly.Load(assemblyBytes);
			}

			return null;
		}

		private static String GetResourceName(Assembly assembly)
		{
			String assemblyName;
			assemblyName = assembly.FullName;
			Int32 commaIndex;
			commaIndex = assemblyName.IndexOf(',');
			if (commaIndex >= 0)
			{
				assemblyName = assemblyName.Substring(0, commaIndex);
			}

			return String.Concat(assemblyName, '&');
		}

		private static Assembly OnResourceResolve(Object sender,
		            ResolveEventArgs args)
		{
			if (resourceAssembly != null)
			{
				// The lookup is answered only when the loaded assembly lists a resource of exactly
				// that name; otherwise it gets null.
				foreach (String name in resourceAssembly.GetManifestResourceNames())
				{
					if (name == args.Name)
					{
						return resourceAssembly;
					}
				}

				return null;
			}

			return resourceAssembly;
		}
	}

}
