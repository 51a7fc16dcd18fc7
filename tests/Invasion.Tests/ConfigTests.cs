/*
 * Checks configuration loading twice: once against the shipped file, and once against small
 * hand-written files that WriteConfig wraps in Root and GameConfig elements and saves under a
 * unique temporary name. It then checks backslash path handling, the rectangle and vertex geometry
 * helpers, and the line-based tuning-file reader. GameConfig keeps its settings in static fields.
 * So tests that replace aStages or load their own file call GameConfig.Initialise afterwards to
 * bring back the shipped configuration. The collection attribute stops these tests from running in
 * parallel with the other classes in the same xUnit collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Wimbledon;
using Xunit;

namespace Invasion.Tests
{
    /// <summary>
    /// Loading InvasionConfig.xml through GameConfig and GameStage, and the core path and
    /// geometry helpers it rests on.
    /// </summary>
    [Collection("GameConfig")]
    public class ConfigTests
    {
        /// <summary>
        /// Each call writes a new GUID-named file in the temp directory, so tests never share or
        /// overwrite one another's config, and the file is left in place.
        /// </summary>
        static string WriteConfig(string body)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            File.WriteAllText(path, "<Root><GameConfig>" + body + "</GameConfig></Root>");
            return path;
        }

        [Fact]
        public void ShippedConfigLoadsEveryStageTheCodeNames()
        {
            // Loads the shipped configuration, which every assertion in this test depends on.
            GameConfig.Initialise();

            Assert.Equal("CutsceneIntro", GameConfig.sNewGameStage);
            Assert.Equal(GameState.Splash, GameConfig.GetStartupState());
            foreach (string name in new[] { "CutsceneIntro", "TownRuins", "NinjaWoods", "Factory", "Mountain", "CityEscape", "CutsceneEnding" })
                Assert.NotNull(GameConfig.GetStageByName(name));

            // The NextStage chain from the new-game stage reaches the ending.
            GameStage stage = GameConfig.GetStageByName(GameConfig.sNewGameStage);
            // Guards against a NextStage cycle: if a stage name repeats, Add returns false and the
            // loop stops on that stage, so the final assertion fails rather than the loop running
            // forever.
            var seen = new HashSet<string>();
            while (stage.NextStage != null && seen.Add(stage.Name))
                stage = GameConfig.GetStageByName(stage.NextStage);
            Assert.Equal("CutsceneEnding", stage.Name);

            GameStage factory = GameConfig.GetStageByName("Factory");
            Assert.Contains("BikeEscape1", factory.MapNameList);
            // The lookup uses lowercase bikeescape1 while the list holds BikeEscape1, so level
            // names must match without regard to case.
            Assert.Equal(new Vector2(-500, 256), factory.GetLevelSpawn("bikeescape1"));
        }

        [Fact]
        public void StagesLevelsOverrideAndFlagsAreRead()
        {
            // Empties the stage list first, so the lookups below see only what this file defines.
            GameConfig.aStages = new List<GameStage>();
            GameConfig.LoadConfig(WriteConfig(
                "<NewGameStage>A</NewGameStage>" +
                "<Stage Name='A' NextStage='B' DefaultLevel='one' CanUnlock='true'>" +
                "<Level Name='one' File='A\\one.xml' Spawn='10,20'/><Level Name='gap' File='' Spawn='0,0'/></Stage>" +
                "<StartupOverride Stage='A' File='A\\one.xml' Spawn='5,6'/>" +
                "<DisplayDebug>true</DisplayDebug><DisableEnemies>true</DisableEnemies><DisplayFPS>true</DisplayFPS>" +
                "<TimeMultiplier>0.5</TimeMultiplier>"));

            GameStage a = GameConfig.GetStageByName("A");
            Assert.Equal("B", a.NextStage);
            Assert.True(a.CanUnlock);
            // The level with an empty File is skipped.
            Assert.Equal(new[] { "one" }, a.MapNameList);
            // The level's backslash File is resolved under Home's Stages folder, and both sides go
            // through NormalisePath so the comparison holds whatever separator the platform uses.
            Assert.Equal(WimbledonGlobal.NormalisePath(StringHelper.Home + "Stages/A/one.xml"), WimbledonGlobal.NormalisePath(a.MapList[0]));
            Assert.Equal(new Vector2(10, 20), a.GetLevelSpawn("one"));
            Assert.Equal("A", GameConfig.sStartupStage);
            Assert.Equal(new Vector2(5, 6), GameConfig.vStartupSpawn);
            Assert.True(GameConfig.bDisplayDebug && GameConfig.bDisableEnemies && GameConfig.bDisplayFPS);
            Assert.Equal(0.5f, GameConfig.fTimeMultiplier);
            // An unknown stage name gives null rather than an exception.
            Assert.Null(GameConfig.GetStageByName("Nowhere"));

            GameConfig.Initialise();
        }

        [Fact]
        public void AStageWithoutCanUnlockThrows()
        {
            GameConfig.aStages = new List<GameStage>();
            // ThrowsAny accepts any exception type, so only the failure of the load is pinned, not
            // its kind.
            Assert.ThrowsAny<Exception>(() => GameConfig.LoadConfig(WriteConfig("<Stage Name='A' DefaultLevel='x'/>")));
            GameConfig.Initialise();
        }

        [Theory]
        [InlineData("Characters\\\\Enemies\\\\alienship.xml")]
        [InlineData("\\Effects\\barrierball.xml")]
        [InlineData("Characters/Hero/heart.xml")]
        public void BackslashPathsLoadOnThisMachine(string relative)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The file is created where the normalised path points, so GetRootNode must find it
            // when handed the same path joined with a backslash. The cases cover doubled
            // backslashes, a leading backslash and forward slashes.
            string expected = WimbledonGlobal.NormalisePath(dir + "/" + relative);
            Directory.CreateDirectory(Path.GetDirectoryName(expected));
            File.WriteAllText(expected, "<Found/>");

            // Reading the root element's local name, Found, proves the file itself was opened and
            // parsed.
            Assert.Equal("Found", WimbledonGlobal.GetRootNode(dir + "\\" + relative).Name.LocalName);
        }

        [Fact]
        public void GeometryRules()
        {
            // Touching edges do not collide; overlapping ones do.
            Assert.False(RectangleF.IsCollision(new RectangleF(0, 0, 10, 10), new RectangleF(10, 0, 10, 10)));
            // The second box shares the unit square from (9, 9) to (10, 10) with the first, and
            // that small overlap already counts.
            Assert.True(RectangleF.IsCollision(new RectangleF(0, 0, 10, 10), new RectangleF(9, 9, 10, 10)));

            // Angles are in degrees.
            Vector2 turned = MathFunctions.RotateFromOrigin(Vector2.UnitX, Vector2.Zero, 90);
            // Rotating (1, 0) by 90 about the origin gives (0, 1); four decimal places allow for
            // floating-point error in the sine and cosine.
            Assert.Equal(0, turned.X, 4);
            Assert.Equal(1, turned.Y, 4);
            Assert.Equal(90, MathFunctions.RotFromVector(Vector2.UnitY), 4);

            List<Vector2> box = MathFunctions.VertsFromRect(new Rectangle(0, 0, 10, 10));
            var ray = new List<Vector2> { new Vector2(-5, 5), new Vector2(15, 5) };
            var missing = new List<Vector2> { new Vector2(-5, 20), new Vector2(15, 20) };
            // The ray runs at y 5 from x -5 to 15 and so crosses the box, while the second segment
            // runs at y 20, outside the box's 0 to 10 height.
            Assert.True(MathFunctions.IsColliding2(ray, box));
            Assert.False(MathFunctions.IsColliding2(missing, box));
            // Boxes from 0 to 10 and from 5 to 15 overlap, while a box starting at x 11 leaves a
            // one-unit gap.
            Assert.True(MathFunctions.IsColliding(box, MathFunctions.VertsFromRect(new Rectangle(5, 5, 10, 10))));
            Assert.False(MathFunctions.IsColliding(box, MathFunctions.VertsFromRect(new Rectangle(11, 0, 10, 10))));

            Vector2 slope = MathFunctions.FindSlopeOfPointSet(new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(2, 2) });
            // Points on y = x give a slope vector with equal parts, whatever its length.
            Assert.Equal(slope.X, slope.Y, 4);
        }

        [Fact]
        public void TuningFilesSkipCommentsAndBlankLines()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // The file mixes a comment line and an empty line with two values. GetVariables
            // returns only the values, in file order, and SetVariablesFromFile assigns them to
            // TargetSpeed and Accel in that same order.
            File.WriteAllText(path, "// jump\n0.6\n\n0.002\n");
            var counter = new CounterVariable();
            counter.SetVariablesFromFile(path);

            Assert.Equal(new[] { "0.6", "0.002" }, StringHelper.GetVariables(path));
            Assert.Equal(0.6f, counter.TargetSpeed);
            Assert.Equal(0.002f, counter.Accel);
        }
    }
}
