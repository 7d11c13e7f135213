/*
 * Plays Level_2 through the PlayHarness, mostly from Playing2, and checks its motion and visual
 * helpers by sampling positions, rotations, sprite names, animator descriptions from the show
 * command and mesh data at set times. Some tests add their own GameObjects with a mover, a path or
 * a shape component, start it by a direct call and then let the harness run frames with wait.
 * Times and distances are checked against values worked out from each component's speed and path.
 */
using System.Linq;
using game;
using Play;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Level2Tests;
using static Tests.LevelTests;

namespace Tests
{
    /// <summary>Level 2's movers, effects, shapes, scenery and animation helpers, through the scene play/ builds.</summary>
    public class Level2MoversTests
    {
        /// <summary>
        /// A world position by scene path; a missing path throws rather than returning a value.
        /// </summary>
        private static Vector3 Position(PlayHarness h, string path) => h.Find(path).transform.position;

        [Fact]
        public void TheRavenFliesAndTheSledMovesAndJumpsAlongTheirCurvesToEachTargetAndStop()
        {
            using var h = Playing2();
            h.Do("wait 0.75");
            // At 0.75 seconds the raven is above 4.5, so it flies a curve, not a straight line.
            Assert.True(Position(h, "raven").y > 4.5f);                                   // arched above the line to perch_1
            h.Do("wait 1.85");
            // At 2.6 seconds both the raven and the sled have reached their first targets and hold
            // there.
            Assert.Equal(Position(h, "perch_1"), Position(h, "raven"));
            Assert.Equal(Position(h, "stop_1"), Position(h, "sled"));
            h.Do("wait 2.9");                                                             // the second steps began at 4 and 5 s
            Assert.NotEqual(0, h.Find("raven").transform.rotation.eulerAngles.z);          // the turning flight
            Assert.Equal(90, h.Find("weather_vane").transform.rotation.eulerAngles.z, 1);   // turned toward the sled's stop
            h.Do("wait 1.5");
            // Once the turning flight ends its rotation is set back to none.
            Assert.Equal(Vector3.zero, h.Find("raven").transform.rotation.eulerAngles);
            var stop = Position(h, "stop_2");
            // The sled's x and y land on stop_2, while its z is 0.4 times the plane angle.
            Assert.True(Vector3.Distance(new Vector3(stop.x, stop.y, 0.4f * CommonIncludes.PlaneAngle), Position(h, "sled")) < 0.001f);   // its depth follows the plane
            h.Do("wait 2");
            // Two seconds later the sled is above -4.2, on the rise of its jump, and 1.5 seconds
            // after that it stands on stop_3.
            Assert.True(Position(h, "sled").y > -4.2f);                                    // the jump's arc
            h.Do("wait 1.5");
            Assert.Equal(Position(h, "stop_3"), Position(h, "sled"));
        }

        [Fact]
        public void TheDomeBreakShakesTheCameraLeavesShardsAndHidesTheArrowWhileTheFogFadesAndTheTorchDrivesTheDarkness()
        {
            using var h = Playing2();
            // Saves the arrow's bob height, to see it move while the arrow still points at the
            // dome.
            var arrow = h.Find("tutorial_arrow/arrow").transform.localPosition.y;
            Assert.True(Vector3.Distance(Position(h, "ice_dome"), Position(h, "tutorial_arrow")) < 0.001f);
            h.Do("wait 0.5");
            Assert.NotEqual(arrow, h.Find("tutorial_arrow/arrow").transform.localPosition.y);
            // Eight clicks break the dome, as the dome tests below step through.
            for (var i = 0; i < 8; i++)
                h.Do("click ice_dome");
            h.Do("wait 1.1");
            Assert.False(h.Find("tutorial_arrow").activeSelf);
            // 1.1 seconds after the break the camera is off its rest spot of (0, 0, -50), and one
            // second later it is back on it.
            Assert.NotEqual(new Vector3(0, 0, -50), Position(h, "Main Camera"));
            h.Do("wait 1");
            Assert.Equal(new Vector3(0, 0, -50), Position(h, "Main Camera"));
            Assert.NotNull(h.Find("dome_shards"));
            h.Do("wait 1.1");
            // The shards exist 2.1 seconds after the break and are gone 1.1 seconds later.
            Assert.Null(h.Find("dome_shards"));                                           // removed after its animation

            h.Do("click trumpet");
            // The trumpet's fog fades within 6 seconds and the fog turns off within 2.1 seconds
            // more.
            Assert.True(h.Until(() => h.Get<SpriteRenderer>("fog").color.a < 1, 6));
            Assert.True(h.Until(() => !h.Find("fog").activeSelf, 2.1f));
            var darkness = Position(h, "brazier/darkness_1");
            h.Do("click brazier");
            Assert.True(h.Until(() => Position(h, "brazier/darkness_1") != darkness, 8));
            // The darkness near the brazier moves farther from it before it turns off.
            Assert.True(Vector3.Distance(Position(h, "brazier"), Position(h, "brazier/darkness_1")) > Vector3.Distance(Position(h, "brazier"), darkness));
            Assert.True(h.Until(() => !h.Find("brazier/darkness_1").activeSelf, 5.1f));
        }

