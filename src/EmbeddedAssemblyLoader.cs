/*
 * Lets the executing assembly satisfy failed assembly loads from its own manifest resources. The
 * static constructor hooks the resolve event, and domain unload removes both handlers again. A
 * resource is looked up by the requested full assembly name, gzip-decompressed and loaded from
 * memory.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Text;

internal class EmbeddedAssemblyLoader
{
	static EmbeddedAssemblyLoader()
	{
		AppDomain appDomain = AppDomain.CurrentDomain;
		appDomain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
		appDomain.DomainUnload += new EventHandler(OnDomainUnload);
	}

	private static void OnDomainUnload(object sender, EventArgs args)
	{
		AppDomain appDomain = AppDomain.CurrentDomain;
		appDomain.DomainUnload -= new EventHandler(OnDomainUnload);
		appDomain.AssemblyResolve -= new ResolveEventHandler(OnAssemblyResolve);
	}

	private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
	{
		AssemblyName assemblyName = new AssemblyName(args.Name);
		byte[] array = null;
		Stream stream = null;
		try
		{
			try
			{
				// The resource name is the Base64 of the UTF-8 bytes of the requested full
				// assembly name.
				string resourceName = Convert.ToBase64String(Encoding.UTF8.GetBytes(assemblyName.FullName));
				stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
				array = new byte[stream.Length];
				stream.Read(array, 0, array.Length);
				using (MemoryStream memoryStream = new MemoryStream(array))
				using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress, false))
				using (BinaryReader binaryReader = new BinaryReader(gZipStream))
				{
					// The decompressed data starts with a 32-bit byte count, followed by that many
					// assembly bytes.
					int count = binaryReader.ReadInt32();
					array = binaryReader.ReadBytes(count);
				}
			}
			catch
			{
				// Any failure, including a missing resource whose null stream throws on Length,
				// ends as null.
				array = null;
			}
		}
		finally
		{
			if (stream != null)
			{
				stream.Dispose();
			}
		}
		Assembly result;
		// Returning null lets the runtime go on with its normal failure for that name.
		if (array != null)
		{
			result = Assembly.Load(array);
		}
		else
		{
			result = null;
		}
		return result;
	}
}
