// Stand-in for the console SDK's Sce.PlayStation.Core.Graphics, which no registry serves.
// Nothing is drawn: a texture only knows its file and the pixel size read from the PNG header.
using System;
using System.IO;
using System.Threading;

namespace Sce.PlayStation.Core.Graphics
{
	public class GraphicsContext
	{
		internal Vector4 ClearColor;

		public void SetClearColor(Vector4 color)
		{
			ClearColor = color;
		}

		/// <summary>
		/// Nothing is presented, but like a display's refresh a swap waits: for a millisecond, so
		/// that the game's own real-time waits (its loading thread, BGM fades) take a bounded
		/// number of frames while its frames of 1/60 s still run many times faster than real time.
		/// </summary>
		public void SwapBuffers()
		{
			Thread.Sleep(1);
		}
	}

	public class Texture2D : IDisposable
	{
		internal string FileName;
		internal int Width;
		internal int Height;

		public Texture2D(string fileName, bool mipmap)
		{
			FileName = fileName;
			int[] size = PngFile.ReadSize(fileName);
			Width = size[0];
			Height = size[1];
		}

		public void Dispose()
		{
		}
	}

	/// <summary>Reads the width and height from a PNG file's header.</summary>
	internal static class PngFile
	{
		static readonly byte[] Signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

		public static int[] ReadSize(string path)
		{
			if (!File.Exists(path)) {
				throw new FileNotFoundException("image file not found: " + path, path);
			}
			byte[] head = new byte[24];
			using (var stream = File.OpenRead(path)) {
				if (stream.Read(head, 0, head.Length) < head.Length) {
					throw new InvalidDataException("not a PNG file: " + path);
				}
			}
			for (int i = 0; i < Signature.Length; i++) {
				if (head[i] != Signature[i]) {
					throw new InvalidDataException("not a PNG file: " + path);
				}
			}
			return new int[] { BigEndian(head, 16), BigEndian(head, 20) };
		}

		static int BigEndian(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}
	}
}
