// The host's part: sets up the local player, loads the plug-in as the loader does, and runs the
// game's frames from commands typed one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EmoteSkills;
using UnityEngine;

Player player = Player.m_localPlayer = new Player();
var plugin = new Plugin();
CallMessage(plugin, "Awake");

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Trim().Split(' ', 2);
    switch (words[0])
    {
        case "chair":
            new Chair().Interact(player, false, false);
            break;
        case "stand":
            player.StopEmote();
            player.AttachStop();
            break;
        case "reload":
            plugin.Config.Reload();
            break;
        case "wait":
            Time.deltaTime = 0.1f;
            for (int frames = (int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 10); frames > 0; frames--)
                CallMessage(player, "Update");
            Console.WriteLine(string.Join(", ", player.SkillPoints.Select(pair => pair.Key + " " + pair.Value)));
            break;
        default:
            if (words[0].StartsWith('/'))
                player.StartEmote(words[0].Substring(1));
            break;
    }
    // The game handles input inside a frame, so the plug-in sees each change before more time
    // passes.
    Time.deltaTime = 0f;
    CallMessage(player, "Update");
}

// The engine sends its messages to non-public methods by name.
static void CallMessage(object target, string name) =>
    target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
