/*
 * Builds a level's achievement props in a row at height 12, at x from -20 to 6, each through Prop
 * with its own box collider. Containers are filled through the fields that their code reads: the
 * sign and spine lists get child props, and the barrel switch's conveyor gets its hand count,
 * speed, limit and the golfer to carry. The idle zone is a separate 4 by 4 area on the fairway.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        // The props of a level that trigger achievements, above the fairway, out of the ball's way; the golfer's idle zone on the fairway.
        static partial void AddAchievementObjects(Transform level)
        {
            // The scene controller is needed only for its player field, the golfer that the barrel
            // hand follows.
            var scene = level.GetComponent<SceneController>();
            Prop<HitBarAchievement>("CrossBar", level, new Vector3(-20f, 12f), false);
            Prop<BasketaballAchievement>("Hoop", level, new Vector3(-16f, 12f), true);
            var signs = Prop<HitSignsAchievement>("SaleSigns", level, new Vector3(-12f, 12f), false);
            // Three signs 2 apart, at x -12, -10 and -8, each a child of the SaleSigns prop and
            // added to its signList.
            for (int i = 0; i < 3; i++)
                ((List<SaleSign>)Get(signs, "signList")).Add(Prop<SaleSign>("SaleSign" + i, signs.transform, new Vector3(-12f + 2f * i, 12f), false));
            var spines = Prop<SpineBreakAchievement>("Spines", level, new Vector3(-4f, 12f), false);
            // Two spines, at x -4 and -2, are triggers, unlike the signs.
            for (int i = 0; i < 2; i++)
                ((List<GlassController>)Get(spines, "spineList")).Add(Prop<GlassController>("Spine" + i, spines.transform, new Vector3(-4f + 2f * i, 12f), true));
            var room = Prop<MuseumHiddeRoom>("SecretRoomSwitch", level, new Vector3(2f, 12f), true);
            ((Transform)Get(room, "openedPosition")).localPosition = new Vector3(0f, -3f);
            var barrels = Prop<SwitchController>("BarrelSwitch", level, new Vector3(6f, 12f), true);
            var conveyor = (CarryingMechanismController)Get(barrels, "carryingMechanism");
            // The conveyor comes from the switch's carryingMechanism field and runs one hand at
            // speed 2, with its right limit 4 to the right.
            Set(conveyor, "numberOfHands", 1);
            Set(conveyor, "speed", 2f);
            ((Transform)Get(conveyor, "rightLimit")).localPosition = new Vector3(4f, 0f);
            Set(Add<CarryingBarrelHand>((GameObject)Get(conveyor, "armWithBarrel")), "zuckoTransform", ((Component)Get(scene, "player")).transform);
            // The achievement ID is set in the action passed to Build, before the zone is placed
            // and sized.
            var idle = Build<IdleInZoneAchievement>("IdleZone", z => Set(z, "achievementID", AchievementManager.AchievementID.StandingAround), level);
            idle.transform.position = new Vector3(-5f, 0f);
            ((BoxCollider2D)Get(idle, "boxCollider2D")).size = new Vector2(4f, 4f);
        }

        /// <summary>
        /// The position given is in world space. trigger decides whether the added box only reports
        /// contacts (true) or also blocks the ball (false).
        /// </summary>
        private static T Prop<T>(string name, Transform parent, Vector3 position, bool trigger) where T : Component
        {
            var prop = Build<T>(name, null, parent);
            prop.transform.position = position;
            prop.gameObject.AddComponent<BoxCollider2D>().isTrigger = trigger;
            return prop;
        }
    }
}
