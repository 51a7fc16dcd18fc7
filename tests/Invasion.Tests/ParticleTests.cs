/*
 * The tests check the custom particle system through a subclass that exposes its live particle
 * list and steps it a fixed 0.1 s per update. They cover XML import, automatic emission, particle
 * lifetime and motion, the particle cap, rotation of new velocities, the shipped effect files and
 * their textures, particle groups in a scene, and drawing onto a test device.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    public class ParticleTests
    {
        /// <summary>
        /// Run(10) is therefore one second, and the durations below are chosen around that step.
        /// </summary>
        const float Frame = 6f; // frames of 1/60 s per update in these tests: 0.1 s

        /// <summary>
        /// A system whose live particles the tests can see.
        /// </summary>
        class ProbeSystem : CustomParticleSystem
        {
            /// <summary>
            /// The system is built with no scene and no camera, which the update-only tests never
            /// touch.
            /// </summary>
            public ProbeSystem() : base(null, Vector3.Zero, null, 0, "Probe")
            {
                TimeDelta = Frame;
                // Zero emit velocity keeps auto-added particles at the emit point unless gravity
                // moves them.
                Settings.MinVelocity = Settings.MaxVelocity = Vector2.Zero;
            }

            /// <summary>
            /// particles is the base class's live list, the one that emission adds to and expiry
            /// removes from.
            /// </summary>
            public int Count { get { return particles.Count; } }

            public Vector2 PositionOf(int index) { return particles[index].Position; }

            public void Run(int updates)
            {
                for (int i = 0; i < updates; i++)
                {
                    // Update uses the TimeDelta set in the constructor, so each call advances
                    // exactly 0.1 s.
                    Update();
                }
            }
        }

        [Fact]
        public void Import_ReadsTheSettingsAndKeepsDefaultsForMissingAttributes()
        {
            ProbeSystem system = new ProbeSystem();
            system.Import(XElement.Parse(
                "<ParticleSystem Texture='smoke.png' MaxParticles='50' Duration='0.5' ParticlesPerFrame='3' " +
                "MinVelocity='-1,-2' MaxVelocity='3,4' Gravity='0,-40' MinColor='10,20,30' MaxColor='40,50,60,70' " +
                "MinStartSize='2' MaxStartSize='3' MinEndSize='4' MaxEndSize='5' Additive='false' />"));
            ParticleSettings s = system.Settings;

            Assert.Equal("smoke.png", s.TextureName);
            Assert.Equal(50, s.MaxParticles);
            Assert.Equal(TimeSpan.FromSeconds(0.5), s.Duration);
            Assert.Equal(3, s.ParticlesPerFrame);
            Assert.Equal(new Vector2(-1, -2), s.MinVelocity);
            Assert.Equal(new Vector2(3, 4), s.MaxVelocity);
            Assert.Equal(new Vector3(0, -40, 0), s.Gravity);
            // A color with three components gets alpha 255, while MaxColor gives its alpha of 70
            // explicitly.
            Assert.Equal(new Color(10, 20, 30, 255), s.MinColor);
            Assert.Equal(new Color(40, 50, 60, 70), s.MaxColor);
            Assert.Equal(new[] { 2f, 3f, 4f, 5f }, new[] { s.MinStartSize, s.MaxStartSize, s.MinEndSize, s.MaxEndSize });
            Assert.False(s.Additive);

            // The second import sets only Duration, so the texture from the first import must
            // survive.
            system.Import(XElement.Parse("<ParticleSystem Duration='2' />"));
            Assert.Equal("smoke.png", system.Settings.TextureName);
            Assert.Equal(TimeSpan.FromSeconds(2), system.Settings.Duration);
        }

        [Fact]
        public void AutoAdding_EmitsParticlesPerFrameAtThePosOnEveryUpdate()
        {
            ProbeSystem system = new ProbeSystem();
            system.Settings.ParticlesPerFrame = 3;
            system.Pos = new Vector2(100, 50);

            system.Run(4);

            // 3 particles per update over 4 updates gives 12.
            Assert.Equal(12, system.Count);
            Assert.Equal(new Vector2(100, 50), system.PositionOf(0));
        }

        [Fact]
        public void AutoAddingOff_StopsEmittingWhileTheLiveParticlesMoveOnAndExpire()
        {
            ProbeSystem system = new ProbeSystem();
            system.Settings.Duration = TimeSpan.FromSeconds(0.5);
            system.Settings.Gravity = new Vector3(0, 100, 0);
            // Two updates with the default emission leave two particles, as the count below
            // confirms.
            system.Run(2);
            system.AutoAdding = false;
            Vector2 before = system.PositionOf(0);

            system.Run(1);
            Assert.Equal(2, system.Count);
            Assert.True(system.PositionOf(0).Y > before.Y);

            system.Run(4);
            // Both particles were emitted before emission stopped, so after four more updates each
            // has lived 0.5 s or more and has expired.
            Assert.Equal(0, system.Count);
        }

        [Fact]
        public void Particle_LivesForTheDurationAndFollowsVelocityAndGravity()
        {
            ProbeSystem system = new ProbeSystem();
            system.AutoAdding = false;
            // 1.05 s keeps the particle alive at 10 updates (1.0 s) and expires it on the 11th
            // (1.1 s).
            system.Settings.Duration = TimeSpan.FromSeconds(1.05);
            system.Settings.Gravity = new Vector3(0, 100, 0);
            system.AddParticle(Vector3.Zero, new Vector3(50, 0, 0));

            system.Run(10);
            // One second: 50 px across, about g/2 = 50 px down.
            Assert.Equal(1, system.Count);
            Assert.Equal(50, system.PositionOf(0).X, 3);
            // The range allows for stepwise integration around the exact value of ½ × 100 × 1² =
            // 50.
            Assert.InRange(system.PositionOf(0).Y, 45, 60);

            system.Run(1);
            Assert.Equal(0, system.Count);
        }

        [Fact]
        public void AddParticle_IsDroppedOnceMaxParticlesAreAlive_AndReinitializeClears()
        {
            ProbeSystem system = new ProbeSystem();
            system.Settings.MaxParticles = 5;
            for (int i = 0; i < 8; i++)
            {
                system.AddParticle(Vector3.Zero, Vector3.Zero);
            }
            // The three adds beyond the cap of 5 are dropped without any error.
            Assert.Equal(5, system.Count);

            system.Reinitialize();
            Assert.Equal(0, system.Count);
        }

        [Fact]
        public void Rotation_TurnsTheVelocityOfNewParticles()
        {
            ProbeSystem system = new ProbeSystem();
            system.AutoAdding = false;
            system.Rotation = 90;
            system.Settings.Duration = TimeSpan.FromSeconds(2);
            system.AddParticle(Vector3.Zero, new Vector3(100, 0, 0));

            system.Run(10);

            // After 1 s at 100 px/s, a velocity of (100, 0) turned by 90 ends at (0, 100). So
            // Rotation is in degrees and turns +X toward +Y.
            Assert.Equal(0, system.PositionOf(0).X, 2);
            Assert.Equal(100, system.PositionOf(0).Y, 2);
        }

        /// <summary>
        /// Every effect file src names, as it spells the path.
        /// </summary>
        public static TheoryData<string> EffectFiles = new TheoryData<string>
        {
            @"Effects\wallslide.xml", @"Effects\poweredup.xml", @"Effects\\flame1.xml", @"Effects\swordCombo1.xml",
            @"Effects\swordCombo2.xml", @"Effects\explosionfire.xml", @"Effects\swordCombo3shot.xml", @"Effects\\jetpack.xml",
            @"Effects\\alienshipflames.xml", @"Effects\\PreBeam.xml", @"Effects\\ShipBeam.xml", @"Effects\\PreBeamHorz.xml",
            @"Effects\\ShipBeamHorz.xml", @"\Effects\barrierball.xml", @"Effects\\BatemanBreath.xml", @"Effects\\batemancharge.xml",
            @"Effects\\bikeexhaust.xml", @"Effects\bikebomb.xml", @"Effects\\enemybullet.xml", @"Effects\\enemybulletsmall.xml",
            @"Effects\collapsinglightning.xml", @"Effects\\doppelgangerlitflame.xml", @"Effects\\endlevelparticle.xml",
            @"Effects\\flakblast.xml", @"Effects\\FrankBeam.xml", @"Effects\grenadeflare.xml", @"Effects\\doppelgangercharge.xml",
            @"Effects\\leviathandust.xml", @"Effects\\bluecell.xml", @"Effects\\praxuselectric.xml", @"Effects\\praxusfire.xml",
            @"Effects\\sonicboom.xml",
        };

        [Theory]
        [MemberData(nameof(EffectFiles))]
        public void EveryEffectFileImports_WithAShippedTexture(string path)
        {
            // Paths are kept exactly as spelled, with doubled or leading backslashes, so each test
            // shows that the spelling still resolves under StringHelper.Home.
            XElement root = WimbledonGlobal.GetRootNode(StringHelper.Home + path);
            // A file is either a single ParticleSystem root or a container of several
            // ParticleSystem elements.
            XElement[] systems = root.Name == "ParticleSystem" ? new[] { root } : root.Elements("ParticleSystem").ToArray();
            Assert.NotEmpty(systems);
            foreach (XElement node in systems)
            {
                ProbeSystem system = new ProbeSystem();
                system.Import(node);
                Assert.True(system.Settings.Duration > TimeSpan.Zero);
                Assert.True(File.Exists(StringHelper.Textures2D + system.Settings.TextureName));
            }
        }

        [Fact]
        public void CodeBuiltSystems_UseAShippedTexture()
        {
            ParticleSystem[] systems =
            {
                new FireParticleSystem(null, Vector3.Zero, null, 2, "DeathFire"),
                new FireballParticleSystem(null, Vector3.Zero, null, 2, "Fireball_Fire", ""),
                new FireTrailParticleSystem(null, Vector3.Zero, null, 2, "Rocket_Fire"),
                new ProjectileTrailParticleSystem(null, Vector3.Zero, null, 3, "Rocket_Smoke"),
                new ExplosionParticleSystem(null, Vector3.Zero, null, 2, "Grenade"),
            };
            foreach (ParticleSystem system in systems)
            {
                Assert.True(File.Exists(StringHelper.Textures2D + system.Settings.TextureName));
            }
            // An empty last argument still gives a shipped texture, as the loop above checks,
            // while a given name replaces it.
            Assert.Equal("firepurple.png",
                new FireballParticleSystem(null, Vector3.Zero, null, 2, "Fireball_Coat", "firepurple.png").Settings.TextureName);
        }

        [Fact]
        public void ParticleGroup_ImportsItsSystemsIntoTheSceneAndDrivesThemTogether()
        {
            SceneManager scene = new SceneManager(TestDevice.Graphics);
            ObjectLayer objectLayer = new ObjectLayer(scene, Vector3.Zero, TestDevice.ScreenCamera(), 1, "Objects");
            // Creating the group already adds its systems to the scene, as the next assert shows.
            ParticleGroup group = scene.Media.CreateParticleGroupInstance(@"Effects\\FrankBeam.xml", objectLayer);

            Assert.Equal(new[] { "Beam", "Sparks" }, group.Particles.Select(p => p.Name));
            Assert.All(group.Particles, p => Assert.Contains(p, scene.Layers));
            // The layer count is taken after creation. Calling AddToScene again must not add
            // duplicates.
            int layers = scene.Layers.Count;
            group.AddToScene();
            Assert.Equal(layers, scene.Layers.Count);

            group.LowestDepth = 2;
            // LowestDepth gives the systems consecutive depths starting at the value set.
            Assert.Equal(new[] { 2, 3 }, group.Particles.Select(p => p.Depth));
            group.AllPos = new Vector2(50, 60);
            Assert.All(group.Particles, p => Assert.Equal(new Vector2(50, 60), p.Pos));
            // Multiplying by -1 flips gravity X so that it is negative for every system.
            group.GravityXMultiplyAbsolute(-1);
            Assert.All(group.Particles, p => Assert.True(p.Settings.Gravity.X < 0));
            group.SetGravity(new Vector3(0, 10, 0));
            Assert.All(group.Particles, p => Assert.Equal(new Vector3(0, 10, 0), p.Settings.Gravity));
            group.AllVisible = false;
            Assert.False(group.AllVisible);

            group.AllAutoAdding = false;
            Assert.False(group.AllAutoAdding);
            group.Particles[1].AutoAdding = true;
            // AllAutoAdding reads true as soon as any one system is still emitting.
            Assert.True(group.AllAutoAdding);

            group.RemoveFromScene();
            Assert.All(group.Particles, p => Assert.DoesNotContain(p, scene.Layers));
            group.AddToScene();
            group.Dispose();
            // Dispose takes both systems out of the scene, leaving two layers fewer than after
            // creation.
            Assert.Equal(layers - 2, scene.Layers.Count);
        }

        [Fact]
        public void Draw_PaintsEachParticleAtItsPositionThroughTheCamera()
        {
            SceneManager scene = new SceneManager(TestDevice.Graphics);
            CustomParticleSystem system = new CustomParticleSystem(scene, Vector3.Zero, TestDevice.ScreenCamera(), 0, "Sparks");
            system.Import(XElement.Parse("<ParticleSystem Texture='whitetexture.png' MinColor='255,0,0' MaxColor='255,0,0' " +
                "MinStartSize='16' MaxStartSize='16' />"));
            system.AddParticle(new Vector3(100, 100, 0), Vector3.Zero);

            Color[] pixels = TestDevice.RenderPixels(() => system.Draw());

            // Pixels are row-major at 1280 per row, so the index is y × 1280 + x. (100, 100) is
            // the particle's center.
            Assert.Equal(new Color(255, 0, 0), pixels[100 * 1280 + 100]);
            // (80, 80) lies 20 px off on each axis, outside a 16 px particle, so it stays at the
            // cleared black.
            Assert.Equal(Color.Black, pixels[80 * 1280 + 80]);
        }
    }
}
