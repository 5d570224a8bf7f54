using System;
using System.IO;

namespace QualiPmsiSSR.Tests
{
	static class TestBase
	{
		/// <summary>
		/// A path in a folder of its own under the system's temporary folder.
		/// </summary>
		public static string TempPath(string name)
		{
			var folder = Path.Combine(Path.GetTempPath(), "qssr-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, name);
		}
	}
}
