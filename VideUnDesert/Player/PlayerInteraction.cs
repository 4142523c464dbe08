/*
 * Finds what the player faces within reach each frame - Marcel's stall, the machine, a relay or a
 * find lying in the open - as an InteractionFocus, and acts on it when E is pressed: the machine
 * raises MachineUsed, Marcel buys the load and the finds, moves up a level when he can (saying so)
 * and opens his shop (or starts the ending once a single grain is left), a relay buys the load on
 * the spot, and a find is picked up. Suspended, while the player drives, stops all of it.
 */
using System;
using UnityEngine;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;
using VideUnDesert.UI;

namespace VideUnDesert.Player
{
    public sealed class PlayerInteraction : MonoBehaviour
    {
        [SerializeField] private PlayerInputReader input;
        /// <summary>The camera pivot: its forward is where the player faces.</summary>
        [SerializeField] private Transform aim;

        /// <summary>The find in focus, when Focus is Find.</summary>
        private BuriedFind find;

        public event Action MachineUsed;

        public bool Suspended { get; set; }
        public InteractionFocus Focus { get; private set; }

        private void Update()
        {
            Focus = Suspended || input == null || aim == null ? InteractionFocus.None : Look();
            if (Focus == InteractionFocus.None || !input.GameplayInteractPressed) return;

            switch (Focus)
            {
                case InteractionFocus.Machine:
                    MachineUsed?.Invoke();
                    break;
                case InteractionFocus.Merchant:
                    TalkToMarcel();
                    break;
                case InteractionFocus.Relay:
                    Merchant.SellLoad();
                    break;
                case InteractionFocus.Find:
                    find.Pick();
                    break;
            }
        }

        private InteractionFocus Look()
        {
            float range = Game.Config.player.interactRange;
            Merchant merchant = Merchant.Instance;
            // Marcel: faced from within range, or from his customer's spot whatever the gaze.
            if (merchant != null && (Faces(merchant.transform.position, range)
                                     || Faces(merchant.TalkPoint.position, 1.2f))) return InteractionFocus.Merchant;
            Excavator machine = Excavator.Instance;
            if (machine != null && machine.Present && Faces(machine.transform.position, range + machine.Definition.keepOut))
                return InteractionFocus.Machine;

            StructureSite site = StructureSite.Instance;
            if (site != null)
            {
                foreach (PlacedStructure placed in site.Placed)
                {
                    if (placed.Definition.kind == StructureKind.Relay && Faces(placed.transform.position, range))
                        return InteractionFocus.Relay;
                }
            }

            find = null;
            Finds finds = Finds.Instance;
            FindsConfig config = Game.Config.finds;
            if (finds != null && config != null)
            {
                foreach (BuriedFind item in finds.Items)
                {
                    if (!item.Taken && item.Exposed && Faces(item.transform.position, config.pickRange))
                    {
                        find = item;
                        return InteractionFocus.Find;
                    }
                }
            }
            return InteractionFocus.None;
        }

        /// <summary>Within range on the ground plane and no more than about 50° off the gaze.</summary>
        private bool Faces(Vector3 point, float range)
        {
            Vector3 to = point - aim.position;
            to.y = 0f;
            if (to.magnitude > range) return false;
            Vector3 forward = aim.forward;
            forward.y = 0f;
            // Close enough, the direction hardly matters.
            return to.magnitude < 1.2f || Vector3.Dot(forward.normalized, to.normalized) > 0.64f;
        }

        private void TalkToMarcel()
        {
            EndingDirector director = EndingDirector.Instance;
            if (EndingState.Stage == EndingState.OneGrain && director != null && !director.Running)
            {
                director.Play();
                return;
            }
            Merchant.Instance.SellAll();
            if (EndingState.Stage == EndingState.Seen && !EndingDirector.Active) Merchant.Instance.Greet();
            if (Marcel.CanLevelUp && Marcel.LevelUp()) Merchant.Instance.Say(Game.Config.marcel.levelUp);
            ShopPanel shop = FindAnyObjectByType<ShopPanel>();
            if (shop != null && !EndingDirector.Busy) shop.Open();
        }
    }
}
