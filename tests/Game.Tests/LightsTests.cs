using System.Reflection;
using UnityEngine;
using UnityEngine.AzureSky;
using UnityEngine.StandIn;
using Xunit;

public class LightsTests
{
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
    }

    [Fact]
    public void LanternBurnsAtNightAndGoesOutAtDay()
    {
        TestWorld.Fresh();
        new GameObject("LightsManager").AddComponent<LightsManager>();
        GameObject lantern = new GameObject("Lantern");
        GameObject flame = new GameObject("light");
        flame.transform.SetParent(lantern.transform);
        Set(lantern.AddComponent<Lantern>(), "m_light", flame);

        // The sky as SunAndMoon reaches it, and what its phase end calls: StatsGUI, Map (no save without a castle).
        new GameObject("PostProcess").AddComponent<DayNightPostProcessBlender>();
        GameObject sky = new GameObject("SunAndMoon");
        SunAndMoon sun = sky.AddComponent<SunAndMoon>();
        Set(sun, "m_azureTimeController", sky.AddComponent<AzureTimeController>());
        foreach (string material in new[] { "m_waterMaterial", "m_waterFoamMaterial", "m_houseMaterial", "m_cellAreaMaterial" })
        {
            Set(sun, material, new Material(Shader.Find("Standard")));
        }
        GameObject stats = new GameObject("StatsGUI");
        stats.AddComponent<DelayUpdateCallback>();
        stats.AddComponent<StatsGUI>();
        GameObject map = new GameObject("Map");
        map.SetActive(false);
        typeof(Map).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, map.AddComponent<Map>());

        Engine.Step(2);
        Assert.False(flame.activeSelf);

        // Game.NextPhase turns the clock.
        SunAndMoon.instance.NextPhase();
        Engine.Step(50);
        Assert.False(sun.isDay);
        Assert.True(flame.activeSelf);

        SunAndMoon.instance.NextPhase();
        Engine.Step(50);
        Assert.True(sun.isDay);
        Assert.False(flame.activeSelf);
        Assert.Empty(Engine.LoggedErrors);
    }
}
