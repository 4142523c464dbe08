/*
 * Build mode. B enters and leaves it; inside, the player's tool rests, the wheel chooses among the
 * structures in stock, and a click on the sand within placeRange places the chosen one - a belt
 * takes two clicks, its start and its end - or, on a placed piece, takes it back into the stock.
 * A spot the site refuses is left as it is. Exit leaves the mode from anywhere.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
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

        private readonly List<StructureDefinition> stocked = new List<StructureDefinition>();
        private int choice;
        private bool beltStarted;
        private Vector3 beltStart;

        public bool Active { get; private set; }

        private void Update()
        {
            Keyboard keys = Keyboard.current;
            if (keys != null && keys.bKey.wasPressedThisFrame && input.GameplayEnabled)
            {
                if (Active) Exit();
                else if (!EndingState.Stopped) Enter();
            }
            if (!Active) return;

            ListStock();
            Mouse mouse = Mouse.current;
            float wheel = mouse != null ? mouse.scroll.ReadValue().y : 0f;
            if (stocked.Count > 0 && Mathf.Abs(wheel) > 0.01f)
            {
                choice = (choice + (wheel > 0f ? 1 : stocked.Count - 1)) % stocked.Count;
                beltStarted = false;
            }
            if (input.AttackPressed) Click();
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
            if (tool != null) tool.Suspended = true;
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
            if (!field.Raycast(new Ray(aim.position, aim.forward), config.placeRange, out Vector3 point)) return;
            foreach (PlacedStructure piece in site.Placed)
            {
                if (Vector3.Distance(piece.transform.position, point) <= piece.Definition.footprint)
                {
                    site.TakeBack(piece);
                    return;
                }
            }
            if (stocked.Count == 0) return;

            StructureDefinition chosen = stocked[choice];
            if (chosen.kind != StructureKind.Conveyor)
            {
                if (site.CanPlace(chosen, point, out _)) site.Place(chosen, point);
            }
            else if (!beltStarted)
            {
                beltStarted = true;
                beltStart = point;
            }
            else if (site.CanPlaceBelt(chosen, beltStart, point, out _))
            {
                site.Place(chosen, beltStart, point);
                beltStarted = false;
            }
        }
    }
}
