// Stand-in for the device's voice service (WearHFPlugin): not the real service. The start speaks a
// phrase and the command registered under it is called, as the device does for what the wearer says.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WearHFPlugin
{
    public class WearHF : MonoBehaviour
    {
        Dictionary<string, Action<string>> commands = new Dictionary<string, Action<string>>();
        public bool EnableActionButton = true;

        public IEnumerable<string> Commands => this.commands.Keys;

        public void AddVoiceCommand(string phrase, Action<string> callback)
        {
            this.commands[phrase] = callback;
        }

        public void ClearCommands()
        {
            this.commands.Clear();
        }

        public int GetCount()
        {
            return this.commands.Count;
        }

        // False when no command is registered under the phrase (any case).
        public bool Speak(string phrase)
        {
            string registered = this.commands.Keys.FirstOrDefault(k => string.Equals(k, phrase.Trim(), StringComparison.OrdinalIgnoreCase));
            if (registered != null)
            {
                this.commands[registered](registered);
            }
            return registered != null;
        }

        // The service drops the commands of an app that goes to the background.
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                this.ClearCommands();
            }
        }
    }
}
