/*
 * Runs an A* search over a node list on a ThreadedJob and leaves the found route in path.
 * FindPathAsync stores start and goal and starts the job; ThreadFunction calls CalculatePath,
 * which runs FindPath to set each reached node's cameFrom link and then follows those links back
 * from the goal. The scores and links live on the node objects themselves, not in the job.
 */
using System;
using System.Collections.Generic;
using VeldeFen.Debug;
using UnityEngine;

public class AdvancePathFindingJob : ThreadedJob
{
    AdvanceNode startNode;
    AdvanceNode goalNode;
    public readonly List<AdvanceNode> path;
    readonly List<AdvanceNode> nodes;
    public AdvancePathFindingJob(List<AdvanceNode> nodes
    ) : base()
    {
        this.nodes = nodes;
        this.path = new List<AdvanceNode>();
    }
    public void FindPathAsync(AdvanceNode startNode, AdvanceNode goalNode)
    {
        this.startNode = startNode;
        this.goalNode = goalNode;
        base.Start();
    }
    protected override void ThreadFunction()
    {
        CalculatePath();
    }
    protected override void OnFinished()
    {

    }
    private void CalculatePath()
    {
        FindPath(startNode, goalNode);
        path.Clear();
        AdvanceNode goalIter = goalNode;
        // Walks back from the goal and stops before the start, which is added last. Example: route
        // S, A, B, G adds G, B, A, then S, and Reverse gives S, A, B, G. An unreachable goal, or a
        // goal equal to the start, leaves cameFrom null and path holds only the goal.
        while (goalIter.cameFrom != null && !goalIter.cameFrom.Equals(startNode))
        {
            path.Add(goalIter);
            goalIter = goalIter.cameFrom;
        }
        path.Add(goalIter);
        if (goalIter.cameFrom != null)
        {
            path.Add(goalIter.cameFrom);
        }
        path.Reverse();

    }
    void FindPath(AdvanceNode start, AdvanceNode goal)
    {
        List<AdvanceNode> closed = new List<AdvanceNode>();
        List<AdvanceNode> open = new List<AdvanceNode>();
        open.Add(start);
        // Every node is reset first, so links and scores left by an earlier search can't leak into
        // this one.
        foreach (var node in nodes)
        {
            node.ClearNodeForPathFinding();
        }
        start.gScore = 0;
        start.fScore = EstimateHeuristicCost(start, goal);
        while (open.Count > 0)
        {
            AdvanceNode current = null;
            // Linear scan for the lowest fScore; on ties the earliest node in open wins.
            foreach (AdvanceNode node in open)
            {
                if (current == null || node.fScore < current.fScore)
                {
                    current = node;
                }
            }
            // Returning when the goal is picked is enough, since its cameFrom chain is already
            // final; an empty open list means the goal was never reached.
            if(current.Equals(goal))
            {
                return;
            }
            open.Remove(current);
            closed.Add(current);
            foreach (int neighbourIndex in current.neighbours)
            {
                AdvanceNode neighbour = nodes[neighbourIndex];
                if (!closed.Contains(neighbour))
                {
                    if (!open.Contains(neighbour))
                    {
                        open.Add(neighbour);
                    }
                    // The edge cost is the Euclidean distance between local positions, so a
                    // straight-line heuristic never overestimates the remaining cost.
                    float attempt_g = current.gScore + (Vector2.Distance(current.position, neighbour.position));
                    if (attempt_g >= neighbour.gScore)
                    {
                        continue;
                    }
                    neighbour.cameFrom = current;
                    neighbour.gScore = attempt_g;
                    neighbour.fScore = attempt_g + EstimateHeuristicCost(neighbour, goal);
                }
            }
        }
    }
    float EstimateHeuristicCost(AdvanceNode start, AdvanceNode goal)
    {
        return Vector2.Distance(start.position, goal.position);
    }

}
