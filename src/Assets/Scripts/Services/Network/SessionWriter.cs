/*
 * Appends each command's type name to a per-day text file in the persistent data path, one name
 * per line, creating the file if it is absent. ClearSessionLog deletes the current day's file.
 */
using System;
using System.IO;
using Game;
using Server;
using Services;
using UnityEngine;

namespace Assets.Scripts.Services.Network
{
    public class SessionWriter : Service
    {
        public string FileName
        {
            // The path is rebuilt from today's date on each access, so a write after midnight goes
            // to a new file, and ClearSessionLog then deletes only the new file.
            get { return Path.Combine(Application.persistentDataPath, DateTime.Now.Date.ToString("yyyy.MM.dd") + ".session.txt"); }
        }

        public void WriteCommand(Cmd cmd)
        {
            // Any failure while opening or writing is swallowed, so a log problem never reaches
            // the caller and that command's line is simply lost.
            try
            {
                    var name = cmd.GetType().Name;
                    using (var tw = GetSessionLog())
                    {
                        tw.WriteLine(name);
                    }
            }
            catch (Exception)
            {

            }
        }

        public void ClearSessionLog()
        {
            File.Delete(FileName);
        }

        private StreamWriter GetSessionLog()
        {
            if (!File.Exists(FileName))
                return File.CreateText(FileName);

            return File.AppendText(FileName);
        }
    }
}
