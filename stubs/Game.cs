// Stand-in for the game: its rooms, camera, lineages and creature types, with the host steps that call the mod.
// Not the game's code.
using System.Collections.Generic;
using RWCustom;
using UnityEngine;

public class RainWorld
{
    public void OnModsInit() => On.RainWorld.Run(this, self => Debug.Log("Mods initialized"));
}

public class RainWorldGame
{
    public World world;
    public List<RoomCamera> cameras = new List<RoomCamera>();
}

public class World
{
    public RainWorldGame game;
    public List<Lineage> regionLineages = new List<Lineage>();

    public class Lineage
    {
        public int[] creatureTypes;
        public string[] spawnData;
        public float[] progressionChances;
        public int currentStage;
        public Waypoint[] waypoints;
    }
}

public struct Waypoint
{
    public int room;
    public WorldCoordinate pos;
}

public struct WorldCoordinate
{
    public int x, y;

    public IntVector2 Tile => new IntVector2(x, y);
}

public class AbstractRoom
{
    public int index;
}

public class Room
{
    public World world;
    public AbstractRoom abstractRoom;
    public List<CosmeticSprite> cosmeticSprites = new List<CosmeticSprite>();
    public List<Player> PlayersInRoom = new List<Player>();

    public Room(World world, int index)
    {
        this.world = world;
        abstractRoom = new AbstractRoom { index = index };
    }

    public bool BeingViewed => world.game.cameras.Exists(c => c.room == this);

    public void AddObject(CosmeticSprite obj)
    {
        obj.room = this;
        cosmeticSprites.Add(obj);
        foreach (RoomCamera camera in world.game.cameras)
            if (camera.room == this)
                camera.spriteLeasers.Add(new RoomCamera.SpriteLeaser(obj, camera));
    }

    // The room's update step.
    public void Update()
    {
        foreach (CosmeticSprite obj in cosmeticSprites.ToArray())
            obj.Update(true);
        cosmeticSprites.RemoveAll(obj => obj.slatedForDeletetion);
    }
}

public struct RoomPalette
{
    public Color blackColor;
}

public class RoomCamera
{
    public Room room;
    public RoomPalette currentPalette = new RoomPalette { blackColor = new Color(0, 0, 0) };
    public List<SpriteLeaser> spriteLeasers = new List<SpriteLeaser>();
    private readonly Dictionary<string, FContainer> containers = new Dictionary<string, FContainer>();

    public FContainer ReturnFContainer(string layer) => containers.TryGetValue(layer, out FContainer c) ? c : containers[layer] = new FContainer();

    public void ChangeRoom(Room newRoom, int cameraPosition) => On.RoomCamera.Run(this, newRoom, cameraPosition, (self, r, c) =>
    {
        // The camera stops drawing the room it leaves.
        foreach (SpriteLeaser sLeaser in spriteLeasers)
            foreach (FSprite sprite in sLeaser.sprites)
                sprite.RemoveFromContainer();
        spriteLeasers.Clear();
        room = r;
    });

    // The camera's draw step, with the camera at (0, 0).
    public void DrawUpdate(float timeStacker)
    {
        foreach (SpriteLeaser sLeaser in spriteLeasers.ToArray())
            sLeaser.drawableObject.DrawSprites(sLeaser, this, timeStacker, Vector2.zero);
    }

    public class SpriteLeaser
    {
        public CosmeticSprite drawableObject;
        public FSprite[] sprites;

        public SpriteLeaser(CosmeticSprite obj, RoomCamera rCam)
        {
            drawableObject = obj;
            obj.InitiateSprites(this, rCam);
        }
    }
}

public abstract class CosmeticSprite
{
    public Room room;
    public Vector2 pos;
    public bool slatedForDeletetion;

    public virtual void Update(bool eu)
    {
    }

    public abstract void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam);

    public virtual void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
    {
        if (slatedForDeletetion || room != rCam.room)
        {
            foreach (FSprite sprite in sLeaser.sprites)
                sprite.RemoveFromContainer();
            rCam.spriteLeasers.Remove(sLeaser);
        }
    }

    public abstract void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer);

    public virtual void Destroy() => slatedForDeletetion = true;
}

public class BodyChunk
{
    public Vector2 pos;
}

public class Player
{
    public bool Consious = true;
    public BodyChunk mainBodyChunk = new BodyChunk();
}

public class ExtEnumType
{
    public List<string> entries = new List<string>();

    public string GetEntry(int index) => entries[index];
}

// The game's extensible enum: values registered by name, each with its index.
public class ExtEnum<T>
{
    public static ExtEnumType values = new ExtEnumType();
    public readonly string value;
    public readonly int index;

    public ExtEnum(string value, bool register = false)
    {
        this.value = value;
        if (register && !values.entries.Contains(value))
            values.entries.Add(value);
        index = values.entries.IndexOf(value);
    }
}

public class CreatureTemplate
{
    public class Type : ExtEnum<Type>
    {
        public Type(string value, bool register = false) : base(value, register)
        {
        }
    }
}

public class AbstractPhysicalObject
{
    public enum AbstractObjectType
    {
        Creature
    }
}

public class IconSymbol
{
    public struct IconSymbolData
    {
        public CreatureTemplate.Type critType;
        public AbstractPhysicalObject.AbstractObjectType itemType;
    }
}

public static class CreatureSymbol
{
    /// <summary>
    /// The game takes each creature's icon name from its own table of types; here the name is made
    /// by joining Kill_ to the type name.
    /// </summary>
    public static string SpriteNameOfCreature(IconSymbol.IconSymbolData iconData) => "Kill_" + iconData.critType.value;

    /// <summary>
    /// The game gives each creature type its own set colour; here the colour is derived from the
    /// type's index.
    /// </summary>
    public static Color ColorOfCreature(IconSymbol.IconSymbolData iconData) => new Color(1f, iconData.critType.index * 0.3f % 1f, 0.5f);
}

namespace RWCustom
{
    public struct IntVector2
    {
        public int x, y;

        public IntVector2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 ToVector2() => new Vector2(x, y);
    }

    public static class Custom
    {
        public static string GetFont() => "font";
    }
}

namespace Menu
{
    public class Menu
    {
        public enum MenuColors
        {
            MediumGrey
        }

        public static Color MenuRGB(MenuColors color) => new Color(0.6f, 0.6f, 0.6f);
    }
}
