// The thrown fish and the other projectiles, as their prefab files would hold them.
using UnityEngine;

namespace Example
{
    public static partial class Prefabs
    {
        // A loose fish: on the fish layer, a solid circle (which the thrower's players ignore), a
        // trigger box for pick-ups, hits and baskets, a body, and its kind's script.
        static GameObject LooseFish<T>(string name, string tag = "Fish") where T : Component
        {
            // LooseFish serves every fish a player can hold; the tag defaults to "Fish", and only
            // PufferFish passes another.
            GameObject f = GameObject.Prefab(name).Tagged(tag, Layers.Fish);
            f.AddComponent<SpriteRenderer>().sprite = Art.Sprite(name);
            // A gravity scale of 2 doubles the project gravity for a loose fish; the player body
            // uses 3.
            f.AddComponent<Rigidbody2D>().gravityScale = 2;
            // The solid circle's radius of 0.3 is half the 0.6 trigger box, so both reach the same
            // distance from the centre.
            f.AddComponent<CircleCollider2D>().radius = 0.3f;
            f.Box(0.6f, 0.6f, true);
            // LooseFish returns only the object, so builders that configure the kind's script
            // fetch it again with GetComponent.
            f.AddComponent<T>();
            f.AddComponent<FishDetectPickUp>();
            return f;
        }

        /// <summary>
        /// Every timed fish shares these blink settings and differs only in LifeSpan: 5 for the
        /// normal fish and eel, 3 for the sword fish. The puffer and ice cream fish get no timer.
        /// </summary>
        static void Timer(GameObject fish, float lifeSpan)
        {
            fish.AddComponent<FishTimer>().With("LifeSpan", lifeSpan).With("blinkSpeed", 0.2f)
                .With("numOfBlinks", 5).With("blinkMultiplier", 0.8f);
        }

        public static GameObject NormalFish()
        {
            GameObject f = LooseFish<Fish>("NormalFish");
            Timer(f, 5);
            return f;
        }

        public static GameObject Eel()
        {
            GameObject f = LooseFish<Eel>("Eel");
            f.AddComponent<KeepPlayerOnScreen>();
            Timer(f, 5);
            return f;
        }

        public static GameObject PufferFish()
        {
            GameObject f = LooseFish<PufferFish>("PufferFish", "PufferFish");
            f.AddComponent<Animator>();
            f.AddComponent<KeepPlayerOnScreen>();
            // Each mask is 1 shifted by one layer number, so it selects exactly that layer; Ground
            // 8 gives 256. The ground check sits 0.3 below the centre, at the bottom of the 0.3
            // circle.
            f.GetComponent<PufferFish>()
                .With("areasToExplodeOn", (LayerMask)(1 << Layers.Ground)).With("groundDetectRadius", 0.2f)
                .With("groundDetectPoint", f.Child("GroundCheck", 0, -0.3f))
                .With("playerLayer", (LayerMask)(1 << Layers.Player)).With("bombLayer", (LayerMask)(1 << Layers.Bomb))
                .With("targetLayer", (LayerMask)(1 << Layers.Target));
            return f;
        }

        public static GameObject SwordFish()
        {
            GameObject f = LooseFish<SwordFish>("SwordFish");
            // Of the loose fish, only the sword fish has a kinematic body, so gravity and
            // collisions don't move it.
            f.GetComponent<Rigidbody2D>().isKinematic = true;
            f.AddComponent<Animator>();
            f.AddComponent<KeepPlayerOnScreen>();
            Timer(f, 3);
            // Particle builds a separate object rather than a child, and each call builds a new
            // one.
            f.GetComponent<SwordFish>().With("slashEffect", Particle("SlashEffect"));
            return f;
        }

        public static GameObject IcecreamFish()
        {
            GameObject f = LooseFish<IcecreamFish>("IcecreamFish");
            f.AddComponent<Animator>();
            f.AddComponent<KeepPlayerOnScreen>();
            // The freeze particles are children of the fish, passed as a left-then-right array;
            // the ground check matches the puffer's.
            f.GetComponent<IcecreamFish>()
                .With("groundDetectRadius", 0.2f).With("groundDetectPoint", f.Child("GroundCheck", 0, -0.3f))
                .With("areasToLandOn", (LayerMask)(1 << Layers.Ground)).With("frozenSprite", Art.Sprite("Frozen"))
                .With("freezeTime", 2f)
                .With("freezeParticles", new[] { f.Particles("FreezeParticlesLeft"), f.Particles("FreezeParticlesRight") })
                .With("burstFreeze", f.Particles("BurstFreeze"));
            return f;
        }

        // The starfish thrown as a returning blade.
        public static GameObject Boomerang()
        {
            // The boomerang skips LooseFish: it has no pick-up box, no FishDetectPickUp and no
            // timer, just a trigger circle on a kinematic body.
            GameObject b = GameObject.Prefab("Boomerang").Tagged("Fish", Layers.Fish);
            b.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Starfish");
            b.AddComponent<Rigidbody2D>().isKinematic = true;
            b.AddComponent<CircleCollider2D>().isTrigger = true;
            b.AddComponent<Boomerang>().With("offsetFloat", 3f).With("slashEffect", Particle("SlashEffect"));
            return b;
        }

        // The starfish slap's throwing star.
        public static GameObject Shuriken()
        {
            GameObject s = GameObject.Prefab("Shuriken").Tagged("Fish", Layers.Fish);
            s.AddComponent<SpriteRenderer>().sprite = Art.Sprite("Shuriken");
            s.AddComponent<Rigidbody2D>().isKinematic = true;
            CircleCollider2D circle = s.AddComponent<CircleCollider2D>();
            circle.radius = 0.25f;
            circle.isTrigger = true;
            // The break particles are only a child; no field of Shuriken is set to them here.
            s.Particles("BreakParticles");
            s.AddComponent<Shuriken>().With("slashEffect", Particle("SlashEffect"));
            return s;
        }

        public static GameObject IceBlock()
        {
            // The ice block keeps the default tag and layer and has no collider; Player passes it
            // as PlayerHealth's armorPrefab.
            GameObject i = GameObject.Prefab("IceBlock");
            i.AddComponent<SpriteRenderer>().sprite = Art.Sprite("IceBlock");
            i.AddComponent<IceBlock>();
            return i;
        }
    }
}
