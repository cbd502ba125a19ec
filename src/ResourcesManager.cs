/*
 * Lazily created plain singleton that loads prefabs and sprites from Resources. Sprite types
 * listed in altasTypes are read from a SpriteAtlas that is loaded once per type and cached. Other
 * types load a single sprite from a path built by concatenation. The SpriteType constants are
 * folder prefixes ending in '/', and the atlas path is derived from that prefix.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.U2D;

public class ResourcesManager
{
    private static volatile ResourcesManager instance;
    /// <summary>
    /// Atlas cache keyed by the SpriteType prefix; entries are never removed.
    /// </summary>
    private Dictionary<string, SpriteAtlas> loadedAtlas = new Dictionary<string, SpriteAtlas>();

    public static ResourcesManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Created on first access of Instance.
                instance = new ResourcesManager();
            }

            return instance;
        }
    }
    public GameObject getPrefab(string prefabsName)
    {
        // Resources.Load returns null for a missing path, and the as cast then yields null.
        return Resources.Load("Prefabs/" + prefabsName) as GameObject;
    }
    public GameObject getCharPrefab(string charid)
    {
        return Resources.Load("char/charpref/" + charid) as GameObject;
    }

    public Sprite getSprite(string type, string name)
    {
        if (!altasTypes.Contains(type))
        {
            // Example: getSprite(SpriteType.CharImg, "a01") loads "char/charimg/a01".
            return Resources.Load<Sprite>(type + name);
        }
        else
        {
            SpriteAtlas atlas;
            if (!loadedAtlas.TryGetValue(type, out atlas))
            {
                // Drops the trailing '/': for example, "char/charhead/" becomes
                // "sprites/char/charhead".
                atlas = Resources.Load<SpriteAtlas>("sprites/" + (type.Substring(0, type.Length - 1)));
                loadedAtlas.Add(type, atlas);
            }
            Sprite sprite = atlas.GetSprite(name);
            // A missing sprite is logged and shown through the GameManager error popup, and null
            // is still returned to the caller.
            if (sprite == null)
            {
                Debug.LogError("资源不存在" + atlas.name + "|" + name);
                GameManager.Instance.ShowLogError("资源不存在" + atlas.name + "|" + name);
            }
            return sprite;
        }

    }

    /// <summary>
    /// Types listed here are served from atlases; CharImg, BattleBg, BanquetSprite and DialogBg are
    /// loaded as individual sprites.
    /// </summary>
    private static readonly string[] altasTypes = { SpriteType.CharCute,SpriteType.CharHead,SpriteType.BuffName,SpriteType.EquipmentImg,
    SpriteType.MapItemTxt,SpriteType.MapSelectBg,SpriteType.BattleSprite};//能用图集的都用图集
}


/// <summary>
/// Prefab names are relative to the Prefabs folder under Resources, as getPrefab builds the path.
/// </summary>
public class PrefabsName
{
    public const string CharHead = "CharHead";
    public const string SystemPoint = "SystemPoint";
}
public class SpriteType
{
    public const string CharImg = "char/charimg/";
    public const string CharHead = "char/charhead/";
    public const string CharCute = "char/charcute/";
    public const string EquipmentImg = "equipment/";
    public const string BattleBg = "battlebg/";
    public const string MapItemTxt = "scene/map/";
    public const string MapSelectBg = "scene/mapselect/";
    public const string BattleSprite = "scene/battle/";
    public const string BuffName = "effic/BuffName/";
    public const string BanquetSprite = "scene/banquet/";
    public const string DialogBg = "bg/";
}
public class GameResInfo
{
    public string Name;
    public string Url;
    public string Md5;
    public string type;
}
