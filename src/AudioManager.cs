/*
 * Plays one background track at a time, any number of sound effects and a single voice line, and
 * frees their players later. PlayNewBgm replaces the current track, and FadeOutBgm arms a fade
 * that Update advances. PlaySE and PlayVoice start clips that stay in lists and queues until they
 * are disposed. Update must run each frame after Initialize: it turns the stopwatch into seconds
 * for the fade and, about once per DisposeInterval, reclaims effect players that have stopped.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace net.calverex.packetqueen
{
	public class AudioManager
	{
		public static AudioManager Instance;

		List<BgmPlayer> BgmPlayerList = new List<BgmPlayer>();
		Queue<Bgm> BgmDisposeQueue = new Queue<Bgm>();
		Queue<BgmPlayer> BgmPlayerDisposeQueue = new Queue<BgmPlayer>();
		List<SoundPlayer> SoundPlayerList = new List<SoundPlayer>();
		Queue<Sound> SoundDisposeQueue = new Queue<Sound>();
		/// <summary>
		/// Links each effect player to the Sound it came from, so both are disposed together once
		/// the player stops.
		/// </summary>
		Dictionary<SoundPlayer, Sound> SoundOfPlayer = new Dictionary<SoundPlayer, Sound>();
		Queue<SoundPlayer> SoundPlayerDisposeQueue = new Queue<SoundPlayer>();
        /// <summary>
        /// VoiceQueue and VoicePlayerQueue are kept in step: the n-th sound belongs to the n-th
        /// player.
        /// </summary>
        Queue<Sound> VoiceQueue = new Queue<Sound>();
        Queue<SoundPlayer> VoicePlayerQueue = new Queue<SoundPlayer>();
		
		BgmPlayer Player;
		float FadeAmount;
		
		public string CurrentBgmFilePath { get; private set; }
        public float BgmVolume { get; set; }
		public float InternalBgmVolume { get; private set; }
        public float SoundVolume { get; set; }
        public float InternalSoundVolume { get; private set; }
        public bool IsFadingBgm { get; private set; }

		private Stopwatch Timer = new Stopwatch();
		long TickBefore;
		float DisposeIntervalCount;
		float DisposeInterval = 1f;

		public AudioManager()
		{
			IsFadingBgm = false;
		}
		
		public void Initialize()
		{
			BgmVolume = 1f;
			// Until the stopwatch runs, Update sees a dt of 0, so neither a fade nor a disposal
			// pass advances.
			Timer.Start();
		}

		public void PlayNewBgm(string path, bool loop = true)
		{
			if (!File.Exists(path))
			{
                Utility.Warning(String.Format("<SoundManager> BGM file not found: {0}", path));
				return;
			}

			// Frees the previous player and every queued Bgm, including the one still playing,
			// before the new one is created.
			DisposeUsedBgmPlayer();

			// The fade works on this copy, so the user-set BgmVolume stays as it was; a fade of the
			// previous track ends here.
			InternalBgmVolume = BgmVolume;
			IsFadingBgm = false;
			
			Bgm bgm = new Bgm(path);
			Player = bgm.CreatePlayer();
			Player.Volume = InternalBgmVolume;
			Player.Loop = loop;
			Player.Time = 0;
			Player.Play();
			BgmDisposeQueue.Enqueue(bgm);
		}

        public void DisposeAll()
        {
            DisposeUsedVoice();
            DisposeUsedSoundPlayer();
            DisposeUsedBgmPlayer();
        }

		public void StopBgm()
		{
			if (Player != null)
			{
				Player.Stop();
			}
		}
		
		public void PauseBgm()
		{
			if (Player != null && Player.Status == BgmStatus.Playing)
			{
				Player.Pause();
			}
		}
		
		public void ResumeBgm()
		{
			if (Player != null && Player.Status == BgmStatus.Paused)
			{
				Player.Resume();
			}
		}

		public void FadeOutBgm(float time)
		{
			if (Player == null)
			{
				return;
			}

			// Per-second rate that takes the current volume to zero in time seconds: volume 0.8
			// and time 2 give -0.4, so Update reaches 0 after 2 seconds of dt.
			FadeAmount = InternalBgmVolume / time * -1;
			IsFadingBgm = true;
		}

		public void PlaySE(string path)
		{
			if (!File.Exists(path))
			{
				Utility.Warning(String.Format("<SoundManager> SE file not found: {0}", path));
				return;
			}

			Sound se = new Sound(path);
			SoundPlayer player = se.CreatePlayer();
			player.Play();
			SoundPlayerList.Add(player);
			SoundOfPlayer.Add(player, se);
		}

        public void PlayVoice(string path)
        {
			// Stops and frees the previous voice first, so a new line cuts off one still playing
			// and at most one voice is held.
			DisposeUsedVoice();

            Sound se = new Sound(path);
            SoundPlayer player = se.CreatePlayer();
            player.Play();
            VoiceQueue.Enqueue(se);
            VoicePlayerQueue.Enqueue(player);
        }

		public void Update()
		{
			// Milliseconds since the last call, converted to seconds: 16 ms between frames gives a
			// dt of 0.016.
			float dt = (float)((Timer.ElapsedMilliseconds - TickBefore) * 0.001);
			TickBefore = Timer.ElapsedMilliseconds;
			if (IsFadingBgm)
			{
				OnTimerFadeOut(dt);
			}
			
			DisposeIntervalCount += dt;
			if (DisposeIntervalCount > DisposeInterval)
			{
				DisposeIntervalCount = 0;
				DisposeUsedSoundPlayer();
			}
		}
		
		/// <summary>
		/// Runs in two phases: players queued on the previous pass are disposed and removed from
		/// the list and the map, then every player that is now stopped is queued. A finished effect
		/// is therefore freed on the following pass. Because removal happens before the scan, no
		/// player is queued twice.
		/// </summary>
		private void DisposeUsedSoundPlayer()
		{
			while (SoundPlayerDisposeQueue.Count > 0)
			{
				Sound disposeSe = SoundDisposeQueue.Dequeue();
				if (disposeSe != null)
				{
                    disposeSe.Dispose();
				}
                SoundPlayer disposeSePlayer = SoundPlayerDisposeQueue.Dequeue();
                disposeSePlayer.Dispose();
				SoundPlayerList.Remove(disposeSePlayer);
				SoundOfPlayer.Remove(disposeSePlayer);
			}
			for (int i = 0; i < SoundPlayerList.Count; i++)
			{
				if (SoundPlayerList[i].Status == SoundStatus.Stopped)
				{
					SoundPlayerDisposeQueue.Enqueue(SoundPlayerList[i]);
					SoundDisposeQueue.Enqueue(SoundOfPlayer[SoundPlayerList[i]]);
				}
			}
		}

		private void DisposeUsedBgmPlayer()
		{
			if (Player != null)
			{
                Player.Dispose();
			}

			while (BgmDisposeQueue.Count > 0)
			{
				Bgm disposeBgm = BgmDisposeQueue.Dequeue();
				disposeBgm.Dispose();
			}
            GC.Collect();
		}

        private void DisposeUsedVoice()
        {
            if (VoiceQueue.Count > 0)
            {
                SoundPlayer disposePlayer = VoicePlayerQueue.Dequeue();
                Sound disposeVoice = VoiceQueue.Dequeue();
                disposePlayer.Stop();
                disposePlayer.Dispose();
                disposeVoice.Dispose();
            }
        }

		void OnTimerFadeOut(float dt)
		{
			InternalBgmVolume += FadeAmount * dt;
			// Below zero the fade is over, so the volume is clamped to 0 and the track stopped.
			// Above 1, a rising fade is capped at 1 and ends with the track still playing.
			if (InternalBgmVolume < 0)
			{
				InternalBgmVolume = 0;
				IsFadingBgm = false;
				Player.Stop();
			}
			else if (InternalBgmVolume > 1)
			{
				InternalBgmVolume = 1;
				IsFadingBgm = false;
			}
			Player.Volume = InternalBgmVolume;
		}
	}
}
