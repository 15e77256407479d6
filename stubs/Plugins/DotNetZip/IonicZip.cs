// Stand-in for the DotNetZip copy bundled in A* Pathfinding (Pathfinding.Ionic.Zip, Pathfinding.Ionic.Zlib):
// its types are those of the DotNetZip package, under the names the game imports.
global using ZipEntry = global::Ionic.Zip.ZipEntry;
global using ZipInputStream = global::Ionic.Zip.ZipInputStream;
global using ZipOutputStream = global::Ionic.Zip.ZipOutputStream;
global using Zip64Option = global::Ionic.Zip.Zip64Option;
global using CompressionLevel = global::Ionic.Zlib.CompressionLevel;

namespace Pathfinding.Ionic.Zip
{
	// DotNetZip names entries in the IBM437 code page, which .NET only has once the code pages are registered.
	internal static class CodePages
	{
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void Register() => System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
	}
}

namespace Pathfinding.Ionic.Zlib
{
}
