/*
 * Turns each debug command into a static call that reaches the game's singletons and scene
 * objects, changes state, and returns a short message for the menu or a one-line report for the
 * log. Most actions write into Game.State and then call NotifyChanged, plus
 * Structures.NotifyChanged when stock or research change, so listeners refresh. The ending actions
 * first pass EndingReady, then pair Sweep with SettleSite so the sand, jar, frozen site, audio and
 * save agree. Placement helpers run a dry pass through the same checks before anything is written.
 * Camera and capture helpers keep a little static state: the silenced camera brain with its old
 * field of view, a lazily created Timer object that hosts every coroutine, and a count of capture
 * runs still going.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using VideUnDesert.Audio;
using VideUnDesert.Core;
using VideUnDesert.Gameplay;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using VideUnDesert.UI;

namespace VideUnDesert.DebugTools
{
    /// <summary>
    /// Everything the debug command diary names, as plain methods.
    /// </summary>
    public static class DebugActions
    {
        /// <summary>
        /// Field of view the main camera had when AerialView first took it overhead; written back
        /// when the overhead view is switched off.
        /// </summary>
        static float aerialFov;
        /// <summary>
        /// Holds the Cinemachine brain only while an overhead view has it disabled; its being
        /// non-null is what stops a second AerialView(true) from capturing the overhead field of
        /// view as the one to restore.
        /// </summary>
        static Behaviour aerialBrain;
        /// <summary>
        /// Host for every coroutine started here, since a static class cannot run one; created on
        /// first need by Burst, BurstWithAerial, BurstWhen or ShotAfter and then reused.
        /// </summary>
        static Timer timer;
        /// <summary>
        /// Empty component whose only role is to own coroutines for the static methods.
        /// </summary>
        sealed class Timer : MonoBehaviour { }

        // ---------------------------------------------------------------
        // Économie et progression
        // ---------------------------------------------------------------

        /// <summary>Adds money and tells the listeners.</summary>
        public static void AddMoney(double amount)
        {
            // No clamp is applied here, so a negative amount lowers the balance by that much.
            Game.State.money += amount;
            Game.State.NotifyChanged();
        }

        /// <summary>
        /// Grants every tool, every container and, when the config lists them, every machine, then
        /// equips the last tool and the last container in their config arrays. Both arrays must
        /// hold at least one entry, since the equip step indexes Length - 1.
        /// </summary>
        public static void UnlockAll()
        {
            GameConfig config = Game.Config;
            GameState state = Game.State;
            foreach (ToolDefinition tool in config.tools)
            {
                state.ownedTools.Add(tool.id);
            }
            foreach (ContainerDefinition container in config.containers)
            {
                state.ownedContainers.Add(container.id);
            }
            // The last array entry is the one equipped: with three tools configured, index 2
            // becomes the current tool.
            state.toolId = config.tools[config.tools.Length - 1].id;
            state.containerId = config.containers[config.containers.Length - 1].id;
            // Machines may be absent from the config, unlike tools and containers, which are read
            // without a null check.
            if (config.machines != null)
            {
                foreach (MachineDefinition machine in config.machines)
                {
                    state.ownedMachines.Add(machine.id);
                }
            }
            // One notification after every change, so listeners refresh once and see the finished
            // state.
            state.NotifyChanged();
        }

        /// <summary>
        /// Reloads the level with a fresh desert. Unless <paramref name="everything"/>,
        /// money, tools and progress are kept: the sell test needs the money a new
        /// game would throw back to zero.
        /// </summary>
        public static void ResetLevel(bool everything)
        {
            // A running ending and a running grand sweep are stopped first, so neither keeps
            // acting on a state that is about to be replaced.
            if (EndingDirector.Instance != null && EndingDirector.Instance.Running)
            {
                EndingDirector.Instance.Cancel();
            }
            // The sweep is completed rather than dropped, so whatever its completion writes has
            // happened before the state is copied.
            if (GrandSweep.Running)
            {
                GrandSweep.Instance.Complete();
            }
            // Reference to the live state before NewGame or Replace swaps it out; every kept value
            // is read from it.
            GameState keep = Game.State;
            System.Action atBlack;
            if (everything)
            {
                // NewGame builds the starting state, so money, unlocks and progress go with the
                // desert.
                atBlack = Game.NewGame;
            }
            else
            {
                // Fields not named here take the GameState defaults, which is what gives the fresh
                // desert: nothing carried in orders, volumes or the ending carries over, while
                // money, equipment, hints, counters and Marcel's level do. The battery starts
                // full.
                GameState fresh = new GameState
                {
                    money = keep.money,
                    toolId = keep.toolId,
                    containerId = keep.containerId,
                    battery = 1f,
                    introSeen = keep.introSeen,
                    bookRead = keep.bookRead,
                    playSeconds = keep.playSeconds,
                    workers = keep.workers,
                    hasFlag = keep.hasFlag,
                    flagPlanted = keep.flagPlanted,
                    flagX = keep.flagX,
                    flagZ = keep.flagZ,
                    crewHintSeen = keep.crewHintSeen,
                    machineHintSeen = keep.machineHintSeen,
                    eclats = keep.eclats,
                    marcelLevel = keep.marcelLevel,
                    stamps = keep.stamps,
                    gifts = keep.gifts,
                    giftsTaken = keep.giftsTaken,
                    ordersDone = keep.ordersDone,
                    findHintSeen = keep.findHintSeen,
                    buildHintSeen = keep.buildHintSeen,
                    industryHintSeen = keep.industryHintSeen,
                    levelHintSeen = keep.levelHintSeen,
                };
                // Collections are copied item by item into the fresh state's own collections
                // rather than shared, so the old and new states never hold the same list or set.
                foreach (string node in keep.research)
                {
                    fresh.research.Add(node);
                }
                // The lists are appended whole with AddRange; the sets above use a loop with Add.
                fresh.perks.AddRange(keep.perks);
                fresh.held.AddRange(keep.held);
                fresh.delivered.AddRange(keep.delivered);
                fresh.structures.AddRange(keep.structures);
                fresh.stock.AddRange(keep.stock);
                foreach (string id in keep.ownedTools)
                {
                    fresh.ownedTools.Add(id);
                }
                foreach (string id in keep.ownedContainers)
                {
                    fresh.ownedContainers.Add(id);
                }
                foreach (string id in keep.ownedMachines)
                {
                    fresh.ownedMachines.Add(id);
                }
                // DropBroom works on the fresh state before it goes live; it runs after the tools
                // are copied, so the copy cannot put back whatever it changes.
                EndingState.DropBroom(fresh);
                // Replace makes the fresh state the live one before the scene reload reads it.
                atBlack = () => Game.Replace(fresh);
            }
            // Time scale survives a scene load in Unity, and SetTimeScale may have left it
            // anywhere from 0 to 20, so it is put back to normal before the reload.
            Time.timeScale = 1f;
            // The save file is deleted, a pending continue cancelled and saving suppressed, so the
            // reloaded level cannot resume from the desert that was just thrown away.
            SaveGame.Delete();
            SaveGame.ContinueRequested = false;
            SaveGame.Suppressed = true;
            // The scene load comes last, after every flag; the new state goes live at the black of
            // the fade, once the old scene has stopped, so nothing it makes reaches the new state.
            ScreenFade.Load(SceneNames.Game, atBlack);
        }

        /// <summary>
        /// Same pattern as AddMoney, on the éclats balance; no clamp, so a negative amount
        /// subtracts.
        /// </summary>
        public static void AddEclats(double amount)
        {
            Game.State.eclats += amount;
            Game.State.NotifyChanged();
        }

        /// <summary>Marcel one level up, without paying: the level tests.</summary>
        public static bool MarcelLevelUp()
        {
            // Passes through whatever ForceLevelUp reports; MarcelUp and MarcelMax read false as
            // the top level reached.
            return Marcel.ForceLevelUp();
        }

        public static bool Scarab()
        {
            // False both when there is no Happenings in the scene and when SpawnScarab refuses;
            // ScarabNote words the result as one already out.
            return Happenings.Instance != null && Happenings.Instance.SpawnScarab();
        }

        public static bool Meteor()
        {
            // False when there is no Happenings or StartMeteor refuses; MeteorNote reports both
            // cases with one message.
            return Happenings.Instance != null && Happenings.Instance.StartMeteor();
        }

        // ---------------------------------------------------------------
        // Constructions
        // ---------------------------------------------------------------

        /// <summary>One of every structure added to the stock.</summary>
        public static void GiveStructures()
        {
            StructuresConfig config = Game.Config.structures;
            // Returns silently when the structure config or its definitions are missing, with no
            // notification sent.
            if (config == null || config.definitions == null)
            {
                return;
            }
            // One of each definition per call, so calling twice stocks two of each.
            foreach (StructureDefinition definition in config.definitions)
            {
                Game.State.stock.Add(definition.id);
            }
            // Both notifications: the general state listeners and the structure listeners, which
            // read the stock.
            Game.State.NotifyChanged();
            Structures.NotifyChanged();
        }

        /// <summary>One boxed gift in the hold: the list tests.</summary>
        public static void AddGift()
        {
            // Unlike AddMoney this adds a whole count and takes no argument: each call is one
            // gift.
            Game.State.gifts += 1;
            Game.State.NotifyChanged();
        }

        /// <summary>
        /// Returns how many open orders were pushed to their target; orders already done are
        /// skipped and not counted. It never sets done itself, only start and best, so completion
        /// is left to whatever reads those fields.
        /// </summary>
        public static int FinishOrders()
        {
            int done = 0;
            foreach (OrderState order in Game.State.orders)
            {
                if (!order.done)
                {
                    // counts back the delta so far and one more, so rounding cannot leave it short
                    order.start -= order.target + 1;
                    // With target 50 and start 120, start becomes 69 and best 50.
                    order.best = order.target;
                    done++;
                }
            }
            return done;
        }

        /// <summary>
        /// The nearest trouvaille still buried, rarity 0 first. With
        /// <paramref name="exposed"/>, only one laid out in the open already.
        /// </summary>
        static BuriedFind NearestFind(bool exposed)
        {
            // Both the finds list and a player are needed; either missing gives null.
            Finds finds = Finds.Instance;
            PlayerMotor player = UnityEngine.Object.FindAnyObjectByType<PlayerMotor>();
            if (finds == null || player == null)
            {
                return null;
            }
            BuriedFind best = null;
            float bestDistance = float.MaxValue;
            // Rarities are tried from 0 upward and the outer loop stops at the first rarity that
            // yields any candidate, so a rarity-0 find far away wins over a rarer one nearby. For
            // exposed finds rarity is not checked, so the first pass already takes the nearest
            // exposed find of any rarity.
            for (int rarity = 0; rarity <= 2 && best == null; rarity++)
            {
                foreach (BuriedFind find in finds.Items)
                {
                    // Nulls, finds already taken and finds whose exposure does not match the
                    // request are passed over.
                    if (find == null || find.Taken || find.Exposed != exposed)
                    {
                        continue;
                    }
                    if (!exposed && find.Definition.rarity != rarity)
                    {
                        continue;
                    }
                    // Straight-line distance, height included, so a find deep under a dune counts
                    // as farther than one level with the player.
                    float distance = Vector3.Distance(find.transform.position, player.transform.position);
                    if (distance < bestDistance)
                    {
                        bestDistance = distance;
                        best = find;
                    }
                }
            }
            return best;
        }

        /// <summary>
        /// Deletes sand from the surface until this one lies on the sand.
        /// </summary>
        static void Uncover(BuriedFind find)
        {
            // Without a sand field nothing is removed and the find stays as it is.
            SandField field = SandField.Instance;
            if (field == null)
            {
                return;
            }
            Vector3 position = find.transform.position;
            // At most 40 passes, so a find under a very deep mound may still be partly covered
            // when the loop ends.
            for (int step = 0; step < 40; step++)
            {
                // Coverage is how far the sand surface stands above a mark 35% up the find's
                // height; zero or less means that much of it shows. A find 1 tall at y = 2 has its
                // mark at 2.35, so a surface at 3 gives 0.65 of coverage.
                float coverage = field.SampleHeight(position)
                    - (position.y + find.Definition.height * 0.35f);
                if (coverage <= 0f)
                {
                    break;
                }
                // The amount asked grows with the remaining coverage, 2.5 times it, with 0.05 as a
                // floor so a thin last layer is still cut: 0.65 of coverage asks for 1.625.
                field.Remove(position, 1.8f, Mathf.Max(0.05f, coverage * 2.5f));
            }
        }

        /// <summary>
        /// Distance from the player to the target, height included; with no player it returns 0, so
        /// the messages then read 0 m.
        /// </summary>
        static float Away(Vector3 target)
        {
            PlayerMotor player = UnityEngine.Object.FindAnyObjectByType<PlayerMotor>();
            return player != null ? Vector3.Distance(player.transform.position, target) : 0f;
        }

        /// <summary>
        /// Teleports the player onto a circle of the given radius around the target, on the side
        /// the player already stands, then turns the view onto the target.
        /// </summary>
        static void StandNear(Vector3 target, float distance)
        {
            PlayerMotor player = UnityEngine.Object.FindAnyObjectByType<PlayerMotor>();
            if (player == null)
            {
                return;
            }
            // Only the horizontal direction is kept, so the player lands at the given distance on
            // the floor plane whatever the height difference.
            Vector3 from = player.transform.position - target;
            from.y = 0f;
            // Within 0.1 horizontally of the target the direction is undefined, so the player is
            // put on the negative-z side instead.
            if (from.sqrMagnitude < 0.01f)
            {
                from = Vector3.back;
            }
            player.Teleport(target + from.normalized * distance);
            // The gaze starts 1.6 above the player's feet, read after Teleport so it uses the new
            // position.
            Vector3 gaze = target - (player.transform.position + Vector3.up * 1.6f);
            // Pan is the compass angle from +z toward +x; tilt is negated so that looking down
            // gives a positive value. A target 3 below the eye and 4 away horizontally gives
            // atan2(-3, 4) = -36.9°, so tilt 36.9.
            LookAt(
                Mathf.Atan2(gaze.x, gaze.z) * Mathf.Rad2Deg,
                -Mathf.Atan2(gaze.y, new Vector2(gaze.x, gaze.z).magnitude) * Mathf.Rad2Deg);
        }

        /// <summary>
        /// Short form for logs; ExposeFindNote does the same work with a sentence for the menu.
        /// Both pick only buried finds, dig the nearest one out and return its title with the
        /// distance.
        /// </summary>
        public static string ExposeFind()
        {
            if (Finds.Instance == null || SandField.Instance == null)
            {
                return "indisponible";
            }
            BuriedFind find = NearestFind(false);
            if (find == null)
            {
                return "aucune trouvaille cachée";
            }
            Uncover(find);
            // The distance is formatted with no decimals, so 12.6 m reads 13 m.
            return $"{find.Definition.title} à {Away(find.transform.position):0} m";
        }

        /// <summary>
        /// Same selection and digging as ExposeFind, with the full-sentence messages the menu
        /// shows.
        /// </summary>
        public static string ExposeFindNote()
        {
            if (Finds.Instance == null || SandField.Instance == null)
            {
                return "Indisponible ici.";
            }
            BuriedFind find = NearestFind(false);
            if (find == null)
            {
                return "Il ne reste aucune trouvaille cachée.";
            }
            Uncover(find);
            return $"{find.Definition.title} dégagée à {Away(find.transform.position):0} m : suivre le losange.";
        }

        /// <summary>
        /// Prefers a find already lying in the open; only when none is exposed does it dig up the
        /// nearest buried one. The player then stands 2.4 away facing it.
        /// </summary>
        public static string GoToFind()
        {
            if (Finds.Instance == null || SandField.Instance == null)
            {
                return "Indisponible ici.";
            }
            BuriedFind find = NearestFind(true);
            // No exposed find: falls back to the nearest buried one, which must be uncovered
            // before the player is sent to it.
            if (find == null)
            {
                find = NearestFind(false);
                if (find == null)
                {
                    return "Il ne reste aucune trouvaille dans le sable.";
                }
                Uncover(find);
            }
            StandNear(find.transform.position, 2.4f);
            return $"{find.Definition.title} : E pour ramasser, puis la rapporter à Marcel.";
        }

        /// <summary>One level for Marcel, through his own handshake.</summary>
        public static string MarcelUp()
        {
            // A false result is taken as Marcel already at the top, and the message says so.
            if (!Marcel.ForceLevelUp())
            {
                return "Marcel est déjà au niveau maximum.";
            }
            // Level and Current are read after the level-up, so they name the new level.
            return $"Marcel passe au niveau {Marcel.Level} : {Marcel.Current.title}. " +
                   "Un cadeau attend chez lui.";
        }

        /// <summary>
        /// Loops ForceLevelUp until it refuses and counts the steps; this relies on it returning
        /// false at the top level. From level 1 with a top of 5, steps ends at 4.
        /// </summary>
        public static string MarcelMax()
        {
            int steps = 0;
            while (Marcel.ForceLevelUp())
            {
                steps++;
            }
            // Zero steps gives the top-level message; one step the singular sentence; more the
            // plural.
            return steps == 0
                ? "Marcel est déjà au niveau maximum."
                : $"Marcel est au niveau {Marcel.Level}. {steps} cadeau{(steps > 1 ? "x attendent" : " attend")} chez lui.";
        }

        /// <summary>
        /// Every open order brought to its target. When none is open, the next
        /// one is asked for at once.
        /// </summary>
        public static string CompleteOrders()
        {
            // Orders are gated by Orders.Open; when closed nothing is changed.
            if (!Orders.Open)
            {
                return "Les commandes ouvrent au niveau 2 de Marcel.";
            }
            // Open orders are completed first; only when none was open is the timer touched.
            int done = FinishOrders();
            if (done > 0)
            {
                return $"{done} commande{(done > 1 ? "s terminées" : " terminée")} : un tampon chacune.";
            }
            // With nothing open, the order timer is set to zero so its wait is over and the next
            // order comes at once.
            Game.State.orderTimer = 0f;
            return "Aucune commande en cours : la prochaine arrive tout de suite.";
        }

        public static string GiftNote()
        {
            AddGift();
            return "Cadeau ajouté : aller voir Marcel, E, « Choisir mon cadeau ».";
        }

        public static string EclatsNote(double amount)
        {
            // The amount is shown with no decimals.
            AddEclats(amount);
            return $"+ {amount:0} éclats. Ils se dépensent au rayon Recherche (niveau 2 de Marcel).";
        }

        /// <summary>Every research node done at once.</summary>
        public static string AllResearch()
        {
            // Returns a message when the research config or its nodes are missing, changing
            // nothing.
            ResearchConfig config = Game.Config.research;
            if (config == null || config.nodes == null)
            {
                return "Recherche indisponible.";
            }
            int added = 0;
            foreach (ResearchNode node in config.nodes)
            {
                // Add on the research set returns false for a node already done, so only new ones
                // are counted and a second run reports none.
                if (Game.State.research.Add(node.id))
                {
                    added++;
                }
            }
            // Bonus.Invalidate is called before the notifications, so listeners reacting to them
            // read bonuses that already include the new research.
            Bonus.Invalidate();
            Game.State.NotifyChanged();
            Structures.NotifyChanged();
            return added == 0
                ? "Toutes les recherches sont déjà faites."
                : $"{added} recherches faites. Le détecteur de métaux est en bas à droite.";
        }

        /// <summary>Every sort not yet delivered put in hand, then all sold.</summary>
        public static string FillShowcase()
        {
            // Needs the finds config and a merchant; SellAll below is called on the merchant with
            // no further check.
            FindsConfig config = Game.Config.finds;
            if (config == null || config.finds == null || Merchant.Instance == null)
            {
                return "Vitrine indisponible.";
            }
            GameState state = Game.State;
            int given = 0;
            foreach (FindDefinition find in config.finds)
            {
                // A sort already delivered or already in hand is skipped, so held never gets the
                // same id twice from here.
                if (!state.delivered.Contains(find.id) && !state.held.Contains(find.id))
                {
                    state.held.Add(find.id);
                    given++;
                }
            }
            // held.Count decides, not given: finds already in hand still get sold even when every
            // sort had been given earlier.
            if (state.held.Count == 0)
            {
                return "La vitrine est déjà complète.";
            }
            // The value SellAll returns is not used here.
            Merchant.Instance.SellAll();
            return $"{given} sortes vendues à Marcel."
                 + (Marcel.Level < 2 ? " La vitrine apparaît au niveau 2 de Marcel." : " La vitrine est complète.");
        }

        public static string StructuresNote()
        {
            GiveStructures();
            return "Une pompe et un relais en réserve : touche B, puis clic sur le sable.";
        }

        public static string PlacePump()
        {
            // Site, structure config, player and main camera must all exist; any missing gives the
            // unavailable message.
            StructureSite site = StructureSite.Instance;
            StructuresConfig config = Game.Config.structures;
            PlayerMotor player = UnityEngine.Object.FindAnyObjectByType<PlayerMotor>();
            Camera look = Camera.main;
            if (site == null || config == null || player == null || look == null)
            {
                return "Indisponible ici.";
            }
            // A config without a pump definition gives the same unavailable message.
            StructureDefinition definition = config.Find(StructureKind.Pump);
            if (definition == null)
            {
                return "Indisponible ici.";
            }
            // Slots comes from Structures for this definition; once that many pumps are placed,
            // nothing more is tried.
            int slots = Structures.Slots(definition);
            if (Structures.Placed(StructureKind.Pump) >= slots)
            {
                return $"Les {slots} pompes sont déjà posées. Touche B pour en reprendre une.";
            }

            // ahead of the camera, on the horizontal
            Vector3 forward = look.transform.forward;
            forward.y = 0f;
            // The camera's forward is flattened onto the floor; looking straight up or down leaves
            // almost nothing, so world +z is used instead.
            forward = forward.sqrMagnitude < 0.01f ? Vector3.forward : forward.normalized;

            // several ranges: the terrain carries ridges a single range can land on
            string trouble = string.Empty;
            // Ranges are tried nearest first and the first spot CanPlace accepts wins; when none
            // is accepted, trouble keeps the refusal reason of the last range tried, 18.
            foreach (float range in new float[] { 3.5f, 6f, 9f, 13f, 18f })
            {
                Vector3 candidate = player.transform.position + forward * range;
                if (site.CanPlace(definition, candidate, out trouble))
                {
                    // placing takes one from the stock, so one is added if none is left
                    if (Structures.Stocked(definition.id) == 0)
                    {
                        Game.State.stock.Add(definition.id);
                    }
                    // Place is called with the spot that passed the check, so the check and the
                    // placement agree.
                    site.Place(definition, candidate);
                    return $"Pompe posée à {range:0} m devant. Touche B pour la déplacer.";
                }
            }
            // Trouble is still empty only if CanPlace left it so; the message shows whatever the
            // last refusal wrote.
            return $"Impossible devant : {trouble}";
        }

        /// <summary>Tops the stock of one structure up to <paramref name="count"/>.</summary>
        static void Stock(string id, int count)
        {
            // Adds only what is missing: with one stocked and count 3, two are added; with four
            // stocked, none, and nothing is ever removed.
            for (int i = Structures.Stocked(id); i < count; i++)
            {
                Game.State.stock.Add(id);
            }
        }

        /// <summary>
        /// The industrial field, stocked: a concession mast, three conveyors,
        /// every machine and the hydraulic unit.
        /// </summary>
        public static string IndustryNote()
        {
            // Only the structure config is checked; stocking needs nothing else.
            if (Game.Config.structures == null)
            {
                return "Indisponible ici.";
            }
            // Marcel brought up to level 4, so the level refuses no placement
            int rose = 0;
            // Levels Marcel up until level 4 or until ForceLevelUp refuses; rose counts the steps
            // for the message.
            while (Marcel.Level < 4 && Marcel.ForceLevelUp())
            {
                rose++;
            }
            // Each id is topped up to its count, so running this twice does not double the stock.
            Stock("concession", 1);
            Stock("convoyeur", 3);
            Stock("extracteur", 1);
            Stock("grue", 1);
            Stock("drones", 1);
            Stock("pivot", 1);
            Stock("hydraulique", 1);
            // Notifications come once after every piece is stocked.
            Game.State.NotifyChanged();
            Structures.NotifyChanged();
            // The extra sentence about Marcel appears only when at least one level was gained
            // here.
            return "En réserve : un mât de concession, trois convoyeurs, quatre machines, un groupe hydraulique. "
                 + "Touche B, molette pour choisir." + (rose > 0 ? " Marcel est passé au niveau 4." : string.Empty);
        }

        /// <summary>
        /// One part laid, or the reason it would not fit, into the trouble
        /// line. The dry pass asks with the same placement the real one uses,
        /// nothing written.
        /// </summary>
        static bool Lay(
            StructureSite site,
            StructuresConfig config,
            string id,
            Vector3 at,
            Vector3 end,
            bool belt,
            bool dry,
            ref string trouble)
        {
            // An id with no definition returns false without writing trouble, so the caller's last
            // reason stays.
            StructureDefinition definition = config.Find(id);
            if (definition == null)
            {
                return false;
            }
            // Belts are checked between their two ends with CanPlaceBelt, other pieces with
            // CanPlace. Only on the dry pass is a non-conveyor building accepted when its refusal
            // starts with the outside-concession reason: nothing is written on that pass, so the
            // concession mast laid first is not there yet for the checks that follow.
            string reason;
            // on the dry pass a building outside the concession is still accepted
            bool fits = belt
                ? site.CanPlaceBelt(definition, at, end, out reason)
                : dry && definition.kind != StructureKind.Conveyor
                    ? site.CanPlace(definition, at, out reason) || reason.StartsWith("Hors concession")
                    : site.CanPlace(definition, at, out reason);
            // The refusal is stored with the piece's title in front, so the final message names
            // which piece did not fit.
            if (!fits)
            {
                trouble = $"{definition.title} : {reason}";
                return false;
            }
            // The dry pass returns before any stock change, so a full dry run leaves the state
            // untouched.
            if (dry)
            {
                return true;
            }
            // Placing takes one from the stock, so one is added when none is left, as in
            // PlacePump.
            if (Structures.Stocked(id) == 0)
            {
                Game.State.stock.Add(id);
            }
            // Success means Place returned an object; belts use the overload with both ends.
            return (belt ? site.Place(definition, at, end) : site.Place(definition, at)) != null;
        }

        /// <summary>The whole industrial field, laid from one place.</summary>
        static bool Empire(
            StructureSite site,
            StructuresConfig config,
            Vector3 origin,
            Vector3 along,
            bool dry,
            ref string trouble)
        {
            // across the given direction, on the floor
            Vector3 across = new Vector3(along.z, 0f, -along.x);
            // the layout starts a few metres past the stalls
            Vector3 concession = origin + along * 9.5f;
            // The concession point stands 9.5 along from the origin, and the mast 30 further along
            // and 3.5 across. Across is along turned a quarter to the right on the floor: along
            // (0, 0, 1) gives across (1, 0, 0).
            Vector3 mine = concession + along * 30f + across * 3.5f;
            // Pieces go in a fixed order and && stops at the first failure, so on the dry pass
            // trouble names the first piece that would not fit, and on the real pass the pieces
            // laid before a failure stay. The two belts chain end to start, 0 to 34 and then 34 to
            // 48 along.
            return Lay(site, config, "concession", mine, default, false, dry, ref trouble)
                && Lay(site, config, "convoyeur", concession, concession + along * 34f, true, dry, ref trouble)
                && Lay(site, config, "convoyeur", concession + along * 34f, concession + along * 48f, true, dry, ref trouble)
                && Lay(site, config, "extracteur", concession + along * 12f + across * 9f, default, false, dry, ref trouble)
                && Lay(site, config, "grue", concession + along * 33f + across * 12f, default, false, dry, ref trouble)
                && Lay(site, config, "hydraulique", concession + along * 22f + across * 6f, default, false, dry, ref trouble)
                && Lay(site, config, "drones", concession + along * 13f - across * 10f, default, false, dry, ref trouble)
                && Lay(site, config, "pivot", concession + along * 46f - across * 23f, default, false, dry, ref trouble);
        }

        /// <summary>Lays the whole industrial field by the stall, trying bearings until it fits.</summary>
        public static string BuildEmpire()
        {
            // Site, config and a ready sand field are all required before anything is tried.
            StructureSite site = StructureSite.Instance;
            StructuresConfig config = Game.Config.structures;
            SandField field = SandField.Instance;
            if (site == null || config == null || field == null || !field.Ready)
            {
                return "Indisponible ici.";
            }
            // A second empire is refused once any industrial structure is placed.
            if (Structures.PlacedIndustry() > 0)
            {
                return "Un empire est déjà posé. Touche B pour le modifier, ou « Remettre tout le sable » pour repartir.";
            }
            Vector3 stall = site.StallPoint;
            Camera look = Camera.main;
            // Starts from the camera's compass bearing, 0 (world +z) when there is no main camera.
            float panStart = look != null ? Mathf.Atan2(look.transform.forward.x, look.transform.forward.z) * Mathf.Rad2Deg : 0f;
            string trouble = string.Empty;
            // alternating sides of the camera's bearing, fifteen degrees wider each time
            for (int step = 0; step < 24; step++)
            {
                // Integer division pairs the steps: step 0 gives +0°, step 1 -15°, step 2 +15°,
                // step 3 -30°, and so on. Step 22 reaches +165° and step 23 -180°, so the 24 steps
                // cover the whole circle in 15° steps.
                float bearing = panStart + (step % 2 == 0 ? 1f : -1f) * ((step + 1) / 2) * 15f;
                Vector3 along = Quaternion.Euler(0f, bearing, 0f) * Vector3.forward;
                // The dry pass at this bearing; a refusal moves on to the next bearing, with
                // trouble keeping the latest reason.
                if (!Empire(site, config, stall, along, true, ref trouble))
                {
                    continue;
                }
                // Marcel brought up to level 4 before the real pass
                while (Marcel.Level < 4 && Marcel.ForceLevelUp())
                {
                }
                // The real pass uses the bearing the dry pass accepted, after Marcel has been
                // raised to level 4; an interruption here leaves the pieces already laid in place.
                if (!Empire(site, config, stall, along, false, ref trouble))
                {
                    return $"Pose interrompue : {trouble}";
                }
                // Only the general notification is sent here; Place is left to handle whatever
                // structure listeners need.
                Game.State.NotifyChanged();
                return "Empire posé : une concession, deux convoyeurs, quatre machines, un groupe hydraulique. "
                     + "« Aller à l'empire » pour le voir tourner.";
            }
            // Every bearing failed its dry pass, so nothing was laid; the reason is the one from
            // the last bearing tried.
            return $"Pas la place : {trouble}";
        }

        /// <summary>Stands by the industrial field: the concession, otherwise any
        /// industrial structure.</summary>
        public static string GoToEmpire()
        {
            // Without a structure site there is nothing to look for.
            StructureSite site = StructureSite.Instance;
            if (site == null)
            {
                return "Indisponible ici.";
            }
            PlacedStructure target = null;
            // The loop keeps overwriting target, so the last concession in the placed list wins
            // when there are several.
            foreach (PlacedStructure placed in site.Placed)
            {
                if (placed != null && placed.Definition.kind == StructureKind.Claim)
                {
                    target = placed;
                }
            }
            if (target == null)
            {
                // No concession: falls back to any structure whose definition is marked industry,
                // again the last one in the list.
                foreach (PlacedStructure placed in site.Placed)
                {
                    if (placed != null && placed.Definition.industry)
                    {
                        target = placed;
                    }
                }
            }
            if (target == null)
            {
                return "Rien d'industriel n'est posé : « Construire un empire » d'abord.";
            }
            // Stands 7 from the chosen structure, facing it.
            StandNear(target.transform.position, 7f);
            return "Vous êtes au milieu de vos machines. Touche B pour en déplacer une.";
        }

        public static string ScarabNote()
        {
            if (!Scarab())
            {
                return "Un scarabée est déjà dehors.";
            }
            return "Un scarabée doré vient de sortir : suivre le losange, puis clic.";
        }

        public static string Fever()
        {
            // Needs the events config and a GameDirector; either missing gives the unavailable
            // message.
            EventsConfig config = Game.Config.events;
            if (config == null || GameDirector.Instance == null)
            {
                return "Indisponible ici.";
            }
            // the configured duration, bonuses included
            float seconds = config.feverSeconds * Bonus.Get(Stat.FeverTime);
            // With feverSeconds 20 and a fever-duration bonus of 1.5, the fever runs 30 s; the
            // message rounds the seconds to a whole number.
            GameDirector.Instance.StartFever(seconds);
            return $"Fièvre dorée : le grain vaut le double pendant {Mathf.RoundToInt(seconds)} secondes.";
        }

        public static string MeteorNote()
        {
            if (!Meteor())
            {
                // One message covers both refusals, a meteor already falling and no room for one.
                return "Une météorite tombe déjà, ou la place manque.";
            }
            return "Une météorite arrive : regarder le ciel.";
        }

        /// <summary>Stands at the edge of the last crater.</summary>
        public static string GoToCrater()
        {
            // HasCrater is checked first, so a crater must exist before anything else is read.
            Happenings happenings = Happenings.Instance;
            if (happenings == null || !happenings.HasCrater)
            {
                return "Aucune météorite n'est tombée depuis le lancement.";
            }
            // While the meteor is still falling the player is not moved.
            if (happenings.MeteorFalling)
            {
                return "Elle tombe encore : patienter cinq secondes.";
            }
            EventsConfig config = Game.Config.events;
            // Stands craterRadius plus 2 from the crater centre; without an events config the
            // radius is taken as 5, so 7.
            StandNear(happenings.Crater, (config != null ? config.craterRadius : 5f) + 2f);
            return "Au bord du cratère : la météorite et les éclats verts sont au fond.";
        }

        // ---------------------------------------------------------------
        // Fin (menu P)
        // ---------------------------------------------------------------

        static void SaveNow()
        {
            // No AutoSave in the scene means nothing is saved and no error is raised.
            AutoSave autoSave = UnityEngine.Object.FindAnyObjectByType<AutoSave>();
            if (autoSave != null)
            {
                autoSave.SaveNow();
            }
        }

        /// <summary>
        /// Both outs are always assigned, even when false is returned. A true result guarantees the
        /// director, a ready field, the ending config and a merchant, which SettleSite and Sweep
        /// then use without checking.
        /// </summary>
        static bool EndingReady(out EndingDirector director, out SandField field)
        {
            director = EndingDirector.Instance;
            field = SandField.Instance;
            return director != null && field != null && field.Ready
                && Game.Config.ending != null && Merchant.Instance != null;
        }

        /// <summary>
        /// Gets the player out of the vehicle and out of build mode, each only when it is in use,
        /// so the ending steps start with the player on foot.
        /// </summary>
        static void LeaveSeats()
        {
            PlayerVehicle vehicle = UnityEngine.Object.FindAnyObjectByType<PlayerVehicle>();
            if (vehicle != null && vehicle.Driving)
            {
                vehicle.Exit();
            }
            Builder builder = UnityEngine.Object.FindAnyObjectByType<Builder>();
            if (builder != null && builder.Active)
            {
                builder.Exit();
            }
        }

        /// <summary>
        /// What the site stands on, once the sand changed: the jar, the frozen
        /// site, the structures and the scene audio, then a save.
        /// </summary>
        static void SettleSite(float musicFade)
        {
            // Called after any change to the sand, so each refresh reads the field as it now
            // stands; the save comes last so it records the settled state.
            Merchant.Instance.RefreshJar(true);
            SiteFreeze.Refresh();
            if (StructureSite.Instance != null)
            {
                StructureSite.Instance.RequestResolve();
            }
            if (SceneAudio.Instance != null)
            {
                // The music fade time is passed through: ThinTo passes 0, the ending actions 1.5.
                SceneAudio.Instance.Apply(musicFade);
            }
            Game.State.NotifyChanged();
            SaveNow();
        }

        /// <summary>
        /// What the ending leaves behind. A running grand sweep is completed;
        /// otherwise the sand is cleared, the grains owed to the broom counted
        /// and the swept stage applied.
        /// </summary>
        static void Sweep(SandField field)
        {
            // Seats are left before anything else, including when a running grand sweep is
            // completed.
            LeaveSeats();
            // A grand sweep already running is completed and nothing else is done: counting and
            // clearing are left to it.
            if (GrandSweep.Running)
            {
                GrandSweep.Instance.Complete();
                return;
            }
            // Loads held by the frozen site are taken before the count, so they are settled before
            // broomGrains is worked out.
            SiteFreeze.TakeLoads();
            // broomGrains becomes the larger of its current value and the smaller of two
            // estimates: grains not yet sold below the total minus one, and the field's live
            // volume in grains. With totalGrains 1000, soldGrains 700, and 0.5 live at 400 grains
            // per cubic metre: min(299, 200) = 200, kept only if above the current broomGrains.
            GameState state = Game.State;
            // at least the one grain the word leaves, whatever the sum adds up to
            state.broomGrains = Math.Max(
                state.broomGrains,
                Math.Min(
                    Math.Max(0d, Game.Config.economy.totalGrains - 1d - state.soldGrains),
                    field.LiveVolume * Game.Config.GrainsPerCubicMeter));
            // The field is cleared only after LiveVolume was read above, so the count still sees
            // the sand.
            field.Clear();
            EndingState.ApplySwept();
        }

        /// <summary>The broom is bought and in hand.</summary>
        public static string GiveBroom()
        {
            // Needs an ending config with a broom; the broom is added to the owned tools and
            // equipped.
            EndingConfig config = Game.Config.ending;
            if (config == null || config.broom == null)
            {
                return "Indisponible ici.";
            }
            GameState state = Game.State;
            state.ownedTools.Add(config.broom.id);
            state.toolId = config.broom.id;
            state.NotifyChanged();
            return "Le balai est en main : maintenir le clic.";
        }

        /// <summary>The straight-through button: the broom given and the held
        /// click simulated, so the sweep runs on its own.</summary>
        public static string SweepNow()
        {
            // Nothing is done unless a grand sweep exists and reports it can start.
            if (GrandSweep.Instance == null || !GrandSweep.Instance.CanStart)
            {
                return "Impossible pour l'instant.";
            }
            // Seats are left before the broom is given, so the simulated hold is made on foot with
            // the broom in hand.
            LeaveSeats();
            GiveBroom();
            PlayerTool tool = UnityEngine.Object.FindAnyObjectByType<PlayerTool>();
            // Fails when there is no PlayerTool in the scene or it refuses to simulate the sweep;
            // the broom stays given either way.
            if (tool == null || !tool.SimulateSweep())
            {
                return "Impossible pour l'instant.";
            }
            return "Le grand coup de balai est parti.";
        }

        /// <summary>Where the run is, and where the file lands.</summary>
        public static string MilestonesNote()
        {
            // Only the last milestone is described; the count covers them all.
            var list = Game.State.milestones;
            if (list.Count == 0)
            {
                return "Aucune étape notée pour l'instant.";
            }
            Milestone last = list[list.Count - 1];
            return $"{list.Count} étapes notées. Dernière : {last.label} à {Milestones.Format(last.seconds)}. Fichier : {Milestones.FilePath}";
        }

        // Share of the desert left as a film of sand.
        const double NearlyDoneShare = 0.04;

        /// <summary>
        /// Thins the desert to 4% of its target volume.
        /// </summary>
        public static string NearlyDone()
        {
            return ThinTo(NearlyDoneShare);
        }

        /// <summary>
        /// Keeps only <paramref name="share"/> of the field under sand, in
        /// patches. The grains owed follow what was removed: a coherent
        /// near-empty desert from the menu.
        /// </summary>
        public static string ThinTo(double share)
        {
            EndingDirector director;
            SandField field;
            // The ending must be ready before any of the checks that follow.
            if (!EndingReady(out director, out field))
            {
                return "Indisponible ici.";
            }
            // Refused while the ending runs, since the show owns the desert then.
            if (director.Running)
            {
                return "La fin est en cours : « Scène suivante » ou « Revenir avant la fin » d'abord.";
            }
            if (GrandSweep.Running)
            {
                return "Le coup de balai est en cours.";
            }
            // Only a full desert at stage 0 can be thinned.
            if (EndingState.Stage != EndingState.Playing)
            {
                return "Le désert est déjà balayé : « Remettre tout le sable » pour repartir d'un désert plein.";
            }
            GameConfig config = Game.Config;
            GameState state = Game.State;
            double target = config.sandField.targetVolume;
            // Thin is asked to keep target times share, with its other two arguments passed as
            // they stand, and returns the volume actually kept; later values use what was kept,
            // not what was asked. A target of 2000 at 4% asks for 80.
            double kept = field.Thin(target * share, 9f, 0.3f);
            // Grains carried or held by machines are zeroed, so nothing in transit counts against
            // what is left.
            state.carriedGrains = 0d;
            state.machineGrains = 0d;
            // what is left is removed silently, by the same ledger the model
            // uses: the shortfall and the single grains leave the owed sum
            state.removedVolume = Math.Max(0d,
                target - kept - state.singleGrains / config.GrainsPerCubicMeter);
            // soldGrains is backed out of Game.RemainingGrains, read after removedVolume changed,
            // so sold and remaining add up to the total. For removedVolume above: with target
            // 2000, kept 80 and 400 single grains at 400 per cubic metre, it is 2000 - 80 - 1 =
            // 1919.
            state.soldGrains = config.economy.totalGrains - Game.RemainingGrains;
            // A music fade of 0 applies the scene audio at once.
            SettleSite(0f);
            return $"Désert vidé à {NumberFormat.Percent(Game.EmptiedRatio)} : "
                 + "il ne reste qu'une pellicule de sable par plaques.";
        }

        /// <summary>
        /// Leaves exactly one grain and settles everything on it.
        /// </summary>
        public static string LeaveOneGrain()
        {
            // Unlike ThinTo, a running ending does not refuse: it is cancelled first.
            EndingDirector director;
            SandField field;
            if (!EndingReady(out director, out field))
            {
                return "Indisponible ici.";
            }
            if (director.Running)
            {
                director.Cancel();
            }
            // Sweep leaves the ledger so that at least the one grain stays, then the site settles
            // on it.
            Sweep(field);
            SettleSite(1.5f);
            return "Il reste 1 grain : tout le chantier s'arrête. Marcel vous attend à l'étal, touche E.";
        }

        /// <summary>
        /// Refused while the ending already runs; a swept desert is reused as it is.
        /// </summary>
        public static string PlayEnding()
        {
            EndingDirector director;
            SandField field;
            if (!EndingReady(out director, out field))
            {
                return "Indisponible ici.";
            }
            if (director.Running)
            {
                return "La fin est déjà en cours : « Scène suivante » pour avancer.";
            }
            // a desert already swept is kept, not swept again
            if (EndingState.Stage == EndingState.Playing)
            {
                Sweep(field);
                SettleSite(1.5f);
            }
            // Play returning false is read as an open panel blocking the start, and the message
            // says so.
            if (!director.Play())
            {
                return "Impossible pour l'instant : fermer d'abord le panneau ouvert.";
            }
            return "La fin commence. Fermer ce menu (P) pour la regarder ; maintenir Espace passe une scène.";
        }

        /// <summary>
        /// Only works on a running ending.
        /// </summary>
        public static string NextBeat()
        {
            EndingDirector director = EndingDirector.Instance;
            if (director == null)
            {
                return "Indisponible ici.";
            }
            if (!director.Running)
            {
                return "La fin n'est pas en cours : « Jouer la fin » d'abord.";
            }
            // The beat name is read before Skip, so the message names the beat just passed while
            // BeatIndex already gives the new one; the index starts at 0, hence +1.
            string beat = director.Beat;
            director.Skip();
            return $"Scène « {beat} » passée ({director.BeatIndex + 1} sur {director.BeatCount}).";
        }

        /// <summary>
        /// Skips the rest of the show and leaves the state it ends on: swept
        /// desert, settled site, shop reopened.
        /// </summary>
        public static string AfterEnding()
        {
            // A running show is finished whole rather than cancelled, so its end state is reached
            // before the stage is applied.
            EndingDirector director;
            SandField field;
            if (!EndingReady(out director, out field))
            {
                return "Indisponible ici.";
            }
            if (director.Running)
            {
                director.FinishAll();
            }
            if (EndingState.Stage == EndingState.Playing)
            {
                // Sweeping only at stage 0 means a desert already swept is not counted twice.
                Sweep(field);
            }
            // ApplySeen follows the sweep, then the site is settled on the final state.
            EndingState.ApplySeen();
            SettleSite(1.5f);
            return "La fin est vue : désert vide, chantier au repos, boutique rouverte.";
        }

        /// <summary>
        /// Straight to the receipt: the desert swept and settled first if it is
        /// still full, then the receipt's own beat takes over.
        /// </summary>
        public static string ShowReceipt()
        {
            // Refused while the grand sweep runs, and when the receipt beat is already on screen.
            EndingDirector director;
            SandField field;
            if (!EndingReady(out director, out field))
            {
                return "Indisponible ici.";
            }
            if (GrandSweep.Running)
            {
                return "Le coup de balai est en cours.";
            }
            if (director.Running && director.Beat == EndingConfig.Recu)
            {
                return "Le reçu est déjà à l'écran.";
            }
            // A full desert is swept and settled first, so the receipt is drawn from a finished
            // ledger.
            if (EndingState.Stage == EndingState.Playing)
            {
                Sweep(field);
                SettleSite(1.5f);
            }
            // JumpTo returning false is read as an open panel blocking it.
            if (!director.JumpTo(EndingConfig.Recu))
            {
                return "Impossible pour l'instant : fermer d'abord le panneau ouvert.";
            }
            // On success the message shown comes from the ending config.
            return Game.Config.ending.receiptCheatText;
        }

        /// <summary>Again at the price: refused until the ending was watched once.</summary>
        public static string ReplayEnding()
        {
            // Replay needs the ending already watched, stage 2; ThinTo treats stage 0 as the full
            // desert.
            EndingDirector director;
            SandField field;
            if (!EndingReady(out director, out field))
            {
                return "Indisponible ici.";
            }
            if (EndingState.Stage != EndingState.Seen)
            {
                return "La fin n'a pas encore été vue : « Jouer la fin » ou « Après la fin » d'abord.";
            }
            if (director.Running)
            {
                return "La fin est déjà en cours : « Scène suivante » pour avancer.";
            }
            if (!director.Replay())
            {
                return "Impossible pour l'instant : fermer d'abord le panneau ouvert.";
            }
            return $"{Game.Config.ending.replayNote} Fermer ce menu (P) pour la regarder.";
        }

        /// <summary>
        /// Moves the day on by a few hours, refused while the ending runs.
        /// Before the ending was watched, the note on coming back is added.
        /// </summary>
        public static string AddHours(float hours)
        {
            // Needs the day cycle with its config and the ending config, whose texts build the
            // message.
            DayCycle day = DayCycle.Instance;
            EndingConfig config = EndingState.Config;
            if (day == null || config == null || day.Config == null)
            {
                return "Indisponible ici.";
            }
            // the scene clock owns the sky while a scene runs
            if (EndingDirector.Instance != null && EndingDirector.Instance.Running)
            {
                return "La fin est en cours : « Scène suivante » pour avancer.";
            }
            // AddHours is applied first, so day.Hour below already reads the new hour.
            day.AddHours(hours);
            // The hour token in the configured text is replaced by the clock string for the new
            // hour.
            string logged = config.skipHoursText.Replace(config.hourToken, config.Clock(day.Hour));
            // At stage 2 only the logged line is returned; before it, the coming-back note is
            // appended.
            return EndingState.Stage == EndingState.Seen
                ? logged
                : $"{logged} {config.skipHoursBack}";
        }

        /// <summary>The configured skip, three hours by default.</summary>
        public static string SkipHours()
        {
            // Without an ending config the skip is 3 hours; AddHours then refuses anyway for the
            // missing config.
            EndingConfig config = EndingState.Config;
            return AddHours(config != null ? config.skipHours : 3f);
        }

        /// <summary>
        /// Back before the ending: the show cancelled, a running sweep
        /// completed, the day reset and the ending undone; the sand stays as it is.
        /// </summary>
        public static string BeforeEnding()
        {
            // The order matters: the show is cancelled, a running sweep completed, the day reset,
            // then EndingState rewound and the site settled; the sand itself is never touched.
            EndingDirector director;
            SandField field;
            if (!EndingReady(out director, out field))
            {
                return "Indisponible ici.";
            }
            if (director.Running)
            {
                director.Cancel();
            }
            if (GrandSweep.Running)
            {
                GrandSweep.Instance.Complete();
            }
            if (DayCycle.Instance != null)
            {
                DayCycle.Instance.ResetToStuck();
            }
            EndingState.Rewind();
            SettleSite(1.5f);
            return "Retour avant la fin : le chantier reprend, le sable reste tel quel.";
        }

        /// <summary>Opens the patch notes panel, unless the ending is on.</summary>
        public static string ShowNotes()
        {
            // Returns an empty string when the panel opens, so the caller has no message to show.
            PatchNotesPanel notes = UnityEngine.Object.FindAnyObjectByType<PatchNotesPanel>();
            if (notes == null)
            {
                return "Indisponible ici.";
            }
            // Refused while the ending is active.
            if (EndingDirector.Active)
            {
                return "Indisponible pendant la fin.";
            }
            notes.Open();
            return string.Empty;
        }

        // ---------------------------------------------------------------
        // Scénario
        // ---------------------------------------------------------------

        public static void Hire(int count)
        {
            // Returns silently without a crew config.
            CrewConfig config = Game.Config.crew;
            if (config == null)
            {
                return;
            }
            // Capped at maxWorkers with no floor: 3 workers, max 5 and count 4 gives 5, and a
            // negative count lowers the number.
            Game.State.workers = Mathf.Min(config.maxWorkers, Game.State.workers + count);
            Game.State.NotifyChanged();
        }

        public static void GiveMachine()
        {
            // Only the first configured machine is given; a missing or empty list does nothing.
            MachineDefinition[] machines = Game.Config.machines;
            if (machines == null || machines.Length == 0)
            {
                return;
            }
            Game.State.ownedMachines.Add(machines[0].id);
            Game.State.NotifyChanged();
        }

        public static void Drive(bool on)
        {
            // Without a vehicle in the scene the call does nothing.
            PlayerVehicle vehicle = UnityEngine.Object.FindAnyObjectByType<PlayerVehicle>();
            if (vehicle == null)
            {
                return;
            }
            if (on)
            {
                vehicle.Enter();
            }
            else
            {
                vehicle.Exit();
            }
        }

        public static void PlantFlag(Vector3 position)
        {
            // Without a WorkSite the flag is not planted.
            if (WorkSite.Instance != null)
            {
                WorkSite.Instance.Place(position);
            }
        }

        public static void SetTool(string id)
        {
            // Any id is accepted and added to the owned tools as it stands; nothing here checks it
            // against the config.
            Game.State.ownedTools.Add(id);
            Game.State.toolId = id;
            Game.State.NotifyChanged();
        }

        public static void SetContainer(string id)
        {
            // Same as SetTool, on containers.
            Game.State.ownedContainers.Add(id);
            Game.State.containerId = id;
            Game.State.NotifyChanged();
        }

        // ---------------------------------------------------------------
        // Déplacements et caméra
        // ---------------------------------------------------------------

        public static void Teleport(Vector3 position)
        {
            // Goes through the motor's own Teleport; without a motor nothing moves.
            PlayerMotor motor = UnityEngine.Object.FindAnyObjectByType<PlayerMotor>();
            if (motor != null)
            {
                motor.Teleport(position);
            }
        }

        public static void TeleportToMerchant()
        {
            // Lands on the merchant's talk point, not the merchant's own position.
            Merchant merchant = Merchant.Instance;
            if (merchant != null)
            {
                Teleport(merchant.TalkPoint.position);
            }
        }

        public static void LookAt(float pan, float tilt)
        {
            // Pan and tilt are in degrees, as StandNear and LookAtPoint compute them.
            PlayerLook look = UnityEngine.Object.FindAnyObjectByType<PlayerLook>();
            if (look != null)
            {
                look.LookAt(pan, tilt);
            }
        }

        public static void SetTimeScale(float scale)
        {
            // Clamped to 0 to 20; 0 pauses everything that runs on scaled time.
            Time.timeScale = Mathf.Clamp(scale, 0f, 20f);
        }

        /// <summary>
        /// Takes a given share of the desert in small, deep strokes at random
        /// places, so what is left is very dispersed.
        /// </summary>
        public static void RemoveShare(float share)
        {
            // Needs a ready sand field; otherwise nothing is removed and no notification sent.
            SandField field = SandField.Instance;
            if (field == null || !field.Ready)
            {
                return;
            }
            // The share is clamped to 0 to 1, then taken of the configured target volume.
            float target = Game.Config.sandField.targetVolume * Mathf.Clamp01(share);
            // Half the world size, so positions can be drawn around the centre.
            float half = Game.Config.sandField.worldSize * 0.5f;
            float removed = 0f;
            // Seeded from the tick count, so each run digs different places.
            System.Random random = new System.Random(System.Environment.TickCount);
            // Stops once removed reaches the target or after 4000 strokes; removed sums what
            // Remove reports, so strokes where the sand is already gone add nothing and the cap
            // ends the loop.
            for (int stroke = 0; stroke < 4000 && removed < target; stroke++)
            {
                // Positions fall within the central 80% of the field on each axis: with worldSize
                // 200, x and z range from -80 to 80.
                Vector3 position = new Vector3(
                    ((float)random.NextDouble() * 2f - 1f) * half * 0.8f,
                    0f,
                    ((float)random.NextDouble() * 2f - 1f) * half * 0.8f);
                // a small, deep stroke, so the remaining grains are isolated rather than mounds
                removed += field.Remove(position, 7f, 30f);
            }
            // Only the general notification follows; nothing here recounts grains or volumes.
            Game.State.NotifyChanged();
        }

        /// <summary>
        /// Renders a second camera, copied from the main one, from above into a
        /// PNG, so a whole area can be seen from the top.
        /// </summary>
        public static string AerialShot(string path, Vector3 position, Vector3 target, float fieldOfView)
        {
            // Without a main camera nothing is rendered or written.
            Camera main = Camera.main;
            if (main == null)
            {
                return "pas de caméra";
            }
            // The rig is temporary and destroyed once the picture is written.
            GameObject rigObject = new GameObject("Vue aérienne");
            Camera lens = rigObject.AddComponent<Camera>();
            // Settings are copied from the main camera first, then field of view and pose are
            // overridden.
            lens.CopyFrom(main);
            lens.fieldOfView = fieldOfView;
            rigObject.transform.SetPositionAndRotation(position, Quaternion.LookRotation(target - position, Vector3.up));
            // The URP camera data is added so the shot goes through post-processing like the main
            // view.
            rigObject.AddComponent<UniversalAdditionalCameraData>().renderPostProcessing = true;
            // A temporary 1920 × 1080 target with a 24-bit depth buffer, released after the read.
            RenderTexture renderTexture = RenderTexture.GetTemporary(1920, 1080, 24, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
            lens.targetTexture = renderTexture;
            lens.Render();
            // ReadPixels reads from the active render texture, so the current one is saved and put
            // back afterward.
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = renderTexture;
            // RGB24 without mipmaps matches the PNG written below; the size must match the
            // rectangle read.
            Texture2D image = new Texture2D(1920, 1080, TextureFormat.RGB24, false);
            image.ReadPixels(new Rect(0, 0, 1920, 1080), 0, 0);
            image.Apply();
            RenderTexture.active = previous;
            // The camera is detached from the target before the target is released.
            lens.targetTexture = null;
            // Written synchronously to the given path; the folder must already exist.
            try
            {
                File.WriteAllBytes(path, image.EncodeToPNG());
            }
            finally
            {
                // Released and destroyed even when the write fails, so repeated shots leave nothing
                // behind.
                RenderTexture.ReleaseTemporary(renderTexture);
                UnityEngine.Object.Destroy(image);
                UnityEngine.Object.Destroy(rigObject);
            }
            return path;
        }

        // An overhead view must not be glued to the player: the Cinemachine brain
        // is silenced while the main camera is placed, and restoring puts the
        // brain and the field of view back as they were.
        public static string AerialView(bool on, Vector3 position, Vector3 target, float fieldOfView)
        {
            // Without a main camera nothing changes.
            Camera camera = Camera.main;
            if (camera == null)
            {
                return "pas de caméra";
            }
            if (on)
            {
                // Only the first switch finds the brain and stores the field of view; switching on
                // again while overhead keeps the stored values.
                if (aerialBrain == null)
                {
                    foreach (Behaviour behaviour in camera.GetComponents<Behaviour>())
                    {
                        // The brain is found by type name, so no direct reference to its package
                        // is needed; the last match is kept.
                        if (behaviour.GetType().Name == "CinemachineBrain")
                        {
                            aerialBrain = behaviour;
                        }
                    }
                    // Stored whether or not a brain was found.
                    aerialFov = camera.fieldOfView;
                }
                // The brain is disabled so it stops moving the camera back to the player.
                if (aerialBrain != null)
                {
                    aerialBrain.enabled = false;
                }
                // The camera looks from the given position toward the target, with world up kept
                // up.
                camera.transform.SetPositionAndRotation(
                    position, Quaternion.LookRotation(target - position, Vector3.up));
                camera.fieldOfView = fieldOfView;
                return "vue aérienne";
            }
            // Switching off re-enables the brain and writes back the stored field of view, both
            // only when a brain had been found.
            if (aerialBrain != null)
            {
                aerialBrain.enabled = true;
                camera.fieldOfView = aerialFov;
            }
            // Cleared so the next switch reads the brain and field of view afresh.
            aerialBrain = null;
            return "vue du joueur";
        }

        public static void ShowInterface(bool visible)
        {
            // Every canvas found gets the same enabled flag.
            Canvas[] canvases = UnityEngine.Object.FindObjectsByType<Canvas>();
            foreach (Canvas canvas in canvases)
            {
                canvas.enabled = visible;
            }
        }

        /// <summary>Highest sand-covered point in a window around the world's origin: where a tent can go.</summary>
        public static Vector3 HighestSand(float radius)
        {
            // Without a ready field the origin is returned.
            SandField field = SandField.Instance;
            Vector3 best = Vector3.zero;
            float bestHeight = float.MinValue;
            if (field == null || !field.Ready)
            {
                return best;
            }
            // A grid every 2 units from -radius to radius on both axes: radius 10 gives 11 by 11,
            // 121 samples.
            for (float z = -radius; z <= radius; z += 2f)
            {
                for (float x = -radius; x <= radius; x += 2f)
                {
                    Vector3 point = new Vector3(x, 0f, z);
                    // Points where SampleSand is below 0.5 are skipped, so only sand-covered
                    // points compete.
                    if (field.SampleSand(point) < 0.5f)
                    {
                        continue;
                    }
                    float height = field.SampleHeight(point);
                    if (height > bestHeight)
                    {
                        bestHeight = height;
                        best = new Vector3(x, height, z);
                    }
                }
            }
            // When no point qualifies, the zero vector is returned.
            return best;
        }

        // ---------------------------------------------------------------
        // Captures
        // ---------------------------------------------------------------

        /// <summary>Where a debug capture goes: inside the project while in the editor.</summary>
        public static string ScreenshotPath()
        {
            // In the editor the path is relative to the working directory; in a build it is the
            // persistent data folder.
            string folder = Application.isEditor
                ? "Docs/Screenshots"
                : Application.persistentDataPath;
            // Named to the second, so two captures in the same second get the same name.
            return Path.Combine(folder, $"capture_{DateTime.Now:yyyyMMdd_HHmmss}.png");
        }

        public static string Screenshot(string path, int superSize)
        {
            // superSize is clamped to 1 to 4; CaptureScreenshot writes the file at the end of the
            // frame, after this has returned.
            ScreenCapture.CaptureScreenshot(path, Mathf.Clamp(superSize, 1, 4));
            return path;
        }

        static IEnumerator Delayed(string path, float seconds)
        {
            // WaitForSeconds counts scaled time, so at a time scale of 0 the capture never comes.
            yield return new WaitForSeconds(seconds);
            Screenshot(path, 1);
        }

        /// <summary>The ending's cast and stage as one sentence: stands, carry, bones, stage.</summary>
        public static string ActorReport()
        {
            // Director, Marcel's actor and a main camera are all needed.
            EndingDirector director = EndingDirector.Instance;
            MarcelActor actor = MarcelActor.Instance;
            Camera camera = Camera.main;
            if (director == null || actor == null || camera == null)
            {
                return "Indisponible ici.";
            }
            MerchantHead head = actor.GetComponent<MerchantHead>();
            Animator animator = actor.GetComponentInChildren<Animator>();
            HeroGrain grain = HeroGrain.Instance;
            CloseUp closeUp = CloseUp.Instance;
            // Reads layer 0 of the first Animator found under the actor; any state other than the
            // three named is reported as Idle.
            AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
            string clip = state.IsName("Walk") ? "Walk" : state.IsName("Talk")
                ? "Talk" : state.IsName("Sell") ? "Sell" : "Idle";
            // Horizontal distance from the player, height dropped.
            Vector3 gap = actor.transform.position - director.Motor.transform.position;
            gap.y = 0f;
            // Horizontal drift from his home position.
            Vector3 drift = actor.transform.position - actor.HomePosition;
            drift.y = 0f;
            // height above the sand he stands on
            float ground = SandField.Instance != null
                ? actor.transform.position.y - SandField.Instance.SampleHeight(actor.transform.position)
                : 0f;
            // Height above the sand is shown in centimetres, 0.12 reading 12 cm; the grain counts
            // as held only when it is shown and its holder is the actor's hand point.
            return $"scène={(director.Running ? director.Beat : "-")} t={director.BeatClock:0.0} "
                 + $"| Marcel pris={actor.Taken} chez lui={actor.AtHome} (à {drift.magnitude:0.00} m) "
                 + $"marche={actor.Moving} à {gap.magnitude:0.00} m du joueur, sol {ground * 100f:0} cm, anim={clip}, garde-tête="
                 + $"{head != null && head.enabled}, pince={actor.TweezersShown}, grain="
                 + $"{grain != null && grain.Shown && grain.Holder == actor.HandPoint} "
                 + $"| joueur à {director.Stage.MarkDistance:0.00} m du repère, écart de regard="
                 + $"{director.Stage.LookError:0.0}°, champ={camera.fieldOfView:0.0}, sensations="
                 + $"{director.Feel != null && director.Feel.enabled} "
                 + $"| bandes={director.Bars.Amount:0.00} caméra de fin={director.Shot.Live} "
                 + $"fondu={director.Shot.Blending} carte={director.Card.Shown} "
                 + $"gros plan={(closeUp != null ? closeUp.Weight.ToString("0.00") : "-")} "
                 + $"paupières={director.Lids.Open:0.00} "
                 + $"spectateurs={director.Stage.WatcherCount} "
                 + $"temps={Time.timeScale:0.0}";
        }

        /// <summary>The running beat's phase, empty when no ending runs.</summary>
        public static string HourPhase()
        {
            // Empty when there is no director or no ending running.
            EndingDirector director = EndingDirector.Instance;
            if (director == null || !director.Running)
            {
                return string.Empty;
            }
            // Each beat name maps to its own scene type, whose Phase is returned; an unknown beat
            // gives an empty string. BurstOnPhase compares against these strings.
            if (director.Beat == EndingConfig.Grain)
            {
                return director.Scene<BeatGrain>().Phase;
            }
            if (director.Beat == EndingConfig.Heure)
            {
                return director.Scene<BeatHeure>().Phase;
            }
            if (director.Beat == EndingConfig.Tournee)
            {
                return director.Scene<BeatTournee>().Phase;
            }
            if (director.Beat == EndingConfig.Maree)
            {
                return director.Scene<BeatMaree>().Phase;
            }
            if (director.Beat == EndingConfig.Nuit)
            {
                return director.Scene<BeatNuit>().Phase;
            }
            if (director.Beat == EndingConfig.Recu)
            {
                return director.Scene<BeatRecu>().Phase;
            }
            if (director.Beat == EndingConfig.Reveil)
            {
                return director.Scene<BeatReveil>().Phase;
            }
            return string.Empty;
        }

        public static string HourReport()
        {
            // Director and main camera are needed; other parts shown as a dash when missing.
            EndingDirector director = EndingDirector.Instance;
            Camera camera = Camera.main;
            if (director == null || camera == null)
            {
                return "Indisponible ici.";
            }
            // The grain beat's scene is read whatever beat runs, so its values may be from an
            // earlier or later beat.
            BeatGrain beat = director.Scene<BeatGrain>();
            HeroGrain grain = HeroGrain.Instance;
            LastGrainFx fx = LastGrainFx.Instance;
            DayCycle day = DayCycle.Instance;
            EndingWorld world = EndingWorld.Instance;
            EndingCounter counter = director.Counter;
            EndingTitle title = director.Title;
            PlayerMotor player = director.Motor;
            // Without a merchant the funnel is the world origin, and the distance is measured to
            // that.
            Vector3 funnel = Merchant.Instance != null ? Merchant.Instance.FunnelPoint : Vector3.zero;
            Vector3 gap = player.transform.position - funnel;
            gap.y = 0f;
            // A null music id is shown with a fixed word.
            string music = AudioManager.MusicId ?? "aucune";
            // The reminder's last text is added only when at least one reminder was given.
            return $"scène={(director.Running ? director.Beat : "-")} phase={HourPhase()} "
                 + $"t={director.BeatClock:0.0} "
                 + $"| joueur à {gap.magnitude:0.00} m de l'entonnoir, dépôt possible={beat.CanDropNow}, "
                 + $"rappels={beat.Reminders}{(beat.Reminders > 0 ? $" ({beat.LastReminder})" : string.Empty)}, "
                 + $"rappel de laisse={beat.TetherPull:0.00} m, marche libre={director.FreeWalk}, "
                 + $"pieds={player.enabled}, entrées={director.Input.GameplayEnabled} "
                 + $"| grain visible={(grain != null ? grain.Visible.ToString("0.0") : "-")} à "
                 + $"{(grain != null ? grain.Position.ToString("0.0") : "-")}, "
                 + $"montée={beat.RideProgress:0.00} à {beat.RideSpeed:0.0} m/s, "
                 + $"balise={(fx != null ? fx.BeaconShown.ToString("0.0") : "-")}, "
                 + $"onde={fx != null && fx.RingPlaying} "
                 + $"| caméra de fin={director.Shot.Live} en {camera.transform.position:0.0} "
                 + $"champ={camera.fieldOfView:0.0} "
                 + $"bandes={director.Bars.Amount:0.00} temps={Time.timeScale:0.00} HUD={director.HudAlpha:0} "
                 + $"| compteur « {(counter != null ? counter.Text : "-")} » affiché="
                 + $"{counter != null && counter.Shown} alpha={(counter != null ? counter.Alpha.ToString("0.0") : "-")}, "
                 + $"titre « {(title != null && title.Shown ? title.Text : "")} » alpha="
                 + $"{(title != null ? title.Alpha.ToString("0.0") : "-")} "
                 + $"| restants={Game.RemainingGrains:0} sous={Game.State.money:0} "
                 + $"outil={Game.State.toolId} palier={EndingState.Stage} "
                 + $"| heure={(day != null ? day.Hour.ToString("0.00") : "-")} "
                 + $"soleil={(day != null ? day.SunElevation.ToString("0.0") : "-")}° "
                 + $"bocal={(world != null ? world.Jar.Level.ToString("0.00") : "-")} "
                 + $"lampe={world != null && world.Lamp.Shown} musique={music}";
        }

        /// <summary>The night beats' own log line: the gaze, the sky, the tide,
        /// the watchers, the veil and the sounds still looping.</summary>
        public static string NightReport()
        {
            // Director and main camera are needed; the rest is shown as a dash or false when
            // missing.
            EndingDirector director = EndingDirector.Instance;
            Camera camera = Camera.main;
            if (director == null || camera == null)
            {
                return "Indisponible ici.";
            }
            DayCycle day = DayCycle.Instance;
            EndingWorld world = EndingWorld.Instance;
            BeatTournee tour = director.Scene<BeatTournee>();
            BeatNuit night = director.Scene<BeatNuit>();
            SleepVeil veil = director.Veil;
            CloseUp closeUp = CloseUp.Instance;
            PlayerLook look = director.Look;
            Tide tide = world != null ? world.Tide : null;
            StarRibbon ribbon = world != null ? world.Ribbon : null;
            // Camera height above the player's feet.
            float aboveHead = camera.transform.position.y - director.Motor.transform.position.y;
            // every looping sound still audible, with its volume
            string loops = string.Empty;
            // Lists looping sources under the audio manager that are playing, have a clip and sit
            // above 0.001 volume, each with its volume.
            AudioManager audio = AudioManager.Instance;
            if (audio != null)
            {
                foreach (AudioSource source in audio.GetComponentsInChildren<AudioSource>())
                {
                    if (source.loop && source.isPlaying && source.clip != null && source.volume > 0.001f)
                    {
                        loops += $"{source.clip.name} {source.volume:0.00} ";
                    }
                }
            }
            // Counts watchers whose bubble anchor falls inside the picture.
            int seen = 0;
            int watchers = director.Stage.WatcherCount;
            for (int seat = 0; seat < watchers; seat++)
            {
                Worker watcher = director.Stage.WatcherAt(seat);
                if (watcher == null)
                {
                    continue;
                }
                // In front of the camera (z above 0) and strictly inside 0 to 1 on both axes; a
                // point on the edge does not count.
                Vector3 viewport = camera.WorldToViewportPoint(watcher.BubbleAnchor.position);
                if (viewport.z > 0f && viewport.x > 0f && viewport.x < 1f && viewport.y > 0f && viewport.y < 1f)
                {
                    seen++;
                }
            }
            // Pan is wrapped to 0 to 360 and tilt negated so upward reads positive; roll uses
            // DeltaAngle, so 350° reads -10°. Passable is true when a beat runs, except during the
            // night beat while it is interactive.
            return $"scène={(director.Running ? director.Beat : "-")} phase={HourPhase()} "
                 + $"t={director.BeatClock:0.0} "
                 + $"| regard cap={Mathf.Repeat(look.Pan, 360f):0} hauteur={-look.Tilt:0}° guidage={tour.Guiding:0.00} "
                 + $"libre={director.FreeLook} "
                 + $"tête à {aboveHead:0.00} m roulis={Mathf.DeltaAngle(0f, camera.transform.eulerAngles.z):0}° "
                 + $"champ={camera.fieldOfView:0} "
                 + $"| ruban={ribbon != null && ribbon.Playing} à {(ribbon != null ? ribbon.Progress.ToString("0.00") : "-")} "
                 + $"entretenu={ribbon != null && ribbon.Sustaining} étoiles={(day != null ? day.StarReveal.ToString("0.00") : "-")} "
                 + $"heure={(day != null ? day.Hour.ToString("0.00") : "-")} | eau={tide != null && tide.Shown} "
                 + $"monte={tide != null && tide.Rising} niveau={(tide != null && tide.Shown ? tide.Level.ToString("0.00") : "-")} "
                 + $"sol mouillé={(tide != null && tide.Shown ? tide.ShareAtLevel(tide.Level).ToString("0.00") : "0")} "
                 + $"| spectateurs={watchers} (déplacés={tour.WatchersMoved}, à l'image {seen}) "
                 + $"répliques d'ouvriers={tour.WorkerLines} dont à l'image {tour.WorkerLinesSeen} "
                 + $"| caméra de fin={director.Shot.Live} en {camera.transform.position:0.0} bandes={director.Bars.Amount:0.00} "
                 + $"fondu={director.Shot.Blending} "
                 + $"| paupières={director.Lids.Open:0.00} flou={(closeUp != null ? closeUp.Weight.ToString("0.00") : "-")} "
                 + $"lueur={(veil != null ? veil.Glow.ToString("0.00") : "-")} "
                 + $"chaleur={(veil != null ? veil.Warmth.ToString("0.00") : "-")} "
                 + $"texte « {(veil != null && veil.LineShown ? veil.Line : "")} » "
                 + $"alpha={(veil != null ? veil.LineAlpha.ToString("0.00") : "-")} "
                 + $"invite « {(director.PromptShown ? director.PromptText : "")} » "
                 + $"| immobile={night.Idle:0} s rappels={night.Reminders} redites={night.Repeats} scellés={night.Seals} "
                 + $"passable={(director.Running && director.BeatIndex >= 0 && (director.Beat != EndingConfig.Nuit || !night.Interactive))} "
                 + $"| palier={EndingState.Stage} musique={AudioManager.MusicId ?? "aucune"} "
                 + $"boucles: {loops}"
                 + $"(nuit {(world != null ? world.NightSound.ToString("0.00") : "-")}, "
                 + $"marée {(world != null ? world.TideSound.ToString("0.00") : "-")}) "
                 + $"temps={Time.timeScale:0.0}";
        }

        /// <summary>The after-the-ending scene: settled desert, day, HUD, tide, receipt, waking and sounds.</summary>
        public static string AfterReport()
        {
            // Director and main camera are needed; the rest is shown as a dash or false when
            // missing.
            EndingDirector director = EndingDirector.Instance;
            Camera camera = Camera.main;
            if (director == null || camera == null)
            {
                return "Indisponible ici.";
            }
            DayCycle day = DayCycle.Instance;
            EndingWorld world = EndingWorld.Instance;
            HudController hudController = UnityEngine.Object.FindAnyObjectByType<HudController>();
            HudClock hudClock = UnityEngine.Object.FindAnyObjectByType<HudClock>();
            ReceiptPanel receipt = director.Receipt;
            BeatReveil waking = director.Scene<BeatReveil>();
            Tide tide = world != null ? world.Tide : null;
            GameState state = Game.State;
            // every looping sound still audible, with its volume
            string loops = string.Empty;
            // Same looping-sound listing as NightReport.
            AudioManager audio = AudioManager.Instance;
            if (audio != null)
            {
                foreach (AudioSource source in audio.GetComponentsInChildren<AudioSource>())
                {
                    if (source.loop && source.isPlaying && source.clip != null && source.volume > 0.001f)
                    {
                        loops += $"{source.clip.name} {source.volume:0.00} ";
                    }
                }
            }
            // Camera height above the player's feet.
            float aboveHead = camera.transform.position.y - director.Motor.transform.position.y;
            MarcelActor actor = MarcelActor.Instance;
            // Tide low and high levels are shown only once measured, the level only while the tide
            // is shown.
            return $"scène={(director.Running ? director.Beat : "-")} phase={HourPhase()} "
                 + $"t={director.BeatClock:0.0} reprise={director.Replaying} | palier={EndingState.Stage} "
                 + $"heure={(day != null ? day.Hour.ToString("0.00") : "-")} "
                 + $"coule={day != null && day.Flowing} tenue={day != null && day.Held} "
                 + $"horloge={state.endClock:0.0} travail={state.endSeconds:0} s "
                 + $"soleil={(day != null ? day.SunElevation.ToString("0.0") : "-")}° "
                 + $"étoiles={(day != null ? day.StarReveal.ToString("0.00") : "-")} "
                 + $"| HUD « {(hudController != null ? hudController.StatusLine : "-")} » "
                 + $"horloge « {(hudClock != null ? hudClock.Text : "-")} » visible={hudClock != null && hudClock.Visible} "
                 + $"restants={EndingState.ShownRemaining:0} "
                 + $"| eau={tide != null && tide.Shown} niveau={(tide != null && tide.Shown ? tide.Level.ToString("0.00") : "-")} "
                 + $"(basse {(tide != null && tide.Measured ? tide.LowLevel.ToString("0.00") : "-")}, "
                 + $"haute {(tide != null && tide.Measured ? tide.HighLevel.ToString("0.00") : "-")}) "
                 + $"respire={tide != null && tide.Breathing} bocal={(world != null ? world.Jar.Power.ToString("0.00") : "-")} "
                 + $"lampe={world != null && world.Lamp.Shown} obscurité={(world != null ? world.Darkness.ToString("0.00") : "-")} "
                 + $"| reçu phase={(receipt != null ? receipt.Phase : "-")} lignes="
                 + $"{(receipt != null ? receipt.Printed + "/" + receipt.Lines : "-")} fini={receipt != null && receipt.Complete} "
                 + $"affiché={receipt != null && receipt.Shown} | réveil seul={waking.Alone} "
                 + $"répliques d ouvriers={waking.WorkerLines} dont à l image {waking.WorkerLinesSeen} "
                 + $"première réplique à l image={waking.FirstLineSeen} "
                 + $"| Marcel pris={actor != null && actor.Taken} chez lui={actor != null && actor.AtHome} "
                 + $"marche={actor != null && actor.Moving} | paupières={director.Lids.Open:0.00} tête à {aboveHead:0.00} m "
                 + $"roulis={Mathf.DeltaAngle(0f, camera.transform.eulerAngles.z):0}° champ={camera.fieldOfView:0} "
                 + $"marche libre={director.FreeWalk} entrées={director.Input.GameplayEnabled} HUD={director.HudAlpha:0} "
                 + $"invite « {(director.PromptShown ? director.PromptText : "")} » | musique={AudioManager.MusicId ?? "aucune"} "
                 + $"boucles: {loops}"
                 + $" temps={Time.timeScale:0.0} "
                 + $"sauvegardes bloquées={SaveGame.Suppressed}";
        }

        /// <summary>The receipt's own report: every draw attribute, and whether on screen.</summary>
        public static string ReceiptReport()
        {
            // Needs a director holding a receipt panel.
            EndingDirector director = EndingDirector.Instance;
            if (director == null || director.Receipt == null)
            {
                return "Indisponible ici.";
            }
            ReceiptPanel panel = director.Receipt;
            // The receipt is rebuilt from the current state and config, so exact checks that its
            // lines add up to its total.
            EndingReceipt receipt = EndingReceipt.From(Game.State, Game.Config);
            // Line breaks in the transcript become slashes so the report stays on one line.
            return $"reçu : somme={receipt.Sum} total={receipt.total} exact={receipt.Sum == receipt.total} "
                 + $"divers={receipt.other} | largeur max {panel.Widest:0} sur {panel.Inner:0} "
                 + $"| papier {panel.PaperHeight:0} px, écran {panel.ScreenHeight:0} "
                 + $"| {panel.Transcript.Replace("\n", " / ")}";
        }

        /// <summary>The speech bubble against both bands: naked corners would mean it leaves the stage.</summary>
        public static string BubbleReport()
        {
            // Director, a speech bubble, Marcel's actor and a main camera are all needed.
            EndingDirector director = EndingDirector.Instance;
            SpeechBubble bubble = UnityEngine.Object.FindAnyObjectByType<SpeechBubble>();
            MarcelActor actor = MarcelActor.Instance;
            Camera camera = Camera.main;
            if (director == null || bubble == null || actor == null || camera == null)
            {
                return "Indisponible ici.";
            }
            if (!bubble.Visible)
            {
                return "pas de bulle";
            }
            // The bounds are compared against 0 and 1, as viewport units.
            Rect rect = bubble.Bounds;
            // Band height in viewport units: share 0.12 at amount 0.5 gives 0.06 at top and
            // bottom.
            float band = director.Bars.Share * director.Bars.Amount;
            bool inFrame = rect.xMin >= 0f && rect.xMax <= 1f && rect.yMin >= 0f && rect.yMax <= 1f;
            // Clear of the bands means between band and 1 minus band in height.
            bool notUnderBands = rect.yMin >= band && rect.yMax <= 1f - band;
            Vector3 head = camera.WorldToViewportPoint(actor.HeadPosition);
            // Marcel's head counts as in the picture only when in front of the camera and between
            // the bands.
            bool headInFrame = head.z > 0f && head.x > 0f && head.x < 1f
                && head.y > band && head.y < 1f - band;
            return $"bulle « {bubble.Line} » pointe={bubble.Pointing} dans l'écran={inFrame} hors des bandes={notUnderBands} "
                 + $"Marcel à l'image={headInFrame} (tête {head.x:0.00}, {head.y:0.00} ; "
                 + $"bulle de {rect.yMin:0.00} à {rect.yMax:0.00} en hauteur)";
        }

        /// <summary>The distinct one-shot sound clips held by the audio manager.</summary>
        public static string RecentSounds()
        {
            // Without an audio manager there is nothing to list.
            AudioManager audio = AudioManager.Instance;
            if (audio == null)
            {
                return "pas de gestionnaire audio";
            }
            // A sorted set, so names come back once each, in alphabetical order.
            SortedSet<string> names = new SortedSet<string>();
            foreach (AudioSource source in audio.GetComponentsInChildren<AudioSource>())
            {
                // Lists every non-looping source that has a clip, playing or not.
                if (source.clip != null && !source.loop)
                {
                    names.Add(source.clip.name);
                }
            }
            return $"derniers sons joués : {string.Join(", ", names)}";
        }

        // Capture runs still going.
        static int bursting;

        /// <summary>
        /// Runs at subsystem registration, so a count left from an earlier play session does not
        /// carry into the next when the domain is not reloaded.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetBursts()
        {
            bursting = 0;
        }

        /// <summary>
        /// True while any capture run, including one waiting for its phase, is still going.
        /// </summary>
        public static bool BurstRunning => bursting > 0;

        static IEnumerator BurstRoutine(
            string prefix, int count, float interval, bool aerial, Vector3 position, Vector3 target, float fieldOfView)
        {
            // Counted at the start so BurstRunning is true from the first capture.
            bursting++;
            for (int i = 1; i <= count; i++)
            {
                // Files are named prefix_1.png and up; the aerial shots get their own air suffix.
                Screenshot($"{prefix}_{i}.png", 1);
                if (aerial)
                {
                    // A failed write ends the run, so it is no longer counted.
                    try { AerialShot($"{prefix}_air_{i}.png", position, target, fieldOfView); }
                    catch { bursting--; throw; }
                }
                // No wait after the last capture.
                if (i < count)
                {
                    // Real time, so the interval holds whatever the time scale.
                    yield return new WaitForSecondsRealtime(interval);
                }
            }
            // One more frame before the count drops, so the last CaptureScreenshot, written at the
            // end of its frame, is done when BurstRunning turns false.
            yield return null;
            bursting--;
        }

        public static string Burst(string prefix, int count, float interval)
        {
            // The timer host is created on first use and reused after.
            if (timer == null)
            {
                timer = new GameObject("Minuteur de debug").AddComponent<Timer>();
            }
            // Aerial off; the position, target and field of view passed are then unused.
            timer.StartCoroutine(BurstRoutine(prefix, count, interval, false, Vector3.zero, Vector3.zero, 60f));
            return prefix;
        }

        public static string BurstWithAerial(
            string prefix, int count, float interval, Vector3 position, Vector3 target, float fieldOfView)
        {
            // Same lazy timer creation as Burst.
            if (timer == null)
            {
                timer = new GameObject("Minuteur de debug").AddComponent<Timer>();
            }
            // Same routine as Burst with the aerial shot added after each screenshot.
            timer.StartCoroutine(BurstRoutine(prefix, count, interval, true, position, target, fieldOfView));
            return prefix;
        }

        /// <summary>
        /// A run of captures that begins when the named phase comes, so the scene
        /// can be recorded without retyping per beat.
        /// </summary>
        static IEnumerator BurstOnPhase(string phase, float delay, string prefix, int count, float interval)
        {
            // Counted for the whole wait, so BurstRunning is true before the phase comes.
            bursting++;
            float waited = 0f;
            // Checked every frame until the phase matches or 90 real seconds pass; after the
            // timeout the burst runs anyway.
            while (HourPhase() != phase && waited < 90f)
            {
                waited += Time.unscaledDeltaTime;
                yield return null;
            }
            // The extra delay also runs in real time.
            if (delay > 0f)
            {
                yield return new WaitForSecondsRealtime(delay);
            }
            // The nested routine keeps its own count, so the total reads two while it runs.
            yield return BurstRoutine(prefix, count, interval, false, Vector3.zero, Vector3.zero, 60f);
            bursting--;
        }

        public static string BurstWhen(string phase, float delay, string prefix, int count, float interval)
        {
            // When the timer host is created here, the run count is also reset to zero.
            if (timer == null)
            {
                timer = new GameObject("Minuteur de debug").AddComponent<Timer>();
                bursting = 0;
            }
            timer.StartCoroutine(BurstOnPhase(phase, delay, prefix, count, interval));
            return prefix;
        }

        /// <summary>Writes the picture a given time after the command returns, so the actor has walked.</summary>
        public static void ShotAfter(string path, float seconds)
        {
            // Same lazy timer creation; the delay runs in scaled time through Delayed.
            if (timer == null)
            {
                timer = new GameObject("Minuteur de debug").AddComponent<Timer>();
            }
            timer.StartCoroutine(Delayed(path, seconds));
        }

        /// <summary>Turns the watching camera toward a world point.</summary>
        public static void LookAtPoint(Vector3 target)
        {
            // Without a main camera nothing turns.
            Camera camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            // Measured from the camera's own position, not from an eye height above the player as
            // in StandNear.
            Vector3 from = target - camera.transform.position;
            LookAt(
                Mathf.Atan2(from.x, from.z) * Mathf.Rad2Deg,
                -Mathf.Atan2(from.y, new Vector2(from.x, from.z).magnitude) * Mathf.Rad2Deg);
        }

        /// <summary>Sets the carried grains for a hand-made payout and sells them.</summary>
        public static double Sell(double grains)
        {
            // Without a merchant nothing changes and 0 is returned.
            if (Merchant.Instance == null)
            {
                return 0.0;
            }
            // Carried grains are replaced, not added to, so any load already carried is lost
            // before the sale.
            Game.State.carriedGrains = grains;
            return Merchant.Instance.SellAll();
        }
    }
}
