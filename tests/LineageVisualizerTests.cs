/*
 * Tests the mod against the host of the stubs. The plug-in is loaded once, and then each test
 * builds rooms, enters them through the camera and checks the lineage markers that appear, along
 * with their sprites, labels, alpha and the Bloom layer. Helpers build lineages from flat waypoint
 * triples, enter a room, run frames of update then draw, and read back a marker's sprite leaser.
 * Console output is captured so tests can look for log lines. Options values and the held key are
 * static, so tests that change them set them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using LineageVisualizer;
using Menu.Remix.MixedUI;
using UnityEngine;
using Xunit;

public class LineageVisualizerTests
{
    /// <summary>
    /// Every Console line, including Debug.Log, lands here from the static constructor on, and each
    /// test's constructor empties it so a test sees only its own output.
    /// </summary>
    static readonly StringWriter log = new StringWriter();
    static readonly BepInPlugin plugin;
    static readonly string modsInitLog;
    /// <summary>
    /// xUnit makes a new instance for each test, so the game, camera and player are fresh each
    /// time, while the static plug-in and log are shared.
    /// </summary>
    readonly RainWorldGame game = new RainWorldGame();
    readonly RoomCamera camera = new RoomCamera();
    readonly Player player = new Player();

    // The plug-in is loaded once, as BepInEx does, and the game then initialises its mods.
    static LineageVisualizerTests()
    {
        Console.SetOut(log);
        // Single, not First, so loading fails if the assembly holds no plug-in type or more than
        // one.
        Type pluginType = typeof(Options).Assembly.GetTypes().Single(t => t.GetCustomAttribute<BepInPlugin>() != null);
        plugin = pluginType.GetCustomAttribute<BepInPlugin>();
        pluginType.GetMethod("Awake").Invoke(Activator.CreateInstance(pluginType, true), null);
        new RainWorld().OnModsInit();
        // This is read before any constructor clears the log, so it keeps what Awake and the
        // OnModsInit hooks printed.
        modsInitLog = log.ToString();
    }

    public LineageVisualizerTests()
    {
        // The world must point back at the game, since Room.BeingViewed and AddObject reach the
        // cameras through it.
        game.world = new World { game = game };
        game.cameras.Add(camera);
        log.GetStringBuilder().Clear();
    }

    // A lineage with a creature per type, through the rooms given as (room, tile x, tile y) triples.
    World.Lineage AddLineage(int stage, int[] types, params int[] waypoints)
    {
        // Chunk(3) cuts the flat list into triples, so 4, 1, 1, 5, 3, 4 gives room 4 at tile (1,
        // 1) and room 5 at tile (3, 4), and a length not divisible by 3 throws on the short last
        // chunk. Each creature gets spawn data {} and chance 0.5, which the expected label texts
        // rely on.
        World.Lineage lineage = new World.Lineage
        {
            currentStage = stage,
            creatureTypes = types,
            spawnData = types.Select(t => "{}").ToArray(),
            progressionChances = types.Select(t => 0.5f).ToArray(),
            waypoints = waypoints.Chunk(3).Select(w => new Waypoint { room = w[0], pos = new WorldCoordinate { x = w[1], y = w[2] } }).ToArray()
        };
        game.world.regionLineages.Add(lineage);
        return lineage;
    }

    LineageSprite Enter(int index, params Player[] players)
    {
        // A new Room is made on each call, so re-entering an index gives a room with no earlier
        // markers.
        Room room = new Room(game.world, index);
        room.PlayersInRoom.AddRange(players);
        camera.ChangeRoom(room, 0);
        // SingleOrDefault gives null when the room got no LineageSprite and throws if it got more
        // than one.
        return room.cosmeticSprites.OfType<LineageSprite>().SingleOrDefault();
    }

    void Frames(int n, float x = 1000, float y = 1000)
    {
        // Only this test's player moves, while other players passed to Enter keep their own
        // positions.
        player.mainBodyChunk.pos = new Vector2(x, y);
        for (; n > 0; n--)
        {
            camera.room.Update();
            camera.DrawUpdate(1f);
        }
    }

    /// <summary>
    /// A name's index is its place in a list shared by all tests, so it depends on which test
    /// registered the name first.
    /// </summary>
    static int Type(string name) => new CreatureTemplate.Type(name, true).index;

    FSprite[] Sprites(LineageSprite ln) => camera.spriteLeasers.Single(l => l.drawableObject == ln).sprites;

    /// <summary>
    /// Every sprite and label must be within 0.06 of the expected alpha, so fades need not land
    /// exactly.
    /// </summary>
    void AssertAlphas(LineageSprite ln, double alpha) => Assert.All(Sprites(ln).Concat<FNode>(ln.labels), n => Assert.Equal(alpha, n.alpha, 0.06));

    /// <summary>
    /// ReturnFContainer creates the layer on first use, so this is empty rather than missing when
    /// nothing was drawn.
    /// </summary>
    List<FNode> Bloom => camera.ReturnFContainer("Bloom").children;

    [Fact]
    public void LoadAndRegister()
    {
        Assert.Equal(("dorteria.lineage_visualizer", "Lineage Visualizer", "1.0"), (plugin.GUID, plugin.Name, plugin.Version));
        Assert.IsType<Options>(MachineConnector.GetRegisteredOI(plugin.GUID));
        // The original OnModsInit prints this line, so finding it shows that the hook chain
        // reached orig.
        Assert.Contains("Mods initialized", modsInitLog);
        Assert.Equal((false, KeyCode.L, 150f), (Options.showAll.Value, Options.showButton.Value, Options.detectionDist.Value));
    }

    [Fact]
    public void OptionsScreenAndValidationString()
    {
        OptionInterface oi = MachineConnector.GetRegisteredOI(plugin.GUID);
        oi.Initialize();
        UIelement[] items = Assert.Single(oi.Tabs).items.ToArray();
        Assert.Equal(new[] { "Config options", "Show all lineages", "Showing button", "Detection distance" }, items.OfType<OpLabel>().Select(l => l.text));
        Assert.Equal(new ConfigurableBase[] { Options.showAll, Options.showButton, Options.detectionDist }, items.OfType<UIconfig>().Select(c => c.cfg));
        Assert.Equal(Options.detectionDist.info.description, Assert.IsType<OpFloatSlider>(items[5]).description);
        Assert.Equal(1000f, ((ConfigAcceptableRange<float>)Options.detectionDist.info.acceptable).max);
        // The string holds the GUID and version, then T or F for showAll, the key name and the
        // distance.
        Assert.Equal("[dorteria.lineage_visualizer v1.0] F L 150", oi.ValidationString());
        // Options values are static, and the finally restores the defaults that other tests
        // expect, even when an assertion here fails.
        try
        {
            oi.config.configurables["showAll"].Load("true");
            oi.config.configurables["showButton"].Load("K");
            oi.config.configurables["detectionDist"].Load("300");
            Assert.Equal("[dorteria.lineage_visualizer v1.0] T K 300", oi.ValidationString());
        }
        finally
        {
            (Options.showAll.Value, Options.showButton.Value, Options.detectionDist.Value) = (false, KeyCode.L, 150f);
        }
    }

    [Fact]
    public void RoomEntryAddsAMarkerAtTheFirstWaypointAndClearsTheRoomLeft()
    {
        // Room 5 appears twice, at tiles (3, 4) and (7, 7). The marker is expected at the first
        // one, 20 units per tile, giving (60, 80). The second lineage lies only in room 4, so room
        // 5 gets one marker.
        World.Lineage lineage = AddLineage(1, new[] { Type("Vulture"), -1 }, 4, 1, 1, 5, 3, 4, 5, 7, 7, 6, 2, 2);
        AddLineage(0, new[] { -1 }, 4, 2, 2);
        LineageSprite ln = Enter(5);
        Assert.DoesNotContain("Destroyed", log.ToString());
        // Four labels are expected for two creatures, two per creature.
        Assert.Equal((lineage, 1, 60f, 80f, 4), (ln.lineage, ln.stage, ln.pos.x, ln.pos.y, ln.labels.Length));
        LineageSprite next = Enter(6);
        Assert.Contains("Destroyed", log.ToString());
        Assert.True(ln.slatedForDeletetion);
        // ChangeRoom only takes leaser sprites out of their containers, so Bloom holding just the
        // new marker's nodes means the old marker's labels were removed as well.
        Assert.Equal(Sprites(next).Concat<FNode>(next.labels), Bloom);
    }

    [Fact]
    public void MarkerDrawsIconsLabelsAndRing()
    {
        // Room 1 at tile (10, 5) puts the marker at (200, 100), and stage 2 points at the third
        // creature.
        AddLineage(2, new[] { Type("GreenLizard"), -1, Type("RedLizard") }, 1, 10, 5);
        LineageSprite ln = Enter(1, player);
        Frames(1);
        FSprite[] s = Sprites(ln);
        // The -1 creature is expected to get Futile_White rather than a Kill_ icon.
        Assert.Equal(("Kill_GreenLizard", "Futile_White", "Futile_White", "LizardBubble7"), (s[0].element, s[1].element, s[4].element, s[7].element));
        // The icons sit 40 apart around the marker, at 140, 100 and 60. The next three sprites are
        // copies one unit left and up. The last two, scaled 2, ring the stage-2 icon at y 60.
        Assert.Equal(new[] { (200f, 140f), (200f, 100f), (200f, 60f), (199f, 141f), (199f, 101f), (199f, 61f), (200f, 60f), (199f, 61f) }, s.Select(x => (x.x, x.y)));
        Assert.Equal((Menu.Menu.MenuRGB(Menu.Menu.MenuColors.MediumGrey), Color.red, 2f, 2f), (s[4].color, s[7].color, s[6].scale, s[7].scale));
        // Each label is the type name, or NONE for -1, then the spawn data, with the chance on a
        // second line.
        Assert.Equal(new[] { "GreenLizard {}\nChance: 0.5", "NONE {}\nChance: 0.5" }, ln.labels.Take(2).Select(l => l.text));
        // Labels sit 20 to the right of their icon, and the second set of labels is offset like
        // the sprite copies.
        Assert.Equal((220f, 140f, 219f, 141f), (ln.labels[0].x, ln.labels[0].y, ln.labels[3].x, ln.labels[3].y));
        // Bloom is expected to hold all sprites, then all labels, in that order.
        Assert.Equal(s.Concat<FNode>(ln.labels), Bloom);
    }

    [Fact]
    public void RevealFollowsPlayersKeyAndShowAll()
    {
        // One creature lies in rooms 1, 2 and 3, each at tile (10, 5), so the marker is at (200,
        // 100) in each room.
        AddLineage(0, new[] { -1 }, 1, 10, 5, 2, 10, 5, 3, 10, 5);
        // The extra player stays at (0, 0), about 224 units from the marker, which is more than
        // the default detectionDist of 150.
        LineageSprite ln = Enter(1, new Player(), player);
        // Expected alphas: 0.5 with the player on the marker, 1 at 120 units away, and 0.5 again
        // after 10 frames at (1000, 1000).
        Frames(20, 200, 100);
        AssertAlphas(ln, 0.5);
        Frames(20, 320, 100);
        AssertAlphas(ln, 1);
        Frames(10);
        AssertAlphas(ln, 0.5);
        // L is the default showButton, and it is released right after because Input.held is
        // static.
        Input.held = KeyCode.L;
        Frames(10);
        Input.held = KeyCode.None;
        AssertAlphas(ln, 1);
        // This drops the idle player so that only the unconscious one remains, and alpha is
        // expected to stay 1.
        ln.room.PlayersInRoom.RemoveAt(0);
        player.Consious = false;
        Frames(10);
        AssertAlphas(ln, 1);
        player.Consious = true;
        ln = Enter(2);
        Frames(1);
        // Room 2 has no players, and the first sprite's x is expected to stay 0 instead of moving
        // to 200.
        Assert.Equal(0f, Sprites(ln)[0].x);
        Options.showAll.Value = true;
        try
        {
            // With showAll on, alpha is expected to be 1 even though the player is far away at
            // (1000, 1000).
            ln = Enter(3, player);
            Frames(5);
            AssertAlphas(ln, 1);
        }
        finally
        {
            Options.showAll.Value = false;
        }
    }

    [Fact]
    public void MarkerInARoomNoLongerViewedDestroysItself()
    {
        AddLineage(0, new[] { -1 }, 1, 10, 5);
        LineageSprite ln = Enter(1, player);
        Room room = ln.room;
        // Setting the room directly skips ChangeRoom and its hooks, so the leaser and its sprites
        // stay with the camera.
        camera.room = null;
        room.Update();
        // The marker is expected to slate itself once no camera views its room, and Room.Update
        // then drops it from the list.
        Assert.Empty(room.cosmeticSprites);
        // The labels are expected to be gone already, while the sprites stay until the next draw.
        Assert.Equal(Sprites(ln), Bloom);
        camera.DrawUpdate(1f);
        // The draw step is expected to clear the rest, as the base DrawSprites does for a slated
        // object.
        Assert.Empty(Bloom);
    }
}
