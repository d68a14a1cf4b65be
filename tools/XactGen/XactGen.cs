using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

/// <summary>
/// Writes silent placeholder XACT files (global settings, PCM wave banks, sound banks) in the byte
/// layout MonoGame's AudioEngine, WaveBank and SoundBank read. The cues are every name the code
/// plays (string literals handed to the sound calls) and every name the data plays (creature
/// soundSets with the code's suffixes, power-up sounds), so new code or data needs no list.
/// Run as an inline MSBuild task (XactGen.targets).
/// </summary>
public class XactGen : Task
{
    #region Properties

    /// <summary>Folder the files are written to.</summary>
    [Required]
    public string OutputDirectory { get; set; }

    /// <summary>The C# sources to read cue names from.</summary>
    [Required]
    public ITaskItem[] Sources { get; set; }

    /// <summary>The creature data (soundSet attributes).</summary>
    public string CreatureData { get; set; }

    /// <summary>The power-up data (sound attributes).</summary>
    public string PowerUps { get; set; }

    /// <summary>Global settings file name; taken from the code's AudioEngine when empty.</summary>
    public string SettingsFile { get; set; }

    /// <summary>Bank names (file names without extension) of the sound effects and of the music.</summary>
    public string SfxWaveBank { get; set; }
    public string SfxSoundBank { get; set; }
    public string MusicWaveBank { get; set; }
    public string MusicSoundBank { get; set; }

    /// <summary>Wave banks the code opens that no cue plays from.</summary>
    public string[] OtherWaveBanks { get; set; }

    #endregion

    #region Constants

    private const string DefaultCategory = "Default";
    private const string MusicCategory = "Music";

    /// <summary>Volume byte for 0 dB.</summary>
    private const byte ZeroDecibels = 0xb4;

    #endregion

    #region Execute

    /// <summary>
    /// Collects the cues and writes the files.
    /// </summary>
    public override bool Execute()
    {
        SortedSet<string> sfx = new SortedSet<string>(StringComparer.Ordinal);
        SortedSet<string> music = new SortedSet<string>(StringComparer.Ordinal);
        SortedSet<string> soundSets = new SortedSet<string>(StringComparer.Ordinal);
        List<string> suffixes = new List<string>();
        string settingsFile = SettingsFile;

        foreach (ITaskItem item in Sources)
        {
            string code = File.ReadAllText(item.ItemSpec);
            AddMatches(sfx, code, @"\b(?:PlaySfx|PlaySound|PlayLoop|PlayCue|GetCue)\s*\(\s*""([^""]+)""");
            AddMatches(sfx, code, @"\bsoundName_\s*=\s*""([^""]+)""");
            AddMatches(music, code, @"\bPlayMusic\s*\(\s*""([^""]+)""");
            AddMatches(soundSets, code, @"\bsoundSet\s*=\s*""([^""]+)""");
            foreach (Match match in Regex.Matches(code, @"\bSoundSet\s*\+\s*""([^""]+)"""))
            {
                if (!suffixes.Contains(match.Groups[1].Value))
                    suffixes.Add(match.Groups[1].Value);
            }
            Match engine = Regex.Match(code, @"new\s+AudioEngine\s*\(\s*""Content/([^""]+)""");
            if (string.IsNullOrEmpty(settingsFile) && engine.Success)
                settingsFile = engine.Groups[1].Value;
        }
        if (File.Exists(CreatureData))
        {
            foreach (XAttribute attribute in XDocument.Load(CreatureData).Descendants().Attributes("soundSet"))
            {
                if (attribute.Value.Length > 0)
                    soundSets.Add(attribute.Value);
            }
        }
        if (File.Exists(PowerUps))
        {
            foreach (XAttribute attribute in XDocument.Load(PowerUps).Descendants().Attributes("sound"))
            {
                if (attribute.Value.Length > 0)
                    sfx.Add(attribute.Value);
            }
        }
        foreach (string soundSet in soundSets)
        {
            foreach (string suffix in suffixes)
                sfx.Add(soundSet + suffix);
        }
        if (string.IsNullOrEmpty(settingsFile))
        {
            Log.LogError("XactGen: no AudioEngine settings file found in the sources.");
            return false;
        }

        Directory.CreateDirectory(OutputDirectory);
        File.WriteAllBytes(Path.Combine(OutputDirectory, settingsFile), GlobalSettings());
        File.WriteAllBytes(Path.Combine(OutputDirectory, SfxWaveBank + ".xwb"), WaveBank(SfxWaveBank, 22050, 2205));
        File.WriteAllBytes(Path.Combine(OutputDirectory, MusicWaveBank + ".xwb"), WaveBank(MusicWaveBank, 8000, 16000));
        foreach (string name in OtherWaveBanks ?? new string[0])
            File.WriteAllBytes(Path.Combine(OutputDirectory, name + ".xwb"), WaveBank(name, 22050, 2205));
        File.WriteAllBytes(Path.Combine(OutputDirectory, SfxSoundBank + ".xsb"), SoundBank(SfxWaveBank, 0, sfx.ToList()));
        File.WriteAllBytes(Path.Combine(OutputDirectory, MusicSoundBank + ".xsb"), SoundBank(MusicWaveBank, 1, music.ToList()));
        Log.LogMessage(MessageImportance.Normal, "XactGen: " + sfx.Count + " sound cues, " + music.Count + " music cues.");
        return true;
    }

