using UnityEngine;

/// <summary>
/// The free-for-all shrine: the team shrine's rules with no team, so anyone may place a fish and
/// take the special fish.
/// </summary>
public class FFAShrine : ShrineDetectFish
{
    public override bool SameTeam(MovePlayer moveScript)
    {
        return true;
    }

    public void GivethFishForAll(PlayerHasFishManager fishScript)
    {
        GivethFish(fishScript);
    }
}
