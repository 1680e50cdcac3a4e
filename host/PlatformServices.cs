/*
 * Keeps the host's saved texts and login credentials as files in one folder, and records when the
 * app asks to close. FileSaveAndLoad writes each text to its own file and keeps the three
 * credentials as three lines of one file, which each getter reads again on every call. CloseApp
 * only sets a flag, which the host's main loop checks between pumps.
 */
using System;
using System.IO;
using Belroza.Mobile.UI.BaseHelpers;

namespace Belroza.Host
{
    /// <summary>
    /// The app's saved texts and credentials, one file each under a folder.
    /// </summary>
    public class FileSaveAndLoad : ISaveAndLoad
    {
        const string CredentialsFile = "Credentials";
        readonly string folder;

        public FileSaveAndLoad(string folder)
        {
            this.folder = folder;
            // Does nothing if the folder exists, so every later write finds it.
            Directory.CreateDirectory(folder);
        }

        string PathOf(string name) => Path.Combine(folder, name);

        /// <summary>
        /// A null text is written as an empty file, and a missing file loads as empty, so the two
        /// read back the same.
        /// </summary>
        public void SaveText(string filename, string text) => File.WriteAllText(PathOf(filename), text ?? string.Empty);

        public string LoadText(string filename) => File.Exists(PathOf(filename)) ? File.ReadAllText(PathOf(filename)) : string.Empty;

        /// <summary>
        /// The line order is fixed, because Credential reads back by index: 0 is the user name, 1
        /// the password, 2 the id number.
        /// </summary>
        public void SaveCredentials(string userName, string password, string idNumber)
            => File.WriteAllLines(PathOf(CredentialsFile), new[] { userName ?? "", password ?? "", idNumber ?? "" });

        public void DeleteCredentials() => File.Delete(PathOf(CredentialsFile));

        string Credential(int index)
        {
            var lines = File.Exists(PathOf(CredentialsFile)) ? File.ReadAllLines(PathOf(CredentialsFile)) : new string[0];
            // A missing or short file gives an empty string for that field, never null.
            return lines.Length > index ? lines[index] : string.Empty;
        }

        public string UserName => Credential(0);
        public string Password => Credential(1);
        public string IdNumber => Credential(2);
    }

    /// <summary>
    /// Closing the app ends the program.
    /// </summary>
    public class CloseApp : ICloseApp
    {
        public bool Closed { get; private set; }
        public void ShutDown() => Closed = true;
    }
}
