/*
 * Checks the awards controller end to end. It checks that progress completes each award once and
 * is saved across a restart from the same save folder. It checks that awards given by scene
 * objects arrive once and that an award counted by progress cannot be granted directly. It also
 * checks that the award list depends on the edition named in the config file beside the program.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using game;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class AwardsTests
    {
        /// <summary>
        /// Listens on the controller of the game current at the call, so call it after
        /// Engine.Fresh; the returned list fills in order as awards arrive.
        /// </summary>
        internal static List<AwardType> Received()
        {
            var received = new List<AwardType>();
            GameController.Instance.GetAwardsController().OnAwardReceived.AddListener(a => received.Add(a.Type));
            return received;
        }

        [Fact]
        public void ProgressCompletesEachAwardOnceAndIsSaved()
        {
            var dir = Engine.Fresh();
            var received = Received();
            var awards = GameController.Instance.GetAwardsController();
            // GHOST_1 completes on the first step. 29 + 1 = 30 completes GHOST_30, and the later 5
            // grants nothing again and leaves the count at 30.
            awards.AddAwardCollectableProgress(AwardCollectableType.SCARED_BY_ENEMY, 29);
            awards.AddAwardCollectableProgress(AwardCollectableType.SCARED_BY_ENEMY);
            awards.AddAwardCollectableProgress(AwardCollectableType.SCARED_BY_ENEMY, 5);
            Assert.Equal(new[] { AwardType.GHOST_1, AwardType.GHOST_30 }, received);

            // Starting again from the same folder reloads the saved state, so the asserts below
            // prove the progress was written.
            Engine.Fresh(dir);
            var ghost = GameController.Instance.GetAwardsController().Awards.Find(a => a.Type == AwardType.GHOST_30);
            Assert.True(ghost.IsComplete);
            Assert.Equal(30, ghost.CurrentCollectedAmount);
        }

        [Fact]
        public void SceneAwardsAreReceivedOnce()
        {
            Engine.Fresh();
            AwardsInterface scene = null;
            EngineHost.Build(() => scene = new GameObject("Awards").AddComponent<AwardsInterface>());
            var received = Received();
            scene.ReceiveIglooAward();
            // The second call grants nothing, so IGLOO appears once.
            scene.ReceiveIglooAward();
            // An award counted by progress is not granted directly.
            GameController.Instance.GetAwardsController().ReceiveAward(AwardType.TRADE);
            scene.AddTraderExchangeCollectable();
            // Two exchanges give TRADE once, and the direct grant above added nothing.
            scene.AddTraderExchangeCollectable();
            Assert.Equal(new[] { AwardType.IGLOO, AwardType.TRADE }, received);
        }

        [Fact]
        public void CollectorsAwardsOnlyInCollectorsEdition()
        {
            Engine.Fresh();
            var types = GameController.Instance.GetAwardsController().Awards.Select(a => a.Type).ToList();
            // The standard edition lists 40 awards and leaves out the collector's ones, such as
            // MAJONG_1.
            Assert.Equal(40, types.Count);
            Assert.DoesNotContain(AwardType.MAJONG_1, types);
            Assert.False(GameController.Instance.IsCollectorMode);

            // Another edition is made by editing the config beside the program.
            var config = Path.Combine(AppContext.BaseDirectory, "Resources", "GameControllerConfig.json");
            var shipped = File.ReadAllText(config);
            try
            {
                File.WriteAllText(config, shipped.Replace("\"STANDARD\"", "\"COLLECTORS_EDITION\""));
                Engine.Fresh();
                Assert.True(GameController.Instance.IsCollectorMode);
                // In the collector's edition every AwardType value has an award.
                Assert.Equal(Enum.GetValues<AwardType>().Length, GameController.Instance.GetAwardsController().Awards.Count);
            }
            finally
            {
                // Restored in finally so later tests, which read the same file, see the standard
                // edition again.
                File.WriteAllText(config, shipped);
            }
        }
    }
}