    /// <summary>
    /// Adds the first group of every match.
    /// </summary>
    private static void AddMatches(SortedSet<string> names, string code, string pattern)
    {
        foreach (Match match in Regex.Matches(code, pattern))
            names.Add(match.Groups[1].Value);
    }

    #endregion

    #region Writers

    /// <summary>
    /// The global settings (XGS 42): the categories Default and Music, the cue variables Apply3D
    /// sets, no RPC curves and no DSP presets.
    /// </summary>
    private static byte[] GlobalSettings()
    {
        string[] categories = { DefaultCategory, MusicCategory };
        string[] variables = { "Distance", "OrientationAngle" };
        float[] maxima = { float.MaxValue, 180f };
        const int headerSize = 77;
        int categoriesOffset = headerSize;
        int variablesOffset = categoriesOffset + categories.Length * 10;
        int categoryNamesOffset = variablesOffset + variables.Length * 13;
        int variableNamesOffset = categoryNamesOffset + categories.Sum(c => c.Length + 1);

        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(Encoding.ASCII.GetBytes("XGSF"));
            writer.Write((ushort)46); // tool version
            writer.Write((ushort)42); // format version
            writer.Write((ushort)0); // crc
            writer.Write(0L); // last modified
            writer.Write((byte)1); // platform
            writer.Write((ushort)categories.Length);
            writer.Write((ushort)variables.Length);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0); // RPC curves
            writer.Write((ushort)0); // DSP presets
            writer.Write((ushort)0); // DSP parameters
            writer.Write(categoriesOffset);
            writer.Write(variablesOffset);
            writer.Write(0);
            writer.Write(0); // category name index
            writer.Write(0);
            writer.Write(0); // variable name index
            writer.Write(categoryNamesOffset);
            writer.Write(variableNamesOffset);
            writer.Write(0); // RPC curves
            writer.Write(0); // DSP presets
            writer.Write(0); // DSP parameters

