using System;
using System.IO;
using System.Reflection;
using EmoteSkills;
using HarmonyLib;
using UnityEngine;
using Xunit;

public class PluginTests
{
    static readonly string CfgPath = Path.Combine("BepInEx", "config", Plugin.Guid + ".cfg");
    readonly Player player = Player.m_localPlayer = new Player();

    // Loads the plug-in as the loader does, in a new folder that holds the given .cfg text, if any.
    Plugin Load(string cfg = null)
    {
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
        if (cfg != null)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(CfgPath));
            File.WriteAllText(CfgPath, cfg);
        }
        // Each Awake patches again, so an earlier test's patches go first.
        new Harmony(Plugin.Guid).UnpatchAll(Plugin.Guid);
        var plugin = new Plugin();
        CallMessage(plugin, "Awake");
        // A first frame with the new player clears what an earlier test left in the patches.
        Frames(1, 0f);
        return plugin;
    }

    void Frames(int count, float deltaTime)
    {
        Time.deltaTime = deltaTime;
        for (; count > 0; count--)
            CallMessage(player, "Update");
    }

    static void CallMessage(object target, string name) =>
        target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);

    [Fact]
    public void LoadWritesEveryEntryWithItsPresetAndKeepsValuesInTheFile()
    {
        Load();
        string cfg = File.ReadAllText(CfgPath);
        foreach (string line in new[] { "[General]", "\nEnabled = True\n", "\nEmoteMultiplier = 2\n",
                     "\nChairCountsAsSit = True\n", "[Emotes]", "\nVibe = Run, Farming, Crafting\n", "[BaseRates]" })
            Assert.Contains(line, cfg);
        foreach (string emote in Enum.GetNames<Emotes>())
            Assert.Equal(emote != "Count", cfg.Contains("\n" + emote + " = "));
        foreach (Skills.SkillType skill in Enum.GetValues<Skills.SkillType>())
            Assert.Equal(skill is not (Skills.SkillType.None or Skills.SkillType.All),
                cfg.Contains("\n" + skill + " = 1\n"));

        Load("[Emotes]\nVibe = Swords\n");
        Assert.Contains("\nVibe = Swords\n", File.ReadAllText(CfgPath));
    }
}
