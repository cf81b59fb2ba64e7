using System;

namespace DravoVanSoftware.Common.Visuals.Fitness
{
	/// <summary>
	/// Marks a plug-in assembly as privileged: the key is the encrypted "name\version\vendor" text
	/// that the host decrypts and compares with the assembly before lifting the trial's plug-in limit.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = false)]
	public sealed class AssemblyPriviledgedPluginKey : Attribute
	{
		/// <summary>The host reads the key from the attribute's data, not from an instance.</summary>
		public AssemblyPriviledgedPluginKey(string key)
		{
		}
	}
}
