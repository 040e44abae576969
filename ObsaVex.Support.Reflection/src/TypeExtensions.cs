/*
 * Returns the directory of the file of the assembly that defines the given type.
 */
using System;
using System.IO;
using System.Reflection;

namespace ObsaVex.Support.Reflection
{
	public static class TypeExtensions
	{
		public static string GetAssemblyDirectoryPath(this Type type)
		{
			return Path.GetDirectoryName(Assembly.GetAssembly(type).Location);
		}
	}
}
