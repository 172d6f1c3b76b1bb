/*
 * Checks game rules without any input. It covers when a score unlocks a wiki entry, that a worse
 * score never replaces the kept one, and that path finding routes only over linked nodes. Find
 * starts the job and polls Update, sleeping a millisecond between polls, until it reports
 * completion. It then lists the ids of the found path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VeldeFen.GolfClubWasteland;
using Xunit;

namespace Game.Tests
{
    public class RulesTests : GameTest
    {
        [Fact]
        public void AWikiEntryUnlocksWhenTheStrokesBeatALimitNotBeatenBefore()
        {
            StartToTitle();
            var game = GameManager.instance;
            // With limits 2 and 1, a score of 2 unlocks something new while 3 does not; once 2 is
            // written, only 1 still unlocks.
            Assert.Equal((2, 1), (game.GetCurrentLevel().WikiUnlock1, game.GetCurrentLevel().WikiUnlock2));

            Assert.True(game.IsNewWikiUnlocked(2));
            Assert.False(game.IsNewWikiUnlocked(3));

            game.TryToWriteScore(2, true);
            Assert.False(game.IsNewWikiUnlocked(2));
            Assert.True(game.IsNewWikiUnlocked(1));
        }

        [Fact]
        public void AWorseScoreKeepsTheBestOne()
        {
            StartToTitle();
            GameManager.instance.TryToWriteScore(4, true);
            GameManager.instance.TryToWriteScore(6, true);

            Assert.Equal(4, GamePrefManager.GetBestSceneScore("Hole01"));
            Assert.Equal(4, GamePrefManager.GetSceneScore("Hole01"));
        }

        [Fact]
        public void ThePathGoesAroundTheNodesThatAreNotLinked()
        {
            // 0 - 1 - 2
            // |       |
            // 3 - 4 - 5, with 1 and 4 not linked and 2 and 5 far to the right: 1 → 4 goes round by 0 and 3.
            var nodes = Enumerable.Range(0, 6).Select(i => new AdvanceNode(i, new Vector2(i % 3 == 2 ? 9 : i % 3, i / 3))).ToList();
            // Links are added both ways, since each node keeps its own neighbour list.
            void Link(int a, int b)
            {
                nodes[a].neighbours.Add(b);
                nodes[b].neighbours.Add(a);
            }
            Link(0, 1); Link(1, 2); Link(0, 3); Link(3, 4); Link(4, 5); Link(2, 5);

            Assert.Equal(new[] { 0, 1, 2 }, Find(nodes, 0, 2));
            Assert.Equal(new[] { 1, 0, 3, 4 }, Find(nodes, 1, 4));
            // Both routes from 3 to 2 measure 10 (1 + 8 + 1 against 1 + 1 + 8), so this also fixes
            // which of two equal paths is returned.
            Assert.Equal(new[] { 3, 4, 5, 2 }, Find(nodes, 3, 2));
        }

        private static IEnumerable<int> Find(List<AdvanceNode> nodes, int start, int goal)
        {
            var job = new AdvancePathFindingJob(nodes);
            job.FindPathAsync(nodes[start], nodes[goal]);
            while (!job.Update())
                System.Threading.Thread.Sleep(1);
            return job.path.Select(n => n.id).ToList();
        }
    }
}
