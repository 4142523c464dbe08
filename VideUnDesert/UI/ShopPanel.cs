/*
 * Marcel's shop, opened by E at his stall. A button per GameConfig.shopTabs entry whose level
 * Marcel has reached, marked "•" when something in it can be paid for. An items tab lists Shop's
 * offers of its kind (title and price, owned or locked) and buys them; the Marcel tab shows his
 * level, the next level's criteria, his orders and, when gifts wait, three to choose from; the
 * research tab lists the nodes and buys them with éclats; the showcase counts the finds delivered.
 * Each row is a button named for its title, so a click finds it whatever its caption adds. Marcel
 * speaks through his bubble: a greeting on opening when he is quiet, a word on each purchase or
 * refusal, a line for each gift taken. While open the panel holds the controls, as the patch
 * notes do; Escape or the close button gives them back.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using VideUnDesert.Core;
using VideUnDesert.Gameplay;
using VideUnDesert.Progression;

namespace VideUnDesert.UI
{
    public sealed class ShopPanel : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        [SerializeField] private Button closeButton;

        private readonly List<ShopOffer> offers = new List<ShopOffer>();
        private readonly List<PerkDefinition> gifts = new List<PerkDefinition>();
        private ShopTab tab;
        /// <summary>The Marcel tab shows the gifts to choose from instead of his page.</summary>
        private bool choosing;
        /// <summary>What the shown tab built, replaced whole on each rebuild.</summary>
        private GameObject rows;

        public bool IsOpen => panel != null && panel.activeSelf;

        private void Start()
        {
            if (closeButton != null) closeButton.onClick.AddListener(Close);
        }

        private void Update()
        {
            Keyboard keys = Keyboard.current;
            if (IsOpen && keys != null && keys.escapeKey.wasPressedThisFrame) Close();
        }

        public void Open()
        {
            ShopTab[] tabs = Game.Config.shopTabs;
            if (panel == null || tabs == null || tabs.Length == 0) return;
            panel.SetActive(true);
            PatchNotesPanel.Hand(false);
            MerchantScript script = Game.Config.merchant;
            Merchant merchant = Merchant.Instance;
            if (merchant != null && script != null && !merchant.Speaking && Random.value <= script.greetingChance)
                merchant.Say(script.greeting);
            choosing = false;
            Show(tabs[0]);
        }

        private void Close()
        {
            if (!IsOpen) return;
            panel.SetActive(false);
            PatchNotesPanel.Hand(true);
        }

        /// <summary>Rebuilds the tab buttons and the shown tab's rows.</summary>
        private void Show(ShopTab shown)
        {
            tab = shown;
            if (rows != null)
            {
                rows.SetActive(false);
                Destroy(rows);
            }
            rows = new GameObject("Rayons", typeof(RectTransform));
            rows.transform.SetParent(panel.transform, false);
            rows.AddComponent<VerticalLayoutGroup>();

            foreach (ShopTab each in Game.Config.shopTabs)
            {
                if (Marcel.Level < each.minLevel) continue;
                bool affordable = each.page == ShopPage.Items ? Shop.AnyAffordable(each.kind, offers)
                                : each.page == ShopPage.Research && Research.AnyAffordable();
                Row(each.label, affordable ? each.label + " •" : each.label, () => { choosing = false; Show(each); });
            }

            switch (tab.page)
            {
                case ShopPage.Items: Items(); break;
                case ShopPage.Marcel: if (choosing) Gifts(); else MarcelPage(); break;
                case ShopPage.Research: ResearchPage(); break;
                case ShopPage.Showcase: Showcase(); break;
            }
        }

        private void Items()
        {
            Shop.BuildOffers(offers, tab.kind);
            foreach (ShopOffer offer in offers)
            {
                string note = offer.owned ? " — possédé"
                            : offer.locked ? " — " + (offer.lockedNote ?? "verrouillé") : string.Empty;
                Row(offer.title, $"{offer.title} — {NumberFormat.Short(offer.price)} sous{note}", () => Deal(Shop.Buy(in offer), null))
                    .interactable = !offer.owned && !offer.locked;
                string boost = offer.boost > 1d ? $" (x {NumberFormat.Short(offer.boost)})" : string.Empty;
                Line($"{offer.description} {offer.detail}{boost}");
            }
        }

        /// <summary>
        /// Marcel thanks (for the items, his word on Shop.Bought) and the tab is rebuilt, or he
        /// refuses for want of money.
        /// </summary>
        private void Deal(bool bought, string[] thanks)
        {
            Say(bought ? thanks : Game.Config.merchant.tooDear);
            if (bought) Show(tab);
        }

        private void MarcelPage()
        {
            GameState state = Game.State;
            MarcelLevel next = Marcel.Next;
            Line($"Marcel, niveau {Marcel.Level} : {Marcel.Current?.title}");
            if (next != null)
            {
                Line($"Niveau {Marcel.Level + 1}, {next.title} : {Marcel.Criteria(next)} critères, "
                     + NumberFormat.Percent(Marcel.Progress(next)));
                if (next.liters > 0)
                    Line($"Sable vendu : {NumberFormat.Liters(Marcel.SoldLiters)} / {NumberFormat.Liters(next.liters)}");
                if (next.orders > 0) Line($"Commandes honorées : {state.ordersDone} / {next.orders}");
                if (next.finds > 0) Line($"Trouvailles rendues : {state.delivered.Count} / {next.finds}");
                if (next.research > 0) Line($"Inventions : {state.research.Count} / {next.research}");
            }
            if (EndingState.Stopped) Line(Game.Config.ending.ordersClosed);
            else foreach (OrderState order in state.orders) Line($"{Orders.Title(order)} : {Orders.Status(order)}");
            if (state.gifts > 0) Row("Choisir mon cadeau", "Choisir mon cadeau", () => { choosing = true; Show(tab); });
        }

        private void Gifts()
        {
            Marcel.DrawGifts(gifts, 3);
            foreach (PerkDefinition perk in gifts)
            {
                Row(perk.title, $"{perk.title} — {Marcel.GiftEffect(perk)}", () =>
                {
                    if (Marcel.TakeGift(perk)) Say(Game.Config.marcel.gift, perk.title);
                    choosing = false;
                    Show(tab);
                });
            }
        }

        private void ResearchPage()
        {
            Line($"{NumberFormat.Short(Game.State.eclats)} éclats");
            foreach (ResearchNode node in Game.Config.research.nodes)
            {
                ResearchStatus status = Research.Status(node);
                string note = status == ResearchStatus.Owned ? "acquise"
                            : status == ResearchStatus.Available ? "disponible"
                            : status == ResearchStatus.NeedsLevel ? $"niveau {node.level} de Marcel"
                            : $"après {Game.Config.research.Find(node.parent)?.title}";
                Row(node.title, $"{node.title} — {node.cost} éclats — {note}", () => Deal(Research.Buy(node), Game.Config.merchant.purchase))
                    .interactable = status == ResearchStatus.Available;
                Line(node.effect);
            }
        }

        private void Showcase()
        {
            FindDefinition[] finds = Game.Config.finds.finds;
            Line($"Sortes livrées : {Collection.DistinctTypes()} sur {finds.Length}");
            foreach (FindDefinition find in finds) Line($"{find.title} : {Collection.CountOf(find.id)}");
        }

        private static void Say(string[] lines, string name = null)
        {
            if (Merchant.Instance != null) Merchant.Instance.Say(lines, name);
        }

        /// <summary>A button named for the click, its caption on a label as the scene's buttons have.</summary>
        private Button Row(string name, string caption, UnityAction click)
        {
            GameObject row = Line(caption, name);
            row.AddComponent<Image>();
            Button button = row.AddComponent<Button>();
            button.onClick.AddListener(click);
            return button;
        }

        private GameObject Line(string text, string name = "Ligne")
        {
            GameObject row = new GameObject(name, typeof(RectTransform));
            row.transform.SetParent(rows.transform, false);
            GameObject label = new GameObject("Libellé", typeof(RectTransform));
            label.transform.SetParent(row.transform, false);
            label.AddComponent<TextMeshProUGUI>().text = text;
            return row;
        }
    }
}
