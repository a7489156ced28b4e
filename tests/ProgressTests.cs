using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
    [Fact]
    public void EnoughXpLevelsUpWithTheTableStats()
    {
        Team();
        PlayerCharacter tal = PlayerTeam.Instance.Taltaren;
        Assert.Equal(1, tal.Level);
        Assert.Equal(64, tal.MaxHitpoints);

        tal.CurrentXp = 35;

        Assert.Equal(2, tal.Level);
        Assert.Equal(72, tal.MaxHitpoints);
        Assert.Equal(72, tal.Hitpoints);
        Assert.Equal(15, tal.CombatChallengeData.Speed);
        Assert.Equal(5f / 60f, tal.ExperiencePercent, 4);
        Assert.Equal(27, PlayerTeam.Instance.Tlob.MaxHitpoints);
    }
}
