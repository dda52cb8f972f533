// Stand-in for the game's classes that the plug-in touches: its skills and emotes, the player, who
// does emotes, sits and gains skill points, and the chair that seats the player.
using System.Collections.Generic;

public class Skills
{
    public enum SkillType
    {
        None, Swords, Knives, Clubs, Polearms, Spears, Blocking, Axes, Bows, ElementalMagic,
        BloodMagic, Unarmed, Pickaxes, WoodCutting, Crossbows, Jump, Sneak, Run, Swim, Fishing,
        Cooking, Farming, Crafting, Ride, Dodge, All
    }
}

public enum Emotes
{
    Vibe, Dance, Sit, Kneel, Relax, Rest, Headbang, Toast, ThumbsUp, Cower, Challenge, Roar, Flex,
    Point, Wave, Bow, Shrug, Cry, Despair, Cheer, BlowKiss, LoveYou, NoNoNo, ComeHere, Laugh, Count
}

public class Humanoid : UnityEngine.MonoBehaviour
{
}

public class Player : Humanoid
{
    public static Player m_localPlayer;
    // Lower-case name of the emote last started.
    public static string LastEmote;

    public readonly Dictionary<Skills.SkillType, float> SkillPoints = new Dictionary<Skills.SkillType, float>();
    bool inEmote;
    internal bool attached;

    public bool InEmote() => inEmote;

    public bool IsAttached() => attached;

    public void RaiseSkill(Skills.SkillType skill, float value) =>
        SkillPoints[skill] = SkillPoints.GetValueOrDefault(skill) + value;

    public void StartEmote(string emote)
    {
        LastEmote = emote.ToLowerInvariant();
        inEmote = true;
    }

    public void StopEmote() => inEmote = false;

    public void AttachStop() => attached = false;

    // The engine calls this once a frame.
    void Update()
    {
    }
}

public class Chair
{
    // A press seats the player; a hold does nothing.
    public bool Interact(Humanoid human, bool hold, bool alt)
    {
        if (hold) return false;
        if (human is Player player) player.attached = true;
        return true;
    }
}
