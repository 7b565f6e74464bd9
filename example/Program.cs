// The start: does the host's part (BepInEx and the game) for the mod, then runs a scene file a step a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using LineageVisualizer;
using Menu.Remix.MixedUI;
using UnityEngine;

// Loads the mod's plug-in the way the host does, then reads the scene file named by the first
// argument and runs one command per line. All commands share one game and one camera, with rooms
// kept by index and players by name, so later lines act on what earlier ones built. The player and
// frames commands use the camera's current room, so a room line must come before them. Invariant
// culture makes numbers parse and print with a dot.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

// BepInEx finds the plug-in by its attribute, creates it and calls Awake.
Type pluginType = typeof(Options).Assembly.GetTypes().First(t => t.GetCustomAttribute<BepInPlugin>() != null);
BepInPlugin plugin = pluginType.GetCustomAttribute<BepInPlugin>();
pluginType.GetMethod("Awake").Invoke(Activator.CreateInstance(pluginType, true), null);
new RainWorld().OnModsInit();
// GetRegisteredOI gives null when nothing is registered under the GUID, and the set and options
// commands then fail on it.
OptionInterface oi = MachineConnector.GetRegisteredOI(plugin.GUID);
Console.WriteLine($"{plugin.GUID} \"{plugin.Name}\" v{plugin.Version}, options interface {(oi == null ? "not " : "")}registered");

RainWorldGame game = new RainWorldGame();
game.world = new World { game = game };
RoomCamera camera = new RoomCamera();
game.cameras.Add(camera);
Dictionary<int, Room> rooms = new Dictionary<int, Room>();
Dictionary<string, Player> players = new Dictionary<string, Player>();

foreach (string line in File.ReadLines(args[0]))
{
    string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (w.Length == 0 || w[0].StartsWith("#"))
        continue;
    switch (w[0])
    {
        case "set":
            // set KEY TEXT: the text goes through the configurable's Load, and an unknown key
            // throws KeyNotFoundException.
            oi.config.configurables[w[1]].Load(w[2]);
            break;
        case "lineage":
            // lineage STAGE, then words: a word with a colon is a creature TYPE:SPAWNDATA:CHANCE,
            // and one without is a waypoint ROOM,X,Y. For example, "1 4,3,4 Vulture:{}:0.5
            // NONE:{}:1" gives stage 1, one waypoint in room 4 at (3, 4), and two creatures, with
            // NONE becoming type -1.
            string[][] creatures = w.Skip(2).Where(s => s.Contains(':')).Select(s => s.Split(':')).ToArray();
            game.world.regionLineages.Add(new World.Lineage
            {
                currentStage = int.Parse(w[1]),
                waypoints = w.Skip(2).Where(s => !s.Contains(':')).Select(s => s.Split(',').Select(int.Parse).ToArray())
                    .Select(p => new Waypoint { room = p[0], pos = new WorldCoordinate { x = p[1], y = p[2] } }).ToArray(),
                creatureTypes = creatures.Select(c => c[0] == "NONE" ? -1 : new CreatureTemplate.Type(c[0], true).index).ToArray(),
                spawnData = creatures.Select(c => c[1]).ToArray(),
                progressionChances = creatures.Select(c => float.Parse(c[2])).ToArray()
            });
            break;
        case "room":
            int index = int.Parse(w[1]);
            // room N: rooms are kept by index, so coming back to one reuses its Room and its
            // sprites, and ChangeRoom runs through the hook chain.
            camera.ChangeRoom(rooms.TryGetValue(index, out Room room) ? room : rooms[index] = new Room(game.world, index), 0);
            break;
        case "player":
            Player player = players.TryGetValue(w[1], out Player p) ? p : players[w[1]] = new Player();
            // player NAME X Y [down]: the player leaves every known room before joining the
            // camera's current room, so each player is in at most one room.
            foreach (Room r in rooms.Values)
                r.PlayersInRoom.Remove(player);
            camera.room.PlayersInRoom.Add(player);
            player.mainBodyChunk.pos = new Vector2(float.Parse(w[2]), float.Parse(w[3]));
            player.Consious = w.Length < 5 || w[4] != "down";
            break;
        case "hold":
            // hold KEY: the key is parsed ignoring case and stays held over later frames until the
            // next hold line, and hold None releases it.
            Input.held = Enum.Parse<KeyCode>(w[1], true);
            break;
        case "frames":
            // frames N: each frame updates the room before drawing it, so a marker slated in
            // Update can lose its sprites in the same frame's draw.
            for (int i = int.Parse(w[1]); i > 0; i--)
            {
                camera.room.Update();
                camera.DrawUpdate(1f);
            }
            foreach (LineageSprite ln in camera.room.cosmeticSprites.OfType<LineageSprite>())
            {
                Console.WriteLine($"lineage sprite at ({ln.pos.x}, {ln.pos.y}), stage {ln.stage}");
                foreach (FSprite s in camera.spriteLeasers.First(l => l.drawableObject == ln).sprites)
                    Console.WriteLine($"  sprite {s.element} ({s.x}, {s.y}) alpha {s.alpha:0.00} colour {s.color.r:0.00} {s.color.g:0.00} {s.color.b:0.00}");
                foreach (FLabel l in ln.labels)
                    Console.WriteLine($"  label \"{l.text.Replace("\n", "\\n")}\" ({l.x}, {l.y}) alpha {l.alpha:0.00}");
            }
            Console.WriteLine($"Bloom container: {camera.ReturnFContainer("Bloom").children.Count} nodes");
            break;
        case "options":
            // options: Initialize builds the tabs, and each printed item shows its label text or
            // its configurable's key.
            oi.Initialize();
            foreach (UIelement item in oi.Tabs.SelectMany(tab => tab.items))
                Console.WriteLine($"  {item.GetType().Name} ({item.pos.x}, {item.pos.y}) {(item as OpLabel)?.text}{(item as UIconfig)?.cfg.key} {item.description}");
            Console.WriteLine(oi.ValidationString());
            break;
    }
}
