/*
 * Plain data holder that gathers what a game mode needs: its text, scenario, wave setup, player
 * count, spawners and generators, preset classes, starting power-ups and unlock data. The list and
 * collection fields start as empty instances, so callers can add to them directly, while the
 * preset class array starts null.
 */
using System.Collections.Generic;

using AlroZa.Creatures;
using AlroZa.Generators;
using AlroZa.ScreenComponents.PlayfieldDrawing;
using TorteNor.WaveControl;

namespace AlroZa.Misc
{
  // Contains the settings that describe a game mode: its scenario, waves, 
  // spawners, generators, preset classes and unlock conditions
  internal class GameModeSettings
  {
    public string Name;
    public string Description;
    public Scenario PlayfieldScenario;
    public WavePattern WavePattern;
    public WaveControlType WaveControl;
    public int NumberOfPlayers;
    public List<ICreatureSpawner> CreatureSpawners = new List<ICreatureSpawner>();
    public List<IGameObjectGenerator> PowerUpGenerators = new List<IGameObjectGenerator>();
    public ParticleGeneratorCollection ParticleGenerators = new ParticleGeneratorCollection();
    public CharacterClass[] PresetCharacterClasses;
    public List<int> InitialPowerUps = new List<int>();
    public int UnlockIndex;
    public string UnlockText;
    public bool FullVersionRequired;
  }
}
