/*
 * Builds and drives an in-game cheat panel that is created in code the first time it opens. Update
 * watches P and F1 and calls Toggle, which builds the panel once if needed, shows or hides it and
 * switches gameplay input and cursor lock the opposite way. Build lays out a title, three button
 * columns and a status line by pointing the shared list field at each parent in turn before
 * calling Label, Button, Tell or Confirm. Tell buttons write the note their action returns into
 * the status line, and Confirm buttons act only on a second click within four unscaled seconds.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VideUnDesert.Core;
using VideUnDesert.Gameplay;
using VideUnDesert.Player;
using VideUnDesert.Progression;
using VideUnDesert.UI;

namespace VideUnDesert.DebugTools
{
    /// <summary>
    /// Triche réservée au développeur.
    ///
    /// Le panneau ne s'ouvre qu'en dehors d'une version livrée, avec la touche P
    /// ou F1.
    /// </summary>
    public sealed class DebugMenu : MonoBehaviour
    {
        /// <summary>
        /// Null until the first Toggle calls Build; IsOpen and Toggle both read its active flag.
        /// </summary>
        private GameObject panel;
        /// <summary>
        /// Parent that Label and Button append new rows to; Build reassigns it before each section,
        /// so each call lands in whichever parent was set last.
        /// </summary>
        private Transform list;
        /// <summary>
        /// Tracks the speed toggle: false means the next click asks for ×10, true means it goes
        /// back to ×1.
        /// </summary>
        private bool fast;
        /// <summary>
        /// The one Confirm label waiting for its second click, or null; armedText keeps its
        /// original caption and armedUntil holds its unscaled deadline.
        /// </summary>
        private TextMeshProUGUI armed;
        private TextMeshProUGUI status;
        private string armedText;
        private float armedUntil;

        /// <summary>
        /// True only after Build has run and while the panel is shown.
        /// </summary>
        public bool IsOpen
        {
            get { return panel != null && panel.activeSelf; }
        }

        /// <summary>
        /// Restores the armed label's caption and clears the arming, so at most one confirm button
        /// shows the prompt at a time.
        /// </summary>
        private void Disarm()
        {
            if (armed != null) armed.text = armedText;
            armed = null;
        }

        /// <summary>
        /// Two-click guard: the first click arms this button, swaps its caption for the prompt and
        /// sets a deadline four unscaled seconds away. A second click on the same label before
        /// Update disarms it runs the action. Clicking another confirm button first disarms this
        /// one, so a stray click elsewhere never runs its action.
        /// </summary>
        private void Confirm(string text, System.Action action)
        {
            // Declared before the lambda so the closure can compare against the label that Button
            // returns; it is read only at click time, after the assignment.
            TextMeshProUGUI label = null;
            label = Button(text, () =>
            {
                if (armed == label)
                {
                    Disarm();
                    action();
                    return;
                }

                Disarm();
                armed = label;
                armedText = text;
                // Unscaled time keeps the window at four real seconds even while the ×10 speed
                // toggle is on.
                armedUntil = Time.unscaledTime + 4f;
                label.text = "Sûr ? Cliquer encore";
            }, new Color(0.93f, 0.62f, 0.52f));
        }

        /// <summary>
        /// Runs every frame even while the panel is hidden, so the hotkeys and the confirm timeout
        /// keep working.
        /// </summary>
        private void Update()
        {
            // Sur une version livrée, P redevient une touche de jeu inerte :
            // le panneau n'existe pas sur le chemin joueur.
            if (ReleaseBuild.Active) return;

            // Keyboard.current is null when no keyboard device is present, hence the check before
            // reading keys.
            Keyboard keys = Keyboard.current;
            if (keys != null && (keys.pKey.wasPressedThisFrame || keys.f1Key.wasPressedThisFrame))
            {
                PatchNotesPanel notes = FindAnyObjectByType<PatchNotesPanel>();
                ShopPanel shop = FindAnyObjectByType<ShopPanel>();
                // Le panneau ne bascule pas tant que les nouveautés ou la boutique sont ouvertes.
                if ((notes == null || !notes.IsOpen) && (shop == null || !shop.IsOpen)) Toggle();
            }

            // Une confirmation non honorée se dégonfle toute seule.
            if (armed != null && Time.unscaledTime > armedUntil) Disarm();
        }

        /// <summary>
        /// The first call builds the panel, which Build leaves hidden, so the first toggle shows
        /// it. While the panel is open, gameplay input is off and the cursor is unlocked so buttons
        /// can be clicked; closing reverses both, and DebugState.MenuOpen mirrors the new state. A
        /// missing reader or look component is simply skipped.
        /// </summary>
        public void Toggle()
        {
            if (panel == null) Build();

            bool show = !panel.activeSelf;
            panel.SetActive(show);
            DebugState.MenuOpen = show;

            PlayerInputReader reader = FindAnyObjectByType<PlayerInputReader>();
            PlayerLook look = FindAnyObjectByType<PlayerLook>();
            if (reader != null) reader.GameplayEnabled = !show;
            if (look != null) look.SetCursorLocked(!show);
        }

        /// <summary>Ce que vient de faire le dernier bouton cliqué (recette, erreur d'un refus).</summary>
        public string LastNote
        {
            // Empty until Build has created the status label.
            get { return status != null ? status.text : string.Empty; }
        }

        /// <summary>Ce que vient de faire le dernier bouton, dit clairement.</summary>
        private void Say(string text)
        {
            if (status != null) status.text = text;
        }

        /// <summary>
        /// Un bouton qui ne crie pas au seul journal de session : chaque clic
        /// annonce son résultat, ou la raison du refus.
        /// </summary>
        private void Tell(string text, System.Func<string> action)
        {
            // Whatever string the action returns replaces the status text, so each of these
            // buttons reports its outcome or the reason it refused.
            Button(text, () => Say(action()));
        }

        /// <summary>Une des trois colonnes de boutons (état, actions, matériel).</summary>
        private Transform Column(Transform parent)
        {
            GameObject column = new GameObject("Colonne", typeof(RectTransform));
            column.transform.SetParent(parent, false);
            VerticalLayoutGroup group = column.AddComponent<VerticalLayoutGroup>();
            group.spacing = 5f;
            group.childControlWidth = true;
            group.childControlHeight = true;
            group.childForceExpandWidth = true;
            group.childForceExpandHeight = false;
            group.childAlignment = TextAnchor.UpperCenter;
            LayoutElement width = column.AddComponent<LayoutElement>();
            // Zero minimum and preferred widths leave only the flexible weight of 1, so a long
            // caption cannot widen one column at the expense of the others.
            width.minWidth = 0f;
            width.preferredWidth = 0f;
            width.flexibleWidth = 1f;  // trois colonnes égales sur la rangée des colonnes
            return column.transform;
        }

        /// <summary>
        /// Order matters: the title is added while list is the panel, the three columns are filled
        /// by pointing list at each in turn, and the status line is added last, after list returns
        /// to the panel, so it sits below the columns. The panel is hidden at the end so that
        /// Toggle is what shows it.
        /// </summary>
        private void Build()
        {
            GameObject canvasObject = new GameObject("Debug");
            canvasObject.transform.SetParent(transform, false);
            Canvas canvas = canvasObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // A sorting order of 500 draws this overlay above any overlay canvas with a lower
            // order.
            canvas.sortingOrder = 500;
            CanvasScaler scaler = canvasObject.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            // With a 1920×1080 reference and a match of 0.5, the scale factor blends the width and
            // height ratios evenly.
            scaler.matchWidthOrHeight = 0.5f;
            canvasObject.AddComponent<GraphicRaycaster>();

            panel = new GameObject("Panneau", typeof(RectTransform));
            RectTransform rect = (RectTransform)panel.transform;
            rect.SetParent(canvasObject.transform, false);
            rect.anchorMin = new Vector2(0f, 0.5f);   // panel pivot is (0, 0.5)
            rect.anchorMax = new Vector2(0f, 0.5f);
            rect.pivot = new Vector2(0f, 0.5f);
            // With the left-middle pivot, the panel's left edge sits 24 units from the screen's
            // left side and its middle 20 units above centre.
            rect.anchoredPosition = new Vector2(24f, 20f);
            rect.sizeDelta = new Vector2(1130f, 690f);
            // The 0.82 scale shrinks the drawn panel, so its 1130 width covers about 927 reference
            // units on screen.
            rect.localScale = new Vector3(0.82f, 0.82f, 1f);
            ContentSizeFitter fitter = panel.AddComponent<ContentSizeFitter>();
            // The fitter drives the height from the layout's preferred height, so the 690 in
            // sizeDelta is replaced by the total height of the stacked rows.
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            Image background = panel.AddComponent<Image>();
            background.color = new Color(0.12f, 0.08f, 0.05f, 0.985f);

            VerticalLayoutGroup menu = panel.AddComponent<VerticalLayoutGroup>();
            menu.padding = new RectOffset(16, 16, 12, 14);
            menu.spacing = 8f;
            menu.childControlWidth = true;
            menu.childControlHeight = true;
            menu.childForceExpandWidth = true;
            menu.childForceExpandHeight = false;

            // The title goes straight under the panel, above the row of columns.
            list = panel.transform;
            Label("TRICHE  (P pour fermer)", 24f, new Color(0.96f, 0.92f, 0.85f));

            // Trois colonnes ; elles se remplissent avec Label/Button.
            GameObject columns = new GameObject("Colonnes", typeof(RectTransform));
            columns.transform.SetParent(panel.transform, false);
            HorizontalLayoutGroup columnsGroup = columns.AddComponent<HorizontalLayoutGroup>();
            columnsGroup.spacing = 14f;
            columnsGroup.childControlWidth = true;
            columnsGroup.childControlHeight = true;
            columnsGroup.childForceExpandWidth = true;
            columnsGroup.childForceExpandHeight = false;
            columnsGroup.childAlignment = TextAnchor.UpperCenter;
            Transform leftColumn = Column(columns.transform);
            Transform midColumn = Column(columns.transform);
            Transform rightColumn = Column(columns.transform);

            Color summaryColor = new Color(0.95f, 0.76f, 0.19f);
            list = leftColumn;
            Label("NOUVEAUTÉS 0.12.2", 20f, summaryColor);
            // Outside the ending, Toggle closes the menu, which is always open when this button is
            // clicked, and hands input back before the notes are shown.
            Button("Voir les nouveautés", () =>
            {
                // Pendant la fin, le panneau reste ouvert.
                if (EndingDirector.Active) { Say(DebugActions.ShowNotes()); return; }
                Toggle();
                Say(DebugActions.ShowNotes());
            }, new Color(0.95f, 0.76f, 0.19f));
            Tell("Étapes chronométrées", DebugActions.MilestonesNote);
            Tell("Presque fini (95 %)", DebugActions.NearlyDone);
            Tell("Un grain restant", DebugActions.LeaveOneGrain);
            Tell("Jouer la fin", DebugActions.PlayEnding);
            Tell("Scène suivante", DebugActions.NextBeat);
            Tell("Voir le reçu", DebugActions.ShowReceipt);
            Tell("Après la fin", DebugActions.AfterEnding);
            Tell("Avancer de 3 heures", DebugActions.SkipHours);
            Tell("Revoir la fin", DebugActions.ReplayEnding);
            Tell("Revenir avant la fin", DebugActions.BeforeEnding);

            list = midColumn;
            Label("DÉJÀ LÀ", 20f, summaryColor);
            Tell("Recevoir l'industrie", DebugActions.IndustryNote);
            Tell("Construire un empire", DebugActions.BuildEmpire);
            Tell("Aller à l'empire", DebugActions.GoToEmpire);
            Tell("Niveau de Marcel + 1", DebugActions.MarcelUp);
            Tell("Marcel au niveau 5", DebugActions.MarcelMax);
            Tell("Terminer les commandes", DebugActions.CompleteOrders);
            Tell("Un cadeau de Marcel", DebugActions.GiftNote);
            Tell("+ 50 éclats", () => DebugActions.EclatsNote(50d));
            Tell("Toute la recherche", DebugActions.AllResearch);
            Tell("Dégager une trouvaille", DebugActions.ExposeFindNote);
            Tell("Aller à la trouvaille", DebugActions.GoToFind);
            Tell("Remplir la vitrine", DebugActions.FillShowcase);
            Tell("Recevoir pompe et relais", DebugActions.StructuresNote);
            Tell("Poser une pompe ici", DebugActions.PlacePump);
            Tell("Faire sortir un scarabée", DebugActions.ScarabNote);
            Tell("Fièvre dorée", DebugActions.Fever);
            Tell("Faire tomber une météorite", DebugActions.MeteorNote);
            Tell("Aller au cratère", DebugActions.GoToCrater);

            list = rightColumn;
            Label("SOUS ET MATÉRIEL", 20f, summaryColor);
            // These right-column buttons use Button rather than Tell, so they leave the status
            // line untouched. Amounts are double literals; the largest, 10^12, is far past the int
            // range.
            Button("+ 10 000 sous", () => DebugActions.AddMoney(10000d));
            Button("+ 10 millions de sous", () => DebugActions.AddMoney(10000000d));
            Button("+ 1 milliard de sous", () => DebugActions.AddMoney(1000000000d));
            Button("+ 20 milliards de sous", () => DebugActions.AddMoney(20000000000d));
            Button("+ 1 000 milliards de sous", () => DebugActions.AddMoney(1000000000000d));
            Button("Tout débloquer", DebugActions.UnlockAll);
            Button("Embaucher un ouvrier", () => DebugActions.Hire(1));
            Button("Recevoir la minipelle", DebugActions.GiveMachine);
            // Sets the carried grains to the current capacity, then calls NotifyChanged after the
            // write.
            Button("Remplir le contenant", () => { Game.State.carriedGrains = Game.CapacityGrains; Game.State.NotifyChanged(); });

            Label("DÉPLACEMENT ET TEMPS", 20f, summaryColor);
            Button("Aller au marchand", DebugActions.TeleportToMerchant);
            Button("Aller au centre du désert", () => DebugActions.Teleport(Vector3.zero));
            // Each click flips fast, sends ×10 or ×1 to SetTimeScale and reports the new speed.
            Button("Vitesse ×10 / ×1", () => { fast = !fast; DebugActions.SetTimeScale(fast ? 10f : 1f); Say(fast ? "Le temps passe dix fois plus vite." : "Vitesse normale."); });
            Button("Vider 2 % du désert", () => DebugActions.RemoveShare(0.02f));

            Label("PARTIE", 20f, summaryColor);
            Button("Capture d'écran HD", () => DebugActions.Screenshot(DebugActions.ScreenshotPath(), 2));
            Button("Sauvegarder maintenant", () =>
            {
                AutoSave save = FindAnyObjectByType<AutoSave>();
                // False when no AutoSave exists or SaveNow reports nothing written; the message
                // then gives the ending as the reason only while EndingDirector.Busy is set.
                bool written = save != null && save.SaveNow();
                Say(written
                    ? "Partie sauvegardée."
                    : EndingDirector.Busy
                        ? "La fin ne s'enregistre pas en cours de route."
                        : "Rien n'a été enregistré.");
            });
            Button("Rejouer le réveil", () =>
            {
                // Refused with a note during the ending; otherwise the intro replays if one is
                // found, and no note is written.
                if (EndingDirector.Busy)
                {
                    Say("La fin est en cours : « Scène suivante » ou « Revenir avant la fin » d'abord.");
                    return;
                }
                IntroSequence intro = FindAnyObjectByType<IntroSequence>();
                if (intro != null) intro.Replay();
            });
            // Both resets go through the two-click guard.
            Confirm("Remettre tout le sable", () => DebugActions.ResetLevel(false));
            Confirm("Recommencer à zéro", () => DebugActions.ResetLevel(true));

            list = panel.transform;
            // Built with Label, then restyled: normal weight, wrapping on, and a preferred height
            // of 54 instead of Label's 19 + 12 = 31, so a wrapped note has room.
            status = Label("Les boutons des deux premières colonnes disent ici ce qu'ils viennent de faire.", 19f, new Color(0.96f, 0.92f, 0.85f));
            status.fontStyle = FontStyles.Normal;
            status.color = new Color(1f, 0.86f, 0.45f);
            status.textWrappingMode = TextWrappingModes.Normal;
            status.GetComponent<LayoutElement>().preferredHeight = 54f;

            // Hidden here so that the first Toggle is what shows the panel.
            panel.SetActive(false);
        }

        /// <summary>
        /// Appends a bold, centred caption to the current list parent. Its row height is the font
        /// size plus 12, so a size-20 heading gets 32. Raycasts are off so the text never catches
        /// clicks.
        /// </summary>
        private TextMeshProUGUI Label(string text, float size, Color color)
        {
            GameObject row = new GameObject("Titre", typeof(RectTransform));
            row.transform.SetParent(list, false);
            TextMeshProUGUI label = row.AddComponent<TextMeshProUGUI>();
            label.text = text;
            label.fontSize = size;
            label.fontStyle = FontStyles.Bold;
            label.color = color;
            label.alignment = TextAlignmentOptions.Center;
            label.raycastTarget = false;
            row.AddComponent<LayoutElement>().preferredHeight = size + 12f;
            return label;
        }

        /// <summary>
        /// Default cream face for ordinary buttons.
        /// </summary>
        private TextMeshProUGUI Button(string text, UnityEngine.Events.UnityAction action)
        {
            return Button(text, action, new Color(0.96f, 0.92f, 0.85f));
        }

        /// <summary>
        /// Each button is a row named after its caption. It holds an Image used as the click target
        /// and a child label stretched over the whole row by full anchors and zero offsets. The
        /// label is returned so Confirm can rewrite the caption, and its raycasts are off so clicks
        /// reach the button's image.
        /// </summary>
        private TextMeshProUGUI Button(string text, UnityEngine.Events.UnityAction action, Color face)
        {
            GameObject row = new GameObject(text, typeof(RectTransform));
            row.transform.SetParent(list, false);
            Image image = row.AddComponent<Image>();
            image.color = face;
            Button button = row.AddComponent<Button>();
            button.targetGraphic = image;
            ColorBlock colors = button.colors;
            colors.highlightedColor = new Color(1f, 0.89f, 0.62f);
            colors.pressedColor = new Color(0.86f, 0.7f, 0.42f);
            button.colors = colors;
            button.onClick.AddListener(action);
            row.AddComponent<LayoutElement>().preferredHeight = 33f;

            GameObject textObject = new GameObject("Libellé", typeof(RectTransform));
            RectTransform textRect = (RectTransform)textObject.transform;
            textRect.SetParent(row.transform, false);
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            textRect.offsetMin = Vector2.zero;
            textRect.offsetMax = Vector2.zero;
            TextMeshProUGUI label = textObject.AddComponent<TextMeshProUGUI>();
            label.text = text;
            label.fontSize = 20f;
            label.fontStyle = FontStyles.Bold;
            label.color = new Color(0.23f, 0.14f, 0.07f);
            label.alignment = TextAlignmentOptions.Center;
            label.raycastTarget = false;
            return label;
        }
    }
}
