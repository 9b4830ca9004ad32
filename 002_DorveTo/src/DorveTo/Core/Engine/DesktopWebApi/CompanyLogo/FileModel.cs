/*
 * Pairs an in-memory stream with a file name; the constructor stores both as given, with no copy
 * or null check.
 */
using System;
using System.IO;

namespace DorveTo.Core.Engine.DesktopWebApi.CompanyLogo
{
	[Serializable]
	internal class FileModel
	{
		public FileModel(MemoryStream stream, string FileName)
		{
			Stream = stream;
			this.FileName = FileName;
		}

		public MemoryStream Stream { get; set; }

		public string FileName { get; set; }
	}
}
