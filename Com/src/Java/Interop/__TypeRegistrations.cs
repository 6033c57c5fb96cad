/*
 * Registers Java-package-to-managed-type mappings with the Android runtime's TypeManager; both
 * arrays passed here are empty. Lookup turns a mapped name into a Type, or returns null when there
 * is no mapping.
 */
using System;
using System.Runtime.Versioning;
using Android.Runtime;

namespace Java.Interop {
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			TypeManager.RegisterPackages (
				new string[]{
				},
				new Converter<string, Type>[]{
				}
			);
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			string destType = TypeManager.LookupTypeMapping (mappings, javaType);
			if (destType == null) {
				return null;
			}
			return Type.GetType (destType);
		}
	}
}
