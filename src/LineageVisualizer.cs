/*
 * Shows each region lineage that has a waypoint in the room the camera enters as a vertical column
 * of creature icons, one per stage, each with a text label, plus a bubble marking the current
 * stage. Plugin hooks RoomCamera.ChangeRoom: before the room switch it destroys the LineageSprite
 * objects of the old room, and after it adds one LineageSprite per lineage to the new room. Each
 * sprite fades in and out every frame according to the static Options values. Options also
 * registers the config menu and is bound when mods initialise.
 */
using System;
using System.Linq;
using UnityEngine;
using MonoMod.RuntimeDetour;
using Menu;
using RWCustom;
using Menu.Remix.MixedUI;
using BepInEx;

namespace LineageVisualizer
{
    /// <summary>
    /// Sprite layout for n stages: sprites 0..n-1 are black shadow icons, n..2n-1 are the coloured
    /// icons, 2n is the bubble's shadow and 2n+1 is the red bubble. Labels follow the same split,
    /// with shadows in 0..n-1 and red text in n..2n-1.
    /// </summary>
    public class LineageSprite : CosmeticSprite
    {
        /// <summary>
        /// Source of the stage types, spawn data and chances; it is read in InitiateSprites and
        /// through TotalSprites.
        /// </summary>
        public World.Lineage lineage;
        /// <summary>
        /// Index of the stage whose icon gets the bubble; it must lie in 0..iconShadows-1.
        /// </summary>
        public int stage;
        /// <summary>
        /// Holds the stage count n, which is also the offset from each shadow to its coloured copy.
        /// Plugin sets it to creatureTypes.Length.
        /// </summary>
        public int iconShadows;
        /// <summary>
        /// FLabels are not part of sLeaser.sprites, so this class adds, moves and removes them
        /// itself; Plugin sizes the array to 2n.
        /// </summary>
        public FLabel[] labels;

        public override void Update(bool eu)
        {
            base.Update(eu);

            // Cleans the sprite up once its room is no longer on camera.
            if (!room.BeingViewed)
                Destroy();
        }

        public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            sLeaser.sprites = new FSprite[TotalSprites];
            // i indexes the shadow icon and j = i + n its coloured copy, so both halves are filled
            // in one pass.
            for (int i = 0, j = iconShadows; i < iconShadows; i++, j++)
            {
                // A negative type has no creature, so a plain white square is drawn in its place.
                if (lineage.creatureTypes[i] < 0)
                {
                    // When showAll is off, every sprite starts invisible and DrawSprites fades it
                    // in.
                    sLeaser.sprites[i] = new FSprite("Futile_White", true)
                    {
                        color = rCam.currentPalette.blackColor,
                        alpha = Options.showAll.Value ? 1f : 0
                    };
                    sLeaser.sprites[j] = new FSprite("Futile_White", true)
                    {
                        color = Menu.Menu.MenuRGB(Menu.Menu.MenuColors.MediumGrey),
                        alpha = Options.showAll.Value ? 1f : 0
                    };
                }

                else
                {
                    // Turns the stored index into the registered type name, then builds a Type
                    // from that name so the icon lookup can use it.
                    CreatureTemplate.Type type = new CreatureTemplate.Type(ExtEnum<CreatureTemplate.Type>.values.GetEntry(lineage.creatureTypes[i]));
                    IconSymbol.IconSymbolData iconData = new IconSymbol.IconSymbolData
                    {
                        critType = type,
                        itemType = AbstractPhysicalObject.AbstractObjectType.Creature
                    };
                    sLeaser.sprites[i] = new FSprite(CreatureSymbol.SpriteNameOfCreature(iconData), true)
                    {
                        color = rCam.currentPalette.blackColor,
                        alpha = Options.showAll.Value ? 1f : 0
                    };
                    sLeaser.sprites[j] = new FSprite(CreatureSymbol.SpriteNameOfCreature(iconData), true)
                    {
                        color = CreatureSymbol.ColorOfCreature(iconData),
                        alpha = Options.showAll.Value ? 1f : 0
                    };
                }
            }

            for (int i = 0, j = iconShadows; i < iconShadows; i++, j++)
            {
                // Each label reads, for example, "NONE 0\nChance: 0.5" for an empty stage; it gets
                // the type name, the spawn data and the progression chance.
                string creature = lineage.creatureTypes[i] < 0 ? "NONE" : ExtEnum<CreatureTemplate.Type>.values.GetEntry(lineage.creatureTypes[i]);
                creature += $" {lineage.spawnData[i]}\nChance: {lineage.progressionChances[i]}";

                FLabel label = new FLabel(Custom.GetFont(), creature)
                {
                    color = Color.red,
                    alpha = Options.showAll.Value ? 1f : 0,
                    alignment = FLabelAlignment.Left
                },
                shadow = new FLabel(Custom.GetFont(), creature)
                {
                    color = rCam.currentPalette.blackColor,
                    alpha = Options.showAll.Value ? 1f : 0,
                    alignment = FLabelAlignment.Left
                };

                // The shadow label takes the lower index, to match the icon layout.
                labels[i] = shadow;
                labels[j] = label;
            }
            
