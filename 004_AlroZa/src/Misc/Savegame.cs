/*
 * XML-serializes wave patterns and arbitrary data to and from the shared save device under one
 * fixed folder. Each save and load passes a callback that receives the file stream and runs the
 * XmlSerializer for the given type. Wave pattern file names are built by putting the token between
 * a fixed prefix and the ".xml" extension, so a token must produce the same name when saved and
 * loaded.
 */
#region Using Statements
using System.IO;
using System.Xml.Serialization;
using TorteNor.WaveControl;
using EasyStorage;

using MiroDor.Storage;
#endregion

namespace AlroZa.Misc
{
	public static class Savegame
	{
		private const string folderName_ = "Zenvibex-UL";

		#region Save
		public static void SaveWavePattern(WavePattern wavePattern, string token)
		{
			string fileName = "WavePattern" + token + ".xml";

			StorageDeviceHandling.SharedSaveDevice.Save(folderName_, fileName, delegate(Stream stream)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(WavePattern));
				serializer.Serialize(stream, wavePattern);
			});
		}

		public static void SaveData<T>(T data, string filename)
		{
			StorageDeviceHandling.SharedSaveDevice.Save(folderName_, filename, delegate(Stream stream)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				serializer.Serialize(stream, data);
			});
		}
		#endregion

		#region Load
		public static WavePattern LoadWavePattern(char patternToken)
		{
			WavePattern data = null;
			var fileName = "WavePattern" + patternToken.ToString() + ".xml";

			StorageDeviceHandling.SharedSaveDevice.Load(folderName_, fileName, delegate(Stream stream)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(WavePattern));
				data = (WavePattern)serializer.Deserialize(stream);
			});

			// Stays null if the load callback never assigns data.
			return data;
		}

		public static T LoadData<T>(string filename) where T : new()
		{
			// Returned unchanged if the callback never assigns: a fresh instance for reference
			// types, the default value for value types.
			T data = default(T) == null ? new T() : default(T);

			StorageDeviceHandling.SharedSaveDevice.Load(folderName_, filename, delegate(Stream stream)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(T));
				data = (T)serializer.Deserialize(stream);
			});

			return data;
		}
		#endregion
	}
}
