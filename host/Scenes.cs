/*
 * The three scenes of SceneNames, built in code when the engine asks for them, as the editor's
 * scene files would lay them out: Boot holds the BootLoader, MainMenu the menu and its buttons,
 * and Game the camera, the sand field, Marcel's stall, the player with every component wired, the
 * machine, the site, the world's services, the ending's director and stand-ins, the interface
 * and the debug menu. Wire sets a [SerializeField] field the way the scene file would.
 */
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VideUnDesert.Core;
using VideUnDesert.DebugTools;
using VideUnDesert.Gameplay;
using VideUnDesert.Player;
using VideUnDesert.UI;

namespace VideUnDesert.Host
{
    /// <summary>
    /// Builds the three scenes in code as the engine asks for them; each builder makes its objects
    /// with AddComponent and then sets their [SerializeField] fields through Wire.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Binds each scene name to the builder the engine runs when that scene loads. Program
        /// calls this before Engine.Boot(SceneNames.Boot), so the Boot scene can be found by name
        /// when the engine boots.
        /// </summary>
        public static void Register()
        {
            SceneManager.Register(SceneNames.Boot, BuildBoot);
            SceneManager.Register(SceneNames.MainMenu, BuildMainMenu);
            SceneManager.Register(SceneNames.Game, BuildGame);
        }

        /// <summary>
        /// The Boot scene holds nothing but the BootLoader.
        /// </summary>
        private static void BuildBoot()
        {
            new GameObject("Boot").AddComponent<BootLoader>();
        }

        private static void BuildMainMenu()
        {
            Camera();
            // One overlay canvas holds the title, the menu component and its three buttons.
            // Commands.Shown treats a canvas that is switched off as hiding everything under it.
            Transform canvas = Canvas("Menu");
            Text(canvas, "Titre", "Vide un désert");
            // Wire runs only after AddComponent has returned, so anything the component does at
            // the moment it is added still sees these fields empty.
            MainMenu menu = canvas.gameObject.AddComponent<MainMenu>();
            // Each button row is named after its caption and also shows that caption on its label,
            // so a typed "click Continuer" finds it either way.
            Wire(menu, "continueButton", Button(canvas, "Continuer"));
            Wire(menu, "newGameButton", Button(canvas, "Nouvelle partie"));
            Wire(menu, "quitButton", Button(canvas, "Quitter"));
        }