        [Fact]
        public void TheCameraShakesAroundWhereItStandsAndAShakeStartedTwiceStopsWhereItBegan()
        {
            using var h = Playing2();
            var camera = h.Find("Main Camera").transform;
            var shake = camera.GetComponent<CameraShakeBehavior>();
            camera.localPosition = new Vector3(3, 2, -50);
            // The shake is started twice, 0.1 seconds apart, and should still come back to where
            // it stood before the first start.
            shake.StartShaking();
            h.Do("wait 0.1");
            shake.StartShaking();
            h.Do("wait 0.1");
            // During the shake the camera stays within 0.3 of its own spot, not of a fixed rest
            // spot.
            Assert.True(Vector3.Distance(new Vector3(3, 2, -50), camera.localPosition) < 0.3f);   // within its magnitude, 0.2
            shake.StopShaking();
            h.Do("wait 0.1");
            Assert.Equal(new Vector3(3, 2, -50), camera.localPosition);
        }

        [Fact]
        public void TheTotemHighlightsAndJumpsUnderThePointerTheAuroraStepsAndTheDialTurnsWithItsCrystal()
        {
            using var h = Playing2();
            h.Do("hover totem", "wait 0.1");
            // Hovering the totem scales its image and raises its tint past 0.5; leaving it brings
            // the tint back to 0.5 and the scale to one.
            Assert.Contains("scale=", h.Do("show totem/image"));
            Assert.True(Tint(h, "totem") > 0.5f);
            h.Do("unhover totem", "wait 2.1");
            Assert.Equal(0.5f, Tint(h, "totem"));
            Assert.Equal(Vector3.one, h.Find("totem/image").transform.localScale);
            // The aurora's sprite name moves from aurora_2 to aurora_4 over four more seconds.
            Assert.Equal("aurora_2", h.Get<SpriteRenderer>("aurora").sprite.name);
            h.Do("wait 4");
            Assert.Equal("aurora_4", h.Get<SpriteRenderer>("aurora").sprite.name);
            // The crystal's first choice turns its dial past 44 degrees within 10 seconds.
            h.Do("click crystal_a", "click crystal_a/choice_menu(Clone)/buttons/choice_button(Clone)[1]");
            Assert.True(h.Until(() => h.Find("crystal_a/dial").transform.rotation.eulerAngles.z > 44, 10));
        }

        [Fact]
        public void TheDarknessAndTheWallAreCutToTheirCollidersNMinusTwoTriangles()
        {
            using var h = Playing2();
            // The show output carries the name, position, sprite size in pixels and triangle count
            // of the cut sprite.
            Assert.Contains("ice_wall (0, 0, 0) sprite=(4x4) triangles=4", h.Do("show ice_wall"));
            Assert.Contains("darkness_2 (7.8, 2.9, 0) sprite=(512x288) triangles=4", h.Do("show brazier/darkness_2"));
            // Cutting the sprite leaves the collider's offset as it was.
            Assert.Equal(new Vector2(-7.5f, -1.2f), h.Get<PolygonCollider2D>("ice_wall").offset);   // the shape stays where it was
        }

        [Fact]
        public void TheBirdsFlyAlongTheirPathsAndTheBackgroundShowsWithItsWater()
        {
            using var h = Playing2();
            // Positions and the water's texture name are taken before a half second of play.
            var bird = Position(h, "birds/bird");
            var eagle = Position(h, "eagle");
            var water = h.Get<Renderer>("water").material.mainTexture.name;
            h.Do("wait 0.5");
            // At two units a second, half a second covers 1 unit, checked to one decimal place.
            Assert.Equal(1, Vector3.Distance(bird, Position(h, "birds/bird")), 1);         // two units a second
            Assert.Equal(1.5f, Vector3.Distance(eagle, Position(h, "eagle")), 0.2f);
            Assert.Equal(-20, Position(h, "eagle").z);
            // The water's texture changes within the half second, and the background camera is
            // active.
            Assert.NotEqual(water, h.Get<Renderer>("water").material.mainTexture.name);
            Assert.True(h.Find("bg/bg_3d/BG Camera").activeInHierarchy);
            // The wait sits in the loop's step, so the position is checked at each of 40
            // one-second samples.
            for (var i = 0; i < 40; i++, h.Do("wait 1"))                                   // on and within its rectangle's outline
            {
                Assert.InRange(Position(h, "birds/bird").x, -10, 10);
                Assert.InRange(Position(h, "birds/bird").y, -5.6f, 5.6f);
            }
        }

