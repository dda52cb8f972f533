/*
 * Trains skills while the local player emotes or sits: a chair postfix flags a successful sit, and
 * the Player update postfix maps the current emote to skills and raises each by base rate times
 * multiplier once per accumulated second.
 */
using HarmonyLib;
using UnityEngine;

namespace EmoteSkills;

[HarmonyPatch(typeof(Chair), "Interact")]
static class ChairInteractPatch
{
    internal static bool Seated;

    static void Postfix(bool __result, Humanoid __0)
    {
        if (__result && __0 != null && __0 == Player.m_localPlayer)
            Seated = true;
    }
}

[HarmonyPatch(typeof(Player), "Update")]
static class PlayerUpdatePatch
{
    static float timer;

    static void Postfix(Player __instance)
    {
        if (__instance != Player.m_localPlayer) return;

        // Leaving the chair clears the flag, and this must run before the emote is chosen.
        if (ChairInteractPatch.Seated && !__instance.IsAttached())
            ChairInteractPatch.Seated = false;

        string emote = null;
        if (__instance.InEmote())
            emote = Player.LastEmote;
        else if (ChairInteractPatch.Seated && Plugin.ChairCountsAsSit.Value)
            emote = "sit";

        // Any miss resets the timer; map keys are lowercase, so emote names match only in
        // lowercase.
        if (!Plugin.Enabled.Value || emote == null ||
            !Plugin.EmoteMap.TryGetValue(emote,
                out System.Collections.Generic.List<Skills.SkillType> skills))
        {
            timer = 0f;
            return;
        }

        timer += Time.deltaTime;
        // Subtracting keeps the remainder: 0.4s frames grant at 1.2 and carry 0.2.
        if (timer < 1f) return;
        timer -= 1f;
        float multiplier = Plugin.Multiplier.Value;
        foreach (Skills.SkillType skill in skills)
        {
            if (Plugin.BaseRates.TryGetValue(skill, out float rate) &&
                rate * multiplier > 0f)
                __instance.RaiseSkill(skill, rate * multiplier);
        }
    }
}