        private static void BuildGame()
        {
            Camera camera = Camera();
            // The stub brain moves this camera each LateUpdate to the live CinemachineCamera with
            // the highest Priority; the player's eye camera set below gets 10.
            camera.gameObject.AddComponent<CinemachineBrain>();

            // These world objects take no wiring here; only Finds is kept, because it is wired to
            // the player once the body exists.
            new GameObject("Champ de sable").AddComponent<SandField>();
            new GameObject("Direction").AddComponent<GameDirector>();
            Finds finds = new GameObject("Trouvailles").AddComponent<Finds>();
            new GameObject("Cycle du jour").AddComponent<DayCycle>();
            new GameObject("Ambiance").AddComponent<SceneAudio>();
            new GameObject("Grand coup de balai").AddComponent<GrandSweep>();

            // The interface: HUD, clock, bubble, receipt, the ending's hints and patch notes.
            Transform canvas = Canvas("Interface");
            // The HUD's four texts sit under their own "HUD" object, and that object is what the
            // HUD component gets as its root. Its component sits on the shared canvas object along
            // with the other interface components.
            GameObject hudRoot = Child(canvas, "HUD");
            HudController hud = canvas.gameObject.AddComponent<HudController>();
            Wire(hud, "root", hudRoot);
            // The HUD texts start empty, so Commands.Screen, which skips empty texts, leaves them
            // out until something fills them.
            Wire(hud, "money", Text(hudRoot.transform, "Sous"));
            Wire(hud, "load", Text(hudRoot.transform, "Contenant"));
            Wire(hud, "status", Text(hudRoot.transform, "Statut"));
            Wire(hud, "toast", Text(hudRoot.transform, "Annonce"));
            HudClock clock = canvas.gameObject.AddComponent<HudClock>();
            Wire(clock, "label", Text(canvas, "Horloge"));
            GameObject bubbleBox = Child(canvas, "Bulle");
            SpeechBubble bubble = canvas.gameObject.AddComponent<SpeechBubble>();
            // The cast holds because Child always creates its object with a RectTransform.
            Wire(bubble, "box", (RectTransform)bubbleBox.transform);
            Wire(bubble, "text", Text(bubbleBox.transform, "Réplique"));
            GameObject paper = Child(canvas, "Reçu");
            ReceiptPanel receipt = canvas.gameObject.AddComponent<ReceiptPanel>();
            Wire(receipt, "paper", paper);
            Wire(receipt, "text", Text(paper.transform, "Lignes"));
            // The caption is read from Progression.Game.Config when the scene is built, so that
            // config must already be reachable then. The same button is given to the receipt as
            // its prompt, and further down it gets Skip as a click listener.
            Button onward = Button(paper.transform, Progression.Game.Config.ending.receiptPrompt);
            Wire(receipt, "prompt", onward.gameObject);
            // The paper is hidden only after its children exist, so the receipt starts out of view
            // with its text and button already in place.
            paper.SetActive(false);
            GameObject notesPanel = Child(canvas, "Nouveautés");
            PatchNotesPanel notes = canvas.gameObject.AddComponent<PatchNotesPanel>();
            Wire(notes, "panel", notesPanel);
            Wire(notes, "title", Text(notesPanel.transform, "Titre"));
            Wire(notes, "body", Text(notesPanel.transform, "Texte"));
            // Both this panel and the shop have a button captioned "Fermer", and Commands.Click
            // takes the first shown, interactable match it comes across.
            Wire(notes, "closeButton", Button(notesPanel.transform, "Fermer"));
            notesPanel.SetActive(false);
            // Marcel's shop, opened by E at his stall.
            GameObject shopPanel = Child(canvas, "Boutique");
            ShopPanel shop = canvas.gameObject.AddComponent<ShopPanel>();
            Wire(shop, "panel", shopPanel);
            Wire(shop, "closeButton", Button(shopPanel.transform, "Fermer"));
            shopPanel.SetActive(false);

            // Marcel's stall on the pad, Marcel himself behind it.
            float pad = Progression.Game.Config.sandField.PadHeight;
            GameObject stall = new GameObject("Étal");
            stall.transform.position = new Vector3(0f, pad, 9f);
            Merchant merchant = stall.AddComponent<Merchant>();
            // Child positions are local: with the stall at (0, pad, 9), the counter ends up at (0,
            // pad, 7) in the world, on the side that faces the player's start.
            Wire(merchant, "talkPoint", Point(stall.transform, "Comptoir", new Vector3(0f, 0f, -2f)));
            Wire(merchant, "funnel", Point(stall.transform, "Entonnoir", new Vector3(1.4f, 0.9f, 0f)));
            Wire(merchant, "jarSand", Point(stall.transform, "Sable du bocal", new Vector3(-1.4f, 0.4f, 0f)));
            // This one head point is given both to the merchant and, below, to the intro as its
            // speaker.
            Transform head = Point(stall.transform, "Tête", new Vector3(0f, 1.7f, 0.6f));
            Wire(merchant, "head", head);
            Wire(merchant, "bubble", bubble);
            // Marcel stands 0.6 units behind the stall's origin, the same depth as the head point.
            GameObject marcel = Child(stall.transform, "Marcel", new Vector3(0f, 0f, 0.6f));
            marcel.AddComponent<MerchantHead>();
            Child(marcel.transform, "Silhouette").AddComponent<Animator>();
            Wire(marcel.AddComponent<MarcelActor>(), "hand", Point(marcel.transform, "Main", new Vector3(0.35f, 1.1f, -0.2f)));
            StructureSite site = new GameObject("Chantier").AddComponent<StructureSite>();
            Wire(site, "stall", stall.transform);

            // The player, every component on one body, the camera pivot at eye height.
            GameObject body = new GameObject("Joueur");
            // The player starts at (0, pad, 3) on the pad.
            body.transform.position = new Vector3(0f, pad, 3f);
            body.AddComponent<CharacterController>();
            Transform eyes = Point(body.transform, "Tête", new Vector3(0f, 1.62f, 0f));
            // The eye camera gets Priority 10, while the driving camera on the rig keeps the
            // default of 0. The stub brain therefore follows the eyes whenever both are live, and
            // it breaks a tie in favour of the camera enabled most recently.
            eyes.gameObject.AddComponent<CinemachineCamera>().Priority = 10;
            PlayerInputReader input = body.AddComponent<PlayerInputReader>();
            PlayerMotor motor = body.AddComponent<PlayerMotor>();
            PlayerLook look = body.AddComponent<PlayerLook>();
            CameraFeel feel = body.AddComponent<CameraFeel>();
            PlayerInteraction interaction = body.AddComponent<PlayerInteraction>();
            PlayerTool tool = body.AddComponent<PlayerTool>();
            // The tool's view model is a child of the eyes, so it moves and turns with the head.
            ToolViewModel view = Child(eyes, "Outil en main").AddComponent<ToolViewModel>();
            SuctionVortex vortex = body.AddComponent<SuctionVortex>();
            PlayerVehicle vehicle = body.AddComponent<PlayerVehicle>();
            // One impulse source is shared by the tool and the vehicle.
            CinemachineImpulseSource impulse = body.AddComponent<CinemachineImpulseSource>();
            // Every player part that reads input gets the same PlayerInputReader; the builder, the
            // happenings and the ending director get it further down as well.
            Wire(motor, "input", input);
            Wire(look, "input", input);
            Wire(look, "head", eyes);
            Wire(look, "view", camera);
            Wire(feel, "motor", motor);
            Wire(feel, "look", look);
            Wire(interaction, "input", input);
            Wire(interaction, "aim", eyes);
            Wire(tool, "input", input);
            Wire(tool, "aim", eyes);
            Wire(tool, "sandBurst", Particles(body.transform, "Gerbe"));
            Wire(tool, "dust", Particles(body.transform, "Poussière"));
            Wire(tool, "grains", Particles(body.transform, "Grains"));
            Wire(tool, "view", view);
            Wire(tool, "impulse", impulse);
            Wire(view, "tool", tool);
            Wire(view, "motor", motor);
            Wire(vortex, "tool", tool);
            Wire(vortex, "view", view);
            Wire(vortex, "smoke", Particles(body.transform, "Fumée du vortex"));
            Wire(vortex, "system", Particles(body.transform, "Grains du vortex"));
            // The driving rig and the ground ring are objects of their own at the top level, not
            // children of the body, so the body's movement does not carry them along.
            GameObject rig = new GameObject("Caméra de conduite");
            GroundRing ring = new GameObject("Anneau au sol").AddComponent<GroundRing>();
            Wire(vehicle, "input", input);
            Wire(vehicle, "motor", motor);
            Wire(vehicle, "look", look);
            Wire(vehicle, "tool", tool);
            Wire(vehicle, "interaction", interaction);
            Wire(vehicle, "view", view);
            Wire(vehicle, "feel", feel);
            Wire(vehicle, "vehicleCamera", rig.AddComponent<CinemachineCamera>());
            Wire(vehicle, "rig", rig.transform);
            Wire(vehicle, "impulse", impulse);
            Wire(vehicle, "ring", ring);

            // The minipelle by the garage, the crew's flag, the builder and the happenings.
            GameObject machine = new GameObject("Minipelle");
            // The machine stands at y 0, not at the pad height used for the stall and the player.
            machine.transform.position = new Vector3(9f, 0f, 4f);
            Excavator excavator = machine.AddComponent<Excavator>();
            Wire(excavator, "cameraPivot", Point(machine.transform, "Pivot", new Vector3(0f, 2.2f, 0f)));
            Wire(excavator, "body", Child(machine.transform, "Caisse"));
            WorkSite work = new GameObject("Équipe").AddComponent<WorkSite>();
            // With a zero offset, the flag sits exactly on the position of the crew object.
            Wire(work, "flag", Point(work.transform, "Drapeau", Vector3.zero));
            Builder builder = new GameObject("Construction").AddComponent<Builder>();
            Wire(builder, "input", input);
            Wire(builder, "tool", tool);
            Wire(builder, "aim", eyes);
            Wire(builder, "label", Text(canvas, "Construction"));
            Happenings happenings = new GameObject("Imprévus").AddComponent<Happenings>();
            Wire(happenings, "player", body.transform);
            Wire(happenings, "input", input);
            // Finds was created before the body existed, so its player field can only be set now.
            Wire(finds, "player", body.transform);
            AutoSave save = new GameObject("Sauvegarde").AddComponent<AutoSave>();
            // The save's field named "player" receives the PlayerLook component, not the body's
            // transform.
            Wire(save, "player", look);
            IntroSequence intro = new GameObject("Réveil").AddComponent<IntroSequence>();
            Wire(intro, "bubble", bubble);
            Wire(intro, "speaker", head);

            // The ending: its director and the cinematic stand-ins.
            EndingDirector director = new GameObject("Fin").AddComponent<EndingDirector>();
            Wire(director, "motor", motor);
            Wire(director, "look", look);
            Wire(director, "input", input);
            Wire(director, "feel", feel);
            Wire(director, "bubble", bubble);
            Wire(director, "receipt", receipt);
            Wire(director, "hint", Text(canvas, "Consigne"));
            // The listener is added in code, so clicking the receipt button, whether with the
            // mouse or through Commands.Click with the prompt text, calls the director's Skip.
            onward.onClick.AddListener(director.Skip);
            new GameObject("Grain héros").AddComponent<HeroGrain>();
            new GameObject("Gros plan").AddComponent<CloseUp>();
            new GameObject("Dernier grain").AddComponent<LastGrainFx>();
            new GameObject("Monde de la fin").AddComponent<EndingWorld>();

            new GameObject("Triche").AddComponent<DebugMenu>();
        }

