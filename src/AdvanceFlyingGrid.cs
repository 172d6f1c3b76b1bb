/*
 * Keeps a graph of nodes whose ids and neighbour entries are indices into the list. It converts
 * each node's local position to world space at Start, and lets a single node be taken out and
 * later put back while those indices stay consistent.
 */
using System.Collections.Generic;
using VeldeFen.Debug;
using UnityEngine;

[System.Serializable]
public class AdvanceFlyingGrid : MonoBehaviour {
    public List<AdvanceNode> nodes = new List<AdvanceNode>();
    private AdvanceNode disabledNode;

    void Start() {
        foreach (var node in nodes) {
            node.worldPosition = transform.TransformPoint(node.position);
        }
    }

    /// <summary>
    /// Example: disabling id 2 of ids 0..4 removes neighbour entry 2 and turns ids and neighbour
    /// entries 3 and 4 into 2 and 3. A second call before EnableNode is refused.
    /// </summary>
    public void DisableNode(int id) {
        if (disabledNode != null) {
            Log.W("Cannot disable node, already have one disabled, only one disabled supported!");
            return;
        }
        Log.D("Disabling node " + id);
        disabledNode = nodes[id];
        nodes.RemoveAt(id);

        for (int i = 0; i < nodes.Count; i++) {
            var node = nodes[i];
            node.neighbours.Remove(id);
            if (node.id > id) {
                node.id--;
            }
            for (int j = 0; j < node.neighbours.Count; j++) {
                if (node.neighbours[j] > id) {
                    node.neighbours[j]--;
                }
            }
        }
    }

    /// <summary>
    /// Reverses the shift first, so ids match the disabled node's stored neighbour list again. It
    /// then links back each node that list names and reinserts the node at its old index.
    /// </summary>
    public void EnableNode() {
        if (disabledNode != null) {
            int id = disabledNode.id;
            Log.D("Enabling node " + id);
            for (int i = 0; i < nodes.Count; i++) {
                var node = nodes[i];
                if (node.id >= id) {
                    node.id++;
                }
                for (int j = 0; j < node.neighbours.Count; j++) {
                    if (node.neighbours[j] >= id) {
                        node.neighbours[j]++;
                    }
                }
                if (disabledNode.neighbours.Contains(node.id)) {
                    node.neighbours.Add(id);
                }

            }
            nodes.Insert(id, disabledNode);
            disabledNode = null;
        }
    }
}
