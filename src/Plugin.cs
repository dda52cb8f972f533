/*
 * Reads the plugin's settings and turns them into the lookup tables that the emote patches read
 * each frame. Awake binds the general switches, one skill list per emote and one base rate per
 * trainable skill, then builds the tables and applies the Harmony patches. On any setting change
 * or config reload, Rebuild reparses every entry into fresh dictionaries and swaps them in whole
 * rather than editing the live ones.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;

namespace EmoteSkills;

[BepInPlugin(Guid, "EmoteSkills", "2.0.0")]
public class Plugin : BaseUnityPlugin
{
    public const string Guid = "EmoteSkills";

    // Used only on the very first run, to fill the config with something.
    // Edit the .cfg afterwards; this list is never applied again.
    static readonly Dictionary<string, string> Presets = new Dictionary<string, string>
    {
        { "Vibe", "Run, Farming, Crafting" },
        { "Dance", "Jump, Dodge" },
        { "Sit", "Cooking, Riding" },
        { "Kneel", "Sneak, Block" },
        { "Relax", "Fishing" },
        { "Rest", "Swim" },
        { "Headbang", "Fists, Pickaxes, WoodCutting" },
        { "Toast", "Cooking" },
        { "ThumbsUp", "Crafting" },
        { "Cower", "Block" },
        { "Challenge", "Swords" },
        { "Roar", "Axes" },
        { "Flex", "Clubs" },
        { "Point", "Spears" },
        { "Wave", "Polearms" },
        { "Bow", "Bows" },
        { "Shrug", "Crossbows" },
        { "Cry", "Knives" },
        { "Despair", "Pickaxes" },
        { "Cheer", "WoodCutting" },
        { "BlowKiss", "ElementalMagic" },
        { "LoveYou", "BloodMagic" },
        { "NoNoNo", "Block" },
        { "ComeHere", "ElementalMagic, BloodMagic" },
        { "Laugh", "Swim, Dodge" }
    };

    // Friendly names the game's own enum doesn't use.
    static readonly Dictionary<string, Skills.SkillType> Aliases =
        new Dictionary<string, Skills.SkillType>(StringComparer.OrdinalIgnoreCase)
        {
            { "Fists", Skills.SkillType.Unarmed },
            { "Block", Skills.SkillType.Blocking },
            { "Riding", Skills.SkillType.Ride }
        };

    /// <summary>
    /// Per-emote config entries keyed by the enum name as written; Rebuild reads their current
    /// text.
    /// </summary>
    readonly Dictionary<string, ConfigEntry<string>> emoteEntries =
        new Dictionary<string, ConfigEntry<string>>();
    readonly Dictionary<Skills.SkillType, ConfigEntry<float>> rateEntries =
        new Dictionary<Skills.SkillType, ConfigEntry<float>>();

    internal static ConfigEntry<bool> Enabled;
    internal static ConfigEntry<float> Multiplier;
    internal static ConfigEntry<bool> ChairCountsAsSit;

    /// <summary>
    /// Maps a lowercased emote name to its parsed skills; only emotes with at least one valid skill
    /// appear, so a lookup miss means no training.
    /// </summary>
    internal static Dictionary<string, List<Skills.SkillType>> EmoteMap =
        new Dictionary<string, List<Skills.SkillType>>();
    internal static Dictionary<Skills.SkillType, float> BaseRates =
        new Dictionary<Skills.SkillType, float>();

    void Awake()
    {
        Enabled = Config.Bind("General", "Enabled", true,
            "Turn emote skill training on or off.");
        Multiplier = Config.Bind("General", "EmoteMultiplier", 2f,
            "Emotes train skills at this multiple of the skill's normal " +
            "rate in [BaseRates]. 2 = twice as fast as doing the real " +
            "action, 1 = the same.");
        ChairCountsAsSit = Config.Bind("General", "ChairCountsAsSit", true,
            "Sitting in a chair, bench or throne trains the same skills " +
            "as the Sit emote.");

        foreach (string emote in Enum.GetNames(typeof(Emotes)))
        {
            // The Count name is skipped, so it gets no config entry.
            if (emote == "Count") continue;
            // Emotes without a preset get an empty default, which trains nothing.
            Presets.TryGetValue(emote, out string preset);
            emoteEntries[emote] = Config.Bind("Emotes", emote, preset ?? "",
                "Skills trained while doing the " + emote + " emote, " +
                "comma-separated (e.g. Run, Jump). Empty = none. Short " +
                "emotes only count while they play.");
        }

        foreach (Skills.SkillType skill in
                 Enum.GetValues(typeof(Skills.SkillType)))
        {
            // None and All are not trainable skills, so they get no rate entry.
            if (skill == Skills.SkillType.None || skill == Skills.SkillType.All) continue;
            // Every rate defaults to 1, so with the default multiplier of 2 an emote gives 2
            // points per second.
            rateEntries[skill] = Config.Bind("BaseRates", skill.ToString(),
                1f,
                "Base skill points per second for emotes, matching the " +
                "game's usual 1 per second or per action. Emotes give " +
                "this times EmoteMultiplier.");
        }

        // Building before patching means the first Player update already sees the configured
        // tables.
        Rebuild();
        // Any single setting change rebuilds everything, not only the entry that changed.
        Config.SettingChanged += (s, e) => Rebuild();
        Config.ConfigReloaded += (s, e) => Rebuild();
        new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);
    }

    void Rebuild()
    {
        var map = new Dictionary<string, List<Skills.SkillType>>();
        foreach (var pair in emoteEntries)
        {
            List<Skills.SkillType> skills = new List<Skills.SkillType>();
            // Example: " Run,, jump " splits into three pieces; trimming drops the empty one, and
            // case-insensitive parsing accepts jump.
            foreach (string raw in pair.Value.Value.Split(','))
            {
                string name = raw.Trim();
                if (name.Length == 0) continue;
                // Unknown names are logged and dropped; the other skills of that emote still
                // count.
                if (TryParseSkill(name, out Skills.SkillType skill))
                    skills.Add(skill);
                else
                    Logger.LogWarning("Unknown skill '" + name +
                        "' for emote " + pair.Key);
            }
            // An emote whose list ends up empty is left out, so the patch treats it as not
            // training.
            if (skills.Count > 0)
                map[pair.Key.ToLowerInvariant()] = skills;
        }

        var rates = new Dictionary<Skills.SkillType, float>();
        foreach (var pair in rateEntries)
            rates[pair.Key] = pair.Value.Value;

        EmoteMap = map;
        BaseRates = rates;
    }

    static bool TryParseSkill(string name, out Skills.SkillType skill)
    {
        // Aliases are tried first and ignore case, so fists gives Unarmed.
        if (Aliases.TryGetValue(name, out skill)) return true;
        try
        {
            // Spaces are removed and case is ignored, so Wood Cutting parses as WoodCutting.
            skill = (Skills.SkillType)Enum.Parse(
                typeof(Skills.SkillType), name.Replace(" ", ""), true);
            // Parsed None or All is refused, matching the skills that got no rate entry.
            return skill != Skills.SkillType.None && skill != Skills.SkillType.All;
        }
        catch (ArgumentException)
        {
            // Enum.Parse throws ArgumentException for unknown names, which becomes a false result
            // here.
            return false;
        }
    }
}
