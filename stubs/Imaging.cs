// Stand-in for the console SDK's Sce.PlayStation.Core.Imaging, which no registry serves.
// A font is only its file, size and style; nothing is rasterised.
using System.IO;

namespace Sce.PlayStation.Core.Imaging
{
	public enum FontAlias
	{
		System
	}

	public enum FontStyle
	{
		Regular,
		Bold
	}

	public class Font
	{
		internal string FileName;
		internal int Size;
		internal FontStyle Style;

		public Font(string filename, int size, FontStyle style)
		{
			if (!File.Exists(filename)) {
				throw new FileNotFoundException("font file not found: " + filename, filename);
			}
			FileName = filename;
			Size = size;
			Style = style;
		}

		public Font(FontAlias alias, int size, FontStyle style)
		{
			Size = size;
			Style = style;
		}
	}
}