            // Both bubbles are drawn at double scale and sit over the current stage's icon.
            sLeaser.sprites[TotalSprites - 2] = new FSprite("LizardBubble7", true)
            {
                color = rCam.currentPalette.blackColor,
                scale = 2,
                alpha = Options.showAll.Value ? 1f : 0
            };

            sLeaser.sprites[TotalSprites - 1] = new FSprite("LizardBubble7", true)
            {
                color = Color.red,
                scale = 2,
                alpha = Options.showAll.Value ? 1f : 0
            };

            // This puts everything in the default "Bloom" container.
            AddToContainer(sLeaser, rCam, null);
        }

        public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // With no players in the room, nothing moves or fades, and base.DrawSprites is skipped
            // too.
            if (room.PlayersInRoom?.Count == 0)
                return;

            for (int i = 0, j = iconShadows; i < iconShadows; i++, j++)
            {
                sLeaser.sprites[i].x = pos.x - camPos.x;
                // n/2 is integer division, so stage 0 is at the top. For n = 3 the offsets are
                // +40, 0 and -40 px; for n = 4 they are +80, +40, 0 and -40.
                sLeaser.sprites[i].y = pos.y - camPos.y + 40 * (iconShadows/2 - i);

                // The coloured copy sits 1 px left and 1 px up, so the black shadow shows below
                // and to the right.
                sLeaser.sprites[j].x = sLeaser.sprites[i].x - 1;
                sLeaser.sprites[j].y = sLeaser.sprites[i].y + 1;

                // Text starts 20 px to the right of its icon.
                labels[i].x = sLeaser.sprites[i].x + 20;
                labels[i].y = sLeaser.sprites[i].y;

                labels[j].x = labels[i].x - 1;
                labels[j].y = labels[i].y + 1;
            }

            // The bubble follows the shadow icon of the current stage.
            sLeaser.sprites[TotalSprites - 2].x = sLeaser.sprites[stage].x;
            sLeaser.sprites[TotalSprites - 2].y = sLeaser.sprites[stage].y;

            sLeaser.sprites[TotalSprites - 1].x = sLeaser.sprites[stage].x - 1;
            sLeaser.sprites[TotalSprites - 1].y = sLeaser.sprites[stage].y + 1;

            // With showAll the alphas keep the value of 1 set at creation, and no fading is done.
            // Otherwise the nearest conscious player decides the fade.
            if (!Options.showAll.Value)
            {
                // Players are sorted by distance, and the final break means only the first
                // conscious one decides the fade. If no player is conscious, the alphas stay as
                // they were.
                foreach (Player plr in room.PlayersInRoom.OrderBy(p => Vector2.Distance(p.mainBodyChunk.pos, pos)))
                {
                    if (!plr.Consious)
                        continue;

                    // Holding the configured key raises every alpha by 0.05 per frame, up to 1,
                    // whatever the distance.
                    if (Input.GetKey(Options.showButton.Value))
                    {
                        foreach (FSprite sprite in sLeaser.sprites)
                            sprite.alpha = Mathf.Clamp01(sprite.alpha + 0.05f);

                        foreach (FLabel label in labels)
                            label.alpha = Mathf.Clamp01(label.alpha + 0.05f);

                        break;
                    }

                    else if (Vector2.Distance(plr.mainBodyChunk.pos, pos) < 60)
                    {
                        // Within 60 px, each alpha moves toward 0.5 by 0.05 per frame. A value of
                        // 1 drops to about 0.5 in ten frames, then swings between about 0.45 and
                        // 0.5.
                        foreach (FSprite sprite in sLeaser.sprites)
                            sprite.alpha = sprite.alpha < 0.5 ? sprite.alpha + 0.05f : sprite.alpha - 0.05f;

                        foreach (FLabel label in labels)
                            label.alpha = label.alpha < 0.5 ? label.alpha + 0.05f : label.alpha - 0.05f;
                    }

                    else if (Vector2.Distance(plr.mainBodyChunk.pos,  pos) < Options.detectionDist.Value)
                    {
                        foreach (FSprite sprite in sLeaser.sprites)
                            sprite.alpha = Mathf.Clamp01(sprite.alpha + 0.05f);

                        foreach (FLabel label in labels)
                            label.alpha = Mathf.Clamp01(label.alpha + 0.05f);
                    }

                    else
                    {
                        foreach (FSprite sprite in sLeaser.sprites)
                            sprite.alpha = Mathf.Clamp01(sprite.alpha - 0.05f);

                        foreach (FLabel label in labels)
                            label.alpha = Mathf.Clamp01(label.alpha - 0.05f);
                    }

                    break;
                }
            }

