/*
 * Graph node for the path search, holding an id, a local and a world position, indices of
 * neighbouring nodes, and per-search A* state that ClearNodeForPathFinding resets to no parent and
 * infinite scores. Equals and GetHashCode use id alone, so two instances with the same id count as
 * the same node.
 */
using UnityEngine;
using System.Collections.Generic;
using VeldeFen;
[System.Serializable]
public class AdvanceNode
{
    public int id;
    public Vector2 position;
    public Vector2 worldPosition;
    /// <summary>
    /// Entries are looked up as indices into the job's node list, so they match node ids only when
    /// each id equals its list position.
    /// </summary>
    public List<int> neighbours;
    public AdvanceNode cameFrom;
    public float gScore;
    public float fScore;

    public AdvanceNode(int index, Vector2 position)
    {
        this.id = index;
        this.position = position;
        neighbours = new List<int>();
    }

    public void ClearNodeForPathFinding()
    {
        cameFrom = null;
        gScore = float.PositiveInfinity;
        fScore = float.PositiveInfinity;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }
        AdvanceNode other = (AdvanceNode)obj;

        return this.id == other.id;
    }

    public override int GetHashCode()
    {
        return id;
    }
    public override string ToString()
    {
        return "id = " + id.ToString() + "; position = " + position.ToString();
    }
}
