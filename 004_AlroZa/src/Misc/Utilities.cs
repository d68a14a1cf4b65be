using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace AlroZa.Misc
{
    /// <summary>
    /// utility helper class that provides miscellaneous functionalities
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// Determines the file names (without extensions) of all assets that could successfully loaded of the specified 
        /// type T at the specified content folder name. This method would support procedural generation of selection lists
        /// from file lists.
        /// </summary>
        /// <typeparam name="T">Specifies the asset type that should be loaded successfully to record its Asset Name</typeparam>
        /// <param name="contentManager">the content manager that is used to load the assets. Its root directory
        /// is meant to be the foundation of the content folder path</param>
        /// <param name="contentFolder">the content folder name subject to procedural generation of asset collection
        /// e.g.: "SoundEffects/MetalArmorSoundEffects" results in content root directory + "SoundEffects/MetalArmorSoundEffects" 
        /// as search path for the contents to be loaded</param>
        public static List<string> GetContentAssetnames<T>(ContentManager contentManager, string contentFolder)
        {
            // The path is the content root joined with the folder, so contentFolder must be
            // relative to RootDirectory. A missing folder throws instead of returning an empty
            // list.
            DirectoryInfo dir = new DirectoryInfo(contentManager.RootDirectory + "/" + contentFolder);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException();
            }
            List<string> assets = new List<string>();
            // Every file is tried whatever its extension. The extension is dropped because
            // ContentManager asset names carry none.
            FileInfo[] files = dir.GetFiles("*.*");
            string assetName;
            
            foreach (FileInfo file in files)
            {
                assetName = Path.GetFileNameWithoutExtension(file.Name);
                // A file counts only if it loads as T. Any exception skips the file, so files of
                // another asset type, or files that fail to load, are left out silently. Assets
                // that do load stay cached in the content manager.
                try
                {
                    string key = contentFolder + "/" + assetName;
                    contentManager.Load<T>(key);
                }
                catch
                {
                    continue; 
                }
                string s = Path.GetFileNameWithoutExtension(file.Name);
                // Two files that differ only in extension give the same name twice if both load.
                assets.Add(s);
            }                        

            return assets;
        }

        /// <summary>
        /// Loads all assets contained in the specified folder in to a dictionary of the specified type T
        /// </summary>
        /// <param name="contentManager">the content manager used for loading</param>
        /// <param name="contentFolder">the content folder that contains the specific content</param>
        /// <returns>Returns a Dictionary containing all assets that are present in the specified content folder</returns>
        public static Dictionary<string, T> LoadContent<T>(this ContentManager contentManager, string contentFolder)
        {
            // check if directory exists
            DirectoryInfo dir = new DirectoryInfo(contentManager.RootDirectory + "/"  + contentFolder);
            // A missing folder throws. An empty folder returns an empty dictionary.
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException();
            }
                                
            // store asset dictionary
            Dictionary<string, T> assets = new Dictionary<string, T>();
            
            // load all content in specified folder
            FileInfo[] files = dir.GetFiles("*.*");
            string key;

            // Unlike GetContentAssetnames, a file that fails to load is not skipped: the exception
            // ends the whole call. Files sharing a base name map to one key, and the last one
            // loaded wins.
            foreach (FileInfo file in files)
            {
                key = Path.GetFileNameWithoutExtension(file.Name);
                assets[key] = contentManager.Load<T>(contentFolder + "/" + key);
            }

            return assets;
        }
    }
}