        [Fact]
        public void AnimationHelpersPlayRemoveAndSetTheirAnimatorsAndTheViewScrollsWhileAnArrowIsHeld()
        {
            using var h = Playing2();
            // Polls the animator description until the raven's caw is playing, for at most 6
            // seconds.
            Assert.True(h.Until(() => h.Do("show raven").Contains("playing=raven_caw"), 6));
            Work(h, "trumpet");
            h.Do("click force_place");
            Assert.True(h.Until(() => h.Do("show nanuk/image").Contains("state=attack"), 10));
            // After the attack starts its animator speed is one of 0.9, 1, 1.1 or 1.2 with any
            // further digits, it uses transition 1, and its avatar is the rage one.
            Assert.Matches("state=attack speed=(0.9|1|1.1|1.2)[0-9]* transitionIndex=1 avatar=nanuk_rage", h.Do("wait 0.1", "show nanuk/image"));
            Assert.True(h.Until(() => h.Do("show nanuk/image").Contains("state=Idle"), 10));
            // Back in Idle the transition is one of 1, 2 or 3.
            Assert.Matches("transitionIndex=[123]", h.Do("show nanuk/image"));

            h.Do("click view_toggle");
            Assert.Equal("toggle_on", h.Get<Image>("view_toggle").sprite.name);
            Assert.True(h.Find("view").activeSelf);
            h.Do("hover view/left", "wait 2");
            // After two seconds of hovering the left arrow the view's scroll speed is between 90
            // and 100, and three seconds after leaving it the speed is zero.
            Assert.InRange(h.Get<ScrollRect>("view").velocity.x, 90, 100);                // capped while held
            h.Do("unhover view/left", "wait 3");
            Assert.Equal(Vector2.zero, h.Get<ScrollRect>("view").velocity);
            h.Do("click view_toggle");
            Assert.Equal("toggle_off", h.Get<Image>("view_toggle").sprite.name);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]                       // the other winding is turned round first
        [InlineData(false, true)]
        [InlineData(true, true)]
        [InlineData(false, false, true)]                // the first corner's triangle has an upright edge
        [InlineData(false, true, true)]
        public void EarClippingCoversAConcavePolygonWithNMinusTwoTriangles(bool reversed, bool darkness, bool upright = false)
        {
            using var h = Playing2();
            // A deep notch: the first corner's triangle holds the notch, so it is not an ear.
            var polygon = new[] { new Vector2(-2, -1), new Vector2(2, -1.1f), new Vector2(2.1f, 1), new Vector2(0, -0.5f), new Vector2(upright ? -2 : -2.2f, 1) };
            if (reversed)
                polygon = polygon.Reverse().ToArray();
            var go = new GameObject("shape");
            var image = go.AddComponent<SpriteRenderer>();
            // A 512 by 288 sprite, the size of the level's darkness sprite, built fresh so each
            // case starts from an uncut mesh.
            image.sprite = Sprite.Create(new Texture2D(512, 288), new UnityEngine.Rect(0, 0, 512, 288), new Vector2(0.5f, 0.5f));
            var collider = go.AddComponent<PolygonCollider2D>();
            collider.points = polygon;
            if (darkness)
            {
                // The fields are set only after AddComponent returns, and the wait below gives the
                // component later frames to cut the sprite.
                var shape = go.AddComponent<Darkness>();
                (shape.spriteRenderer, shape.polygonCollider) = (image, collider);
            }
            else
            {
                var shape = go.AddComponent<Wall>();
                (shape.spriteRenderer, shape.polygonCollider) = (image, collider);
            }
            h.Do("wait 0.1");
            var v = image.sprite.vertices;
            var triangles = image.sprite.triangles;
            // Cutting must give n - 2 triangles: 5 points make 3, so 9 indices.
            Assert.Equal((polygon.Length - 2) * 3, triangles.Length);
            // Twice the signed area of triangle a, b, c; positive when the corners turn
            // counterclockwise.
            float Cross(Vector2 a, Vector2 b, Vector2 c) => (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
            // Shoelace sum over the sprite's vertices in order gives the outline's signed area, so
            // the check depends on the vertices keeping the outline's order; its sign shows the
            // winding.
            var area = Enumerable.Range(0, v.Length).Sum(i => Cross(Vector2.zero, v[i], v[(i + 1) % v.Length])) / 2;
            var covered = 0f;
            for (var t = 0; t < triangles.Length; t += 3)
            {
                var part = Cross(v[triangles[t]], v[triangles[t + 1]], v[triangles[t + 2]]) / 2;
                // A triangle with the opposite sign to the outline lies flipped, which an ear
                // outside the polygon would show.
                Assert.True(part * area > 0, "a triangle turned the wrong way");           // no triangle outside the outline
                covered += part;
            }
            // With every triangle on the outline's side, triangle areas that add up to the
            // outline's area leave no gap and no overlap.
            Assert.Equal(area, covered, 3);
        }

        [Theory]
        [InlineData(2, 1, 1f, false)]                 // fewer than three points
        [InlineData(3, 1, 1f, false)]                 // a speed short
        [InlineData(3, 2, 0f, false)]                 // a zero speed
        [InlineData(3, 2, 1f, true)]
        public void InterpolationRefusesWhatItCannotFly(int points, int speeds, float speed, bool flies)
        {
            using var h = Playing2();
            var path = new GameObject("path").AddComponent<Interpolation>();
            // A zigzag of points (0, 0), (1, 1), (2, 0) and on.
            var dots = Enumerable.Range(0, points).Select(i => new Vector3(i, i % 2)).ToArray();
            // One speed is needed for each segment, so 3 points take 2 speeds, and a zero speed is
            // refused as well; isActiv matches the return value.
            Assert.Equal(flies, path.StartInterpolating(dots, Enumerable.Repeat(speed, speeds).ToArray()));
            h.Do("wait 0.1");
            Assert.Equal(flies, path.isActiv);
        }

        [Fact]
        public void InterpolationRoundsEachCornerOfAClosedSquareAlike()
        {
            // Only a running engine is needed here, so the main menu is enough.
            using var h = new PlayHarness("MainMenuScene");
            var path = new GameObject("path").AddComponent<Interpolation>();
            var square = new[] { new Vector3(0, 0), new Vector3(1, 0), new Vector3(1, 1), new Vector3(0, 1), new Vector3(0, 0) };
            Assert.True(path.StartInterpolating(square, new[] { 1f, 1f, 1f, 1f }));
            var seen = new System.Collections.Generic.List<Vector3>();
            // Samples the position every 0.02 seconds until the path stops, with a cap of 1000
            // samples so a path that never stops still ends the loop.
            for (h.Do("wait 0.02"); path.isActiv && seen.Count < 1000; h.Do("wait 0.02"))
                seen.Add(path.CurentPosition);
            // On a unit square, a smallest x equal to 1 minus the largest x means the rounding
            // cuts in equally on both sides, including the corner where the path starts and ends.
            Assert.Equal(1 - seen.Max(p => p.x), seen.Min(p => p.x), 0.02f);   // the seam at (0, 0) too
            Assert.Equal(1 - seen.Max(p => p.y), seen.Min(p => p.y), 0.02f);
        }

        [Theory]
        [InlineData("MoveTo")]
        [InlineData("FlyTo")]
        [InlineData("RotationFlyTo")]
        public void AMooverTakesDistanceOverSpeedAndStopsOnItsTarget(string move)
        {
            using var h = Playing2();
            var mover = new GameObject("mover").AddComponent<Moover>();
            mover.speed = 2;
            var target = new GameObject("target").transform;
            target.position = new Vector3(4, 3);
            // Calls the move method by name with the target as its only argument, so each row runs
            // the same checks.
            typeof(Moover).GetMethod(move).Invoke(mover, new object[] { target });
            // Distance 5 to (4, 3) at speed 2 takes 2.5 seconds: not there at 2.4, there at 2.6.
            h.Do("wait 2.4");
            Assert.NotEqual(target.position, mover.transform.position);
            h.Do("wait 0.2");
            Assert.Equal(target.position, mover.transform.position);
            // Each of the three moves ends with no rotation left.
            Assert.Equal(Vector3.zero, mover.transform.rotation.eulerAngles);
            h.Do("wait 1");
            // A second later the mover still holds on the target.
            Assert.Equal(target.position, mover.transform.position);
        }
    }
}