            base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
        }

        public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContainer)
        {
            // A null container means the default "Bloom" layer.
            newContainer = newContainer ?? rCam.ReturnFContainer("Bloom");

            foreach (FSprite s in sLeaser.sprites)
            {
                // Removing before adding lets this method be called again to move everything
                // without adding it twice.
                s.RemoveFromContainer();
                newContainer.AddChild(s);
            }

            foreach (FLabel l in labels)
            {
                l.RemoveFromContainer();
                newContainer.AddChild(l);
            }
        }

        public override void Destroy()
        {
            // The labels are outside the sprite leaser, so they are detached here before the base
            // cleanup.
            foreach (FLabel l in labels)
                l.RemoveFromContainer();

            base.Destroy();
        }

        /// <summary>
        /// Two sprites per stage plus two for the bubble; for 3 stages that is 8.
        /// </summary>
        public int TotalSprites => 2 + 2 * lineage.creatureTypes.Length;
    }

    public class Options : OptionInterface
    {
        public static Configurable<bool> showAll;
        public static Configurable<KeyCode> showButton;
        public static Configurable<float> detectionDist;

        public Options()
        {
            // The last ConfigurableInfo argument becomes Tags[0], which Initialize uses as the
            // on-screen name.
            showAll = config.Bind("showAll", false, new ConfigurableInfo("Shows all the lineages when entering a room, otherwise only when approaching", null, "", "Show all lineages"));
            showButton = config.Bind("showButton", KeyCode.L, new ConfigurableInfo("When clamped, it shows all the lineages in the room", null, "", "Showing button"));
            // The slider's range of 0 to 1000 comes from this ConfigAcceptableRange.
            detectionDist = config.Bind("detectionDist", 150f, new ConfigurableInfo("The distance in pixels at which the lineage sprite appears", new ConfigAcceptableRange<float>(0, 1000), "", "Detection distance"));
        }

        public override void Initialize()
        {
            base.Initialize();

            this.Tabs = new OpTab[]
            {
                new OpTab(this, "")
            };

            // Each control's description comes from its ConfigurableInfo, and the label beside it
            // uses that configurable's Tags[0].
            Tabs[0].AddItems(
                new OpLabel(new Vector2(70, 560), Vector2.zero, "Config options", bigText: true),

                new OpCheckBox(showAll, new Vector2(20, 500)) { description = showAll.info.description },
                new OpLabel(new Vector2(60, 500), Vector2.zero, showAll.info.Tags[0] as string, FLabelAlignment.Left),

                new OpKeyBinder(showButton, new Vector2(20, 450), new Vector2(60, 30), true) { description = showButton.info.description },
                new OpLabel(new Vector2(100, 455), Vector2.zero, showButton.info.Tags[0] as string, FLabelAlignment.Left),

                new OpFloatSlider(detectionDist, new Vector2(20,400), 200) { description = detectionDist.info.description },
                new OpLabel(new Vector2(110, 375), Vector2.zero, detectionDist.info.Tags[0] as string)
            );
        }

        /// <summary>
        /// With the defaults this gives "[&lt;GUID&gt; v1.0] F L 150": the GUID, the version and
        /// the current values.
        /// </summary>
        public override string ValidationString() => $"[{Plugin.GUID} v{Plugin.Version}] {(showAll.Value ? "T" : "F")} {showButton.Value} {detectionDist.Value}";
    }

    [BepInEx.BepInPlugin(GUID, Name, Version)]
    class Plugin : BaseUnityPlugin
    {
        public const string GUID = "dorteria.lineage_visualizer";
        public const string Name = "Lineage Visualizer";
        public const string Version = "1.0";

        public void Awake()
        {
            On.RainWorld.OnModsInit += (orig, self) =>
            {
                orig(self);
                // The Options instance is created after the original init, and its constructor
                // binds the three static configurables.
                MachineConnector.SetRegisteredOI(GUID, new Options());
            };

            On.RoomCamera.ChangeRoom += (orig, self, newRoom, cameraPosition) =>
            {
                // Every lineage sprite in the old room is destroyed before the camera leaves it;
                // hasSprite only controls the log message.
                bool hasSprite = false;
                if (self.room is not null)
                {
                    foreach (var sprite in self.room.cosmeticSprites)
                        if (sprite is LineageSprite ln)
                        {
                            hasSprite = true;
                            ln.Destroy();
                        }
                }

                if (hasSprite)
                    Debug.Log("Destroyed");

                // After orig returns, self.room is the new room, and every use of self.room below
                // refers to it.
                orig(self, newRoom, cameraPosition);

                foreach (World.Lineage lineage in self.room.world.game.world.regionLineages)
                {
                    for (int i = 0; i < lineage.waypoints.Length; i++)
                    {
                        // Only the first waypoint of a lineage in this room creates a sprite,
                        // because of the break, so each lineage appears at most once per room.
                        if (lineage.waypoints[i].room == self.room.abstractRoom.index)
                        {
                            // Tile coordinates times 20 give room pixels, so tile (3, 5) becomes
                            // (60, 100).
                            LineageSprite ln = new LineageSprite
                            {
                                lineage = lineage,
                                pos = lineage.waypoints[i].pos.Tile.ToVector2() * 20f
                            };

                            // stage, iconShadows and labels are set before AddObject, so
                            // InitiateSprites finds them sized for the lineage.
                            ln.stage = lineage.currentStage;
                            ln.iconShadows = lineage.creatureTypes.Length;
                            ln.labels = new FLabel[lineage.creatureTypes.Length * 2];

                            self.room.AddObject(ln);
                            break;
                        }
                    }
                }
            };
        }
    }
}
