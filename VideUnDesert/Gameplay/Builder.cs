/*
 * Build mode. B enters and leaves it (not while driving or once the ending has stopped the site);
 * inside, the player's tool rests, the wheel chooses among the structures in stock, and a click on
 * the sand within placeRange places the chosen one - a belt takes two clicks, its start and its
 * end - or, on a placed piece, takes it back into the stock. A refused spot is left as it is, the
 * site's reason shown on the build line. Exit leaves the mode from anywhere.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using VideUnDesert.Audio;
using VideUnDesert.Player;
using VideUnDesert.Progression;

namespace VideUnDesert.Gameplay
{
    public sealed class Builder : MonoBehaviour
    {
        [SerializeField] private PlayerInputReader input;
        [SerializeField] private PlayerTool tool;
        /// <summary>The camera pivot: placement follows the gaze.</summary>
        [SerializeField] private Transform aim;
        /// <summary>The build line on screen: the chosen piece, then what the last click did.</summary>
        [SerializeField] private TextMeshProUGUI label;

        private readonly List<StructureDefinition> stocked = new List<StructureDefinition>();
        private PlayerVehicle vehicle;
        private int choice;
        private bool beltStarted;
        private Vector3 beltStart;
        private string said = string.Empty;

        public bool Active { get; private set; }

        private void Start()
        {
            vehicle = FindAnyObjectByType<PlayerVehicle>();
        }

        private void Update()
        {
            bool driving = vehicle != null && vehicle.Driving;
            // Taking the seat ends build mode; the seat keeps the tool suspended.
            if (Active && driving) Active = false;
            Keyboard keys = Keyboard.current;
            if (keys != null && keys.bKey.wasPressedThisFrame && input.GameplayEnabled)
            {
                if (Active) Exit();
                else if (!driving && !EndingState.Stopped) Enter();
            }
            if (Active)
            {
                ListStock();
                Mouse mouse = Mouse.current;
                float wheel = mouse != null ? mouse.scroll.ReadValue().y : 0f;
                if (stocked.Count > 0 && Mathf.Abs(wheel) > 0.01f)
                {
                    choice = (choice + (wheel > 0f ? 1 : stocked.Count - 1)) % stocked.Count;
                    beltStarted = false;
                    said = string.Empty;
                }
                if (input.AttackPressed) Click();
            }
            if (label != null) label.text = Active ? Line() : string.Empty;
        }

        public void Exit()
        {
            Active = false;
            beltStarted = false;
            if (tool != null) tool.Suspended = false;
        }

        private void Enter()
        {
            Active = true;
            said = string.Empty;
            if (tool != null) tool.Suspended = true;
        }

        private string Line()
        {
            ListStock();
            string head = stocked.Count == 0 ? "Construction : rien en réserve."
                : $"Construction : {stocked[choice].title} ({Structures.Stocked(stocked[choice].id)} en réserve)"
                  + (beltStarted ? ", cliquez la fin du convoyeur." : ". Molette : choisir, clic : poser ou reprendre.");
            return head + " B : sortir." + (said.Length > 0 ? "\n" + said : string.Empty);
        }

        private void ListStock()
        {
            stocked.Clear();
            StructuresConfig config = Game.Config.structures;
            if (config == null || config.definitions == null) return;
            foreach (StructureDefinition definition in config.definitions)
            {
                if (Structures.Stocked(definition.id) > 0) stocked.Add(definition);
            }
            if (choice >= stocked.Count) choice = 0;
        }

        private void Click()
        {
            StructureSite site = StructureSite.Instance;
            SandField field = SandField.Instance;
            StructuresConfig config = Game.Config.structures;
            if (site == null || field == null || config == null) return;
            if (!field.Raycast(new Ray(aim.position, aim.forward), config.placeRange, out Vector3 point))
            {
                Refuse($"Visez le sable à moins de {config.placeRange:0} m.");
                return;
            }
            foreach (PlacedStructure piece in site.Placed)
            {
                if (StructureSite.Gap(point, piece.From, piece.To) <= piece.Definition.footprint)
                {
                    site.TakeBack(piece);
                    said = $"Repris en réserve : {piece.Definition.title}.";
                    beltStarted = false;
                    return;
                }
            }
            if (stocked.Count == 0) return;

            StructureDefinition chosen = stocked[choice];
            string reason;
            if (chosen.kind == StructureKind.Conveyor && !beltStarted)
            {
                beltStarted = true;
                beltStart = point;
                said = string.Empty;
                return;
            }
            bool belt = chosen.kind == StructureKind.Conveyor;
            if (belt ? !site.CanPlaceBelt(chosen, beltStart, point, out reason) : !site.CanPlace(chosen, point, out reason))
            {
                Refuse(reason);
                return;
            }
            if (belt) site.Place(chosen, beltStart, point);
            else site.Place(chosen, point);
            beltStarted = false;
            said = $"En place : {chosen.title}.";
        }

        private void Refuse(string reason)
        {
            said = reason;
            AudioManager.Play("refus");
        }
    }
}
