/*
 * Wraps an XACT audio engine for sound effects and music. The constructor loads the engine, the
 * wave and sound banks and the music and default categories. Update must then run each frame to
 * pump the engine, move the listener and advance the music state machine in mode_. PlayMusic,
 * FadeOutMusic and StopMusic only set that state, and Update carries it out.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using ScreenManagement.Services;

namespace AlroZa.Sound
{
	class SoundMaster : ISoundMaster
	{
		/// <summary>
		/// Moved in every Update to the viewport centre, 100 units out on Z, so 3D effects are
		/// heard relative to the current view.
		/// </summary>
		readonly AudioListener listener_ = new AudioListener();
		AudioEngine audioEngine_;
		AudioCategory musicCategory_;
		AudioCategory sfxCategory_;
		SoundBank sfxBank_;
		SoundBank musicBank_;
		WaveBank waveBank_;
		WaveBank waveBank2_;
		WaveBank streamingWaveBank_;
		
		Cue musicCue_;
		enum Mode
		{
			Fadein,
			Play,
			Fadeout,
			Stop
		}
		Mode mode_;
		
		/// <summary>
		/// Fade ceiling and per-Update step; with the defaults, a full fade from 0 to 1 takes 100
		/// Update calls.
		/// </summary>
		float maxMusicVolume_ = 1.0f;
		float musicVolumeChangeStep_ = 0.01f;
		float musicVolume_;

		Cue loopingCue_;
		Cue playOnceCue_;

		public SoundMaster()
		{
            audioEngine_ = new AudioEngine("Content/Zombieland-XACT.xgs");

            waveBank_ = new WaveBank(audioEngine_, "Content/Ingame Waves.xwb");
            waveBank2_ = new WaveBank(audioEngine_, "Content/Peripheral.xwb");
            // Loaded whole: MonoGame's DesktopGL can't stream XACT wave banks from disk.
            streamingWaveBank_ = new WaveBank(audioEngine_, "Content/Music.xwb");

            sfxBank_ = new SoundBank(audioEngine_, "Content/Ingame Sounds.xsb");
            musicBank_ = new SoundBank(audioEngine_, "Content/Music.xsb");

            audioEngine_.Update();

			musicCategory_ = audioEngine_.GetCategory("Music");
            sfxCategory_ = audioEngine_.GetCategory("Default");

			// Fetched up front so PlayOnceCue can read IsPlaying on its first call.
			playOnceCue_ = sfxBank_.GetCue("standard-takeshit");
        }

        public void PlaySfx(string soundName, Vector2 position)
        {
			// new-old == vector pointing from the listener outwards (listener at 0/0 is no longer true)
			//hit
            if (soundName.Contains("-takeshit"))
            {
                PlayOnceCue(position);
                return;
            }
			// Z keeps the raw distance before X and Y are scaled; a sound at (400, 300) with the
			// centre at (300, 300) gives X 100 / MaxSoundVector.X, Y 0 and Z 100.
			Vector3 difference = new Vector3(position.X, position.Y, 0) - new Vector3(GameState.ViewportCenter.X, GameState.ViewportCenter.Y, 0);
			difference.Z = difference.Length();
			
			difference.X = difference.X / Constants.MaxSoundVector.X;
			difference.Y = difference.Y / Constants.MaxSoundVector.Y;
			

			GameState.SoundDifferenceVector = difference;
			AudioEmitter audioEmitter = new AudioEmitter { Position = new Vector3(position.X, position.Y, 0) };
			
			if (sfxBank_.GetCue(soundName) == null)
				return;
			sfxBank_.PlayCue(soundName, listener_, audioEmitter);
        }

        
        public void PlayOnceCue(Vector2 position)
        {
            if (playOnceCue_.IsPlaying == false)
            {
			
				Vector3 difference = new Vector3(position.X, position.Y, 0) - new Vector3(GameState.ViewportCenter.X, GameState.ViewportCenter.Y, 0);
				difference.Z = difference.Length();
				
				difference.X = difference.X / Constants.MaxSoundVector.X;
				difference.Y = difference.Y / Constants.MaxSoundVector.Y;
				

				GameState.SoundDifferenceVector = difference;
                AudioEmitter audioEmitter = new AudioEmitter { Position = new Vector3(position.X, position.Y, 0) };
                // A fresh cue is fetched for each play because an XACT cue cannot be played again
                // once it has been played.
                playOnceCue_ = sfxBank_.GetCue("standard-takeshit");
				playOnceCue_.Apply3D(listener_, audioEmitter);
                playOnceCue_.Play();
            }
        }

        public void PlayLoop(string soundName, AudioEmitter audioEmitter)
        {
			// Only the latest looping cue is tracked, and StopLoop and UpdateLoop act on it;
			// UpdateLoop needs PlayLoop to have run first.
			loopingCue_ = sfxBank_.GetCue(soundName);
			loopingCue_.Apply3D(listener_, audioEmitter);
			loopingCue_.Play();
        }

        public void StopLoop()
        {
            if (loopingCue_ != null)
            {
                loopingCue_.Stop(AudioStopOptions.Immediate);
            }
        }

        public void UpdateLoop(AudioEmitter audioEmitter)
        {
			loopingCue_.Apply3D(listener_, audioEmitter);
        }

		public void PlayMusic(string musicName, bool restart)
		{
			// The same name with no restart while playing leaves the track alone; a new name or a
			// restart stops it at once; every new start resets the volume to 0 and fades in.
			bool nameChanged = musicCue_ != null && musicCue_.Name != musicName;
			bool musicIsPlaying = musicCue_ != null && !musicCue_.IsStopped && (nameChanged || restart);

			if (musicIsPlaying)
				musicCue_.Stop(AudioStopOptions.Immediate);

			// Don't stop the current track if it is the same as the one to play. nameChanged is not redundant with restart, because stop happens after restart here
			if (musicCue_ == null || nameChanged || restart || !musicCue_.IsPlaying)
			{
				musicCue_ = musicBank_.GetCue(musicName);
				musicCue_.Play();
				musicVolume_ = 0.0f;
				mode_ = Mode.Fadein;
			}
		}

		public void FadeOutMusic()
		{
			mode_ = Mode.Fadeout;
		}

		public void StopMusic()
		{
			mode_ = Mode.Stop;
		}

		public void SetMusicVolume(float volume)
		{
			maxMusicVolume_ = MathHelper.Clamp(volume, 0.0f, 1.0f);
			// The step scales with the ceiling so fades still take 100 Updates; 0.5 gives steps of
			// 0.005.
			musicVolumeChangeStep_ = maxMusicVolume_ / 100;
			musicCategory_.SetVolume(maxMusicVolume_);
		}

		public void SetSfxVolume(float volume)
		{
			float clampedVolume = MathHelper.Clamp(volume, 0.0f, 1.0f);
			sfxCategory_.SetVolume(clampedVolume);
		}

		public void Update(GameTime gameTime)
		{
			audioEngine_.Update();
			listener_.Position = new Vector3(GameState.ViewportCenter.X, GameState.ViewportCenter.Y, 100);
			switch (mode_)
			{
				case Mode.Fadein:
					musicVolume_ = Math.Min(maxMusicVolume_, musicVolume_ + musicVolumeChangeStep_);
					if (musicVolume_ == maxMusicVolume_)
						mode_ = Mode.Play;
					musicCategory_.SetVolume(musicVolume_);
					break;

				case Mode.Play:
					// Replaces a finished cue by name so the track keeps looping.
					if (musicCue_ != null && musicCue_.IsStopped)
					{
						musicCue_ = musicBank_.GetCue(musicCue_.Name);
						musicCue_.Play();
					}
					break;

				case Mode.Fadeout:
					// Starts from no more than the current maximum, so a volume lowered meanwhile is
					// not restored.
					musicVolume_ = Math.Max(0.0f, Math.Min(musicVolume_, maxMusicVolume_) - musicVolumeChangeStep_);
					if (musicVolume_ == 0.0f)
						mode_ = Mode.Stop;
					musicCategory_.SetVolume(musicVolume_);
					break;

				case Mode.Stop:
					// Stops at once without a fade; FadeOutMusic reaches this state only after the
					// volume reaches 0.
					if (musicCue_ != null && !musicCue_.IsStopping && !musicCue_.IsStopped)
						musicCue_.Stop(AudioStopOptions.Immediate);
					break;
			}
		}
	}
}
