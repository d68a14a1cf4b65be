/*
 * Declares a sound service: positional one-shot effects, music that can restart, fade or stop, one
 * looping sound driven by an AudioEmitter, separate music and effect volumes, and a per-frame
 * Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;

namespace ScreenManagement.Services
{
    public interface ISoundMaster
    {
        void PlaySfx(string soundName, Vector2 position);

        void PlayMusic(string musicName, bool restart);

        void PlayLoop(string soundName, AudioEmitter audioEmitter);

        void StopLoop();

        void FadeOutMusic();

        void StopMusic();

        void SetMusicVolume(float volume);

        void SetSfxVolume(float volume);

        void Update(GameTime gameTime);

        void UpdateLoop(AudioEmitter audioEmitter);
    }
}
