// The views, spells and charms that Learning and DungeonTest share: blank UI placeholders in screen pixels
// (1920 x 1080), a spell prefab for each SpellType and one inactive charm for each, in SpellType order.
using System;
using System.Linq;
using Configs;
using Features.Spells.MonoBeh;
using Features.Stats.Components;
using Features.UI.Views;
using Features.Wheel.Views;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// These are screen-pixel positions, shared with the tutorial's arrow targets; (960, 540)
        /// is the centre of a 1920 x 1080 screen.
        /// </summary>
        internal static readonly Vector3 WheelCentre = new(960f, 540f, 0f);
        internal static readonly Vector3 WordsPanel = new(1600f, 700f, 0f);
        internal static readonly Vector3 SilenceIcons = new(100f, 200f, 0f);

        // Letter slot k lies at k * 72° clockwise from the top, as MouseDirectionSystem reads the mouse.
        internal static WheelView WheelView()
        {
            var view = Obj("Wheel", null, default, typeof(RectTransform)).AddComponent<WheelView>();
            var canvas = Obj("WheelCanvas", view.transform, WheelCentre, typeof(RectTransform));
            // The canvas starts inactive, so the wheel stays hidden until something activates it.
            canvas.SetActive(false);
            // Slots lie 150 px from the centre; slot 1 turns up by -72° about z and lands near
            // (143, 46), and slot 4 near (-143, 46).
            var slots = Enumerable.Range(0, 5).Select(k => Obj($"Letter{k}", canvas.transform,
                Quaternion.Euler(0f, 0f, -72f * k) * Vector3.up * 150f, typeof(RectTransform), typeof(Image))).ToList();
            // The subtraction gives (640, 160), the gap from WheelCentre to WordsPanel, for a
            // child of the canvas placed at WheelCentre.
            var words = Obj("Words", canvas.transform, WordsPanel - WheelCentre, typeof(RectTransform));
            Set(view, "canvas", canvas);
            // Texts and images both come from the same slot list, so index k of each belongs to
            // slot k.
            Set(view, "letterTexts", slots.Select(s => Obj("Text", s.transform, default, typeof(RectTransform), typeof(Text)).GetComponent<Text>()).ToList());
            Set(view, "letterImages", slots.Select(s => s.GetComponent<Image>()).ToList());
            // Five word lines, 40 px apart going down: Word0 at 0, Word4 at -160.
            Set(view, "wordsTexts", Enumerable.Range(0, 5).Select(i => Obj($"Word{i}", words.transform, new Vector3(0f, -40f * i, 0f), typeof(RectTransform), typeof(Text)).GetComponent<Text>()).ToList());
            Set(view, "enableLetterColor", Color.yellow);
            Set(view, "disableWordColor", Color.white);
            Set(view, "matchedWordColor", Color.green);
            Set(view, "normalWordColor", Color.white);
            return view;
        }

        internal static SilenceStatusView SilenceStatusView()
        {
            var view = Obj("SilenceStatus", null, SilenceIcons, typeof(RectTransform)).AddComponent<SilenceStatusView>();
            // Each name gives both the object name and two field names: "wheelSilence" gives the
            // object WheelSilenceIcon and the fields wheelSilenceIcon and wheelSilenceFill; the
            // two icons sit 80 px apart.
            foreach (var (icon, x) in new[] { ("silence", 0f), ("wheelSilence", 80f) })
            {
                var go = Obj(char.ToUpper(icon[0]) + icon[1..] + "Icon", view.transform, new Vector3(x, 0f, 0f), typeof(RectTransform));
                Set(view, icon + "Icon", go);
                Set(view, icon + "Fill", Obj("Fill", go.transform, default, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            }
            return view;
        }

        internal static HealthBarView HealthBarView()
        {
            var view = Obj("HealthBar", null, new Vector3(960f, 60f, 0f), typeof(RectTransform)).AddComponent<HealthBarView>();
            Set(view, "fillImage", Obj("Fill", view.transform, default, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            return view;
        }

        // Default is the plain shot; Fire splashes, Electricity passes through to a second target.
        internal static SpellSettings SpellSettings(Transform prefabs)
        {
            // One entry per SpellType, in enum order; the values below are set through Get after
            // the list is stored.
            var entries = Enum.GetValues<SpellType>().Select(type => new SpellEntry { type = type, data = Spell(prefabs, type) }).ToList();
            var settings = Set(ScriptableObject.CreateInstance<SpellSettings>(), "spells", entries);
            var fire = settings.Get(SpellType.Fire);
            fire.HitRadius = 4f;
            fire.MaxTargets = 3;
            settings.Get(SpellType.Electricity).MaxTargets = 2;
            // Poison and Light keep the base damage and differ only in armour penetration 5 and
            // crit chance 0.3.
            settings.Get(SpellType.Poison).Stats.ArmorPenetration = 5f;
            settings.Get(SpellType.Light).Stats.CritChance = 0.3f;
            return settings;
        }

        private static SpellData Spell(Transform prefabs, SpellType type)
        {
            var data = Named(ScriptableObject.CreateInstance<SpellData>(), type.ToString());
            // The Rigidbody is on the prefab's root and the trigger sphere on its child Hit, which
            // also carries the collision detector.
            var prefab = Obj(type + "Spell", prefabs, default, typeof(Rigidbody));
            var view = prefab.AddComponent<SpellView>();
            var hit = Obj("Hit", prefab.transform, default, typeof(SphereCollider));
            // As a trigger, the sphere reports overlaps instead of stopping against what it
            // touches.
            hit.GetComponent<SphereCollider>().isTrigger = true;
            view.Rigidbody = prefab.GetComponent<Rigidbody>();
            view.CollisionDetector = hit.AddComponent<SpellCollisionDetector>();
            data.Prefab = prefab;
            // Default hits for 10 with no cooldown; every other type hits for 20 and has a
            // cooldown of 5.
            data.Stats = new StatsComponent { Damage = type == SpellType.Default ? 10f : 20f };
            data.Cooldown = type == SpellType.Default ? 0f : 5f;
            return data;
        }

        internal static Transform SpellParent()
        {
            var parent = Obj("Charms").transform;
            // Each charm is named after its type, for example FireCharm.
            foreach (var type in Enum.GetValues<SpellType>()) Obj(type + "Charm", parent).SetActive(false);
            return parent;
        }
    }
}
