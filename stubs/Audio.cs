// Stand-in for the console SDK's Sce.PlayStation.Core.Audio, which no registry serves.
// Nothing is heard: playing prints "bgm <file>" or "sound <file>", and a sound counts as
// finished as soon as it starts.
using System;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
	public enum BgmStatus
	{
		Stopped,
		Playing,
		Paused
	}

	public enum SoundStatus
	{
		Stopped
	}

	public class Bgm : IDisposable
	{
		internal string FileName;

		public Bgm(string filename)
		{
			if (!File.Exists(filename)) {
				throw new FileNotFoundException("bgm file not found: " + filename, filename);
			}
			FileName = filename;
		}

		public BgmPlayer CreatePlayer()
		{
			return new BgmPlayer(FileName);
		}

		public void Dispose()
		{
		}
	}

	public class BgmPlayer : IDisposable
	{
		string FileName;
		public float Volume { get; set; }
		public bool Loop { get; set; }
		public double Time { get; set; }
		public BgmStatus Status { get; private set; }

		internal BgmPlayer(string filename)
		{
			FileName = filename;
			Volume = 1f;
		}

		public void Play()
		{
			Console.WriteLine("bgm " + FileName);
			Status = BgmStatus.Playing;
		}

		public void Stop()
		{
			Status = BgmStatus.Stopped;
		}

		public void Pause()
		{
			if (Status == BgmStatus.Playing) {
				Status = BgmStatus.Paused;
			}
		}

		public void Resume()
		{
			if (Status == BgmStatus.Paused) {
				Status = BgmStatus.Playing;
			}
		}

		public void Dispose()
		{
		}
	}

	public class Sound : IDisposable
	{
		internal string FileName;

		public Sound(string filename)
		{
			if (!File.Exists(filename)) {
				throw new FileNotFoundException("sound file not found: " + filename, filename);
			}
			FileName = filename;
		}

		public SoundPlayer CreatePlayer()
		{
			return new SoundPlayer(FileName);
		}

		public void Dispose()
		{
		}
	}

	public class SoundPlayer : IDisposable
	{
		string FileName;

		internal SoundPlayer(string filename)
		{
			FileName = filename;
		}

		/// <summary>Always Stopped: the sound is over as soon as it has been played.</summary>
		public SoundStatus Status { get { return SoundStatus.Stopped; } }

		public void Play()
		{
			Console.WriteLine("sound " + FileName);
		}

		public void Stop()
		{
		}

		public void Dispose()
		{
		}
	}
}
