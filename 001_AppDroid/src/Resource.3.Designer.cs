#pragma warning disable 1591

namespace App.Droid
{
	/// <summary>
	/// Helper class to access of entries of the *.Designer.cs files.
	/// <para>Usage:</para>
	/// <code>Resource.&lt;EntryType&gt;.&lt;EntryName&gt;</code>
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource
	{
		public partial class Color
		{
			static Color () {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			private Color () {}
		}
	}
}
