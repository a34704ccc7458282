using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class ProjectileTests
{
    static void Set(object target, string field, object value)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new System.MissingFieldException(field);
    }

    static GameObject ArrowPrefab(float damage)
    {
        GameObject arrow = Engine.MakePrefab(new GameObject("arrow"));
        arrow.AddComponent<SphereCollider>().radius = 0.1f;
        Transform holder = new GameObject("arrow_holder").transform;
        holder.parent = arrow.transform;
        TrailRenderer trail = new GameObject("trail").AddComponent<TrailRenderer>();
        trail.transform.parent = holder;
        DamageDataSO data = ScriptableObject.CreateInstance<DamageDataSO>();
        data.damageType = DamageType.ARROW;
        data.SetDamage(damage);
        Arrow script = arrow.AddComponent<Arrow>();
        Set(script, "m_damageDataSO", data);
        Set(script, "m_trail", trail);
        Set(script, "m_rotateToSpeed", holder);
        Set(script, "m_audioSource", arrow.AddComponent<AudioSource>());
        return arrow;
    }

    [Fact]
    public void ArrowShotAtAnEnemyTakesItsDamageOffOnce()
    {
        TestWorld.Fresh();
        Consts.Init();
        FactionsHepler.Init();
        GameSettings.SHOW_DAMAGED_UNITS_HEALTH = false;
        GameObject archerObject = Engine.MakePrefab(new GameObject("archer"));
        typeof(Game).GetField("m_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, archerObject.AddComponent<Game>());
        Agent archer = archerObject.AddComponent<Agent>();
        Conditions conditions = new GameObject("Conditions").AddComponent<Conditions>();
        conditions.baseConditions = new BaseConditions();
        conditions.baseConditions.m_ALIVE = ScriptableObject.CreateInstance<Condition>();
        conditions.baseConditions.m_DEAD = ScriptableObject.CreateInstance<Condition>();
        int hits = 0;
        archer.onDoDamage += (a, t) => hits++;

        GameObject orc = new GameObject("orc");
        orc.SetActive(false);
        orc.layer = Consts.LAYER_ENEMY_INT;
        orc.transform.position = new Vector3(10f, 0f, 0f);
        CapsuleCollider body = orc.AddComponent<CapsuleCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        AliveObject target = orc.AddComponent<AliveObject>();
        Set(target, "m_baseHealth", 100f);
        Set(target, "m_armorType", ArmorType.MEDIUM);
        Set(target, "m_faction", Factions.ORCS);
        Set(target, "m_needHealthbar", false);
        orc.SetActive(true);

        GameObject arrow = Object.Instantiate(ArrowPrefab(10f), new Vector3(0f, 1.2f, 0f), Quaternion.identity);
        arrow.GetComponent<BaseArrow>().Init(archer, orc.transform.position, Factions.PLAYER, 0f, new Vector3(30f, 1.5f, 0f));
        Engine.Step(60);

        Assert.Equal(90f, target.health);
        Assert.Equal(1, hits);
        Assert.Empty(Engine.LoggedErrors);
    }

    [Fact]
    public void TerrainHeightChekerPutsItsObjectOnTheSlope()
    {
        TestWorld.Fresh();
        TerrainData data = new TerrainData();
        data.heightmapResolution = 33;
        data.size = new Vector3(64f, 20f, 64f);
        float[,] heights = new float[33, 33];
        for (int z = 0; z < 33; z++)
            for (int x = 0; x < 33; x++)
                heights[z, x] = 0.5f * x / 32f + 0.25f * z / 32f;
        data.SetHeights(0, 0, heights);
        GameObject ground = new GameObject("Terrain");
        ground.transform.position = new Vector3(100f, 0f, 50f);
        ground.AddComponent<Terrain>().terrainData = data;

        GameObject torch = new GameObject("torch");
        torch.transform.position = new Vector3(124.5f, 30f, 60f);
        torch.AddComponent<TerrainHeightCheker>();
        Engine.Step(1);

        Assert.Equal(new Vector3(124.5f, 4.609375f, 60f), torch.transform.position);
    }
}