            foreach (string category in categories)
            {
                writer.Write((byte)0xff); // no instance limit
                writer.Write((ushort)0); // fade in
                writer.Write((ushort)0); // fade out
                writer.Write((byte)0); // instance flags
                writer.Write((ushort)0xffff); // no parent
                writer.Write(ZeroDecibels);
                writer.Write((byte)(category == MusicCategory ? 3 : 2)); // public (and background music)
            }
            for (int i = 0; i < variables.Length; i++)
            {
                writer.Write((byte)0x05); // public, per cue instance
                writer.Write(0f);
                writer.Write(0f);
                writer.Write(maxima[i]);
            }
            foreach (string name in categories.Concat(variables))
            {
                writer.Write(Encoding.ASCII.GetBytes(name));
                writer.Write((byte)0);
            }
            return stream.ToArray();
        }
    }

    /// <summary>
    /// An in-memory wave bank (XWB 46) with one silent 16-bit mono PCM wave.
    /// </summary>
    private static byte[] WaveBank(string name, int sampleRate, int samples)
    {
        const int headerSize = 52;
        const int bankDataSize = 96;
        const int entrySize = 24;
        int dataLength = samples * 2;
        int metaOffset = headerSize + bankDataSize;
        int dataOffset = metaOffset + entrySize;
        // PCM tag 0, 1 channel, rate, block align 2, 16 bits.
        int format = unchecked((int)(0u | (1u << 2) | ((uint)sampleRate << 5) | (2u << 23) | (1u << 31)));

        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(Encoding.ASCII.GetBytes("WBND"));
            writer.Write(46); // version
            writer.Write(44); // header version
            int[] segments = { headerSize, bankDataSize, metaOffset, entrySize, dataOffset, 0, 0, 0, dataOffset, dataLength };
            foreach (int value in segments)
                writer.Write(value);

            writer.Write(0); // flags: in memory
            writer.Write(1); // entries
            writer.Write(Fixed(name, 64));
            writer.Write(entrySize);
            writer.Write(64); // entry name size
            writer.Write(4); // alignment
            writer.Write(0); // compact format
            writer.Write(0L); // build time

            writer.Write(samples << 4); // flags and duration
            writer.Write(format);
            writer.Write(0); // play offset
            writer.Write(dataLength);
            writer.Write(0); // loop start
            writer.Write(0); // loop length

            writer.Write(new byte[dataLength]);
            return stream.ToArray();
        }
    }

    /// <summary>
    /// A sound bank (XSB 43) whose cues are all simple cues playing one shared sound: wave 0 of
    /// the given wave bank, in the given category.
    /// </summary>
    private static byte[] SoundBank(string waveBank, ushort category, List<string> cues)
    {
        const int headerSize = 74;
        byte[] names = Encoding.UTF8.GetBytes(string.Join("\0", cues) + "\0");
        int waveBanksOffset = headerSize;
        int namesOffset = waveBanksOffset + 64;
        int cuesOffset = namesOffset + names.Length;
        int soundOffset = cuesOffset + cues.Count * 5;

        using (MemoryStream stream = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
            writer.Write(Encoding.ASCII.GetBytes("SDBK"));
            writer.Write((ushort)46); // tool version
            writer.Write((ushort)43); // format version
            writer.Write((ushort)0); // crc
            writer.Write(0L); // last modified
            writer.Write((byte)1); // platform
            writer.Write((ushort)cues.Count); // simple cues
            writer.Write((ushort)0); // complex cues
            writer.Write((ushort)0);
            writer.Write((ushort)cues.Count); // all cues
            writer.Write((byte)1); // wave banks
            writer.Write((ushort)1); // sounds
            writer.Write((ushort)names.Length);
            writer.Write((ushort)0);
            writer.Write(cuesOffset);
            writer.Write(0); // complex cues
            writer.Write(namesOffset);
            writer.Write(0);
            writer.Write(0); // variation tables
            writer.Write(0);
            writer.Write(waveBanksOffset);
            writer.Write(0); // cue name hash table
            writer.Write(0); // cue name hash values
            writer.Write(soundOffset);

            writer.Write(Fixed(waveBank, 64));
            writer.Write(names);
            foreach (string cue in cues)
            {
                writer.Write((byte)0); // flags
                writer.Write(soundOffset);
            }

            writer.Write((byte)0); // simple sound, no RPC, no DSP
            writer.Write(category);
            writer.Write(ZeroDecibels);
            writer.Write((short)0); // pitch
            writer.Write((byte)0); // priority
            writer.Write((ushort)0); // filter
            writer.Write((ushort)0); // track
            writer.Write((byte)0); // wave bank index
            return stream.ToArray();
        }
    }

    /// <summary>
    /// A name in a zero-padded field of the given size.
    /// </summary>
    private static byte[] Fixed(string name, int size)
    {
        byte[] field = new byte[size];
        Encoding.ASCII.GetBytes(name, 0, name.Length, field, 0);
        return field;
    }

    #endregion
}