        private static Camera Camera()
        {
            GameObject go = new GameObject("Caméra");
            go.tag = "MainCamera";
            return go.AddComponent<Camera>();
        }

        /// <summary>
        /// Every child, even a plain 3D point, gets a RectTransform. SetParent with false keeps the
        /// local values, so the position given here is an offset from the parent, and it defaults
        /// to zero.
        /// </summary>
        private static GameObject Child(Transform parent, string name, Vector3 at = default)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent, false);
            go.transform.localPosition = at;
            return go;
        }

        private static Transform Point(Transform parent, string name, Vector3 at)
        {
            return Child(parent, name, at).transform;
        }

        private static ParticleSystem Particles(Transform parent, string name)
        {
            return Child(parent, name).AddComponent<ParticleSystem>();
        }

        /// <summary>
        /// Canvases are created at the top level and drawn as screen-space overlays.
        /// </summary>
        private static Transform Canvas(string name)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            return go.transform;
        }

        /// <summary>
        /// The label text defaults to empty, and Commands.Screen does not list a text until it is
        /// set.
        /// </summary>
        private static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            TextMeshProUGUI label = Child(parent, name).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>
        /// A button row is an Image, a Button and a child label named "Libellé" that carries the
        /// caption; Commands.Screen puts that label in brackets because it finds a Button above it.
        /// </summary>
        private static Button Button(Transform parent, string caption)
        {
            GameObject row = Child(parent, caption);
            row.AddComponent<Image>();
            Button button = row.AddComponent<Button>();
            Text(row.transform, "Libellé", caption);
            return button;
        }

        /// <summary>Sets a serialized field as the scene file would.</summary>
        public static void Wire(Object target, string field, object value)
        {
            // The field is looked up on the runtime type, public or not. A misspelled name leaves
            // info null, so SetValue throws a NullReferenceException, and a value of the wrong
            // type makes SetValue throw an ArgumentException.
            FieldInfo info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            info.SetValue(target, value);
        }
    }
}
