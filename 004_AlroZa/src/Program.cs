/*
 * Runs the game and, if an exception escapes it, writes the error to a text file in the temp
 * folder instead of letting it propagate.
 */
using System;
using System.IO;
using System.Text;
using MiroDor.Graphics;

namespace AlroZa
{
    public static class Program
    {
        private const bool showCallStack_ = true;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>

        static void Main (string[] args)
        {
            try
            {
                // The using block disposes the game whether Run returns or throws.
                using (AlroZaGame game = new AlroZaGame())
                {
                    game.Run();
                }
            }
            catch (Exception e)
            {
                
                WriteErrorLog(e);
            }
        }

        private static void WriteErrorLog(Exception e)
        {
            // The log is replaced on each failure, so it holds only the latest exception. It
            // contains the message, then an Exception line repeating it, then the stack trace, all
            // UTF-8 encoded.
            string path = Path.Combine(Path.GetTempPath(), "bpzllog.txt");
            if(File.Exists(path)) File.Delete(path);
            using (FileStream fs = File.Create(path))
            {
                Byte[] title = new UTF8Encoding(true).GetBytes(e.Message);
                fs.Write(title, 0, title.Length);
                Byte[] em = new UTF8Encoding(true).GetBytes(string.Format("\nException: {0}", e.Message));
                Byte[] info = new UTF8Encoding(true).GetBytes(string.Format("\nStack Trace:\n{0}", e.StackTrace));
                fs.Write(em, 0, em.Length);
                fs.Write(info, 0, info.Length);
            }
        }
    }
}
