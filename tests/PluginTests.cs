using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using EmoteSkills;
using HarmonyLib;
using UnityEngine;
using Xunit;
using static Skills.SkillType;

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
            Assert.Equal(skill is not (None or All),
                cfg.Contains("\n" + skill + " = 1\n"));

        Load("[Emotes]\nVibe = Swords\n");
        Assert.Contains("\nVibe = Swords\n", File.ReadAllText(CfgPath));
    }

    [Fact]
    public void EmoteTrainsMappedSkillsOncePerFullSecond()
    {
        Load("[BaseRates]\nJump = 0\n");
        player.StartEmote("Dance");
        // 0.7 + 0.7 grants once and leaves 0.4, which the third 0.7 carries to a second grant.
        Frames(3, 0.7f);
        Assert.Equal(4f, player.SkillPoints[Dodge]);
        Assert.False(player.SkillPoints.ContainsKey(Jump));

        // The 0.8 s left is dropped when the emote stops.
        Frames(1, 0.7f);
        player.StopEmote();
        Frames(1, 0.7f);
        player.StartEmote("Dance");
        Frames(1, 0.7f);
        Assert.Equal(4f, player.SkillPoints[Dodge]);

        Plugin.Enabled.Value = false;
        Frames(2, 1f);
        Assert.Equal(4f, player.SkillPoints[Dodge]);
    }

    [Fact]
    public void ChairTrainsSitSkillsWhileTheLocalPlayerIsSeated()
    {
        Load();
        var chair = new Chair();
        // A press by a Humanoid that is not the local player seats nobody; the player pressed
        // before it became the local one, so it is attached without being seated, and a hold
        // then seats nobody either.
        Player.m_localPlayer = new Player();
        chair.Interact(player, false, false);
        Player.m_localPlayer = player;
        Assert.False(chair.Interact(player, true, false));
        Frames(2, 1f);
        Assert.Empty(player.SkillPoints);

        Assert.True(chair.Interact(player, false, false));
        Frames(2, 1f);
        Assert.Equal(4f, player.SkillPoints[Cooking]);
        Assert.Equal(4f, player.SkillPoints[Ride]);

        player.StartEmote("Wave");
        Frames(1, 1f);
        Assert.Equal(2f, player.SkillPoints[Polearms]);
        Assert.Equal(4f, player.SkillPoints[Cooking]);

        player.StopEmote();
        Plugin.ChairCountsAsSit.Value = false;
        Frames(2, 1f);
        Plugin.ChairCountsAsSit.Value = true;
        player.AttachStop();
        Frames(2, 1f);
        Assert.Equal(4f, player.SkillPoints[Cooking]);
    }

    [Fact]
    public void ConfigEditsRebuildTheMapWithoutARestart()
    {
        Plugin plugin = Load();
        var output = new StringWriter();
        Console.SetOut(output);
        var emoteEntries = (Dictionary<string, ConfigEntry<string>>)typeof(Plugin)
            .GetField("emoteEntries", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(plugin);
        emoteEntries["Wave"].Value = "Fists, Block, riding, wood cutting, Flying, None, All";
        Assert.Equal(new[] { Unarmed, Blocking, Ride, WoodCutting }, Plugin.EmoteMap["wave"]);
        foreach (string name in new[] { "Flying", "None", "All" })
            Assert.Contains("'" + name + "'", output.ToString());

        File.WriteAllText(CfgPath, "[Emotes]\nWave = Flying\n");
        plugin.Config.Reload();
        Assert.False(Plugin.EmoteMap.ContainsKey("wave"));
    }
}
