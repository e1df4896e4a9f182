/*
 * Defines the game's data: the Params and NameParams assets, the serializable per-area and
 * modifier settings inside them, and the runtime Sailor, Ship and Modifier state built from them.
 * AreaExt maps an Area to its AreaParams so GameManager and AreaBehaviour can look up rates. Ship
 * builds its starting crew from Params.sailorInit, and ModifierParams stamps out timed Modifiers
 * that GameManager counts down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AreaExt
{
    /// <summary>
    /// Overload for a sailor's optional area; a null or unlisted value returns null.
    /// </summary>
    public static AreaParams getParams(this Area? area, in Params p)
    {
        switch (area)
        {
            case Area.Sails: return p.areas.sails;
            case Area.Navigation: return p.areas.navigation;
            case Area.Lookout: return p.areas.lookout;
            case Area.Galley: return p.areas.galley;
            case Area.Cabin: return p.areas.cabin;
            case Area.Rum: return p.areas.rum;
        }
        return null;
    }
    public static AreaParams getParams(this Area area, in Params p)
    {
        switch (area)
        {
            case Area.Sails: return p.areas.sails;
            case Area.Navigation: return p.areas.navigation;
            case Area.Lookout: return p.areas.lookout;
            case Area.Galley: return p.areas.galley;
            case Area.Cabin: return p.areas.cabin;
            case Area.Rum: return p.areas.rum;
        }
        return null;
    }
}
[Serializable]
public class AreaParams
{
    public float distancePerEfficiencySecond;
    public float moralePerSecond;
    public bool charismaShare;
    public float eventDistPerEfficiencySecond;

    /// <summary>
    /// The base returns the fixed rate and ignores both the ship and delta.
    /// </summary>
    public virtual float getMoralePerSecond(Ship s, float delta)
    {
        return moralePerSecond;
    }

    public virtual float getDistancePerEfficiencySecond()
    {
        return distancePerEfficiencySecond;
    }
}

[Serializable]
public class GalleyAreaParams : AreaParams
{
    /// <summary>
    /// Only the galley carries these; GameManager applies them while a galley sailor is running and
    /// food remains.
    /// </summary>
    public float globalFoodUsageMultiplier;
    public float globalMoraleMultiplier;
}
public class Modifier
{
    /// <summary>
    /// Seconds left, counted down by scaled delta in GameManager and removed at zero or below.
    /// </summary>
    public float timeLeft;
    public ModifierParams type;
}

[Serializable]
public class ModifierParams
{
    public string name;
    public string description;
    public float effMod;
    public float duration;

    /// <summary>
    /// Each call makes a new Modifier with the full duration, so stacked modifiers expire
    /// independently while sharing one type.
    /// </summary>
    public Modifier genModifier()
    {
        return new Modifier()
        {
            type = this,
            timeLeft = this.duration
        };
    }
}

public class Sailor
{
    public float morale;
    public float charisma;
    public string name;
    public int face;
    public Sprite icon;
    /// <summary>
    /// Null for a hired sailor until an area accepts it in GameManager.PlaceSailor.
    /// </summary>
    public Area? currentArea;
    public List<Modifier> modifiers = new List<Modifier>();

    /// <summary>
    /// Starting crew: charisma is drawn between charismaMin and charismaMax, and the area comes
    /// from sailorInit.
    /// </summary>
    public Sailor(in SailorParams p, Area area)
    {
        morale = p.startingMorale;
        charisma = UnityEngine.Random.Range(p.charismaMin, p.charismaMax);
        name = genName(p.name);
        currentArea = area;
    }
    /// <summary>
    /// Hired sailor: charisma is the value drawn at the port, and no area is set.
    /// </summary>
    public Sailor(in SailorParams p, float cha)
    {
        morale = p.startingMorale;
        charisma = cha;
        name = genName(p.name);
    }

    /// <summary>
    /// Morale times every modifier's effMod; morale 0.5 with one modifier of effMod 1.2 gives 0.6.
    /// </summary>
    public float getEfficiency()
    {
        float eff = morale;
        foreach(var m in modifiers)
        {
            eff *= m.type.effMod;
        }
        return eff;
    }

    private static string genName(in NameParams p)
    {
        return string.Format("{0} {1}", p.firstNames[UnityEngine.Random.Range(0, p.firstNames.Length)],
            p.lastNames[UnityEngine.Random.Range(0, p.lastNames.Length)]);
    }

    public string getDebugText()
    {
        // Argument 3 is the area, placed by index out of argument order.
        return string.Format("{0}'s (C:{1:#.###}, A:{3}) morale: {2:#.###}\n", name, charisma, morale, currentArea);
    }
}
public class Ship
{
    public float rum;
    public int gold;
    public float food;
    public float distance;
    public float eventDist;
    public float mutiny;
    public List<Sailor> sailors = new List<Sailor>();

    /// <summary>
    /// One sailor per entry of sailorInit, so that array sets the starting crew size and areas.
    /// </summary>
    public Ship(in Params p)
    {
        rum = p.startingRum;
        gold = p.startingGold;
        food = p.startingFood;
        foreach (var area in p.sailorInit)
        {
            sailors.Add(new Sailor(p.sailorInitParams, area));
        }
    }
}
[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/NameParams", order = 100)]
public class NameParams : ScriptableObject
{
    public string[] firstNames;
    public string[] lastNames;
}
public enum Area
{
    Sails,
    Navigation,
    Lookout,
    Galley,
    Cabin,
    Rum
}

[Serializable]
public class AreasParams
{
    public AreaParams sails;
    public AreaParams navigation;
    public AreaParams lookout;
    public GalleyAreaParams galley;
    public AreaParams cabin;
    public AreaParams rum;
}

[Serializable]
public class ModifiersParams
{
    public ModifierParams drankRum;
    public ModifierParams sailorKilled;
}

[Serializable]
public class SailorParams
{
    public float startingMorale;
    public float charismaMin;
    public float charismaMax;
    public NameParams name;
}

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/Params", order = 1)]
public class Params : ScriptableObject
{
    public AreasParams areas;
    public ModifiersParams modifiers;
    public Area[] sailorInit;
    public SailorParams sailorInitParams;
    public float startingRum;
    public int startingGold;
    public float startingFood;
    public float foodPerSailorSecond;
    public float noFoodMoralePenaltyPerSecond;
    /// <summary>
    /// Scales Time.deltaTime for the per-second rates in GameManager and for charisma sharing in
    /// AreaBehaviour.
    /// </summary>
    public float globalTimeMuliplier;
    public float charismaFactor;
    public float mutinyTheshold;
    public float mutinyMultiplier;
    public float mutinyDecay;
    public float goalDistance;
    public float portDistance;
    public float portDistanceMultPerPort;
    public float minDistToEvent;
    public float maxDistToEvent;
    public int eventGoldMin;
    public int eventGoldMax;
    public float eventMoraleBoost;
}
